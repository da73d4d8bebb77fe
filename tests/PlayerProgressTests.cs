// Offline earnings, the stats, unlockables, skills, diamond and social-media perks, achievements,
// net-worth titles and the Fat Cat, played through the host.
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Each test plays the host from a new temp folder, so no test reads another test's saves.
    /// EditSave between runs changes saved times or values to stand for time away or for earlier
    /// play.
    /// </summary>
    public class PlayerProgressTests
    {
        /// <summary>Make It Rain bought with the Facebook perk's diamonds: about $15K at the start.</summary>
        static readonly string[] RainMoney = { "wait 1", "click PerksButton", "click FacebookLike/buyButton", "wait 3", "click MakeItRain/buyButton", "click yesButton", "wait 1" };

        /// <summary>
        /// Concat builds a new array, so the shared RainMoney script is left as it is.
        /// </summary>
        static string[] Then(string[] first, params string[] more) { return first.Concat(more).ToArray(); }

        /// <summary>
        /// The time goes in round-trip form inside quotes, because EditSave writes each value as
        /// given and a saved string needs its quotes.
        /// </summary>
        static string Utc(DateTime time) { return "\"" + time.ToString("o") + "\""; }

        [Fact]
        public void AutoCollectingBusinessPaysTheTimeAwayOnTheNextStart() {
            string folder = GameRun.NewFolder();
            // Waiting 135 seconds lets the first run afford Unlockable1, and quitting writes the
            // world save that is edited next.
            GameRun.Play(folder, "wait 135", "click Unlockable1/buyButton", "quit");
            GameRun.EditSave(folder, "World1.adat", "lastSaveTimeUTC", Utc(DateTime.UtcNow.AddHours(-1)));
            GameRun run = GameRun.Play(folder, "wait 2", "screen", "click InactiveMoneyDisplay/closeButton", "screen", "quit");
            // The hour away shows as $3.60K or $3.61K, and the pattern takes either.
            Assert.Matches(@"InactiveMoneyDisplay/text: \$3\.6[01]K\r?\n", run.Output);
            // Text reads only the last screen, taken after the close button. There the earnings
            // text is gone while the alert about auto collect remains.
            Assert.Null(run.Text("InactiveMoneyDisplay/text"));
            Assert.Equal("Businesses with auto collect keep earning while you are away.", run.Text("AlertPanel(Clone)/description"));
        }

        [Fact]
        public void TimeAwayWithoutAutoCollectOrUnderTwoMinutesOfProfitShowsNothing() {
            string folder = GameRun.NewFolder();
            GameRun.Play(folder, "wait 1", "quit");
            GameRun.EditSave(folder, "World1.adat", "lastSaveTimeUTC", Utc(DateTime.UtcNow.AddHours(-1)));
            // This run's only screen comes before anything is bought, so an hour away with nothing
            // that collects shows no earnings. The purchase after 133 more seconds sets up the
            // second case.
            GameRun run = GameRun.Play(folder, "wait 2", "screen", "wait 133", "click Unlockable1/buyButton", "quit");
            Assert.Null(run.Text("InactiveMoneyDisplay/text"));
            // 100 seconds away is under two minutes, so even with the purchase nothing is shown.
            GameRun.EditSave(folder, "World1.adat", "lastSaveTimeUTC", Utc(DateTime.UtcNow.AddSeconds(-100)));
            run = GameRun.Play(folder, "wait 2", "screen", "quit");
            Assert.Null(run.Text("InactiveMoneyDisplay/text"));
        }

        [Fact]
        public void StatsCountPlayOverSessions() {
            string folder = GameRun.NewFolder();
            GameRun.Play(folder, "wait 70", "tap", "tap", "quit");
            // An install time moved back 3 days and an hour shows as 3, in whole days only.
            GameRun.EditSave(folder, "global.adat", "installTimeUTC", Utc(DateTime.UtcNow.AddDays(-3).AddHours(-1)));
            GameRun run = GameRun.Play(folder, "wait 60", "click statsButton", "screen", "quit");
            // Time played adds both sessions, about 70 and 60 seconds, into 2 minutes.
            Assert.Equal("2 minutes", run.Stat("Time Played:"));
            Assert.Equal("2", run.Stat("Total Taps:"));
            Assert.Equal("3", run.Stat("Days Since Install:"));
        }

        [Fact]
        public void BuyingAnUnlockableAppliesItAndOffersTheNext() {
            GameRun run = GameRun.Play(GameRun.NewFolder(), "wait 75", "click Unlockable1/buyButton", "click Unlockable0/buyButton", "wait 2", "screen", "quit");
            // After the two clicks the count shows one of 51 unlockables owned.
            Assert.Equal("(1/51)", run.Text("UnlockablesCount/unlocakblesCountText"));
            Assert.Equal("Auto Collect", run.Text("Unlockable0/nameText"));
            Assert.Equal("9 / sec", run.Text("CurrentPPS/currentPPSText"));
            Assert.Equal("Lemonade Stand profit x2", run.Text("Notification(Clone)/text"));
        }

        [Fact]
        public void BuyAllShowsWithAPrestigeBonusAndBuysWhatTheMoneyCovers() {
            string folder = GameRun.NewFolder();
            GameRun run = GameRun.Play(folder, "wait 1", "click BuyAllUnlockablesButton/buyButton", "quit");
            // Without a prestige bonus the buy-all button is not active, and the host prints that
            // it found no active button.
            Assert.Contains("no active button named BuyAllUnlockablesButton/buyButton", run.Output);
            // With a prestige bonus of 10.0 saved the button shows, and the roughly $15K from
            // RainMoney buys 4 unlockables.
            GameRun.EditSave(folder, "global.adat", "prestigeBonusSave0", "10.0");
            run = GameRun.Play(folder, Then(RainMoney, "click BuyAllUnlockablesButton/buyButton", "screen", "quit"));
            Assert.Contains("Notification(Clone)/text: Purchased 4 new unlockables", run.Output);
            Assert.Equal("(4/51)", run.Text("UnlockablesCount/unlocakblesCountText"));
        }

        [Fact]
        public void CheaperTapUpgradesStayCheaperAfterARestart() {
            string folder = GameRun.NewFolder();
            GameRun.Play(folder, "wait 1", "quit");
            // Money and net worth both set to 4.5e6 pay for 12 unlockables in one buy-all.
            GameRun.EditSave(folder, "World1.adat", "money", "4.5e6", "netWorth", "4.5e6");
            GameRun.EditSave(folder, "global.adat", "prestigeBonusSave0", "10.0");
            GameRun bought = GameRun.Play(folder, "wait 1", "click BuyAllUnlockablesButton/buyButton", "wait 1", "screen", "quit");
            Assert.Contains("Notification(Clone)/text: Purchased 12 new unlockables", bought.Output);
            // The tap upgrade costs $4 right after buying and again after a fresh start, so the
            // lower cost comes back from the save.
            Assert.Equal("$4", bought.Text("PlayerListItem/costText"));
            Assert.Equal("$4", GameRun.Play(folder, "wait 1", "screen", "quit").Text("PlayerListItem/costText"));
        }

        [Fact]
        public void SkillUnlockedByAnUnlockableShowsInTheSkillsPanel() {
            // Unlockable2, bought with the rain money, unlocks the BusinessDuration skill at level
            // 1, while BurstCash stays locked.
            GameRun run = GameRun.Play(GameRun.NewFolder(), Then(RainMoney, "click Unlockable2/buyButton", "click skillsButton", "screen", "quit"));
            Assert.Equal("You unlocked a skill! Open the skills panel to see what it does.", run.Text("AlertPanel(Clone)/description"));
            Assert.Equal("Lv. 1", run.Text("Skill_BusinessDuration/levelText"));
            Assert.Equal("Locked", run.Text("Skill_BurstCash/levelText"));
        }

        [Fact]
        public void SkillButtonUsesTheSkillThenCoolsDownUntilTheResetPerk() {
            GameRun run = GameRun.Play(GameRun.NewFolder(), Then(RainMoney, "click Unlockable2/buyButton", "click yesButton",
                "click SkillButtons/BusinessDuration", "wait 1", "screen", "wait 31", "click SkillButtons/BusinessDuration", "screen",
                "click TwitterLike/buyButton", "wait 3", "click ResetSkillCooldown/buyButton", "click yesButton", "wait 1", "screen", "quit"));
            // Each screen's objects come before its buttons marker, so screens[0] holds the first
            // screen and screens[1] the second.
            string[] screens = run.Output.Split(new[] { "buttons: " }, StringSplitOptions.None);
            Assert.Contains("BusinessDuration/statusText: Running", screens[0]);
            // While the skill runs the rate is 16 / sec. That is twice the 8 / sec seen once it is
            // cooling down, about 32 seconds later.
            Assert.Contains("CurrentPPS/currentPPSText: 16 / sec", screens[0]);
            Assert.Contains("BusinessDuration/statusText: Cooling down", screens[1]);
            Assert.Contains("CurrentPPS/currentPPSText: 8 / sec", screens[1]);
            // The click during cooldown does not use the skill again, so its message appears once.
            // The reset perk, bought with the Twitter diamonds, makes the skill Ready again and
            // leaves 9 diamonds.
            Assert.Single(Regex.Matches(run.Output, "Business Rush activated!"));
            Assert.Equal("Ready", run.Text("BusinessDuration/statusText"));
            Assert.Equal("9", run.Text("DiamondUI/diamondCountText"));
        }

        [Fact]
        public void RocketBoyTappedDropsAChestWhoseBonusCountsARocketCaught() {
            GameRun run = GameRun.Play(GameRun.NewFolder(), "wait 61", "screen", "tap RocketBoy", "wait 3", "click statsButton", "screen", "quit");
            // After 61 seconds RocketBoy is listed among the touchables beside TapButton. Tapping
            // it gives the rocket rain and counts one rocket caught.
            Assert.Matches("touchables: TapButton [0-9 ]+, RocketBoy", run.Output);
            Assert.Contains("Make It Rain (Rocket) activated!", run.Output);
            Assert.Equal("1", run.Stat("Rockets Caught:"));
        }

        [Fact]
        public void DoubleProfitPerkDoublesProfitForFourHours() {
            string folder = GameRun.NewFolder();
            GameRun run = GameRun.Play(folder, "wait 15", "click PerksButton", "click FacebookLike/buyButton", "click TwitterLike/buyButton",
                "wait 3", "click DoubleProfitDiamond/buyButton", "screen", "click yesButton", "wait 2", "click statsButton", "screen", "quit");
            Assert.Contains("ConfirmationPanel(Clone)/description: Use Double Profit for 30 diamonds?", run.Output);
            // Spending the 30 diamonds the perk asks for leaves 0, so exactly 30 were on hand.
            Assert.Equal("0", run.Text("DiamondUI/diamondCountText"));
            // Double profit turns 8 / sec into 16 / sec, shown as a 200% bonus. Its timer starts
            // just under four hours, at 03:59:5x.
            Assert.Equal("16 / sec", run.Text("CurrentPPS/currentPPSText"));
            Assert.Equal("200%", run.Stat("Double Profit Bonus:"));
            Assert.StartsWith("03:59:5", run.Text("DoubleProfitDiamond/activatedTimerText"));
            // Moving the global save's last save time back 5 hours, past the four-hour perk, ends
            // it on the next start, so the rate is back to 8 / sec.
            GameRun.EditSave(folder, "global.adat", "lastSaveTimeUTC", Utc(DateTime.UtcNow.AddHours(-5)));
            run = GameRun.Play(folder, "wait 2", "screen", "quit");
            Assert.Equal("8 / sec", run.Text("CurrentPPS/currentPPSText"));
        }

        [Fact]
        public void PerkAsksForDiamondsItLacksAndSkipsTheQuestionWithinAMinute() {
            GameRun run = GameRun.Play(GameRun.NewFolder(), "wait 1", "click PerksButton", "click MakeItRain/buyButton", "screen", "quit");
            // With no diamonds the perk opens the funding panel instead of buying.
            Assert.Equal("Not enough diamonds", run.Text("FundingPanel(Clone)/title"));
            // RainMoney buys the perk once with its confirmation, and the second buy within a
            // minute skips the question. Two rains of about $15K each bring total profit to a
            // figure starting 30.8.
            run = GameRun.Play(GameRun.NewFolder(), Then(RainMoney, "wait 1", "click MakeItRain/buyButton", "wait 2", "click statsButton", "screen", "quit"));
            Assert.Null(run.Text("ConfirmationPanel(Clone)/description"));
            Assert.StartsWith("30.8", run.Stat("Total Profit:"));
        }

        [Fact]
        public void SocialMediaPerkPaysOnceAndStaysClaimed() {
            string folder = GameRun.NewFolder();
            GameRun run = GameRun.Play(folder, "wait 20", "click PerksButton", "click FacebookLike/buyButton", "wait 3", "screen", "quit");
            // The link the perk opens shows in the host's error output, kept in Log.
            Assert.Contains("OpenURL https://www.facebook.com/", run.Log);
            Assert.Equal("You received 10 diamonds!", run.Text("Notification(Clone)/text"));
            run = GameRun.Play(folder, "wait 1", "click PerksButton", "screen", "quit");
            // After a restart the diamonds stay at 20, the claimed Facebook perk is no longer
            // listed and the Twitter one is offered.
            Assert.Equal("20", run.Text("DiamondUI/diamondCountText"));
            Assert.Null(run.Text("FacebookLike/nameText"));
            Assert.Equal("Follow on Twitter", run.Text("TwitterLike/nameText"));
        }

        [Fact]
        public void AchievementRewardIsCollectedOnceAndTheNextTierStarts() {
            // 100 taps finish the first tap tier.
            string[] taps = Enumerable.Repeat("tap", 100).ToArray();
            GameRun run = GameRun.Play(GameRun.NewFolder(), Then(Then(new[] { "wait 1" }, taps), "click achievementsButton",
                "click AchievementListItem(Clone)/collectButton#1", "click AchievementListItem(Clone)/collectButton#1", "wait 2", "screen", "quit"));
            // Clicking collect twice still pays once, reaching 15 diamonds, and the next tier
            // counts the same 100 taps toward 1.00K.
            Assert.Equal("Tap 1.00K times (100/1.00K)", run.Text("AchievementListItem(Clone)/achievementText"));
            Assert.Equal("15", run.Text("DiamondUI/diamondCountText"));
        }

        [Fact]
        public void NetWorthRankUpGivesTheTitleAndItsDiamondsOnce() {
            string folder = GameRun.NewFolder();
            // About 141 seconds of play lift the title from Penniless to Thousandaire and bring 15
            // diamonds.
            GameRun run = GameRun.Play(folder, "wait 1", "screen", "wait 140", "screen", "quit");
            Assert.Contains("NetworthTitle/titleText: Penniless", run.Output);
            Assert.Equal("Thousandaire", run.Text("NetworthTitle/titleText"));
            Assert.Equal("15", run.Text("DiamondUI/diamondCountText"));
            // After a restart the count is still 15, so the rank-up reward is not paid again.
            run = GameRun.Play(folder, "wait 2", "screen", "quit");
            Assert.Equal("15", run.Text("DiamondUI/diamondCountText"));
        }

        [Fact]
        public void FatCatFindsNoVideoToShow() {
            GameRun run = GameRun.Play(GameRun.NewFolder(), "wait 1", "click fatCatButton", "screen", "quit");
            // With no video to show, the Fat Cat button gives a notification saying so.
            Assert.Equal("No video is available right now. Try again later.", run.Text("Notification(Clone)/text"));
        }
    }
}
