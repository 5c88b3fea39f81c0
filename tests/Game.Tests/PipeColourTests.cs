using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
    // Pipe level (bonus 9, sub-level 2): red source item_32 and blue source item_39 sit left of the T pieces item_33 and
    // item_40 (both turned off their source at the start, so ends up/right/down); the blue outlet item_41 is right of item_40.
    public class PipeColourTests
    {
        private static readonly string[] ToMap = { "wait 10", "click m_playButton", "wait 3", "click m_starMapButton", "wait 3" };

        private static string After(string shown, string anchor, string name)
        {
            Match match = new Regex(Regex.Escape(anchor) + "[\\s\\S]*?(#\\d+) " + Regex.Escape(name) + "\\b").Match(shown);
            Assert.True(match.Success, anchor + " ... " + name);
            return match.Groups[1].Value;
        }

        [Fact]
        public void RedIntoTheBlueOutletDoesNotFinishBlueDoes()
        {
            string map = GameRun.Saved(10).Play(ToMap.Concat(new[] { "show" }).ToArray());
            string[] moves = ToMap.Concat(new[]
            {
                "click " + After(map, "m_levelsObj_9", "OnClick"), "wait 2",
                "click " + After(map, "sprite=m_spritePeiplain", "OnClick"), "wait 3", "click OnOkButtonClick", "wait 1",
                "click m_buttonBottom", "click m_buttonBottom", "wait 1",
                "mouse click item_23", "wait 1",   // the red path joined
                "mouse click item_33", "wait 1",   // red T turns down: red source -> item_33 -> item_40 -> blue outlet
                "show",
                "mouse click item_40", "wait 1",   // blue T turns left/right: blue source -> item_40 -> blue outlet
                "show",
            }).ToArray();
            string[] shows = Regex.Split(GameRun.Saved(10).Play(moves), "#\\d+ ApplicationContainer\\b").Skip(1).ToArray();

            Assert.DoesNotContain("Exception", string.Join("", shows));
            Assert.Contains("item_41", shows[0]);
            Assert.DoesNotContain("LevelComplete(Clone)", shows[0]);
            Assert.Contains("LevelComplete(Clone)", shows[1]);
        }
    }
}
