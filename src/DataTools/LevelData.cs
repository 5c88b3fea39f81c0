/*
 * Mutable record of one level result: score, time left, stars, crystals, hammers, level and
 * chapter numbers, and a bot flag.
 */
using System.Collections.Generic;
using Assets.Scripts.System.Application;
using UnityEngine;

namespace Assets.Scripts.DataTools {
    public class LevelData {
        public float Score { get; set; }

        public float TimeLeft { get; set; }

        public int NoHintBonuse { get; set; }

        public int StarCount { get; set; }

        public int CristalFound { get; set; }

        public int LevelNumber { get; set; }

        /// <summary>
        /// Kept as an ordered list of pairs, so order is preserved and a bot may appear more than
        /// once.
        /// </summary>
        public List<KeyValuePair<PlayersBot, int>> BotScore { get; set; }

        public bool isFinalChapter { get; set; }

        public int HammerCount { get; set; }

        public int ChapterNumber { get; set; }

        public bool IsBot { get; set; }
    }
}
