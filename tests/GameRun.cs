// Test helper: plays the game as a player would, by the host program in a folder of its own, from
// the start, with a script of typed commands.
using System;
using System.Diagnostics;
using System.IO;
using System.Text;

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
