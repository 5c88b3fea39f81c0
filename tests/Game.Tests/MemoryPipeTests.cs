using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
    // Bonus level 9: sub-level 2 is the pipe level, 3 the memory level (Resources/Scenario/scenario.xml).
    public class MemoryPipeTests
    {
        // From the main menu to the chapter-1 map.
        private static readonly string[] ToMap = { "wait 10", "click m_playButton", "wait 3", "click m_starMapButton", "wait 3" };

        // Levels 0-8 done, and the bonus level 9 as the game completes it.
        private static GameRun AtBonusLevel()
        {
            return GameRun.Saved(10);
        }

        // Clicks the bonus level marker, then the sub-level marker with that sprite, and starts it.
        private static string[] OpenBonus(string marker)
        {
            string map = AtBonusLevel().Play(ToMap.Concat(new[] { "show" }).ToArray());
            return ToMap.Concat(new[]
            {
                "click " + GameRun.Marker(map, 9), "wait 2",
                "click " + GameRun.Id(map, "OnClick", "sprite=" + marker), "wait 3", "click OnOkButtonClick", "wait 1",
            }).ToArray();
        }

        // The ids of each layer's items (bottom layer first), paired by their shared sprite.
        private static List<string[]>[] Layers(string shown)
        {
            return Regex.Split(shown.Substring(shown.IndexOf("LevelMemory(Clone)")), "MemoryLayer\\(Clone\\)").Skip(1)
                .Select(layer => Regex.Matches(layer, "(#\\d+) m_items_\\d+ sprite=(\\S+)").Cast<Match>()
                    .GroupBy(m => m.Groups[2].Value).Select(g => g.Select(m => m.Groups[1].Value).ToArray()).ToList())
                .ToArray();
        }

        [Fact]
        public void MemoryPairsClearTheTopLayerThenTheNextAndCompleteTheLevel()
        {
            string[] open = OpenBonus("m_spriteMemory");
            List<string[]>[] layers = Layers(AtBonusLevel().Play(open.Concat(new[] { "show" }).ToArray()));
            Assert.Equal(2, layers.Length);
            List<string[]> top = layers[1], bottom = layers[0];
            var moves = new List<string>(open)
            {
                "mouse click " + bottom[0][0], "wait 1",                                      // under the top layer: no flip
                "mouse click " + top[0][0], "wait 1", "mouse click " + top[1][0], "wait 0.5",  // no match: both turn back
                "show", "wait 1.5",
                "show",
                "mouse click " + top[0][0], "wait 1", "mouse click " + top[0][1], "wait 2",
                "show",
                "mouse click " + top[1][0], "wait 1", "mouse click " + top[1][1], "wait 2",
                "mouse click " + bottom[0][0], "wait 1", "mouse click " + bottom[0][1], "wait 2",
                "mouse click " + bottom[1][0], "wait 1", "mouse click " + bottom[1][1], "wait 3",
                "show",
            };
            string[] shows = Regex.Split(AtBonusLevel().Play(moves.ToArray()), "#\\d+ ApplicationContainer\\b").Skip(1).ToArray();

            Assert.DoesNotContain("Exception", string.Join("", shows));
            // While the two cards turn back, the blocker takes every click.
            Assert.Contains("m_block\n", shows[0]);
            Assert.DoesNotContain("m_block\n", shows[1]);
            Assert.Contains(top[0][0] + " m_items", shows[1]);
            Assert.Contains(top[1][0] + " m_items", shows[1]);
            Assert.Matches("m_proggersLine fill=0\\.018\\b", shows[2]);                  // one pair: +20 of the 200 one-star score
            Assert.DoesNotContain(top[0][0] + " m_items", shows[2]);
            Assert.DoesNotContain(top[0][1] + " m_items", shows[2]);
            Assert.Contains(bottom[0][0] + " m_items", shows[2]);
            Assert.DoesNotContain("m_items", shows[3]);
            Assert.Contains("LevelComplete(Clone)", shows[3]);
        }

        [Fact]
        // Red source item_22 - straight item_23 - red outlet item_24; red source item_32 and blue source item_39 sit left of
        // the T pieces item_33 and item_40 (turned off their sources at the start); the blue outlet item_41 is right of item_40.
        public void TurningPipesJoinsEachSourceToTheOutletOfItsColourAndFinishes()
        {
            var moves = new List<string>(OpenBonus("m_spritePeiplain"))
            {
                "click m_buttonBottom", "click m_buttonBottom", "wait 1",  // the two tutorial texts
                "mouse click item_23", "wait 1", "show",                   // the red path joined, the blue outlet not
                "mouse click item_33", "wait 1", "show",                   // red T turns down: red into the blue outlet
                "mouse click item_40", "wait 1", "show",                   // blue T: the blue source to its outlet
            };
            string[] shows = Regex.Split(AtBonusLevel().Play(moves.ToArray()), "#\\d+ ApplicationContainer\\b").Skip(1).ToArray();

            Assert.DoesNotContain("Exception", string.Join("", shows));
            Assert.Contains("item_41", shows[0]);
            Assert.DoesNotContain("LevelComplete(Clone)", shows[0]);
            Assert.DoesNotContain("LevelComplete(Clone)", shows[1]);
            Assert.Contains("LevelComplete(Clone)", shows[2]);
        }

        [Fact]
        public void APipeTurningTakesNoSecondClick()
        {
            var moves = new List<string>(OpenBonus("m_spritePeiplain"))
            {
                "click m_buttonBottom", "click m_buttonBottom", "wait 1",
                "mouse click item_23", "wait 0.1", "mouse click item_23", "wait 1",  // the second click falls in the 0.3 s turn
                "mouse click item_40", "wait 1", "show",                                  // the blue path
            };
            string shown = AtBonusLevel().Play(moves.ToArray());

            Assert.Contains("LevelComplete(Clone)", shown);
        }
    }
}
