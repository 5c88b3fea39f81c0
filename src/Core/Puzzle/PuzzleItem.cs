/*
 * A draggable puzzle piece that snaps into its stored local position when it is released close
 * enough, then locks itself and reports its index. InitializePuzzle either arms the piece for
 * dragging with a placement callback or puts it straight into its slot with the collider off.
 * OnMouseDown lifts it 2 units toward negative z. OnMouseUp measures only the x/y distance to
 * m_truePosition against m_placingRadius. While the tutorial is active, z is pushed far negative.
 */
using Assets.Scripts.Core.Level;
using Assets.Scripts.System.Application;
using UnityEngine;

namespace Assets.Scripts.Core.Puzzle {
    public class PuzzleItem : LevelItem {
        [SerializeField]
        private PolygonCollider2D m_collider;

        private global::System.Action<int> m_onPlacedAction;

        [SerializeField]
        private Vector3 m_truePosition = Vector3.zero;

        [SerializeField]
        private float m_placingRadius = 0.5f;

        private int m_index = -1;

        public void InitializePuzzle(int index, bool isPlaced, global::System.Action<int> onPlacedAction){
            if (!isPlaced) {    
                m_isDruggable = true;
                m_onPlacedAction = onPlacedAction;
                m_index = index;
            } else {
                m_isDruggable = false;
                m_collider.enabled = false;
                // Already-placed pieces rest 2 units past the true z, the same spot a non-tutorial
                // snap gives.
                transform.localPosition = m_truePosition + new Vector3(0f, 0f, 2f);
            }
        }

        public override void OnMouseDown() {
            base.OnMouseDown();
            transform.localPosition += new Vector3(0f, 0f, -2f);
        }

        public override void OnMouseUp() {
            base.OnMouseUp();

            // Using the true z makes the distance depend on x and y only. Example: piece at (0.3,
            // 0.3) with true (0, 0) gives about 0.424, under the default 0.5, so it snaps.
            var _position = new Vector3(this.transform.localPosition.x, this.transform.localPosition.y, m_truePosition.z);

            if ((_position - m_truePosition).magnitude < m_placingRadius) {
                if (ApplicationContainer.Instance.TutorialController.IsActive) {
                    this.transform.localPosition = this.m_truePosition + new Vector3(0f, 0f, -198f);
                } else {
                    this.transform.localPosition = this.m_truePosition + new Vector3(0f, 0f, 2f);
                }
                
                m_isDruggable = false;
                m_collider.enabled = false;
                // The callback and index are set only on the unplaced path of InitializePuzzle,
                // which must run first.
                m_onPlacedAction.Invoke(m_index);
            } else {
                if (ApplicationContainer.Instance.TutorialController.IsActive) {
                    _position += new Vector3(0f, 0f, -200f);
                }
                // A miss keeps the dragged x/y but replaces z with the true z, so the -2 lift from
                // OnMouseDown is dropped.
                this.transform.localPosition = _position;
            }
        }

        /// <summary>
        /// Captures the piece's current local position as its target slot.
        /// </summary>
        public void SetTruePositionInInspector() {
            m_truePosition = this.transform.localPosition;
        }
    }
}
