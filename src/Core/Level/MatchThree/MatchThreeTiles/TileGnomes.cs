/*
 * Gnome tile with a fixed priority of 10. When it is collected, it rotates to a zero rotation and
 * hands itself to the task collection event. DestroyGnome only starts that animation; the object
 * is not destroyed here.
 */
using Assets.Scripts.Core.Level;
using Assets.Scripts.Core.Level.MatchThree;
using Assets.Scripts.DataTools;
using Assets.Scripts.System.Application;
using UnityEngine;

namespace Assets.Scripts.Core.Level.MatchThree.MatchThreeTiles
{
    public class TileGnomes : MatchThreeTile
    {
        private Sprite m_gnomesSprite;

        public override void Initialize(Sprite sprite)
        {
            base.Initialize(sprite);
            Priority = 10;

            m_gnomesSprite = sprite;
        }

        public void DestroyGnome(int tempNum)
        {
            GnomeFlyAwayAnimation(tempNum);
        }

        private void GnomeFlyAwayAnimation(int tempNum)
        {
            ApplicationContainer.Instance.AudioController.PlaySound("m3/Found You!");

            // The lambda given to RotateTo builds an ItemData marked as a gnome that references
            // this game object, moves the tile to layer 10, and raises OnM3CollectTaskItem with
            // tempNum and the current local scale. It then unsubscribes, so the destroy event no
            // longer removes the tile.
            RotateTo(Vector3.zero, 0.3f, () =>
            {
                var itemData = new ItemData();
                itemData.IsGnome = true;

                SetLayerIndex(10);
                itemData.tempGO = transform.gameObject;

                ApplicationContainer.Instance.EventHolder.OnM3CollectTaskItem(itemData, tempNum, transform.localScale);

                UnInitEvents();
            });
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
