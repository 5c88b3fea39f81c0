/*
 * Holds a two-button confirmation. Initialize sets the message and stores both callbacks. Each
 * button runs its callback when it is not null and then requests a close through the event holder.
 * Close destroys the dialog object instead of only hiding it.
 */
using System;
using Assets.Scripts.System.Application;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Window.YesNoDialog
{
    public class YesNoDialog : ObjectWindow
    {
        [SerializeField] private Text m_textMessage;
        private Action m_onYes;
        private Action m_onNo;

        public override void Initialize(string message, Action onYes, Action onNo)
        {
            m_textMessage.text = message;
            m_onYes = onYes;
            m_onNo = onNo;
            base.Initialize();
        }

        public void OnYesButtonClick()
        {
            if (m_onYes != null)
            {
                m_onYes();
            }

            ApplicationContainer.Instance.EventHolder.OnWindowClose(this);
        }

        public void OnNoButtanClick()
        {
            if (m_onNo != null)
            {
                m_onNo();
            }

            ApplicationContainer.Instance.EventHolder.OnWindowClose(this);
        }

        public override void Close()
        {
            base.Close();
            Destroy(gameObject);
        }
    }
}
