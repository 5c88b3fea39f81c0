/*
 * Drives the chapter map and the level screens through GameRun scripts and checks the printed
 * screen text. Each test builds up one command script in m_script. Do appends commands and replays
 * the whole script from a new start on a fresh GameRun, after writing m_saved as playerprefs.json
 * when it is set. It returns the text of the final show. Block, Items and Text pull a marker's
 * child lines, the level's items grouped by sprite, and a named quoted value out of that text. Ids
 * read from one run's output are clicked in a later run.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
    public class MapLevelTests
    {
        // New profile, first play, story: ends on chapter 1 of the map.
        private static readonly string[] ToMap =
        {
            "wait 10", "set m_inputField Bob", "click m_buttonOk", "wait 1", "click m_firstPlayButton", "wait 2",
            "click OnOkButtonClick", "wait 2", "click m_maleButton", "wait 1", "click m_ok_btn", "wait 3",
            "click m_right", "wait 2", "click m_buttonOk", "wait 3",
        };

        /// <summary>
        /// xUnit builds a new instance for each test, so every test starts from the ToMap commands;
        /// Do only ever appends, so the list never shrinks.
        /// </summary>
        private readonly List<string> m_script = new List<string>(ToMap);
        // Saved data the start finds (an earlier session's progress), or null.
        private string m_saved;

        /// <summary>Plays the script so far plus these commands from a new start; returns the last `show`.</summary>
        private string Do(params string[] more)
        {
            // The commands stay in the script, so each later Do replays them too; a test's Do
            // calls form one session that is played again from the start every time.
            m_script.AddRange(more);
            // A new run per call: all state comes from the replay (and m_saved), not from an
            // earlier GameRun.
            var run = new GameRun();
            // m_saved must be set before the first Do of a test; it is written again before every
            // run, so each replay starts from the same saved data.
            if (m_saved != null)
            {
                // The data folder may not exist yet for a new run, and WriteAllText needs it;
                // CreateDirectory does nothing if it already exists.
                Directory.CreateDirectory(run.DataDir);
                File.WriteAllText(Path.Combine(run.DataDir, "playerprefs.json"), m_saved);
            }
            // The trailing "wait 0" gives the last show a marker to cut at, and the show prints
            // the screen after every earlier command has played.
            string all = run.Play(m_script.Concat(new[] { "wait 0", "show" }).ToArray());
            // The check covers the output of the whole replay, so an exception in any step, not
            // just the new ones, fails the test.
            Assert.DoesNotContain("Exception", all);
            // If "waited 0s" is missing, LastIndexOf returns -1 and Substring throws.
            return all.Substring(all.LastIndexOf("waited 0s"));
        }

        private static string Block(string shown, string name)
        {
            // The name must be followed by a newline, so Block(shown, "1") matches "#12
            // m_levelsObj_1" but not m_levelsObj_10. It captures the following lines indented six
            // spaces (the marker's children) and gives "" when there is no match.
            return Regex.Match(shown, "#\\d+ m_levelsObj_" + name + "\\n((?:      .*\\n)*)").Groups[1].Value;
        }

        // The level's items by sprite: pairs have two ids, decoys one.
        private static List<string[]> Items(string shown)
        {
            // GroupBy keeps first-appearance order: sprites a, b, a, c on ids #1..#4 give [[#1,
            // #3], [#2], [#4]].
            return Regex.Matches(shown, "(#\\d+) HO_Element\\(Clone\\) sprite=(\\S+)").Cast<Match>()
                .GroupBy(m => m.Groups[2].Value).Select(g => g.Select(m => m.Groups[1].Value).ToArray()).ToList();
        }

        private static string Text(string shown, string name)
        {
            // Takes the first quoted value printed after the name and a space, or "" if none; the
            // name goes into the pattern unescaped.
            return Regex.Match(shown, name + " \"([^\"]*)\"").Groups[1].Value;
        }

        private string StartLevel0()
        {
            // Three runs in turn: the map, the level's start window after clicking marker 0, then
            // the level itself after its OK button.
            string map = Do();
            Do("click " + GameRun.Marker(map, 0), "wait 3");
            return Do("click OnOkButtonClick", "wait 2");
        }

        [Fact]
        public void MapLocksMarkersAboveTheLastCompletedAndArrowsChangeChapter()
        {
            // Only level 0 is open on a new profile: its marker is not completed and has no stars
            // yet.
            string map = Do();
            Assert.Contains("sprite=m_dontComliteSprite", Block(map, "0"));
            Assert.Contains("sprite=m_lockSprite", Block(map, "1"));
            Assert.DoesNotContain("m_stars", Block(map, "0"));

            // A locked marker brings up the tip window instead of the level's start window.
            string tip = Do("click " + GameRun.Marker(map, 1), "wait 0.5");
            Assert.Matches("Tips\\(Clone\\)\\n.*\\n.*m_message \"common/no_level_access\"", tip);
            Assert.DoesNotContain("LevelBegin", tip);

            // Chapter 2 lists m_levelsObj_1 but not _2 and has no right arrow, so it is the last
            // chapter.
            string next = Do("click OnRightButtonClick", "wait 1");
            Assert.Equal("2", Text(next, "m_currentChapterText"));
            Assert.Contains("m_levelsObj_1", next);
            Assert.DoesNotContain("m_levelsObj_2", next);
            Assert.DoesNotContain("OnRightButtonClick", next);

            // The left arrow on chapter 2 is m_puzzeButtonLeft; back on chapter 1 the markers run
            // up to m_levelsObj_9.
            string back = Do("click m_puzzeButtonLeft", "wait 1");
            Assert.Equal("1", Text(back, "m_currentChapterText"));
            Assert.Contains("m_levelsObj_9", back);
        }

        [Fact]
        public void BonusMarkerOpensItsSubLevelMarkersWhichLoadTheirLevel()
        {
            // Levels 0..8 completed earlier: the bonus level 9 is open.
            m_saved = "{\"Bob_HiddenObject_level_count_complite\": {\"Type\": \"int\", \"Value\": \"9\"}"
                + string.Concat(Enumerable.Range(0, 9).Select(i => ", \"Bob_HiddenObject_level_score_" + i + "\": {\"Type\": \"float\", \"Value\": \"" + GameRun.SavedScore(i, 900) + "\"}")) + "}";
            // The extra wait gives the start time to load the saved progress before the map is
            // shown.
            string map = Do("wait 2");
            Assert.Contains("sprite=m_dontComliteSprite", Block(map, "9"));
            Assert.Contains("sprite=m_compliteSprite", Block(map, "8"));
            // The open bonus marker holds three sub-level elements.
            Assert.Equal(3, Regex.Matches(Block(map, "9"), "BonuseMapElement\\(Clone\\)").Count);

            // Clicking the bonus marker only opens its sub-level markers; no level starts yet.
            string open = Do("click " + GameRun.Marker(map, 9));
            Assert.Contains("map_level_btn_over", open);
            Assert.DoesNotContain("LevelBegin", open);

            // The bonus level 3's third sub-level: pairs with cards, match-three, halves.
            string halves = GameRun.SubMarker(map, 3, "m_spriteHo", 1);
            // The sub-level id comes from the first map output and is clicked after the sub-level
            // markers have had a second to open.
            string level = Do("wait 1", "click " + halves, "wait 3");
            Assert.Equal("LevelBegin/halves", Text(level, "m_title"));
            Assert.Contains("HO_Halves(Clone)", level);
        }

        [Fact]
        public void Level0PairsAreFoundAndCompletingGivesStarsAndOpensTheNextMarker()
        {
            string map = Do();
            string begin = Do("click " + GameRun.Marker(map, 0), "wait 3");
            Assert.Equal("LevelBegin/pairs", Text(begin, "m_title"));

            string level = Do("click OnOkButtonClick", "wait 2");
            List<string[]> items = Items(level);
            // A pair's two ids share a sprite, and a decoy's sprite is its own.
            string[][] pairs = items.Where(i => i.Length == 2).ToArray();
            string decoy = items.First(i => i.Length == 1)[0];
            Assert.Equal(3, pairs.Length);
            Assert.Equal("3", Text(level, "m_currentMatchesCount"));

            // A wrong pick (a decoy) drops the selected item, so its partner does not match.
            string wrong = Do("mouse click " + pairs[0][0], "mouse click " + decoy, "mouse click " + pairs[0][1], "wait 0.5");
            Assert.Equal("3", Text(wrong, "m_currentMatchesCount"));
            Assert.Contains(pairs[0][0] + " HO_Element", wrong);

            // pairs[0][1] is still selected from the step before, so this click completes the pair
            // and the count drops to 2.
            string found = Do("mouse click " + pairs[0][0], "wait 0.5");
            Assert.Equal("2", Text(found, "m_currentMatchesCount"));
            Assert.DoesNotContain(pairs[0][0] + " HO_Element", found);

            // The second match within 5 s scores 10 (combo).
            string combo = Do("mouse click " + pairs[1][0], "mouse click " + pairs[1][1], "wait 0.2");
            // Two matches come within 5 s of each other here, so the combo value of 10 shows.
            Assert.Equal("10", Text(combo, "m_textValue"));

            // The wait lets the completion window appear. Level index 0 is shown as "Level 1", and
            // Bob's score is ranked first.
            string complete = Do("mouse click " + pairs[2][0], "mouse click " + pairs[2][1], "wait 8");
            Assert.Contains("LevelComplete(Clone)", complete);
            Assert.Equal("Level 1", Text(complete, "m_levelNumber"));
            Assert.True(int.Parse(Text(complete, "m_levelScore")) > 800);
            Assert.Contains("m_starts_2", complete);
            Assert.Matches("m_name \"Bob\"\\n.*m_score \"\\d+\"\\n.*m_place \"1\"", complete);

            // Closing the window goes back to the map. Level 0 now has three stars, level 1 opens,
            // and level 2 stays locked.
            string after = Do("click m_buttonOk", "wait 3");
            Assert.DoesNotContain("LevelComplete", after);
            Assert.Equal("3", Text(after, "m_starCountText"));
            Assert.Contains("sprite=m_compliteSprite", Block(after, "0"));
            Assert.Matches("m_stars\\n\\s*#\\d+ m_star_1\\n\\s*#\\d+ m_star_2\\n\\s*#\\d+ m_star_3", Block(after, "0"));
            Assert.Contains("sprite=m_dontComliteSprite", Block(after, "1"));
            Assert.Contains("sprite=m_lockSprite", Block(after, "2"));
        }

        [Fact]
        public void ReplayAddsOnlyTheStarsBeyondTheEarlierRating()
        {
            // Level 0 was won earlier with 300 of 1000 points: one star, shown on its marker.
            m_saved = "{\"Bob_HiddenObject_level_count_complite\": {\"Type\": \"int\", \"Value\": \"1\"}, "
                + "\"Bob_HiddenObject_level_score_0\": {\"Type\": \"float\", \"Value\": \"300\"}, "
                + "\"Bob_HiddenObject_player_stars_count\": {\"Type\": \"int\", \"Value\": \"1\"}}";
            string map = Do();
            Assert.Equal("1", Text(map, "m_starCountText"));
            Assert.Matches("m_stars\\n\\s*#\\d+ m_star_1\\n\\s*#\\d+ m_text", Block(map, "0"));

            Do("click " + GameRun.Marker(map, 0), "wait 3");
            string level = Do("click OnOkButtonClick", "wait 2");
            // Every id of every pair is clicked in Items order, and a pair's ids sit next to each
            // other, so each pair is found with two clicks in turn.
            var clicks = Items(level).Where(i => i.Length == 2).SelectMany(i => i).Select(id => "mouse click " + id).ToList();
            clicks.AddRange(new[] { "wait 8", "click m_buttonOk", "wait 3" });
            string after = Do(clicks.ToArray());
            // One earlier star plus two new ones makes 3; had all three stars been added, the
            // count would be 4.
            Assert.Equal("3", Text(after, "m_starCountText"));
            Assert.Matches("m_stars\\n\\s*#\\d+ m_star_1\\n\\s*#\\d+ m_star_2\\n\\s*#\\d+ m_star_3", Block(after, "0"));
        }

        [Fact]
        public void HintSpendsOneAndShowsTheCircleUntilNoneAreLeftAndHelpShowsTheLevelText()
        {
            string level = StartLevel0();
            Assert.Equal("5", Text(level, "m_hintCount"));

            // A hint spends one and puts an AnimationEventHolder under the LevelController.
            string hint = Do("click m_buttonHint", "wait 0.5");
            Assert.Equal("4", Text(hint, "m_hintCount"));
            Assert.Matches("LevelController\\(Clone\\)\\n(?:  .*\\n)*  #\\d+ AnimationEventHolder\\(Clone\\)", hint);

            // Five more clicks: the first four take the count from 4 to 0, and the fifth is
            // refused with no_hint.
            string none = Do("wait 2", "click m_buttonHint", "wait 2", "click m_buttonHint", "wait 2", "click m_buttonHint", "wait 2",
                "click m_buttonHint", "wait 2", "click m_buttonHint");
            Assert.Equal("0", Text(none, "m_hintCount"));
            Assert.Contains("no_hint", none);
            Assert.DoesNotContain("AnimationEventHolder(Clone)", none);

            // A crystal flies to the hint button; ten of them give a hint, so two leave the count.
            string crystal = Regex.Match(none, "(#\\d+) Crystal").Groups[1].Value;
            Assert.Contains("crystal_find_1", Do("mouse click " + crystal));
            string found = Do("wait 1");
            Assert.DoesNotContain(crystal + " Crystal", found);
            // One crystal is short of the ten a hint needs, so the count stays 0.
            Assert.Equal("0", Text(found, "m_hintCount"));

            string help = Do("click m_helpButton", "wait 0.5");
            Assert.Matches("MessageWindow\\(Clone\\)\\n.*m_message \"Help/help_pairs\"", help);
        }

        [Fact]
        public void RunningOutOfTimeShowsTheMessageAndRestartsTheLevel()
        {
            string level = StartLevel0();
            string[] pair = Items(level).First(i => i.Length == 2);
            // One pair is found first, so the restart below must bring it back.
            Do("mouse click " + pair[0], "mouse click " + pair[1], "wait 0.5");

            // 120 s runs the clock down to 0:00 and brings up the time-over message.
            string lost = Do("wait 120");
            Assert.Equal("0:00", Text(lost, "m_time"));
            Assert.Matches("MessageWindow\\(Clone\\)\\n.*m_message \"common/ho_time_over\"", lost);

            // The message's OK restarts the level from its start window with all three pairs.
            string again = Do("click OnOkButtonClick", "wait 2");
            Assert.Equal("LevelBegin/pairs", Text(again, "m_title"));
            Assert.Equal("3", Text(again, "m_currentMatchesCount"));
            Assert.Equal(3, Items(again).Count(i => i.Length == 2));
            Assert.DoesNotContain("common/ho_time_over", again);
        }
    }
}
