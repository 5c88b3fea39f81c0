/*
 * Runs scripted games through a new profile and then main-menu paths (options, first play,
 * credits, exit), checking each `show` dump with regular expressions. Every script starts with
 * s_newProfile, so profile Ann exists and is current before a test's own commands run. Play and
 * Concat join that prefix to the test's steps, and ProfileTests.Shows cuts the output into one
 * string per `show`.
 */
using Xunit;

namespace Game.Tests
{
    public class MenuTests
    {
        /// <summary>
        /// This is the prefix every test here shares: type the name Ann and click OK, the same
        /// steps ProfileTests uses to create a profile.
        /// </summary>
        private static readonly string[] s_newProfile = { "wait 7", "set m_inputField Ann", "click m_buttonOk" };

        /// <summary>
        /// Only what each `show` printed comes back, not the click and wait lines, so indexes count
        /// shows. A script with five shows gives shown[0] to shown[4].
        /// </summary>
        private static string[] Play(params string[] commands)
        {
            return ProfileTests.Shows(new GameRun().Play(Concat(s_newProfile, commands)));
        }

        /// <summary>
        /// Copies a and then b into a new array and changes neither. Nested calls build the long
        /// scripts below; for example, the 3-command prefix plus 4 commands gives 7.
        /// </summary>
        private static string[] Concat(string[] a, string[] b)
        {
            var all = new string[a.Length + b.Length];
            a.CopyTo(all, 0);
            b.CopyTo(all, a.Length);
            return all;
        }

        /// <summary>
        /// Options is opened three times. The first visit makes changes and is closed, which must
        /// undo them. The second makes the same changes and clicks OK, which must keep them. The
        /// third only shows the result. The run then goes on to the map, where the saved volumes
        /// are heard.
        /// </summary>
        [Fact]
        public void OptionsApplyLiveKeepOnOkRevertOnClose()
        {
            // The same four edits are applied on both visits. Toggling full screen from the
            // windowed start is why shown[0] begins with full and shown[1] with windowed, since
            // Shows drops the leading "screen ".
            string[] change = { "set m_musicSlider 0.2", "set m_soundSlider 0.3", "set m_vSSlider 2", "click m_fullScreenToggle" };
            // Timeless mode first: the versus slider shows only then.
            string[] shown = Play(Concat(Concat(new[] { "click m_firstPlayButton", "click m_Timeless", "click OnOkButtonClick",
                "click OnOptionsButtonClick" }, change), Concat(Concat(new[] { "show", "click OnCloseButtonClick", "click OnOptionsButtonClick", "show" }, change),
                new[] { "click OnOkButtonClick", "click OnOptionsButtonClick", "show", "click OnCloseButtonClick",
                "click m_firstPlayButton", "click OnOkButtonClick", "click m_maleButton", "click m_ok_btn", "click m_right", "click m_buttonOk", "wait 0.5", "show", "wait 1", "show" })));

            // This is one pattern because shown[0] and shown[2] must both match it. The [\s\S]*
            // part skips everything between the screen mode and the sliders.
            string changed = "^full[\\s\\S]*m_musicSlider value=0.2\\s+#\\d+ m_soundSlider value=0.3\\s+#\\d+ m_vSSliderContainer\\s+#\\d+ m_vSSlider value=2\\s+#\\d+ m_fullScreenToggle on";
            Assert.Matches(changed, shown[0]);
            // After Close, the sliders read 0.7, 0.7 and 1 and full screen is off, so the live
            // edits were undone.
            Assert.Matches("^windowed[\\s\\S]*m_musicSlider value=0.7\\s+#\\d+ m_soundSlider value=0.7\\s+#\\d+ m_vSSliderContainer\\s+#\\d+ m_vSSlider value=1\\s+#\\d+ m_fullScreenToggle off", shown[1]);
            Assert.Matches(changed, shown[2]);
            // The AudioController plays the map's music and sounds at the profile's volumes.
            Assert.Matches("m_soundsParent\\s+#\\d+ \\w+ volume=0.3\\s+#\\d+ m_musicParent\\s+#\\d+ \\w+ volume=0.2", shown[3]);
            // A sound's object goes when its clip ends, though the map's music started after it.
            Assert.Matches("m_soundsParent\\s+#\\d+ m_musicParent", shown[4]);
        }

        /// <summary>
        /// One GameRun is kept so that its final Play starts again on the data the first Play
        /// saved.
        /// </summary>
        [Fact]
        public void FirstPlayGoesThroughDifficultyAvatarAndStoryToMap()
        {
            var run = new GameRun();
            string[] shown = ProfileTests.Shows(run.Play(Concat(s_newProfile, new[] { "click m_firstPlayButton", "show", "click OnOkButtonClick", "show",
                "click m_maleButton", "click m_ok_btn", "show", "click m_right", "show", "click m_buttonOk", "wait 2", "show" })));

            // Before any choice, Timed is on. After OK, the difficulty window is gone and the
            // avatar choice is shown instead.
            Assert.Matches("Difficulty\\(Clone\\)\\s+#\\d+ m_Timed on", shown[0]);
            Assert.Matches("AvatarChoice\\(Clone\\)", shown[1]);
            Assert.DoesNotMatch("Difficulty\\(Clone\\)", shown[1]);
            // A mode changed on the first visit goes on to the avatar too.
            string timeless = new GameRun().Play(Concat(s_newProfile, new[] { "click m_firstPlayButton", "click m_Timeless", "click OnOkButtonClick", "show" }));
            Assert.Matches("AvatarChoice\\(Clone\\)", timeless);
            // Story slides of chapter 1's beginning, avatars as Scenario/storyAvatars lists them (0, then 1).
            Assert.Matches("ScreenHistory\\(Clone\\)\\s+#\\d+ m_beckImage sprite=m_bakBegin1_0\\s+#\\d+ m_textHistory \"History/History_HO_1_begin_1\"\\s+#\\d+ m_avatar sprite=m_avatarsBots_0", shown[2]);
            // The first story slide has no OK button. It appears only on the second slide, after
            // m_right (shown[3]).
            Assert.DoesNotMatch("m_buttonOk", shown[2]);
            Assert.Matches("m_avatar sprite=m_avatarsBots_1[\\s\\S]*m_buttonOk \\[button\\]", shown[3]);
            // Two seconds after the story's OK, shown[4] holds the map. After m_maleButton, the
            // portrait uses sprite index 1.
            Assert.Matches("MapController\\(Clone\\)", shown[4]);
            Assert.Matches("m_playerPortrait sprite=m_avatarsPlayaerSmall_1", shown[4]);
            Assert.DoesNotMatch("ScreenHistory|MainMenu", shown[4]);
            // Having played, the profile's main menu offers the plain Play button.
            string again = run.Play("wait 7", "show");
            Assert.Matches("m_playButton \\[button\\]", again);
            Assert.DoesNotMatch("m_firstPlayButton", again);
        }

        [Fact]
        public void CreditsShowsAndGoesBackThenExitEndsTheProgram()
        {
            // After the Exit click, the run prints `quit`, and the final `show` prints no dump.
            string output = new GameRun().Play(Concat(s_newProfile, new[] { "click OnCreditsButtonClick", "show", "click OnBackButtonClick", "show",
                "click OnExitButtonClick", "show" }));
            string[] shown = ProfileTests.Shows(output);

            // There are two dumps, not three, because the show after Exit produced no screen line.
            Assert.Equal(2, shown.Length);
            Assert.Matches("m_panel\\s+#\\d+ Credits\\(Clone\\)", shown[0]);
            Assert.DoesNotMatch("MainMenu", shown[0]);
            Assert.Matches("MainMenu\\(Clone\\)", shown[1]);
            Assert.DoesNotMatch("Credits\\(Clone\\)", shown[1]);
            // The trailing \s*$ requires `quit` to be the last text in the output, so nothing ran
            // after the exit.
            Assert.Matches("clicked #\\d+ OnExitButtonClick\\s+quit\\s*$", output);
        }
    }
}
