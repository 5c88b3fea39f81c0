/*
 * Shows a congratulation popup for collected puzzles, with a one-time tutorial step 17 attached.
 * Initialize shows the tutorial when the game-state key for step 17 is missing, creating a
 * tutorial panel under the shared windows transform. The panel's finish callback and the OK button
 * both record the step and close the panel. Show scales the window up from near zero over 0.4
 * seconds, plays the puzzle sound and keeps the tutorial panel above the window. SetData picks
 * singular or plural text by count.
 */
using I2.Loc;
using System;
using System.Collections.Generic;
using Assets.Scripts.Core.Level.TutorialCore;
using Assets.Scripts.DataTools;
using Assets.Scripts.System.Application;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Window.PuzzleWindow
{
    public class PuzzleWindow : ObjectWindow
    {
        [SerializeField] private Text m_congratulationText;
        [SerializeField] private GameObject m_tutorialPanel;
        private TutorialPanelUI m_panelTutorial;

        public override void Initialize()
        {
            base.Initialize();
            ShowTutorial();
        }

        public void SetData(int puzzles)
        {
            // Any count above 1 uses the plural label, while 1, 0 or a negative count uses the
            // singular one. The count is then formatted into the translated text.
            var textLabel = puzzles > 1 ? "common/puzzles_many" : "common/puzzles_one";
            m_congratulationText.text = string.Format(I2.Loc.LocalizationManager.GetTranslation(textLabel), puzzles);
        }

        public void OnOkButtonClick()
        {
            // If step 17 was not finished through the panel, OK marks it done, raises the
            // close-step and SB tutorial events and removes the panel. The window closes either
            // way.
            if(!ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 17))
            {
                ApplicationContainer.Instance.EventHolder.OnCloseStep();
                ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 17, 1);
                ApplicationContainer.Instance.EventHolder.OnShowSBTutorial();
                ClosePanelTutorial();
            }
                ApplicationContainer.Instance.EventHolder.OnWindowClose(this);
        }

        private void ShowTutorial()
        {
            if(!ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 17))
            {
                Debug.Log("show 17");
                // The tutorial data carries no highlighted objects or indexes. Only the step 17
                // text, a Z of 200, the step number and the arrow flag are set.
                GameObject[] objects = null;
                TutorialData data = new TutorialData
                {
                    objects = objects,
                    Indexes = null,
                    Texts = new List<string> { LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}", 17)) },
                    Z = 200,
                    Step = 17,
                    IsArrow = true
                };
                ApplicationContainer.Instance.EventHolder.OnShowTutorial(data);
                InitTutorialPanel(ShowTutorialWindow.Bottom, data.Texts, () => 
                {
                    ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 17, 1);
                    ApplicationContainer.Instance.EventHolder.OnCloseStep();
                    ClosePanelTutorial();
                }, true);
            }
        }

        private void InitTutorialPanel(ShowTutorialWindow type , List<string> texts, Action onFinish, 
            bool isHidPanel = false, int indexArrow = -1, bool needOkBtn = false, bool isDialog = false, int indexAvatar = -1)
        {
            // The panel is created once and reused, and ClosePanelTutorial clears the reference so
            // the next call creates a new one.
            if (m_panelTutorial == null)
            {
                m_panelTutorial = Instantiate(m_tutorialPanel, ApplicationContainer.Instance.UIController.WindowsTransform).GetComponent<TutorialPanelUI>();
            }
            m_panelTutorial.Initialize(type, texts, onFinish, isHidPanel, indexArrow, needOkBtn, isDialog, indexAvatar);
        }

        private void ClosePanelTutorial()
        {
            if (m_panelTutorial != null)
            {
                m_panelTutorial.ClosePanel();
                Destroy(m_panelTutorial);
                m_panelTutorial = null;
            }
        }

        public override void Show ()
		{
			base.Show ();
            // base.Show has already moved the window last, so moving the panel afterwards keeps
            // the panel ordered after the window.
            if(m_panelTutorial != null)
            {
                m_panelTutorial.transform.SetAsLastSibling();
            }
            // The window starts at 0.01 on each axis. ScaleTo then grows x and y to 1, while z
            // stays at 0.01.
            transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
            ScaleTo(Vector3.one, 0.4f);
            ApplicationContainer.Instance.AudioController.PlaySound("puzzle/puzzle_get");
		}
    }
}
