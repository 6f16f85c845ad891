/*
 * Checks the economy screens (crystals, talent points, shop ads, gem trades, gold–gem exchange and
 * payment) by clicking, pressing and waiting through GameSession and reading counters, labels and
 * saved PlayerPrefs values. Quiet starts a game with every soldier item inactive, so gold moves
 * only through the action being checked. Pulsing reads a label scaled above 1 as the shortfall
 * pulse the game shows instead of spending. The path constants name the panels the clicks go
 * through.
 */
using System;
using Stubs;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class EconomyTests
    {
        const string Cp = "Canvas/operatePanel/crystalPanel/";
        const string Gp = "Canvas/operatePanel/giftPanel/";
        const string Shop = "Canvas/operatePanel/gemPanel/bg/scroll/content/";
        const string Pay = "Canvas/operatePanel/gemPanel/purchasingPanel/";
        const string Sw = "Canvas/topBar/switchPanel/Image/";
        const string Bar = "Canvas/operatePanel/bottomBar/";
        const string Item = "Canvas/operatePanel/battleSoldier/content/soldierInfoItem(Clone)/";

        static Manager G { get { return GameSession.Game; } }

        /// <summary>A new game whose soldiers stand still, so gold moves only by the action under test.</summary>
        static GameSession Quiet(GameSession s = null)
        {
            // Also takes a session made by Relaunch, so prefs written before it survive.
            s = s ?? GameSession.NewGame();
            // Inactive soldier items don't fight, so no hits move gold or HP.
            foreach (var i in G.soldierInfoItemList) i.gameObject.SetActive(false);
            return s;
        }

        static void Click(GameSession s, string path)
        {
            s.Run("click " + path);
        }

        static bool Pulsing(GameSession s, string path)
        {
            return s.Find(path).transform.localScale.x > 1;
        }

        [Fact]
        public void CrystalsWithALevelAddTheirRateEachPeriod()
        {
            using (var s = Quiet())
            {
                var cp = G.crystalPanel;
                cp.Power_lv = 2;
                Click(s, Bar + "goodsPanelBtn");
                long p = cp.Power;
                while (cp.Power == p) s.Run("wait 0.02");
                Assert.Equal(p + 4, cp.Power);
                Assert.Equal(cp.Power.ToString(), s.Text(Cp + "goodsTotal/powerText"));
                Assert.Equal("+4", s.Text(Cp + "goodsTotal/powerText/Text"));
                Assert.Equal("每3秒产出4个", s.Text(Cp + "upBar/outputText"));
                // 2.9 s later nothing more has come; by 3.1 s the second +4 has.
                s.Run("wait 2.9");
                Assert.Equal(p + 4, cp.Power);
                s.Run("wait 0.2");
                Assert.Equal(p + 8, cp.Power);
                // Spirit has no level, so it produces nothing.
                Assert.Equal(0, cp.Spirit);
                s.AssertNoErrors();
            }
        }

        [Fact]
        public void CrystalUpgradePaysGoldAndTheCrystalBeforeIt()
        {
            using (var s = Quiet())
            {
                var cp = G.crystalPanel;
                G.Gold = 2000;
                Click(s, Bar + "goodsPanelBtn");
                // Level 1 costs 600 of the 2000 gold; the next level shows 642.
                Click(s, Cp + "upBar/upBtn");
                Assert.Equal(1, cp.Power_lv);
                Assert.Equal(1400, G.Gold);
                Assert.Equal("Lv.1", s.Text(Cp + "upBar/lvText"));
                Assert.Equal("每3秒产出2个", s.Text(Cp + "upBar/outputText"));
                Assert.Equal("642", s.Text(Cp + "upBar/goldExpendText"));

                // Spirit costs 1200 gold and 5 power: short of power, nothing is spent.
                Click(s, Cp + "goodsBar/spiritBtn");
                cp.Power = 4;
                Click(s, Cp + "upBar/upBtn");
                Assert.True(Pulsing(s, Cp + "goodsTotal/powerText"));
                Assert.Equal(0, cp.Spirit_lv);
                Assert.Equal(1400, G.Gold);
                cp.Power = 5;
                Click(s, Cp + "upBar/upBtn");
                Assert.Equal(1, cp.Spirit_lv);
                Assert.Equal(0, cp.Power);
                // 1400 − 1200 = 200 gold, and all 5 power are spent.
                Assert.Equal(200, G.Gold);

                // Short of gold: the gold counter pulses and nothing is spent.
                cp.Power = 100;
                Click(s, Cp + "upBar/upBtn");
                Assert.True(Pulsing(s, "Canvas/topBar/gold/Text"));
                Assert.Equal(1, cp.Spirit_lv);
                Assert.Equal(100, cp.Power);

                // Held, it repeats after 0.5 s every 0.15 s: two more power levels by 0.92 s.
                G.Gold = 10000;
                Click(s, Cp + "goodsBar/powerBtn");
                // press holds the button; release at 0.9 s stops the repeats, and the further 1 s
                // wait shows none come after.
                s.Run("press " + Cp + "upBar/upBtn");
                s.Run("wait 0.9");
                s.Run("release " + Cp + "upBar/upBtn");
                s.Run("wait 1");
                Assert.Equal(3, cp.Power_lv);
                // The two levels cost 642 and then 686.
                Assert.Equal(10000 - 642 - 686, G.Gold);
                s.AssertNoErrors();
            }
        }

        [Fact]
        public void TalentPointsRaiseTheirBonusAndTheSoldiersStats()
        {
            using (var s = Quiet())
            {
                var soldier = G.soldierInfoItemList[0];
                soldier.SkillAtk = 100;
                // Four points for four rows: atk, aspd, crystal and gold.
                G.giftPanel.Gift = 4;
                Click(s, Bar + "giftPanelBtn");
                Click(s, Gp + "scroll/content/atk/gift_0/addBtn");
                Assert.Equal("天赋点：3", s.Text(Gp + "giftPoint/giftText"));
                Assert.Equal("已使用：1", s.Text(Gp + "giftPoint/giftUseText"));
                Assert.EndsWith("当前：3%", s.Text(Gp + "scroll/content/atk/gift_0/Text"));
                // The 3% ATK bonus lifts the shown ATK to 113.
                Assert.Equal("攻击：113", s.Text(Item + "atk"));
                Click(s, Gp + "scroll/content/aspd/gift_0/addBtn");
                // The aspd point cuts the 1.5 s interval to 1.48.
                Assert.Equal("攻击间隔：1.48", s.Text(Item + "aspd"));
                Click(s, Gp + "scroll/content/crystal/gift_1/addBtn");
                Assert.Equal(0.05f, G.crystalPanel.SpiritGiftPercent, 3);
                Click(s, Gp + "scroll/content/gold/gift_0/addBtn");
                Assert.Equal("金币率：100.5%", s.Text(Item + "goldRateText"));
                Assert.StartsWith("did not click", s.Run("click " + Gp + "scroll/content/gold/gift_3/addBtn"));

                // No points left: the counter pulses and nothing is raised.
                Click(s, Gp + "scroll/content/atk/gift_0/addBtn");
                Assert.True(Pulsing(s, Gp + "giftPoint/giftText"));
                Assert.Equal(0, G.giftPanel.Gift);
                Assert.Equal(4, G.giftPanel.GiftUse);
                // The single atk point is saved as 0.03.
                Assert.Equal(0.03f, PlayerPrefs.GetFloat("giftAtkPercent_0"), 3);
                s.AssertNoErrors();
            }
        }

        [Fact]
        public void ATalentRowAtItsCapGreysOutAndHoldingRepeatsRebirthsPlusOne()
        {
            var first = GameSession.NewGame();
            PlayerPrefs.SetInt("transmigration", 2);
            PlayerPrefs.SetInt("gift", 10);
            // 2.38 is one step below the 2.40 cap, so one click reaches it.
            PlayerPrefs.SetFloat("giftAspd_1", 2.38f);
            using (var s = Quiet(first.Relaunch()))
            {
                Click(s, Bar + "giftPanelBtn");
                // Cap with 2 rebirths: 0.02 * 120 = 2.40.
                var btn = s.Get<Button>(Gp + "scroll/content/aspd/gift_1/addBtn");
                Click(s, Gp + "scroll/content/aspd/gift_1/addBtn");
                Assert.False(btn.interactable);
                Assert.StartsWith("did not click", s.Run("click " + Gp + "scroll/content/aspd/gift_1/addBtn"));
                // That click spent one of the 10 points.
                Assert.Equal(9, G.giftPanel.Gift);

                // One repeat after 0.5 s held spends rebirths + 1 = 3 points.
                s.Run("press " + Gp + "scroll/content/atk/gift_2/addBtn");
                s.Run("wait 0.75");
                s.Run("release " + Gp + "scroll/content/atk/gift_2/addBtn");
                Assert.Equal(6, G.giftPanel.Gift);
                // At 2 rebirths the repeat spends 3: 9 − 3 = 6, and the atk row's saved percent
                // becomes 0.09.
                Assert.Equal(0.09f, PlayerPrefs.GetFloat("giftAtkPercent_2"), 3);
                s.AssertNoErrors();
            }
        }

        [Fact]
        public void TalentResetReturnsEveryPointForAThousandGems()
        {
            using (var s = Quiet())
            {
                G.Gem = 1500;
                G.giftPanel.Gift = 3;
                Click(s, Bar + "giftPanelBtn");
                Click(s, Gp + "scroll/content/atk/gift_0/addBtn");
                Click(s, Gp + "scroll/content/aspd/gift_0/addBtn");
                Click(s, Gp + "scroll/content/crystal/gift_0/addBtn");
                // Reset asks first; the confirm takes 1000 of the 1500 gems and returns all 3
                // points.
                Click(s, Gp + "giftPoint/resetBtn");
                Click(s, Gp + "resetPanel/confirmBtn");
                Assert.Equal(500, G.Gem);
                Assert.Equal("天赋点：3", s.Text(Gp + "giftPoint/giftText"));
                Assert.Equal("已使用：0", s.Text(Gp + "giftPoint/giftUseText"));
                // Reset deletes the saved row values rather than zeroing them.
                Assert.False(PlayerPrefs.HasKey("giftAtkPercent_0"));
                Assert.Equal(0f, G.crystalPanel.PowerGiftPercent);
                Assert.Equal("攻击间隔：1.5", s.Text(Item + "aspd"));

                // Short of gems: nothing changes.
                Click(s, Gp + "scroll/content/atk/gift_0/addBtn");
                Click(s, Gp + "giftPoint/resetBtn");
                Click(s, Gp + "resetPanel/confirmBtn");
                Assert.True(Pulsing(s, "Canvas/topBar/gem/Text"));
                Assert.Equal(500, G.Gem);
                Assert.Equal(2, G.giftPanel.Gift);
                Assert.Equal(1, G.giftPanel.GiftUse);
                // The new point stays spent and saved.
                Assert.Equal(0.03f, PlayerPrefs.GetFloat("giftAtkPercent_0"), 3);
                s.AssertNoErrors();
            }
        }

        [Fact]
        public void ShopAdsPayAndThenCountDown()
        {
            using (var s = Quiet())
            {
                // 39 ads so far: a watch pays 10 + 39 = 49 gems and counts the ad.
                PlayerPrefs.SetInt("ads", 39);
                Click(s, Bar + "gemPanelBtn");
                s.Run("wait 0.2");
                Click(s, Shop + "gemAds/watchBtn");
                s.Run("wait 1");
                Assert.Equal(49, G.Gem);
                Assert.Equal("冷却：19：59", s.Text(Shop + "gemAds/remainingText"));
                // Clicking during the 20-minute cooldown pays nothing.
                Click(s, Shop + "gemAds/watchBtn");
                s.Run("wait 0.1");
                Assert.Equal(49, G.Gem);
                // The countdown runs on while the shop is closed; after 20 minutes it pays again,
                // now 10 + 40 ads, the cap.
                Click(s, Bar + "battlePanelBtn");
                s.Run("wait 1200");
                Click(s, Bar + "gemPanelBtn");
                Assert.Equal("冷却：00：00", s.Text(Shop + "gemAds/remainingText"));
                Click(s, Shop + "gemAds/watchBtn");
                s.Run("wait 0.1");
                Assert.Equal(99, G.Gem);
                // The count stops at 40.
                Assert.Equal(40, PlayerPrefs.GetInt("ads"));

                // The Mxb ad waits its first 5 minutes, then pays 5 Mxb.
                int mxb = G.gemPanel.Mxb;
                // More than 5 minutes have run by now, so this watch pays at once and the cooldown
                // restarts at 5 minutes.
                Click(s, Shop + "mxbAds/watchBtn");
                s.Run("wait 0.1");
                Assert.Equal(mxb + 5, G.gemPanel.Mxb);
                Assert.Equal("冷却：04：59", s.Text(Shop + "mxbAds/remainingText"));
                s.AssertNoErrors();
            }
        }

        [Fact]
        public void GemTradesPriceByTheDayAndGoldByBestDamage()
        {
            using (var s = Quiet())
            {
                G.Gem = 200;
                PlayerPrefs.SetString("damagedMin", "300000");
                // A count saved under yesterday's date doesn't count today, so the gift price
                // starts at 20.
                PlayerPrefs.SetInt("buyGiftCountToday_" + DateTime.Now.AddDays(-1).ToShortDateString(), 5);
                Click(s, Bar + "gemPanelBtn");
                s.Run("wait 0.2");
                Assert.Equal("20", s.Text(Shop + "switchGift/giftpriceText"));
                // Two buys cost 20 + 40 = 60 gems and give 2 points; the next costs 60.
                Click(s, Shop + "switchGift/switchBtn");
                Click(s, Shop + "switchGift/switchBtn");
                Assert.Equal(140, G.Gem);
                Assert.Equal(2, G.giftPanel.Gift);
                Assert.Equal("60", s.Text(Shop + "switchGift/giftpriceText"));
                int mxb = G.gemPanel.Mxb;
                // The Mxb trade takes 20 gems for 80 Mxb; its next price is 40.
                Click(s, Shop + "switchMxb/mxbSwitchBtn");
                Assert.Equal(120, G.Gem);
                Assert.Equal(mxb + 80, G.gemPanel.Mxb);
                Assert.Equal("40", s.Text(Shop + "switchMxb/mxbPriceText"));
                // With a best minute of 300,000 damage the gold trade offers 1,500,000 for 20
                // gems.
                Assert.Equal("20宝石兑换1,500,000金币", s.Text(Shop + "switchGold/switchText"));
                long gold = G.Gold;
                Click(s, Shop + "switchGold/switchBtn");
                Assert.Equal(100, G.Gem);
                Assert.Equal(gold + 1500000, G.Gold);
                s.AssertNoErrors();
            }
        }

        [Fact]
        public void DailyTradesLockWithoutServerTimeAndShortfallsSpendNothing()
        {
            using (var s = Quiet())
            {
                // Points the time request at a local port that returns no time, so the day can't
                // be known and the daily trades lock.
                G.timeUrl = "http://127.0.0.1:9/";
                G.Gem = 30;
                Click(s, Bar + "gemPanelBtn");
                s.Run("wait 0.2");
                Assert.False(s.Get<Button>(Shop + "switchGift/switchBtn").interactable);
                Assert.False(s.Get<Button>(Shop + "switchMxb/mxbSwitchBtn").interactable);
                // Gold trade at its floor of 500,000; then short of gems it only pulses.
                long gold = G.Gold;
                Click(s, Shop + "switchGold/switchBtn");
                Assert.Equal(gold + 500000, G.Gold);
                // Only 10 gems are left, short of the 20 the trade takes.
                Click(s, Shop + "switchGold/switchBtn");
                Assert.True(Pulsing(s, "Canvas/topBar/gem/Text"));
                Assert.Equal(10, G.Gem);
                Assert.Equal(gold + 500000, G.Gold);
                s.AssertNoErrors();
            }
        }

        [Fact]
        public void GoldAndGemsExchangeTenThousandToOne()
        {
            using (var s = Quiet())
            {
                G.Gold = 25000;
                Click(s, "Canvas/topBar/switchBtn");
                // switchBtn_0 turns 10,000 gold into 1 gem; switchBtn_1 turns it back.
                Click(s, Sw + "switchBtn_0");
                Assert.Equal(15000, G.Gold);
                Assert.Equal(1, G.Gem);
                Click(s, Sw + "switchBtn_1");
                Assert.Equal(25000, G.Gold);
                Assert.Equal(0, G.Gem);
                // No gems left to exchange, so the gem counter pulses.
                Click(s, Sw + "switchBtn_1");
                Assert.True(Pulsing(s, "Canvas/topBar/gem/Text"));
                // One gold short of 10,000.
                G.Gold = 9999;
                Click(s, Sw + "switchBtn_0");
                Assert.True(Pulsing(s, "Canvas/topBar/gold/Text"));
                Assert.Equal(9999, G.Gold);
                Assert.Equal(0, G.Gem);
                s.AssertNoErrors();
            }
        }

        [Fact]
        public void PaymentShowsAfterTheSecondCheckAndPaysOnlyWhenBillingAnswersPaid()
        {
            using (var first = Quiet())
            {
                Click(first, Bar + "gemPanelBtn");
                Assert.False(first.Find(Shop + "purchasingBtn").activeSelf);
                // The purchase button is hidden at first and shown after 300 s.
                first.Run("wait 300");
                Click(first, Shop + "purchasingBtn");
                Click(first, Pay + "scroll/content/giftBag/payBtn");
                Assert.True(first.Find(Pay + "msgPanel/payText").activeSelf);
                // Billing doesn't answer paid: failure text, no gems, the gift bag stays offered
                // and no Pay call is logged.
                Click(first, Pay + "msgPanel/payText/alipayBtn");
                first.Run("wait 0.1");
                Assert.Equal("支付失败，请重启游戏或联系客服", first.Text(Pay + "msgPanel/Text"));
                Assert.Equal(0, G.Gem);
                Assert.True(first.Find(Pay + "scroll/content/giftBag").activeSelf);
                Assert.DoesNotContain(Umeng.Analytics.calls, c => c.StartsWith("Pay"));

                // With answerPaid the other method pays 1000 gems, hides the one-time gift bag and
                // logs a Pay call.
                Billing.answerPaid = true;
                Click(first, Pay + "scroll/content/giftBag/payBtn");
                Click(first, Pay + "msgPanel/payText/wechatBtn");
                first.Run("wait 0.1");
                Assert.Equal(1000, G.Gem);
                Assert.Equal("购买成功", first.Text(Pay + "msgPanel/Text"));
                Assert.False(first.Find(Pay + "scroll/content/giftBag").activeSelf);
                Assert.Contains("Pay 6 21 1000", Umeng.Analytics.calls);
                first.AssertNoErrors();
                // After a relaunch the bought gift bag stays hidden and the gems are kept.
                using (var s = first.Relaunch())
                {
                    Click(s, Bar + "gemPanelBtn");
                    Click(s, Shop + "purchasingBtn");
                    Assert.False(s.Find(Pay + "scroll/content/giftBag").activeSelf);
                    Assert.Equal(1000, G.Gem);
                    s.AssertNoErrors();
                }
            }
        }
    }
}
