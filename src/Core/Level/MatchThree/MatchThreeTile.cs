/*
 * Base for board tiles that sit on a cell, carry a Priority and react to the global destroy event
 * and to hammer hover. Initialize subscribes Destroy to OnDestroyItemEvent, and Destroy
 * unsubscribes and removes the game object. Unity's OnDestroy also routes into Destroy. Hovering
 * over a tile raises the hammer highlight only while IsReadyForErase is set.
 */
using Assets.Scripts.System.Application;
using UnityEngine;

namespace Assets.Scripts.Core.Level.MatchThree
{
    public class MatchThreeTile : MatchThreeElement
    {
        private MatchThreeCell m_currentCell;
        /// <summary>
        /// Stays at -1 until a subclass assigns its own priority constant.
        /// </summary>
        private int m_priority = -1;

        public MatchThreeCell CurrentCell
        {
            get
            {
                return m_currentCell;
            }

            set
            {
                m_currentCell = value;
            }
        }

        public int Priority
        {
            get
            {
                return m_priority;
            }
            set
            {
                m_priority = value;
            }
        }
        public override void Initialize(Sprite sprite)
        {
            base.Initialize(sprite);
            InitEvents();
        }

        protected override void InitEvents()
        {
            base.InitEvents();

            // Once subscribed, any raise of OnDestroyItemEvent destroys this tile.
            ApplicationContainer.Instance.EventHolder.OnDestroyItemEvent += Destroy;
        }

        protected override void UnInitEvents()
        {
            base.UnInitEvents();

            ApplicationContainer.Instance.EventHolder.OnDestroyItemEvent -= Destroy;
        }

        /// <summary>
        /// Runs when Unity destroys the object, so the handler is removed even if Destroy was never
        /// called directly.
        /// </summary>
        protected virtual void OnDestroy()
        {
            Destroy ();
        }

        public virtual void Destroy()
        {
            UnInitEvents();
            GameObject.DestroyObject(gameObject);
        }

        public override void OnClick()
        {

        }

        public virtual void OnMouseEnter()
        {
            if (IsReadyForErase && CurrentCell != null)
            {
                ApplicationContainer.Instance.EventHolder.OnShowHammerHighLight(CurrentCell.transform.localPosition + new Vector3(0, 0, -8f), false);
            }
        }

        public virtual void OnMouseExit()
        {
            if (IsReadyForErase)
            {
                ApplicationContainer.Instance.EventHolder.OnShowHammerHighLight(Vector3.zero, true);
            }
        }
    }
}
