using System;
using System.Collections;
using Assets.Scripts.System.Application;
using UnityEngine;

namespace Assets.Scripts.UI.Panel.LoadingScreen
{
    /// <summary>
    /// Covers the screen while a level builds, then closes itself and calls back whoever waits
    /// for the loading to end.
    /// </summary>
    public class LoadingScreen : ObjectPanel
    {
        [SerializeField]
        private float m_showTime = 1f;

        private Action m_onLoaded;

        public void SetData(Action invock)
        {
            m_onLoaded = invock;
            StopAllCoroutines();
            StartCoroutine(Loading());
        }

        /// <summary>
        /// onFinish runs once the loading screen has closed.
        /// </summary>
        public void OnLoadingStart(Action onFinish)
        {
            m_onLoaded += onFinish;
        }

        private IEnumerator Loading()
        {
            yield return new WaitForSeconds(m_showTime);
            ApplicationContainer.Instance.EventHolder.OnClosePanel(this);
            Action onLoaded = m_onLoaded;
            m_onLoaded = null;
            if (onLoaded != null)
            {
                onLoaded();
            }
        }
    }
}
