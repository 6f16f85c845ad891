using Stubs;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class StartTests
    {
        [Fact]
        public void FirstLaunchGoesThroughTheStoryIntoANewGame()
        {
            using (var s = GameSession.NewGame())
            {
                var game = GameSession.Game;
                Assert.Equal(1, game.soldierInfoItemList.Count);
                Assert.Equal(0, game.soldierInfoItemList[0].soldier.id);
                Assert.Equal("0", game.boss.bossID);
                Assert.Equal(0, game.Gem);
                Assert.True(s.Find("Canvas/guidePanel").activeSelf);
                s.AssertNoErrors();
            }
        }
    }
}
