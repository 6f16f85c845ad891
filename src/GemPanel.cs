/*
 * Runs a shop panel where rewarded ads pay out gems (on a 20-minute cooldown) and mxb (on a
 * 5-minute cooldown), gems buy gifts, gold or mxb, and mxb gates three mini-games opened under a
 * mask. Awake caches child UI and wires click handlers. OnEnable fills the localized texts and
 * prices, then requests the server time, whose callback SetTime unlocks the date-keyed purchases
 * and restores the gem cooldown. Both countdowns tick once per second through InvokeRepeating. The
 * ad reward methods credit payouts and restart them. Gift and mxb prices rise with each purchase
 * counted under the current date string, held in the field today.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using DG.Tweening;

public class GemPanel : MonoBehaviour
{
    #region 随机
    GameObject mask;
    GameObject slots, turntable, fruit;
    #endregion

    #region 广告
    Transform content;                      //容器
    Text adsDesText;                        //获得宝石数量
    Text remainingText;                     //剩余时间
    Text switchText;                        //兑换文字
    Text giftpriceText;                     //礼包价格文字
    Text switchBtnText;                     //兑换按钮文字
    Text switchGoldBtnText;                 //黄金按钮文字
    Text switchGoldText;                    //黄金兑换文字
    Text mxb_DesText;                       //获得木箱币数量
    Text mxb_RemainingText;                 //剩余时间
    Text totalMxbText;                      //持有木箱币数量
    Text slots_nameText;                    //老虎机
    Text slots_priceText;                   //老虎机价格
    Text slots_playBtnText;                 //老虎机
    Text turntable_nameText;                //转盘
    Text turntable_priceText;               //转盘价格
    Text turntable_playBtnText;             //转盘
    Text fruit_nameText;                    //水果
    Text fruit_priceText;                   //水果价格
    Text fruit_playBtnText;                 //水果
    Text mxbPriceText;                      //木箱币价格文字
    Text mxbSwitchText;                     //木箱币兑换文字
    Text mxbSwitchBtnText;                  //木箱币兑换按钮文字
    Button watchBtn;
    Button switchGiftBtn;                   //兑换礼包按钮
    Button switchGoldBtn;                   //兑换黄金按钮
    Button mxb_watchBtn;
    Button slotsPlayBtn;                    //老虎机
    Button turntablePlayBtn;                //转盘
    Button fruitPlayBtn;                    //水果
    Button purchasingBtn;
    Button mxbSwitchBtn;                    //木箱币兑换按钮
    Image gemAdsBtnImage, mxbAdsBtnImage;   
    /// <summary>
    /// Index 0 is shown when an ad can play, index 1 when it cannot; both are loaded in Awake and
    /// chosen in SetAdsState.
    /// </summary>
    Sprite[] adIcons = new Sprite[2];
    readonly int adsRewardGem = 10;             //每次获得宝石数量
    readonly int gemAdsTimeGap = 20 * 60;       //获取宝石广告间隔，20分钟
    /// <summary>
    /// Seconds left before another gem ad may be watched; 0 means the watch button works.
    /// </summary>
    public int remainingTime;                   //获取宝石广告剩余时间
    const int buyGiftBasePrice = 20;            //基础价格
    const int switchGold_GemCount = 20;         //兑换宝石数
    const int buyMxbBasePrice = 20;

    /// <summary>
    /// Gold paid by one gold exchange, recomputed on every OnEnable.
    /// </summary>
    long switchGold;                            //黄金数
    const int switchGoldMin = 500000;           //最小值

    int mxb_remainingTime;                      //获取木箱币广告剩余时间
    const int mxb_adsTimeGap = 5 * 60;          //获取木箱币广告间隔，5分钟
    const int mxb_reward = 5;                   //每次获得木箱币数量
    #endregion

    #region 宝石消耗
    public const int slotsPrice = 5;            //木箱币消耗
    public const int turntablePrice = 3;        //木箱币消耗
    public const int fruitPrice = 10;           //木箱币消耗
    #endregion

    #region 其他
    GameObject purchasingPanel;     
    /// <summary>
    /// Starts as the short-date form of DateTime.MinValue, which SetTime treats as "no server date
    /// yet". It is also the suffix of the daily purchase-count keys, so counts restart when the
    /// date string changes.
    /// </summary>
    string today = DateTime.MinValue.ToShortDateString();
    /// <summary>
    /// Keeps StartGemAdsTimer to a single restore per component lifetime, though SetTime runs on
    /// every enable.
    /// </summary>
    bool gemAdTimeStarted;

    /// <summary>
    /// The formatted strings are kept so OnEnable can redraw the last shown countdown without
    /// waiting for a tick.
    /// </summary>
    int min, sec;
    string min_str, sec_str;
    int mxb_min, mxb_sec;
    string mxb_minStr, mxb_secStr;
    #endregion

    //木箱币
    public int Mxb
    {
        // Writes through to PlayerPrefs and refreshes the total label, so it needs Awake to have
        // set totalMxbText. Reading an absent key gives 0.
        set
        {
            PlayerPrefs.SetInt("mxb", value);
            totalMxbText.text = value.ToString();
        }
        get
        {
            return PlayerPrefs.GetInt("mxb");
        }
    }

    #region 生命周期
    /// <summary>
    /// Every path below must exist under this panel; a missing child makes the chained Find or
    /// GetComponent throw.
    /// </summary>
    void Awake()
    {
        content = transform.Find("bg/scroll/content");

        adsDesText = content.Find("gemAds/desText").GetComponent<Text>();
        remainingText = content.Find("gemAds/remainingText").GetComponent<Text>();
        watchBtn = content.Find("gemAds/watchBtn").GetComponent<Button>();
        watchBtn.onClick.AddListener(OnWatchAdsClick);
        
        switchText = content.Find("switchGift/switchText").GetComponent<Text>();
        giftpriceText = content.Find("switchGift/giftpriceText").GetComponent<Text>();
        switchGiftBtn = content.Find("switchGift/switchBtn").GetComponent<Button>();
        switchBtnText = switchGiftBtn.transform.Find("Text").GetComponent<Text>();
        switchGiftBtn.onClick.AddListener(OnSwitchGiftClick);

        switchGoldText = content.Find("switchGold/switchText").GetComponent<Text>();
        switchGoldBtn = content.Find("switchGold/switchBtn").GetComponent<Button>();
        switchGoldBtnText = switchGoldBtn.transform.Find("Text").GetComponent<Text>();
        switchGoldBtn.onClick.AddListener(OnSwitchGoldClick);

        mxb_DesText = content.Find("mxbAds/desText").GetComponent<Text>();
        mxb_RemainingText = content.Find("mxbAds/remainingText").GetComponent<Text>();
        mxb_watchBtn = content.Find("mxbAds/watchBtn").GetComponent<Button>();
        mxb_watchBtn.onClick.AddListener(OnMxbAdsClick);

        //老虎机
        totalMxbText = content.Find("slots/totalMxbText").GetComponent<Text>();
        slots_nameText = content.Find("slots/slots/name").GetComponent<Text>();
        slots_priceText = content.Find("slots/slots/price").GetComponent<Text>();
        slotsPlayBtn = content.Find("slots/slots/playBtn").GetComponent<Button>();
        slots_playBtnText = slotsPlayBtn.transform.Find("Text").GetComponent<Text>();
        slotsPlayBtn.onClick.AddListener(OnSlotsPlayClick);
        //转盘
        turntable_nameText = content.Find("turntable/name").GetComponent<Text>();
        turntable_priceText = content.Find("turntable/price").GetComponent<Text>();
        turntablePlayBtn = content.Find("turntable/playBtn").GetComponent<Button>();
        turntable_playBtnText = turntablePlayBtn.transform.Find("Text").GetComponent<Text>();
        turntablePlayBtn.onClick.AddListener(OnTurntablePlayClick);
        //水果
        fruit_nameText = content.Find("fruit/name").GetComponent<Text>();
        fruit_priceText = content.Find("fruit/price").GetComponent<Text>();
        fruitPlayBtn = content.Find("fruit/playBtn").GetComponent<Button>();
        fruit_playBtnText = fruitPlayBtn.transform.Find("Text").GetComponent<Text>();
        fruitPlayBtn.onClick.AddListener(OnFruitClick);
        mask = transform.Find("mask").gameObject;
        slots = mask.transform.Find("slots").gameObject;
        turntable = mask.transform.Find("turntable").gameObject;
        fruit = mask.transform.Find("fruit").gameObject;
        gemAdsBtnImage = watchBtn.GetComponent<Image>();
        mxbAdsBtnImage = mxb_watchBtn.GetComponent<Image>();
        adIcons[0] = Resources.Load("Texture/看视频", typeof(Sprite)) as Sprite;
        adIcons[1] = Resources.Load("Texture/断网图标", typeof(Sprite)) as Sprite;
        purchasingPanel = transform.Find("purchasingPanel").gameObject;
        purchasingBtn = content.Find("purchasingBtn").GetComponent<Button>();
        purchasingBtn.onClick.AddListener(() =>
        {
            purchasingPanel.SetActive(true);
        });
        mxbPriceText = content.Find("switchMxb/mxbPriceText").GetComponent<Text>();
        mxbSwitchText = content.Find("switchMxb/mxbSwitchText").GetComponent<Text>();
        mxbSwitchBtnText = content.Find("switchMxb/mxbSwitchBtn/Text").GetComponent<Text>();
        mxbSwitchBtn = content.Find("switchMxb/mxbSwitchBtn").GetComponent<Button>();
        mxbSwitchBtn.onClick.AddListener(OnMxbSwitchClick);

        //TapTap
        if (Manager.instace.uM.channel == Channel.TapTap)
        {
            // The first check runs immediately, then every 300 seconds, until ShowPurchasingPanel
            // cancels it.
            InvokeRepeating("ShowPurchasingPanel", 0, 300);
        }
    }

    void OnEnable()
    {
        //宝石广告
        adsDesText.text = Manager.instace.baseLanguage[56].Replace("[value]", (PlayerPrefs.GetInt("ads") + adsRewardGem).ToString());
        // While cooling down, this reuses the strings cached by the last tick. Otherwise it shows
        // zero.
        if (remainingTime > 0)
        {
            remainingText.text = Manager.instace.baseLanguage[57] + min_str + "：" + sec_str;
        }
        else
        {
            remainingText.text = Manager.instace.baseLanguage[57] + "00：00";
        }
        //木箱币广告
        mxb_DesText.text = Manager.instace.baseLanguage[56].Replace("[value]", mxb_reward.ToString());
        if (mxb_remainingTime > 0)
        {
            mxb_RemainingText.text = Manager.instace.baseLanguage[57] + mxb_minStr + "：" + mxb_secStr;
        }
        else
        {
            mxb_RemainingText.text = Manager.instace.baseLanguage[57] + "00：00";
        }
        //转换礼包最高价
        switchText.text = Manager.instace.baseLanguage[59];
        // The gem-ad reward shown above is ads count plus 10. For example, ads = 3 shows 13.
        switchBtnText.text = Manager.instace.baseLanguage[8];
        //黄金
        switchGold = long.Parse(PlayerPrefs.GetString("damagedMin")) * 5;
        // Gold paid is five times the stored damagedMin, clamped to [500000, LIM.longMax]. For
        // example, damagedMin 40000 gives 200000, which is raised to 500000. An empty or
        // non-numeric stored string makes long.Parse throw.
        if (switchGold > LIM.longMax)
        {
            switchGold = LIM.longMax;
        }
        else if(switchGold < switchGoldMin)
        {
            switchGold = switchGoldMin;
        }
        switchGoldText.text = Manager.instace.baseLanguage[66].Replace("[value]", switchGold_GemCount.ToString()).Replace("[gold]", Manager.instace.NumShow(switchGold.ToString()));
        switchGoldBtnText.text = Manager.instace.baseLanguage[8];
        //木箱币
        totalMxbText.text = Mxb.ToString();
        //随机
        slots_nameText.text = Manager.instace.baseLanguage[69];
        turntable_nameText.text = Manager.instace.baseLanguage[70];
        fruit_nameText.text = Manager.instace.baseLanguage[71];
        slots_playBtnText.text = turntable_playBtnText.text = fruit_playBtnText.text = Manager.instace.baseLanguage[67];
        slots_priceText.text = Manager.instace.baseLanguage[68].Replace("[value]", slotsPrice.ToString());
        turntable_priceText.text = Manager.instace.baseLanguage[68].Replace("[value]", turntablePrice.ToString());
        fruit_priceText.text = Manager.instace.baseLanguage[68].Replace("[value]", fruitPrice.ToString());
        mxbSwitchText.text = Manager.instace.baseLanguage[117];
        mxbSwitchBtnText.text = Manager.instace.baseLanguage[8];

        // Refreshes the ad icons each time the panel opens, since ad availability may have changed
        // while it was hidden.
        SetAdsState();
        // Prices use today as it stands now, which is the sentinel date until SetTime has run
        // once.
        giftpriceText.text = GiftCurPrice.ToString();
        mxbPriceText.text = MxbCurPrice.ToString();

        // SetTime is passed as the callback for the time request.
        StartCoroutine(Manager.instace.GetTime(SetTime));
    }

    /// <summary>
    /// Public so code outside the panel can refresh the icons. It returns early when Awake has not
    /// yet cached the images.
    /// </summary>
    public void SetAdsState()
    {
        if (gemAdsBtnImage == null)
        {
            return;
        }
        // Rewinds and kills any running shake tween first, so a second call does not stack loops
        // on the button.
        OnDisable();
        //gem
        if (Manager.instace.yomob.CouldShowAds(Yomob.AdsType.Gem))
        {
            // An available ad gets the video icon with its rotation squared to zero.
            gemAdsBtnImage.sprite = adIcons[0];
            gemAdsBtnImage.transform.localEulerAngles = Vector3.zero;
        }
        else
        {
            gemAdsBtnImage.sprite = adIcons[1];
            // Unavailable ads show the offline icon with an endless yoyo shake; OnDisable rewinds
            // and kills it.
            gemAdsBtnImage.transform.DORotate(new Vector3(0, 0, 20), 0.1f).SetLoops(-1, LoopType.Yoyo);
        }
        //mxb
        if (Manager.instace.yomob.CouldShowAds(Yomob.AdsType.Mxb))
        {
            mxbAdsBtnImage.sprite = adIcons[0];
            mxbAdsBtnImage.transform.localEulerAngles = Vector3.zero;
        }
        else
        {
            mxbAdsBtnImage.sprite = adIcons[1];
            mxbAdsBtnImage.transform.DORotate(new Vector3(0, 0, 20), 0.1f).SetLoops(-1, LoopType.Yoyo);
        }
        // Resizes each button image to its new sprite's size.
        gemAdsBtnImage.SetNativeSize();
        mxbAdsBtnImage.SetNativeSize();
    }

    /// <summary>
    /// Rewind comes before kill so the icon returns to its starting rotation; killing alone would
    /// leave it at whatever angle the shake had reached.
    /// </summary>
    void OnDisable()
    {
        gemAdsBtnImage.transform.DORewind();
        mxbAdsBtnImage.transform.DORewind();
        gemAdsBtnImage.transform.DOKill();
        mxbAdsBtnImage.transform.DOKill();
    }

    /// <summary>
    /// Callback after the server time request. The exchange buttons stay locked without a real
    /// date, because their daily counters are keyed by it.
    /// </summary>
    public void SetTime()
    {
        today = Manager.instace.urlTime.ToShortDateString();
        if (today == DateTime.MinValue.ToShortDateString())
        {
            switchGiftBtn.interactable = false;
            mxbSwitchBtn.interactable = false;
        }
        else
        {
            switchGiftBtn.interactable = true;
            mxbSwitchBtn.interactable = true;
            StartGemAdsTimer();
        }
    }

    void Start()
    {
        // The mxb cooldown is not restored from storage; each launch begins with the full 5-minute
        // wait.
        mxb_remainingTime = mxb_adsTimeGap;
        InvokeRepeating("UpdateMxbAdsRemainingTime", 0, 1);

        // Start hides the panel after setting up timers; the countdowns run on while it is
        // hidden, as Invoke keeps running on inactive objects.
        gameObject.SetActive(false);
    }
    #endregion
    /// <summary>
    /// Restores the gem cooldown across sessions from values stored in PlayerPrefs.
    /// </summary>
    void StartGemAdsTimer()
    {
        if (gemAdTimeStarted)
        {
            return;
        }
        gemAdTimeStarted = true;
        CancelInvoke("UpdateAdsRemainingTime");
        // Subtracts the seconds elapsed since the stored outlineTime. For example, 600 saved with
        // 250 seconds elapsed leaves 350; with 900 elapsed, the result is clamped to 0.
        if (PlayerPrefs.HasKey("adsRemainingTime"))
        {
            int outlineSec = (int)(Manager.instace.urlTime - DateTime.Parse(PlayerPrefs.GetString("outlineTime"))).TotalSeconds;
            remainingTime = PlayerPrefs.GetInt("adsRemainingTime") - outlineSec;
            if (remainingTime < 0)
            {
                remainingTime = 0;
            }
        }
        else
        {
            remainingTime = 0;
        }
        // The earlier CancelInvoke keeps this from stacking a second once-per-second tick.
        InvokeRepeating("UpdateAdsRemainingTime", 0, 1);
    }

    #region 广告
    /// <summary>
    /// Clicks during the cooldown are ignored; otherwise the ad request goes to the yomob object.
    /// </summary>
    void OnWatchAdsClick()
    {
        if (remainingTime > 0)
        {
            return;
        }
        Manager.instace.yomob.ShowAds(Yomob.AdsType.Gem);
    }

    /// <summary>
    /// Called when a gem ad pays out. Pays ads count plus 10 gems.
    /// </summary>
    public void AdsGemReward()
    {
        //数量
        Manager.instace.Gem += (PlayerPrefs.GetInt("ads") + adsRewardGem);
        // The count rises by one per watch up to 40. The first watch pays 10, the next 11, capping
        // at 50.
        int tempAdsTime = PlayerPrefs.GetInt("ads") + 1;
        if (tempAdsTime > 40)
        {
            tempAdsTime = 40;
        }
        PlayerPrefs.SetInt("ads", tempAdsTime);
        //计时
        remainingTime = gemAdsTimeGap;
        // Restarts the 1200-second countdown; the first tick runs at once.
        InvokeRepeating("UpdateAdsRemainingTime", 0, 1);
        adsDesText.text = Manager.instace.baseLanguage[56].Replace("[value]", (PlayerPrefs.GetInt("ads") + adsRewardGem).ToString());
    }

    /// <summary>
    /// Called once per second. It decrements, then formats zero-padded minutes and seconds with a
    /// full-width colon, and stops itself at zero. For example, from 1200 the first tick shows
    /// 19：59.
    /// </summary>
    void UpdateAdsRemainingTime()
    {
        if (remainingTime <= 0)
        {
            remainingText.text = Manager.instace.baseLanguage[57] + "00：00";
            CancelInvoke("UpdateAdsRemainingTime");
        }
        else
        {
            remainingTime--;
            min = remainingTime / 60;
            sec = remainingTime % 60;
            min_str = min > 9 ? min.ToString() : "0" + min.ToString();
            sec_str = sec > 9 ? sec.ToString() : "0" + sec.ToString();
            remainingText.text = Manager.instace.baseLanguage[57] + min_str + "：" + sec_str;
        }
    }

    void OnMxbAdsClick()
    {
        if (mxb_remainingTime > 0)
        {
            return;
        }
        Manager.instace.yomob.ShowAds(Yomob.AdsType.Mxb);
    }

    /// <summary>
    /// Called when an mxb ad pays out. Adds 5 through the Mxb setter, which also updates the label,
    /// then restarts the 300-second countdown.
    /// </summary>
    public void MxbAdsReward()
    {
        //数量
        Mxb += mxb_reward;
        //计时
        mxb_remainingTime = mxb_adsTimeGap;
        InvokeRepeating("UpdateMxbAdsRemainingTime", 0, 1);
    }

    /// <summary>
    /// Same scheme as the gem countdown. For example, 300 first shows 04：59.
    /// </summary>
    void UpdateMxbAdsRemainingTime()
    {
        if (mxb_remainingTime <= 0)
        {
            mxb_RemainingText.text = Manager.instace.baseLanguage[57] + "00：00";
            CancelInvoke("UpdateMxbAdsRemainingTime");
        }
        else
        {
            mxb_remainingTime--;
            mxb_min = mxb_remainingTime / 60;
            mxb_sec = mxb_remainingTime % 60;
            mxb_minStr = mxb_min > 9 ? mxb_min.ToString() : "0" + mxb_min.ToString();
            mxb_secStr = mxb_sec > 9 ? mxb_sec.ToString() : "0" + mxb_sec.ToString();
            mxb_RemainingText.text = Manager.instace.baseLanguage[57] + mxb_minStr + "：" + mxb_secStr;
        }
    }
    #endregion

    #region 兑换礼包
    /// <summary>
    /// 20 gems times (purchases today + 1). With 0 bought the price is 20; with 2 bought it is 60.
    /// </summary>
    int GiftCurPrice
    {
        get
        {
            return buyGiftBasePrice * (PlayerPrefs.GetInt("buyGiftCountToday_" + today) + 1);
        }
    }
    /// <summary>
    /// Short of gems, the gem label pulses and nothing is bought.
    /// </summary>
    void OnSwitchGiftClick()
    {
        if (Manager.instace.Gem < GiftCurPrice)
        {
            Manager.instace.ScaleTween(Manager.instace.gemText.transform, 1.5f);
            return;
        }
        // The price is read again after the count rises, so the label shows the next purchase's
        // price.
        Manager.instace.Gem -= GiftCurPrice;
        PlayerPrefs.SetInt("buyGiftCountToday_" + today, PlayerPrefs.GetInt("buyGiftCountToday_" + today) + 1);
        giftpriceText.text = GiftCurPrice.ToString();
        Manager.instace.giftPanel.Gift++;
        // Killing the tween and resetting scale first keeps rapid clicks from compounding the 1 →
        // 1.05 → 1 pulse.
        switchText.transform.DOKill();
        switchText.transform.localScale = new Vector3(1f, 1f);
        switchText.transform.DOScale(1.05f, 0.1f).SetLoops(2, LoopType.Yoyo);
    }

    /// <summary>
    /// Same formula as the gift price, with its own daily counter.
    /// </summary>
    int MxbCurPrice
    {
        get
        {
            return buyMxbBasePrice * (PlayerPrefs.GetInt("buyMxbCountToday_" + today) + 1);
        }
    }
    void OnMxbSwitchClick()
    {
        if (Manager.instace.Gem < MxbCurPrice)
        {
            Manager.instace.ScaleTween(Manager.instace.gemText.transform, 1.5f);
            return;
        }
        Manager.instace.Gem -= MxbCurPrice;
        PlayerPrefs.SetInt("buyMxbCountToday_" + today, PlayerPrefs.GetInt("buyMxbCountToday_" + today) + 1);
        mxbPriceText.text = MxbCurPrice.ToString();
        // Each purchase yields 80 mxb, saved and shown through the setter.
        Mxb += 80;
        mxbSwitchText.transform.DOKill();
        mxbSwitchText.transform.localScale = new Vector3(1f, 1f);
        mxbSwitchText.transform.DOScale(1.05f, 0.1f).SetLoops(2, LoopType.Yoyo);
    }
    #endregion

    /// <summary>
    /// Fixed 20 gems for switchGold gold, with no daily counter and no need for the server date.
    /// </summary>
    void OnSwitchGoldClick()
    {
        if (Manager.instace.Gem < switchGold_GemCount)
        {
            Manager.instace.ScaleTween(Manager.instace.gemText.transform, 1.5f);
            return;
        }
        Manager.instace.Gem -= switchGold_GemCount;

        Manager.instace.Gold += switchGold;
    }
    #region 随机玩法
    /// <summary>
    /// Each play click only checks the mxb balance against its price, then shows that game under
    /// the mask; nothing is deducted in these methods.
    /// </summary>
    void OnSlotsPlayClick()
    {
        if (Mxb < slotsPrice)
        {
            Manager.instace.ScaleTween(totalMxbText.transform, 1.2f);
            return;
        }
        mask.SetActive(true);
        slots.SetActive(true);
    }
    void OnTurntablePlayClick()
    {
        if (Mxb < turntablePrice)
        {
            Manager.instace.ScaleTween(totalMxbText.transform, 1.2f);
            return;
        }
        mask.SetActive(true);
        turntable.SetActive(true);
    }
    void OnFruitClick()
    {
        if (Mxb < fruitPrice)
        {
            Manager.instace.ScaleTween(totalMxbText.transform, 1.2f);
            return;
        }
        mask.SetActive(true);
        fruit.SetActive(true);
    }
    /// <summary>
    /// The first call with the flag unset only sets it, so the button appears at the next check 300
    /// seconds later. Because the flag persists, later launches show it on the first call.
    /// </summary>
    void ShowPurchasingPanel()
    {
        if (PlayerPrefs.GetInt("purchasing") == 1)
        {
            purchasingBtn.gameObject.SetActive(true);
            CancelInvoke("ShowPurchasingPanel");
        }
        else
        {
            PlayerPrefs.SetInt("purchasing", 1);
        }
    }
    #endregion
}
