/*
 * A settings window that lets the player tune a level's bot speed and wait coefficients with two
 * sliders. Each slider change is written straight into the LevelModel given to Initialize, so
 * Initialize must run before any slider callback fires. OK closes the window and then runs the
 * finish callback. The options button stores a flag and then raises the settings event.
 */
using Assets.Scripts.System.Application;
using Assets.Scripts.System.DataBase.Models.Level;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Window.BotDifficulty
{
    public class BotDifficulty : ObjectWindow
    {
        [SerializeField]
        private Slider m_speedSlider;
        [SerializeField]
        private Slider m_troubleSlider;

        private LevelModel m_currentLevelModel;
        private global::System.Action m_onFinish;

        public void Initialize(LevelModel levelModel, global::System.Action onFinish)
        {
            base.Initialize();
            m_currentLevelModel = levelModel;
            // The sliders start from the model's current coefficients, so reopening the window
            // shows the values saved last time.
            m_speedSlider.value = m_currentLevelModel.BotSpeedCoef;
            m_troubleSlider.value = m_currentLevelModel.BotWaitCoef;
            m_onFinish = onFinish;
        }

        public void OnOkButtonClick()
        {
            ApplicationContainer.Instance.EventHolder.OnWindowClose(this);
            if (m_onFinish != null)
                m_onFinish();
        }

        public void OnSpeedChange()
        {
            m_currentLevelModel.BotSpeedCoef = m_speedSlider.value;
        }

        public void OnTroubleChange()
        {
            m_currentLevelModel.BotWaitCoef = m_troubleSlider.value;
        }

        public void OnGoToOptionsClick()
        {
            // The BOT_NEED_SHOW_ARROW flag is saved as 1 before the settings event is raised.
            ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(ApplicationContainer.Instance.GlobalConst.BOT_NEED_SHOW_ARROW, 1);
            ApplicationContainer.Instance.EventHolder.OnSettingButtonClick();
        }
    }
}
