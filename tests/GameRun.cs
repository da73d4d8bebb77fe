// Test helper: plays the game as a player would, by the host program in a folder of its own, from
// the start, with a script of typed commands.
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using CodeStage.AntiCheat.ObscuredTypes;
using Newtonsoft.Json.Linq;

namespace Tests
{
    public sealed class GameRun
    {
        public string Output { get; private set; }
        public string Log { get; private set; }

        /// <summary>The lines of the last `screen` printed.</summary>
        public string[] LastScreen {
            get {
                string[] screens = Output.Split(new[] { "buttons: " }, StringSplitOptions.None);
                return screens.Length < 2 ? new string[0] : screens[screens.Length - 2].Split('\n');
            }
        }

        /// <summary>The text of the first object in the last screen whose path ends with pathEnd; null if none.</summary>
        public string Text(string pathEnd) {
            foreach (string line in LastScreen) {
                int colon = line.IndexOf(": ");
                if (colon > 0 && line.Substring(0, colon).EndsWith(pathEnd)) return line.Substring(colon + 2).TrimEnd('\r');
            }
            return null;
        }

        /// <summary>The value beside a title in the stats panel of the last screen.</summary>
        public string Stat(string title) {
            string[] lines = LastScreen;
            for (int i = 0; i + 1 < lines.Length; i++) {
                if (lines[i].EndsWith("/statTitleText: " + title)) return lines[i + 1].Substring(lines[i + 1].IndexOf(": ") + 2).TrimEnd('\r');
            }
            return null;
        }

        public static string NewFolder() { return Directory.CreateTempSubdirectory("game").FullName; }

        /// <summary>The save's cipher, used outside the engine (a component on no object), so tests need not share it.</summary>
        static readonly CryptoController Crypto = new CryptoController();

        /// <summary>The saveString of a save file in folder.</summary>
        public static string SaveString(string folder, string file) {
            return (string)JObject.Parse(Crypto.DecryptFromBytes(File.ReadAllBytes(Path.Combine(folder, file))))["saveString"];
        }

        /// <summary>
        /// Sets saved values ("key", "value", ...; a string value in its quotes) and hashes the save again as
        /// SaveFile.PrepareForSave does: stands for time gone by, or for play before.
        /// </summary>
        public static void EditSave(string folder, string file, params string[] keysAndValues) {
            string path = Path.Combine(folder, file);
            JObject save = JObject.Parse(Crypto.DecryptFromBytes(File.ReadAllBytes(path)));
            string text = (string)save["saveString"];
            for (int i = 0; i < keysAndValues.Length; i += 2) {
                text = Regex.Replace(text, "(\"" + keysAndValues[i] + "\":\\{[^{}]*\"\\$content\":)(\"[^\"]*\"|[^,}]*)", "${1}" + keysAndValues[i + 1]);
            }
            save["saveString"] = text;
            save["playerData"] = ObscuredString.EncryptDecrypt(CryptoController.HashSHA256(text));
            File.WriteAllBytes(path, Crypto.EncryptToBytes(save.ToString()));
        }

        /// <summary>Starts the game in folder, types the commands one a line, and waits for it to end.</summary>
        public static GameRun Play(string folder, params string[] commands) { return PlayWithServer(null, folder, commands); }

        /// <summary>The same, with the game's server at serverUrl (the setting GAME_SERVER_URL).</summary>
        public static GameRun PlayWithServer(string serverUrl, string folder, params string[] commands) {
            string host = Path.Combine(AppContext.BaseDirectory, "Host.dll");
            ProcessStartInfo start = new ProcessStartInfo("dotnet", "\"" + host + "\"") {
                WorkingDirectory = folder,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                StandardOutputEncoding = Encoding.UTF8,
            };
            if (serverUrl != null) start.Environment["GAME_SERVER_URL"] = serverUrl;
            using (Process process = Process.Start(start)) {
                var error = process.StandardError.ReadToEndAsync();
                process.StandardInput.Write(string.Join("\n", commands) + "\n");
                process.StandardInput.Close();
                string output = process.StandardOutput.ReadToEnd();
                if (!process.WaitForExit(120000)) { process.Kill(); throw new TimeoutException("the game did not end"); }
                return new GameRun { Output = output, Log = error.Result };
            }
        }
    }
}
