using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;
using static Game.Tests.MatchThreeTests;

namespace Game.Tests
{
    // Level 5 tiles, the idle hint (level 4), the reshuffle (bonus level 3's match-three sub-level, a board with no
    // possible move), and bonus level 9's match-three sub-level: a bomb at the edge, rainbow, anchor, gnome.
    public class MatchThreeTileTests
    {
        // Saved data with the match-three tutorial steps done.
        private static GameRun Saved(int completed)
        {
            return GameRun.Saved(completed, GameRun.StepsDone(new[] { 101, 102, 103, 104, 105, 106, 107, 114, 115 }).ToArray());
        }

        private static readonly string[] s_toMap = { "wait 10", "click m_playButton", "wait 1", "click m_starMapButton", "wait 3" };

        // Clicks the level's marker (and for the bonus levels 3 and 9 its match-three sub-level marker), starts the level,
        // then plays the commands; returns what the `show`s printed, split at each show.
        private static string[] Play(int level, params string[] commands)
        {
            // The marker ids from a first start on the same saved data (the first start saves more, so a new run).
            var first = new List<string>(s_toMap) { "show" };
            int done = level == 9 ? 10 : level == 3 ? 4 : level;
            string map = Saved(done).Play(first.ToArray());
            var all = new List<string>(s_toMap) { "click " + GameRun.Marker(map, level), "wait 2" };
            if (level == 3 || level == 9)
            {
                all.AddRange(new[] { "click " + GameRun.SubMarker(map, level, "m_spriteMatchThree"), "wait 3" });
            }
            all.AddRange(new[] { "click OnOkButtonClick", "wait 2" });
            all.AddRange(commands);
            string shown = Saved(done).Play(all.ToArray());
            Assert.DoesNotContain("Exception", shown);
            return Regex.Split(shown, "screen full");
        }

        [Fact]
        public void MatchOnIceCloudsAndSlimeChangesThemAndDarknessAndSlimeSpread()
        {
            string[] shows = Play(5, Then(Swap("M3_Chip_Red_1_4", "M3_Chip_Blue_2_4"), "wait 3", "show",
                Swap("M3_Chip_Green_4_4", "M3_Chip_Yellow_3_4"), "wait 3", "show",
                Swap("M3_Chip_Yellow_4_7", "M3_Chip_Green_3_7"), "wait 1", "show"));

            // Red line row 2 cols 3-5 over Ice_1 at (2,5): the ice goes; an untouched move spreads darkness and slime.
            Assert.DoesNotContain("M3_Ice_1_2_5", shows[1]);
            Assert.Contains("M3_Ice_2_2_6 sprite=M3_Ice_2", shows[1]);
            Assert.Equal(2, Regex.Matches(shows[1], "M3_Darkness_\\d").Count);
            Assert.Equal(2, Regex.Matches(shows[1], "M3_Slim_\\d").Count);
            // Green line row 3 cols 3-5 through the clouds at (3,5): the clouds spread over the whole line.
            Assert.Matches("M3_Clouds_3_3[\\s\\S]*M3_Clouds_3_4|M3_Clouds_3_4[\\s\\S]*M3_Clouds_3_3", shows[2]);
            Assert.DoesNotContain("M3_Clouds_3_3", shows[1]);
            // Yellow line row 3 cols 6-8 over the slime at (3,6) and the slime spread to (3,7): both go.
            Assert.Contains("M3_Slim_3_6", shows[2]);
            Assert.DoesNotContain("M3_Slim_3_6", shows[3]);
            Assert.DoesNotContain("M3_Slim_3_7", shows[3]);
            Assert.Contains("m_m3_MovesText \"0\"", shows[3]);
        }

        [Fact]
        public void MatchOnChainsAndIce2WeakensThemAndBesideBoxOreAndDarknessBreaksThem()
        {
            string[] shows = Play(5, Then(Swap("M3_Chip_Blue_1_7", "M3_Chip_Red_2_7"), "wait 3", "show",
                Swap("M3_Chip_Blue_7_4", "M3_Chip_Red_8_4"), "wait 3", "show",
                Swap("M3_Chip_Blue_6_0", "M3_Chip_Red_7_0"), "wait 1", "show"));

            // Blue line row 2 cols 6-8: Ice_2 and Grass_2 drop to their one-layer form.
            Assert.Contains("M3_Ice_2_2_6 sprite=M3_Ice_1", shows[1]);
            Assert.Contains("M3_Grass_2_2_8 sprite=M3_Grass_1", shows[1]);
            Assert.Contains("m_m3_TaskOneText \"2\"", shows[1]);
            // Blue line row 8 cols 3-5 over Chain_2 at (8,3): one chain layer goes.
            Assert.Contains("M3_Chain_2_8_3 sprite=M3_Chain_2", shows[1]);
            Assert.Contains("M3_Chain_2_8_3 sprite=M3_Chain_1", shows[2]);
            // Red line row 6 cols 0-2 beside Box_1 at (6,3): the box breaks.
            Assert.Contains("M3_Box_1_6_3", shows[2]);
            Assert.DoesNotContain("M3_Box_1_6_3", shows[3]);
            Assert.Contains("box_destroy_anim", shows[3]);

            // The winning red line row 7 cols 0-2 lies beside the ore at (8,0),(8,1) and the darkness at (7,3).
            string win = Play(5, Then(Swap("M3_Chip_Red_6_2", "M3_Chip_Green_7_2"), "wait 0.5", "show"))[1];
            Assert.DoesNotContain("M3_Rock_Ore_1_8_0", win);
            Assert.DoesNotContain("M3_Rock_Ore_2_8_1", win);
            Assert.Contains("OreDestroyAnim", win);
            Assert.DoesNotContain("M3_Darkness_7_3", win);

            // A chained chip and a distant chip, clicked in turn, stay on their cells; only the second is selected.
            string far = Play(5, "mouse click M3_Chip_Blue_8_3", "mouse click M3_Chip_Green_1_0", "wait 1.5", "show")[1];
            Assert.DoesNotContain("cell=", far);
            Assert.Contains("M3_Chip_Green_1_0 sprite=M3_Chip_Green scale=0.85", far);
        }

        [Fact]
        public void IdleHintPulsesTheChipsOfAPossibleLine()
        {
            string[] shows = Play(4, "show", "wait 10.5", "show");

            Assert.DoesNotContain("scale=", shows[1]);
            MatchCollection pulsed = Regex.Matches(shows[2], "M3_Chip_(\\w+?)_\\d+_\\d+ sprite=\\S+ scale=0.85");
            Assert.Equal(3, pulsed.Count);
            Assert.Equal(pulsed[0].Groups[1].Value, pulsed[2].Groups[1].Value);
        }

        [Fact]
        public void BoardWithNoPossibleMoveSaysSoAndReshufflesIntoOneWithoutALine()
        {
            string[] shows = Play(3, "show", "wait 9", "show");

            Assert.Contains("No more matches!", shows[0]);
            Assert.Contains("m_message \"There are no more potential matches left. The game field will now reshuffle\"", shows[1]);
            // Each chip on its cell after the reshuffle: some have moved, and no three of a colour stand in a line.
            var board = Regex.Matches(shows[2], "M3_Chip_\\w+?_(\\d+)_(\\d+) sprite=M3_Chip_(\\w+)(?: cell=(\\d+)_(\\d+))?").ToDictionary(
                m => m.Groups[4].Success ? (int.Parse(m.Groups[4].Value), int.Parse(m.Groups[5].Value)) : (int.Parse(m.Groups[1].Value), int.Parse(m.Groups[2].Value)),
                m => m.Groups[3].Value);
            Assert.Equal(9 * 13, board.Count);
            Assert.Contains(" cell=", shows[2]);
            foreach (var ((row, column), colour) in board)
            {
                Assert.False(board.GetValueOrDefault((row, column + 1)) == colour && board.GetValueOrDefault((row, column + 2)) == colour);
                Assert.False(board.GetValueOrDefault((row + 1, column)) == colour && board.GetValueOrDefault((row + 2, column)) == colour);
            }
        }

        [Fact]
        public void ChipClickedWhileTheBoardReshufflesIsRefused()
        {
            string[] shows = Play(3, "mouse down M3_Chip_Green_1_0", "wait 9", "mouse down M3_Chip_Green_1_0");

            Assert.Matches("error: #\\d+ M3_Chip_Green_1_0 has no enabled collider[\\s\\S]*mouse down #\\d+ M3_Chip_Green_1_0", shows[0]);
        }

        [Fact]
        public void BombSwappedIntoTheTopRowBlastsItsPatternCutAtTheEdges()
        {
            string[] shows = Play(9, Then(Swap("M3_Bomb_2_2_11", "M3_Chip_Yellow_1_11"), "wait 0.4", "show"));

            // Bomb_2's diamond centred on (1,11): its top row and right column lie off the field.
            var blasted = Regex.Split(shows[1], "#\\d+ M3_Cell_(?=\\d+_\\d+\\n)").Skip(1)
                .Where(cell => Regex.IsMatch(cell, "_destroy\\(|bomb_explosion")).Select(cell => cell.Substring(0, cell.IndexOf('\n')));
            Assert.Equal(new[] { "1_9", "1_10", "1_11", "1_12", "2_10", "2_11", "2_12", "3_11" }, blasted);
        }

        [Fact]
        public void RainbowSwappedWithAChipFiresAtEveryChipOfThatColour()
        {
            string[] shows = Play(9, Then(Swap("M3_Rainbow_7_7", "M3_Chip_Yellow_7_6"), "wait 0.5", "show", "wait 8", "show"));

            Assert.Contains("m_m3_MovesText \"14\"", shows[1]);
            Assert.True(Regex.Matches(shows[1], "cometa_fly_scale").Count > 3);
            Assert.Contains("chip_yellow_destroy", shows[1]);
            Assert.DoesNotMatch("chip_(red|green|blue)_destroy", shows[1]);
            Assert.DoesNotContain("M3_Rainbow", shows[2]);
            Assert.DoesNotContain("cometa_fly_scale", shows[2]);
            Assert.Contains("MoveEnd", shows[1]);
        }

        [Fact]
        public void AnchorReachesItsGetterAndFreedGnomeIsCountedThenBonusWins()
        {
            string[] shows = Play(9, Then(Swap("M3_Chip_Green_9_5", "M3_Chip_Blue_9_6"), "wait 4", "show",
                Swap("M3_Chip_Yellow_5_10", "M3_Chip_Red_6_10"), "wait 40", "show"));

            Assert.Contains("m_m3_TaskOneImage sprite=M3_Anchor", shows[1]);
            Assert.Contains("m_m3_TaskOneText \"0\"", shows[1]);
            Assert.DoesNotContain("M3_Anchor_8_5", shows[1]);
            Assert.Contains("m_m3_TaskTwoText \"1\"", shows[1]);
            Assert.Contains("m_m3_TaskTwoText \"0\"", shows[2]);
            Assert.Contains("LevelComplete(Clone)", shows[2]);
        }
    }
}
