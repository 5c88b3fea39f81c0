/*
 * A level tile that drives its list of Peplet sub-elements together. Initialize sets the start,
 * finish and mix roles from the element type, colours every sub-element and subscribes to the
 * item-destroy event. A click rotates the tile a quarter turn clockwise with feedback and a lifted
 * pose, and the completion callback advances the rotation index. ChekElements uses m_isCheck as a
 * visited flag, so each tile propagates only once per pass. Destroy undoes the background
 * reparenting and the event subscription before removing the object.
 */
namespace Assets.Scripts.Core.Level.Pepline
{
    using global::System;
    using global::System.Collections.Generic;
    using Assets.Scripts.System.Application;
    using UnityEngine;

    public class PeplineItem : LevelItem
    {
        public Func<PeplineItem, bool> CheckedElement;

        [SerializeField]
        private List<Peplet> m_pepletElement;

        [SerializeField]
        private bool m_isStart;

        [SerializeField]
        private bool m_isFinish;

        [SerializeField]
        private bool m_isMix;

        [SerializeField]
        private PepletsType m_curentPepletType;

        /// <summary>
        /// Quarter-turn index from 0 to 3. A click increments it and wraps 4 back to 0, and
        /// SetRotate sets it from a fraction of a full turn.
        /// </summary>
        [SerializeField]
        private int m_currentRotation;

        [SerializeField]
        private SpriteRenderer m_becgraund;
        private int m_colorCount;
        /// <summary>
        /// Set by ChekElements and cleared only through the IsCheck setter, so it must be reset
        /// before the next check pass or the tile is skipped.
        /// </summary>
        private bool m_isCheck;

        public List<Peplet> Elements
        {
            get { 
                return this.m_pepletElement;
            }
        }

        public bool IsStart
        {
            get { return this.m_isStart; }
            set { this.m_isStart = value; }
        }

        public bool IsFinish
        {
            get { return this.m_isFinish; }
            set { this.m_isFinish = value; }
        }

        public bool IsMix
        {
            get { return this.m_isMix; }
            set { this.m_isMix = value; }
        }

        public bool IsCheck
        {
            get { return this.m_isCheck; }
            set { this.m_isCheck = value; }
        }

        public int ColorCount
        {
            get { return this.m_colorCount; }
            set { this.m_colorCount = value; }
        }

        public override void Initialize(Sprite sprite, PepletsType elementType, Color32 color)
        {
            // The background is moved to the tile's parent so it is not rotated or scaled with the
            // tile.
            m_becgraund.transform.parent = transform.parent;
            m_curentPepletType = elementType;
            // These checks only set flags to true, so calling Initialize again with another type
            // leaves earlier roles set.
            if (m_curentPepletType == PepletsType.Peplet0)
                m_isStart = true;

            if (m_curentPepletType == PepletsType.Peplet5)
                m_isFinish = true;

            if (m_curentPepletType == PepletsType.Peplet4)
                m_isMix = true;

            foreach (var itemUnit in m_pepletElement)
                itemUnit.Initialize(color);

            Singleton<ApplicationContainer>.Instance.EventHolder.OnDestroyItemEvent += Destroy;
        }

        public override void OnMouseDown()
        {
            Singleton<ApplicationContainer>.Instance.EventHolder.OnPepletClick();
            Singleton<ApplicationContainer>.Instance.AudioController.PlaySound("pipeline/turn_handle");
            // The tutorial step is closed and the pipeline timer resumed only while the game state
            // lacks the key built from TUTORIAL_STEP_NUMBER plus 51.
            if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 51))
            {
                Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();
                Singleton<ApplicationContainer>.Instance.EventHolder.OnResumePipelineTimer();
            }

            Singleton<ApplicationContainer>.Instance.EventHolder.OnRotatePepletStart();
            TempColor();
            // The collider stays off until the rotation callback, which blocks a second click from
            // starting an overlapping rotation.
            var coliider = GetComponent<BoxCollider>() as Collider;
            coliider.enabled = false;
            transform.localScale = new Vector3(1.1f, 1.1f, 1f);
            // The z offset of minus 1 here is undone by plus 1 in the callback, so the tile ends
            // at its original depth.
            transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, transform.localPosition.z - 1f);

            RotateBy(new Vector3(0, 0, -90), 0.3f, () =>
            {
                // Example: index 3 becomes 4 and wraps to 0 after four clicks.
                m_currentRotation++;
                if (m_currentRotation == 4)
                    m_currentRotation = 0;

                transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, transform.localPosition.z + 1f);
                transform.localScale = Vector3.one;
                Singleton<ApplicationContainer>.Instance.EventHolder.OnRotatePeplet();
                coliider.enabled = true;
            });
        }

        public void SetRotate(float angleFloat)
        {
            // The comparisons are exact, and 0, 0.25, 0.5 and 0.75 are exactly representable
            // floats. Any other value leaves the index unchanged.
            if (angleFloat == 0)
                m_currentRotation = 0;

            if (angleFloat == 0.25f)
                m_currentRotation = 1;

            if (angleFloat == 0.50f)
                m_currentRotation = 2;

            if (angleFloat == 0.75f)
                m_currentRotation = 3;
        }

        public void ScipRotate()
        {
            foreach (var itemUnit in m_pepletElement)
                itemUnit.SetRotate(false);
        }

        private void TempColor()
        {
            foreach (var unitItem in m_pepletElement)
                unitItem.StartRotate();
        }

        public void ChekElements(PeplineItem prewItem)
        {
            if (m_isCheck)
                return;

            m_isCheck = true;
            foreach (var itemUnit in m_pepletElement)
                itemUnit.ChetTriger(itemUnit);
        }

        public void InitDefaults()
        {
            foreach (var unitItem in m_pepletElement)
            {
                unitItem.InitDefaults();
                // Elements end with colliders off, and TurnOnColliders switches them back on.
                unitItem.ActiveColider(false);
            }
        }

        public void TurnOnColliders()
        {
            foreach (var unitItem in m_pepletElement)
                unitItem.ActiveColider(true);
        }

        public void ResetColor()
        {
            foreach (var item in m_pepletElement)
            {
                // Only inactive elements are cleared, to a zero Color32, which is transparent
                // black. SetFluidColor then copies CurrentColor to the fluid for the same inactive
                // elements.
                if (!item.isActive)
                    item.CurrentColor = new Color32();
            }
        }

        public void SetFluidColor()
        {
            foreach (var item in m_pepletElement)
            {
                if (!item.isActive)
                    item.Fluid.color = item.CurrentColor;
            }
        }

        private void Destroy()
        {
            // Reparenting the background back under the tile lets Destroy(gameObject) remove it
            // too. Unsubscribing stops later destroy events from reaching this destroyed tile.
            m_becgraund.transform.parent = transform;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnDestroyItemEvent -= Destroy;
            Destroy(gameObject);
        }
    }
}
