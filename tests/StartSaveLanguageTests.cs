// The start, saving and loading progress, and changing the language, played through the host.
using System.IO;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Putting the class in the "Engine" collection makes xUnit run it one at a time with other
    /// classes in that collection, not in parallel with them.
    /// </summary>
    [Collection("Engine")]
    public class StartSaveLanguageTests
    {
        /// <summary>
        /// Each call builds a new GameObject carrying a CryptoController. The forging test uses it
        /// to decrypt a save file and encrypt it again.
        /// </summary>
        static CryptoController Crypto() { return new GameObject("crypto").AddComponent<CryptoController>(); }

        /// <summary>
        /// Returns the 32 lowercase hex characters that follow "adID":" in a save string. It
        /// returns an empty string when there is no match, and the NotEmpty check in the first test
        /// relies on that.
        /// </summary>
        static string AdID(string saveString) {
            return Regex.Match(saveString, "\"adID\":\"([0-9a-f]{32})\"").Groups[1].Value;
        }

        [Fact]
        public void StartShowsTheMainScreenAndWritesEncryptedSaves() {
            string folder = GameRun.NewFolder();
            GameRun run = GameRun.Play(folder, "wait 2", "screen", "quit");
            Assert.Contains("HUD/MenuBar/PerksButton/Label: Perks", run.Output);
            Assert.DoesNotContain("Error:", run.Log);
            // If "saveString" appeared in the raw text, the file would be plain JSON on disk. Its
            // absence shows both files were written encrypted.
            foreach (string file in new[] { "global.adat", "World1.adat" }) {
                string raw = File.ReadAllText(Path.Combine(folder, file));
                Assert.DoesNotContain("saveString", raw);
            }
            Assert.NotEmpty(AdID(GameRun.SaveString(folder, "global.adat")));
        }

        [Fact]
        public void SecondStartLoadsWhatTheFirstSaved() {
            string folder = GameRun.NewFolder();
            GameRun.Play(folder, "wait 1", "quit");
            string first = AdID(GameRun.SaveString(folder, "global.adat"));
            // A second start in the same folder must keep the first adID, which shows the save was
            // loaded and not replaced by a new one.
            GameRun.Play(folder, "wait 1", "quit");
            Assert.Equal(first, AdID(GameRun.SaveString(folder, "global.adat")));
        }

        [Fact]
        public void SaveWhoseHashDoesNotMatchIsReset() {
            string folder = GameRun.NewFolder();
            GameRun.Play(folder, "wait 1", "quit");
            string path = Path.Combine(folder, "global.adat");
            JObject file = JObject.Parse(Crypto().DecryptFromBytes(File.ReadAllBytes(path)));
            string original = AdID((string)file["saveString"]);
            // Thirty-two 'a's still match the AdID pattern. Only the saveString text changes, and
            // it is re-encrypted the same way, so a hash mismatch is what the load must detect.
            string forged = new string('a', 32);
            file["saveString"] = ((string)file["saveString"]).Replace(original, forged);
            File.WriteAllBytes(path, Crypto().EncryptToBytes(file.ToString()));

            GameRun run = GameRun.Play(folder, "wait 1", "quit");
            Assert.Contains("Save file hash check failed", run.Log);
            string now = AdID(GameRun.SaveString(folder, "global.adat"));
            // After the reset the adID is new: it is neither the forged value nor the one before.
            Assert.NotEqual(forged, now);
            Assert.NotEqual(original, now);
        }

        [Fact]
        public void LanguageButtonSwitchesTheShownTextsAndTheNextStartKeepsIt() {
            string folder = GameRun.NewFolder();
            GameRun run = GameRun.Play(folder, "wait 1", "click Chinese", "screen", "quit");
            Assert.Contains("HUD/MenuBar/PerksButton/Label: 特权", run.Output);
            Assert.Equal("特权", GameRun.Play(folder, "wait 1", "screen", "quit").Text("PerksButton/Label"));
        }

        [Fact]
        public void LanguageChangeWithFewerOffersThanSlotsRenamesTheOffersLeft() {
            string folder = GameRun.NewFolder();
            GameRun.Play(folder, "wait 1", "quit");
            // Arguments after the file name are key and value pairs. Here lastUnlockableID becomes
            // 51 and money becomes 1000.
            GameRun.EditSave(folder, "World1.adat", "lastUnlockableID", "51", "money", "1000");
            GameRun run = GameRun.Play(folder, "wait 1", "click Unlockable0/buyButton", "click Chinese", "screen", "quit");
            // After the purchase and the language switch, Unlockable9 must have no name text. The
            // renaming covers only the offers still shown and adds no empty slots.
            Assert.Null(run.Text("Unlockable9/nameText"));
            Assert.DoesNotContain("Error:", run.Log);
        }
    }
}
