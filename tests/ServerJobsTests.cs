// The jobs that use the game's server, played through the host: prestige, the outfit after max prestige, worlds,
// the weekly war, the country's standing, the leaderboards, the daily reward, the account, help and support,
// rating, one-off notices, analytics and sync. Progress that would take days of play is stood for by an edited
// save (the net worth earned), which the game then syncs to the server as it would have.
using System;
using System.Globalization;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using GameServer;
using Xunit;

namespace Tests
{
    public class ServerJobsTests : IClassFixture<ServerFixture>
    {
        /// <summary>Game time long enough for the server's replies to come.</summary>
        const string Sync = "wait 60";
        /// <summary>
        /// OpenPrestige is the prestige button on the player's list item. ConfirmPanel is a path
        /// prefix that Prestige joins to the chosen button's name.
        /// </summary>
        const string OpenPrestige = "click PlayerListItem/prestigeButton";
        const string ConfirmPanel = "PrestigeConfirmationPanel(Clone)/";
        readonly ServerFixture server;

        public ServerJobsTests(ServerFixture server) { this.server = server; }

        /// <summary>
        /// Each Play runs the commands against the class's shared server, in the given save folder.
        /// </summary>
        GameRun Play(string folder, params string[] commands) { return GameRun.PlayWithServer(server.Url, folder, commands); }

        /// <summary>A player who played once, then earned netWorth (money and net worth in the World1 save).</summary>
        string PlayerWithNetWorth(double netWorth, string url = null) {
            string folder = GameRun.NewFolder();
            // A first session with its sync and quit creates the saves before they are edited. url
            // lets the war test use its own server.
            GameRun.PlayWithServer(url ?? server.Url, folder, Sync, "quit");
            // "R" with the invariant culture writes a value that parses back exactly. For example,
            // 1e20 becomes "1E+20" whatever the machine's locale.
            string value = netWorth.ToString("R", CultureInfo.InvariantCulture);
            // money and netWorth get the same value in World1.adat. The next session then syncs
            // that value to the server.
            GameRun.EditSave(folder, "World1.adat", "money", value, "netWorth", value);
            return folder;
        }

        static string[] Prestige(string button) {
            // The commands sync, open the panel, accept the alert, press prestige, then answer the
            // confirmation with the given button. The first test's asserts show noButton keeps
            // progress and yesButton starts over.
            return new[] { Sync, OpenPrestige, "wait 1", "click AlertPanel(Clone)/yesButton", "click PrestigePanel(Clone)/prestigeButton", "click " + ConfirmPanel + button, Sync };
        }

        static string[] Then(string[] first, params string[] more) {
            // The result holds first, then more, in order. For example, Then({a, b}, c) gives {a,
            // b, c}.
            string[] all = new string[first.Length + more.Length];
            first.CopyTo(all, 0);
            more.CopyTo(all, first.Length);
            return all;
        }

        [Fact]
        public void PrestigeKeepingProgressCostsDiamondsAndANormalOneStartsOver() {
            string folder = PlayerWithNetWorth(1e20);
            // The keeping prestige leaves the diamond count at 0. Its requirement text is absent
            // because the net worth was kept.
            GameRun kept = Play(folder, Then(Prestige("noButton"), "click collectButton", OpenPrestige, "wait 1", "screen", "quit"));
            Assert.Equal("0", kept.Text("DiamondUI/diamondCountText"));
            Assert.Equal("+316.22K%", kept.Text("PrestigePanel(Clone)/prestigeBonusOldText"));
            Assert.Null(kept.Text("PrestigePanel(Clone)/prestigeRequirementText"));

            // The second run reuses the same folder, so it starts from the save the kept prestige
            // left behind.
            GameRun reset = Play(folder, Then(Prestige("yesButton"), "click collectButton", OpenPrestige, "wait 1", "screen", "quit"));
            Assert.Equal("+632.45K%", reset.Text("PrestigePanel(Clone)/prestigeBonusOldText"));
            // After the prestige that starts over, the old bonus reads about twice the first
            // (632.45K against 316.22K). The requirement text comes back because the net worth has
            // reset.
            Assert.StartsWith("Reach a net worth of $", reset.Text("PrestigePanel(Clone)/prestigeRequirementText"));
        }

        [Fact]
        public void MaxPrestigeGivesTheSuperRewardAndTheOutfitButton() {
            // A net worth of 1e21 is enough for the highest prestige, which brings up the super
            // reward panel.
            string folder = PlayerWithNetWorth(1e21);
            GameRun run = Play(folder, Then(Prestige("yesButton"), "click SuperRewardPanel(Clone)/yesButton", "screen", "click clothingButton", "quit"));
            Assert.Equal("You reached the highest prestige! Try a new outfit.", run.Text("AlertPanel(Clone)/description"));
            Assert.Contains("clothingButton", run.Output);
            // The outfit choice is checked in global.adat, which stores the value with its $type
            // wrapper.
            Assert.Contains("\"currentCustomization\":{\"$type\":\"System.Int32\",\"$content\":2}", GameRun.SaveString(folder, "global.adat"));
        }

        [Fact]
        public void ExpandUnlocksWorld2AndTheWorldsSwitch() {
            // A fresh game is told it needs 999.99B more best net worth to expand, so 1e13 clears
            // that requirement.
            string folder = PlayerWithNetWorth(1e13);
            GameRun run = Play(folder, Sync, "click WorldButton/button", "click world2Button", Sync, "screen",
                "click WorldButton/button", "click world1Button", "wait 5", "screen", "quit");
            // The World 2 screen is checked in Output. Text reads the final screen, which comes
            // after the switch back and the five-second wait.
            Assert.Contains("HUD/WorldButton/worldName: World 2", run.Output);
            Assert.Equal("World 1", run.Text("WorldButton/worldName"));
        }

        /// <summary>The server's clock, which the test moves on.</summary>
        internal sealed class MovableClock : TimeProvider
        {
            /// <summary>
            /// The offset is a public mutable field, so it can move the server's clock after the
            /// server has started.
            /// </summary>
            public TimeSpan Offset;
            public override DateTimeOffset GetUtcNow() { return base.GetUtcNow() + Offset; }
        }

        [Fact]
        public async Task WarResultsShowOnceTheWeeklyWarHasEnded() {
            // The server's clock runs a week behind: the war the prestige's army joins there has ended by the game's
            // clock, and once the server's clock catches up (a week passes) its results are in.
            MovableClock clock = new MovableClock { Offset = TimeSpan.FromDays(-7) };
            // This server is private to the test, so moving its clock does not touch the shared
            // fixture that other tests use.
            var app = await GameServerApp.StartAsync(clock: clock);
            try {
                string url = GameServerApp.BoundUrl(app);
                string folder = PlayerWithNetWorth(2e9, url);
                GameRun.PlayWithServer(url, folder, Then(Prestige("yesButton"), "quit"));
                // The offset is reset to zero only after the prestige session quits. The war its
                // army joined then lies in the past.
                clock.Offset = TimeSpan.Zero;
                GameRun run = GameRun.PlayWithServer(url, folder, Sync, "click ActivateWarPanel(Clone)/bigCloseButton", "wait 20",
                    "click fastForwardButton", "click backButton", "wait 10", "screen",
                    "click WarResultsPanel(Clone)/yesButton", "click statsButton", "screen", "quit");
                Assert.Contains("WarResultsPanel(Clone)/countryRankText: Your country ranked <color=#357C9E>#1</color>", run.Output);
                Assert.Contains("WarResultsPanel(Clone)/countryBonusText: Country bonus: 10%", run.Output);
                Assert.Equal("10%", run.Stat("Country Bonus:"));
            } finally {
                // The private server is stopped and disposed even when an assert fails.
                await app.StopAsync();
                await app.DisposeAsync();
            }
        }

        [Fact]
        public async Task LeaderboardTabsShowCountriesRewardsAndClans() {
            string clan = "Clan" + Guid.NewGuid().ToString("N").Substring(0, 8);
            using (HttpClient http = new HttpClient()) {
                // A clan is bought straight through the server's HTTP endpoint under a random
                // token, so the clan tab has a known name to show.
                HttpRequestMessage buy = new HttpRequestMessage(HttpMethod.Post, server.Url + "/clan/buy") {
                    Content = new StringContent("{\"name\":\"" + clan + "\",\"description\":\"\",\"required_net_worth_exponents\":0,\"local_clan\":false,\"private_clan\":false}", Encoding.UTF8, "application/json")
                };
                buy.Headers.TryAddWithoutValidation("Authorization", "token " + Guid.NewGuid().ToString("N"));
                (await http.SendAsync(buy)).EnsureSuccessStatusCode();
            }
            // The command list opens the country panel, then the leaderboard, then its country
            // tab, then its clan tab, taking a screen of each after the server has answered.
            GameRun run = Play(GameRun.NewFolder(), Sync, "click countryButton", Sync, "click leaderboardButton", Sync, "screen",
                "click GlobalLeaderboardPanel(Clone)/countryButton", "screen", "click clanButton", Sync, "screen", "quit");
            Assert.Contains("globalLeaderboardParent/panelScrollRect/GlobalLeaderboardListItem(Clone)/countryText: Unknown", run.Output);
            Assert.Contains("countryRankingParent/countryTableDiamondText0: +100", run.Output);
            Assert.Contains("ClanLeaderboardListItem(Clone)/nameText: " + clan, run.Output);
        }

        [Fact]
        public void DailyRewardGivesTheDaysPrizeOnceADay() {
            string folder = GameRun.NewFolder();
            // The first session collects the day's prize, and the header then moves on to Day 2.
            GameRun run = Play(folder, Sync, "click dailyRewardsButton", "wait 1", "screen", "click collectButton", Sync, "screen", "quit");
            Assert.Contains("DailyRewardPanel(Clone)/displayRewardText: 5 Diamonds", run.Output);
            Assert.Equal("5", run.Text("DailyRewardChest(Clone)/text"));
            Assert.Equal("Daily Reward - Day 2", run.Text("DailyRewardPanel(Clone)/headerText"));
            // The same folder within the same day gets a timer and no chest.
            GameRun again = Play(folder, Sync, "click dailyRewardsButton", "click collectButton", Sync, "screen", "quit");
            Assert.StartsWith("Next reward in", again.Text("DailyRewardPanel(Clone)/timerText"));
            Assert.Null(again.Text("DailyRewardChest(Clone)/text"));
        }

        static string[] Login(string email, string password) {
            // The same field names serve both account creation and login, so creating an account
            // also runs through these steps.
            return new[] { "type emailInputField " + email, "type passwordInputField " + password, "click GHAccountLoginPanel(Clone)/yesButton", Sync };
        }

        [Fact]
        public async Task AccountIsMadeVerifiedNamedAndImportedOnAnotherDevice() {
            string email = Guid.NewGuid().ToString("N").Substring(0, 10) + "@example.com";
            string folder = GameRun.NewFolder();
            GameRun made = Play(folder, Then(Then(new[] { Sync, "click accountButton", "click createAccountEmailButton" }, Login(email, "secret1")),
                "click nameButton", "type inputField Tester", "click TextInputPanel(Clone)/yesButton", "screen", "quit"));
            Assert.Equal(email, made.Text("GHAccountVerifyPanel(Clone)/emailText"));

            // The verification link is followed outside the game, and the next session picks up
            // the verified state.
            using (HttpClient http = new HttpClient()) (await http.GetAsync(GameServerApp.PendingVerificationLink(server.App, email))).EnsureSuccessStatusCode();
            GameRun verified = Play(folder, Sync, "click accountButton", Sync, "screen", "quit");
            Assert.Equal(email, verified.Text("AlertPanel(Clone)/description"));
            Assert.Equal("Tester", verified.Text("PlayerListItem/nameText"));

            string other = GameRun.NewFolder();
            // A new folder stands for another device. It imports the progress by logging in with
            // the same e-mail and password.
            GameRun imported = Play(other, Then(Then(new[] { Sync, "click accountButton", "click importProgressButton", "click GHAccountImportPanel(Clone)/emailButton",
                "click AlertPanel(Clone)/yesButton" }, Login(email, "secret1")), "screen", "quit"));
            Assert.Equal("Tester", imported.Text("PlayerListItem/nameText"));
            string code = "\"supportCode\":\"([A-Z0-9]+)\"";
            // The support code captured from each device's global.adat must be identical, so the
            // import carried the account over.
            Assert.Equal(Regex.Match(GameRun.SaveString(folder, "global.adat"), code).Groups[1].Value, Regex.Match(GameRun.SaveString(other, "global.adat"), code).Groups[1].Value);
        }

        [Fact]
        public void HelpReadsAndSupportOpensTheHelpCentreAndTickets() {
            GameRun run = Play(GameRun.NewFolder(), Sync, "click helpButton", "screen", "click supportButton", "click SupportPanel(Clone)/yesButton",
                "click supportButton", "click viewButton", "click SupportPanel(Clone)/noButton", "click RequestSupportPanel(Clone)/yesButton", Sync, "quit");
            Assert.Contains("HelpPanel(Clone)/scrollRect/globalWarTitle: Global War", run.Output);
            // The help-centre request list and the ticket creation, with its subject and tags, are
            // checked through the log lines they write.
            Assert.Contains("Zendesk: ShowRequestList", run.Log);
            Assert.Contains("Zendesk: ShowRequestCreation subject=Lost progress or save problem tags=tapper,android,save,progress", run.Log);
            Assert.DoesNotContain("Error:", run.Log);
        }

        [Fact]
        public void RatingFiveStarsOpensTheStorePageAndFewerAsksForFeedback() {
            GameRun run = Play(GameRun.NewFolder(), Sync, "click rateGameButton", "click star2", "click rateButton", "screen",
                "click rateGameButton", "click star4", "click rateButton", "quit");
            // The only screen is taken after the two-star rating, so this alert is the low
            // rating's request for feedback. The store page shows up in the log from the star4
            // press.
            Assert.Equal("Thank you! Tell us how we can make the game better.", run.Text("AlertPanel(Clone)/description"));
            Assert.Contains("OpenURL https://play.google.com/store/apps/details?id=", run.Log);
        }

        [Fact]
        public void OneOffTutorialShowsOnlyTheFirstTime() {
            string folder = GameRun.NewFolder();
            string[] leaderboard = { Sync, "click countryButton", Sync, "click leaderboardButton", Sync, "screen", "quit" };
            // Both runs use the same folder and commands. The tutorial alert appears in the first
            // run and not in the second.
            Assert.Equal("Tutorial", Play(folder, leaderboard).Text("AlertPanel(Clone)/title"));
            Assert.Null(Play(folder, leaderboard).Text("AlertPanel(Clone)/title"));
        }

        [Fact]
        public void PrestigeIsReportedAndTheCountryPanelShowsItsArmyAndSyncTakesTheServersIdentity() {
            string folder = PlayerWithNetWorth(2e9);
            GameRun run = Play(folder, Then(Prestige("yesButton"), "click countryButton", Sync, "screen", "quit"));
            Assert.Contains("GameAnalytics: NewDesignEvent Prestige:World1:1", run.Log);
            // The save must hold the country code and an eight-character support code taken from
            // the server by sync.
            Assert.Matches("\"countryCode\":\"UX\",\"supportCode\":\"[A-Z0-9]{8}\"", GameRun.SaveString(folder, "global.adat"));
            Assert.Equal("Unknown", run.Text("CountryPanel(Clone)/countryText"));
            Assert.Equal("#1", run.Text("CountryPanel(Clone)/rankText"));
            Assert.Equal("930", run.Text("CountryPanel(Clone)/armySentText"));
            Assert.Equal("Your country bonus: 0%", run.Text("CountryPanel(Clone)/countryBonusText"));
        }

        [Fact]
        public void PrestigeReachedInTheSessionTakesAtTheFirstPress() {
            // The folder starts 1e4 short of the $1.00B requirement. Play in this session carries
            // it past, and prestige must then succeed on the first press, giving +1%.
            string folder = PlayerWithNetWorth(1e9 - 1e4);
            GameRun run = Play(folder, Sync, "click PerksButton", "click FacebookLike/buyButton", "wait 3", "click MakeItRain/buyButton",
                "click yesButton", "wait 5", "click PerksButton", OpenPrestige, "wait 1", "screen", "click PrestigePanel(Clone)/prestigeButton",
                "click " + ConfirmPanel + "yesButton", Sync, "click collectButton", OpenPrestige, "wait 1", "screen", "quit");
            Assert.Equal("+1%", run.Text("PrestigePanel(Clone)/prestigeBonusOldText"));
        }

        [Fact]
        public void UnmetRequirementsAndARefusedLoginAreExplained() {
            // A fresh game runs into three refusals in turn: the prestige requirement, the world
            // expansion and a login with an unknown account.
            GameRun run = Play(GameRun.NewFolder(), Then(Then(new[] { Sync, OpenPrestige, "wait 1", "screen", "click AlertPanel(Clone)/yesButton",
                "click WorldButton/button", "click world2Button", "screen", "click accountButton", "click importProgressButton",
                "click GHAccountImportPanel(Clone)/emailButton", "click AlertPanel(Clone)/yesButton" }, Login("nobody@example.com", "secret1")), "screen", "quit"));
            Assert.Contains("AlertPanel(Clone)/description: Reach a net worth of $1.00B to prestige.", run.Output);
            Assert.Contains("WorldSwitchButtons/errorMessage: You need 999.99B more best net worth to expand.", run.Output);
            Assert.Equal("The e-mail or password is wrong.", run.Text("AlertPanel(Clone)/description"));
        }

        [Fact]
        public void WithTheServerStoppedRequestsFailAndTheGameSaysSo() {
            // The game is pointed at a URL other than the fixture's. Every request is expected to
            // fail, and each panel has to show its connection notice.
            GameRun run = GameRun.PlayWithServer("http://127.0.0.1:9", GameRun.NewFolder(), Then(Then(new[] {
                "wait 1", "click dailyRewardsButton", "wait 1", "click collectButton", "wait 1", "screen", "click accountButton", "click importProgressButton",
                "click GHAccountImportPanel(Clone)/emailButton", "click AlertPanel(Clone)/yesButton" }, Login("nobody@example.com", "secret1")),
                "click marketplaceButton", "wait 1", "screen", "quit"));
            Assert.Contains("Notification(Clone)/text: An internet connection is required.", run.Output);
            Assert.Equal("An internet connection is required.", run.Text("AlertPanel(Clone)/description"));
            Assert.Equal("Connect to the internet to see the marketplace.", run.Text("MarketplacePanel(Clone)/noInternetText"));
            // The daily deals title is absent, so the marketplace showed only its notice and no
            // deals.
            Assert.Null(run.Text("MarketplacePanel(Clone)/dailyDealsContainer/dailyDealsTitle"));
        }
    }
}
