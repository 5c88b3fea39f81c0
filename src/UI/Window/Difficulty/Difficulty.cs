/*
 * Lets the player choose among timeless, timed and hard play and applies the choice to the current
 * profile. Initialize sets labels for either the hidden-object progress type or the other type,
 * and it turns on the toggle that matches the profile's Mode. TimedChecked keeps m_isMod in step
 * with the toggles. OnOkButtonClick closes at once when nothing changed after the first entry.
 * When a level is loaded and the mode changed, it asks for confirmation, then sets the mode and
 * reloads. Otherwise it applies any change and, on the very first entry, opens the avatar choice
 * window.
 */
using Assets.Scripts.DataTools;
using Assets.Scripts.System.Application;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Window.Difficulty
{
    public class Difficulty : ObjectWindow
    {
        [SerializeField]
        private Toggle m_Timed;
        [SerializeField]
        private Toggle m_Timeless;
        [SerializeField]
        private Toggle m_hard;
        [SerializeField]
        Text m_lableEase;
        [SerializeField]
        Text m_discriptionEase;
        [SerializeField]
        Text m_lableHard;
        [SerializeField]
        Text m_discriptionHard;
        /// <summary>
        /// Profile.Mode values: 0 has no time limit, 1 the level time, 2 a shortened time.
        /// </summary>
        private enum GameMode : byte { Timeless, Timed, Hard }
        /// <summary>
        /// Timed is only the starting value; Initialize replaces it with the profile's stored mode.
        /// </summary>
        private byte m_isMod = (byte)GameMode.Timed;

        public override void Initialize()
        {
            if(Singleton<ApplicationContainer>.Instance.DataBaseHolder.LevelDataController.CurrentProgresType == ProgresType.HiddenObject)
            {
                m_lableEase.text = ScriptLocalization.Difficulty.Difficulty_Easy;
                m_discriptionEase.text = ScriptLocalization.Difficulty.Difficulty_easyl_description;

                m_lableHard.text = ScriptLocalization.Difficulty.Difficulty_normal;
                m_discriptionHard.text = ScriptLocalization.Difficulty.Difficulty_normal_description;
            }
            else
            {
                m_lableEase.text = ScriptLocalization.Difficulty.Difficulty_M3_Easy;
                m_discriptionEase.text = ScriptLocalization.Difficulty.Difficulty_M3_easyl_description;

                m_lableHard.text = ScriptLocalization.Difficulty.Difficulty_M3_normal;
                m_discriptionHard.text = ScriptLocalization.Difficulty.Difficulty_M3_normal_description;
            }
            
            m_isMod = Singleton<ApplicationContainer>.Instance.DataBaseHolder.Profiles.CurrentProfile.Mode;
            // A stored mode outside 0–2 matches no case, so the toggles keep their previous state.
            switch(m_isMod)
            {
                case (byte)GameMode.Timeless:
                m_Timed.isOn = false;
                m_hard.isOn = false;
                m_Timeless.isOn = true;
                break;
                case (byte)GameMode.Timed:
                m_Timed.isOn = true;
                m_hard.isOn = false;
                m_Timeless.isOn = false;
                break;
                case (byte)GameMode.Hard:
                m_Timed.isOn = false;
                m_hard.isOn = true;
                m_Timeless.isOn = false;
                break;
            }
            // The base initialization runs after labels and toggles are set, unlike the other
            // windows that call it first.
            base.Initialize();
        }

        public void OnOkButtonClick()
        {
            // Only once FIRST_ENTER exists can an unchanged choice close straight away; on the
            // first entry the method falls through to the avatar window even with no change.
            if(Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.FIRST_ENTER) && Singleton<ApplicationContainer>.Instance.DataBaseHolder.Profiles.CurrentProfile.Mode == m_isMod)
            {
                Singleton<ApplicationContainer>.Instance.EventHolder.OnWindowClose(this);
                return;
            }
            // A changed mode while a level is loaded needs confirmation, because applying it
            // reloads the level and closes all windows. Declining closes only this window and
            // leaves the profile's mode as it was.
            if(Singleton<ApplicationContainer>.Instance.LevelController != null && Singleton<ApplicationContainer>.Instance.LevelController.CurrentLevel!= null && Singleton<ApplicationContainer>.Instance.DataBaseHolder.Profiles.CurrentProfile.Mode!=m_isMod)
            {
                Singleton<ApplicationContainer>.Instance.UIController.ShowYesNoDialog(ScriptLocalization.common.Change_difficulty_message,delegate 
                {
                    Singleton<ApplicationContainer>.Instance.EventHolder.OnSetMode(m_isMod);
                    Singleton<ApplicationContainer>.Instance.EventHolder.OnReloadButtonClick();
                    Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseAllWindows();
                },delegate
                {
                    Singleton<ApplicationContainer>.Instance.EventHolder.OnWindowClose(this);
                });
                return;
            }
            // Reached when no level is loaded or the mode is unchanged; OnSetMode is raised only
            // for an actual change.
            if(Singleton<ApplicationContainer>.Instance.DataBaseHolder.Profiles.CurrentProfile.Mode != m_isMod)
            {
                Singleton<ApplicationContainer>.Instance.EventHolder.OnSetMode(m_isMod);
            }
            if(!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.FIRST_ENTER))
            {
                Singleton<ApplicationContainer>.Instance.EventHolder.OnShowChoiceAvatarWindow();
            }
            Singleton<ApplicationContainer>.Instance.EventHolder.OnWindowClose(this);
        }

        public void OnCloseButtonClick()
        {
            Singleton<ApplicationContainer>.Instance.EventHolder.OnWindowClose(this);
        }

        public void TimedChecked()
        {
            // Timed wins over Hard, and Timeless is the fallback, e.g. with only m_Timeless on,
            // m_isMod becomes 0.
            m_isMod = (byte)(m_Timed.isOn ? GameMode.Timed : m_hard.isOn ? GameMode.Hard : GameMode.Timeless);
        }
    }
}
