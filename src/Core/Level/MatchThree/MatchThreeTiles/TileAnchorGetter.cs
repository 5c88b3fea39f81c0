/*
 * Tile subclass that adds nothing; it keeps MatchThreeTile's setup, its events and its default
 * priority of -1.
 */
using Assets.Scripts.Core.Level;
using UnityEngine;

namespace Assets.Scripts.Core.Level.MatchThree.MatchThreeTiles
{
    public class TileAnchorGetter : MatchThreeTile
    {
        public override void Initialize(Sprite sprite)
        {
            base.Initialize(sprite);
        }
    }
}
