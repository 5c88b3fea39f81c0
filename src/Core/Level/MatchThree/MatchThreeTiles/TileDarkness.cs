/*
 * Darkness tile built from eight renderers, four quarters and four angles, that can also be
 * removed with the erase tool. Initialize fills the pieces from an eight-sprite list, sets the
 * darkness priority and subscribes to the destroy event without calling MatchThreeTile.Initialize.
 * DestroyQuarters clears the pieces and unsubscribes while keeping the object, and Destroy removes
 * the object.
 */
using Assets.Scripts.Core.Level;
using Assets.Scripts.Core.Level.MatchThree;
using Assets.Scripts.System.Application;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Core.Level.MatchThree.MatchThreeTiles
{
    public class TileDarkness : MatchThreeTile
    {
        [SerializeField] private SpriteRenderer m_quarter1;
        [SerializeField] private SpriteRenderer m_quarter2;
        [SerializeField] private SpriteRenderer m_quarter3;
        [SerializeField] private SpriteRenderer m_quarter4;

        [SerializeField] private SpriteRenderer m_angle1;
        [SerializeField] private SpriteRenderer m_angle2;
        [SerializeField] private SpriteRenderer m_angle3;
        [SerializeField] private SpriteRenderer m_angle4;

        /// <summary>
        /// Even list indices fill quarters and odd ones fill angles; for example spriteList[2] goes
        /// to m_quarter2 and spriteList[3] goes to m_angle2. A list with fewer than eight entries
        /// throws.
        /// </summary>
        public void Initialize(List<Sprite> spriteList)
        {
            m_quarter1.sprite = spriteList[0];
            m_quarter2.sprite = spriteList[2];
            m_quarter3.sprite = spriteList[4];
            m_quarter4.sprite = spriteList[6];
            m_angle1.sprite = spriteList[1];
            m_angle2.sprite = spriteList[3];
            m_angle3.sprite = spriteList[5];
            m_angle4.sprite = spriteList[7];

            Priority = ApplicationContainer.Instance.GlobalConst.MATCHTHREE_DARKNESS_PRIORITY;

            InitEvents();
        }

        public override void OnClick()
        {
            base.OnClick();

            // A click only erases when IsReadyForErase is set: it plays two hint sounds, turns
            // erase off, then raises OnEraseCell for this tile's cell.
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

        public void DestroyQuarters()
        {
            m_quarter1.sprite = null;
            m_quarter2.sprite = null;
            m_quarter3.sprite = null;
            m_quarter4.sprite = null;
            m_angle1.sprite = null;
            m_angle2.sprite = null;
            m_angle3.sprite = null;
            m_angle4.sprite = null;
            // Unsubscribing here means a later OnDestroyItemEvent leaves the cleared tile in
            // place.
            UnInitEvents();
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
            // UnInitEvents runs here and once more inside base.Destroy before the game object is
            // removed.
            UnInitEvents();
            base.Destroy();
        }
    }
}
