/*
 * Item that cannot be matched but is removed by a neighbour or a bomb, and never destroys its
 * neighbours itself.
 */
using Assets.Scripts.Core.Level;
using UnityEngine;

namespace Assets.Scripts.Core.Level.MatchThree.MatchThreeItems
{
    public class ItemFreak : MatchThreeItem
    {
        public override void Initialize(Sprite sprite)
        {
            base.Initialize(sprite);

            IsMatchable = false;
            IsDestroyByNeighbour = true;
            IsDestroyByBomb = true;
            IsCanDestroyNeighbor = false;
        }
    }
}
