/*
 * Exercises the settings panel and the features around it: music, language, memory mode, the
 * offline and online damage lists, sharing and its daily reward, redeem codes, the rate prompt,
 * the exit dialog, the first-launch guide, and analytics with the banner timer. Open clicks the
 * settings button and returns the same session, so it can wrap NewGame or Relaunch inline. Choices
 * that must survive are checked through PlayerPrefs and by relaunching, which has to restore what
 * the first session saved. ShownDamage and OnlineNames read visible Text children of the scene, so
 * assertions match what the player would see.
 */
using System.IO;
using System.Linq;
using Stubs;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class SettingsTests
    {
        /// <summary>
        /// C is the settings panel's scrolling content, where its buttons live; Rate is the rate
        /// prompt, which exists as a cloned instance only while it is shown.
        /// </summary>
        const string Set = "Canvas/operatePanel/setPanel/";
        const string C = Set + "Image/view/content/";
        const string Rate = "Canvas/ratePanel(Clone)/";

        static GameSession Open(GameSession s)
        {
            s.Run("click Canvas/operatePanel/bottomBar/setPanelBtn");
            return s;
        }

        // Damage numbers on the boss still in sight.
        static int ShownDamage(GameSession s)
        {
            var bg = s.Find("Canvas/bg").transform;
            // A damage number counts only when it is a Text child of Canvas/bg whose text starts
            // with a minus sign and whose alpha is above zero, so numbers that have faded out are
            // ignored.
            return Enumerable.Range(0, bg.childCount).Select(i => bg.GetChild(i).GetComponent<Text>())
                .Count(t => t != null && t.text.StartsWith("-") && t.color.a > 0);
        }

        static string[] OnlineNames(GameSession s)
        {
            var content = s.Find("Canvas/onlineListPanel/bg/view/content").transform;
            // Names are read in child order from each row's nameText, so the array follows the
            // on-screen sort.
            return Enumerable.Range(0, content.childCount).Select(i => content.GetChild(i).Find("nameText").GetComponent<Text>().text).ToArray();
        }

        [Fact]
        public void MusicOffStopsTheClipAndOnPlaysATrackAgain()
        {
            using (var s = Open(GameSession.NewGame()))
            {
                var audio = GameSession.Game._audio;
                Assert.True(audio.isPlaying);
                s.Run("click " + C + "musicBtn");
                // Waiting three seconds shows that nothing starts a next track once music is off.
                s.Run("wait 3");
                Assert.False(audio.isPlaying, "no track after the clip's end either");
                // The music choice is kept as 0 or 1 under the music key.
                Assert.Equal(0, PlayerPrefs.GetInt("music"));
                s.Run("click " + C + "musicBtn");
                s.Run("wait 0.1");
                Assert.True(audio.isPlaying);
                Assert.Equal(1, PlayerPrefs.GetInt("music"));
                s.AssertNoErrors();
            }
        }

        [Fact]
        public void LanguageSwitchRedrawsTheLabelsAndIsKept()
        {
            using (var first = Open(GameSession.NewGame()))
            {
                Assert.Equal("音乐", first.Text(C + "musicBtn/Text"));
                first.Run("click " + C + "languageBtn");
                // The labels change as soon as the language button is clicked, without reopening
                // the panel.
                Assert.Equal("Music", first.Text(C + "musicBtn/Text"));
                Assert.Equal("Redeem code", first.Text(C + "CDKeyBtn/Text"));
                using (var s = Open(first.Relaunch()))
                {
                    // After a relaunch the English choice is restored into languageType and the
                    // labels are drawn in it from the start.
                    Assert.Equal(Manager.LanguageType.English, GameSession.Game.languageType);
                    Assert.Equal("Share", s.Text(C + "shareBtn/Text"));
                    s.AssertNoErrors();
                }
            }
        }

        [Fact]
        public void SettingsOpenTheOfflineListAndTheBossResistance()
        {
            using (var s = Open(GameSession.NewGame()))
            {
                s.Run("click " + C + "outlineListBtn");
                // List titles come from baseLanguage by index, so the text is compared with the
                // table entry rather than a literal.
                Assert.Equal(GameSession.Game.baseLanguage[51], s.Text("Canvas/outlineListPanel/bg/Text"));
                s.Run("click Canvas/outlineListPanel/bg/closeBtn");
                // The 0.4 s wait lets the panel finish closing before it is checked as inactive.
                s.Run("wait 0.4");
                Assert.False(s.Find("Canvas/outlineListPanel").activeSelf);
                s.Run("click " + C + "bossBtn");
                Assert.True(s.Find("Canvas/bossResistancePanel").activeSelf);
                Assert.StartsWith("第1轮  首领1  剩余19个", s.Text("Canvas/bossResistancePanel/bossNum"));
                s.AssertNoErrors();
            }
        }

        [Fact]
        public void MemoryModeHidesDamageNumbersAndIsKept()
        {
            using (var first = Open(GameSession.NewGame()))
            {
                // Memory mode is switched on before the tap on the boss, so that tap spawns no
                // damage numbers.
                first.Run("click " + C + "memoryBtn");
                Assert.Equal(1, PlayerPrefs.GetInt("memory"));
                first.Run("wait 1.1");
                first.Run("click Canvas/bg");
                Assert.Equal(0, ShownDamage(first));
                using (var s = Open(first.Relaunch()))
                {
                    s.Run("wait 1.1");
                    s.Run("click Canvas/bg");
                    Assert.Equal(0, ShownDamage(s));
                    s.Run("click " + C + "memoryBtn");
                    s.Run("click Canvas/bg");
                    // Switching memory mode off again makes the next tap show damage numbers and
                    // stores 0.
                    Assert.True(ShownDamage(s) > 0);
                    Assert.Equal(0, PlayerPrefs.GetInt("memory"));
                    s.AssertNoErrors();
                }
            }
        }

        [Fact]
        public void OnlineDamageListsEachSoldierHighestFirst()
        {
            using (var first = GameSession.NewGame())
            {
                PlayerPrefs.SetInt("soldier_1", 1);
                PlayerPrefs.SetInt("soldier_2", 1);
                using (var s = Open(first.Relaunch()))
                {
                    var list = GameSession.Game.soldierInfoItemList;
                    string[] names = list.Select(i => i.soldier.name).ToArray();
                    // Damage of 100, 3000 and 2000 sorts the soldiers as 1, 2, 0.
                    list[0].totalDamage = 100; list[1].totalDamage = 3000; list[2].totalDamage = 2000;
                    s.Run("click " + C + "onlineDamageBtn");
                    Assert.Equal(GameSession.Game.baseLanguage[83], s.Text("Canvas/onlineListPanel/bg/Text"));
                    Assert.Equal(new[] { names[1], names[2], names[0] }, OnlineNames(s));

                    // Opened again, the list reuses its rows and sorts them anew.
                    s.Run("click Canvas/onlineListPanel/bg/closeBtn");
                    s.Run("wait 0.4");
                    // Raising soldier 0 to 9000 puts it first on reopening, giving 0, 1, 2.
                    list[0].totalDamage = 9000;
                    s.Run("click " + C + "onlineDamageBtn");
                    Assert.Equal(new[] { names[0], names[1], names[2] }, OnlineNames(s));
                    s.AssertNoErrors();
                }
            }
        }

        [Fact]
        public void ShareSendsTheScreenshotAndPaysTodaysRewardOnce()
        {
            using (var first = Open(GameSession.NewGame()))
            {
                var game = GameSession.Game;
                long gold = game.Gold;
                first.Run("click " + C + "shareBtn");
                first.Run("wait 0.1");
                // Sharing writes a screenshot named Game.png into the session's data directory.
                Assert.True(File.Exists(Path.Combine(first.DataDir, "Game.png")));
                // The first share of the day pays 10000 gold (with 100 of slack) and 5 gems, then
                // hides the reward_0 label.
                Assert.InRange(game.Gold - gold, 10000, 10100);
                Assert.Equal(5, game.Gem);
                Assert.False(first.Find(C + "shareBtn/reward_0_Text").activeSelf);
                // A second share on the same day pays no more gems and the share count stays at 1.
                first.Run("click " + C + "shareBtn");
                first.Run("wait 0.1");
                Assert.Equal(5, game.Gem);
                Assert.Equal(1, PlayerPrefs.GetInt("share"));
                using (var s = Open(first.Relaunch()))
                {
                    // After a relaunch the next label, reward_1, stays hidden and sharing still
                    // pays no gems, because today's reward was already taken.
                    Assert.False(s.Find(C + "shareBtn/reward_1_Text").activeSelf, "hidden until tomorrow");
                    s.Run("click " + C + "shareBtn");
                    s.Run("wait 0.1");
                    Assert.Equal(5, GameSession.Game.Gem);
                    s.AssertNoErrors();
                }
            }
        }

        [Fact]
        public void ShareRewardGrowsTenfoldPaysMxbAfterTheFirstAndStopsAtSevenShares()
        {
            using (var first = GameSession.NewGame())
            {
                // A saved share count of 7 puts the reward at its last step: the label shows
                // 100000000000, gold rises by that much, and the payout brings 5 Mxb and no gems.
                PlayerPrefs.SetInt("share", 7);
                using (var s = Open(first.Relaunch()))
                {
                    var game = GameSession.Game;
                    Assert.Equal("+100000000000", s.Text(C + "shareBtn/reward_0_Text"));
                    long gold = game.Gold;
                    s.Run("click " + C + "shareBtn");
                    s.Run("wait 0.1");
                    Assert.InRange(game.Gold - gold, 100000000000, 100000000100);
                    Assert.Equal(5, game.gemPanel.Mxb);
                    Assert.Equal(0, game.Gem);
                    // The share count does not rise past 7.
                    Assert.Equal(7, PlayerPrefs.GetInt("share"));
                    s.AssertNoErrors();
                }
            }
        }

        [Fact]
        public void RedeemCodeRefusesAWrongCodeAndAnEmptyFieldAndPaysNothing()
        {
            using (var s = Open(GameSession.NewGame()))
            {
                var game = GameSession.Game;
                // said keeps the hint shown after each confirm, or "no hint" when the hint page is
                // inactive, so both attempts are compared at once.
                string[] said = new string[2];
                string[] codes = { "NOT_A_CODE", "" };
                for (int i = 0; i < 2; i++)
                {
                    s.Run("click " + C + "CDKeyBtn");
                    s.Run("wait 0.3");
                    // The second code is empty, so nothing is typed into the field before
                    // confirming.
                    s.Run("type " + Set + "CDKey/input " + codes[i]);
                    s.Run("click " + Set + "CDKey/confirmBtn");
                    s.Run("wait 0.3");
                    said[i] = s.Find(Set + "hintPage").activeSelf ? s.Text(Set + "hintPage/errorText") : "no hint";
                    // The 3.5 s wait separates this attempt from the next one.
                    s.Run("wait 3.5");
                }
                Assert.Equal(new[] { "兑换码无效", "兑换码无效" }, said);
                Assert.Equal(0, game.Gem);
                Assert.True(game.Gold < 100000);
                // No code was accepted, so the CDKey key stays 0, no gems arrive and gold stays
                // under 100000.
                Assert.Equal(0, PlayerPrefs.GetInt("CDKey"));
                s.AssertNoErrors();
            }
        }

        [Fact]
        public void RatePromptAfterTenMinutesOpensTheStoreForFourStarsAndNeverAsksAgain()
        {
            using (var first = GameSession.NewGame())
            {
                // At 590 s the prompt is not up yet; 15 more seconds take the session past 600 s,
                // where it appears.
                first.Run("wait 590");
                Assert.Null(Runtime.Find(Rate + "rateBtn"));
                first.Run("wait 15");
                // The last click sets the rating: star_3 lights stars 0 to 3, four in all, even
                // though star_4 was clicked first.
                first.Run("click " + Rate + "star_4");
                first.Run("click " + Rate + "star_3");
                Assert.Equal(new[] { true, true, true, true, false },
                    Enumerable.Range(0, 5).Select(i => first.Find(Rate + "star_" + i + "/Image").activeSelf));
                first.Run("click " + Rate + "rateBtn");
                // Four stars open the store page once and the prompt is destroyed.
                Assert.Equal(new[] { "https://www.taptap.com/app/YOUR_TAPTAP_APP_ID" }, Runtime.OpenedUrls);
                Assert.Null(Runtime.Find(Rate + "rateBtn"));
                using (var s = first.Relaunch())
                {
                    // After the first answer the prompt does not come back, even 610 s into a
                    // relaunched session.
                    s.Run("wait 610");
                    Assert.Null(Runtime.Find(Rate + "rateBtn"));
                    s.AssertNoErrors();
                }
            }
        }

        [Fact]
        public void RateWithFewStarsJustClosesAndTheAppStoreChannelOpensApples()
        {
            using (var first = GameSession.NewGame())
            {
                first.Run("wait 601");
                first.Run("click " + Rate + "star_2");
                // star_2 lights three stars, too few to open a store: the prompt just closes, no
                // address is opened and rate is still stored as 1.
                first.Run("click " + Rate + "rateBtn");
                first.Run("wait 0.4");
                Assert.Null(Runtime.Find(Rate + "rateBtn"));
                Assert.Empty(Runtime.OpenedUrls);
                Assert.Equal(1, PlayerPrefs.GetInt("rate"));

                // Clearing rate lets the prompt appear again in the relaunched session.
                PlayerPrefs.SetInt("rate", 0);
                using (var s = first.Relaunch())
                {
                    // The channel is set on the component of the SDK-tagged object; with
                    // Channel.AppStore the same rating opens a different store address.
                    GameObject.FindGameObjectWithTag("SDK").GetComponent<UM>().channel = Channel.AppStore;
                    s.Run("wait 601");
                    s.Run("click " + Rate + "star_3");
                    s.Run("click " + Rate + "rateBtn");
                    Assert.Equal(new[] { "itms-apps://itunes.apple.com/cn/app/idYOUR_APPSTORE_APP_ID" }, Runtime.OpenedUrls);
                    s.AssertNoErrors();
                }
            }
        }

        [Fact]
        public void EscapeAsksToLeaveCancelStaysAndConfirmSavesAndQuits()
        {
            using (var s = GameSession.NewGame())
            {
                Assert.False(s.Find("Canvas/exitPanel").activeSelf);
                s.Run("key escape");
                Assert.True(s.Find("Canvas/exitPanel").activeSelf);
                Assert.Equal(GameSession.Game.baseLanguage[17], s.Text("Canvas/exitPanel/cancelBtn/Text"));
                s.Run("click Canvas/exitPanel/cancelBtn");
                Assert.False(s.Find("Canvas/exitPanel").activeSelf);
                Assert.False(s.Host.HasQuit);

                // A distinctive gold value shows that confirming saves before quitting: the saved
                // prefs file must contain gold as the string 77.
                GameSession.Game.Gold = 77;
                s.Run("key escape");
                // The click's output must report the quit, and the host records it.
                Assert.Contains("the game quit", s.Run("click Canvas/exitPanel/confirmBtn"));
                Assert.True(s.Host.HasQuit);
                Assert.Contains("gold=s:77", File.ReadAllLines(Path.Combine(s.DataDir, "PlayerPrefs.txt")));
                s.AssertNoErrors();
            }
        }

        [Fact]
        public void GuideWalksTheFirstLaunchThroughOnceAndLaterLaunchesSkipIt()
        {
            using (var first = GameSession.NewGame())
            {
                // G is the guide panel's path prefix, local to this test.
                const string G = "Canvas/guidePanel/";
                var lang = GameSession.Game.baseLanguage;
                // Each guide step is told apart by its title, a baseLanguage entry, and moves on
                // only after the action it asks for.
                Assert.Equal(lang[101], first.Text(G + "openScreen/welcome"));
                first.Run("click " + G + "openScreen/startGame");
                first.Run("wait 0.4");
                Assert.Equal(lang[104], first.Text(G + "title/Text"));
                first.Run("click Canvas/operatePanel/battleSoldier/content/soldierInfoItem(Clone)");
                first.Run("wait 0.4");
                Assert.Equal(lang[105], first.Text(G + "title/Text"));
                first.Run("drag Canvas/operatePanel/soldierPanel/scroll/content 0 600");
                first.Run("wait 0.4");
                Assert.Equal(lang[106], first.Text(G + "title/Text"));
                // Four taps on the boss leave the step unchanged; the fifth advances it, so this
                // step needs five taps.
                for (int i = 0; i < 4; i++) first.Run("click Canvas/bg");
                first.Run("wait 0.4");
                Assert.Equal(lang[106], first.Text(G + "title/Text"));
                first.Run("click Canvas/bg");
                first.Run("wait 0.4");
                Assert.Equal(lang[107], first.Text(G + "title/Text"));
                first.Run("click Canvas/operatePanel/bottomBar/buyPanelBtn");
                first.Run("wait 0.4");
                Assert.Equal(lang[108], first.Text(G + "title/Text"));
                // After the last step the guide panel is destroyed within 4.5 s and guide is
                // stored as 1, so a relaunch never builds it.
                first.Run("wait 4.5");
                Assert.Null(Runtime.Find("Canvas/guidePanel"));
                Assert.Equal(1, PlayerPrefs.GetInt("guide"));
                using (var s = first.Relaunch())
                {
                    Assert.Null(Runtime.Find("Canvas/guidePanel"));
                    s.AssertNoErrors();
                }
            }
        }

        [Fact]
        public void AnalyticsStartWithTheChannelAndBossTapsDriveTheBanner()
        {
            using (var s = GameSession.NewGame())
            {
                // The analytics start is recorded as a call string that carries the app key and
                // the channel name.
                Assert.Contains("StartWithAppKeyAndChannelId YOUR_UMENG_APP_KEY_2 TapTap", Umeng.Analytics.calls);
                var ads = GameSession.Game.yomob;
                s.Run("wait 600");
                // The banner first shows after 600 s.
                Assert.True(ads.bannerShow);
                s.Run("click Canvas/bg");
                s.Run("wait 0.04");
                // A tap closes the shown banner.
                Assert.False(ads.bannerShow, "a tap closes the shown banner");
                s.Run("click Canvas/bg");
                // 599 s after the second tap the banner is still hidden, and two seconds later it
                // shows, so the ten-minute timer restarts from a tap.
                s.Run("wait 599");
                Assert.False(ads.bannerShow);
                s.Run("wait 2");
                Assert.True(ads.bannerShow, "the tap started the ten-minute timer");
                s.AssertNoErrors();
            }
        }
    }
}
