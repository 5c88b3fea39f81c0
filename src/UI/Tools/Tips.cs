/*
 * Shows a tip with a message and an avatar chosen by progress type. It then counts down about
 * three seconds frame by frame, invokes the finish callback and destroys itself.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.System.Application;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Tools
{
    public class Tips : MonoBehaviour
    {
        [SerializeField]
        private Image m_avatar;
        
        [SerializeField]
        private Text m_message;

        [SerializeField]
        private List<Sprite> m_avatarTextures;

        private float m_time = 3.0f;

        public void Initialize(string message, Action onFinish)
        {
            // CurrentProgresType is used as a list index, so m_avatarTextures needs an entry for
            // every progress type value.
            m_avatar.sprite = m_avatarTextures[(int)ApplicationContainer.Instance.DataBaseHolder.LevelDataController.CurrentProgresType];
            m_message.text = message;
            SetTimer(onFinish);
        }

        private void SetTimer(Action onFinish)
        {
            StartCoroutine(Timetik(onFinish));
        }

        private IEnumerator Timetik(Action onfinish)
        {
            var isStart = true;
            while (isStart)
            {
                // The countdown subtracts scaled frame time, so it stops while Time.timeScale is
                // 0. The callback runs before Destroy, and the loop ends on that same frame.
                m_time += -1f*Time.deltaTime;

                if (m_time <= 0)
                {
                    isStart = false;
                    onfinish?.Invoke();
                    Destroy(gameObject);
                }

                yield return null;
            }
        }
    }
}
