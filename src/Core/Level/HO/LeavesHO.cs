/*
 * A leaf the player can drag aside; on release it asks the EventHolder where to settle and slides
 * there, and it removes itself when the shared destroy event fires.
 */
using UnityEngine;
using Assets.Scripts.System.Application;

namespace Assets.Scripts.Core.Level.HO
{
    public class LeavesHO : LevelItem
    { 
        /// <summary>
        /// Stores only the drag flag and subscribes to the destroy event; sprite and elementType
        /// are not used.
        /// </summary>
        public override void Initialize(Sprite sprite, ElementType elementType, bool isDrugble = false)
        {
            m_isDruggable = isDrugble;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnDestroyItemEvent += Destroy;
        }

        public override void OnMouseUp()
        {
            m_isMove = false;
            if (m_currentCorutine != null)
                StopCoroutine(m_currentCorutine);
            var pos = Singleton<ApplicationContainer>.Instance.EventHolder.OnLeavesEndDrag(transform.localPosition);
            // Random.Range(1, 2) with ints always gives 1, so leaves_move_1 plays.
            Singleton<ApplicationContainer>.Instance.AudioController.PlaySound("ho/leaves_move_" + UnityEngine.Random.Range(1, 2));
            MoveTo(new Vector3(pos.x, pos.y, transform.localPosition.z), null, 5f, 1f);
        }

        private void Destroy()
        {
            Singleton<ApplicationContainer>.Instance.EventHolder.OnDestroyItemEvent -= Destroy;
            DestroyObject(gameObject);
        }

        /// <summary>
        /// Also unsubscribes when the object is destroyed by another route, so the event never
        /// targets it afterwards.
        /// </summary>
        private void OnDestroy()
        {
            Singleton<ApplicationContainer>.Instance.EventHolder.OnDestroyItemEvent -= Destroy;
        }
    }
}
