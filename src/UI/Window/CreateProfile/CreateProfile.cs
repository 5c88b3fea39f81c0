/*
 * Collects a name for a new profile. OK is enabled only while the input is non-empty, and Cancel
 * is disabled when no profiles exist yet, so a first profile must be created. OK closes the window
 * only when OnAddNewProfile reports success. Show focuses the input field and, after a short
 * timer, shrinks the caret's height.
 */
using Assets.Scripts.System.Application;
using Assets.Scripts.System.Tools;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Window.CreateProfile
{
    public class CreateProfile : ObjectWindow
    {
        [SerializeField]
        private InputField m_inputField;
        [SerializeField]
        private Button m_buttonOk;
        [SerializeField]
        private Button m_buttonCancle;

        public override void Initialize()
        {
            base.Initialize();
            InitObject();
        }

        public void OnChangeText()
        {
            // Only a truly empty string disables OK; a name of spaces still enables it.
            if(m_inputField.text == string.Empty)
            {
                m_buttonOk.interactable = false;
            }
            else
            {
                m_buttonOk.interactable = true;
            }
        }

        public void OnButtonOkClick()
        {
            // If adding the profile fails, the window stays open with the entered text.
            if(Singleton<ApplicationContainer>.Instance.EventHolder.OnAddNewProfile(m_inputField.text))
            {
                Singleton<ApplicationContainer>.Instance.EventHolder.OnWindowClose(this);
            }
        }

        public void OnButtonCancleClick()
        {
            Singleton<ApplicationContainer>.Instance.EventHolder.OnWindowClose(this);
        }

        private void InitObject()
        {
            m_inputField.text = string.Empty;
            m_buttonOk.interactable = false;
            if(Singleton<ApplicationContainer>.Instance.DataBaseHolder.Profiles.ProfilesNames.Count==0)
            {
                m_buttonCancle.interactable = false;
            }
            else
            {
                m_buttonCancle.interactable = true;
            }
        }

        public override void Show()
        {
            base.Show();
            m_inputField.ActivateInputField();
            Timer timer = AddTimer();
            // After 0.1 s the caret child is looked up by name and its height is halved; if no
            // such child exists, nothing changes.
            timer.Init(0.1f,delegate 
            {
                Transform placeholder = m_inputField.transform.Find("InputField Input Caret");
                if(placeholder != null)
                {
                    placeholder.localScale = new Vector3(1,0.5f,1);
                }
            });
        }
    }
}
