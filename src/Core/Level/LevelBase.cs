/*
 * Base for every level kind. It holds the hint, erase and watch counts for the current level, the
 * running score, the level model and the screen bounds. Initialize loads the counts from the
 * current profile, broadcasts them, subscribes to the win, hint and help events, sets the
 * background and computes the bounds. On a win, OnComplete adds any gain in stars to the global
 * star total, saves the score with the bonus index encoded into it, marks chapter ends and passes
 * the level result to listeners. UnloadData, which OnDestroy also calls, removes the
 * subscriptions.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.System.DataBase.Models.Level;
using Assets.Scripts.System.Tools;
using Assets.Scripts.DataTools;
using Assets.Scripts.System.Application;
using UnityEngine;
using System.Linq;

namespace Assets.Scripts.Core.Level
{
    /// <summary>
    /// Core level class
    /// </summary>
    public class LevelBase : MonoBehaviour
    {
        [SerializeField]
        protected GameObject m_levelItemObj;
        // leves count settings
        protected int m_hintCount;
        protected int m_eraseCount;
        protected int m_wotchCount;

        /// <summary>
        /// Score earned in this run. OnComplete adds a tenth per bonus index to it just before
        /// storing it as the level score.
        /// </summary>
        protected float m_score;
        protected float m_scoreLevelComplete;

        protected LevelModel m_levelModel;

        /// <summary>
        /// Counts losses, but only while the profile Mode is above 0. It goes back to 0 when the
        /// third loss triggers the difficulty offer.
        /// </summary>
        private int m_loseLevelCounter;

        [SerializeField] protected SpriteRenderer m_backroundObject;
        [SerializeField] protected Sprite[] m_bgImages;

        public int HintCount
        {
            get { return m_hintCount; }
        }

        /// <summary>
        /// Result passed to OnLevelComplete. Its StarCount is compared with the stars implied by
        /// the previous best score.
        /// </summary>
        protected LevelData m_levelData = new LevelData();

        /// <summary>
        /// Playable screen bounds, set in Initialize from the application's screen points.
        /// </summary>
        public Vector2 MinPoint { get; private set; }
        public Vector2 MaxPoint { get; private set; }

        /// <summary>
        /// The order matters here. m_levelModel must be assigned before InitializeBackground and
        /// the bounds code read it, and the counts are broadcast so listeners show the starting
        /// values.
        /// </summary>
        public virtual void Initialize(LevelModel levelModel)
        {
            // Init level in count
            m_hintCount = ApplicationContainer.Instance.DataBaseHolder.Profiles.CurrentProfile.HintCount;
            m_eraseCount = ApplicationContainer.Instance.DataBaseHolder.Profiles.CurrentProfile.EraseCount;
            m_wotchCount = ApplicationContainer.Instance.DataBaseHolder.Profiles.CurrentProfile.WotchCount;

            m_levelModel = levelModel;

            ApplicationContainer.Instance.EventHolder.OnLevelStart(levelModel);
  
            ApplicationContainer.Instance.EventHolder.OnChangeHintCount(m_hintCount);
            ApplicationContainer.Instance.EventHolder.OnChangeEraseCount(m_eraseCount);
            ApplicationContainer.Instance.EventHolder.OnWotchCountChange(m_wotchCount);

            // Every handler added here is removed in UnloadData. That method runs from OnDestroy
            // and also from the controller before it destroys the level.
            InitEvents();
            InitializeBackground();
            // get min max point
            if (m_levelModel.Siluet > 0)
            {
                // When Siluet is above 0, the lower bound is raised by 2 units on y. The upper
                // bound is the same in both cases.
                MinPoint = ApplicationContainer.Instance.ScrenMinPoint + new Vector2(0f, 2f);
            }
            else
                MinPoint = ApplicationContainer.Instance.ScrenMinPoint;

            MaxPoint = ApplicationContainer.Instance.ScrenMaxPoint;
        }

        private void InitEvents()
        {
            ApplicationContainer.Instance.EventHolder.OnWinLevelCommandEvent += OnComplete;
            ApplicationContainer.Instance.EventHolder.OnWinLevelWithScoreCommandEvent += OnCompleteWithScore;
            ApplicationContainer.Instance.EventHolder.OnAddHintEvent += AddHint;

            ApplicationContainer.Instance.EventHolder.OnHelpButtonClickEvent += OnHelp;
        }

        /// <summary>
        /// On complete level with score
        /// </summary>
        /// <param name="score"></param>
        private void OnCompleteWithScore(int score)
        {
            // Adds the extra score to this run, then follows the normal completion path.
            m_score += score;
            OnComplete();
        }

        /// <summary>
        /// On complete level
        /// </summary>
        public virtual void OnComplete()
        {
            // A previous score above 0 means the level was already beaten, so only the improvement
            // in stars is added to the global total. For example, if the old score earned 2 stars
            // and this run's StarCount is 3, the total rises by 1. If this run gives 2 or fewer
            // stars, the total is unchanged.
            float previousScore = ApplicationContainer.Instance.DataBaseHolder.LevelDataController.GetScore(m_levelModel.LevelNumber);
            int rateStarCount = ApplicationContainer.Instance.DataBaseHolder.LevelDataController.GetStarCount();
            if (previousScore > 0)
            {
                int maxLevelScore = m_levelModel.TotalScore;

                bool isHOBonus = m_levelModel.IndexBonuseLevel > 0;

                // For a bonus sublevel, the star thresholds come from that sublevel's TotalScore,
                // not from the main level's.
                if (isHOBonus)
                {
                    List<LevelModel> allSublevel = ApplicationContainer.Instance.DataBaseHolder.LevelDataController.GetLevelModel(m_levelModel.LevelNumber, ProgresType.HiddenObject).GetSubLevels(ApplicationContainer.Instance.DataBaseHolder.LevelDataController.CurrentProgresType);

                    // Bonus sublevels store their index as a tenth added to the score, so for 37.2
                    // the fractional part 0.2 times 10 gives index 2.
                    float tempIndex = previousScore - Mathf.FloorToInt(previousScore);
                    tempIndex *= 10;
                    // RoundToInt absorbs float error in the decoded index, since 0.2 times 10 can
                    // come out as 1.9999. Find then matches on IndexBonuseLevel.
                    maxLevelScore = allSublevel.Find(el => el.IndexBonuseLevel == Mathf.RoundToInt(tempIndex)).TotalScore;
                }

                // The thresholds are strict. The level earns 3 stars when previousScore is above
                // maxLevelScore times the three-star factor. Otherwise it earns 2 stars when
                // previousScore is above the two-star product, and 1 star in any other case.
                int starCount = maxLevelScore * ApplicationContainer.Instance.GlobalConst.NEEDE_SCORE_FOR_THREE_STAR < previousScore ? 3 :
                    maxLevelScore * ApplicationContainer.Instance.GlobalConst.NEEDE_SCORE_FOR_TWO_STAR < previousScore ? 2 : 1;


                if (m_levelData.StarCount > starCount)
                {
                    starCount = m_levelData.StarCount - starCount;
                    ApplicationContainer.Instance.DataBaseHolder.LevelDataController.SetStarCount(rateStarCount + starCount);
                }
            }
            else
            {
                // First completion, so all of this run's stars are added to the global total.
                ApplicationContainer.Instance.DataBaseHolder.LevelDataController.SetStarCount(rateStarCount + m_levelData.StarCount);
            }

            // save data
            ApplicationContainer.Instance.EventHolder.OnSaveProfileNewData(m_hintCount, m_eraseCount, m_wotchCount, m_score);

            // Encodes the bonus index as a tenth after the profile save, so the profile receives
            // the plain score. A score of 37 on bonus index 2 is stored as 37.2, which the
            // decoding above reads back. A main level with index 0 adds nothing.
            m_score += m_levelModel.IndexBonuseLevel/10f;

            ApplicationContainer.Instance.DataBaseHolder.LevelDataController.SetScore(m_levelModel.LevelNumber, m_score);

            // Sets a chapter-end flag once per progress type and chapter index. The index is the
            // level's position in the chapter list.
            if (ApplicationContainer.Instance.GlobalConst.LEVEL_CHAPTER_NUMBERS_FOR_HISTORY_SCREEN.Contains(m_levelModel.LevelNumber))
            {
                int index = ApplicationContainer.Instance.GlobalConst.LEVEL_CHAPTER_NUMBERS_FOR_HISTORY_SCREEN.FindIndex(it => it == m_levelModel.LevelNumber);
                if (!ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.CHAPTER_END + ApplicationContainer.Instance.DataBaseHolder.LevelDataController.CurrentProgresType.ToString() + index))
                {
                    ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(ApplicationContainer.Instance.GlobalConst.CHAPTER_END + ApplicationContainer.Instance.DataBaseHolder.LevelDataController.CurrentProgresType.ToString() + index, 1);
                }
            }

            // show history near chapter

            if (ApplicationContainer.Instance.GlobalConst.LEVEL_CHAPTER_NUMBERS_FOR_HISTORY_SCREEN.Contains(m_levelModel.LevelNumber)
                && !ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.HISTORY_END+ ApplicationContainer.Instance.DataBaseHolder.LevelDataController.GetCurrentChapter()))
            {
                // A history screen is requested only when this level closes a chapter and the
                // history key for the current chapter is not yet set. ChapterNumber is the same
                // list index used above.
                m_levelData.isFinalChapter = true;
                m_levelData.ChapterNumber = ApplicationContainer.Instance.GlobalConst.LEVEL_CHAPTER_NUMBERS_FOR_HISTORY_SCREEN.FindIndex(it => it == m_levelModel.LevelNumber);
            }
            else
            {
                m_levelData.isFinalChapter = false;
            }

            // Listeners receive the result only after the star, score and chapter fields have been
            // set.
            ApplicationContainer.Instance.EventHolder.OnLevelComplete(m_levelData);
            
        }
        /// <summary>
        /// Can user use hint
        /// </summary>
        /// <returns></returns>
        public bool CanUseHint()
        {
            // A true result spends a hint, so calling this is using one. A count of 0 returns
            // false and changes nothing.
            if (m_hintCount == 0)
            {
                return false;
            }

            m_hintCount--;
            ApplicationContainer.Instance.EventHolder.OnChangeHintCount(m_hintCount);
            
            return true;
        }

        /// <summary>
        /// Can user use erase
        /// </summary>
        /// <returns></returns>
        public bool CanUseErase()
        {
            // Unlike CanUseHint, this only checks the erase count and never lowers it.
            if (m_eraseCount == 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// On scip level method
        /// </summary>
        public virtual void OnScip()
        {
        }

        /// <summary>
        /// On restart level method
        /// </summary>
        public virtual void OnRestart()
        {
            // Resets all three counts to the values stored in the current profile, which drops any
            // in-level changes. The counts are then broadcast again.
            m_hintCount = ApplicationContainer.Instance.DataBaseHolder.Profiles.CurrentProfile.HintCount;
            m_eraseCount = ApplicationContainer.Instance.DataBaseHolder.Profiles.CurrentProfile.EraseCount;
            m_wotchCount = ApplicationContainer.Instance.DataBaseHolder.Profiles.CurrentProfile.WotchCount;

            ApplicationContainer.Instance.EventHolder.OnChangeHintCount(m_hintCount);
            ApplicationContainer.Instance.EventHolder.OnChangeEraseCount(m_eraseCount);
            ApplicationContainer.Instance.EventHolder.OnWotchCountChange(m_wotchCount);
        }

        /// <summary>
        /// Show dialog whith help information
        /// </summary>
        public virtual void OnHelp()
        {
            // Pauses game time while the help dialog is open. The dialog's close callback sets the
            // time scale back to 1.
            Time.timeScale = 0f;
            // The key gets at most one suffix, tried in order: bombs, then stay, then sorting. For
            // example, type "memory" with bombs gives "Help/help_memory_bombs". A CardSpot level
            // replaces the whole key.
            string helpKey = "Help/help_" + m_levelModel.Type;

            if (m_levelModel.CountOfBombs > 0)
            {
                helpKey += "_bombs";
            }
            else if (m_levelModel.IsStaying)
            {
                helpKey += "_stay";
            }
            else if (m_levelModel.Boxes.Count > 0)
            {
                helpKey += "_sorting";
            }
            if (m_levelModel.CardSpot > 0)
            {
                if (m_levelModel.FalseCard > 0)
                    helpKey = "Help/help_cardspot";
                else if (m_levelModel.BotSpeed > 0)
                    helpKey = "Help/help_cardspot_versusbot";
                else
                    helpKey = "Help/help_cardspot_noskip";
            }
            string content = I2.Loc.LocalizationManager.GetTranslation(helpKey);
            if (string.IsNullOrEmpty(content))
            {
                // If the chosen key has no translation, it falls back to the plain per-type key.
                // This includes the card-spot keys.
                helpKey = "Help/help_" + m_levelModel.Type;
                content = I2.Loc.LocalizationManager.GetTranslation(helpKey);
            }
            ApplicationContainer.Instance.UIController.ShowMessageDialog (content, () => {
				Time.timeScale = 1f;
			});
        }

        /// <summary>
        /// Calculate hint
        /// </summary>
        /// <returns>Hint positions</returns>
        public virtual List<Vector2> OnHint()
        {
            // The base version returns no positions, so the controller shows no hint circles
            // unless a subclass overrides this.
            return new List<Vector2>();
        }

        /// <summary>
        /// Add time component to level object
        /// </summary>
        /// <returns>Timer component</returns>
        protected Timer AddTimer()
        {
            // Adds a new Timer on each call. Callers keep the component it returns.
            return gameObject.AddComponent<Timer>();
        }

        public virtual void UnloadData()
        {
            // Mirrors InitEvents. It can run twice, once from the controller and once from
            // OnDestroy, and removing a handler that is already gone has no effect on a C# event.
            ApplicationContainer.Instance.EventHolder.OnWinLevelCommandEvent -= OnComplete;
            ApplicationContainer.Instance.EventHolder.OnWinLevelWithScoreCommandEvent -= OnCompleteWithScore;
            ApplicationContainer.Instance.EventHolder.OnAddHintEvent -=AddHint;
            ApplicationContainer.Instance.EventHolder.OnHelpButtonClickEvent -= OnHelp;
        }

        protected virtual void LoseLevel(string message)
        {
            if (ApplicationContainer.Instance.DataBaseHolder.Profiles.CurrentProfile.Mode > 0)
            {
                m_loseLevelCounter++;
            }

            // With Mode at 0 the counter never grows, so every loss takes the restart path.
            if (m_loseLevelCounter < 3)
            {
                // An empty message restarts at once without showing a dialog.
                if (message != string.Empty)
                {
                    ApplicationContainer.Instance.UIController.ShowMessageDialog(message, () =>
                    {
                        OnRestart();
                    });
                }
                else
                {
                    OnRestart();
                }
            }
            else
            {
                // On the third counted loss the player is offered an easier mode. Either answer
                // restarts the level.
                m_loseLevelCounter = 0;
                ApplicationContainer.Instance.UIController.ShowYesNoDialog(I2.Loc.LocalizationManager.GetTranslation("common/Change_difficulty_offer"),
                    () => 
                    {
                        byte mode = ApplicationContainer.Instance.DataBaseHolder.Profiles.CurrentProfile.Mode;
                        // Lowers the difficulty one step where it can: Mode 2 or higher becomes 1,
                        // and Mode 1 becomes 0.
                        mode = mode > 1 ? (byte)1 : (byte)0;
                        ApplicationContainer.Instance.EventHolder.OnSetMode(mode);
                    OnRestart();
                    },
                    () => 
                    {
                        OnRestart();
                    }
               );
            }
        }

        private void AddHint(int value)
        {
            // One event raises both the hint count and the erase count by the same value, and each
            // new count is broadcast.
            m_hintCount += value;
            m_eraseCount += value;
            ApplicationContainer.Instance.EventHolder.OnChangeHintCount(m_hintCount);
            ApplicationContainer.Instance.EventHolder.OnChangeEraseCount(m_eraseCount);

        }

        private void AddWatch(int value)
        {
            // Raises the watch count and broadcasts the new value.
            m_wotchCount += value;
            ApplicationContainer.Instance.EventHolder.OnWotchCountChange(m_wotchCount);
        }

        private void OnDestroy()
        {
            // Makes sure the event subscriptions are removed even if the object is destroyed
            // without UnloadData being called.
            UnloadData();
        }

        public virtual void InitializeBackground()
        {
            // A matchthree level puts the sprite on its own renderer. Other types send the sprite
            // through an event. BgIndex must be a valid index into m_bgImages.
            if (m_levelModel.Type == "matchthree")
            {
                m_backroundObject.sprite = m_bgImages[m_levelModel.BgIndex];
            }
            else
            {
                ApplicationContainer.Instance.EventHolder.OnSetBackground(m_bgImages[m_levelModel.BgIndex]);
            }
        }
    }
}
