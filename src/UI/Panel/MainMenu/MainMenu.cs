using Assets.Scripts.System.Application;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Panel.MainMenu
{
    /// <summary>
    /// Main menu. A profile that has not played yet gets the first Play button (difficulty, avatar
    /// and story first); otherwise Play opens the star-building screen at its current location.
    /// </summary>
    public class MainMenu : ObjectPanel
    {
        [SerializeField]
        private Button m_playButton;

        [SerializeField]
        private Button m_firstPlayButton;

        [SerializeField]
        private Text m_profileName;

        public override void Initialize()
        {
            base.Initialize();
            ApplicationContainer.Instance.EventHolder.OnSetNewProfileNameEvent += SetProfileName;
        }

        public override void Show()
        {
            base.Show();
            SetProfileName(ApplicationContainer.Instance.DataBaseHolder.Profiles.CurrentProfileNmae);
        }

        public void OnPlayButtonClick()
        {
            ApplicationContainer.Instance.EventHolder.OnPlayButtonClick();
            ApplicationContainer.Instance.EventHolder.OnStarBuildingOpen();
        }

        public void OnFirstPlayButtonClick()
        {
            ApplicationContainer.Instance.EventHolder.OnPlayButtonClickFirst();
        }

        public void OnProfilesButtonClick()
        {
            ApplicationContainer.Instance.EventHolder.OnProfileButtonClick();
        }

        public void OnOptionsButtonClick()
        {
            ApplicationContainer.Instance.EventHolder.OnSettingButtonClick();
        }

        public void OnCreditsButtonClick()
        {
            ApplicationContainer.Instance.EventHolder.OnCreditsButtonClick();
        }

        public void OnExitButtonClick()
        {
            ApplicationContainer.Instance.EventHolder.OnExitButtonClick();
        }

        /// <summary>
        /// Shows the profile's name and the Play button that fits it.
        /// </summary>
        private void SetProfileName(string profileName)
        {
            m_profileName.text = profileName;
            bool hasPlayed = ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.FIRST_ENTER);
            m_playButton.gameObject.SetActive(hasPlayed);
            m_firstPlayButton.gameObject.SetActive(!hasPlayed);
        }
    }
}
