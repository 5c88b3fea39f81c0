/*
 * Plain chip item; Initialize only hands the sprite to MatchThreeItem's setup.
 */
using UnityEngine;

namespace Assets.Scripts.Core.Level.MatchThree.MatchThreeItems
{
    public class ItemChip : MatchThreeItem
    {
        public override void Initialize(Sprite sprite)
        {
            base.Initialize(sprite);
        }
    }
}
