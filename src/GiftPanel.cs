/*
 * Shows the player's unspent and spent gift points, keeps both counts in PlayerPrefs, and offers a
 * paid reset that returns spent points. Child objects are looked up by path on the first enable.
 * Each enable then refreshes the labels and hands this panel to the four GiftType rows. The reset
 * takes two steps: the reset button pops up a confirmation panel, and confirming charges gems,
 * folds spent points back into the unspent pool, deletes the stored gift bonuses and has each
 * soldier item recompute its shown stats.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class GiftPanel : MonoBehaviour
{
    public Text giftText;
    private Text giftUseText;

    private GiftType atkGiftType;
    private GiftType aspdGiftType;
    private GiftType crystalGiftType;
    private GiftType goldGiftType;

    /// <summary>
    /// Gem cost of one reset. It is checked against Manager.instace.Gem before anything changes,
    /// and it is also put into the confirmation text.
    /// </summary>
    private const int resetPrice = 1000;
    private Button resetBtn;
    private Button confirmBtn;
    private Button cancelBtn;
    private Transform resetPanel;
    private Text resetDesText;
    private Text confirmBtnText;
    private Text cancelBtnText;
    private Text resetBtnText;

    /// <summary>
    /// Unspent points, stored under the "gift" key with no cached copy, so each read goes to
    /// PlayerPrefs and gives 0 until a value is first written. The setter also refreshes the label
    /// once it has been found.
    /// </summary>
    public int Gift
    {
        set
        {
            PlayerPrefs.SetInt("gift", value);
            if (giftText != null)
            {
                giftText.text = Manager.instace.baseLanguage[44] + value;
            }
        }
        get
        {
            return PlayerPrefs.GetInt("gift");
        }
    }

    /// <summary>
    /// Spent points, stored under "giftUse" in the same way; deleting that key makes this read 0
    /// again.
    /// </summary>
    public int GiftUse
    {
        set
        {
            PlayerPrefs.SetInt("giftUse", value);
            if (giftUseText != null)
            {
                giftUseText.text = Manager.instace.baseLanguage[45] + value;
            }
        }
        get
        {
            return PlayerPrefs.GetInt("giftUse");
        }
    }

    /// <summary>
    /// Caches children by fixed hierarchy paths and wires the button listeners, so a missing path
    /// throws here. OnEnable calls this only while giftText is still null, which keeps the
    /// listeners from being added on every enable.
    /// </summary>
    private void GetComponent()
    {
        giftText = transform.Find("giftPoint/giftText").GetComponent<Text>();
        giftUseText = transform.Find("giftPoint/giftUseText").GetComponent<Text>();

        atkGiftType = transform.Find("scroll/content/atk").GetComponent<GiftType>();
        aspdGiftType = transform.Find("scroll/content/aspd").GetComponent<GiftType>();
        crystalGiftType = transform.Find("scroll/content/crystal").GetComponent<GiftType>();
        goldGiftType = transform.Find("scroll/content/gold").GetComponent<GiftType>();

        resetBtn = transform.Find("giftPoint/resetBtn").GetComponent<Button>();
        resetBtn.onClick.AddListener(OnResetClick);
        resetBtnText = resetBtn.transform.Find("Text").GetComponent<Text>();
        resetPanel = transform.Find("resetPanel");
        resetDesText = resetPanel.Find("Text").GetComponent<Text>();
        confirmBtn = resetPanel.Find("confirmBtn").GetComponent<Button>();
        cancelBtn = resetPanel.Find("cancelBtn").GetComponent<Button>();
        confirmBtn.onClick.AddListener(OnConfirmClick);
        cancelBtn.onClick.AddListener(OnCancelClick);
        confirmBtnText = confirmBtn.transform.Find("Text").GetComponent<Text>();
        cancelBtnText = cancelBtn.transform.Find("Text").GetComponent<Text>();
    }

    private void OnEnable()
    {
        if (giftText == null)
        {
            GetComponent();
        }
        giftText.text = Manager.instace.baseLanguage[44] + Gift;
        giftUseText.text = Manager.instace.baseLanguage[45] + GiftUse;
        resetBtnText.text = Manager.instace.baseLanguage[118];

        // Each row receives this panel and the stat it stands for. This runs on every enable,
        // including the one OnConfirmClick triggers after a reset.
        atkGiftType.GetComponent(this, GiftType.Type.Atk);
        aspdGiftType.GetComponent(this, GiftType.Type.Aspd);
        crystalGiftType.GetComponent(this, GiftType.Type.Crystal);
        goldGiftType.GetComponent(this, GiftType.Type.GoldRate);
    }

    private void OnResetClick()
    {
        // Starts at zero scale and grows to full size over 0.15 s, the reverse of the shrink in
        // OnCancelClick.
        resetPanel.localScale = Vector3.zero;
        resetPanel.gameObject.SetActive(true);
        resetPanel.DOScale(1, 0.15f);
        resetDesText.text = Manager.instace.baseLanguage[119].Replace("[value]", resetPrice.ToString());
        confirmBtnText.text = Manager.instace.baseLanguage[16];
        cancelBtnText.text = Manager.instace.baseLanguage[17];
    }

    private void OnConfirmClick()
    {
        // With too few gems, the gem counter is pulsed and nothing is charged or deleted.
        if (Manager.instace.Gem < resetPrice)
        {
            Manager.instace.ScaleTween(Manager.instace.gemText.transform, 1.5f);
            return;
        }
        Manager.instace.Gem -= resetPrice;
        // Must run before the giftUse key is deleted, because GiftUse reads 0 afterwards. Example:
        // 5 unspent and 12 spent become 17 unspent and 0 spent.
        Gift += GiftUse;
        PlayerPrefs.DeleteKey("giftUse");
        // Clears the per-slot bonus keys for indices 0 to 5, then the named percent keys and the
        // gold rate. These are the same bonus keys that Transmigration.Delete carries across a
        // rebirth.
        for (sbyte i = 0; i < 6; i++)
        {
            PlayerPrefs.DeleteKey("giftAtkPercent_" + i);
            PlayerPrefs.DeleteKey("giftAspd_" + i);
        }
        PlayerPrefs.DeleteKey("powerGiftPercent");
        PlayerPrefs.DeleteKey("spiritGiftPercent");
        PlayerPrefs.DeleteKey("realityGiftPercent");
        PlayerPrefs.DeleteKey("soulGiftPercent");
        PlayerPrefs.DeleteKey("timeGiftPercent");
        PlayerPrefs.DeleteKey("spaceGiftPercent");
        PlayerPrefs.DeleteKey("giftGoldRate");
        // Running OnEnable again redraws the giftUse label, which the Gift setter does not touch,
        // and sets the rows up again against the cleared keys.
        OnEnable();
        OnCancelClick();
        // Soldier items then recompute their shown attack and attack speed, and GoldRate is
        // written back with its own value after its gift key was removed.
        for (int i = 0; i < Manager.instace.soldierInfoItemList.Count; i++)
        {
            Manager.instace.soldierInfoItemList[i].UpdateShowAtk();
            Manager.instace.soldierInfoItemList[i].UpdateShowAspd();
            Manager.instace.soldierInfoItemList[i].GoldRate = Manager.instace.soldierInfoItemList[i].GoldRate;
        }
    }

    private void OnCancelClick()
    {
        // Deactivating in onComplete keeps the panel visible while it shrinks.
        resetPanel.DOScale(0, 0.15f).onComplete = () => resetPanel.gameObject.SetActive(false);
    }
}
