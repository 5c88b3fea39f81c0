/*
 * Builds one command script in three stages, running it each time from a fresh GameRun and reading
 * ids from that run's output to extend it. The stages reach the map, then enter level 0, then
 * click every item pair 100 seconds in. The last dump's ranking cards are then checked: Bob's
 * place must not be first or last, and every place must follow from the scores.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
    public class RankingTests
    {
        // Each Play is a new start on new saved data, so the same commands give the same ids.
        [Fact]
        public void LevelCompleteRanksThePlayerByScoreAndRenumbersTheBotsBehind()
        {
            var script = new List<string>
            {
                "wait 10", "set m_inputField Bob", "click m_buttonOk", "wait 1", "click m_firstPlayButton", "wait 2",
                "click OnOkButtonClick", "wait 2", "click m_maleButton", "wait 1", "click m_ok_btn", "wait 3",
                "click m_right", "wait 2", "click m_buttonOk", "wait 3", "show",
            };
            string map = new GameRun().Play(script.ToArray());
            // The lazy (?:.*\n)*? stops at the first OnClick line after m_levelsObj_0, so the
            // clicked id belongs to that marker.
            script.Add("click " + Regex.Match(map, "m_levelsObj_0\\n(?:.*\\n)*?\\s*(#\\d+) OnClick").Groups[1].Value);
            script.AddRange(new[] { "wait 3", "click OnOkButtonClick", "wait 2", "show" });
            string level = new GameRun().Play(script.ToArray());
            // Level 0's pairs found late (100 s of 120): a middle score, so bots stand on both sides of the player.
            script.Add("wait 100");
            // Only items in the last dump are read. Sprites that appear exactly twice are pairs,
            // and both of their ids are clicked; a sprite seen once or three times is skipped.
            script.AddRange(Regex.Matches(level.Substring(level.LastIndexOf("waited 2s")), "(#\\d+) HO_Element\\(Clone\\) sprite=(\\S+)")
                .GroupBy(m => m.Groups[2].Value).Where(g => g.Count() == 2).SelectMany(g => g).Select(m => "mouse click " + m.Groups[1].Value));
            script.AddRange(new[] { "wait 12", "show" });
            string all = new GameRun().Play(script.ToArray());
            string shown = all.Substring(all.LastIndexOf("waited 12s"));

            var cards = Regex.Matches(shown, "m_name \"([^\"]*)\"\\n.*m_score \"(\\d+)\"\\n.*m_place \"(\\d+)\"").Cast<Match>()
                .Select(m => (name: m.Groups[1].Value, score: int.Parse(m.Groups[2].Value), place: int.Parse(m.Groups[3].Value))).ToList();
            // Nine cards: Bob and eight others.
            Assert.Equal(9, cards.Count);
            (string name, int score, int place) bob = cards.Single(c => c.name == "Bob");
            Assert.InRange(bob.place, 2, 8);
            foreach (var card in cards)
            {
                // A place is one plus the number of higher scores, so ties share a place. For
                // example, scores 900, 800, 800 and 700 give places 1, 2, 2 and 4.
                Assert.Equal(1 + cards.Count(c => c.score > card.score), card.place);
            }
        }
    }
}
