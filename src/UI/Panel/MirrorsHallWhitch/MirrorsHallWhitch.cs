/*
 * Drives the mirror-hall panel: it shows the star total, works out how many mirror fragments those
 * stars can buy, initialises every chapter in the list and runs two tutorial steps over the
 * chapters. Initialize subscribes four EventHolder handlers and Close removes the same four, so
 * the two calls must stay paired. Refresh events update the star text and, while step 18 is
 * unmarked, schedule ShowTutorialStep. The tutorial popup is created on first use and dropped when
 * a step finishes, which also re-enables the menu button.
 */
using System.Collections.Generic;
using Assets.Scripts.Core.Level;
using Assets.Scripts.Core.Level.TutorialCore;
using Assets.Scripts.Core.Map;
using Assets.Scripts.System.Application;
using Assets.Scripts.System.Tools;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Panel.MirrorsHallWhitch
{
    public class MirrorsHallWhitch : ObjectPanel
    {
        [SerializeField]
        private Image m_background_whitch;
        
        [SerializeField]
        private Image m_background_frog;

        [SerializeField]
        private GameObject m_tutorialPanel;

        [SerializeField]
        private GameObject m_controlFrames;

        [SerializeField]
        private List<Chapter> m_listChapters;
        
        [SerializeField]
        private Button m_menuButton;

        [SerializeField]
        private Text m_starCountText;

        private TutorialPanelUI m_panelTutorial;

        private ProgresType m_currentType = ProgresType.None;

        private int m_currentChapter;

        private int m_fragmentForBuy;

        private bool m_isShowTips;

        private Timer m_timer;

        public override void Initialize()
        {
            base.Initialize();
            m_starCountText.text = ApplicationContainer.Instance.DataBaseHolder.LevelDataController.GetStarCount().ToString();
            m_currentChapter = ApplicationContainer.Instance.DataBaseHolder.LevelDataController.GetCurrentChapter();
            // Close and ReloadMirorHall undo each of these four subscriptions. Calling Initialize
            // a second time without one of them would run every handler twice per event.
            ApplicationContainer.Instance.EventHolder.OnRfreshMirrorFragmentEvent += RefreshUI;
            ApplicationContainer.Instance.EventHolder.OnCloseStepTutorial += ClosePanelTutorial;
            ApplicationContainer.Instance.EventHolder.OnNetClickEvent += ShowTips;
            ApplicationContainer.Instance.EventHolder.OnExitToMapEvent += ExitMap;
            // InitData runs after the chapters are initialised because a tutorial step it opens
            // moves a chapter's transform to the top.
            InitChapters();
            InitData();                                                
        }
        

        public void OnButtonClose()
        {
            ApplicationContainer.Instance.EventHolder.OnClosePanel(this);
        }

        public void OnBuyButtonClick()
        {
            // Zero fragments means the stars fall short of one fragment's price, so the buy window
            // is not opened.
            if (m_fragmentForBuy > 0)
            {
                // The buy window spends the stars; its finish recomputes the affordable count.
                ApplicationContainer.Instance.EventHolder.OnShowBuyWindow(m_currentChapter, m_fragmentForBuy, InitData);
            }
        }

        public override void Close()
        {
            ApplicationContainer.Instance.EventHolder.OnRfreshMirrorFragmentEvent -= RefreshUI;
            ApplicationContainer.Instance.EventHolder.OnCloseStepTutorial -= ClosePanelTutorial;
            ApplicationContainer.Instance.EventHolder.OnNetClickEvent -= ShowTips;
            ApplicationContainer.Instance.EventHolder.OnExitToMapEvent -= ExitMap;
            base.Close();
        }

        private void InitData()
        {
            // A star count of zero or below skips the division and leaves nothing to buy.
            if (ApplicationContainer.Instance.DataBaseHolder.LevelDataController.GetStarCount() > 0)
            {
                // Integer division truncates: 25 stars at a price of 10 give 2 fragments, and 9
                // stars give 0. The price must be nonzero, because integer division by zero
                // throws.
                m_fragmentForBuy = ApplicationContainer.Instance.DataBaseHolder.LevelDataController.GetStarCount() /
                                   ApplicationContainer.Instance.DataBaseHolder.LevelDataController
                                       .GetPriceMirrorFragment();
            }
            else
            {
                m_fragmentForBuy = 0;   
            }

            // Tutorial steps are offered only once the GameState key for TUTORIAL_STEP_NUMBER + 1
            // is set; until then the panel opens without a tutorial.
            if (ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(
                ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 1))
            {
                ShowTutorialStep();
            }
        }

        private void InitChapters()
        {
            for (int i = 0; i < m_listChapters.Count; i++)
            {
                m_listChapters[i].Initialize();
            }
        }

        /// <summary>
        /// While a popup is open it is reused, so a new step replaces its content in place. A new
        /// popup is instantiated under m_controlFrames only after ClosePanelTutorial has cleared
        /// the reference.
        /// </summary>
        private void InitTutorialPanel(ShowTutorialWindow type, List<string> texts, global::System.Action onFinish,
            bool isHidPanel = false, int indexArrow = -1, bool needOkBtn = false, bool isDialog = false,
            int indexAvatar = -1)
        {
            if (m_panelTutorial == null)
            {
                m_panelTutorial = Instantiate(m_tutorialPanel, m_controlFrames.transform).GetComponent<TutorialPanelUI>();
            }

            m_panelTutorial.Initialize(type, texts, onFinish, isHidPanel, indexArrow, needOkBtn, isDialog, indexAvatar);
        }

        private void ClosePanelTutorial()
        {
            // ShowTutorialStep disables the menu button while a step is shown, and it is
            // re-enabled here. Clearing the reference makes the next InitTutorialPanel create a
            // fresh popup.
            if (m_panelTutorial != null)
            {
                m_menuButton.interactable = true;
                m_panelTutorial.ClosePanel();
                m_panelTutorial = null;
            }
        }

        private void RefreshUI()
        {
            m_starCountText.text = ApplicationContainer.Instance.DataBaseHolder.LevelDataController.GetStarCount().ToString();
            // While step 18 is unmarked, every refresh adds a new Timer component through AddTimer
            // and initialises it with 3 seconds and a ShowTutorialStep callback. m_timer keeps
            // only the latest of these timers.
            if (!ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(
                ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 18))
            {
                m_timer = AddTimer();
                m_timer.Init(3f, () =>
                {
                    ShowTutorialStep();
                });
            }
        }

        /// <summary>
        /// The handlers are removed first so that the Initialize call below subscribes each one
        /// once rather than twice.
        /// </summary>
        private void ReloadMirorHall()
        {
            ApplicationContainer.Instance.EventHolder.OnRfreshMirrorFragmentEvent -= RefreshUI;
            ApplicationContainer.Instance.EventHolder.OnCloseStepTutorial -= ClosePanelTutorial;
            ApplicationContainer.Instance.EventHolder.OnNetClickEvent -= ShowTips;
            ApplicationContainer.Instance.EventHolder.OnExitToMapEvent -= ExitMap;
            Initialize();
        }

        /// <summary>
        /// Each call shows only the first unmarked step, in the fixed order 14 then 18. A step's
        /// finish callback marks its GameState key with 1 and closes the popup, so the next call
        /// moves on to the next step. Once both steps are marked, the call only re-enables the menu
        /// button.
        /// </summary>
        private void ShowTutorialStep()
        {
            var avatarType = ShowTutorialWindow.RuslanBot;
            if (!ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(
                ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 14))
            {
                m_menuButton.interactable = false;

                // The key resolves to Tutorial/Tutorial_step_14, and its translation is the
                // popup's only message.
                var textKey = string.Format("Tutorial/Tutorial_step_{0}", 14);
                var messages = new List<string>();
                messages.Add(LocalizationManager.GetTranslation(textKey));
                InitTutorialPanel(avatarType, messages, () =>
                {
                    ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(
                        ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 14, 1);
                    ClosePanelTutorial();
                }, indexAvatar: 0);
                
                // Setting chapter 1 as the last sibling draws it above the other chapters, so the
                // list needs at least two entries. Step 18 does the same for chapter 0.
                m_listChapters[1].transform.SetAsLastSibling();
                return;
            }
            if (!ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(
                ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 18))
            {
                m_menuButton.interactable = false;

                avatarType = ShowTutorialWindow.WhitchBot;
                var textKey = string.Format("Tutorial/Tutorial_step_{0}", 18);
                var messages = new List<string>();
                messages.Add(LocalizationManager.GetTranslation(textKey));
                InitTutorialPanel(avatarType, messages, () =>
                {
                    ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(
                        ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 18, 1);
                    ClosePanelTutorial();
                }, indexAvatar: 0);
                m_listChapters[0].transform.SetAsLastSibling();
                return;
            }

            m_menuButton.interactable = true;
        }

        private void ShowTips(string message)
        {
            // Only one tip is shown at a time. Messages that arrive while m_isShowTips is set are
            // dropped rather than queued, and the callback passed to UIController.ShowTips clears
            // the flag.
            if (m_isShowTips)
            {
                return;
            }
            m_isShowTips = true;
            ApplicationContainer.Instance.UIController.ShowTips(message, () =>
            {
                m_isShowTips = false;
            });
        }

        /// <summary>
        /// Exiting to the map closes this panel through the same OnClosePanel path as the close
        /// button.
        /// </summary>
        private void ExitMap()
        {
            ApplicationContainer.Instance.EventHolder.OnClosePanel(this);
        }

        public void OnMenuClick()
        {
            ApplicationContainer.Instance.EventHolder.OnMenuButtonClick();
        }
    }
}
