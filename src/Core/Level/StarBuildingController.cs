/*
 * Runs a star-spending upgrade screen with two scrollable locations. Initialize builds lookup
 * tables from StarBuildingProgress and subscribes handlers to the shared event holder, and most
 * work then runs from those handlers. An upgrade request goes through AutoScroll, which pans the
 * active location to the item's next visual and only then calls UpgradeStarBuildingItem. That
 * method spends stars, saves progress, may grant puzzles and plays the item's animation before
 * controls and tutorial hints come back. m_openedLocation is the shared index into m_locations and
 * m_locationNames that almost every method reads, and scene item lists are paired with model lists
 * by index.
 */
using Assets.Scripts.DataTools;
using Assets.Scripts.System.Application;
using Assets.Scripts.System.DataBase.Models.StarBuilding;
using Assets.Scripts.System.Tools;
using I2.Loc;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Assets.Scripts.Core.Level
{
    /// <summary>
    /// Initialize must run before any event fires or GetMenuData is called, since every handler
    /// reads the tables it builds.
    /// </summary>
    public class StarBuildingController : MonoBehaviour
    {
        /// <summary>
        /// Root objects of the locations, shown one at a time; index order matches m_locationNames,
        /// and index 0 and 1 are also the cabin and deck panned by scrolling.
        /// </summary>
        [SerializeField] private List<GameObject> m_locations;
        /// <summary>
        /// Scene items of the first location, in the same order as that location's model list,
        /// because UpdateItems and the upgrade path pair them by index.
        /// </summary>
        [SerializeField] private List<StarBuildingItem> m_location_1;
        /// <summary>
        /// Scene items of the second location, ordered like its model list for the same reason.
        /// </summary>
        [SerializeField] private List<StarBuildingItem> m_location_2;
        /// <summary>
        /// Only the first two names are used, and each must be a location key in
        /// StarBuildingProgress.StarBuildingModels or the model lookups throw.
        /// </summary>
        [SerializeField] private List<string> m_locationNames;
        [SerializeField] private GameObject m_cabinObject;
        [SerializeField] private GameObject m_deckObject;
        /// <summary>
        /// Index of the shown location; starts at 0 and wraps in OpenNextLocation.
        /// </summary>
        private int m_openedLocation;
        /// <summary>
        /// Puzzle reward of the last upgraded item, kept so the OnFinishUpgrade callback can pass
        /// it to the puzzle window.
        /// </summary>
        private int m_currentPuzzleReward;
        private StarBuildingProgress m_starBuildingProgress;
        private Dictionary<string, List<StarBuildingModel>> m_starBuildingModels;
        private Dictionary<string, List<StarBuildingItem>> m_itemsDictionary;
        /// <summary>
        /// Per location, maps each item name to its index in the model list, so blocker and
        /// deactivate names can be turned into indexes.
        /// </summary>
        private Dictionary<string, Dictionary<string, int>> m_blockersDictionary;
        /// <summary>
        /// Horizontal pan limits in local space, set together in OpenCurrentLocation with left
        /// equal to minus right.
        /// </summary>
        private float m_rightBorder;
        private float m_leftBorder;
        /// <summary>
        /// Gate for ScrollMove: the coroutine only moves while this is true, and clears it on
        /// arrival.
        /// </summary>
        private bool m_isMouseOver;

        public void Initialize()
        {
            // Keeps the object and its subscribed handlers alive when scenes change.
            DontDestroyOnLoad(gameObject);
            InitEvents();
            // The tables are built only once; a later call keeps the existing progress object and
            // the shown location.
            if (m_itemsDictionary == null)
            {
                m_starBuildingProgress = new StarBuildingProgress();
                m_starBuildingModels = m_starBuildingProgress.StarBuildingModels;
                m_itemsDictionary = new Dictionary<string, List<StarBuildingItem>>();
                // Each name gets its serialized list; Add throws if the two names are equal.
                m_itemsDictionary.Add(m_locationNames[0], m_location_1);
                m_itemsDictionary.Add(m_locationNames[1], m_location_2);
                m_blockersDictionary = new Dictionary<string, Dictionary<string, int>>();
                foreach (var starBuildingModel in m_starBuildingModels)
                {
                    var location = new Dictionary<string, int>();
                    // Add throws on a duplicate item name, so names must be unique within a
                    // location. Example: models [Lamp, Table] give {Lamp: 0, Table: 1}.
                    for (var index = 0; index < starBuildingModel.Value.Count; index++)
                    {
                        location.Add(starBuildingModel.Value[index].ItemName, index);
                    }

                    m_blockersDictionary.Add(starBuildingModel.Key, location);
                }

                m_openedLocation = 0;
            }
        }

        /// <summary>
        /// Wires the event holder to this controller; upgrade requests arrive at AutoScroll, and
        /// OnFinishUpgrade can also be raised from outside.
        /// </summary>
        private void InitEvents()
        {
            ApplicationContainer.Instance.EventHolder.OnExitToMapEvent += CloseLocations;
            ApplicationContainer.Instance.EventHolder.OnStarBuildingOpenEvent += OpenCurrentLocation;
            ApplicationContainer.Instance.EventHolder.OnChangeStarBuildingLocationEvent += OpenNextLocation;
            ApplicationContainer.Instance.EventHolder.UpgradeStarBuildingItemEvent += AutoScroll;
            ApplicationContainer.Instance.EventHolder.OnScrollStBCabinEvent += ScrollStarBuildingLocation;
            ApplicationContainer.Instance.EventHolder.OnSetIsMouseOverEvent += SetIsMouseOver;
            ApplicationContainer.Instance.EventHolder.OnShowSBTutorialEvent += ShowTutorial;
            ApplicationContainer.Instance.EventHolder.OnFinishUpgradeEvent += OnFinishUpgrade;
        }

        private void UpdateItems(string locationName)
        {
            // Scene items and models are paired by index i, so the model list needs at least as
            // many entries, in the same order.
            for (var i = 0; i < m_itemsDictionary[locationName].Count; i++)
            {
                // Shows each item at its saved level; SetProgress indexes ProgressItems by that
                // level.
                m_itemsDictionary[locationName][i].SetProgress(
                    m_starBuildingProgress.GetItemProgress(locationName, m_itemsDictionary[locationName][i].ItemName)
                );
                // Reads the model of the shown location rather than locationName; OpenLocation
                // passes that same name, so both agree.
                var blockerName = m_starBuildingModels[m_locationNames[m_openedLocation]][i].DeactivateName;
                // A non-empty DeactivateName names another item in this location whose deactivated
                // look is applied; the name must be in m_blockersDictionary or the lookup throws.
                if (blockerName != string.Empty)
                {
                    m_itemsDictionary[locationName][m_blockersDictionary[locationName][blockerName]]
                        .SetDeactivateProgress();
                }
            }
        }

        /// <summary>
        /// Runs from the AutoScroll callback once the item is in view. Controls stay off until the
        /// animation's callback turns them back on.
        /// </summary>
        private void UpgradeStarBuildingItem(int itemIndex)
        {
            ApplicationContainer.Instance.EventHolder.OnSetActiveStarBuildingControls(false);
            // Progress read before saving is the level being left, so it indexes the price and the
            // next visual. Example: progress 1 with StarsForLevelUp [5, 10, 20] costs 10 stars and
            // saves 2.
            var itemProgress = m_starBuildingProgress.GetItemProgress(
                m_locationNames[m_openedLocation],
                m_starBuildingModels[m_locationNames[m_openedLocation]][itemIndex].ItemName
            );
            // Stars are deducted directly in level data; UpdateStarCount then lets listeners
            // refresh the shown total.
            ApplicationContainer.Instance.DataBaseHolder.LevelDataController.SetStarCount(
                ApplicationContainer.Instance.DataBaseHolder.LevelDataController.GetStarCount()
                -
                m_starBuildingModels[m_locationNames[m_openedLocation]][itemIndex].StarsForLevelUp[itemProgress]
            );
            ApplicationContainer.Instance.EventHolder.UpdateStarCount();

            m_starBuildingProgress.SaveItemProgress(
                m_locationNames[m_openedLocation],
                m_starBuildingModels[m_locationNames[m_openedLocation]][itemIndex].ItemName,
                itemProgress + 1
            );
            m_currentPuzzleReward = m_starBuildingModels[m_locationNames[m_openedLocation]][itemIndex].PuzzlesForLevelUp;
            // True only on the upgrade that reaches the last level: with three prices,
            // itemProgress 2 passes since 2 >= 3 - 1. Items with no puzzle reward take the plain
            // path.
            if (itemProgress >= m_starBuildingModels[m_locationNames[m_openedLocation]][itemIndex].StarsForLevelUp.Count - 1 &&
                m_currentPuzzleReward > 0)
            {
                // Puzzle counts live in game state under PUZZLES, an underscore and the one-based
                // chapter; the reward is added to that count.
                var currentChapter =
                    ApplicationContainer.Instance.DataBaseHolder.LevelDataController.GetCurrentChapter() + 1;
                var chapterPuzzleCount =
                    ApplicationContainer.Instance.DataBaseHolder.GameState.GetStateIntValue(
                        ApplicationContainer.Instance.GlobalConst.PUZZLES + "_" + currentChapter);
                ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(
                    ApplicationContainer.Instance.GlobalConst.PUZZLES + "_" + currentChapter,
                    chapterPuzzleCount + m_currentPuzzleReward);
                // The final upgrade ends in OnFinishUpgrade, which shows the puzzle window; other
                // upgrades end in ActivateControls.
                m_itemsDictionary[m_locationNames[m_openedLocation]][itemIndex].UpgradeItem(
                    itemProgress, OnFinishUpgrade);
            }
            else
            {
                m_itemsDictionary[m_locationNames[m_openedLocation]][itemIndex].UpgradeItem(
                    itemProgress, ActivateControls);
            }

            var blockerName = m_starBuildingModels[m_locationNames[m_openedLocation]][itemIndex].DeactivateName;
            // The deactivation is skipped on the first upgrade, when itemProgress is 0.
            if (blockerName != string.Empty && itemProgress > 0)
            {
                m_itemsDictionary[m_locationNames[m_openedLocation]][m_blockersDictionary
                    [m_locationNames[m_openedLocation]][blockerName]].DeactivateItem();
            }
        }

        /// <summary>
        /// Reached after the final upgrade animation or from the event holder; it uses the reward
        /// stored by the last upgrade, so outside calls show that same amount.
        /// </summary>
        private void OnFinishUpgrade()
        {
            ApplicationContainer.Instance.EventHolder.OnShowPuzzleWindow(m_currentPuzzleReward);
            ApplicationContainer.Instance.EventHolder.OnSetActiveStarBuildingControls(true);
        }

        /// <summary>
        /// After a normal upgrade, turns input back on and raises the tutorial event, which this
        /// controller also handles with ShowTutorial.
        /// </summary>
        private void ActivateControls()
        {
            ApplicationContainer.Instance.EventHolder.OnSetActiveStarBuildingControls(true);
            ApplicationContainer.Instance.EventHolder.OnShowSBTutorial();
        }

        private void OpenCurrentLocation()
        {
            // Above an aspect ratio of 2.16 both scroll buttons are hidden and the borders keep
            // their old values. Otherwise right = |9.6 - 3.97 × ratio|; for 16:9 (about 1.78) that
            // is about 2.54, giving limits of -2.54 and 2.54.
            if (ApplicationContainer.Instance.AspectRatio > 2.16f)
            {
                ApplicationContainer.Instance.EventHolder.OnSetActivateButton(-1, false);
                ApplicationContainer.Instance.EventHolder.OnSetActivateButton(1, false);
            }
            else
            {
                m_rightBorder = Math.Abs(9.6f - 3.97f * ApplicationContainer.Instance.AspectRatio);
                m_leftBorder = 0;
                m_leftBorder -= m_rightBorder;
            }

            // Once tutorial step 31 is recorded, entry skips the first location and opens the
            // second.
            if (m_openedLocation == 0 && ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(
                ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 31))
            {
                m_openedLocation = 1;
            }

            // This check overrides the previous one: without the CURRENT_PUZZLE_COMPLETE_CHAPTER +
            // 9 key the first location is opened.
            if (!ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(
                ApplicationContainer.Instance.GlobalConst.CURRENT_PUZZLE_COMPLETE_CHAPTER + 9))
            {
                m_openedLocation = 0;
            }

            OpenLocation(m_openedLocation);
            ShowTutorial();
        }

        /// <summary>
        /// Both callers pass m_openedLocation, and UpdateItems reads that field rather than the
        /// parameter.
        /// </summary>
        private void OpenLocation(int locationNumber)
        {
            // All locations are hidden first so only one stays active.
            CloseLocations();
            UpdateItems(m_locationNames[m_openedLocation]);

            m_locations[locationNumber].SetActive(true);

            // The menu stays hidden in the first location after step 31, and in the second when
            // GetMenuData finds nothing to upgrade.
            if (m_openedLocation == 0 && ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(
                ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 31))
            {
                ApplicationContainer.Instance.EventHolder.OnSetActiveToStarBuildingMenu(false);
            }
            else if (m_openedLocation == 1 && ApplicationContainer.Instance.StarBuildingController.GetMenuData().Count == 0)
            {
                ApplicationContainer.Instance.EventHolder.OnSetActiveToStarBuildingMenu(false);
            }
            else
            {
                ApplicationContainer.Instance.EventHolder.OnSetActiveToStarBuildingMenu(true);
            }
        }

        /// <summary>
        /// Cycles through m_locations: with two locations the index goes 0, 1, 0.
        /// </summary>
        private void OpenNextLocation()
        {
            m_openedLocation++;
            if (m_openedLocation >= m_locations.Count)
            {
                m_openedLocation = 0;
            }

            OpenLocation(m_openedLocation);
            ShowTutorial();
        }

        private void CloseLocations()
        {
            foreach (var location in m_locations)
            {
                location.SetActive(false);
            }
        }

        /// <summary>
        /// Builds up to three upgrade offers for the shown location, taken in model order. An item
        /// qualifies when it is below its last level, its ActivationChapter equals the current
        /// chapter plus one, and it has no BlockerName or that blocker is fully upgraded.
        /// </summary>
        public List<StarBuildingItemMenuData> GetMenuData()
        {
            var itemCount = 0;
            var activationChapter =
                ApplicationContainer.Instance.DataBaseHolder.LevelDataController.GetCurrentChapter() + 1;
            var menuData = new List<StarBuildingItemMenuData>();
            for (var index = 0;
                index < m_starBuildingModels[m_locationNames[m_openedLocation]].Count;
                index++)
            {
                var itemProgress =
                    m_starBuildingProgress.GetItemProgress(
                        m_locationNames[m_openedLocation],
                        m_starBuildingModels[m_locationNames[m_openedLocation]][index].ItemName
                    );
                var maxLimit = m_starBuildingModels[m_locationNames[m_openedLocation]][index].StarsForLevelUp.Count;
                var blockerName = m_starBuildingModels[m_locationNames[m_openedLocation]][index].BlockerName;
                var isBlockerExist = blockerName != string.Empty;
                // maxLimit is the count of prices, so progress below it always gives a valid price
                // index further down.
                if (itemProgress < maxLimit &&
                    m_starBuildingModels[m_locationNames[m_openedLocation]][index].ActivationChapter == activationChapter)
                {
                    // A blocker is complete when its saved progress reaches its own price count; a
                    // blocker with two prices must be at level 2.
                    if (!isBlockerExist || isBlockerExist &&
                        m_starBuildingProgress.GetItemProgress(m_locationNames[m_openedLocation], blockerName) >=
                        m_starBuildingModels[m_locationNames[m_openedLocation]]
                            [m_blockersDictionary[m_locationNames[m_openedLocation]][blockerName]].StarsForLevelUp.Count
                    )
                    {
                        var itemMenuData = new StarBuildingItemMenuData();
                        itemMenuData.ItemName = m_starBuildingModels[m_locationNames[m_openedLocation]][index].ItemName;
                        // PictureName joins location and item names with no separator.
                        itemMenuData.PictureName = m_locationNames[m_openedLocation] +
                                                   m_starBuildingModels[m_locationNames[m_openedLocation]][index].ItemName;
                        itemMenuData.ItemIndex = index;
                        itemMenuData.CurrentUpgradeLevel =
                            m_starBuildingProgress.GetItemProgress(
                                m_locationNames[m_openedLocation],
                                m_starBuildingModels[m_locationNames[m_openedLocation]][index].ItemName
                            );
                        itemMenuData.MaximalUpgradeLevel = maxLimit;
                        itemMenuData.UpgradePrice =
                            m_starBuildingModels[m_locationNames[m_openedLocation]][index].StarsForLevelUp[itemProgress];
                        menuData.Add(itemMenuData);
                        itemCount++;
                    }
                }

                // Stops the scan once three offers are collected; later items are not looked at.
                if (itemCount >= 3)
                {
                    break;
                }
            }

            return menuData;
        }

        /// <summary>
        /// Shows at most one tutorial step, the first in the order 14, 18, 16, 21, 23, 30, 31 whose
        /// condition holds; a step counts as done when its TUTORIAL_STEP_NUMBER key exists in game
        /// state.
        /// </summary>
        private void ShowTutorial()
        {
            if (!ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(
                ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 14))
            {
                var tutorialData = new TutorialData
                {
                    objects = null,
                    Indexes = null,
                    Texts = new List<string>
                    {
                        LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}", 14))
                    },
                    Z = 200,
                    Step = 14,
                    IsArrow = true
                };
                ApplicationContainer.Instance.EventHolder.OnShowTutorial(tutorialData);
            }
            else if (!ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(
                ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 18))
            {
                Debug.Log("show 18");
                var tutorialData = new TutorialData
                {
                    objects = null,
                    Indexes = null,
                    Texts = new List<string>
                    {
                        LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}", 18))
                    },
                    Z = 200,
                    Step = 18,
                    IsArrow = true
                };
                ApplicationContainer.Instance.EventHolder.OnShowTutorial(tutorialData);
            }
            else if (!ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(
                ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 16))
            {
                Debug.Log("show 16");
                // Step 16 points at the third item of the first location, so m_location_1 needs at
                // least three entries.
                var tutorialData = new TutorialData
                {
                    objects = new[]
                    {
                        m_location_1[2].gameObject
                    },
                    Indexes = null,
                    Texts = new List<string>
                    {
                        LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}", 16))
                    },
                    Z = 200,
                    Step = 16,
                    IsArrow = true
                };
                ApplicationContainer.Instance.EventHolder.OnShowTutorial(tutorialData);
            }
            else if (ApplicationContainer.Instance.DataBaseHolder.LevelDataController.GetLevelCountComplete() == 2 &&
                     !ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(
                         ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 21))
            {
                Debug.Log("show 21");
                var tutorialData = new TutorialData
                {
                    objects = null,
                    Indexes = null,
                    Texts = new List<string>
                    {
                        LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}", 21))
                    },
                    Z = 200,
                    Step = 21,
                    IsArrow = true
                };
                ApplicationContainer.Instance.EventHolder.OnShowTutorial(tutorialData);
            }
            else if (ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(
                         ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 17) &&
                     !ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(
                         ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 23))
            {
                Debug.Log("show 23");
                var tutorialData = new TutorialData
                {
                    objects = null,
                    Indexes = null,
                    Texts = new List<string>
                    {
                        LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}", 23))
                    },
                    Z = 200,
                    Step = 23,
                    IsArrow = true
                };
                ApplicationContainer.Instance.EventHolder.OnShowTutorial(tutorialData);
            }
            else if (ApplicationContainer.Instance.DataBaseHolder.LevelDataController.GetCurrentChapter() ==
                     ApplicationContainer.Instance.GlobalConst.LAST_CHAPTER &&
                     !ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(
                         ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 30))
            {
                Debug.Log("show 30");
                var tutorialData = new TutorialData
                {
                    objects = null,
                    Indexes = null,
                    Texts = new List<string>
                    {
                        LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}", 30))
                    },
                    Z = 200,
                    Step = 30,
                    IsArrow = true
                };
                ApplicationContainer.Instance.EventHolder.OnShowTutorial(tutorialData);
            }
            else if (ApplicationContainer.Instance.DataBaseHolder.LevelDataController.GetCurrentChapter() ==
                     ApplicationContainer.Instance.GlobalConst.LAST_CHAPTER &&
                     !ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(
                         ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 31))
            {
                Debug.Log("show 31");
                var tutorialData = new TutorialData
                {
                    objects = null,
                    Indexes = null,
                    Texts = new List<string>
                    {
                        LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}", 31))
                    },
                    Z = 200,
                    Step = 31,
                    IsArrow = true
                };
                ApplicationContainer.Instance.EventHolder.OnShowTutorial(tutorialData);
            }
        }

        /// <summary>
        /// Pans to the visual for the next level, ProgressItems[progress + 1], then upgrades in the
        /// scroll callback; the item's ProgressItems must have an entry at that index.
        /// </summary>
        private void AutoScroll(int itemIndex)
        {
            var itemProgress = m_starBuildingProgress.GetItemProgress(
                m_locationNames[m_openedLocation],
                m_starBuildingModels[m_locationNames[m_openedLocation]][itemIndex].ItemName
            );
            var endScroll = m_itemsDictionary[m_locationNames[m_openedLocation]][itemIndex].ProgressItems[itemProgress + 1];
            ScrollStarBuildingLocation(0, endScroll, () => { UpgradeStarBuildingItem(itemIndex); });
        }

        /// <summary>
        /// Pans the shown location. coef picks a border: positive goes to the left border, negative
        /// to the right, zero to x = 0. With endScroll the target is computed from that object
        /// instead, and OnFinish runs once the move ends.
        /// </summary>
        private void ScrollStarBuildingLocation(float coef = 0, SpriteRendererGroup endScroll = null, Action OnFinish = null)
        {
            ApplicationContainer.Instance.EventHolder.OnSetActivateButton(-1, true);
            ApplicationContainer.Instance.EventHolder.OnSetActivateButton(1, true);

            GameObject tempLocation = null;
            // Only indexes 0 and 1 have a pan object: the cabin for the first location, the deck
            // for the second.
            if (m_openedLocation == 0)
            {
                tempLocation = m_cabinObject;
            }
            else if (m_openedLocation == 1)
            {
                tempLocation = m_deckObject;
            }

            var borderX = 0f;
            if (coef > 0)
            {
                borderX = m_leftBorder;
            }
            else if (coef < 0)
            {
                borderX = m_rightBorder;
            }

            var endPosition = new Vector3(borderX, tempLocation.transform.localPosition.y,
                tempLocation.transform.localPosition.z);
            if (endScroll != null && endScroll.IsNeedToScroll)
            {
                // The location moves opposite to the target so that the target comes to the
                // centre. The result is then clamped to the borders.
                var toPosX = endScroll.transform.position.x * -1;
                // Example: borders ±2.54 and a target at world x -3 give toPosX 3, clamped to
                // 2.54.
                if (toPosX > 0 && toPosX > m_rightBorder)
                {
                    toPosX = m_rightBorder;
                }
                else if (toPosX < 0 && toPosX < m_leftBorder)
                {
                    toPosX = m_leftBorder;
                }
                endPosition = new Vector3(toPosX, tempLocation.transform.localPosition.y,
                    tempLocation.transform.localPosition.z);
                // Setting the flag lets the coroutine move without outside input, and controls
                // stay locked until the move ends.
                m_isMouseOver = true;
                ApplicationContainer.Instance.EventHolder.OnSetActiveStarBuildingControls(false);
            }
            else if (endScroll != null && !endScroll.IsNeedToScroll && OnFinish != null && tempLocation.activeSelf)
            {
                OnFinish();
            }


            // The coroutine only moves while m_isMouseOver is true; for plain scrolls that flag
            // comes from SetIsMouseOver.
            StartCoroutine(ScrollMove(endPosition, tempLocation, () =>
            {
                var tempX = tempLocation.transform.localPosition.x;
                // At the left border button 1 is turned off, at the right border button -1,
                // otherwise 0 is passed.
                ApplicationContainer.Instance.EventHolder.OnSetActivateButton(
                    tempX <= m_leftBorder ? 1 : tempX >= m_rightBorder ? -1 : 0,
                    false
                );
                // Snaps to the exact target after the last MoveTowards step.
                tempLocation.transform.localPosition = endPosition;
                if (OnFinish != null)
                {
                    // Clears the flag, then runs OnFinish only if the location is still shown, so
                    // a hidden location gets no upgrade.
                    m_isMouseOver = false;
                    if (tempLocation.activeSelf)
                    {
                        OnFinish();
                    }
                }
            }));
        }

        /// <summary>
        /// Moves tempGo toward endPos by up to 7 local units per second, one step each frame; 2.54
        /// units take about 0.36 s. If the flag is cleared from outside, the loop stops where it is
        /// and onFinish never runs.
        /// </summary>
        private IEnumerator ScrollMove(Vector3 endPos, GameObject tempGo, Action onFinish)
        {
            while (m_isMouseOver)
            {
                tempGo.transform.localPosition = Vector3.MoveTowards(tempGo.transform.localPosition, endPos,
                    Time.deltaTime * 7);
                // MoveTowards does not overshoot, so the position lands on endPos and Unity's
                // approximate Vector3 equality ends the move.
                if (tempGo.transform.localPosition == endPos)
                {
                    m_isMouseOver = false;
                    if (onFinish != null)
                    { 
                        onFinish();
                    }
                }
                yield return null;
            }
        }

        /// <summary>
        /// Event handler that lets outside input start or stop ScrollMove.
        /// </summary>
        private void SetIsMouseOver(bool active)
        {
            m_isMouseOver = active;
        }
    }
}
