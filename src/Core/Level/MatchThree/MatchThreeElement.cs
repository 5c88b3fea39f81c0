/*
 * A board chip whose erase-ready, erase-pending and mouse-down flags are set by broadcasts from
 * the application event holder. Initialize sizes the chip's box collider from a global constant
 * and subscribes three handlers, and OnDestroy removes them, so every initialized chip mirrors the
 * same broadcast values. Pressing or releasing the mouse on one chip raises the mouse-down event,
 * which then sets IsMouseDown on every subscribed chip, this one included. The other flags
 * (matchable, bomb and neighbour destruction, ice level, darkness target) are plain state read and
 * written elsewhere.
 */
using Assets.Scripts.System.Application;
using UnityEngine;

namespace Assets.Scripts.Core.Level.MatchThree
{
    public class MatchThreeElement : LevelItem {

        #region Fields

        /// <summary>
        /// Besides the property setters, these two are written by ChangeEraseState and
        /// ChangeErasePending whenever the event holder broadcasts, so a local change lasts only
        /// until the next broadcast.
        /// </summary>
        private bool m_readyForErase;
        private bool m_erasePending;
        private bool m_isMouseDown;
        /// <summary>
        /// Stays M3_None until something assigns a type, as the factory does on each spawn.
        /// </summary>
        private MatchThreeElementType m_currentMatchThreeType = MatchThreeElementType.M3_None;
        private bool m_isMatchable;
        /// <summary>
        /// Defaults are bomb-destructible, not destroyed by a neighbour, able to destroy
        /// neighbours; the factory writes these same values again on every spawn.
        /// </summary>
        private bool m_isDestroyByBomb = true;
        private bool m_isDestroyByNeighbour;
        private bool m_isCanDestroyNeighbor = true;
        private int m_iceLevel;
        private bool m_isDarknessTarget;

        #endregion

        #region Properties

        public bool IsReadyForErase {
            get { return m_readyForErase; }
            set { m_readyForErase = value; }
        }

        public bool ErasePending {
            get { return m_erasePending; }
            set { m_erasePending = value; }
        }

        public MatchThreeElementType CurrentMatchThreeType {
            get { return m_currentMatchThreeType; }
            set { m_currentMatchThreeType = value;}
        }

        public bool IsMouseDown {
            get { return m_isMouseDown; }
            set { m_isMouseDown = value; }
        }

        public bool IsDestroyByNeighbour {
            get { return m_isDestroyByNeighbour; }
            set { m_isDestroyByNeighbour = value; }
        }

        public bool IsMatchable {
            get { return m_isMatchable; }
            set { m_isMatchable = value; }
        }

        public bool IsDestroyByBomb {
            get { return m_isDestroyByBomb; }
            set { m_isDestroyByBomb = value; }
        }

        public int IceLevel {
            get { return m_iceLevel; }
            set { m_iceLevel = value; }
        }

        public bool IsDarknessTarget {
            get { return m_isDarknessTarget; }
            set { m_isDarknessTarget = value; }
        }


        public bool IsCanDestroyNeighbor {
            get { return m_isCanDestroyNeighbor;}
            set { m_isCanDestroyNeighbor = value;}
        }

        #endregion

        /// <summary>
        /// The sprite renderer's GameObject must carry a BoxCollider2D, since its size is set
        /// without a null check.
        /// </summary>
        public override void Initialize(Sprite sprite)
        {
            base.Initialize(sprite);
            m_spriteRenderer.gameObject.GetComponent<BoxCollider2D>().size = new Vector2(ApplicationContainer.Instance.GlobalConst.CHIP_COLLIDER_SIZE, ApplicationContainer.Instance.GlobalConst.CHIP_COLLIDER_SIZE);
            InitEvents();
        }

        /// <summary>
        /// Overrides that add subscriptions should remove the same ones in UnInitEvents.
        /// </summary>
        protected virtual void InitEvents() {
            ApplicationContainer.Instance.EventHolder.OnEraseChangeEvent += ChangeEraseState;
            ApplicationContainer.Instance.EventHolder.OnActionPendingEvent += ChangeErasePending;
            ApplicationContainer.Instance.EventHolder.OnMouseDownActionEvent += SetIsMouseDown;

        }

        protected virtual void UnInitEvents() {
            ApplicationContainer.Instance.EventHolder.OnEraseChangeEvent -= ChangeEraseState;
            ApplicationContainer.Instance.EventHolder.OnActionPendingEvent -= ChangeErasePending;
            ApplicationContainer.Instance.EventHolder.OnMouseDownActionEvent -= SetIsMouseDown;
        }
        /// <summary>
        /// Unity calls this when the GameObject is destroyed; unsubscribing stops the event holder
        /// from invoking handlers on a destroyed chip.
        /// </summary>
        void OnDestroy () {
            UnInitEvents();
        }

        /// <summary>
        /// Clicks have no effect; input is taken from press and release.
        /// </summary>
        public override void OnClick () {
        }

        /// <summary>
        /// The press is broadcast rather than stored locally, so all subscribed chips receive true,
        /// not only this one.
        /// </summary>
        public override void OnMouseDown() {
            ApplicationContainer.Instance.EventHolder.OnMouseDownAction(true);
        }

        public override void OnMouseUp()
        {
            ApplicationContainer.Instance.EventHolder.OnMouseDownAction(false);
        }

        private void ChangeEraseState (bool currentState) {
            m_readyForErase = currentState;
        }

        private void ChangeErasePending(bool currentState) {
            m_erasePending = currentState;
        }

        private void SetIsMouseDown(bool isDown){
            IsMouseDown = isDown;
        }

    }
}
