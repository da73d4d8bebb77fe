// The rules the game data rests on: info doc cells of each type, strings with no entry, JSON lists and hour texts.
using System.Linq;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Tests in the Engine collection run one after another, never in parallel with each other.
    /// </summary>
    [Collection("Engine")]
    public class DataRuleTests
    {
        [Fact]
        public void InfoDocCellsParseByTypeAndRejectEmptyOrBadCells() {
            // The header row names the columns and is not counted, so the two data rows give a
            // count of 2. The second row has an empty name, a count of x and a skill name that
            // parses to no SkillID.
            InfoDoc doc = new InfoDoc("Test", "Name\tCount\tRate\tCost\tOn\tSkill\nShop\t3\t2.5\t1e12\ttrue\tAutoTap\n\tx\t\t\t\tNoSuchSkill\n");
            Assert.Equal(2, doc.GetRowCount());
            Assert.True(doc.TryGetCell(0, "Name", out string name) && name == "Shop");
            Assert.True(doc.TryGetCell(0, "Count", out int count) && count == 3);
            Assert.True(doc.TryGetCell(0, "Rate", out float rate) && rate == 2.5f);
            Assert.True(doc.TryGetCell(0, "Cost", out double cost) && cost == 1e12);
            Assert.True(doc.TryGetCell(0, "On", out bool on) && on);
            Assert.True(doc.TryGetCell(0, "Skill", out SkillID skill) && skill == SkillID.AutoTap);
            Assert.False(doc.TryGetCell(1, "Name", out string _, false));
            Assert.False(doc.TryGetCell(1, "Count", out int bad, false));
            // A cell that fails to parse leaves the out value at its default, 0.
            Assert.Equal(0, bad);
            Assert.False(doc.TryGetCell(1, "Skill", out SkillID _, false));
            Assert.False(doc.TryGetCell(0, "NoColumn", out int _, false));
        }

        [Fact]
        public void StringWithNoEntryShowsItsKey() {
            // A key with no entry comes back as the key itself, while a key that has an entry
            // gives its text.
            Assert.Equal("NO_SUCH_KEY_ANYWHERE", LocalizationModel.GetLocalizedString("NO_SUCH_KEY_ANYWHERE"));
            Assert.Equal("Perks", LocalizationModel.GetLocalizedString("PERKS"));
        }

        [Fact]
        public void JsonNullsBecomeDefaultsAndHoursKeepTheirDays() {
            Assert.Equal(new[] { 1, 0 }, TeltaRel.ParseJsonToList<int>("[1,null]"));
            // Hours are not folded into days: 86400 s reads 24h, and 90060 s is 25 hours plus 60
            // s, so it reads 25h1m.
            Assert.Equal(new[] { "59m", "24h", "25h1m" }, new[] { 3540f, 86400f, 90060f }.Select(TeltaRel.ShowTimeIn_HHh_MMm));
        }
    }
}
