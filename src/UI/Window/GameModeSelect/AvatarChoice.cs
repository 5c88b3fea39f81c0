/*
 * A window where the player picks one of two avatars. Clicking an avatar stores its index, shows
 * the OK button and swaps sprites so only the chosen one looks pressed. OK sends the index, marks
 * the application as playing, opens history screen 0 and closes the window.
 */
using Assets.Scripts.System.Application;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Window.GameModeSelect
{
    public class AvatarChoice : ObjectWindow
    {
        [SerializeField]
        private Button m_ok_btn;

        [Header("Male")]
        [SerializeField]
        private Image m_maleButton;
        [SerializeField]
        private Sprite m_idleMale;
        [SerializeField]
        private Sprite m_presedMale;

        [Header("Female")]
        [SerializeField]
        private Image m_femaleButton;
        [SerializeField]
        private Sprite m_idleFemale;
        [SerializeField]
        private Sprite m_presedFemale;

        /// <summary>
        /// Defaults to 0, which OnAvatarClick treats as the female avatar.
        /// </summary>
        private int m_avatarIndex = 0;

        public override void Initialize()
        {
            base.Initialize();
        }

        public void OnAvatarClick(int index)
        {
            m_avatarIndex = index;
            m_ok_btn.gameObject.SetActive(true);
            // Index 0 highlights the female button and 1 the male; any other index is still stored
            // but leaves the sprites unchanged.
            if (index == 0)
            {
                m_femaleButton.sprite = m_presedFemale;
                m_maleButton.sprite = m_idleMale;
            }
            else if (index == 1)
            {
                m_maleButton.sprite = m_presedMale;
                m_femaleButton.sprite = m_idleFemale;
            }
        }
        public void OnOkButtonClick()
        {
            ApplicationContainer.Instance.EventHolder.OnSetAvatarIndex(m_avatarIndex);
            ApplicationContainer.Instance.ApplicationController.IsPlaying = true;
            ApplicationContainer.Instance.EventHolder.OnShowHistoryScren(0);
            ApplicationContainer.Instance.EventHolder.OnWindowClose(this);
        }

        /// <summary>
        /// Plays the enter sound when the pointer moves over a button.
        /// </summary>
        public void OnMouseButtonEnter()
        {
            ApplicationContainer.Instance.AudioController.PlaySound("btn_enter_sound");
        }
    }
}
