/*
 * Checks creating, choosing and deleting profiles, and keeping a saved score, by scripting GameRun
 * and matching its dumps. It also supplies Shows and CreateOk, which other test classes use.
 * Calling Play again on the same GameRun starts over on the data the earlier call saved, and
 * several tests end with that restart check. GameRun.Saved instead starts from prepared data whose
 * playerprefs.json a test can edit before playing.
 */
using System.IO;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
    public class ProfileTests
    {
        // The create-profile window's OK, shown at the start before any other window (same id in every fresh start).
        private static readonly string CreateOk = GameRun.Id(new GameRun().Play("wait 7", "show"), "m_buttonOk");

        /// <summary>What each `show` printed, in order (each begins with its screen line).</summary>
        public static string[] Shows(string output)
        {
            // Splitting at each line that starts with "screen " leaves the text before the first
            // show at index 0, which [1..] drops. Each remaining part starts with what followed
            // "screen ", such as full or windowed. Output with no show gives an empty array.
            string[] parts = Regex.Split(output, "^screen ", RegexOptions.Multiline);
            return parts[1..];
        }

        [Fact]
        public void CreateProfileSavesItAsCurrent()
        {
            var run = new GameRun();
            // Typing a name and then clearing the field must leave OK disabled (shown[0]). Typing
            // Ann again and clicking OK creates the profile.
            string[] shown = Shows(run.Play("wait 7", "set m_inputField Ann", "set m_inputField", "show",
                "set m_inputField Ann", "click m_buttonOk", "show"));

            Assert.Matches("m_buttonOk disabled", shown[0]);
            Assert.Matches("m_profileName \"Ann\"", shown[1]);
            Assert.DoesNotMatch("CreateProfile", shown[1]);
            // A second Play on the same run starts again and must still show Ann as the current
            // profile.
            Assert.Matches("m_profileName \"Ann\"", run.Play("wait 7", "show"));
        }

        [Fact]
        public void SavedScoreIsKeptWhenTheProfileIsSavedAfterARestart()
        {
            // The key written below names Ann, so this 850 float is that profile's score. It is
            // written to the file before the run starts.
            GameRun run = GameRun.Saved(1);
            string path = Path.Combine(run.DataDir, "playerprefs.json");
            JsonObject prefs = JsonNode.Parse(File.ReadAllText(path)).AsObject();
            prefs["Ann_profile_score"] = new JsonObject { ["Type"] = "float", ["Value"] = "850" };
            File.WriteAllText(path, prefs.ToJsonString());

            // This changes a slider in the options. The file is then read back, and the injected
            // score must still be 850.
            run.Play("wait 10", "click OnOptionsButtonClick", "set m_musicSlider 0.2");

            Assert.Equal("850", JsonNode.Parse(File.ReadAllText(path))["Ann_profile_score"]["Value"].ToString());
        }

        [Fact]
        public void ExistingNameIsRefusedWithMessageAndWindowStays()
        {
            // The second Ann is entered through the profile list's New Profile window and refused
            // there.
            string[] shown = Shows(new GameRun().Play("wait 7", "set m_inputField Ann", "click m_buttonOk",
                "click OnProfilesButtonClick", "click m_buttonNewProfile", "set m_inputField Ann", "click " + CreateOk, "show"));

            Assert.Matches("MessageWindow\\(Clone\\)\\s+#\\d+ m_message \"A profile with this name already exists\"", shown[0]);
            Assert.Matches("CreateProfile\\(Clone\\)", shown[0]);
            Assert.Matches("m_profileName \"Ann\"", shown[0]);
            // Ann appears only once in the list, so the refused name added no entry.
            Assert.Single(Regex.Matches(shown[0], "m_text \"Ann\""));
        }

        [Fact]
        public void ChosenProfileIsCurrentAfterRestart()
        {
            var run = new GameRun();
            // The first show has Bob's toggle on and Ann's off. Clicking m_toggle then OK makes
            // Ann current, and the restart keeps her.
            string[] shown = Shows(run.Play("wait 7", "set m_inputField Ann", "click m_buttonOk",
                "click OnProfilesButtonClick", "click m_buttonNewProfile", "set m_inputField Bob", "click " + CreateOk, "show",
                "click m_toggle", "click m_buttonOk", "show"));

            Assert.Matches("m_toggle off\\s+#\\d+ m_text \"Ann\"[\\s\\S]*m_toggle on\\s+#\\d+ m_text \"Bob\"", shown[0]);
            Assert.Matches("m_profileName \"Ann\"", shown[1]);
            Assert.DoesNotMatch("ListPlayers", shown[1]);
            Assert.Matches("m_profileName \"Ann\"", run.Play("wait 7", "show"));
        }

        [Fact]
        public void DeleteAsksThenRemovesProfileFromListAndPlayerPrefs()
        {
            var run = new GameRun();
            // m_toggle selects Ann before Delete, so the yes/no dialog is about her. After yes,
            // only Bob remains in the list.
            string[] shown = Shows(run.Play("wait 7", "set m_inputField Ann", "click m_buttonOk",
                "click OnProfilesButtonClick", "click m_buttonNewProfile", "set m_inputField Bob", "click " + CreateOk,
                "click m_toggle", "click m_buttonDeleteProfile", "show", "click OnYesButtonClick", "show"));

            Assert.Matches("YesNoDialog\\(Clone\\)", shown[0]);
            Assert.Matches("m_text \"Ann\"", shown[0]);
            Assert.DoesNotMatch("m_text \"Ann\"", shown[1]);
            Assert.Matches("m_text \"Bob\"", shown[1]);
            // A new start lists only Bob.
            string again = run.Play("wait 7", "click OnProfilesButtonClick", "show");
            Assert.DoesNotMatch("\"Ann\"", again);
            Assert.Matches("m_text \"Bob\"", again);
        }

        [Fact]
        public void DeletingLastProfileReturnsToCreateProfile()
        {
            // Ann is the only profile here, so deleting her leaves none.
            string[] shown = Shows(new GameRun().Play("wait 7", "set m_inputField Ann", "click m_buttonOk",
                "click OnProfilesButtonClick", "click m_buttonDeleteProfile", "click OnYesButtonClick", "show"));

            Assert.Matches("m_profileName \"\"", shown[0]);
            // The create window reopens with an empty field and both OK and the cancel button
            // disabled.
            Assert.Matches("CreateProfile\\(Clone\\)\\s+#\\d+ m_inputField input=\"\"\\s+#\\d+ m_buttonOk disabled \\[button\\]\\s+#\\d+ m_buttonCancle disabled", shown[0]);
            Assert.DoesNotMatch("ListPlayers", shown[0]);
        }
    }
}
