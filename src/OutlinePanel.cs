/*
 * Shows the rewards earned while the game was closed, and applies them when the player leaves the
 * panel. OnEnable clears the totals and shows only an animated title. AdLoadSucceed or
 * AdLoadFailed then calls ShowOutlineEarnings, which computes boss damage, gold and six crystal
 * amounts from the time away and reveals the list. Cancel applies the totals at face value. The ad
 * button closes the panel, and AdsReward applies the same totals with the gold doubled. The totals
 * are held in fields between computing and claiming.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class OutlinePanel : MonoBehaviour
{
    private Transform listBg;
    private Transform title;
    private Text titleText;
    private Text desText;
    private Text adsBtnText;
    private Text cancelBtnText;
    private Text goldText;
    private Text powerText;
    private Text spiritText;
    private Text realityText;
    private Text soulText;
    private Text timeText;
    private Text spaceText;
    private Button adsBtn;
    private Button cancelBtn;
    private Button outlineListBtn;
    private Image mark;

    /// <summary>
    /// Totals set by ShowOutlineEarnings and used later by OnCancelClick or AdsReward.
    /// </summary>
    private long outlineDamage;
    private long outlinePower;
    private long outlineSpirit;
    private long outlineReality;
    private long outlineSoul;
    private long outlineTime;
    private long outlineSpace;
    private long gold;

    private void Awake()
    {
        listBg = transform.Find("listBg");
        title = transform.Find("title");
        mark = GetComponent<Image>();

        adsBtn = listBg.Find("adsBtn").GetComponent<Button>();
        cancelBtn = listBg.Find("cancelBtn").GetComponent<Button>();

        titleText = title.Find("Text").GetComponent<Text>();
        desText = listBg.Find("desText").GetComponent<Text>();
        adsBtnText = adsBtn.transform.Find("Text").GetComponent<Text>();
        cancelBtnText = cancelBtn.transform.Find("Text").GetComponent<Text>();
        goldText = listBg.Find("gold/Text").GetComponent<Text>();
        powerText = listBg.Find("power/Text").GetComponent<Text>();
        spiritText = listBg.Find("spirit/Text").GetComponent<Text>();
        realityText = listBg.Find("reality/Text").GetComponent<Text>();
        soulText = listBg.Find("soul/Text").GetComponent<Text>();
        timeText = listBg.Find("time/Text").GetComponent<Text>();
        spaceText = listBg.Find("space/Text").GetComponent<Text>();
        outlineListBtn = listBg.Find("outlineListBtn").GetComponent<Button>();


        adsBtn.onClick.AddListener(OnAdsClick);
        cancelBtn.onClick.AddListener(OnCancelClick);
        outlineListBtn.onClick.AddListener(OnOutlineListClick);
    }


    private void OnEnable()
    {
        outlineDamage = 0;
        outlinePower = 0;
        outlineSpirit = 0;
        outlineReality = 0;
        outlineSoul = 0;
        outlineTime = 0;
        outlineSpace = 0;

        listBg.gameObject.SetActive(false);

        title.gameObject.SetActive(true);
        mark.enabled = false;

        // Chinese text uses the larger font size of 50; every other language uses 35.
        if (Manager.instace.languageType == Manager.LanguageType.Chinese)
        {
            titleText.fontSize = cancelBtnText.fontSize = adsBtnText.fontSize = desText.fontSize = 50;
        }
        else
        {
            titleText.fontSize = cancelBtnText.fontSize = adsBtnText.fontSize = desText.fontSize = 35;
        }
        titleText.text = Manager.instace.baseLanguage[9];
        // The language text stores line breaks as a backslash followed by n, and this turns them
        // into real newlines.
        desText.text = Manager.instace.baseLanguage[10].Replace("\\n", "\n");
        adsBtnText.text = Manager.instace.baseLanguage[11].Replace("\\n", "\n");   

        TitleTween();
    }

    private void OnAdsClick()
    {
        // The panel closes at once; in this path only AdsReward applies the earnings.
        Manager.instace.yomob.ShowAds(Yomob.AdsType.Outline);
        gameObject.SetActive(false);
    }

    public void AdsReward()
    {
        Manager.instace.boss.Hp -= outlineDamage;
        // Doubling can overflow to a negative value, which is then capped at LIM.longMax.
        gold = gold * 2;
        if (gold<0) gold=LIM.longMax;
        Manager.instace.Gold += gold;
        Manager.instace.crystalPanel.Power += outlinePower;
        Manager.instace.crystalPanel.Spirit += outlineSpirit;
        Manager.instace.crystalPanel.Reality += outlineReality;
        Manager.instace.crystalPanel.Soul += outlineSoul;
        Manager.instace.crystalPanel._Time += outlineTime;
        Manager.instace.crystalPanel.Space += outlineSpace;
    }

    private void OnCancelClick()
    {
        // Applies the rewards at the normal rate, without the ad's doubled gold.
        Manager.instace.boss.Hp -= outlineDamage;
        Manager.instace.Gold += gold;
        Manager.instace.crystalPanel.Power += outlinePower;
        Manager.instace.crystalPanel.Spirit += outlineSpirit;
        Manager.instace.crystalPanel.Reality += outlineReality;
        Manager.instace.crystalPanel.Soul += outlineSoul;
        Manager.instace.crystalPanel._Time += outlineTime;
        Manager.instace.crystalPanel.Space += outlineSpace;
        gameObject.SetActive(false);
    }

    private void TitleTween()
    {
        RectTransform titleTextRect = titleText.GetComponent<RectTransform>();
        // The title text starts one screen width to the left. It slides back to x = 0 after the
        // 0.3 s fade of the title background.
        titleTextRect.anchoredPosition = new Vector2(-Screen.width, titleTextRect.anchoredPosition.y);

        title.GetComponent<Image>().DOFade(0.5f, 0.3f).onComplete = () =>
        {
            titleTextRect.DOAnchorPos(new Vector2(0, titleTextRect.anchoredPosition.y), 1f).SetEase(Ease.InQuad);
        };
    }

    public void AdLoadSucceed()
    {
        // Without a network time the damage list opens automatically as well.
        if (Manager.instace.urlTime.Equals(DateTime.MinValue))
        {
            OnOutlineListClick();
        }
        cancelBtnText.text = Manager.instace.baseLanguage[12];
        title.gameObject.SetActive(false);
        adsBtn.gameObject.SetActive(true);
        RectTransform adsTran = adsBtn.GetComponent<RectTransform>();
        RectTransform cancelTran = cancelBtn.GetComponent<RectTransform>();
        // Both buttons are shown, side by side at x = -200 and x = 200; the failed-load case
        // centres the cancel button alone.
        adsTran.anchoredPosition = new Vector2(-200, adsTran.anchoredPosition.y);
        cancelTran.anchoredPosition = new Vector2(200, cancelTran.anchoredPosition.y);

        ShowOutlineEarnings();
    }

    public void AdLoadFailed()
    {
        if (Manager.instace.urlTime.Equals(DateTime.MinValue))
        {
            OnOutlineListClick();
        }
        cancelBtnText.text = Manager.instace.baseLanguage[12];
        titleText.text = Manager.instace.baseLanguage[13];
        adsBtn.gameObject.SetActive(false);
        RectTransform cancelTran = cancelBtn.GetComponent<RectTransform>();
        cancelTran.anchoredPosition = new Vector2(0, cancelTran.anchoredPosition.y);

        ShowOutlineEarnings();
    }

    private void ShowOutlineEarnings()
    {
        // Init resets the list before SetList adds one row per soldier below.
        Manager.instace.outlineListPanel.Init();

        // The time away is the network time minus the saved "outlineTime", capped at 8 hours (28
        // 800 s). Ten hours away therefore counts as 28 800 seconds.
        int second = (int)(Manager.instace.urlTime - DateTime.Parse(PlayerPrefs.GetString("outlineTime"))).TotalSeconds;


        if (second > 60 * 60 * 8) second = 60 * 60 * 8;
        // No network time, or a save newer than it, counts as no time away.
        if (second < 0) second = 0;

        gold = 0;

        for (int i = 0; i < Manager.instace.soldierInfoItemList.Count; i++)
        {
            // Damage is DPS times seconds; a DPS of 50 over 600 s gives 30 000. A result above
            // 9E18 or below zero is treated as overflow and set to LIM.longMax.
            long damage = (long)(Manager.instace.soldierInfoItemList[i].DPS * second);
            if (damage > 9E18 || damage < 0) damage = LIM.longMax;
            // The sum can wrap to a negative value, which is capped after the loop.
            outlineDamage += damage;

            Manager.instace.outlineListPanel.SetList(Manager.instace.soldierInfoItemList[i].soldierImage.sprite,
                Manager.instace.soldierInfoItemList[i].soldier.name, damage);

            // Once the gold total has wrapped negative, later additions are skipped and the total
            // is capped below.
            if (gold >=0)
            gold += (long)(damage * Manager.instace.soldierInfoItemList[i].GoldRate);
        }
        if (gold<0)gold=LIM.longMax;

        outlineDamage= outlineDamage < 0 ? LIM.longMax : outlineDamage;

        mark.enabled = true;
        listBg.gameObject.SetActive(true);
        // The label shows the base gold; AdsReward doubles it only when it is claimed.
        goldText.text = Manager.instace.NumShow(gold.ToString());

        // Each crystal amount is its production rate divided by its time value, multiplied by the
        // seconds away. A rate of 10 with a time of 5 over 100 s gives 200. Each amount is then
        // capped at LIM.crystalMax.
        outlinePower = (long)(Manager.instace.crystalPanel.PowerProduceRate / Manager.instace.crystalPanel.powerTime * second);
        outlineSpirit = (long)(Manager.instace.crystalPanel.SpiritProduceRate / Manager.instace.crystalPanel.spiritTime * second);
        outlineReality = (long)(Manager.instace.crystalPanel.RealityProduceRate / Manager.instace.crystalPanel.realityTime * second);
        outlineSoul = (long)(Manager.instace.crystalPanel.SoulProduceRate / Manager.instace.crystalPanel.soulTime * second);
        outlineTime = (long)(Manager.instace.crystalPanel.TimeProduceRate / Manager.instace.crystalPanel.timeTime * second);
        outlineSpace = (long)(Manager.instace.crystalPanel.SpaceProduceRate / Manager.instace.crystalPanel.spaceTime * second);

        outlinePower = outlinePower > LIM.crystalMax ? LIM.crystalMax : outlinePower;
        outlineSpirit = outlineSpirit > LIM.crystalMax ? LIM.crystalMax : outlineSpirit;
        outlineReality = outlineReality > LIM.crystalMax ? LIM.crystalMax : outlineReality;
        outlineSoul = outlineSoul > LIM.crystalMax ? LIM.crystalMax : outlineSoul;
        outlineTime = outlineTime > LIM.crystalMax ? LIM.crystalMax : outlineTime;
        outlineSpace = outlineSpace > LIM.crystalMax ? LIM.crystalMax : outlineSpace;

        powerText.text= Manager.instace.NumShow(outlinePower.ToString());
        spiritText.text = Manager.instace.NumShow(outlineSpirit.ToString());
        realityText.text = Manager.instace.NumShow(outlineReality.ToString());
        soulText.text = Manager.instace.NumShow(outlineSoul.ToString());
        timeText.text = Manager.instace.NumShow(outlineTime.ToString());
        spaceText.text = Manager.instace.NumShow(outlineSpace.ToString());
    }

    private void OnOutlineListClick()
    {
        // Opens the per-soldier damage list on top of this panel.
        Manager.instace.outlineListPanel.gameObject.SetActive(true);
    }
}
