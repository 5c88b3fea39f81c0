/*
 * A grid cell component holds its row and column, a serialized cell model, and eight sprite
 * renderers for the cell's quarters and corners. Initialize assigns the sprites and subscribes the
 * cell to the global destroy-item event, and OnDestroy removes that subscription. The analyzer
 * reads Row, Column and CellModel to search the grid.
 */
using System.Collections.Generic;
using Assets.Scripts.System.Application;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Assets.Scripts.Core.Level.MatchThree
{
    public class MatchThreeCell : MatchThreeElement
    {
        /// <summary>
        /// Row and Column must match the cell's position in the analyzer's [row, column] grid,
        /// because neighbor lookups use them as indices.
        /// </summary>
        public int Row { get; set; }

        public int Column { get; set; }

        [SerializeField]
        private MatchThreeCellModel m_cellModel = new MatchThreeCellModel();

        public MatchThreeCellModel CellModel
        {
            get
            {
                return m_cellModel;
            }
            set
            {
                m_cellModel = value;
            }
        }
        [SerializeField]
        private SpriteRenderer m_quarter1;
        [SerializeField]
        private SpriteRenderer m_quarter2;
        [SerializeField]
        private SpriteRenderer m_quarter3;
        [SerializeField]
        private SpriteRenderer m_quarter4;
        [SerializeField]
        private SpriteRenderer m_angle1;
        [SerializeField]
        private SpriteRenderer m_angle2;
        [SerializeField]
        private SpriteRenderer m_angle3;
        [SerializeField]
        private SpriteRenderer m_angle4;

        private Sprite factorySprite;

        public bool DestroyWithBomb = false;

        /// <summary>
        /// Input overrides are empty, so a cell does nothing on click, press or release.
        /// </summary>
        public override void OnClick()
        {

        }

        public override void OnMouseDown()
        {

        }

        public override void OnMouseUp()
        {

        }

        /// <summary>
        /// The list needs at least eight sprites. Even indices go to the quarters and odd indices
        /// to the corners, so index 0 goes to quarter1 and index 1 to angle1. Each call adds
        /// another event subscription.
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
            InitEvent();
        }

        private void InitEvent()
        {
            // Each initialized cell subscribes to the same event, so one raise destroys all of
            // them that still exist.
            Singleton<ApplicationContainer>.Instance.EventHolder.OnDestroyItemEvent += Destroy;
        }

        private void UnInitEvent()
        {
            Singleton<ApplicationContainer>.Instance.EventHolder.OnDestroyItemEvent -= Destroy;
        }

        /// <summary>
        /// Removing the handler here keeps the event holder from calling into a destroyed cell.
        /// </summary>
        private void OnDestroy()
        {
            UnInitEvent();
        }

        private void Destroy()
        {
            DestroyObject(gameObject);
        }

        /// <summary>
        /// Cells connected to a factory are refused as diagonal fall targets by the analyzer.
        /// </summary>
        public bool IsFactoryConnect()
        {
            return m_cellModel.IsFactoryConnect;
        }

        public void SetFactoryConnect(bool isCourentConnect)
        {
            m_cellModel.IsFactoryConnect = isCourentConnect;
        }
    }
}
