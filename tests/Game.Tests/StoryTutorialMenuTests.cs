using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
    public class StoryTutorialMenuTests
    {
        // Saved data on map chapter `chapter`, with every tutorial step and the chapter-1 begin story done.
        private static GameRun Saved(int levels, int chapter, params string[] states)
        {
            return GameRun.Saved(levels, GameRun.StepsDone(Enumerable.Range(1, 32))
                .Concat(new[] { "HiddenObject_history_begin_0=1", "HiddenObject_current_chapter=" + chapter }).Concat(states).ToArray());
        }

        // From the main menu to the map (Play opens the star building panel; its map button the map).
        private static readonly string[] ToMap = { "wait 7", "click m_playButton", "click m_starMapButton", "wait 1" };

        private static string[] Then(string[] first, params string[] more)
        {
            return first.Concat(more).ToArray();
        }

        private static string After(string output, string mark)
        {
            return output.Substring(output.LastIndexOf(mark));
        }

        [Fact]
        public void ChapterEndStoryFollowsItsLastLevelAndTheNextChapterBeginsWithItsStory()
        {
            // Ids repeat for the same saved data and commands, so a first run finds what a second one clicks.
            string[] toLevel = Then(ToMap, "click " + GameRun.Marker(Saved(8, 0).Play(Then(ToMap, "show")), 8), "wait 3", "click OnOkButtonClick", "wait 1");
            string level = Saved(8, 0).Play(Then(toLevel, "show"));
            Assert.Matches("LevelAssociations\\(Clone\\)", level);
            // The associations level: the two items of each group (sprites 3g and 3g+1) make a match.
            var clicks = new List<string>();
            foreach (var group in Regex.Matches(level, "(#\\d+) HO_Element\\(Clone\\) sprite=m_listAssociations12_(\\d+)")
                .GroupBy(m => int.Parse(m.Groups[2].Value) / 3))
            {
                clicks.AddRange(group.Select(m => "mouse click " + m.Groups[1].Value));
                clicks.Add("wait 2");
            }

            string end = Saved(8, 0).Play(Then(Then(toLevel, clicks.ToArray()), "wait 12", "click m_buttonOk", "wait 1", "show",
                "click m_right", "show", "click m_left", "show", "click m_right", "click m_buttonOk", "wait 2", "show"));

            end = After(end, "waited 12s");
            Assert.DoesNotContain("Exception", end);
            Assert.Matches("ScreenHistory\\(Clone\\)\\n\\s+#\\d+ m_beckImage sprite=m_bakEnd1_0\\n\\s+#\\d+ m_textHistory \"History/History_HO_1_end_1\"\\n\\s+#\\d+ m_avatar sprite=m_avatarsBots_2\\n\\s+#\\d+ m_right \\[button\\]\\n", end);
            string second = end.Substring(end.IndexOf("m_right\n"));
            Assert.Matches("m_beckImage sprite=m_bakEnd1_1\\n\\s+#\\d+ m_textHistory \"History/History_HO_1_end_2\"\\n\\s+#\\d+ m_avatar sprite=m_avatarsBots_0\\n\\s+#\\d+ m_left \\[button\\]\\n\\s+#\\d+ m_buttonOk \\[button\\]", second);
            Assert.Matches("m_left\\n(?:.*\\n)*?\\s+#\\d+ m_beckImage sprite=m_bakEnd1_0", second);
            string map = After(end, "waited 2s");
            Assert.DoesNotMatch("ScreenHistory", map);
            Assert.Matches("Chapter\\(Clone\\)", map);

            // Chapter 2 (map chapter 1): its first level's marker shows the begin story, whose OK loads that level.
            string[] toChapter2 = Then(ToMap, "click " + GameRun.Marker(Saved(10, 1).Play(Then(ToMap, "show")), 0), "wait 1", "show");
            string begin = Saved(10, 1).Play(Then(toChapter2, "click m_right", "click m_buttonOk", "wait 2", "show"));

            Assert.DoesNotContain("Exception", begin);
            Assert.Matches("m_beckImage sprite=m_bakBegin2_0\\n\\s+#\\d+ m_textHistory \"History/History_HO_2_begin_1\"\\n\\s+#\\d+ m_avatar sprite=m_avatarsBots_1", begin);
            string loaded = After(begin, "waited 2s");
            Assert.DoesNotMatch("ScreenHistory", loaded);
            Assert.Matches("m_currentLevel \"11\"", loaded);
            Assert.Matches("LevelBegin\\(Clone\\)\\n\\s+#\\d+ m_title \"LevelBegin/bot\"", loaded);
        }

        [Fact]
        public void TutorialStepsShowOnANewProfileAndADoneStepStaysDone()
        {
            var run = new GameRun();
            string first = run.Play("wait 10", "set m_inputField Ann", "click m_buttonOk", "wait 1", "click m_firstPlayButton", "wait 1",
                "click OnOkButtonClick", "wait 1", "click m_femaleButton", "click m_ok_btn", "wait 1", "click m_right", "click m_buttonOk",
                "wait 3", "show", "click OnClick", "wait 3", "show");

            Assert.DoesNotContain("Exception", first);
            // The map's first step points at the first marker and locks the HUD menu until it is done.
            string map = first.Substring(0, first.IndexOf("clicked #", first.IndexOf("waited 3s")));
            Assert.Matches("m_buttonMenu disabled \\[button\\]", map);
            Assert.Matches("TutorialPanelUI\\(Clone\\)\\n\\s+#\\d+ m_topPanel\\n\\s+#\\d+ m_avatarTop sprite=m_avatars_0\\n\\s+#\\d+ m_textTop \"Tutorial/Tutorial_step_2_HO\"", map);
            Assert.Matches("Tutorial\\(Clone\\)\\n\\s+#\\d+ m_panel\\n\\s+#\\d+ arrow\\(Clone\\)", map);
            // Clicking the marker closes the step and starts the level.
            string level = After(first, "waited 3s");
            Assert.DoesNotMatch("Tutorial_step_2", level);
            Assert.Matches("LevelBegin\\(Clone\\)", level);
            // The step was saved: the next start's map shows no tutorial (the star-building steps that Play shows done).
            run.AddStates("Ann", GameRun.StepsDone(GameRun.PlaySteps));
            string again = run.Play(Then(ToMap, "show"));
            Assert.Matches("Chapter\\(Clone\\)", again);
            Assert.DoesNotMatch("TutorialPanelUI|Tutorial\\(Clone\\)", again);

            // The first match-three level starts with its first step (101) over the board.
            string m3 = Saved(4, 0).Play(Then(ToMap, "click " + GameRun.Marker(Saved(4, 0).Play(Then(ToMap, "show")), 4), "wait 3", "show"));
            Assert.DoesNotContain("Exception", m3);
            Assert.Matches("LevelMatchThree\\(Clone\\)", m3);
            Assert.Matches("m_bottomPanel\\n\\s+#\\d+ m_avatarBottom sprite=m_avatars_0\\n\\s+#\\d+ m_textBottom \"Tutorial/Tutorial_step_101\"", m3);
            Assert.Matches("m_buttonMenu disabled", m3);
        }

        [Fact]
        public void InGameMenuPausesContinuesRestartsAndLeavesToMapAndMainMenu()
        {
            string[] toLevel = Then(ToMap, "click OnClick", "wait 3", "click OnOkButtonClick", "wait 2");
            string output = Saved(0, 0).Play(Then(toLevel, "click m_buttonMenu", "show", "wait 5", "show", "click OnContinueClick", "wait 3", "show",
                "click m_buttonReload", "show", "click OnYesButtonClick", "wait 2", "show", "click OnOkButtonClick",
                "click m_buttonMenu", "click OnMapClick", "wait 2", "show",
                "click OnClick", "wait 3", "click OnOkButtonClick", "click m_buttonMenu", "click OnMainMenyClick", "wait 2", "show"));

            Assert.DoesNotContain("Exception", output);
            string[] shown = Regex.Split(output, "\\n#\\d+ ApplicationContainer\\n");
            // Menu open: the level's clock stands still (Time.timeScale 0).
            Assert.Matches("IngameMenu\\(Clone\\)\\n\\s+#\\d+ OnContinueClick \\[button\\]", shown[1]);
            string clock = Regex.Match(shown[1], "m_time \"[^\"]*\"").Value;
            Assert.Contains(clock, shown[2]);
            // Continue: the menu closes and the clock runs again.
            Assert.DoesNotMatch("IngameMenu", shown[3]);
            Assert.DoesNotContain(clock, shown[3]);
            // Restart asks first; yes builds the level anew (its clock back at the start, its intro again).
            Assert.Matches("YesNoDialog\\(Clone\\)\\n\\s+#\\d+ m_textMessage \"Restart the level\\?\"", shown[4]);
            Assert.Matches("m_time \"1:59\"", shown[5]);
            Assert.Matches("LevelBegin\\(Clone\\)", shown[5]);
            // Map: the level is gone and the chapter is back.
            Assert.DoesNotMatch("LevelHO|IngameMenu", shown[6]);
            Assert.Matches("Chapter\\(Clone\\)", shown[6]);
            // Main menu: level, map and HUD unloaded.
            Assert.Matches("MainMenu\\(Clone\\)\\n\\s+#\\d+ m_playButton", shown[7]);
            Assert.DoesNotMatch("LevelHO|Chapter\\(Clone\\)|IngamePanel|IngameMenu", shown[7]);
        }

        [Fact]
        public void ChapterBeginStoryPlaysOnce()
        {
            string[] toStory = Then(ToMap, "click " + GameRun.Marker(Saved(10, 1).Play(Then(ToMap, "show")), 0), "wait 1");
            string[] backToMap = Then(toStory, "click m_right", "click m_buttonOk", "wait 2", "click OnOkButtonClick", "click m_buttonMenu",
                "click OnMapClick", "wait 2");

            string output = Saved(10, 1).Play(Then(backToMap, "click " + GameRun.Marker(Saved(10, 1).Play(Then(backToMap, "show")), 0), "wait 2", "show"));

            Assert.DoesNotContain("Exception", output);
            string again = After(output, "waited 2s");
            Assert.DoesNotMatch("ScreenHistory", again);
            Assert.Matches("LevelBegin\\(Clone\\)\\n\\s+#\\d+ m_title \"LevelBegin/bot\"", again);
        }

        [Fact]
        public void RestartAnsweredNoKeepsTheLevelAndItsClockRunning()
        {
            string output = Saved(0, 0).Play(Then(ToMap, "click OnClick", "wait 3", "click OnOkButtonClick", "wait 2", "click m_buttonReload",
                "wait 3", "show", "click OnNoButtanClick", "wait 3", "show"));

            Assert.DoesNotContain("Exception", output);
            string[] shown = Regex.Split(output, "\\n#\\d+ ApplicationContainer\\n");
            string clock = Regex.Match(shown[1], "m_time \"[^\"]*\"").Value;
            Assert.NotEqual("m_time \"1:59\"", clock);
            Assert.DoesNotMatch("YesNoDialog|LevelBegin", shown[2]);
            Assert.Matches("LevelHO\\(Clone\\)", shown[2]);
            Assert.DoesNotContain(clock, shown[2]);
        }
    }
}
