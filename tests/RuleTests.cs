// The rules the jobs rest on, played in-process through the host: the tap cap, a critical tap, spending and the Max
// multiplier, the weekly war's end, the forum's cache, the server response cache, a refused token, and the clan
// requests' outcomes, the skills' bonuses, the prestige's requirement, the war day, the deferred save, the marketplace's
// refreshes, a refused investment, and a new e-mail chosen while the verification check is on its way.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Http;
using GameServer;
using System.Reflection;
using Host;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Tests in this collection run with no other collection alongside them. They drive shared
    /// static game state: model singletons, Engine touches, CultureInfo.CurrentCulture and
    /// Environment.CurrentDirectory.
    /// </summary>
    [CollectionDefinition("Engine", DisableParallelization = true)]
    public class EngineCollection { }

    /// <summary>
    /// Joining the "Engine" collection applies the definition above. IClassFixture starts one
    /// server that every test in this class shares.
    /// </summary>
    [Collection("Engine")]
    public class RuleTests : IClassFixture<ServerFixture>
    {
        readonly ServerFixture server;

        public RuleTests(ServerFixture server) { this.server = server; }

        /// <summary>A new game; deviceCulture stands for the device's locale while it loads (the host's own is the invariant one).</summary>
        GameHost StartGame(CultureInfo deviceCulture = null) {
            // The variable is set before the host is built, so the game started below is pointed
            // at this class's server rather than one left over from another test.
            Environment.SetEnvironmentVariable("GAME_SERVER_URL", server.Url);
            // Saves are read from the working directory (the deferred-save test looks for
            // global.adat there), so a fresh folder keeps one test's saves out of the next.
            Environment.CurrentDirectory = GameRun.NewFolder();
            GameHost host = new GameHost();
            // The device culture is in force only around Start and the two-second wait. The
            // finally restores the invariant culture even if start-up throws, so asserts and later
            // tests format numbers the invariant way.
            if (deviceCulture != null) CultureInfo.CurrentCulture = deviceCulture;
            try { host.Start(); host.Wait(2); } finally { CultureInfo.CurrentCulture = CultureInfo.InvariantCulture; }
            return host;
        }

        [Fact]
        public void TapsPastTheCapInAQuarterSecondPayNothing() {
            StartGame();
            // Every touch lands at the centre of the screen.
            Vector2 stage = new Vector2(Screen.width / 2f, Screen.height / 2f);
            foreach (TouchPhase phase in new[] { TouchPhase.Began, TouchPhase.Ended }) {
                // All ten fingers are set before the single Frame, so ten taps arrive inside one
                // quarter-second window: one Began frame, then one Ended frame.
                for (int finger = 0; finger < 10; finger++) Engine.SetTouch(finger, stage, phase);
                GameHost.Frame();
            }
            // maxTapsPerSec 20 allows 5 a quarter second; the check lets the count reach one more.
            Assert.Equal(6, AchievementModel.instance.statsTaps);
        }

        [Fact]
        public void CriticalTapPaysTheCriticalAmount() {
            StartGame();
            PlayerModel player = PlayerModel.instance;
            // Both modifications come before critical is read on the next line, so the expected
            // amount includes the raised profit and the 100 added to CritChance, which makes this
            // one tap critical.
            player.ModifyBaseProfit(1000f);
            BonusModel.instance.ModifyBonus(BonusType.CritChance, 100);
            double before = player.money, critical = player.GetCritialAmount();
            Vector2 stage = new Vector2(Screen.width / 2f, Screen.height / 2f);
            // A tap needs two frames, Began in the first and Ended in the second.
            Engine.SetTouch(0, stage, TouchPhase.Began);
            GameHost.Frame();
            Engine.SetTouch(0, stage, TouchPhase.Ended);
            GameHost.Frame();
            Assert.Equal(1, AchievementModel.instance.statsAccuCritical);
            // The businesses may pay a cycle in the same two frames: at most 1 + 6 + 30.
            Assert.InRange(player.money - before, critical, critical + 37);
        }

        [Fact]
        public void SpendingNeedsTheMoneyAndMaxBuysWhatItCovers() {
            StartGame();
            PlayerModel player = PlayerModel.instance;
            // Adding the difference sets money to exactly GetUpgradeCost(3). For example, a
            // balance of 40 against a cost of 250 gets 210 added, which leaves exactly 250.
            player.AddMoney(player.GetUpgradeCost(3) - player.money);
            // Asking for one more than the balance is refused. Nothing is taken either, because
            // Max below can still afford all three levels.
            Assert.False(player.CheckEnoughMoneyThenSpend(player.money + 1));
            int level = player.level;
            player.Upgrade(UpgradeAmount.UpgradeMax);
            Assert.Equal(level + 3, player.level);
            // The check is below 1 rather than equal to 0, which leaves room for a floating-point
            // remainder once Max has spent the balance on exactly three levels.
            Assert.True(player.money < 1);
        }

        [Fact]
        public void NextWarEndsOnTheWeeklyDayAndHour() {
            StartGame();
            // The end time must fall on the configured weekday and hour. It must also lie within
            // the coming week, or at most five minutes in the past.
            DateTime end = CountryModel.instance.nextWarEndTime;
            Assert.Equal((DayOfWeek)ServerVarsModel.warEndDayOfWeek, end.DayOfWeek);
            Assert.Equal(ServerVarsModel.warEndHour, end.Hour);
            Assert.InRange((end - GHTime.currentTimeUTC).TotalMinutes, -5, 7 * 24 * 60);
        }

        [Fact]
        public void ForumKeepsTheNewest200Messages() {
            StartGame();
            List<ForumMessage> messages = new List<ForumMessage>();
            // Ids run from 230 down to 1, so the list passed in holds the newest message first.
            for (long id = 230; id >= 1; id--) messages.Add(new ForumMessage { messageId = id });
            ClanModel.instance.AppendMessages(messages, 230);
            List<ForumMessage> kept = ClanModel.instance.GetForumMessages();
            Assert.Equal(200, kept.Count);
            // 230 messages less the 200 kept drops 30, the ids 1 to 30. The kept list starts at
            // the oldest survivor, 31.
            Assert.Equal(31, kept[0].messageId);
        }

        [Fact]
        public void CachedResponseExpiresWithTheGameClock() {
            StartGame();
            ServerResponse response = ServerResponse.Parse("/leaderboard/global", null, null);
            // The entry is given a 300-second lifetime. Assert.Same then checks that Retrieve
            // hands back the very instance that was saved.
            ServerCache.Save("GlobalLeaderboard", 300, response);
            Assert.Same(response, ServerCache.Retrieve("GlobalLeaderboard"));
            // One frame of 301 seconds moves the game clock one second past the lifetime, without
            // waiting that long in real time.
            Engine.RunFrame(301f);
            Assert.Null(ServerCache.Retrieve("GlobalLeaderboard"));
        }

        [Fact]
        public void RequestWithoutATokenRaisesNeedToLoginWithItsErrorCode() {
            StartGame();
            // The real token is kept so that it can be restored for the cached-reply check below.
            string token = AccountModel.instance.authToken;
            AccountModel.instance.authToken = string.Empty;
            bool needToLogin = false;
            OnNeedToLoginDelegate handler = () => needToLogin = true;
            // OnNeedToLogin is static, so the handler is attached only around this request and
            // removed before the asserts, even though they may fail.
            ServerRequest.OnNeedToLogin += handler;
            ServerResponse answer = null;
            ServerAPI.ClanList(response => answer = response);
            // The loop stops as soon as the reply arrives, after three frames at most. If no reply
            // comes, answer stays null and the assert on its ErrorCode fails.
            for (int i = 0; i < 3 && answer == null; i++) GameHost.Frame();
            ServerRequest.OnNeedToLogin -= handler;
            Assert.True(needToLogin);
            Assert.Equal("401", answer.ErrorCode);

            // A refused reply is not cached: the next ask, with the token, is answered.
            ServerResponse board = null;
            ServerAPI.GlobalLeaderboard(response => board = response, true);
            Until(() => board != null);
            Assert.Equal("401", board.ErrorCode);
            AccountModel.instance.authToken = token;
            // board still holds the refused reply, so the wait below tests IsSuccess rather than
            // non-null. A success shows the 401 was not served from the cache.
            ServerAPI.GlobalLeaderboard(response => board = response, false);
            Until(() => board.IsSuccess);
            Assert.True(board.IsSuccess);
        }
        /// <summary>Frames until the server has answered (done true), at most three seconds.</summary>
        static void Until(Func<bool> done) {
            // The loop returns as soon as done is true. After 90 frames it gives up without
            // failing and leaves the caller's asserts to report the missing answer.
            for (int i = 0; i < 90 && !done(); i++) GameHost.Frame();
        }

        [Fact]
        public void ClanRequestsReportTheirOutcomeOnceAndKeepTheClansSettings() {
            StartGame();
            // The diamonds reach the server through SyncPlayer, and the frame lets that sync go
            // out before the clan is created.
            IAPModel.instance.AddDiamondsWithAnimation(300, DiamondTransactionType.Local);
            AccountModel.instance.SyncPlayer();
            GameHost.Frame();
            bool? created = null;
            // The random eight-character suffix keeps clan names distinct between tests that share
            // the one server.
            ClanController.instance.CreateClan("Rules" + Guid.NewGuid().ToString("N").Substring(0, 8), "d", false, true, 0, ok => created = ok);
            Until(() => created != null);
            Assert.True(created);
            Assert.True(ClanModel.instance.clan.IsGlobalClan);

            string joinCode = null;
            ClanController.instance.RefreshJoinCode(code => joinCode = code);
            Until(() => joinCode != null);
            Clan fetched = null;
            // The clan is fetched back from the server, and that copy must still carry the global
            // setting given at creation.
            ClanModel.instance.GetClanInfo(ClanModel.instance.clan.ClanID, clan => fetched = clan, true);
            Until(() => fetched != null);
            Assert.True(fetched.IsGlobalClan);

            List<bool> shared = new List<bool>();
            // The daily rumour id is cleared before this share, and cleared again before the
            // refused share further down.
            GameModel.instance.investmentGameRumorDailyID = 0;
            ClanController.instance.ShareRumor(ok => shared.Add(ok));
            Until(() => shared.Count > 0);
            // Three extra frames after the first answer leave room for a duplicate callback to
            // arrive. The assert that follows requires exactly one true.
            for (int i = 0; i < 3; i++) GameHost.Frame();
            Assert.Equal(new[] { true }, shared);

            // The player who created the clan is its first member key, as the name check against
            // displayName confirms.
            string leader = new List<string>(ClanModel.instance.clan.ClanMembers.Keys)[0], name = null;
            ClanController.instance.GetClanMemberName(leader, n => name = n);
            Until(() => name != null);
            Assert.Equal(AccountModel.instance.displayName, name);

            // Refused (no token): each request still answers, with a failure.
            AccountModel.instance.authToken = string.Empty;
            // answered starts false rather than null. The unknown-clan callback sets it to true
            // only when it receives a null clan.
            bool? saved = null, infoOk = null, nonClanOk = null, answered = false;
            ClanController.instance.UpdateClanSettings("new", false, true, 0, ok => saved = ok);
            ClanController.instance.GetClanMemberInfo(leader, ok => infoOk = ok);
            ClanController.instance.GetClanMemberInfoNonClan(new ClanMember { playerID = leader }, (ok, member) => nonClanOk = ok);
            ClanModel.instance.GetClanInfo("NOSUCH", clan => answered = clan == null);
            GameModel.instance.investmentGameRumorDailyID = 0;
            ClanController.instance.ShareRumor(ok => shared.Add(ok));
            // shared.Count above one means the second, refused share has answered too.
            Until(() => saved != null && infoOk != null && nonClanOk != null && answered == true && shared.Count > 1);
            Assert.Equal(new bool?[] { false, false, false, true }, new[] { saved, infoOk, nonClanOk, answered });
            // The first true comes from the share made with a token, and the false from the
            // refused one.
            Assert.Equal(new[] { true, false }, shared);
        }

        [Fact]
        public void ClanMembersSortByNetWorthHighestFirst() {
            List<ClanMember> members = new List<ClanMember> {
                new ClanMember { netWorth = 1.2 }, new ClanMember { netWorth = 1.5 }, new ClanMember { netWorth = 4e9 }, new ClanMember { netWorth = 3e12 } };
            members.Sort();
            // Sort uses ClanMember's own ordering, which puts the highest net worth first even
            // across exponents as far apart as 1.2 and 3e12.
            Assert.Equal(new[] { 3e12, 4e9, 1.5, 1.2 }, members.ConvertAll(m => m.netWorth));
        }

        [Fact]
        public void SkillBonusesComeOffAsTheyWentOnAndAManualDoubleProfitOutlastsARestart() {
            // A device whose locale writes decimals with a comma.
            CultureInfo commaDecimals = (CultureInfo)CultureInfo.InvariantCulture.Clone();
            // With a comma decimal separator and a dot group separator, double.Parse("2.5") under
            // this culture would read 25. The 2.5 asserted below shows that the skill table
            // ignores the device's locale.
            commaDecimals.NumberFormat.NumberDecimalSeparator = ",";
            commaDecimals.NumberFormat.NumberGroupSeparator = ".";
            GameHost host = StartGame(commaDecimals);
            SkillModel skills = SkillModel.instance;
            BonusModel bonus = BonusModel.instance;
            // The table's dot decimals whatever the locale.
            Assert.Equal(2.5f, skills.GetSkillAmount(SkillID.BusinessDuration, 2));
            double speed = bonus.GetBonus(BonusType.AllBusinessSpeed), profit = bonus.GetBonus(BonusType.AllProfit);
            skills.UpgradeSkill(SkillID.BusinessDuration);
            // The skill is upgraded, activated, then upgraded again while active. The active bonus
            // must match the level-2 amount, 2.5.
            skills.ActivateSkill(SkillID.BusinessDuration);
            skills.UpgradeSkill(SkillID.BusinessDuration);
            Assert.Equal(speed * 2.5, bonus.GetBonus(BonusType.AllBusinessSpeed), 3);
            host.Wait(31);
            // Once the skill has run out, within 31 seconds, the speed returns exactly to the
            // value read before. A removal using a different factor than the one applied would
            // leave a residue here.
            Assert.Equal(speed, bonus.GetBonus(BonusType.AllBusinessSpeed), 3);

            // A manual double profit (a daily reward, an investment prize), extended while on, saved and loaded.
            skills.ActivateDoubleProfitManually(5f);
            // Activating again while the effect is on extends it rather than stacking it. The
            // profit is doubled once, not quadrupled.
            skills.ActivateDoubleProfitManually(5f);
            Assert.Equal(profit * 2, bonus.GetBonus(BonusType.AllProfit), 3);
            host.Wait(2);
            // The forced save comes after two seconds of the effect. The new host reads that save
            // from the same working folder.
            SaveModel.instance.Save(true);
            host = new GameHost();
            host.Start();
            host.Wait(1);
            Assert.Equal(profit * 2, BonusModel.instance.GetBonus(BonusType.AllProfit), 3);
            host.Wait(5.5f);
            // Game time counts across the restart. At 2 + 1 + 5.5 = 8.5 seconds the effect is
            // still on, and at 12.5 seconds it is off, which is consistent with two 5-second
            // activations lasting 10 seconds in all.
            Assert.True(SkillModel.instance.IsIGDoubleProfitOn());
            host.Wait(4);
            Assert.False(SkillModel.instance.IsIGDoubleProfitOn());
            Assert.Equal(profit, BonusModel.instance.GetBonus(BonusType.AllProfit), 3);
        }

        [Fact]
        public void PrestigeNeedsTheNetWorthAndWarResultsFollowTheWarDay() {
            StartGame();
            CountryModel country = CountryModel.instance;
            // Sync is checked first, so the refused prestige below is down to the new game's net
            // worth and not to a missing sync.
            Assert.True(AccountModel.instance.IsSyncedToServer());
            country.Prestige(false);
            Assert.False(country.isPrestiging);

            // The data's war ends Mondays at 0:00 (results from 0:09); 2026-12-07 is a Monday.
            FieldInfo start = typeof(GHTime).GetField("startTimeUTC", BindingFlags.NonPublic | BindingFlags.Static);
            object realStart = start.GetValue(null);
            typeof(CountryModel).GetProperty("warEndsAt").SetValue(country, DateTime.MaxValue);
            DateTime monday = new DateTime(2026, 12, 7);
            try {
                // Saturday noon with the last view on Monday is before the war's end: no results.
                // Noon on the next Monday with the last view on Saturday comes after the end:
                // results show. Five minutes past midnight that Monday falls before the results
                // time: no results.
                foreach ((DateTime now, DateTime viewed, bool show) in new[] {
                    (monday.AddDays(6.5), monday.AddHours(6), false),
                    (monday.AddDays(7.5), monday.AddDays(6.5), true),
                    (monday.AddDays(7).AddMinutes(5), monday.AddDays(6.5), false) }) {
                    start.SetValue(null, now);
                    country.lastWarViewed = viewed;
                    // The flag is recomputed for each case from the moved clock and the
                    // lastWarViewed just set.
                    country.SetNeedToShowWar(false);
                    Assert.Equal(show, country.needToShowWarResults);
                }
            } finally { start.SetValue(null, realStart); }
        }

        [Fact]
        public void SaveWithinTheIntervalIsWrittenOnceTheIntervalEnds() {
            GameHost host = StartGame();
            // The forced save starts the save interval. The plain Save that follows falls inside
            // it and is deferred.
            SaveModel.instance.Save(true);
            AccountModel.instance.displayName = "Saved Later";
            SaveModel.instance.Save();
            // Six seconds of game time let the interval pass, after which the deferred save must
            // be on disk with the new name.
            host.Wait(6);
            Assert.Contains("Saved Later", GameRun.SaveString(Environment.CurrentDirectory, "global.adat"));
        }

        [Fact]
        public void MarketplaceShowsAReleasedNewCardAndAsksOnceWhenItsDealsExpireOffline() {
            GameHost host = StartGame();
            host.Run("click marketplaceButton", TextWriter.Null);
            host.Wait(1);
            MarketplacePanelScript panel = UnityEngine.Object.FindObjectOfType<MarketplacePanelScript>();
            // A reply with the week's card still locked and its release just past: the panel asks again and shows it.
            TechModel.instance.currentMarketPlaceInfo.newCardID = 0;
            // The reply is faked as a locked week card whose release time has just passed.
            TechModel.instance.currentMarketPlaceInfo.newCardNextPromoDate = DateTime.UtcNow.AddSeconds(-1);
            panel.ServerSyncSuccessful();
            // The buy button is hidden right after the reply and shown one second later. The panel
            // has therefore asked again and received the released card.
            Assert.False(panel.newCard.buyButton.gameObject.activeSelf);
            host.Wait(1);
            Assert.True(panel.newCard.buyButton.gameObject.activeSelf);

            // The day's deals expire while the server refuses: the panel asks once and keeps saying so.
            AccountModel.instance.authToken = string.Empty;
            // With the token gone and the deals expired since yesterday, the panel's request is
            // refused.
            TechModel.instance.currentMarketPlaceInfo.expiryDate = DateTime.UtcNow.AddDays(-1);
            host.Wait(0.5f);
            for (int i = 0; i < 30; i++) {
                GameHost.Frame();
                // The notice is checked on every one of 30 frames, so it stays shown and is never
                // cleared in between.
                Assert.True(panel.noInternetText.gameObject.activeSelf);
            }
        }

        [Fact]
        public void InvestmentTheServerRefusesGivesTheStakeBackAndCloses() {
            GameHost host = StartGame();
            PlayerModel.instance.AddMoney(1e5);
            host.Run("click investmentGameButton", TextWriter.Null);
            host.Wait(2);
            host.Run("click investmentButton0", TextWriter.Null);
            // money is read after choosing the investment and before investing, with the token
            // removed only afterwards, so the refusal comes at the invest press.
            double before = PlayerModel.instance.money;
            AccountModel.instance.authToken = string.Empty;
            host.Run("click investButton", TextWriter.Null);
            host.Wait(5);
            Assert.Null(UnityEngine.Object.FindObjectOfType<InvestmentGamePanelScript>());
            // The check is at least, not equal, because businesses keep paying during the
            // five-second wait.
            Assert.True(PlayerModel.instance.money >= before);
        }

        [Fact]
        public void NewEmailWhileTheCheckIsOnItsWayLeavesOnlyTheCreatePanel() {
            StartGame();
            string email = Guid.NewGuid().ToString("N").Substring(0, 10) + "@example.com";
            ServerResponse made = null;
            ServerAPI.AccountCreateEmail(email, "secret1", response => made = response);
            Until(() => made != null);
            // Following the pending verification link marks the account verified on the server.
            using (HttpClient http = new HttpClient()) http.GetAsync(GameServerApp.PendingVerificationLink(server.App, email)).Result.EnsureSuccessStatusCode();
            // The local status is set back to Unverified, so the game still shows the verify panel
            // while the server already treats the account as verified.
            AccountModel.instance.SetAccountStatus(AccountStatus.Unverified);
            AccountModel.instance.ShowAccountPanel();
            UnityEngine.Object.FindObjectOfType<GHAccountVerifyPanelScript>().newEmailButton.onClick.Invoke();
            // The new-e-mail press is made before the status check returns. The wait lasts until
            // that check turns the status to Verified.
            Until(() => AccountModel.instance.accountStatus == AccountStatus.Verified);
            GameHost.Frame();
            Assert.NotNull(UnityEngine.Object.FindObjectOfType<GHAccountCreatePanelScript>());
            // One frame later only the create panel is left, with no alert raised by the check's
            // late answer.
            Assert.Null(GameObject.Find("AlertPanel(Clone)"));
        }
    }
}
