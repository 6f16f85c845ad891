/*
 * Rewards a boss kill and leads into transmigration. Boss sets DeathBossID, whose setter activates
 * the panel, and OnEnable then pays either gift points or Mxb and fills the texts. Confirming
 * shrinks the panel, hides it and opens the transmigration panel if Transmigration created one.
 * That happens only after the last boss, when Boss calls Transmigration.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
public class BossDeathReward : MonoBehaviour
{
    Text hintText, giftText, confirmBtnText;
    Button confirmBtn;
    int deathBossID;
    Transmigration transmigration;

    public int DeathBossID
    {
        get
        {
            return deathBossID;
        }
        set
        {
            deathBossID = value;
            gameObject.SetActive(true);
        }
    }

    private void OnEnable()
    {
        // Lookups and the click listener run on the first enable only, so repeat kills don't stack
        // listeners.
        if (hintText == null)
        {
            hintText = transform.Find("hintText").GetComponent<Text>();
            giftText = transform.Find("giftText").GetComponent<Text>();
            confirmBtnText = transform.Find("confirmBtn/Text").GetComponent<Text>();
            confirmBtn = transform.Find("confirmBtn").GetComponent<Button>();
            confirmBtn.onClick.AddListener(OnConfirmClick);
        }
        // OnConfirmClick left the scale at zero, so it is restored before each showing.
        transform.localScale = new Vector3(1, 1, 1);
        hintText.text = Manager.instace.baseLanguage[60];
        confirmBtnText.text = Manager.instace.baseLanguage[16];
        // With no transmigration, every kill pays gift points. In transmigration 1 to 4, only boss
        // 14 + n pays them (e.g. 2 and boss 16 pays 15); every other kill pays Mxb.
        if ((Manager.instace.transmigration == 0) || (Manager.instace.transmigration == 1 && DeathBossID == 15) || (Manager.instace.transmigration == 2 && DeathBossID == 16) || (Manager.instace.transmigration == 3 && DeathBossID == 17) || (Manager.instace.transmigration == 4 && DeathBossID == 18))
        {
            Manager.instace.giftPanel.Gift += RewardGiftPoint();
            giftText.text = Manager.instace.baseLanguage[61].Replace("[value]", RewardGiftPoint().ToString());
        }
        else
        {
            Manager.instace.gemPanel.Mxb += RewardMxbPoint();
            giftText.text = Manager.instace.baseLanguage[116].Replace("[value]", RewardMxbPoint().ToString());
        }
    }

    //进度奖励
    int RewardGiftPoint()
    {
        // Tiers by boss index: 2 below 5, 3 below 10, 5 below 15, then 10, 15, 20 and 25 for
        // bosses 15 to 18, and 0 beyond.
        if (DeathBossID < 5)
        {
            return 2;
        }
        else if (DeathBossID < 10)
        {
            return 3;
        }
        else if (DeathBossID < 15)
        {
            return 5;
        }
        else if (DeathBossID == 15)
        {
            return 10;
        }
        else if (DeathBossID == 16)
        {
            return 15;
        }
        else if (DeathBossID == 17)
        {
            return 20;
        }
        else if (DeathBossID == 18)
        {
            return 25;
        }
        return 0;
    }

    int RewardMxbPoint()
    {
        // Mxb tiers: 5 below 5, 8 below 10, 12 below 15 and 20 from boss 15 on.
        if (DeathBossID < 5)
        {
            return 5;
        }
        else if (DeathBossID < 10)
        {
            return 8;
        }
        else if (DeathBossID < 15)
        {
            return 12;
        }
        else
        {
            return 20;
        }
    }

    public void OnConfirmClick()
    {
        this.transform.DOScale(0, 0.15f).onComplete = () =>
        {
            gameObject.SetActive(false);
            if (transmigration != null)
            {
                transmigration.Open();
            }
        };
    }

    //转生
    public void Transmigration()
    {
        //清除原士兵技能
        for (var i = 0; i < Manager.instace.soldierInfoItemList.Count; i++)
        {
            // Only soldiers with a skill are cleared; both the skill component and the soldier
            // item component are destroyed.
            if (Manager.instace.soldierInfoItemList[i].allSkill != null)
            {
                Manager.instace.soldierInfoItemList[i].allSkill.StopSkill();
                Destroy(Manager.instace.soldierInfoItemList[i].allSkill);
                Destroy(Manager.instace.soldierInfoItemList[i]);
            }
        }
        transmigration = Instantiate(Resources.Load("Prefab/transmigrationPanel", typeof(GameObject)) as GameObject, Manager.instace.transform).GetComponent<Transmigration>();
    }
}
