/*
 * Grass tile with the grass priority from GlobalConst, removable with the erase tool; its other
 * overrides only forward to MatchThreeTile. Initialize goes through the base, so the destroy-event
 * subscription comes from MatchThreeTile.Initialize.
 */
using Assets.Scripts.Core.Level;
using Assets.Scripts.Core.Level.MatchThree;
using Assets.Scripts.System.Application;
using UnityEngine;

namespace Assets.Scripts.Core.Level.MatchThree.MatchThreeTiles
{
    public class TileGrass : MatchThreeTile
    {

        public override void Initialize(Sprite sprite)
        {
            base.Initialize(sprite);
            Priority = ApplicationContainer.Instance.GlobalConst.MATCHTHREE_GRASS_PRIORITY;
        }

        public override void OnClick()
        {
            base.OnClick();
            // Every click logs, whether or not erase is active.
            Debug.Log("Click");
            // Only an active erase removes grass: two hint sounds play, erase is deactivated, then
            // OnEraseCell is raised with CurrentCell passed as is.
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

        public override void Destroy()
        {
            base.Destroy();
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
    }
}
