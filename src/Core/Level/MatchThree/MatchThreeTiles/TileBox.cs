/*
 * Box tile that takes the box priority from GlobalConst and can be removed with the erase tool. A
 * click while IsReadyForErase is set plays two hint sounds, turns erase off, then asks for this
 * tile's cell to be erased.
 */
using Assets.Scripts.Core.Level;
using Assets.Scripts.Core.Level.MatchThree;
using Assets.Scripts.System.Application;
using UnityEngine;

namespace Assets.Scripts.Core.Level.MatchThree.MatchThreeTiles
{
    public class TileBox : MatchThreeTile
    {
        public override void Initialize(Sprite sprite)
        {
            base.Initialize(sprite);
            Priority = ApplicationContainer.Instance.GlobalConst.MATCHTHREE_BOX_PRIORITY;
        }

        public override void OnClick()
        {
            base.OnClick();

            // Without the erase flag a click does nothing, since the base OnClick is empty.
            if (IsReadyForErase)
            {
                ApplicationContainer.Instance.AudioController.PlaySound("m3/use_hint");
                ApplicationContainer.Instance.AudioController.PlaySound("m3/hint_chips_kill");
                ApplicationContainer.Instance.EventHolder.OnEraseDeactivate();
                ApplicationContainer.Instance.EventHolder.OnEraseCell(CurrentCell);
            }
        }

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
