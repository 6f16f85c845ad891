/*
 * Runs the main game screen. On Awake it seeds first-run save data in PlayerPrefs, loads language
 * and balance tables from Resources, finds the UI under its own transform and builds one battle
 * row for each owned soldier. Gold and gems live here, and each write refreshes the top bar, while
 * the bottom-bar buttons keep one selected tab and one current panel. Update ticks crystal
 * production and summons a buff boss at random intervals. Coroutines play background music,
 * refresh the buy red points and fetch network time to decide whether to show the offline-return
 * panel. Progress is written to PlayerPrefs every 60 seconds, on pause and on quit.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.SceneManagement;

public class Manager : MonoBehaviour {
    /// <summary>
    /// Singleton handle set in Awake; reading it before this object's Awake has run gives null.
    /// </summary>
    public static Manager instace;
    public bool memoryUp;
    /// <summary>
    /// Rebirth count read from PlayerPrefs in Awake; it raises the level cap, see curLvMax.
    /// </summary>
    public int transmigration;
    public string[] baseLanguage;
    public SkillDes[] skillDes;
    public string[] soldierName;
    public BaseValue_soldier[] soldierBaseValue;
    public string[] dialog;
    /// <summary>
    /// Lines of the boss table picked by rebirth count in Awake; DataSet reads its second line, so
    /// it must be loaded before InitData runs.
    /// </summary>
    public string[] bossData;
    public Object[] spriteArray_soldier;
    Object obj_soldierInfoItem;
    Transform operatePanel;
    Transform battleSoldier;
    Transform battleSoldierContent;
    public SoldierPanel soldierPanel;
    public CrystalPanel crystalPanel;
    public GiftPanel giftPanel;
    public GemPanel gemPanel;
    Button battlePanelBtn;
    Button goodsPanelBtn;
    Button giftPanelBtn;
    Button buyPanelBtn;
    Button gemPanelBtn;
    Button setPanelBtn;
    Button switchBtn;
    Image battlePanelBtnImage;
    Image goodsPanelBtnImage;
    Image giftPanelBtnImage;
    Image buyPanelBtnImage;
    Image gemPanelBtnImage;
    Image setPanelBtnImage;
    Image lastPanelBtnImage;
    GameObject lastPanel;
    GameObject battlePanel;
    GameObject outlinePanel;
    GameObject switchPanel;
    GameObject setPanel;
    GameObject buyPanelBtnRedPoint;
    public BuyPanel buyPanel;
    public OutlineListPanel outlineListPanel;
    Sprite[] panelBtnSprite = new Sprite[2];
    public Sprite[] raceLogo = new Sprite[7];
    public List<SoldierInfoItem> soldierInfoItemList = new List<SoldierInfoItem>();
    public Text goldText;
    long _gold;
    /// <summary>
    /// Setting Gold refreshes the top-bar text but does not save; the value reaches PlayerPrefs
    /// only in OnApplicationQuit. Values above LIM.longMax are clamped to it.
    /// </summary>
    public long Gold {
        get { return _gold; }
        set
        {
            if (value > LIM.longMax || value < 0) value = LIM.longMax;
            _gold = value;

            goldText.text = NumShow(_gold.ToString());
        }
    }
    public Text gemText;
    long _gem;
    /// <summary>
    /// Unlike Gold, every write to Gem is saved to PlayerPrefs at once, as a string because
    /// PlayerPrefs has no long type.
    /// </summary>
    public long Gem {
        get { return _gem; }
        set
        {
            _gem = value;
            gemText.text = NumShow(_gem.ToString());
            PlayerPrefs.SetString("gem", value.ToString());
        }
    }
    public Boss boss;
    /// <summary>
    /// Highest level reachable in this run; computed in Awake from transmigration.
    /// </summary>
    public int curLvMax;
    public enum LanguageType
    {
        Chinese,
        English
    }
    public LanguageType languageType;

    GameObject buffBoss;
    /// <summary>
    /// Seconds left until the next buff boss; counts down in Update and is refilled from
    /// InsBuffBossGap.
    /// </summary>
    float insBuffBossTimer;
    public AudioSource _audio;

    public Yomob yomob;
    public UM uM;
    /// <summary>
    /// Index of the last background track, so PlayBgm never plays the same track twice in a row; -1
    /// means none has played yet.
    /// </summary>
    int lastBgm = -1;
    /// <summary>
    /// Set by WaitFrame once the first frame has passed; the save and return-to-app handlers do
    /// nothing before then, so they cannot run while startup is unfinished.
    /// </summary>
    bool firstFrameEnd;
    /// <summary>
    /// Local time from the last GetTime reply, or DateTime.MinValue when the reply was blank.
    /// </summary>
    public System.DateTime urlTime;
    // The time server both GetTime methods ask; a scene can point it elsewhere.
    public string timeUrl = "http://www.hko.gov.hk/cgi-bin/gts/time5a.pr?a=2";

    /// <summary>
    /// Order matters here: the boss table is loaded before InitData because DataSet reads it,
    /// LoadData runs before the soldier rows are built because they need soldierBaseValue and
    /// soldierName, and goldText and gemText are found before Gold and Gem are assigned because the
    /// setters write to them.
    /// </summary>
    void Awake()
    {
        Application.targetFrameRate = 50;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        instace = this;

        Image bgImage = transform.Find("bg").GetComponent<Image>();
        // Rebirth count picks the background tint and the boss table. Counts of 4 and above all
        // use boss_4 and the same tint, e.g. 6 loads Data/boss_4, and a count of 0 keeps the scene
        // colour.
        int i = PlayerPrefs.GetInt("transmigration");
        if (i == 1) bgImage.color = new Color(0.9f, 0.84f, 0.39f);
        else if (i == 2) bgImage.color = new Color(0.51f, 0.92f, 0.47f);
        else if (i == 3) bgImage.color = new Color(0.50f, 0.90f, 0.40f);
        if (i >= 4) { i = 4; bgImage.color = new Color(0.62f, 0.23f, 0.64f); }
        bossData = (Resources.Load("Data/boss_" + i, typeof(TextAsset)) as TextAsset).ToString().Split('\n');

        InitData();

        obj_soldierInfoItem = Resources.Load("Prefab/soldierInfoItem", typeof(Object));
        spriteArray_soldier = Resources.LoadAll("Texture/Soldier", typeof(Sprite));
        spriteArray_soldier.Initialize();

        operatePanel = transform.Find("operatePanel");
        battleSoldier = operatePanel.Find("battleSoldier");
        battleSoldierContent = battleSoldier.Find("content");
        battlePanelBtn = operatePanel.Find("bottomBar/battlePanelBtn").GetComponent<Button>();
        goodsPanelBtn = operatePanel.Find("bottomBar/goodsPanelBtn").GetComponent<Button>();
        giftPanelBtn = operatePanel.Find("bottomBar/giftPanelBtn").GetComponent<Button>();
        buyPanelBtn = operatePanel.Find("bottomBar/buyPanelBtn").GetComponent<Button>();
        gemPanelBtn = operatePanel.Find("bottomBar/gemPanelBtn").GetComponent<Button>();
        setPanelBtn = operatePanel.Find("bottomBar/setPanelBtn").GetComponent<Button>();
        battlePanelBtnImage = battlePanelBtn.GetComponent<Image>();
        goodsPanelBtnImage = goodsPanelBtn.GetComponent<Image>();
        giftPanelBtnImage = giftPanelBtn.GetComponent<Image>();
        buyPanelBtnImage = buyPanelBtn.GetComponent<Image>();
        gemPanelBtnImage = gemPanelBtn.GetComponent<Image>();
        setPanelBtnImage = setPanelBtn.GetComponent<Image>();
        buyPanelBtnRedPoint = buyPanelBtn.transform.Find("redPoint").gameObject;
        // The battle tab starts selected and the battle list is the current panel, which the tab
        // handlers rely on.
        lastPanelBtnImage = battlePanelBtnImage;
        battlePanel = battleSoldier.gameObject;
        giftPanel = operatePanel.Find("giftPanel").GetComponent<GiftPanel>();
        gemPanel = operatePanel.Find("gemPanel").GetComponent<GemPanel>();
        setPanel = operatePanel.Find("setPanel").gameObject;
        buyPanel = operatePanel.Find("buyPanel").GetComponent<BuyPanel>();
        lastPanel = battleSoldier.gameObject;
        outlineListPanel = transform.Find("outlineListPanel").GetComponent<OutlineListPanel>();

        battlePanelBtn.onClick.AddListener(OnBattlePanelClick);
        goodsPanelBtn.onClick.AddListener(OnCrystalPanelClick);
        giftPanelBtn.onClick.AddListener(OnGiftPanelClick);
        buyPanelBtn.onClick.AddListener(OnBuyPanelClick);
        gemPanelBtn.onClick.AddListener(OnGemPanelClick);
        setPanelBtn.onClick.AddListener(OnSetPanelClick);

        panelBtnSprite[0] = Resources.Load("Texture/功能按钮1", typeof(Sprite)) as Sprite;
        panelBtnSprite[1] = Resources.Load("Texture/功能按钮2", typeof(Sprite)) as Sprite;

        raceLogo[0] = Resources.Load("Texture/标志_人类", typeof(Sprite)) as Sprite;
        raceLogo[1] = Resources.Load("Texture/标志_巨魔", typeof(Sprite)) as Sprite;
        raceLogo[2] = Resources.Load("Texture/标志_机械", typeof(Sprite)) as Sprite;
        raceLogo[3] = Resources.Load("Texture/标志_亡灵", typeof(Sprite)) as Sprite;
        raceLogo[4] = Resources.Load("Texture/标志_时间", typeof(Sprite)) as Sprite;
        raceLogo[5] = Resources.Load("Texture/标志_空间", typeof(Sprite)) as Sprite;
        raceLogo[6] = Resources.Load("Texture/标志_结合体", typeof(Sprite)) as Sprite;

        soldierPanel = operatePanel.Find("soldierPanel").GetComponent<SoldierPanel>();
        crystalPanel = operatePanel.Find("crystalPanel").GetComponent<CrystalPanel>();

        goldText = transform.Find("topBar/gold/Text").GetComponent<Text>();
        gemText = transform.Find("topBar/gem/Text").GetComponent<Text>();
        boss = transform.Find("bg").GetComponent<Boss>();
        outlinePanel = transform.Find("outlinePanel").gameObject;

        switchPanel = transform.Find("topBar/switchPanel").gameObject;
        switchBtn = transform.Find("topBar/switchBtn").GetComponent<Button>();
        switchBtn.onClick.AddListener(delegate { switchPanel.SetActive(true); });

        buffBoss = Resources.Load("Prefab/buffBoss", typeof(GameObject)) as GameObject;
        _audio = Camera.main.gameObject.GetComponent<AudioSource>();
        insBuffBossTimer = InsBuffBossGap();

        LoadData();

        // Builds a battle row for every soldier whose PlayerPrefs flag is above zero; sprite
        // indexes double as soldier ids.
        for (int j = 0; j < spriteArray_soldier.Length; j++)
        {
            if (PlayerPrefs.GetInt("soldier_" + j) > 0) InsBattleSoldider(j);
        }

        // Stored as strings because the values are long; InitData and DataSet write both keys on
        // first run.
        Gold = long.Parse(PlayerPrefs.GetString("gold"));
        Gem = long.Parse(PlayerPrefs.GetString("gem"));

        transmigration = PlayerPrefs.GetInt("transmigration");
        memoryUp = PlayerPrefs.GetInt("memory") == 0 ? false : true;
        // Each rebirth raises the cap by LIM.lvLimitUp above a base of 200, clamped to LIM.lvMax;
        // e.g. 2 rebirths give 200 + 2 * LIM.lvLimitUp.
        curLvMax = 200 + transmigration * LIM.lvLimitUp;
        if (curLvMax > LIM.lvMax) curLvMax = LIM.lvMax;

        // Until the player has rated, the rate panel opens once, 600 seconds into this session.
        if (PlayerPrefs.GetInt("rate") == 0) Invoke("OpenRatePanel", 600f);

        // An object tagged SDK must exist in the scene, or the GetComponent call below throws; the
        // ad and payment components are added to it at runtime.
        GameObject sdk = GameObject.FindGameObjectWithTag("SDK");
        uM = sdk.GetComponent<UM>();
        yomob = sdk.AddComponent<Yomob>();
        sdk.AddComponent<cn.paysdk.unity.PaySDK>();
    }
    /// <summary>
    /// Starts the repeating coroutines and the autosave: OnApplicationQuit is invoked every 60
    /// seconds, first at 60, to persist gold, boss hp and the offline start time.
    /// </summary>
    void Start()
    {
        // The gem and buy panels are activated here, before the red-point coroutine starts, which
        // reads buyPanel.soldierItemList.
        gemPanel.gameObject.SetActive(true);
        crystalPanel.GetComponent();
        crystalPanel.GetInfo();
        buyPanel.gameObject.SetActive(true);
        StartCoroutine(ShowBuySoliderRedPoint(1f));
        StartCoroutine(PlayBgm());
        StartCoroutine(WaitFrame());
        // Fetches network time and, once a non-blank reply arrives, checks whether to show the
        // offline-return panel.
        StartCoroutine(GetTime(BackApp));
        InvokeRepeating("OnApplicationQuit", 60f, 60f);

        // The guide shows while its flag is missing or 0; otherwise its object is destroyed, not
        // just hidden.
        if (!PlayerPrefs.HasKey("guide") || PlayerPrefs.GetInt("guide") == 0)
            transform.Find("guidePanel").gameObject.SetActive(true);
        else Destroy(transform.Find("guidePanel").gameObject);

        // If any owned soldier's saved skill value reads -1, that key is removed, all PlayerPrefs
        // are erased and the game scene reloads, so the next Awake starts from first-run data.
        for (int i = 0; i < soldierInfoItemList.Count; i++)
        {
            if (PlayerPrefs.GetInt("soldier_" + soldierInfoItemList [i].soldier.id + "_openSkill") == -1)
            {
                PlayerPrefs.DeleteKey("soldier_" + soldierInfoItemList [i].soldier.id + "_openSkill");
                PlayerPrefs.DeleteAll(); SceneManager.LoadSceneAsync("game");
            }
        }
    }
    /// <summary>
    /// One row of Data/soldierBaseValue. LoadData fills the fields by column, and the column order
    /// differs from the field order here (buyPrice is column 10).
    /// </summary>
    public struct BaseValue_soldier
    {
        public Race race;
        public int baseAtk;
        public float atkDecay_1;
        public float atkDecay_2;
        public float baseAspd;
        public float aspdDecay_0;
        public float aspdDecay_1;
        public float aspdDecay_2;
        public long buyPrice;
        public long upLvGoldBaseValue;
        /// <summary>
        /// Read by ShowBuySoliderRedPoint: 0 means priced in gold, any other value means priced in
        /// gems.
        /// </summary>
        public sbyte currencyType;
        /// <summary>
        /// Soldier id that must be owned before a gem-priced soldier gets a red point.
        /// </summary>
        public int condition;
        public int upLvCrystalBaseValue;
        public float goldRate;
    }
    /// <summary>
    /// One row of the localized skill table, with name, open level, prob and description in that
    /// column order.
    /// </summary>
    public struct SkillDes
    {
        public string skillName;
        public int openLv;
        public int prob;
        public string des;
    }
    /// <summary>
    /// Writes the first-run defaults. The soldier_0 flag doubles as the marker that this has run,
    /// since DataSet sets it to 1. The keys here cover settings, gifts and gems, which DataSet
    /// leaves alone.
    /// </summary>
    public void InitData()
    {
        if (PlayerPrefs.GetInt("soldier_0") == 1) return;

        PlayerPrefs.SetString("gem", "0");
        PlayerPrefs.SetInt("mxb", 0);
        PlayerPrefs.SetInt("transmigration", 0);
        PlayerPrefs.SetString("transmigrationUseTime", System.DateTime.Now.ToString());
        PlayerPrefs.SetInt("ads", 0);
        PlayerPrefs.SetInt("music", 1);
        PlayerPrefs.SetString("language", "Chinese");
        PlayerPrefs.SetInt("memory", 0);
        PlayerPrefs.SetInt("share", 0);
        PlayerPrefs.SetString("shareTime", string.Empty);
        PlayerPrefs.SetInt("rate", 0);
        PlayerPrefs.SetInt("purchasing", 0);
        PlayerPrefs.SetInt("giftBag", 0);
        PlayerPrefs.SetInt("guide", 0);
        PlayerPrefs.SetInt("CDKey", 0);
        PlayerPrefs.SetInt("CDKey1", 0);
        PlayerPrefs.SetInt("isPurchasing", 0);
        PlayerPrefs.SetInt("gift", 0);
        PlayerPrefs.SetInt("giftUse", 0);
        PlayerPrefs.SetFloat("giftAtkPercent_0", 0);
        PlayerPrefs.SetFloat("giftAspd_0", 0);
        PlayerPrefs.SetFloat("powerGiftPercent", 0);
        PlayerPrefs.SetFloat("spiritGiftPercent", 0);
        PlayerPrefs.SetFloat("realityGiftPercent", 0);
        PlayerPrefs.SetFloat("soulGiftPercent", 0);
        PlayerPrefs.SetFloat("timeGiftPercent", 0);
        PlayerPrefs.SetFloat("spaceGiftPercent", 0);

        DataSet();
    }
    /// <summary>
    /// Resets run progress: the boss back to 0, gold, the crystal counters and timers, and soldier
    /// 0 back to level 0. Kept separate from InitData, it leaves settings, gifts and gems
    /// untouched.
    /// </summary>
    public void DataSet()
    {
        PlayerPrefs.SetString("boss", "0");
        // Takes the first comma field of the boss table's second line as the starting value stored
        // under boss_0.
        PlayerPrefs.SetString("boss_" + PlayerPrefs.GetString("boss"), bossData [1].Split(',') [0]);
        PlayerPrefs.SetString("damagedMin", "0");
        PlayerPrefs.SetString("gold", "0");
        PlayerPrefs.SetInt("soldier_0", 1);
        PlayerPrefs.SetInt("soldier_0_aspdLv", 0);
        PlayerPrefs.SetInt("soldier_0_atkLv", 0);
        PlayerPrefs.SetString("power", "0");
        PlayerPrefs.SetString("spirit", "0");
        PlayerPrefs.SetString("reality", "0");
        PlayerPrefs.SetString("soul", "0");
        PlayerPrefs.SetString("time", "0");
        PlayerPrefs.SetString("space", "0");
        PlayerPrefs.SetFloat("powerTime", 3);
        PlayerPrefs.SetFloat("spiritTime", 4);
        PlayerPrefs.SetFloat("realityTime", 7);
        PlayerPrefs.SetFloat("soulTime", 8);
        PlayerPrefs.SetFloat("timeTime", 11);
        PlayerPrefs.SetFloat("spaceTime", 12);
        PlayerPrefs.SetInt("power_lv", 0);
        PlayerPrefs.SetInt("spirit_lv", 0);
        PlayerPrefs.SetInt("reality_lv", 0);
        PlayerPrefs.SetInt("soul_lv", 0);
        PlayerPrefs.SetInt("time_lv", 0);
        PlayerPrefs.SetInt("space_lv", 0);
        PlayerPrefs.SetString("soldier_0_atk", "0");
        PlayerPrefs.SetFloat("soldier_0_aspd", 0);
        PlayerPrefs.SetFloat("soldier_0_critProb", 0);
        PlayerPrefs.SetString("soldier_0_starAtk_0", "-1");
        PlayerPrefs.SetFloat("soldier_0_starAspd_0", -1);
    }
    void Update()
    {
        // Escape is polled with GetKey, so the exit panel is re-activated on every frame the key
        // is held.
        if (Input.GetKey(KeyCode.Escape))
        {
            transform.Find("exitPanel").gameObject.SetActive(true);
        }

        crystalPanel.ProduceCrystal();

        // When the countdown passes zero a buff boss spawns and a new gap of 60 to 99 seconds
        // starts.
        insBuffBossTimer -= Time.deltaTime;
        if (insBuffBossTimer < 0)
        {
            Summon();
            insBuffBossTimer = InsBuffBossGap();
        }
    }

    /// <summary>
    /// Spawns a buff boss as a child of the boss object, with a random type from the first six
    /// BuffBoss.Type values (integer Random.Range excludes 6).
    /// </summary>
    public void Summon()
    {
        Instantiate(buffBoss, boss.transform).GetComponent<BuffBoss>().SetInfo((BuffBoss.Type)Random.Range(0, 6), false);
    }

    /// <summary>
    /// Integer Random.Range, so the gap is a whole number from 60 to 99 seconds.
    /// </summary>
    float InsBuffBossGap()
    {
        return Random.Range(60, 100);
    }
    /// <summary>
    /// Adds a battle row for soldier id and keeps rows in ascending id order. The new row is
    /// appended, and if its id is smaller than the previous last row's, the loop walks back to the
    /// first row with a smaller id and puts the new row after it. Example: rows 0, 2, 5 and new id
    /// 3; row 5 at index 2 is larger, index 1 holds 2, so the new row moves to index 2, giving 0,
    /// 2, 3, 5.
    /// </summary>
    public void InsBattleSoldider(int id)
    {
        GameObject temp = Instantiate(obj_soldierInfoItem, battleSoldierContent) as GameObject;
        SoldierInfoItem sii = temp.GetComponent<SoldierInfoItem>();

        // Indexes parallel arrays by id, so id must be valid in the sprite, base-value and name
        // tables alike.
        sii.SetSoldierInfo(spriteArray_soldier [id] as Sprite, id, soldierBaseValue [id], soldierName [id]);

        soldierInfoItemList.Add(sii);

        if (battleSoldierContent.childCount > 1)
        {
            if (id < battleSoldierContent.GetChild(battleSoldierContent.childCount - 2).GetComponent<SoldierInfoItem>().soldier.id)
            {
                for (int i = battleSoldierContent.childCount - 3; i >= 0; i--)
                {
                    if (id > battleSoldierContent.GetChild(i).GetComponent<SoldierInfoItem>().soldier.id)
                    {
                        temp.transform.SetSiblingIndex(i + 1);
                        break;
                    }
                }
            }

        }
    }

    /// <summary>
    /// Reloads the language tables from the c_ or e_ resource files chosen by the saved language;
    /// any saved value other than Chinese falls back to English.
    /// </summary>
    public void LoadData()
    {
        baseLanguage = null;
        string langPrefix;
        if (PlayerPrefs.GetString("language") == "Chinese")
        {
            languageType = LanguageType.Chinese;
            langPrefix = "c";
        }
        else
        {
            languageType = LanguageType.English;
            langPrefix = "e";
        }

        baseLanguage = (Resources.Load("Data/" + langPrefix + "_base", typeof(TextAsset)) as TextAsset).ToString().Split('\n');

        string[] tempSkillDes = (Resources.Load("Data/" + langPrefix + "_skillDes", typeof(TextAsset)) as TextAsset).ToString().Split('\n');
        skillDes = new SkillDes[tempSkillDes.Length - 1];
        for (int i = 1; i < tempSkillDes.Length; i++)
        {
            string[] temp = tempSkillDes [i].Split(',');
            SkillDes newSkillDes = new SkillDes();
            newSkillDes.skillName = temp [0];
            newSkillDes.openLv = int.Parse(temp [1]);
            newSkillDes.prob = int.Parse(temp [2]);
            newSkillDes.des = temp [3];
            skillDes [i - 1] = newSkillDes;
        }

        soldierName = (Resources.Load("Data/" + langPrefix + "_soldierName", typeof(TextAsset)) as TextAsset).ToString().Split('\n');

        // Soldier stats are the same in every language, so they are parsed only on the first call
        // and kept across language reloads.
        if (soldierBaseValue == null)
        {
            string[] tempSoldierBaseValue = (Resources.Load("Data/soldierBaseValue", typeof(TextAsset)) as TextAsset).ToString().Split('\n');
            soldierBaseValue = new BaseValue_soldier[tempSoldierBaseValue.Length - 1];
            for (int i = 1; i < tempSoldierBaseValue.Length; i++)
            {
                string[] temp = tempSoldierBaseValue [i].Split(',');
                BaseValue_soldier newBaseValue_soldier = new BaseValue_soldier();
                newBaseValue_soldier.race = (Race)int.Parse(temp [0]);
                newBaseValue_soldier.baseAtk = int.Parse(temp [1]);
                newBaseValue_soldier.atkDecay_1 = float.Parse(temp [2]);
                newBaseValue_soldier.atkDecay_2 = float.Parse(temp [3]);
                newBaseValue_soldier.baseAspd = float.Parse(temp [4]);
                newBaseValue_soldier.aspdDecay_0 = float.Parse(temp [5]);
                newBaseValue_soldier.aspdDecay_1 = float.Parse(temp [6]);
                newBaseValue_soldier.aspdDecay_2 = float.Parse(temp [7]);
                // Column 8 is the gold upgrade base, column 9 the crystal upgrade base and column
                // 10 the buy price, not the struct's field order.
                newBaseValue_soldier.upLvGoldBaseValue = long.Parse(temp [8]);
                newBaseValue_soldier.upLvCrystalBaseValue = int.Parse(temp [9]);
                newBaseValue_soldier.buyPrice = long.Parse(temp [10]);
                newBaseValue_soldier.currencyType = sbyte.Parse(temp [11]);
                newBaseValue_soldier.condition = int.Parse(temp [12]);
                newBaseValue_soldier.goldRate = float.Parse(temp [13]);
                soldierBaseValue [i - 1] = newBaseValue_soldier;
            }
        }

        dialog = null;
        dialog = (Resources.Load("Data/" + langPrefix + "_dialog", typeof(TextAsset)) as TextAsset).ToString().Split('\n');
    }

    /// <summary>
    /// The tab handlers share one pattern: ignore a click on the selected tab, give its button the
    /// selected sprite and the previous one the normal sprite, hide the previous panel and show the
    /// new one. Here the previous panel is never the battle list, because that case returns early.
    /// </summary>
    void OnBattlePanelClick()
    {
        if (lastPanelBtnImage == battlePanelBtnImage) return;
        battlePanelBtnImage.sprite = panelBtnSprite [1];
        lastPanelBtnImage.sprite = panelBtnSprite [0];
        lastPanelBtnImage = battlePanelBtnImage;
        lastPanel.SetActive(false);
        lastPanel = battleSoldier.gameObject;
        battleSoldier.gameObject.SetActive(true);
    }
    void OnCrystalPanelClick()
    {
        if (lastPanelBtnImage == goodsPanelBtnImage) return;
        goodsPanelBtnImage.sprite = panelBtnSprite [1];
        lastPanelBtnImage.sprite = panelBtnSprite [0];
        lastPanelBtnImage = goodsPanelBtnImage;
        // The battle list stays active underneath the other panels, so only a non-battle previous
        // panel is hidden.
        if (lastPanel != battlePanel) lastPanel.SetActive(false);
        lastPanel = crystalPanel.gameObject;
        crystalPanel.gameObject.SetActive(true);
    }
    void OnGiftPanelClick()
    {
        if (lastPanelBtnImage == giftPanelBtnImage) return;
        giftPanelBtnImage.sprite = panelBtnSprite [1];
        lastPanelBtnImage.sprite = panelBtnSprite [0];
        lastPanelBtnImage = giftPanelBtnImage;
        if (lastPanel != battlePanel) lastPanel.SetActive(false);
        lastPanel = giftPanel.gameObject;
        giftPanel.gameObject.SetActive(true);
    }
    void OnBuyPanelClick()
    {
        if (lastPanelBtnImage == buyPanelBtnImage) return;
        buyPanelBtnImage.sprite = panelBtnSprite [1];
        lastPanelBtnImage.sprite = panelBtnSprite [0];
        lastPanelBtnImage = buyPanelBtnImage;
        if (lastPanel != battlePanel) lastPanel.SetActive(false);
        lastPanel = buyPanel.gameObject;
        buyPanel.gameObject.SetActive(true);
    }
    void OnGemPanelClick()
    {
        if (lastPanelBtnImage == gemPanelBtnImage) return;
        gemPanelBtnImage.sprite = panelBtnSprite [1];
        lastPanelBtnImage.sprite = panelBtnSprite [0];
        lastPanelBtnImage = gemPanelBtnImage;
        if (lastPanel != battlePanel) lastPanel.SetActive(false);
        lastPanel = gemPanel.gameObject;
        gemPanel.gameObject.SetActive(true);
    }
    void OnSetPanelClick()
    {
        if (lastPanelBtnImage == setPanelBtnImage) return;
        setPanelBtnImage.sprite = panelBtnSprite [1];
        lastPanelBtnImage.sprite = panelBtnSprite [0];
        lastPanelBtnImage = setPanelBtnImage;
        if (lastPanel != battlePanel) lastPanel.SetActive(false);
        lastPanel = setPanel;
        setPanel.SetActive(true);
    }

    /// <summary>
    /// Pulses a transform. Any running tween on it is killed and its scale reset to 1 first, so
    /// rapid calls do not stack. Six yoyo loops of 0.1 s take 0.6 s and, being an even count, end
    /// back at scale 1.
    /// </summary>
    public void ScaleTween(Transform tsf, float scale)
    {
        tsf.DOKill();
        tsf.localScale = new Vector3(1, 1, 1);
        tsf.DOScale(scale, 0.1f).SetEase(Ease.InQuad).SetLoops(6, LoopType.Yoyo);
    }

    /// <summary>
    /// Inserts thousands separators into a digit string, from the right. Each Insert uses the
    /// length of the original s, and inserting at the rightmost position first keeps the positions
    /// to its left valid. Example: "1234567" has 7 chars; inserting at 4 gives "1234,567", then at
    /// 1 gives "1,234,567". Strings under 4 or over 21 chars come back unchanged, and a long holds
    /// at most 19 digits.
    /// </summary>
    public string NumShow(string s)
    {
        if (s.Length < 4) return s;
        else if (s.Length > 3 && s.Length <= 6) return s.Insert(s.Length - 3, ",");
        else if (s.Length > 6 && s.Length <= 9) return s.Insert(s.Length - 3, ",").Insert(s.Length - 6, ",");
        else if (s.Length > 9 && s.Length <= 12) return s.Insert(s.Length - 3, ",").Insert(s.Length - 6, ",").Insert(s.Length - 9, ",");
        else if (s.Length > 12 && s.Length <= 15) return s.Insert(s.Length - 3, ",").Insert(s.Length - 6, ",").Insert(s.Length - 9, ",").Insert(s.Length - 12, ",");
        else if (s.Length > 15 && s.Length <= 18) return s.Insert(s.Length - 3, ",").Insert(s.Length - 6, ",").Insert(s.Length - 9, ",").Insert(s.Length - 12, ",").Insert(s.Length - 15, ",");
        else if (s.Length > 18 && s.Length <= 21) return s.Insert(s.Length - 3, ",").Insert(s.Length - 6, ",").Insert(s.Length - 9, ",").Insert(s.Length - 12, ",").Insert(s.Length - 15, ",").Insert(s.Length - 18, ",");
        else return s;
    }

    public string RaceShowSwitch(Race race)
    {
        switch (race)
        {
            case Race.Human:
                return baseLanguage [28];
            case Race.Ogre:
                return baseLanguage [29];
            case Race.Robot:
                return baseLanguage [30];
            case Race.Ghost:
                return baseLanguage [31];
            case Race.Ancient:
                return baseLanguage [32];
            case Race.Holy:
                return baseLanguage [33];
            default:
                return baseLanguage [34];
        }
    }

    IEnumerator WaitFrame()
    {
        yield return null;
        firstFrameEnd = true;
    }
    /// <summary>
    /// Saves the state that is not written when it changes: the current boss hp under its boss id,
    /// gold, the gem panel's remaining ad time, and the current local time as the offline start
    /// that BackApp later compares against.
    /// </summary>
    void OnApplicationQuit()
    {
        if (!firstFrameEnd) return;
        PlayerPrefs.SetString("boss_" + boss.bossID, boss.Hp.ToString());
        PlayerPrefs.SetString("gold", Gold.ToString());
        PlayerPrefs.SetInt("adsRemainingTime", gemPanel.remainingTime);
        PlayerPrefs.SetString("outlineTime", System.DateTime.Now.ToString());
    }
    void OnApplicationPause(bool pause)
    {
        if (!firstFrameEnd) return;
        // On resume both GetTime calls run: one only refreshes urlTime, the other also runs
        // BackApp. On pause the state is saved as on quit.
        if (!pause)
        {
            StartCoroutine(GetTime());
            StartCoroutine(GetTime(BackApp));
        }
        else OnApplicationQuit();
    }

    /// <summary>
    /// Debug text drawn by OnGUI; ShowMsg prepends, so the newest message is on top.
    /// </summary>
    string info = string.Empty;
    public void ShowMsg(string Msg)
    {
        this.info = Msg + "\n\r" + this.info;
    }
    /// <summary>
    /// Runs on every GUI event and draws the whole log in cyan at 30 pt.
    /// </summary>
    void OnGUI()
    {
        GUIStyle style = new GUIStyle();
        style.normal.textColor = new Color(0.3f, 1, 1);
        style.fontSize = 30;
        GUILayout.Label(this.info, style);
    }

    /// <summary>
    /// Fetches the time from timeUrl into urlTime. The reply's first two characters are dropped and
    /// the rest is read as milliseconds since the Unix epoch, shifted to local time; an empty or
    /// blank reply gives DateTime.MinValue.
    /// </summary>
    public IEnumerator GetTime()
    {
        WWW www = new WWW(timeUrl);
        yield return www;
        if (www.text.Equals(string.Empty) || www.text.Trim().Equals(string.Empty))
            urlTime = System.DateTime.MinValue;
        else
        {
            System.DateTime dt = System.TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1));
            urlTime = dt.AddMilliseconds(System.Convert.ToDouble(www.text.Substring(2)));
        }
    }

    /// <summary>
    /// Same as GetTime() and then runs action, but only when the reply was not blank.
    /// </summary>
    public IEnumerator GetTime(System.Action action)
    {
        WWW www = new WWW(timeUrl);
        yield return www;
        if (www.text.Equals(string.Empty) || www.text.Trim().Equals(string.Empty))
            urlTime = System.DateTime.MinValue;
        else
        {
            System.DateTime dt = System.TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1));
            urlTime = dt.AddMilliseconds(System.Convert.ToDouble(www.text.Substring(2)));

            action();
        }
    }

    /// <summary>
    /// Shows the offline-return panel when more than 600 seconds lie between the last saved
    /// outlineTime and the network time. Nothing happens when nothing has been saved yet or the
    /// panel is already open. Example: saved at 12:00:00 with urlTime 12:10:01 gives 601 s and
    /// opens it.
    /// </summary>
    void BackApp()
    {
        if (PlayerPrefs.HasKey("outlineTime"))
        {
            if (outlinePanel.activeSelf) return;
            if ((urlTime - System.DateTime.Parse(PlayerPrefs.GetString("outlineTime"))).TotalSeconds > 600)
            {
                outlinePanel.SetActive(true);
                StartCoroutine(NotNetwork(outlinePanel.GetComponent<OutlinePanel>()));

                //歸來廣告
                if (firstFrameEnd) yomob.BackGame();
            }
        }
    }

    /// <summary>
    /// Reports an ad load failure to the panel after 3 s when there is no network, or after 23 s in
    /// all when the ad has still not loaded.
    /// </summary>
    IEnumerator NotNetwork(OutlinePanel outlinePanel)
    {
        yield return new WaitForSeconds(3f);
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            outlinePanel.AdLoadFailed();
        }
        else
        {
            yield return new WaitForSeconds(20f);
            if (!yomob.adsLoadSuccess) outlinePanel.AdLoadFailed();
        }
    }

    void OpenRatePanel()
    {
        Instantiate(Resources.Load("Prefab/ratePanel", typeof(GameObject)), transform);
    }

    /// <summary>
    /// Plays a random track other than the previous one, then schedules the next through ChangeBgm
    /// after the clip's length. The music flag is checked at each track start, so turning music off
    /// ends the chain after the current track. With indexes 0 to 4 the retry loop always finds
    /// another track.
    /// </summary>
    public IEnumerator PlayBgm()
    {
        if (PlayerPrefs.GetInt("music") == 0) yield break;

        yield return null;

        int index = 0;
        do
        {
            index = Random.Range(0, 5);
        }
        while (index == lastBgm);
        AudioClip clip = Resources.Load("Bgm/bgm_" + index, typeof(AudioClip)) as AudioClip;
        _audio.clip = clip;
        _audio.Play();
        lastBgm = index;

        StartCoroutine(ChangeBgm(clip));
    }

    IEnumerator ChangeBgm(AudioClip clip)
    {
        yield return new WaitForSeconds(clip.length);
        StartCoroutine(PlayBgm());
    }

    /// <summary>
    /// Re-checks, every time seconds, which soldiers can be bought and sets red points on their buy
    /// items and on the buy tab. It restarts itself at the end and stops once there is a battle row
    /// for every soldier. buyPanel.soldierItemList is indexed in step with soldierBaseValue.
    /// </summary>
    public IEnumerator ShowBuySoliderRedPoint(float time)
    {
        if (soldierInfoItemList.Count == soldierBaseValue.Length) yield break;

        yield return new WaitForSeconds(time);
        bool show = false;
        for (int i = 0; i < soldierBaseValue.Length; i++)
        {
            // A gold-priced soldier qualifies when there is enough gold and it is not owned; a
            // gem-priced one also needs its condition soldier owned. Items that no longer qualify
            // have their dot turned off.
            if (soldierBaseValue [i].currencyType == 0 && Gold >= soldierBaseValue [i].buyPrice && PlayerPrefs.GetInt("soldier_" + buyPanel.soldierItemList [i].id) != 1)
            {
                buyPanel.soldierItemList [i].redPoint.SetActive(true);
                show = true;
            }
            else if (soldierBaseValue [i].currencyType != 0 && Gem >= soldierBaseValue [i].buyPrice && PlayerPrefs.GetInt("soldier_" + buyPanel.soldierItemList [i].id) != 1 && PlayerPrefs.GetInt("soldier_" + soldierBaseValue [i].condition) == 1)
            {
                buyPanel.soldierItemList [i].redPoint.SetActive(true);
                show = true;
            }
            else if (buyPanel.soldierItemList [i].redPoint.activeSelf) buyPanel.soldierItemList [i].redPoint.SetActive(false);
        }

        // The tab dot is on when any item qualifies and off otherwise.
        if (show && !buyPanelBtnRedPoint.activeSelf) buyPanelBtnRedPoint.SetActive(true);
        if (!show) buyPanelBtnRedPoint.SetActive(false);

        StartCoroutine(ShowBuySoliderRedPoint(time));
    }
}
