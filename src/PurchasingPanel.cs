/*
 * Runs the gem shop through a payment SDK. Awake builds five fixed offers, a one-time gift bag and
 * four gem packs, and shows them as localized text. Each buy button opens a channel chooser in the
 * message panel and creates an order on the MobPay component added in Start; choosing Alipay or
 * WeChat then sends the payment. On success the matching PaySuccess method adds gems plus bonus to
 * Manager.instace.Gem, shows a message and reports the payment to Umeng for the current channel.
 * InAppPurchasing also uses the same panel, through ShowMsg, for timed status text.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using cn.paysdk.unity;

public class PurchasingPanel : MonoBehaviour
{
    private Transform content;
    private GameObject giftBag;
    private Button giftPayBtn;
    private Button item_0_payBtn;
    private Button item_1_payBtn;
    private Button item_2_payBtn;
    private Button item_3_payBtn;
    private Text giftText;
    private Text giftPayBtnText;
    private Text item_0_text;
    private Text item_0_payBtnText;
    private Text item_1_text;
    private Text item_1_payBtnText;
    private Text item_2_text;
    private Text item_2_payBtnText;
    private Text item_3_text;
    private Text item_3_payBtnText;
    private Text backText;

    /// <summary>
    /// Indexed by offer: 0 is the gift bag and 1 to 4 feed item_0 to item_3, so item N always uses
    /// entry N+1.
    /// </summary>
    private PurchasingInfo[] purchasingInfo;

    private Transform msgPanel;//购买状态信息面板
    private Text msgText;//购买状态文本
    private Text payText;//支付文本字体
    private Button alipayBtn;//选择支付宝按钮
    private Button wechatBtn;//选择微信按钮
    /// <summary>
    /// Added at runtime in Start rather than found in the hierarchy; every buy and channel button
    /// goes through it.
    /// </summary>
    MobPay mobPay;

    private void Awake()
    {
        // Each slot holds gemCount as the base amount and presentCount as the bonus, which is
        // shown with it and added on success. Price goes unchanged to the order and to analytics.
        purchasingInfo = new PurchasingInfo[5];
        for (sbyte i = 0; i < purchasingInfo.Length;i++)
        {
            switch (i)
            {
                case 0://礼包
                    purchasingInfo[i] = new PurchasingInfo { gemCount = 600,presentCount = 400,price = 6 };
                    break;
                case 1:
                    purchasingInfo[i] = new PurchasingInfo { gemCount = 600, presentCount = 0, price = 6 };                    
                    break;
                case 2:
                    purchasingInfo[i] = new PurchasingInfo { gemCount = 1200, presentCount = 200, price = 12 };
                    break;
                case 3:
                    purchasingInfo[i] = new PurchasingInfo { gemCount = 5000, presentCount = 1500, price = 50 };
                    break;
                case 4:
                    purchasingInfo[i] = new PurchasingInfo { gemCount = 10000, presentCount = 5000, price = 98 };
                    break;
            }
        }
        
        msgPanel = transform.Find("msgPanel");
        msgText = msgPanel.Find("Text").GetComponent<Text>();

        content = transform.Find("scroll/content");

        giftBag = content.Find("giftBag").gameObject;

        giftPayBtn = content.Find("giftBag/payBtn").GetComponent<Button>();
        item_0_payBtn = content.Find("item_0/payBtn").GetComponent<Button>();
        item_1_payBtn = content.Find("item_1/payBtn").GetComponent<Button>();
        item_2_payBtn = content.Find("item_2/payBtn").GetComponent<Button>();
        item_3_payBtn = content.Find("item_3/payBtn").GetComponent<Button>();

        
        giftPayBtnText = giftPayBtn.transform.Find("Text").GetComponent<Text>();
        item_0_payBtnText = item_0_payBtn.transform.Find("Text").GetComponent<Text>();
        item_1_payBtnText = item_1_payBtn.transform.Find("Text").GetComponent<Text>();
        item_2_payBtnText = item_2_payBtn.transform.Find("Text").GetComponent<Text>();
        item_3_payBtnText = item_3_payBtn.transform.Find("Text").GetComponent<Text>();

        giftText = content.Find("giftBag/Text").GetComponent<Text>();

        item_0_text = content.Find("item_0/Text").GetComponent<Text>();
        item_1_text = content.Find("item_1/Text").GetComponent<Text>();
        item_2_text = content.Find("item_2/Text").GetComponent<Text>();
        item_3_text = content.Find("item_3/Text").GetComponent<Text>();

        giftPayBtn.onClick.AddListener(OnGiftClick);
        item_0_payBtn.onClick.AddListener(OnItem_0_Click);
        item_1_payBtn.onClick.AddListener(OnItem_1_Click);
        item_2_payBtn.onClick.AddListener(OnItem_2_Click);
        item_3_payBtn.onClick.AddListener(OnItem_3_Click);


        backText = content.transform.Find("backBtn/Text").GetComponent<Text>();

        content.Find("backBtn").GetComponent<Button>().onClick.AddListener(delegate
        {
            gameObject.SetActive(false);
        });

        // After the gift bag has been bought once, the saved flag keeps it hidden each time the
        // panel is built.
        if (PlayerPrefs.GetInt("giftBag") == 1)//开启礼包状态
            giftBag.SetActive(false);

        // The runs of spaces pad the price away from the amount. Item 0 uses entry 1, which has no
        // bonus, so its text has no bonus line. Entry 2, for example, renders as the label,
        // "x1200", padding and "¥ 12.00", then a second line with [value] replaced by 200.
        item_0_text.text = Manager.instace.baseLanguage[91] + "x" + purchasingInfo[1].gemCount + "                   ¥ " + purchasingInfo[1].price.ToString("f2");
        item_1_text.text = Manager.instace.baseLanguage[91] + "x" + purchasingInfo[2].gemCount + "                     ¥ " + purchasingInfo[2].price.ToString("f2") + "\n" + Manager.instace.baseLanguage[92].Replace("[value]", purchasingInfo[2].presentCount.ToString());
        item_2_text.text = Manager.instace.baseLanguage[91] + "x" + purchasingInfo[3].gemCount + "                    ¥ " + purchasingInfo[3].price.ToString("f2") + "\n" + Manager.instace.baseLanguage[92].Replace("[value]", purchasingInfo[3].presentCount.ToString());
        item_3_text.text = Manager.instace.baseLanguage[91] + "x" + purchasingInfo[4].gemCount + "                  ¥ " + purchasingInfo[4].price.ToString("f2") + "\n" + Manager.instace.baseLanguage[92].Replace("[value]", purchasingInfo[4].presentCount.ToString());
    }

    private void OnEnable()
    {
        // Runs on every activation, after Awake on the first one, so the gift and button texts are
        // refreshed each time the shop opens; the item texts are set only once, in Awake.
        giftText.text = Manager.instace.baseLanguage[91] + "x" + purchasingInfo[0].gemCount + "     ¥ " + purchasingInfo[0].price.ToString("f2") + "     " + Manager.instace.baseLanguage[89] + "\n" + Manager.instace.baseLanguage[92].Replace("[value]", purchasingInfo[0].presentCount.ToString());
        giftPayBtnText.text = item_0_payBtnText.text = item_1_payBtnText.text = item_2_payBtnText.text = item_3_payBtnText.text = Manager.instace.baseLanguage[8];//选择付款
        backText.text = Manager.instace.baseLanguage[90];//返回
    }

    private void Start()
    {
        // payText and the channel buttons are found here rather than in Awake, so ShowMsg and
        // ShowPayChannel need Start to have run first.
        mobPay = this.gameObject.AddComponent<MobPay>();
        mobPay.purchasingPanel = this;
        payText = msgPanel.Find("payText").GetComponent<Text>();
        alipayBtn = payText.transform.Find("alipayBtn").GetComponent<Button>();
        wechatBtn = payText.transform.Find("wechatBtn").GetComponent<Button>();
        // A channel button pays the order created by the latest buy click and then hides the
        // chooser.
        alipayBtn.onClick.AddListener(() => 
        {
            mobPay.Pay(PaySDKChannel.ALIPAY);
            msgPanel.gameObject.SetActive(false);
        });
        wechatBtn.onClick.AddListener(() =>
        {
            mobPay.Pay(PaySDKChannel.WECHAT);
            msgPanel.gameObject.SetActive(false);
        });
    }

    /// <summary>
    /// 礼包点击事件
    /// </summary>
    private void OnGiftClick()
    {
        ShowPayChannel();
        // Opens the chooser, then creates the order. The bonus text goes in the order's fourth
        // argument, and PaySuccess_GiftPay is the success callback.
        mobPay.CreateOrder(purchasingInfo[0].price,Manager.instace.baseLanguage[91] + "x" + purchasingInfo[0].gemCount, string.Empty, Manager.instace.baseLanguage[92].Replace("[value]", purchasingInfo[0].presentCount.ToString()), "元数据",new System.Action(PaySuccess_GiftPay));
    }

    /// <summary>
    /// 项目0点击事件
    /// </summary>
    private void OnItem_0_Click()
    {
        ShowPayChannel();
        // Passes an empty string where the other offers pass bonus text, which matches entry 1's
        // zero presentCount.
        mobPay.CreateOrder(purchasingInfo[1].price, Manager.instace.baseLanguage[91] + "x" + purchasingInfo[1].gemCount, string.Empty, string.Empty, "元数据", new System.Action(PaySuccess_Item_0));
    }

    /// <summary>
    /// 项目1点击事件
    /// </summary>
    private void OnItem_1_Click()
    {
        ShowPayChannel();
        mobPay.CreateOrder(purchasingInfo[2].price, Manager.instace.baseLanguage[91] + "x" + purchasingInfo[2].gemCount, string.Empty, Manager.instace.baseLanguage[92].Replace("[value]", purchasingInfo[2].presentCount.ToString()), "元数据", new System.Action(PaySuccess_Item_1));
    }

    /// <summary>
    /// 项目2点击事件
    /// </summary>
    private void OnItem_2_Click()
    {
        ShowPayChannel();
        mobPay.CreateOrder(purchasingInfo[3].price, Manager.instace.baseLanguage[91] + "x" + purchasingInfo[3].gemCount, string.Empty, Manager.instace.baseLanguage[92].Replace("[value]", purchasingInfo[3].presentCount.ToString()), "元数据", new System.Action(PaySuccess_Item_2));
    }

    /// <summary>
    /// 项目3点击事件
    /// </summary>
    private void OnItem_3_Click()
    {
        ShowPayChannel();
        mobPay.CreateOrder(purchasingInfo[4].price, Manager.instace.baseLanguage[91] + "x" + purchasingInfo[4].gemCount, string.Empty, Manager.instace.baseLanguage[92].Replace("[value]", purchasingInfo[4].presentCount.ToString()), "元数据", new System.Action(PaySuccess_Item_3));
    }

    public void PaySuccess_GiftPay()
    {
        // Adds 600 + 400 = 1000 gems, then saves the giftBag flag and hides the entry so it is not
        // offered again.
        Manager.instace.Gem += (purchasingInfo[0].gemCount + purchasingInfo[0].presentCount);
        PlayerPrefs.SetInt("giftBag",1);
        giftBag.SetActive(false);
        ShowMsg(Manager.instace.baseLanguage[93]);
        FollowPay(0);
    }

    public void PaySuccess_Item_0()
    {
        // Adds 600 + 0 = 600 gems.
        Manager.instace.Gem += (purchasingInfo[1].gemCount + purchasingInfo[1].presentCount);
        ShowMsg(Manager.instace.baseLanguage[93]);
        FollowPay(1);
    }

    public void PaySuccess_Item_1()
    {
        // Same pattern for entry 2, which adds 1200 + 200 = 1400 gems; entries 3 and 4 add 6500
        // and 15000.
        Manager.instace.Gem += (purchasingInfo[2].gemCount + purchasingInfo[2].presentCount);
        ShowMsg(Manager.instace.baseLanguage[93]);
        FollowPay(2);
    }

    public void PaySuccess_Item_2()
    {
        Manager.instace.Gem += (purchasingInfo[3].gemCount + purchasingInfo[3].presentCount);
        ShowMsg(Manager.instace.baseLanguage[93]);
        FollowPay(3);
    }

    public void PaySuccess_Item_3()
    {
        Manager.instace.Gem += (purchasingInfo[4].gemCount + purchasingInfo[4].presentCount);
        ShowMsg(Manager.instace.baseLanguage[93]);
        FollowPay(4);
    }

    /// <summary>
    /// Sends the offer's price and its total gems, base plus bonus, to Umeng, with a source chosen
    /// by the channel in Manager.instace.uM. AppStore uses the enum value and the other channels
    /// pass a numeric source. Channels not listed report nothing.
    /// </summary>
    private void FollowPay(int itemIndex)
    {
        switch (Manager.instace.uM.channel)
        {
            case Channel.AppStore:
                Umeng.GA.Pay(purchasingInfo[itemIndex].price, Umeng.GA.PaySource.AppStore, purchasingInfo[itemIndex].gemCount + purchasingInfo[itemIndex].presentCount);
                break;
            case Channel.TapTap:
                Umeng.GA.Pay(purchasingInfo[itemIndex].price, 21, purchasingInfo[itemIndex].gemCount + purchasingInfo[itemIndex].presentCount);
                break;
            case Channel.GooglePlay:
                Umeng.GA.Pay(purchasingInfo[itemIndex].price, 22, purchasingInfo[itemIndex].gemCount + purchasingInfo[itemIndex].presentCount);
                break;
            case Channel.Aplus:
                Umeng.GA.Pay(purchasingInfo[itemIndex].price, 23, purchasingInfo[itemIndex].gemCount + purchasingInfo[itemIndex].presentCount);
                break;
        }
    }

    #region 功能调用
    /// <summary>
    /// Reuses the chooser's panel: the channel prompt is hidden, the panel restarts from zero scale
    /// with msg, and each call starts its own three-second CloseMsg timer.
    /// </summary>
    public void ShowMsg(string msg)
    {
        if (payText.gameObject.activeSelf)
        {
            payText.gameObject.SetActive(false);
        }

        msgPanel.localScale = Vector3.zero;
        msgPanel.gameObject.SetActive(true);
        msgText.text = msg;
        
        msgPanel.DORewind(true);
        msgPanel.DOScale(1f, 0.15f);

        StartCoroutine(CloseMsg());
    }

    private IEnumerator CloseMsg()
    {
        yield return new WaitForSeconds(3.0f);
        // The panel is deactivated only when the shrink completes, so it stays visible while it
        // scales down.
        msgPanel.DOScale(0f, 0.15f).onComplete = delegate
        {
            msgPanel.gameObject.SetActive(false);
        };
    }

    /// <summary>
    /// Opens the same panel in chooser mode, with the message text cleared and the payText prompt
    /// shown. Unlike ShowMsg it starts no close timer, so the chooser stays open until a channel
    /// button or OnDisable hides it.
    /// </summary>
    private void ShowPayChannel()
    {
        msgPanel.DORewind(true);
        msgPanel.localScale = Vector3.zero;
        msgPanel.gameObject.SetActive(true);
        msgText.text = string.Empty;
        payText.text = Manager.instace.baseLanguage[100];
        payText.gameObject.SetActive(true);       
        msgPanel.DOScale(1f, 0.15f);
    }

    private void OnDisable()
    {
        // Hiding the panel when the shop closes means it is not still open, with old content, when
        // the shop is next enabled.
        if (msgPanel.gameObject.activeSelf)
        {
            msgPanel.gameObject.SetActive(false);
        }
    }
    #endregion

    /// <summary>
    /// All three fields are whole numbers; price is in whole units and is shown with two decimals
    /// through ToString("f2"), for example 6 as "6.00".
    /// </summary>
    private struct PurchasingInfo
    {
        public int gemCount;
        public int presentCount;
        public int price;
    }
}
