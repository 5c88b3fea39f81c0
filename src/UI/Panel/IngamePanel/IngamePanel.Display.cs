/*
 * Controls what the in-game panel shows. One group of methods picks which widgets are visible for
 * each layout: map, puzzle, level HO, match three, memory and Pepline. Another group writes game
 * values into labels, fill bars, stars, portraits, silhouette cards and boxes. Each ActiveElements
 * method sets only its own list of widgets, so the last one called decides the layout, and any
 * widget it skips keeps the state an earlier call gave it. Animations run as coroutines on this
 * panel: Move flies match-three task items to their counters, RotateCard and CloseCard flip and
 * shrink silhouette cards, and LevelComplitProgresBar fills the star bar. Flying items are listed
 * in m_m3FlyingObjectsList so OnDestroyM3Level can remove any still in the air.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Core.Level;
using Assets.Scripts.Core.Level.TutorialCore;
using Assets.Scripts.DataTools;
using Assets.Scripts.System.Application;
using Assets.Scripts.UI.Tools;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Panel.IngamePanel
{
    public partial class IngamePanel : ObjectPanel
    {
        #region initialize

        private void UpdateStarCount()
        {
            // Both star labels show the same total, which is read from the level data controller
            // once for each label.
            m_starCountText.text = Singleton<ApplicationContainer>.Instance.DataBaseHolder.LevelDataController.GetStarCount().ToString();
            m_starCountText2.text = Singleton<ApplicationContainer>.Instance.DataBaseHolder.LevelDataController.GetStarCount().ToString();
        }

        /// <summary>
        /// Map layout. It also destroys any combo tip left over from a level, so that AddScoreCount
        /// can create a new one in the next hidden-object level.
        /// </summary>
        private void ActiveElementsForMap()
        {
            m_mapPanel.SetActive(true);
            m_topPanel.gameObject.SetActive(true);
            m_helpButton.gameObject.SetActive(false);

            // The reference is set back to null after Destroy, because AddScoreCount only spawns a
            // new tip while m_combatTips is null.
            if (m_combatTips != null)
            {
                Destroy(m_combatTips.gameObject);
                m_combatTips = null;
            }

            // The star building button shows only when at least one level is complete and the game
            // state holds the key made from TUTORIAL_STEP_NUMBER plus 4. If either test fails, the
            // button is hidden and also made non-interactable.
            if (Singleton<ApplicationContainer>.Instance
                    .DataBaseHolder.LevelDataController.GetLevelCountComplete() < 1 ||
                !Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(
                    Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 4))
            {
                m_starBuildingButton.gameObject.SetActive(false);
                m_starBuildingButton.interactable = false;
            }
            else
            {
                m_starBuildingButton.gameObject.SetActive(true);
                m_starBuildingButton.interactable = true;
            }

            // The star count is refreshed each time the map opens, so stars won in the level just
            // played appear here.
            UpdateStarCount();
            m_starsCountObject.SetActive(true);

            m_backgraund.SetActive(false);
            m_currentLevelObject.SetActive(false);
            m_currentMatchesObject.SetActive(false);
            m_starProgressObject.SetActive(false);
            m_starsObject.SetActive(false);
            m_timeObject.SetActive(false);
            m_watchCount.gameObject.SetActive(false);
            m_hintCount.gameObject.SetActive(false);
            m_eraseCount.gameObject.SetActive(false);
            m_buttonWotch.gameObject.SetActive(false);
            m_buttonHint.gameObject.SetActive(false);
            m_m3_MovesText.gameObject.SetActive(false);
            m_buttonErase.gameObject.SetActive(false);
            m_buttonReload.gameObject.SetActive(false);
            m_m3_CountersObject.SetActive(false);
            m_m3_RainbowCounterObject.SetActive(false);
            m_playerBotScorePanel.SetActive(false);
            m_buttonSkipCard.gameObject.SetActive(false);
            m_framePanel.gameObject.SetActive(false);
            m_bottomPanel.gameObject.SetActive(false);

            m_starBuildingPanel.gameObject.SetActive(false);
            m_puzzleMapButton.gameObject.SetActive(false);

            m_currentChapterObject.SetActive(true);
            m_puzzleSkipButton.gameObject.SetActive(false);

            m_boxPanel.SetActive(false);
        }

        /// <summary>
        /// Puzzle layout: the map panel and both chapter doors are hidden and only the puzzle map
        /// button is shown. This method does not touch m_currentLevelObject or
        /// m_currentChapterObject, so they stay as the previous layout left them.
        /// </summary>
        private void ActiveElementsForPuzzle()
        {
            m_mapPanel.SetActive(false);
            m_topPanel.gameObject.SetActive(true);
            m_helpButton.gameObject.SetActive(false);

            m_backgraund.SetActive(false);
            m_currentMatchesObject.SetActive(false);
            m_starProgressObject.SetActive(false);
            m_starsObject.SetActive(false);
            m_timeObject.SetActive(false);
            m_watchCount.gameObject.SetActive(false);
            m_hintCount.gameObject.SetActive(false);
            m_eraseCount.gameObject.SetActive(false);
            m_buttonWotch.gameObject.SetActive(false);
            m_buttonHint.gameObject.SetActive(false);
            m_m3_MovesText.gameObject.SetActive(false);
            m_buttonErase.gameObject.SetActive(false);
            m_buttonReload.gameObject.SetActive(false);
            m_m3_CountersObject.SetActive(false);
            m_m3_RainbowCounterObject.SetActive(false);
            m_playerBotScorePanel.SetActive(false);
            m_buttonSkipCard.gameObject.SetActive(false);
            m_framePanel.gameObject.SetActive(false);
            m_bottomPanel.gameObject.SetActive(false);

            m_starBuildingPanel.gameObject.SetActive(false);

            m_puzzlePanelLeft.SetActive(false);
            m_puzzlePanelRight.SetActive(false);
            m_puzzleMapButton.gameObject.SetActive(true);
            m_starBuildingButton.gameObject.SetActive(false);

            m_boxPanel.SetActive(false);
        }

        /// <summary>
        /// Hidden-object level layout. Several widgets follow flags set elsewhere on the panel. The
        /// box panel follows m_hasBoxes, the star bar follows m_isTimeLimited and the bot score
        /// panel follows m_hasBot. The silhouette strip shows only when the level has silhouettes
        /// and no card spot. The skip-card button needs both a card spot and false cards.
        /// </summary>
        private void ActiveElementsForLevelHO()
        {
            m_helpButton.gameObject.SetActive(true);
            m_matchesCountObject.SetActive(true);
            m_framePanel.gameObject.SetActive(true);
            m_topPanel.gameObject.SetActive(true);
            m_bottomPanel.gameObject.SetActive(true);
            m_boxPanel.SetActive(m_hasBoxes);
            m_starsCountObject.SetActive(false);
            m_changeFrog.gameObject.SetActive(false);
            m_changeWitch.gameObject.SetActive(false);
            m_starBuildingButton.gameObject.SetActive(false);

            m_backgraund.SetActive(true);
            m_currentLevelObject.SetActive(true);
            m_currentMatchesObject.SetActive(true);
            m_starProgressObject.SetActive(m_isTimeLimited);
            m_starsObject.SetActive(true);
            m_timeObject.SetActive(true);
            m_hintCount.gameObject.SetActive(true);
            m_eraseCount.gameObject.SetActive(false);
            m_playerBotScorePanel.SetActive(m_hasBot);
            m_siluetPanel.SetActive(m_hasSiluet && !m_hasCardSpot);
            m_buttonSkipCard.gameObject.SetActive(m_hasCardSpot && m_hasFalseCards);
            // The hint progress ring starts empty at every level start, because ChangeProgresHint
            // only adds to it.
            m_progresHintLine.fillAmount = 0;

            m_m3_CountersObject.SetActive(false);
            m_m3_RainbowCounterObject.SetActive(false);
            m_m3_MovesObject.SetActive(false);
            m_buttonReload.gameObject.SetActive(true);

            m_starsCountObject.SetActive(false);
            m_buttonHint.SetActive(true);

            m_puzzlePanelRight.SetActive(false);
            m_puzzleMapButton.gameObject.SetActive(false);
            m_puzzlePanelLeft.SetActive(false);

            m_currentChapterObject.SetActive(false);
            m_puzzleSkipButton.gameObject.SetActive(false);
        }

        /// <summary>
        /// Match-three layout: the move counter, erase button and task counters replace the timer
        /// and the hint button.
        /// </summary>
        private void ActiveElementsForMatchThree()
        {
            m_helpButton.gameObject.SetActive(false);
            m_matchesCountObject.SetActive(false);
            m_framePanel.gameObject.SetActive(false);
            m_topPanel.gameObject.SetActive(true);
            m_bottomPanel.gameObject.SetActive(true);
            m_changeFrog.gameObject.SetActive(false);
            m_changeWitch.gameObject.SetActive(false);
            m_starBuildingButton.gameObject.SetActive(false);

            m_backgraund.SetActive(false);
            m_currentLevelObject.SetActive(true);
            m_currentMatchesObject.SetActive(true);
            m_starProgressObject.SetActive(m_isTimeLimited);
            m_starsObject.SetActive(true);
            m_timeObject.SetActive(false);
            m_hintCount.gameObject.SetActive(false);
            m_eraseCount.gameObject.SetActive(true);
            m_buttonHint.gameObject.SetActive(false);
            // The pair counter starts at the level model's PairCount. ChangePairCount updates it
            // from then on.
            m_currentMatchesCount.text = m_currentLevelModel.PairCount.ToString();

            m_m3_MovesText.gameObject.SetActive(true);
            var level = 0;
            // The level number is read back from the label text. If the text does not parse,
            // TryParse leaves level at 0, so the rainbow counter stays off.
            int.TryParse(m_currentLevel.text, out level);
            m_buttonErase.gameObject.SetActive(true);
            m_m3_CountersObject.SetActive(true);
            // From level 3 upward the rainbow counter is switched on. Below 3, this method leaves
            // it as earlier calls set it, and every other layout here switches it off.
            if (level >= 3)
                m_m3_RainbowCounterObject.SetActive(true);
            m_m3_MovesObject.SetActive(true);
            m_buttonReload.gameObject.SetActive(true);

            m_starsCountObject.SetActive(false);
            m_siluetPanel.SetActive(false);

            m_puzzlePanelRight.SetActive(false);
            m_puzzleMapButton.gameObject.SetActive(false);
            m_puzzlePanelLeft.SetActive(false);

            m_currentChapterObject.SetActive(false);
            m_puzzleSkipButton.gameObject.SetActive(false);
            
            m_boxPanel.SetActive(false);
        }

        /// <summary>
        /// Memory layout: the timer, hint button and hint count show, and the matches counter and
        /// match-three parts are hidden.
        /// </summary>
        private void ActiveElementForMemory()
        {
            m_helpButton.gameObject.SetActive(true);
            m_matchesCountObject.SetActive(true);
            m_framePanel.gameObject.SetActive(true);
            m_topPanel.gameObject.SetActive(true);
            m_bottomPanel.gameObject.SetActive(true);
            m_changeFrog.gameObject.SetActive(false);
            m_changeWitch.gameObject.SetActive(false);
            m_starBuildingButton.gameObject.SetActive(false);

            m_backgraund.SetActive(true);
            m_currentLevelObject.SetActive(true);
            m_currentMatchesObject.SetActive(false);
            m_starProgressObject.SetActive(m_isTimeLimited);
            m_starsObject.SetActive(true);
            m_timeObject.SetActive(true);
            m_m3_CountersObject.SetActive(false);
            m_m3_RainbowCounterObject.SetActive(false);
            m_buttonReload.gameObject.SetActive(true);
            m_m3_MovesObject.SetActive(false);

            m_hintCount.gameObject.SetActive(true);
            m_eraseCount.gameObject.SetActive(false);
            m_buttonHint.gameObject.SetActive(true);

            m_starsCountObject.SetActive(false);
            m_siluetPanel.SetActive(false);
            m_puzzlePanelRight.SetActive(false);
            m_puzzleMapButton.gameObject.SetActive(false);
            m_puzzlePanelLeft.SetActive(false);

            m_currentChapterObject.SetActive(false);
            m_puzzleSkipButton.gameObject.SetActive(false);
            
            m_boxPanel.SetActive(false);
        }

        /// <summary>
        /// Pepline layout: the frame and timer show, and the star progress bar is off whatever
        /// m_isTimeLimited says.
        /// </summary>
        private void ActiveElementForPepline()
        {
            m_helpButton.gameObject.SetActive(false);
            m_matchesCountObject.SetActive(false);
            m_framePanel.gameObject.SetActive(true);
            m_topPanel.gameObject.SetActive(true);
            m_bottomPanel.gameObject.SetActive(true);
            // The score fill bar is reset, because AddScoreCount and LevelComplitProgresBar only
            // move it from its current value.
            m_proggersLine.fillAmount = 0;
            m_changeFrog.gameObject.SetActive(false);
            m_changeWitch.gameObject.SetActive(false);
            m_starBuildingButton.gameObject.SetActive(false);

            m_backgraund.SetActive(true);
            m_currentLevelObject.SetActive(true);
            m_currentMatchesObject.SetActive(false);
            m_starProgressObject.SetActive(false);
            m_starsObject.SetActive(true);
            m_timeObject.SetActive(true);
            m_m3_CountersObject.SetActive(false);
            m_m3_RainbowCounterObject.SetActive(false);
            m_buttonReload.gameObject.SetActive(true);
            m_m3_MovesObject.SetActive(false);

            m_starsCountObject.SetActive(false);
            m_siluetPanel.SetActive(false);
            m_puzzlePanelRight.SetActive(false);
            m_puzzleMapButton.gameObject.SetActive(false);
            m_puzzlePanelLeft.SetActive(false);

            m_currentChapterObject.SetActive(false);
            m_puzzleSkipButton.gameObject.SetActive(false);
            
            m_boxPanel.SetActive(false);
        }

        private void SetCurrentChapterNumber(int chapter)
        {
            // Chapters are counted from zero internally but shown from one, so chapter 0 reads
            // "1".
            m_currentChapterText.text = (chapter + 1).ToString();
        }

        /// <summary>
        /// The left door leads to the previous chapter, so the first chapter has none.
        /// </summary>
        private void ActiveLeftDoorOnMap(int chapter)
        {
            m_puzzlePanelLeft.SetActive(chapter > 0);
        }

        /// <summary>
        /// A chapter whose puzzle is complete shows the opened door to the next chapter, otherwise
        /// the closed door to its puzzle.
        /// </summary>
        private void ActivePuzzleDoor(bool isPuzzleComplete)
        {
            m_puzzleOpenedButton.gameObject.SetActive(isPuzzleComplete);
            m_puzzleClosedButton.gameObject.SetActive(!isPuzzleComplete);
        }

        /// <summary>
        /// The right door shows on every chapter the player has reached.
        /// </summary>
        private void SetActiveRightPuzzlePanel(int chapter, bool isActiveAfterPuzzle)
        {
            // The isActiveAfterPuzzle argument plays no part. Visibility comes only from comparing
            // the chapter with the player's current chapter from the level data controller.
            m_puzzlePanelRight.SetActive(chapter <= Singleton<ApplicationContainer>.Instance.DataBaseHolder.LevelDataController.GetCurrentChapter());
        }

        /// <summary>
        /// Puzzle pieces won so far show only on the player's current chapter.
        /// </summary>
        private void OnCurrentPuzzleSet(bool isCurrentChapter, int puzzles)
        {
            m_puzzleImage.gameObject.SetActive(isCurrentChapter);
            m_puzzleText.gameObject.SetActive(isCurrentChapter);
            // The label is written even when it is hidden. For example, 3 pieces with a
            // TOTAL_PUZZLES of 12 gives "3/12".
            m_puzzleText.text = puzzles + "/" + Singleton<ApplicationContainer>.Instance.GlobalConst.TOTAL_PUZZLES;
        }

        private void DeactivetePuzzleButon()
        {
            m_puzzleMapButton.gameObject.SetActive(false);
            m_puzzleSkipButton.gameObject.SetActive(false);
        }

        private void SetActivePuzzleSkipButton(bool isActive)
        {
            m_puzzleSkipButton.gameObject.SetActive(isActive);
        }

        private void SetActiveToStarBuildingMenu(bool isActive)
        {
            // Only the buy button's visibility changes. Whether it can be clicked is set
            // separately by SetActiveStarBuildingControls.
            m_starBuyButton.gameObject.SetActive(isActive);
        }

        private void SetActiveStarBuildingControls(bool isActive)
        {
            // Only these five controls are locked or unlocked. m_starBuildingButton is not among
            // them; ClosePanelTutorial and ReloadPanel enable it.
            m_starMapButton.interactable = isActive;
            m_starMainMenuButton.interactable = isActive;
            m_starBuyButton.interactable = isActive;
            m_deckButton.interactable = isActive;
            m_cabinButton.interactable = isActive;
        }

        /// <summary>
        /// Star building scroll buttons: -1 is the left one, 1 the right one, 0 neither.
        /// </summary>
        private void SetActiveButton(int button, bool isActive)
        {
            // The test uses only the sign of the value, so -3 acts like -1, and 0 matches neither
            // branch.
            if (button < 0)
            {
                m_leftScrol.interactable = isActive;
            }
            if (button > 0)
            {
                m_rightScrol.interactable = isActive;
            }
        }

        #endregion

        #region button

        /// <summary>
        /// On mobile the raw score is printed. Elsewhere the score drives the three stars and the
        /// fill bar instead.
        /// </summary>
        private void AddScoreCount(float score)
        {
            if (Singleton<ApplicationContainer>.Instance.IsMobile)
            {
                m_currentScore.text = score.ToString();
            }
            else
            {
                // Each star threshold is the level's TotalScore scaled by that star's constant. A
                // star lights once the score reaches its threshold.
                var score_1 = m_currentLevelModel.TotalScore * Singleton<ApplicationContainer>.Instance.GlobalConst.NEEDE_SCORE_FOR_ONE_STAR;
                var score_2 = m_currentLevelModel.TotalScore * Singleton<ApplicationContainer>.Instance.GlobalConst.NEEDE_SCORE_FOR_TWO_STAR;
                var score_3 = m_currentLevelModel.TotalScore * Singleton<ApplicationContainer>.Instance.GlobalConst.NEEDE_SCORE_FOR_THREE_STAR;

                ShowHidStar(m_star_1, score_1 <= score);
                ShowHidStar(m_star_2, score_2 <= score);
                ShowHidStar(m_star_3, score_3 <= score);

                // The fill is the score as a fraction of the one-star threshold, scaled by 0.181.
                // A score equal to score_1 fills 0.181, and twice score_1 fills 0.362.
                var linearCoef = 0.181f;
                var step = score / score_1;
                step = step * linearCoef;
                m_proggersLine.fillAmount = step;
            }

            // A combo tip appears when the score has risen by more than 5 since the last call in a
            // hidden-object level and no tip is already showing. For example, a previous score of
            // 10 and a new score of 18 gives a tip reading "8".
            if (score - m_prevScore > 5f &&
                m_currentLevelModel.TypeGP == ProgresType.HiddenObject.ToString() &&
                m_combatTips == null
            )
            {

                var go = Instantiate(m_comboObject, transform);
                m_combatTips = go.GetComponent<ComboTips>();

                m_combatTips.Initialize((score - m_prevScore).ToString());

            }
            // The previous score is stored on every call, so each call measures the jump from the
            // call just before it.
            m_prevScore = score;

        }

        private void ChangeTime(string time)
        {
            m_time.text = time;
        }

        private void ChangePairCount(int count)
        {
            m_currentMatchesCount.text = count.ToString();
        }

        /// <summary>
        /// The bar fills as a share of m_aimScoreForBot. For an aim of 10, a player score of 6
        /// fills it to 0.6. The shared label shows the leader's remaining points in the leader's
        /// colour.
        /// </summary>
        private void ChangePlayerScore(int playerScore)
        {
            m_currentPlayerScore = playerScore;
            m_playerScore.fillAmount = (float)m_currentPlayerScore / m_aimScoreForBot;
            // A strict > gives ties to the bot. ChangeBotScore uses >= and takes the label on a
            // draw.
            if (m_currentPlayerScore > m_currentBotScore)
            {
                m_pairsLeftText.text = (m_aimScoreForBot - m_currentPlayerScore).ToString();
                m_pairsLeftText.color = m_playerColor;
            }

            // When the aim is reached, the lamp replaces the remaining-points label and takes this
            // side's sprite.
            if (m_currentPlayerScore >= m_aimScoreForBot)
            {
                m_lampImage.enabled = true;
                m_pairsLeftText.enabled = false;
                m_lampImage.sprite = m_playerLamp;
            }
        }

        private void ChangeBotScore(int botScore)
        {
            m_currentBotScore = botScore;

            // This mirrors ChangePlayerScore. With an aim of 10 and a bot score of 7, the fill is
            // 0.7 and the label reads "3" in the bot colour if the bot leads or ties.
            m_botScore.fillAmount = (float)botScore / m_aimScoreForBot;
            if (m_currentBotScore >= m_currentPlayerScore)
            {
                m_pairsLeftText.text = (m_aimScoreForBot - m_currentBotScore).ToString();
                m_pairsLeftText.color = m_botColor;
            }

            if (m_currentBotScore >= m_aimScoreForBot)
            {
                m_lampImage.enabled = true;
                m_pairsLeftText.enabled = false;
                m_lampImage.sprite = m_botLamp;
            }
        }

        private void ChangeHintCount(int hintCount)
        {
            m_hintCount.text = hintCount.ToString();
        }

        private void ChangeEraseCount(int eraseCount)
        {
            m_eraseCount.text = eraseCount.ToString();
        }

        private void ChangeWotchCount(int wotchCount)
        {
            m_watchCount.text = wotchCount.ToString();
        }

        private void ChangeProgresHint()
        {
            // Each call adds a tenth of a full ring. The ring clears only when the stored fill
            // reads exactly 1.
            m_progresHintLine.fillAmount += 0.1f;
            if (m_progresHintLine.fillAmount == 1)
                m_progresHintLine.fillAmount = 0f;
        }

        private void SetHintActive(bool isHintActive)
        {
            // This only records the flag in m_isHintActive; no widget changes here.
            m_isHintActive = isHintActive;
        }

        private void OnEraseSetInteractable(bool isInteractable)
        {
            m_buttonErase.interactable = isInteractable;
        }

        private void SetPlayerAvatar(int index)
        {
            // The index goes straight into UIController.PlayerAvatarsSmall, so it must be within
            // that list's range.
            m_playerPortrait.sprite = Singleton<ApplicationContainer>.Instance.UIController.PlayerAvatarsSmall[index];
        }

        private void SetBotAvatar(int index)
        {
            // The index must be within UIController.BotAvatars, as with the player avatar.
            m_botPortrait.sprite = Singleton<ApplicationContainer>.Instance.UIController.BotAvatars[index];
        }

        private void SetBackground(Sprite background)
        {
            m_frameBg.sprite = background;
        }

        /// <summary>
        /// The bot stops: its score panel hides and a running battle countdown ends unfinished.
        /// </summary>
        private void DeactivateBotPanel()
        {
            if (m_enlarge != null)
            {
                // The coroutine handle is stopped and cleared, so a later check of m_enlarge sees
                // that no countdown is running.
                StopCoroutine(m_enlarge);
                m_enlarge = null;
            }
            m_battleCountPanel.SetActive(false);
            m_playerBotScorePanel.SetActive(false);
        }

        #endregion

        #region m3

        /// <summary>
        /// Starts Move on this panel. The coroutine keeps running only while this panel's object is
        /// active.
        /// </summary>
        private void MoveTo(Transform transform, Vector3 endPos, Action onFinish = null, float moveSped = 2, float force = 1)
        {
            StartCoroutine(Move(transform, endPos, onFinish, moveSped, force));
        }

        private IEnumerator Move(Transform transform, Vector3 endPos, Action onFinish, float moveSped, float force)
        {
            var move = true;
            while (move)
            {
                // The speed is multiplied by force every frame, so force 1.1 makes the item speed
                // up by a tenth each frame; starting at 2, it is 2.2 on the first frame and 2.42
                // on the next. A force of 1 gives a constant speed.
                moveSped *= force;
                transform.position = Vector3.MoveTowards(transform.position, endPos, Time.deltaTime * moveSped);
                // Vector3.MoveTowards returns the target exactly once the remaining distance is
                // within a step, so this equality test does fire on arrival. onFinish runs once,
                // and the loop ends after one more frame.
                if (transform.position == endPos)
                {
                    move = false;
                    if (onFinish != null)
                        onFinish();
                }

                yield return null;
            }
        }

        private void ChangeMoves(string moves)
        {
            m_m3_MovesText.text = moves;
        }

        #endregion

        #region tutorial

        /// <summary>
        /// Only one tutorial panel exists at a time. It is created on first use and re-initialised
        /// with the new texts and callback on later calls.
        /// </summary>
        private void InitTutorialPanel(ShowTutorialWindow type, List<string> texts, Action onFinish,
            bool isHidPanel = false, int indexArrow = -1, bool needOkBtn = false)
        {
            if (m_tutorialPanel == null)
            {
                m_tutorialPanel = Instantiate(m_tutorialPanelObject, transform).GetComponent<TutorialPanelUI>();
            }
            m_tutorialPanel.Initialize(type, texts, onFinish, isHidPanel, indexArrow, needOkBtn);
        }




        private void ClosePanelTutorial()
        {
            // The star building and puzzle door buttons are unlocked only after at least two
            // levels are complete. The menu and reload buttons are unlocked on every close.
            if (Singleton<ApplicationContainer>.Instance.DataBaseHolder.LevelDataController.GetLevelCountComplete() >= 2)
            {
                m_starBuildingButton.interactable = true;
                m_starMapButton.interactable = true;
                m_starMainMenuButton.interactable = true;
                m_deckButton.interactable = true;
                m_starBuyButton.interactable = true;
                m_puzzleClosedButton.interactable = true;
                m_puzzleOpenedButton.interactable = true;
            }
            m_buttonMenu.interactable = true;
            m_buttonReload.interactable = true;

            if (m_tutorialPanel != null)
            {
                m_tutorialPanel.ClosePanel();
                // The reference is cleared after closing, so the next InitTutorialPanel creates a
                // fresh panel.
                m_tutorialPanel = null;
            }
        }

        #endregion

        #region tools

        public override void Show()
        {
            base.Show();
        }

        #endregion

        #region MatchThree

        private void M3_SetTasksOnLevel(int taskNum, int taskCounter, Sprite currentSprite)
        {
            // Task 1 also hides the second task slot, and task 2 only shows its own slot. A
            // two-task level therefore has to set task 1 before task 2. Other numbers are ignored.
            switch (taskNum)
            {
                case 1:
                    m_m3_TaskOneObject.SetActive(true);
                    m_m3_TaskTwoObject.SetActive(false);
                    m_m3_TaskOneImage.sprite = currentSprite;
                    m_m3_TaskOneText.text = taskCounter.ToString();
                    break;
                case 2:
                    m_m3_TaskTwoObject.SetActive(true);
                    m_m3_TaskTwoImage.sprite = currentSprite;
                    m_m3_TaskTwoText.text = taskCounter.ToString();

                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Creates a flying copy of a collected item, or uses the gnome's own object for a gnome,
        /// and moves it to its task counter. It is destroyed on arrival. Both lists hold it while
        /// it flies.
        /// </summary>
        private void M3_MakeFlyTaskItem(ItemData data, int currentCounter, Vector3 gnomeScale)
        {
            Image temp = null;
            GameObject tempGo = null;
            var counterPos = new Vector3();
            Text textCounter = null;
            // Ordinary items get a new image that copies the item's sprite, position and Z
            // rotation, so it starts where the item was.
            if (!data.IsGnome)
            {
                if (m_item == null)
                {
                    temp = Instantiate(m_itemObject, base.transform).GetComponent<Image>();
                }

                temp.sprite = data.Texture;
                temp.SetNativeSize();
                temp.transform.position = new Vector3(data.Position.x, data.Position.y, data.Position.z);
                temp.transform.rotation = Quaternion.Euler(new Vector3(0, 0, data.RotationZ));

                m_m3FlyingObjectsList.Add(temp.gameObject);

                #region curvess

                // The copy's scale depends on gnomeScale.x. Above 0.7 it is stretched to 0.95 by
                // 1.45 and moved down 36. Between 0 and 0.4 (both excluded) it becomes 0.45 by
                // 0.95 and is moved down 24. Any other value, including 0, gives 0.5 by 0.5 with
                // no shift.
                if (gnomeScale.x > 0.7f)
                {
                    temp.transform.localScale = new Vector3(0.95f, 1.45f, 1f);
                    temp.transform.position = temp.transform.position + new Vector3(0, -36f, 0);
                }
                else if (gnomeScale.x < 0.4f && gnomeScale.x > 0)
                {
                    temp.transform.localScale = new Vector3(0.45f, 0.95f, 1f);
                    temp.transform.position = temp.transform.position + new Vector3(0, -24f, 0);
                }
                else
                {
                    temp.transform.localScale = new Vector3(0.5f, 0.5f, 1f);
                }

                #endregion
            }

            // The counter number picks the target slot and its label. A number other than 1 or 2
            // leaves the target at the zero vector and the label null.
            switch (currentCounter)
            {
                case 1:
                    counterPos = m_m3_TaskOneImage.transform.position;
                    textCounter = m_m3_TaskOneText;
                    break;
                case 2:
                    counterPos = m_m3_TaskTwoImage.transform.position;
                    textCounter = m_m3_TaskTwoText;
                    break;
            }

            if (data.IsGnome)
            {
                // A gnome instead flies to UIController's MatchThreeCounterOnePosition, keeping
                // this panel's local z.
                counterPos = new Vector3(Singleton<ApplicationContainer>.Instance.UIController.MatchThreeCounterOnePosition.x,
                    Singleton<ApplicationContainer>.Instance.UIController.MatchThreeCounterOnePosition.y,
                    transform.localPosition.z);

                tempGo = data.tempGO;

                m_m3FlyingObjectsList.Add(tempGo);
            }

            // The counter event is raised when the flight starts, not when the item lands.
            Singleton<ApplicationContainer>.Instance.EventHolder.OnM3ChangeTaskCounter(textCounter, currentCounter);
            if (!data.IsGnome)
            {
                m_movingTaskObjectsList.Add(temp.gameObject);
                // On arrival the item is taken out of both lists before it is destroyed, so
                // OnDestroyM3Level will not try to destroy it again.
                MoveTo(temp.transform, counterPos, () =>
                {
                    m_movingTaskObjectsList.Remove(temp.gameObject);
                    m_m3FlyingObjectsList.Remove(temp.gameObject);
                    Destroy(temp.gameObject);
                }, 2f, 1.1f);
            }
            else
            {
                m_movingTaskObjectsList.Add(tempGo);
                MoveTo(tempGo.transform, counterPos, () =>
                {
                    m_movingTaskObjectsList.Remove(tempGo);
                    m_m3FlyingObjectsList.Remove(tempGo);
                    Destroy(tempGo.gameObject);
                }, 2f, 1.1f);
            }
        }

        private void ReloadPanel()
        {
            m_starBuildingButton.interactable = true;
            m_buttonMenu.interactable = true;
            // Only one character-change button is re-enabled: the frog in hidden-object levels and
            // the witch in all other types.
            if (m_currentType == ProgresType.HiddenObject)
            {
                m_changeFrog.interactable = true;
            }
            else
            {
                m_changeWitch.interactable = true;
            }
        }

        private void RainbowProgressLineChangeSize(float coef)
        {
            // Image.fillAmount is clamped to the range 0 to 1, so coef outside that range shows as
            // empty or full.
            m_m3_RainbowCounterProgressLine.fillAmount = coef;
        }

        private void ChangeTaskCounterOnMatchThree(int taskNum, int taskCounter)
        {
            // Only tasks 1 and 2 have labels; any other task number changes nothing.
            if (taskNum == 1)
            {
                m_m3_TaskOneText.text = taskCounter.ToString();
            }
            else if (taskNum == 2)
            {
                m_m3_TaskTwoText.text = taskCounter.ToString();
            }
        }

        /// <summary>
        /// Removes task items still in flight when a match-three level ends. The null check skips
        /// entries whose objects Unity has already destroyed.
        /// </summary>
        private void OnDestroyM3Level()
        {
            foreach (var flyingObject in m_m3FlyingObjectsList)
            {
                if (flyingObject != null)
                {
                    Destroy(flyingObject);
                }
            }
            m_m3FlyingObjectsList.Clear();
        }

        #endregion

        #region MemoryCards

        private void ShowHidStar(Image star, bool isShow)
        {
            star.sprite = isShow ? m_showStar : m_hideStar;
        }

        private void LevelProgresComplit(LevelData data)
        {
            m_starProgressObject.SetActive(false);
        }

        private IEnumerator LevelComplitProgresBar(float from)
        {
            // The target is clamped between the one-star constant and 1, so the bar always aims at
            // least at the one-star mark and never beyond full.
            from = from > 1 ? 1 :
                from < Singleton<ApplicationContainer>.Instance.GlobalConst.NEEDE_SCORE_FOR_ONE_STAR ? Singleton<ApplicationContainer>.Instance.GlobalConst.NEEDE_SCORE_FOR_ONE_STAR : from;
            // The bar rises at 0.3 of its length per second, so going from empty to full takes
            // about 3.3 seconds. If the fill is already at or past the target, the loop does not
            // run and no star changes.
            while (m_proggersLine.fillAmount < from)
            {
                m_proggersLine.fillAmount += .3f * Time.deltaTime;

                // A star lights once the fill passes that star's constant. Stars are only ever
                // turned on here, never off.
                if (m_proggersLine.fillAmount > Singleton<ApplicationContainer>.Instance.GlobalConst.NEEDE_SCORE_FOR_ONE_STAR)
                {
                    ShowHidStar(m_star_1, true);
                }
                if (m_proggersLine.fillAmount > Singleton<ApplicationContainer>.Instance.GlobalConst.NEEDE_SCORE_FOR_TWO_STAR)
                {
                    ShowHidStar(m_star_2, true);
                }
                if (m_proggersLine.fillAmount > Singleton<ApplicationContainer>.Instance.GlobalConst.NEEDE_SCORE_FOR_THREE_STAR)
                {
                    ShowHidStar(m_star_3, true);
                }

                yield return null;
            }
        }

        #endregion

        #region tools

        private void ChangeGrassCountertext()
        {
            // Raises the task-counter event for the first task label only.
            Singleton<ApplicationContainer>.Instance.EventHolder.OnM3ChangeTaskCounter(m_m3_TaskOneText, 1);
        }

        #endregion

        #region HO
        //------------------------------------------
        private void RestartButtonChangeInteractable(bool isInteractable)
        {
            m_buttonReload.interactable = isInteractable;
        }

        /// <summary>
        /// Keeps the silhouette slots in step with the list of items left to find. m_siluetTotal is
        /// fixed on the first call. On later calls a slot whose sprite changed flips to the new
        /// one, and when the list shrinks, a slot whose sprite has left the list flips and closes.
        /// </summary>
        private void OnChangeSiluetItems(List<Sprite> sprites, bool isFirstTime, int firstBigSmallPair)
        {
            if (isFirstTime)
            {
                // On the first call the slot count becomes the list length, and slots beyond it
                // are hidden. Associations levels show the pictures in white; every other type
                // tints them black as silhouettes.
                m_siluetTotal = sprites.Count;
                for (var i = 0; i < m_panelsSiluet.Count; i++)
                {
                    m_panelsSiluet[i].gameObject.SetActive(i < m_siluetTotal);
                    if (m_currentLevelModel.Type == "associations")
                    {
                        m_siluetImages[i].color = Color.white;
                    }
                    else
                    {
                        m_siluetImages[i].color = Color.black;
                    }
                }
            }
            for (var i = 0; i < m_siluetTotal; i++)
            {
                // When firstBigSmallPair names a sprite that matches this slot by name, the slot's
                // overlay shows that sprite.
                if (firstBigSmallPair >= 0 && m_siluetImages[i].sprite != null &&
                    m_siluetImages[i].sprite.name == sprites[firstBigSmallPair].name)
                {
                    m_siluetImagesBigSmall[i].gameObject.SetActive(true);
                    m_siluetImagesBigSmall[i].sprite = sprites[firstBigSmallPair];
                    m_siluetImagesBigSmall[i].preserveAspect = true;
                }
                else if (!isFirstTime && sprites.Count >= m_siluetTotal && m_siluetImages[i].sprite.name != sprites[i].name)
                {
                    var changeSiluetIndex = i;
                    m_siluetSprites = sprites;
                    m_siluetImages[i].color = Color.white;
                    m_siluetImagesBigSmall[i].gameObject.SetActive(false);
                    m_siluetImagesBigSmall[i].sprite = null;
                    StartCoroutine(RotateCard(changeSiluetIndex,
                        Vector3.zero,
                        new Vector3(90, 0, 0),
                        .3f,
                        new Action(() =>
                        {
                            OnChangeSiluetComplete(changeSiluetIndex);
                            StartCoroutine(
                                RotateCard(changeSiluetIndex, new Vector3(90, 0, 0), Vector3.zero, .3f, null));
                        })));
                    Singleton<ApplicationContainer>.Instance.AudioController.PlaySound("ho/Silhouette Swap");
                }
                else if (!isFirstTime && sprites.Count < m_siluetTotal && m_panelsSiluet[i].gameObject.activeSelf && !sprites.Contains(m_siluetImages[i].sprite))
                {
                    var closeSiluetIndex = i;
                    m_siluetImages[i].color = Color.white;
                    m_siluetImagesBigSmall[i].gameObject.SetActive(false);
                    m_siluetImagesBigSmall[i].sprite = null;
                    StartCoroutine(RotateCard(closeSiluetIndex,
                        Vector3.zero,
                        new Vector3(90, 0, 0),
                        .3f,
                        new Action(() =>
                        {
                            OnCloseSiluetComplete(closeSiluetIndex);
                        })));
                    Singleton<ApplicationContainer>.Instance.AudioController.PlaySound("ho/Silhouette Swap");
                }
                else if (sprites.Count >= m_siluetTotal)
                {
                    m_panelsSiluet[i].gameObject.SetActive(true);
                    m_siluetImages[i].sprite = sprites[i];
                    m_siluetImages[i].preserveAspect = true;
                }
            }
        }

        private void OnChangeSiluetComplete(int index)
        {
            m_siluetImages[index].transform.parent.gameObject.SetActive(true);
            // The index is checked against the stored list, so a list shorter than the slot count
            // leaves the slot's old sprite in place.
            if (index < m_siluetSprites.Count)
            {
                if (m_currentLevelModel.Type == "associations")
                {
                    // The tint goes back to the type's colour, since the slot was turned white for
                    // the flip.
                    m_siluetImages[index].color = Color.white;
                }
                else
                {
                    m_siluetImages[index].color = Color.black;
                }

                m_siluetImages[index].sprite = m_siluetSprites[index];
                m_siluetImages[index].preserveAspect = true;
            }
        }

        private void OnCloseSiluetComplete(int index)
        {
            if (m_currentLevelModel.Type == "associations")
            {
                m_siluetImages[index].color = Color.white;
            }
            else
            {
                m_siluetImages[index].color = Color.black;
            }

            // The sprite is cleared before the shrink, so the panel closes empty.
            m_siluetImages[index].sprite = null;
            StartCoroutine(CloseCard(index,
                .3f,
                new Action(() =>
                {
                    OnCloseCard(index);
                })));
        }

        /// <summary>
        /// Turns silhouette card index from one rotation to another over time.
        /// </summary>
        private IEnumerator RotateCard(int index, Vector3 from, Vector3 to, float time, Action onFinish)
        {
            // The card turns by elapsed time rather than frame count. At 60 frames per second, a
            // 0.3 s turn takes about 18 frames.
            for (float elapsed = 0f; elapsed < time; elapsed += Time.deltaTime)
            {
                m_siluetRects[index].eulerAngles = Vector3.Lerp(from, to, elapsed / time);
                yield return null;
            }
            // The last frame of the loop stops short of the end, so the final angle is set exactly
            // before onFinish runs.
            m_siluetRects[index].eulerAngles = to;
            if (onFinish != null)
            {
                onFinish();
            }
        }

        /// <summary>
        /// Shrinks silhouette panel index away over time.
        /// </summary>
        private IEnumerator CloseCard(int index, float time, Action onFinish)
        {
            for (float elapsed = 0f; elapsed < time; elapsed += Time.deltaTime)
            {
                // The scale goes from 1 toward 0. The loop can end before reaching 0, and
                // OnCloseCard resets the scale to 1 anyway.
                m_panelsSiluet[index].transform.localScale = Vector3.one * (1f - elapsed / time);
                yield return null;
            }
            if (onFinish != null)
            {
                onFinish();
            }
        }

        /// <summary>
        /// The closed silhouette panel hides, ready for the next level, and the level hears that a
        /// silhouette closed.
        /// </summary>
        private void OnCloseCard(int index)
        {
            m_panelsSiluet[index].gameObject.SetActive(false);
            // Scale and rotation go back to rest, so when the slot is shown again it starts
            // upright and full size.
            m_panelsSiluet[index].transform.localScale = Vector3.one;
            m_siluetRects[index].eulerAngles = Vector3.zero;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnSiluetClose();
        }

        /// <summary>
        /// One closed box per sorting box of the level, with the count of items it takes.
        /// </summary>
        private void ShowBoxes()
        {
            // Box images beyond the level's box count are hidden. For example, 2 boxes with 4
            // images leaves images 2 and 3 off. Every check mark is cleared at the start.
            for (var i = 0; i < m_boxImages.Count; i++)
            {
                var hasBox = i < m_currentLevelModel.Boxes.Count;
                m_boxImages[i].gameObject.SetActive(hasBox);
                m_boxCheckMarks[i].gameObject.SetActive(false);
                if (hasBox)
                {
                    // The box's key, cast to int, picks its closed sprite. Its value is the number
                    // of items that box takes.
                    m_boxImages[i].sprite = m_closeBoxSprites[(int)m_currentLevelModel.Boxes[i].Key];
                    m_boxCounters[i].text = m_currentLevelModel.Boxes[i].Value.ToString();
                }
            }
        }

        private Vector3 GetBoxPosition(int index)
        {
            // Returns the world position of the box image at the given index, so the index must be
            // within m_boxImages.
            return m_boxImages[index].transform.position;
        }

        /// <summary>
        /// A sorted item lowers its box's count; a full box gets its check mark.
        /// </summary>
        private void OnDecreaseBoxCount(int index)
        {
            // The count is read back from the label, so the label must hold a whole number, as
            // ShowBoxes writes. A box at "1" drops to "0" and shows its check mark. Further calls
            // go negative and the mark stays on.
            var count = int.Parse(m_boxCounters[index].text) - 1;
            m_boxCounters[index].text = count.ToString();
            m_boxCheckMarks[index].gameObject.SetActive(count <= 0);
        }

        #endregion
    }
}
