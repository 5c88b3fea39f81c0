/*
 * Moves this object's local position toward an end point at a fixed speed, over and over.
 * Initialize stores the start point, end point and speed, then starts the first pass. Each time
 * the end point is reached, the object jumps back to the start and a new coroutine begins another
 * pass.
 */
using System.Collections;
using UnityEngine;

namespace Assets.Scripts.Core.Level.HO
{
    public class LevelHOPanel : MonoBehaviour
    {
        private float m_speed;
        private Coroutine m_coroutineMove;
        private Vector3 m_startPos = Vector3.zero;
        private Vector3 m_endPos = Vector3.zero;

        public void Initialize(Vector3 startPos, Vector3 endPos, float speed)
        {
            m_startPos = startPos;
            m_endPos = endPos;
            m_speed = speed;
            MoveTo(m_endPos, m_speed);
        }

        private void MoveTo(Vector3 endPos, float moveSped = 2f, float force = 1f)
        {
            m_coroutineMove = StartCoroutine(Move(endPos, moveSped, force));
        }

        private IEnumerator Move(Vector3 endPos, float moveSped, float force)
        {
            // Waits one frame first, so the first step happens on the frame after Initialize.
            yield return null;
            bool move = true;
            while (move)
            {
                // Both Initialize and the restart pass no force. The default force of 1 therefore
                // keeps the speed constant on every frame.
                moveSped *= force;
                transform.localPosition = Vector3.MoveTowards(transform.localPosition, endPos, Time.deltaTime * moveSped);

                if (transform.localPosition == endPos)
                {
                    move = false;
                    // Stops this coroutine and starts a fresh one after the reset. The move flag
                    // also ends the loop, so at most one pass runs at a time.
                    StopCoroutine(m_coroutineMove);
                    transform.localPosition = m_startPos;
                    MoveTo(m_endPos, m_speed);
                }
                yield return null;
            }
        }
    }
}
