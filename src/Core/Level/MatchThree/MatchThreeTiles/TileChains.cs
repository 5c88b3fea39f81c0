/*
 * Chains tile with the chains priority from GlobalConst, removable by the erase tool. When a click
 * arrives while IsReadyForErase is true, it plays two hint sounds, deactivates erase and raises
 * OnEraseCell for CurrentCell.
 */
using Assets.Scripts.Core.Level;
using Assets.Scripts.Core.Level.MatchThree;
using Assets.Scripts.System.Application;
using UnityEngine;

namespace Assets.Scripts.Core.Level.MatchThree.MatchThreeTiles
{
    public class TileChains : MatchThreeTile
    {
        public override void Initialize(Sprite sprite)
        {
            base.Initialize(sprite);
            Priority = ApplicationContainer.Instance.GlobalConst.MATCHTHREE_CHAINS_PRIORITY;
        }

        public override void OnClick()
        {
            base.OnClick();

            // With the flag unset the click has no effect, because the base OnClick body is empty.
            if (IsReadyForErase)
            {
                ApplicationContainer.Instance.AudioController.PlaySound("m3/use_hint");
                ApplicationContainer.Instance.AudioController.PlaySound("m3/hint_chips_kill");
                ApplicationContainer.Instance.EventHolder.OnEraseDeactivate();
                ApplicationContainer.Instance.EventHolder.OnEraseCell(CurrentCell);
            }
        }

        /// <summary>
        /// Hover handling is inherited unchanged.
        /// </summary>
        public override void OnMouseEnter()
        {
            base.OnMouseEnter();
        }

        public override void OnMouseExit()
        {
            base.OnMouseExit();
        }
    }
}
