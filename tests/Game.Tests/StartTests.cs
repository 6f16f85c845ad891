/*
 * Covers the launch flow. A fresh install plays the logo and the story and then opens a new game,
 * while a later launch goes straight to the saved game. The game writes gold, boss HP and
 * outlineTime to PlayerPrefs every minute, on pause and on quit. new GameSession() starts at the
 * logo scene, GameSession.NewGame starts in a running new game, and Runtime.SceneName shows which
 * scene is current.
 */
using System.Linq;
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
                // A new game has only soldier 0, faces boss "0", holds no gems and shows the guide
                // panel.
                Assert.Equal(1, game.soldierInfoItemList.Count);
                Assert.Equal(0, game.soldierInfoItemList[0].soldier.id);
                Assert.Equal("0", game.boss.bossID);
                Assert.Equal(0, game.Gem);
                Assert.True(s.Find("Canvas/guidePanel").activeSelf);
                // Gold starts at 0 and boss 0 at its full 500 HP; soldier 0 earns one gold a hit.
                s.Run("wait 2");
                Assert.True(game.boss.Hp < 500);
                // Every point of HP lost became one gold, so the two always add up to 500.
                Assert.Equal(500, game.boss.Hp + game.Gold);
                Assert.Equal(game.Gold.ToString(), s.Text("Canvas/topBar/gold/Text"));
                s.AssertNoErrors();
            }
        }

        [Fact]
        public void TheLogoPiecesMergeBeforeTheNextSceneOpens()
        {
            using (var s = new GameSession())
            {
                // Pieces 1, 2 merge into 0; 4, 5 into 3; 7, 8 into 6. They start apart.
                var pieces = Enumerable.Range(0, 9).Select(i => s.Find("Canvas/img_" + i).transform).ToArray();
                // The pieces are spread 100 apart so that merging has real distance to cover.
                for (int i = 0; i < 9; i++) pieces[i].position = new Vector3(100 * i, 0, 0);
                s.Run("wait 2");
                float gap = 0;
                while (Runtime.SceneName == "logo")
                {
                    // Sums the distances from piece 1 to piece 0 and from piece 8 to piece 6. The
                    // last value is taken on the frame before the scene changes.
                    gap = System.Math.Abs(pieces[1].position.x - pieces[0].position.x) + System.Math.Abs(pieces[8].position.x - pieces[6].position.x);
                    s.Run("wait 0.02");
                }
                // The scene opens on the frame the half-second merge ends; a frame before, the
                // pieces are within a unit of it.
                Assert.InRange(gap, 0f, 1f);
                s.AssertNoErrors();
            }
        }

        [Fact]
        public void TheStoryPlaysToItsEndAndOpensTheGameByItself()
        {
            using (var s = new GameSession())
            {
                // At 45 s the story is still running. By 48 s it has opened the game with no
                // input.
                s.Run("wait 45");
                Assert.Equal("story", Runtime.SceneName);
                s.Run("wait 3");
                Assert.Equal("game", Runtime.SceneName);
                Assert.Single(GameSession.Game.soldierInfoItemList);
                s.AssertNoErrors();
            }
        }

        [Fact]
        public void ALaterLaunchGoesStraightToTheSavedGame()
        {
            using (var s = GameSession.NewGame())
            {
                GameSession.Game.Gold = 5000;
                GameSession.Game.Gem = 7;
                // The flag is written straight into the prefs, and the relaunch picks it up as an
                // owned soldier.
                PlayerPrefs.SetInt("soldier_2", 1);
                s.Run("wait 1");
                long hp = GameSession.Game.boss.Hp;
                var s2 = s.Relaunch();
                var game = GameSession.Game;
                Assert.Equal(new[] { 0, 2 }, game.soldierInfoItemList.Select(i => i.soldier.id));
                // The 100 margins allow for hits landed across the relaunch, which raise gold and
                // lower boss HP.
                Assert.InRange(game.Gold, 5000, 5100);
                Assert.InRange(game.boss.Hp, hp - 100, hp);
                Assert.Equal(7, game.Gem);
                s2.AssertNoErrors();
            }
        }

        [Fact]
        public void TheGameSavesEveryMinuteAndOnPauseAndQuit()
        {
            using (var s = GameSession.NewGame())
            {
                var game = GameSession.Game;
                // At 58.5 s nothing has been saved yet: gold is still "0" and outlineTime is
                // absent. By 59.5 s the save has run.
                s.Run("wait 58.5");
                Assert.Equal("0", PlayerPrefs.GetString("gold"));
                Assert.False(PlayerPrefs.HasKey("outlineTime"));
                s.Run("wait 1");
                Assert.True(long.Parse(PlayerPrefs.GetString("gold")) > 0);
                Assert.True(long.Parse(PlayerPrefs.GetString("boss_0")) < 500);
                Assert.True(PlayerPrefs.HasKey("outlineTime"));

                game.Gold = 42;
                // A pause writes the current values at once, with boss HP stored under boss_ plus
                // the boss id.
                s.Run("pause");
                Assert.Equal("42", PlayerPrefs.GetString("gold"));
                Assert.Equal(game.boss.Hp.ToString(), PlayerPrefs.GetString("boss_" + game.boss.bossID));
                game.Gold = 43;
                // Quitting also saves, so the later value of 43 overwrites 42.
                s.Run("quit");
                Assert.Equal("43", PlayerPrefs.GetString("gold"));
                s.AssertNoErrors();
            }
        }
    }
}
