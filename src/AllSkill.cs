/*
 * Runs a unit's skills. Five tables map numeric skill IDs to handlers by trigger: start-up, every
 * attack, level up, attack-level up and attack-speed-level up. The public *Call methods walk the
 * unit's skillIDList and fire the matching entries. Periodic skills are coroutines, each guarded
 * by a bool flag: they wait, apply an effect, clear the flag and start themselves again. Timed
 * buffs start a second coroutine that takes back the amount it recorded. Effects go through
 * Manager.instace: boss damage scaled by Resistance_DamageRate, crystalPanel resources, gold and
 * the shared soldierInfoItemList. Awake must run before any *Call method, since it fills the
 * tables and finds the SoldierInfoItem.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One component per unit, so every Run flag, counter and pending undo belongs to that unit alone;
/// two units with the same skill run separate loops.
/// </summary>
public class AllSkill : MonoBehaviour {

    /// <summary>
    /// Set in Awake from the same GameObject; every handler reads the unit's level, race, skill
    /// list and attack values through it.
    /// </summary>
    private SoldierInfoItem soldierInfoItem;

    /// <summary>
    /// Start-up table. Its entries are the S_ wrappers, because a System.Action cannot start an
    /// IEnumerator method; each wrapper hands its coroutine to StartCoroutine.
    /// </summary>
    private Dictionary<int, System.Action> initCallDict = new Dictionary<int, System.Action>();
    /// <summary>
    /// Handlers run by AttackingCall each time it is called; most roll a chance or count calls
    /// before doing anything.
    /// </summary>
    private Dictionary<int, System.Action> atkCallDict = new Dictionary<int, System.Action>();
    /// <summary>
    /// Handlers run by UpLvCall, after InitCall has run.
    /// </summary>
    private Dictionary<int, System.Action> upLvCallDict = new Dictionary<int, System.Action>();
    /// <summary>
    /// Handlers run by UpAtkLvCall, before UnlimitPower.
    /// </summary>
    private Dictionary<int, System.Action> upAtkLvCallDict = new Dictionary<int, System.Action>();
    /// <summary>
    /// Handlers run by UpAspdLvCall; each adds a lasting bonus.
    /// </summary>
    private Dictionary<int, System.Action> upAspdLvCallDict = new Dictionary<int, System.Action>();

    void Awake()
    {
        // Every handler dereferences this field, so the SoldierInfoItem must sit on the same
        // GameObject.
        soldierInfoItem = GetComponent<SoldierInfoItem>();
        // Dictionary.Add throws on a repeated key, so each ID may appear only once per table. IDs
        // 6, 7, 11, 57 and 76 are in no table; Break, LimitBreak, UnlimitPower, Wish and
        // SpeechAndWrite are called directly instead.
        initCallDict.Add(2, S_DuellingSword);
        initCallDict.Add(3, S_PassExp);
        initCallDict.Add(12, S_ThornWhip);
        initCallDict.Add(16, S_PracticeSpirit);
        initCallDict.Add(21, S_Rage);
        initCallDict.Add(23, S_Flurry);
        initCallDict.Add(24, S_LaserGun);
        initCallDict.Add(26, S_EnergyFilling);
        initCallDict.Add(27, S_RealityImmo);
        initCallDict.Add(34, S_PulseDrill);
        initCallDict.Add(38, S_DeathStaring);
        initCallDict.Add(39, S_GhostCombine);
        initCallDict.Add(40, S_GhostClone);
        initCallDict.Add(41, S_SoulSlash);
        initCallDict.Add(42, S_DeathPower);
        initCallDict.Add(43, S_SoulBullet);
        initCallDict.Add(44, S_SoulRebirth);
        initCallDict.Add(45, S_SoulCalling);
        initCallDict.Add(46, S_CurtainOfNight);
        initCallDict.Add(47, S_BigSacrifice);
        initCallDict.Add(53, S_Purfication);
        initCallDict.Add(56, S_Titan);
        initCallDict.Add(59, S_Summon);
        initCallDict.Add(60, S_EvilScythe);
        initCallDict.Add(63, S_Judge);
        initCallDict.Add(64, S_Cordial);
        initCallDict.Add(65, S_LovesPraise);
        initCallDict.Add(72, S_WriteAngle);
        initCallDict.Add(74, S_Rescue);
        initCallDict.Add(78, S_DestroyDay);
        initCallDict.Add(79, S_AlmightyOmniscient);

        atkCallDict.Add(1, GrowUp);
        atkCallDict.Add(4, MarksmanPower);
        atkCallDict.Add(5, CriticalHits);
        atkCallDict.Add(8, EagleEye);
        atkCallDict.Add(9, BurstFire);
        atkCallDict.Add(10, RacialRally);
        atkCallDict.Add(13, BlockAttack);
        atkCallDict.Add(14, FirePawPrint);
        atkCallDict.Add(15, LimAspd);
        atkCallDict.Add(17, SpiritStrength);
        atkCallDict.Add(19, NoGapAttack);
        atkCallDict.Add(22, ColossalMight);
        atkCallDict.Add(25, Salvo);
        atkCallDict.Add(28, Evolution);
        atkCallDict.Add(29, Share);
        atkCallDict.Add(30, Unite);
        atkCallDict.Add(31, Combine);
        atkCallDict.Add(32, EtherParticles);
        atkCallDict.Add(33, Absorb);
        atkCallDict.Add(35, HeatMissile);
        atkCallDict.Add(36, SoulSpeed);
        atkCallDict.Add(37, SoulDevour);
        atkCallDict.Add(48, StopTime);
        atkCallDict.Add(49, Flash);
        atkCallDict.Add(50, Seer);
        atkCallDict.Add(52, Hope);
        atkCallDict.Add(55, BigBoom);
        atkCallDict.Add(58, SpaceWarps);
        atkCallDict.Add(61, DevilCry);
        atkCallDict.Add(68, Enraged);
        atkCallDict.Add(69, MeteorShower);
        atkCallDict.Add(70, IceDown);
        atkCallDict.Add(71, Revolution);
        atkCallDict.Add(73, PowerControl);
        atkCallDict.Add(75, SpiritMotivate);
        atkCallDict.Add(77, RealityBefall);
        

        upLvCallDict.Add(54, MisleadTime);
        upLvCallDict.Add(67, DevoutFollower);
        
        upAtkLvCallDict.Add(51, TimeShrink);
        upAtkLvCallDict.Add(66, PowerAbsorb);

        upAspdLvCallDict.Add(18, AspdUpanishad);
        upAspdLvCallDict.Add(20, Synchronous);
        upAspdLvCallDict.Add(62, Relevance);
    }

    /// <summary>
    /// Each wrapper starts its coroutine from the beginning; a second start while one is active
    /// ends at once on that skill's Run flag.
    /// </summary>
    void S_DuellingSword() { StartCoroutine(DuellingSword());}
    void S_PassExp() { StartCoroutine(PassExp());}
    void S_ThornWhip() { StartCoroutine(ThornWhip());}
    void S_PracticeSpirit() { StartCoroutine(PracticeSpirit());}
    void S_Rage() { StartCoroutine(Rage());}
    void S_Flurry() { StartCoroutine(Flurry());}
    void S_LaserGun() { StartCoroutine(LaserGun());}
    void S_RealityImmo() { StartCoroutine(RealityImmo());}
    void S_EnergyFilling() { StartCoroutine(EnergyFilling());}
    void S_PulseDrill() { StartCoroutine(PulseDrill());}
    void S_DeathStaring() { StartCoroutine(DeathStaring());}
    void S_GhostCombine() { StartCoroutine(GhostCombine());}
    void S_GhostClone() { StartCoroutine(GhostClone());}
    void S_DeathPower() { StartCoroutine(DeathPower());}
    void S_SoulBullet() { StartCoroutine(SoulBullet());}
    void S_SoulRebirth() { StartCoroutine(SoulRebirth());}
    void S_SoulCalling() { StartCoroutine(SoulCalling());}
    void S_CurtainOfNight() { StartCoroutine(CurtainOfNight());}
    void S_BigSacrifice() { StartCoroutine(BigSacrifice());}
    void S_Purfication() { StartCoroutine(Purfication());}
    void S_Titan() { StartCoroutine(Titan());}
    void S_Summon() { StartCoroutine(Summon());}
    void S_EvilScythe() { StartCoroutine(EvilScythe()); }
    void S_Judge() { StartCoroutine(Judge()); }
    void S_WriteAngle() { StartCoroutine(WriteAngle()); }
    void S_Rescue() { StartCoroutine(Rescue()); }
    void S_AlmightyOmniscient() { StartCoroutine(AlmightyOmniscient()); }
    void S_Cordial() { StartCoroutine(Cordial()); }
    void S_LovesPraise() { StartCoroutine(LovesPraise()); }
    void S_SoulSlash() { StartCoroutine(SoulSlash());}
    void S_DestroyDay() { StartCoroutine(DestroyDay());}

    /// <summary>
    /// Ends every coroutine this component started, both the periodic loops and any pending undo
    /// coroutines.
    /// </summary>
    public void StopSkill()
    {
        StopAllCoroutines();
    }

    public void InitCall()
    {
        // The indexer throws KeyNotFoundException for an ID with no start-up entry, and the empty
        // catch skips it. An exception thrown inside a handler is swallowed the same way, and the
        // loop goes on with the next ID.
        for (sbyte i = 0; i < soldierInfoItem.skillIDList.Count; i++)
        {
            try
            {
                initCallDict[soldierInfoItem.skillIDList[i]]();
            }
            catch
            {
            }
        }
        // These three run whatever the list holds, because each one also removes its own effect
        // once its ID has left skillIDList. Each call brings the effect back in line with the
        // list.
        Break();
        LimitBreak();
        Wish();
    }

    public void AttackingCall()
    {
        // Same skip-on-missing-key loop as InitCall, over the per-attack table.
        for (sbyte i = 0; i < soldierInfoItem.skillIDList.Count; i++)
        {
            try
            {
                atkCallDict[soldierInfoItem.skillIDList[i]]();
            }
            catch
            {
            }
        }
    }

    public void UpLvCall()
    {
        // InitCall runs first so that periodic skills whose unlock level was just reached start
        // now. Loops that are already running are turned away by their Run flags.
        InitCall();
        for (sbyte i = 0; i < soldierInfoItem.skillIDList.Count; i++)
        {
            try
            {
                upLvCallDict[soldierInfoItem.skillIDList[i]]();
            }
            catch
            {
            }
        }
        // Runs once after the level-up handlers; it adds its bonus to this unit only.
        SpeechAndWrite();
    }

    public void UpAtkLvCall()
    {
        for (sbyte i = 0; i < soldierInfoItem.skillIDList.Count; i++)
        {
            try
            {
                upAtkLvCallDict[soldierInfoItem.skillIDList[i]]();
            }
            catch
            {
            }
        }
        // Runs on every attack-level up, whether or not this unit has skill 11; it checks every
        // unit in the shared list itself.
        UnlimitPower();
    }

    public void UpAspdLvCall()
    {
        for (sbyte i = 0; i < soldierInfoItem.skillIDList.Count; i++)
        {
            try
            {
                upAspdLvCallDict[soldierInfoItem.skillIDList[i]]();
            }
            catch
            {
            }
        }
    }

    #region 攻击触发类

    /// <summary>
    /// Lasting attack growth on hit: crystal Power_lv times the unit's aspdLv goes into SkillAtk.
    /// With Power_lv 3 and aspdLv 10 a trigger adds 30.
    /// </summary>
    void GrowUp()
    {
        int skillID = 1;
        // Unlock guard used by every handler: nothing happens while skillDes[id].openLv is above
        // the unit's level.
        if (Manager.instace.skillDes[skillID].openLv > soldierInfoItem.soldier.lv) return;
        int prob = 5;
        // Random.Range with int bounds returns 0 to 99, so values 0 to 4 pass: a 5% chance.
        if (Random.Range(0, 100) >= prob) return;
        int atk = Manager.instace.crystalPanel.Power_lv * soldierInfoItem.soldier.aspdLv;
        soldierInfoItem.SkillAtk += atk;
        soldierInfoItem.ShowSkillResult(Manager.instace.skillDes[skillID].skillName, atk);
    }

    /// <summary>
    /// True while a DuellingSword loop is waiting, so repeated InitCall calls do not stack loops.
    /// </summary>
    bool DuellingSwordRun;
    IEnumerator DuellingSword()
    {
        int skillID = 2;
        if (Manager.instace.skillDes[skillID].openLv > soldierInfoItem.soldier.lv) yield break;
        // The flag is checked after the unlock guard, so a locked skill never sets it and can
        // start later.
        if (DuellingSwordRun) yield break;
        DuellingSwordRun = true;
        int time = 80;
        yield return new WaitForSeconds(time);
        // Every 80 s SkillAtk gains level times Power_lv. Level 12 and Power_lv 5 add 60.
        int addAtk = soldierInfoItem.soldier.lv * Manager.instace.crystalPanel.Power_lv;
        soldierInfoItem.SkillAtk += addAtk;
        soldierInfoItem.ShowSkillResult(Manager.instace.skillDes[skillID].skillName, addAtk);
        DuellingSwordRun = false;
        // Starts a fresh cycle after the flag is cleared; the old coroutine ends here, so the
        // timer is 80 s per gain.
        StartCoroutine(DuellingSword());
    }

    bool PassExpRun;
    IEnumerator PassExp()
    {
        int skillID = 3;
        if (Manager.instace.skillDes[skillID].openLv > soldierInfoItem.soldier.lv) yield break;
        if (PassExpRun) yield break;
        PassExpRun = true;
        int time = 120;
        yield return new WaitForSeconds(time);
        // 0.5% of this unit's PanelAtk, taken when the 120 s wait ends. With 200,000 each Human
        // unit gains 1,000.
        long addAtk = (long)(soldierInfoItem.PanelAtk * 0.005f);
        for (int i = 0; i < Manager.instace.soldierInfoItemList.Count; i++)
        {
            // Every Human unit in the list gains it, this unit included if it is Human.
            if (Manager.instace.soldierInfoItemList[i].soldier.race == Race.Human)
                Manager.instace.soldierInfoItemList[i].SkillAtk += addAtk;
        }
        soldierInfoItem.ShowSkillResult(Manager.instace.skillDes[skillID].skillName);
        PassExpRun = false;
        StartCoroutine(PassExp());
    }

    void MarksmanPower()
    {
        int skillID = 4;
        if (Manager.instace.skillDes[skillID].openLv > soldierInfoItem.soldier.lv) return;
        int prob = 10;
        if (Random.Range(0, 100) >= prob) return;
        // Damage is level times crystal Power divided by 100, scaled by the boss's rate for this
        // race. Level 10 and Power 5,000 at rate 1 give 500.
        long addAtk = (long)(soldierInfoItem.soldier.lv * Manager.instace.crystalPanel.Power / 100 * Manager.instace.boss.Resistance_DamageRate(soldierInfoItem.soldier.race));
        Manager.instace.boss.Damaged(addAtk, soldierInfoItem, true);
        soldierInfoItem.ShowSkillResult(Manager.instace.skillDes[skillID].skillName, addAtk);
    }

    void CriticalHits()
    {
        int skillID = 5;
        if (Manager.instace.skillDes[skillID].openLv > soldierInfoItem.soldier.lv) return;
        int prob = 5;
        if (Random.Range(0, 100) >= prob) return;
        // Power times Power_lv over 20, then the race rate. Power 1,000 and Power_lv 4 at rate 1
        // give 200.
        long addAtk = (long)(Manager.instace.crystalPanel.Power * Manager.instace.crystalPanel.Power_lv / 20 * Manager.instace.boss.Resistance_DamageRate(soldierInfoItem.soldier.race));
        Manager.instace.boss.Damaged(addAtk, soldierInfoItem, true);
        soldierInfoItem.ShowSkillResult(Manager.instace.skillDes[skillID].skillName, addAtk);
    }

    /// <summary>
    /// Records whether the 50,000 flat bonus is applied, so it is added once and removed once.
    /// </summary>
    bool BreakRun;
    void Break()
    {
        int skillID = 6;
        // Below the unlock level the method returns before the removal branch too.
        if (Manager.instace.skillDes[skillID].openLv > soldierInfoItem.soldier.lv) return;
        // When the ID has left the list, a bonus that was applied earlier is taken back out of
        // SkillTempAtk.
        if (!soldierInfoItem.skillIDList.Contains(skillID))
        {
            if (BreakRun)
            {
                soldierInfoItem.SkillTempAtk -= 50000;
                BreakRun = false;
            }
            return;
        }
        // Already applied: nothing is added again on later InitCall calls.
        if (BreakRun) return;
        BreakRun = true;
        soldierInfoItem.SkillTempAtk += 50000;
    }

    /// <summary>
    /// Same add-once, remove-once pattern as Break, with a 2,000,000 bonus.
    /// </summary>
    bool LimitBreakRun;
    void LimitBreak()
    {
        int skillID = 7;
        if (Manager.instace.skillDes[skillID].openLv > soldierInfoItem.soldier.lv) return;
        if (!soldierInfoItem.skillIDList.Contains(skillID))
        {
            if (LimitBreakRun)
            {
                soldierInfoItem.SkillTempAtk -= 2000000;
                LimitBreakRun = false;
            }
            return;
        }
        if (LimitBreakRun) return;
        LimitBreakRun = true;
        soldierInfoItem.SkillTempAtk += 2000000;
        print("11111");
    }

    void EagleEye()
    {
        int skillID = 8;
        if (Manager.instace.skillDes[skillID].openLv > soldierInfoItem.soldier.lv) return;
        int prob = 30;
        if (Random.Range(0, 100) >= prob) return;
        // 30% chance on hit for twice TotalAtk, scaled by the race rate.
        long addAtk = (long)(soldierInfoItem.TotalAtk * 2 * Manager.instace.boss.Resistance_DamageRate(soldierInfoItem.soldier.race));
        Manager.instace.boss.Damaged(addAtk, soldierInfoItem, true);
        soldierInfoItem.ShowSkillResult(Manager.instace.skillDes[skillID].skillName, addAtk);
    }

    void BurstFire()
    {
        int skillID = 9;
        if (Manager.instace.skillDes[skillID].openLv > soldierInfoItem.soldier.lv) return;
        int prob = 15;
        if (Random.Range(0, 100) >= prob) return;
        // 15% chance on hit for three times PanelAtk, scaled by the race rate.
        long addAtk = (long)(soldierInfoItem.PanelAtk * 3 * Manager.instace.boss.Resistance_DamageRate(soldierInfoItem.soldier.race));
        Manager.instace.boss.Damaged(addAtk, soldierInfoItem, true);
        soldierInfoItem.ShowSkillResult(Manager.instace.skillDes[skillID].skillName, addAtk);
    }

    void RacialRally()
    {
        int skillID = 10;
        if (Manager.instace.skillDes[skillID].openLv > soldierInfoItem.soldier.lv) return;
        int prob = 5;
        if (Random.Range(0, 100) >= prob) return;
        // On a 5% roll every unit of this unit's race, itself included, makes one extra Attacking
        // call with its own TotalAtk.
        for (int i = 0; i < Manager.instace.soldierInfoItemList.Count; i++)
        {
            if (Manager.instace.soldierInfoItemList[i].soldier.race == soldierInfoItem.soldier.race)
            {
                Manager.instace.soldierInfoItemList[i].Attacking(Manager.instace.soldierInfoItemList[i].TotalAtk);
            }
        }
        soldierInfoItem.ShowSkillResult(Manager.instace.skillDes[skillID].skillName);
    }

    /// <summary>
    /// Runs once per attack-level up. It scans all units, and every unit that holds skill 11 at or
    /// above its unlock level grants one bonus.
    /// </summary>
    void UnlimitPower()
    {
        int skillID = 11;
        for (int i = 0; i < Manager.instace.soldierInfoItemList.Count; i++)
        {
            // Here the unlock level is checked against each holder's level, not this unit's.
            if (Manager.instace.skillDes[skillID].openLv <= Manager.instace.soldierInfoItemList[i].soldier.lv)
                if (Manager.instace.soldierInfoItemList[i].skillIDList.Contains(skillID))
                {
                    // 80% of this unit's NextLvAtkGain; 1,000 gives 800. With two qualifying
                    // holders every Human unit gains it twice.
                    long addAtk = (long)(soldierInfoItem.NextLvAtkGain * 0.8f);
                    for (int j = 0; j < Manager.instace.soldierInfoItemList.Count; j++)
                    {
                        if (Manager.instace.soldierInfoItemList[j].soldier.race == Race.Human)
                            Manager.instace.soldierInfoItemList[j].SkillAtk += addAtk;
                    }
                    soldierInfoItem.ShowSkillResult(Manager.instace.skillDes[skillID].skillName, addAtk);
                }
        }
    }

    bool ThornWhipRun;
    IEnumerator ThornWhip()
    {
        int skillID = 12;
        if (Manager.instace.skillDes[skillID].openLv > soldierInfoItem.soldier.lv) yield break;
        if (ThornWhipRun) yield break;
        ThornWhipRun = true;
        int time = 2;
        yield return new WaitForSeconds(time);
        // Every 2 s SkillAtk gains aspdLv squared; aspdLv 10 adds 100.
        int addAtk = soldierInfoItem.soldier.aspdLv * soldierInfoItem.soldier.aspdLv;
        soldierInfoItem.SkillAtk += addAtk;
        soldierInfoItem.ShowSkillResult(Manager.instace.skillDes[skillID].skillName, addAtk);
        ThornWhipRun = false;
        StartCoroutine(ThornWhip());
    }

    void BlockAttack()
    {
        int skillID = 13;
        if (Manager.instace.skillDes[skillID].openLv > soldierInfoItem.soldier.lv) return;
        int prob = 20;
        if (Random.Range(0, 100) >= prob) return;
        for (int i = 0; i < Manager.instace.soldierInfoItemList.Count; i++)
        {
            // Every Ogre unit except this one makes an extra Attacking call with its own TotalAtk.
            if (Manager.instace.soldierInfoItemList[i].soldier.race == Race.Ogre && Manager.instace.soldierInfoItemList[i] != soldierInfoItem)
            {
                Manager.instace.soldierInfoItemList[i].Attacking(Manager.instace.soldierInfoItemList[i].TotalAtk);
            }
        }
        soldierInfoItem.ShowSkillResult(Manager.instace.skillDes[skillID].skillName);
    }

    void FirePawPrint()
    {
        int skillID = 14;
        if (Manager.instace.skillDes[skillID].openLv > soldierInfoItem.soldier.lv) return;
        // Runs on every attack with no chance roll: aspdLv over Aspd, times SpiritProduceRate,
        // times the race rate.
        long addAtk = (long)(soldierInfoItem.soldier.aspdLv / soldierInfoItem.Aspd * Manager.instace.crystalPanel.SpiritProduceRate * Manager.instace.boss.Resistance_DamageRate(soldierInfoItem.soldier.race));
        Manager.instace.boss.Damaged(addAtk, soldierInfoItem, true);
        soldierInfoItem.ShowSkillResult(Manager.instace.skillDes[skillID].skillName, addAtk);
    }

    /// <summary>
    /// Set while the 5 s aspd change is active, so a new trigger cannot overwrite the saved value.
    /// </summary>
    bool isLimAspd;
    void LimAspd()
    {
        int skillID = 15;
        if (Manager.instace.skillDes[skillID].openLv > soldierInfoItem.soldier.lv) return;
        if (isLimAspd) return;
        int prob = 10;
        if (Random.Range(0, 100) >= prob) return;
        if (soldierInfoItem.TotalAspd == 0.2f) return;
        isLimAspd = true;
        float time = 5;
        // The current SkillTempAspd is saved so Limaspd can put it back after 5 s.
        float aspd = soldierInfoItem.SkillTempAspd;
        // SkillTempAspd is replaced, not added to, with the base aspd minus 0.2 for the duration.
        soldierInfoItem.SkillTempAspd = soldierInfoItem.soldier.aspd - 0.2f;
        StartCoroutine(Limaspd(time, aspd));

        soldierInfoItem.ShowSkillResult(Manager.instace.skillDes[skillID].skillName);
    }

    /// <summary>
    /// Restores the saved SkillTempAspd and clears isLimAspd after the delay. Anything else added
    /// to SkillTempAspd during those 5 s is overwritten.
    /// </summary>
    IEnumerator Limaspd(float time, float aspd)
    {
        yield return new WaitForSeconds(time);
        soldierInfoItem.SkillTempAspd = aspd;
        isLimAspd = false;
    }

    bool PracticeSpiritRun;
    IEnumerator PracticeSpirit()
    {
        int skillID = 16;
        if (Manager.instace.skillDes[skillID].openLv > soldierInfoItem.soldier.lv) yield break;
        if (PracticeSpiritRun) yield break;
        PracticeSpiritRun = true;
        int time = 20;
        yield return new WaitForSeconds(time);
        // Random.Range(50, 301) yields 50 to 300, plus SpiritProduceRate, added to crystal Spirit
        // every 20 s.
        int spirit = Random.Range(50, 301) + Manager.instace.crystalPanel.SpiritProduceRate;
        Manager.instace.crystalPanel.Spirit += spirit;
        soldierInfoItem.ShowSkillResult(Manager.instace.skillDes[skillID].skillName, spirit);
        PracticeSpiritRun = false;
        StartCoroutine(PracticeSpirit());
    }

    void SpiritStrength()
    {
        int skillID = 17;
        if (Manager.instace.skillDes[skillID].openLv > soldierInfoItem.soldier.lv) return;
        int prob = 8;
        if (Random.Range(0, 100) >= prob) return;
        // A cost of 10 to 20 Spirit is drawn, and the skill does nothing if Spirit cannot pay it.
        int spirit = Random.Range(10, 21);
        if (Manager.instace.crystalPanel.Spirit < spirit) return;
        Manager.instace.crystalPanel.Spirit -= spirit;
        // By operator precedence the race rate multiplies only the Spirit term. aspdLv squared
        // over Aspd is added unscaled, and Spirit is read after the cost is paid.
        long addAtk = (long)(soldierInfoItem.soldier.aspdLv * soldierInfoItem.soldier.aspdLv / soldierInfoItem.Aspd + Manager.instace.crystalPanel.Spirit * Manager.instace.boss.Resistance_DamageRate(soldierInfoItem.soldier.race));
        Manager.instace.boss.Damaged(addAtk, soldierInfoItem, true);
        soldierInfoItem.ShowSkillResult(Manager.instace.skillDes[skillID].skillName, addAtk);
    }

    void AspdUpanishad()
    {
        int skillID = 18;
        if (Manager.instace.skillDes[skillID].openLv > soldierInfoItem.soldier.lv) return;
        float aspd = 0.005f;
        // A lasting 0.005 added to SkillAspd on each attack-speed level up; the shown value is the
        // negated amount.
        soldierInfoItem.SkillAspd += aspd;
        soldierInfoItem.ShowSkillResult(Manager.instace.skillDes[skillID].skillName, -aspd);
    }

    /// <summary>
    /// Counts attacks; every fifth call fires the skill and resets the count.
    /// </summary>
    sbyte noGapAttackCount;
    void NoGapAttack()
    {
        int skillID = 19;
        if (Manager.instace.skillDes[skillID].openLv > soldierInfoItem.soldier.lv) return;
        noGapAttackCount++;
        if (noGapAttackCount < 5)
            return;
        noGapAttackCount = 0;
        // SpiritProduceRate times 10 is a lasting SkillAtk gain.
        long addAtk = Manager.instace.crystalPanel.SpiritProduceRate * 10;
        for (int i = 0; i < Manager.instace.soldierInfoItemList.Count; i++)
        {
            // Races ordered before Ghost in the Race enum buff only units of their own race. Ghost
            // and later races buff every unit of Ghost or a later race.
            if (soldierInfoItem.soldier.race < Race.Ghost)
            {
                if (Manager.instace.soldierInfoItemList[i].soldier.race == soldierInfoItem.soldier.race)
                { Manager.instace.soldierInfoItemList[i].SkillAtk += addAtk; }
            }
            else if (Manager.instace.soldierInfoItemList[i].soldier.race >= Race.Ghost)
            {
                Manager.instace.soldierInfoItemList[i].SkillAtk += addAtk;
            }
        }
        soldierInfoItem.ShowSkillResult(Manager.instace.skillDes[skillID].skillName);
    }

    void Synchronous()
    {
        int skillID = 20;
        if (Manager.instace.skillDes[skillID].openLv > soldierInfoItem.soldier.lv) return;
        // aspdLv squared over base aspd, times Spirit_lv, truncated to int. aspdLv 10, aspd 2 and
        // Spirit_lv 3 give 150.
        int addAtk = (int)(soldierInfoItem.soldier.aspdLv * soldierInfoItem.soldier.aspdLv / soldierInfoItem.soldier.aspd * Manager.instace.crystalPanel.Spirit_lv);
        soldierInfoItem.SkillAtk += addAtk;
        soldierInfoItem.ShowSkillResult(Manager.instace.skillDes[skillID].skillName, addAtk);
    }

    bool RageRun;
    IEnumerator Rage()
    {
        int skillID = 21;
        if (Manager.instace.skillDes[skillID].openLv > soldierInfoItem.soldier.lv) yield break;
        if (RageRun) yield break;
        RageRun = true;
        // The int overload returns 10 to 30, so the wait before each 4x TotalAtk hit varies per
        // cycle.
        float time = Random.Range(10, 31);
        yield return new WaitForSeconds(time);
        long damage = (long)(soldierInfoItem.TotalAtk * 4 * Manager.instace.boss.Resistance_DamageRate(soldierInfoItem.soldier.race));
        Manager.instace.boss.Damaged(damage, soldierInfoItem, true);
        soldierInfoItem.ShowSkillResult(Manager.instace.skillDes[skillID].skillName, damage);
        RageRun = false;
        StartCoroutine(Rage());
    }

    void ColossalMight()
    {
        int skillID = 22;
        if (Manager.instace.skillDes[skillID].openLv > soldierInfoItem.soldier.lv) return;
        int prob = 5;
        if (Random.Range(0, 100) >= prob) return;
        // By precedence the race rate scales only the aspdLv term; TotalAtk is added unscaled.
        long damage = (long)(soldierInfoItem.TotalAtk + (soldierInfoItem.soldier.aspdLv / soldierInfoItem.Aspd) * soldierInfoItem.soldier.aspdLv * Manager.instace.boss.Resistance_DamageRate(soldierInfoItem.soldier.race));
        // Three Attacking calls with the same value; ShowSkillResult reports the sum of the three.
        soldierInfoItem.Attacking(damage);
        soldierInfoItem.Attacking(damage);
        soldierInfoItem.Attacking(damage);
        soldierInfoItem.ShowSkillResult(Manager.instace.skillDes[skillID].skillName, damage * 3);
    }

    bool FlurryRun;
    IEnumerator Flurry()
    {
        int skillID = 23;
        if (Manager.instace.skillDes[skillID].openLv > soldierInfoItem.soldier.lv) yield break;
        if (FlurryRun) yield break;
        FlurryRun = true;
        float time = 120;
        yield return new WaitForSeconds(time);
        // A random unit from the whole list, possibly this one, gains a lasting 0.005 SkillAspd,
        // but only while its Aspd is above 0.2.
        SoldierInfoItem temp = Manager.instace.soldierInfoItemList[Random.Range(0, Manager.instace.soldierInfoItemList.Count)];
        if (temp.Aspd > 0.2f)
        {
            temp.SkillAspd += 0.005f;
        }
        soldierInfoItem.ShowSkillResult(Manager.instace.skillDes[skillID].skillName);
        FlurryRun = false;
        StartCoroutine(Flurry());
    }

    bool LaserGunRun;
    IEnumerator LaserGun()
    {
        int skillID = 24;
        if (Manager.instace.skillDes[skillID].openLv > soldierInfoItem.soldier.lv) yield break;
        if (LaserGunRun) yield break;
        LaserGunRun = true;
        float time = 10;
        yield return new WaitForSeconds(time);
        // Every 10 s, twice TotalAtk scaled by the race rate.
        long damage = (long)(soldierInfoItem.TotalAtk * 2 * Manager.instace.boss.Resistance_DamageRate(soldierInfoItem.soldier.race));
        Manager.instace.boss.Damaged(damage, soldierInfoItem, true);
        soldierInfoItem.ShowSkillResult(Manager.instace.skillDes[skillID].skillName, damage);
        LaserGunRun = false;
        StartCoroutine(LaserGun());
    }

    void Salvo()
    {
        int skillID = 25;
        if (Manager.instace.skillDes[skillID].openLv > soldierInfoItem.soldier.lv) return;
        int prob = 20;
        if (Random.Range(0, 100) >= prob) return;
        // 20% chance for four times TotalAtk.
        long damage = (long)(soldierInfoItem.TotalAtk * 2 * 2 * Manager.instace.boss.Resistance_DamageRate(soldierInfoItem.soldier.race));
        Manager.instace.boss.Damaged(damage, soldierInfoItem, true);
        soldierInfoItem.ShowSkillResult(Manager.instace.skillDes[skillID].skillName, damage);
    }

    bool EnergyFillingRun;
    IEnumerator EnergyFilling()
    {
        int skillID = 26;
        if (Manager.instace.skillDes[skillID].openLv > soldierInfoItem.soldier.lv) yield break;
        if (EnergyFillingRun) yield break;
        EnergyFillingRun = true;
        float time = 20;
        yield return new WaitForSeconds(time);
        // Every 20 s SkillTempCritProb rises by 1 and keeps rising with each cycle; nothing takes
        // it back.
        soldierInfoItem.SkillTempCritProb += 1;
        EnergyFillingRun = false;
        StartCoroutine(EnergyFilling());
    }

    bool RealityImmoRun;
    IEnumerator RealityImmo()
    {
        int skillID = 27;
        if (Manager.instace.skillDes[skillID].openLv > soldierInfoItem.soldier.lv) yield break;
        if (RealityImmoRun) yield break;
        RealityImmoRun = true;
        float time = 10;
        yield return new WaitForSeconds(time);
        // Every 10 s the crystal Reality amount, scaled by the race rate, is dealt as damage;
        // Reality itself is not spent.
        long damage = (long)(Manager.instace.crystalPanel.Reality * Manager.instace.boss.Resistance_DamageRate(soldierInfoItem.soldier.race));
        Manager.instace.boss.Damaged(damage, soldierInfoItem, true);
        soldierInfoItem.ShowSkillResult(Manager.instace.skillDes[skillID].skillName, damage);
        RealityImmoRun = false;
        StartCoroutine(RealityImmo());
    }

    void Evolution()
    {
        int skillID = 28;
        if (Manager.instace.skillDes[skillID].openLv > soldierInfoItem.soldier.lv) return;
        int prob = 1;
        if (Random.Range(0, 100) >= prob) return;
        // 1% chance for a lasting point of CritProb.
        soldierInfoItem.CritProb += 1;
        soldierInfoItem.ShowSkillResult(Manager.instace.skillDes[skillID].skillName);
    }

    void Share()
    {
        int skillID = 29;
        if (Manager.instace.skillDes[skillID].openLv > soldierInfoItem.soldier.lv) return;
        int prob = 2;
        // Needs at least two units so the reroll loop below can find one other than this unit.
        if (Random.Range(0, 100) >= prob || Manager.instace.soldierInfoItemList.Count < 2) return;
        float crit = soldierInfoItem.TotalCritProb;
        if (crit == 0) return;
        // The amount shared is this unit's total crit, capped at 5; with 0 nothing happens.
        if (crit > 5) crit = 5;
        int index;
        // Draws indexes until the unit is not this one.
        do
        {
            index = Random.Range(0, Manager.instace.soldierInfoItemList.Count);
        }
        while (Manager.instace.soldierInfoItemList[index] == soldierInfoItem);

        // Added to the other unit's SkillTempCritProb; nothing in this skill removes it.
        Manager.instace.soldierInfoItemList[index].SkillTempCritProb += crit;
        soldierInfoItem.ShowSkillResult(Manager.instace.skillDes[skillID].skillName);
    }

    void Unite()
    {
        int skillID = 30;
        if (Manager.instace.skillDes[skillID].openLv > soldierInfoItem.soldier.lv) return;
        int prob = 5;
        if (Random.Range(0, 100) >= prob) return;
        // Costs 50 Reality and needs that much stock to fire.
        if (Manager.instace.crystalPanel.Reality < 50) return;
        Manager.instace.crystalPanel.Reality -= 50;
        // Crit is raised only while total crit is under 100; the attack gain of aspdLv times atkLv
        // applies either way.
        if (soldierInfoItem.TotalCritProb < 100)
            soldierInfoItem.CritProb += 1;
        soldierInfoItem.SkillAtk += soldierInfoItem.soldier.aspdLv * soldierInfoItem.soldier.atkLv;
        soldierInfoItem.ShowSkillResult(Manager.instace.skillDes[skillID].skillName);
    }

    void Combine()
    {
        int skillID = 31;
        if (Manager.instace.skillDes[skillID].openLv > soldierInfoItem.soldier.lv) return;
        // On every attack: this unit's TotalAtk plus that of a random unit (possibly itself),
        // scaled by the race rate.
        long damage = (long)((soldierInfoItem.TotalAtk + Manager.instace.soldierInfoItemList[Random.Range(0, Manager.instace.soldierInfoItemList.Count)].TotalAtk) * Manager.instace.boss.Resistance_DamageRate(soldierInfoItem.soldier.race));
        Manager.instace.boss.Damaged(damage, soldierInfoItem, true);
        soldierInfoItem.ShowSkillResult(Manager.instace.skillDes[skillID].skillName, damage);
    }

    void EtherParticles()
    {
        int skillID = 32;
        if (Manager.instace.skillDes[skillID].openLv > soldierInfoItem.soldier.lv) return;
        int prob = 4;
        if (Random.Range(0, 100) >= prob) return;
        // Costs 100 Reality and needs that much stock to fire.
        if (Manager.instace.crystalPanel.Reality < 100) return;
        Manager.instace.crystalPanel.Reality -= 100;
        long damage = (long)(soldierInfoItem.TotalAtk * 5 * Manager.instace.boss.Resistance_DamageRate(soldierInfoItem.soldier.race));
        Manager.instace.boss.Damaged(damage, soldierInfoItem, true);
        soldierInfoItem.ShowSkillResult(Manager.instace.skillDes[skillID].skillName, damage);
    }

    void Absorb()
    {
        int skillID = 33;
        if (Manager.instace.skillDes[skillID].openLv > soldierInfoItem.soldier.lv) return;
        // Gold gain on every attack: TotalAtk 10,000 gives 15,000.
        long addGold = (long)(soldierInfoItem.TotalAtk * 1.5f);
        Manager.instace.Gold += addGold;
        soldierInfoItem.ShowSkillResult(Manager.instace.skillDes[skillID].skillName, addGold);
    }

    bool PulseDrillRun;
    IEnumerator PulseDrill()
    {
        int skillID = 34;
        if (Manager.instace.skillDes[skillID].openLv > soldierInfoItem.soldier.lv) yield break;
        if (PulseDrillRun) yield break;
        PulseDrillRun = true;
        int time = 80;
        yield return new WaitForSeconds(time);
        // After 80 s every Ogre unit gets 20 extra temporary crit, which CanclePulseDrill removes
        // 20 s later.
        for (int i = 0; i < Manager.instace.soldierInfoItemList.Count; i++)
        {
            if (Manager.instace.soldierInfoItemList[i].soldier.race == Race.Ogre)
                Manager.instace.soldierInfoItemList[i].SkillTempCritProb += 20;
        }
        soldierInfoItem.ShowSkillResult(Manager.instace.skillDes[skillID].skillName);
        // PulseDrillRun stays true through the 20 s buff, so InitCall cannot start an overlapping
        // cycle.
        StartCoroutine(CanclePulseDrill());
    }

    IEnumerator CanclePulseDrill()
    {
        yield return new WaitForSeconds(20);
        for (int i = 0; i < Manager.instace.soldierInfoItemList.Count; i++)
        {
            if (Manager.instace.soldierInfoItemList[i].soldier.race == Race.Ogre)
                Manager.instace.soldierInfoItemList[i].SkillTempCritProb -= 20;
        }
        // The next cycle starts only after the undo, so one loop lasts 80 s plus 20 s.
        PulseDrillRun = false;
        StartCoroutine(PulseDrill());
    }

    void HeatMissile()
    {
        int skillID = 35;
        if (Manager.instace.skillDes[skillID].openLv > soldierInfoItem.soldier.lv) return;
        float prob1 = 20;
        float prob2 = 10;
        // The int overload gives 0 to 99. Rolls 0 to 19 hit for 2x TotalAtk, 20 to 29 for 5x, and
        // the other 70% do nothing.
        float roll = Random.Range(0, 100);
        long addAtk = 0;
        if (roll < prob1) addAtk = (long)(soldierInfoItem.TotalAtk * 2 * Manager.instace.boss.Resistance_DamageRate(soldierInfoItem.soldier.race));
        else if (roll < prob1 + prob2) addAtk = (long)(soldierInfoItem.TotalAtk * 5 * Manager.instace.boss.Resistance_DamageRate(soldierInfoItem.soldier.race));
        else return;
        Manager.instace.boss.Damaged(addAtk, soldierInfoItem, true);
        soldierInfoItem.ShowSkillResult(Manager.instace.skillDes[skillID].skillName, addAtk);
    }

    void SoulSpeed()
    {
        int skillID = 36;
        if (Manager.instace.skillDes[skillID].openLv > soldierInfoItem.soldier.lv) return;
        // Stops once Aspd is at or below 0.2.
        if (soldierInfoItem.Aspd <= 0.2f) return;
        int prob = 10;
        if (Random.Range(0, 100) >= prob) return;
        int soul = 20;
        // Costs 20 Soul and does nothing if Soul is short.
        if (Manager.instace.crystalPanel.Soul < soul) return;
        float aspd = 0.001f;
        Manager.instace.crystalPanel.Soul -= soul;
        soldierInfoItem.SkillAspd += aspd;
        soldierInfoItem.ShowSkillResult(Manager.instace.skillDes[skillID].skillName, -aspd);
    }

    void SoulDevour()
    {
        int skillID = 37;
        if (Manager.instace.skillDes[skillID].openLv > soldierInfoItem.soldier.lv) return;
        int prob = 10;
        if (Random.Range(0, 100) >= prob) return;
        int soul = 200;
        if (Manager.instace.crystalPanel.Soul < soul) return;
        Manager.instace.crystalPanel.Soul -= soul;
        for (int i = 0; i < Manager.instace.soldierInfoItemList.Count; i++)
        {
            if (Manager.instace.soldierInfoItemList[i].soldier.race == Race.Ghost)
            {
                // Each Ghost unit gains its own level times SoulProduceRate.
                Manager.instace.soldierInfoItemList[i].SkillAtk += Manager.instace.soldierInfoItemList[i].soldier.lv * Manager.instace.crystalPanel.SoulProduceRate;
            }
        }
        soldierInfoItem.ShowSkillResult(Manager.instace.skillDes[skillID].skillName);
    }

    bool DeathStaringRun;
    IEnumerator DeathStaring()
    {
        int skillID = 38;
        if (Manager.instace.skillDes[skillID].openLv > soldierInfoItem.soldier.lv) yield break;
        if (DeathStaringRun) yield break;
        DeathStaringRun = true;
        int time = 8;
        yield return new WaitForSeconds(time);
        // Every 8 s: Soul times Soul_lv times 1%, scaled by the race rate. Soul 10,000 and Soul_lv
        // 5 give 500 at rate 1.
        long damage = (long)(Manager.instace.crystalPanel.Soul * Manager.instace.crystalPanel.Soul_lv * 0.01f * Manager.instace.boss.Resistance_DamageRate(soldierInfoItem.soldier.race));
        Manager.instace.boss.Damaged(damage, soldierInfoItem, true);
        soldierInfoItem.ShowSkillResult(Manager.instace.skillDes[skillID].skillName, damage);
        DeathStaringRun = false;
        StartCoroutine(DeathStaring());
    }

    bool GhostCombineRun;
    IEnumerator GhostCombine()
    {
        int skillID = 39;
        if (Manager.instace.skillDes[skillID].openLv > soldierInfoItem.soldier.lv) yield break;
        if (GhostCombineRun) yield break;
        GhostCombineRun = true;
        int time = 10;
        yield return new WaitForSeconds(time);
        // Every Ghost unit makes an extra Attacking call with its own TotalAtk.
        for (int i = 0; i < Manager.instace.soldierInfoItemList.Count; i++)
        {
            if (Manager.instace.soldierInfoItemList[i].soldier.race == Race.Ghost)
            {
                Manager.instace.soldierInfoItemList[i].Attacking(Manager.instace.soldierInfoItemList[i].TotalAtk);
            }
        }
        soldierInfoItem.ShowSkillResult(Manager.instace.skillDes[skillID].skillName);
        GhostCombineRun = false;
        StartCoroutine(GhostCombine());
    }

    bool GhostCloneRun;
    IEnumerator GhostClone()
    {
        int skillID = 40;
        if (Manager.instace.skillDes[skillID].openLv > soldierInfoItem.soldier.lv) yield break;
        if (GhostCloneRun) yield break;
        GhostCloneRun = true;
        float time = 60;
        yield return new WaitForSeconds(time);
        // Every 60 s, six times TotalAtk scaled by the race rate.
        long damage = (long)(soldierInfoItem.TotalAtk * 6 * Manager.instace.boss.Resistance_DamageRate(soldierInfoItem.soldier.race));
        Manager.instace.boss.Damaged(damage, soldierInfoItem, true);
        soldierInfoItem.ShowSkillResult(Manager.instace.skillDes[skillID].skillName, damage);
        GhostCloneRun = false;
        StartCoroutine(GhostClone());
    }

    bool SoulSlashRun;
    IEnumerator SoulSlash()
    {
        int skillID = 41;
        if (Manager.instace.skillDes[skillID].openLv > soldierInfoItem.soldier.lv) yield break;
        SoldierInfoItem temp = null;
        // The skill needs a unit whose soldier id is 20; the first such unit found is the source.
        for (int i = 0; i < Manager.instace.soldierInfoItemList.Count; i++)
        {
            if (Manager.instace.soldierInfoItemList[i].soldier.id == 20)
            {
                temp = Manager.instace.soldierInfoItemList[i];
                break;
            }
        }
        // Without that unit the coroutine ends before setting the flag, so a later InitCall can
        // try again.
        if (temp == null) yield break;
        if (SoulSlashRun) yield break;
        SoulSlashRun = true;
        int time = 90;
        yield return new WaitForSeconds(time);
        for (int i = 0; i < Manager.instace.soldierInfoItemList.Count; i++)
        {
            if (Manager.instace.soldierInfoItemList[i].soldier.race == Race.Robot)
                Manager.instace.soldierInfoItemList[i].SkillAtk += (long)(temp.PanelAtk * 0.03f);
        }
        soldierInfoItem.ShowSkillResult(Manager.instace.skillDes[skillID].skillName);
        SoulSlashRun = false;
        StartCoroutine(SoulSlash());
    }

    bool DeathPowerRun;
    IEnumerator DeathPower()
    {
        int skillID = 42;
        if (Manager.instace.skillDes[skillID].openLv > soldierInfoItem.soldier.lv) yield break;
        if (DeathPowerRun) yield break;
        DeathPowerRun = true;
        int time = 8;
        yield return new WaitForSeconds(time);
        // The loops from here to BigSacrifice each add a multiple of one resource's produce rate
        // to that resource, each on its own timer. Here Power gains 10 times PowerProduceRate
        // every 8 s.
        long power = Manager.instace.crystalPanel.PowerProduceRate * 10;
        Manager.instace.crystalPanel.Power += power;
        soldierInfoItem.ShowSkillResult(Manager.instace.skillDes[skillID].skillName, power);
        DeathPowerRun = false;
        StartCoroutine(DeathPower());
    }

    bool SoulBulletRun;
    IEnumerator SoulBullet()
    {
        int skillID = 43;
        if (Manager.instace.skillDes[skillID].openLv > soldierInfoItem.soldier.lv) yield break;
        if (SoulBulletRun) yield break;
        SoulBulletRun = true;
        int time = 12;
        yield return new WaitForSeconds(time);
        // Spirit gains 8 times SpiritProduceRate every 12 s.
        long spirit = Manager.instace.crystalPanel.SpiritProduceRate * 8;
        Manager.instace.crystalPanel.Spirit += spirit;
        soldierInfoItem.ShowSkillResult(Manager.instace.skillDes[skillID].skillName, spirit);
        SoulBulletRun = false;
        StartCoroutine(SoulBullet());
    }

    bool SoulRebirthRun;
    IEnumerator SoulRebirth()
    {
        int skillID = 44;
        if (Manager.instace.skillDes[skillID].openLv > soldierInfoItem.soldier.lv) yield break;
        if (SoulRebirthRun) yield break;
        SoulRebirthRun = true;
        int time = 16;
        yield return new WaitForSeconds(time);
        // Reality gains 6 times RealityProduceRate every 16 s.
        long reality = Manager.instace.crystalPanel.RealityProduceRate * 6;
        Manager.instace.crystalPanel.Reality += reality;
        soldierInfoItem.ShowSkillResult(Manager.instace.skillDes[skillID].skillName, reality);
        SoulRebirthRun = false;
        StartCoroutine(SoulRebirth());
    }

    bool SoulCallingRun;
    IEnumerator SoulCalling()
    {
        int skillID = 45;
        if (Manager.instace.skillDes[skillID].openLv > soldierInfoItem.soldier.lv) yield break;
        if (SoulCallingRun) yield break;
        SoulCallingRun = true;
        int time = 22;
        yield return new WaitForSeconds(time);
        // Soul gains 4 times SoulProduceRate every 22 s.
        long soul = Manager.instace.crystalPanel.SoulProduceRate * 4;
        Manager.instace.crystalPanel.Soul += soul;
        soldierInfoItem.ShowSkillResult(Manager.instace.skillDes[skillID].skillName, soul);
        SoulCallingRun = false;
        StartCoroutine(SoulCalling());
    }

    bool CurtainOfNightRun;
    IEnumerator CurtainOfNight()
    {
        int skillID = 46;
        if (Manager.instace.skillDes[skillID].openLv > soldierInfoItem.soldier.lv) yield break;
        if (CurtainOfNightRun) yield break;
        CurtainOfNightRun = true;
        int time = 25;
        yield return new WaitForSeconds(time);
        // _Time gains twice TimeProduceRate every 25 s.
        long _time = Manager.instace.crystalPanel.TimeProduceRate * 2;
        Manager.instace.crystalPanel._Time += _time;
        soldierInfoItem.ShowSkillResult(Manager.instace.skillDes[skillID].skillName, _time);
        CurtainOfNightRun = false;
        StartCoroutine(CurtainOfNight());
    }

    bool BigSacrificeRun;
    IEnumerator BigSacrifice()
    {
        int skillID = 47;
        if (Manager.instace.skillDes[skillID].openLv > soldierInfoItem.soldier.lv) yield break;
        if (BigSacrificeRun) yield break;
        BigSacrificeRun = true;
        int time = 30;
        yield return new WaitForSeconds(time);
        // Space gains one SpaceProduceRate every 30 s.
        long space = Manager.instace.crystalPanel.SpaceProduceRate;
        Manager.instace.crystalPanel.Space += space;
        soldierInfoItem.ShowSkillResult(Manager.instace.skillDes[skillID].skillName, space);
        BigSacrificeRun = false;
        StartCoroutine(BigSacrifice());
    }

    void StopTime()
    {
        int skillID = 48;
        if (Manager.instace.skillDes[skillID].openLv > soldierInfoItem.soldier.lv) return;
        sbyte prob = 30;
        if (Random.Range(0,100) >= prob) return;
        // Five times TotalAtk, scaled by the race rate, sent through this unit's own Attacking
        // rather than straight to the boss.
        long damage = (long)(soldierInfoItem.TotalAtk * 5 * Manager.instace.boss.Resistance_DamageRate(soldierInfoItem.soldier.race));
        soldierInfoItem.Attacking(damage);
        soldierInfoItem.ShowSkillResult(Manager.instace.skillDes[skillID].skillName, damage);
    }

    void Flash()
    {
        int skillID = 49;
        if (Manager.instace.skillDes[skillID].openLv > soldierInfoItem.soldier.lv) return;
        sbyte prob = 20;
        if (Random.Range(0, 100) >= prob) return;
        // One extra Attacking call at full TotalAtk.
        soldierInfoItem.Attacking(soldierInfoItem.TotalAtk);
        soldierInfoItem.ShowSkillResult(Manager.instace.skillDes[skillID].skillName);
    }

    void Seer()
    {
        int skillID = 50;
        if (Manager.instace.skillDes[skillID].openLv > soldierInfoItem.soldier.lv) return;
        float prob = 10;
        if (Random.Range(0, 100) >= prob) return;
        // Runs one production step of each of the six crystal resources at once.
        Manager.instace.crystalPanel.ProductPower();
        Manager.instace.crystalPanel.ProductSpirit();
        Manager.instace.crystalPanel.ProductReality();
        Manager.instace.crystalPanel.ProductSoul();
        Manager.instace.crystalPanel.ProductTime();
        Manager.instace.crystalPanel.ProductSpace();
        soldierInfoItem.ShowSkillResult(Manager.instace.skillDes[skillID].skillName);
    }

    void TimeShrink()
    {
        int skillID = 51;
        if (Manager.instace.skillDes[skillID].openLv > soldierInfoItem.soldier.lv) return;
        for (int i = 0; i < Manager.instace.soldierInfoItemList.Count; i++)
        {
            if (Manager.instace.soldierInfoItemList[i].soldier.race == Race.Ghost)
            {
                // Each Ghost unit gains this unit's NextLvAtkGain, not its own.
                Manager.instace.soldierInfoItemList[i].SkillAtk += soldierInfoItem.NextLvAtkGain;
            }
        }
        soldierInfoItem.ShowSkillResult(Manager.instace.skillDes[skillID].skillName);
    }

    void Hope()
    {
        int skillID = 52;
        if (Manager.instace.skillDes[skillID].openLv > soldierInfoItem.soldier.lv) return;
        int prob = 5;
        if (Random.Range(0, 100) >= prob) return;
        long addAtk = 0;
        // Sums TotalAtk over every unit; the damage is not scaled by any resistance rate.
        for (int i = 0; i < Manager.instace.soldierInfoItemList.Count; i++)
        {
            addAtk += Manager.instace.soldierInfoItemList[i].TotalAtk;
        }
        // A sum that wraps past long's maximum turns negative and is replaced by LIM.longMax.
        if (addAtk < 0) addAtk = LIM.longMax;
        Manager.instace.boss.Damaged(addAtk, soldierInfoItem, true);
        soldierInfoItem.ShowSkillResult(Manager.instace.skillDes[skillID].skillName, addAtk);
    }

    bool PurficationRun;
    IEnumerator Purfication()
    {
        int skillID = 53;
        if (Manager.instace.skillDes[skillID].openLv > soldierInfoItem.soldier.lv) yield break;
        if (PurficationRun) yield break;
        PurficationRun = true;
        float time = 100;
        yield return new WaitForSeconds(time);
        // The halved resistances last 10 s.
        float keep = 10;
        List<float> values = new List<float>();
        for (sbyte i = 0; i < Manager.instace.boss.resistanceValue.Count; i++)
        {
            // Every resistance is halved, and the halved value is kept so the same amount can be
            // added back. 0.4 becomes 0.2, and 0.2 is stored.
            Manager.instace.boss.resistanceValue[i] *= 0.5f;
            values.Add(Manager.instace.boss.resistanceValue[i]);
        }
        // The boss ID goes along so the undo only touches the boss that was weakened.
        StartCoroutine(_purfication(keep, Manager.instace.boss.bossID, values));
        soldierInfoItem.ShowSkillResult(Manager.instace.skillDes[skillID].skillName);
    }

    /// <summary>
    /// Adds each stored half back; 0.2 plus 0.2 brings 0.4 back. Changes made to resistances in the
    /// meantime stay on top. values[i] is matched to resistanceValue[i] by position.
    /// </summary>
    IEnumerator _purfication(float keep, string bossID, List<float> values)
    {
        yield return new WaitForSeconds(keep);
        // If another boss is up, nothing is added back, but the loop still restarts.
        if (Manager.instace.boss.bossID == bossID)
            for (sbyte i = 0; i < Manager.instace.boss.resistanceValue.Count; i++)
            {
                Manager.instace.boss.resistanceValue[i] += values[i];
            }
        PurficationRun = false;
        StartCoroutine(Purfication());
    }

    void MisleadTime()
    {
        int skillID = 54;
        if (Manager.instace.skillDes[skillID].openLv > soldierInfoItem.soldier.lv) return;
        for (int i = 0; i < Manager.instace.soldierInfoItemList.Count; i++)
        {
            if (Manager.instace.soldierInfoItemList[i].soldier.race == Race.Ancient)
            {
                // Each Ancient unit gains five times its own NextLvAtkGain.
                Manager.instace.soldierInfoItemList[i].SkillAtk += Manager.instace.soldierInfoItemList[i].NextLvAtkGain * 5;
            }
        }
        soldierInfoItem.ShowSkillResult(Manager.instace.skillDes[skillID].skillName);
    }

    void BigBoom()
    {
        int skillID = 55;
        if (Manager.instace.skillDes[skillID].openLv > soldierInfoItem.soldier.lv) return;
        // On every attack the six resource stocks are summed and scaled by the race rate; no
        // resource is spent.
        long damage = (long)((Manager.instace.crystalPanel.Power + Manager.instace.crystalPanel.Spirit + Manager.instace.crystalPanel.Soul + Manager.instace.crystalPanel.Reality + Manager.instace.crystalPanel._Time + Manager.instace.crystalPanel.Space) * Manager.instace.boss.Resistance_DamageRate(soldierInfoItem.soldier.race));
        Manager.instace.boss.Damaged(damage, soldierInfoItem, true);
        soldierInfoItem.ShowSkillResult(Manager.instace.skillDes[skillID].skillName, damage);
    }

    bool TitanRun;
    IEnumerator Titan()
    {
        int skillID = 56;
        if (Manager.instace.skillDes[skillID].openLv > soldierInfoItem.soldier.lv) yield break;
        if (TitanRun) yield break;
        TitanRun = true;
        float time = 50;
        float keepTime = 20;
        yield return new WaitForSeconds(time);
        // Twice PanelAtk is recorded, so the undo removes exactly that amount even if PanelAtk
        // changes in the meantime.
        long result = soldierInfoItem.PanelAtk * 2;
        soldierInfoItem.SkillTempAtk += soldierInfoItem.PanelAtk * 2;
        // TitanRun stays true until CancleTitan ends, so one cycle is 50 s plus 20 s.
        StartCoroutine(CancleTitan(keepTime, result));
        soldierInfoItem.ShowSkillResult(Manager.instace.skillDes[skillID].skillName, result);
    }

    IEnumerator CancleTitan(float keepTime, long result)
    {
        yield return new WaitForSeconds(keepTime);
        soldierInfoItem.SkillTempAtk -= result;
        TitanRun = false;
        StartCoroutine(Titan());
    }

    bool WishRun;
    Dictionary<SoldierInfoItem, float> wishApsd = new Dictionary<SoldierInfoItem, float>();
    /// <summary>
    /// Lends attack speed to every unit while this unit holds skill 57, and takes it back once the
    /// ID leaves its list.
    /// </summary>
    void Wish()
    {
        int skillID = 57;
        if (Manager.instace.skillDes[skillID].openLv > soldierInfoItem.soldier.lv) return;
        if (!soldierInfoItem.skillIDList.Contains(skillID))
        {
            if (WishRun)
            {
                for (int i = 0; i < Manager.instace.soldierInfoItemList.Count; i++)
                {
                    // Each unit gets back its own amount, and only where it will not push
                    // SkillTempAspd below zero.
                    float amount;
                    if (wishApsd.TryGetValue(Manager.instace.soldierInfoItemList[i], out amount) && Manager.instace.soldierInfoItemList[i].SkillTempAspd >= amount)
                    {
                        Manager.instace.soldierInfoItemList[i].SkillTempAspd -= amount;
                    }
                    Manager.instace.soldierInfoItemList[i].UpdateShowAspd();
                }
                wishApsd.Clear();
                WishRun = false;
            }
            return;
        }
        // Applied once; later InitCall calls do nothing while it is active.
        if (WishRun) return;
        WishRun = true;
        for (int i = 0; i < Manager.instace.soldierInfoItemList.Count; i++)
        {
            // Each unit gets up to 0.1, but never more than TotalAspd minus 0.2. At TotalAspd 0.25
            // it gets 0.05.
            float aspd = Manager.instace.soldierInfoItemList[i].TotalAspd - 0.2f;
            if (aspd >= 0.1f)
            {
                Manager.instace.soldierInfoItemList[i].SkillTempAspd += 0.1f;
                // Each unit's amount is kept so the undo takes back exactly what it got.
                wishApsd[Manager.instace.soldierInfoItemList[i]] = 0.1f;
            }
            else
            {
                Manager.instace.soldierInfoItemList[i].SkillTempAspd += aspd;
                wishApsd[Manager.instace.soldierInfoItemList[i]] = aspd;
            }
            Manager.instace.soldierInfoItemList[i].UpdateShowAspd();
        }
    }

    void SpaceWarps()
    {
        int skillID = 58;
        if (Manager.instace.skillDes[skillID].openLv > soldierInfoItem.soldier.lv) return;
        // TotalAtk divided by TotalAspd, scaled by the race rate, on every attack. TotalAtk 1,000
        // and TotalAspd 0.5 give 2,000 at rate 1.
        long damage = (long)(soldierInfoItem.TotalAtk / soldierInfoItem.TotalAspd * Manager.instace.boss.Resistance_DamageRate(soldierInfoItem.soldier.race));
        Manager.instace.boss.Damaged(damage, soldierInfoItem, true);
        soldierInfoItem.ShowSkillResult(Manager.instace.skillDes[skillID].skillName, damage);
    }

    bool SummonRun;
    IEnumerator Summon()
    {
        int skillID = 59;
        if (Manager.instace.skillDes[skillID].openLv > soldierInfoItem.soldier.lv) yield break;
        if (SummonRun) yield break;
        SummonRun = true;
        // Every 35 s, a 50% roll calls Manager.instace.Summon; the loop goes on either way.
        yield return new WaitForSeconds(35);
        int prob = 50;
        if (Random.Range(0, 100) < prob)
        {
            Manager.instace.Summon();
            soldierInfoItem.ShowSkillResult(Manager.instace.skillDes[skillID].skillName);
        }
        SummonRun = false;
        StartCoroutine(Summon());
    }

    bool EvilScytheRun;
    IEnumerator EvilScythe()
    {
        int skillID = 60;
        if (Manager.instace.skillDes[skillID].openLv > soldierInfoItem.soldier.lv) yield break;
        if (EvilScytheRun) yield break;
        EvilScytheRun = true;
        int time = 90;
        yield return new WaitForSeconds(time);
        // A random unit, possibly this one, has its SoldierInfoItem component turned off for 10 s.
        SoldierInfoItem deathSoldier = Manager.instace.soldierInfoItemList[Random.Range(0, Manager.instace.soldierInfoItemList.Count)];
        deathSoldier.enabled = false;
        int keepTime = 10;
        StartCoroutine(SoldierRelive(keepTime, deathSoldier));
        soldierInfoItem.ShowSkillResult(Manager.instace.skillDes[skillID].skillName);
    }

    IEnumerator SoldierRelive(int keepTime, SoldierInfoItem deathSoldier)
    {
        yield return new WaitForSeconds(keepTime);
        deathSoldier.enabled = true;
        // Five times PanelAtk, read when the unit comes back and passed on so the undo removes the
        // same amount.
        long tempAtk = deathSoldier.PanelAtk * 5;
        deathSoldier.SkillTempAtk += tempAtk;
        StartCoroutine(CancleEvilScythe(keepTime, deathSoldier, tempAtk));
    }
    IEnumerator CancleEvilScythe(int keepTime, SoldierInfoItem deathSoldier, long tempAtk)
    {
        yield return new WaitForSeconds(keepTime);
        deathSoldier.SkillTempAtk -= tempAtk;
        // The flag clears and the next cycle starts only after the bonus ends, so the cycle is
        // 90 + 10 + 10 s.
        EvilScytheRun = false;
        StartCoroutine(EvilScythe());
    }

    void DevilCry()
    {
        int skillID = 61;
        if (Manager.instace.skillDes[skillID].openLv > soldierInfoItem.soldier.lv) return;
        if (Random.Range(0, 100) >= 1) return;
        // Boss 0 has no earlier boss, so the skill does nothing against it.
        if (Manager.instace.boss.bossID == "0") return;
        // Row id+1 of bossData holds boss id, so row bossID holds the previous boss, whose max HP
        // is the first comma-separated field. The damage is 1% of it: 5,000,000 gives 50,000. It is
        // written straight to Hp, so resistance and Damaged are skipped and gold and totalDamage
        // are updated here instead.
        long damage = (long)(long.Parse(Manager.instace.bossData[int.Parse(Manager.instace.boss.bossID)].Split(',')[0]) * 0.01f);
        // Counted before Hp, whose kill path starts the next boss's totals at zero.
        soldierInfoItem.totalDamage += damage;
        Manager.instace.boss.Hp -= damage;
        Manager.instace.Gold += (long)(soldierInfoItem.GoldRate * damage);
        soldierInfoItem.ShowSkillResult(Manager.instace.skillDes[skillID].skillName, damage);
    }

    void Relevance()
    {
        int skillID = 62;
        if (Manager.instace.skillDes[skillID].openLv > soldierInfoItem.soldier.lv) return;
        // Level times crystal Space as a lasting SkillAtk gain on each attack-speed level up.
        long addAtk = soldierInfoItem.soldier.lv * Manager.instace.crystalPanel.Space;
        soldierInfoItem.SkillAtk += addAtk;
        soldierInfoItem.ShowSkillResult(Manager.instace.skillDes[skillID].skillName, addAtk);
    }

    bool JudgeRun;
    IEnumerator Judge()
    {
        int skillID = 63;
        if (Manager.instace.skillDes[skillID].openLv > soldierInfoItem.soldier.lv) yield break;
        if (JudgeRun) yield break;
        JudgeRun = true;
        float time = 20;
        yield return new WaitForSeconds(time);
        // Random.Range(0, 11) gives a factor of 0 to 10; a 0 still calls Damaged and shows 0.
        long damage = (long)(soldierInfoItem.TotalAtk * Random.Range(0,11) * Manager.instace.boss.Resistance_DamageRate(soldierInfoItem.soldier.race));
        Manager.instace.boss.Damaged(damage, soldierInfoItem, true);
        soldierInfoItem.ShowSkillResult(Manager.instace.skillDes[skillID].skillName, damage);
        JudgeRun = false;
        StartCoroutine(Judge());
    }

    bool CordialRun;
    IEnumerator Cordial()
    {
        int skillID = 64;
        if (Manager.instace.skillDes[skillID].openLv > soldierInfoItem.soldier.lv) yield break;
        if (CordialRun) yield break;
        CordialRun = true;
        int time = 60;
        yield return new WaitForSeconds(time);
        // Level times 10,000 over this unit's TotalAspd: level 5 at 0.5 gives 100,000 to every
        // unit for 10 s.
        long atkAdd = (long)(soldierInfoItem.soldier.lv * 10000 /soldierInfoItem.TotalAspd);
        List<SoldierInfoItem> tempSoldier = new List<SoldierInfoItem>();
        for (int i = 0; i < Manager.instace.soldierInfoItemList.Count; i++)
        {
            Manager.instace.soldierInfoItemList[i].SkillTempAtk += atkAdd;
            // The list of units is copied, so the undo takes the bonus back from the same units
            // even if the shared list changes.
            tempSoldier.Add(Manager.instace.soldierInfoItemList[i]);
        }
        int keepTime = 10;
        StartCoroutine(cordial(atkAdd, tempSoldier, keepTime));
        soldierInfoItem.ShowSkillResult(Manager.instace.skillDes[skillID].skillName);
    }

    IEnumerator cordial(long atkAdd, List<SoldierInfoItem> tempSoldier, int keepTime)
    {
        yield return new WaitForSeconds(keepTime);
        for (int i = 0; i < tempSoldier.Count; i++)
        {
            tempSoldier[i].SkillTempAtk -= atkAdd;
        }
        CordialRun = false;
        StartCoroutine(Cordial());
    }

    bool LovesPraiseRun;
    IEnumerator LovesPraise()
    {
        int skillID = 65;
        if (Manager.instace.skillDes[skillID].openLv > soldierInfoItem.soldier.lv) yield break;
        if (LovesPraiseRun) yield break;
        LovesPraiseRun = true;
        int time = 60;
        yield return new WaitForSeconds(time);
        // The base 0.2 rises by 0.1 per 10 levels above the unlock level, capped at 1. Twenty
        // levels above gives 0.4.
        float aspd = 0.2f + ((soldierInfoItem.soldier.lv - Manager.instace.skillDes[skillID].openLv) / 10 * 0.1f);
        if (aspd > 1) aspd = 1;
        List<SoldierInfoItem> tempSoldier = new List<SoldierInfoItem>();
        List<float> aspds = new List<float>();
        for (int i = 0; i < Manager.instace.soldierInfoItemList.Count; i++)
        {
            // Each unit gets no more than TotalAspd minus 0.2, and the amount it got is recorded
            // at the same position as the unit.
            float headroom = Manager.instace.soldierInfoItemList[i].TotalAspd - 0.2f;
            if (headroom >= aspd)
            {
                Manager.instace.soldierInfoItemList[i].SkillTempAspd += aspd;
                aspds.Add(aspd);
            }
            else
            {
                Manager.instace.soldierInfoItemList[i].SkillTempAspd += headroom;
                aspds.Add(headroom);
            }
            tempSoldier.Add(Manager.instace.soldierInfoItemList[i]);
        }
        int keepTime = 10;
        StartCoroutine(Loverspraise(aspds, tempSoldier, keepTime));
        soldierInfoItem.ShowSkillResult(Manager.instace.skillDes[skillID].skillName);
    }

    IEnumerator Loverspraise(List<float> aspds, List<SoldierInfoItem> tempSoldier, int keepTime)
    {
        yield return new WaitForSeconds(keepTime);
        for (int i = 0; i < tempSoldier.Count; i++)
        {
            // Each unit loses exactly what it got, matched by position in the two lists.
            tempSoldier[i].SkillTempAspd -= aspds[i];
        }
        LovesPraiseRun = false;
        StartCoroutine(LovesPraise());
    }

    void PowerAbsorb()
    {
        int skillID = 66;
        if (Manager.instace.skillDes[skillID].openLv > soldierInfoItem.soldier.lv) return;
        // NextLvAtkGain is added to this unit's SkillAtk on each attack-level up.
        long atk = soldierInfoItem.NextLvAtkGain;
        soldierInfoItem.SkillAtk += atk;
        soldierInfoItem.ShowSkillResult(Manager.instace.skillDes[skillID].skillName, atk);
    }

    void DevoutFollower()
    {
        int skillID = 67;
        if (Manager.instace.skillDes[skillID].openLv > soldierInfoItem.soldier.lv) return;
        if (Random.Range(0, 100) >= 50) return;
        long addAtk = 0;
        // The int overload returns 0 to 5, picking one of the six resources. Ten times its current
        // stock becomes a lasting SkillAtk gain, and the resource is not spent.
        switch (Random.Range(0, 6))
        {
            case 0: addAtk = Manager.instace.crystalPanel.Power * 10; break;
            case 1: addAtk = Manager.instace.crystalPanel.Spirit * 10; break;
            case 2: addAtk = Manager.instace.crystalPanel.Reality * 10; break;
            case 3: addAtk = Manager.instace.crystalPanel.Soul * 10; break;
            case 4: addAtk = Manager.instace.crystalPanel._Time * 10; break;
            case 5: addAtk = Manager.instace.crystalPanel.Space * 10; break;
        }
        soldierInfoItem.SkillAtk += addAtk;
        soldierInfoItem.ShowSkillResult(Manager.instace.skillDes[skillID].skillName, addAtk);
    }

    void Enraged()
    {
        int skillID = 68;
        if (Manager.instace.skillDes[skillID].openLv > soldierInfoItem.soldier.lv) return;
        int prob = 5;
        if (Random.Range(0, 100) >= prob) return;
        // TotalAtk times level, scaled by the race rate, on a 5% roll.
        long addAtk = (long)(soldierInfoItem.TotalAtk * soldierInfoItem.soldier.lv * Manager.instace.boss.Resistance_DamageRate(soldierInfoItem.soldier.race));
        // A negative product is replaced by LIM.longMax before it is dealt.
        if (addAtk > LIM.longMax || addAtk < 0) addAtk = LIM.longMax;
        Manager.instace.boss.Damaged(addAtk, soldierInfoItem, true);
        soldierInfoItem.ShowSkillResult(Manager.instace.skillDes[skillID].skillName, addAtk);
    }

    void MeteorShower()
    {
        int skillID = 69;
        if (Manager.instace.skillDes[skillID].openLv > soldierInfoItem.soldier.lv) return;
        // On every attack, Reality plus Space scaled by the race rate; neither is spent.
        long addAtk = (long)((Manager.instace.crystalPanel.Reality + Manager.instace.crystalPanel.Space) * Manager.instace.boss.Resistance_DamageRate(soldierInfoItem.soldier.race));
        Manager.instace.boss.Damaged(addAtk, soldierInfoItem, true);
        soldierInfoItem.ShowSkillResult(Manager.instace.skillDes[skillID].skillName, addAtk);
    }

    /// <summary>
    /// Counts attacks; every fifth call fires IceDown and resets the count.
    /// </summary>
    sbyte icedownCount;
    void IceDown()
    {
        int skillID = 70;
        if (Manager.instace.skillDes[skillID].openLv > soldierInfoItem.soldier.lv) return;
        icedownCount++;
        if (icedownCount < 5) return;
        icedownCount = 0;
        // Level times Soul times 1%, scaled by the race rate. Level 20 and Soul 5,000 give 1,000
        // at rate 1.
        long addAtk = (long)(soldierInfoItem.soldier.lv * Manager.instace.crystalPanel.Soul * 0.01f * Manager.instace.boss.Resistance_DamageRate(soldierInfoItem.soldier.race));
        Manager.instace.boss.Damaged(addAtk, soldierInfoItem, true);
        soldierInfoItem.ShowSkillResult(Manager.instace.skillDes[skillID].skillName, addAtk);
    }

    void Revolution()
    {
        int skillID = 71;
        if (Manager.instace.skillDes[skillID].openLv > soldierInfoItem.soldier.lv) return;
        float prob = 1;
        if (Random.Range(0, 100) >= prob) return;
        float damageRate = 0.01f;
        // 1% of the boss's current Hp is written straight to Hp, without resistance or Damaged;
        // gold and totalDamage are updated here.
        long addAtk = (long)(Manager.instace.boss.Hp * damageRate);
        Manager.instace.boss.Hp -= addAtk;
        Manager.instace.Gold += (long)(soldierInfoItem.GoldRate * addAtk);
        soldierInfoItem.totalDamage += addAtk;
        soldierInfoItem.ShowSkillResult(Manager.instace.skillDes[skillID].skillName, addAtk);
    }

    bool WriteAngleRun;
    IEnumerator WriteAngle()
    {
        int skillID = 72;
        if (Manager.instace.skillDes[skillID].openLv > soldierInfoItem.soldier.lv) yield break;
        if (WriteAngleRun) yield break;
        WriteAngleRun = true;
        int time = 100;
        yield return new WaitForSeconds(time);
        int prob = 10;
        // A failed 10% roll clears the flag and waits another 100 s.
        if (Random.Range(0, 100) >= prob)
        {
            WriteAngleRun = false;
            StartCoroutine(WriteAngle());
            yield break;
        }
        float resistance = 0.01f;
        for (sbyte i = 0; i < Manager.instace.boss.resistanceValue.Count; i++)
        {
            // Each resistance drops by 0.01 and stops at 0; a value of 0.005 becomes 0. Nothing
            // restores it.
            if (Manager.instace.boss.resistanceValue[i] >= resistance) Manager.instace.boss.resistanceValue[i] -= resistance;
            else Manager.instace.boss.resistanceValue[i] = 0;
        }
        soldierInfoItem.ShowSkillResult(Manager.instace.skillDes[skillID].skillName);
        WriteAngleRun = false;
        StartCoroutine(WriteAngle());
    }

    void PowerControl()
    {
        int skillID = 73;
        if (Manager.instace.skillDes[skillID].openLv > soldierInfoItem.soldier.lv) return;
        // Set while the 10 s attack buff is active; blocks a new trigger until
        // PrimaryGemscontroller clears it.
        if (primaryGemsController) return;
        int prob = 5;
        if (Random.Range(0, 100) >= prob) return;
        int space = 100;
        int power = 100;
        // Needs 100 Power and 100 Space and spends both only when it fires.
        if (Manager.instace.crystalPanel.Power < power || Manager.instace.crystalPanel.Space < space) return;
        long addAtk = (long)(soldierInfoItem.TotalAtk * 2 * Manager.instace.boss.Resistance_DamageRate(soldierInfoItem.soldier.race));
        Manager.instace.crystalPanel.Power -= power;
        Manager.instace.crystalPanel.Space -= space;
        Manager.instace.boss.Damaged(addAtk, soldierInfoItem, true);
        // Half of this unit's PanelAtk is given to every unit for 10 s; the copied list lets the
        // undo reach the same units.
        long atk = (long)(soldierInfoItem.PanelAtk * 0.5f);
        List<SoldierInfoItem> tempList = new List<SoldierInfoItem>();
        for (int i = 0; i < Manager.instace.soldierInfoItemList.Count; i++)
        {
                Manager.instace.soldierInfoItemList[i].SkillTempAtk += atk;
                tempList.Add(Manager.instace.soldierInfoItemList[i]);
        }
        float time = 10;
        StartCoroutine(PrimaryGemscontroller(time, tempList, atk));
        primaryGemsController = true;
        soldierInfoItem.ShowSkillResult(Manager.instace.skillDes[skillID].skillName);
    }

    bool primaryGemsController;
    IEnumerator PrimaryGemscontroller(float time, List<SoldierInfoItem> tempList, long addAtk)
    {
        yield return new WaitForSeconds(time);
        for (int i = 0; i < tempList.Count; i++)
        {
            tempList[i].SkillTempAtk -= addAtk;
        }
        primaryGemsController = false;
    }

    bool RescueRun;
    IEnumerator Rescue()
    {
        int skillID = 74;
        if (Manager.instace.skillDes[skillID].openLv > soldierInfoItem.soldier.lv) yield break;
        if (RescueRun) yield break;
        RescueRun = true;
        float time = 120;
        yield return new WaitForSeconds(time);
        // The first unit in the shared list, whichever it is, gains Space plus Spirit every 120 s.
        long addAtk = Manager.instace.crystalPanel.Space + Manager.instace.crystalPanel.Spirit;
        Manager.instace.soldierInfoItemList[0].SkillAtk += addAtk;
        soldierInfoItem.ShowSkillResult(Manager.instace.skillDes[skillID].skillName, addAtk);
        RescueRun = false;
        StartCoroutine(Rescue());
    }

    bool spiritMotivate;
    void SpiritMotivate()
    {
        int skillID = 75;
        if (Manager.instace.skillDes[skillID].openLv > soldierInfoItem.soldier.lv) return;
        // Blocks a new trigger until IntermediateGemscontroller ends the 10 s aspd buff.
        if (spiritMotivate) return;
        int prob = 10;
        if (Random.Range(0, 100) >= prob) return;
        int space = 100;
        int spirit = 100;
        // Needs 100 Space and 100 Spirit and spends both only when it fires.
        if (Manager.instace.crystalPanel.Space < space || Manager.instace.crystalPanel.Spirit < spirit) return;
        spiritMotivate = true;
        long addAtk = (long)(soldierInfoItem.TotalAtk * 8 * Manager.instace.boss.Resistance_DamageRate(soldierInfoItem.soldier.race));
        Manager.instace.crystalPanel.Spirit -= spirit;
        Manager.instace.crystalPanel.Space -= space;
        Manager.instace.boss.Damaged(addAtk, soldierInfoItem, true);
        float tempAspd = 0.5f;
        List<SoldierInfoItem> tempList = new List<SoldierInfoItem>();
        List<float> Aspds = new List<float>();

        for (int i = 0; i < Manager.instace.soldierInfoItemList.Count; i++)
        {
            // Each unit gets up to 0.5, limited to TotalAspd minus 0.2; the amount is recorded for
            // the undo.
            float headroom = Manager.instace.soldierInfoItemList[i].TotalAspd - 0.2f;
            if (headroom >= tempAspd)
            {
                Manager.instace.soldierInfoItemList[i].SkillTempAspd += tempAspd;
                Aspds.Add(tempAspd);
            }
            else
            {
                Manager.instace.soldierInfoItemList[i].SkillTempAspd += headroom;
                Aspds.Add(headroom);
            }
            tempList.Add(Manager.instace.soldierInfoItemList[i]);
        }
        float time = 10;
        StartCoroutine(IntermediateGemscontroller(time, tempList, Aspds));
        soldierInfoItem.ShowSkillResult(Manager.instace.skillDes[skillID].skillName);
    }

    IEnumerator IntermediateGemscontroller(float keepTime, List<SoldierInfoItem> tempList, List<float> aspds)
    {
        yield return new WaitForSeconds(keepTime);
        for (int i = 0; i < tempList.Count; i++)
        {
                tempList[i].SkillTempAspd -= aspds[i];
        }
        spiritMotivate = false;
    }

    void SpeechAndWrite()
    {
        int skillID = 76;
        for (int i = 0; i < Manager.instace.soldierInfoItemList.Count; i++)
        {
            // Needs any unit of a race after Robot that holds skill 76 at its unlock level. This
            // unit then gains the current Reality once, however many such units exist.
            if (Manager.instace.soldierInfoItemList[i].soldier.race > Race.Robot && Manager.instace.soldierInfoItemList[i].skillIDList.Contains(skillID) && Manager.instace.soldierInfoItemList[i].soldier.lv >= Manager.instace.skillDes[skillID].openLv)
            {
                soldierInfoItem.SkillAtk += Manager.instace.crystalPanel.Reality;
                break;
            }
        }
    }

    bool realityBefall;
    void RealityBefall()
    {
        int skillID = 77;
        if (Manager.instace.skillDes[skillID].openLv > soldierInfoItem.soldier.lv) return;
        if (realityBefall) return;
        int prob = 10;
        if (Random.Range(0, 100) >= prob) return;
        int space = 100;
        int reality = 100;
        // Needs 100 Reality and 100 Space and spends both only when it fires.
        if (Manager.instace.crystalPanel.Reality < reality || Manager.instace.crystalPanel.Space < space) return;
        long addAtk = (long)(soldierInfoItem.TotalAtk * 10 * Manager.instace.boss.Resistance_DamageRate(soldierInfoItem.soldier.race));
        Manager.instace.crystalPanel.Reality -= reality;
        Manager.instace.crystalPanel.Space -= space;
        Manager.instace.boss.Damaged(addAtk, soldierInfoItem, true);
        float tempCrit = 20;
        List<SoldierInfoItem> tempList = new List<SoldierInfoItem>();

        for (int i = 0; i < Manager.instace.soldierInfoItemList.Count; i++)
        {
            // Only units under 100 total crit get the 20 and are put on the undo list.
            if (Manager.instace.soldierInfoItemList[i].TotalCritProb < 100)
            {
                Manager.instace.soldierInfoItemList[i].SkillTempCritProb += tempCrit;
                tempList.Add(Manager.instace.soldierInfoItemList[i]);
            }
        }
        float time = 10;
        StartCoroutine(Seniogems(time, tempList, tempCrit));
        realityBefall = true;
        soldierInfoItem.ShowSkillResult(Manager.instace.skillDes[skillID].skillName);
    }

    IEnumerator Seniogems(float time, List<SoldierInfoItem> tempList, float crit)
    {
        yield return new WaitForSeconds(time);
        for (int i = 0; i < tempList.Count; i++)
        {
            tempList[i].SkillTempCritProb -= crit;
        }
        realityBefall = false;
    }

    bool DestroyDayRun;
    IEnumerator DestroyDay()
    {
        int skillID = 78;
        if (Manager.instace.skillDes[skillID].openLv > soldierInfoItem.soldier.lv) yield break;
        if (DestroyDayRun) yield break;
        DestroyDayRun = true;
        int time = 150;
        yield return new WaitForSeconds(time);
        // Every 150 s, 1% of this unit's PanelAtk is added for good to every unit, itself
        // included.
        long atkAdd = (long)(soldierInfoItem.PanelAtk * 0.01f);
        for (int i = 0; i < Manager.instace.soldierInfoItemList.Count; i++)
        {
            Manager.instace.soldierInfoItemList[i].SkillAtk += atkAdd; 
        }
        soldierInfoItem.ShowSkillResult(Manager.instace.skillDes[skillID].skillName);
        DestroyDayRun = false;
        StartCoroutine(DestroyDay());
    }

    bool AlmightyOmniscientRun;
    IEnumerator AlmightyOmniscient()
    {
        int skillID = 79;
        if (Manager.instace.skillDes[skillID].openLv > soldierInfoItem.soldier.lv) yield break;
        if (AlmightyOmniscientRun) yield break;
        AlmightyOmniscientRun = true;
        float time = 120;
        yield return new WaitForSeconds(time);
        int prob = 5;
        // A failed 5% roll clears the flag and waits another 120 s.
        if (Random.Range(0, 100) >= prob)
        {
            AlmightyOmniscientRun = false;
            StartCoroutine(AlmightyOmniscient());
            yield break;
        }
        // The int overload gives 1 to 5 gems.
        int gem = Random.Range(1, 6);
        Manager.instace.Gem += gem;
        soldierInfoItem.ShowSkillResult(Manager.instace.skillDes[skillID].skillName, gem);
        AlmightyOmniscientRun = false;
        StartCoroutine(AlmightyOmniscient());
    }
    #endregion
}
