// Runs the start program as the player would: typed commands in, what it printed out.
using System;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;

namespace Game.Tests
{
    public class GameRun
    {
        public readonly string DataDir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));

        /// <summary>Plays the commands in a new process of the start on this run's PlayerPrefs folder.</summary>
        public string Play(params string[] commands)
        {
            var info = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "Start.dll") + "\"")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
                WorkingDirectory = AppContext.BaseDirectory,
            };
            info.Environment["GAME_DATA_DIR"] = DataDir;
            info.Environment["GAME_SEED"] = "1";
            using (var process = Process.Start(info))
            {
                var error = process.StandardError.ReadToEndAsync();
                process.StandardInput.Write(string.Join("\n", commands) + "\nquit\n");
                process.StandardInput.Close();
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output + error.Result;
            }
        }

        /// <summary>The id of the first shown object with that name, for `click #id`.</summary>
        public static string Id(string shown, string name)
        {
            Match match = Regex.Match(shown, "(#\\d+) " + Regex.Escape(name) + "\\b");
            return match.Success ? match.Groups[1].Value : name;
        }
    }
}
