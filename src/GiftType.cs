/*
 * Drives one gift upgrade panel of six rows, each a label plus an add button, whose meaning is set
 * by a Type: per-race attack percent, per-race attack speed, per-crystal percent, or a single gold
 * rate on row 0. GetComponent must be called first; it caches the rows and wires the buttons once,
 * then refreshes the labels on every call. A click spends one point from the shared GiftPanel
 * counter and adds one step to the chosen value, stored in PlayerPrefs or on Manager's
 * crystalPanel. It then updates the affected soldier items and calls ShowText, which redraws the
 * labels and disables any button whose value has reached its cap.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class GiftType : MonoBehaviour {

    /// <summary>
    /// Owner of the shared gift counter; each successful click decrements its Gift and increments
    /// its GiftUse.
    /// </summary>
    GiftPanel giftPanel;

    /// <summary>
    /// Image on this object; a non-null value also marks that GetComponent has already done its
    /// one-time setup.
    /// </summary>
    Image bg;

    /// <summary>
    /// Row containers found by the child names gift_0 to gift_5. Index i matches text_i, btn_i, the
    /// race or crystal passed by OnBtn_i_Click, and the PlayerPrefs key suffix _i.
    /// </summary>
    Transform gift_0;

    Transform gift_1;

    Transform gift_2;

    Transform gift_3;

    Transform gift_4;

    Transform gift_5;

    Text text_0;

    Text text_1;

    Text text_2;

    Text text_3;

    Text text_4;

    Text text_5;

    Button btn_0;

    Button btn_1;

    Button btn_2;

    Button btn_3;

    Button btn_4;

    Button btn_5;

    /// <summary>
    /// Indices into Manager.soldierBaseValue grouped by race, filled by RaceClassify in row order:
    /// race_0 Human through race_5 Holy.
    /// </summary>
    private List<int> race_0 = new List<int>();

    private List<int> race_1 = new List<int>();

    private List<int> race_2 = new List<int>();

    private List<int> race_3 = new List<int>();

    private List<int> race_4 = new List<int>();

    private List<int> race_5 = new List<int>();

    /// <summary>
    /// Selects which stat all six rows raise; for GoldRate only row 0 is labelled or checked
    /// against a cap.
    /// </summary>
    public enum Type{
        Atk,
        Aspd,
        Crystal,
        GoldRate
    }
    /// <summary>
    /// Set only by the first GetComponent call; later calls that pass another value do not change
    /// it.
    /// </summary>
    Type type;

    /// <summary>
    /// Call this before any click, because the buttons and text fields stay null until then. The
    /// setup block runs only while bg is unassigned, so the type, panel, click listeners and
    /// GiftBtnEvent components are attached once even if the panel is opened repeatedly; ShowText
    /// runs on every call. Each row needs children named Text and addBtn, or Find returns null and
    /// the chained GetComponent throws.
    /// </summary>
    public void GetComponent(GiftPanel giftPanel, Type type)
    {
        if(!bg)
        {
            this.type = type;
            this.giftPanel = giftPanel;
            bg = GetComponent<Image>();
            gift_0 = transform.Find("gift_0");
            gift_1 = transform.Find("gift_1");
            gift_2 = transform.Find("gift_2");
            gift_3 = transform.Find("gift_3");
            gift_4 = transform.Find("gift_4");
            gift_5 = transform.Find("gift_5");
            text_0 = gift_0.Find("Text").GetComponent<Text>();
            text_1 = gift_1.Find("Text").GetComponent<Text>();
            text_2 = gift_2.Find("Text").GetComponent<Text>();
            text_3 = gift_3.Find("Text").GetComponent<Text>();
            text_4 = gift_4.Find("Text").GetComponent<Text>();
            text_5 = gift_5.Find("Text").GetComponent<Text>();
            btn_0 = gift_0.Find("addBtn").GetComponent<Button>();
            btn_1 = gift_1.Find("addBtn").GetComponent<Button>();
            btn_2 = gift_2.Find("addBtn").GetComponent<Button>();
            btn_3 = gift_3.Find("addBtn").GetComponent<Button>();
            btn_4 = gift_4.Find("addBtn").GetComponent<Button>();
            btn_5 = gift_5.Find("addBtn").GetComponent<Button>();
            // Each button routes to its own OnBtn_i_Click, which fixes that row's race, key names
            // and crystal index.
            btn_0.onClick.AddListener(OnBtn_0_Click);
            btn_1.onClick.AddListener(OnBtn_1_Click);
            btn_2.onClick.AddListener(OnBtn_2_Click);
            btn_3.onClick.AddListener(OnBtn_3_Click);
            btn_4.onClick.AddListener(OnBtn_4_Click);
            btn_5.onClick.AddListener(OnBtn_5_Click);
            btn_0.gameObject.AddComponent<GiftBtnEvent>();
            btn_1.gameObject.AddComponent<GiftBtnEvent>();
            btn_2.gameObject.AddComponent<GiftBtnEvent>();
            btn_3.gameObject.AddComponent<GiftBtnEvent>();
            btn_4.gameObject.AddComponent<GiftBtnEvent>();
            btn_5.gameObject.AddComponent<GiftBtnEvent>();
            RaceClassify();
        }
        ShowText();
    }

    /// <summary>
    /// Cap multiplier for the Aspd and Crystal checks: the base limit plus a per-rebirth increase.
    /// For example, with transmigration 3 it is giftLimit + 3 × giftLimitUp.
    /// </summary>
    int RealGiftLimit{
        get{
             return LIM.giftLimit + LIM.giftLimitUp * Manager.instace.transmigration;
        }
    }

    /// <summary>
    /// Cap multiplier for the Atk and GoldRate checks; it starts from the literal 99 instead of
    /// LIM.giftLimit but grows by the same giftLimitUp per rebirth.
    /// </summary>
    int RealGiftLimitMinusOne
    {
        get
        {
            return 99 + LIM.giftLimitUp * Manager.instace.transmigration;
        }
    }

    /// <summary>
    /// Redraws every label for the current type and turns off each add button whose total has
    /// reached step size × cap multiplier. It only ever sets interactable to false; nothing in this
    /// class turns a button back on. Because OnBtnClick calls this after each increment, a button
    /// goes inactive on the same click that reaches the cap.
    /// </summary>
    private void ShowText()
    {
        switch (type)
        {
            case Type.Atk:
                // Missing keys read as 0, so a race with no gifts spent shows 0% and its button
                // stays enabled.
                float atkPercent_Human = PlayerPrefs.GetFloat("giftAtkPercent_0");
                float atkPercent_Ogre = PlayerPrefs.GetFloat("giftAtkPercent_1");
                float atkPercent_Robot = PlayerPrefs.GetFloat("giftAtkPercent_2");
                float atkPercent_Ghost = PlayerPrefs.GetFloat("giftAtkPercent_3");
                float atkPercent_Ancient = PlayerPrefs.GetFloat("giftAtkPercent_4");
                float atkPercent_Holy = PlayerPrefs.GetFloat("giftAtkPercent_5");
                // The Atk cap is 0.03 × RealGiftLimitMinusOne. At 0 rebirths that is 0.03 × 99 = 2.97,
                // which is a 297% bonus.
                if(atkPercent_Human >= LIM.giftAtkPercent * RealGiftLimitMinusOne)
                {
                    if (btn_0.interactable)
                    {
                        btn_0.interactable = false;
                    }
                }
                if(atkPercent_Ogre >= LIM.giftAtkPercent * RealGiftLimitMinusOne)
                {
                    if (btn_1.interactable)
                    {
                        btn_1.interactable = false;
                    }
                }
                if (atkPercent_Robot >= LIM.giftAtkPercent * RealGiftLimitMinusOne)
                {
                    if (btn_2.interactable)
                    {
                        btn_2.interactable = false;
                    }
                }
                if (atkPercent_Ghost >= LIM.giftAtkPercent * RealGiftLimitMinusOne)
                {
                    if (btn_3.interactable)
                    {
                        btn_3.interactable = false;
                    }
                }
                if (atkPercent_Ancient >= LIM.giftAtkPercent * RealGiftLimitMinusOne)
                {
                    if (btn_4.interactable)
                    {
                        btn_4.interactable = false;
                    }
                }
                if (atkPercent_Holy >= LIM.giftAtkPercent * RealGiftLimitMinusOne)
                {
                    if (btn_5.interactable)
                    {
                        btn_5.interactable = false;
                    }
                }
                // Each label is template 41 with [race] and [value] (one step as a percent) filled
                // in, followed by the current total ×100 with no decimals; a stored 0.06 appears
                // as 6%.
                string value = (LIM.giftAtkPercent * 100).ToString() + "%";
                text_0.text = Manager.instace.baseLanguage[41].Replace("[race]", Manager.instace.RaceShowSwitch(Race.Human)).Replace("[value]", value) + (atkPercent_Human * 100).ToString("f0") +  "%";
                text_1.text = Manager.instace.baseLanguage[41].Replace("[race]", Manager.instace.RaceShowSwitch(Race.Ogre)).Replace("[value]", value) + (atkPercent_Ogre * 100).ToString("f0") +  "%";
                text_2.text = Manager.instace.baseLanguage[41].Replace("[race]", Manager.instace.RaceShowSwitch(Race.Robot)).Replace("[value]", value) + (atkPercent_Robot * 100).ToString("f0") + "%";
                text_3.text = Manager.instace.baseLanguage[41].Replace("[race]", Manager.instace.RaceShowSwitch(Race.Ghost)).Replace("[value]", value) + (atkPercent_Ghost * 100).ToString("f0") + "%";
                text_4.text = Manager.instace.baseLanguage[41].Replace("[race]", Manager.instace.RaceShowSwitch(Race.Ancient)).Replace("[value]", value) + (atkPercent_Ancient * 100).ToString("f0") + "%";
                text_5.text = Manager.instace.baseLanguage[41].Replace("[race]", Manager.instace.RaceShowSwitch(Race.Holy)).Replace("[value]", value) + (atkPercent_Holy * 100).ToString("f0") +"%";
                break;
            case Type.Aspd:
                // Each value is rounded to two decimals as a string once and reused for the label
                // and, parsed back, for the cap test, so the comparison uses the rounded value: a
                // stored 0.499 becomes "0.50" and is compared as 0.5.
                string aspd_Human = PlayerPrefs.GetFloat("giftAspd_0").ToString("f2");
                string aspd_Ogre = PlayerPrefs.GetFloat("giftAspd_1").ToString("f2");
                string aspd_Robot = PlayerPrefs.GetFloat("giftAspd_2").ToString("f2");
                string aspd_Ghost = PlayerPrefs.GetFloat("giftAspd_3").ToString("f2");
                string aspd_Ancient = PlayerPrefs.GetFloat("giftAspd_4").ToString("f2");
                string aspd_Holy = PlayerPrefs.GetFloat("giftAspd_5").ToString("f2");
                if(float.Parse(aspd_Human) >= LIM.giftAspd * RealGiftLimit)
                {
                    if (btn_0.interactable)
                    {
                        btn_0.interactable = false;
                    }
                }
                if(float.Parse(aspd_Ogre) >= LIM.giftAspd * RealGiftLimit)
                {
                    if (btn_1.interactable)
                    {
                        btn_1.interactable = false;
                    }
                }
                if (float.Parse(aspd_Robot) >= LIM.giftAspd * RealGiftLimit)
                {
                    if (btn_2.interactable)
                    {
                        btn_2.interactable = false;
                    }
                }
                if (float.Parse(aspd_Ghost) >= LIM.giftAspd * RealGiftLimit)
                {
                    if (btn_3.interactable)
                    {
                        btn_3.interactable = false;
                    }
                }
                if (float.Parse(aspd_Ancient) >= LIM.giftAspd * RealGiftLimit)
                {
                    if (btn_4.interactable)
                    {
                        btn_4.interactable = false;
                    }
                }
                if (float.Parse(aspd_Holy) >= LIM.giftAspd * RealGiftLimit)
                {
                    if (btn_5.interactable)
                    {
                        btn_5.interactable = false;
                    }
                }
                // Aspd labels show the raw step and total, not percentages.
                text_0.text = Manager.instace.baseLanguage[42].Replace("[race]", Manager.instace.RaceShowSwitch(Race.Human)).Replace("[value]", LIM.giftAspd.ToString()) + aspd_Human;
                text_1.text = Manager.instace.baseLanguage[42].Replace("[race]", Manager.instace.RaceShowSwitch(Race.Ogre)).Replace("[value]", LIM.giftAspd.ToString()) + aspd_Ogre;
                text_2.text = Manager.instace.baseLanguage[42].Replace("[race]", Manager.instace.RaceShowSwitch(Race.Robot)).Replace("[value]", LIM.giftAspd.ToString()) + aspd_Robot;
                text_3.text = Manager.instace.baseLanguage[42].Replace("[race]", Manager.instace.RaceShowSwitch(Race.Ghost)).Replace("[value]", LIM.giftAspd.ToString()) + aspd_Ghost;
                text_4.text = Manager.instace.baseLanguage[42].Replace("[race]", Manager.instace.RaceShowSwitch(Race.Ancient)).Replace("[value]", LIM.giftAspd.ToString()) + aspd_Ancient;
                text_5.text = Manager.instace.baseLanguage[42].Replace("[race]", Manager.instace.RaceShowSwitch(Race.Holy)).Replace("[value]", LIM.giftAspd.ToString()) + aspd_Holy;
                break;
            case Type.Crystal:
                // Crystal totals live on Manager.crystalPanel, not in PlayerPrefs; rows 0 to 5 map
                // to Power, Spirit, Reality, Soul, Time and Space.
                if(Manager.instace.crystalPanel.PowerGiftPercent >= LIM.giftCrystalPercent *RealGiftLimit)
                {
                    if (btn_0.interactable)
                    {
                        btn_0.interactable = false;
                    }
                }
                if(Manager.instace.crystalPanel.SpiritGiftPercent >= LIM.giftCrystalPercent * RealGiftLimit)
                {
                    if(btn_1.interactable)
                    {
                        btn_1.interactable = false;
                    }
                }
                if (Manager.instace.crystalPanel.RealityGiftPercent >= LIM.giftCrystalPercent * RealGiftLimit)
                {
                    if (btn_2.interactable)
                    {
                        btn_2.interactable = false;
                    }
                }
                if (Manager.instace.crystalPanel.SoulGiftPercent >= LIM.giftCrystalPercent * RealGiftLimit)
                {
                    if (btn_3.interactable)
                    {
                        btn_3.interactable = false;
                    }
                }
                if (Manager.instace.crystalPanel.TimeGiftPercent >= LIM.giftCrystalPercent * RealGiftLimit)
                {
                    if (btn_4.interactable)
                    {
                        btn_4.interactable = false;
                    }
                }
                if (Manager.instace.crystalPanel.SpaceGiftPercent >= LIM.giftCrystalPercent * RealGiftLimit)
                {
                    if (btn_5.interactable)
                    {
                        btn_5.interactable = false;
                    }
                }
                string valueCrystal = (LIM.giftCrystalPercent * 100).ToString() + "%";
                // The [name] comes from language entries 21 to 26, one per crystal row in the same
                // order.
                text_0.text = Manager.instace.baseLanguage[43].Replace("[name]", Manager.instace.baseLanguage[21]).Replace("[value]", valueCrystal) + (Manager.instace.crystalPanel.PowerGiftPercent * 100).ToString("f0") + "%";
                text_1.text = Manager.instace.baseLanguage[43].Replace("[name]", Manager.instace.baseLanguage[22]).Replace("[value]", valueCrystal) + (Manager.instace.crystalPanel.SpiritGiftPercent * 100).ToString("f0") + "%";
                text_2.text = Manager.instace.baseLanguage[43].Replace("[name]", Manager.instace.baseLanguage[23]).Replace("[value]", valueCrystal) + (Manager.instace.crystalPanel.RealityGiftPercent * 100).ToString("f0") + "%";
                text_3.text = Manager.instace.baseLanguage[43].Replace("[name]", Manager.instace.baseLanguage[24]).Replace("[value]", valueCrystal) + (Manager.instace.crystalPanel.SoulGiftPercent * 100).ToString("f0") + "%";
                text_4.text = Manager.instace.baseLanguage[43].Replace("[name]", Manager.instace.baseLanguage[25]).Replace("[value]", valueCrystal) + (Manager.instace.crystalPanel.TimeGiftPercent * 100).ToString("f0") + "%";
                text_5.text = Manager.instace.baseLanguage[43].Replace("[name]", Manager.instace.baseLanguage[26]).Replace("[value]", valueCrystal) + (Manager.instace.crystalPanel.SpaceGiftPercent * 100).ToString("f0") + "%";
                break;
            case Type.GoldRate:
                // One global value; rows 1 to 5 are neither labelled nor capped in this mode.
                float goldRate = PlayerPrefs.GetFloat("giftGoldRate");
                // The cap is 0.005 × RealGiftLimitMinusOne. At 0 rebirths that is 0.495, shown as 49.5%.
                if (goldRate >= LIM.giftGoldRate * RealGiftLimitMinusOne)
                {
                    if (btn_0.interactable)
                    {
                        btn_0.interactable = false;
                    }
                }
                string valueGR = (LIM.giftGoldRate * 100).ToString() + "%";
                // One decimal place here, so a stored 0.02 shows as 2.0%.
                text_0.text = Manager.instace.baseLanguage[120].Replace("[value]",valueGR) + (goldRate * 100).ToString("f1") + "%";
                break;
        }
    }

    /// <summary>
    /// Shared click handler; each caller passes every per-row argument, and only those relevant to
    /// the current type are used. The atk key goes with Atk, the aspd key with Aspd, race with
    /// both, whichCrystal with Crystal, and none with GoldRate. The gift is spent before the
    /// switch, and the six callers pass whichCrystal values 0 to 5.
    /// </summary>
    private void OnBtnClick(Text text, string giftAtkPercent_Num, Race race, string giftApsd_Nunm, sbyte whichCrystal )
    {
        // With no gifts left, nothing is spent; the counter text pulses as feedback instead.
        if (giftPanel.Gift <= 0)
        {
            Manager.instace.ScaleTween(giftPanel.giftText.transform, 1.2f);
            return;
        }
        giftPanel.Gift--;
        giftPanel.GiftUse++;
        ScaleTween(text.transform);
        switch (type)
        {
            case Type.Atk:
                // Read-add-write on PlayerPrefs with no clamp; the cap is enforced only by
                // ShowText disabling the button afterwards.
                PlayerPrefs.SetFloat(giftAtkPercent_Num, PlayerPrefs.GetFloat(giftAtkPercent_Num) + LIM.giftAtkPercent);
                // Only soldier items of the clicked race recompute their shown attack.
                for (int i = 0; i < Manager.instace.soldierInfoItemList.Count; i++)
                {
                    if (Manager.instace.soldierInfoItemList[i].soldier.race == race)
                    {
                        Manager.instace.soldierInfoItemList[i].UpdateShowAtk();
                    }
                }
                break;
            case Type.Aspd:
                PlayerPrefs.SetFloat(giftApsd_Nunm, PlayerPrefs.GetFloat(giftApsd_Nunm) + LIM.giftAspd);
                for (int i = 0; i < Manager.instace.soldierInfoItemList.Count; i++)
                {
                    if (Manager.instace.soldierInfoItemList[i].soldier.race == race)
                    {
                        Manager.instace.soldierInfoItemList[i].UpdateShowAspd();
                    }
                }
                break;
            case Type.Crystal:
                switch (whichCrystal)
                {
                    case 0:
                        Manager.instace.crystalPanel.PowerGiftPercent += LIM.giftCrystalPercent;
                        break;
                    case 1:
                        Manager.instace.crystalPanel.SpiritGiftPercent += LIM.giftCrystalPercent;
                        break;
                    case 2:
                        Manager.instace.crystalPanel.RealityGiftPercent += LIM.giftCrystalPercent;
                        break;
                    case 3:
                        Manager.instace.crystalPanel.SoulGiftPercent += LIM.giftCrystalPercent;
                        break;
                    case 4:
                        Manager.instace.crystalPanel.TimeGiftPercent += LIM.giftCrystalPercent;
                        break;
                    case 5:
                        Manager.instace.crystalPanel.SpaceGiftPercent += LIM.giftCrystalPercent;
                        break;
                }
                break;
            case Type.GoldRate:
                PlayerPrefs.SetFloat("giftGoldRate", PlayerPrefs.GetFloat("giftGoldRate") + LIM.giftGoldRate);
                for (int i = 0; i < Manager.instace.soldierInfoItemList.Count; i++)
                {
                    // Assigns each item's GoldRate its current value, which has an effect only if
                    // GoldRate is a property whose setter does work. Gold rate applies to every
                    // item, so there is no race filter.
                    Manager.instace.soldierInfoItemList[i].GoldRate = Manager.instace.soldierInfoItemList[i].GoldRate;
                }
                break;
        }
        // Refresh after the change so the label updates and the button is disabled if this click
        // reached the cap.
        ShowText();
    }

    /// <summary>
    /// Row 0 entry point: Human, keys ending _0, crystal 0. A UI Button does not fire onClick while
    /// not interactable, so this check matters for direct calls.
    /// </summary>
    public void OnBtn_0_Click()
    {
        if(!btn_0.interactable)
        {
            return;
        }
        OnBtnClick(text_0, "giftAtkPercent_0", Race.Human, "giftAspd_0",0);
    }

    /// <summary>
    /// Row 1 passes Ogre, keys _1 and crystal 1; rows 2 to 5 follow the same pattern for Robot,
    /// Ghost, Ancient and Holy.
    /// </summary>
    public void OnBtn_1_Click()
    {
        if (!btn_1.interactable)
        {
            return;
        }
        OnBtnClick(text_1, "giftAtkPercent_1", Race.Ogre, "giftAspd_1",1);
    }

    public void OnBtn_2_Click()
    {
        if (!btn_2.interactable)
        {
            return;
        }
        OnBtnClick(text_2, "giftAtkPercent_2", Race.Robot, "giftAspd_2",2);
    }

    public void OnBtn_3_Click()
    {
        if (!btn_3.interactable)
        {
            return;
        }
        OnBtnClick(text_3, "giftAtkPercent_3", Race.Ghost, "giftAspd_3",3);
    }

    public void OnBtn_4_Click()
    {
        if (!btn_4.interactable)
        {
            return;
        }
        OnBtnClick(text_4, "giftAtkPercent_4", Race.Ancient, "giftAspd_4",4);
    }

    public void OnBtn_5_Click()
    {
        if (!btn_5.interactable)
        {
            return;
        }
        OnBtnClick(text_5, "giftAtkPercent_5", Race.Holy,"giftAspd_5",5);
    }

    /// <summary>
    /// Splits Manager.soldierBaseValue indices into the six race lists, keeping ascending index
    /// order; races other than the six listed are skipped. The early return on a non-empty race_0
    /// keeps a second call from appending the same indices again.
    /// </summary>
    private void RaceClassify()
    {
        if(race_0.Count > 0)
        {
            return;
        }
        for (int i = 0; i < Manager.instace.soldierBaseValue.Length; i++)
        {
            switch (Manager.instace.soldierBaseValue[i].race)
            {
                case Race.Human:
                    race_0.Add(i);
                    break;
                case Race.Ogre:
                    race_1.Add(i);
                    break;
                case Race.Robot:
                    race_2.Add(i);
                    break;
                case Race.Ghost:
                    race_3.Add(i);
                    break;
                case Race.Ancient:
                    race_4.Add(i);
                    break;
                case Race.Holy:
                    race_5.Add(i);
                    break;
            }
        }
    }

    /// <summary>
    /// Killing running tweens and resetting scale to 1 first makes rapid clicks restart the pulse
    /// instead of stacking it. The two-loop yoyo grows the scale to 1.05 in 0.05 s and returns it
    /// to 1.
    /// </summary>
    private void ScaleTween(Transform t)
    {
        t.DOKill();
        t.localScale = new Vector3(1, 1, 1);
        t.DOScale(1.05f, 0.05f).SetLoops(2, LoopType.Yoyo);
    }

    /// <summary>
    /// Empties all six race lists, after which RaceClassify would rebuild them.
    /// </summary>
    private void ClearRaceList()
    {
        race_0.Clear();
        race_1.Clear();
        race_2.Clear();
        race_3.Clear();
        race_4.Clear();
        race_5.Clear();

    }
}
