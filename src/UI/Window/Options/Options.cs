/*
 * Backs the options window. Initialize loads the music, sound, bot difficulty and full-screen
 * values from the current profile into the controls and records them as start values. Each control
 * change is pushed through the event holder at once, so the settings apply live. The close button
 * sends back the recorded start values, while OK keeps the current ones. A bot difficulty change
 * made during a loaded level triggers a yes/no prompt to reload the level. Game-state keys decide
 * whether the difficulty button is enabled and whether the one-time difficulty arrow is shown.
 */
using Assets.Scripts.System.Application;
using Assets.Scripts.System.Tools;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Window.Options
{
    public class Options : ObjectWindow
    {
        [SerializeField] private Slider m_musicSlider;
        [SerializeField] private Slider m_soundSlider;
        [SerializeField] private Slider m_vSSlider;
        [SerializeField] private GameObject m_vSSliderContainer;
        [SerializeField] private GameObject m_botDifficultyArrow;
        [SerializeField] private Toggle m_fullScreenToggle;
        [SerializeField] private Button m_difficultyButton;
        /// <summary>
        /// Initialize overwrites these start values, so the defaults matter only if close is
        /// pressed before Initialize runs.
        /// </summary>
        private float m_startMusicVolumeValue = 0.7f;
        private float m_startSoundVolumeValue = 0.7f;
        private float m_startVSDifficultyValue = 1;
        private bool m_startIsFullScreenValue = true;
        private bool m_botDifficultyChanged = false;

        public override void Initialize()
        {
            base.Initialize();
            m_difficultyButton.interactable = ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.FIRST_ENTER);
            m_musicSlider.value = ApplicationContainer.Instance.DataBaseHolder.Profiles.CurrentProfile.MusicVolume;
            m_soundSlider.value = ApplicationContainer.Instance.DataBaseHolder.Profiles.CurrentProfile.SoundVolume;
            m_vSSlider.value = ApplicationContainer.Instance.DataBaseHolder.Profiles.CurrentProfile.VSDifficulty;
            m_fullScreenToggle.isOn = ApplicationContainer.Instance.DataBaseHolder.Profiles.CurrentProfile.IsFullScreen;
            
            // The start values are captured after the controls are set, so close can send back
            // exactly what the window opened with.
            m_startMusicVolumeValue = m_musicSlider.value;
            m_startSoundVolumeValue = m_soundSlider.value;
            m_startVSDifficultyValue = m_vSSlider.value;
            m_startIsFullScreenValue = m_fullScreenToggle.isOn;

            // The bot difficulty slider is shown only when the current profile's Mode is 0.
            m_vSSliderContainer.SetActive((ApplicationContainer.Instance.DataBaseHolder.Profiles.CurrentProfile.Mode == 0));

            // The arrow appears once. It needs BOT_NEED_SHOW_ARROW set and BOT_ARROW_SHOWN unset,
            // and BOT_ARROW_SHOWN is written the first time it shows, so later openings hide it.
            if(ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.BOT_NEED_SHOW_ARROW)
                && !ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.BOT_ARROW_SHOWN))
            {
                ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(ApplicationContainer.Instance.GlobalConst.BOT_ARROW_SHOWN,1);
                m_botDifficultyArrow.SetActive(true);
            }
            else
            {
                m_botDifficultyArrow.SetActive(false);
            }
            // The flag is cleared last, so each opening starts with it false even if setting the
            // slider above raised a change.
            m_botDifficultyChanged = false;
        }

        public void OnOkButtonClick()
        {
            // The reload prompt appears only if the difficulty slider was moved and a level is
            // loaded. Answering yes reloads the level and closes all windows, while the no action
            // is null, so this window stays open.
            if (m_botDifficultyChanged && 
                ApplicationContainer.Instance.LevelController != null && 
                ApplicationContainer.Instance.LevelController.CurrentLevel != null)
            {
                ApplicationContainer.Instance.UIController.ShowYesNoDialog(I2.Loc.ScriptLocalization.common.Change_difficulty_message,
                    () =>
                    {
                        ApplicationContainer.Instance.EventHolder.OnReloadButtonClick();
                        ApplicationContainer.Instance.EventHolder.OnCloseAllWindows();
                    },
                    null);
            }
            else
            {
                ApplicationContainer.Instance.EventHolder.OnWindowClose(this);
            }
        }

        public void OnCloseButtonClick()
        {
            // Every value captured in Initialize is restored, which undoes the live changes made
            // through the sliders and the toggle.
            ApplicationContainer.Instance.EventHolder.OnSetMusicVolume(m_startMusicVolumeValue);
            ApplicationContainer.Instance.EventHolder.OnSetSoundVolume(m_startSoundVolumeValue);
            ApplicationContainer.Instance.EventHolder.OnSetFullScreen(m_startIsFullScreenValue);
            ApplicationContainer.Instance.EventHolder.OnSetVSDifficulty(m_startVSDifficultyValue);
            ApplicationContainer.Instance.EventHolder.OnWindowClose(this);
        }

        public void OnMusicVolumeChange()
        {
            ApplicationContainer.Instance.EventHolder.OnSetMusicVolume(m_musicSlider.value);
        }

        public void OnSoundVolumeChange()
        {
            ApplicationContainer.Instance.EventHolder.OnSetSoundVolume(m_soundSlider.value);
        }

        public void OnVSSliderChange()
        {
            m_botDifficultyChanged = true;
            ApplicationContainer.Instance.EventHolder.OnSetVSDifficulty(m_vSSlider.value);
        }

        public void OnFullScreenChange()
        {
            ApplicationContainer.Instance.EventHolder.OnSetFullScreen(m_fullScreenToggle.isOn);
        }

        public void OnChangeDifficulty()
        {
            ApplicationContainer.Instance.EventHolder.OnOKGameModeSelectClick();
        }
    }
}
