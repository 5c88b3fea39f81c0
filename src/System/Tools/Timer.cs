using System;
using UnityEngine;

namespace Assets.Scripts.System.Tools
{
    /// <summary>
    /// Game-time timer component. Init(time, onFinish) counts down from time and calls onFinish at
    /// zero; Init() counts up with no end. CurrentTime goes to OnChangeTimEvent every frame it runs.
    /// </summary>
    public class Timer : MonoBehaviour
    {
        public Action<float> OnChangeTimEvent;

        private float m_currentTime;
        private bool m_isCountDown;
        private bool m_isRunning;
        private Action m_onFinish;

        public float CurrentTime
        {
            get { return m_currentTime; }
        }

        public void Init(float time, Action onFinish)
        {
            m_currentTime = time;
            m_onFinish = onFinish;
            m_isCountDown = true;
            m_isRunning = true;
        }

        public void Init()
        {
            m_currentTime = 0f;
            m_onFinish = null;
            m_isCountDown = false;
            m_isRunning = true;
        }

        public void Stop()
        {
            m_isRunning = false;
        }

        public void Resume()
        {
            m_isRunning = true;
        }

        private void Update()
        {
            if (!m_isRunning)
            {
                return;
            }

            if (m_isCountDown)
            {
                m_currentTime = Mathf.Max(m_currentTime - Time.deltaTime, 0f);
            }
            else
            {
                m_currentTime += Time.deltaTime;
            }

            if (OnChangeTimEvent != null)
            {
                OnChangeTimEvent(m_currentTime);
            }

            if (m_isCountDown && m_currentTime <= 0f)
            {
                // Cleared first, so a later Resume does not finish again and onFinish may Init anew.
                Action onFinish = m_onFinish;
                m_onFinish = null;
                m_isRunning = false;
                if (onFinish != null)
                {
                    onFinish();
                }
            }
        }
    }
}
