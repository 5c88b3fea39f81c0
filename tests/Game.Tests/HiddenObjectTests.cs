/*
 * Plays the hidden-object game in a child process through GameRun and checks the printed scene
 * text. A nested Game first builds profile Bob by playing the first-run screens, then adds
 * finished tutorial steps and done levels to its PlayerPrefs JSON and keeps that as a snapshot.
 * Each Show restores the snapshot and replays every command given so far from the start, so ids
 * read from one show are relied on to hold in the next. Helpers pull ids and sprites out of the
 * shown text with regexes and turn them into mouse clicks, and each test drives a level variant to
 * its end and asserts that no exception was printed.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
    public class HiddenObjectTests
    {
        // A profile made by playing (first play: difficulty, avatar, story), then levels marked done in PlayerPrefs
        // as LevelProgres saves them. Each Play starts on that same saved data, so the same commands give the same ids.
        private sealed class Game
        {
            /// <summary>
            /// Owns the temporary data folder whose playerprefs.json every Play reads and rewrites.
            /// </summary>
            private readonly GameRun m_run = new GameRun();
            /// <summary>
            /// Saved state right after setup; Show writes it back before each replay, so a replay
            /// never starts from what the previous one saved.
            /// </summary>
            private readonly string m_prefs;
            /// <summary>
            /// Grows with every Show and is replayed whole: wait for startup, press play, then open
            /// the star map.
            /// </summary>
            private readonly List<string> m_commands = new List<string> { "wait 10", "click m_playButton", "wait 3", "click m_starMapButton", "wait 3" };

            public Game(int levelsDone, bool timeless = false)
            {
                // With timeless the timeless mode is clicked during the first play; otherwise a
                // zero wait fills that slot.
                string mode = timeless ? "click m_Timeless" : "wait 0";
                m_run.Play("wait 10", "set m_inputField Bob", "click m_buttonOk", "wait 1", "click m_firstPlayButton", "wait 2",
                    mode, "click OnOkButtonClick", "wait 2", "click m_maleButton", "click m_ok_btn", "wait 3",
                    "click m_right", "wait 1", "click m_buttonOk", "wait 3");
                // AddStates edits the file the Play above wrote; the tutorial steps are marked
                // done so they don't interrupt later replays.
                m_run.AddStates("Bob", GameRun.StepsDone(GameRun.PlaySteps).Concat(new[] { "HiddenObject_level_count_complite=" + levelsDone }));
                string path = Path.Combine(m_run.DataDir, "playerprefs.json");
                // Reread after AddStates so the snapshot holds those states too.
                JsonObject prefs = JsonNode.Parse(File.ReadAllText(path)).AsObject();
                // Levels 0 to levelsDone-1 get a score, e.g. Game(4) saves 1000 for levels 0 to 2
                // and 0 for bonus level 3, as SavedScore gives.
                for (int i = 0; i < levelsDone; i++)
                {
                    prefs["Bob_HiddenObject_level_score_" + i] = new JsonObject { ["Type"] = "float", ["Value"] = GameRun.SavedScore(i, 1000) };
                }
                m_prefs = prefs.ToJsonString();
            }

            /// <summary>
            /// Whole output of the latest Play, stderr included; the tests search it for logs and
            /// "Exception".
            /// </summary>
            public string All { get; private set; }

            /// <summary>Plays all commands so far plus these, then shows; returns the last show.</summary>
            public string Show(params string[] more)
            {
                // Commands accumulate, so a second Show replays the first one's commands before
                // its own.
                m_commands.AddRange(more);
                File.WriteAllText(Path.Combine(m_run.DataDir, "playerprefs.json"), m_prefs);
                All = m_run.Play(m_commands.Concat(new[] { "show" }).ToArray());
                // Keeps only the final show's dump; LastIndexOf gives -1 when the heading is
                // absent, and Substring then throws.
                return All.Substring(All.LastIndexOf(" ApplicationContainer\n"));
            }
        }

        // Level items shown: (id, sprite) in scene order.
        private static List<(string Id, string Sprite)> Items(string shown, string name = "HO_Element\\(Clone\\)|Crystal")
        {
            // Matches lines such as "#12 HO_Element(Clone) sprite=apple", giving ("#12", "apple");
            // by default both level items and crystals count.
            return Regex.Matches(shown, "(#\\d+) (?:" + name + ") sprite=(\\S+)").Select(m => (m.Groups[1].Value, m.Groups[2].Value)).ToList();
        }

        private static string[] Click(IEnumerable<string> ids)
        {
            // E.g. ["#3", "#4"] gives "mouse click #3", "mouse click #4", "wait 2".
            return ids.Select(id => "mouse click " + id).Concat(new[] { "wait 2" }).ToArray();
        }

        private static string OpenLevel(Game game, int level)
        {
            // The map is shown first to read the marker id from the same replayed state.
            string map = game.Show();
            return game.Show("click " + GameRun.Marker(map, level), "wait 3", "click OnOkButtonClick", "wait 2");
        }

        // Starts a hidden-object sub-level of the bonus level 3 (pairs with cards, match-three, halves): the n-th of its
        // hidden-object markers.
        private static string OpenBonus(Game game, int n)
        {
            // The inner Show reads bonus level 3's markers; n chooses among those with the
            // m_spriteHo sprite.
            return game.Show("click " + GameRun.SubMarker(game.Show(), 3, "m_spriteHo", n), "wait 3", "click OnOkButtonClick", "wait 2");
        }

        [Fact]
        public void SortingBoxesTakeOnlyTheirTriplesAndTheLevelEndsWithACombo()
        {
            // One level done, so the marker of level 1 is open.
            var game = new Game(1);
            string shown = OpenLevel(game, 1);
            // Each item logs its box as it is made, in scene order; box1 is the first box, box2 the second.
            List<string> boxes = Regex.Matches(game.All, "setting boxtype to (\\w+)").Select(m => m.Groups[1].Value).ToList();
            // Pairs items and logged boxes by index, so the log order must equal the scene order;
            // only box1 and box2 items stay.
            var items = Items(shown).Select((it, i) => (it.Id, it.Sprite, Box: boxes[i])).Where(it => it.Box == "box1" || it.Box == "box2").ToList();
            // All items sharing the first item's sprite, one triple.
            var first = items.Where(it => it.Sprite == items[0].Sprite).ToList();
            // The opposite box's image: box1 goes with m_boxImages_0, box2 with m_boxImages_1, as
            // the loop below uses.
            string wrongBox = first[0].Box == "box1" ? "m_boxImages_1" : "m_boxImages_0";

            shown = game.Show(Click(first.Select(it => it.Id)).Concat(new[] { "click " + wrongBox, "wait 2" }).ToArray());
            // After the drop on the wrong box the first item is still shown.
            Assert.Contains(first[0].Id + " HO_Element", shown);

            foreach (var triple in items.GroupBy(it => it.Sprite))
            {
                // Each triple is clicked, then its own box.
                shown = game.Show(Click(triple.Select(it => it.Id)).Concat(new[] { "click " + (triple.First().Box == "box1" ? "m_boxImages_0" : "m_boxImages_1"), "wait 1" }).ToArray());
            }
            shown = game.Show("wait 3");
            Assert.DoesNotContain("Exception", game.All);
            // Both box counters reach zero once every triple is placed.
            Assert.Matches("m_boxCounters_0 \"0\"", shown);
            Assert.Matches("m_boxCounters_1 \"0\"", shown);
            Assert.Contains("ComboTips(Clone)", shown);
            Assert.Contains("LevelComplete(Clone)", shown);
        }

        // Pairs and triples with leaves (2), the heap (6), big-small with silhouettes (7), associations (8): a click on
        // every item of a group matches it (associations pair sprites 3k and 3k+1), and the last match ends the level.
        [Fact]
        public void ClickingEveryGroupFinishesEachPlainVariant()
        {
            // Game(level) marks levels before it done, which opens that level's marker.
            foreach (int level in new[] { 2, 6, 7, 8 })
            {
                var game = new Game(level);
                string shown = OpenLevel(game, level);
                // Level 2 hides items under leaves, so one leaf is dragged aside first and must
                // log its move.
                if (level == 2)
                {
                    string leaf = GameRun.Id(shown, "m_leaves(Clone)");
                    shown = game.Show("mouse move 0 0", "mouse down " + leaf, "mouse move 2 1", "wait 0.5", "mouse up " + leaf);
                    Assert.Contains("leaves_move_1", shown);
                }
                // Crystals and fake items are no part of any group; for level 8 the trailing
                // number over 3 groups sprites, e.g. 6 and 7 both give 2, and single-item groups
                // are dropped.
                var groups = Items(shown, "HO_Element\\(Clone\\)").Where(it => !it.Sprite.Contains("Cristal") && !it.Sprite.Contains("fake"))
                    .GroupBy(it => level == 8 ? (int.Parse(Regex.Match(it.Sprite, "\\d+$").Value) / 3).ToString() : it.Sprite)
                    .Where(g => g.Count() > 1).ToList();
                // Checks that the regex found at least two groups, so the level is really played.
                Assert.True(groups.Count >= 2, "level " + level);
                foreach (var group in groups)
                {
                    shown = game.Show(Click(group.Select(it => it.Id)));
                    // A moving item takes no click until it stops (its collider is off meanwhile): click it again then.
                    var refused = group.Select(it => it.Id).Where(id => game.All.Contains("error: " + id + " ")).ToList();
                    // Refused clicks are retried after a second's wait.
                    if (refused.Count > 0)
                    {
                        shown = game.Show(new[] { "wait 1" }.Concat(Click(refused)).ToArray());
                    }
                }
                shown = game.Show("wait 3");
                Assert.DoesNotContain("Exception", game.All);
                Assert.True(shown.Contains("LevelComplete(Clone)"), "level " + level + " not complete");
            }
        }

        [Fact]
        public void CardsMatchTheSharedItemAndTheFalseCardIsSkipped()
        {
            // Four levels done; the bonus level's first hidden-object sub-level is opened.
            var game = new Game(4);
            string shown = OpenBonus(game, 0);
            bool skipped = false;
            // At most six rounds, stopping early once the level is complete.
            for (int step = 0; step < 6 && !shown.Contains("LevelComplete(Clone)"); step++)
            {
                // Splits the cards panel at each card; Skip(1) drops the text before the first,
                // leaving the left and right card.
                string[] cards = Regex.Split(shown.Substring(shown.IndexOf("m_cardsController")), "Card\\(Clone\\)").Skip(1).ToArray();
                var left = Items(cards[0], "HO_Element\\(Clone\\)");
                var right = Items(cards[1], "HO_Element\\(Clone\\)");
                var shared = left.Where(l => right.Any(r => r.Sprite == l.Sprite)).ToList();
                // No shared item marks the false card, which must be skipped.
                if (shared.Count == 0)
                {
                    skipped = true;
                    shown = game.Show("click m_buttonSkipCard", "wait 1");
                    continue;
                }
                // Clicks the shared item on the left, then its twin on the right.
                shown = game.Show(Click(new[] { shared[0].Id, right.First(r => r.Sprite == shared[0].Sprite).Id }).Concat(new[] { "wait 2" }).ToArray());
            }
            Assert.DoesNotContain("Exception", game.All);
            // Fails if no false card ever came within the six rounds.
            Assert.True(skipped, "no false card was dealt");
            Assert.Contains("LevelComplete(Clone)", shown);
        }

        [Fact]
        public void BonusHalvesJoinAndABombScattersThemForAWhile()
        {
            var game = new Game(10);
            string shown = OpenBonus(game, 1);
            // The item whose sprite contains "dinamit" is the bomb.
            string bomb = Items(shown).First(it => it.Sprite.Contains("dinamit")).Id;
            // Halves are the objects named m_sprite_1 or m_sprite_2; six are expected.
            string[] halves = Regex.Matches(shown, "(#\\d+) m_sprite_[12] ").Select(m => m.Groups[1].Value).ToArray();
            Assert.Equal(6, halves.Length);

            // Right after the blast the items fly apart and clicks on them are ignored.
            shown = game.Show(new[] { "mouse click " + bomb }.Concat(Click(halves.Take(2))).ToArray());
            // The bomb is gone from the scene once clicked.
            Assert.DoesNotContain(bomb + " HO_Element", shown);
            // Checked right after the blast, while the two clicks on halves were ignored.
            Assert.Matches("m_currentMatchesCount \"3\"", shown);

            // After five seconds the halves take clicks again; all six are clicked and the level
            // must end.
            shown = game.Show(new[] { "wait 5" }.Concat(Click(halves.Take(2))).Concat(Click(halves.Skip(2))).Concat(new[] { "wait 3" }).ToArray());
            Assert.DoesNotContain("Exception", game.All);
            Assert.Contains("LevelComplete(Clone)", shown);
        }

        [Fact]
        public void VersusBotCountsDownPicksItemsWinsAsALossAndItsWindowSlowsIt()
        {
            // Ten levels done, with timeless mode chosen in the first play.
            var game = new Game(10, timeless: true);
            // The chapter-1 end story comes first, back on chapter 1; then chapter 2's first marker is level 10.
            string shown = game.Show("click OnRightButtonClick", "wait 3");
            // Marker 0 opens the story, which is read through before moving on to chapter 2.
            shown = game.Show("click " + GameRun.Marker(shown, 0), "wait 3", "click m_right", "wait 1", "click m_buttonOk", "wait 3", "click OnRightButtonClick", "wait 3");
            shown = game.Show("click " + GameRun.Marker(shown, 0), "wait 3", "click OnOkButtonClick", "wait 1");
            Assert.Contains("m_playerBotScorePanel", shown);
            // The versus panel appears with the battle count at 2.
            Assert.Matches("m_battleCountText \"2\"", shown);
            int items = Items(shown).Count;

            // After 40 seconds the bot, logged at speed 1, must have taken items.
            shown = game.Show("wait 40");
            Assert.Contains("READY SPEED 1\n", game.All);
            Assert.True(Items(shown).Count < items, "the bot took no pair");

            shown = game.Show("wait 80");
            // After 80 more seconds the level is lost to the bot.
            Assert.Matches("m_message \"common/ho_lost_level\"", shown);
            shown = game.Show("click OnOkButtonClick", "wait 1");
            Assert.Contains("BotDifficulty(Clone)", shown);
            // The difficulty window's slider lowers the bot's speed to 0.5, which the next start
            // must log.
            shown = game.Show("set m_speedSlider 0.5", "click OnOkButtonClick", "wait 2");
            Assert.Contains("LevelBegin(Clone)", shown);
            game.Show("click OnOkButtonClick", "wait 5");
            Assert.DoesNotContain("Exception", game.All);
            Assert.Contains("READY SPEED 0.5", game.All);
        }
    }
}
