/*
 * Drives the shop through a GameSession by clicking the bottom-bar shop button and then row buy
 * buttons, and checks the results in gold, gems, PlayerPrefs, the shop button's red point and the
 * battle roster. Each test starts from GameSession.NewGame and reads live state through the static
 * GameSession.Game, which it reads afresh after a Relaunch. A refused purchase shows no message:
 * the counter or condition badge that falls short scales above 1 and nothing is spent.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class ShopTests
    {
        /// <summary>
        /// Rows are named soldierItem_N, and buying row N sets the PlayerPrefs key soldier_N, so N
        /// is the soldier id.
        /// </summary>
        const string Rows = "Canvas/operatePanel/buyPanel/scroll/content/";
        /// <summary>
        /// The tests wait 1.1 s after changing the balance before they read this dot, so it
        /// refreshes on a delay rather than at once.
        /// </summary>
        const string RedPoint = "Canvas/operatePanel/bottomBar/buyPanelBtn/redPoint";

        /// <summary>
        /// Returns the ids in the roster's child order, not as a set, so comparing the result to
        /// {0, 1, 2} also checks the order.
        /// </summary>
        static int[] BattleIds(GameSession s)
        {
            var content = s.Find("Canvas/operatePanel/battleSoldier/content").transform;
            return Enumerable.Range(0, content.childCount).Select(i => content.GetChild(i).GetComponent<SoldierInfoItem>().soldier.id).ToArray();
        }

        [Fact]
        public void BuyingGoldSoldiersAddsThemSortedAndTheyStayBought()
        {
            using (var s = GameSession.NewGame())
            {
                var game = GameSession.Game;
                Assert.False(s.Find(RedPoint).activeSelf);
                // Gold is set directly. The red point only shows the change after the next
                // refresh, which the following wait covers.
                game.Gold = 2000;
                s.Run("wait 1.1");
                Assert.True(s.Find(RedPoint).activeSelf);

                Assert.False(s.Find("Canvas/operatePanel/buyPanel").activeSelf);
                s.Run("click Canvas/operatePanel/bottomBar/buyPanelBtn");
                // Soldier 0 earns one gold per HP it takes, so gold plus HP moves only by a price.
                long sum = game.Gold + game.boss.Hp;
                // Soldier 2 is bought before soldier 1 on purpose. The roster still comes out as
                // 0, 1, 2, which shows it is kept sorted by id rather than by purchase order.
                s.Run("click " + Rows + "soldierItem_2/buyBtn");
                s.Run("click " + Rows + "soldierItem_1/buyBtn");
                // The two purchases together cost 740 + 300 = 1040, and nothing else may move the
                // gold-plus-HP sum.
                Assert.Equal(sum - 740 - 300, game.Gold + game.boss.Hp);
                Assert.Equal(new[] { 0, 1, 2 }, BattleIds(s));
                // A bought row's button shows the label baseLanguage[86].
                Assert.Equal(game.baseLanguage[86], s.Text(Rows + "soldierItem_1/buyBtn/Text"));
                // A second click reports the button as not interactable, so a soldier can't be
                // bought twice.
                Assert.Contains("not interactable", s.Run("click " + Rows + "soldierItem_1/buyBtn"));

                s.Run("wait 2");
                // After two seconds every roster soldier, including both new ones, has dealt
                // damage.
                Assert.True(game.soldierInfoItemList.All(i => i.totalDamage > 0));
                Assert.False(s.Find(RedPoint).activeSelf);
                long gold = game.Gold;
                var s2 = s.Relaunch();
                Assert.Equal(new[] { 0, 1, 2 }, BattleIds(s2));
                // The 200 margin allows for gold earned from hits landed across the relaunch.
                Assert.InRange(GameSession.Game.Gold, gold, gold + 200);
                s2.AssertNoErrors();
            }
        }

        [Fact]
        public void ASoldierIsRefusedWithoutItsConditionOrEnoughGemsOrGold()
        {
            using (var s = GameSession.NewGame())
            {
                var game = GameSession.Game;
                string buy = "click " + Rows + "soldierItem_4/buyBtn";
                s.Run("click Canvas/operatePanel/bottomBar/buyPanelBtn");
                // With the starting gold, soldier 3 is refused: its key stays 0 and the gold
                // counter pulses.
                s.Run("click " + Rows + "soldierItem_3/buyBtn");
                Assert.Equal(0, PlayerPrefs.GetInt("soldier_3"));
                Assert.True(game.goldText.transform.localScale.x > 1);
                // Soldier 4 costs 50 gems and needs soldier 3.
                game.Gem = 100;
                s.Run(buy);
                Assert.Equal(100, game.Gem);
                Assert.True(s.Find(Rows + "soldierItem_4/condition").transform.localScale.x > 1);
                // The gem counter stays at scale 1: only the unmet condition is flagged, not the
                // gems.
                Assert.Equal(1f, game.gemText.transform.localScale.x);

                game.Gold = 1800;
                // Buying soldier 3 meets soldier 4's condition, and its condition badge hides.
                s.Run("click " + Rows + "soldierItem_3/buyBtn");
                Assert.False(s.Find(Rows + "soldierItem_4/condition").activeSelf);
                // One gem short of the price: nothing is spent, the gem counter pulses, and
                // soldier 4 doesn't join the roster.
                game.Gem = 49;
                s.Run(buy);
                Assert.Equal(49, game.Gem);
                Assert.True(game.gemText.transform.localScale.x > 1);
                Assert.Equal(0, PlayerPrefs.GetInt("soldier_4"));
                Assert.DoesNotContain(game.soldierInfoItemList, i => i.soldier.id == 4);

                // Exactly the price is enough. The red point lights once that becomes affordable,
                // and the purchase takes the gems to 0.
                game.Gem = 50;
                s.Run("wait 1.1");
                Assert.True(s.Find(RedPoint).activeSelf);
                s.Run(buy);
                Assert.Equal(0, game.Gem);
                Assert.Equal(1, PlayerPrefs.GetInt("soldier_4"));
                s.AssertNoErrors();
            }
        }
    }
}
