/*
 * A window where the player spends stars to buy mirror fragments for one chapter. SetData works
 * out how many fragments the player can afford and caps the slider at that number and at the
 * chapter's limit. When nothing is affordable, it shows how many stars are missing. Moving the
 * slider updates the count and cost and turns the buy button on or off. Buying raises
 * OnMirrorFragment and closes the window once the star-fly animation finishes. On first use,
 * tutorial steps 15, 16 and 17 run in turn, each marked done by a game-state flag, and they lock
 * the slider and close button while they run.
 */
using Assets.Scripts.Core.Level.TutorialCore;
using Assets.Scripts.System.Application;
using Assets.Scripts.System.Tools;
using I2.Loc;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Window.BuyWindow
{
    public class BuyWindow : ObjectWindow
    {
        [SerializeField]
        private Slider m_progres;
        [SerializeField]
        private Button m_buyButton;
        [SerializeField]
        private Text m_textPartCount;
        [SerializeField]
        private Text m_curentStarCount;
        [SerializeField]
        private Text m_starCountPrice;
        [SerializeField]
        private Text m_tips;
        [SerializeField]
        private Button m_buttonClose;
        [SerializeField]
        private GameObject m_tutorialPanel;
        [SerializeField]
        private GameObject m_animFlayStarObj;
        [SerializeField]
        private AnimationEventHolder m_animStarFly;

        /// <summary>
        /// The number of whole fragments the current star count can pay for.
        /// </summary>
        private int m_fragmentForBuy = 0;
        private int m_chapterNumber = 0;
        private TutorialPanelUI m_panelTutorial;
        private global::System.Action m_onFinish;

        public override void Initialize()
        {
            base.Initialize();
        }

        public void SetData(int chapter, int maxChapterFragments, global::System.Action onFinish)
        {
            m_chapterNumber = chapter;
            m_textPartCount.text = "0";
            m_starCountPrice.text = "0";
            m_curentStarCount.text = ApplicationContainer.Instance.DataBaseHolder.LevelDataController.GetStarCount().ToString();
            m_onFinish = onFinish;
            m_progres.value = 0f;
            // Integer division rounds down: 25 stars at a price of 10 gives 2, and 7 stars gives
            // 0.
            m_fragmentForBuy = ApplicationContainer.Instance.DataBaseHolder.LevelDataController.GetStarCount()/ ApplicationContainer.Instance.DataBaseHolder.LevelDataController.GetPriceMirrorFragment();
            m_buyButton.interactable = false;
            if (m_fragmentForBuy == 0)
            {
                m_tips.gameObject.SetActive(true);
                // This branch runs only when stars are below the price; with a price of 10 and 7
                // stars it shows "You need 3 stars."
                m_tips.text = string.Format("You need {0} stars.", ApplicationContainer.Instance.DataBaseHolder.LevelDataController.GetPriceMirrorFragment() - ApplicationContainer.Instance.DataBaseHolder.LevelDataController.GetStarCount());
                m_progres.interactable = false;
            }
            else
            {
                m_progres.interactable = true;
                m_tips.gameObject.SetActive(false);
                // The slider maximum is the smaller of what is affordable and what the chapter
                // allows; 5 affordable with a chapter limit of 3 gives 3.
                m_progres.maxValue = m_fragmentForBuy > maxChapterFragments ? maxChapterFragments : m_fragmentForBuy;
            }
            // On the first visit, step 15 locks the slider and disables close. Its callback saves
            // the flag, unlocks the slider, closes the panel and moves on to step 16 through
            // ShowTutorial.
            if (!ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 15))
            {
                m_progres.interactable = false;
                var type = ShowTutorialWindow.BuyWindow;
                List<string> texts = new List<string>();
                texts.Add(LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}", 15), true, 0, true, false, null, null));

                InitTutorialPanel(type, texts, () =>
                {
                    ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 15, 1);
                    m_progres.interactable = true;
                    ClosePanelTutorial();
                    ShowTutorial();
                }, true, 6, true, false, 0);

                m_buttonClose.interactable = false;
            }
            else
            {
                m_buttonClose.interactable = true;
            }
        }
        public void OnBuyButtonClick()
        {
            // If step 17 is still pending, pressing buy completes it, raises OnCloseStep and
            // removes the tutorial panel.
            if (!ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 17))
            {
                ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 17, 1);
                ApplicationContainer.Instance.EventHolder.OnCloseStep();
                ClosePanelTutorial();
            }
            // The slider value is the number of fragments bought; it is cast to int for the event.
            ApplicationContainer.Instance.EventHolder.OnMirrorFragment(m_chapterNumber, (int)m_progres.value);
            // Both buttons are disabled so nothing else can be clicked while the animation plays.
            m_buttonClose.interactable = false;
            m_buyButton.interactable = false;
            // The animation prefab is created only when no instance is referenced; the finish
            // callback clears the reference again.
            if (m_animStarFly == null)
            {
                m_animStarFly = GameObject.Instantiate(m_animFlayStarObj, ApplicationContainer.Instance.UIController.WindowsTransform).GetComponent<AnimationEventHolder>();
            }
            // The star count is read again after the purchase event, then the caller's callback
            // runs, and the window closes last.
            m_animStarFly.OnFinish = () =>
            {
                m_animStarFly = null;
                m_curentStarCount.text = ApplicationContainer.Instance.DataBaseHolder.LevelDataController.GetStarCount().ToString();
                if (m_onFinish != null)
                    m_onFinish();
                ApplicationContainer.Instance.EventHolder.OnWindowClose(this);
            };
        }
        public void OnChangeProgres()
        {
            // The first slider move marks step 16 done and advances the tutorial to step 17.
            if (!ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 16))
            {
                ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 16, 1);
                ShowTutorial();
            }
            m_textPartCount.text = m_progres.value.ToString();
            // Cost is price times quantity; for example, 3 fragments at 10 stars each shows 30.
            m_starCountPrice.text = (ApplicationContainer.Instance.DataBaseHolder.LevelDataController.GetPriceMirrorFragment() * m_progres.value).ToString();
            // Buying is allowed only when at least one fragment is selected.
            if (m_progres.value > 0)
            {
                m_buyButton.interactable = true;
            }else
            {
                m_buyButton.interactable = false;
            }
        }
        public void OnCloseButtonClick()
        {
            ApplicationContainer.Instance.EventHolder.OnWindowClose(this);
        }

        /// <summary>
        /// An existing panel is reused; otherwise one is created under the windows transform. The
        /// panel is then initialized again with the new step's texts and callback.
        /// </summary>
        private void InitTutorialPanel(ShowTutorialWindow type, List<string> texts, global::System.Action onFinish, bool isHidPanel = false, int indexArrow = -1, bool needOkBtn = false, bool isDialog = false, int indexAvatar = -1)
        {
            if (m_panelTutorial == null)
            {
                m_panelTutorial = GameObject.Instantiate(m_tutorialPanel, ApplicationContainer.Instance.UIController.WindowsTransform).GetComponent<TutorialPanelUI>();
            }
            m_panelTutorial.Initialize(type, texts, onFinish, isHidPanel, indexArrow, needOkBtn, isDialog, indexAvatar);
        }

        private void ClosePanelTutorial()
        {
            if (m_panelTutorial != null)
            {
                m_panelTutorial.ClosePanel();
                // Clearing the reference makes the next InitTutorialPanel create a new panel.
                m_panelTutorial = null;
            }
        }

        /// <summary>
        /// Shows the first unfinished step, 16 and then 17, and does nothing once both are done.
        /// Each callback saves its flag and calls this method again, so the chain stops after step
        /// 17.
        /// </summary>
        private void ShowTutorial()
        {
            if (!ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 16))
            {
                var type = ShowTutorialWindow.BuyWindow;
                List<string> texts = new List<string>();
                texts.Add(LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}", 16), true, 0, true, false, null, null));

                InitTutorialPanel(type, texts, () =>
                {
                    ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 16, 1);
                    ClosePanelTutorial();
                    ShowTutorial();
                }, true, 7, false, false, 0);
            }
            else if (!ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 17))
            {
                var type = ShowTutorialWindow.BuyWindow;
                List<string> texts = new List<string>();
                texts.Add(LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}", 17), true, 0, true, false, null, null));

                InitTutorialPanel(type, texts, () =>
                {
                    ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 17, 1);
                    ClosePanelTutorial();
                    ShowTutorial();
                }, true, 8, false, false, 1);
            }
        }
    }
}
