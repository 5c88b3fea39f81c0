/*
 * Drives one level marker on the chapter map. It reads the level's stored score and type, picks a
 * locked, unplayed or completed sprite, and shows up to three stars. On click it loads the level,
 * shows a chapter history screen, or fans out bonus sub-level markers. Initialize must run first:
 * it subscribes to the shared event holder, and OnDestroy unsubscribes. A score of exactly zero
 * means unlocked but unplayed, which plays a one-time unlock animation recorded in the game state.
 * While any marker's unlock animation runs, every subscribed marker is made not ready, so clicks
 * are refused until it completes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Assets.Scripts.System.Application;
using I2.Loc;
using Assets.Scripts.System.Tools;
using Assets.Scripts.DataTools;
using UnityEngine.UI;

namespace Assets.Scripts.Core.Map
{
    public class MapElement : MonoBehaviour
    {
        /// <summary>
        /// Level key used for the score lookup, the level model, the game-state keys built below,
        /// and the level load request.
        /// </summary>
        [SerializeField] private int m_levelNumber;

        [SerializeField] private SpriteRenderer m_sprite;
        [SerializeField] private Sprite m_compliteSprite;
        [SerializeField] private Sprite m_dontComliteSprite;
        [SerializeField] private Sprite m_lockSprite;

        [SerializeField] private GameObject m_stars;
        [SerializeField] private SpriteRenderer m_star_1;
        [SerializeField] private SpriteRenderer m_star_2;
        [SerializeField] private SpriteRenderer m_star_3;
        [SerializeField] private AnimationEventHolder m_animUnlook;

        [SerializeField] private TMPro.TextMeshPro m_text;

        [SerializeField] private GameObject m_bonuseItemOnj;
        /// <summary>
        /// Filled only by InitBonuse; OnClick addresses entries 0, 1 and 2 directly when fanning
        /// them out.
        /// </summary>
        private List<BonuseMapElement> m_bonuseLevels = new List<BonuseMapElement>();
        /// <summary>
        /// Gates OnClick: false while locked or while any unlock animation is running.
        /// </summary>
        private bool m_isRedy;
        private string m_typLevel = string.Empty;
        /// <summary>
        /// Stays -1 until Initialize reads the stored score. Negative means locked, zero means
        /// unlocked but unplayed, and positive means completed; for bonus levels the fractional
        /// part also carries the sub-level index.
        /// </summary>
        private float m_score = -1;
        /// <summary>
        /// Local distance each bonus sub-marker travels from the centre when fanned out.
        /// </summary>
        private float m_offsetBonusElements = 1f;
        private bool m_isActiveBonuse = false;
        /// <summary>
        /// When set, a zero-score marker does not unlock in InittState and waits for the puzzle
        /// fade event instead.
        /// </summary>
        private bool m_isActiveAfterPuzzle = false;

        #region MonoBehaviour

        /// <summary>
        /// Order matters: the OnFinish handler, score, deferral flag and type must all be set
        /// before InittState, because InittState may start the unlock animation at once and reads
        /// every one of them.
        /// </summary>
        public void Initialize(string number, bool isActiveAfterPuzzle = false)
        {
            InitEvent();
            m_text.text = number;
            m_text.color = new Color32(255, 214, 51, 255);
            m_animUnlook.OnFinish += OnAnimLockFinish;
            m_score = ApplicationContainer.Instance.DataBaseHolder.LevelDataController.GetScore(m_levelNumber);
            m_isActiveAfterPuzzle = isActiveAfterPuzzle;
            m_stars.SetActive(false);

            // The level model is always looked up under the HiddenObject progress type, whatever
            // progress type is current.
            m_typLevel = ApplicationContainer.Instance.DataBaseHolder.LevelDataController.GetLevelModel(m_levelNumber, ProgresType.HiddenObject).Type;

            InittState();
            if (m_typLevel == "bonuse")
            {
                InitBonuse();
            }
        }

        /// <summary>
        /// Click On Map Item
        /// </summary>
        public void OnClick()
        {
            // The first ready click on a level listed for chapter-start history only shows the
            // history and returns. ShowHistoryOnFirstChapterLevel stores the key, so the next
            // click goes on to load the level.
            if (m_isRedy && ApplicationContainer.Instance.GlobalConst.LEVEL_NUMBERS_FOR_HISTORY_ON_START_CHAPTER.Contains(m_levelNumber) && !ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.START_CHAPTER_HISTORY + m_levelNumber))
            {
                ShowHistoryOnFirstChapterLevel(m_levelNumber);
                return;
            }

            // Tutorial handling runs before the ready check, so tutorial steps advance even when
            // the marker is locked. Once step 2 is recorded, both later branches raise
            // OnCloseStep.
            if (ApplicationContainer.Instance.TutorialController.IsActive)
            {
                if (!ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 2))
                {
                    ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 2, 1);
                    ApplicationContainer.Instance.EventHolder.OnCloseStepTutorial();
                    ApplicationContainer.Instance.EventHolder.OnReloadIngamePanel();
                }
                else
                if (ApplicationContainer.Instance.TutorialController.IsActive
                    && ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 5)
                    && ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 6))
                {
                    ApplicationContainer.Instance.EventHolder.OnCloseStep();
                }
                else if (ApplicationContainer.Instance.TutorialController.IsActive)
                {
                    ApplicationContainer.Instance.EventHolder.OnCloseStep();
                }
            }

            // Locked or mid-animation markers show a localized tip and stop here.
            if (!m_isRedy)
            {
                ApplicationContainer.Instance.UIController.ShowTips(LocalizationManager.GetTranslation("common/no_level_access"), null);
                return;
            }

            // A bonus marker toggles instead of loading: the first click moves sub-markers 0, 1
            // and 2 right, down and left by the offset, and the next click pulls all of them back
            // to the centre. Z stays 1 in both cases.
            if (m_typLevel == "bonuse")
            {
                if (!m_isActiveBonuse)
                {
                    m_isActiveBonuse = true;
                    ApplicationContainer.Instance.AudioController.PlaySound("map/map_level_btn_over");
                    m_bonuseLevels[0].MoveTo(new Vector3(m_offsetBonusElements, 0, 1), () =>
                    {
                    });
                    m_bonuseLevels[1].MoveTo(new Vector3(0, m_offsetBonusElements * -1, 1), () =>
                    {
                    });
                    m_bonuseLevels[2].MoveTo(new Vector3(m_offsetBonusElements * -1, 0, 1), () =>
                    {
                    });
                }
                else
                {
                    m_isActiveBonuse = false;
                    ApplicationContainer.Instance.AudioController.PlaySound("map/map_level_btn_over");

                    foreach (var item in m_bonuseLevels)
                    {
                        item.MoveTo(new Vector3(0, 0, 1), () =>
                        {
                        });
                    }
                }
            }
            else
            if (ApplicationContainer.Instance.DataBaseHolder.LevelDataController.CurrentProgresType == ProgresType.HiddenObject && m_levelNumber == 11 && ApplicationContainer.Instance.IsSurvey)
            {
                // In survey builds, level 11 of hidden-object progress shows a fixed demo-end
                // message instead of loading, and closing the message returns to the main menu.
                ApplicationContainer.Instance.UIController.ShowMessageDialog("You successfully completed demo version of Hiddenverse: Witch's Tales 2. Please take a few minutes to fill out the survey after exiting the game! Thank you for playing and we hope you had a good playing experience.", () =>
                {
                    ApplicationContainer.Instance.EventHolder.OnShowMainMenu();
                });
            }
            else
            {
                ApplicationContainer.Instance.AudioController.PlaySound("map/map_level_btn_click");
                ApplicationContainer.Instance.EventHolder.OnLevelLoad(m_levelNumber);
            }
        }
        #endregion MonoBehaviour

        #region Private

        /// <summary>
        /// These handlers stay on the shared event holder until UnInitEvent runs in OnDestroy;
        /// otherwise a destroyed marker would still be invoked.
        /// </summary>
        private void InitEvent()
        {
            ApplicationContainer.Instance.EventHolder.OnAnimUnlockStartEvent += StartAnimUnlock;
            ApplicationContainer.Instance.EventHolder.OnAnimUnlockCompliteEvent += CompliteAnimUnlock;
            ApplicationContainer.Instance.EventHolder.OnPuzzleFadeFinishEvent += UnlockChapterItemAfterPuzzle;
        }

        private void UnInitEvent()
        {
            ApplicationContainer.Instance.EventHolder.OnAnimUnlockStartEvent -= StartAnimUnlock;
            ApplicationContainer.Instance.EventHolder.OnAnimUnlockCompliteEvent -= CompliteAnimUnlock;
            ApplicationContainer.Instance.EventHolder.OnPuzzleFadeFinishEvent -= UnlockChapterItemAfterPuzzle;
        }

        /// <summary>
        /// Rebroadcasts the end of this marker's lock animation so that every marker's
        /// CompliteAnimUnlock runs.
        /// </summary>
        private void OnAnimLockFinish()
        {
            ApplicationContainer.Instance.EventHolder.OnAnimUnlockComplite();
        }

        /// <summary>
        /// Raises the start event first, so all markers, this one included, become not ready. It
        /// then stores the played key so the animation never replays, and plays it. The key joins
        /// the constant, an underscore, the current progress type and the level number; InittState
        /// and UnlockChapterItemAfterPuzzle rebuild the same expression.
        /// </summary>
        private void UnlockChapterItem()
        {
            ApplicationContainer.Instance.EventHolder.OnAnimUnlockStart();
            ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(ApplicationContainer.Instance.GlobalConst.ANIM_UNLOK_PLAYED + "_" + ApplicationContainer.Instance.DataBaseHolder.LevelDataController.CurrentProgresType + m_levelNumber, 1);
            m_animUnlook.Play("Unlock");
            ApplicationContainer.Instance.AudioController.PlaySound("map/lock_brake");
        }

        /// <summary>
        /// Fires on puzzle fade finish. Only markers that were deferred, are still unplayed and
        /// have not animated yet start their unlock here.
        /// </summary>
        private void UnlockChapterItemAfterPuzzle()
        {
            if (m_isActiveAfterPuzzle && m_score == 0 && !ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.ANIM_UNLOK_PLAYED + "_" + ApplicationContainer.Instance.DataBaseHolder.LevelDataController.CurrentProgresType + m_levelNumber))
            {
                UnlockChapterItem();
            }
        }

        /// <summary>
        /// Three cases by score. A zero score shows the unplayed sprite and either plays the unlock
        /// animation once or, if it was already played, removes the lock object and becomes ready.
        /// A deferred zero-score marker stays not ready until its unlock completes. A negative
        /// score shows the lock. A positive score shows the completed sprite and stars.
        /// </summary>
        private void InittState()
        {
            if (m_score == 0)
            {
                if (!ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.ANIM_UNLOK_PLAYED + "_" + ApplicationContainer.Instance.DataBaseHolder.LevelDataController.CurrentProgresType + m_levelNumber))
                {
                    if (!m_isActiveAfterPuzzle)
                    {
                        UnlockChapterItem();
                    }
                }
                else
                {
                    DestroyObject(m_animUnlook.gameObject);
                    m_isRedy = true;
                }
                m_sprite.sprite = m_dontComliteSprite;

                return;
            }

            if (m_score < 0)
            {
                m_isRedy = false;
                m_sprite.sprite = m_lockSprite;
            }
            else
            {
                m_isRedy = true;
                DestroyObject(m_animUnlook.gameObject);
                m_sprite.sprite = m_compliteSprite;
                ShowStar();
            }
        }

        /// <summary>
        /// Sub-levels come from the HiddenObject model, filtered by the current progress type. Each
        /// one is spawned under this marker and stacked at local (0, 0, 1) until OnClick fans them
        /// out; its list index is passed on to it.
        /// </summary>
        private void InitBonuse()
        {
            m_bonuseLevels = new List<BonuseMapElement>();

            var bonuses = ApplicationContainer.Instance.DataBaseHolder.LevelDataController.GetLevelModel(m_levelNumber, ProgresType.HiddenObject).GetSubLevels(ApplicationContainer.Instance.DataBaseHolder.LevelDataController.CurrentProgresType);

            for (int i = 0; i < bonuses.Count; i++)
            {
                BonuseMapElement bonuseElement = Instantiate(m_bonuseItemOnj, transform).GetComponent<BonuseMapElement>();
                bonuseElement.Initialize(bonuses[i].Type, m_levelNumber, i);
                bonuseElement.transform.localPosition = new Vector3(0, 0, 1f);
                m_bonuseLevels.Add(bonuseElement);
            }
        }

        /// <summary>
        /// Each star appears only when the score strictly exceeds its fraction of the max score.
        /// For example, with a max of 1000 and a fraction of 0.5, a score of 500 earns nothing and
        /// 501 earns the star. The stars container is switched on only when the first star is
        /// earned.
        /// </summary>
        private void ShowStar()
        {
            float maxScore = ApplicationContainer.Instance.DataBaseHolder.LevelDataController.GetLevelModel(m_levelNumber, ProgresType.HiddenObject).TotalScore;

            if (m_typLevel == "bonuse")
            {
                var bonuses = ApplicationContainer.Instance.DataBaseHolder.LevelDataController.GetLevelModel(m_levelNumber, ProgresType.HiddenObject).GetSubLevels(ApplicationContainer.Instance.DataBaseHolder.LevelDataController.CurrentProgresType);


                // For bonus levels the fractional part of the score picks the sub-level, so 153.2
                // gives 0.2, times 10 gives index 2.
                float tempIndex = m_score - Mathf.FloorToInt(m_score);
                // Rounding later absorbs float error: 153.2 - 153 can come out as 0.19999, which
                // gives 1.9999 here and rounds to 2.
                tempIndex *= 10;

                // For a bonus level, the max score becomes the TotalScore of the sub-level whose
                // index matches.
                maxScore = bonuses.Find(el => el.IndexBonuseLevel == Mathf.RoundToInt(tempIndex)).TotalScore;
            }

            float _1Star = maxScore * ApplicationContainer.Instance.GlobalConst.NEEDE_SCORE_FOR_ONE_STAR;
            float _2Star = maxScore * ApplicationContainer.Instance.GlobalConst.NEEDE_SCORE_FOR_TWO_STAR;
            float _3Star = maxScore * ApplicationContainer.Instance.GlobalConst.NEEDE_SCORE_FOR_THREE_STAR;

            if (m_score > _1Star)
            {
                m_stars.SetActive(true);
                m_star_1.gameObject.SetActive(true);
            }
            else
            {
                m_star_1.gameObject.SetActive(false);
            }

            if (m_score > _2Star)
            {
                m_star_2.gameObject.SetActive(true);
            }
            else
            {
                m_star_2.gameObject.SetActive(false);
            }

            if (m_score > _3Star)
            {
                m_star_3.gameObject.SetActive(true);
            }
            else
            {
                m_star_3.gameObject.SetActive(false);
            }
        }

        private void OnDestroy()
        {
            UnInitEvent();
        }

        /// <summary>
        /// Every subscribed marker ignores clicks while any unlock animation plays.
        /// </summary>
        private void StartAnimUnlock()
        {
            m_isRedy = false;
        }

        /// <summary>
        /// Restores readiness only to non-locked markers, so a marker with a negative score stays
        /// locked.
        /// </summary>
        private void CompliteAnimUnlock()
        {
            if (m_score >= 0)
            {
                m_isRedy = true;
            }
        }

        /// <summary>
        /// The current level is set before the history event is raised, and the stored key makes
        /// OnClick skip the history next time.
        /// </summary>
        private void ShowHistoryOnFirstChapterLevel(int lvlNum)
        {
            ApplicationContainer.Instance.ApplicationController.CurrentLevel = lvlNum;
            ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(ApplicationContainer.Instance.GlobalConst.START_CHAPTER_HISTORY + lvlNum, lvlNum);
            ApplicationContainer.Instance.EventHolder.OnShowHistoryScren(ApplicationContainer.Instance.DataBaseHolder.LevelDataController.GetCurrentChapter());
        }

        #endregion Private

        /// <summary>
        /// Centres the stars horizontally and keeps their height and depth.
        /// </summary>
        public void SetStarsParentPosition()
        {
            m_stars.transform.localPosition = new Vector3(0, m_stars.transform.localPosition.y, m_stars.transform.localPosition.z);
        }
    }
}
