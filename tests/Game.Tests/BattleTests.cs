/*
 * Plays battle scenes through GameSession commands and checks boss HP, gold, talent points and
 * saved PlayerPrefs values against numbers worked out from the seeded save. Seeded builds a save
 * by running a new game once, writing the given prefs words, then relaunching so the game starts
 * from them; the other tests reuse it too. NextHit advances 0.02 s frames until the boss's HP
 * moves, and Rebirth walks a last-boss kill through the reward, story and rebirth panels.
 */
using System;
using Stubs;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class BattleTests
    {
        /// <summary>A relaunch on a save seeded with "key=type:value" words (also for SoldierTests).</summary>
        internal static GameSession Seeded(string prefs)
        {
            // The first session sets up the save and is quit, so the prefs written next are what
            // the relaunched session starts from.
            var first = GameSession.NewGame();
            first.Run("quit");
            // guide=i:1 is put in front of every seed; RemoveEmptyEntries lets an empty prefs
            // string seed only that. Example: "boss=s:7 boss_7=s:1000000" gives SetString("boss",
            // "7") and SetString("boss_7", "1000000").
            foreach (var word in ("guide=i:1 " + prefs).Split(' ', StringSplitOptions.RemoveEmptyEntries))
            {
                // Splits at the first '=' only, so a value may hold '='; every word needs '=' and
                // a type letter with a colon. Any type other than 'i', 'f' included, is stored as
                // a string, since Substring(2) only drops the "t:" prefix.
                var p = word.Split('=', 2);
                if (p[1][0] == 'i') PlayerPrefs.SetInt(p[0], int.Parse(p[1].Substring(2)));
                else PlayerPrefs.SetString(p[0], p[1].Substring(2));
            }
            return first.Relaunch();
        }

        /// <summary>Runs frames until the boss's HP changes; returns how many.</summary>
        internal static int NextHit(GameSession s)
        {
            // HP is sampled before stepping, so a hit already applied doesn't count.
            var hp = GameSession.Game.boss.Hp;
            int frames = 0;
            while (GameSession.Game.boss.Hp == hp && frames++ < 500) s.Run("wait 0.02");
            return frames;
        }

        static void Rebirth(GameSession s)
        {
            // HP 1 makes the next tap on the background the kill of the last boss.
            GameSession.Game.boss.Hp = 1;
            s.Run("click Canvas/bg");
            s.Run("click Canvas/bossDeathReward/confirmBtn");
            // The story clone is expected within 0.5 s of closing the reward and gone 23 s later;
            // scale 1 means the rebirth panel has grown to full size before it is confirmed.
            s.Run("wait 0.5");
            Assert.NotNull(Runtime.Find("Canvas/story(Clone)"));
            s.Run("wait 23");
            Assert.Null(Runtime.Find("Canvas/story(Clone)"));
            Assert.Equal(1f, s.Find("Canvas/transmigrationPanel(Clone)").transform.localScale.x, 3);
            s.Run("click Canvas/transmigrationPanel(Clone)/confirmBtn");
            // One second for the reset before the caller reads the new state.
            s.Run("wait 1");
        }

        [Fact]
        public void SoldierHitsEachIntervalForDamageAfterResistanceAndGoldTimesRateCritDoubles()
        {
            // Boss 7 resists Humans by 0.4; soldier 0 (Human, ATK 10, interval 1.5) earns 1 + 0.5.
            using (var s = Seeded("boss=s:7 boss_7=s:1000000"))
            {
                var game = GameSession.Game;
                // The expected 9 gold relies on this rate taking effect although it is set after
                // the relaunch.
                PlayerPrefs.SetFloat("giftGoldRate", 0.5f);
                // Aligns to a hit so the next count starts right after one.
                NextHit(s);
                long hp = game.boss.Hp, gold = game.Gold;
                // A 1.5 s interval at 0.02 s a step is 75 steps, ±1 for where the hit falls in a
                // step. Damage 10 × (1 − 0.4) = 6, gold 6 × 1.5 = 9.
                Assert.InRange(NextHit(s), 74, 76);
                Assert.Equal(hp - 6, game.boss.Hp);
                Assert.Equal(gold + 9, game.Gold);
                // CritProb 100 makes the next hit a crit: 12 damage and 18 gold, both doubled.
                game.soldierInfoItemList[0].CritProb = 100;
                NextHit(s);
                Assert.Equal(hp - 6 - 12, game.boss.Hp);
                Assert.Equal(gold + 9 + 18, game.Gold);
                s.AssertNoErrors();
            }
        }

        [Fact]
        public void TappingTheBossHitsWithTheFirstSoldiersTotalAtkAndRaisesItsSavedAtk()
        {
            using (var s = GameSession.NewGame())
            {
                var game = GameSession.Game;
                // Taps right after a soldier hit, so they land well before its next one.
                NextHit(s);
                long hp = game.boss.Hp;
                // Each tap deals soldier 0's current total ATK and then adds 1 to its saved
                // soldier_0_atk, so the second tap hits for 11.
                s.Run("click Canvas/bg");
                Assert.Equal(hp - 10, game.boss.Hp);
                Assert.Equal("1", PlayerPrefs.GetString("soldier_0_atk"));
                s.Run("click Canvas/bg");
                Assert.Equal(hp - 10 - 11, game.boss.Hp);
                Assert.Equal("2", PlayerPrefs.GetString("soldier_0_atk"));
                s.AssertNoErrors();
            }
        }

        [Fact]
        public void KillingABossPaysGiftShowsTheNextBossAtFullHpAndLocksTheResistanceConfirm()
        {
            using (var s = GameSession.NewGame())
            {
                var game = GameSession.Game;
                NextHit(s);
                // With 4 HP left the tap is the kill.
                game.boss.Hp = 4;
                long gold = game.Gold;
                s.Run("click Canvas/bg");
                // The hit's 4 damage, then the 4 HP left, are paid as gold.
                Assert.Equal(gold + 4 + 4, game.Gold);
                Assert.True(s.Find("Canvas/bossDeathReward").activeSelf);
                Assert.Equal(game.baseLanguage[61].Replace("[value]", "2"), s.Text("Canvas/bossDeathReward/giftText"));
                Assert.Equal(2, PlayerPrefs.GetInt("gift"));
                // The next boss, "1", starts at its full 1850 HP, and its resistance panel lists
                // Holy.
                Assert.Equal("1", game.boss.bossID);
                Assert.Equal(1850, game.boss.Hp);
                Assert.True(s.Find("Canvas/bossResistancePanel").activeSelf);
                Assert.Contains(game.RaceShowSwitch(Race.Holy), s.Text("Canvas/bossResistancePanel/resistanceText"));
                s.Run("click Canvas/bossDeathReward/confirmBtn");
                // 1.8 s after closing the reward the resistance confirm is still locked; 0.2 s
                // later it closes both panels, so the lock ends between 1.8 and 2.0 s.
                s.Run("wait 1.8");
                s.Run("click Canvas/bossResistancePanel/confirmBtn");
                Assert.True(s.Find("Canvas/bossResistancePanel").activeSelf);
                s.Run("wait 0.2");
                s.Run("click Canvas/bossResistancePanel/confirmBtn");
                Assert.False(s.Find("Canvas/bossResistancePanel").activeSelf);
                Assert.False(s.Find("Canvas/bossDeathReward").activeSelf);
                s.AssertNoErrors();
            }
        }

        [Fact]
        public void AfterARebirthKillsPayMxbByTierAndGiftOnlyAtThatRebirthsBoss()
        {
            // One rebirth at boss 15: the first kill pays 10 talent points and no Mxb.
            using (var s = Seeded("transmigration=i:1 boss=s:15 boss_15=s:1000000"))
            {
                var game = GameSession.Game;
                game.boss.Hp = 1;
                s.Run("click Canvas/bg");
                Assert.Equal(10, PlayerPrefs.GetInt("gift"));
                Assert.Equal(0, PlayerPrefs.GetInt("mxb"));
                s.Run("click Canvas/bossDeathReward/confirmBtn");
                s.Run("wait 0.2");
                // The second kill, at the following boss, pays 20 Mxb, leaves the points at 10 and
                // switches the reward text to entry 116.
                game.boss.Hp = 1;
                s.Run("click Canvas/bg");
                Assert.Equal(10, PlayerPrefs.GetInt("gift"));
                Assert.Equal(20, PlayerPrefs.GetInt("mxb"));
                Assert.Equal(game.baseLanguage[116].Replace("[value]", "20"), s.Text("Canvas/bossDeathReward/giftText"));
                s.AssertNoErrors();
            }
        }

        [Fact]
        public void KillingTheLastBossLeadsThroughTheStoryToARebirth()
        {
            // Soldier 4 was bought for 50 gems; gold and soldiers go, gems, talent points and the ad count stay.
            using (var s = Seeded("boss=s:19 boss_19=s:1000000 gem=s:1000 soldier_4=i:1 gift=i:7 giftUse=i:3 ads=i:12"))
            {
                Rebirth(s);
                var game = GameSession.Game;
                Assert.Equal(1, game.transmigration);
                // After one rebirth the level cap is 250.
                Assert.Equal(250, game.curLvMax);
                // 1000 + 50 = 1050: the gems paid for soldier 4 come back as the soldier goes.
                Assert.Equal(1050, game.Gem);
                Assert.Equal(7, PlayerPrefs.GetInt("gift"));
                Assert.Equal(12, PlayerPrefs.GetInt("ads"));
                Assert.Single(game.soldierInfoItemList);
                Assert.Equal("0", game.boss.bossID);
                // Boss 0 of the next boss file, boss_1.
                Assert.Equal(1500, game.boss.Hp);
                Assert.Equal(0.9f, s.Get<Image>("Canvas/bg").color.r, 3);
                s.AssertNoErrors();
            }
        }

        [Fact]
        public void LaterRebirthsPoolAndGrowTheTalentPoints()
        {
            using (var s = Seeded("transmigration=i:1 boss=s:19 boss_19=s:1000000 gift=i:40 giftUse=i:60"))
            {
                Rebirth(s);
                Assert.Equal(2, GameSession.Game.transmigration);
                // 40 + 60 = 100 points are pooled, then grown to 110 at the second rebirth.
                Assert.Equal(110, PlayerPrefs.GetInt("gift"));
                // Boss 0 after two rebirths starts at 4500 HP, against 1500 after one.
                Assert.Equal(4500, GameSession.Game.boss.Hp);
                s.AssertNoErrors();
            }
        }

        [Fact]
        public void SpeechBubbleComesEvery50To80SecondsAndTheBestDamagePerMinuteIsSaved()
        {
            // A huge HP keeps boss 0 alive through the whole 95 s.
            using (var s = Seeded("boss_0=s:1000000"))
            {
                var game = GameSession.Game;
                var dialog = s.Find("Canvas/bg/dialog").transform;
                int shown = 0, hidden = 0;
                // One-second steps record the first second the bubble's scale is above zero and
                // back at zero, which widens the 50–80 s window to 48–81 and the 10 s display to
                // 9–11.
                for (int t = 1; t <= 95; t++)
                {
                    s.Run("wait 1");
                    if (shown == 0 && dialog.localScale.x > 0) shown = t;
                    if (shown > 0 && hidden == 0 && dialog.localScale.x == 0) hidden = t;
                }
                Assert.InRange(shown, 48, 81);
                Assert.InRange(hidden - shown, 9, 11);
                Assert.Contains(s.Text("Canvas/bg/dialog/Text"), game.dialog);
                // The first minute: 39 or 40 hits of 10.
                Assert.InRange(long.Parse(PlayerPrefs.GetString("damagedMin")), 390, 400);
                // HP taken off directly counts toward the next minute's damage: 5000 plus 39 or 40
                // hits of 10.
                game.boss.Hp -= 5000;
                s.Run("wait 30");
                long best = long.Parse(PlayerPrefs.GetString("damagedMin"));
                Assert.InRange(best, 5390, 5400);
                // A later minute of plain hits doesn't beat the saved best, so it stays.
                s.Run("wait 60");
                Assert.Equal(best.ToString(), PlayerPrefs.GetString("damagedMin"));
                s.AssertNoErrors();
            }
        }

        [Fact]
        public void ABossResistingAllSixRacesAlsoResistsCombinedRaces()
        {
            // Boss 9 resists the six plain races and, by its seventh value, combined races by 0.4.
            using (var s = Seeded("boss=s:9 boss_9=s:9000000000000 soldier_35=i:1"))
            {
                // Index 1 is the bought soldier 35, of a combined race.
                var comb = GameSession.Game.soldierInfoItemList[1];
                Assert.Equal(Race.Comb_0, comb.soldier.race);
                comb.totalDamage = 0;
                // Up to 200 steps of 0.02 s for its first hit.
                for (int i = 0; i < 200 && comb.totalDamage == 0; i++) s.Run("wait 0.02");
                // The hit is TotalAtk × 0.6 cut to a whole number.
                Assert.Equal((long)(comb.TotalAtk * (1 - 0.4f)), comb.totalDamage);
                Assert.Equal(6, s.Text("Canvas/bossResistancePanel/resistanceText").Split('\n').Length);
                s.AssertNoErrors();
            }
        }
    }
}
