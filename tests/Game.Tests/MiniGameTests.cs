/*
 * Drives the shop's three mini-games and the buffs they award through a scripted GameSession,
 * clicking hierarchy paths and asserting on Mxb, gems, crystals and buff icons. Each test starts
 * with Open, which hides every soldier item and sets Mxb before the gem panel opens. Play then
 * seeds the runtime's random source immediately before the click whose handler draws the outcome,
 * so each seed gives one fixed result. Waits let the animations finish before payouts are read,
 * and every test ends with AssertNoErrors.
 */
using Stubs;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class MiniGameTests
    {
        /// <summary>
        /// Path prefixes into the scene: shop entries live under Shop, the open game under Mask and
        /// the first soldier row under Item. Each ends in a slash so a child name can be appended
        /// directly.
        /// </summary>
        const string Shop = "Canvas/operatePanel/gemPanel/bg/scroll/content/";
        const string Mask = "Canvas/operatePanel/gemPanel/mask/";
        const string Item = "Canvas/operatePanel/battleSoldier/content/soldierInfoItem(Clone)/";

        /// <summary>
        /// Reads the live Manager from GameSession.Game on every access, so it follows the current
        /// game after NewGame.
        /// </summary>
        static Manager G { get { return GameSession.Game; } }

        /// <summary>A new game with the shop open and Mxb in hand; soldiers stand still.</summary>
        static GameSession Open(int mxb)
        {
            var s = GameSession.NewGame();
            // With every soldier item inactive, only the mini-games move the balances under test.
            foreach (var i in G.soldierInfoItemList) i.gameObject.SetActive(false);
            // Mxb is set after NewGame, so the starting balance is exactly the figure passed in.
            G.gemPanel.Mxb = mxb;
            Click(s, "Canvas/operatePanel/bottomBar/gemPanelBtn");
            return s;
        }

        /// <summary>Seeds Random just before the click that draws the game's outcome.</summary>
        static void Play(GameSession s, int seed, string click)
        {
            // Nothing may draw from Random between seeding and the click, or a different outcome
            // would come up.
            Runtime.Seed(seed);
            Click(s, click);
        }

        static void Click(GameSession s, string path)
        {
            // Every interaction goes through the session's text commands, here "click" followed by
            // the full hierarchy path.
            s.Run("click " + path);
        }

        [Fact]
        public void SlotMachineTakesFiveMxbAndPaysWhatItLandsOn()
        {
            // 20 Mxb covers both spins at 5 each: 20 - 5 = 15 after the first and 15 - 5 = 10
            // after the second.
            using (var s = Open(20))
            {
                // Seed 1 lands on power crystals: at least 100.
                Play(s, 1, Shop + "slots/slots/playBtn");
                // The play button only opens the game under the mask; the cost is charged when the
                // machine itself is clicked.
                Assert.True(s.Find(Mask + "slots").activeInHierarchy);
                Click(s, Mask + "slots");
                Assert.Equal(15, G.gemPanel.Mxb);
                // Seven seconds let the reels stop and the payout land before power and the reward
                // text are read.
                s.Run("wait 7");
                Assert.Equal(100, G.crystalPanel.Power);
                Assert.Equal("x 100", s.Text(Mask + "rewardBg/rewardText"));
                Click(s, Mask + "closeBtn");

                // Seed 4 misses: the coins go, nothing comes.
                Play(s, 4, Shop + "slots/slots/playBtn");
                Click(s, Mask + "slots");
                s.Run("wait 7");
                Assert.Equal(10, G.gemPanel.Mxb);
                Assert.Equal(100, G.crystalPanel.Power);
                // A miss leaves power at the 100 already won and keeps the reward background
                // inactive.
                Assert.False(s.Find(Mask + "rewardBg").activeSelf);
                s.AssertNoErrors();
            }
        }

        [Fact]
        public void WheelTakesThreeMxbAndGivesTheBuffItStopsOn()
        {
            // 6 Mxb pays for exactly two turns at 3 each, ending at 0.
            using (var s = Open(6))
            {
                // Seed 1 stops in the resistance sector (270..330).
                Play(s, 1, Shop + "turntable/playBtn");
                Click(s, Mask + "turntable/pointerBtn");
                Assert.Equal(3, G.gemPanel.Mxb);
                s.Run("wait 6");
                // The sector is read from the z rotation of the rewardBg transform once the spin
                // has settled.
                float z = s.Find(Mask + "turntable/rewardBg").transform.eulerAngles.z;
                Assert.InRange(z, 270f, 330f);
                Assert.True(s.Find("Canvas/buff/resistanceImage").activeSelf);
                Click(s, Mask + "closeBtn");

                // Seed 2 stops in an empty sector (210..270): no buff.
                s.Find(Mask + "turntable/rewardBg").transform.eulerAngles = Vector3.zero;
                // The wheel was set back to zero rotation just above, so the second spin also
                // starts from zero.
                Play(s, 2, Shop + "turntable/playBtn");
                Click(s, Mask + "turntable/pointerBtn");
                s.Run("wait 6");
                Assert.InRange(s.Find(Mask + "turntable/rewardBg").transform.eulerAngles.z, 210f, 270f);
                Assert.Equal(0, G.gemPanel.Mxb);
                Assert.False(s.Find("Canvas/buff/atkImage").activeSelf);
                Assert.False(s.Find("Canvas/buff/aspdImage").activeSelf);
                s.AssertNoErrors();
            }
        }

        [Fact]
        public void FruitMachineTakesTenMxbAndPaysTheCellItStopsOn()
        {
            // Trace: 20 - 10 = 10 on the first go, plus 15 won gives 25; the second go costs 10
            // and pays gems instead, leaving 15 Mxb and 10 gems.
            using (var s = Open(20))
            {
                // Seed 1 stops on cell 1: 15 Mxb.
                Play(s, 1, Shop + "fruit/playBtn");
                Click(s, Mask + "fruit/go");
                Assert.Equal(10, G.gemPanel.Mxb);
                s.Run("wait 8");
                Assert.Equal(25, G.gemPanel.Mxb);
                Assert.Equal("x 15", s.Text(Mask + "rewardBg/rewardText"));
                // The Mxb counter under the shop's slots entry shows the balance after the payout.
                Assert.Equal("25", s.Text(Shop + "slots/totalMxbText"));
                // Seed 7 stops on cell 16: 10 gems.
                Play(s, 7, Mask + "fruit/go");
                s.Run("wait 7");
                Assert.Equal(15, G.gemPanel.Mxb);
                Assert.Equal(10, G.Gem);
                s.AssertNoErrors();
            }
        }

        [Fact]
        public void ShortOfMxbTheCounterPulsesAndNoGameOpens()
        {
            // 2 Mxb is below all three prices (5, 3 and 10), so every play button must refuse.
            using (var s = Open(2))
            {
                foreach (var btn in new[] { "slots/slots/playBtn", "turntable/playBtn", "fruit/playBtn" })
                {
                    Click(s, Shop + btn);
                    Assert.False(s.Find(Mask).activeSelf);
                    // A local x scale above 1 means the counter is mid-pulse; the one-second wait
                    // lets it settle before the next button.
                    Assert.True(s.Find(Shop + "slots/totalMxbText").transform.localScale.x > 1);
                    s.Run("wait 1");
                }
                Assert.Equal(2, G.gemPanel.Mxb);
                s.AssertNoErrors();
            }
        }

        [Fact]
        public void WonBuffsApplyTheirEffectAndAreRemovedWhenTheyEnd()
        {
            // 40 Mxb covers four goes at 10 each.
            using (var s = Open(40))
            {
                var soldier = G.soldierInfoItemList[0];
                // Fixed base values make each buff a known number: SkillAtk 100 gives a BuffAtk of
                // 220, Power_lv 2 gives a produce rate of 4 that the crystal buff raises to 8, and
                // resistance 0.4 falls to 0.2.
                soldier.SkillAtk = 100;
                G.crystalPanel.Power_lv = 2;
                G.boss.resistanceValue[0] = 0.4f;
                Click(s, Shop + "fruit/playBtn");
                // Fruit cells 3, 4, 5 and 2: attack, speed, crystal and resistance, 120 s each.
                foreach (var seed in new[] { 15, 5, 12, 8 })
                {
                    Play(s, seed, Mask + "fruit/go");
                    s.Run("wait 6");
                }
                Assert.Equal(220, soldier.BuffAtk);
                Assert.Equal("(+220)", s.Text(Item + "gainAtkText"));
                // The speed buff lowers TotalAspd from 1.5 to 1.0, shown as -0.5.
                Assert.Equal(1.0f, soldier.TotalAspd, 3);
                Assert.Equal("(-0.5)", s.Text(Item + "gainAspdText"));
                Assert.Equal(8, G.crystalPanel.PowerProduceRate);
                Assert.Equal(0.2f, G.boss.resistanceValue[0], 3);
                foreach (var b in new[] { "atk", "aspd", "crystal", "resistance" })
                {
                    var icon = s.Get<Image>("Canvas/buff/" + b + "Image");
                    Assert.True(icon.gameObject.activeSelf);
                    // Four waits of 6 s have passed, so each icon's fillAmount is checked as
                    // partly spent: at least 0.5 and below 1.
                    Assert.InRange(icon.fillAmount, 0.5f, 0.999f);
                }

                // Pressing a buff icon opens its description dialog; releasing it hides the dialog
                // again.
                s.Run("press Canvas/buff/atkImage/buff_atk");
                Assert.Equal("攻击 +200%  持续120秒", s.Text("Canvas/buff/dialog/Text"));
                s.Run("release Canvas/buff/atkImage/buff_atk");
                Assert.False(s.Find("Canvas/buff/dialog").activeSelf);

                // 121 s outlasts all four 120 s buffs, so every icon must be hidden and each value
                // back at the base set above.
                s.Run("wait 121");
                foreach (var b in new[] { "atk", "aspd", "crystal", "resistance" })
                    Assert.False(s.Find("Canvas/buff/" + b + "Image").activeSelf);
                Assert.Equal(0, soldier.BuffAtk);
                // An expired attack buff leaves the gain text empty rather than showing +0.
                Assert.Equal("", s.Text(Item + "gainAtkText"));
                Assert.Equal(1.5f, soldier.TotalAspd, 3);
                Assert.Equal(4, G.crystalPanel.PowerProduceRate);
                Assert.Equal(0.4f, G.boss.resistanceValue[0], 3);
                s.AssertNoErrors();
            }
        }
    }
}
