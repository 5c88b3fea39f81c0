/*
 * Tests the star building panel, buying upgrades with stars, location scrolling, the chapter
 * puzzle and the mirror hall. Every run starts from GameRun.Saved data with all tutorial steps but
 * one marked done, plus extra states such as a star count. Scripts are built with Then from the
 * shared ToMap and ToStarMenu prefixes. Many checks cut the output at the last "waited" mark so
 * that only the final state is matched.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
    public class StarBuildingTests
    {
        // Saved data with every tutorial step done but `skip` (step 31 undone keeps the cabin's upgrade menu).
        private static GameRun Saved(int skip, int levels, params string[] states)
        {
            // Range(1, 32) covers steps 1 to 32. A skip of 0 lies outside that range, so it marks
            // all 32 done.
            return GameRun.Saved(levels, GameRun.StepsDone(Enumerable.Range(1, 32).Where(step => step != skip)).Concat(states).ToArray());
        }

        /// <summary>
        /// Prefix of a saved state; Stars + "3" gives HiddenObject_player_stars_count=3.
        /// </summary>
        private const string Stars = "HiddenObject_player_stars_count=";
        
        // From the main menu to the map (Play opens the star building panel; its map button the map).
        private static readonly string[] ToMap = { "wait 7", "click m_playButton", "click m_starMapButton", "wait 1" };
        /// <summary>
        /// Starting on the map, this opens the star building panel and then its buy menu.
        /// </summary>
        private static readonly string[] ToStarMenu = { "click m_starBuildingButton", "wait 1", "click m_starBuyButton", "wait 1" };

        /// <summary>
        /// Returns a new array of first's commands followed by more's. The shared prefixes stay
        /// unchanged between tests.
        /// </summary>
        private static string[] Then(string[] first, params string[] more)
        {
            var all = new List<string>(first);
            all.AddRange(more);
            return all.ToArray();
        }

        [Fact]
        public void BuyingUpgradesSpendStarsAndTheLastLevelGivesPuzzles()
        {
            // Step 31 not done: the cabin keeps its upgrade menu.
            GameRun run = Saved(31, 2, Stars + "3");
            string[] open = Then(ToMap, ToStarMenu);

            // With 3 stars and item 0 priced at 1 (m_starsNumberTexts_0), the two buys leave 1
            // star. That count is checked after the last wait.
            string first = run.Play(Then(open, "show", "click m_buyButtons_0", "wait 5", "click m_starBuyButton", "wait 1", "click m_buyButtons_0", "wait 5", "show"));

            Assert.DoesNotContain("Exception", first);
            Assert.Matches("m_itemImages_0 sprite=cabintable", first);
            Assert.Matches("m_starsNumberTexts_0 \"1\"", first);
            string after = first.Substring(first.LastIndexOf("waited 5s"));
            Assert.Matches("m_starCountText2 \"1\"", after);
            // After the second buy, three progress items show under the location, and the puzzle
            // window opens.
            Assert.Matches("m_location_1_0\\n\\s+#\\d+ m_progressItems_0\\n\\s+#\\d+ m_progressItems_1\\n\\s+#\\d+ m_progressItems_2", after);
            Assert.Matches("PuzzleWindow\\(Clone\\)\\n\\s+#\\d+ m_congratulationText \"common/puzzles_many\"", after);

            // Saved: the table is maxed, so the menu offers lamp, chest and the clock it unblocked.
            string second = run.Play(Then(open, "show"));
            Assert.Matches("m_itemImages_0 sprite=cabinlamp", second);
            Assert.Matches("m_itemImages_2 sprite=cabinclock", second);
        }

        [Fact]
        public void PlayOpensTheCurrentLocationWhereABuySpendsAStarAndIsSaved()
        {
            GameRun run = Saved(31, 2, Stars + "5");
            // Play alone opens the panel on location 1_0. Buying item 1 takes 5 stars to 4, and
            // the lamp's level is read back from the saved file.
            string shown = run.Play("wait 7", "click m_playButton", "wait 1", "click m_starBuyButton", "wait 1", "click m_buyButtons_1", "wait 5", "show");

            Assert.Matches("m_locations_0\\n\\s+#\\d+ m_location_1_0", shown);
            Assert.Matches("m_starCountText2 \"4\"", shown);
            Assert.Equal("1", (string)JsonNode.Parse(File.ReadAllText(Path.Combine(run.DataDir, "playerprefs.json")))["Ann_cabin_lamp"]["Value"]);
        }

        [Fact]
        public void PointerOverAScrollButtonScrollsTheLocationUntilItLeaves()
        {
            // Splitting on "screen full" leaves shows[0] as the text before the first dump and
            // shows[1] and shows[2] as the two dumps.
            string[] shows = Regex.Split(Saved(31, 2).Play("wait 7", "click m_playButton", "wait 1", "mouse enter m_rightScrol", "wait 1", "show",
                "mouse exit m_rightScrol", "mouse enter m_leftScrol", "wait 0.2", "mouse exit m_leftScrol", "wait 1", "show"), "screen full");

            // The right button moves the cabin to the left border (-2.542 on the 16:9 screen), which turns it off.
            Assert.Matches("m_rightScrol disabled", shows[1]);
            Assert.Matches("m_locations_0 x=-2.542\\n", shows[1]);
            // The left button moves it back only while the pointer stays over it.
            Assert.Matches("m_rightScrol \\[button\\]", shows[2]);
            // After 0.2 s over the left button, any -0.x position passes. The cabin only has to
            // have moved back part of the way.
            Assert.Matches("m_locations_0 x=-0\\.\\d+\\n", shows[2]);
        }

        [Fact]
        public void TooFewStarsLeaveTheBuyButtonsOff()
        {
            // A click on a disabled button is not carried out. The run prints an error line, which
            // is asserted here.
            string shown = Saved(31, 2, Stars + "0").Play(Then(Then(ToMap, ToStarMenu), "show", "click m_buyButtons_0"));

            Assert.Matches("m_buyButtons_0 disabled", shown);
            Assert.Matches("error: #\\d+ m_buyButtons_0 is not interactable", shown);
        }

        [Fact]
        public void StarBuildingButtonWaitsForACompletedLevel()
        {
            // With no completed levels saved, the map shows no star building button.
            string shown = Saved(0, 0).Play(Then(ToMap, "show"));

            Assert.Matches("Chapter\\(Clone\\)", shown);
            Assert.DoesNotMatch("m_starBuildingButton", shown);
        }

        [Fact]
        public void DeckAndCabinButtonsSwitchLocationsOnTheLastChapter()
        {
            string shown = Saved(0, 12, "HiddenObject_current_chapter=10")
                .Play("wait 7", "click m_playButton", "click m_deckButton", "wait 1", "show", "click m_cabinButton", "wait 1", "show");

            Assert.DoesNotContain("Exception", shown);
            // Splitting on "waited 1s" gives after[1] as the state after the deck click and
            // after[2] as the state after the cabin click.
            string[] after = shown.Split("waited 1s");
            Assert.Matches("m_locations_1\\n\\s+#\\d+ m_location_2_0", after[1]);
            Assert.Matches("m_cabinButton \\[button\\]", after[1]);
            Assert.Matches("m_locations_0\\n\\s+#\\d+ m_location_1_0", after[2]);
            Assert.DoesNotMatch("m_locations_1", after[2]);
        }

        [Fact]
        public void PlacingThePuzzlePiecesCompletesItAndOpensTheNextChapter()
        {
            var placed = new List<string> { "current_level_complete_chapter0=1", "puzzles_1=11" };
            // Pieces 0 to 8 are saved as placed, leaving 9 and 10 for the two runs below.
            for (int i = 0; i < 9; i++)
            {
                placed.Add("puzzle_placed_1_" + i + "=1");
            }
            GameRun run = Saved(0, 10, placed.ToArray());
            string[] open = Then(ToMap, "click m_puzzleClosedButton", "wait 1");

            // Piece 9 starts at (4,-3), its place is (4,2): a drop too far leaves it, a near one fixes it.
            string first = run.Play(Then(open, "mouse move 4 -3", "mouse down m_puzzles_9", "mouse move 4 0", "wait 0.1", "mouse up m_puzzles_9",
                "mouse down m_puzzles_9", "mouse move 4.2 1.8", "wait 0.1", "mouse up m_puzzles_9", "mouse down m_puzzles_9", "show"));
            Assert.DoesNotContain("Exception", first);
            Assert.Matches("MapPuzzles\\(Clone\\)", first);
            // The single collider message comes from the last mouse down on piece 9 after it was
            // fixed. The drop at y 0 was too far, so the second mouse down still picked the piece
            // up.
            Assert.Single(Regex.Matches(first, "m_puzzles_9 has no enabled collider"));
            Assert.Matches("m_currentChapterText \"1\"", first);

            // The fixed piece was saved: the last one completes the puzzle and the map moves to chapter 2.
            string second = run.Play(Then(open, "mouse move 5 -3", "mouse down m_puzzles_10", "mouse move 5 2", "wait 0.1", "mouse up m_puzzles_10", "wait 5", "show"));
            Assert.DoesNotContain("Exception", second);
            Assert.Matches("m_currentChapterText \"2\"", second);
            Assert.DoesNotMatch("MapPuzzles", second.Substring(second.LastIndexOf("waited 5s")));
        }

        [Fact]
        public void MirrorHallBuysFragmentsWithStars()
        {
            // 13 stars at 6 a fragment: 2 fragments, 1 star left; then too few for another.
            string shown = Saved(0, 2, Stars + "13").Play(Then(ToMap, "click OnMirrorHalClick", "wait 1", "click OnBuyButtonClick", "wait 1",
                "set m_progres 2", "show", "click m_buyButton", "wait 3", "show", "click OnBuyButtonClick", "wait 1", "show", "click OnButtonClose", "wait 1", "show"));

            Assert.DoesNotContain("Exception", shown);
            Assert.Matches("MirrorsHallWhitch\\(Clone\\)", shown);
            Assert.Matches("m_curentStarCount \"13\"", shown);
            // m_progres 2 asks for two fragments at 6 stars each, so the price is 12.
            Assert.Matches("m_starCountPrice \"12\"", shown);
            string after = shown.Substring(shown.IndexOf("waited 3s"));
            Assert.Matches("m_starCountText \"1\"", after);
            Assert.DoesNotMatch("BuyWindow", after);
            // The map's count after the hall closes.
            string map = shown.Substring(shown.LastIndexOf("clicked #"));
            Assert.DoesNotMatch("MirrorsHallWhitch", map);
            Assert.Matches("m_starCountText \"1\"", map);
        }
    }
}
