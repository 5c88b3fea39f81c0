/*
 * Shows a one-button message. Initialize stores the OK callback and sets the text. OnOkButtonClick
 * runs the callback if one is set and then asks the event holder to close the window. Close
 * destroys the window object rather than only hiding it.
 */
using Assets.Scripts.System.Application;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Window.MessageWindow
{
    public class MessageWindow : ObjectWindow
    {
        [SerializeField] private Text m_message;
        private Action m_onOk;

        public override void Initialize(string message, Action onOk)
        {
            m_onOk = onOk;
            base.Initialize(message, onOk);
            m_message.text = message;
        }

        public void OnOkButtonClick()
        {
            if (m_onOk != null)
            {
                m_onOk();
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
