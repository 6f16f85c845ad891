/*
 * Fills the boss resistance panel with the boss sprite, its number and a line per resisted race.
 * Boss calls ReceiveInfo on each boss load, and the panel opens only when isShow is true. Lookups
 * happen lazily on the first call.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.Events;
using System.Collections.Generic;

public class BossResistancePanel : MonoBehaviour
{
    Image boss;
    Button confirmBtn;
    Text hintText, bossNum;
    Text resistanceText;
    Text confirmBtnText;

    public void ReceiveInfo(Sprite sprite, List<Race> race, List<float> resistance, bool isShow = false)
    {
        if (boss == null)
        {
            boss = transform.Find("boss").GetComponent<Image>();
            confirmBtn = transform.Find("confirmBtn").GetComponent<Button>();
            hintText = transform.Find("hintText").GetComponent<Text>();
            resistanceText = transform.Find("resistanceText").GetComponent<Text>();
            confirmBtnText = confirmBtn.transform.Find("Text").GetComponent<Text>();
            confirmBtn.onClick.AddListener(()=>{
                gameObject.SetActive(false);
            });
            bossNum = transform.Find("bossNum").GetComponent<Text>();
        }

        boss.sprite = sprite;
        boss.SetNativeSize();
        // Wider sprites shrink more: a 900-wide sprite gives 0.65 - 700/3500 = 0.45.
        var v = 0.65f - (boss.rectTransform.rect.width - 200) / 3500;
        boss.transform.localScale = new Vector3(v, v, 1);
        hintText.text = Manager.instace.baseLanguage[35];
        confirmBtnText.text = Manager.instace.baseLanguage[37];
        // Reads Boss.bossID, which CreateBoss sets before calling here. With 21 rows and bossID 4
        // it shows boss 5 with 15 left.
        bossNum.text = Manager.instace.baseLanguage[84].Replace("[index]", (int.Parse(Manager.instace.boss.bossID) + 1).ToString()).Replace("[transmigration]", (Manager.instace.transmigration + 1).ToString()).Replace("[value]", ((Manager.instace.bossData.Length - 1) - (int.Parse(Manager.instace.boss.bossID) + 1)).ToString());
        // A single zero value means no resistance, so the single no-resistance line is shown
        // instead.
        if (resistance.Count == 1 && resistance[0] == 0)
        {
            resistanceText.text = "\n" + Manager.instace.baseLanguage[38];
        }
        else
        {
            // Only listed races get a line, so the extra value for combined races is not
            // displayed. Values show as percentages, e.g. 0.3 becomes 30%.
            for (sbyte i = 0; i < race.Count; i++)
            {
                var content = Manager.instace.baseLanguage[36].Replace("[race]", Manager.instace.RaceShowSwitch(race[i])).Replace("[resistance]", (resistance[i] * 100) + "%");
                if (i == 0)
                {
                    resistanceText.text = content;
                }
                else
                {
                    resistanceText.text = resistanceText.text + "\n" + content;
                }
            }
        }

        if (isShow)
        {
            // The button stays disabled for two seconds so the panel cannot be dismissed at once.
            confirmBtn.interactable = false;
            gameObject.SetActive(true);
            StartCoroutine(EnableBtn());
        }
    }

    IEnumerator EnableBtn()
    {
        yield return new WaitForSeconds(2);
        confirmBtn.interactable = true;
    }
}
