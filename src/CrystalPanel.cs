/*
 * Keeps six crystal stocks and their levels, produces crystals on a timer for each type, and
 * drives a panel where one type is selected and upgraded. Each upgrade costs gold, and every type
 * after power also costs crystals of the type before it. GetComponent must run first: it finds the
 * UI, loads sprites, reads the saved periods and the transmigration multiplier, and wires the
 * buttons. GetInfo then loads stocks and levels and selects power. ProduceCrystal subtracts
 * Time.deltaTime, so it expects one call per frame. curSelectedBtn is the shared state that the
 * click handlers, UpdateShowExpend and OnUpClick all branch on, and the setters persist stocks,
 * levels and gift percents to PlayerPrefs.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;

public class CrystalPanel : MonoBehaviour
{
    /// <summary>
    /// 1力量 2心灵 3现实 4灵魂 5时间 6空间
    /// </summary>
    public Sprite[] crystalSprite;

    Text powerText;
    Text spiritText;
    Text realityText;
    Text soulText;
    Text timeText;
    Text spaceText;

    Text powerBtnText;
    Text spiritBtnText;
    Text realityBtnText;
    Text soulBtnText;
    Text timeBtnText;
    Text spaceBtnText;

    Text desText;
    Text outputText;
    Text goldExpendText;
    Text goodsExpendText;

    Text upBtnText;
    Text lvText;
    Text powerAddText;
    Text spiritAddText;
    Text realityAddText;
    Text soulAddText;
    Text timeAddText;
    Text spaceAddText;

    Button powerBtn;
    Button spiritBtn;
    Button realityBtn;
    Button soulBtn;
    Button timeBtn;
    Button spaceBtn;

    Button curSelectedBtn;
    Button upBtn;

    /// <summary>
    /// Base gold cost of an upgrade per type, in button order power, spirit, reality, soul, time,
    /// space; UpdateShowExpend multiplies it by 1.07 raised to the current level.
    /// </summary>
    int[] goldBaseExpend = { 600, 1200, 3000, 8000, 24000, 70000 };
    /// <summary>
    /// Base crystal cost per type in the same order, grown by 1.04 per level; the crystal paid is
    /// the type before the selected one (spirit pays power, reality pays spirit, and so on up to
    /// space paying time).
    /// </summary>
    int[] crystalExpend = { 0, 5, 10, 20, 40, 70 };
    /// <summary>
    /// Prices for the next level of the selected type, cached by UpdateShowExpend and charged by
    /// OnUpClick, so they only match the selection after UpdateShowExpend has run for it.
    /// </summary>
    long upLvGoldPrice;
    long upLvCrystalPrice;

    /// <summary>
    /// Index 0 is the unselected button frame, index 1 the selected one; both are loaded in
    /// GetComponent.
    /// </summary>
    Sprite[] btnBg = new Sprite[2];

    Image goodsImage;
    Image powerBtnBg;
    Image spiritBtnBg;
    Image realityBtnBg;
    Image soulBtnBg;
    Image timeBtnBg;
    Image spaceBtnBg;

    /// <summary>
    /// Each stock setter caps the field at 9e14, writes the capped value to PlayerPrefs as a
    /// string because PlayerPrefs has no long type, and refreshes the on-screen total. powerText
    /// must already be found, so the setters are only usable after GetComponent.
    /// </summary>
    public long Power
    {
        get
        {
            return power;
        }
        set
        {
            power = value < LIM.crystalMax ? value : LIM.crystalMax;
            PlayerPrefs.SetString("power", power.ToString());
            powerText.text = Manager.instace.NumShow(power.ToString());
        }
    }
    public long Spirit
    {
        get
        {
            return spirit;
        }
        set
        {
            spirit = value < LIM.crystalMax ? value : LIM.crystalMax;
            PlayerPrefs.SetString("spirit", spirit.ToString());
            spiritText.text = Manager.instace.NumShow(spirit.ToString());
        }
    }
    public long Reality
    {
        get
        {
            return reality;
        }
        set
        {
            reality = value < LIM.crystalMax ? value : LIM.crystalMax;
            PlayerPrefs.SetString("reality", reality.ToString());
            realityText.text = Manager.instace.NumShow(reality.ToString());
        }
    }
    public long Soul
    {
        get
        {
            return soul;
        }
        set
        {
            soul = value < LIM.crystalMax ? value : LIM.crystalMax;
            PlayerPrefs.SetString("soul", soul.ToString());
            soulText.text = Manager.instace.NumShow(soul.ToString());
        }
    }
    public long _Time
    {
        get
        {
            return time;
        }
        set
        {
            time = value < LIM.crystalMax ? value : LIM.crystalMax;
            PlayerPrefs.SetString("time", time.ToString());
            timeText.text = Manager.instace.NumShow(time.ToString());
        }
    }
    public long Space
    {
        get
        {
            return space;
        }
        set
        {
            space = value < LIM.crystalMax ? value : LIM.crystalMax;
            PlayerPrefs.SetString("space", space.ToString());
            spaceText.text = Manager.instace.NumShow(space.ToString());
        }
    }

    /// <summary>
    /// Backing stock values; GetInfo writes these directly, bypassing the setters' cap, persistence
    /// and text refresh.
    /// </summary>
    long power;
    long spirit;
    long reality;
    long soul;
    long time;
    long space;

    /// <summary>
    /// Countdowns decremented by ProduceCrystal; each restarts from its period below once it
    /// reaches zero or less.
    /// </summary>
    float timer_power;
    float timer_spirit;
    float timer_reality;
    float timer_soul;
    float timer_time;
    float timer_space;
    /// <summary>
    /// Production periods in seconds, loaded from PlayerPrefs in GetComponent (0 when never saved)
    /// and shown in the output text.
    /// </summary>
    public float powerTime;
    public float spiritTime;
    public float realityTime;
    public float soulTime;
    public float timeTime;
    public float spaceTime;

    /// <summary>
    /// Level setters store the value and save it with PlayerPrefs.SetInt; there is no range check,
    /// and the level label and prices are refreshed by the callers, not here.
    /// </summary>
    public int Power_lv
    {
        get
        {
            return power_lv;
        }
        set
        {
            power_lv = value;
            PlayerPrefs.SetInt("power_lv", value);
        }
    }
    public int Spirit_lv
    {
        get
        {
            return spirit_lv;
        }
        set
        {
            spirit_lv = value;
            PlayerPrefs.SetInt("spirit_lv", value);
        }
    }
    public int Reality_lv
    {
        get
        {
            return reality_lv;
        }
        set
        {
            reality_lv = value;
            PlayerPrefs.SetInt("reality_lv", value);
        }
    }
    public int Soul_lv
    {
        get
        {
            return soul_lv;
        }
        set
        {
            soul_lv = value;
            PlayerPrefs.SetInt("soul_lv", value);
        }
    }
    int Time_lv
    {
        get
        {
            return time_lv;
        }
        set
        {
            time_lv = value;
            PlayerPrefs.SetInt("time_lv", value);
        }
    }
    public int Space_lv
    {
        get
        {
            return space_lv;
        }
        set
        {
            space_lv = value;
            PlayerPrefs.SetInt("space_lv", value);
        }
    }
    /// <summary>
    /// Backing levels, loaded directly by GetInfo without going through the setters.
    /// </summary>
    int power_lv;
    int spirit_lv;
    int reality_lv;
    int soul_lv;
    int time_lv;
    int space_lv;

    /// <summary>
    /// Multiplier (transmigration + 1)^0.9, set once in GetComponent; until then it is 0, which
    /// makes every produce value 0.
    /// </summary>
    float transmigrationReward;

    public int PowerProduce
    {
        get
        {
            // Rate per tick = level × 2 × transmigrationReward × (1 + gift percent), truncated to
            // int and capped at LIM.crystalProduceMax. For example, level 3 with transmigration 0
            // (multiplier 1) and no gift gives 6. With transmigration 1 the multiplier is 2^0.9 ≈
            // 1.866, which gives 11.19 and truncates to 11. Level 0 gives 0.
            int produce = (int)(Power_lv * 2 * transmigrationReward * (1 + PowerGiftPercent));
            if (produce > LIM.crystalProduceMax)
            {
                produce = LIM.crystalProduceMax;
            }
            return produce;
        }
    }
    /// <summary>
    /// Same formula as PowerProduce using the spirit level and gift percent; the other four types
    /// below follow it as well.
    /// </summary>
    public int SpiritProduce
    {
        get
        {
            int produce = (int)(Spirit_lv * 2 * transmigrationReward * (1 + SpiritGiftPercent));
            if (produce > LIM.crystalProduceMax)
            {
                produce = LIM.crystalProduceMax;
            }
            return produce;
        }
    }
    public int RealityProduce
    {
        get
        {
            int produce = (int)(Reality_lv * 2 * transmigrationReward * (1 + RealityGiftPercent));
            if (produce > LIM.crystalProduceMax)
            {
                produce = LIM.crystalProduceMax;
            }
            return produce;
        }
    }
    public int SoulProduce
    {
        get
        {
            int produce = (int)(Soul_lv * 2 * transmigrationReward * (1 + SoulGiftPercent));
            if (produce > LIM.crystalProduceMax)
            {
                produce = LIM.crystalProduceMax;
            }
            return produce;
        }
    }
    public int TimeProduce
    {
        get
        {
            int produce = (int)(Time_lv * 2 * transmigrationReward * (1 + TimeGiftPercent));
            if (produce > LIM.crystalProduceMax)
            {
                produce = LIM.crystalProduceMax;
            }
            return produce;
        }
    }
    public int SpaceProduce
    {
        get
        {
            int produce = (int)(Space_lv * 2 * transmigrationReward * (1 + SpaceGiftPercent));
            if (produce > LIM.crystalProduceMax)
            {
                produce = LIM.crystalProduceMax;
            }
            return produce;
        }
    }

    /// <summary>
    /// Rate actually added per tick: the capped produce plus a flat buff that is not capped, so the
    /// sum can exceed LIM.crystalProduceMax.
    /// </summary>
    public int PowerProduceRate { get { return PowerProduce + powerBuff; } }
    public int SpiritProduceRate { get { return SpiritProduce + spiritBuff; } }
    public int RealityProduceRate { get { return RealityProduce + realityBuff; } }
    public int SoulProduceRate { get { return SoulProduce + soulBuff; } }
    public int TimeProduceRate { get { return TimeProduce + timeBuff; } }
    public int SpaceProduceRate { get { return SpaceProduce + spaceBuff; } }

    /// <summary>
    /// Gift percents live only in PlayerPrefs and are read on every produce calculation. A missing
    /// key reads as 0, so the factor (1 + percent) is 1, while a stored 0.5 raises production by
    /// half.
    /// </summary>
    public float PowerGiftPercent
    {
        get { return PlayerPrefs.GetFloat("powerGiftPercent"); }
        set { PlayerPrefs.SetFloat("powerGiftPercent", value); }
    }
    public float SpiritGiftPercent
    {
        get { return PlayerPrefs.GetFloat("spiritGiftPercent"); }
        set { PlayerPrefs.SetFloat("spiritGiftPercent", value); }
    }
    public float RealityGiftPercent
    {
        get { return PlayerPrefs.GetFloat("realityGiftPercent"); }
        set { PlayerPrefs.SetFloat("realityGiftPercent", value); }
    }
    public float SoulGiftPercent
    {
        get { return PlayerPrefs.GetFloat("soulGiftPercent"); }
        set { PlayerPrefs.SetFloat("soulGiftPercent", value); }
    }
    public float TimeGiftPercent
    {
        get { return PlayerPrefs.GetFloat("timeGiftPercent"); }
        set { PlayerPrefs.SetFloat("timeGiftPercent", value); }
    }
    public float SpaceGiftPercent
    {
        get { return PlayerPrefs.GetFloat("spaceGiftPercent"); }
        set { PlayerPrefs.SetFloat("spaceGiftPercent", value); }
    }

    /// <summary>
    /// Flat additions to each rate; they are not written anywhere in this class and do not take
    /// part in the upgrade cap check in UpdateShowExpend.
    /// </summary>
    public int powerBuff;
    public int spiritBuff;
    public int realityBuff;
    public int soulBuff;
    public int timeBuff;
    public int spaceBuff;

    /// <summary>
    /// Component on the upgrade button; GetComponent hands it OnUpClick as its action.
    /// </summary>
    BtnEvent btnEvent;

    /// <summary>
    /// One-time setup that must come before GetInfo, OnEnable, the stock setters and every handler,
    /// since they all dereference the fields found here. Calling it twice would add each click
    /// listener again, so a single click would then run its handler twice.
    /// </summary>
    public void GetComponent()
    {
        // For example, transmigration 0 gives 1^0.9 = 1 and transmigration 3 gives 4^0.9 ≈ 3.48.
        // The value is computed only here, so a later change to Manager.instace.transmigration has
        // no effect until GetComponent runs again.
        transmigrationReward = Mathf.Pow((Manager.instace.transmigration + 1), 0.9f);

        // Period and countdown start equal, so the first batch of each type arrives one full
        // period after setup.
        powerTime = timer_power = PlayerPrefs.GetFloat("powerTime");
        spiritTime = timer_spirit = PlayerPrefs.GetFloat("spiritTime");
        realityTime = timer_reality = PlayerPrefs.GetFloat("realityTime");
        soulTime = timer_soul = PlayerPrefs.GetFloat("soulTime");
        timeTime = timer_time = PlayerPrefs.GetFloat("timeTime");
        spaceTime = timer_space = PlayerPrefs.GetFloat("spaceTime");

        // Replaces any array assigned in the Inspector, and the click handlers and OnUpClick
        // compare against this order. Resources.Load returns null for a missing texture, and the
        // as cast also yields null when the asset is not a Sprite.
        crystalSprite = new Sprite[6];
        crystalSprite[0] = Resources.Load("Texture/力量宝石", typeof(Sprite)) as Sprite;
        crystalSprite[1] = Resources.Load("Texture/心灵宝石", typeof(Sprite)) as Sprite;
        crystalSprite[2] = Resources.Load("Texture/现实宝石", typeof(Sprite)) as Sprite;
        crystalSprite[3] = Resources.Load("Texture/灵魂宝石", typeof(Sprite)) as Sprite;
        crystalSprite[4] = Resources.Load("Texture/时间宝石", typeof(Sprite)) as Sprite;
        crystalSprite[5] = Resources.Load("Texture/空间宝石", typeof(Sprite)) as Sprite;

        // Paths are relative to this panel; Transform.Find returns null for a missing child, and
        // the chained GetComponent call then throws.
        powerBtn = transform.Find("goodsBar/powerBtn").GetComponent<Button>();
        spiritBtn = transform.Find("goodsBar/spiritBtn").GetComponent<Button>();
        realityBtn = transform.Find("goodsBar/realityBtn").GetComponent<Button>();
        soulBtn = transform.Find("goodsBar/soulBtn").GetComponent<Button>();
        timeBtn = transform.Find("goodsBar/timeBtn").GetComponent<Button>();
        spaceBtn = transform.Find("goodsBar/spaceBtn").GetComponent<Button>();

        upBtn = transform.Find("upBar/upBtn").GetComponent<Button>();

        powerBtnText = powerBtn.transform.Find("Text").GetComponent<Text>();
        spiritBtnText = spiritBtn.transform.Find("Text").GetComponent<Text>();
        realityBtnText = realityBtn.transform.Find("Text").GetComponent<Text>();
        soulBtnText = soulBtn.transform.Find("Text").GetComponent<Text>();
        timeBtnText = timeBtn.transform.Find("Text").GetComponent<Text>();
        spaceBtnText = spaceBtn.transform.Find("Text").GetComponent<Text>();

        powerText = transform.Find("goodsTotal/powerText").GetComponent<Text>();
        spiritText = transform.Find("goodsTotal/spiritText").GetComponent<Text>();
        realityText = transform.Find("goodsTotal/realityText").GetComponent<Text>();
        soulText = transform.Find("goodsTotal/soulText").GetComponent<Text>();
        timeText = transform.Find("goodsTotal/timeText").GetComponent<Text>();
        spaceText = transform.Find("goodsTotal/spaceText").GetComponent<Text>();

        desText = transform.Find("upBar/desText").GetComponent<Text>();
        outputText = transform.Find("upBar/outputText").GetComponent<Text>();
        goldExpendText = transform.Find("upBar/goldExpendText").GetComponent<Text>();
        goodsExpendText = transform.Find("upBar/goodsExpendText").GetComponent<Text>();
        upBtnText = upBtn.transform.Find("Text").GetComponent<Text>();
        lvText = transform.Find("upBar/lvText").GetComponent<Text>();

        // Each "+N" popup label is a child named Text of the matching total label, so AddTextTween
        // places it relative to that total.
        powerAddText = powerText.transform.Find("Text").GetComponent<Text>();
        spiritAddText = spiritText.transform.Find("Text").GetComponent<Text>();
        realityAddText = realityText.transform.Find("Text").GetComponent<Text>();
        soulAddText = soulText.transform.Find("Text").GetComponent<Text>();
        timeAddText = timeText.transform.Find("Text").GetComponent<Text>();
        spaceAddText = spaceText.transform.Find("Text").GetComponent<Text>();

        goodsImage = goodsExpendText.transform.Find("goodsImage").GetComponent<Image>();
        powerBtnBg = powerBtn.GetComponent<Image>();
        spiritBtnBg = spiritBtn.GetComponent<Image>();
        realityBtnBg = realityBtn.GetComponent<Image>();
        soulBtnBg = soulBtn.GetComponent<Image>();
        timeBtnBg = timeBtn.GetComponent<Image>();
        spaceBtnBg = spaceBtn.GetComponent<Image>();

        btnBg[0] = Resources.Load("Texture/未选中框", typeof(Sprite)) as Sprite;
        btnBg[1] = Resources.Load("Texture/选中框", typeof(Sprite)) as Sprite;

        powerBtn.onClick.AddListener(OnPowerClick);
        spiritBtn.onClick.AddListener(OnSpiritClick);
        realityBtn.onClick.AddListener(OnRealityClick);
        soulBtn.onClick.AddListener(OnSoulClick);
        timeBtn.onClick.AddListener(OnTimeClick);
        spaceBtn.onClick.AddListener(OnSpaceClick);
        upBtn.onClick.AddListener(OnUpClick);

        // OnUpClick is registered both as an onClick listener and as the BtnEvent action. The
        // upgrade button must carry a BtnEvent component, or this assignment throws.
        btnEvent = upBtn.GetComponent<BtnEvent>();
        btnEvent.action = OnUpClick;
    }

    /// <summary>
    /// Loads saved stocks and levels into the backing fields. Every crystal key must hold a numeric
    /// string, because PlayerPrefs.GetString returns an empty string for a missing key and
    /// long.Parse throws on it. Missing level keys read as 0.
    /// </summary>
    public void GetInfo()
    {
        power = long.Parse(PlayerPrefs.GetString("power"));
        spirit = long.Parse(PlayerPrefs.GetString("spirit"));
        reality = long.Parse(PlayerPrefs.GetString("reality"));
        soul = long.Parse(PlayerPrefs.GetString("soul"));
        time = long.Parse(PlayerPrefs.GetString("time"));
        space = long.Parse(PlayerPrefs.GetString("space"));

        power_lv = PlayerPrefs.GetInt("power_lv");
        spirit_lv = PlayerPrefs.GetInt("spirit_lv");
        reality_lv = PlayerPrefs.GetInt("reality_lv");
        soul_lv = PlayerPrefs.GetInt("soul_lv");
        time_lv = PlayerPrefs.GetInt("time_lv");
        space_lv = PlayerPrefs.GetInt("space_lv");

        // On the first call nothing is selected, so power is preselected before OnPowerClick runs,
        // because that handler resets curSelectedBtn's frame first and would throw on null. Later
        // calls keep the current selection.
        if (curSelectedBtn == null)
        {
            curSelectedBtn = powerBtn;
            OnPowerClick();
        }
    }
    /// <summary>
    /// Each time the panel is shown, this refreshes the six button captions from baseLanguage
    /// entries 21 to 26. It then rebuilds the output and description lines for the current
    /// selection. It reads fields set in GetComponent, so that method must have run before the
    /// panel is enabled.
    /// </summary>
    private void OnEnable()
    {
        powerBtnText.text = Manager.instace.baseLanguage[21];
        spiritBtnText.text = Manager.instace.baseLanguage[22];
        realityBtnText.text = Manager.instace.baseLanguage[23];
        soulBtnText.text = Manager.instace.baseLanguage[24];
        timeBtnText.text = Manager.instace.baseLanguage[25];
        spaceBtnText.text = Manager.instace.baseLanguage[26];

        // This local time shadows the long field of the same name. If nothing is selected yet,
        // time and count stay 0 and the name stays empty.
        float time = 0; float count = 0;
        string btnText = string.Empty;
        if (curSelectedBtn == powerBtn)
        {
            time = powerTime;
            count = PowerProduceRate;
            btnText = powerBtnText.text;
        }
        else if (curSelectedBtn == spiritBtn)
        {
            time = spiritTime;
            count = SpiritProduceRate;
            btnText = spiritBtnText.text;
        }
        else if (curSelectedBtn == realityBtn)
        {
            time = realityTime;
            count = RealityProduceRate;
            btnText = realityBtnText.text;
        }
        else if (curSelectedBtn == soulBtn)
        {
            time = soulTime;
            count = SoulProduceRate;
            btnText = soulBtnText.text;
        }
        else if (curSelectedBtn == timeBtn)
        {
            time = timeTime;
            count = TimeProduceRate;
            btnText = timeBtnText.text;
        }
        else if (curSelectedBtn == spaceBtn)
        {
            time = spaceTime;
            count = SpaceProduceRate;
            btnText = spaceBtnText.text;
        }

        // Entry 19 has [time] and [count] placeholders, filled with the period and the rate
        // including its buff. Entry 20 has a [name] placeholder, filled with the caption just set.
        outputText.text = Manager.instace.baseLanguage[19].Replace("[time]", time.ToString()).Replace("[count]", count.ToString());
        desText.text = Manager.instace.baseLanguage[20].Replace("[name]", btnText);
    }

    /// <summary>
    /// Advances all six countdowns by this frame's Time.deltaTime. A countdown at zero or below is
    /// reset to the full period, with the overshoot dropped, and that type produces once, so each
    /// type produces at most one batch per call. A period of 0 resets the countdown to 0 and
    /// produces on every call.
    /// </summary>
    public void ProduceCrystal()
    {
        timer_power -= Time.deltaTime;
        timer_spirit -= Time.deltaTime;
        timer_reality -= Time.deltaTime;
        timer_soul -= Time.deltaTime;
        timer_time -= Time.deltaTime;
        timer_space -= Time.deltaTime;
        if (timer_power <= 0)
        {
            timer_power = powerTime;
            ProductPower();
        }
        if (timer_spirit <= 0)
        {
            timer_spirit = spiritTime;
            ProductSpirit();
        }
        if (timer_reality <= 0)
        {
            timer_reality = realityTime;
            ProductReality();
        }
        if (timer_soul <= 0)
        {
            timer_soul = soulTime;
            ProductSoul();
        }
        if (timer_time <= 0)
        {
            timer_time = timeTime;
            ProductTime();
        }
        if (timer_space <= 0)
        {
            timer_space = spaceTime;
            ProductSpace();
        }
    }

    /// <summary>
    /// Adds one batch of power. A zero rate returns early, so there is no stock write and no "+0"
    /// popup.
    /// </summary>
    public void ProductPower()
    {
        if (PowerProduceRate == 0)
        {
            return;
        }
        // Goes through the Power setter, which caps at LIM.crystalMax, saves, and refreshes
        // powerText before the popup reads that text's length.
        Power += PowerProduceRate;
        if (Power > LIM.longMax)
        {
            Power = LIM.longMax;
        }
        AddTextTween(powerAddText, PowerProduceRate.ToString(), powerText.text);
    }

    /// <summary>
    /// Same steps as ProductPower for spirit; reality, soul, time and space below repeat them with
    /// their own rate, setter and labels.
    /// </summary>
    public void ProductSpirit()
    {
        if (SpiritProduceRate == 0)
        {
            return;
        }
        Spirit += SpiritProduceRate;
        if (Spirit > LIM.longMax)
        {
            Spirit = LIM.longMax;
        }
        AddTextTween(spiritAddText, SpiritProduceRate.ToString(), spiritText.text);
    }

    public void ProductReality()
    {
        if (RealityProduceRate == 0)
        {
            return;
        }
        Reality += RealityProduceRate;
        if (Reality > LIM.longMax)
        {
            Reality = LIM.longMax;
        }
        AddTextTween(realityAddText, RealityProduceRate.ToString(), realityText.text);
    }

    public void ProductSoul()
    {
        if (SoulProduceRate == 0)
        {
            return;
        }
        Soul += SoulProduceRate;
        if (Soul > LIM.longMax)
        {
            Soul = LIM.longMax;
        }
        AddTextTween(soulAddText, SoulProduceRate.ToString(), soulText.text);
    }

    public void ProductTime()
    {
        if (TimeProduceRate == 0)
        {
            return;
        }
        _Time += TimeProduceRate;
        if (_Time > LIM.longMax)
        {
            _Time = LIM.longMax;
        }
        AddTextTween(timeAddText, TimeProduceRate.ToString(), timeText.text);
    }

    public void ProductSpace()
    {
        if (SpaceProduceRate == 0)
        {
            return;
        }
        Space += SpaceProduceRate;
        if (Space > LIM.longMax)
        {
            Space = LIM.longMax;
        }
        AddTextTween(spaceAddText, SpaceProduceRate.ToString(), spaceText.text);
    }

    /// <summary>
    /// Shows "+add" beside a total and lets it rise and fade over one second. It is skipped while
    /// this panel's own GameObject is inactive (activeSelf, not activeInHierarchy), so production
    /// keeps running without the popup.
    /// </summary>
    private void AddTextTween(Text text, string add, string total)
    {
        if (!gameObject.activeSelf) { return; }
        text.text = "+" + add;
        text.color = new Color(1, 1, 1, 1);
        // x starts at 50 and moves right by 27 units per character of the total's text, so a
        // 4-character total gives 50 + 4 × 27 = 158; y restarts at 0 for every popup.
        text.rectTransform.anchoredPosition = new Vector2(50 + total.Length * 27, 0);
        // Both tweens last 1 second: y moves to 30 while alpha falls from 1 to 0 with InExpo
        // easing, so the label stays mostly opaque and fades near the end.
        text.rectTransform.DOAnchorPosY(30, 1);
        text.DOFade(0, 1).SetEase(Ease.InExpo);
    }

    /// <summary>
    /// Selects power, whose upgrade costs only gold, so the crystal cost label is zeroed and
    /// hidden. goodsImage keeps whatever crystal sprite it had, and because upLvCrystalPrice is 0
    /// for power, the matching branch in OnUpClick subtracts nothing.
    /// </summary>
    private void OnPowerClick()
    {
        // Language entry 18 is used once the type has a level and entry 62 while it is at level 0;
        // OnUpClick switches to 18 after the first purchase.
        if (Power_lv > 0)
        {
            upBtnText.text = Manager.instace.baseLanguage[18];
            lvText.text = "Lv." + Power_lv;
        }
        else
        {
            upBtnText.text = Manager.instace.baseLanguage[62];
            lvText.text = string.Empty;
        }
        outputText.text = Manager.instace.baseLanguage[19].Replace("[time]", powerTime.ToString()).Replace("[count]", PowerProduceRate.ToString());
        desText.text = Manager.instace.baseLanguage[20].Replace("[name]", powerBtnText.text);
        goodsExpendText.text = "0";

        goodsExpendText.gameObject.SetActive(false);
        // The previous selection's frame is reset before curSelectedBtn moves on. UpdateShowExpend
        // must come after the assignment because it branches on curSelectedBtn.
        curSelectedBtn.GetComponent<Image>().sprite = btnBg[0];
        powerBtnBg.sprite = btnBg[1];
        curSelectedBtn = powerBtn;
        UpdateShowExpend();
    }

    /// <summary>
    /// Selects spirit, whose upgrade also costs power crystals. goodsImage gets crystal sprite 0,
    /// which OnUpClick later uses to decide which stock to charge. The crystal cost label is
    /// re-shown in case a power selection hid it.
    /// </summary>
    private void OnSpiritClick()
    {
        if (Spirit_lv > 0)
        {
            upBtnText.text = Manager.instace.baseLanguage[18];
            lvText.text = "Lv." + Spirit_lv;
        }
        else
        {
            upBtnText.text = Manager.instace.baseLanguage[62];
            lvText.text = string.Empty;
        }
        outputText.text = Manager.instace.baseLanguage[19].Replace("[time]", spiritTime.ToString()).Replace("[count]", SpiritProduceRate.ToString());
        desText.text = Manager.instace.baseLanguage[20].Replace("[name]", spiritBtnText.text);

        if (!goldExpendText.gameObject.activeSelf)
        {
            goldExpendText.gameObject.SetActive(true);
        }

        curSelectedBtn.GetComponent<Image>().sprite = btnBg[0];
        spiritBtnBg.sprite = btnBg[1];
        goodsImage.sprite = crystalSprite[0];
        if (!goodsExpendText.gameObject.activeSelf)
        {
            goodsExpendText.gameObject.SetActive(true);
        }

        curSelectedBtn = spiritBtn;
        UpdateShowExpend();
    }

    /// <summary>
    /// Reality costs spirit crystals (sprite 1); the other steps are the same as in OnSpiritClick.
    /// </summary>
    private void OnRealityClick()
    {
        if (Reality_lv > 0)
        {
            upBtnText.text = Manager.instace.baseLanguage[18];
            lvText.text = "Lv." + Reality_lv;
        }
        else
        {
            upBtnText.text = Manager.instace.baseLanguage[62];
            lvText.text = string.Empty;
        }
        outputText.text = Manager.instace.baseLanguage[19].Replace("[time]", realityTime.ToString()).Replace("[count]", RealityProduceRate.ToString());
        desText.text = Manager.instace.baseLanguage[20].Replace("[name]", realityBtnText.text);

        if (!goldExpendText.gameObject.activeSelf)
        {
            goldExpendText.gameObject.SetActive(true);
        }

        curSelectedBtn.GetComponent<Image>().sprite = btnBg[0];
        realityBtnBg.sprite = btnBg[1];
        goodsImage.sprite = crystalSprite[1];
        if (!goodsExpendText.gameObject.activeSelf)
        {
            goodsExpendText.gameObject.SetActive(true);
        }

        curSelectedBtn = realityBtn;
        UpdateShowExpend();
    }

    /// <summary>
    /// Soul costs reality crystals (sprite 2); the other steps are the same as in OnSpiritClick.
    /// </summary>
    private void OnSoulClick()
    {
        if (Soul_lv > 0)
        {
            upBtnText.text = Manager.instace.baseLanguage[18];
            lvText.text = "Lv." + Soul_lv;
        }
        else
        {
            upBtnText.text = Manager.instace.baseLanguage[62];
            lvText.text = string.Empty;
        }
        outputText.text = Manager.instace.baseLanguage[19].Replace("[time]", soulTime.ToString()).Replace("[count]", SoulProduceRate.ToString());
        desText.text = Manager.instace.baseLanguage[20].Replace("[name]", soulBtnText.text);

        if (!goldExpendText.gameObject.activeSelf)
        {
            goldExpendText.gameObject.SetActive(true);
        }

        curSelectedBtn.GetComponent<Image>().sprite = btnBg[0];
        soulBtnBg.sprite = btnBg[1];
        goodsImage.sprite = crystalSprite[2];
        if (!goodsExpendText.gameObject.activeSelf)
        {
            goodsExpendText.gameObject.SetActive(true);
        }

        curSelectedBtn = soulBtn;
        UpdateShowExpend();
    }

    /// <summary>
    /// Time costs soul crystals (sprite 3); the other steps are the same as in OnSpiritClick.
    /// </summary>
    private void OnTimeClick()
    {
        if (Time_lv > 0)
        {
            upBtnText.text = Manager.instace.baseLanguage[18];
            lvText.text = "Lv." + Time_lv;
        }
        else
        {
            upBtnText.text = Manager.instace.baseLanguage[62];
            lvText.text = string.Empty;
        }
        outputText.text = Manager.instace.baseLanguage[19].Replace("[time]", timeTime.ToString()).Replace("[count]", TimeProduceRate.ToString());
        desText.text = Manager.instace.baseLanguage[20].Replace("[name]", timeBtnText.text);

        if (!goldExpendText.gameObject.activeSelf)
        {
            goldExpendText.gameObject.SetActive(true);
        }

        curSelectedBtn.GetComponent<Image>().sprite = btnBg[0];
        timeBtnBg.sprite = btnBg[1];
        goodsImage.sprite = crystalSprite[3];
        if (!goodsExpendText.gameObject.activeSelf)
        {
            goodsExpendText.gameObject.SetActive(true);
        }

        curSelectedBtn = timeBtn;
        UpdateShowExpend();
    }

    /// <summary>
    /// Space costs time crystals (sprite 4); the other steps are the same as in OnSpiritClick.
    /// </summary>
    private void OnSpaceClick()
    {
        if (Space_lv > 0)
        {
            upBtnText.text = Manager.instace.baseLanguage[18];
            lvText.text = "Lv." + Space_lv;
        }
        else
        {
            upBtnText.text = Manager.instace.baseLanguage[62];
            lvText.text = string.Empty;
        }
        outputText.text = Manager.instace.baseLanguage[19].Replace("[time]", spaceTime.ToString()).Replace("[count]", SpaceProduceRate.ToString());
        desText.text = Manager.instace.baseLanguage[20].Replace("[name]", spaceBtnText.text);

        if (!goldExpendText.gameObject.activeSelf)
        {
            goldExpendText.gameObject.SetActive(true);
        }

        curSelectedBtn.GetComponent<Image>().sprite = btnBg[0];
        spaceBtnBg.sprite = btnBg[1];
        goodsImage.sprite = crystalSprite[4];
        if (!goodsExpendText.gameObject.activeSelf)
        {
            goodsExpendText.gameObject.SetActive(true);
        }

        curSelectedBtn = spaceBtn;
        UpdateShowExpend();
    }

    /// <summary>
    /// Caches the next-level prices for the selected type and updates the cost labels. Gold price =
    /// base × 1.07^level and crystal price = base × 1.04^level, both truncated. For example, spirit
    /// at level 10 costs about 1200 × 1.967 ≈ 2360 gold and 5 × 1.480 ≈ 7 power crystals, while
    /// power at level 0 costs 600 gold.
    /// </summary>
    private void UpdateShowExpend()
    {
        int produce = 0;
        if (curSelectedBtn == powerBtn)
        {
            // Power has no crystal cost, and goodsExpendText is left as OnPowerClick set it.
            upLvGoldPrice = (long)(goldBaseExpend[0] * Mathf.Pow(1.07f, Power_lv));
            upLvCrystalPrice = 0;
            goldExpendText.text = Manager.instace.NumShow(upLvGoldPrice.ToString());
            produce = PowerProduce;
        }
        else if (curSelectedBtn == spiritBtn)
        {
            upLvGoldPrice = (long)(goldBaseExpend[1] * Mathf.Pow(1.07f, Spirit_lv));
            upLvCrystalPrice = (long)(crystalExpend[1] * Mathf.Pow(1.04f, Spirit_lv));
            goldExpendText.text = Manager.instace.NumShow(upLvGoldPrice.ToString());
            goodsExpendText.text = Manager.instace.NumShow(upLvCrystalPrice.ToString());
            produce = SpiritProduce;
        }
        else if (curSelectedBtn == realityBtn)
        {
            upLvGoldPrice = (long)(goldBaseExpend[2] * Mathf.Pow(1.07f, Reality_lv));
            upLvCrystalPrice = (long)(crystalExpend[2] * Mathf.Pow(1.04f, Reality_lv));
            goldExpendText.text = Manager.instace.NumShow(upLvGoldPrice.ToString());
            goodsExpendText.text = Manager.instace.NumShow(upLvCrystalPrice.ToString());
            produce = RealityProduce;
        }
        else if (curSelectedBtn == soulBtn)
        {
            upLvGoldPrice = (long)(goldBaseExpend[3] * Mathf.Pow(1.07f, Soul_lv));
            upLvCrystalPrice = (long)(crystalExpend[3] * Mathf.Pow(1.04f, Soul_lv));
            goldExpendText.text = Manager.instace.NumShow(upLvGoldPrice.ToString());
            goodsExpendText.text = Manager.instace.NumShow(upLvCrystalPrice.ToString());
            produce = SoulProduce;
        }
        else if (curSelectedBtn == timeBtn)
        {
            upLvGoldPrice = (long)(goldBaseExpend[4] * Mathf.Pow(1.07f, Time_lv));
            upLvCrystalPrice = (long)(crystalExpend[4] * Mathf.Pow(1.04f, Time_lv));
            goldExpendText.text = Manager.instace.NumShow(upLvGoldPrice.ToString());
            goodsExpendText.text = Manager.instace.NumShow(upLvCrystalPrice.ToString());
            produce = TimeProduce;
        }
        else if (curSelectedBtn == spaceBtn)
        {
            upLvGoldPrice = (long)(goldBaseExpend[5] * Mathf.Pow(1.07f, Space_lv));
            upLvCrystalPrice = (long)(crystalExpend[5] * Mathf.Pow(1.04f, Space_lv));
            goldExpendText.text = Manager.instace.NumShow(upLvGoldPrice.ToString());
            goodsExpendText.text = Manager.instace.NumShow(upLvCrystalPrice.ToString());
            produce = SpaceProduce;
        }

        // The upgrade button is disabled once the unbuffed production has reached the cap, since
        // more levels cannot raise it; the buff is ignored here. With nothing selected, produce
        // stays 0 and the button is enabled.
        if (produce == LIM.crystalProduceMax)
        {
            upBtn.interactable = false;
        }
        else
        {
            if (!upBtn.interactable)
            {
                upBtn.interactable = true;
            }
        }
    }

    /// <summary>
    /// Handles both the button click and the BtnEvent action. Gold and crystal stocks are both
    /// checked before gold is taken, and a failed check pulses the short resource's label at 1.5
    /// scale and returns, so a failed attempt spends nothing.
    /// </summary>
    private void OnUpClick()
    {
        if (Manager.instace.Gold < upLvGoldPrice)
        {
            Manager.instace.ScaleTween(Manager.instace.goldText.transform, 1.5f);
            return;
        }
        // The crystal to charge is chosen by which sprite goodsImage shows, as set by the last
        // click handler. If goodsImage matches none of sprites 0 to 4, no crystal is charged.
        if (goodsImage.sprite == crystalSprite[0])
        {
            if (Power < upLvCrystalPrice)
            {
                Manager.instace.ScaleTween(powerText.transform, 1.5f);
                return;
            }
            else
            {
                Power -= upLvCrystalPrice;
            }
        }
        else if (goodsImage.sprite == crystalSprite[1])
        {
            if (Spirit < upLvCrystalPrice)
            {
                Manager.instace.ScaleTween(spiritText.transform, 1.5f);
                return;
            }
            else
            {
                Spirit -= upLvCrystalPrice;
            }
        }
        else if (goodsImage.sprite == crystalSprite[2])
        {
            if (Reality < upLvCrystalPrice)
            {
                Manager.instace.ScaleTween(realityText.transform, 1.5f);
                return;
            }
            else
            {
                Reality -= upLvCrystalPrice;
            }
        }
        else if (goodsImage.sprite == crystalSprite[3])
        {
            if (Soul < upLvCrystalPrice)
            {
                Manager.instace.ScaleTween(soulText.transform, 1.5f);
                return;
            }
            else
            {
                Soul -= upLvCrystalPrice;
            }
        }
        else if (goodsImage.sprite == crystalSprite[4])
        {
            if (_Time < upLvCrystalPrice)
            {
                Manager.instace.ScaleTween(timeText.transform, 1.5f);
                return;
            }
            else
            {
                _Time -= upLvCrystalPrice;
            }
        }
        // Gold is taken only after every check has passed.
        Manager.instace.Gold -= upLvGoldPrice;

        // lv receives the new level of the selected type; it stays 1 only when no button is
        // selected.
        int lv = 1;
        if (curSelectedBtn == powerBtn)
        {
            // The pre-increment goes through the level setter, which saves the level, so the rate
            // text built next already reflects the new level.
            lv = ++Power_lv;
            outputText.text = Manager.instace.baseLanguage[19].Replace("[time]", powerTime.ToString()).Replace("[count]", PowerProduceRate.ToString());
        }
        else if (curSelectedBtn == spiritBtn)
        {
            lv = ++Spirit_lv;
            outputText.text = Manager.instace.baseLanguage[19].Replace("[time]", spiritTime.ToString()).Replace("[count]", SpiritProduceRate.ToString());
        }
        else if (curSelectedBtn == realityBtn)
        {
            lv = ++Reality_lv;
            outputText.text = Manager.instace.baseLanguage[19].Replace("[time]", realityTime.ToString()).Replace("[count]", RealityProduceRate.ToString());
        }
        else if (curSelectedBtn == soulBtn)
        {
            lv = ++Soul_lv;
            outputText.text = Manager.instace.baseLanguage[19].Replace("[time]", soulTime.ToString()).Replace("[count]", SoulProduceRate.ToString());
        }
        else if (curSelectedBtn == timeBtn)
        {
            lv = ++Time_lv;
            outputText.text = Manager.instace.baseLanguage[19].Replace("[time]", timeTime.ToString()).Replace("[count]", TimeProduceRate.ToString());
        }
        else if (curSelectedBtn == spaceBtn)
        {
            lv = ++Space_lv;
            outputText.text = Manager.instace.baseLanguage[19].Replace("[time]", spaceTime.ToString()).Replace("[count]", SpaceProduceRate.ToString());
        }

        // Level 1 means this was the first purchase, so the button label changes from entry 62 to
        // entry 18.
        if (lv == 1)
        {
            upBtnText.text = Manager.instace.baseLanguage[18];
        }
        lvText.text = "Lv." + lv.ToString();

        // Recomputes the prices for the next level and rechecks the cap, so the button becomes
        // disabled once production is at its maximum.
        UpdateShowExpend();
    }
}
