/*
 * Checks the offline earnings panel by quitting and relaunching a session, or by pausing and
 * resuming one, with the saved outlineTime moved into the past. LaunchAfter also stores a very
 * large boss_0 value before relaunching, and Rows reads the OutlineGrid rows from the list panel's
 * content in child order. The tests cover a two-hour launch with its doubled ad payout, the
 * eight-hour cap paid by cancel, time lost from the network, and an ad that must load before the
 * panel offers it.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class OfflineTests
    {
        const string Panel = "Canvas/outlinePanel";

        // Quits, then makes the last save `away` old (a boss too strong to die from it) and launches again.
        static GameSession LaunchAfter(GameSession s, TimeSpan away)
        {
            s.Run("quit");
            PlayerPrefs.SetString("boss_0", "1000000000000");
            // The time is written as local-time text from DateTime.ToString.
            PlayerPrefs.SetString("outlineTime", DateTime.Now.Subtract(away).ToString());
            return s.Relaunch();
        }

        static OutlineGrid[] Rows()
        {
            var content = GameSession.Game.outlineListPanel.transform.Find("bg/view/content");
            // Rows come back in the content's child order, which the tests read as display order.
            return Enumerable.Range(0, content.childCount).Select(i => content.GetChild(i).GetComponent<OutlineGrid>()).ToArray();
        }

        [Fact]
        public void LaunchAfterTwoHoursShowsEarningsAndTheAdPaysDoubleGold()
        {
            using (var first = GameSession.NewGame())
            {
                // Setting soldier_1 and power_lv before the relaunch gives two earning soldiers,
                // hence two rows, and a power figure other than 0.
                PlayerPrefs.SetInt("soldier_1", 1);
                PlayerPrefs.SetInt("power_lv", 1);
                using (var s = LaunchAfter(first, TimeSpan.FromHours(2)))
                {
                    var game = GameSession.Game;
                    Assert.True(s.Find(Panel + "/listBg/adsBtn").activeInHierarchy);
                    var rows = Rows();
                    Assert.Equal(2, rows.Length);
                    Assert.True(rows[0].damage > rows[1].damage, "highest first");
                    long damage = rows.Sum(r => r.damage);
                    // Two hours are 7200 s, so total damage must be the summed DPS times about
                    // that; the 7199..7260 range leaves a little slack around the saved time.
                    Assert.InRange(damage, (long)(game.soldierInfoItemList.Sum(i => i.DPS) * 7199), (long)(game.soldierInfoItemList.Sum(i => i.DPS) * 7260));
                    // The gold label shows the damage formatted by NumShow.
                    Assert.Equal(game.NumShow(damage.ToString()), s.Text(Panel + "/listBg/gold/Text"));
                    Assert.NotEqual("0", s.Text(Panel + "/listBg/power/Text"));

                    s.Run("click " + Panel + "/listBg/outlineListBtn");
                    Assert.True(s.Find("Canvas/outlineListPanel").activeSelf);

                    // Soldiers 0 and 1 earn gold at rate 1, so the offline gold is the damage.
                    long before = game.Gold;
                    s.Run("click " + Panel + "/listBg/adsBtn");
                    Assert.False(s.Find(Panel).activeSelf);
                    s.Run("wait 0.1");
                    // The ad pays twice the offline gold, with 100 of slack for gold earned during
                    // the short wait.
                    Assert.InRange(game.Gold - before, 2 * damage, 2 * damage + 100);
                    s.AssertNoErrors();
                }
            }
        }
    

        [Fact]
        public void ResumeAfterLongAwayPaysAtMostEightHoursAndCancelPaysThePlainAmount()
        {
            using (var first = GameSession.NewGame())
            using (var s = LaunchAfter(first, TimeSpan.FromMinutes(9)))
            {
                // The panel is raised afterwards by a pause and resume with a twenty-hour gap.
                Assert.False(s.Find(Panel).activeSelf, "nine minutes away earns nothing");
                s.Run("pause");
                PlayerPrefs.SetString("outlineTime", DateTime.Now.AddHours(-20).ToString());
                s.Run("resume");
                s.Run("wait 0.1");
                Assert.True(s.Find(Panel + "/listBg/cancelBtn").activeInHierarchy);
                var game = GameSession.Game;
                // Twenty hours away is capped at eight: damage = DPS × 8 × 3600 = DPS × 28800,
                // which must equal the first row.
                long damage = (long)(game.soldierInfoItemList[0].DPS * 8 * 3600);
                Assert.Equal(damage, Rows()[0].damage);

                long gold = game.Gold, hp = game.boss.Hp;
                // Cancel pays the plain amount: gold rises and boss Hp falls by the capped damage,
                // each with 100 of slack.
                s.Run("click " + Panel + "/listBg/cancelBtn");
                Assert.False(s.Find(Panel).activeSelf);
                Assert.InRange(game.Gold - gold, damage, damage + 100);
                Assert.InRange(hp - game.boss.Hp, damage, damage + 100);
                s.AssertNoErrors();
            }
        }
    

        [Fact]
        public void EarningsCountNoTimeWhenTheNetworkTimeIsLostBeforeTheAdLoads()
        {
            using (var s = GameSession.NewGame())
            {
                var game = GameSession.Game;
                // The gem ad is watched before the pause, so no ad is loaded when the resume
                // happens.
                s.Run("click Canvas/operatePanel/bottomBar/gemPanelBtn");
                s.Run("click Canvas/operatePanel/gemPanel/bg/scroll/content/gemAds/watchBtn");
                s.Run("pause");
                PlayerPrefs.SetString("outlineTime", DateTime.Now.AddHours(-1).ToString());
                s.Run("resume");
                Assert.True(s.Find(Panel + "/title").activeSelf);
                // The resume's other time request comes back empty while the ad loads.
                game.urlTime = DateTime.MinValue;
                s.Run("wait 0.1");
                Assert.Equal("0", s.Text(Panel + "/listBg/gold/Text"));
                Assert.Equal(0, Rows()[0].damage);
                long gold = game.Gold, hp = game.boss.Hp;
                s.Run("click " + Panel + "/listBg/cancelBtn");
                // With zero time counted, cancelling changes neither gold nor boss Hp.
                Assert.Equal(gold, game.Gold);
                Assert.Equal(hp, game.boss.Hp);
                s.AssertNoErrors();
            }
        }

        [Fact]
        public void ResumeRightAfterAnotherAdWaitsForTheNextAdToLoad()
        {
            // The gem ad uses up the loaded ad, so BackGame preloads and the load tells the open panel.
            using (var s = GameSession.NewGame())
            {
                s.Run("click Canvas/operatePanel/bottomBar/gemPanelBtn");
                s.Run("click Canvas/operatePanel/gemPanel/bg/scroll/content/gemAds/watchBtn");
                s.Run("pause");
                PlayerPrefs.SetString("outlineTime", DateTime.Now.AddHours(-1).ToString());
                s.Run("resume");
                // The 0.2 s wait gives the preloaded ad time to load and show the panel's ads
                // button.
                s.Run("wait 0.2");
                Assert.True(s.Find(Panel + "/listBg/adsBtn").activeInHierarchy);
                s.AssertNoErrors();
            }
        }
    }
}
