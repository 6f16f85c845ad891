/*
 * Builds and runs one soldier row of the buy panel. SetInfo caches the row's child widgets and
 * fills the parts that never change. Refresh redraws what depends on ownership. OnBuyClick checks
 * the price, and for a gem soldier the condition, then spends the currency, records ownership in
 * PlayerPrefs and refreshes every row. SetInfo must run before Refresh or a click, because both
 * use the widgets and base values it caches.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One shop row. Gold soldiers (currencyType 0) cost buyPrice gold; the others cost buyPrice gems
/// and need the soldier named by "condition" owned first, the same rules as
/// Manager.ShowBuySoliderRedPoint.
/// </summary>
public class SoldierItem : MonoBehaviour
{
    public int id;
    public GameObject redPoint;
    Manager.BaseValue_soldier baseValue;
    Image soldierImage;
    Image raceLogo;
    Image currencyImage;
    Text nameText;
    Text priceText;
    Text conditionText;
    Text buyBtnText;
    Button buyBtn;

    public void SetInfo(int id)
    {
        this.id = id;
        baseValue = Manager.instace.soldierBaseValue[id];

        soldierImage = transform.Find("soldier").GetComponent<Image>();
        raceLogo = transform.Find("raceLogo").GetComponent<Image>();
        nameText = transform.Find("name").GetComponent<Text>();
        priceText = transform.Find("price").GetComponent<Text>();
        currencyImage = priceText.transform.Find("currency").GetComponent<Image>();
        conditionText = transform.Find("condition").GetComponent<Text>();
        buyBtn = transform.Find("buyBtn").GetComponent<Button>();
        buyBtnText = buyBtn.transform.Find("Text").GetComponent<Text>();
        redPoint = transform.Find("redPoint").gameObject;
        buyBtn.onClick.AddListener(OnBuyClick);

        soldierImage.sprite = Manager.instace.spriteArray_soldier[id] as Sprite;
        // Race values 6 and above all share logo slot 6.
        raceLogo.sprite = Manager.instace.raceLogo[(int)baseValue.race < 6 ? (int)baseValue.race : 6];
        // The icon is chosen by currencyType alone: 0 loads the gold texture, and any other value
        // loads the gem one.
        currencyImage.sprite = Resources.Load(baseValue.currencyType == 0 ? "Texture/金币" : "Texture/宝石", typeof(Sprite)) as Sprite;
        priceText.text = Manager.instace.NumShow(baseValue.buyPrice.ToString());
    }

    public void Refresh()
    {
        // GetInt gives 0 for a soldier that was never bought, so only a stored 1 counts as owned.
        bool owned = PlayerPrefs.GetInt("soldier_" + id) == 1;
        nameText.text = Manager.instace.soldierName[id];
        buyBtn.interactable = !owned;
        buyBtnText.text = owned ? Manager.instace.baseLanguage[86] : Manager.instace.baseLanguage[85];
        // This text is built for every row, gold ones too, so baseValue.condition must be a valid
        // index into soldierName even when the text is hidden.
        conditionText.text = Manager.instace.baseLanguage[87].Replace("[name]", Manager.instace.soldierName[baseValue.condition]);
        // The text is shown only for an unowned gem soldier whose required soldier is not owned.
        // For example, currencyType 1 with soldier_<condition> at 0 shows it, and it hides once
        // that soldier is bought.
        conditionText.gameObject.SetActive(!owned && baseValue.currencyType != 0 && PlayerPrefs.GetInt("soldier_" + baseValue.condition) != 1);
    }

    void OnBuyClick()
    {
        if (baseValue.currencyType == 0)
        {
            // Each failed check pulses the counter or label that explains it and returns before
            // anything is charged.
            if (Manager.instace.Gold < baseValue.buyPrice)
            {
                Manager.instace.ScaleTween(Manager.instace.goldText.transform, 1.2f);
                return;
            }
            Manager.instace.Gold -= baseValue.buyPrice;
        }
        else
        {
            // The condition is checked before the gem balance, so a locked soldier never takes
            // gems.
            if (PlayerPrefs.GetInt("soldier_" + baseValue.condition) != 1)
            {
                Manager.instace.ScaleTween(conditionText.transform, 1.2f);
                return;
            }
            if (Manager.instace.Gem < baseValue.buyPrice)
            {
                Manager.instace.ScaleTween(Manager.instace.gemText.transform, 1.2f);
                return;
            }
            Manager.instace.Gem -= baseValue.buyPrice;
        }

        // Ownership is written only after the payment above has gone through.
        PlayerPrefs.SetInt("soldier_" + id, 1);
        Manager.instace.InsBattleSoldider(id);
        redPoint.SetActive(false);
        // Every row refreshes, not just this one, because this purchase may meet another gem
        // soldier's condition and hide its condition text.
        for (int i = 0; i < Manager.instace.buyPanel.soldierItemList.Count; i++)
        {
            Manager.instace.buyPanel.soldierItemList[i].Refresh();
        }
    }
}
