/*
 * Plays match-three levels through GameRun scripts and checks the printed screen. Saved builds a
 * save with the tutorial steps marked done and a set number of erase hammers. Play runs the game
 * once to read the level's marker id from the map, then starts the game again on the same save,
 * starts that level and plays the commands. Swap turns two chips into a drag, and Then flattens
 * strings and string arrays into one command list; the other tile and tutorial tests use both.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
    public class MatchThreeTests
    {
        // Saved data with the match-three tutorial steps done and `erase` hammers.
        private static GameRun Saved(int completed, int erase = 5)
        {
            // The erase count goes in as one more saved entry next to the done steps, so the
            // hammer tests can start with 5 or 0.
            return GameRun.Saved(completed, GameRun.StepsDone(new[] { 101, 102, 103, 104, 105, 114, 115 }).Concat(new[] { "player_erase_count=" + erase }).ToArray());
        }

        private static readonly string[] s_toMap = { "wait 10", "click m_playButton", "wait 1", "click m_starMapButton", "wait 3" };

        // Opens the level's map marker, starts it, then plays the commands (a fresh start on the same save).
        private static string Play(GameRun run, int level, params string[] commands)
        {
            // The first run only reads the marker id from the map; the second run, on the same
            // save, clicks it.
            string marker = GameRun.Marker(run.Play(Then(s_toMap, "show")), level);
            // After the marker click, the level's start window opens, and OnOkButtonClick starts
            // the level before the commands play.
            var all = new List<string>(s_toMap) { "click " + marker, "wait 2", "click OnOkButtonClick", "wait 2" };
            all.AddRange(commands);
            return run.Play(all.ToArray());
        }

        internal static string[] Swap(string a, string b)
        {
            // A drag: press on a, move over b, release on a's id.
            return new[] { "mouse down " + a, "mouse enter " + b, "mouse up " + a };
        }

        internal static string[] Then(params object[] parts)
        {
            var all = new List<string>();
            foreach (object p in parts)
            {
                // Any part other than a string or string[] fails the string cast; for example,
                // Then(s_toMap, "show") gives the five map commands plus "show".
                all.AddRange(p is string[] ? (string[])p : new[] { (string)p });
            }
            return all.ToArray();
        }

        [Fact]
        public void SwapIntoLineClearsItCountsGoalAndMovesThenWins()
        {
            // One swap meets the goal, leaving 9 moves; the 40 s wait lets the completion window
            // appear with the player's name.
            string shown = Play(Saved(4), 4, Then(Swap("M3_Chip_Red_1_5", "M3_Chip_Green_2_5"), "wait 0.4", "show", "wait 40", "show"));

            Assert.DoesNotContain("Exception", shown);
            Assert.Matches("m_m3_MovesText \"9\"", shown);
            Assert.Matches("m_m3_TaskOneText \"0\"", shown);
            Assert.Matches("chip_red_destroy\\(Clone\\)", shown);
            Assert.Matches("LevelComplete\\(Clone\\)[\\s\\S]*m_name \"Ann\"", shown);
        }

        [Fact]
        public void LineOfFourMakesBombThatBlastsItsSquareAndFillsRainbow()
        {
            string shown = Play(Saved(4), 4, Then(Swap("M3_Chip_Blue_4_7", "M3_Chip_Yellow_5_7"), "wait 3", "show",
                "mouse down M3_Bomb_1_5_7", "mouse down M3_Bomb_1_5_7", "wait 0.4", "show"));

            Assert.DoesNotContain("Exception", shown);
            Assert.Matches("M3_Bomb_1_5_7\\s+#\\d+ bomb_idle_1", shown);
            Assert.Matches("M3_Cell_5_7_bomb_explosion", shown);
            // The 3x3 pattern around the bomb: its 8 neighbours burst (the first swap's effects have closed by then).
            Assert.Equal(8, Regex.Matches(shown.Substring(shown.LastIndexOf("waited 0.4s")), "chip_\\w+_destroy").Count);
            Assert.Matches("m_m3_RainbowCounterProgressLine fill=0\\.\\d", shown);
        }

        [Fact]
        public void MatchBesideGrassClearsItAndCountsTheGoal()
        {
            string shown = Play(Saved(5), 5, Then("show", Swap("M3_Chip_Red_6_2", "M3_Chip_Green_7_2"), "wait 0.5", "show"));

            Assert.DoesNotContain("Exception", shown);
            // The output is cut at the last "mouse up": grass is checked before the swap and gone
            // after it.
            string after = shown.Substring(shown.LastIndexOf("mouse up"));
            Assert.Matches("M3_Grass_1_7_0", shown.Substring(0, shown.LastIndexOf("mouse up")));
            Assert.DoesNotMatch("M3_Grass_1_7_[01]", after);
            Assert.Matches("m_m3_TaskOneText \"0\"", after);
            Assert.Matches("grass_leaves_destroy", after);
            Assert.Matches("M3_Grass_2_2_8", after);
        }

        [Fact]
        public void OutOfMovesLosesTheLevel()
        {
            // Three swaps use up every move while leaving 2 of the goal, so the level is lost.
            string shown = Play(Saved(5), 5, Then(Swap("M3_Chip_Green_8_6", "M3_Chip_Yellow_9_6"), "wait 4",
                Swap("M3_Chip_Blue_8_9", "M3_Chip_Green_9_9"), "wait 4", Swap("M3_Chip_Yellow_8_12", "M3_Chip_Blue_9_12"), "wait 6", "show"));

            Assert.Matches("m_m3_MovesText \"0\"", shown);
            Assert.Matches("m_m3_TaskOneText \"2\"", shown);
            Assert.Matches("m_message \"You are out of moves. The level will now restart.\"", shown);
            Assert.DoesNotMatch("LevelComplete\\(Clone\\)", shown);
        }

        [Fact]
        public void HammerArmsCursorAndErasesTheClickedItem()
        {
            string shown = Play(Saved(4), 4, "click m_buttonErase", "show", "mouse enter M3_Chip_Red_1_5", "mouse down M3_Chip_Red_1_5", "wait 0.2", "show");

            Assert.DoesNotContain("Exception", shown);
            // The text before "mouse enter" shows the armed hammer cursor; after "mouse down" the
            // chip is hit, 5 hammers drop to 4, and the cursor is normal again.
            string armed = shown.Substring(0, shown.IndexOf("mouse enter"));
            Assert.Matches("cursor=m_hammerCursorTexture", armed);
            string hit = shown.Substring(shown.IndexOf("mouse down"));
            Assert.Matches("M3_Cell_1_5_hammer\\(Clone\\)", hit);
            Assert.Matches("m_eraseCount \"4\"", hit);
            Assert.Matches("cursor=m_cursoreTexture", hit);
        }

        [Fact]
        public void HammerWithNoneLeftOnlySoundsRefusal()
        {
            // With no hammers left, the button only plays the refusal sound and never arms the
            // cursor.
            string shown = Play(Saved(4, 0), 4, "click m_buttonErase", "show");

            Assert.Matches("m_eraseCount \"0\"", shown);
            Assert.Matches("no_hint", shown);
            Assert.DoesNotMatch("cursor=m_hammerCursor", shown);
        }
    }
}
