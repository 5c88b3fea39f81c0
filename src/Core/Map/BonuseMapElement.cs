/*
 * Shows a bonus-level icon on the map and raises a bonus-level load event when clicked. Its sprite
 * comes from a type string, and it keeps the parent level number and index it belongs to. MoveTo
 * runs one movement coroutine at a time, stopping any running one before starting the next.
 */
using Assets.Scripts.System.Application;
using System;
using UnityEngine;

namespace Assets.Scripts.Core.Map
{
    public class BonuseMapElement : MonoBehaviour
    {
        [SerializeField]
        private SpriteRenderer m_spriteItem;

        [SerializeField]
        private Sprite m_spriteHo;

        [SerializeField]
        private Sprite m_spritePeiplain;

        [SerializeField]
        private Sprite m_spriteMemory;

        [SerializeField]
        private Sprite m_spriteMatchThree;

        /// <summary>
        /// Both are -1 until Initialize runs, and OnClick passes them unchanged.
        /// </summary>
        private int m_parentLevel = -1;
        private int m_index = -1;

        private Coroutine m_curenCorutine;
        public void Initialize(string type, int parentLevel, int index)
        {
            // The match is exact and case-sensitive. Any unknown type gets the same sprite as
            // "pairs".
            switch (type)
            {
                case "pairs":
                    m_spriteItem.sprite = m_spriteHo;
                    break;
                case "matchthree":
                    m_spriteItem.sprite = m_spriteMatchThree;
                    break;
                case "pepline":
                    m_spriteItem.sprite = m_spritePeiplain;
                    break;
                case "memory":
                    m_spriteItem.sprite = m_spriteMemory;
                    break;
                default:
                    m_spriteItem.sprite = m_spriteHo;
                    break;
            }

            m_index = index;
            m_parentLevel = parentLevel;
            
        }

        public void OnClick()
        {
           ApplicationContainer.Instance.EventHolder.OnBonuselevelLoad(m_parentLevel, m_index);
        }

        public void MoveTo(Vector3 endPos, Action onFinish = null, float moveSped = 2f, float force = 1f)
        {
            // Stops the earlier move so two coroutines never push the same transform toward
            // different targets.
            if (m_curenCorutine != null)
            {
                StopCoroutine(m_curenCorutine);
            }
            m_curenCorutine = StartCoroutine(Move(endPos, onFinish, moveSped, force));
        }

        private global::System.Collections.IEnumerator Move(Vector3 endPos, Action onFinish, float moveSped, float force)
        {
            bool move = true;

            while (move)
            {
                // The speed is multiplied by force once per frame. Force 1 keeps it constant, and
                // values above 1 speed it up: 2 with force 1.1 becomes 2.2, then 2.42.
                moveSped *= force;
                transform.localPosition = Vector3.MoveTowards(transform.localPosition, endPos, Time.deltaTime * moveSped);
                // Exact equality works because MoveTowards returns the target itself once the
                // remaining distance fits within one step. onFinish then runs once and the loop
                // exits after this frame's yield.
                if (transform.localPosition == endPos)
                {
                    move = false;
                    if (onFinish != null)
                    {
                        onFinish();
                    }

                }
                yield return null;
            }
           
        }
    }

}
