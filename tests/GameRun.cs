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

        public static string NewFolder() { return Directory.CreateTempSubdirectory("game").FullName; }

        /// <summary>Starts the game in folder, types the commands one a line, and waits for it to end.</summary>
        public static GameRun Play(string folder, params string[] commands) {
            string host = Path.Combine(AppContext.BaseDirectory, "Host.dll");
            ProcessStartInfo start = new ProcessStartInfo("dotnet", "\"" + host + "\"") {
                WorkingDirectory = folder,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                StandardOutputEncoding = Encoding.UTF8,
            };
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
