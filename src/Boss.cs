/*
 * Shows the current boss, takes damage and moves to the next boss when hit points run out. A tap
 * deals the first battle soldier's attack; that value and damage from other callers go through
 * Damaged, which scales it by the boss's resistance to the soldier's race and writes it through
 * the Hp setter. The setter shows floating damage text, and at zero it pays the remaining hit
 * points as gold and calls KillBossReward, which opens the death reward panel and loads the next
 * boss row. The boss index and its hit points persist in PlayerPrefs keys "boss" and "boss_<id>",
 * which Start reads back. Two self-restarting coroutines record the best damage per minute and
 * cycle the speech bubble.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;

public class Boss : MonoBehaviour
{
    List<Image> hackList = new List<Image>(); //被攻击显示节点
    List<Text> damageTextList = new List<Text>(); //显示伤害的节点
    public List<Race> resistanceRace = new List<Race>(); //Boss抗性的种族
    public List<float> resistanceValue = new List<float>(); //Boss的抗性数值
    /// <summary>
    /// Latest one-minute damage figure from DmagedMin; only values above the stored best are saved.
    /// </summary>
    long damagedMin; //每分钟伤害
    public string bossID;
    Text hpText, damageText;
    Button btn;
    Image bossImage, hackImage;
    SoldierInfoItem defaultSoldier;
    long _hp; //Boss当前血量
    public long Hp
    {
        // A positive value shows the drop as damage, e.g. 1000 set to 700 shows "-300". A
        // non-positive value leaves _hp as it was: the remaining hit points go to gold and are
        // shown, then the next boss row replaces _hp.
        set
        {
            if (value > 0)
            {
                var sub = _hp - value;
                DamageShow(sub.ToString());
                _hp = value;
                hpText.text = Manager.instace.NumShow(_hp.ToString());
            }
            else
            {
                Manager.instace.Gold += _hp;
                DamageShow(_hp.ToString());
                KillBossReward(bossID); //死了
            }
        }
        get
        {
            return _hp;
        }
    }
    public BossResistancePanel bossResistancePanel; //显示Boss抗性的面板
    Transform dialog; //对话框
    Text dialogText; //对话框文本

    private void Awake()
    {
        bossImage = transform.Find("bossImage").GetComponent<Image>();
        hpText = transform.Find("hpText").GetComponent<Text>();
        btn = GetComponent<Button>();
        // Each tap replays the shrink-and-back pulse from its start, hits with the default soldier
        // and bumps its SkillAtk. It also closes a banner that is showing, or else starts the
        // banner timer unless one is already pending.
        btn.onClick.AddListener(()=>{
            ShowHack();//显示被攻击
            bossImage.rectTransform.DORewind();
            bossImage.rectTransform.DOScale(0.98f, 0.1f).onComplete = () => {
                bossImage.rectTransform.DOScale(1, 0.08f);
            };
            Damaged(defaultSoldier.TotalAtk, defaultSoldier);
            defaultSoldier.SkillAtk++;

            if (Manager.instace.yomob.bannerShow)
            {
                Manager.instace.yomob.CloseBanner();
            }
            else
            {
                if (!Manager.instace.yomob.bannerShowRun)
                {
                    StartCoroutine(Manager.instace.yomob.BannerSetTime());
                }
            }
        });
        damageText = transform.Find("damageText").GetComponent<Text>();
        // Kept only as a template; ShowHack clones it for every slash mark it pools.
        hackImage = Instantiate((Resources.Load("Prefab/hack",typeof(Object)) as GameObject), transform).GetComponent<Image>();
        bossResistancePanel = Manager.instace.transform.Find("bossResistancePanel").GetComponent<BossResistancePanel>();
        dialog = transform.Find("dialog");
        dialogText = dialog.transform.Find("Text").GetComponent<Text>(); 
    }

    private void Start()
    {
        CreateBoss(false, int.Parse(PlayerPrefs.GetString("boss")));
        // The first child of the battle soldier list is the soldier whose attack every tap uses.
        defaultSoldier = Manager.instace.transform.Find("operatePanel/battleSoldier/content").GetChild(0).GetComponent<SoldierInfoItem>();
        // Seeds the damage-text pool with the scene's own text object.
        damageTextList.Add(damageText);
        StartCoroutine(DmagedMin()); //统计每分钟受到的伤害
        StartCoroutine(ShowDialog()); //对话框倒计时
    }

    //Boss死亡进入奖励
    void KillBossReward(string bossID)
    {
        // Setting DeathBossID activates the reward panel, whose OnEnable grants the reward before
        // the next boss loads below.
        var killReward = transform.parent.Find("bossDeathReward").GetComponent<BossDeathReward>();
        killReward.DeathBossID = int.Parse(bossID);
        CreateBoss(true, int.Parse(bossID) + 1);
    }

    void CreateBoss(bool isNewBoss, int bossID)
    {
        // Boss N reads row N + 1, so the last loadable id is Length - 2. With 21 rows, ids 0 to 19
        // load and id 20 starts transmigration instead.
        if (isNewBoss && bossID > (Manager.instace.bossData.Length - 2)) //新的boss出界意味着已经击杀过最后一个boss
        {
            var deathReward = transform.parent.Find("bossDeathReward").GetComponent<BossDeathReward>();
            deathReward.Transmigration();
            return;
        }

        // Per-soldier damage totals count toward the current boss only, so they restart at zero
        // here.
        for (var i = 0; i < Manager.instace.soldierInfoItemList.Count; i++)
        {
            Manager.instace.soldierInfoItemList[i].totalDamage = 0;
        }
        this.bossID = bossID.ToString();
        bossImage.sprite = Resources.Load("Texture/Boss/boss_" + bossID, typeof(Sprite)) as Sprite;
        bossImage.SetNativeSize();
        var bossInfoLine = Manager.instace.bossData[bossID + 1];
        var bossInfoFields = bossInfoLine.Split(',');
        // Row format: "hp,race|race..,value|value..". A boss resisting all six plain races
        // carries a seventh value, the resistance that ResistanceIndex gives combined races.
        var bossResistanceRaceString = bossInfoFields[1].Split('|');
        var bossResistanceValueString = bossInfoFields[2].Split('|');
        resistanceRace.Clear();
        resistanceValue.Clear();
        for (sbyte j = 0; j < bossResistanceValueString.Length; j++)
        {
            // Races are added only while a race entry exists, so the value list can end up one
            // longer than the race list.
            if (j < bossResistanceRaceString.Length) resistanceRace.Add((Race)int.Parse(bossResistanceRaceString[j]));
            resistanceValue.Add(float.Parse(bossResistanceValueString[j]));
        }

        if (isNewBoss)
        {
            // A new boss starts at the row's full hit points, shows its resistance panel and saves
            // both index and hit points; a resumed boss reads the saved hit points instead.
            _hp = long.Parse(bossInfoFields[0]);
            //显示boss抗性
            bossResistancePanel.ReceiveInfo(bossImage.sprite, resistanceRace, resistanceValue, true);
            PlayerPrefs.SetString("boss", this.bossID);
            PlayerPrefs.SetString("boss_" + this.bossID, bossInfoFields[0]);
        }
        else
        {
            _hp = long.Parse(PlayerPrefs.GetString("boss_" + bossID));
            bossResistancePanel.ReceiveInfo(bossImage.sprite, resistanceRace, resistanceValue, false);
        }
        hpText.text = Manager.instace.NumShow(_hp.ToString());
    }

    public void Damaged(long atkValue, SoldierInfoItem soldierInfoItem, bool skillDamage = false)
    {
        if (Hp <= 0)
        {
            Hp = Hp; //调用KillBossReward();
            return;
        }
        if (!skillDamage)
        {
            // Tap and soldier damage is scaled by resistance; e.g. attack 1000 against 0.3
            // resistance deals 700. Skill damage passes through unchanged.
            curDamage = (long)(atkValue * Resistance_DamageRate(soldierInfoItem.soldier.race));
        }
        else
        {
            curDamage = atkValue;
        }
        // Clamping makes a killing blow land exactly on zero, so it counts and pays gold only for
        // what was left.
        if (curDamage > Hp)
            curDamage = Hp;
        // Counted before the subtraction, which can reach zero: the setter then fires the kill
        // path, and the next boss starts every total at zero.
        soldierInfoItem.totalDamage += curDamage;
        Hp -= curDamage;
        // Gold is the counted damage times the soldier's rate, truncated to a whole number.
        Manager.instace.Gold += (long)(curDamage * soldierInfoItem.GoldRate);
    }

    long curDamage = 0;
    //判断种族属性对应抗性索引
    sbyte ResistanceIndex(Race race)
    {
        for (sbyte i = 0; i < this.resistanceRace.Count; i++) //抗性种族数量
        {
            // With exactly six listed races, any race at or above Race.common maps to index 6. An
            // empty list never enters the loop and gives -1.
            if ((int)race >= (int)Race.common && this.resistanceRace.Count == 6)
            {
                //有属性全抗
                return 6;
            }
            if (race == this.resistanceRace[i])
            {
                return i;
            }
        }
        return -1;
    }

    //单独士兵对该Boss的伤害系数
    public float Resistance_DamageRate(Race race)
    {
        var i = ResistanceIndex(race);
        // An unknown race (-1) or an index past the value list deals full damage. For example,
        // 0.25 resistance gives a rate of 0.75.
        if (i > -1 && this.resistanceValue.Count > i)
            return 1 - this.resistanceValue[i];
        else
            return 1;
    }

    //被击中的伤害显示
    void DamageShow(string damage)
    {
        // When memoryUp is set no numbers are drawn, though hit points still change.
        if (Manager.instace.memoryUp)
            return;
        // The text is taken out of the pool now and comes back only when its 1-second rise and
        // fade ends. Fast hits therefore drain the pool and make new copies.
        if (damageTextList.Count > 0)
        {
            damageTextList[0].rectTransform.anchoredPosition = new Vector2(Random.Range(-350, 350), Random.Range(-150, 300));
            damageTextList[0].color = new Color(1, 1, 1, 1);
            damageTextList[0].text = "-" + damage;
            damageTextList[0].rectTransform.DOAnchorPosY(damageTextList[0].rectTransform.anchoredPosition.y + 50, 1);
            var temp = damageTextList[0];
            damageTextList[0].DOFade(0, 1).SetEase(Ease.InExpo).onComplete = () => { damageTextList.Add(temp); };
            damageTextList.Remove(damageTextList[0]);
        }
        else
        {
            // An empty pool gets a fresh copy of the template, and the recursive call then finds
            // it.
            var dt = Instantiate(damageText, transform);
            damageTextList.Add(dt);
            DamageShow(damage);
        }
    }

    //被击中显示动画
    void ShowHack()
    {
        // Slash marks are pooled the same way as damage text and return after their 0.3-second
        // fade.
        if (hackList.Count == 0)
        {
            var hackImage = Instantiate(this.hackImage.transform, transform).GetComponent<Image>();
            hackList.Add(hackImage);
        }
        // Marks land within half the image width either side and between -200 and the image height
        // minus 200 vertically.
        var h = -200 + bossImage.rectTransform.rect.height;
        var w = bossImage.rectTransform.rect.width * 0.5f;
        var temp = hackList[0];
        hackList.RemoveAt(0);
        temp.rectTransform.anchoredPosition = new Vector2(Random.Range(-w, w), Random.Range(-200, h));
        // Half the marks tilt 0 to 29 degrees and half 90 to 119, since integer Random.Range
        // excludes its upper bound.
        var r = Random.Range(0, 2) == 0 ? Random.Range(0, 30) : Random.Range(90, 120);
        temp.transform.eulerAngles = new Vector3(0, 0, r);
        temp.color = new Color(1, 1, 1, 1);
        temp.DOFade(0, 0.3f).onComplete = () => { hackList.Add(temp); };
    }

    //Boss对话框
    IEnumerator ShowDialog()
    {
        // Waits 50 to 79 seconds. One time in five it picks from dialog entries 0 to 8, otherwise
        // from entry 9 to the end.
        yield return new WaitForSeconds(Random.Range(50, 80));
        if (Random.Range(0, 5) == 0)
        {
            dialogText.text = Manager.instace.dialog[Random.Range(0, 9)];
        }
        else
        {
            dialogText.text = Manager.instace.dialog[Random.Range(9, Manager.instace.dialog.Length)];
        }
        dialog.DOScale(1, 0.3f);
        yield return new WaitForSeconds(9f);
        dialog.DOScale(0, 0.3f).onComplete = () =>
        {
            // The next cycle starts only after the bubble has shrunk, so one cycle runs at a time.
            StartCoroutine(ShowDialog());//递归无限循环
        };
    }

    //60秒统计一次boss受到多少伤害
    IEnumerator DmagedMin()
    {
        var noteHp = Hp;
        var noteBossID = bossID;
        yield return new WaitForSeconds(60f);
        // If the boss changed during the minute, the hit-point difference would span two bosses,
        // so that minute is skipped.
        if (noteBossID == bossID)
        {
            damagedMin = noteHp - Hp;
            if (damagedMin > long.Parse(PlayerPrefs.GetString("damagedMin")))
            {
                PlayerPrefs.SetString("damagedMin", damagedMin.ToString());
            }
        }
        StartCoroutine(DmagedMin());
    }
}
