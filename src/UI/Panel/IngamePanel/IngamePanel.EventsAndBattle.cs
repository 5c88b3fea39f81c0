/*
 * Drives the in-game panel's button handlers, its event subscriptions, the per-level layout setup
 * and the bot battle countdown. The button handlers play a sound and, while the tutorial runs,
 * record one tutorial step flag in GameState. They then raise EventHolder events that other code
 * answers. InitEvents hooks the panel's own methods to EventHolder events, so most of the panel's
 * work runs when those events fire. StartLevel stores the LevelModel and derives per-level flags
 * from it; RestartBotUI reads that model, so a level must have started before the bot UI is reset.
 * The battle countdown chains coroutines through callbacks, each step starting the next when it
 * ends.
 */
using Assets.Scripts.DataTools;
using Assets.Scripts.System.Application;
using Assets.Scripts.System.DataBase.Models.Level;
using I2.Loc;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Panel.IngamePanel
{
    public partial class IngamePanel : ObjectPanel
    {
        #region Events

        /// <summary>
        /// Обработчик события "Звездное меню".
        /// </summary>
        public void OnStarMenuButtonClick()
        {
            Singleton<ApplicationContainer>.Instance.AudioController.PlaySound("starbuild/Enter StarBuy");

            // Tutorial flags are written only while the tutorial is active. The first click
            // records the key built from TUTORIAL_STEP_NUMBER and 18. A later click records the
            // key built with 21, but only when exactly two levels are complete.
            if (Singleton<ApplicationContainer>.Instance.TutorialController.IsActive)
            {
                // The HasKey check writes each flag at most once, and the else-if lets one click
                // set no more than one flag.
                if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 18))
                {
                    Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 18, 1);
                }
                else if (Singleton<ApplicationContainer>.Instance.DataBaseHolder.LevelDataController.GetLevelCountComplete() == 2 && !Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 21))
                {
                    Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 21, 1);
                }
            }

            // The current step is closed before the star menu opens.
            Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();
            Singleton<ApplicationContainer>.Instance.EventHolder.OnShowStarMenu();
        }

        /// <summary>
        /// The pointer over a star building scroll button (its EventTrigger): the open location
        /// scrolls while the pointer stays, coef 1 (the right button) towards the left border, -1
        /// towards the right one.
        /// </summary>
        public void OnScrollButtonEnter(float coef)
        {
            Singleton<ApplicationContainer>.Instance.EventHolder.OnSetIsMouseOver(true);
            // The mouse-over flag is set before the scroll request; exit clears only this flag and
            // sends no scroll event of its own.
            Singleton<ApplicationContainer>.Instance.EventHolder.OnScrollStBCabin(coef, null, null);
        }

        /// <summary>
        /// The pointer leaving a star building scroll button stops the scroll.
        /// </summary>
        public void OnScrollButtonExit()
        {
            Singleton<ApplicationContainer>.Instance.EventHolder.OnSetIsMouseOver(false);
        }

        /// <summary>
        /// Обработчик события "Пропустить карту".
        /// </summary>
        public void OnSkipCardButtonClick()
        {
            Singleton<ApplicationContainer>.Instance.EventHolder.OnSkipCardButtonClick();
            // The skip is announced first, then the active item is deactivated.
            Singleton<ApplicationContainer>.Instance.EventHolder.OnItemDeactivate();
        }

        /// <summary>
        /// Обработчик события "Показ карты этапов уровня".
        /// </summary>
        public void OnMapButtonClick()
        {
            Singleton<ApplicationContainer>.Instance.AudioController.PlaySound("starbuild/EnterMap EnterStarbuild");

            // Same pattern as the star menu: the first click records step 16 and a later click
            // records step 23. Unlike the star menu, step 23 has no level-count condition.
            if (Singleton<ApplicationContainer>.Instance.TutorialController.IsActive)
            {
                if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 16))
                {
                    Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 16, 1);
                }
                else if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 23))
                {
                    Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(Singleton<ApplicationContainer>.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 23, 1);
                }
            }

            Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();
            // The tutorial panel is closed here as well as the step, so no tutorial text stays
            // over the map.
            ClosePanelTutorial();
            Singleton<ApplicationContainer>.Instance.EventHolder.OnExitToMap();
            // The map of the current chapter is loaded before the level and puzzle are unloaded,
            // and the second argument passes false.
            Singleton<ApplicationContainer>.Instance.EventHolder.OnLoadMap(Singleton<ApplicationContainer>.Instance.DataBaseHolder.LevelDataController.GetCurrentChapter(), false);
            Singleton<ApplicationContainer>.Instance.EventHolder.OnUnloadLevel();
            Singleton<ApplicationContainer>.Instance.EventHolder.OnUnloadPuzzle();
        }

        #endregion Events

        #region Public methods

        /// <summary>
        /// Each += adds another handler, so calling this more than once makes every handler run
        /// once per call. SetActiveRightPuzzlePanel is hooked to two events, OnLoadMapEvent and
        /// OnSetActiveRightPuzzlePanelEvent.
        /// </summary>
        public void InitEvents()
        {
            Singleton<ApplicationContainer>.Instance.EventHolder.OnLevelStartEvent += StartLevel;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnMapActiveEvent += ActiveElementsForMap;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnPuzzleActiveEvent += ActiveElementsForPuzzle;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnAddScoreEvent += AddScoreCount;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnChangeTimInIngamePanelEvent += ChangeTime;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnChangePairInIngamePanelEvent += ChangePairCount;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnChangePlayerScoreEvent += ChangePlayerScore;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnChangeBotScoreEvent += ChangeBotScore;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnChangeHintCountEvent += ChangeHintCount;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnChangeEraseCountEvent += ChangeEraseCount;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnWotchCountChangeEvent += ChangeWotchCount;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnCristalFaundEvent += ChangeProgresHint;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnChangeMovesInIngamePanelEvent += ChangeMoves;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStepTutorial += ClosePanelTutorial;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnSetTaskMatchThreeEvent += M3_SetTasksOnLevel;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnM3CollectTaskItemEvent += M3_MakeFlyTaskItem;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnReloadIngamePanelEvent += ReloadPanel;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnRainbowProgressLineChangeEvent += RainbowProgressLineChangeSize;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnShowTutorialTextEvent += ShowTutorialText;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnLevelCompleteEvent += LevelProgresComplit;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnGrassTextCounterChangeEvent += ChangeGrassCountertext;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnRestartButtonChangeInteractableEvent += RestartButtonChangeInteractable;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnChangeSiluetItemsEvent += OnChangeSiluetItems;
            Singleton<ApplicationContainer>.Instance.EventHolder.UpdateStarCountEvent += UpdateStarCount;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnPlayButtonClickEvent += ActiveElementsForStarBuilding;
            Singleton<ApplicationContainer>.Instance.EventHolder.ShowBattleAnimationEvent += ShowBattleAnimation;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnRestartBotEvent += RestartBotUI;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnSetActivateButtonEvent += SetActiveButton;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnActivePuzzleDoorEvent += ActivePuzzleDoor;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnActiveLeftDoorOnMapEvent += ActiveLeftDoorOnMap;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnCurrentPuzzleSetEvent += OnCurrentPuzzleSet;
            Singleton<ApplicationContainer>.Instance.EventHolder.SetHintActiveEvent += SetHintActive;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnLoadMapEvent += SetActiveRightPuzzlePanel;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnSetActiveRightPuzzlePanelEvent += SetActiveRightPuzzlePanel;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnSetCurrentCHapterNumberEvent += SetCurrentChapterNumber;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnBotStopEvent += DeactivateBotPanel;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnUnloadPuzzleEvent += DeactivetePuzzleButon;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnSetActiveSkipPuzzleButtonEvent += SetActivePuzzleSkipButton;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnDestroyM3LevelEvent += OnDestroyM3Level;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnSetActiveToStarBuildingMenuEvent += SetActiveToStarBuildingMenu;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnGetBoxPositionEvent += GetBoxPosition;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnDecreaseBoxCountEvent += OnDecreaseBoxCount;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnSetAvatarIndexEvent += SetPlayerAvatar;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnSetBotAvatarEvent += SetBotAvatar;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnSetEraseInteractableEvent += OnEraseSetInteractable;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnSetBackgroundEvent += SetBackground;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnSetActiveStarBuildingControlsEvent += SetActiveStarBuildingControls;
        }

        /// <summary>
        /// Hides the map, frame, top, bottom, box and both puzzle panels, shows the star building
        /// panel and refreshes the star count.
        /// </summary>
        private void ActiveElementsForStarBuilding()
        {
            m_mapPanel.SetActive(false);
            m_framePanel.gameObject.SetActive(false);
            m_topPanel.gameObject.SetActive(false);
            m_bottomPanel.gameObject.SetActive(false);
            m_boxPanel.SetActive(false);
            m_starBuildingPanel.gameObject.SetActive(true);

            UpdateStarCount();
            // This handler is subscribed here rather than in InitEvents. Each run of this method
            // adds one more ChangeTaskCounterOnMatchThree handler to that event.
            Singleton<ApplicationContainer>.Instance.EventHolder.OnChangeTaskCounterOnM3Event += ChangeTaskCounterOnMatchThree;

            m_puzzlePanelLeft.SetActive(false);
            m_puzzlePanelRight.SetActive(false);

            // The deck button shows only from the chapter LAST_CHAPTER on; any earlier chapter
            // hides it.
            if (Singleton<ApplicationContainer>.Instance.DataBaseHolder.LevelDataController.GetCurrentChapter() >= Singleton<ApplicationContainer>.Instance.GlobalConst.LAST_CHAPTER)
            {
                m_deckButton.gameObject.SetActive(true);
            }
            else
            {
                m_deckButton.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Resets the per-level panel state from the model, then picks a layout by the model's Type
        /// string.
        /// </summary>
        private void StartLevel(LevelModel levelModel)
        {
            m_isHintActive = true;
            m_prevScore = 0;
            m_currentLevelModel = levelModel;
            // A profile Mode above zero counts as time-limited; zero or negative does not.
            m_isTimeLimited = Singleton<ApplicationContainer>.Instance.DataBaseHolder.Profiles.CurrentProfile.Mode > 0;
            // LevelNumber is zero-based, so level 0 is shown as "1".
            m_currentLevel.text = (m_currentLevelModel.LevelNumber + 1).ToString();
            m_mapPanel.SetActive(false);
            // Each feature flag is true only when its count in the model is positive.
            m_hasBot = levelModel.BotSpeed > 0;
            m_hasSiluet = levelModel.Siluet > 0;
            m_hasCardSpot = levelModel.CardSpot > 0;
            m_hasFalseCards = levelModel.FalseCard > 0;
            m_hasBoxes = levelModel.Boxes.Count > 0;

            if (m_hasBoxes == true)
            {
                ShowBoxes();
            }

            if (m_hasBot == true)
            {
                // RestartBotUI reads m_currentLevelModel, so it must stay after the assignment
                // above.
                RestartBotUI();
            }

            // Sprites from the previous level are cleared; the big-small images are also hidden
            // until a level shows them.
            foreach (var item in m_siluetImages)
            {
                item.sprite = null;
            }

            foreach (var item in m_siluetImagesBigSmall)
            {
                item.gameObject.SetActive(false);
                item.sprite = null;
            }

            // Silhouette frames are sized only when there are silhouettes and no card spots. Their
            // size scales from a 1080-pixel-high reference of 264 by 280. For example, at a height
            // of 720 this gives 176 by about 186.67. Rotation is reset to zero as well.
            if (m_hasSiluet == true && m_hasCardSpot == false)
            {
                m_rectWidth = Screen.height * 264 / 1080f;
                m_rectHeight = Screen.height * 280 / 1080f;

                foreach (var item in m_siluetRects)
                {
                    item.sizeDelta = new Vector2(m_rectWidth, m_rectHeight);
                    item.eulerAngles = Vector3.zero;
                }
            }

            // Match-three, memory and pepline levels get their own layouts. Every other listed
            // type shares the HO layout, and an unlisted type changes no layout.
            switch (levelModel.Type)
            {
                case "associations":
                    ActiveElementsForLevelHO();
                    break;
                case "pairs":
                    ActiveElementsForLevelHO();
                    break;
                case "tripples":
                    ActiveElementsForLevelHO();
                    break;
                case "blackwhite":
                    ActiveElementsForLevelHO();
                    break;
                case "tripplespairs":
                    ActiveElementsForLevelHO();
                    break;
                case "heap":
                    ActiveElementsForLevelHO();
                    break;
                case "matchthree":
                    ActiveElementsForMatchThree();
                    break;
                case "bigsmall":
                    ActiveElementsForLevelHO();
                    break;
                case "halves":
                    ActiveElementsForLevelHO();
                    break;
                case "memory":
                    ActiveElementForMemory();
                    break;
                case "pepline":
                    ActiveElementForPepline();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Sets the score the bot needs and resets both score bars and counters.
        /// </summary>
        private void RestartBotUI()
        {
            // With no card spots, the goal is (PairCount - 1) / 2 in integer division, so 10 pairs
            // give 4 and 11 pairs give 5. Otherwise the goal equals CardSpot.
            if (m_currentLevelModel.CardSpot == 0)
            {
                m_aimScoreForBot = (m_currentLevelModel.PairCount - 1) / 2;
            }
            else
            {
                m_aimScoreForBot = m_currentLevelModel.CardSpot;
            }

            m_playerBotScorePanel.SetActive(true);
            m_playerScore.fillAmount = 0;
            m_botScore.fillAmount = 0;
            m_currentPlayerScore = 0;
            m_currentBotScore = 0;
            // The remaining count is shown in the bot colour with the lamp hidden, and it starts
            // at the bot's goal.
            m_pairsLeftText.color = m_botColor;
            m_lampImage.enabled = false;
            m_pairsLeftText.enabled = true;
            m_pairsLeftText.text = m_aimScoreForBot.ToString();
        }

        /// <summary>
        /// Shows "3", "2", "1" and the translated battle text, each growing for m_battleCountTime,
        /// then waits m_battleWaitTime. After that it hides the panel, starts the bot and resumes
        /// music. That takes about four count times plus the wait, rounded up to whole frames.
        /// </summary>
        private void ShowBattleAnimation()
        {
            m_battleCountPanel.SetActive(true);
            // Music stops before the versus sound plays and is only restarted once the countdown
            // ends.
            Singleton<ApplicationContainer>.Instance.AudioController.StopMusic();
            Singleton<ApplicationContainer>.Instance.AudioController.PlaySound("ho/VS Bot");
            ShowBattleCount("3", () => ShowBattleCount("2", () => ShowBattleCount("1", () => ShowBattleCount(LocalizationManager.GetTranslation("common/battle_text"), () => WaitBattleCount(() =>
            {
                m_battleCountPanel.SetActive(false);
                Singleton<ApplicationContainer>.Instance.EventHolder.OnStartBot();
                Singleton<ApplicationContainer>.Instance.AudioController.PlayRandomMusic();
            })))));
        }

        private void ShowBattleCount(string message, Action OnFinishEvent)
        {
            // m_enlarge is overwritten at each step, so it holds only the coroutine of the newest
            // step.
            m_enlarge = StartCoroutine(Enlarge(message, OnFinishEvent));
        }

        private void WaitBattleCount(Action OnFinishEvent)
        {
            m_enlarge = StartCoroutine(Wait(OnFinishEvent));
        }

        /// <summary>
        /// Waits frame by frame until m_battleWaitTime has passed on the scaled game clock, then
        /// runs the callback.
        /// </summary>
        private IEnumerator Wait(Action OnFinishEvent)
        {
            var startTime = Time.time;

            // Time.time does not advance while Time.timeScale is zero, so the wait lasts as long
            // as the game is paused.
            while (Time.time < startTime + m_battleWaitTime)
            {
                yield return null;
            }

            OnFinishEvent();
        }

        /// <summary>
        /// Scales the countdown text from zero up over m_battleCountTime, then runs the callback.
        /// </summary>
        private IEnumerator Enlarge(string message, Action OnFinishEvent)
        {
            // Each message starts at zero scale, so the previous step's size does not carry over.
            m_battleCountText.transform.localScale = Vector3.zero;
            m_battleCountText.text = message;

            var startTime = Time.time;

            while (Time.time < startTime + m_battleCountTime)
            {
                yield return null;

                // The scale is the elapsed fraction, set after each frame's yield. With a count
                // time of 0.5 and frames at 0.2, 0.4 and 0.6 seconds, the scale goes 0.4, 0.8,
                // 1.2, and the loop then ends.
                m_battleCountText.transform.localScale = Vector3.one * (Time.time - startTime) / m_battleCountTime;
            }

            // The callback runs in the same frame the loop ends, so the next step starts without a
            // gap.
            OnFinishEvent();
        }

        #endregion Public methods
    }
}
