/*
 * Holds the Inspector-wired references of the in-game HUD panel and turns its button clicks into
 * calls on the shared ApplicationContainer singleton, mostly events raised through EventHolder.
 * Initialize decides whether the star-building button can be pressed, reads the current progress
 * type and sets the player portrait. While the tutorial is active, many handlers write flags into
 * GameState under keys built as TUTORIAL_STEP_NUMBER plus a fixed offset, close the current step
 * and hide the tutorial panel before raising their own event. The order of those writes decides
 * which later checks pass. Several handlers also move a panel or button under m_topPanel as its
 * first child.
 */
using System.Collections.Generic;
using Assets.Scripts.Core.Level.TutorialCore;
using Assets.Scripts.System.Application;
using Assets.Scripts.System.DataBase.Models.Level;
using Assets.Scripts.System.Tools;
using Assets.Scripts.UI.Tools;
using I2.Loc;
using UnityEngine.UI;
using TMPro;
using UnityEngine;

namespace Assets.Scripts.UI.Panel.IngamePanel
{
    public partial class IngamePanel : ObjectPanel
    {
        /// <summary>
        /// Header only adds a caption to the Unity Inspector. The serialized references below are
        /// filled from the Inspector, so an empty slot fails when a handler first touches it.
        /// </summary>
        [Header("Objects")]
        [SerializeField]
        private RectTransform m_framePanel;

        [SerializeField]
        private RectTransform m_starBuildingPanel;
        [SerializeField]
        private RectTransform m_topPanel;
        [SerializeField]
        private RectTransform m_bottomPanel;
        [SerializeField]
        private GameObject m_mapPanel;

        [SerializeField]
        private GameObject m_backgraund;

        [SerializeField]
        private GameObject m_currentLevelObject;
        [SerializeField]
        private GameObject m_currentMatchesObject;
        [SerializeField]
        private GameObject m_starProgressObject;
        [SerializeField]
        private GameObject m_starsObject;
        [SerializeField]
        private GameObject m_itemObject;
        [SerializeField]
        private GameObject m_playerBotScorePanel;
        [SerializeField]
        private GameObject m_siluetPanel;
        [SerializeField]
        private GameObject m_tutorialPanelObject;
        [SerializeField]
        private GameObject m_matchAndTimeObj;
        [SerializeField]
        private GameObject m_comboObject;

        [SerializeField]
        private GameObject m_starsCountObject;

        /// <summary>
        /// The Siluets property reads these images in list order, pairing each one's current sprite
        /// with its transform.
        /// </summary>
        [SerializeField]
        private List<Image> m_siluetImages;

        [SerializeField]
        private List<Image> m_siluetImagesBigSmall;

        [SerializeField]
        private List<AnimationEventHolder> m_panelsSiluet;

        [SerializeField]
        private List<RectTransform> m_siluetRects;

        [SerializeField]
        private Image m_playerPortrait;

        [SerializeField]
        private Image m_botPortrait;

        [SerializeField]
        private GameObject m_timeObject;

        [SerializeField]
        private GameObject m_puzzlePanelLeft;
        [SerializeField]
        private GameObject m_puzzlePanelRight;

        [SerializeField]
        private Button m_puzzeButtonLeft;
        [SerializeField]
        private GameObject m_currentChapterObject;

        [SerializeField]
        private Button m_puzzleSkipButton;

        [SerializeField]
        private Image m_frameBg;

        /// <summary>
        /// These objects make up the match-three layout of the HUD.
        /// </summary>
        [Header("Objects Match Three")]
        [SerializeField]
        private GameObject m_m3_MovesObject;
        [SerializeField]
        private GameObject m_m3_CountersObject;
        [SerializeField]
        private GameObject m_m3_TaskOneObject;
        [SerializeField]
        private GameObject m_m3_TaskTwoObject;
        [SerializeField]
        private GameObject m_m3_RainbowCounterObject;

        [Header("Controls")]
        [SerializeField]
        private Text m_watchCount;
        /// <summary>
        /// Kept apart from m_watchCount, which is a separate serialized Text; the two are not
        /// interchangeable when wiring the prefab.
        /// </summary>
        [SerializeField]
        private Text m_wotchCount;
        [SerializeField]
        private Text m_currentLevel;
        [SerializeField]
        private GameObject m_matchesCountObject;
        [SerializeField]
        private Text m_currentMatchesCount;
        [SerializeField]
        private Text m_currentScore;
        [SerializeField]
        private Text m_pairsLeftText;
        /// <summary>
        /// This is a TextMeshPro component, not a UI Text like the other counters, so it needs the
        /// TMPro component in the scene.
        /// </summary>
        [SerializeField]
        private TextMeshPro m_battleCountText;
        [SerializeField]
        private GameObject m_battleCountPanel;

        [SerializeField]
        private Image m_playerScore;
        [SerializeField]
        private Image m_botScore;

        [SerializeField]
        private Image m_lampImage;
        [SerializeField]
        private Image m_star_1;
        [SerializeField]
        private Image m_star_2;
        [SerializeField]
        private Image m_star_3;
        /// <summary>
        /// The sprite pair used for a star's empty and filled looks.
        /// </summary>
        [SerializeField]
        private Sprite m_hideStar;
        [SerializeField]
        private Sprite m_showStar;
        [SerializeField]
        private Text m_time;
        [SerializeField]
        private Text m_hintCount;
        [SerializeField]
        private Text m_eraseCount;

        [SerializeField]
        private Button m_buttonWotch;
        [SerializeField]
        private GameObject m_buttonHint;
        [SerializeField]
        private Button m_buttonErase;
        [SerializeField]
        private Button m_buttonReload;
        [SerializeField]
        private Button m_buttonMenu;
        [SerializeField]
        private Button m_buttonSkipCard;

        [SerializeField]
        private Image m_progresHintLine;

        [SerializeField]
        private Button m_starBuildingButton;
        [SerializeField]
        private Button m_puzzleClosedButton;
        [SerializeField]
        private Button m_puzzleOpenedButton;

        [SerializeField]
        private Image m_puzzleImage;
        [SerializeField]
        private Text m_puzzleText;
        [SerializeField]
        private Button m_helpButton;

        [SerializeField]
        private Image m_proggersLine;

        [SerializeField]
        private Button m_changeWitch;
        [SerializeField]
        private Button m_changeFrog;

        [SerializeField]
        private Text m_starCountText;
        [SerializeField]
        private Text m_starCountText2;

        [SerializeField]
        private Sprite m_playerLamp;
        [SerializeField]
        private Sprite m_botLamp;

        [SerializeField]
        private Sprite m_timerFillBarA;
        [SerializeField]
        private Sprite m_timerFillBarB;

        [SerializeField]
        private Button m_puzzleMapButton;
        [SerializeField]
        private Text m_currentChapterText;

        /// <summary>
        /// These initializers only seed a newly added component; a value saved in the Inspector
        /// overrides them.
        /// </summary>
        [SerializeField]
        private Color m_playerColor = Color.blue;

        [SerializeField]
        private Color m_botColor = Color.red;

        /// <summary>
        /// Serialized defaults of 1.0 and 0.5; as with the colours, a value saved in the Inspector
        /// wins over these.
        /// </summary>
        [SerializeField]
        private float m_battleCountTime = 1.0f;

        [SerializeField]
        private float m_battleWaitTime = 0.5f;

        /// <summary>
        /// These buttons belong to the star-building screen. OnDeckButtonClick and
        /// OnCabinButtonClick swap the deck and cabin buttons' visibility, and the tutorial path in
        /// OnDeckButtonClick re-enables the map, main-menu and buy buttons.
        /// </summary>
        [Header("Controls Star Builder")]
        [SerializeField] private Button m_leftScrol;
        [SerializeField] private Button m_rightScrol;
        [SerializeField] private Button m_deckButton;
        [SerializeField] private Button m_cabinButton;

        [SerializeField] private Button m_starMapButton;
        [SerializeField] private Button m_starMainMenuButton;
        [SerializeField] private Button m_starBuyButton;

        [Header("Controls Match Three")]
        [SerializeField]
        private Text m_m3_MovesText;
        [SerializeField]
        private Image m_m3_TaskOneImage;
        [SerializeField]
        private Text m_m3_TaskOneText;
        [SerializeField]
        private Image m_m3_TaskTwoImage;
        [SerializeField]
        private Text m_m3_TaskTwoText;
        [SerializeField]
        private Image m_m3_RainbowCounterProgressLine;
        [SerializeField]
        private Image m_m3_RainbowCounterBall;

        [Header("Box Mode Controls")]
        [SerializeField] private List<Image> m_boxImages;
        [SerializeField] private List<Text> m_boxCounters;
        [SerializeField] private GameObject m_boxPanel;
        /// <summary>
        /// The open and closed box sprite lists are indexed by the box type cast to int, not by
        /// position. Each list needs an entry for every type value a level can use.
        /// </summary>
        [SerializeField] private List<Sprite> m_openBoxSprites;
        [SerializeField] private List<Sprite> m_closeBoxSprites;
        [SerializeField] private List<Image> m_boxCheckMarks;

        private TutorialPanelUI m_tutorialPanel;
        private Image m_item;

        /// <summary>
        /// Read by OnBoxClick for the box list, so a box click before this is set fails.
        /// </summary>
        private LevelModel m_currentLevelModel;
        private float m_prevScore;
        private ComboTips m_combatTips;
        /// <summary>
        /// Stays ProgresType.None until Initialize copies the value from LevelDataController.
        /// </summary>
        private ProgresType m_currentType = ProgresType.None;
        private bool m_hasBot;
        private bool m_hasSiluet;
        private bool m_hasCardSpot;
        private bool m_hasFalseCards;
        private bool m_hasBoxes;
        private bool m_isTimeLimited;
        /// <summary>
        /// Starts true; while it is false, OnHintButtonClick drops clicks without raising the hint
        /// event.
        /// </summary>
        private bool m_isHintActive = true;
        private int m_aimScoreForBot;
        private int m_currentPlayerScore;
        private int m_currentBotScore;
        private int m_siluetTotal;
        private List<Sprite> m_siluetSprites;
        private Coroutine m_enlarge;
        private float m_rectWidth;
        private float m_rectHeight;

        /// <summary>
        /// Readonly fixes only the list references; their contents still change. A confirmed reload
        /// destroys every object in m_movingTaskObjectsList and then empties it.
        /// </summary>
        private readonly List<GameObject> m_m3FlyingObjectsList = new List<GameObject>();
        private readonly List<GameObject> m_movingTaskObjectsList = new List<GameObject>();

        /// <summary>
        /// These positions are world-space and read from the transforms at the moment of access, so
        /// they follow any layout or parent change.
        /// </summary>
        public Vector3 HintPosition { get { return m_buttonHint.transform.position; } }
        public Vector3 SkipButtonPosition { get { return m_buttonSkipCard.transform.position; } }
        public Vector3 MatchCounterPosition { get { return m_currentMatchesCount.transform.position; } }
        public Vector3 PlayerPortraitPosition { get { return m_playerPortrait.transform.position; } }
        public Vector3 BotPortraitPosition { get { return m_botPortrait.transform.position; ; } }
        public Vector3 RainbowBallPosition { get { return m_m3_RainbowCounterBall.transform.position; ; } }
        /// <summary>
        /// The top panel's rect height in its own local units, not in screen pixels.
        /// </summary>
        public float TopOffset { get { return m_topPanel.rect.height; } }

        public Vector3 TaskOnePosition { get { return m_m3_TaskOneImage.transform.position; } }

        public List<KeyValuePair<Sprite, Transform>> Siluets
        {
            get
            {
                // A new list is built on every get. Adding to or removing from it leaves the
                // panel's images untouched, though the sprites and transforms are the same
                // objects.
                var list = new List<KeyValuePair<Sprite, Transform>>();
                foreach (var image in m_siluetImages)
                {
                    list.Add(new KeyValuePair<Sprite, Transform>(image.sprite, image.transform));
                }
                return list;
            }
        }


        /// <summary>
        /// Base setup and InitEvents run first, then the star-building gate, the progress type and
        /// the player portrait.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            InitEvents();

            // The button stays disabled unless at least 2 levels are complete and GameState
            // already holds the TUTORIAL_STEP_NUMBER + 4 key. For example, with 1 level done it is
            // disabled even when the key exists. OnStarBuildingButtonClick and OnMirrorHalClick
            // both write that key.
            if (Singleton<ApplicationContainer>.Instance.DataBaseHolder.LevelDataController.GetLevelCountComplete() < 2 || !Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 4))
            {
                m_starBuildingButton.interactable = false;
            }
            else
            {
                m_starBuildingButton.interactable = true;
            }

            // The progress type is refreshed before ActiveElementsForStarBuilding runs.
            m_currentType = Singleton<ApplicationContainer>.Instance.DataBaseHolder.LevelDataController.CurrentProgresType;
            ActiveElementsForStarBuilding();

            // AvatarIndex indexes the small avatar list directly, so it must lie inside that list.
            m_playerPortrait.sprite = Singleton<ApplicationContainer>.Instance.UIController.PlayerAvatarsSmall[Singleton<ApplicationContainer>.Instance.DataBaseHolder.Profiles.CurrentProfile.AvatarIndex];
        }

        /// <summary>
        /// Plays the switch sound and swaps the buttons so the cabin one shows. The location-change
        /// event is raised on every click, after the tutorial block.
        /// </summary>
        public void OnDeckButtonClick()
        {
            Singleton<ApplicationContainer>.Instance.AudioController.PlaySound("starbuild/Loc Switch");
            m_deckButton.gameObject.SetActive(false);
            m_cabinButton.gameObject.SetActive(true);
            // During the tutorial this click unlocks the star-building, menu, reload and
            // star-screen buttons. It also records TUTORIAL_STEP_NUMBER + 30, then closes the step
            // and the tutorial panel.
            if (Singleton<ApplicationContainer>.Instance.TutorialController.IsActive)
            {
                m_starBuildingButton.interactable = true;
                m_buttonMenu.interactable = true;
                m_buttonReload.interactable = true;
                m_starMainMenuButton.interactable = true;
                m_starMapButton.interactable = true;
                m_starBuyButton.interactable = true;
                Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(
                    Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 30,1);
                Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();
                ClosePanelTutorial();
            }
            Singleton<ApplicationContainer>.Instance.EventHolder.OnChangeStarBuildingLocation();
        }

        /// <summary>
        /// Mirrors OnDeckButtonClick without any tutorial handling: the deck button shows again and
        /// the same location-change event fires.
        /// </summary>
        public void OnCabinButtonClick()
        {
            Singleton<ApplicationContainer>.Instance.AudioController.PlaySound("starbuild/Loc Switch");
            m_deckButton.gameObject.SetActive(true);
            m_cabinButton.gameObject.SetActive(false);
            Singleton<ApplicationContainer>.Instance.EventHolder.OnChangeStarBuildingLocation();
        }

        /// <summary>
        /// During the tutorial, one click marks both the +27 and +28 keys before closing the step.
        /// Moving to the previous chapter with -1 happens in every case.
        /// </summary>
        public void OnLefButtonClick()
        {
            if (Singleton<ApplicationContainer>.Instance.TutorialController.IsActive)
            {
                Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(
                    Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 27,1);
                Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(
                    Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 28, 1);
                Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();
                ClosePanelTutorial();
            }
            Singleton<ApplicationContainer>.Instance.EventHolder.OnNextChapter(-1, false);
        }

        /// <summary>
        /// Unlike the left button, this handler closes the step and writes the +1 key whether or
        /// not the tutorial is active.
        /// </summary>
        public void OnRightButtonClick()
        {

            Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();
            Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(
                Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 1, 1);

            // Assigning Transform.parent keeps the panel's world position. Making it the first
            // sibling draws it before, and so behind, the other children of the top panel.
            m_puzzlePanelRight.transform.parent = this.m_topPanel;
            m_puzzlePanelRight.transform.SetAsFirstSibling();

           
            ClosePanelTutorial();
            // A direction of 1 steps to the next chapter, the counterpart of -1 in
            // OnLefButtonClick.
            Singleton<ApplicationContainer>.Instance.EventHolder.OnNextChapter(1, false);
        }

        public void OnMenuButtonClick()
        {
            Singleton<ApplicationContainer>.Instance.EventHolder.OnMenuButtonClick();
        }

        public void OnWotchButtonClick()
        {
            Singleton<ApplicationContainer>.Instance.EventHolder.OnWotchButtonClick();
        }

        /// <summary>
        /// Clicks are ignored while m_isHintActive is false.
        /// </summary>
        public void OnHintButtonClick()
        {
            if (m_isHintActive)
            {
                Singleton<ApplicationContainer>.Instance.EventHolder.OnHintButtonClick();
            }
        }

        /// <summary>
        /// Plays the enter sound first, then handles the tutorial flags, moves the button, closes
        /// the tutorial UI and raises the events that leave the map and puzzle and open star
        /// building.
        /// </summary>
        public void OnStarBuildingButtonClick()
        {
            Singleton<ApplicationContainer>.Instance.AudioController.PlaySound("starbuild/EnterMap EnterStarbuild");
            if (Singleton<ApplicationContainer>.Instance.TutorialController.IsActive)
            {
                // Only the first missing key among +4, +20 and +29 is written per click. The +29
                // key is only considered when the current chapter equals LAST_CHAPTER.
                if (
                    !Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 4))
                {
                    Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(
                        Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 4, 1);
                }
                else if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 20))
                {
                    Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(
                        Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 20, 1);
                }else if (
                    Singleton<ApplicationContainer>.Instance.DataBaseHolder.LevelDataController.GetCurrentChapter() ==
                                      Singleton<ApplicationContainer>.Instance.GlobalConst.LAST_CHAPTER &&
                    !Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(
                        Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 29))
                {
                    Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(
                        Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 29,
                        1);
                }
            }
            // The +4 key is written on every click, tutorial or not, which is the key Initialize
            // checks to enable this button.
            Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(
                Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 4, 1);


            // Moved under the top panel as its first child, the same reparenting OnMirrorHalClick
            // does.
            m_starBuildingButton.transform.parent = this.m_topPanel;
            m_starBuildingButton.transform.SetAsFirstSibling();


            ClosePanelTutorial();
            // The map and puzzle are unloaded before star building opens.
            // ActiveElementsForStarBuilding then runs as its last step.
            Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStepTutorial();
            Singleton<ApplicationContainer>.Instance.EventHolder.OnUnloadMap();
            Singleton<ApplicationContainer>.Instance.EventHolder.OnUnloadPuzzle();
            Singleton<ApplicationContainer>.Instance.EventHolder.OnStarBuildingOpen();
            ActiveElementsForStarBuilding();
        }

        /// <summary>
        /// The tutorial step is closed before the erase event is raised.
        /// </summary>
        public void OnEraseButtonClick()
        {
            if (Singleton<ApplicationContainer>.Instance.TutorialController.IsActive)
            {
                Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();
            }
            Singleton<ApplicationContainer>.Instance.EventHolder.OnEraseButtonClick();
        }
        public void OnHelpButtonClick()
        {
            Singleton<ApplicationContainer>.Instance.EventHolder.OnHelpButtonClick();
        }

        /// <summary>
        /// The game is paused while the confirm dialog is open. Both the yes and no callbacks
        /// unpause it, so neither answer leaves it paused.
        /// </summary>
        public void OnReloadButtonClick()
        {
            Singleton<ApplicationContainer>.Instance.EventHolder.OnSetGamePaused(true);
            Singleton<ApplicationContainer>.Instance.UIController.ShowYesNoDialog(LocalizationManager.GetTranslation("common/restart_button"),
                () =>
                {
                    
                    // The reload event is raised before the panel destroys its own flying task
                    // objects.
                    Singleton<ApplicationContainer>.Instance.EventHolder.OnReloadButtonClick();
                    foreach (var flyingTask in m_movingTaskObjectsList)
                    {
                        // Entries may already be destroyed elsewhere; Unity's null check on a
                        // destroyed object skips them instead of calling Destroy twice.
                        if (flyingTask != null)
                            Destroy(flyingTask);
                    }

                    // The hint progress line is reset only when its GameObject is active.
                    if (m_progresHintLine.gameObject.activeSelf)
                    {
                        m_progresHintLine.fillAmount = 0;
                    }
                    // Clearing after the loop drops the references, so the next reload does not
                    // walk stale entries.
                    m_movingTaskObjectsList.Clear();
                    Singleton<ApplicationContainer>.Instance.EventHolder.OnSetGamePaused(false);
                    
                },
                () =>
                {
                    Singleton<ApplicationContainer>.Instance.EventHolder.OnSetGamePaused(false);
                });
            
        }

        /// <summary>
        /// The tutorial block writes at most one key per click. If +1 is missing it is written;
        /// otherwise, if +32 is missing, the menu button is re-enabled and +32 is written.
        /// </summary>
        public void OnPuzzleClosedButtonClick()
        {
            if (Singleton<ApplicationContainer>.Instance.TutorialController.IsActive)
            {
                Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();

                if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(
                    (Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 1)))
                {
                    Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(
                        Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 1, 1);
                }else if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(
                              (Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 32)))
                {
                    m_buttonMenu.interactable = true;
                    Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(
                        Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 32, 1);
                }
                ClosePanelTutorial();
            }
            // Outside the tutorial only these two events run: the puzzle event and then unloading
            // the map.
            Singleton<ApplicationContainer>.Instance.EventHolder.OnPuzzleButtonClick();
            Singleton<ApplicationContainer>.Instance.EventHolder.OnUnloadMap();
        }

        /// <summary>
        /// Shares the tutorial block of OnPuzzleClosedButtonClick. It then ends like
        /// OnRightButtonClick, reparenting the right puzzle panel and stepping forward one chapter.
        /// </summary>
        public void OnPuzzleOpenedButtonClick()
        {
            if (Singleton<ApplicationContainer>.Instance.TutorialController.IsActive)
            {
                Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();

                if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(
                    (Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 1)))
                {
                    Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(
                        Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 1, 1);
                }
                else if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(
                              (Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 32)))
                {
                    m_buttonMenu.interactable = true;
                    Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(
                        Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 32, 1);
                }
                ClosePanelTutorial();
            }
            m_puzzlePanelRight.transform.parent = this.m_topPanel;
            m_puzzlePanelRight.transform.SetAsFirstSibling();
            Singleton<ApplicationContainer>.Instance.EventHolder.OnNextChapter(1, false);
        }

        /// <summary>
        /// Writes the +26 key on every click, then loads the map for the current chapter before
        /// unloading the puzzle.
        /// </summary>
        public void OnPuzzleMapButtonClick()
        {
            Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(
                    Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 26, 1);
            Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();
            Singleton<ApplicationContainer>.Instance.EventHolder.OnLoadMap(Singleton<ApplicationContainer>.Instance.DataBaseHolder.LevelDataController.GetCurrentChapter(), false);
            Singleton<ApplicationContainer>.Instance.EventHolder.OnUnloadPuzzle();
        }

        /// <summary>
        /// Starts like OnStarBuildingButtonClick: it writes the +4 key, reparents the star-building
        /// button and closes the tutorial UI. It then raises the mirror-room load instead of the
        /// map, puzzle and star-building events.
        /// </summary>
        public void OnMirrorHalClick()
        {
            Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(
                Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 4, 1);

            m_starBuildingButton.transform.parent = this.m_topPanel;
            m_starBuildingButton.transform.SetAsFirstSibling();
            
            
            ClosePanelTutorial();
            Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStepTutorial();
            Singleton<ApplicationContainer>.Instance.EventHolder.OnLOadMirrorRoom();
        }

        /// <summary>
        /// This only forwards the click; the panel changes no state of its own.
        /// </summary>
        public void OnPuzzleSkipButtonClick()
        {
            Singleton<ApplicationContainer>.Instance.EventHolder.OnSkipPuzzleButtonAction();
        }

        /// <summary>
        /// A sorting box was clicked: it shows open, the others closed, and the level hears which.
        /// </summary>
        public void OnBoxClick(int index)
        {
            // The loop runs over the level's boxes, so an index outside 0..Count-1 leaves every
            // box closed. For example, with 3 boxes and index 1, image 1 takes the open sprite for
            // its type and images 0 and 2 take closed ones.
            for (var i = 0; i < m_currentLevelModel.Boxes.Count; i++)
            {
                var boxType = (int)m_currentLevelModel.Boxes[i].Key;
                m_boxImages[i].sprite = i == index ? m_openBoxSprites[boxType] : m_closeBoxSprites[boxType];
            }
            // The event is raised after the sprites change, with the same index, even when it
            // matched no box.
            Singleton<ApplicationContainer>.Instance.EventHolder.OnBoxClick(index);
        }
    }
}
