/*
 * Runs a rebirth. The panel stays at zero scale until ShowStory has played a scripted intro and
 * then grows in, and its confirm button wipes the save and reloads the game scene. Delete does the
 * main work: it reads each key meant to outlive the rebirth into a local, calls
 * PlayerPrefs.DeleteAll, then writes them back with the rebirth count raised by one and a possibly
 * boosted gift total, and reloads boss data. Delete also runs when the application quits while
 * this object is alive. Awake fills the texts, including the time since the last rebirth, read
 * from the timestamp Delete stores.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Transmigration : MonoBehaviour
{
    private void Awake()
    {
        // Kept hidden until the last step of ShowStory scales it to 1.
        transform.localScale = Vector3.zero;

        transform.Find("passText").GetComponent<Text>().text = Manager.instace.baseLanguage[76];
        // Shows the count this rebirth will reach, the stored count plus one, which is the value
        // Delete saves.
        transform.Find("valueText").GetComponent<Text>().text = Manager.instace.baseLanguage[77].Replace("[value]", (PlayerPrefs.GetInt("transmigration") + 1).ToString());
        transform.Find("confirmBtn/Text").GetComponent<Text>().text = Manager.instace.baseLanguage[16];
        // The language entry holds a literal backslash-n, turned into real line breaks here before
        // the placeholders are filled.
        transform.Find("desText").GetComponent<Text>().text = Manager.instace.baseLanguage[78].Replace("\\n", "\n").Replace("[lvLimitUp]", LIM.lvLimitUp.ToString()).Replace("[lvMax]", LIM.lvMax.ToString()).Replace("[giftLimitUp]", LIM.giftLimitUp.ToString());
        // Delete runs before the scene load so the new scene starts from the trimmed save.
        transform.Find("confirmBtn").GetComponent<Button>().onClick.AddListener(() =>
        {
            Delete();
            SceneManager.LoadScene("game");
        });

        // Parses the string Delete writes with DateTime.ToString. The TimeSpan fields are
        // components, not totals: 26 h 5 min elapsed shows as 1 day, 2 hours, 5 min.
        TimeSpan ts = DateTime.Now - DateTime.Parse(PlayerPrefs.GetString("transmigrationUseTime"));
        transform.Find("timeText").GetComponent<Text>().text = Manager.instace.baseLanguage[81].Replace("[day]", ts.Days.ToString()).Replace("[hour]", ts.Hours.ToString()).Replace("[min]", ts.Minutes.ToString()).Replace("[sec]", ts.Seconds.ToString());    
    }

    /// <summary>
    /// Starts the intro; the panel itself appears only when ShowStory ends.
    /// </summary>
    public void Open()
    {
        StartCoroutine(ShowStory());
    }

    private void Delete()
    {
        // One timestamp serves both the daily counter keys and the stored rebirth time, so the two
        // agree on the date.
        DateTime time = DateTime.Now;

        // Only today's purchase counters survive, because counters stored under other dates are
        // dropped by DeleteAll.
        int buyGiftCountToday = PlayerPrefs.GetInt("buyGiftCountToday_" + time.ToShortDateString());
        int buyMxbCountToday = PlayerPrefs.GetInt("buyMxbCountToday_" + time.ToShortDateString());

        int transmigration = PlayerPrefs.GetInt("transmigration") + 1;
        int cdKey = PlayerPrefs.GetInt("CDKey");
        int cdKey1 = PlayerPrefs.GetInt("CDKey1");

        // Currency values come from the Manager objects rather than from PlayerPrefs.
        long gem = Manager.instace.Gem;
        int mxb = Manager.instace.gemPanel.Mxb;
        int gift = Manager.instace.giftPanel.Gift;
        int giftUse = Manager.instace.giftPanel.GiftUse;

        int ads = PlayerPrefs.GetInt("ads");
        int share = PlayerPrefs.GetInt("share");
        String shareTime = PlayerPrefs.GetString("shareTime");
        int music = PlayerPrefs.GetInt("music");
        int memory = PlayerPrefs.GetInt("memory");
        String language = PlayerPrefs.GetString("language");
        int rate = PlayerPrefs.GetInt("rate");
        int purchasing = PlayerPrefs.GetInt("purchasing");
        int isPurchasing = PlayerPrefs.GetInt("isPurchasing");
        int giftBag = PlayerPrefs.GetInt("giftBag");

        // Each soldier item whose base entry has currencyType 1 adds its buyPrice to the carried
        // gems. With two such soldiers priced 50 and 200, 250 is added; items of any other
        // currency type add nothing.
        long soldierGemRefund = 0;
        for (int i = 0; i < Manager.instace.soldierInfoItemList.Count; i++)
        {
            if (Manager.instace.soldierBaseValue[Manager.instace.soldierInfoItemList[i].soldier.id].currencyType == 1)
            {
                soldierGemRefund += Manager.instace.soldierBaseValue[Manager.instace.soldierInfoItemList[i].soldier.id].buyPrice;
            }
        }

        // Skill unlocks are kept per soldier index, and only for indices that already have a
        // stored key, so no new keys appear for soldiers that never had one.
        Dictionary<int, int> openSkill = new Dictionary<int, int>();
        for (int i = 0; i < Manager.instace.soldierBaseValue.Length; i++)
        {
            if (PlayerPrefs.HasKey("soldier_" + i + "_openSkill"))
            {
                openSkill.Add(i, PlayerPrefs.GetInt("soldier_" + i + "_openSkill"));
            }
        }

        // The gift bonus values are carried over unchanged, so the points spent on them stay
        // applied after the rebirth.
        float giftAtkPercent0 = PlayerPrefs.GetFloat("giftAtkPercent_0");
        float giftAtkPercent1 = PlayerPrefs.GetFloat("giftAtkPercent_1");
        float giftAtkPercent2 = PlayerPrefs.GetFloat("giftAtkPercent_2");
        float giftAtkPercent3 = PlayerPrefs.GetFloat("giftAtkPercent_3");
        float giftAtkPercent4 = PlayerPrefs.GetFloat("giftAtkPercent_4");
        float giftAtkPercent5 = PlayerPrefs.GetFloat("giftAtkPercent_5");
        float giftAspd0 = PlayerPrefs.GetFloat("giftAspd_0");
        float giftAspd1 = PlayerPrefs.GetFloat("giftAspd_1");
        float giftAspd2 = PlayerPrefs.GetFloat("giftAspd_2");
        float giftAspd3 = PlayerPrefs.GetFloat("giftAspd_3");
        float giftAspd4 = PlayerPrefs.GetFloat("giftAspd_4");
        float giftAspd5 = PlayerPrefs.GetFloat("giftAspd_5");

        float powerGiftPercent = PlayerPrefs.GetFloat("powerGiftPercent");
        float spiritGiftPercent = PlayerPrefs.GetFloat("spiritGiftPercent");
        float realityGiftPercent = PlayerPrefs.GetFloat("realityGiftPercent");
        float soulGiftPercent = PlayerPrefs.GetFloat("soulGiftPercent");
        float timeGiftPercent = PlayerPrefs.GetFloat("timeGiftPercent");
        float spaceGiftPercent = PlayerPrefs.GetFloat("spaceGiftPercent");

        float giftGoldRate = PlayerPrefs.GetFloat("giftGoldRate");

        // Every key not read above is lost here. A key that must survive a rebirth needs a
        // matching read before this call and a write after it.
        PlayerPrefs.DeleteAll();

        PlayerPrefs.SetInt("buyGiftCountToday_" + time.ToShortDateString(), buyGiftCountToday);
        PlayerPrefs.SetInt("buyMxbCountToday_" + time.ToShortDateString(), buyMxbCountToday);

        PlayerPrefs.SetInt("transmigration", transmigration);
        PlayerPrefs.SetInt("CDKey", cdKey);
        PlayerPrefs.SetInt("CDKey1", cdKey1);
        PlayerPrefs.SetString("transmigrationUseTime", time.ToString());

        // Gems are stored as a string so the long total is not cut down to an int.
        PlayerPrefs.SetString("gem", (gem + soldierGemRefund).ToString());
        PlayerPrefs.SetInt("mxb", mxb);
        // From the second rebirth on, spent and unspent points are pooled and raised by 10 %, or
        // by 20 % when isPurchasing is non-zero, then truncated: 30 unspent plus 70 spent gives
        // 110 or 120. The first rebirth keeps the unspent count as it was.
        if (transmigration > 1)
        {
            if (isPurchasing == 0)
            {
                PlayerPrefs.SetInt("gift", (int)((gift + giftUse) * 1.1f));
            }
            else
            {
                PlayerPrefs.SetInt("gift", (int)((gift + giftUse) * 1.2f));
            }
        }
        else
        {
            PlayerPrefs.SetInt("gift", gift);
        }
        // giftUse is written back unchanged in both branches.
        PlayerPrefs.SetInt("giftUse", giftUse);
        
        PlayerPrefs.SetInt("ads", ads);
        PlayerPrefs.SetInt("share", share);
        PlayerPrefs.SetString("shareTime", shareTime);
        PlayerPrefs.SetInt("music", music);
        PlayerPrefs.SetInt("memory", memory);
        PlayerPrefs.SetString("language", language);
        PlayerPrefs.SetInt("rate", rate);
        PlayerPrefs.SetInt("purchasing", purchasing);
        PlayerPrefs.SetInt("isPurchasing", isPurchasing);
        PlayerPrefs.SetInt("giftBag", giftBag);
        // Set to 1 whatever its old value was.
        PlayerPrefs.SetInt("guide", 1);

        foreach (KeyValuePair<int,int> item in openSkill)
        {
            PlayerPrefs.SetInt("soldier_" + item.Key + "_openSkill", item.Value);
        }

        PlayerPrefs.SetFloat("giftAtkPercent_0", giftAtkPercent0);
        PlayerPrefs.SetFloat("giftAtkPercent_1", giftAtkPercent1);
        PlayerPrefs.SetFloat("giftAtkPercent_2", giftAtkPercent2);
        PlayerPrefs.SetFloat("giftAtkPercent_3", giftAtkPercent3);
        PlayerPrefs.SetFloat("giftAtkPercent_4", giftAtkPercent4);
        PlayerPrefs.SetFloat("giftAtkPercent_5", giftAtkPercent5);
        PlayerPrefs.SetFloat("giftAspd_0", giftAspd0);
        PlayerPrefs.SetFloat("giftAspd_1", giftAspd1);
        PlayerPrefs.SetFloat("giftAspd_2", giftAspd2);
        PlayerPrefs.SetFloat("giftAspd_3", giftAspd3);
        PlayerPrefs.SetFloat("giftAspd_4", giftAspd4);
        PlayerPrefs.SetFloat("giftAspd_5", giftAspd5);

        PlayerPrefs.SetFloat("powerGiftPercent", powerGiftPercent);
        PlayerPrefs.SetFloat("spiritGiftPercent", spiritGiftPercent);
        PlayerPrefs.SetFloat("realityGiftPercent", realityGiftPercent);
        PlayerPrefs.SetFloat("soulGiftPercent", soulGiftPercent);
        PlayerPrefs.SetFloat("timeGiftPercent", timeGiftPercent);
        PlayerPrefs.SetFloat("spaceGiftPercent", spaceGiftPercent);

        PlayerPrefs.SetFloat("giftGoldRate", giftGoldRate);

        // Writes the starting progress before the scene reload; boss 0's HP comes from the boss
        // file of the new rebirth count, the file Manager.Awake loads next.
        Manager.instace.bossData = (Resources.Load("Data/boss_" + Math.Min(transmigration, 4), typeof(TextAsset)) as TextAsset).ToString().Split('\n');
        Manager.instace.DataSet();
    }

    /// <summary>
    /// Quitting while this object exists applies the same wipe and restore, so the rebirth is saved
    /// even if confirm was never pressed.
    /// </summary>
    private void OnApplicationQuit()
    {
        Delete();
    }

    private IEnumerator ShowStory()
    {
        // The overlay is parented to the first Canvas found and destroyed at the end. Story lines
        // are taken by fixed index from the asset split on newlines.
        Transform black = (Instantiate(Resources.Load("Prefab/story"), FindObjectOfType<Canvas>().transform) as GameObject).transform;
        string[] storys = Resources.Load("Data/c_story", typeof(TextAsset)).ToString().Split('\n');
        Image bossBg = black.Find("bossBg").GetComponent<Image>();
        Image body = bossBg.transform.Find("body").GetComponent<Image>();
        Image eye = body.transform.Find("eye").GetComponent<Image>();
        Text text = black.Find("Text").GetComponent<Text>();

        black.GetComponent<Image>().DOFade(1, 1);
        yield return new WaitForSeconds(1.5f);
        // Manager.instace.transmigration picks the script. A value of 0 gets an extra opening line
        // and the longest sequence, 1 and 2 get their own lines, and any higher value gets the
        // same final line.
        if (Manager.instace.transmigration == 0)
        {
            // Alpha is set to 0 first so DOFade fades the new line in from transparent.
            text.color = new Color(1, 1, 1, 0);
            text.text = storys[10];
            text.DOFade(1, 1);
            yield return new WaitForSeconds(2f);
        }
        // Seven yoyo loops of 0.1 s make the eye flash for 0.7 s, and an odd count ends on the
        // faded-in value.
        eye.DOFade(1, 0.1f).SetLoops(7, LoopType.Yoyo);
        yield return new WaitForSeconds(1.5f);
        bossBg.DOFade(1, 1.5f);
        body.DOFade(1, 1.5f);
        yield return new WaitForSeconds(2f);

        // Cleared so DOText types into an empty label.
        text.text = null;
        if (Manager.instace.transmigration == 0)
        {
            text.DOText(storys[11].Replace("\\n", "\n"), 3);
            yield return new WaitForSeconds(5);
            text.color = new Color(1, 1, 1, 0);
            yield return new WaitForSeconds(0.5f);
            text.text = storys[12];
            text.DOFade(1, 1);
            yield return new WaitForSeconds(6f);
            text.color = new Color(1, 1, 1, 0);
            text.text = storys[13];
            text.DOFade(1, 1);
        }
        else if (Manager.instace.transmigration == 1)
        {
            text.DOText(storys[14], 2);
            yield return new WaitForSeconds(3.5f);
            text.color = new Color(1, 1, 1, 0);
            text.text = storys[15];
            text.DOFade(1, 1);
        }
        else if (Manager.instace.transmigration == 2)
        {
            text.DOText(storys[16], 2);
        }
        else
        {
            text.DOText(storys[17], 2);
        }
        // After the last line the overlay is removed, and only then does the panel scale up from
        // the zero set in Awake.
        yield return new WaitForSeconds(4f);
        Destroy(black.gameObject);
        transform.DOScale(1, 0.3f).SetEase(Ease.InOutQuad);
    }
}
