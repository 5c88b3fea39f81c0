/*
 * Mutable data holder for one item move: the item, its start speed and end position, start and end
 * cells and columns, and the objects or tiles found on cells. It has no logic or validation, so
 * reference properties stay null and numbers stay zero until a caller sets them.
 */
using Assets.Scripts.Core.Level.MatchThree.MatchThreeItems;
using Assets.Scripts.System.Application;
using UnityEngine;

namespace Assets.Scripts.Core.Level.MatchThree
{
    public class MatchThreeMoveModel
    {
        public MatchThreeItem ItemToMove { get; set; }
        public float StartSpeed { get; set; }
        public Vector3 EndPosition { get; set; }
        public MatchThreeCell StartCell { get; set; }
        public MatchThreeCell AcellAnalyz { get; set; }
        public MatchThreeCell BcellAnalyz { get; set; }
        public MatchThreeCell OneItemMatchCell { get; set; }
        public GameObject BombOnCell { get; set; }
        public GameObject RainbowOnCell { get; set; }
        public int StartColumn { get; set; }
        public int EndColumn { get; set; }
        public MatchThreeTile IceOnCell { get; set; }
        public MatchThreeCell EndCell { get; set; }

        public MatchThreeTile OreOnCell { get; set; }
    }
}
