/*
 * Creates, drives and destroys the single active level. Load events look up a LevelModel, and
 * LoadForType then picks a level prefab from its TypeGP and Type, creates it once and initializes
 * it with the model. The hint and erase button events go to the current level: hints place
 * animated circles at the positions OnHint returns, and a flag blocks new hints until a circle
 * finishes. Unload and exit events destroy the circles and the level. Showing the main menu
 * detaches the load and button handlers.
 */
using System.Collections.Generic;
using Assets.Scripts.Core.Level.HO;
using Assets.Scripts.System.Application;
using Assets.Scripts.System.DataBase.Models.Level;
using Assets.Scripts.System.Tools;
using Assets.Scripts.Core.Level.MatchThree;
using Assets.Scripts.Core.Level.Memory;
using Assets.Scripts.Core.Level.Pepline;
using UnityEngine;

namespace Assets.Scripts.Core.Level
{
    /// <summary>
    /// Level controller class
    /// </summary>
    public class LevelController : MonoBehaviour
    {
        /// <summary>
        /// Level prefabs, one per kind of level, plus the hint circle prefab.
        /// </summary>
        [SerializeField] GameObject m_levelHOobj;
        [SerializeField] GameObject m_levelAssociationsObj;
        [SerializeField] GameObject m_levelMemoryObj;
        [SerializeField] GameObject m_hintCircleObject;
        [SerializeField] GameObject m_leveMatchThreeObject;
        [SerializeField] GameObject m_peplineLevelObject;
        /// <summary>
        /// The one live level. The Init methods only create a new one when this is null, so
        /// UnloadLevel must clear it before another kind loads. Otherwise the existing instance is
        /// initialized again with the new model.
        /// </summary>
        [SerializeField]LevelBase m_currentLevel;

        public LevelBase CurrentLevel
        {
            get
            {
                return m_currentLevel;
            }
        }
        LevelModel m_currentLevelModel;
        public LevelModel CurrentLevelModel
        {
            get
            {
                return m_currentLevelModel;
            }
        }

        /// <summary>
        /// True while a hint circle is showing. It stops a second hint from being spent during that
        /// time.
        /// </summary>
        bool m_isHintInProgress;
        bool m_isHint;
        /// <summary>
        /// Circles from the latest normal hint, kept so UnloadLevel can destroy them.
        /// </summary>
        List<AnimationEventHolder> m_hintObjects;

        public void Initialize()
        {
            // Keeps the controller alive across scene loads, so its subscriptions and the current
            // level survive them.
            DontDestroyOnLoad(gameObject);
            InitEvents();
        }

        private void InitEvents()
        {
            // UnInitEvents leaves these four in place, so they are removed before a repeated
            // Initialize adds them again.
            ApplicationContainer.Instance.EventHolder.OnShowAutoHintForFalseCardEvent -= ShowSkipButtonHintCircle;
            ApplicationContainer.Instance.EventHolder.OnUnloadLevelEvent -= UnloadLevel;
            ApplicationContainer.Instance.EventHolder.OnExitToMapEvent -= UnloadLevel;
            ApplicationContainer.Instance.EventHolder.OnShowMainMenuEvent -= UnInitEvents;
            ApplicationContainer.Instance.EventHolder.OnLevelLoadEvent += LoadLevel;
            ApplicationContainer.Instance.EventHolder.OnBonuselevelLoadEvent += LoadBonuseLevel;
            ApplicationContainer.Instance.EventHolder.OnHintButtonClickEvent += ShowHintCircle;
            ApplicationContainer.Instance.EventHolder.OnShowAutoHintForFalseCardEvent += ShowSkipButtonHintCircle;
            ApplicationContainer.Instance.EventHolder.OnEraseButtonClickEvent += EraseButtonClickAction;
            ApplicationContainer.Instance.EventHolder.OnUnloadLevelEvent += UnloadLevel;
			ApplicationContainer.Instance.EventHolder.OnExitToMapEvent += UnloadLevel;

            ApplicationContainer.Instance.EventHolder.OnShowMainMenuEvent += UnInitEvents;
        }

        /// <summary>
        /// Load level with key
        /// </summary>
        /// <param name="levelNumber"></param>
        private void LoadLevel(int levelNumber)
        {
            // Unloads the map first. The model is looked up by number with the HiddenObject
            // progress type.
            ApplicationContainer.Instance.EventHolder.OnUnloadMap();
            m_currentLevelModel = ApplicationContainer.Instance.DataBaseHolder.LevelDataController.GetLevelModel(levelNumber, ProgresType.HiddenObject);
            LoadForType(m_currentLevelModel.TypeGP);
        }

        private void LoadBonuseLevel(int levelNumber, int index)
        {
            ApplicationContainer.Instance.EventHolder.OnUnloadMap();
            // The bonus index is a position in the sublevel list for the current progress type. It
            // is not the sublevel's IndexBonuseLevel.
            m_currentLevelModel = ApplicationContainer.Instance.DataBaseHolder.LevelDataController.GetLevelModel(levelNumber, ProgresType.HiddenObject).GetSubLevels(ApplicationContainer.Instance.DataBaseHolder.LevelDataController.CurrentProgresType)[index];
            LoadForType(m_currentLevelModel.TypeGP);
        }

        private void LoadForType(string type)
        {
            // TypeGP picks the family and Type picks the prefab. An unknown TypeGP, or an "All"
            // level with any other Type, loads no level.
            switch (type)
            {
                case "HiddenObject":
                    if (m_currentLevelModel.Type == "associations")
                        InitAssociations();
                    else
                        InitHO();
                    break;
                case "MatchThree":
                    InitMatchThree();
                    break;
                case "All":
                    if (m_currentLevelModel.Type == "memory")
                        InitMemory();
                    if (m_currentLevelModel.Type == "pepline")
                        InitPepline();
                    if (m_currentLevelModel.Type == "matchthree")
                        InitMatchThree();
                    break;
            }
        }

        /// <summary>
        /// Loed hidden objects
        /// </summary>
        private void InitHO()
        {
            if (m_currentLevel == null)
            {
                // Reuses the existing level when one is present, whatever its kind.
                m_currentLevel = Instantiate(m_levelHOobj, transform).GetComponent<LevelHO>();
            }

            m_currentLevel.Initialize(m_currentLevelModel);
        }

        private void InitAssociations()
        {
            if (m_currentLevel == null)
            {
                m_currentLevel = Instantiate(m_levelAssociationsObj, transform).GetComponent<LevelAssociations>();
            }

            m_currentLevel.Initialize(m_currentLevelModel);
        }

        /// <summary>
        /// Load match three objects
        /// </summary>
        private void InitMatchThree()
        {
            if (m_currentLevel == null)
            {
                m_currentLevel = Instantiate(m_leveMatchThreeObject, transform).GetComponent<LevelMatchThree>();
            }

            m_currentLevel.Initialize(m_currentLevelModel);
        }

        /// <summary>
        /// Load match memory objects
        /// </summary>
        private void InitMemory()
        {
            if (m_currentLevel == null)
            {
                m_currentLevel = Instantiate(m_levelMemoryObj, transform).GetComponent<LevelMemory>();
            }

            m_currentLevel.Initialize(m_currentLevelModel);
        }

        private void InitPepline()
        {
            if (m_currentLevel == null)
            {
                m_currentLevel = Instantiate(m_peplineLevelObject, transform).GetComponent<LevelPepline>();
            }

            m_currentLevel.Initialize(m_currentLevelModel);
        }

        /// <summary>
        /// Show hint circle for hidden object
        /// </summary>
        private void ShowHintCircle()
        {
            // In a hidden object level where a false card is showing and hints remain, the circle
            // goes over the skip button instead. No hint is spent, because only HintCount is read
            // here.
            if ((m_currentLevel is LevelHO) && (m_currentLevel as LevelHO).HasFalseCard && (m_currentLevel as LevelHO).CardsController.IsFalseCard && m_currentLevel.HintCount > 0)
            {
                ShowSkipButtonHintCircle();
                return;
            }

            // Short-circuit order matters. When a hint is already running, CanUseHint is never
            // called, so no hint is spent. The "no_hint" sound plays only when the hints have run
            // out.
            if (m_isHintInProgress || !m_currentLevel.CanUseHint())
            {
                if (!m_isHintInProgress)
                {
                    ApplicationContainer.Instance.AudioController.PlaySound("no_hint");
                }
                return;
            }

            m_isHintInProgress = true;
            ApplicationContainer.Instance.AudioController.PlaySound("hint work");
            m_hintObjects = new List<AnimationEventHolder>();
            // Creates one circle per position, with z set to 1.
            foreach (var value in m_currentLevel.OnHint()) // Object hint by level type
            {
                AnimationEventHolder aih = Instantiate(m_hintCircleObject, transform).GetComponent<AnimationEventHolder>();
                // Any circle that finishes clears the in-progress flag, even when several are
                // showing.
                aih.OnFinish += HideHint;
                aih.transform.position = new Vector3(value.x, value.y, 1f);
                m_hintObjects.Add(aih);
            }
        }

        /// <summary>
        /// Also reached directly from the false-card auto-hint event. It never changes the hint
        /// count.
        /// </summary>
        private void ShowSkipButtonHintCircle()
        {
            m_isHintInProgress = true;
            ApplicationContainer.Instance.AudioController.PlaySound("hint work");
            AnimationEventHolder aih = Instantiate(m_hintCircleObject, transform).GetComponent<AnimationEventHolder>();
            aih.OnFinish += HideHint;
            aih.transform.position = new Vector3(ApplicationContainer.Instance.UIController.SkipButtonPosition.x, ApplicationContainer.Instance.UIController.SkipButtonPosition.y,1);
        }

        /// <summary>
        /// Erase button click
        /// </summary>
        private void EraseButtonClickAction()
        {
            // On the first erase, a tutorial step flag is stored and that tutorial step is closed.
            // After that, erase is activated directly. If no erases are left, the "no_hint" sound
            // plays.
            if (m_currentLevel.CanUseErase())
            {
                if (!ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 114))
                {
                    ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 114, 1);
                    ApplicationContainer.Instance.EventHolder.OnCloseStep();
                    ApplicationContainer.Instance.EventHolder.OnShowMatchThreeTutorial(null, false);
                }
                ApplicationContainer.Instance.EventHolder.OnEraseActivate();
            }
            else 
            {
                ApplicationContainer.Instance.AudioController.PlaySound("no_hint");
            }
        }

        /// <summary>
        /// Hide hint circle
        /// </summary>
        private void HideHint()
        {
            m_isHintInProgress = false;
        }

        /// <summary>
        /// Unload level
        /// </summary>
        private void UnloadLevel()
        {
            // Does nothing when no level is loaded.
            if (m_currentLevel == null)
            {
                return;
            }
            if (m_hintObjects != null)
            {
                foreach (var value in m_hintObjects)
                {
                    // A circle may already have been destroyed, so Unity's null check skips those.
                    if (value != null)
                    {
                        Destroy(value.gameObject);
                    }
                }
            }
            m_currentLevel.UnloadData();
            Destroy(m_currentLevel.gameObject);
            // Clearing these fields makes the next load create a fresh level and lets a new hint
            // start.
            m_currentLevel = null;
            m_currentLevelModel = null;
            m_isHintInProgress = false;
        }

        private void UnInitEvents()
        {
            // Removes the handlers that InitEvents does not remove before adding them again.
            ApplicationContainer.Instance.EventHolder.OnLevelLoadEvent -= LoadLevel;
            ApplicationContainer.Instance.EventHolder.OnBonuselevelLoadEvent -= LoadBonuseLevel;
            ApplicationContainer.Instance.EventHolder.OnHintButtonClickEvent -= ShowHintCircle;
            ApplicationContainer.Instance.EventHolder.OnShowMainMenuEvent -= UnloadLevel;
            ApplicationContainer.Instance.EventHolder.OnEraseButtonClickEvent -= EraseButtonClickAction;
        }
    }
}
