// Runs the start program as the player would: typed commands in, what it printed out.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace Game.Tests
{
    public class GameRun
    {
        public readonly string DataDir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));

        /// <summary>
        /// A run whose saved data holds profile "Ann" past her first play and the steps of PlaySteps, with the first
        /// `levels` levels done (score as SavedScore gives it) and these int states ("key=value", saved as "Ann_key"),
        /// written as GameState and LevelProgres save them into the stand-in's PlayerPrefs file.
        /// </summary>
        public static GameRun Saved(int levels, params string[] states)
        {
            var run = new GameRun();
            var prefs = new Dictionary<string, object>
            {
                { "name_profiles", new { Type = "string", Value = "Ann" } },
                { "last_profile_name", new { Type = "string", Value = "Ann" } },
            };
            foreach (string state in new[] { "profile_avatar=0", "first_enter=1", "HiddenObject_level_count_complite=" + levels }.Concat(StepsDone(PlaySteps)).Concat(states))
            {
                string[] kv = state.Split('=');
                prefs["Ann_" + kv[0]] = new { Type = "int", Value = kv[1] };
            }
            for (int level = 0; level < levels; level++)
            {
                prefs["Ann_HiddenObject_level_score_" + level] = new { Type = "float", Value = SavedScore(level, 1000) };
            }
            Directory.CreateDirectory(run.DataDir);
            File.WriteAllText(Path.Combine(run.DataDir, "playerprefs.json"), JsonSerializer.Serialize(prefs));
            return run;
        }

        /// <summary>The score a completed level is saved with: the bonus levels 3 and 9 are done with 0 when the level before is.</summary>
        public static string SavedScore(int level, int score)
        {
            return level == 3 || level == 9 ? "0" : score.ToString();
        }

        /// <summary>The star-building tutorial steps that Play shows until they are done.</summary>
        public static readonly int[] PlaySteps = { 14, 18, 16, 21 };

        /// <summary>Adds these int states ("key=value", saved as "profile_key") to this run's saved data.</summary>
        public void AddStates(string profile, IEnumerable<string> states)
        {
            string path = Path.Combine(DataDir, "playerprefs.json");
            JsonObject prefs = JsonNode.Parse(File.ReadAllText(path)).AsObject();
            foreach (string state in states)
            {
                string[] kv = state.Split('=');
                prefs[profile + "_" + kv[0]] = new JsonObject { ["Type"] = "int", ["Value"] = kv[1] };
            }
            File.WriteAllText(path, prefs.ToJsonString());
        }

        /// <summary>The states of these tutorial steps done.</summary>
        public static IEnumerable<string> StepsDone(IEnumerable<int> steps)
        {
            return steps.Select(step => "tutorial_stap_number_" + step + "=1");
        }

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
            info.Environment["GAME_SEED"] = "2";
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

        /// <summary>
        /// The id of the first shown object with that name (after the first line matching `after`, if given), for
        /// `click #id`; the name itself where there is none, so the click then reports what is missing.
        /// </summary>
        public static string Id(string shown, string name, string after = "")
        {
            Match anchor = Regex.Match(shown, after);
            Match match = Regex.Match(shown.Substring(anchor.Index), "(#\\d+) " + Regex.Escape(name) + "\\b");
            return anchor.Success && match.Success ? match.Groups[1].Value : name;
        }

        /// <summary>The id of map marker `index`'s click target (its chapter's m_levelsObj_index).</summary>
        public static string Marker(string shown, int index)
        {
            return Id(shown, "OnClick", "m_levelsObj_" + index + "\\b");
        }

        /// <summary>The id of the n-th sub-level marker with that sprite under bonus marker `index`.</summary>
        public static string SubMarker(string shown, int index, string sprite, int n = 0)
        {
            return Regex.Matches(shown.Substring(shown.IndexOf("m_levelsObj_" + index + "\n")), "sprite=" + sprite + "\\n\\s*(#\\d+) OnClick")[n].Groups[1].Value;
        }
    }
}
