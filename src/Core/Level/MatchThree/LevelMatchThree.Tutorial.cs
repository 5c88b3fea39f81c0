/*
 * Chooses and shows at most one scripted tutorial step for a match-three level. The step depends
 * on the level number and on which step keys are already saved in the game state. Within each
 * level block the steps are tested in a fixed order. The first step whose key is missing is packed
 * into a TutorialData and sent through the event holder, and the method then returns. A step
 * carries board objects (the items, cells and tiles of hard-coded cells, plus a few extra
 * objects), one localized text, its step number and a shared Z value. Each shown step also resets
 * the shared m_potentialMatches list, and many steps refill it with the items of their cells.
 */
using I2.Loc;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.System.Application;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

using Assets.Scripts.Core.Level.MatchThree.MatchThreeTiles;
using Assets.Scripts.Core.Level.MatchThree;
using Assets.Scripts.DataTools;

namespace Assets.Scripts.Core.Level.MatchThree
{
    public partial class LevelMatchThree : LevelBase
    {
        /// <summary>
        /// Shows the first pending tutorial step for the current level, or nothing. Callers see the
        /// result only through the EventHolder events and the contents of m_potentialMatches;
        /// nothing is returned. When isLevelStart is true, steps 104, 107 and 112 are passed over,
        /// because they are also guarded by !isLevelStart, and the next check in the same level
        /// block runs instead. If the level number matches no block, or every step key of the
        /// matching block is present, the method returns with no side effects at all.
        /// </summary>
        private void ShowMatchThreeTutorial(List<GameObject> externalObjects = null,bool isLevelStart = false)
        {
            // A tutorial already on screen blocks a new one. Returning here, before any reset,
            // leaves m_potentialMatches and the erase control as the active step set them.
            if (ApplicationContainer.Instance.TutorialController.IsActive)
                return;
            // Level 4 has the longest chain in this method, steps 101 to 105. Each block tests a
            // single LevelNumber value, so only one block can match per call, and the order of the
            // blocks in the source does not change which steps run.
            if (level.LevelNumber == 4)
            {
                // A step is pending while its key is absent from GameState. The key joins
                // GlobalConst.TUTORIAL_STEP_NUMBER with the step number. This method only reads
                // keys, so a step is offered again on every call until other code stores that key.
                // Step 101 is the only shown step here that writes no Debug.Log line.
                if (!ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 101))
                {
                    // objects collects everything handed to the tutorial view. cells is a scratch
                    // list of hard-coded board positions, and the order in which cells are added
                    // fixes the order of entries in objects.
                    List<GameObject> objects = new List<GameObject>();
                    List<MatchThreeCell> cells = new List<MatchThreeCell>();
                    // The coordinates are fixed for this level's layout, so m_fieldCellsArray must
                    // already be filled, and every listed position must hold a cell. An index
                    // outside the array throws IndexOutOfRangeException. [2,5], [2,6] and [2,7]
                    // share first index 2 and have consecutive second indexes. [1,5] sits next to
                    // [2,5] along the first index.
                    cells.Add(m_fieldCellsArray[1,5]);
                    cells.Add(m_fieldCellsArray[2, 6]);
                    cells.Add(m_fieldCellsArray[2, 7]);
                    cells.Add(m_fieldCellsArray[2, 5]);
                    // An existing list is cleared rather than replaced, so every holder of that
                    // list object sees it emptied; the list is created only on first use. Every
                    // branch that shows a step does this reset before adding anything, so no item
                    // from an earlier step stays in the list.
                    if (m_potentialMatches == null)
                        m_potentialMatches = new List<MatchThreeItem>();
                    else
                        m_potentialMatches.Clear();
                    // The first pass adds only items. objects[0] to objects[3] become the items on
                    // [1,5], [2,6], [2,7] and [2,5], in that order, and m_potentialMatches
                    // receives the same four items. ItemOnCell must be non-null for every listed
                    // cell; otherwise a NullReferenceException is thrown before any event fires.
                    foreach (MatchThreeCell cell in cells)
                    {
                        objects.Add(cell.CellModel.ItemOnCell.gameObject);
                        m_potentialMatches.Add(cell.CellModel.ItemOnCell);
                    }
                    // The second pass appends each cell's own GameObject followed by that cell's
                    // tiles, so the cell section starts only after all the items. With four cells
                    // and no tiles the array has 8 entries: 4 items, then 4 cells. Each tile adds
                    // one entry directly after its cell, so one tile on [2,6] would make the count
                    // 9 and place that tile at objects[6].
                    foreach (MatchThreeCell cell in cells)
                    {
                        objects.Add(cell.gameObject);
                        foreach (MatchThreeTile tile in cell.CellModel.TilesOnCell)
                        {
                            objects.Add(tile.gameObject);
                        }
                    }
                    // The values are literal and are not computed from the object layout. In every
                    // step with a filled literal list, the list runs from 1 up to the cell count
                    // minus two: 4 cells give 1 and 2, and 7 cells give 1 to 5. Adding or removing
                    // a cell above therefore needs a matching edit here to keep that pattern.
                    List<int> indexes = new List<int>() {
                    1,
                    2
                };
                    // The text key is formatted from the step number, which gives
                    // "Tutorial/Tutorial_step_101" here. Step and the number in the text key must
                    // stay equal. Z is the same global constant in every step of this method, and
                    // Texts always holds exactly one entry.
                    TutorialData data = new TutorialData()
                    {
                        objects = objects.ToArray(),
                        Indexes = indexes,
                        Texts = new List<string>()
                            { 
                                LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}",101))
                            },
                        Step = 101,
                        Z = ApplicationContainer.Instance.GlobalConst.MATCHTHREE_TUTORIAL_OBJECT_Z

                    };
                    // Erasing is switched off before the tutorial is shown. This method never
                    // passes true to OnSetEraseInteractable, so switching it back on is left to
                    // other code.
                    ApplicationContainer.Instance.EventHolder.OnSetEraseInteractable(false);
                    ApplicationContainer.Instance.EventHolder.OnShowTutorial(data);
                    // Returning here makes each call show at most one step. Step 102 can only be
                    // reached on a later call, after key 101 has been stored.
                    return;
                }
                // Step 102 follows the same pattern as 101 on another group of four cells. It is
                // tested only when key 101 is present or was already absent-and-shown on an
                // earlier call.
                if (!ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 102))
                {
                    
                    // Every step from here on logs its number when it is chosen; step 101 has no
                    // such line.
                    Debug.Log("show 102");
                    List<GameObject> objects = new List<GameObject>();
                    List<MatchThreeCell> cells = new List<MatchThreeCell>();
                    // [3,4], [4,4] and [5,4] share second index 4 and have consecutive first
                    // indexes. [3,3] is added first, so its item lands at objects[0].
                    cells.Add(m_fieldCellsArray[3, 3]);
                    cells.Add(m_fieldCellsArray[4, 4]);
                    cells.Add(m_fieldCellsArray[5, 4]);
                    cells.Add(m_fieldCellsArray[3, 4]);
                    if (m_potentialMatches == null)
                        m_potentialMatches = new List<MatchThreeItem>();
                    else
                        m_potentialMatches.Clear();
                    // Same two-pass layout as step 101. objects[0..3] hold the items on [3,3],
                    // [4,4], [5,4] and [3,4], and those four items also fill m_potentialMatches.
                    foreach (MatchThreeCell cell in cells)
                    {
                        objects.Add(cell.CellModel.ItemOnCell.gameObject);
                        m_potentialMatches.Add(cell.CellModel.ItemOnCell);
                    }
                    foreach (MatchThreeCell cell in cells)
                    {
                        objects.Add(cell.gameObject);
                        foreach (MatchThreeTile tile in cell.CellModel.TilesOnCell)
                        {
                            objects.Add(tile.gameObject);
                        }
                    }
                    // The same indexes, 1 and 2, as step 101, even though the cells are different,
                    // because the cell count is again four.
                    List<int> indexes = new List<int>() {
                    1,
                    2
                };
                    TutorialData data = new TutorialData()
                    {
                        objects = objects.ToArray(),
                        Indexes = indexes,
                        Texts = new List<string>()
                            {
                                LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}",102))
                            },
                        Step = 102,
                        Z = ApplicationContainer.Instance.GlobalConst.MATCHTHREE_TUTORIAL_OBJECT_Z

                    };
                    // As in every step that disables erasing, this call comes before
                    // OnShowTutorial.
                    ApplicationContainer.Instance.EventHolder.OnSetEraseInteractable(false);
                    ApplicationContainer.Instance.EventHolder.OnShowTutorial(data);
                    return;
                }
                // Step 103 uses five cells, so the item section is objects[0..4] and the first
                // cell is at objects[5].
                if (!ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 103))
                {
                    
                    Debug.Log("show 103");
                    List<GameObject> objects = new List<GameObject>();
                    List<MatchThreeCell> cells = new List<MatchThreeCell>();
                    // [5,5] through [5,8] are four consecutive cells with first index 5. [4,7] is
                    // the one cell off that line, and [5,7] is added last, so its item is
                    // objects[4].
                    cells.Add(m_fieldCellsArray[4, 7]);
                    cells.Add(m_fieldCellsArray[5, 5]);
                    cells.Add(m_fieldCellsArray[5, 6]);
                    cells.Add(m_fieldCellsArray[5, 8]);
                    cells.Add(m_fieldCellsArray[5, 7]);
                    if (m_potentialMatches == null)
                        m_potentialMatches = new List<MatchThreeItem>();
                    else
                        m_potentialMatches.Clear();
                    // All five items go into m_potentialMatches in the order the cells were added.
                    foreach (MatchThreeCell cell in cells)
                    {
                        objects.Add(cell.CellModel.ItemOnCell.gameObject);
                        m_potentialMatches.Add(cell.CellModel.ItemOnCell);
                    }
                    foreach (MatchThreeCell cell in cells)
                    {
                        objects.Add(cell.gameObject);
                        foreach (MatchThreeTile tile in cell.CellModel.TilesOnCell)
                        {
                            objects.Add(tile.gameObject);
                        }
                    }
                    // Three indexes, 1 to 3, match the five-cell count under the
                    // cell-count-minus-two pattern.
                    List<int> indexes = new List<int>() {
                    1,
                    2,
                    3
                };
                    TutorialData data = new TutorialData()
                    {
                        objects = objects.ToArray(),
                        Indexes = indexes,
                        Texts = new List<string>()
                            {
                                LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}",103))
                            },
                        Step = 103,
                        Z = ApplicationContainer.Instance.GlobalConst.MATCHTHREE_TUTORIAL_OBJECT_Z

                    };
                    ApplicationContainer.Instance.EventHolder.OnSetEraseInteractable(false);
                    ApplicationContainer.Instance.EventHolder.OnShowTutorial(data);
                    return;
                }
                // Step 104 needs both a missing key and !isLevelStart. Suppose the level starts
                // with keys 101 to 103 present and 104 missing. This test then fails and control
                // falls to the step 105 check, so 105 can be shown first. On a later call with
                // isLevelStart false, 104 is shown if its key is still absent.
                if (!ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 104) && !isLevelStart)
                {
                    
                    Debug.Log("show 104");
                    List<GameObject> objects = new List<GameObject>();
                    List<MatchThreeCell> cells = new List<MatchThreeCell>();
                    // Only [5,7] is highlighted, the cell that step 103 added last.
                    cells.Add(m_fieldCellsArray[5, 7]);
                    // The list is cleared but not refilled. The loop below adds the item to
                    // objects only, so this step leaves m_potentialMatches empty.
                    if (m_potentialMatches == null)
                        m_potentialMatches = new List<MatchThreeItem>();
                    else
                        m_potentialMatches.Clear();
                    // objects receives exactly one item, followed by cell [5,7] and its tiles.
                    // With no tiles the array is [item, cell].
                    foreach (MatchThreeCell cell in cells)
                    {
                        objects.Add(cell.CellModel.ItemOnCell.gameObject);
                    }
                    foreach (MatchThreeCell cell in cells)
                    {
                        objects.Add(cell.gameObject);
                        foreach (MatchThreeTile tile in cell.CellModel.TilesOnCell)
                        {
                            objects.Add(tile.gameObject);
                        }
                    }
                    // Indexes is null here rather than an empty list, so the receiver gets null.
                    // Steps 112 and 115 have the same one-cell shape but pass an empty list
                    // instead.
                    TutorialData data = new TutorialData()
                    {
                        objects = objects.ToArray(),
                        Indexes = null,
                        Texts = new List<string>()
                            {
                                LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}",104))
                            },
                        Step = 104,
                        Z = ApplicationContainer.Instance.GlobalConst.MATCHTHREE_TUTORIAL_OBJECT_Z

                    };
                    
                    // No OnSetEraseInteractable call comes before this step, so the erase control
                    // keeps whatever state earlier code left.
                    ApplicationContainer.Instance.EventHolder.OnShowTutorial(data);
                    return;
                }
                // Step 105 is the last level 4 step and uses no cells. It is the only step in this
                // method that sets IsArrow and IndexArrow.
                if (!ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 105))
                {
                    // The list is cleared so that no items from an earlier step remain while this
                    // step, which has no board objects, is on screen.
                    if (m_potentialMatches == null)
                        m_potentialMatches = new List<MatchThreeItem>();
                    else
                        m_potentialMatches.Clear();

                    // objects and Indexes are both null. IndexArrow 3 and IsArrow true are handed
                    // to the receiver of TutorialData, and no other step sets either field.
                    TutorialData data = new TutorialData()
                    {
                        objects = null,
                        Indexes = null,
                        Texts = new List<string>()
                            { 
                                LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}",105))
                            },
                        Step = 105,
                        Z = ApplicationContainer.Instance.GlobalConst.MATCHTHREE_TUTORIAL_OBJECT_Z,
                        IndexArrow = 3,
                        IsArrow = true
                    };
                    ApplicationContainer.Instance.EventHolder.OnShowTutorial(data);
                    return;
                }
            }

            // Level 9 holds steps 106 and 107.
            if(level.LevelNumber == 9){
            
                // Step 106 highlights six cells, more than any step before it.
                if(!ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 106)){
                    
                    Debug.Log("show 106");
                    List<GameObject> objects = new List<GameObject>();
                    List<MatchThreeCell> cells = new List<MatchThreeCell>();
                    // [3,2], [3,3] and [3,4] run along the second index. [2,3], [3,3], [4,3] and
                    // [5,3] run along the first index. The two lines cross at [3,3], which is
                    // added last.
                    cells.Add(m_fieldCellsArray[2,3]);
                    cells.Add(m_fieldCellsArray[3, 2]);
                    cells.Add(m_fieldCellsArray[3, 4]);
                    cells.Add(m_fieldCellsArray[4, 3]);
                    cells.Add(m_fieldCellsArray[5, 3]);
                    cells.Add(m_fieldCellsArray[3, 3]);
                    if (m_potentialMatches == null)
                        m_potentialMatches = new List<MatchThreeItem>();
                    else
                        m_potentialMatches.Clear();
                    // Six items fill objects[0..5] and m_potentialMatches, in the order the cells
                    // were added.
                    foreach (MatchThreeCell cell in cells)
                    {
                        objects.Add(cell.CellModel.ItemOnCell.gameObject);
                        m_potentialMatches.Add(cell.CellModel.ItemOnCell);
                    }
                    foreach (MatchThreeCell cell in cells)
                    {
                        objects.Add(cell.gameObject);
                        foreach (MatchThreeTile tile in cell.CellModel.TilesOnCell)
                        {
                            objects.Add(tile.gameObject);
                        }
                    }
                    // Four indexes for six cells, keeping the cell-count-minus-two pattern.
                    List<int> indexes = new List<int>() {
                    1,
                    2,
                    3,
                    4
                };
                    TutorialData data = new TutorialData()
                    {
                        objects = objects.ToArray(),
                        Indexes = indexes,
                        Texts = new List<string>()
                            {
                                LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}",106))
                            },
                        Step = 106,
                        Z = ApplicationContainer.Instance.GlobalConst.MATCHTHREE_TUTORIAL_OBJECT_Z

                    };
                    ApplicationContainer.Instance.EventHolder.OnSetEraseInteractable(false);
                    ApplicationContainer.Instance.EventHolder.OnShowTutorial(data);
                    return;
                }
                // Step 107 also needs !isLevelStart. If the level starts with key 106 present and
                // 107 missing, nothing in the level 9 block is shown. No other block tests level
                // 9, so the call then returns with no event and with m_potentialMatches untouched.
                if (!ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 107) && !isLevelStart)
                {
                    
                    Debug.Log("show 107");
                    List<GameObject> objects = new List<GameObject>();
                    List<MatchThreeCell> cells = new List<MatchThreeCell>();
                    
                    // [5,3] and [4,3] are two cells from step 106's line along the first index.
                    // [5,3] comes first, so its item is objects[0].
                    cells.Add(m_fieldCellsArray[5,3]);
                    cells.Add(m_fieldCellsArray[4, 3]);
                    if (m_potentialMatches == null)
                        m_potentialMatches = new List<MatchThreeItem>();
                    else
                        m_potentialMatches.Clear();
                    // Steps 104 and 112 share the !isLevelStart guard but do not refill
                    // m_potentialMatches. This step does put both of its items into the list.
                    foreach (MatchThreeCell cell in cells)
                    {
                        objects.Add(cell.CellModel.ItemOnCell.gameObject);
                        m_potentialMatches.Add(cell.CellModel.ItemOnCell);
                    }
                    foreach (MatchThreeCell cell in cells)
                    {
                        objects.Add(cell.gameObject);
                        foreach (MatchThreeTile tile in cell.CellModel.TilesOnCell)
                        {
                            objects.Add(tile.gameObject);
                        }
                    }
                    // An initializer with no elements, giving an empty list just as new
                    // List<int>() does. With two cells, the cell-count-minus-two pattern yields
                    // zero entries.
                    List<int> indexes = new List<int>() {
                };
                    TutorialData data = new TutorialData()
                    {
                        objects = objects.ToArray(),
                        Indexes = indexes,
                        Texts = new List<string>()
                            {
                                LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}",107))
                            },
                        Step = 107,
                        Z = ApplicationContainer.Instance.GlobalConst.MATCHTHREE_TUTORIAL_OBJECT_Z

                    };
                    // Erasing is disabled for this two-cell step as well, as it was for step 106.
                    ApplicationContainer.Instance.EventHolder.OnSetEraseInteractable(false);
                    ApplicationContainer.Instance.EventHolder.OnShowTutorial(data);
                    return;
                }
            }

            // Level 14 holds steps 108 to 110.
            if(level.LevelNumber == 14){
                // Step 108 highlights two cells and passes null Indexes, but still switches
                // erasing off before it shows.
                if(!ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 108)){
                    
                    Debug.Log("show 108");
                    List<GameObject> objects = new List<GameObject>();
                    List<MatchThreeCell> cells = new List<MatchThreeCell>();
                    // [3,6] and [4,6] are neighbours along the first index.
                    cells.Add(m_fieldCellsArray[3,6]);
                    cells.Add(m_fieldCellsArray[4, 6]);
                    if (m_potentialMatches == null)
                        m_potentialMatches = new List<MatchThreeItem>();
                    else
                        m_potentialMatches.Clear();
                    // objects[0] and objects[1] are the two items, and both also go into
                    // m_potentialMatches.
                    foreach (MatchThreeCell cell in cells)
                    {
                        objects.Add(cell.CellModel.ItemOnCell.gameObject);
                        m_potentialMatches.Add(cell.CellModel.ItemOnCell);
                    }
                    foreach (MatchThreeCell cell in cells)
                    {
                        objects.Add(cell.gameObject);
                        foreach (MatchThreeTile tile in cell.CellModel.TilesOnCell)
                        {
                            objects.Add(tile.gameObject);
                        }
                    }
            TutorialData data = new TutorialData()
            {
                objects = objects.ToArray(),
                Indexes = null,
                Texts = new List<string>()
                            {
                                LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}",108))
                            },
                Step = 108,
                Z = ApplicationContainer.Instance.GlobalConst.MATCHTHREE_TUTORIAL_OBJECT_Z

            };
                    ApplicationContainer.Instance.EventHolder.OnSetEraseInteractable(false);
                    ApplicationContainer.Instance.EventHolder.OnShowTutorial(data);
                    return;
                }

                // Step 109 has no board objects. TutorialData receives null for objects and
                // Indexes, and m_potentialMatches ends empty.
                if (!ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 109))
                {
                    
                    Debug.Log("show 109");
                    List<GameObject> objects = new List<GameObject>();
                    if (m_potentialMatches == null)
                        m_potentialMatches = new List<MatchThreeItem>();
                    else
                        m_potentialMatches.Clear();
                    
                    TutorialData data = new TutorialData()
                    {
                        objects = null,
                        Indexes = null,
                        Texts = new List<string>()
                            {
                                LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}",109))
                            },
                        Step = 109,
                        Z = ApplicationContainer.Instance.GlobalConst.MATCHTHREE_TUTORIAL_OBJECT_Z

                    };
                    // No erase change before this step, so the off state set by step 108 is not
                    // reversed here.
                    ApplicationContainer.Instance.EventHolder.OnShowTutorial(data);
                    return;
                }
                // Step 110 highlights five cells plus two child objects found by name.
                if (!ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 110))
                {
                    
                    Debug.Log("show 110");
                    List<GameObject> objects = new List<GameObject>();

                    List<MatchThreeCell> cells = new List<MatchThreeCell>();

                    // [2,1], [3,1], [4,1] and [5,1] run along the first index, and [4,2] sits
                    // beside [4,1], which is added last.
                    cells.Add(m_fieldCellsArray[4,2]);
                    cells.Add(m_fieldCellsArray[2, 1]);
                    cells.Add(m_fieldCellsArray[3, 1]);
                    cells.Add(m_fieldCellsArray[5, 1]);
                    cells.Add(m_fieldCellsArray[4, 1]);
                    if (m_potentialMatches == null)
                        m_potentialMatches = new List<MatchThreeItem>();
                    else
                        m_potentialMatches.Clear();
                    // Each cell's name is logged as it is collected. Its item then goes into
                    // objects[0..4] and into m_potentialMatches.
                    foreach (MatchThreeCell cell in cells)
                    {
                        Debug.Log("cell " + cell.name);

                        objects.Add(cell.CellModel.ItemOnCell.gameObject);
                        m_potentialMatches.Add(cell.CellModel.ItemOnCell);
                    }
                    // Cells and their tiles follow from objects[5] onward, before the two extra
                    // children appended below.
                    foreach (MatchThreeCell cell in cells)
                    {
                        objects.Add(cell.gameObject);
                        foreach (MatchThreeTile tile in cell.CellModel.TilesOnCell)
                        {
                            objects.Add(tile.gameObject);
                        }
                    }
                    // Transform.Find with a plain name searches only the cell's direct children.
                    // If no child is named "angle_4", Find returns null and reading .gameObject
                    // throws, so the cell at [3,1] must carry that child. The extra objects go in
                    // after every cell and tile.
                    objects.Add(m_fieldCellsArray[3,1].transform.Find("angle_4").gameObject);
                    // Cell [5,1] has the same requirement for a child named "angle_2". With no
                    // tiles on the five cells, the array has 12 entries: 5 items, 5 cells, then
                    // angle_4 and angle_2.
                    objects.Add(m_fieldCellsArray[5,1].transform.Find("angle_2").gameObject);
                    // Three indexes for five cells. The two extra children do not change the
                    // count.
                    List<int> indexes = new List<int>() {
                    1,
                    2,
                    3
                };
                    TutorialData data = new TutorialData()
                    {
                        objects = objects.ToArray(),
                        Indexes = indexes,
                        Texts = new List<string>()
                            {
                                LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}",110))
                            },
                        Step = 110,
                        Z = ApplicationContainer.Instance.GlobalConst.MATCHTHREE_TUTORIAL_OBJECT_Z

                    };
                    ApplicationContainer.Instance.EventHolder.OnSetEraseInteractable(false);
                    ApplicationContainer.Instance.EventHolder.OnShowTutorial(data);
                    return;
                }
            }
            // Level 19 holds steps 111 to 113.
            if (level.LevelNumber == 19)
            {
                // Step 111 uses five cells: four in a line and one beside them.
                if (!ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 111))
                {
                    
                    Debug.Log("show 111");
                    List<GameObject> objects = new List<GameObject>();
                    List<MatchThreeCell> cells = new List<MatchThreeCell>();

                    // [3,6], [4,6], [5,6] and [6,6] share second index 6. [4,7] sits beside [4,6],
                    // which is added last.
                    cells.Add(m_fieldCellsArray[4, 7]);
                    cells.Add(m_fieldCellsArray[3, 6]);
                    cells.Add(m_fieldCellsArray[5, 6]);
                    cells.Add(m_fieldCellsArray[6, 6]);
                    cells.Add(m_fieldCellsArray[4, 6]);
                    if (m_potentialMatches == null)
                        m_potentialMatches = new List<MatchThreeItem>();
                    else
                        m_potentialMatches.Clear();
                    foreach (MatchThreeCell cell in cells)
                    {
                        objects.Add(cell.CellModel.ItemOnCell.gameObject);
                        m_potentialMatches.Add(cell.CellModel.ItemOnCell);
                    }
                    foreach (MatchThreeCell cell in cells)
                    {
                        objects.Add(cell.gameObject);
                        foreach (MatchThreeTile tile in cell.CellModel.TilesOnCell)
                        {
                            objects.Add(tile.gameObject);
                        }
                    }
                    // Indexes 1 to 3, the same as the other five-cell steps 103 and 110.
                    List<int> indexes = new List<int>() {
                    1,
                    2,
                    3
                };
                    TutorialData data = new TutorialData()
                    {
                        objects = objects.ToArray(),
                        Indexes = indexes,
                        Texts = new List<string>()
                            {
                                LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}",111))
                            },
                        Step = 111,
                        Z = ApplicationContainer.Instance.GlobalConst.MATCHTHREE_TUTORIAL_OBJECT_Z

                    };
                    ApplicationContainer.Instance.EventHolder.OnSetEraseInteractable(false);
                    ApplicationContainer.Instance.EventHolder.OnShowTutorial(data);
                    return;
                }
                // Step 112 also needs !isLevelStart. At level start with 111 done and 112 pending,
                // control reaches the step 113 check, so 113 can be shown first.
                if (!ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 112) && !isLevelStart)
                {
                    
                    Debug.Log("show 112");
                    List<GameObject> objects = new List<GameObject>();
                    List<MatchThreeCell> cells = new List<MatchThreeCell>();

                    // The single highlight is [6,6], the end cell of step 111's line.
                    cells.Add(m_fieldCellsArray[6,6]);
                    if (m_potentialMatches == null)
                        m_potentialMatches = new List<MatchThreeItem>();
                    else
                        m_potentialMatches.Clear();
                    // Only objects receives the item, so m_potentialMatches stays empty for this
                    // step.
                    foreach (MatchThreeCell cell in cells)
                    {
                        objects.Add(cell.CellModel.ItemOnCell.gameObject);
                    }
                    foreach (MatchThreeCell cell in cells)
                    {
                        objects.Add(cell.gameObject);
                        foreach (MatchThreeTile tile in cell.CellModel.TilesOnCell)
                        {
                            objects.Add(tile.gameObject);
                        }
                    }
                    // Indexes is an empty list here. Step 104 has the same one-cell shape but
                    // passes null.
                    TutorialData data = new TutorialData()
                    {
                        objects = objects.ToArray(),
                        Indexes = new List<int>(),
                        Texts = new List<string>()
                            {
                                LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}",112))
                            },
                        Step = 112,
                        Z = ApplicationContainer.Instance.GlobalConst.MATCHTHREE_TUTORIAL_OBJECT_Z

                    };
                    
                    // No erase change precedes this step.
                    ApplicationContainer.Instance.EventHolder.OnShowTutorial(data);
                    return;
                }
                // Step 113 ends the level 19 chain with no board objects, null objects and null
                // Indexes.
                if (!ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 113))
                {
                    
                    Debug.Log("show 113");

                    if (m_potentialMatches == null)
                        m_potentialMatches = new List<MatchThreeItem>();
                    else
                        m_potentialMatches.Clear();
                    TutorialData data = new TutorialData()
                    {
                        objects = null,
                        Indexes = null,
                        Texts = new List<string>()
                            { 
                                LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}",113))
                            },
                        Step = 113,
                        Z = ApplicationContainer.Instance.GlobalConst.MATCHTHREE_TUTORIAL_OBJECT_Z

                    };
                    
                    ApplicationContainer.Instance.EventHolder.OnShowTutorial(data);
                    return;
                }
            }

            // Level 5's block comes after level 19's in the source, but block order has no effect
            // because only one LevelNumber test can pass. This chain opens with a step that has no
            // board objects, 114, before any highlight.
            if (level.LevelNumber == 5)
            {
                if (!ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 114))
                {
                    
                    Debug.Log("show 114");

                    // The list is cleared even though nothing is highlighted, so it stays empty
                    // while step 114 shows.
                    if (m_potentialMatches == null)
                        m_potentialMatches = new List<MatchThreeItem>();
                    else
                        m_potentialMatches.Clear();
                    TutorialData data = new TutorialData()
                    {
                        objects = null,
                        Indexes = null,
                        Texts = new List<string>()
                            {
                                LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}",114))
                            },
                        Step = 114,
                        Z = ApplicationContainer.Instance.GlobalConst.MATCHTHREE_TUTORIAL_OBJECT_Z

                    };
                    
                    ApplicationContainer.Instance.EventHolder.OnShowTutorial(data);
                    return;
                }
                // Step 115 highlights one cell together with the hammer highlight object.
                if (!ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 115))
                {
                    
                    Debug.Log("show 115");
                    List<GameObject> objects = new List<GameObject>();
                    List<MatchThreeCell> cells = new List<MatchThreeCell>();

                    // Only [5,8] is used. Its item goes into objects but not into
                    // m_potentialMatches.
                    cells.Add(m_fieldCellsArray[5, 8]);
                    if (m_potentialMatches == null)
                        m_potentialMatches = new List<MatchThreeItem>();
                    else
                        m_potentialMatches.Clear();
                    foreach (MatchThreeCell cell in cells)
                    {
                        objects.Add(cell.CellModel.ItemOnCell.gameObject);
                    }
                    foreach (MatchThreeCell cell in cells)
                    {
                        objects.Add(cell.gameObject);
                        foreach (MatchThreeTile tile in cell.CellModel.TilesOnCell)
                        {
                            objects.Add(tile.gameObject);
                        }
                    }
                    // m_hammerHlObject is appended after the cell and its tiles, so it is the last
                    // entry of this step's array. It must be set, because reading .gameObject on
                    // an unset reference throws before the event fires.
                    objects.Add(m_hammerHlObject.gameObject);
                    // Indexes is empty, and erasing is not switched off for this step.
                    TutorialData data = new TutorialData()
                    {
                        objects = objects.ToArray(),
                        Indexes = new List<int>(),
                        Texts = new List<string>()
                            {
                                LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}",115))
                            },
                        Step = 115,
                        Z = ApplicationContainer.Instance.GlobalConst.MATCHTHREE_TUTORIAL_OBJECT_Z

                    };
                    
                    ApplicationContainer.Instance.EventHolder.OnShowTutorial(data);
                    return;
                }
                // Step 1151 follows 115 within level 5 and uses a number outside the 101 to 137
                // run. Its state key and text key are still built from 1151 in the same way as for
                // the other steps.
                if (!ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 1151))
                {
                    
                    Debug.Log("show 1151");
                    List<GameObject> objects = new List<GameObject>();
                    List<MatchThreeCell> cells = new List<MatchThreeCell>();
                    
                    if (m_potentialMatches == null)
                        m_potentialMatches = new List<MatchThreeItem>();
                    else
                        m_potentialMatches.Clear();
                    
                    // objects.ToArray() on the empty list gives a zero-length array. This step
                    // therefore passes an empty array where the other steps without board objects
                    // pass null.
                    TutorialData data = new TutorialData()
                    {
                        objects = objects.ToArray(),
                        Indexes = new List<int>(),
                        Texts = new List<string>()
                            {
                                LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}",1151))
                            },
                        Step = 1151,
                        Z = ApplicationContainer.Instance.GlobalConst.MATCHTHREE_TUTORIAL_OBJECT_Z

                    };
                    
                    ApplicationContainer.Instance.EventHolder.OnShowTutorial(data);
                    return;
                }
            }

            // Level 24 holds steps 116 and 117.
            if(level.LevelNumber == 24){
                if(!ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 116)){
                    
                    Debug.Log("show 116");
                    List<GameObject> objects = new List<GameObject>();
                    List<MatchThreeCell> cells = new List<MatchThreeCell>();
                    // [6,7], [6,8] and [6,9] share first index 6, and [5,9] sits beside [6,9].
                    // Here the off-line cell is added first, so its item is objects[0].
                    cells.Add(m_fieldCellsArray[5,9]);
                    cells.Add(m_fieldCellsArray[6, 7]);
                    cells.Add(m_fieldCellsArray[6, 8]);
                    cells.Add(m_fieldCellsArray[6, 9]);
                    if (m_potentialMatches == null)
                        m_potentialMatches = new List<MatchThreeItem>();
                    else
                        m_potentialMatches.Clear();
                    foreach (MatchThreeCell cell in cells)
                    {
                        // Each cell name is logged before its item is collected into objects and
                        // m_potentialMatches.
                        Debug.Log("adding cell" + cell.name);
                        objects.Add(cell.CellModel.ItemOnCell.gameObject);
                        m_potentialMatches.Add(cell.CellModel.ItemOnCell);
                    }
                    foreach (MatchThreeCell cell in cells)
                    {
                        objects.Add(cell.gameObject);
                        foreach (MatchThreeTile tile in cell.CellModel.TilesOnCell)
                        {
                            objects.Add(tile.gameObject);
                        }
                    }
                    // Two indexes for four cells.
                    List<int> indexes = new List<int>() {
                    1,
                    2
                };
                    TutorialData data = new TutorialData()
                    {
                        objects = objects.ToArray(),
                        Indexes = indexes,
                        Texts = new List<string>()
                            {
                                LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}",116))
                            },
                        Step = 116,
                        Z = ApplicationContainer.Instance.GlobalConst.MATCHTHREE_TUTORIAL_OBJECT_Z

                    };
                    ApplicationContainer.Instance.EventHolder.OnSetEraseInteractable(false);
                    ApplicationContainer.Instance.EventHolder.OnShowTutorial(data);
                    return;
                }
                if (!ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 117))
                {
                    
                    Debug.Log("show 117");

                    if (m_potentialMatches == null)
                        m_potentialMatches = new List<MatchThreeItem>();
                    else
                        m_potentialMatches.Clear();
                    // Step 117 has no objects, an empty Indexes list and no erase change.
                    TutorialData data = new TutorialData()
                    {
                        objects = null,
                        Indexes = new List<int>() {},
                        Texts = new List<string>()
                            {
                                LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}",117))
                            },
                        Step = 117,
                        Z = ApplicationContainer.Instance.GlobalConst.MATCHTHREE_TUTORIAL_OBJECT_Z

                    };
                    
                    ApplicationContainer.Instance.EventHolder.OnShowTutorial(data);
                    return;
                }
            }

            // Level 34 holds steps 118 and 119, and both switch erasing off.
            if (level.LevelNumber == 34)
            {
                if (!ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 118))
                {
                    
                    Debug.Log("show 118");
                    List<GameObject> objects = new List<GameObject>();
                    List<MatchThreeCell> cells = new List<MatchThreeCell>();
                    // [2,9], [3,9] and [4,9] share second index 9. [2,10] sits beside [2,9], which
                    // is added last.
                    cells.Add(m_fieldCellsArray[2, 10]);
                    cells.Add(m_fieldCellsArray[3, 9]);
                    cells.Add(m_fieldCellsArray[4, 9]);
                    cells.Add(m_fieldCellsArray[2, 9]);
                    if (m_potentialMatches == null)
                        m_potentialMatches = new List<MatchThreeItem>();
                    else
                        m_potentialMatches.Clear();
                    foreach (MatchThreeCell cell in cells)
                    {
                        objects.Add(cell.CellModel.ItemOnCell.gameObject);
                        m_potentialMatches.Add(cell.CellModel.ItemOnCell);
                    }
                    foreach (MatchThreeCell cell in cells)
                    {
                        objects.Add(cell.gameObject);
                        foreach (MatchThreeTile tile in cell.CellModel.TilesOnCell)
                        {
                            objects.Add(tile.gameObject);
                        }
                    }
                    List<int> indexes = new List<int>() {
                        1,
                        2
                    };
                    TutorialData data = new TutorialData()
                    {
                        objects = objects.ToArray(),
                        Indexes = indexes,
                        Texts = new List<string>()
                                {
                                    LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}", 118))
                                },
                        Step = 118,
                        Z = ApplicationContainer.Instance.GlobalConst.MATCHTHREE_TUTORIAL_OBJECT_Z
                    };
                    ApplicationContainer.Instance.EventHolder.OnSetEraseInteractable(false);
                    ApplicationContainer.Instance.EventHolder.OnShowTutorial(data);
                    return;
                }
                if (!ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 119))
                {
                    
                    Debug.Log("show 119");
                    List<GameObject> objects = new List<GameObject>();
                    List<MatchThreeCell> cells = new List<MatchThreeCell>();
                    // [3,1] through [3,4] run along the second index, with [2,2] beside [3,2],
                    // which is added last.
                    cells.Add(m_fieldCellsArray[2,2]);
                    cells.Add(m_fieldCellsArray[3, 1]);
                    cells.Add(m_fieldCellsArray[3, 3]);
                    cells.Add(m_fieldCellsArray[3, 4]);
                    cells.Add(m_fieldCellsArray[3, 2]);
                    if (m_potentialMatches == null)
                        m_potentialMatches = new List<MatchThreeItem>();
                    else
                        m_potentialMatches.Clear();
                    foreach (MatchThreeCell cell in cells)
                    {
                        objects.Add(cell.CellModel.ItemOnCell.gameObject);
                        m_potentialMatches.Add(cell.CellModel.ItemOnCell);
                    }
                    foreach (MatchThreeCell cell in cells)
                    {
                        objects.Add(cell.gameObject);
                        foreach (MatchThreeTile tile in cell.CellModel.TilesOnCell)
                        {
                            objects.Add(tile.gameObject);
                        }
                    }
                    // Three indexes for the five cells of step 119.
                    List<int> indexes = new List<int>() {
                    1,
                    2,
                    3
                };
                    TutorialData data = new TutorialData()
                    {
                        objects = objects.ToArray(),
                        Indexes = indexes,
                        Texts = new List<string>()
                            {
                                LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}",119))
                            },
                        Step = 119,
                        Z = ApplicationContainer.Instance.GlobalConst.MATCHTHREE_TUTORIAL_OBJECT_Z

                    };
                    ApplicationContainer.Instance.EventHolder.OnSetEraseInteractable(false);
                    ApplicationContainer.Instance.EventHolder.OnShowTutorial(data);
                    return;
                }
            }

            // Level 43 has a single step, 120, with no board objects: objects is null and Indexes
            // is an empty list.
            if (level.LevelNumber == 43)
            {
                if (!ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 120))
                {
                    
                    Debug.Log("show 120");

                    if (m_potentialMatches == null)
                        m_potentialMatches = new List<MatchThreeItem>();
                    else
                        m_potentialMatches.Clear();
                    
                    TutorialData data = new TutorialData()
                    {
                        objects = null,
                        Indexes = new List<int>(),
                        Texts = new List<string>()
                            {
                                LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}",120))
                            },
                        Step = 120,
                        Z = ApplicationContainer.Instance.GlobalConst.MATCHTHREE_TUTORIAL_OBJECT_Z

                    };
                    ApplicationContainer.Instance.EventHolder.OnShowTutorial(data);
                    return;
                }
            }
            // Level 53 has two seven-cell steps followed by a closing step with text only.
            if (level.LevelNumber == 53)
            {
                if (!ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 121))
                {
                    
                    Debug.Log("show 121");
                    List<GameObject> objects = new List<GameObject>();
                    List<MatchThreeCell> cells = new List<MatchThreeCell>();
                    // [3,5] to [4,7] form two rows of three along the second index. [2,7] sits
                    // beside [3,7], which is added last.
                    cells.Add(m_fieldCellsArray[2, 7]);
                    cells.Add(m_fieldCellsArray[3, 5]);
                    cells.Add(m_fieldCellsArray[3, 6]);
                    cells.Add(m_fieldCellsArray[4, 5]);
                    cells.Add(m_fieldCellsArray[4, 6]);
                    cells.Add(m_fieldCellsArray[4, 7]);
                    cells.Add(m_fieldCellsArray[3, 7]);
                    if (m_potentialMatches == null)
                        m_potentialMatches = new List<MatchThreeItem>();
                    else
                        m_potentialMatches.Clear();
                    // Seven items fill objects[0..6] and m_potentialMatches. The first cell entry
                    // is objects[7].
                    foreach (MatchThreeCell cell in cells)
                    {
                        objects.Add(cell.CellModel.ItemOnCell.gameObject);
                        m_potentialMatches.Add(cell.CellModel.ItemOnCell);
                    }
                    foreach (MatchThreeCell cell in cells)
                    {
                        objects.Add(cell.gameObject);
                        foreach (MatchThreeTile tile in cell.CellModel.TilesOnCell)
                        {
                            objects.Add(tile.gameObject);
                        }
                    }
                    
                    // Five indexes for seven cells, the largest index list in this method.
                    List<int> indexes = new List<int>() {
                    1,
                    2,
                    3,
                    4,
                    5
                };
                    TutorialData data = new TutorialData()
                    {
                        objects = objects.ToArray(),
                        Indexes = indexes,
                        Texts = new List<string>()
                            {
                                LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}",121))
                            },
                        Step = 121,
                        Z = ApplicationContainer.Instance.GlobalConst.MATCHTHREE_TUTORIAL_OBJECT_Z

                    };
                    ApplicationContainer.Instance.EventHolder.OnSetEraseInteractable(false);
                    ApplicationContainer.Instance.EventHolder.OnShowTutorial(data);
                    return;
                }
                if (!ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 122))
                {
                    
                    Debug.Log("show 122");
                    List<GameObject> objects = new List<GameObject>();
                    List<MatchThreeCell> cells = new List<MatchThreeCell>();
                    // Step 122's block, [4,5] to [5,7], is step 121's block moved one along the
                    // first index. [3,7] sits beside [4,7], which is added last.
                    cells.Add(m_fieldCellsArray[3,7]);
                    cells.Add(m_fieldCellsArray[4, 6]);
                    cells.Add(m_fieldCellsArray[4, 5]);
                    cells.Add(m_fieldCellsArray[5, 5]);
                    cells.Add(m_fieldCellsArray[5, 6]);
                    cells.Add(m_fieldCellsArray[5, 7]);
                    cells.Add(m_fieldCellsArray[4, 7]);
                    if (m_potentialMatches == null)
                        m_potentialMatches = new List<MatchThreeItem>();
                    else
                        m_potentialMatches.Clear();
                    foreach (MatchThreeCell cell in cells)
                    {
                        objects.Add(cell.CellModel.ItemOnCell.gameObject);
                        m_potentialMatches.Add(cell.CellModel.ItemOnCell);
                    }
                    foreach (MatchThreeCell cell in cells)
                    {
                        objects.Add(cell.gameObject);
                        foreach (MatchThreeTile tile in cell.CellModel.TilesOnCell)
                        {
                            objects.Add(tile.gameObject);
                        }
                    }
                    List<int> indexes = new List<int>() {
                    1,
                    2,
                    3,
                    4,
                    5
                };
                    TutorialData data = new TutorialData()
                    {
                        objects = objects.ToArray(),
                        Indexes = indexes,
                        Texts = new List<string>()
                            {
                                LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}",122))
                            },
                        Step = 122,
                        Z = ApplicationContainer.Instance.GlobalConst.MATCHTHREE_TUTORIAL_OBJECT_Z

                    };
                    ApplicationContainer.Instance.EventHolder.OnSetEraseInteractable(false);
                    ApplicationContainer.Instance.EventHolder.OnShowTutorial(data);
                    return;
                }
                // Step 123 closes level 53 with text only and an empty Indexes list.
                if (!ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 123))
                {
                    
                    Debug.Log("show 123");

                    if (m_potentialMatches == null)
                        m_potentialMatches = new List<MatchThreeItem>();
                    else
                        m_potentialMatches.Clear();
                    
                TutorialData data = new TutorialData()
                {
                    objects = null,
                    Indexes = new List<int>(),
                        Texts = new List<string>()
                            {
                                LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}",123))
                            },
                        Step = 123,
                        Z = ApplicationContainer.Instance.GlobalConst.MATCHTHREE_TUTORIAL_OBJECT_Z

                    };
                    
                    ApplicationContainer.Instance.EventHolder.OnShowTutorial(data);
                    return;
                }
            }

            // Level 63 holds steps 124 to 126.
            if (level.LevelNumber == 63)
            {
                if (!ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 124))
                {
                    
                    Debug.Log("show 124");
                    List<GameObject> objects = new List<GameObject>();
                    List<MatchThreeCell> cells = new List<MatchThreeCell>();
                    // [2,5], [2,6] and [2,7] run along the second index. [1,6], [2,6], [3,6] and
                    // [4,6] run along the first. The lines cross at [2,6], which is added last,
                    // the same shape as step 106 at other coordinates.
                    cells.Add(m_fieldCellsArray[1,6]);
                    cells.Add(m_fieldCellsArray[2, 5]);
                    cells.Add(m_fieldCellsArray[2, 7]);
                    cells.Add(m_fieldCellsArray[3, 6]);
                    cells.Add(m_fieldCellsArray[4, 6]);
                    cells.Add(m_fieldCellsArray[2, 6]);
                    if (m_potentialMatches == null)
                        m_potentialMatches = new List<MatchThreeItem>();
                    else
                        m_potentialMatches.Clear();
                    foreach (MatchThreeCell cell in cells)
                    {
                        objects.Add(cell.CellModel.ItemOnCell.gameObject);
                        m_potentialMatches.Add(cell.CellModel.ItemOnCell);
                    }
                    foreach (MatchThreeCell cell in cells)
                    {
                        objects.Add(cell.gameObject);
                        foreach (MatchThreeTile tile in cell.CellModel.TilesOnCell)
                        {
                            objects.Add(tile.gameObject);
                        }
                    }
                    // Four indexes for six cells, as in step 106.
                    List<int> indexes = new List<int>() {
                    1,
                    2,
                    3,
                    4
                };
                    TutorialData data = new TutorialData()
                    {
                        objects = objects.ToArray(),
                        Indexes = indexes,
                        Texts = new List<string>()
                            {
                                LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}",124))
                            },
                        Step = 124,
                        Z = ApplicationContainer.Instance.GlobalConst.MATCHTHREE_TUTORIAL_OBJECT_Z

                    };
                    ApplicationContainer.Instance.EventHolder.OnSetEraseInteractable(false);
                    ApplicationContainer.Instance.EventHolder.OnShowTutorial(data);
                    return;
                }
                // Step 125 highlights one cell, [5,6]. Unlike the one-cell steps 104, 112 and 115,
                // it puts that item into m_potentialMatches.
                if (!ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 125))
                {
                    
                    Debug.Log("show 125");
                    List<GameObject> objects = new List<GameObject>();
                    List<MatchThreeCell> cells = new List<MatchThreeCell>();
                    cells.Add(m_fieldCellsArray[5, 6]);
                    if (m_potentialMatches == null)
                        m_potentialMatches = new List<MatchThreeItem>();
                    else
                        m_potentialMatches.Clear();
                    foreach (MatchThreeCell cell in cells)
                    {
                        objects.Add(cell.CellModel.ItemOnCell.gameObject);
                        m_potentialMatches.Add(cell.CellModel.ItemOnCell);
                    }
                    foreach (MatchThreeCell cell in cells)
                    {
                        objects.Add(cell.gameObject);
                        foreach (MatchThreeTile tile in cell.CellModel.TilesOnCell)
                        {
                            objects.Add(tile.gameObject);
                        }
                    }
                    TutorialData data = new TutorialData()
                    {
                        objects = objects.ToArray(),
                        Indexes = new List<int>(),
                        Texts = new List<string>()
                            {
                                LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}",125))
                            },
                        Step = 125,
                        Z = ApplicationContainer.Instance.GlobalConst.MATCHTHREE_TUTORIAL_OBJECT_Z

                    };
                    
                    ApplicationContainer.Instance.EventHolder.OnShowTutorial(data);
                    return;
                }
                // Step 126 closes level 63 with text only and an empty Indexes list.
                if (!ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 126))
                {
                    
                    Debug.Log("show 126");

                    if (m_potentialMatches == null)
                        m_potentialMatches = new List<MatchThreeItem>();
                    else
                        m_potentialMatches.Clear();
                    TutorialData data = new TutorialData()
                    {
                        objects = null,
                        Indexes = new List<int>(),
                        Texts = new List<string>()
                            {
                                LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}",126))
                            },
                        Step = 126,
                        Z = ApplicationContainer.Instance.GlobalConst.MATCHTHREE_TUTORIAL_OBJECT_Z

                    };
                    
                    ApplicationContainer.Instance.EventHolder.OnShowTutorial(data);
                    return;
                }
            }
            // Level 39 has one step, 127. It is the first block that filters tiles by type.
            if (level.LevelNumber == 39)
            {
                if (!ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 127))
                {
                    
                    Debug.Log("show 127");
                    List<GameObject> objects = new List<GameObject>();
                    List<MatchThreeCell> cells = new List<MatchThreeCell>();

                    // [4,6], [4,7] and [4,8] share first index 4. [3,8] sits beside [4,8], which
                    // is added first here.
                    cells.Add(m_fieldCellsArray[4, 8]);
                    cells.Add(m_fieldCellsArray[4, 6]);
                    cells.Add(m_fieldCellsArray[4, 7]);
                    cells.Add(m_fieldCellsArray[3, 8]);
                    if (m_potentialMatches == null)
                        m_potentialMatches = new List<MatchThreeItem>();
                    else
                        m_potentialMatches.Clear();
                    // Items go into objects only, so m_potentialMatches stays empty even though
                    // four cells are highlighted.
                    foreach (MatchThreeCell cell in cells)
                    {
                        objects.Add(cell.CellModel.ItemOnCell.gameObject);
                    }
                    foreach (MatchThreeCell cell in cells)
                    {
                        objects.Add(cell.gameObject);
                        foreach (MatchThreeTile tile in cell.CellModel.TilesOnCell)
                        {
                            // TileGnomes and TileIce tiles are left out of objects, while the cell
                            // itself and every other tile on it are kept. The same filter appears
                            // in the level 54, 42, 50 and 69 blocks, and in no block before this
                            // one.
                            if (tile is TileGnomes || tile is TileIce)
                                continue;
                            objects.Add(tile.gameObject);
                        }
                    }
                    List<int> indexes = new List<int>() {
                    1,
                    2
                };
                    TutorialData data = new TutorialData()
                    {
                        objects = objects.ToArray(),
                        Indexes = indexes,
                        Texts = new List<string>()
                                {
                                    LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}",127))
                                },
                        Step = 127,
                        Z = ApplicationContainer.Instance.GlobalConst.MATCHTHREE_TUTORIAL_OBJECT_Z

                    };
                    // Neither this step nor any later step in this method calls
                    // OnSetEraseInteractable.
                    ApplicationContainer.Instance.EventHolder.OnShowTutorial(data);
                    return;
                }
            }
            // Level 54 holds step 128 and a closing step with text only, 129.
            if (level.LevelNumber == 54)
            {
                if (!ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 128))
                {
                    
                    Debug.Log("show 128");
                    List<GameObject> objects = new List<GameObject>();
                    List<MatchThreeCell> cells = new List<MatchThreeCell>();
                    // [2,6], [3,6] and [4,6] share second index 6, and [2,7] sits beside [2,6],
                    // which is added last.
                    cells.Add(m_fieldCellsArray[2, 7]);
                    cells.Add(m_fieldCellsArray[3, 6]);
                    cells.Add(m_fieldCellsArray[4, 6]);
                    cells.Add(m_fieldCellsArray[2, 6]);
                    if (m_potentialMatches == null)
                        m_potentialMatches = new List<MatchThreeItem>();
                    else
                        m_potentialMatches.Clear();
                    // Unlike step 127, this step adds its four items to m_potentialMatches as well
                    // as to objects.
                    foreach (MatchThreeCell cell in cells)
                    {
                        objects.Add(cell.CellModel.ItemOnCell.gameObject);
                        m_potentialMatches.Add(cell.CellModel.ItemOnCell);
                    }
                    foreach (MatchThreeCell cell in cells)
                    {
                        objects.Add(cell.gameObject);
                        foreach (MatchThreeTile tile in cell.CellModel.TilesOnCell)
                        {
                            // The type filter acts only in the tile loop, so the items of all four
                            // cells were already collected in the first pass.
                            if (tile is TileGnomes || tile is TileIce)
                                continue;
                            objects.Add(tile.gameObject);
                        }
                    }
                    List<int> indexes = new List<int>() {
                        1,
                        2
                    };
                    TutorialData data = new TutorialData()
                    {
                        objects = objects.ToArray(),
                        Indexes = indexes,
                        Texts = new List<string>()
                                {
                                    LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}",128))
                                },
                        Step = 128,
                        Z = ApplicationContainer.Instance.GlobalConst.MATCHTHREE_TUTORIAL_OBJECT_Z
                    };
                    ApplicationContainer.Instance.EventHolder.OnShowTutorial(data);
                    return;
                }
                if (!ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 129))
                {
                    
                    Debug.Log("show 129");

                    if (m_potentialMatches == null)
                        m_potentialMatches = new List<MatchThreeItem>();
                    else
                        m_potentialMatches.Clear();
                    // Step 129 passes null objects and an empty Indexes list, which closes the
                    // level 54 chain.
                    TutorialData data = new TutorialData()
                    {
                        objects = null,
                        Indexes = new List<int>() { },
                        Texts = new List<string>()
                            {
                                LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}",129))
                            },
                        Step = 129,
                        Z = ApplicationContainer.Instance.GlobalConst.MATCHTHREE_TUTORIAL_OBJECT_Z

                    };
                    
                    ApplicationContainer.Instance.EventHolder.OnShowTutorial(data);
                    return;
                }
            }

            // Level 42 holds steps 130 to 132.
            if (level.LevelNumber == 42)
            {
                if (!ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 130))
                {
                    
                    Debug.Log("show 130");
                    List<GameObject> objects = new List<GameObject>();
                    List<MatchThreeCell> cells = new List<MatchThreeCell>();
                    // [8,5], [8,6] and [8,7] share first index 8, and [9,6] sits beside [8,6],
                    // which is added last. First index 9 needs that array dimension to have a
                    // length of at least 10.
                    cells.Add(m_fieldCellsArray[9,6]);
                    cells.Add(m_fieldCellsArray[8, 5]);
                    cells.Add(m_fieldCellsArray[8, 7]);
                    cells.Add(m_fieldCellsArray[8, 6]);
                    if (m_potentialMatches == null)
                        m_potentialMatches = new List<MatchThreeItem>();
                    else
                        m_potentialMatches.Clear();
                    foreach (MatchThreeCell cell in cells)
                    {
                        objects.Add(cell.CellModel.ItemOnCell.gameObject);
                        m_potentialMatches.Add(cell.CellModel.ItemOnCell);
                    }
                    foreach (MatchThreeCell cell in cells)
                    {
                        objects.Add(cell.gameObject);
                        foreach (MatchThreeTile tile in cell.CellModel.TilesOnCell)
                        {
                            // The filtered tile types are skipped here as well, while their cells
                            // stay in objects.
                            if (tile is TileGnomes || tile is TileIce)
                                continue;
                            objects.Add(tile.gameObject);
                        }
                    }
                    List<int> indexes = new List<int>() {
                        1,
                        2
                    };
                    TutorialData data = new TutorialData()
                    {
                        objects = objects.ToArray(),
                        Indexes = indexes,
                        Texts = new List<string>()
                                {
                                    LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}",130))
                                },
                        Step = 130,
                        Z = ApplicationContainer.Instance.GlobalConst.MATCHTHREE_TUTORIAL_OBJECT_Z
                    };
                    ApplicationContainer.Instance.EventHolder.OnShowTutorial(data);
                    return;
                }
                if (!ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 131))
                {
                    
                    Debug.Log("show 131");
                    List<GameObject> objects = new List<GameObject>();
                    List<MatchThreeCell> cells = new List<MatchThreeCell>();
                    // [4,7] through [4,10] are four consecutive cells sharing first index 4, with
                    // [4,10] added first. Second index 10 needs a length of at least 11 in that
                    // dimension.
                    cells.Add(m_fieldCellsArray[4, 10]);
                    cells.Add(m_fieldCellsArray[4, 7]);
                    cells.Add(m_fieldCellsArray[4, 8]);
                    cells.Add(m_fieldCellsArray[4, 9]);
                    if (m_potentialMatches == null)
                        m_potentialMatches = new List<MatchThreeItem>();
                    else
                        m_potentialMatches.Clear();
                    foreach (MatchThreeCell cell in cells)
                    {
                        objects.Add(cell.CellModel.ItemOnCell.gameObject);
                        m_potentialMatches.Add(cell.CellModel.ItemOnCell);
                    }
                    foreach (MatchThreeCell cell in cells)
                    {
                        objects.Add(cell.gameObject);
                        foreach (MatchThreeTile tile in cell.CellModel.TilesOnCell)
                        {
                            if (tile is TileGnomes || tile is TileIce)
                                continue;
                            objects.Add(tile.gameObject);
                        }
                    }
                    // Two indexes again, although all four cells of this step lie on one line.
                    List<int> indexes = new List<int>() {
                        1,
                        2
                    };
                    TutorialData data = new TutorialData()
                    {
                        objects = objects.ToArray(),
                        Indexes = indexes,
                        Texts = new List<string>()
                                {
                                    LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}",131))
                                },
                        Step = 131,
                        Z = ApplicationContainer.Instance.GlobalConst.MATCHTHREE_TUTORIAL_OBJECT_Z
                    };
                    ApplicationContainer.Instance.EventHolder.OnShowTutorial(data);
                    return;
                }
                // Step 132 closes level 42 with text only.
                if (!ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 132))
                {
                    
                    Debug.Log("show 132");

                    if (m_potentialMatches == null)
                        m_potentialMatches = new List<MatchThreeItem>();
                    else
                        m_potentialMatches.Clear();
                    TutorialData data = new TutorialData()
                    {
                        objects = null,
                        Indexes = new List<int>() { },
                        Texts = new List<string>()
                            {
                                LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}",132))
                            },
                        Step = 132,
                        Z = ApplicationContainer.Instance.GlobalConst.MATCHTHREE_TUTORIAL_OBJECT_Z

                    };
                    
                    ApplicationContainer.Instance.EventHolder.OnShowTutorial(data);
                    return;
                }
            }

            // Level 50 holds steps 133 to 135.
            if (level.LevelNumber == 50)
            {
                if (!ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 133))
                {
                    
                    Debug.Log("show 133");
                    List<GameObject> objects = new List<GameObject>();
                    List<MatchThreeCell> cells = new List<MatchThreeCell>();
                    // [4,5], [4,6] and [4,7] share first index 4, and [3,7] sits beside [4,7]. The
                    // off-line cell is added first here.
                    cells.Add(m_fieldCellsArray[3, 7]);
                    cells.Add(m_fieldCellsArray[4, 5]);
                    cells.Add(m_fieldCellsArray[4, 6]);
                    cells.Add(m_fieldCellsArray[4, 7]);
                    if (m_potentialMatches == null)
                        m_potentialMatches = new List<MatchThreeItem>();
                    else
                        m_potentialMatches.Clear();
                    foreach (MatchThreeCell cell in cells)
                    {
                        objects.Add(cell.CellModel.ItemOnCell.gameObject);
                        m_potentialMatches.Add(cell.CellModel.ItemOnCell);
                    }
                    foreach (MatchThreeCell cell in cells)
                    {
                        objects.Add(cell.gameObject);
                        foreach (MatchThreeTile tile in cell.CellModel.TilesOnCell)
                        {
                            if (tile is TileGnomes || tile is TileIce)
                                continue;
                            objects.Add(tile.gameObject);
                        }
                    }
                    List<int> indexes = new List<int>() {
                        1,
                        2
                    };
                    TutorialData data = new TutorialData()
                    {
                        objects = objects.ToArray(),
                        Indexes = indexes,
                        Texts = new List<string>()
                                {
                                    LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}",133))
                                },
                        Step = 133,
                        Z = ApplicationContainer.Instance.GlobalConst.MATCHTHREE_TUTORIAL_OBJECT_Z
                    };
                    ApplicationContainer.Instance.EventHolder.OnShowTutorial(data);
                    return;
                }
                if (!ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 134))
                {
                    
                    Debug.Log("show 134");
                    List<GameObject> objects = new List<GameObject>();
                    List<MatchThreeCell> cells = new List<MatchThreeCell>();
                    // [3,9], [3,10] and [3,11] share first index 3, and [4,11] sits beside [3,11],
                    // which is added first. Second index 11 needs a length of at least 12.
                    cells.Add(m_fieldCellsArray[3, 11]);
                    cells.Add(m_fieldCellsArray[3, 9]);
                    cells.Add(m_fieldCellsArray[3, 10]);
                    cells.Add(m_fieldCellsArray[4, 11]);
                    if (m_potentialMatches == null)
                        m_potentialMatches = new List<MatchThreeItem>();
                    else
                        m_potentialMatches.Clear();
                    foreach (MatchThreeCell cell in cells)
                    {
                        objects.Add(cell.CellModel.ItemOnCell.gameObject);
                        m_potentialMatches.Add(cell.CellModel.ItemOnCell);
                    }
                    foreach (MatchThreeCell cell in cells)
                    {
                        objects.Add(cell.gameObject);
                        foreach (MatchThreeTile tile in cell.CellModel.TilesOnCell)
                        {
                            if (tile is TileGnomes || tile is TileIce)
                                continue;
                            objects.Add(tile.gameObject);
                        }
                    }
                    List<int> indexes = new List<int>() {
                        1,
                        2
                    };
                    TutorialData data = new TutorialData()
                    {
                        objects = objects.ToArray(),
                        Indexes = indexes,
                        Texts = new List<string>()
                                {
                                    LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}",134))
                                },
                        Step = 134,
                        Z = ApplicationContainer.Instance.GlobalConst.MATCHTHREE_TUTORIAL_OBJECT_Z
                    };
                    ApplicationContainer.Instance.EventHolder.OnShowTutorial(data);
                    return;
                }
                // Step 135 closes level 50 with text only and an empty Indexes list.
                if (!ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 135))
                {
                    
                    Debug.Log("show 135");

                    if (m_potentialMatches == null)
                        m_potentialMatches = new List<MatchThreeItem>();
                    else
                        m_potentialMatches.Clear();
                    TutorialData data = new TutorialData()
                    {
                        objects = null,
                        Indexes = new List<int>() { },
                        Texts = new List<string>()
                            {
                                LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}",135))
                            },
                        Step = 135,
                        Z = ApplicationContainer.Instance.GlobalConst.MATCHTHREE_TUTORIAL_OBJECT_Z

                    };
                    
                    ApplicationContainer.Instance.EventHolder.OnShowTutorial(data);
                    return;
                }
            }

            // Level 69 holds step 136 and step 137, the last steps tested in this method.
            if (level.LevelNumber == 69)
            {
                if (!ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 136))
                {
                    
                    Debug.Log("show 136");
                    List<GameObject> objects = new List<GameObject>();
                    List<MatchThreeCell> cells = new List<MatchThreeCell>();
                    // [6,5], [6,6] and [6,7] share first index 6, and [5,6] sits beside [6,6],
                    // which is added last.
                    cells.Add(m_fieldCellsArray[5,6]);
                    cells.Add(m_fieldCellsArray[6, 5]);
                    cells.Add(m_fieldCellsArray[6, 7]);
                    cells.Add(m_fieldCellsArray[6, 6]);
                    if (m_potentialMatches == null)
                        m_potentialMatches = new List<MatchThreeItem>();
                    else
                        m_potentialMatches.Clear();
                    foreach (MatchThreeCell cell in cells)
                    {
                        objects.Add(cell.CellModel.ItemOnCell.gameObject);
                        m_potentialMatches.Add(cell.CellModel.ItemOnCell);
                    }
                    foreach (MatchThreeCell cell in cells)
                    {
                        objects.Add(cell.gameObject);
                        foreach (MatchThreeTile tile in cell.CellModel.TilesOnCell)
                        {
                            // The same type filter as the other late blocks. A cell whose only
                            // tile is ice contributes just its own GameObject in this pass.
                            if (tile is TileGnomes || tile is TileIce)
                                continue;
                            objects.Add(tile.gameObject);
                        }
                    }
                    List<int> indexes = new List<int>() {
                        1,
                        2
                    };
                    TutorialData data = new TutorialData()
                    {
                        objects = objects.ToArray(),
                        Indexes = indexes,
                        Texts = new List<string>()
                                {
                                    LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}",136))
                                },
                        Step = 136,
                        Z = ApplicationContainer.Instance.GlobalConst.MATCHTHREE_TUTORIAL_OBJECT_Z
                    };
                    ApplicationContainer.Instance.EventHolder.OnShowTutorial(data);
                    return;
                }
                // Step 137 ends the level 69 chain. Once its key exists, calls for this level show
                // nothing more and leave m_potentialMatches as it was.
                if (!ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 137))
                {
                    
                    Debug.Log("show 137");

                    if (m_potentialMatches == null)
                        m_potentialMatches = new List<MatchThreeItem>();
                    else
                        m_potentialMatches.Clear();
                    TutorialData data = new TutorialData()
                    {
                        objects = null,
                        Indexes = new List<int>() { },
                        Texts = new List<string>()
                            {
                                LocalizationManager.GetTranslation(string.Format("Tutorial/Tutorial_step_{0}",137))
                            },
                        Step = 137,
                        Z = ApplicationContainer.Instance.GlobalConst.MATCHTHREE_TUTORIAL_OBJECT_Z

                    };
                    
                    ApplicationContainer.Instance.EventHolder.OnShowTutorial(data);
                    return;
                }
            }
        }
    }
}
