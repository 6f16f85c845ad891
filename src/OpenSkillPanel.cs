/*
 * A popup that spends gems to give one soldier a random extra skill. SetInfo caches the widgets on
 * first use, fills the texts and scales the panel in. Confirming deducts the price and draws a
 * weighted random skill that is not one of the soldier's own two. It saves the skill, puts it in
 * the third slot of the soldier's skill list, refreshes the parent SoldierPanel and closes.
 * Closing plays the opening tween backwards, then deactivates the panel once that tween has
 * finished.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class OpenSkillPanel :MonoBehaviour
{
    private Image soldierImage;
    private Text desText;
    private Text expendText;
    private Text confirmText;
    private Text cancelText;
    private Button confirmBtn;
    private Button cancelBtn;

    private SoldierInfoItem soldierInfoItem;
    private Tweener tweener;

    /// <summary>
    /// The cost in gems, charged in OnConfirmClick and shown through the language template in
    /// SetInfo.
    /// </summary>
    private int price = 100;

    /// <summary>
    /// Only SetInfo calls this, and only while soldierImage is still null, so the button listeners
    /// are added once.
    /// </summary>
    private void GetComponent()
    {
        soldierImage = transform.Find("soldierImage").GetComponent<Image>();
        desText = transform.Find("desText").GetComponent<Text>();
        expendText = transform.Find("expendText").GetComponent<Text>();
        confirmBtn = transform.Find("confirmBtn").GetComponent<Button>();
        cancelBtn = transform.Find("cancelBtn").GetComponent<Button>();
        confirmText = confirmBtn.transform.Find("Text").GetComponent<Text>();
        cancelText = cancelBtn.transform.Find("Text").GetComponent<Text>();

        confirmBtn.onClick.AddListener(OnConfirmClick);
        cancelBtn.onClick.AddListener(OnCancelClick);
    }

    public void SetInfo(SoldierInfoItem soldierInfoItem)
    {
        if (soldierImage == null) GetComponent();

       
        this.soldierInfoItem = soldierInfoItem;

        soldierImage.sprite = Manager.instace.spriteArray_soldier[soldierInfoItem.soldier.id] as Sprite;
        soldierImage.SetNativeSize();
        // The saved key exists once a skill has been opened for this soldier, so the description
        // text switches.
        if (!PlayerPrefs.HasKey("soldier_" + soldierInfoItem.soldier.id + "_openSkill"))
        {
            desText.text = Manager.instace.baseLanguage[14].Replace("[name]", Manager.instace.soldierName[soldierInfoItem.soldier.id]);
        }
        else
        {
            desText.text = Manager.instace.baseLanguage[64];
        }

        expendText.text = Manager.instace.baseLanguage[15].Replace("[value]", price.ToString());
        confirmText.text = Manager.instace.baseLanguage[16];
        cancelText.text = Manager.instace.baseLanguage[17];

        transform.localScale = Vector3.zero;
        gameObject.SetActive(true);
        // The last opening's tween is kept alive for PlayBackwards, so it is killed here.
        transform.DOKill();
        tweener = transform.DOScale(new Vector3(1, 1, 1), 0.3f).SetEase(Ease.InQuad).SetAutoKill(false);
    }

    private void OnConfirmClick()
    {
        // If there are too few gems, the gem counter is pulsed and nothing is charged.
        if (Manager.instace.Gem < price)
        {
            Manager.instace.ScaleTween(Manager.instace.gemText.transform, 1.5f);
            return;
        }

        Manager.instace.Gem -= price;

        // This is a weighted draw over skillDes. The code adds up the prob values in order and
        // picks the first index whose running total exceeds p, where p is from 1 to 999. With
        // weights 300, 300 and 400 and p = 450, the total reaches 300 and then 600, so skill 1 is
        // chosen. If no running total passes p, skillID stays -1.
        int skillID = -1;
        do
        {
            int p = UnityEngine.Random.Range(1, 1000);
            int prob = 0;
            for (int i = 0; i < Manager.instace.skillDes.Length; i++)
            {
                    if (prob <= p)
                    {
                        prob += Manager.instace.skillDes[i].prob;
                        if (prob > p)
                        {
                            skillID = i;
                            break;
                        }
                    }
               
            }
        } while (skillID == soldierInfoItem.soldier.id * 2 || skillID == soldierInfoItem.soldier.id * 2 + 1);



        PlayerPrefs.SetInt("soldier_" + soldierInfoItem.soldier.id + "_openSkill", skillID);
        // The list holds at most three skills, so a new draw replaces the previous third entry.
        if (soldierInfoItem.skillIDList.Count==3)
        {
            soldierInfoItem.skillIDList.RemoveAt(2);
        }
        soldierInfoItem.skillIDList.Add(skillID);
        transform.parent.GetComponent<SoldierPanel>().UpdateSkill_2();

        OnCancelClick();
       soldierInfoItem.allSkill.InitCall();
    }

    private void OnCancelClick()
    {

        tweener.PlayBackwards();
        StartCoroutine(ClosePanel());
    }

    /// <summary>
    /// The wait matches the 0.3 s scale tween, so the panel is hidden only after it has shrunk.
    /// </summary>
    private IEnumerator ClosePanel()
    {
        yield return new WaitForSeconds(0.3f);
        gameObject.SetActive(false);
    }
}
