/*
 * Checks the tappable bonus enemy: the buff or payout each kind gives, that a tap removes it so a
 * reward can't be taken twice, and when an untapped one comes and leaves. SummonAndTap spawns one
 * through Manager.Summon, overwrites its kind before tapping, and expects a second click to find
 * nothing.
 */
using Stubs;
using Xunit;

namespace Game.Tests
{
    public class BuffBossTests
    {
        const string BuffBossPath = "Canvas/bg/buffBoss(Clone)";

        /// <summary>Summons a bonus enemy of the given kind and taps it twice.</summary>
        static void SummonAndTap(GameSession s, BuffBoss.Type type)
        {
            // The kind rolled at spawn is overwritten before the tap, so the reward is the one
            // chosen here.
            GameSession.Game.Summon();
            s.Get<BuffBoss>(BuffBossPath).type = type;
            Assert.StartsWith("clicked", s.Run("click " + BuffBossPath));
            Assert.Null(Runtime.Find(BuffBossPath));
            // A second click reports no object, so the reward can't be taken twice.
            Assert.StartsWith("no object", s.Run("click " + BuffBossPath));
        }

        [Fact]
        public void ATappedBonusEnemyGrantsItsRewardOnce()
        {
            using (var s = GameSession.NewGame())
            {
                var game = GameSession.Game;
                var soldier = game.soldierInfoItemList[0];
                // Race 0 resistance 0.4 and crystal level 3 give the Resistance and Crystal buffs
                // something to act on: 0.4 halves to 0.2 and powerBuff becomes 6.
                game.boss.resistanceValue[0] = 0.4f;
                game.crystalPanel.Power_lv = 3;

                SummonAndTap(s, BuffBoss.Type.Atk);
                Assert.True(s.Find("Canvas/buff/atkImage").activeSelf);
                // The ATK buff doubles the panel ATK, and the speed buff is 0.5.
                Assert.Equal(soldier.PanelAtk * 2, soldier.BuffAtk);
                SummonAndTap(s, BuffBoss.Type.Aspd);
                Assert.True(s.Find("Canvas/buff/aspdImage").activeSelf);
                Assert.Equal(0.5f, soldier.BuffAspd);
                SummonAndTap(s, BuffBoss.Type.Crystal);
                Assert.True(s.Find("Canvas/buff/crystalImage").activeSelf);
                Assert.Equal(6, game.crystalPanel.powerBuff);
                SummonAndTap(s, BuffBoss.Type.Resistance);
                Assert.True(s.Find("Canvas/buff/resistanceImage").activeSelf);
                Assert.Equal(0.2f, game.boss.resistanceValue[0]);
                // The four pickups fly in at once; each icon hides when its own flight ends.
                s.Run("wait 2");
                foreach (var icon in new[] { "atk", "aspd", "crystal", "resistance" })
                    Assert.False(s.Find("Canvas/buffAnim/" + icon).activeSelf, icon);
                Assert.False(s.Find("Canvas/buffAnim").activeSelf);

                // Gold is compared with boss HP summed in, so the GoldReward amount is expected
                // across the two together.
                long sum = game.Gold + game.boss.Hp;
                long reward = game.gemPanel.transform.Find("mask").GetComponent<GameReward>().GoldReward();
                SummonAndTap(s, BuffBoss.Type.Gold);
                Assert.Equal(sum + reward, game.Gold + game.boss.Hp);

                int mxb = game.gemPanel.Mxb;
                SummonAndTap(s, BuffBoss.Type.Mxb);
                // Pays gemReward plus 5 Mxb and shows an animation that is gone 1.4 s later.
                Assert.Equal(mxb + GameReward.gemReward + 5, game.gemPanel.Mxb);
                Assert.NotNull(Runtime.Find("Canvas/rewardMxbAnim(Clone)"));
                s.Run("wait 1.4");
                Assert.Null(Runtime.Find("Canvas/rewardMxbAnim(Clone)"));
                s.AssertNoErrors();
            }
        }

        [Fact]
        public void AnUntappedBonusEnemyComesWithinAMinuteAndAHalfAndLeavesAfterTenSeconds()
        {
            // A fixed seed makes the spawn time the same on every run.
            Runtime.Seed(3);
            using (var s = GameSession.NewGame())
            {
                // NewGame has run 1 s of the game; the enemy comes 60 to 99 s after it started.
                int tenths = 0;
                // Polls in 0.1 s steps, giving up after 1000 (100 s).
                while (Runtime.Find(BuffBossPath) == null && tenths < 1000)
                {
                    s.Run("wait 0.1");
                    tenths++;
                }
                // 590–990 tenths after NewGame's 1 s is 60–100 s into the game.
                Assert.InRange(tenths, 590, 990);
                // Still there at 9.8 s and gone by 10.1 s, so it stays about ten seconds.
                s.Run("wait 9.8");
                Assert.NotNull(Runtime.Find(BuffBossPath));
                s.Run("wait 0.3");
                Assert.Null(Runtime.Find(BuffBossPath));
                s.AssertNoErrors();
            }
        }
    }
}
