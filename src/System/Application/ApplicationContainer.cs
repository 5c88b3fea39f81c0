/*
 * Singleton root that creates the application's core services and hands them out through read-only
 * properties. Start hooks log capture in debug mode, then InitializeObjects does the following: it
 * picks the big cursor textures, derives screen bounds from the aspect ratio, and creates the
 * event holder, database, UI and application controller in that order, each only if missing. The
 * map, level, star-building, tutorial and puzzle controllers are created lazily by their own
 * methods. Map and star building initialize once, while level, tutorial and puzzle rerun
 * Initialize on every call. Focus loss freezes time, and the cursor swaps between default and
 * hammer textures.
 */
using Assets.Scripts.Core;
using Assets.Scripts.Core.Level;
using Assets.Scripts.Core.Level.TutorialCore;
using Assets.Scripts.Core.Map;
using Assets.Scripts.Core.Puzzle;
using Assets.Scripts.System.DataBase;
using Assets.Scripts.System.DataBase.Models.History;
using Assets.Scripts.System.Tools;
using Assets.Scripts.UI;
using UnityEngine;

namespace Assets.Scripts.System.Application {
    public class ApplicationContainer : Singleton<ApplicationContainer> {
        [SerializeField]
        private GameObject m_uiPrefab;

        [SerializeField]
        private GameObject m_mapControllerObj;

        [SerializeField]
        private GameObject m_LevelControllerObject;

        [SerializeField]
        private GameObject m_starBuildingControllerObject;

        /// <summary>
        /// Assigned from the big texture in InitializeObjects, and reused by SetDefaultCursor.
        /// </summary>
        private Texture2D m_cursoreTexture;

        [SerializeField]
        private Texture2D m_cursoreTextureBig;

        [SerializeField]
        private Texture2D m_cursoreTextureSmall;

        private Texture2D m_hammerCursorTexture;

        [SerializeField]
        private Texture2D m_hammerCursorTextureBig;

        [SerializeField]
        private Texture2D m_hammerCursorTextureSmall;

        [SerializeField]
        private AudioController m_audioController;

        [SerializeField]
        private GameObject m_tutorialControllerObj;

        [SerializeField]
        private GameObject m_puzzleControllerObj;

        [SerializeField]
        private bool m_isDebugMode;

        [SerializeField]
        private bool m_isSurvey;

        private UIController m_uiController;
        private EventHolder m_eventHolder;
        private DataBaseHolder m_dataBaseHolder;
        private MapController m_mapController;
        private ApplicationController m_applicationController;
        private LevelController m_LevelController;
        private StarBuildingController m_starBuildingController;

        private GlobalConst m_globalConst = new GlobalConst();

        /// <summary>
        /// Starts true but InitializeObjects sets it to false before anything else can read it.
        /// </summary>
        private bool m_isMobile = true;

        private Vector2 m_minPoint = Vector2.zero;
        private Vector2 m_maxPoint = Vector2.zero;

        private float m_width;
        private float m_height;

        /// <summary>
        /// Holds 1.5 only until InitializeObjects replaces it with the real screen width divided by
        /// height.
        /// </summary>
        private float m_aspectRatio = 1.5f;

        private TutorialController m_tutorialController;
        private PuzzleController m_puzzleController;

        private HistoryProgress m_historyProgress;
        private Vector2 m_hotSpotTextureCursor = Vector2.zero;

        #region GetSet

        public EventHolder EventHolder { get { return m_eventHolder; } }

        public float AspectRatio { get { return m_aspectRatio; } }

        public UIController UIController { get { return m_uiController; } }

        public DataBaseHolder DataBaseHolder { get { return m_dataBaseHolder; } }

        public GlobalConst GlobalConst { get { return m_globalConst; } }

        public ApplicationController ApplicationController { get { return m_applicationController; } }

        public StarBuildingController StarBuildingController { get { return m_starBuildingController; } }

        public MapController MapController { get { return m_mapController; } }

        public LevelController LevelController { get { return m_LevelController; } }

        public AudioController AudioController { get { return m_audioController; } }

        public HistoryProgress HistoryProgress { get { return m_historyProgress; } }


        public bool IsMobile { get { return m_isMobile; } }


        public Vector2 ScrenMinPoint { get { return m_minPoint; } }


        public Vector2 ScrenMaxPoint { get { return m_maxPoint; } }

        public float Width { get { return m_width; } }
        public float Height { get { return m_height; } }

        public bool IsDebugMode { get { return m_isDebugMode; } }

        public Texture2D CursorTexture { get { return m_cursoreTexture; } }

        public Texture2D HammerCursorTexture { get { return m_hammerCursorTexture; } }

        public TutorialController TutorialController { get { return m_tutorialController; } }

        public bool IsSurvey { get { return m_isSurvey; } }

        #endregion

        private void Start() {
            RegisterLogCallback();
            InitializeObjects();
        }

        /// <summary>
        /// Time stops when focus is lost. On return it resumes only if no application controller
        /// exists or the game is not paused, so a paused game stays paused.
        /// </summary>
        private void OnApplicationFocus(bool hasFocus) {
            if (!hasFocus) {
                Time.timeScale = 0;
            } else {
                if (m_applicationController == null || !m_applicationController.IsGamePaused) {
                    Time.timeScale = 1;
                }
            }
        }

        public void InitializeMap() {
            if (m_mapController == null) {
                m_mapController = Instantiate(m_mapControllerObj).GetComponent<MapController>();
                m_mapController.Initialize();
            }
        }

        public void InitializeHistory() {
            if (m_historyProgress == null) {
                m_historyProgress = new HistoryProgress();
            }
        }

        /// <summary>
        /// The controller object is created once, but Initialize runs on every call.
        /// </summary>
        public void InitializeLevelController() {
            if (m_LevelController == null) {
                m_LevelController = Instantiate(m_LevelControllerObject).GetComponent<LevelController>();
            }

            m_LevelController.Initialize();
        }

        public void InitializeStarBuildingController() {
            if (m_starBuildingController == null) {
                m_starBuildingController = Instantiate(m_starBuildingControllerObject).GetComponent<StarBuildingController>();
                m_starBuildingController.Initialize();
            }
        }

        public void InitializeTutorialController() {
            if (m_tutorialController == null) {
                m_tutorialController = Instantiate(m_tutorialControllerObj).GetComponent<TutorialController>();
            }

            m_tutorialController.Initialize();
        }

        /// <summary>
        /// Same pattern as the level controller: one instance, with Initialize rerun each call.
        /// PuzzleController guards its own event subscription against this.
        /// </summary>
        public void InitializePuzzleController() {
            if (m_puzzleController == null) {
                m_puzzleController = Instantiate(m_puzzleControllerObj).GetComponent<PuzzleController>();
            }

            m_puzzleController.Initialize();
        }

        private void InitializeObjects() {
            m_cursoreTexture = m_cursoreTextureBig;

            m_hammerCursorTexture = m_hammerCursorTextureBig;

            // Hot spot in texture pixels, 16 across and 2 down.
            m_hotSpotTextureCursor = new Vector2(16, 2);
            Cursor.SetCursor(m_cursoreTexture, m_hotSpotTextureCursor, CursorMode.ForceSoftware);

            m_isMobile = false;

            // Float casts avoid integer division. For example, 1920x1080 gives about 1.778.
            m_aspectRatio =(float) Screen.width / (float)Screen.height;

            // With aspect 1.778, x runs from -7.8 to 7.8 and y from -3.4 to 3.4.
            m_minPoint = new Vector2(-5.4f * m_aspectRatio + 1.8f, -3.4f);
            m_maxPoint = new Vector2(5.4f * m_aspectRatio - 1.8f, 3.4f);

            // Adding absolute values equals max minus min only while min x stays at or below zero,
            // that is, for aspect ratios of at least 1/3. The example gives a width of 15.6 and a
            // height of 6.8.
            m_width = Mathf.Abs(m_minPoint.x) + Mathf.Abs(m_maxPoint.x);
            m_height = Mathf.Abs(m_minPoint.y) + Mathf.Abs(m_maxPoint.y);

            if (m_eventHolder == null) {
                m_eventHolder = (new GameObject("EventHolder", typeof(EventHolder))).GetComponent<EventHolder>();
                m_eventHolder.Initialize();
            }

            if (m_dataBaseHolder == null) {
                m_dataBaseHolder = (new GameObject("DataBase", typeof(DataBaseHolder))).GetComponent<DataBaseHolder>();
                m_dataBaseHolder.Initialize();
            }

            if (m_uiController == null) {
                m_uiController = Instantiate(m_uiPrefab).GetComponent<UIController>();
                m_uiController.Initialize();
            }

            if (m_applicationController == null) {
                m_applicationController = (new GameObject("ApplicationController", typeof(ApplicationController))).GetComponent<ApplicationController>();
                m_applicationController.Initialize();
            }
        }

        private void RegisterLogCallback() {
            // Log capture is wired only when the inspector debug flag is on.
            bool __consolePrint = IsDebugMode;

            if (__consolePrint) {
                UnityEngine.Application.logMessageReceived += DoLogError;
            }
        }

        /// <summary>
        /// Plain Log messages are ignored and warnings print one line. Errors, asserts and
        /// exceptions also open the console and print their stack trace.
        /// </summary>
        public void DoLogError(string condition, string trace, LogType logType) {
            if (logType != LogType.Log) {
                string s = logType.ToString() + ": " + condition;
                Console.LOG(s);

                if (logType == LogType.Exception || logType == LogType.Assert || logType == LogType.Error) {
                    Console.Show();
                    Console.LOG(trace);
                }
            }
        }

        private void SetCursorTexture(Texture2D currentTexture, Vector2 cursorHotSpot) {
            Cursor.SetCursor(currentTexture, cursorHotSpot, CursorMode.ForceSoftware);
        }

        public void SetDefaultCursor() {
            SetCursorTexture(m_cursoreTexture, m_hotSpotTextureCursor);
        }

        public void SetHammerCursor() {
            // Uses the hot spot from GlobalConst rather than the default (16, 2).
            SetCursorTexture(m_hammerCursorTexture, GlobalConst.MATCHTHREE_HAMMER_CURSOR_HOT_SPOT);
        }
    }
}
