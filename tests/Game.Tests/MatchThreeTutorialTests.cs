/*
 * Plays level 4's tutorial on a save without its steps and checks which step each show prints.
 * Each of the three runs on the same GameRun starts the level again, so a run picks up the step
 * the previous run saved. Step reads the last step number from a show's text.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;
using static Game.Tests.MatchThreeTests;

namespace Game.Tests
{
    // Level 4's tutorial (steps 101-105) on a profile that has not seen it.
    public class MatchThreeTutorialTests
    {
        private static readonly string[] s_toMap = { "wait 10", "click m_playButton", "wait 1", "click m_starMapButton", "wait 3" };

        private static string Step(string shown)
        {
            MatchCollection steps = Regex.Matches(shown, "m_text\\w+ \"Tutorial/Tutorial_step_(\\d+)\"");
            // "none" when the show prints no tutorial step text.
            return steps.Count == 0 ? "none" : steps[steps.Count - 1].Groups[1].Value;
        }

        [Fact]
        public void EachStepAdvancesWithTheSwapItAsksForAndIsSaved()
        {
            GameRun run = GameRun.Saved(4);
            // The marker id is read from one run and used in the command list for each later run.
            string[] toLevel = Then(s_toMap, "click " + GameRun.Marker(run.Play(Then(s_toMap, "show")), 4), "wait 2", "click OnOkButtonClick", "wait 2", "show");

            // Each of the first two swaps also meets the 3-red goal, so the level is started again for the next step.
            string[] first = Regex.Split(run.Play(Then(toLevel, Swap("M3_Chip_Red_1_5", "M3_Chip_Green_2_5"), "wait 3", "show")), "screen full");
            // The second run begins at 102, the step the first run saved.
            string[] second = Regex.Split(run.Play(Then(toLevel, Swap("M3_Chip_Green_3_3", "M3_Chip_Blue_3_4"), "wait 4", "show")), "screen full");
            string[] third = Regex.Split(run.Play(Then(toLevel, Swap("M3_Chip_Blue_4_7", "M3_Chip_Yellow_5_7"), "wait 3", "show",
                "mouse down M3_Bomb_1_5_7", "mouse down M3_Bomb_1_5_7", "wait 3", "show", "click m_buttonTop", "wait 1", "show")), "screen full");

            Assert.DoesNotContain("Exception", string.Concat(first.Concat(second).Concat(third)));
            // Segment 0 precedes the first show, so [1] is the level before the swap; after
            // m_buttonTop no step text is left.
            Assert.Equal(new[] { "101", "102", "102", "103", "103", "104", "105", "none" },
                new[] { first[1], first[2], second[1], second[2], third[1], third[2], third[3], third[4] }.Select(Step));
            string prefs = File.ReadAllText(Path.Combine(run.DataDir, "playerprefs.json"));
            Assert.All(new[] { 101, 102, 103, 104, 105 }, step => Assert.Contains("\"Ann_tutorial_stap_number_" + step + "\"", prefs));
        }
    }
}
