/*
 * Models one soldier's card. It works out attack, attack interval and crit chance from base
 * values, levels and PlayerPrefs entries keyed by soldier id, shows them in the card's own texts,
 * and attacks the boss on a timer. SetSoldierInfo has to run first: it finds the child widgets,
 * creates the Soldier and the skill components, seeds PlayerPrefs on first open and precomputes
 * the attack curve, and Start and Update rely on what it builds. Stats come in three layers:
 * persistent values in PlayerPrefs, temporary skill and buff gains kept in fields, and totals that
 * sum them. Each setter and display refresh also mirrors its text to the SoldierPanel when that
 * panel is active and showing this item.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class SoldierInfoItem : MonoBehaviour
{
	/// <summary>
	/// Tuning for this soldier (base attack and interval, decay factors, gold rate, race). It is
	/// stored only on the first SetSoldierInfo call, so the attack curve and interval decays keep
	/// those first values even if later calls pass a different one.
	/// </summary>
	public Manager.BaseValue_soldier baseValue;

    /// <summary>
    /// Detail panel that receives mirrored text updates; the refresh methods only forward when it
    /// is non-null, active and its soldierInfoItem is this card.
    /// </summary>
    public SoldierPanel soldierPanel;

    private GameObject[] stars = new GameObject[5];

    /// <summary>
    /// Levels at which each of the five stars lights. The array length also fixes how many star
    /// reward slots are seeded and read in PlayerPrefs.
    /// </summary>
    private int[] starLightLv = new int[]
	{
		30,
		60,
		90,
		120,
		150
	};

    private Button btn;

    public Image soldierImage;

    public Image raceLogo;

    private Text nameText;

    private Text lvText;

    private Text atkText;

    private Text aspdText;

    private Text skill_0_text;

    private Text skill_1_text;

    private Text skillresultText;

    private Text gainAtkText;

    private Text gainAspdText;

    private Text sliderText;
	
    private Text critText;

    private Text goldRateText;

    private Slider slider;

    public Soldier soldier;

    /// <summary>
    /// Skill ids for this soldier: id*2 and id*2+1, plus a third id when an opened skill is saved.
    /// Filled once, on the first SetSoldierInfo call.
    /// </summary>
    public List<int> skillIDList = new List<int>();

    public Skill_0 skill_0;

    public Skill_1 skill_1;

    public AllSkill allSkill;

    public long totalDamage;

    /// <summary>
    /// The temporary crit, attack and interval gains below live only in these fields, unlike
    /// CritProb, SkillAtk and SkillAspd, which are read from and written to PlayerPrefs on every
    /// access.
    /// </summary>
    private float skillTempCritProb;

    private long skillTempAtk;

    private long buffAtk;

    private float skillTempAspd;

    private float buffAspd;

    /// <summary>
    /// Slopes of the attack curve per level; Setabcd fills them from baseValue.
    /// </summary>
    private float a0;

    private float a1;

    private float a2;

    /// <summary>
    /// Intercepts of the attack curve; index k serves the k-th 30-level cycle (levels 1-30, 31-60,
    /// and so on).
    /// </summary>
    private float[] b0 = new float[5];

    private float[] b1 = new float[5];

    private float[] b2 = new float[5];

    private float c0;

    private float c1;

    private float c2;

    /// <summary>
    /// Seconds since the last automatic attack; Update compares it against TotalAspd.
    /// </summary>
    private float timer;

    public float DPS
    {
        // Uses PanelAtk and the base interval Aspd, so temporary skill and buff gains and critical
        // hits are left out. The result is scaled by the boss's damage rate for this soldier's
        // race.
        get
        {
            // add x% -> (PanelAtk + (x% PanelAtk)) / atkspd * damageRate
            return (PanelAtk + GiftAtkPercent * PanelAtk) / Aspd * Manager.instace.boss.Resistance_DamageRate(soldier.race);
        }
    }

    public float SkillTempCritProb
    {
        get
        {
            return skillTempCritProb;
        }
        set
        {
            // The setter only stores the value and refreshes the crit text; nothing here caps it,
            // so TotalCritProb can go above 100.
            skillTempCritProb = value;

            UpdateShowCritProb();
        }
    }

    public float CritProb
    {
        get
        {
            return PlayerPrefs.GetFloat("soldier_" + soldier.id + "_critProb");
        }
        set
        {
            // Only the persisted part is capped at 100. Example: setting 120 stores 100.
            if (value > 100)
            {
                value = 100;
            }

            PlayerPrefs.SetFloat("soldier_" + soldier.id + "_critProb", value);

            UpdateShowCritProb();
        }
    }

    public float TotalCritProb
    {
        get
        {
            // Above 100 this still reports the raw sum. The display then shows 100%, and Attacking
            // treats anything of 100 or more as a certain crit.
            return SkillTempCritProb + CritProb;
        }
    }

    public long SkillTempAtk
    {
        get
        {
            return skillTempAtk;
        }
        set
        {
            skillTempAtk = value;

            UpdateShowGainAtk();
        }
    }

    public long BuffAtk
    {
        get
        {
            return buffAtk;
        }
        set
        {
            buffAtk = value;

            UpdateShowGainAtk();
        }
    }

    public long SkillAtk
    {
        get
        {
            // Stored as a string so the full long range survives, since PlayerPrefs has no long
            // type. The key is seeded to "0" on first open in SetSoldierInfo.
            return long.Parse(PlayerPrefs.GetString("soldier_" + soldier.id + "_atk"));
        }
        set
        {
            // Negative values are raised to the cap as well, so a long sum that wrapped past its
            // maximum lands on LIM.longMax instead of turning negative.
            if (value < 0 || value > LIM.longMax)
            {
                // 上限
                value = LIM.longMax;
            }

            PlayerPrefs.SetString("soldier_" + soldier.id + "_atk", value.ToString());

            UpdateShowAtk();
        }
    }

    public long Atk
    {
        // Piecewise-linear in atkLv. The slope cycles a0, a1, a2 every 10 levels and the
        // intercepts from Setabcd make the pieces meet at each boundary. Levels above 140 stay on
        // the last a2 piece. With a0=10, a1=5, a2=2.5: level 10 gives 100, level 11 gives
        // 5*11+50=105, level 21 gives 2.5*21+100=152.
        get
        {
            if (soldier.atkLv <= 10)
            {
                return (long)(a0 * soldier.atkLv + b0[0]);
            }
            else if (soldier.atkLv > 10 && soldier.atkLv <= 20)
            {
                return (long)(a1 * soldier.atkLv + b1[0]);
            }
            else if (soldier.atkLv > 20 && soldier.atkLv <= 30)
            {
                return (long)(a2 * soldier.atkLv + b2[0]);
            }
            else if (soldier.atkLv > 30 && soldier.atkLv <= 40)
            {
                return (long)(a0 * soldier.atkLv + b0[1]);
            }
            else if (soldier.atkLv > 40 && soldier.atkLv <= 50)
            {
                return (long)(a1 * soldier.atkLv + b1[1]);
            }
            else if (soldier.atkLv > 50 && soldier.atkLv <= 60)
            {
                return (long)(a2 * soldier.atkLv + b2[1]);
            }
            else if (soldier.atkLv > 60 && soldier.atkLv <= 70)
            {
                return (long)(a0 * soldier.atkLv + b0[2]);
            }
            else if (soldier.atkLv > 70 && soldier.atkLv <= 80)
            {
                return (long)(a1 * soldier.atkLv + b1[2]);
            }
            else if (soldier.atkLv > 80 && soldier.atkLv <= 90)
            {
                return (long)(a2 * soldier.atkLv + b2[2]);
            }
            else if (soldier.atkLv > 90 && soldier.atkLv <= 100)
            {
                return (long)(a0 * soldier.atkLv + b0[3]);
            }
            else if (soldier.atkLv > 100 && soldier.atkLv <= 110)
            {
                return (long)(a1 * soldier.atkLv + b1[3]);
            }
            else if (soldier.atkLv > 110 && soldier.atkLv <= 120)
            {
                return (long)(a2 * soldier.atkLv + b2[3]);
            }
            else if (soldier.atkLv > 120 && soldier.atkLv <= 130)
            {
                return (long)(a0 * soldier.atkLv + b0[4]);
            }
            else if (soldier.atkLv > 130 && soldier.atkLv <= 140)
            {
                return (long)(a1 * soldier.atkLv + b1[4]);
            }
            else
            {
                return (long)(a2 * soldier.atkLv + b2[4]);
            }
        }
    }

    private long NextLvAtk
    {
        // Same curve as Atk evaluated at atkLv+1, so the two must be edited together or
        // NextLvAtkGain goes wrong.
        get
        {
            if (soldier.atkLv + 1 <= 10)
            {
                return (long)(a0 * (soldier.atkLv + 1) + b0[0]);
            }
            else if (soldier.atkLv + 1 > 10 && soldier.atkLv + 1 <= 20)
            {
                return (long)(a1 * (soldier.atkLv + 1) + b1[0]);
            }
            else if (soldier.atkLv + 1 > 20 && soldier.atkLv + 1 <= 30)
            {
                return (long)(a2 * (soldier.atkLv + 1) + b2[0]);
            }
            else if (soldier.atkLv + 1 > 30 && soldier.atkLv + 1 <= 40)
            {
                return (long)(a0 * (soldier.atkLv + 1) + b0[1]);
            }
            else if (soldier.atkLv + 1 > 40 && soldier.atkLv + 1 <= 50)
            {
                return (long)(a1 * (soldier.atkLv + 1) + b1[1]);
            }
            else if (soldier.atkLv + 1 > 50 && soldier.atkLv + 1 <= 60)
            {
                return (long)(a2 * (soldier.atkLv + 1) + b2[1]);
            }
            else if (soldier.atkLv + 1 > 60 && soldier.atkLv + 1 <= 70)
            {
                return (long)(a0 * (soldier.atkLv + 1) + b0[2]);
            }
            else if (soldier.atkLv + 1 > 70 && soldier.atkLv + 1 <= 80)
            {
                return (long)(a1 * (soldier.atkLv + 1) + b1[2]);
            }
            else if (soldier.atkLv + 1 > 80 && soldier.atkLv + 1 <= 90)
            {
                return (long)(a2 * (soldier.atkLv + 1) + b2[2]);
            }
            else if (soldier.atkLv + 1 > 90 && soldier.atkLv + 1 <= 100)
            {
                return (long)(a0 * (soldier.atkLv + 1) + b0[3]);
            }
            else if (soldier.atkLv + 1 > 100 && soldier.atkLv + 1 <= 110)
            {
                return (long)(a1 * (soldier.atkLv + 1) + b1[3]);
            }
            else if (soldier.atkLv + 1 > 110 && soldier.atkLv + 1 <= 120)
            {
                return (long)(a2 * (soldier.atkLv + 1) + b2[3]);
            }
            else if (soldier.atkLv + 1 > 120 && soldier.atkLv + 1 <= 130)
            {
                return (long)(a0 * (soldier.atkLv + 1) + b0[4]);
            }
            else if (soldier.atkLv + 1 > 130 && soldier.atkLv + 1 <= 140)
            {
                return (long)(a1 * (soldier.atkLv + 1) + b1[4]);
            }
            else
            {
                return (long)(a2 * (soldier.atkLv + 1) + b2[4]);
            }
        }
    }

    public long NextLvAtkGain
    {
        get
        {
            // Attack the next atk level would add. Example with the numbers above at level 10:
            // 105-100=5.
            return (NextLvAtk - Atk);
        }
    }

    private long StarAtk
    {
        get
        {
            // Sums the five star attack rewards. The keys must already exist, because they are
            // seeded in SetSoldierInfo and long.Parse needs a number.
            long star1 = long.Parse(PlayerPrefs.GetString("soldier_" + soldier.id + "_starAtk_" + 0));
            long star2 = long.Parse(PlayerPrefs.GetString("soldier_" + soldier.id + "_starAtk_" + 1));
            long star3 = long.Parse(PlayerPrefs.GetString("soldier_" + soldier.id + "_starAtk_" + 2));
            long star4 = long.Parse(PlayerPrefs.GetString("soldier_" + soldier.id + "_starAtk_" + 3));
            long star5 = long.Parse(PlayerPrefs.GetString("soldier_" + soldier.id + "_starAtk_" + 4));

            // -1 marks a star whose reward has not been chosen yet, so it counts as 0 here.
            if (star1 < 0)
            {
                star1 = 0;
            }
            if (star2 < 0)
            {
                star2 = 0;
            }
            if (star3 < 0)
            {
                star3 = 0;
            }
            if (star4 < 0)
            {
                star4 = 0;
            }
            if (star5 < 0)
            {
                star5 = 0;
            }

            return star1 + star2 + star3 + star4 + star5;
        }
    }

    public long PanelAtk
    {
        get
        {
            // panelAtk=(atk+starAtk+skillAtk)*(1+giftPercent)
            return (long)((Atk + StarAtk + SkillAtk) * (GiftAtkPercent + 1));
        }
    }

    public float GiftAtkPercent
    {
        get
        {
            // Shared by every soldier of the same race, keyed by the race's int value.
            return PlayerPrefs.GetFloat("giftAtkPercent_" + (int)soldier.race);
        }
    }

    private long GainAtk
    {
        get
        {
            // Temporary gains that TotalAtk adds on top of PanelAtk; they are not saved.
            return (SkillTempAtk + BuffAtk);
        }
    }

    public long TotalAtk
    {
        get
        {
            // 禮物給atk，這邊不用加
            return PanelAtk + GainAtk;
        }
    }

    public float SkillTempAspd
    {
        get
        {
            return skillTempAspd;
        }
        // After storing, if the total interval has hit its 0.2 floor, the stored gain is trimmed
        // to Aspd - 0.2. Example: Aspd 1.0 and a gain of 1.5 clamps TotalAspd to 0.2, so 0.8 is
        // kept instead of 1.5.
        set
        {
            skillTempAspd = value;

            if (TotalAspd == 0.2f)
            {
                skillTempAspd = Aspd - 0.2f;
            }

            UpdateShowGainAspd();
        }
    }

    public float BuffAspd
    {
        get
        {
            return buffAspd;
        }
        set
        {
            buffAspd = value;

            UpdateShowGainAspd();
        }
    }

    public float SkillAspd
    {
        get
        {
            // Persisted interval reduction from skills; an unset key reads as 0.
            return PlayerPrefs.GetFloat("soldier_" + soldier.id + "_aspd");
        }
        set
        {
            PlayerPrefs.SetFloat("soldier_" + soldier.id + "_aspd", value);

            UpdateShowAspd();
        }
    }

    public float Aspd
    {
        // Attack interval in seconds, where lower means faster. Starting from the base interval
        // minus skill, star and gift reductions, each aspd level above 1 subtracts a decay that
        // cycles decay_0, decay_1, decay_2 in 10-level bands, and the first band has only 9 steps.
        // Each branch adds the full earlier bands as constants. Example: base 2.0, decays
        // 0.01/0.02/0.03, level 25 gives 2.0-0.03*5-0.02*10-0.01*9 = 1.56.
        get
        {
            float output = soldier.aspd - SkillAspd - StarAspd - GiftAspd;
            // 10 / 10 / 10 / 10 / 10 / 10 / 10
            if (soldier.aspdLv <= 10)
            {
                output = output - baseValue.aspdDecay_0 * (soldier.aspdLv - 1);
            }
            else if (soldier.aspdLv > 10 && soldier.aspdLv <= 20)
            {
                output = output - baseValue.aspdDecay_1 * (soldier.aspdLv - 10) - baseValue.aspdDecay_0 * 9;
            }
            else if (soldier.aspdLv > 20 && soldier.aspdLv <= 30)
            {
                output = output - baseValue.aspdDecay_2 * (soldier.aspdLv - 20) - baseValue.aspdDecay_1 * 10 - baseValue.aspdDecay_0 * 9;
            }
            else if (soldier.aspdLv > 30 && soldier.aspdLv <= 40)
            {
                output = output - baseValue.aspdDecay_0 * (soldier.aspdLv - 30) - baseValue.aspdDecay_2 * 10 - baseValue.aspdDecay_1 * 10 - baseValue.aspdDecay_0 * 9;
            }
            else if (soldier.aspdLv > 40 && soldier.aspdLv <= 50)
            {
                output = output - baseValue.aspdDecay_1 * (soldier.aspdLv - 40) - baseValue.aspdDecay_2 * 10 - baseValue.aspdDecay_1 * 10 - baseValue.aspdDecay_0 * 19;
            }
            else if (soldier.aspdLv > 50 && soldier.aspdLv <= 60)
            {
                output = output - baseValue.aspdDecay_2 * (soldier.aspdLv - 50) - baseValue.aspdDecay_2 * 10 - baseValue.aspdDecay_1 * 20 - baseValue.aspdDecay_0 * 19;
            }
            else if (soldier.aspdLv > 60 && soldier.aspdLv <= 70)
            {
                output = output - baseValue.aspdDecay_0 * (soldier.aspdLv - 60) - baseValue.aspdDecay_2 * 20 - baseValue.aspdDecay_1 * 20 - baseValue.aspdDecay_0 * 19;
            }
            else if (soldier.aspdLv > 70 && soldier.aspdLv <= 80)
            {
                output = output - baseValue.aspdDecay_1 * (soldier.aspdLv - 70) - baseValue.aspdDecay_2 * 20 - baseValue.aspdDecay_1 * 20 - baseValue.aspdDecay_0 * 29;
            }
            else if (soldier.aspdLv > 80 && soldier.aspdLv <= 90)
            {
                output = output - baseValue.aspdDecay_2 * (soldier.aspdLv - 80) - baseValue.aspdDecay_2 * 20 - baseValue.aspdDecay_1 * 30 - baseValue.aspdDecay_0 * 29;
            }
            else if (soldier.aspdLv > 90 && soldier.aspdLv <= 100)
            {
                output = output - baseValue.aspdDecay_0 * (soldier.aspdLv - 90) - baseValue.aspdDecay_2 * 30 - baseValue.aspdDecay_1 * 30 - baseValue.aspdDecay_0 * 29;
            }
            else if (soldier.aspdLv > 100 && soldier.aspdLv <= 110)
            {
                output = output - baseValue.aspdDecay_1 * (soldier.aspdLv - 100) - baseValue.aspdDecay_2 * 30 - baseValue.aspdDecay_1 * 30 - baseValue.aspdDecay_0 * 39;
            }
            else if (soldier.aspdLv > 110 && soldier.aspdLv <= 120)
            {
                output = output - baseValue.aspdDecay_2 * (soldier.aspdLv - 110) - baseValue.aspdDecay_2 * 30 - baseValue.aspdDecay_1 * 40 - baseValue.aspdDecay_0 * 39;
            }
            else if (soldier.aspdLv > 120 && soldier.aspdLv <= 130)
            {
                output = output - baseValue.aspdDecay_0 * (soldier.aspdLv - 120) - baseValue.aspdDecay_2 * 40 - baseValue.aspdDecay_1 * 40 - baseValue.aspdDecay_0 * 39;
            }
            else if (soldier.aspdLv > 130 && soldier.aspdLv <= 140)
            {
                output = output - baseValue.aspdDecay_1 * (soldier.aspdLv - 130) - baseValue.aspdDecay_2 * 40 - baseValue.aspdDecay_1 * 40 - baseValue.aspdDecay_0 * 49;
            }
            else
            {
                output = output - baseValue.aspdDecay_2 * (soldier.aspdLv - 140) - baseValue.aspdDecay_2 * 40 - baseValue.aspdDecay_1 * 50 - baseValue.aspdDecay_0 * 49;
            }

            // The 0.2-second floor caps the interval however high the level or the reductions go,
            // and every other speed calculation here keeps to it.
            if (output < 0.2f)
            {
                // 最低0.2
                output = 0.2f;
            }

            return output;
        }
    }

    public float NextLvAspdGain
    {
        get
        {
            // Picks the decay of the band that contains aspdLv+1, using the same band pattern as
            // Aspd.
            float decay = 0;

            if (soldier.aspdLv + 1 <= 10 || (soldier.aspdLv + 1 > 30 && soldier.aspdLv + 1 <= 40) || (soldier.aspdLv + 1 > 60 && soldier.aspdLv + 1 <= 70) || (soldier.aspdLv + 1 > 90 && soldier.aspdLv + 1 <= 100) || (soldier.aspdLv + 1 > 120 && soldier.aspdLv + 1 <= 130))
            {
                decay = baseValue.aspdDecay_0;
            }
            else if ((soldier.aspdLv + 1 > 10 && soldier.aspdLv + 1 <= 20) || (soldier.aspdLv + 1 > 40 && soldier.aspdLv + 1 <= 50) || (soldier.aspdLv + 1 > 70 && soldier.aspdLv + 1 <= 80) || (soldier.aspdLv + 1 > 100 && soldier.aspdLv + 1 <= 110) || (soldier.aspdLv + 1 > 130 && soldier.aspdLv + 1 <= 140))
            {
                decay = baseValue.aspdDecay_1;
            }
            else
            {
                decay = baseValue.aspdDecay_2;
            }

            // Near the floor it returns only the room left. Example: Aspd 0.21 and decay 0.03
            // gives 0.01, and the result never goes negative because Aspd is at least 0.2.
            if (Aspd - decay < 0.2f)
            {
                // 最低0.2
                return (Aspd - 0.2f);
            }

            return decay;
        }
    }

    public float StarAspd
    {
        get
        {
            // The five star interval rewards; -1 from first-open seeding means not chosen and
            // counts as 0.
            float star1 = PlayerPrefs.GetFloat("soldier_" + soldier.id + "_starAspd_" + 0);
            float star2 = PlayerPrefs.GetFloat("soldier_" + soldier.id + "_starAspd_" + 1);
            float star3 = PlayerPrefs.GetFloat("soldier_" + soldier.id + "_starAspd_" + 2);
            float star4 = PlayerPrefs.GetFloat("soldier_" + soldier.id + "_starAspd_" + 3);
            float star5 = PlayerPrefs.GetFloat("soldier_" + soldier.id + "_starAspd_" + 4);

            if (star1 < 0)
                star1 = 0;
            if (star2 < 0)
                star2 = 0;
            if (star3 < 0)
                star3 = 0;
            if (star4 < 0)
                star4 = 0;
            if (star5 < 0)
                star5 = 0;

            return star1 + star2 + star3 + star4 + star5;
        }
    }

    private float GiftAspd
    {
        get
        {
            return PlayerPrefs.GetFloat("giftAspd_" + (int)soldier.race);
        }
    }

    private float GainAspd
    {
        get
        {
            return (SkillTempAspd + BuffAspd);
        }
    }

    public float TotalAspd
    {
        get
        {
            // Temporary gains shorten the interval further but can never take it below 0.2; Update
            // fires attacks on this value.
            float aspd = Aspd - GainAspd;
            if (aspd < 0.2f)
            {
                aspd = 0.2f;
            }

            return aspd;
        }
    }

    public float GoldRate
    {
        get
        {
            // The race-independent gift gold rate is added to the soldier's own rate.
            return soldier.goldRate + PlayerPrefs.GetFloat("giftGoldRate");
        }
        // The setter stores nothing: it only renders the given rate as a percent (0.05 shows as
        // 5%) and forwards the text to the panel. That is why SetSoldierInfo writes GoldRate =
        // GoldRate.
        set
        {
            goldRateText.text = Manager.instace.baseLanguage[115] + (value * 100) + "%";

            if (soldierPanel != null)
            {
                if (soldierPanel.soldierInfoItem == this)
                {
                    soldierPanel.UpdateGoldRate(goldRateText.text);
                }
            }
        }
    }

    /// <summary>
    /// Builds the attack curve: a0 is the base attack and a1, a2 are scaled by the decay factors.
    /// Each intercept is chosen so the new piece equals the previous one at the boundary level.
    /// Example: a0=10, a1=5, a2=2.5 give b1[0]=100-50=50 and b2[0]=150-50=100.
    /// </summary>
    private void Setabcd()
    {
        a0 = baseValue.baseAtk; // 底 atk
        a1 = a0 * baseValue.atkDecay_1;
        a2 = a0 * baseValue.atkDecay_2; // atk 衰退

        b0[0] = 0;

        // y=a0x+b0
        // y=a1x+b1
        // (a0x+b0)10 = (a1x+b1)10
        // a0x10+b0 = a1x10+b1

        // b1 = a0x10+b0 - (a1x10)
        b1[0] = (a0 * 10 + b0[0]) - (a1 * 10);

        // (a1x+b1)20 = (a2x+b2)20
        // a1x20+b1 = a2x20+b2
        // b2 = a1x20+b1 - (a2x20)
        b2[0] = (a1 * 20 + b1[0]) - (a2 * 20);

        // a2x30+b2 = a0x30+b0
        // b0 = (a2x30+b2) - a0x30
        b0[1] = (a2 * 30 + b2[0]) - (a0 * 30);
        // (a1x+b1)40 = (a0x+b0)40
        // b1 = a0x40+b0 - (a1x40)
        b1[1] = (a0 * 40 + b0[1]) - (a1 * 40);
        // (a2x+b2)50 = (a1x+b1)50
        // b2 = a1x50+b1 - (a2x50)
        b2[1] = (a1 * 50 + b1[1]) - (a2 * 50);

        // The same continuity rule repeats for each later 30-level cycle at the boundaries
        // 60/70/80, 90/100/110 and 120/130/140.
        b0[2] = (a2 * 60 + b2[1]) - (a0 * 60);
        b1[2] = (a0 * 70 + b0[2]) - (a1 * 70);
        b2[2] = (a1 * 80 + b1[2]) - (a2 * 80);

        b0[3] = (a2 * 90 + b2[2]) - (a0 * 90);
        b1[3] = (a0 * 100 + b0[3]) - (a1 * 100);
        b2[3] = (a1 * 110 + b1[3]) - (a2 * 110);

        b0[4] = (a2 * 120 + b2[3]) - (a0 * 120);
        b1[4] = (a0 * 130 + b0[4]) - (a1 * 130);
        b2[4] = (a1 * 140 + b1[4]) - (a2 * 140);
    }

    public void SetSoldierInfo(Sprite sprite, int id, Manager.BaseValue_soldier baseValue_Soldier, string soldierName)
    {
        // One-time setup, keyed on btn still being null. Later calls skip it and only refresh the
        // soldier fields, sprite, skill texts and display.
        if (btn == null)
        {
            baseValue = baseValue_Soldier;

            btn = GetComponent<Button>();

            btn.onClick.AddListener(OnBtnClick);

            // These lookups require the prefab to have children with exactly these names and
            // paths; a missing one fails with a null reference here.
            soldierImage = transform.Find("soldier").GetComponent<Image>();
            raceLogo = transform.Find("raceLogo").GetComponent<Image>();

            nameText = transform.Find("name").GetComponent<Text>();
            lvText = transform.Find("lv").GetComponent<Text>();
            atkText = transform.Find("atk").GetComponent<Text>();
            aspdText = transform.Find("aspd").GetComponent<Text>();

            gainAtkText = transform.Find("gainAtkText").GetComponent<Text>();
            gainAspdText = transform.Find("gainAspdText").GetComponent<Text>();

            skillresultText = transform.Find("skillresultText").GetComponent<Text>();

            skillresultText.enabled = false;

            slider = transform.Find("slider").GetComponent<Slider>();
            stars[0] = transform.Find("star_0/Image").gameObject;
            stars[1] = transform.Find("star_1/Image").gameObject;
            stars[2] = transform.Find("star_2/Image").gameObject;
            stars[3] = transform.Find("star_3/Image").gameObject;
            stars[4] = transform.Find("star_4/Image").gameObject;

            sliderText = slider.transform.Find("Text").GetComponent<Text>();

            critText = transform.Find("CritText").GetComponent<Text>();

            goldRateText = transform.Find("goldRateText").GetComponent<Text>();

            soldier = new Soldier();

            // The skill components are added to this same GameObject. Start calls
            // allSkill.InitCall, so this setup must run before the first Start.
            skill_0 = gameObject.AddComponent<Skill_0>();
            skill_1 = gameObject.AddComponent<Skill_1>();

            // Example: soldier id 3 gets skills 6 and 7.
            skillIDList.Add(id * 2);
            skillIDList.Add(id * 2 + 1);

            if (PlayerPrefs.HasKey("soldier_" + id + "_openSkill"))
            {
                skillIDList.Add(PlayerPrefs.GetInt("soldier_" + id + "_openSkill"));
            }

            allSkill = gameObject.AddComponent<AllSkill>();

            Setabcd();
        }

        soldier.name = soldierName;
        soldier.id = id;
        soldierImage.sprite = sprite;
        soldierImage.SetNativeSize();
        soldier.race = baseValue_Soldier.race;
        soldier.atk = baseValue_Soldier.baseAtk;
        soldier.aspd = baseValue_Soldier.baseAspd;
        soldier.aspdLv = PlayerPrefs.GetInt("soldier_" + id + "_aspdLv");
        soldier.goldRate = baseValue_Soldier.goldRate;
        // Races numbered 6 and above all share logo slot 6.
        if ((int)soldier.race < 6)
		{
			raceLogo.sprite = Manager.instace.raceLogo[(int)soldier.race];
		}
		else
		{
			raceLogo.sprite = Manager.instace.raceLogo[6];
		}

        // An aspd level of 0 means no saved key yet, so this is the first open. It seeds level 1,
        // skill attack "0" and all five star slots to -1, meaning not chosen yet.
        if (soldier.aspdLv == 0)
        {
            // first open
            soldier.aspdLv = 1;
            PlayerPrefs.SetInt("soldier_" + id + "_aspdLv", soldier.aspdLv);
            PlayerPrefs.SetString("soldier_" + soldier.id + "_atk", "0");

            for (sbyte i = 0; i < starLightLv.Length; i++)
            {
                PlayerPrefs.SetString("soldier_" + soldier.id + "_starAtk_" + i, "-1");
            }

            for (sbyte i = 0; i < starLightLv.Length; i++)
            {
                PlayerPrefs.SetFloat("soldier_" + soldier.id + "_starAspd_" + i, -1);
            }
        }

        // The atk level has its own default check, so it becomes 1 even when the aspd key already
        // exists.
        soldier.atkLv = PlayerPrefs.GetInt("soldier_" + id + "_atkLv");

        if (soldier.atkLv == 0)
        {
            soldier.atkLv = 1;
            PlayerPrefs.SetInt("soldier_" + id + "_atkLv", soldier.atkLv);
        }

        // Skill names, descriptions and unlock levels come from Manager.skillDes at the first two
        // ids in skillIDList.
        skill_0.skill.SkillName = Manager.instace.skillDes[skillIDList[0]].skillName;
        skill_0.skill.Des = Manager.instace.skillDes[skillIDList[0]].des;
        skill_0.skill.OpenLv = Manager.instace.skillDes[skillIDList[0]].openLv;

        skill_1.skill.SkillName = Manager.instace.skillDes[skillIDList[1]].skillName;
        skill_1.skill.Des = Manager.instace.skillDes[skillIDList[1]].des;
        skill_1.skill.OpenLv = Manager.instace.skillDes[skillIDList[1]].openLv;

        UpdateShow();
        UpdateShowGainAtk();
        UpdateShowGainAspd();
        UpdateShowCritProb();

        GoldRate = GoldRate;
    }

    private void Start()
    {
        allSkill.InitCall();
    }

    public void UpdateShow()
    {
        // Full refresh of the static card texts and the star progress; the gain and crit texts are
        // refreshed by their own methods.
        UpdateShowAtk();
        UpdateShowAspd();

        nameText.text = soldier.name;
        lvText.text = Manager.instace.baseLanguage[0] + soldier.lv;

        StarShow(stars, slider, sliderText);
    }

    /// <summary>
    /// Handles the reward at each star level. When soldier.lv is one below a threshold, it previews
    /// both choices: attack equal to (next-level Atk + SkillAtk + StarAtk) times
    /// LIM.starRewardAtkPercent, or an interval cut from UpStarAspdAdd. When soldier.lv equals a
    /// threshold, it saves the chosen reward into that star's slot. Example: lv 59 previews star 1,
    /// lv 60 claims star 1.
    /// </summary>
    public void UpStarReward(Text upStarAtkText, Text upStarAspdText, bool isAtk = true)
    {
        for (sbyte i = 0; i < starLightLv.Length; i++)
        {
            if (soldier.lv == starLightLv[i] - 1)
            {
                long atk = (long)((NextLvAtk + SkillAtk + StarAtk) * LIM.starRewardAtkPercent);
                upStarAtkText.text = "(+" + Manager.instace.NumShow(atk.ToString()) + ")";
                upStarAspdText.text = "(-" + UpStarAspdAdd() + ")";
                break;
            }
            else if (soldier.lv == starLightLv[i])
            {
                // 加star atk
                long atk = (long)((NextLvAtk + SkillAtk + StarAtk) * LIM.starRewardAtkPercent);
                if (isAtk)
                {
                    // Claiming sets the other slot of the same star to a non -1 value, so each
                    // star's choice can be made only once; later calls find neither slot at -1.
                    if (long.Parse(PlayerPrefs.GetString("soldier_" + soldier.id + "_starAtk_" + i)) == -1)
                    {
                        PlayerPrefs.SetString("soldier_" + soldier.id + "_starAtk_" + i, atk.ToString());
                        PlayerPrefs.SetFloat("soldier_" + soldier.id + "_starAspd_" + i, 0);
                    }
                }
                else if (PlayerPrefs.GetFloat("soldier_" + soldier.id + "_starAspd_" + i) == -1)
                {
                    // 移除star atk
                    PlayerPrefs.SetFloat("soldier_" + soldier.id + "_starAspd_" + i, UpStarAspdAdd());
                    PlayerPrefs.SetString("soldier_" + soldier.id + "_starAtk_" + i, "0");
                }

                upStarAtkText.text = string.Empty;
                upStarAspdText.text = string.Empty;

                break;
            }
            else
            {
                // Levels not next to any threshold end with both preview texts cleared.
                upStarAtkText.text = string.Empty;
                upStarAspdText.text = string.Empty;
            }
        }
    }

    private float UpStarAspdAdd()
    {
        // 30% of the current interval, rounded to three decimals through a format-and-parse round
        // trip. Example: Aspd 1.5 gives 0.450.
        return float.Parse((Aspd * (0.3f)).ToString("f3"));
    }

    /// <summary>
    /// The widgets come in as parameters, so any set of five star objects and a slider can be
    /// driven from this card's level. checkLv ends as the index of the highest star reached, or -1
    /// for none.
    /// </summary>
    public void StarShow(GameObject[] stars, Slider slider, Text sliderText)
    {
        sbyte checkLv = -1;

        for (sbyte i = 0; i < starLightLv.Length; i++)
        {
            if (soldier.lv >= starLightLv[i])
            {
                checkLv = i;
                stars[i].SetActive(true);
            }
            else
            {
                stars[i].SetActive(false);
            }
        }

        int now = 0;
        int next = 1;

        // Below the first star, progress is counted from level 0 toward 30.
        if (checkLv < 0)
        {
            if (!slider.gameObject.activeSelf)
            {
                slider.gameObject.SetActive(true);
            }

            now = soldier.lv;
            next = starLightLv[0];
        }
        else if (checkLv < starLightLv.Length - 1)
        {
            if (!slider.gameObject.activeSelf)
            {
                slider.gameObject.SetActive(true);
            }

            // Example: lv 45 gives checkLv 0, now 15 and next 30, so the slider is at 0.5 with
            // text 15/30.
            now = soldier.lv - starLightLv[checkLv];
            next = starLightLv[checkLv + 1] - starLightLv[checkLv];
        }
        else
        {
            // With all five stars lit the slider is hidden; now and next keep 0 and 1, so the
            // division below is still safe.
            slider.gameObject.SetActive(false);
        }

        slider.value = (float)now / next;

        sliderText.text = now + "/" + next;
    }

    public void UpdateShowAtk()
    {
        // Shows PanelAtk, the persisted attack without temporary gains; those appear in
        // gainAtkText.
        atkText.text = Manager.instace.baseLanguage[1] + Manager.instace.NumShow(PanelAtk.ToString());

        if (soldierPanel != null)
        {
            if (soldierPanel.gameObject.activeSelf)
            {
                if (soldierPanel.soldierInfoItem == this)
                {
                    soldierPanel.UpdateAtkText();
                }
            }
        }
    }

    public void UpdateShowAspd()
    {
        // Default float text longer than five characters is cut to three decimals. Example:
        // 1.23456 shows as 1.235, while 1.5 stays 1.5.
        aspdText.text = Aspd.ToString().Length > 5 ? Manager.instace.baseLanguage[2] + Aspd.ToString("f3") : Manager.instace.baseLanguage[2] + Aspd.ToString();

        if (soldierPanel != null)
        {
            if (soldierPanel.gameObject.activeSelf)
            {
                if (soldierPanel.soldierInfoItem == this)
                {
                    soldierPanel.UpdateAspdText();
                }
            }
        }
    }

    public void UpdateShowGainAtk()
    {
        // Only a positive gain is shown, as (+N).
        if (GainAtk > 0)
        {
            gainAtkText.text = "(+" + Manager.instace.NumShow(GainAtk.ToString()) + ")";
        }
        else
        {
            gainAtkText.text = string.Empty;
        }

        if (soldierPanel != null)
        {
            if (soldierPanel.gameObject.activeSelf)
            {
                if (soldierPanel.soldierInfoItem == this)
                {
                    soldierPanel.UpdateShowSoldierUI(gainAtkText.text, gainAspdText.text, critText.text);
                }
            }
        }
    }

    public void UpdateShowGainAspd()
    {
        if (GainAspd > 0)
        {
            // The shown reduction is limited to what the 0.2 floor allows. Example: Aspd 0.5 with
            // gain 0.4 shows (-0.3).
            if (Aspd - GainAspd < 0.2f)
            {
                float showGainAspd = Aspd - 0.2f;
                gainAspdText.text = showGainAspd.ToString().Length > 5 ? "(-" + showGainAspd.ToString("f3") + ")" : "(-" + showGainAspd + ")";
            }
            else
            {
                gainAspdText.text = GainAspd.ToString().Length > 5 ? "(-" + GainAspd.ToString("f3") + ")" : "(-" + GainAspd + ")";
            }
        }
        else
        {
            gainAspdText.text = string.Empty;
        }

        if (soldierPanel != null)
        {
            if (soldierPanel.gameObject.activeSelf)
            {
                if (soldierPanel.soldierInfoItem == this)
                {
                    soldierPanel.UpdateShowSoldierUI(gainAtkText.text, gainAspdText.text, critText.text);
                }
            }
        }
    }

    private void UpdateShowCritProb()
    {
        // Zero hides the crit text entirely; above 100 the text is fixed at 100%.
        if (TotalCritProb == 0)
        {
            critText.text = string.Empty;
        }
		else if (TotalCritProb > 100)
		{
			critText.text = Manager.instace.baseLanguage[40] + "100%";
		}
        else
        {
            critText.text = Manager.instace.baseLanguage[40] + TotalCritProb + "%";
        }

        if (soldierPanel != null)
        {
            if (soldierPanel.gameObject.activeSelf)
            {
                if (soldierPanel.soldierInfoItem == this)
                {
                    soldierPanel.UpdateShowSoldierUI(gainAtkText.text, gainAspdText.text, critText.text);
                }
            }
        }
    }

    private void OnBtnClick()
    {
        // Opens the Manager's panel for this card, then pushes the gain and crit texts through
        // this card's own soldierPanel field, which must be assigned for the click to work.
        Manager.instace.soldierPanel.ShowInfo(this);
        soldierPanel.UpdateShowSoldierUI(gainAtkText.text, gainAspdText.text, critText.text);
    }

    public void Attacking(long atk)
    {
        // Random.Range on ints returns 0 to 99. Example: TotalCritProb 25 crits on 0-24, a 25%
        // chance; 0 never crits and 100 or more always does.
        if (UnityEngine.Random.Range(0, 100) < TotalCritProb)
        {
            atk = atk * LIM.crit;
        }
        // Damage is applied before the skills get AttackingCall, so skill effects triggered by an
        // attack follow its damage.
        Manager.instace.boss.Damaged(atk, this, false);
        allSkill.AttackingCall();
    }

    public void ShowSkillResult(string skillName, long value)
    {
        if (Manager.instace.memoryUp)
        {
            return;
        }
        // Fills the two placeholders in the language template with the skill name and the value.
        skillresultText.text = Manager.instace.baseLanguage[39].Replace("[skillName]", skillName).Replace("[result]", value.ToString());
        SkillTextTween();
    }

    public void ShowSkillResult(string skillName, float value)
    {
        if (Manager.instace.memoryUp)
        {
            return;
        }
        skillresultText.text = Manager.instace.baseLanguage[39].Replace("[skillName]", skillName).Replace("[result]", value.ToString());
        SkillTextTween();
    }

	public void ShowSkillResult(string skillName)
	{
        if (Manager.instace.memoryUp)
        {
            return;
        }
        // This overload replaces the name placeholder together with the full-width colon after it
        // and blanks the result, so only the name shows. The template must contain that exact pair
        // for the name to appear.
        skillresultText.text = Manager.instace.baseLanguage[39].Replace("[skillName]：", skillName).Replace("[result]", string.Empty);
		SkillTextTween();
	}

    /// <summary>
    /// Plays the rise-and-hide animation for the text set by ShowSkillResult, and is skipped under
    /// the same memoryUp flag.
    /// </summary>
    private void SkillTextTween()
    {
        if (Manager.instace.memoryUp)
        {
            return;
        }
        // The previous rise is killed and the text reset to y 60, so repeated results restart
        // from the same spot; the callback hides the text after the rise to 90.
        skillresultText.rectTransform.DOKill();
        skillresultText.rectTransform.anchoredPosition = new Vector2(skillresultText.rectTransform.anchoredPosition.x, 60);
        skillresultText.enabled = true;
        skillresultText.rectTransform.DOAnchorPosY(90, 0.75f).onComplete = delegate ()
        {
            skillresultText.enabled = false;
        };
    }

    private void Update()
    {
        // Requires SetSoldierInfo to have run, since TotalAspd and TotalAtk read the soldier and
        // PlayerPrefs on each frame that reaches them.
        timer += Time.deltaTime;

        // At most one attack per frame, and the reset to 0 drops the overshoot. Example: TotalAspd
        // 0.5 with 0.016-second frames attacks on the 32nd frame, at 0.512.
        if (timer >= TotalAspd)
        {
            Attacking(TotalAtk);
            timer = 0;
        }
    }
}
