/*
 * Displays a timed message frame. Initialize stores the hold time and text, then a coroutine
 * animates the frame in, holds it, calls the finish callback and removes the frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Core.Level;
using Assets.Scripts.System.Application;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Tools
{
    public class MatchThreeMessageFrame : MonoBehaviour
    {
        [SerializeField]
        private Image m_avatar;
        
        [SerializeField]
        private Text m_message;

        private float m_time;

        public void Initialize(string message, Action onFinish, float lifeTime)
        {
            m_time = lifeTime;
            m_message.text = message;
            StartCoroutine(ShowMessageFrame(onFinish));
            
        }

        /// <summary>
        /// Runs for about lifeTime + 1.6 seconds: a 0.5 wait, ScaleTo(0.7, 0.5), the lifeTime hold,
        /// a scale to zero, and a 0.6 wait, which is longer than the 0.5 passed to the scale-out.
        /// For a lifeTime of 2 this comes to 3.6 seconds. tempFrame sits on this GameObject, so
        /// destroying its gameObject removes the whole frame.
        /// </summary>
        private IEnumerator ShowMessageFrame(Action onFinish)
        {
            yield return new WaitForSeconds(0.5f);
            ApplicationContainer.Instance.AudioController.PlaySound("m3/level_finish_1");
            LevelItem tempFrame = gameObject.AddComponent<LevelItem>();
            tempFrame.ScaleTo(new Vector2(0.7f, 0.7f), 0.5f);
            yield return new WaitForSeconds(m_time);
            tempFrame.ScaleTo(Vector2.zero, 0.5f);
            yield return new WaitForSeconds(0.6f);
            if (onFinish != null)
                onFinish();
            Destroy(tempFrame.gameObject);
        }
    }
}
