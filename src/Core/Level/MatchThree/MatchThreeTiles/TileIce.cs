/*
 * Ice tile with the ice priority from GlobalConst that reacts to the erase tool like the other
 * obstacle tiles. Initialize runs the base setup, sets Priority and then calls InitEvents itself.
 * Destroy unsubscribes before handing off to MatchThreeTile.Destroy.
 */
using Assets.Scripts.Core.Level;
using Assets.Scripts.Core.Level.MatchThree;
using Assets.Scripts.System.Application;
using UnityEngine;

namespace Assets.Scripts.Core.Level.MatchThree.MatchThreeTiles
{
    public class TileIce : MatchThreeTile
    {
        public override void Initialize(Sprite sprite)
        {
            base.Initialize(sprite);
            Priority = ApplicationContainer.Instance.GlobalConst.MATCHTHREE_ICE_PRIORITY;
            InitEvents();
        }

        public override void OnClick()
        {
            base.OnClick();
            
            // With IsReadyForErase set, a click plays two hint sounds, deactivates erase and
            // raises OnEraseCell for CurrentCell; otherwise nothing happens.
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

        protected override void InitEvents()
        {
            base.InitEvents();
        }

        protected override void UnInitEvents()
        {
            base.UnInitEvents();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        public override void Destroy()
        {
            // Together with the call inside base.Destroy, UnInitEvents runs twice before the
            // object goes.
            UnInitEvents();
            base.Destroy();
        }
    }
}
