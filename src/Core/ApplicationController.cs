/*
 * Keeps one persistent object that connects the game's global events to ApplicationContainer setup
 * calls and also handles mirror fragment purchases and pausing. Initialize must run first: it
 * keeps the object across scene loads, subscribes the handlers, and starts the tutorial (only when
 * the tutorial-complete key is missing), star building and history controllers. After that, raised
 * events drive map, level and puzzle setup, the profile prompt, fragment purchases and the time
 * scale.
 */
using UnityEngine;
using Assets.Scripts.System.Application;

namespace Assets.Scripts.Core
{
    public class ApplicationController : MonoBehaviour
    {
        #region Private fields
        private bool m_isPlaying;
        private int m_currentLevel;
        /// <summary>
        /// Only SetPause writes this flag, so IsGamePaused has no setter.
        /// </summary>
        private bool m_isGamePaused;
        #endregion


        #region Public properties
        public bool IsPlaying
        {
            get { return m_isPlaying; }
            set { m_isPlaying = value; }
        }
        public int CurrentLevel
        {
            get { return m_currentLevel; }
            set { m_currentLevel = value; }
        }
        public bool IsGamePaused
        {
            get { return m_isGamePaused; }
        }
        #endregion


        #region Public methods
        /// <summary>
        /// Run this once; a second call would subscribe every handler again, and each event would
        /// then run its setup twice.
        /// </summary>
        public void Initialize()
        {
            // Without this, a scene load would destroy the object and its event subscriptions
            // would go with it.
            DontDestroyOnLoad(this.gameObject);
            InitEvents();
            if (!ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_COMPLITE))
            {
                ApplicationContainer.Instance.InitializeTutorialController();
            }
            InitStarBuilding();
            InitHistoryProgress();
        }
        #endregion


        #region Private methods
        private void InitEvents()
        {
            // Play click and first play each call InitMap before InitLevelController, because a
            // multicast delegate calls handlers in the order they were added.
            ApplicationContainer.Instance.EventHolder.OnPlayButtonClickEvent += InitMap;
            ApplicationContainer.Instance.EventHolder.OnPuzzleButtonClickEvent += InitPuzzle;
            ApplicationContainer.Instance.EventHolder.OnFirstPlayEvent += InitMap;
            ApplicationContainer.Instance.EventHolder.OnLoadMapControllerEvent += InitMap;
            ApplicationContainer.Instance.EventHolder.OnPlayButtonClickEvent += InitLevelController;
            ApplicationContainer.Instance.EventHolder.OnFirstPlayEvent += InitLevelController;
            ApplicationContainer.Instance.EventHolder.OnMirrorFragmentEvent += ApplyiFragmentMirror;
            ApplicationContainer.Instance.EventHolder.OnSplashScreenCompleteEvent += FirstEnterGame;
            ApplicationContainer.Instance.EventHolder.OnSetGamePausedEvent += SetPause;

        }
        private void InitMap()
        {
            ApplicationContainer.Instance.InitializeMap();
        }
        private void InitPuzzle()
        {
            ApplicationContainer.Instance.InitializePuzzleController();
        }
        private void InitStarBuilding()
        {
            ApplicationContainer.Instance.InitializeStarBuildingController();
        }
        private void InitLevelController()
        {
            ApplicationContainer.Instance.InitializeLevelController();
        }
        private void InitHistoryProgress()
        {
            ApplicationContainer.Instance.InitializeHistory();
        }
        private void DestroyObj(GameObject obj)
        {
            // Destroy is reached only for a non-null object.
            if (obj != null)
            {
                Destroy(obj);
            }
        }
        private void FirstEnterGame()
        {
            // The create-profile window opens only when the stored profile name is empty.
            if(ApplicationContainer.Instance.DataBaseHolder.Profiles.CurrentProfileNmae == string.Empty)
            {
                ApplicationContainer.Instance.EventHolder.OnShowCreateProfileWindow();
            }
        }
        /// <summary>
        /// The star cost is maxFragments times the fragment price; for example, 120 stars, price 10
        /// and 5 fragments leave 70 stars, and a chapter holding 3 fragments then holds 8.
        /// </summary>
        private void ApplyiFragmentMirror(int chapter, int maxFragments)
        {
            // This reads the current count before the write below, so that write stores the sum.
            int fragments = ApplicationContainer.Instance.DataBaseHolder.LevelDataController.GetMirrorFragments(chapter);
            int starCount = ApplicationContainer.Instance.DataBaseHolder.LevelDataController.GetStarCount();
            starCount -= maxFragments * ApplicationContainer.Instance.DataBaseHolder.LevelDataController.GetPriceMirrorFragment();
            ApplicationContainer.Instance.DataBaseHolder.LevelDataController.SetStarCount(starCount);
            ApplicationContainer.Instance.EventHolder.UpdateStarCount();
            ApplicationContainer.Instance.DataBaseHolder.LevelDataController.SetChapterFragment(chapter, fragments + maxFragments);
            ApplicationContainer.Instance.EventHolder.OnRfreshMirrorFragment();
        }
        private void SetPause(bool value)
        {
            m_isGamePaused = value;
            // A time scale of 0 stops scaled time, and unpausing sets it back to 1, not to any
            // earlier value.
            Time.timeScale = value ? 0 : 1;
        }
        #endregion
    }

}
