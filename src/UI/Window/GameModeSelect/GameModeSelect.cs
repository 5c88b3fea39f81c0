/*
 * Controls a mode selection window with two mode buttons, both hidden when it is initialized. Each
 * back-click handler shows one button and hides the other. Pointer entry plays a sound.
 */
using Assets.Scripts.System.Application;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Window.GameModeSelect
{
    class GameModeSelect : ObjectWindow
    {
        [SerializeField]
        Button m_HO_Mode;
        [SerializeField]
        Button m_M3_Mode;

        private byte m_isGameMode;

        public override void Initialize()
        {
            base.Initialize();
            InitObject();
        }

        /// <summary>
        /// Shows the hidden-object button and hides the match-3 one; OnM3BackClick does the
        /// reverse.
        /// </summary>
        public void OnHOBackClick()
        {
            m_HO_Mode.gameObject.SetActive(true);
            m_M3_Mode.gameObject.SetActive(false);
        }

        public void OnM3BackClick()
        {
            m_M3_Mode.gameObject.SetActive(true);
            m_HO_Mode.gameObject.SetActive(false);
        }

        private void InitObject()
        {
            m_HO_Mode.gameObject.SetActive(false);
            m_M3_Mode.gameObject.SetActive(false);
        }

        public void OnMouseButtonEnter()
        {
            Singleton<ApplicationContainer>.Instance.AudioController.PlaySound("btn_enter_sound");
        }
			
    }
}
