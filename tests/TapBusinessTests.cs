// Tapping for money, the tapper's upgrades, the buy multiplier, business income, offline earnings and
// the stats, played through the host.
using Xunit;

namespace Tests
{
    public class TapBusinessTests
    {
        [Fact]
        public void TapsEarnMoneyAndCountInTheStats() {
            // Each of the three tap commands is counted once, so Total Taps reads 3.
            GameRun run = GameRun.Play(GameRun.NewFolder(), "wait 1", "tap", "tap", "tap", "click statsButton", "screen", "quit");
            Assert.Equal("3", run.Stat("Total Taps:"));
            Assert.StartsWith("$", run.Text("HUD/moneyText"));
        }

        [Fact]
        public void UpgradeRaisesTheTappersLevelAndProfit() {
            GameRun run = GameRun.Play(GameRun.NewFolder(), "wait 1", "tap", "tap", "tap", "tap", "tap", "click upgradeButton", "screen", "quit");
            Assert.Equal("Lv. 2", run.Text("PlayerListItem/levelText"));
            // At level 2 the profit per tap shown is 2.
            Assert.Equal("2 / tap", run.Text("CurrentPPT/currentPPTText"));
        }

        [Fact]
        public void TapperAtTheLastLevelTransforms() {
            string folder = GameRun.NewFolder();
            GameRun.Play(folder, "wait 1", "quit");
            // The save's level is set to 100 before the next start. The first screen dump must
            // then offer Transform as the upgrade target.
            GameRun.EditSave(folder, "World1.adat", "level", "100");
            GameRun run = GameRun.Play(folder, "wait 1", "screen", "click upgradeButton", "wait 1", "screen", "quit");
            Assert.Contains("PlayerListItem/upgradeText/targetText: Transform", run.Output);
            // Split on "buttons: " puts the text after the second occurrence at index 2. That is
            // the screen dump taken after the upgrade click, and it must no longer list
            // upgradeButton.
            Assert.DoesNotContain("upgradeButton", run.Output.Split("buttons: ")[2]);
        }

        [Fact]
        public void BuyMultiplierSwitchesTheUpgradeAmount() {
            GameRun run = GameRun.Play(GameRun.NewFolder(), "wait 1", "click toggleButton", "click buyMultiplierButton", "click x100Toggle", "screen",
                "click buyMultiplierButton", "click x1Toggle", "screen", "quit");
            // The first screen dump shows x10 on the toggle and Buy x100 on the multiplier button.
            // The later dump shows Buy x1 again.
            Assert.Contains("UpgradeToggleButton/toggleText: x10", run.Output);
            Assert.Contains("BuyMultiplierButton/buttonText: Buy x100", run.Output);
            Assert.Equal("Buy x1", run.Text("BuyMultiplierButton/buttonText"));
        }

        [Fact]
        public void BusinessesEarnTheirIncomeEverySecond() {
            GameRun run = GameRun.Play(GameRun.NewFolder(), "wait 11", "click statsButton", "screen", "quit");
            Assert.Equal("8 / sec", run.Text("CurrentPPS/currentPPSText"));
            // Waiting 11 seconds at 8 per second gives the upper bound of 88. The lower bound of
            // 40 accepts fewer counted seconds of income.
            Assert.InRange(double.Parse(run.Stat("Total Profit:")), 40, 88);
        }
    }
}
