// Clans (create, join, leave, members, forum, fundraising), the investment game, tech cards, the marketplace
// and buying diamonds, played through the host against the server stand-in; several players are several
// folders. A save edit stands for progress made (a net worth, diamonds); the prestige itself is played.
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using GameServer;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

namespace Tests
{
    /// <summary>
    /// xUnit runs the test classes of one named collection one after another, never side by side;
    /// InProcess changes the process's working folder, an environment variable and IAPController's
    /// statics, so a parallel game in the same process would see them change under it.
    /// </summary>
    [Collection("Engine")]
    public class ClanTechStoreTests : IClassFixture<ServerFixture>
    {
        readonly ServerFixture server;
        /// <summary>The server the players play against: the fixture's, or a test's own.</summary>
        string url;

        /// <summary>
        /// xUnit builds a new instance for each test, so a test that points url at its own server
        /// leaves the other tests on the fixture's server.
        /// </summary>
        public ClanTechStoreTests(ServerFixture server) { this.server = server; url = server.Url; }

        GameRun Play(string folder, params string[] commands) { return GameRun.PlayWithServer(url, folder, commands); }

        /// <summary>Every value shown for an object whose path ends with pathEnd, in the order shown.</summary>
        static string[] All(GameRun run, string pathEnd) {
            // With Multiline each line is tried from its start, so a line gives at most one match;
            // pathEnd may sit anywhere before ": ", which is why callers pass enough of the path
            // to tell objects apart ("DiamondUI/diamondCountText" and not just "diamondCountText",
            // which the fundraising panel also shows). For "  DiamondUI/diamondCountText: 145" and
            // pathEnd "diamondCountText" the value is "145"; the capture stops before \r, so
            // Windows line ends are not part of it.
            return Regex.Matches(run.Output, "^[^\\n]*" + Regex.Escape(pathEnd) + ": ([^\\r\\n]*)", RegexOptions.Multiline).Select(m => m.Groups[1].Value).ToArray();
        }

        /// <summary>A player who reached netWorth with extra diamonds and then prestiged; the run goes on with then.</summary>
        GameRun Prestige(string folder, string netWorth, int diamonds, params string[] then) {
            // A short run first, so the folder has the save files that the two edits below change
            // before the next run loads them.
            Play(folder, "wait 1", "quit");
            GameRun.EditSave(folder, "World1.adat", "money", netWorth, "netWorth", netWorth);
            GameRun.EditSave(folder, "global.adat", "diamondsReceived", diamonds.ToString());
            // Opens the prestige panel, presses its prestige button and confirms, then waits 15
            // seconds before the caller's commands; quit is always the last command.
            return Play(folder, new[] { "wait 5", "click prestigeButton", "wait 3", "click PrestigePanel(Clone)/prestigeButton", "wait 1",
                "click PrestigeConfirmationPanel(Clone)/yesButton", "wait 15" }.Concat(then).Append("quit").ToArray());
        }

        /// <summary>
        /// Defaults to 2e9 net worth and 300 extra diamonds; only the folder is returned, for later
        /// runs of the same player.
        /// </summary>
        string Prestiged(string netWorth = "2e9", int diamonds = 300) {
            string folder = GameRun.NewFolder();
            Prestige(folder, netWorth, diamonds, "click collectButton", "wait 2");
            return folder;
        }

        /// <summary>Creates a clan (more: clicks before creating) and returns the run, its code shown in the member list.</summary>
        GameRun CreateClan(string leader, string name, params string[] more) {
            // The output holds two screens: the member list (where Code reads the clan code) and
            // the settings (codes/clanCodeText and codes/joinCodeText). The extra clicks come
            // after the name and description are typed and before createButton.
            return Play(leader, new[] { "wait 5", "click clanButton", "wait 2", "click createClanButton", "wait 1", "type clanNameInputField " + name,
                "type descriptionInputField Hello all" }.Concat(more).Concat(new[] { "click createButton", "wait 3", "click memberButton", "wait 2", "screen",
                "click settingsButton", "wait 1", "screen", "quit" }).ToArray());
        }

        /// <summary>Finds the clan by its code and presses join (then: the join code typed, ...).</summary>
        GameRun Join(string member, string code, params string[] then) {
            // The first screen shows the search results; the first result is opened and joined,
            // and then's commands run right after joinButton, e.g. to answer a join code prompt.
            return Play(member, new[] { "wait 5", "click clanButton", "wait 2", "click searchClanButton", "type inputField " + code,
                "click TextInputPanel(Clone)/yesButton", "wait 2", "screen", "click ClanSearchListItem(Clone)/button", "wait 2", "click joinButton" }
                .Concat(then).Concat(new[] { "wait 3", "screen", "quit" }).ToArray());
        }

        /// <summary>
        /// The first value shown, which comes from CreateClan's member list screen.
        /// </summary>
        static string Code(GameRun created) { return All(created, "ClanMemberListPanel(Clone)/clanCodeText")[0]; }

        /// <summary>The active buttons of the last screen.</summary>
        static string Buttons(GameRun run) { return run.Output.Split("buttons: ").Last(); }

        /// <summary>
        /// A private clan takes the join code: a wrong one is refused, the current one lets the
        /// member in.
        /// </summary>
        [Fact]
        public void PrivateClanIsCreatedJoinedWithItsCodeAndLeft() {
            // Both players are separate folders that have prestiged, which clans need.
            string leader = Prestiged(), member = Prestiged();
            // The private toggle is set before createButton, as CreateClan puts the extra clicks
            // ahead of it.
            GameRun created = CreateClan(leader, "Tigers16", "click privateToggle", "click rightButtonTitle");
            Assert.Equal("145", created.Text("DiamondUI/diamondCountText"));
            // The settings screen shows the same code that the member list showed.
            Assert.Equal("Clan Code: " + Code(created), created.Text("codes/clanCodeText"));
            // The join code is refreshed here, so the code that works below is this run's, not the
            // one shown at creation.
            GameRun refreshed = Play(leader, "wait 5", "click clanButton", "wait 2", "click settingsButton", "wait 1", "click refreshJoinCodeButton", "wait 3",
                "click rightButtonTitle", "screen", "quit");
            string joinCode = refreshed.Text("codes/joinCodeText");
            // The arrow moves on from the clan's required net worth (1e6) that the settings show.
            Assert.EndsWith(" 1e9 (9)", refreshed.Text("requiredNetworthText"));
            Assert.NotEqual(created.Text("codes/joinCodeText"), joinCode);

            // The first try types a wrong code and its alert is dismissed; joinButton is then
            // pressed again and the refreshed code typed.
            GameRun joined = Join(member, Code(created), "type inputField wrong", "click TextInputPanel(Clone)/yesButton", "wait 2", "screen",
                "click AlertPanel(Clone)/yesButton", "click joinButton", "type inputField " + joinCode, "click TextInputPanel(Clone)/yesButton");
            Assert.Equal(new[] { "Tigers16" }, All(joined, "ClanSearchListItem(Clone)/nameText").Distinct());
            Assert.Contains("Could not join the clan. The clan code is wrong.", All(joined, "AlertPanel(Clone)/description"));
            // Two members: the leader and the member who joined with the right code.
            Assert.Equal("2 Members", joined.Text("clanMemberCountText"));

            // After leaving, the clan button is pressed again so the last screen shows what a
            // player without a clan sees.
            GameRun left = Play(member, "wait 5", "click clanButton", "wait 2", "click memberButton", "wait 2", "click leaveGroupButton",
                "click ConfirmationPanel(Clone)/yesButton", "wait 2", "screen", "click AlertPanel(Clone)/yesButton", "click clanButton", "wait 2", "screen", "quit");
            Assert.Contains("You left the clan.", All(left, "AlertPanel(Clone)/description"));
            // createClanButton among the last screen's buttons means the member is no longer in a
            // clan.
            Assert.Contains("createClanButton", Buttons(left));
        }

        /// <summary>
        /// The leader's 2e10 net worth differs from the member's 2e9, so the info panel's "2.00B"
        /// below can only be the member's.
        /// </summary>
        [Fact]
        public void LeaderPromotesDemotesAndKicksAMember() {
            string leader = Prestiged("2e10"), member = Prestiged();
            string code = Code(CreateClan(leader, "Lions17"));
            Join(member, code);
            // The same promoteDemoteButton is pressed twice: once it promotes, then it demotes;
            // each result alert is dismissed before the member's info is opened again.
            GameRun managed = Play(leader, "wait 5", "click clanButton", "wait 2", "click memberButton", "wait 2", "click infoButton", "wait 2", "screen",
                "click promoteDemoteButton", "wait 2", "screen", "click AlertPanel(Clone)/yesButton", "click infoButton", "wait 1", "click promoteDemoteButton", "wait 2",
                "screen", "click AlertPanel(Clone)/yesButton", "click infoButton", "wait 1", "click kickButton", "wait 2", "screen", "quit");
            Assert.Equal(new[] { "2.00B", "1" }, new[] { All(managed, "netWorthText")[0], All(managed, "techCardsText")[0] });
            Assert.Equal(new[] { "Successfully promoted the member.", "Successfully demoted the member.", "Successfully kicked the member." },
                All(managed, "AlertPanel(Clone)/description"));
            // Co-Leader is read from the screens in between, after the promotion.
            Assert.Contains("Co-Leader", All(managed, "ClanMemberListItem(Clone)/roleText"));
            // After the kick only the leader is left.
            Assert.Equal("1/25", managed.Text("ClanMemberListPanel(Clone)/memberCountText"));

            // The member learns of the kick on the next visit to the clan screen.
            GameRun kicked = Play(member, "wait 5", "click clanButton", "wait 3", "screen", "quit");
            Assert.Contains("You were removed from your clan.", All(kicked, "AlertPanel(Clone)/description"));
        }

        [Fact]
        public void MemberListShowsMembersWithEqualScores() {
            string leader = Prestiged();
            string code = Code(CreateClan(leader, "Ants25"));
            using (HttpClient http = new HttpClient()) {
                // 16 new players, each with the score 0, join through the server.
                for (int i = 0; i < 16; i++) {
                    // The clan is public, so the join code is empty.
                    HttpRequestMessage join = new HttpRequestMessage(HttpMethod.Post, url + "/clan/join") {
                        Content = new StringContent("{\"clan_id\":\"" + code + "\",\"join_code\":\"\"}", Encoding.UTF8, "application/json")
                    };
                    // A new random token for each request, so the server sees each join as another
                    // player.
                    join.Headers.TryAddWithoutValidation("Authorization", "token " + Guid.NewGuid().ToString("N"));
                    // Any refused join fails the test at once.
                    http.Send(join).EnsureSuccessStatusCode();
                }
            }
            GameRun listed = Play(leader, "wait 5", "click clanButton", "wait 2", "click memberButton", "wait 2", "screen", "quit");
            // Only the last screen is counted: the leader plus the 16 joiners gives 17 rows,
            // though 16 of them share one score.
            Assert.Equal(17, listed.LastScreen.Count(line => line.Contains("ClanMemberListItem(Clone)/nameText: ")));
            Assert.Equal("17/25", listed.Text("ClanMemberListPanel(Clone)/memberCountText"));
        }

        [Fact]
        public void ForumShowsJoinsRumorsAndPosts() {
            string leader = Prestiged(), member = Prestiged();
            Join(member, Code(CreateClan(leader, "Owls18")));
            // The rumour is shared into the forum first and the typed message sent after it, so
            // the forum lists the member's join, then the rumour, then the post.
            GameRun posted = Play(leader, "wait 5", "click clanButton", "wait 2", "click rumorToggleButton", "click shareRumorButton", "wait 2",
                "click sendMessageButton", "type keyboard Hello clan", "wait 2", "screen", "quit");
            string[] messages = All(posted, "ClanForumListItem(Clone)/messageText");
            Assert.EndsWith(" joined the clan", messages[0]);
            Assert.StartsWith("Word is that the ", messages[1]);
            Assert.Equal("Hello clan", messages[2]);
            // The leader's own name shows as "Me".
            Assert.Equal("Me", posted.Text("topHeader/nameText"));

            GameRun read = Play(member, "wait 5", "click clanButton", "wait 3", "screen", "quit");
            // The rumour and the post read the same for the member; the first message, the join,
            // is left out of the comparison.
            Assert.Equal(messages.Skip(1), All(read, "ClanForumListItem(Clone)/messageText").Skip(1));
        }

        /// <summary>
        /// One free play of 10 taps takes the goal from 0 to 90 of 900; a second play paid in
        /// diamonds, after its confirmation, adds 90 taps more, so 100 taps in all reach 900 of
        /// 900.
        /// </summary>
        [Fact]
        public void FundraisingPlaysMineGoldFreeThenForDiamondsUpToTheClanBonus() {
            string leader = Prestiged();
            CreateClan(leader, "Miners19");
            Func<int, string[]> taps = n => Enumerable.Repeat("tap", n).ToArray();
            GameRun mined = Play(leader, new[] { "wait 5", "click clanButton", "wait 2", "click fundraisingButton", "wait 2", "screen", "click mineButton", "wait 4" }
                .Concat(taps(10)).Concat(new[] { "wait 32", "screen", "wait 3", "tap", "wait 4", "screen", "click mineButton", "click ConfirmationPanel(Clone)/yesButton", "wait 4" })
                .Concat(taps(90)).Concat(new[] { "wait 4", "tap", "wait 4", "screen", "quit" }).ToArray());
            // Distinct keeps the values in the order they first appear, one per state of the goal.
            Assert.Equal(new[] { "0 / 900", "90 / 900", "900 / 900" }, All(mined, "progressText").Distinct());
            Assert.Equal("You tapped <color='#ffffff00'>10</color> times", All(mined, "whiteTextTapCountText")[0]);
            Assert.Equal("10", All(mined, "ClanFundraisingPanel(Clone)/diamondCountText").Last());
            // The paid play costs the 10 diamonds that the fundraising panel shows: 145 down to
            // 135.
            Assert.Equal(new[] { "145", "135" }, All(mined, "DiamondUI/diamondCountText").Distinct());
            // Meeting the goal raises the clan's profit bonus from x1 to x1.02.
            Assert.Equal(new[] { "All Profits x1", "All Profits x1.02" }, All(mined, "currentGroupBonusText").Distinct());
        }

        /// <summary>
        /// Plays the game in-process in folder (run: one command, its output); as in a new run of the app, the
        /// store that an earlier in-process game left in IAPController's statics is gone.
        /// </summary>
        void InProcess(string folder, Action<Func<string, string>> play) {
            // Both values are kept so that the finally block can put them back for the tests that
            // follow.
            string oldUrl = Environment.GetEnvironmentVariable("GAME_SERVER_URL"), oldFolder = Directory.GetCurrentDirectory();
            Environment.SetEnvironmentVariable("GAME_SERVER_URL", url);
            // The in-process game saves to and loads from the working folder, so this makes folder
            // its save folder.
            Directory.SetCurrentDirectory(folder);
            foreach (string field in new[] { "m_StoreController", "m_StoreExtensionProvider" }) {
                // The fields are looked up by name; if one is renamed, GetField gives null and
                // SetValue throws a NullReferenceException before the game starts.
                typeof(IAPController).GetField(field, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            }
            try {
                Host.GameHost host = new Host.GameHost();
                host.Start();
                // Each command writes to a new StringWriter, so play's function returns only that
                // command's output.
                play(line => { StringWriter screen = new StringWriter(); host.Run(line, screen); return screen.ToString(); });
            } finally {
                // Restored even when an assertion inside play fails; the IAP statics are not
                // restored.
                Environment.SetEnvironmentVariable("GAME_SERVER_URL", oldUrl);
                Directory.SetCurrentDirectory(oldFolder);
            }
        }

        [Fact]
        public async Task FundraisingDoneTodayKeepsItsLevelTurnsOverAtMidnightAndAFailedFreePlayRefundsNothing() {
            // The test runs its own server on a clock it can move, and points url at it, so the
            // server's day can be turned together with the game's.
            ServerJobsTests.MovableClock clock = new ServerJobsTests.MovableClock();
            var app = await GameServerApp.StartAsync(clock: clock);
            url = GameServerApp.BoundUrl(app);
            try {
                string leader = Prestiged();
                CreateClan(leader, "Moles26");
                InProcess(leader, run => {
                    Func<string[], string> play = lines => string.Concat(lines.Select(run));
                    Func<int> diamonds = () => int.Parse(Regex.Match(run("screen"), "DiamondUI/diamondCountText: (\\d+)").Groups[1].Value);
                    Func<int, string[]> taps = n => Enumerable.Repeat("tap", n).ToArray();
                    // 100 taps fill the first goal of 900, as in the fundraising test above.
                    play(new[] { "wait 5", "click clanButton", "wait 2", "click fundraisingButton", "wait 2", "click mineButton", "wait 4" }
                        .Concat(taps(100)).Concat(new[] { "wait 4", "tap", "wait 4" }).ToArray());
                    // The game opened again on the goal met today, then closed, leaves the level the server gave.
                    play(new[] { "click mineButton", "click ConfirmationPanel(Clone)/yesButton", "wait 4", "tap", "wait 4" });
                    // Read from the in-process game's clan model, not from the screen.
                    Assert.Equal(2, ClanModel.instance.clan.fundraisingLevel);
                    // Both clocks pass UTC midnight (by an hour) with the panel open: the next challenge shows.
                    TimeSpan jump = GHTime.currentTimeUTC.Date.AddDays(1).AddHours(1) - GHTime.currentTimeUTC;
                    // Offset is counted from the real UtcNow, so the server's time becomes the
                    // game's time plus the jump.
                    clock.Offset = GHTime.currentTimeUTC + jump - DateTime.UtcNow;
                    // The whole jump passes in one engine frame.
                    Engine.RunFrame((float)jump.TotalSeconds);
                    // The next goal is 1.80K, where the first was 900.
                    Assert.Contains("progressText: 0 / 1.80K", play(new[] { "wait 2", "screen" }));
                    // A free play whose result cannot be sent (the server has gone) gives no diamonds.
                    int before = diamonds();
                    play(new[] { "click mineButton", "wait 4" }.Concat(taps(10)).ToArray());
                    // The server stops in the middle of the free play, so its result has nowhere
                    // to be sent; Wait blocks because the lambda is not async.
                    app.StopAsync().Wait();
                    Assert.Contains("Failed to submit mine session.", play(new[] { "wait 32", "tap", "wait 4", "screen" }));
                    Assert.Equal(before, diamonds());
                });
            } finally {
                // Runs even when the test fails, so the test's own server never outlives it.
                await app.DisposeAsync();
            }
        }

        [Fact]
        public void InvestmentInTheRumoredBusinessWins() {
            string folder = GameRun.NewFolder();
            // A run of its own only to read the day's rumour; the server keeps the same rumour for
            // the rest of the UTC day.
            string rumor = Play(folder, "wait 5", "click investmentGameButton", "wait 2", "screen", "quit").Text("rumorContentText");
            // The rumour text is matched against the localized texts RUMOR1 to RUMOR10; First
            // throws if none matches.
            int business = Enumerable.Range(1, 10).First(i => LocalizationModel.GetLocalizedString("RUMOR" + i) == rumor);
            GameRun.EditSave(folder, "World1.adat", "money", "1e5");
            // Businesses 1 to 5 and 6 to 10 share the buttons 0 to 4: (business - 1) % 5 turns
            // business 7 into investmentButton1.
            GameRun played = Play(folder, "wait 5", "click investmentGameButton", "wait 2", "click investmentButton" + (business - 1) % 5, "wait 1",
                "click investButton", "wait 5", "click investButton", "wait 2", "click Chest1/prizeButton", "click Chest3/prizeButton", "wait 1", "screen",
                "click doneButton", "wait 1", "screen", "quit");
            Assert.Contains("Your investment paid off!", All(played, "InvestmentGamePanel(Clone)/description"));
            Assert.Equal(new[] { "10", "1 hour" }, new[] { All(played, "Chest1/text")[0], All(played, "Chest3/text")[0] });
            // After a played game the button no longer shows: one play a day.
            Assert.DoesNotContain("investmentGameButton", Buttons(played));
        }

        [Fact]
        public void PrestigeRevealsNewCardsThatTheTechsTabShows() {
            // No extra diamonds here; the first screen is taken before collectButton, the second
            // after it, the third on the techs tab.
            GameRun run = Prestige(GameRun.NewFolder(), "2e9", 0, "screen", "click collectButton", "wait 2", "screen", "click techCardButton", "wait 1", "screen");
            Assert.Contains("New technology discovered!", All(run, "NewTechnologyPanel(Clone)/title"));
            // Substring(5) drops the "New! " prefix, leaving the card's name.
            string card = All(run, "AlertPanel(Clone)/title").First(t => t.StartsWith("New! ")).Substring(5);
            // The techs tab shows the same card, without the prefix.
            Assert.Equal(card, All(run, "AlertPanel(Clone)/title").Last());
        }

        [Fact]
        public void MarketplaceSellsDailyDealsAndBoostersForDiamonds() {
            string rich = GameRun.NewFolder();
            // A short run so the save files exist for the edit below.
            Play(rich, "wait 1", "quit");
            GameRun.EditSave(rich, "global.adat", "diamondsReceived", "200");
            GameRun bought = Play(rich, "wait 5", "click marketplaceButton", "wait 1", "screen", "click card1/buyButton", "click ConfirmationPanel(Clone)/yesButton", "wait 1",
                "screen", "click boosterButton", "click ConfirmationPanel(Clone)/yesButton", "wait 1", "screen", "quit");
            // Distinct leaves one count per state, in order: before buying, after the card, after
            // the booster.
            int[] diamonds = All(bought, "DiamondUI/diamondCountText").Select(int.Parse).Distinct().ToArray();
            // Each purchase takes its price: card1's shown cost, then 50 for the booster; a
            // purchase that took nothing would merge two counts and break this.
            Assert.Equal(new[] { diamonds[0], diamonds[0] - int.Parse(All(bought, "card1/costText")[0]), diamonds[1] - 50 }, diamonds);
            // A booster card drawn twice is shown once.
            Assert.InRange(bought.LastScreen.Count(line => line.Contains("AlertPanel(Clone)/title: New! ")), 2, 4);

            // A new player without diamonds trying the booster gets the funding panel instead.
            GameRun poor = Play(GameRun.NewFolder(), "wait 5", "click marketplaceButton", "wait 1", "click boosterButton", "click ConfirmationPanel(Clone)/yesButton",
                "wait 1", "screen", "quit");
            Assert.Equal("Not enough diamonds", poor.Text("FundingPanel(Clone)/title"));
        }

        [Fact]
        public void DiamondsArriveOnlyForAPaidVerifiedPurchase() {
            // The out-of-process store is not paid, so the purchase ends unfinished.
            GameRun declined = Play(GameRun.NewFolder(), "wait 5", "click PerksButton", "wait 1", "screen", "click IAPListItem(Clone)/buyButton#1",
                "wait 3", "screen", "quit");
            Assert.Contains("IAPListItem(Clone)/priceText: $0.99", declined.Output);
            Assert.Equal("The purchase was not completed.", declined.Text("AlertPanel(Clone)/description"));
            // A single distinct count means the diamonds never changed.
            Assert.Single(All(declined, "DiamondUI/diamondCountText").Distinct());

            // Only an in-process host can have its next purchase paid; it saves to the working folder.
            InProcess(GameRun.NewFolder(), run => {
                Func<int> diamonds = () => int.Parse(Regex.Match(run("screen"), "DiamondUI/diamondCountText: (\\d+)").Groups[1].Value);
                // A new player without diamonds tries the booster, which leaves the funding panel
                // open for justEnoughButton.
                foreach (string line in new[] { "wait 5", "click marketplaceButton", "wait 1", "click boosterButton", "click ConfirmationPanel(Clone)/yesButton" }) run(line);
                int before = diamonds();
                // Marks only the next purchase as paid, so it must come right before the click
                // that buys.
                StoreStandIn.PayNextPurchase();
                run("click justEnoughButton");
                run("wait 5");
                // The paid purchase adds 100 diamonds.
                Assert.Equal(before + 100, diamonds());
            });
        }

        [Fact]
        public void ClanNeedsAPrestigeEnoughDiamondsAndAFreeName() {
            GameRun fresh = Play(GameRun.NewFolder(), "wait 2", "click clanButton", "wait 1", "screen", "quit");
            // A player who has not prestiged is stopped before any clan screen.
            Assert.Equal("Prestige once to unlock clans.", fresh.Text("Notification(Clone)/text"));

            // poor has no extra diamonds, other the default 300.
            string poor = Prestiged(diamonds: 0), other = Prestiged();
            GameRun broke = CreateClan(poor, "Taken21");
            Assert.Equal("Not enough diamonds", broke.Text("FundingPanel(Clone)/title"));
            CreateClan(other, "Taken22");
            // Only after the diamonds are given does the name become the reason for failure:
            // Taken22 belongs to other's clan.
            GameRun.EditSave(poor, "global.adat", "diamondsReceived", "300");
            GameRun taken = CreateClan(poor, "Taken22");
            Assert.Contains("That clan name is already taken.", All(taken, "AlertPanel(Clone)/description"));
            Assert.Equal("345", taken.Text("DiamondUI/diamondCountText"));
        }
    }
}
