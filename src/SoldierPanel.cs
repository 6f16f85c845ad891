/*
 * Drives a detail panel for one soldier. It fills text, image and star widgets from a
 * SoldierInfoItem, works out the upgrade price for the soldier's current level, and spends gold or
 * crystals when the attack or attack-speed upgrade button is pressed. ShowInfo is the entry point:
 * on first use it finds every child widget by path and wires the buttons, then calls UpdateInfo.
 * Both upgrade handlers call UpdateInfo again after each purchase, so prices and button states
 * follow the new level. The handlers check and deduct the prices that UpdateInfo caches in
 * upLvGold and upLvCrystal, so UpdateInfo must run for the current soldier before any upgrade.
 * Per-soldier levels and the chosen third skill are read from and written to PlayerPrefs under
 * keys built from the soldier id.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

/// <summary>
/// One panel instance is reused for every soldier; ShowInfo overwrites soldierInfoItem and every
/// displayed value each time it opens.
/// </summary>
public class SoldierPanel : MonoBehaviour
{
    Button soldierInfoItemBtn;
    Button atkUpBtn;
    Button aspdUpBtn;
    Button openSkillBtn;

    Image soldierImage;
    Image raceLogo;
    Text nameText;
    Text lvText;
    Text atkText;
    Text aspdText;

    Text atkLvText;
    Text atkGainText;
    Text atkPriceText;
    Text atkCrystalText;
    Text goldRateText;

    Text aspdLvText;
    Text aspdGainText;
    Text aspdPriceText;
    Text aspdCrystalText;

    Text skill_0_NameText;
    Text skill_1_NameText;

    Text skill_0_DesText;
    Text skill_1_DesText;
    Text skill_2_NameText;
    Text skill_2_DesText;

    //开启等级文本
    Text skill_0_openLvText;
    Text skill_1_openLvText;
    Text skill_2_openLvText;

    Text openSkillText;
    Text atkUpBtnText;
    Text aspdUpBtnText;

    Text sliderText;
    Text gainAtkText;
    Text gainAspdText;
    Text CritText;

    Text upStarAtkText;
    Text upStarAspdText;

    /// <summary>
    /// The item currently shown, assigned by ShowInfo; every refresh and upgrade reads the soldier
    /// and its base values through it.
    /// </summary>
    public SoldierInfoItem soldierInfoItem;
    Slider slider;
    /// <summary>
    /// Five slots filled in order from star_0 to star_4 and handed to StarShow, which decides how
    /// many are shown.
    /// </summary>
    GameObject[] stars = new GameObject[5];
    /// <summary>
    /// Index into Manager.instace.skillDes of the saved third skill. It stays -1 until
    /// UpdateSkill_2 finds a saved value, and UpdateInfo skips the third-skill level check while it
    /// is -1.
    /// </summary>
    int openSkillID = -1;

    /// <summary>
    /// Cost icons under the price texts; UpdateInfo turns on either the gold pair or the crystal
    /// pair for both rows.
    /// </summary>
    GameObject atk_crystal;
    GameObject aspd_crystal;
    GameObject atk_gold;
    GameObject aspd_gold;

    Image atkCrystalImage;
    Image aspdCrystalImage;

    /// <summary>
    /// Scroll content rectangle, moved back to the origin on every ShowInfo.
    /// </summary>
    RectTransform content;

    //升级价格
    long upLvGold;
    /// <summary>
    /// Both prices are recomputed by UpdateInfo for the current level and are shared by the attack
    /// and speed rows; the click handlers compare balances against these cached values, not fresh
    /// ones.
    /// </summary>
    long upLvCrystal;

    /// <summary>
    /// Child panel opened by OnOpenSkillClick to pick the third skill.
    /// </summary>
    OpenSkillPanel openSkillPanel;
	
    #region 长按连续升级相关
    BtnEvent atkLvBtnEvent;
    BtnEvent aspdLvBtnEvent;

    /// <summary>
    /// While set, the matching upgrade handler returns at once. The attack flag blocks only attack
    /// upgrades and the speed flag only speed upgrades.
    /// </summary>
    bool atkUpBreak;
    bool aspdUpBreak;
    #endregion

    /// <summary>
    /// Resolves every widget by a fixed child path and registers all listeners. ShowInfo calls it
    /// only while soldierInfoItemBtn is still null, so it runs once. A second run would add the
    /// listeners and BtnEvent components again. A renamed child makes Find return null, and the
    /// chained GetComponent call then throws.
    /// </summary>
    void GetComponent()
    {
        slider = transform.Find("soldierInfoItem/slider").GetComponent<Slider>();
        stars[0] = transform.Find("soldierInfoItem/star_0/Image").gameObject;
        stars[1] = transform.Find("soldierInfoItem/star_1/Image").gameObject;
        stars[2] = transform.Find("soldierInfoItem/star_2/Image").gameObject;
        stars[3] = transform.Find("soldierInfoItem/star_3/Image").gameObject;
        stars[4] = transform.Find("soldierInfoItem/star_4/Image").gameObject;
        gainAtkText = transform.Find("soldierInfoItem/gainAtkText").GetComponent<Text>();
        gainAspdText = transform.Find("soldierInfoItem/gainAspdText").GetComponent<Text>();
        CritText = transform.Find("soldierInfoItem/CritText").GetComponent<Text>();
        // Looked up under the slider, so slider must be assigned first.
        sliderText = slider.transform.Find("Text").GetComponent<Text>();
        upStarAtkText = transform.Find("scroll/content/_atk/upStarAtkText").GetComponent<Text>();
        upStarAspdText = transform.Find("scroll/content/_aspd/upStarAspdText").GetComponent<Text>();

        soldierInfoItemBtn = transform.Find("soldierInfoItem").GetComponent<Button>();
        atkUpBtn = transform.Find("scroll/content/_atk/upBtn").GetComponent<Button>();
        aspdUpBtn = transform.Find("scroll/content/_aspd/upBtn").GetComponent<Button>();
        soldierImage = transform.Find("soldierInfoItem/soldier").GetComponent<Image>();
        raceLogo = transform.Find("soldierInfoItem/raceLogo").GetComponent<Image>();
        nameText = transform.Find("soldierInfoItem/name").GetComponent<Text>();
        lvText = transform.Find("soldierInfoItem/lv").GetComponent<Text>();
        atkText = transform.Find("soldierInfoItem/atk").GetComponent<Text>();
        goldRateText = transform.Find("soldierInfoItem/goldRateText").GetComponent<Text>();
        aspdText = transform.Find("soldierInfoItem/aspd").GetComponent<Text>();
        atkLvText = transform.Find("scroll/content/_atk/lvText").GetComponent<Text>();
        atkGainText = transform.Find("scroll/content/_atk/gainText").GetComponent<Text>();
        atkPriceText = transform.Find("scroll/content/_atk/priceText").GetComponent<Text>();
        atkCrystalText = transform.Find("scroll/content/_atk/crystalText").GetComponent<Text>();

        aspdLvText = transform.Find("scroll/content/_aspd/lvText").GetComponent<Text>();
        aspdGainText = transform.Find("scroll/content/_aspd/gainText").GetComponent<Text>();
        aspdPriceText = transform.Find("scroll/content/_aspd/priceText").GetComponent<Text>();
        aspdCrystalText = transform.Find("scroll/content/_aspd/crystalText").GetComponent<Text>();

        skill_0_DesText = transform.Find("scroll/content/_skill_0/desText").GetComponent<Text>();
        skill_1_DesText = transform.Find("scroll/content/_skill_1/desText").GetComponent<Text>();
        skill_0_NameText = transform.Find("scroll/content/_skill_0/nameText").GetComponent<Text>();
        skill_1_NameText = transform.Find("scroll/content/_skill_1/nameText").GetComponent<Text>();
        openSkillBtn = transform.Find("scroll/content/_skill_2/openSkillBtn").GetComponent<Button>();
        // The label is read from the button's own GameObject, not from a child like the upgrade
        // button labels.
        openSkillText = openSkillBtn.GetComponent<Text>();
        skill_2_NameText = transform.Find("scroll/content/_skill_2/nameText").GetComponent<Text>();
        skill_2_DesText = transform.Find("scroll/content/_skill_2/desText").GetComponent<Text>();
        skill_0_openLvText = transform.Find("scroll/content/_skill_0/openLvText").GetComponent<Text>();
        skill_1_openLvText = transform.Find("scroll/content/_skill_1/openLvText").GetComponent<Text>();
        skill_2_openLvText = transform.Find("scroll/content/_skill_2/openLvText").GetComponent<Text>();
        atkUpBtnText = atkUpBtn.transform.Find("Text").GetComponent<Text>();
        aspdUpBtnText = aspdUpBtn.transform.Find("Text").GetComponent<Text>();

        atk_crystal = atkPriceText.transform.Find("_crystal").gameObject;
        aspd_crystal = aspdPriceText.transform.Find("_crystal").gameObject;

        atk_gold = atkPriceText.transform.Find("gold").gameObject;
        aspd_gold = aspdPriceText.transform.Find("gold").gameObject;

        atkCrystalImage = atkCrystalText.transform.Find("crystalImage").GetComponent<Image>();
        aspdCrystalImage = aspdCrystalText.transform.Find("crystalImage").GetComponent<Image>();

        openSkillBtn.onClick.AddListener(OnOpenSkillClick);

        content = transform.Find("scroll/content").GetComponent<RectTransform>();

        // Clicking the header closes the panel and asks the item to redraw its own view.
        soldierInfoItemBtn.onClick.AddListener(() =>
        {
            gameObject.SetActive(false);
            soldierInfoItem.UpdateShow();
        });

        atkUpBtn.onClick.AddListener(OnAtkUpClick);
        aspdUpBtn.onClick.AddListener(OnAspdUpClick);

        openSkillPanel = transform.Find("openSkillPanel").GetComponent<OpenSkillPanel>();

        //长按连续升级相关
        atkLvBtnEvent = atkUpBtn.gameObject.AddComponent<BtnEvent>();
        aspdLvBtnEvent = aspdUpBtn.gameObject.AddComponent<BtnEvent>();
 
        // Long presses reuse the same click handlers, so every repeated fire goes through the same
        // break-flag, balance and price checks as a single tap.
        atkLvBtnEvent.action = OnAtkUpClick;
        aspdLvBtnEvent.action = OnAspdUpClick;

        // Both BtnEvent components get a reference back to this panel.
        atkLvBtnEvent.soldierPanel = aspdLvBtnEvent.soldierPanel = this;
    }

    /// <summary>
    /// Takes strings that are already formatted and only assigns them; no number formatting happens
    /// here.
    /// </summary>
    public void UpdateShowSoldierUI(string gainAtk, string gainAspd, string crit)
    {
        gainAtkText.text = gainAtk;
        CritText.text = crit;
        gainAspdText.text = gainAspd;
    }

    /// <summary>
    /// Fills the panel for the given item and then activates it. The widgets are set before
    /// SetActive, so the panel never appears with the previous soldier's values.
    /// </summary>
    public void ShowInfo(SoldierInfoItem soldierInfoItem)
    {
        if (soldierInfoItemBtn == null)
        {
            GetComponent();
        }   

        // Gives the item a reference back to this panel before any refresh runs.
        soldierInfoItem.soldierPanel = this;

        this.soldierInfoItem = soldierInfoItem;

        // SetNativeSize resizes the image to the copied sprite's pixel size, because soldier
        // sprites may differ in size.
        soldierImage.sprite = soldierInfoItem.soldierImage.sprite;
        soldierImage.SetNativeSize();
        nameText.text = soldierInfoItem.soldier.name;

        raceLogo.sprite = soldierInfoItem.raceLogo.sprite;

        atkUpBtnText.text = aspdUpBtnText.text = Manager.instace.baseLanguage[5];

        // Star reward texts are refreshed before UpdateInfo; the speed handler passes false here
        // instead of true.
        soldierInfoItem.UpStarReward(upStarAtkText, upStarAspdText, true);

        UpdateInfo();

        // Assigning the property to itself runs its setter again with the unchanged value.
        soldierInfoItem.GoldRate = soldierInfoItem.GoldRate;

        skill_0_DesText.text = soldierInfoItem.skill_0.skill.Des;
        skill_1_DesText.text = soldierInfoItem.skill_1.skill.Des;
        skill_0_NameText.text = soldierInfoItem.skill_0.skill.SkillName;
        skill_1_NameText.text = soldierInfoItem.skill_1.skill.SkillName;

        // Index 50 is a template whose "[value]" is replaced by the unlock level. For example, a
        // soldier at level 10 with a skill that opens at 20 shows the template with 20; from level
        // 20 on the text is empty.
        if (soldierInfoItem.soldier.lv < soldierInfoItem.skill_0.skill.OpenLv)
        {
            skill_0_openLvText.text = Manager.instace.baseLanguage[50].Replace("[value]", soldierInfoItem.skill_0.skill.OpenLv.ToString());
        }
        else
        {
            skill_0_openLvText.text = string.Empty;
        }
        if (soldierInfoItem.soldier.lv < soldierInfoItem.skill_1.skill.OpenLv)
        {
            skill_1_openLvText.text = Manager.instace.baseLanguage[50].Replace("[value]", soldierInfoItem.skill_1.skill.OpenLv.ToString());
        }
        else
        {
            skill_1_openLvText.text = string.Empty;
        }
        // The third skill is stored apart from the two fixed skills, so it is filled by its own
        // method, which OpenSkillPanel can also call after a choice.
        UpdateSkill_2();

        // Scrolls the content back to its start each time a soldier is opened.
        content.anchoredPosition = Vector2.zero;
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Reads the saved third-skill choice for the current soldier from the key
    /// soldier_&lt;id&gt;_openSkill. When the key exists, the stored value indexes
    /// Manager.instace.skillDes for the name, description and unlock level, and the open button's
    /// label is cleared. When it does not, the button shows baseLanguage[63] and the three skill
    /// texts are hidden.
    /// </summary>
    public void UpdateSkill_2()
    {
        if (PlayerPrefs.HasKey("soldier_" + soldierInfoItem.soldier.id + "_openSkill"))
        {
            openSkillID = PlayerPrefs.GetInt("soldier_" + soldierInfoItem.soldier.id + "_openSkill");
            skill_2_NameText.text = Manager.instace.skillDes[openSkillID].skillName;
            skill_2_DesText.text = Manager.instace.skillDes[openSkillID].des;
            // Same lock rule as the fixed skills: the unlock-level text is shown only while the
            // soldier's level is below the skill's openLv.
            if (soldierInfoItem.soldier.lv < Manager.instace.skillDes[openSkillID].openLv)
            {
                skill_2_openLvText.text = Manager.instace.baseLanguage[50].Replace("[value]", Manager.instace.skillDes[openSkillID].openLv.ToString());
            }
            else
            {
                skill_2_openLvText.text = string.Empty;
            }
            
            openSkillText.text = string.Empty;

            skill_2_DesText.gameObject.SetActive(true);
            skill_2_NameText.gameObject.SetActive(true);
            skill_2_openLvText.gameObject.SetActive(true);
        }
        else
        {
            openSkillText.text = Manager.instace.baseLanguage[63];
            skill_2_DesText.gameObject.SetActive(false);
            skill_2_NameText.gameObject.SetActive(false);
            skill_2_openLvText.gameObject.SetActive(false);
        }
    }

    public void UpdateGoldRate(string text)
    {
        goldRateText.text = text;
    }

    /// <summary>
    /// NumShow receives the attack value as a string, so it formats large numbers from their
    /// decimal digits.
    /// </summary>
    public void UpdateAtkText()
    {
        atkText.text = Manager.instace.baseLanguage[1] + Manager.instace.NumShow(soldierInfoItem.PanelAtk.ToString());
    }

    /// <summary>
    /// Values whose default string is longer than five characters are cut to three decimals. For
    /// example, 0.8333333 becomes 0.833, while 1.25 is shown as it is.
    /// </summary>
    public void UpdateAspdText()
    {
        if (soldierInfoItem.Aspd.ToString().Length > 5)
        {
            aspdText.text = Manager.instace.baseLanguage[2] + soldierInfoItem.Aspd.ToString("f3");
        }
        else
        {
            aspdText.text = Manager.instace.baseLanguage[2] + soldierInfoItem.Aspd.ToString();
        }
    }

    /// <summary>
    /// Recomputes everything that depends on the level: texts, the two cached prices, button
    /// states, cost icons, crystal sprite, lock texts and stars. Both upgrade handlers call it
    /// after incrementing a level, so the new prices apply to the next press.
    /// </summary>
    void UpdateInfo()
    {
        lvText.text = Manager.instace.baseLanguage[0] + soldierInfoItem.soldier.lv.ToString();
        atkLvText.text = Manager.instace.baseLanguage[3] + soldierInfoItem.soldier.atkLv.ToString();
        UpdateAtkText();
        UpdateAspdText();
        atkGainText.text = Manager.instace.baseLanguage[4] + Manager.instace.NumShow(soldierInfoItem.NextLvAtkGain.ToString());

        // The gold price grows geometrically with soldier level. The growth factor depends on
        // where the race falls in the enum: below Ancient, below Comb_0, or from Comb_0 on. The
        // result is truncated to long.
        if (soldierInfoItem.soldier.race < Race.Ancient)
        {
            upLvGold = (long)(soldierInfoItem.baseValue.upLvGoldBaseValue * Mathf.Pow(LIM.upLvGold, soldierInfoItem.soldier.lv));
        }
        else if (soldierInfoItem.soldier.race < Race.Comb_0)
        {
            upLvGold = (long)(soldierInfoItem.baseValue.upLvGoldBaseValue * Mathf.Pow(LIM.upLvGold_1, soldierInfoItem.soldier.lv));
        }
        else
        {
            // For example, with a base value of 100 at level 10 this gives 100 × 1.04^10 ≈ 148.02,
            // stored as 148.
            upLvGold = (long)(soldierInfoItem.baseValue.upLvGoldBaseValue * Mathf.Pow(1.04f, soldierInfoItem.soldier.lv));
        }
        atkPriceText.text = aspdPriceText.text = Manager.instace.NumShow(upLvGold.ToString());

        // Crystal price uses 1.04 below Comb_0 and 1.092 from Comb_0 on. For example, base 50 at
        // level 5 with 1.092 gives about 77.64, stored as 77. A zero base value gives 0, which
        // hides the crystal cost below.
        upLvCrystal = (long)(soldierInfoItem.baseValue.upLvCrystalBaseValue * Mathf.Pow(soldierInfoItem.soldier.race < Race.Comb_0? 1.04f : 1.092f, soldierInfoItem.soldier.lv));
        atkCrystalText.text = aspdCrystalText.text = Manager.instace.NumShow(upLvCrystal.ToString());
        aspdLvText.text = Manager.instace.baseLanguage[6] + soldierInfoItem.soldier.aspdLv.ToString();
        if (soldierInfoItem.NextLvAspdGain.ToString().Length > 5)
        {
            aspdGainText.text = Manager.instace.baseLanguage[7] + soldierInfoItem.NextLvAspdGain.ToString("f3");
        }
        else
        {
            aspdGainText.text = Manager.instace.baseLanguage[7] + soldierInfoItem.NextLvAspdGain;
        }

        // At or above curLvMax both upgrades are disabled whatever the speed value; otherwise each
        // button is enabled again, because the panel may have been disabled for a previous
        // soldier.
        if (soldierInfoItem.soldier.lv >= Manager.instace.curLvMax)
        {          
            atkUpBtn.interactable = false;
            aspdUpBtn.interactable = false;
        }
        else
        {
            // The speed button is disabled once Aspd is at or below 0.2, even below the level cap.
            if (soldierInfoItem.Aspd <= .2f)
            {
                aspdUpBtn.interactable = false;
            }
            else
            {
                aspdUpBtn.interactable = true;
            }
            if (!atkUpBtn.interactable) atkUpBtn.interactable = true;
        }

        // Races from Comb_0 on show the crystal icon beside the main price and pay it from
        // crystalPanel.Space in the handlers; earlier races show gold.
        if (soldierInfoItem.soldier.race < Race.Comb_0)
        {
            atk_gold.SetActive(true);
            aspd_gold.SetActive(true);

            atk_crystal.SetActive(false);
            aspd_crystal.SetActive(false);
        }
        else
        {
            atk_gold.SetActive(false);
            aspd_gold.SetActive(false);

            atk_crystal.SetActive(true);
            aspd_crystal.SetActive(true);
        }

        // A zero crystal price hides the crystal cost row. The activeSelf test skips SetActive
        // calls that would change nothing.
        if(upLvCrystal == 0)
        {
            atkCrystalText.gameObject.SetActive(false);
        }
        else if(!atkCrystalText.gameObject.activeSelf)
        {
            atkCrystalText.gameObject.SetActive(true);
        }

        if (upLvCrystal == 0)
        {
            aspdCrystalText.gameObject.SetActive(false);
        }
        else if(!aspdCrystalText.gameObject.activeSelf)
        {
            aspdCrystalText.gameObject.SetActive(true);
        }

        // Races are paired with crystal sprites by index: Human/Comb_0 0, Ogre/Comb_1 1,
        // Robot/Comb_2 2, Ghost/Comb_3 3, Ancient/Comb_4 4, Holy 5. These are the same pairs the
        // handlers use to pick which crystal to spend. A race matching none keeps the previous
        // sprite.
        if (soldierInfoItem.soldier.race == Race.Human || soldierInfoItem.soldier.race == Race.Comb_0)
        {
            atkCrystalImage.sprite = aspdCrystalImage.sprite = Manager.instace.crystalPanel.crystalSprite[0];
        }
        else if (soldierInfoItem.soldier.race == Race.Ogre || soldierInfoItem.soldier.race == Race.Comb_1)
        {
            atkCrystalImage.sprite = aspdCrystalImage.sprite = Manager.instace.crystalPanel.crystalSprite[1];
        }
        else if (soldierInfoItem.soldier.race == Race.Robot || soldierInfoItem.soldier.race == Race.Comb_2)
        {
            atkCrystalImage.sprite = aspdCrystalImage.sprite = Manager.instace.crystalPanel.crystalSprite[2];
        }
        else if (soldierInfoItem.soldier.race == Race.Ghost || soldierInfoItem.soldier.race == Race.Comb_3)
        {
            atkCrystalImage.sprite = aspdCrystalImage.sprite = Manager.instace.crystalPanel.crystalSprite[3];
        }
        else if (soldierInfoItem.soldier.race == Race.Ancient || soldierInfoItem.soldier.race == Race.Comb_4)
        {
            atkCrystalImage.sprite = aspdCrystalImage.sprite = Manager.instace.crystalPanel.crystalSprite[4];
        }
        else if(soldierInfoItem.soldier.race == Race.Holy)
        {
            atkCrystalImage.sprite = aspdCrystalImage.sprite = Manager.instace.crystalPanel.crystalSprite[5];
        }
        
        // Clears lock texts once a level-up has reached a skill's unlock level, since ShowInfo
        // only filled them for the level at opening time.
        if(soldierInfoItem.soldier.lv >= soldierInfoItem.skill_0.skill.OpenLv)
        {
            skill_0_openLvText.text = string.Empty;
        }
        if(soldierInfoItem.soldier.lv >= soldierInfoItem.skill_1.skill.OpenLv)
        {
            skill_1_openLvText.text = string.Empty;
        }
        // The -1 test guards against indexing skillDes before a third skill has been loaded.
        if (openSkillID > -1 && soldierInfoItem.soldier.lv >= Manager.instace.skillDes[openSkillID].openLv)
        {
            skill_2_openLvText.text = string.Empty;
        }

        soldierInfoItem.StarShow(stars, slider, sliderText);
    }

    /// <summary>
    /// Waits one frame, since yielding a plain value suspends a Unity coroutine until the next
    /// frame, then clears both break flags so upgrades can continue.
    /// </summary>
    public IEnumerator BreakBtn()
    {
        yield return 1;
        atkUpBreak = false;
        aspdUpBreak = false;
    }

    /// <summary>
    /// The order matters: break flag, then main price, then the race's crystal. Nothing is deducted
    /// until both checks pass, so a failed check spends nothing and only plays a 1.2 scale tween on
    /// the short resource's text.
    /// </summary>
    void OnAtkUpClick()
    {
        if (atkUpBreak)
            return;

        // Races below Comb_0 pay the main price in Gold; later races pay the same upLvGold amount
        // from crystalPanel.Space.
        if (soldierInfoItem.soldier.race < Race.Comb_0)
        {
            if (Manager.instace.Gold < upLvGold)
            {
                Manager.instace.ScaleTween(Manager.instace.goldText.transform, 1.2f);
                return;
            }
        }
        else
        {
            if (Manager.instace.crystalPanel.Space < upLvGold)
            {
                Manager.instace.ScaleTween(atkPriceText.transform, 1.2f);
                return;
            }
        }
        // Each race checks and spends one crystal type: Human/Comb_0 Power, Ogre/Comb_1 Spirit,
        // Robot/Comb_2 Reality, Ghost/Comb_3 Soul, Ancient/Comb_4 _Time, Holy Space. Comb races
        // take the main price from Space, and the others take it from Gold.
        switch (soldierInfoItem.soldier.race)
        {
            case Race.Human:
            if (Manager.instace.crystalPanel.Power < upLvCrystal)
            {
                Manager.instace.ScaleTween(atkCrystalText.transform, 1.2f);
                return;
            }
            Manager.instace.Gold -= upLvGold;
            Manager.instace.crystalPanel.Power -= upLvCrystal;
                break;
            case Race.Comb_0:
                if (Manager.instace.crystalPanel.Power < upLvCrystal)
                {
                    Manager.instace.ScaleTween(atkCrystalText.transform, 1.2f);
                    return;
                }
                Manager.instace.crystalPanel.Space -= upLvGold;
                Manager.instace.crystalPanel.Power -= upLvCrystal;
                break;
            case Race.Ogre:
            if (Manager.instace.crystalPanel.Spirit < upLvCrystal)
            {
                Manager.instace.ScaleTween(atkCrystalText.transform, 1.2f);
                return;
            }
            Manager.instace.Gold -= upLvGold;
            Manager.instace.crystalPanel.Spirit -= upLvCrystal;
                break;
            case Race.Comb_1:
                if (Manager.instace.crystalPanel.Spirit < upLvCrystal)
                {
                    Manager.instace.ScaleTween(atkCrystalText.transform, 1.2f);
                    return;
                }
                Manager.instace.crystalPanel.Space -= upLvGold;
                Manager.instace.crystalPanel.Spirit -= upLvCrystal;
                break;
            case Race.Robot:
            if (Manager.instace.crystalPanel.Reality < upLvCrystal)
            {
                Manager.instace.ScaleTween(atkCrystalText.transform, 1.2f);
                return;
            }
            Manager.instace.Gold -= upLvGold;
            Manager.instace.crystalPanel.Reality -= upLvCrystal;
                break;
            case Race.Comb_2:
                if (Manager.instace.crystalPanel.Reality < upLvCrystal)
                {
                    Manager.instace.ScaleTween(atkCrystalText.transform, 1.2f);
                    return;
                }
                Manager.instace.crystalPanel.Space -= upLvGold;
                Manager.instace.crystalPanel.Reality -= upLvCrystal;
                break;
            case Race.Ghost:
            if (Manager.instace.crystalPanel.Soul < upLvCrystal)
            {
                Manager.instace.ScaleTween(atkCrystalText.transform, 1.2f);
                return;
            }
            Manager.instace.Gold -= upLvGold;
            Manager.instace.crystalPanel.Soul -= upLvCrystal;
                break;
            case Race.Comb_3:
                if (Manager.instace.crystalPanel.Soul < upLvCrystal)
                {
                    Manager.instace.ScaleTween(atkCrystalText.transform, 1.2f);
                    return;
                }
                Manager.instace.crystalPanel.Space -= upLvGold;
                Manager.instace.crystalPanel.Soul -= upLvCrystal;
                break;
            case Race.Ancient:
            if (Manager.instace.crystalPanel._Time < upLvCrystal)
            {
                Manager.instace.ScaleTween(atkCrystalText.transform, 1.2f);
                return;
            }
            Manager.instace.Gold -= upLvGold;
            Manager.instace.crystalPanel._Time -= upLvCrystal;
                break;
            case Race.Comb_4:
                if (Manager.instace.crystalPanel._Time < upLvCrystal)
                {
                    Manager.instace.ScaleTween(atkCrystalText.transform, 1.2f);
                    return;
                }
                Manager.instace.crystalPanel.Space -= upLvGold;
                Manager.instace.crystalPanel._Time -= upLvCrystal;
                break;
            case Race.Holy:
            if (Manager.instace.crystalPanel.Space < upLvCrystal)
            {
                Manager.instace.ScaleTween(atkCrystalText.transform, 1.2f);
                return;
            }
            Manager.instace.Gold -= upLvGold;
            Manager.instace.crystalPanel.Space -= upLvCrystal;
            break;
        }

        // The new level is written to PlayerPrefs at once under soldier_<id>_atkLv, so it is kept
        // even if the panel is closed straight away.
        soldierInfoItem.soldier.atkLv++;
        PlayerPrefs.SetInt("soldier_" + soldierInfoItem.soldier.id + "_atkLv", soldierInfoItem.soldier.atkLv);

        soldierInfoItem.UpStarReward(upStarAtkText, upStarAspdText, true);
        // UpdateInfo must follow the increment so the cached prices and buttons match the new
        // level before the next press or long-press repeat.
        UpdateInfo();
        soldierInfoItem.UpdateShowGainAtk();
        soldierInfoItem.allSkill.UpAtkLvCall();
        soldierInfoItem.allSkill.UpLvCall();

        // After this upgrade, a soldier level of 29, 59, 89, 119 or 149 sets the flag and stops
        // further attack upgrades until BreakBtn or a level of 30, 60, 90, 120 or 150 clears it.
        // Other levels leave the flag as it is.
        if (soldierInfoItem.soldier.lv == 29 || soldierInfoItem.soldier.lv == 59 || soldierInfoItem.soldier.lv == 89 || soldierInfoItem.soldier.lv == 119 || soldierInfoItem.soldier.lv == 149)
        {
            atkUpBreak = true;
        }
        else if(soldierInfoItem.soldier.lv == 30 || soldierInfoItem.soldier.lv == 60 || soldierInfoItem.soldier.lv == 90 || soldierInfoItem.soldier.lv == 120 || soldierInfoItem.soldier.lv == 150)
        {
            atkUpBreak = false;
        }
    }

    /// <summary>
    /// Mirrors OnAtkUpClick with the same checks, prices and currency pairs, but for attack speed.
    /// It raises aspdLv, passes false to UpStarReward, calls the speed notifications, and uses a
    /// 1.5 tween when gold is short.
    /// </summary>
    void OnAspdUpClick()
    {
        if (aspdUpBreak)
            return;

        if (soldierInfoItem.soldier.race < Race.Comb_0)
        {
            if (Manager.instace.Gold < upLvGold)
            {
                Manager.instace.ScaleTween(Manager.instace.goldText.transform, 1.5f);
                return;
            }
        }
        else
        {
            if (Manager.instace.crystalPanel.Space < upLvGold)
            {
                Manager.instace.ScaleTween(aspdPriceText.transform, 1.2f);
                return;
            }
        }
        switch (soldierInfoItem.soldier.race)
        {
            case Race.Human:
                if (Manager.instace.crystalPanel.Power < upLvCrystal)
                {
                    Manager.instace.ScaleTween(aspdCrystalText.transform, 1.2f);
                    return;
                }
                Manager.instace.Gold -= upLvGold;
                Manager.instace.crystalPanel.Power -= upLvCrystal;
                break;
            case Race.Comb_0:
                if (Manager.instace.crystalPanel.Power < upLvCrystal)
                {
                    Manager.instace.ScaleTween(aspdCrystalText.transform, 1.2f);
                    return;
                }
                Manager.instace.crystalPanel.Space -= upLvGold;
                Manager.instace.crystalPanel.Power -= upLvCrystal;
                break;
            case Race.Ogre:
                if (Manager.instace.crystalPanel.Spirit < upLvCrystal)
                {
                    Manager.instace.ScaleTween(aspdCrystalText.transform, 1.2f);
                    return;
                }
                Manager.instace.Gold -= upLvGold;
                Manager.instace.crystalPanel.Spirit -= upLvCrystal;
                break;
            case Race.Comb_1:
                if (Manager.instace.crystalPanel.Spirit < upLvCrystal)
                {
                    Manager.instace.ScaleTween(aspdCrystalText.transform, 1.2f);
                    return;
                }
                Manager.instace.crystalPanel.Space -= upLvGold;
                Manager.instace.crystalPanel.Spirit -= upLvCrystal;
                break;
            case Race.Robot:
                if (Manager.instace.crystalPanel.Reality < upLvCrystal)
                {
                    Manager.instace.ScaleTween(aspdCrystalText.transform, 1.2f);
                    return;
                }
                Manager.instace.Gold -= upLvGold;
                Manager.instace.crystalPanel.Reality -= upLvCrystal;
                break;
            case Race.Comb_2:
                if (Manager.instace.crystalPanel.Reality < upLvCrystal)
                {
                    Manager.instace.ScaleTween(aspdCrystalText.transform, 1.2f);
                    return;
                }
                Manager.instace.crystalPanel.Space -= upLvGold;
                Manager.instace.crystalPanel.Reality -= upLvCrystal;
                break;
            case Race.Ghost:
                if (Manager.instace.crystalPanel.Soul < upLvCrystal)
                {
                    Manager.instace.ScaleTween(aspdCrystalText.transform, 1.2f);
                    return;
                }
                Manager.instace.Gold -= upLvGold;
                Manager.instace.crystalPanel.Soul -= upLvCrystal;
                break;
            case Race.Comb_3:
                if (Manager.instace.crystalPanel.Soul < upLvCrystal)
                {
                    Manager.instace.ScaleTween(aspdCrystalText.transform, 1.2f);
                    return;
                }
                Manager.instace.crystalPanel.Space -= upLvGold;
                Manager.instace.crystalPanel.Soul -= upLvCrystal;
                break;
            case Race.Ancient:
                if (Manager.instace.crystalPanel._Time < upLvCrystal)
                {
                    Manager.instace.ScaleTween(aspdCrystalText.transform, 1.2f);
                    return;
                }
                Manager.instace.Gold -= upLvGold;
                Manager.instace.crystalPanel._Time -= upLvCrystal;
                break;
            case Race.Comb_4:
                if (Manager.instace.crystalPanel._Time < upLvCrystal)
                {
                    Manager.instace.ScaleTween(aspdCrystalText.transform, 1.2f);
                    return;
                }
                Manager.instace.crystalPanel.Space -= upLvGold;
                Manager.instace.crystalPanel._Time -= upLvCrystal;
                break;
            case Race.Holy:
                if (Manager.instace.crystalPanel.Space < upLvCrystal)
                {
                    Manager.instace.ScaleTween(aspdCrystalText.transform, 1.2f);
                    return;
                }
                Manager.instace.Gold -= upLvGold;
                Manager.instace.crystalPanel.Space -= upLvCrystal;
                break;
        }

        // Saved under soldier_<id>_aspdLv straight after the increment.
        soldierInfoItem.soldier.aspdLv++;
        PlayerPrefs.SetInt("soldier_" + soldierInfoItem.soldier.id + "_aspdLv", soldierInfoItem.soldier.aspdLv);

        soldierInfoItem.UpStarReward(upStarAtkText, upStarAspdText, false);
        UpdateInfo();
        soldierInfoItem.UpdateShowGainAspd();
        soldierInfoItem.allSkill.UpAspdLvCall();
        soldierInfoItem.allSkill.UpLvCall();

        // Same level stops as the attack handler, applied only to the speed flag.
        if (soldierInfoItem.soldier.lv == 29 || soldierInfoItem.soldier.lv == 59 || soldierInfoItem.soldier.lv == 89 || soldierInfoItem.soldier.lv == 119 || soldierInfoItem.soldier.lv == 149)
        {
            aspdUpBreak = true;
        }
        else if (soldierInfoItem.soldier.lv == 30 || soldierInfoItem.soldier.lv == 60 || soldierInfoItem.soldier.lv == 90 || soldierInfoItem.soldier.lv == 120 || soldierInfoItem.soldier.lv == 150)
        {
            aspdUpBreak = false;
        }
    }

    /// <summary>
    /// Hands the current item to the skill chooser; it relies on ShowInfo having set
    /// soldierInfoItem first.
    /// </summary>
    void OnOpenSkillClick()
    {
        openSkillPanel.SetInfo(soldierInfoItem);
    }
}
