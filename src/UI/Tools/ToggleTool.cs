/*
 * One entry in a profile list, built on a Toggle that shares a ToggleGroup with the other entries.
 * Initialize leaves the entry blank and disabled, and SetNames fills it with a profile name,
 * switching it on when that name is the current profile. OnChangeToggle recolours the text and
 * background and raises OnSelectProfile when the entry turns on. RefreshState blanks the entry
 * again.
 */
using Assets.Scripts.System.Application;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Tools
{
    public class ToggleTool : MonoBehaviour
    {
        [SerializeField]
        private Toggle m_toggle;
        
        [SerializeField]
        private Text m_text;

        [SerializeField]
        private Image m_back;

        [SerializeField]
        private Color m_colorOn = Color.white;
        [SerializeField]
        private Color m_colorOff = Color.white;

        /// <summary>
        /// Returns an empty string for an unused slot, because Initialize and RefreshState clear
        /// the text.
        /// </summary>
        public string NamePlayer
        {
            get { return m_text.text; }
        }
      

        public void Initialize(ToggleGroup group)
        {
           m_toggle.interactable = false;
           m_text.text = string.Empty;
           m_toggle.group = group;
           m_back.gameObject.SetActive(false);
        }

        public void SetNames(string profileName)
        {
            m_back.gameObject.SetActive(true);
            // Color components are floats from 0 to 1, so alpha 0 hides the background, and the
            // 255 used for a selected entry renders fully opaque.
            m_back.color = new Color(m_back.color.r, m_back.color.g, m_back.color.b, 0);
            m_text.text = profileName;
            m_toggle.interactable = true;
            if (profileName == ApplicationContainer.Instance.DataBaseHolder.Profiles.CurrentProfileNmae)
            {
                m_toggle.isOn = true;
                m_back.color = new Color(m_back.color.r, m_back.color.g, m_back.color.b, 255);
            }
              
        }

        public void OnChangeToggle()
        {
            m_back.gameObject.SetActive(true);
            // Only the on branch raises OnSelectProfile, passing the label text as the profile
            // name.
            if (m_toggle.isOn)
            {
                m_text.color = m_colorOn;
                m_back.color = new Color(m_back.color.r, m_back.color.g, m_back.color.b, 255);
                ApplicationContainer.Instance.EventHolder.OnSelectProfile(m_text.text);

            }
            else
            {
                m_text.color = m_colorOff;
                m_back.color = new Color(m_back.color.r, m_back.color.g, m_back.color.b, 0);
            }
        }

        public void RefreshState()
        {
            m_toggle.isOn = false;
            m_text.text = string.Empty;
            m_back.gameObject.SetActive(false);
        }
    }
}
