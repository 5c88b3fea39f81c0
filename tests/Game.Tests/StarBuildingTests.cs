using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using Xunit;

namespace Game.Tests
{
    public class StarBuildingTests
    {
        // Saves profile "Ann" past her first play with every tutorial step done (but `skip`) and the
        // given int states, as GameState writes them ("<profile>_<key>") into the stand-in's PlayerPrefs file.
        private static GameRun Saved(int skip, params string[] states)
        {
            var run = new GameRun();
            var prefs = new Dictionary<string, object>
            {
                { "name_profiles", new { Type = "string", Value = "Ann" } },
                { "last_profile_name", new { Type = "string", Value = "Ann" } },
            };
            var ints = new List<string> { "profile_avatar=0", "first_enter=1" };
            for (int step = 1; step <= 32; step++)
            {
                if (step != skip)
                {
                    ints.Add("tutorial_stap_number_" + step + "=1");
                }
            }
            ints.AddRange(states);
            foreach (string state in ints)
            {
                string[] kv = state.Split('=');
                prefs["Ann_" + kv[0]] = new { Type = "int", Value = kv[1] };
            }
            Directory.CreateDirectory(run.DataDir);
            File.WriteAllText(Path.Combine(run.DataDir, "playerprefs.json"), JsonSerializer.Serialize(prefs));
            return run;
        }

        private const string Stars = "HiddenObject_player_stars_count=";
        private const string Levels = "HiddenObject_level_count_complite=";

        [Fact]
        public void BuyingUpgradesSpendStarsAndTheLastLevelGivesPuzzles()
        {
            // Step 31 not done: the cabin keeps its upgrade menu.
            GameRun run = Saved(31, Stars + "3", Levels + "2");
            string[] open = { "wait 7", "click m_playButton", "click m_starMapButton", "wait 1", "click m_starBuildingButton", "wait 1", "click m_starBuyButton", "wait 1" };

            string first = run.Play(open[0], open[1], open[2], open[3], open[4], open[5], open[6], open[7], "show",
                "click m_buyButtons_0", "wait 5", "click m_starBuyButton", "wait 1", "click m_buyButtons_0", "wait 5", "show");

            Assert.DoesNotContain("Exception", first);
            Assert.Matches("m_itemImages_0 sprite=cabintable", first);
            Assert.Matches("m_starsNumberTexts_0 \"1\"", first);
            string after = first.Substring(first.LastIndexOf("waited 5s"));
            Assert.Matches("m_starCountText2 \"1\"", after);
            Assert.Matches("m_location_1_0\\n\\s+#\\d+ m_progressItems_0\\n\\s+#\\d+ m_progressItems_1\\n\\s+#\\d+ m_progressItems_2", after);
            Assert.Matches("PuzzleWindow\\(Clone\\)\\n\\s+#\\d+ m_congratulationText \"common/puzzles_many\"", after);

            // Saved: the table is maxed, so the menu offers lamp, chest and the clock it unblocked.
            string second = run.Play(open[0], open[1], open[2], open[3], open[4], open[5], open[6], open[7], "show");
            Assert.Matches("m_itemImages_0 sprite=cabinlamp", second);
            Assert.Matches("m_itemImages_2 sprite=cabinclock", second);
        }
    }
}
