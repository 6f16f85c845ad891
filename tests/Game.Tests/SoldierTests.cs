/*
 * Exercises a soldier's upgrade panel, which opens when a battle-roster card is tapped and shows
 * level, attack, star progress and skills. Its ATK and speed buttons spend gold (Space for
 * combined races) plus a race crystal, raise the stat, save the level in PlayerPrefs and can set
 * off the soldier's skills. Most tests start from Seeded, a relaunch whose prefs string sets keys
 * as name=i:int or name=s:string. Soldiers keep hitting the boss while a test runs, so gold checks
 * subtract Earned to leave only what was spent. Runtime.Seed fixes random draws where a test
 * depends on them.
 */
using System;
using System.Linq;
using Stubs;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class SoldierTests
    {
        const string Panel = "Canvas/operatePanel/soldierPanel";
        /// <summary>
        /// This is the panel's own copy of the card, and tapping it closes the panel.
        /// </summary>
        const string Card = Panel + "/soldierInfoItem";
        /// <summary>
        /// Rows under this content are _atk, _aspd and _skill_N, each with its own buttons and
        /// texts.
        /// </summary>
        const string Sc = Panel + "/scroll/content/";
        const string AtkUp = Sc + "_atk/upBtn";
        const string AspdUp = Sc + "_aspd/upBtn";

        /// <summary>A relaunch on a seeded save (see BattleTests.Seeded); boss 0 outlasts the test.</summary>
        static GameSession Seeded(string prefs)
        {
            // Without this HP the seeded boss could die and change the boss mid-test.
            return BattleTests.Seeded("boss_0=s:900000000000000 " + prefs);
        }

        /// <summary>Taps the card of this soldier (the cards share one name, so it is reached by [N]).</summary>
        static void Open(GameSession s, int index)
        {
            // List order and sibling order may differ, so the sibling index is read from the
            // item's own transform.
            s.Run("click Canvas/operatePanel/battleSoldier/content/soldierInfoItem(Clone)[" + GameSession.Game.soldierInfoItemList[index].transform.GetSiblingIndex() + "]");
            Assert.True(s.Find(Panel).activeSelf);
        }

        /// <summary>Gold the soldiers' hits have paid on this boss.</summary>
        static long Earned()
        {
            // Each soldier's totalDamage times GoldRate is computed in double and truncated to
            // long, then the soldiers are summed. For example, a rate of 1 after 250 damage gives
            // 250.
            return GameSession.Game.soldierInfoItemList.Sum(x => (long)(x.totalDamage * (double)x.GoldRate));
        }

        static long SkillAtk(int index)
        {
            // The attack that skills have added to this roster item, separate from the levelled
            // ATK.
            return GameSession.Game.soldierInfoItemList[index].SkillAtk;
        }

        [Fact]
        public void TappingASoldierCardOpensItsPanelAndTappingThePanelCardClosesIt()
        {
            using (var s = Seeded("soldier_0_atkLv=i:35"))
            {
                var game = GameSession.Game;
                Open(s, 0);
                // Each text row is a baseLanguage label with the value appended.
                Assert.Equal(game.baseLanguage[0] + "35", s.Text(Card + "/lv"));
                Assert.Equal(game.baseLanguage[1] + game.soldierInfoItemList[0].PanelAtk, s.Text(Card + "/atk"));
                // The price at ATK level 35 is 10 × 1.092^35, about 217.67, truncated to 217.
                Assert.Equal(((long)(10 * Mathf.Pow(1.092f, 35))).ToString(), s.Text(Sc + "_atk/priceText"));
                Assert.True(s.Find(Card + "/star_0/Image").activeSelf);
                // Stars come every 30 levels. Level 35 has passed star 0 at 30 (so its image is
                // lit) and stands 5 of 30 levels toward the next.
                Assert.Equal("5/30", s.Text(Card + "/slider/Text"));
                // Soldier 0's second skill row is skill 1, matching its skill list of 0, 1 and a
                // third drawn skill.
                Assert.Equal(game.skillDes[1].skillName, s.Text(Sc + "_skill_1/nameText"));
                s.Run("click " + Card);
                Assert.False(s.Find(Panel).activeSelf);
                s.AssertNoErrors();
            }
        }

        [Fact]
        public void UpgradesPayGoldAndTheRacesCrystalRaiseTheStatAndAreSaved()
        {
            // Soldier 3 is a Human (base ATK 37, interval 1.6) whose upgrades also cost Power.
            using (var s = Seeded("soldier_3=i:1 gold=s:100000 power=s:100"))
            {
                var game = GameSession.Game;
                var item = game.soldierInfoItemList[1];
                Open(s, 1);
                Assert.Equal("63", s.Text(Sc + "_atk/priceText"));
                Assert.Equal("1", s.Text(Sc + "_atk/crystalText"));
                // Both gold and Atk are read just before the click, so the differences below come
                // from this one upgrade only.
                long gold = game.Gold - Earned(), atk = item.Atk;
                s.Run("click " + AtkUp);
                Assert.Equal(gold - 63, game.Gold - Earned());
                // The first upgrade's crystal price of 1 is taken from Power, so 100 becomes 99.
                Assert.Equal(99, game.crystalPanel.Power);
                Assert.Equal(2, PlayerPrefs.GetInt("soldier_3_atkLv"));
                // One ATK level adds exactly the race's base ATK of 37.
                Assert.Equal(atk + 37, item.Atk);
                Assert.Equal("69", s.Text(Sc + "_aspd/priceText"));
                gold = game.Gold - Earned();
                s.Run("click " + AspdUp);
                Assert.Equal(gold - 69, game.Gold - Earned());
                Assert.Equal(2, PlayerPrefs.GetInt("soldier_3_aspdLv"));
                // One speed level shortens the 1.6 s interval by 0.0213, compared to four decimal
                // places.
                Assert.Equal(1.6f - 0.0213f, item.Aspd, 4);
                s.AssertNoErrors();
            }
        }

        [Fact]
        public void AShortfallPulsesTheCounterAndSpendsNothing()
        {
            using (var s = Seeded("soldier_3=i:1 power=s:0"))
            {
                var game = GameSession.Game;
                Open(s, 1);
                game.Gold = 0;
                // With no gold, the gold counter in the top bar pulses.
                s.Run("click " + AtkUp);
                Assert.True(s.Find("Canvas/topBar/gold/Text").transform.localScale.x > 1);
                game.Gold = 1000;
                long gold = game.Gold - Earned();
                s.Run("click " + AspdUp);
                // Gold now covers the price but Power is 0, so the crystal price text on the row
                // pulses instead and no gold is spent.
                Assert.True(s.Find(Sc + "_aspd/crystalText").transform.localScale.x > 1);
                Assert.Equal(gold, game.Gold - Earned());
                // The earlier refused attack upgrade left the saved level at 1.
                Assert.Equal(1, PlayerPrefs.GetInt("soldier_3_atkLv"));
                s.AssertNoErrors();
            }
        }

        [Fact]
        public void CombinedRacesPaySpaceForTheGoldPart()
        {
            // Soldier 35 (Comb_0) pays 20 Space and 1 Power for its first upgrade.
            using (var s = Seeded("soldier_35=i:1 space=s:1000 power=s:10"))
            {
                var game = GameSession.Game;
                Open(s, 1);
                long gold = game.Gold - Earned();
                s.Run("click " + AtkUp);
                // Space pays the 20 that other races pay in gold, while Power still pays the
                // crystal part, and gold is unchanged net of earnings.
                Assert.Equal(980, game.crystalPanel.Space);
                Assert.Equal(9, game.crystalPanel.Power);
                Assert.Equal(gold, game.Gold - Earned());
                Assert.Equal(2, PlayerPrefs.GetInt("soldier_35_atkLv"));
                s.AssertNoErrors();
            }
        }

        [Fact]
        public void AtTheLevelCapBothUpgradeButtonsLock()
        {
            using (var s = Seeded("soldier_0_atkLv=i:200 gold=s:900000000000"))
            {
                Open(s, 0);
                // Only the ATK level is at 200, yet the speed button locks too, and ample gold
                // rules out a shortfall as the cause.
                Assert.False(s.Get<Button>(AtkUp).interactable);
                Assert.False(s.Get<Button>(AspdUp).interactable);
                // Clicking the locked button changes nothing.
                s.Run("click " + AtkUp);
                Assert.Equal(200, PlayerPrefs.GetInt("soldier_0_atkLv"));
                s.AssertNoErrors();
            }
        }

        [Fact]
        public void AHeldUpgradeRepeatsAndStopsBeforeAStarLevelWhoseRewardIsStored()
        {
            using (var s = Seeded("gold=s:100000"))
            {
                Open(s, 0);
                // Holding the button repeats upgrades. Ten seconds would afford far more than
                // level 29, so the repeat stops just below star level 30 by itself.
                s.Run("press " + AtkUp);
                s.Run("wait 10");
                Assert.Equal(29, PlayerPrefs.GetInt("soldier_0_atkLv"));
                // At level 29 the row previews the star reward each stat would get: an attack
                // bonus "(+" and an interval cut "(-".
                Assert.StartsWith("(+", s.Text(Sc + "_atk/upStarAtkText"));
                Assert.StartsWith("(-", s.Text(Sc + "_aspd/upStarAspdText"));
                s.Run("release " + AtkUp);
                // One deliberate click crosses the star level. Since ATK was raised, only the
                // attack reward is stored and the speed reward stays 0.
                s.Run("click " + AtkUp);
                Assert.Equal(30, PlayerPrefs.GetInt("soldier_0_atkLv"));
                Assert.True(long.Parse(PlayerPrefs.GetString("soldier_0_starAtk_0")) > 0);
                Assert.Equal(0f, PlayerPrefs.GetFloat("soldier_0_starAspd_0"));
                Assert.True(s.Find(Card + "/star_0/Image").activeSelf);
                s.AssertNoErrors();
            }
        }

        [Fact]
        public void TheChosenStarRewardIsStoredOnce()
        {
            using (var s = Seeded("soldier_0_aspdLv=i:29 gold=s:100000"))
            {
                var item = GameSession.Game.soldierInfoItemList[0];
                Open(s, 0);
                float aspd = item.Aspd;
                // Going from speed level 29 to 30 crosses star 0 through the speed button, so the
                // speed reward is stored.
                s.Run("click " + AspdUp);
                float star = PlayerPrefs.GetFloat("soldier_0_starAspd_0");
                Assert.True(star > 0);
                Assert.Equal("0", PlayerPrefs.GetString("soldier_0_starAtk_0"));
                // The interval drops by the normal 0.01 for the level plus the stored star reward.
                Assert.Equal(aspd - 0.01f - star, item.Aspd, 4);
                // Reopening the panel at the star level offers the attack reward again: not stored.
                s.Run("click " + Card);
                Open(s, 0);
                Assert.Equal("0", PlayerPrefs.GetString("soldier_0_starAtk_0"));
                Assert.Equal(star, PlayerPrefs.GetFloat("soldier_0_starAspd_0"));
                s.AssertNoErrors();
            }
        }

        [Fact]
        public void A100GemThirdSkillIsOneTheSoldierLacksAndShortOfGemsTheCounterPulses()
        {
            using (var s = Seeded("gem=s:99"))
            {
                var game = GameSession.Game;
                Open(s, 0);
                // The wait lets the confirm panel finish opening before its button is clicked.
                s.Run("click " + Sc + "_skill_2/openSkillBtn");
                s.Run("wait 0.3");
                s.Run("click " + Panel + "/openSkillPanel/confirmBtn");
                // With 99 gems the 100-gem draw is refused: the gem counter pulses and no skill
                // key is written.
                Assert.True(s.Find("Canvas/topBar/gem/Text").transform.localScale.x > 1);
                Assert.False(PlayerPrefs.HasKey("soldier_0_openSkill"));
                game.Gem = 100;
                // The first draw lands on the soldier's own skill 1, so it is drawn again.
                Runtime.Seed(Enumerable.Range(0, 10000).First(n => new System.Random(n).Next(999) + 1 < 14));
                s.Run("click " + Panel + "/openSkillPanel/confirmBtn");
                s.Run("wait 0.4");
                Assert.False(s.Find(Panel + "/openSkillPanel").activeSelf);
                Assert.Equal(0, game.Gem);
                int id = PlayerPrefs.GetInt("soldier_0_openSkill");
                Assert.True(id > 1, "drew skill " + id);
                // The drawn skill is appended as the third entry after the soldier's own skills 0
                // and 1.
                Assert.Equal(new[] { 0, 1, id }, game.soldierInfoItemList[0].skillIDList);
                Assert.Equal(game.skillDes[id].skillName, s.Text(Sc + "_skill_2/nameText"));
                s.AssertNoErrors();
            }
        }

        [Fact]
        public void ATimerSkillStartsOnceItsOpenLevelIsReached()
        {
            // Thorn Whip (skill 12, open at 10): every 2 s, saved ATK + speed level squared.
            using (var s = Seeded("soldier_0_openSkill=i:12 soldier_0_atkLv=i:9 gold=s:100000"))
            {
                Open(s, 0);
                s.Run("wait 3");
                // At ATK level 9, below the open level of 10, three seconds pass with no skill
                // attack.
                Assert.Equal(0, SkillAtk(0));
                s.Run("click " + AtkUp);
                s.Run("wait 2.1");
                // Reaching level 10 starts the 2 s timer. With speed at level 1, each tick adds 1
                // × 1 = 1, so the total goes 1 then 2.
                Assert.Equal(1, SkillAtk(0));
                s.Run("wait 2");
                Assert.Equal(2, SkillAtk(0));
                s.AssertNoErrors();
            }
        }

        [Fact]
        public void TimerSkillsWithAnUndoStepRunAgainAfterIt()
        {
            // Pulse Drill (skill 34, open at 15): every 80 s, Ogres (soldier 6) +20 crit for 20 s.
            // Evil Scythe (skill 60, open at 5): every 90 s one unit falls for 10 s, then has 5 x its
            // panel ATK for 10 s. The game has run half a second when Seeded returns.
            using (var s = Seeded("soldier_0_openSkill=i:34 soldier_0_atkLv=i:15 soldier_6=i:1 soldier_6_openSkill=i:60 soldier_6_atkLv=i:5"))
            {
                var list = GameSession.Game.soldierInfoItemList;
                var ogre = list[1];
                // Timeline from the half second already run: Pulse Drill fires at 80.5 and the
                // Scythe fells a unit at 90.5. The unit rises with 5 × ATK at 100.5, when the crit
                // ends, and that ends at 110.5. Each timer restarts when its undo step ends, so
                // the crit returns at 180.5 (80 after 100) and a unit has fallen again at 200.5
                // (90 after 110).
                s.Run("wait 80");
                Assert.Equal(20, ogre.SkillTempCritProb);
                s.Run("wait 10");
                Assert.Single(list, x => !x.enabled);
                s.Run("wait 10");
                Assert.Equal(0, ogre.SkillTempCritProb);
                Assert.Single(list, x => x.enabled && x.SkillTempAtk == x.PanelAtk * 5);
                s.Run("wait 10");
                Assert.All(list, x => Assert.True(x.enabled && x.SkillTempAtk == 0));
                s.Run("wait 70");
                Assert.Equal(20, ogre.SkillTempCritProb);
                s.Run("wait 20");
                Assert.Equal(0, ogre.SkillTempCritProb);
                Assert.Single(list, x => !x.enabled);
                s.AssertNoErrors();
            }
        }

        [Fact]
        public void DroppingWishTakesBackFromEachUnitTheSpeedItGave()
        {
            // Wish (skill 57, open at 40) on soldier 1 takes up to 0.1 s off every unit's interval,
            // less where that would pass the 0.2 s floor: soldier 0 at speed level 85 (0.22 s) gets 0.02.
            using (var s = Seeded("soldier_0_aspdLv=i:85 soldier_1=i:1 soldier_1_openSkill=i:57 soldier_1_atkLv=i:40 gem=s:100"))
            {
                var list = GameSession.Game.soldierInfoItemList;
                // Each unit records exactly what Wish gave it, and that recorded amount is what
                // gets taken back.
                Assert.Equal(0.02f, list[0].SkillTempAspd, 4);
                Assert.Equal(0.1f, list[1].SkillTempAspd, 4);
                Open(s, 1);
                s.Run("click " + Sc + "_skill_2/openSkillBtn");
                s.Run("wait 0.3");
                // Seed 1 makes the redraw replace Wish with another skill.
                Runtime.Seed(1);
                s.Run("click " + Panel + "/openSkillPanel/confirmBtn");
                Assert.NotEqual(57, PlayerPrefs.GetInt("soldier_1_openSkill"));
                // Once Wish is dropped, both units are back to 0 rather than both losing the full
                // 0.1.
                Assert.Equal(0f, list[0].SkillTempAspd, 4);
                Assert.Equal(0f, list[1].SkillTempAspd, 4);
                s.AssertNoErrors();
            }
        }

        [Fact]
        public void AnAttackSkillFiresOnEachAttackOnceItsOpenLevelIsReached()
        {
            // Absorb (skill 33, open at 40): each attack pays 1.5 x total ATK in gold.
            using (var s = Seeded("soldier_0_openSkill=i:33 soldier_0_atkLv=i:39 gold=s:100000"))
            {
                var game = GameSession.Game;
                var item = game.soldierInfoItemList[0];
                Open(s, 0);
                // A first hit is taken so that gold is read between two hits.
                BattleTests.NextHit(s);
                long gold = game.Gold;
                BattleTests.NextHit(s);
                // At ATK level 39, below the open level of 40, a hit pays only TotalAtk.
                Assert.Equal(gold + item.TotalAtk, game.Gold);
                s.Run("click " + AtkUp);
                gold = game.Gold;
                BattleTests.NextHit(s);
                // At level 40 each hit adds 1.5 × TotalAtk, truncated to long.
                Assert.Equal(gold + item.TotalAtk + (long)(item.TotalAtk * 1.5f), game.Gold);
                s.AssertNoErrors();
            }
        }

        [Fact]
        public void ALevelUpSkillFiresOnEitherUpgradeOnceItsOpenLevelIsReached()
        {
            // Lost Hours (skill 54, open at 15): each level-up, every Ancient (soldier 24) gains five
            // times its own next ATK gain.
            using (var s = Seeded("soldier_0_openSkill=i:54 soldier_0_atkLv=i:13 soldier_24=i:1 gold=s:100000"))
            {
                // The gain is read before any upgrade. The Ancient itself is never upgraded here,
                // so its next ATK gain stays the same.
                long gain = GameSession.Game.soldierInfoItemList[1].NextLvAtkGain * 5;
                Open(s, 0);
                s.Run("click " + AspdUp);
                // Level 14 is below the open level of 15, so nothing is added yet.
                Assert.Equal(0, SkillAtk(1));
                s.Run("click " + AspdUp);
                // Reaching 15 by the speed button adds one gain, and the ATK button then adds
                // another, so either upgrade sets the skill off.
                Assert.Equal(gain, SkillAtk(1));
                s.Run("click " + AtkUp);
                Assert.Equal(2 * gain, SkillAtk(1));
                s.AssertNoErrors();
            }
        }

        [Theory]
        [InlineData(66, 18, AtkUp, AspdUp)] // Power Drain, open at 20: ATK + the next ATK gain
        [InlineData(62, 8, AspdUp, AtkUp)] // Bond, open at 10: ATK + level x Space
        public void AnAttackOrSpeedLevelSkillFiresOnItsOwnUpgradeOnceItsOpenLevelIsReached(int skill, int lv, string own, string other)
        {
            using (var s = Seeded("space=s:100 gold=s:100000 soldier_0_openSkill=i:" + skill + " soldier_0_atkLv=i:" + lv))
            {
                Open(s, 0);
                // The first click of the skill's own button stays below the open level. The second
                // click reaches it and sets the skill off.
                s.Run("click " + own);
                Assert.Equal(0, SkillAtk(0));
                s.Run("click " + own);
                long atk = SkillAtk(0);
                // For Bond the expected value is level 10 × Space 100 = 1000.
                Assert.Equal(skill == 66 ? GameSession.Game.soldierInfoItemList[0].NextLvAtkGain : 10 * 100, atk);
                // An upgrade through the other button leaves the skill's attack unchanged.
                s.Run("click " + other);
                Assert.Equal(atk, SkillAtk(0));
                s.AssertNoErrors();
            }
        }

        [Fact]
        public void WailHitsForOnePercentOfThePreviousBossesMaxHp()
        {
            // Wail (skill 61, open at 90) on a soldier at the 0.2 s floor, against boss 2: 1% of
            // boss 1's 1850 HP.
            using (var s = Seeded("soldier_0_openSkill=i:61 soldier_0_aspdLv=i:90 boss=s:2 boss_2=s:900000000000"))
            {
                var game = GameSession.Game;
                string wail = game.baseLanguage[39].Replace("[skillName]", game.skillDes[61].skillName).Replace("[result]", "");
                // Without an index, this path reads the first roster card's result text.
                var result = s.Get<Text>("Canvas/operatePanel/battleSoldier/content/soldierInfoItem(Clone)/skillresultText");
                Runtime.Seed(1);
                // Steps in 0.02 s frames until a Wail result appears, giving up after 10000 steps
                // (200 s).
                for (int i = 0; i < 10000 && !result.text.StartsWith(wail); i++) s.Run("wait 0.02");
                // 1% of 1850 is 18.5, and the result shows 18.
                Assert.Equal(wail + "18", result.text);
                s.AssertNoErrors();
            }
        }
    }
}
