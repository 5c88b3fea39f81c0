/*
 * Central relay that lets unconnected components signal each other. Each public delegate field
 * holds the handlers other scripts attach, and each public method with a matching name checks that
 * field for null and, when handlers exist, invokes them with its arguments. Senders call a method
 * and receivers subscribe to a field, so neither side holds a reference to the other, only to this
 * component. Handlers run synchronously in the caller's call, and a method with nothing attached
 * either does nothing or, for the value-returning ones, hands back a fixed fallback. Initialize
 * keeps the hosting GameObject alive across scene loads, so subscriptions stored here outlive the
 * scene that made them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Class for call events in diffrent scripts
/// </summary>
namespace Assets.Scripts.System.Tools
{
    /// <summary>
    /// Holds no state of its own beyond the delegate fields below, so what any method does depends
    /// entirely on which handlers are attached when it is called. Inside this namespace the bare
    /// name System binds to Assets.Scripts.System, so framework types here are reached through the
    /// using directives; writing System.Action inside the class would not resolve to the framework
    /// type.
    /// </summary>
    public class EventHolder : MonoBehaviour
    {
        #region EventPropertys

        /// <summary>
        /// These are plain public delegate fields, not C# events. Any script holding this component
        /// can attach with +=, detach with -=, invoke a field directly, or replace every handler at
        /// once with = or null. Using only += and -= keeps other subscribers intact, while a single
        /// = silently drops them.
        /// </summary>
        public Action OnPlayButtonClickEvent;
        /// <summary>
        /// Like every field here it starts as null and stays null until a script attaches a
        /// handler; until then the matching method below does nothing.
        /// </summary>
        public Action OnPuzzleButtonClickEvent;


        /// <summary>
        /// Kept separate from OnPlayButtonClickEvent, so a handler attached to one never hears the
        /// other; the caller picks the channel by choosing which method to call.
        /// </summary>
        public Action OnFirstPlayEvent;
        /// <summary>
        /// Raised by OnPlayButtonClickFirst, whose name does not contain this field's full name, so
        /// a text search on the field name alone misses the sender.
        /// </summary>
        public Action OnPlayButtonClickEventFirst;

        /// <summary>
        /// Raised by OnOKGameModeSelectClick, not by a method named after the field.
        /// </summary>
        public Action OnOKGameModeSelected;
        public Action OnSettingButtonClickEvent;
        public Action OnCreditsButtonClickEvent;
        public Action OnProfileButtonClickEvent;
        public Action OnExitButtonClickEvent;

        /// <summary>
        /// Raised by OnChangeProfile. The field name ends in Events while the method has no suffix,
        /// which matters when searching for subscribers.
        /// </summary>
        public Action<string> OnChangeProfileEvents;
        /// <summary>
        /// A Func field whose handlers return a bool. When several handlers are attached, every one
        /// of them runs, but the caller of OnAddNewProfile sees only the value returned by the last
        /// one attached.
        /// </summary>
        public Func<string, bool> OnAddNewProfileEvent;
        /// <summary>
        /// Takes the profile name as a string, passed through with no check here for null or empty
        /// text.
        /// </summary>
        public Action<string> OnDeleteProfileEvent;

        public Action OnChangeStateWindowEvent;
        public Action OnShowCreateProfileWindowEvent;
        public Action OnShowEndLevelPanelEvent;
        /// <summary>
        /// Handlers receive the IPanel reference exactly as the caller passed it. Nothing here
        /// checks it for null, so each handler must cope with a null panel if callers can send one.
        /// </summary>
        public Action<UI.Panel.IPanel> OnClosePanelEvent;

        /// <summary>
        /// Same contract as OnClosePanelEvent, but for IWindow instances, raised by OnWindowClose.
        /// </summary>
        public Action<UI.Window.IWindow> OnWindowCloseEvent;

        /// <summary>
        /// ProgresType is not a member of UnityEngine.Application, so this Application resolves to
        /// a name from the project's own namespaces.
        /// </summary>
        public Action<Application.ProgresType> OnChangeProgressTypeEvent;

        public Action<string> OnSetNewProfileNameEvent;
        /// <summary>
        /// Raised by OnReloadProfileLis with no arguments, so handlers must fetch any profile data
        /// they need themselves.
        /// </summary>
        public Action OnReloadProfileLisEvent;
        public Action<string> OnSelectProfileEvent;

        public Action OnChangeStarBuildingLocationEvent;
        public Action OnStarBuildingOpenEvent;
        /// <summary>
        /// Raised by OnNextChapter, whose second parameter defaults to false, so handlers receive
        /// false whenever a caller passes only the chapter index.
        /// </summary>
        public Action<int, bool> OnNextChapterEvent;

        /// <summary>
        /// Raised by OnLevelLoad with only an int level number; OnLevelStartEvent is a separate
        /// field that carries a LevelModel instead.
        /// </summary>
        public Action<int> OnLevelLoadEvent;
        public Action OnUnloadMapEvent;
        public Action OnUnloadPuzzleEvent;

        /// <summary>
        /// Handlers get the LevelModel argument exactly as passed to OnLevelStart, with no null
        /// check here.
        /// </summary>
        public Action<DataBase.Models.Level.LevelModel> OnLevelStartEvent;

        public Action OnMapActiveEvent;
        /// <summary>
        /// The argument order is the bool first and the puzzle number second. This is the reverse
        /// of OnNextChapterEvent and OnLoadMapEvent, which put the int first.
        /// </summary>
        public Action<bool, int> OnCurrentPuzzleSetEvent;

        public Action OnPuzzleActiveEvent;
        public Action OnItemDeactivateEvent;
        /// <summary>
        /// Kept apart from OnItemActiveByBotEvent. The same LevelItem type flows through both, and
        /// a handler knows which method raised the activation only from the field it is attached
        /// to.
        /// </summary>
        public Action<Core.Level.LevelItem> OnItemActiveEvent;
        public Action<Core.Level.LevelItem> OnItemActiveByBotEvent;
        /// <summary>
        /// Counterpart of OnItemActiveEvent that carries a MatchThreeCell instead of a LevelItem.
        /// </summary>
        public Action<Core.Level.MatchThree.MatchThreeCell> OnMatchThreeItemActiveEvent;
        public Action<Core.Level.LevelItem> OnStopFadeEvent;
        public Action<Core.Level.LevelItem> OnStopScaleEvent;
        /// <summary>
        /// The List instance itself is handed to every handler. Adding or removing items in one
        /// handler changes what later handlers, and the caller after the call, see.
        /// </summary>
        public Action<List<Core.Level.Memory.MemoryItem>> OnItemMatchEvent;

        /// <summary>
        /// Carries a float, while OnChangePlayerScoreEvent and OnChangeBotScoreEvent carry int; any
        /// conversion between them happens outside this class.
        /// </summary>
        public Action<float> OnAddScoreEvent;

        /// <summary>
        /// The time arrives as a string, so the sender formats it before calling
        /// OnChangeTimInIngamePanel.
        /// </summary>
        public Action<string> OnChangeTimInIngamePanelEvent;
        public Action<int> OnChangePairInIngamePanelEvent;
        public Action<int> OnChangePlayerScoreEvent;
        public Action<int> OnChangeBotScoreEvent;
        /// <summary>
        /// Carries no item, unlike the activation fields above, so the call itself does not tell
        /// handlers which item it concerns.
        /// </summary>
        public Action OnDestroyItemEvent;

        /// <summary>
        /// Each of these button fields pairs with a no-argument method below and carries no
        /// identity of the pressed button.
        /// </summary>
        public Action OnMenuButtonClickEvent;
        public Action OnWotchButtonClickEvent;
        public Action OnHintButtonClickEvent;
        public Action OnEraseButtonClickEvent;
        public Action OnReloadButtonClickEvent;

        /// <summary>
        /// LevelData is written here with its full namespace, while other fields reach DataTools
        /// types through the shorter relative name.
        /// </summary>
        public Action<Assets.Scripts.DataTools.LevelData> OnLevelCompleteEvent;
        public Action OnCardLevelCompleteEvent;
        public Action OnCardLevelLoseEvent;
        public Action OnSiluetCloseEvent;

        public Action<int> OnShowHistoryScrenEvent;



        public Action OnWinLevelCommandEvent;
        public Action<int> OnWinLevelWithScoreCommandEvent;
        /// <summary>
        /// The argument order is hint count, erase count, wotch count, then a float score. The
        /// three ints are positional, so swapping two of them at a call site compiles without
        /// error.
        /// </summary>
        public Action<int, int, int, float> OnSaveProfileNewDataEvent;

        public Action<int> OnChangeHintCountEvent;
        public Action<int> OnChangeEraseCountEvent;
        public Action<int> OnWotchCountChangeEvent;

        public Action OnCristalFaundEvent;

        /// <summary>
        /// Carries two ints, levelNumber then index, as OnBonuselevelLoad names them.
        /// </summary>
        public Action<int, int> OnBonuselevelLoadEvent;
        /// <summary>
        /// Raised by OnMatchThreeItemMoveFinish, whose isMovedByHand parameter defaults to false,
        /// so a call that gives only the two cells reports false.
        /// </summary>
        public Action<Core.Level.MatchThree.MatchThreeCell, Core.Level.MatchThree.MatchThreeCell, bool> OnMatchThreeItemMoveFinishEvent;
        public Action OnMatchThreeLevelBuildCompleteEvent;
        /// <summary>
        /// Row comes first, then column, matching the parameter names of OnCellEmpty.
        /// </summary>
        public Action<int, int> OnCellEmptyEvent;
        public Action<Core.Level.LevelItem> OnBombActiveEvent;

        /// <summary>
        /// A Func that maps one position to another. OnLeavesEndDrag returns the last handler's
        /// result, or the input unchanged when nothing is attached.
        /// </summary>
        public Func<Vector2, Vector2> OnLeavesEndDragEvent;
        /// <summary>
        /// Carries two cells, A then B, forwarded in the order the caller gives them.
        /// </summary>
        public Action<Core.Level.MatchThree.MatchThreeCell, Core.Level.MatchThree.MatchThreeCell> OnCellsStateCheckEvent;



        /// <summary>
        /// The mode travels as a raw byte with no range check here, so any of the 256 byte values
        /// reaches the handlers.
        /// </summary>
        public Action<byte> OnSetModeEvent;
        public Action<float> OnSetMusicVolumeEvent;
        public Action<float> OnSetSoundVolumeEvent;

        /// <summary>
        /// Difficulty and volume values are floats forwarded as given, with no clamping to any
        /// range in this class.
        /// </summary>
        public Action<float> OnSetVSDifficultyEvent;
        public Action<bool> OnSetFullScreenEvent;

        /// <summary>
        /// OnAddHintEvent and OnAddWatchEvent take an int that is forwarded as given, including
        /// zero or negative values.
        /// </summary>
        public Action<int> OnAddHintEvent;
        public Action<int> OnAddWatchEvent;

        public Action OnLoadMapControllerEvent;
        public Action OnShowMainMenuEvent;

        public Action<string> OnChangeMovesInIngamePanelEvent;


        public Action OnRotatePepletEvent;
        public Action OnRotatePepletStartEvent;
        public Action<Core.Level.Pepline.PeplineItem, bool> OnCheckFinishEvent;


        public Action<int,int> OnMirrorFragmentEvent;
        public Action<int, bool> OnLoadMapEvent;

        public Action OnExitToMapEvent;

        /// <summary>
        /// Raised by OnSetStarCount with a count; UpdateStarCountEvent is a separate field that
        /// carries no count.
        /// </summary>
        public Action<int> OnSetStarCountEvent;
        public Action OnRfreshMirrorFragmentEvent;

        public Action OnSplashScreenCompleteEvent;

        /// <summary>
        /// The bool is named needNewAnchor in OnFactoryAction and reaches handlers unchanged.
        /// </summary>
        public Action<Core.Level.MatchThree.MatchThreeCell, bool> OnFactoryActionEvent;
        /// <summary>
        /// Raised by OnSwapTwoCells, whose name differs from this field's.
        /// </summary>
        public Action<Core.Level.MatchThree.MatchThreeCell, Core.Level.MatchThree.MatchThreeCell> OnSwapTwoCellsEnvent;
        /// <summary>
        /// A Func returning a bool. OnAnalyzAllCellsInColumn gives false when nothing is attached,
        /// which is the same value a handler may return, so a caller cannot tell the two cases
        /// apart.
        /// </summary>
        public Func<Core.Level.MatchThree.MatchThreeCell, bool> OnAnalyzAllCellsInColumnEvent;
        /// <summary>
        /// A Func that maps one cell to another. OnCheckBottom falls back to constructing a new
        /// MatchThreeCell when no handler is attached, rather than returning null.
        /// </summary>
        public Func<Core.Level.MatchThree.MatchThreeCell, Core.Level.MatchThree.MatchThreeCell> OnCheckBottomEvent;
        /// <summary>
        /// OnEraseActivateEvent and OnEraseDeactivateEvent are separate no-argument fields, while
        /// OnEraseChangeEvent carries the state as a bool.
        /// </summary>
        public Action OnEraseActivateEvent;

        public Action<DataTools.TutorialData> OnShowTutorialEvent;
        /// <summary>
        /// Raised by OnCloseStep; unlike its neighbours, this field has no Event suffix.
        /// </summary>
        public Action OnCloseStepTutorial;
        /// <summary>
        /// A Func returning the current tutorial step; OnGetTutorialStep returns -1 when no handler
        /// is attached.
        /// </summary>
        public Func<int> OnGetTutorialStepEvent;
        /// <summary>
        /// Passes a list of strings, a step number and whether an OK button is wanted. The list is
        /// shared by reference with every handler.
        /// </summary>
        public Action<List<string>, int, bool> OnShowTutorialTextEvent;
        public Action OnSetTutorialStepEvent;

        public Action OnEraseDeactivateEvent;

        public Action OnReloadProgresEvent;
        public Action<bool> OnEraseChangeEvent;
        public Action<bool> OnActionPendingEvent;

        public Action<Core.Level.MatchThree.MatchThreeCell> OnEraseCellEvent;
        public Action<Core.Level.MatchThree.MatchThreeCell, Core.Level.MatchThree.MatchThreeCell> OnBombCollapsEvent;
        /// <summary>
        /// Separate from OnUnloadMapEvent and OnUnloadPuzzleEvent; each of the three has its own
        /// raise method.
        /// </summary>
        public Action OnUnloadLevelEvent;

        /// <summary>
        /// Takes a completion callback as its third argument. OnShowLevelBegin only hands that
        /// callback to the handlers, so when none is attached it is never called and a caller
        /// waiting on it does not continue.
        /// </summary>
        public Action<string, List<string>, Action> OnShowLevelBeginEvent;

        /// <summary>
        /// Task number, task count and the Sprite to show, in that order.
        /// </summary>
        public Action<int, int, Sprite> OnSetTaskMatchThreeEvent;

        /// <summary>
        /// The Vector3 is named gnomeScale in OnM3CollectTaskItem and is forwarded as given.
        /// </summary>
        public Action<DataTools.ItemData, int, Vector3> OnM3CollectTaskItemEvent;
        /// <summary>
        /// Handlers receive a UnityEngine.UI.Text component, which is why UnityEngine.UI is
        /// imported. The component reference itself is passed, not its text.
        /// </summary>
        public Action<Text, int> OnM3ChangeTaskCounterEvent;

        public Action OnReloadIngamePanelEvent;

        /// <summary>
        /// Carries a float coef, and no range is enforced here.
        /// </summary>
        public Action<float> OnRainbowProgressLineChangeEvent;

        public Action OnLOadMirrorRoomEvent;

        public Action<List<GameObject>, bool> OnShowMatchThreeTutorialEvent;

        /// <summary>
        /// A Func returning the current level number; OnGetCurrentLevel returns -1 when nothing is
        /// attached.
        /// </summary>
        public Func<int> OnGetCurrentLevelEvent;

        public Action<bool> OnChangeNeedAnchorBoolEvent;

        public Action OnStartCheckForPotentialMatchesEvent;
        public Action OnStopCheckForPotentialMatchesEvent;
        public Action OnMoveEndEvent;

        public Action OnResumTimerEvent;

        public Action OnBuildLevelCompliteEvent;

        /// <summary>
        /// Takes a callback to run later. If no handler is attached, OnShowLoadingScreen returns
        /// without calling it, so the work passed in is skipped entirely.
        /// </summary>
        public Action<Action> OnShowLoadingScreenEvent;

        public Action OnGrassTextCounterChangeEvent;

        /// <summary>
        /// Carries no window list; each handler decides which of its own windows to close.
        /// </summary>
        public Action OnCloseAllWindowsEvent;


        public Action<string> OnNetClickEvent;

        public Action OnPepletClickEvent;

        public Action<bool> OnShowHidBlockEvent;

        public Action OnAnimUnlockCompliteEvent;

        public Action OnPuzzleFadeFinishEvent;
        public Action OnAnimUnlockStartEvent;

        public Action<bool> OnRestartButtonChangeInteractableEvent;

        public Action<bool> OnMatchThreeItemsActivityChangeColidersEvent;

        /// <summary>
        /// Carries the chapter number, the fragment count and a completion callback. As with the
        /// other fields that carry a callback, the callback is not run when no handler is attached.
        /// </summary>
        public Action<int, int, Action> OnShowBuyWindowEvent;

        public Action<int> OnShowPuzzleWindowEvent;

        public Action OnShowStarMenuEvent;
        public Action OnShowStarMenuWindowEvent;

        public Action<bool> OnMouseDownActionEvent;

        /// <summary>
        /// Position first, then needHide; both reach handlers unchanged.
        /// </summary>
        public Action<Vector3, bool> OnShowHammerHighLightEvent;

        public Action OnItemMatchFactoryEvent;

        public Action<Core.Level.LevelItem> OnBotClickEvent;
        /// <summary>
        /// Carries only a Vector3 position, unlike OnBotClickEvent, which carries the LevelItem
        /// itself.
        /// </summary>
        public Action<Vector3> OnBotClickHalvesEvent;

        public Action OnRestartBotEvent;

        /// <summary>
        /// Carries a sprite list, a first-time flag and an int pair key. The list is shared with
        /// every handler by reference.
        /// </summary>
        public Action<List<Sprite>, bool, int> OnChangeSiluetItemsEvent;
        /// <summary>
        /// A Func that builds a sprite list from a prefix and a tile type. OnGenerateSquareTile
        /// returns null when nothing is attached, so callers must handle a null list.
        /// </summary>
        public Func<string, Application.MatchThreeElementType, List<Sprite>> OnGenerateSquareTileEvent;

        public Action OnHelpButtonClickEvent;

        public Action<int, int> OnChangeTaskCounterOnM3Event;

        public Action OnBombDoneEvent;

        public Action OnSkipCardButtonClickEvent;


        /// <summary>
        /// These three fields drop the On prefix used elsewhere. Each is raised by the method whose
        /// name is the field name without Event.
        /// </summary>
        public Action<int> UpgradeStarBuildingItemEvent;
        public Action UpdateStarCountEvent;
        public Action BlockAllCardsEvent;

        /// <summary>
        /// Bot stop, wait, resume, start and restart are five separate no-argument fields. This
        /// class records no bot state, so nothing here prevents raising them in any order.
        /// </summary>
        public Action OnBotStopEvent;
        public Action OnBotWaitEvent;
        public Action OnBotResumeEvent;
        /// <summary>
        /// Carries a position plus two target flags, isTargetCounter then isTargetPlayerPortrait,
        /// forwarded in that order by ShowMagicForCard.
        /// </summary>
        public Action<Vector3, bool, bool> ShowMagicForCardEvent;
        public Action ShowBattleAnimationEvent;
        public Action OnStartBotEvent;
        public Action<Sprite, bool, int> OnChangeImageInSiluetEvent;

        /// <summary>
        /// OnChangeEraseClickableEvent, OnSetEraseInteractableEvent and OnEraseChangeEvent all
        /// carry a bool about erase, but they are separate fields, each reached only through its
        /// own method.
        /// </summary>
        public Action<bool> OnChangeEraseClickableEvent;

        /// <summary>
        /// Has the same cell-pair-and-flag signature as OnMatchThreeItemMoveFinishEvent, and
        /// isMovedByHand also defaults to false in OnSwapCollapse; the two are still separate
        /// channels.
        /// </summary>
        public Action<Core.Level.MatchThree.MatchThreeCell, Core.Level.MatchThree.MatchThreeCell,bool> OnSwapCollapseEvent;
        public Action<bool> OnSetIsFallingEvent;
        /// <summary>
        /// Raised by OnSetMoveStart, whose bool parameter is named isFalling like OnSetIsFalling's;
        /// the value still goes only to this field.
        /// </summary>
        public Action<bool> OnSetMoveStartEvent;

        public Action OnShowAutoHintEvent;
        public Action OnShowAutoHintForFalseCardEvent;

        /// <summary>
        /// Carries a float index, a SpriteRendererGroup and a callback. This class does not run the
        /// callback when nothing is attached.
        /// </summary>
        public Action<float, SpriteRendererGroup, Action> OnScrollStBCabinEvent;
        public Action<int, bool> OnSetActivateButtonEvent;
        public Action<bool> OnSetIsMouseOverEvent;
        public Action OnShowSBTutorialEvent;
        public Action OnFinishUpgradeEvent;
        public Action<int> OnSetAvatarIndexEvent;
        public Action<int> OnSetBotAvatarEvent;
        public Action OnShowChoiceAvatarWindowEvent;
        public Action<bool> OnActivePuzzleDoorEvent;
        public Action<int> OnActiveLeftDoorOnMapEvent;
        /// <summary>
        /// Another field without the On prefix, raised by SetHintActive.
        /// </summary>
        public Action<bool> SetHintActiveEvent;

        public Action OnShowStarBuyTutorialEvent;
        public Action OnShowPuzzleTutorialEvent;

        /// <summary>
        /// Raised by OnSetActiveRightPuzzlePanel, whose bool parameter defaults to false.
        /// </summary>
        public Action<int, bool> OnSetActiveRightPuzzlePanelEvent;
        public Action<int> OnSetCurrentCHapterNumberEvent;
        public Action<bool> OnSetActiveMainMenuEffectsEvent;

        /// <summary>
        /// Showing the skip button and acting on it are separate fields:
        /// OnSetActiveSkipPuzzleButton carries a bool and OnSkipPuzzleButtonAction carries nothing.
        /// </summary>
        public Action<bool> OnSetActiveSkipPuzzleButtonEvent;
        public Action OnSkipPuzzleButtonActionEvent;

        public Action<bool> OnSetActiveStarBuildingControlsEvent;

        public Action OnDestroyM3LevelEvent;

        public Action OnResumePipelineTimerEvent;

        /// <summary>
        /// A Func returning the currently opened chapter; OnRequestCurrentOpenedChapter returns -1
        /// when no handler is attached.
        /// </summary>
        public Func<int> OnRequestCurrentOpenedChapterEvent;

        public Action<bool> OnSetActiveToStarBuildingMenuEvent;
        public Action<bool> OnChangeCardMovingEvent;
        public Action<int> OnBoxClickEvent;
        public Action<int> OnBoxEnterEvent;

        /// <summary>
        /// A Func that maps a box index to a position; OnGetBoxPosition falls back to Vector3.zero
        /// when nothing is attached.
        /// </summary>
        public Func<int, Vector3> OnGetBoxPositionEvent;
        public Action<int> OnDecreaseBoxCountEvent;

        public Action<bool> OnSetEraseInteractableEvent;
        public Action<bool> OnSetGamePausedEvent;
        public Action<Sprite> OnSetBackgroundEvent;


        #endregion

        /// <summary>
        /// Marks the whole GameObject, with every component on it, to survive scene loads, so the
        /// delegate fields and their subscriptions persist into later scenes. Unity applies this
        /// only to root GameObjects, so the holder has to sit at the root of its scene. A
        /// subscriber destroyed with its scene stays in the invocation lists until it detaches with
        /// -=.
        /// </summary>
        public void Initialize()
        {
            DontDestroyOnLoad(gameObject);
        }


        #region ButtonsClick
        /// <summary>
        /// Every raise method below has this shape. It reads the field, skips when the field is
        /// null, and otherwise invokes every attached handler synchronously in the order they were
        /// added. If one handler throws, the remaining handlers do not run and the exception
        /// reaches the caller of the method.
        /// </summary>
        public void OnPlayButtonClick()
        {
            // A handler that attaches or detaches during the call does not change which handlers
            // run this time. Delegates are immutable, so the invocation list is fixed when the
            // call starts.
            if (OnPlayButtonClickEvent != null)
            {
                OnPlayButtonClickEvent();
            }
        }

        /// <summary>
        /// With no handler attached, calling this has no effect at all.
        /// </summary>
        public void OnPuzzleButtonClick()
        {
            if (OnPuzzleButtonClickEvent != null)
            {
                OnPuzzleButtonClickEvent();
            }
        }

        /// <summary>
        /// Raises OnFirstPlayEvent, which is independent of OnPlayButtonClickEventFirst despite the
        /// similar names.
        /// </summary>
        public void OnFirstPlay()
        {
            if (OnFirstPlayEvent != null)
            {
                OnFirstPlayEvent();
            }
        }

        public void OnPlayButtonClickFirst()
        {
            if (OnPlayButtonClickEventFirst != null)
            {
                OnPlayButtonClickEventFirst();
            }
        }

        public void OnOKGameModeSelectClick()
        {
            if (OnOKGameModeSelected != null)
            {
                OnOKGameModeSelected();
            }
        }

        public void OnSettingButtonClick()
        {
            if (OnSettingButtonClickEvent != null)
            {
                OnSettingButtonClickEvent();
            }
        }

        public void OnCreditsButtonClick()
        {
            if (OnCreditsButtonClickEvent != null)
            {
                OnCreditsButtonClickEvent();
            }
        }

        public void OnProfileButtonClick()
        {
            if (OnProfileButtonClickEvent != null)
            {
                OnProfileButtonClickEvent();
            }
        }

        /// <summary>
        /// Raises OnExitButtonClickEvent only; this class does not quit the application itself.
        /// </summary>
        public void OnExitButtonClick()
        {
            if (OnExitButtonClickEvent != null)
            {
                OnExitButtonClickEvent();
            }
        }
        #endregion

        /// <summary>
        /// Passes the name on as given; an empty or null string is not filtered out here.
        /// </summary>
        public void OnChangeProfile(string name)
        {
            if (OnChangeProfileEvents != null)
            {
                OnChangeProfileEvents(name);
            }
        }

        /// <summary>
        /// Returns what the attached handlers return, and false when none are attached. For
        /// example, with handler A returning true and handler B returning false attached in that
        /// order, both run and the method returns false.
        /// </summary>
        public bool OnAddNewProfile(string name)
        {
            if (OnAddNewProfileEvent != null)
            {
                return (OnAddNewProfileEvent(name));
            }

            // This false cannot be told apart from a handler refusing the name.
            return (false);
        }

        public void OnDeleteProfile(string name)
        {
            if (OnDeleteProfileEvent != null)
            {
                OnDeleteProfileEvent(name);
            }
        }

        public void OnChangeStateWindow()
        {
            if (OnChangeStateWindowEvent != null)
            {
                OnChangeStateWindowEvent();
            }
        }

        public void OnShowCreateProfileWindow()
        {
            if (OnShowCreateProfileWindowEvent != null)
            {
                OnShowCreateProfileWindowEvent();
            }
        }

        public void OnShowEndLevelPanel()
        {
            if (OnShowEndLevelPanelEvent != null)
            {
                OnShowEndLevelPanelEvent();
            }
        }

        public void OnClosePanel(UI.Panel.IPanel panel)
        {
            if (OnClosePanelEvent != null)
            {
                OnClosePanelEvent(panel);
            }
        }

        public void OnWindowClose(UI.Window.IWindow window)
        {
            if (OnWindowCloseEvent != null)
            {
                OnWindowCloseEvent(window);
            }
        }

        public void OnChangeProgressType(Application.ProgresType newTypeProgress)
        {
            if (OnChangeProgressTypeEvent != null)
            {
                OnChangeProgressTypeEvent(newTypeProgress);
            }
        }

        public void OnSetNewProfileName(string name)
        {
            if (OnSetNewProfileNameEvent != null)
            {
                OnSetNewProfileNameEvent(name);
            }
        }

        public void OnReloadProfileLis()
        {
            if (OnReloadProfileLisEvent != null)
            {
                OnReloadProfileLisEvent();
            }
        }

        public void OnSelectProfile(string name)
        {
            if (OnSelectProfileEvent != null)
            {
                OnSelectProfileEvent(name);
            }
        }

        public void OnChangeStarBuildingLocation()
        {
            if (OnChangeStarBuildingLocationEvent != null)
            {
                OnChangeStarBuildingLocationEvent();
            }
        }

        public void OnStarBuildingOpen()
        {
            if (OnStarBuildingOpenEvent != null)
            {
                OnStarBuildingOpenEvent();
            }
        }

        /// <summary>
        /// isActiveAfterPuzzle defaults to false, so OnNextChapter(2) sends (2, false) to handlers.
        /// </summary>
        public void OnNextChapter(int index, bool isActiveAfterPuzzle = false)
        {
            if (OnNextChapterEvent != null)
            {
                OnNextChapterEvent(index, isActiveAfterPuzzle);
            }
        }


        /// <summary>
        /// The level number is forwarded as given, with no range check.
        /// </summary>
        public void OnLevelLoad(int levelNumber)
        {
            if (OnLevelLoadEvent != null)
            {
                OnLevelLoadEvent(levelNumber);
            }
        }

        public void OnUnloadMap()
        {
            if (OnUnloadMapEvent != null)
            {
                OnUnloadMapEvent();
            }
        }

        public void OnUnloadPuzzle()
        {
            if (OnUnloadPuzzleEvent != null)
            {
                OnUnloadPuzzleEvent();
            }
        }

        public void OnLevelStart(DataBase.Models.Level.LevelModel levelModel)
        {
            if (OnLevelStartEvent != null)
            {
                OnLevelStartEvent(levelModel);
            }
        }

        public void OnMapActive()
        {
            if (OnMapActiveEvent != null)
            {
                OnMapActiveEvent();
            }
        }

        public void OnCurrentPuzzleSet(bool isActive, int currentPuzzle)
        {
            if (OnCurrentPuzzleSetEvent != null)
            {
                OnCurrentPuzzleSetEvent(isActive, currentPuzzle);
            }
        }


        public void OnPuzzleActive()
        {
            if (OnPuzzleActiveEvent != null)
            {
                OnPuzzleActiveEvent();
            }
        }

        public void OnItemDeactivate()
        {
            if (OnItemDeactivateEvent != null)
            {
                OnItemDeactivateEvent();
            }
        }

        /// <summary>
        /// Separate from OnItemActiveByBot: a handler attached to OnItemActiveEvent is not called
        /// by that method.
        /// </summary>
        public void OnItemActive(Core.Level.LevelItem item)
        {
            if (OnItemActiveEvent != null)
            {
                OnItemActiveEvent(item);
            }
        }

        public void OnItemActiveByBot(Core.Level.LevelItem item)
        {
            if (OnItemActiveByBotEvent != null)
            {
                OnItemActiveByBotEvent(item);
            }
        }

        public void OnMatchThreeItemActive(Core.Level.MatchThree.MatchThreeCell item)
        {
            if (OnMatchThreeItemActiveEvent != null)
            {
                OnMatchThreeItemActiveEvent(item);
            }
        }

        /// <summary>
        /// Stop-fade and stop-scale are separate fields that take the same LevelItem type.
        /// </summary>
        public void OnStopFade(Core.Level.LevelItem item)
        {
            if (OnStopFadeEvent != null)
            {
                OnStopFadeEvent(item);
            }
        }

        public void OnStopScale(Core.Level.LevelItem item)
        {
            if (OnStopScaleEvent != null)
            {
                OnStopScaleEvent(item);
            }
        }

        public void OnItemMatch(List<Core.Level.Memory.MemoryItem> items)
        {
            if (OnItemMatchEvent != null)
            {
                OnItemMatchEvent(items);
            }
        }

        public void OnAddScore(float score)
        {
            if (OnAddScoreEvent != null)
            {
                OnAddScoreEvent(score);
            }
        }

        public void OnChangeTimInIngamePanel(string time)
        {
            if (OnChangeTimInIngamePanelEvent != null)
            {
                OnChangeTimInIngamePanelEvent(time);
            }
        }

        public void OnChangePairInIngamePanel(int pairCount)
        {
            if (OnChangePairInIngamePanelEvent != null)
            {
                OnChangePairInIngamePanelEvent(pairCount);
            }
        }

        public void OnChangePlayerScore(int playerScore)
        {
            if (OnChangePlayerScoreEvent != null)
            {
                OnChangePlayerScoreEvent(playerScore);
            }
        }

        public void OnChangeBotScore(int botScore)
        {
            if (OnChangeBotScoreEvent != null)
            {
                OnChangeBotScoreEvent(botScore);
            }
        }

        public void OnDestroyItem()
        {
            if (OnDestroyItemEvent != null)
            {
                OnDestroyItemEvent();
            }
        }



        public void OnMenuButtonClick()
        {
            if (OnMenuButtonClickEvent != null)
            {
                OnMenuButtonClickEvent();
            }
        }

        public void OnWotchButtonClick()
        {
            if (OnWotchButtonClickEvent != null)
            {
                OnWotchButtonClickEvent();
            }
        }

        public void OnHintButtonClick()
        {
            if (OnHintButtonClickEvent != null)
            {
                OnHintButtonClickEvent();
            }
        }

        public void OnEraseButtonClick()
        {
            if (OnEraseButtonClickEvent != null)
            {
                OnEraseButtonClickEvent();
            }
        }

        public void OnReloadButtonClick()
        {
            if (OnReloadButtonClickEvent != null)
            {
                OnReloadButtonClickEvent();
            }
        }

        public void OnLevelComplete(Assets.Scripts.DataTools.LevelData levelData)
        {
            if (OnLevelCompleteEvent != null)
            {
                OnLevelCompleteEvent(levelData);
            }
        }

        /// <summary>
        /// Complete and lose are separate no-argument fields; neither carries the LevelData that
        /// OnLevelComplete sends.
        /// </summary>
        public void OnCardLevelComplete()
        {
            if (OnCardLevelCompleteEvent != null)
            {
                OnCardLevelCompleteEvent();
            }
        }

        public void OnCardLevelLose()
        {
            if (OnCardLevelLoseEvent != null)
            {
                OnCardLevelLoseEvent();
            }
        }

        public void OnSiluetClose()
        {
            if (OnSiluetCloseEvent != null)
            {
                OnSiluetCloseEvent();
            }
        }

        public void OnShowHistoryScren(int chapter)
        {
            if (OnShowHistoryScrenEvent != null)
            {
                OnShowHistoryScrenEvent(chapter);
            }
        }






        /// <summary>
        /// There are two win commands. This one carries no data, while OnWinLevelWithScoreCommand
        /// forwards an int score, and handlers attached to one are not called by the other.
        /// </summary>
        public void OnWinLevelCommand()
        {
            if (OnWinLevelCommandEvent != null)
            {
                OnWinLevelCommandEvent();
            }
        }

        public void OnWinLevelWithScoreCommand(int score)
        {
            if (OnWinLevelWithScoreCommandEvent != null)
            {
                OnWinLevelWithScoreCommandEvent(score);
            }
        }

        /// <summary>
        /// Handlers receive all four values together in a single call.
        /// </summary>
        public void OnSaveProfileNewData(int hintCount, int eraseCount, int wotchCount, float score)
        {
            if (OnSaveProfileNewDataEvent != null)
            {
                OnSaveProfileNewDataEvent(hintCount, eraseCount, wotchCount, score);
            }
        }

        public void OnChangeHintCount(int hintCount)
        {
            if (OnChangeHintCountEvent != null)
            {
                OnChangeHintCountEvent(hintCount);
            }
        }

        /// <summary>
        /// Although its parameter is named hintCount, the value goes to OnChangeEraseCountEvent,
        /// not to OnChangeHintCountEvent.
        /// </summary>
        public void OnChangeEraseCount(int hintCount)
        {
            if (OnChangeEraseCountEvent != null)
            {
                OnChangeEraseCountEvent(hintCount);
            }
        }

        public void OnWotchCountChange(int wotchCount)
        {
            if (OnWotchCountChangeEvent != null)
            {
                OnWotchCountChangeEvent(wotchCount);
            }
        }


        public void OnCristalFaund()
        {
            if (OnCristalFaundEvent != null)
            {
                OnCristalFaundEvent();
            }
        }


        /// <summary>
        /// Forwards levelNumber and index in that order; neither is range-checked here.
        /// </summary>
        public void OnBonuselevelLoad(int levelNumber, int index)
        {
            if (OnBonuselevelLoadEvent != null)
            {
                OnBonuselevelLoadEvent(levelNumber, index);


            }
        }

        /// <summary>
        /// isMovedByHand defaults to false, so a call with only ACell and BCell reports the move as
        /// not made by hand.
        /// </summary>
        public void OnMatchThreeItemMoveFinish(Core.Level.MatchThree.MatchThreeCell ACell,
            Core.Level.MatchThree.MatchThreeCell BCell, bool isMovedByHand = false)
        {
            if (OnMatchThreeItemMoveFinishEvent != null)
            {
                OnMatchThreeItemMoveFinishEvent(ACell, BCell, isMovedByHand);
            }
        }

        public void OnMatchThreeLevelBuildComplete()
        {
            if (OnMatchThreeLevelBuildCompleteEvent != null)
            {
                OnMatchThreeLevelBuildCompleteEvent();
            }
        }

        /// <summary>
        /// For example, OnCellEmpty(2, 5) sends row 2 and column 5 to every handler, in that order.
        /// </summary>
        public void OnCellEmpty(int row, int colum)
        {
            if (OnCellEmptyEvent != null)
            {
                OnCellEmptyEvent(row, colum);
            }
        }

        public void OnBombActive(Core.Level.LevelItem element)
        {
            if (OnBombActiveEvent != null)
            {
                OnBombActiveEvent(element);
            }
        }

        /// <summary>
        /// Returns the last attached handler's result, or the position unchanged when no handler is
        /// attached. For example, passing (3, 4) with nothing attached returns (3, 4).
        /// </summary>
        public Vector2 OnLeavesEndDrag(Vector2 pos)
        {
            if (OnLeavesEndDragEvent != null)
            {
                return (OnLeavesEndDragEvent(pos));
            }
            else
            {
                return (pos);
            }
        }

        public void OnCellsStateCheck(Core.Level.MatchThree.MatchThreeCell Acell, Core.Level.MatchThree.MatchThreeCell Bcell)
        {
            if (OnCellsStateCheckEvent != null)
            {
                OnCellsStateCheckEvent(Acell, Bcell);
            }
        }





        public void OnSetMode(byte mode)
        {
            if (OnSetModeEvent != null)
            {
                OnSetModeEvent(mode);
            }
        }


        public void OnSetMusicVolume(float volume)
        {
            if (OnSetMusicVolumeEvent != null)
            {
                OnSetMusicVolumeEvent(volume);
            }
        }

        public void OnSetSoundVolume(float volume)
        {
            if (OnSetSoundVolumeEvent != null)
            {
                OnSetSoundVolumeEvent(volume);
            }
        }




        public void OnSetVSDifficulty(float value)
        {
            if (OnSetVSDifficultyEvent != null)
            {
                OnSetVSDifficultyEvent(value);
            }
        }

        public void OnSetFullScreen(bool value)
        {
            if (OnSetFullScreenEvent != null)
            {
                OnSetFullScreenEvent(value);
            }
        }




        public void OnAddHint(int value)
        {
            if (OnAddHintEvent != null)
            {
                OnAddHintEvent(value);
            }
        }

        public void OnAddWatch(int value)
        {
            if (OnAddWatchEvent != null)
            {
                OnAddWatchEvent(value);
            }
        }

        /// <summary>
        /// Raises OnLoadMapControllerEvent; the method and field names differ, so search for both
        /// when tracing callers.
        /// </summary>
        public void OnLoadContrillerMap()
        {
            if (OnLoadMapControllerEvent != null)
            {
                OnLoadMapControllerEvent();
            }
        }

        public void OnShowMainMenu()
        {
            if (OnShowMainMenuEvent != null)
            {
                OnShowMainMenuEvent();
            }
        }

        /// <summary>
        /// Raises the moves field even though the parameter is named time; the text is sent already
        /// formatted.
        /// </summary>
        public void OnChangeMovesInIngamePanel(string time)
        {
            if (OnChangeMovesInIngamePanelEvent != null)
            {
                OnChangeMovesInIngamePanelEvent(time);
            }
        }




        public void OnRotatePeplet()
        {
            if (OnRotatePepletEvent != null)
            {
                OnRotatePepletEvent();
            }
        }

        public void OnRotatePepletStart()
        {
            if (OnRotatePepletStartEvent != null)
            {
                OnRotatePepletStartEvent();
            }
        }

        /// <summary>
        /// Forwards a PeplineItem and then a flag to OnCheckFinishEvent.
        /// </summary>
        public void OnCheckFinish(Core.Level.Pepline.PeplineItem item, bool flag)
        {
            if (OnCheckFinishEvent != null)
            {
                OnCheckFinishEvent(item, flag);
            }
        }

        /// <summary>
        /// Sends the chapter first, then the maximum fragment count, as the parameter names give
        /// them.
        /// </summary>
        public void OnMirrorFragment(int chapter, int maxChapterFragments)
        {
            if (OnMirrorFragmentEvent != null)
            {
                OnMirrorFragmentEvent(chapter, maxChapterFragments);
            }
        }


        /// <summary>
        /// With the default argument, OnLoadMap(3) sends (3, false) to OnLoadMapEvent.
        /// </summary>
        public void OnLoadMap(int chapterNumber, bool isActiveAfterPuzzle = false)
        {
            if (OnLoadMapEvent != null)
            {
                OnLoadMapEvent(chapterNumber, isActiveAfterPuzzle);
            }
        }

        public void OnExitToMap()
        {
            if (OnExitToMapEvent != null)
            {
                OnExitToMapEvent();
            }
        }


        public void OnSetStarCount(int starCount)
        {
            if (OnSetStarCountEvent != null)
            {
                OnSetStarCountEvent(starCount);
            }
        }

        public void OnRfreshMirrorFragment()
        {
            if (OnRfreshMirrorFragmentEvent != null)
            {
                OnRfreshMirrorFragmentEvent();
            }
        }

        public void OnSplashScreenComplete()
        {
            if (OnSplashScreenCompleteEvent != null)
            {
                OnSplashScreenCompleteEvent();
            }
        }

        public void OnFactoryAction(Core.Level.MatchThree.MatchThreeCell cell, bool needNewAnchor)
        {
            if (OnFactoryActionEvent != null)
            {
                OnFactoryActionEvent(cell, needNewAnchor);
            }
        }

        public void OnSwapTwoCells(Core.Level.MatchThree.MatchThreeCell Acell, Core.Level.MatchThree.MatchThreeCell BCell)
        {
            if (OnSwapTwoCellsEnvent != null)
            {
                OnSwapTwoCellsEnvent(Acell, BCell);
            }
        }

        /// <summary>
        /// When several handlers are attached, all of them run but only the last one's bool is
        /// returned.
        /// </summary>
        public bool OnAnalyzAllCellsInColumn(Core.Level.MatchThree.MatchThreeCell Acell)
        {
            if (OnAnalyzAllCellsInColumnEvent != null)
            {
                return OnAnalyzAllCellsInColumnEvent(Acell);
            }
            // No handler gives false, the same result as a handler that returns false.
            return false;
        }


        /// <summary>
        /// Returns the last handler's cell or, when nothing is attached, a newly constructed
        /// MatchThreeCell instead of null.
        /// </summary>
        public Core.Level.MatchThree.MatchThreeCell OnCheckBottom(Core.Level.MatchThree.MatchThreeCell cell)
        {
            if (OnCheckBottomEvent != null)
            {
                return OnCheckBottomEvent(cell);
            }
            return new Core.Level.MatchThree.MatchThreeCell();
        }

        public void OnEraseActivate()
        {
            if (OnEraseActivateEvent != null)
            {
                OnEraseActivateEvent();
            }
        }

        public void OnShowTutorial(DataTools.TutorialData data)
        {
            if (OnShowTutorialEvent != null)
            {
                OnShowTutorialEvent(data);
            }
        }

        public void OnCloseStep()
        {
            if (OnCloseStepTutorial != null)
            {
                OnCloseStepTutorial();
            }
        }

        /// <summary>
        /// Returns the last handler's step, or -1 when nothing is attached. A handler that returns
        /// -1 looks the same to the caller.
        /// </summary>
        public int OnGetTutorialStep()
        {
            if (OnGetTutorialStepEvent != null)
            {
                return OnGetTutorialStepEvent();
            }

            return -1;
        }

        /// <summary>
        /// texts is shared by reference; all three arguments reach handlers in this order.
        /// </summary>
        public void OnShowTutorialText(List<string> texts, int tutorialStep, bool needOkBtn)
        {
            if (OnShowTutorialTextEvent != null)
            {
                OnShowTutorialTextEvent(texts, tutorialStep, needOkBtn);
            }
        }

        public void OnSetTutorialStep()
        {
            if (OnSetTutorialStepEvent != null)
            {
                OnSetTutorialStepEvent();
            }
        }

        public void OnEraseDeactivate()
        {
            if (OnEraseDeactivateEvent != null)
            {
                OnEraseDeactivateEvent();
            }
        }


        public void OnReloadProgres()
        {
            if (OnReloadProgresEvent != null)
            {
                OnReloadProgresEvent();
            }
        }

        public void OnEraseChange(bool currentState)
        {
            if (OnEraseChangeEvent != null)
            {
                OnEraseChangeEvent(currentState);
            }
        }

        public void OnActionPending(bool currentState)
        {
            if (OnActionPendingEvent != null)
            {
                OnActionPendingEvent(currentState);
            }
        }

        public void OnEraseCell(Core.Level.MatchThree.MatchThreeCell cell)
        {
            if (OnEraseCellEvent != null)
            {
                OnEraseCellEvent(cell);
            }
        }

        public void OnBombCollaps(Core.Level.MatchThree.MatchThreeCell Acell, Core.Level.MatchThree.MatchThreeCell Bcell)
        {
            if (OnBombCollapsEvent != null)
            {
                OnBombCollapsEvent(Acell, Bcell);
            }
        }

        public void OnUnloadLevel()
        {
            if (OnUnloadLevelEvent != null)
            {
                OnUnloadLevelEvent();
            }
        }

        /// <summary>
        /// The onfinish callback is only handed to the handlers, which decide when to call it. This
        /// method never calls it itself, even when no handler is attached.
        /// </summary>
        public void OnShowLevelBegin(string main, List<string> subSprites, Action onfinish)
        {
            if (OnShowLevelBeginEvent != null)
            {
                OnShowLevelBeginEvent(main, subSprites, onfinish);
            }
        }

        public void OnSetTaskMatchThree(int taskNum, int taskCount, Sprite currentSprite)
        {
            if (OnSetTaskMatchThreeEvent != null)
            {


                OnSetTaskMatchThreeEvent(taskNum, taskCount, currentSprite);
            }
        }



        public void OnM3CollectTaskItem(DataTools.ItemData itemData, int currentCounter, Vector3 gnomeScale)
        {
            if (OnM3CollectTaskItemEvent != null)
            {
                OnM3CollectTaskItemEvent(itemData, currentCounter, gnomeScale);
            }
        }

        /// <summary>
        /// Passes the Text component and the counter value; updating the Text is left to the
        /// handlers.
        /// </summary>
        public void OnM3ChangeTaskCounter(Text tempCounter, int currentCounter)
        {
            if (OnM3ChangeTaskCounterEvent != null)
            {
                OnM3ChangeTaskCounterEvent(tempCounter, currentCounter);
            }
        }

        public void OnReloadIngamePanel()
        {
            if (OnReloadIngamePanelEvent != null)
            {
                OnReloadIngamePanelEvent();
            }
        }

        /// <summary>
        /// coef is forwarded as given, with no range check here.
        /// </summary>
        public void OnRainbowProgressLineChange(float coef)
        {
            if (OnRainbowProgressLineChangeEvent != null)
            {
                OnRainbowProgressLineChangeEvent(coef);
            }
        }

        public void OnLOadMirrorRoom()
        {
            if (OnLOadMirrorRoomEvent != null)
            {
                OnLOadMirrorRoomEvent();
            }
        }

        /// <summary>
        /// Both parameters are optional, so OnShowMatchThreeTutorial() sends a null list and false;
        /// handlers must accept a null tmpList.
        /// </summary>
        public void OnShowMatchThreeTutorial(List<GameObject> tmpList = null, bool isLevelStart = false)
        {
            if (OnShowMatchThreeTutorialEvent != null)
            {
                OnShowMatchThreeTutorialEvent(tmpList, isLevelStart);
            }
        }

        /// <summary>
        /// Returns the last handler's level number, or -1 when no handler is attached.
        /// </summary>
        public int OnGetCurrentLevel()
        {
            if (OnGetCurrentLevelEvent != null)
            {
                return OnGetCurrentLevelEvent();
            }

            return -1;
        }

        public void OnChangeNeedAnchorBool(bool needAnchor)
        {
            if (OnChangeNeedAnchorBoolEvent != null)
            {
                OnChangeNeedAnchorBoolEvent(needAnchor);
            }
        }

        /// <summary>
        /// Start and stop are separate channels, and this class keeps no flag recording whether
        /// checking is on.
        /// </summary>
        public void OnStartCheckForPotentialMatches()
        {
            if (OnStartCheckForPotentialMatchesEvent != null)
            {
                OnStartCheckForPotentialMatchesEvent();
            }
        }

        public void OnStopCheckForPotentialMatches()
        {
            if (OnStopCheckForPotentialMatchesEvent != null)
            {
                OnStopCheckForPotentialMatchesEvent();
            }
        }

        public void OnMoveEnd()
        {
            if (OnMoveEndEvent != null)
            {
                OnMoveEndEvent();
            }
        }

        /// <summary>
        /// A signal only, separate from OnResumePipelineTimer, which feeds its own field.
        /// </summary>
        public void OnResumTimer()
        {
            if (OnResumTimerEvent != null)
            {
                OnResumTimerEvent();
            }
        }

        public void OnBuildLevelComplite()
        {
            if (OnBuildLevelCompliteEvent != null)
            {
                OnBuildLevelCompliteEvent();
            }
        }

        /// <summary>
        /// Hands invock to the loading-screen handlers, which decide when to run it. With nothing
        /// attached, invock is never run, and the caller gets no sign of that.
        /// </summary>
        public void OnShowLoadingScreen(Action invock)
        {
            if (OnShowLoadingScreenEvent != null)
            {
                OnShowLoadingScreenEvent(invock);
            }
        }

        public void OnGrassTextCounterChange()
        {
            if (OnGrassTextCounterChangeEvent != null)
            {
                OnGrassTextCounterChangeEvent();
            }
        }

        public void OnCloseAllWindows()
        {
            if (OnCloseAllWindowsEvent != null)
            {
                OnCloseAllWindowsEvent();
            }
        }


        #region Net

        public void OnNetClick(string message)
        {
            if (OnNetClickEvent != null)
            {
                OnNetClickEvent(message);
            }
        }


        #endregion


        public void OnPepletClick()
        {
            if (OnPepletClickEvent != null)
            {
                OnPepletClickEvent();
            }
        }

        public void OnShowHidBlock(bool flag)
        {
            if (OnShowHidBlockEvent != null)
            {
                OnShowHidBlockEvent(flag);
            }
        }

        /// <summary>
        /// The start and the completion of the unlock animation are separate signals, and nothing
        /// here checks that they arrive in pairs.
        /// </summary>
        public void OnAnimUnlockComplite()
        {
            if (OnAnimUnlockCompliteEvent != null)
            {
                OnAnimUnlockCompliteEvent();
            }
        }

        public void OnPuzzleFadeFinish()
        {
            if (OnPuzzleFadeFinishEvent != null)
            {
                OnPuzzleFadeFinishEvent();
            }
        }
        public void OnAnimUnlockStart()
        {
            if (OnAnimUnlockStartEvent != null)
            {
                OnAnimUnlockStartEvent();
            }
        }

        public void OnRestartButtonChangeInteractable(bool isInteractable)
        {
            if (OnRestartButtonChangeInteractableEvent != null)
            {
                OnRestartButtonChangeInteractableEvent(isInteractable);
            }
        }

        public void OnMatchThreeItemsActivityChangeColiders(bool active)
        {
            if (OnMatchThreeItemsActivityChangeColidersEvent != null)
            {
                OnMatchThreeItemsActivityChangeColidersEvent(active);
            }
        }

        /// <summary>
        /// onFinish is only passed to the handlers; if none are attached, it is never called.
        /// </summary>
        public void OnShowBuyWindow(int chapterNumber, int countFragment, Action onFinish)
        {
            if (OnShowBuyWindowEvent != null)
            {
                OnShowBuyWindowEvent(chapterNumber, countFragment, onFinish);
            }
        }

        public void OnShowPuzzleWindow(int puzzles)
        {
            if (OnShowPuzzleWindowEvent != null)
            {
                OnShowPuzzleWindowEvent(puzzles);
            }
        }

        public void OnShowStarMenu()
        {
            if (OnShowStarMenuEvent != null)
            {
                OnShowStarMenuEvent();
            }
        }

        public void OnShowStarMenuWindow()
        {
            if (OnShowStarMenuWindowEvent != null)
            {
                OnShowStarMenuWindowEvent();
            }
        }

        public void OnMouseDownAction(bool isDown)
        {
            if (OnMouseDownActionEvent != null)
            {
                OnMouseDownActionEvent(isDown);
            }
        }

        public void OnShowHammerHighLight(Vector3 currentPos, bool needHide)
        {
            if (OnShowHammerHighLightEvent != null)
            {
                OnShowHammerHighLightEvent(currentPos, needHide);
            }
        }


        public void OnItemMatchFactory()
        {
            if (OnItemMatchFactoryEvent != null)
            {
                OnItemMatchFactoryEvent();
            }
        }

        public void OnBotClick(Core.Level.LevelItem hoElement)
        {
            if (OnBotClickEvent != null)
            {
                OnBotClickEvent(hoElement);
            }
        }

        public void OnBotClickHalves(Vector3 position)
        {
            if (OnBotClickHalvesEvent != null)
            {
                OnBotClickHalvesEvent(position);
            }
        }

        public void OnRestartBot()
        {
            if (OnRestartBotEvent != null)
            {
                OnRestartBotEvent();
            }
        }

        /// <summary>
        /// sprites, isFirstTime and firstBigSmallPair reach handlers in that order, and the same
        /// list object goes to every handler.
        /// </summary>
        public void OnChangeSiluetItems(List<Sprite> sprites, bool isFirstTime, int firstBigSmallPair)
        {
            if (OnChangeSiluetItemsEvent != null)
            {
                OnChangeSiluetItemsEvent(sprites, isFirstTime, firstBigSmallPair);
            }

        }

        /// <summary>
        /// Returns the last handler's list, or null when none is attached, so a caller that
        /// iterates the result has to check for null first.
        /// </summary>
        public List<Sprite> OnGenerateSquareTile(string spritePrefix, Application.MatchThreeElementType  tileType)
        {
            if (OnGenerateSquareTileEvent != null)
            {
                return OnGenerateSquareTileEvent(spritePrefix, tileType);
            }

            return (null);
        }

        public void OnHelpButtonClick()
        {
            if (OnHelpButtonClickEvent != null)
            {
                OnHelpButtonClickEvent();
            }
        }

        /// <summary>
        /// Forwards currentCounter and then coef, unchanged.
        /// </summary>
        public void OnChangeTaskCounterOnM3(int currentCounter, int coef)
        {
            if (OnChangeTaskCounterOnM3Event != null)
            {
                OnChangeTaskCounterOnM3Event(currentCounter, coef);
            }
        }

        
        public void OnBombDone()
        {
            if (OnBombDoneEvent != null)
            {
                OnBombDoneEvent();
            }
        }

        public void OnSkipCardButtonClick()
        {
            if (OnSkipCardButtonClickEvent != null)
            {
                OnSkipCardButtonClickEvent();
            }
        }

        /// <summary>
        /// Forwards itemIndex to UpgradeStarBuildingItemEvent; like UpdateStarCount and
        /// BlockAllCards, this name drops the On prefix.
        /// </summary>
        public void UpgradeStarBuildingItem(int itemIndex)
        {
            if (UpgradeStarBuildingItemEvent != null)
            {
                UpgradeStarBuildingItemEvent(itemIndex);
            }
        }

        public void UpdateStarCount()
        {
            if (UpdateStarCountEvent != null)
            {
                UpdateStarCountEvent();
            }
        }

        public void BlockAllCards()
        {
            if (BlockAllCardsEvent != null)
            {
                BlockAllCardsEvent();
            }
        }

        public void OnBotStop()
        {
            if (OnBotStopEvent != null)
            {
                OnBotStopEvent();
            }
        }

        public void OnBotWait()
        {
            if (OnBotWaitEvent != null)
            {
                OnBotWaitEvent();
            }
        }

        public void OnBotResume()
        {
            if (OnBotResumeEvent != null)
            {
                OnBotResumeEvent();
            }
        }

        public void ShowMagicForCard(Vector3 position, bool isTargetCounter, bool isTargetPlayerPortrait)
        {
            if (ShowMagicForCardEvent != null)
            {
                ShowMagicForCardEvent(position, isTargetCounter, isTargetPlayerPortrait);
            }
        }

        public void ShowBattleAnimation()
        {
            if (ShowBattleAnimationEvent != null)
            {
                ShowBattleAnimationEvent();
            }
        }

        public void OnStartBot()
        {
            if (OnStartBotEvent != null)
            {
                OnStartBotEvent();
            }
        }

        /// <summary>
        /// Forwards replace, isFirstTime and keyPair in that order, like OnChangeSiluetItems but
        /// for a single Sprite.
        /// </summary>
        public void OnChangeImageInSiluet(Sprite replace, bool isFirstTime, int keyPair)
        {
            if (OnChangeImageInSiluetEvent != null)
            {
                OnChangeImageInSiluetEvent(replace, isFirstTime, keyPair);
            }
        }

        public void OnChangeEraseClickable(bool value)
        {
            if (OnChangeEraseClickableEvent != null)
            {
                OnChangeEraseClickableEvent(value);
            }
        }

        /// <summary>
        /// isMovedByHand defaults to false, as in OnMatchThreeItemMoveFinish, but the two methods
        /// feed different fields.
        /// </summary>
        public void OnSwapCollapse(Core.Level.MatchThree.MatchThreeCell ACell,
            Core.Level.MatchThree.MatchThreeCell BCell, bool isMovedByHand = false)
        {
            if (OnSwapCollapseEvent != null)
            {
                OnSwapCollapseEvent(ACell, BCell, isMovedByHand);
            }
        }

        public void OnSetIsFalling(bool isFalling)
        {
            if (OnSetIsFallingEvent != null)
            {
                OnSetIsFallingEvent(isFalling);
            }
        }

        public void OnSetMoveStart(bool isFalling)
        {
            if (OnSetMoveStartEvent != null)
            {
                OnSetMoveStartEvent(isFalling);
            }
        }

        public void OnShowAutoHint()
        {
            if (OnShowAutoHintEvent != null)
            {
                OnShowAutoHintEvent();
            }
        }

        public void OnShowAutoHintForFalseCard()
        {
            if (OnShowAutoHintForFalseCardEvent != null)
            {
                OnShowAutoHintForFalseCardEvent();
            }
        }

        /// <summary>
        /// go and action reach handlers as given; if nothing is attached, action is not run.
        /// </summary>
        public void OnScrollStBCabin(float index, SpriteRendererGroup go, Action action)
        {
            if (OnScrollStBCabinEvent != null)
            {
                OnScrollStBCabinEvent(index, go, action);
            }
        }

        public void OnSetActivateButton(int tempButton, bool active)
        {
            if (OnSetActivateButtonEvent != null)
            {
                OnSetActivateButtonEvent(tempButton, active);
            }
        }

        public void OnSetIsMouseOver(bool active)
        {
            if (OnSetIsMouseOverEvent != null)
            {
                OnSetIsMouseOverEvent(active);
            }
        }

        public void OnShowSBTutorial()
        {
            if (OnShowSBTutorialEvent != null)
            {
                OnShowSBTutorialEvent();
            }
        }

        public void OnFinishUpgrade()
        {
            if (OnFinishUpgradeEvent != null)
            {
                OnFinishUpgradeEvent();
            }
        }

        /// <summary>
        /// OnSetAvatarIndex and OnSetBotAvatar share an int signature but feed separate fields, so
        /// calling one never notifies the other's handlers.
        /// </summary>
        public void OnSetAvatarIndex(int index)
        {
            if (OnSetAvatarIndexEvent != null)
            { 
                OnSetAvatarIndexEvent(index);
            }
        }

        public void OnSetBotAvatar(int index)
        {
            if (OnSetBotAvatarEvent != null)
            { 
                OnSetBotAvatarEvent(index);
            }
        }

        public void OnShowChoiceAvatarWindow()
        {
            if (OnShowChoiceAvatarWindowEvent != null)
            { 
                OnShowChoiceAvatarWindowEvent();
            }
        }

        public void OnActivePuzzleDoor(bool open)
        {
            if (OnActivePuzzleDoorEvent != null)
            { 
                OnActivePuzzleDoorEvent(open);
            }
        }

        public void OnActiveLeftDoorOnMap(int chapter)
        {
            if (OnActiveLeftDoorOnMapEvent != null)
            { 
                OnActiveLeftDoorOnMapEvent(chapter);
            }
        }

        public void SetHintActive(bool isHintActive)
        {
            if (SetHintActiveEvent != null)
            {
                SetHintActiveEvent(isHintActive);
            }
        }


        public void OnShowStarBuyTutorial()
        {
            if (OnShowStarBuyTutorialEvent != null)
            {
                OnShowStarBuyTutorialEvent();
            }
        }

        public void OnShowPuzzleTutorial()
        {
            if (OnShowPuzzleTutorialEvent != null)
            {
                OnShowPuzzleTutorialEvent();
            }
        }

        /// <summary>
        /// isActiveAfterPuzzle defaults to false, as in OnNextChapter and OnLoadMap.
        /// </summary>
        public void OnSetActiveRightPuzzlePanel(int chapter,bool isActiveAfterPuzzle = false)
        {
            if (OnSetActiveRightPuzzlePanelEvent != null)
            {
                OnSetActiveRightPuzzlePanelEvent(chapter, isActiveAfterPuzzle);
            }
        }

        public void OnSetCurrentCHapterNumber(int chapter)
        {
            if (OnSetCurrentCHapterNumberEvent != null)
            {
                OnSetCurrentCHapterNumberEvent(chapter);
            }
        }

        public void OnSetActiveMainMenuEffects(bool active)
        {
            if (OnSetActiveMainMenuEffectsEvent != null)
            {
                OnSetActiveMainMenuEffectsEvent(active);
            }
        }

        public void OnSetActiveSkipPuzzleButton(bool value)
        {
            if (OnSetActiveSkipPuzzleButtonEvent != null)
            {
                OnSetActiveSkipPuzzleButtonEvent(value);
            }
        }

        public void OnSkipPuzzleButtonAction()
        {
            if (OnSkipPuzzleButtonActionEvent != null)
            {
                OnSkipPuzzleButtonActionEvent();
            }
        }

        public void OnSetActiveStarBuildingControls(bool value)
        {
            if (OnSetActiveStarBuildingControlsEvent != null)
            {
                OnSetActiveStarBuildingControlsEvent(value);
            }
        }

        public void OnDestroyM3Level()
        {
            if (OnDestroyM3LevelEvent != null)
            {
                OnDestroyM3LevelEvent();
            }
        }

        public void OnResumePipelineTimer()
        {
            if (OnResumePipelineTimerEvent != null)
            {
                OnResumePipelineTimerEvent();
            }
        }

        /// <summary>
        /// Returns the last handler's chapter, or -1 when nothing is attached.
        /// </summary>
        public int OnRequestCurrentOpenedChapter()
        {
            if (OnRequestCurrentOpenedChapterEvent != null)
            {
                return OnRequestCurrentOpenedChapterEvent();
            }

            return -1;
        }

        public void OnSetActiveToStarBuildingMenu(bool value)
        {
            if (OnSetActiveToStarBuildingMenuEvent != null)
            {
                OnSetActiveToStarBuildingMenuEvent(value);
            }
        }

        public void OnChangeCardMoving(bool value)
        {
            if (OnChangeCardMovingEvent != null)
            {
                OnChangeCardMovingEvent(value);
            }
        }

        public void OnBoxClick(int value)
        {
            if (OnBoxClickEvent != null)
            {
                OnBoxClickEvent(value);
            }
        }
        
        /// <summary>
        /// Takes the same int argument as OnBoxClick but feeds a separate field, so handlers
        /// attached to clicks are not called here.
        /// </summary>
        public void OnBoxEnter(int value)
        {
            if (OnBoxEnterEvent != null)
            {
                OnBoxEnterEvent(value);
            }
        }

        /// <summary>
        /// Returns the last handler's position for the given value. With no handler it returns
        /// Vector3.zero, which is also a valid position, so the result cannot reveal a missing
        /// handler.
        /// </summary>
        public Vector3 OnGetBoxPosition(int value)
        {
            if (OnGetBoxPositionEvent != null)
            {
                return OnGetBoxPositionEvent(value);
            }

            return Vector3.zero;

        }

        public void OnDecreaseBoxCount(int value)
        {
            if (OnDecreaseBoxCountEvent != null)
            {
                OnDecreaseBoxCountEvent(value);
            }
        }

        public void OnSetEraseInteractable(bool value)
        {
            if (OnSetEraseInteractableEvent != null)
            {
                OnSetEraseInteractableEvent(value);
            }
        }

        /// <summary>
        /// Only forwards the paused flag; this class changes no Unity state, such as
        /// Time.timeScale, itself.
        /// </summary>
        public void OnSetGamePaused(bool value)
        {
            if (OnSetGamePausedEvent != null)
            {
                OnSetGamePausedEvent(value);
            }
        }

        /// <summary>
        /// Forwards the Sprite unchanged; a null sprite is not filtered out.
        /// </summary>
        public void OnSetBackground(Sprite sprite)
        {
            if (OnSetBackgroundEvent != null)
            {
                OnSetBackgroundEvent(sprite);
            }
        }
    }
}
