/*
 * Drives the settings panel. Awake loads the toggle sprites, finds each button and label under the
 * scrolled content, wires the click handlers, and restores the music, memory and daily share
 * reward state from PlayerPrefs. OnEnable fills the labels from Manager's baseLanguage table.
 * Sharing starts the Share component's capture while ShowLogo briefly hides the panel and overlays
 * a logo. A successful share calls back into ShareReward, which pays the amounts shown in the
 * labels and locks the reward until the date changes.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SetPanel : MonoBehaviour {

    private Transform content;

    private Button musicBtn;
    private Button languageBtn;
    private Button outlineListBtn;
    private Button bossBtn;
    private Button memoryBtn;
    private Button onlineDamageBtn;
    private Button shareBtn;

    private Text musicText;
    private Text languageText;
    private Text outlineText;
    private Text bossBtnText;
    private Text memoryBtnText;
    private Text onlineDamageBtnText;
    private Text shareBtnText;
    private Text reward_0_Text;
    private Text reward_1_Text;
    private Text confirmBtnText;
    private Text CDKeyBtnText;

    private Image musicImage;
    private Image cImage;
    private Image eImage;
    private Image memoryInamge;
    private Image reward_1_Image;

    private Transform CDKey;
    private InputField inputField;

    private OutlineListPanel onlineListPanel;

    /// <summary>
    /// Each sprite pair is indexed by the stored flag: 0 for off or unselected, 1 for on or
    /// selected.
    /// </summary>
    private Sprite[] musicSprite = new Sprite[2];
    private Sprite[] cSprite = new Sprite[2];
    private Sprite[] eSprite = new Sprite[2];
    private Sprite[] memorySprite = new Sprite[2];

    /// <summary>
    /// Set when the share reward is paid, so repeated success callbacks on this panel instance
    /// cannot pay twice.
    /// </summary>
    private bool getingReward;

    /// <summary>
    /// Counts rewarded shares; the setter caps the stored value at 7, which bounds the gold reward
    /// exponent.
    /// </summary>
    private int ShareCount {
        get { return PlayerPrefs.GetInt("share"); }
        set { PlayerPrefs.SetInt("share", value > 7 ? 7 : value); }
    }


    private void Awake() {
        musicSprite[0] = Resources.Load("Texture/声音关", typeof(Sprite)) as Sprite;
        musicSprite[1] = Resources.Load("Texture/声音开", typeof(Sprite)) as Sprite;
        cSprite[0] = Resources.Load("Texture/中文未选", typeof(Sprite)) as Sprite;
        cSprite[1] = Resources.Load("Texture/中文已选", typeof(Sprite)) as Sprite;
        eSprite[0] = Resources.Load("Texture/英语未选", typeof(Sprite)) as Sprite;
        eSprite[1] = Resources.Load("Texture/英语选中", typeof(Sprite)) as Sprite;
        memorySprite[0] = Resources.Load("Texture/性能图标0", typeof(Sprite)) as Sprite;
        memorySprite[1] = Resources.Load("Texture/性能图标1", typeof(Sprite)) as Sprite;

        content = transform.Find("Image/view/content");

        // 音乐
        musicBtn = content.Find("musicBtn").GetComponent<Button>();
        languageBtn = content.Find("languageBtn").GetComponent<Button>();
        outlineListBtn = content.Find("outlineListBtn").GetComponent<Button>();
        bossBtn = content.Find("bossBtn").GetComponent<Button>();
        memoryBtn = content.Find("memoryBtn").GetComponent<Button>();
        shareBtn = content.Find("shareBtn").GetComponent<Button>();

        musicText = musicBtn.transform.Find("Text").GetComponent<Text>();
        languageText = languageBtn.transform.Find("Text").GetComponent<Text>();
        outlineText = outlineListBtn.transform.Find("Text").GetComponent<Text>();
        bossBtnText = bossBtn.transform.Find("Text").GetComponent<Text>();
        memoryBtnText = memoryBtn.transform.Find("Text").GetComponent<Text>();
        shareBtnText = shareBtn.transform.Find("Text").GetComponent<Text>();

        musicImage = musicBtn.transform.Find("Image").GetComponent<Image>();
        cImage = languageBtn.transform.Find("cImage").GetComponent<Image>();
        eImage = languageBtn.transform.Find("eImage").GetComponent<Image>();

        memoryInamge = memoryBtn.transform.Find("Image").GetComponent<Image>();
        reward_0_Text = shareBtn.transform.Find("reward_0_Text").GetComponent<Text>();
        reward_1_Text = shareBtn.transform.Find("reward_1_Text").GetComponent<Text>();
        reward_1_Image = reward_1_Text.transform.Find("Image").GetComponent<Image>();

        // 伤害列表
        onlineDamageBtn = content.Find("onlineDamageBtn").GetComponent<Button>();
        onlineDamageBtnText = onlineDamageBtn.transform.Find("Text").GetComponent<Text>();
        // The damage list panel is found under Manager's transform, not under this panel.
        onlineListPanel = Manager.instace.transform.Find("onlineListPanel").GetComponent<OutlineListPanel>();

        CDKeyBtnText = content.Find("CDKeyBtn/Text").GetComponent<Text>();
        CDKey = transform.Find("CDKey");
        inputField = CDKey.Find("input").GetComponent<InputField>();
        confirmBtnText = CDKey.Find("confirmBtn/Text").GetComponent<Text>();

        content.Find("CDKeyBtn").GetComponent<Button>().onClick.AddListener(OnCDKeyClick);
        CDKey.Find("confirmBtn").GetComponent<Button>().onClick.AddListener(OnCDKeyConfirmClick);

        musicBtn.onClick.AddListener(OnMusicClick);
        languageBtn.onClick.AddListener(OnLanguageClick);
        outlineListBtn.onClick.AddListener(OnOutlineListClick);
        bossBtn.onClick.AddListener(OnBossClick);
        memoryBtn.onClick.AddListener(OnMemoryClick);
        shareBtn.onClick.AddListener(OnShareClick);
        onlineDamageBtn.onClick.AddListener(OnOnlineDamageClick);

        // The stored flags index the sprite arrays directly, so only 0 or 1 are valid; an unset
        // key reads as 0.
        memoryInamge.sprite = memorySprite[PlayerPrefs.GetInt("memory")];
        musicImage.sprite = musicSprite[PlayerPrefs.GetInt("music")];

        // Short date strings are compared, so once a share is rewarded both reward labels stay
        // hidden until the calendar date changes, and ShareReward checks that visibility before
        // paying.
        if (System.DateTime.Today.ToShortDateString() == PlayerPrefs.GetString("shareTime")) {
            reward_0_Text.gameObject.SetActive(false);
            reward_1_Text.gameObject.SetActive(false);
        } else {
            // The first rewarded share shows one icon and later shares show another, matching the
            // two currencies that ShareReward credits.
            if (ShareCount == 0) {
                reward_1_Image.sprite = Resources.Load("Texture/宝石", typeof(Sprite)) as Sprite;
            } else {
                reward_1_Image.sprite = Resources.Load("Texture/游戏币", typeof(Sprite)) as Sprite;
            }

            // The gold shown is 10000 times 10 to the ShareCount power: 10000 at count 0, 1000000
            // at count 2, and 100000000000 at the cap of 7.
            reward_0_Text.text = "+" + (10000L * (long)Mathf.Pow(10, ShareCount));
            // The second reward is always 5; ShareReward parses both label texts back to get the
            // payout.
            reward_1_Text.text = 5.ToString();
        }
    }

    /// <summary>
    /// Labels are refreshed on every enable so a language switch shows up; OnLanguageClick also
    /// calls this directly.
    /// </summary>
    private void OnEnable() {
        musicText.text = Manager.instace.baseLanguage[46];
        languageText.text = Manager.instace.baseLanguage[48];
        outlineText.text = Manager.instace.baseLanguage[49];
        shareBtnText.text = Manager.instace.baseLanguage[47];
        memoryBtnText.text = Manager.instace.baseLanguage[72];
        bossBtnText.text = Manager.instace.baseLanguage[75];
        onlineDamageBtnText.text = Manager.instace.baseLanguage[82];
        CDKeyBtnText.text = Manager.instace.baseLanguage[109];
        confirmBtnText.text = Manager.instace.baseLanguage[16];
    }

    // 音乐点击
    private void OnMusicClick() {
        // Turning music on starts Manager's PlayBgm coroutine on this component; turning it off
        // clears the Manager audio clip.
        if (PlayerPrefs.GetInt("music") == 0) {
            PlayerPrefs.SetInt("music", 1);
            musicImage.sprite = musicSprite[1];
            StartCoroutine(Manager.instace.PlayBgm());

        } else {
            PlayerPrefs.SetInt("music", 0);
            musicImage.sprite = musicSprite[0];
            Manager.instace._audio.clip = null;
        }
    }

    // 语言点击
    private void OnLanguageClick() {
        // Any stored value other than Chinese, including an unset key, switches to Chinese.
        if (PlayerPrefs.GetString("language") == "Chinese") {
            PlayerPrefs.SetString("language", "English");
            cImage.sprite = cSprite[0];
            eImage.sprite = eSprite[1];
            // SetNativeSize resizes each image to match the sprite just assigned.
            cImage.SetNativeSize();
            eImage.SetNativeSize();
        } else {
            PlayerPrefs.SetString("language", "Chinese");
            cImage.sprite = cSprite[1];
            eImage.sprite = eSprite[0];
            cImage.SetNativeSize();
            eImage.SetNativeSize();
        }

        // Manager.LoadData runs first, then OnEnable re-reads every label string from
        // baseLanguage.
        Manager.instace.LoadData();
        OnEnable();
    }

    // 副本列表点击
    private void OnOutlineListClick() {
        Manager.instace.outlineListPanel.gameObject.SetActive(true);
    }

    // boss点击
    private void OnBossClick() {
        Manager.instace.boss.bossResistancePanel.gameObject.SetActive(true);
    }

    // 在线伤害按钮点击
    private void OnOnlineDamageClick() {
        // Init runs before any rows are added; each soldier info item then adds its sprite,
        // soldier name and total damage, in list order.
        onlineListPanel.Init();

        for (int i = 0; i < Manager.instace.soldierInfoItemList.Count; i++) {
            onlineListPanel.SetList(Manager.instace.soldierInfoItemList[i].soldierImage.sprite, Manager.instace.soldierInfoItemList[i].soldier.name, Manager.instace.soldierInfoItemList[i].totalDamage);
        }

        onlineListPanel.title = Manager.instace.baseLanguage[83];
        onlineListPanel.gameObject.SetActive(true);
    }

    // 性能优化点击
    private void OnMemoryClick() {
        // Manager's memoryUp flag and the stored memory key are kept in step, and the sprite index
        // follows them.
        if (Manager.instace.memoryUp) {
            Manager.instace.memoryUp = false;
            PlayerPrefs.SetInt("memory", 0);
            memoryInamge.sprite = memorySprite[0];

        } else {
            Manager.instace.memoryUp = true;
            PlayerPrefs.SetInt("memory", 1);
            memoryInamge.sprite = memorySprite[1];
        }
    }

    // CDKey点击
    private void OnCDKeyClick() {
        // Prefills the input with a localized string before the dialog pops in.
        inputField.text = Manager.instace.baseLanguage[110];

        // Scale starts at zero so the dialog grows from nothing once it is activated.
        CDKey.localScale = Vector3.zero;

        CDKey.gameObject.SetActive(true);
        CDKey.DOScale(1, 0.2f).SetEase(Ease.InQuad);
    }

    // CDKey确认点击
    private void OnCDKeyConfirmClick() {
        // The code is checked only after the shrink tween completes, and only a matching code
        // deactivates the dialog.
        CDKey.DOScale(0, 0.2f).SetEase(Ease.InQuad).onComplete = () => {
            HintPage hintPage = transform.Find("hintPage").GetComponent<HintPage>();

            // Carriage returns are stripped from the expected string, so a table entry ending in a
            // carriage return still matches the typed input.
            if (inputField.text == Manager.instace.baseLanguage[111].Replace("\r", string.Empty)) {
                CDKey.gameObject.SetActive(false);

                // The CDKey flag makes the reward one-time: the first match shows hint 0 and pays
                // 40 gems and 100000 gold, and later matches show hint 2 with nothing paid.
                if (PlayerPrefs.GetInt("CDKey") == 0) {
                    hintPage.SetInfo(0, 40, 100000);
                    Manager.instace.Gem += 40;
                    Manager.instace.Gold += 100000;
                    PlayerPrefs.SetInt("CDKey", 1);

                } else {
                    hintPage.SetInfo(2, 0, 0);
                }

            } else {
                // A mismatch shows hint 1 with no reward.
                hintPage.SetInfo(1, 0, 0);
            }
        };
    }

    // 分享点击
    private void OnShareClick() {
        // Both coroutines start in the same frame. ShowLogo hides the panel and shows a logo until
        // the end of that frame, which is when the screenshot is requested.
        StartCoroutine(GetComponent<Share>().ShareContent());
        StartCoroutine(ShowLogo());
    }

    public void ShareReward() {
        // Pays only while the reward labels are visible and no payout has happened yet, so a share
        // already rewarded today or a second callback does nothing.
        if (reward_0_Text.gameObject.activeSelf && !getingReward) {
            getingReward = true;
            // Amounts are parsed from the label texts set in Awake, with the leading plus sign
            // stripped.
            Manager.instace.Gold += long.Parse(reward_0_Text.text.Replace("+", string.Empty));

            // ShareCount is read before the increment below, so only the first rewarded share
            // credits gems; later shares add to the gem panel's Mxb.
            if (ShareCount == 0) {
                Manager.instace.Gem += int.Parse(reward_1_Text.text.Replace("+", string.Empty));
            } else {
                Manager.instace.gemPanel.Mxb += int.Parse(reward_1_Text.text.Replace("+", string.Empty));
            }

            reward_0_Text.gameObject.SetActive(false);
            reward_1_Text.gameObject.SetActive(false);
            // Stores today's short date so the next Awake hides the rewards, then raises
            // ShareCount, which makes the next day's gold ten times larger until the cap.
            PlayerPrefs.SetString("shareTime", System.DateTime.Today.ToShortDateString());
            ShareCount++;
        }
    }

    private IEnumerator ShowLogo() {
        // The first child and this object's own background image are hidden, so the panel is
        // absent from the frame captured at the end of this frame.
        var child = transform.GetChild(0);
        child.gameObject.SetActive(false);

        Image bg = GetComponent<Image>();
        bg.enabled = false;

        // The logo is parented to Manager's transform, scaled to 0.65, and given the sprite for
        // the stored language.
        Image logo = (Instantiate(Resources.Load("Prefab/shareLogo", typeof(GameObject)), Manager.instace.transform) as GameObject).GetComponent<Image>();
        logo.transform.localScale = new Vector3(0.65f, 0.65f);
        logo.sprite = PlayerPrefs.GetString("language") == "Chinese"? Resources.Load("Texture/c_logo", typeof(Sprite)) as Sprite : Resources.Load("Texture/e_logo", typeof(Sprite)) as Sprite;
        logo.SetNativeSize();

        // Waits for the end of frame, when the capture happens, before restoring the panel.
        yield return new WaitForEndOfFrame();

        bg.enabled = true;
        child.gameObject.SetActive(true);

        // The logo is removed 0.1 seconds after the panel is restored.
        Destroy(logo.gameObject, 0.1f);
    }
}
