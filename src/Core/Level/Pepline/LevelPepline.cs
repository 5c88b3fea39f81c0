/*
 * Runs a pipe-rotation puzzle level: PeplineBuilder fills the field lists, then each finished
 * rotation re-runs colour propagation from the start pieces. Colour flows from start pieces
 * through Peplet.ChetTriger, which reports each finish piece's colour match back through
 * OnCheckFinish. A win is declared only once every finish entry in m_fishItems is true. Two timers
 * share the work: m_timer is the level clock shown in the panel, and m_timNOP delays each check by
 * 0.2 s. m_blocker and m_isBlockerShowed lock input while checks, tutorials or the win screen are
 * active.
 */
using System;
using Assets.Scripts.Core.Level.Builders;
using Assets.Scripts.DataTools;
using Assets.Scripts.System.Application;
using Assets.Scripts.System.DataBase.Models.Level;
using Assets.Scripts.System.Tools;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using Random = UnityEngine.Random;

namespace Assets.Scripts.Core.Level.Pepline
{
    public class LevelPepline : LevelBase
    {
        #region Members

        [SerializeField] private List<Sprite> m_spritesBack;
        [SerializeField] private GameObject m_blocker;
        [SerializeField] private List<GameObject> m_peplitesObject;

        [SerializeField] private List<PeplineItem> m_startItems;
        /// <summary>
        /// Maps each finish piece to whether its last colour check matched; CheckItems resets every
        /// entry to false before propagating, and CheckFinish fills them back in.
        /// </summary>
        [SerializeField] private Dictionary<PeplineItem, bool> m_fishItems;
        [SerializeField] private List<PeplineItem> m_CheckItems;
        /// <summary>
        /// Guards ShowBlock so the blocker is activated once; every path that hides m_blocker also
        /// resets this flag.
        /// </summary>
        private bool m_isBlockerShowed;

        private float[,] m_fild;
        [SerializeField] private List<PeplineItem> m_fildLogic;
        private PeplineBuilder m_builder;

        private LevelModel m_currentLevelModel;
        /// <summary>
        /// m_timer is the level clock; m_timNOP is only used as a one-shot 0.2 s delay before the
        /// connection check in CheckItems.
        /// </summary>
        private Timer m_timer;
        private Timer m_timNOP;


        private bool m_isWin;
        #endregion

        public LevelPepline()
        {
        }

        /// <summary>
        /// InitEvents must run before OnBuildLevelComplite is raised, otherwise BuildLevelComplit
        /// would miss the event and the level intro would never be shown.
        /// </summary>
        public override void Initialize(LevelModel levelModel)
        {
			ApplicationContainer.Instance.EventHolder.OnShowLoadingScreen(null);
			m_currentLevelModel = levelModel;
            ApplicationContainer.Instance.AudioController.PlayRandomMusic();

            m_fildLogic = new List<PeplineItem>();
            m_startItems = new List<PeplineItem>();
            m_fishItems = new Dictionary<PeplineItem, bool>();
            m_fild = new float[
                ApplicationContainer.Instance.GlobalConst.SIZE_PEPLINE_FIELD.x,
                ApplicationContainer.Instance.GlobalConst.SIZE_PEPLINE_FIELD.y];
            m_builder = new PeplineBuilder();
            // Build fills the three collections passed in (field pieces, start pieces, finish map)
            // and takes GetSprite to pick background sprites.
            m_builder.Build(levelModel, m_peplitesObject, transform, m_fildLogic, m_startItems, m_fishItems, GetSprite);
            m_timer = AddTimer();
            m_timNOP = AddTimer();

            base.Initialize(levelModel);
            InitEvents();

			ApplicationContainer.Instance.EventHolder.OnBuildLevelComplite();

            // m_CheckItems is only appended to here, never cleared, so a repeated Initialize
            // adds the mix segments again on top of earlier entries.
            foreach (var temp in m_fildLogic)
                if (temp.IsMix)
                    m_CheckItems.Add(temp);

            StartCoroutine(Check());

            // m_timer was just created by AddTimer, so the else branch runs here; removing
            // ChangeLevelTime before the += at the end keeps exactly one subscription when this
            // code runs again.
            if (m_timer == null)
            {
                m_timer = AddTimer();
            }
            else
            {
                m_timer.OnChangeTimEvent -= ChangeLevelTime;
                m_timer.Stop();
            }

            // Mode 0 runs an untimed clock; mode 1 uses the level time as is; higher modes shorten
            // it, e.g. Time 120 with HARD_MOD_COOFICIENT 0.25 gives 120 - 30 = 90 seconds.
            if (ApplicationContainer.Instance.DataBaseHolder.Profiles.CurrentProfile.Mode > 0)
            {
                var levelTime = ApplicationContainer.Instance.DataBaseHolder.Profiles.CurrentProfile.Mode == 1
                    ? this.m_currentLevelModel.Time
                    : this.m_currentLevelModel.Time - (this.m_currentLevelModel.Time *
                                                       ApplicationContainer.Instance.GlobalConst.HARD_MOD_COOFICIENT);

                this.m_timer.Init(levelTime, () =>
                {
                    LoseLevel(LocalizationManager.GetTranslation("common/ho_time_over"));
                });
            }
            else
            {
                this.m_timer.Init();
            }

            this.m_timer.OnChangeTimEvent += ChangeLevelTime;
        }

        /// <summary>
        /// Rebuilds the level in place from the stored model; events stay subscribed from
        /// InitEvents, so unlike Initialize this does not subscribe again.
        /// </summary>
        public override void OnRestart()
        {
            ApplicationContainer.Instance.EventHolder.OnShowLoadingScreen(null);

            // Raised before the rebuild so the pieces of the previous layout are removed before
            // PeplineBuilder creates new ones.
            ApplicationContainer.Instance.EventHolder.OnDestroyItem();
            m_fildLogic = new List<PeplineItem>();
            m_startItems = new List<PeplineItem>();
            m_fishItems = new Dictionary<PeplineItem, bool>();
            m_fild = new float[
                ApplicationContainer.Instance.GlobalConst.SIZE_PEPLINE_FIELD.x,
                ApplicationContainer.Instance.GlobalConst.SIZE_PEPLINE_FIELD.y];
            m_builder = new PeplineBuilder();
            m_builder.Build(m_currentLevelModel, m_peplitesObject, transform, m_fildLogic, m_startItems, m_fishItems, GetSprite);
            m_CheckItems.Clear();
            // Without resetting m_isWin, the delayed check in CheckItems would keep the blocker up
            // forever after a previous win.
            m_isWin = false;

			ApplicationContainer.Instance.EventHolder.OnBuildLevelComplite();

            foreach (var temp in m_fildLogic)
                if (temp.IsMix)
                    m_CheckItems.Add(temp);

            StartCoroutine(Check());

            if (m_timer == null)
            {
                m_timer = AddTimer();
            }
            else
            {
                m_timer.OnChangeTimEvent -= ChangeLevelTime;
                m_timer.Stop();
            }

            if (ApplicationContainer.Instance.DataBaseHolder.Profiles.CurrentProfile.Mode > 0)
            {
                var levelTime = ApplicationContainer.Instance.DataBaseHolder.Profiles.CurrentProfile.Mode == 1
                    ? this.m_currentLevelModel.Time
                    : this.m_currentLevelModel.Time - (this.m_currentLevelModel.Time *
                                                       ApplicationContainer.Instance.GlobalConst.HARD_MOD_COOFICIENT);

                this.m_timer.Init(levelTime, () =>
                {
                    LoseLevel(LocalizationManager.GetTranslation("common/ho_time_over"));
                });
            }
            else
            {
                this.m_timer.Init();
            }

            this.m_timer.OnChangeTimEvent += ChangeLevelTime;
            // Called last, after the new field and timer are set up, rather than base.Initialize.
            base.OnRestart();
        }

        protected override void LoseLevel(string message)
        {
            base.LoseLevel(message);
        }
        /// <summary>
        /// Formats seconds as m:ss, e.g. 125.7 becomes (int)125 / 60 = 2 and 125 % 60 = 5, shown as
        /// "2:05".
        /// </summary>
        private void ChangeLevelTime(float currentTime)
        {
            ApplicationContainer.Instance.EventHolder.OnChangeTimInIngamePanel(
                $"{(int)currentTime / 60}:{(int)currentTime % 60:00}");
        }

        #region Check/Construct field

        /// <summary>
        /// Waits 0.1 s for trigger contacts to register, then for each start piece keeps turning
        /// whatever piece touches its first element by -90 degrees. It clears the contact each time
        /// and stops once no new contact has been recorded after a 0.1 s step.
        /// </summary>
        private IEnumerator Check()
        {
            yield return new WaitForSeconds(0.1f);

            foreach (PeplineItem i in m_startItems)
            {
                while (i.Elements[0].Elements[0].triggerPeplet != null)
                {
                    Peplet temp = i.Elements[0].Elements[0].triggerPeplet;
                    // Clearing the contact first is what ends the loop: it repeats only if the
                    // rotated piece produces a fresh OnTriggerEnter2D within the wait.
                    i.Elements[0].Elements[0].triggerPeplet = null;
                    temp.MyItem.transform.localRotation =
                        Quaternion.Euler(new Vector3(0f, 0f, temp.MyItem.transform.localRotation.eulerAngles.z - 90f));
                    yield return new WaitForSeconds(0.1f);
                }
            }
        }

        #endregion

        #region Event

        private void InitEvents()
        {
			ApplicationContainer.Instance.EventHolder.OnRotatePepletEvent += CheckItems;
			ApplicationContainer.Instance.EventHolder.OnPepletClickEvent += ShowBlock;
			ApplicationContainer.Instance.EventHolder.OnRotatePepletStartEvent += InitDefaults;
			ApplicationContainer.Instance.EventHolder.OnCheckFinishEvent += CheckFinish;
			ApplicationContainer.Instance.EventHolder.OnReloadButtonClickEvent += OnRestart;
			ApplicationContainer.Instance.EventHolder.OnBuildLevelCompliteEvent += BuildLevelComplit;
			ApplicationContainer.Instance.EventHolder.OnSetTutorialStepEvent += ShowTurorial;
            // This resume handler and the tutorial-step handler are removed in UnInitEvent.
            ApplicationContainer.Instance.EventHolder.OnResumePipelineTimerEvent += ResumeTimer;
        }

        /// <summary>
        /// Random.Range with int bounds excludes the maximum, so any index 0..Count-1 can be
        /// picked; m_spritesBack must not be empty.
        /// </summary>
        private Sprite GetSprite()
        {
            return m_spritesBack[Random.Range(0, m_spritesBack.Count)];
        }

        private void DisableRotate()
        {
            foreach (var pep in m_fildLogic)
                pep.ScipRotate();
        }

        private void AddCheckedElenet(PeplineItem item)
        {
            m_CheckItems.Add(item);
        }

        /// <summary>
        /// Handles the start of a rotation: clickable BoxColliders on middle pieces are turned off
        /// so no other piece can be clicked mid-turn, and every piece drops its checked state and
        /// recorded contacts.
        /// </summary>
        private void InitDefaults()
        {
            foreach (PeplineItem pep in m_fildLogic)
            {
                if (!pep.IsStart && !pep.IsFinish)
                    pep.GetComponent<BoxCollider>().enabled = false;
                pep.InitDefaults();
                pep.IsCheck = false;
            }
        }

        /// <summary>
        /// Handles the end of a rotation: colours and colliders are reset at once, and the
        /// propagation itself runs after the 0.2 s m_timNOP delay. The delay gives OnTriggerEnter2D
        /// time to record the contacts of the re-enabled colliders before ChekElements reads them.
        /// </summary>
        private void CheckItems()
        {
            // The first finished rotation marks tutorial step 51 as done and resumes the clock,
            // which the tutorial flow leaves to this point.
            if (!ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(
                ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 51))
            {
                ApplicationContainer.Instance.DataBaseHolder.GameState
                    .SetState(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 51, 1);

                m_timer.Resume();
            }

            foreach (PeplineItem pep in m_fildLogic)
            {
                if (!pep.IsStart && !pep.IsFinish)
                    pep.ResetColor();
            }

            foreach (PeplineItem temp in m_fildLogic)
                temp.TurnOnColliders();

            float time = 0.2f;
            m_timNOP.Init(time, () =>
            {
                // A fresh dictionary is built because a Dictionary cannot be changed while it is
                // enumerated; all finish pieces start as unmatched for this round.
                Dictionary<PeplineItem, bool> temp = new Dictionary<PeplineItem, bool>();
                foreach (KeyValuePair<PeplineItem, bool> item in m_fishItems)
                    temp.Add(item.Key, false);
                m_fishItems = temp;


                // Start pieces propagate first, then mix pieces that an earlier pass made active
                // push their blended colour onward.
                foreach (PeplineItem pepline in m_startItems)
                    pepline.ChekElements(pepline);

                foreach (PeplineItem item in m_CheckItems)
                    if (item.Elements[0].isActive)
                        item.ChekElements(item);
                foreach (PeplineItem pep in m_fildLogic)
                    if (!pep.IsStart && !pep.IsFinish)
                    {
                        pep.SetFluidColor();
                        pep.GetComponent<BoxCollider>().enabled = true;
                    }

                // After a win, OnComplete has raised the blocker, so it must stay up even though
                // this delayed callback still runs.
                if (!m_isWin)
                {
                    m_isBlockerShowed = false;
                    m_blocker.SetActive(false);
                }
            });
        }

        /// <summary>
        /// Records one finish piece's result and declares the win only when no entry is false; with
        /// an empty map, the first call already completes the level.
        /// </summary>
        private void CheckFinish(PeplineItem item, bool flag)
        {
            m_fishItems[item] = flag;
            foreach (KeyValuePair<PeplineItem, bool> it in m_fishItems)
                if (it.Value == false)
                    return;
            m_timer.Stop();

            ApplicationContainer.Instance.AudioController.PlaySound("pipeline/win");

            OnComplete();
        }

        /// <summary>
        /// Sets m_isWin first so the pending CheckItems callback leaves the blocker up, then
        /// computes the displayed score, the saved score and the star count.
        /// </summary>
        public override void OnComplete()
        {
            m_isWin = true;

            this.ShowBlock();

            float scoreTemp = m_currentLevelModel.TotalScore *
                              ApplicationContainer.Instance.GlobalConst.NEEDE_SCORE_FOR_ONE_STAR;

            if (ApplicationContainer.Instance.DataBaseHolder.Profiles.CurrentProfile.Mode > 0)
            {
                // Timed modes add 80 points per second of CurrentTime, e.g. scoreTemp 500 and
                // CurrentTime 30.5 give 500 + 2440 = 2940.
                m_score = (int)scoreTemp + (int)(this.m_timer.CurrentTime * 80);
                m_scoreLevelComplete = m_score;
            }
            else
            {
                // Sorted descending, so index 0 is the best bot; the player is placed 150 points
                // above it, which needs at least one bot score.
                m_currentLevelModel.BotScore.Sort((a, b) => b.Value - a.Value);
                m_score = m_currentLevelModel.BotScore[0].Value + 150;
                // The saved score uses Time minus CurrentTime clamped to 0..Time, e.g. Time 100
                // and CurrentTime 40 add 60 * 80 = 4800 to scoreTemp.
                m_scoreLevelComplete = (int)scoreTemp + (int)(Mathf.Clamp(m_currentLevelModel.Time - this.m_timer.CurrentTime, 0, m_currentLevelModel.Time) * 80);
            }

            // Stars are based on m_score with strict comparisons: above the three-star threshold
            // gives 3, above the two-star threshold gives 2, otherwise 1.
            int star = m_currentLevelModel.TotalScore *
                       ApplicationContainer.Instance.GlobalConst.NEEDE_SCORE_FOR_THREE_STAR < m_score
                ? 3
                : m_currentLevelModel.TotalScore *
                  ApplicationContainer.Instance.GlobalConst.NEEDE_SCORE_FOR_TWO_STAR < m_score
                    ? 2
                    : 1;

            m_levelData.Score = m_scoreLevelComplete;
            m_levelData.LevelNumber = m_currentLevelModel.LevelNumber;
            m_levelData.BotScore = m_currentLevelModel.BotScore;
            m_levelData.StarCount = star;

            base.OnComplete();
        }

        /// <summary>
        /// Mirrors InitEvents one for one, so the singleton EventHolder keeps no handlers pointing
        /// at this level after unloading.
        /// </summary>
        private void UnInitEvent()
        {
            ApplicationContainer.Instance.EventHolder.OnRotatePepletEvent -= CheckItems;
            ApplicationContainer.Instance.EventHolder.OnPepletClickEvent -= ShowBlock;
            ApplicationContainer.Instance.EventHolder.OnRotatePepletStartEvent -= InitDefaults;
            ApplicationContainer.Instance.EventHolder.OnReloadButtonClickEvent -= OnRestart;
            ApplicationContainer.Instance.EventHolder.OnCheckFinishEvent -= CheckFinish;
            ApplicationContainer.Instance.EventHolder.OnBuildLevelCompliteEvent -= BuildLevelComplit;
            ApplicationContainer.Instance.EventHolder.OnSetTutorialStepEvent -= ShowTurorial;
            ApplicationContainer.Instance.EventHolder.OnResumePipelineTimerEvent -= ResumeTimer;
        }

        public override void UnloadData()
        {
            ApplicationContainer.Instance.EventHolder.OnDestroyItem();
            UnInitEvent();
            base.UnloadData();
        }

        /// <summary>
        /// Calling this twice has no further effect; only code that also clears m_isBlockerShowed
        /// lets it show the blocker again.
        /// </summary>
        private void ShowBlock()
        {
            if (m_isBlockerShowed)
                return;
            m_isBlockerShowed = true;
            m_blocker.SetActive(true);
        }
        /// <summary>
        /// Runs after the build event; if there is no loading screen, the intro and tutorial are
        /// never started from here.
        /// </summary>
        private void BuildLevelComplit()
        {
			if (ApplicationContainer.Instance.UIController.Loadingscreen != null)
				ApplicationContainer.Instance.UIController.Loadingscreen.OnLoadingStart(ShowLevelBegin);
        }
        /// <summary>
        /// The clock is paused while the level-begin panel is up; closing it unlocks input,
        /// restarts the clock and moves on to the tutorial.
        /// </summary>
        private void ShowLevelBegin()
        {
            m_timer.Stop();
			ApplicationContainer.Instance.EventHolder.OnShowLevelBegin(m_currentLevelModel.Type, new List<string>(),
				() =>
				{
                    m_blocker.SetActive(false);
                    m_timer.Resume();
					ShowTurorial ();
				});
        }
        /// <summary>
        /// Shows the first unseen tutorial step, keyed by TUTORIAL_STEP_NUMBER + 50 and + 51, and
        /// otherwise just unlocks input and resumes the clock. Because it is also subscribed to
        /// OnSetTutorialStepEvent, it runs again as steps advance.
        /// </summary>
        private void ShowTurorial()
        {
            if (!ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(
                    ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 50))
            {
				ShowBlock ();
				m_timer.Stop();
                TutorialData td0 = new TutorialData
                {
                    objects = null,
                    Indexes = null,
                    Texts = new List<string>
                    {
                        LocalizationManager.GetTranslation(
                            string.Format("Tutorial/Tutorial_step_{0}_{1}", 50, 0)),
                        LocalizationManager.GetTranslation(
                            string.Format("Tutorial/Tutorial_step_{0}_{1}", 50, 1))
                    },
                    Z = ApplicationContainer.Instance.GlobalConst.TUTORIAL_OBJECT_Z,
                    Step = 50
                };
                ApplicationContainer.Instance.EventHolder.OnShowTutorial(td0);
            }
            else if (!ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(
                ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 51))
            {
				Debug.Log ("show 51");
				// Input is unlocked here so the player can perform the rotation the arrow points
				// at; the clock is not touched and CheckItems resumes it once step 51 is recorded.
				m_isBlockerShowed = false;
				m_blocker.SetActive(false);
				List<GameObject> go = new List<GameObject>();
				// The arrow targets the fifteenth field piece, so the layout must contain at least
				// 15 items.
				go.Add(m_fildLogic[14].gameObject);
				TutorialData td1 = new TutorialData
				{
					objects = go.ToArray(),
					Indexes = null,
					Texts = new List<string>
					{
						LocalizationManager.GetTranslation(
							string.Format("Tutorial/Tutorial_step_{0}", 51))
					},
					Z = ApplicationContainer.Instance.GlobalConst.TUTORIAL_OBJECT_Z,
					Step = 51,
					IsArrow = true
				};
				ApplicationContainer.Instance.EventHolder.OnShowTutorial(td1);
            }
            else
            {
                m_isBlockerShowed = false;
                m_blocker.SetActive(false);
                m_timer.Resume();
            }
            
        }

        private void ResumeTimer()
        {
            m_timer.Resume();
        }
        #endregion
    }
}
