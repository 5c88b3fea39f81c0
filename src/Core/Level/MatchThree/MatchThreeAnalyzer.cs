/*
 * Analyzes a match-three grid stored as cells indexed [row, column], where a higher row index is
 * lower on screen. It finds runs of three or more equal chip items through a cell, works out where
 * items in a column fall (straight down or diagonally), and checks neighbors and tile priorities
 * so tiles can spread. It shares the grid and level model with its callers, and GetCellsArray can
 * swap the grid. The constructor subscribes three handlers to the global event holder, and
 * UnInitEvents removes them. When an item can fall, column analysis raises a swap event and then
 * passes a move model to the callback given at construction.
 */
using Assets.Scripts.System.DataBase.Models.Level;
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.System.Application;
using UnityEngine;
using Object = UnityEngine.Object;


namespace Assets.Scripts.Core.Level.MatchThree
{
    public class MatchThreeAnalyzer
    {
        private MatchThreeCell[,] m_cellArray;
        private LevelModel m_currentLevelModel;
        /// <summary>
        /// Called with a filled move model each time column analysis decides an item should fall.
        /// </summary>
        private Action<MatchThreeMoveModel> m_ItemMove;
        /// <summary>
        /// A fresh model is created for every move, so callbacks that keep a previous model do not
        /// see it overwritten.
        /// </summary>
        private MatchThreeMoveModel m_moveModel;
        /// <summary>
        /// Passed along with the factory action event when a column scan reaches a factory cell.
        /// </summary>
        private bool m_needNewAnchor;
        /// <summary>
        /// Indexed by column. Column analysis appends every Cell_None cell it passes in that
        /// column.
        /// </summary>
        private List<List<MatchThreeCell>> HoldCheckList;

        /// <summary>
        /// The list count comes from the global MATCHTHREE_COLUMNS_COUNT, not from the level's
        /// columnsCount. Every column the analyzer scans must therefore be below that constant.
        /// </summary>
        public MatchThreeAnalyzer(LevelModel levelModel, MatchThreeCell[,] cellArray, Action<MatchThreeMoveModel> itemMove)
        {
            m_currentLevelModel = levelModel;
            m_cellArray = cellArray;
            m_ItemMove = itemMove;
            InitEvents();
            HoldCheckList = new List<List<MatchThreeCell>>();
            // One list per column index, as many as a match-three field has columns.
            for (int i = 0; i < Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_COLUMNS_COUNT; i++)
            {
                HoldCheckList.Add(new List<MatchThreeCell>());
            }
        }

        public bool NeedNewAnchor
        {
            get { return m_needNewAnchor; }
            set { m_needNewAnchor = value; }
        }

        /// <summary>
        /// These subscriptions let the event holder reach this analyzer, so UnInitEvents must be
        /// called when the analyzer is discarded.
        /// </summary>
        private void InitEvents()
        {
            Singleton<ApplicationContainer>.Instance.EventHolder.OnAnalyzAllCellsInColumnEvent += AnalyzAllCellsInColumn;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnCheckBottomEvent += CheckBottomCell;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnChangeNeedAnchorBoolEvent += ChangeNeedAnchorState;
        }

        public void UnInitEvents()
        {
            Singleton<ApplicationContainer>.Instance.EventHolder.OnAnalyzAllCellsInColumnEvent -=
                AnalyzAllCellsInColumn;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnCheckBottomEvent -= CheckBottomCell;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnChangeNeedAnchorBoolEvent -= ChangeNeedAnchorState;
        }

        /// <summary>
        /// Logs a column from the bottom row up to row 0. It reads ItemOnCell.name for every cell
        /// that is neither None nor Factory, so each such cell must hold an item.
        /// </summary>
        private void serviceDebug(int column, string tempStr)
        {
            #region Debug

            Debug.Log("Service_Check= " + tempStr);
            for (int r = m_currentLevelModel.rowsCount - 1; r >= 0; r--)
            {
                if ((m_cellArray[r, column].CellModel.CellType != TypeOfCell.Cell_None &&
                     m_cellArray[r, column].CellModel.CellType != TypeOfCell.Cell_Factory))
                {
                    Debug.Log("r= " + r + "c= " + column + " CellType= " + m_cellArray[r, column].CellModel.CellType +
                              " __ " + m_cellArray[r, column].CellModel.ItemOnCell.name + " __________ItemType= " + m_cellArray[r, column].CellModel.ItemOnCell.CurrentMatchThreeType);
                }
                else
                {
                    Debug.Log("r= " + r + "c= " + column + " CellType= " + m_cellArray[r, column].CellModel.CellType);
                }
            }

            #endregion
        }

        /// <summary>
        /// Each direction returns either an empty list or a run of at least three that includes
        /// currentCell. The center cell therefore appears in both lists when both match. For
        /// example, a 3-run horizontally and a 3-run vertically give six entries, and Distinct
        /// reduces them to five cells.
        /// </summary>
        public List<MatchThreeCell> GetAllMatches(MatchThreeCell currentCell, MatchThreeCell[,] currentArray, bool emtySwap = false)
        {
            var firstMatchList = GetMatchesHorizontally(currentCell, currentArray, emtySwap);
            var secondMatchList = GetMatchesVertically(currentCell, currentArray, emtySwap);
            var allMatchList = new List<MatchThreeCell>(firstMatchList);
            allMatchList.AddRange(secondMatchList);

            var nonRepeatedList = allMatchList.Distinct();

            return nonRepeatedList.ToList();
        }

        /// <summary>
        /// Starts with currentCell itself and walks left, then right, adding each neighbor that
        /// holds an item on a Full or Virtual_Hold_Matching cell whose type name contains "Chip"
        /// and equals the center item's type. Each walk stops at the first cell that fails.
        /// emtySwap lets a center of any cell type start the walks, but the center must still carry
        /// an item. For example, the row A A [A] B gives two cells on the left and none on the
        /// right, so three cells.
        /// </summary>
        public List<MatchThreeCell> GetMatchesHorizontally(MatchThreeCell currentCell, MatchThreeCell[,] currentArray, bool emtySwap = false)
        {
            List<MatchThreeCell> matches = new List<MatchThreeCell>();
            matches.Add(currentCell);

            if (currentCell.CellModel.CellType == TypeOfCell.Cell_Full ||
                currentCell.CellModel.CellType == TypeOfCell.Cell_Virtual_Hold_Matching ||
                emtySwap)
            {
                // A cell in column 0 has nothing to its left, so the leftward walk is skipped.
                if (currentCell.Column != 0)
                {
                    for (int c = currentCell.Column - 1; c >= 0; c--)
                    {
                        MatchThreeItem currentItem = currentArray[currentCell.Row, c].CellModel.ItemOnCell;
                        if (currentItem != null)
                        {
                            if (currentArray[currentCell.Row, c].CellModel.CellType == TypeOfCell.Cell_Full ||
                                currentArray[currentCell.Row, c].CellModel.CellType == TypeOfCell.Cell_Virtual_Hold_Matching)
                            {
                                // Only element types whose enum name contains "Chip" can extend a
                                // run, even if other types are equal.
                                if (currentItem.CurrentMatchThreeType.ToString().Contains("Chip")
                                    && (currentItem.CurrentMatchThreeType ==
                                        currentCell.CellModel.ItemOnCell.CurrentMatchThreeType))
                                {
                                    // The item's own cell reference is added, not the array entry.
                                    matches.Add(currentItem.ItemCell);
                                    continue;
                                }
                            }
                        }

                        // Reached by a null item, a wrong cell type or a different type, so the
                        // run ends at the first gap.
                        break;
                    }
                }

                // The rightward walk runs only when the center is not in the last column and the
                // right-hand neighbor exists in the array.
                if (currentCell.Column != m_currentLevelModel.columnsCount - 1 &&
                    currentArray[currentCell.Row, currentCell.Column + 1] != null)
                {
                    for (int c = currentCell.Column + 1; c < m_currentLevelModel.columnsCount; c++)
                    {
                        MatchThreeItem currentItem = currentArray[currentCell.Row, c].CellModel.ItemOnCell;

                        if (currentItem != null)
                        {
                            if (currentArray[currentCell.Row, c].CellModel.CellType == TypeOfCell.Cell_Full ||
                                currentArray[currentCell.Row, c].CellModel.CellType == TypeOfCell.Cell_Virtual_Hold_Matching)

                            {
                                if (currentItem.CurrentMatchThreeType.ToString().Contains("Chip") 
                                    && (currentItem.CurrentMatchThreeType == currentCell.CellModel.ItemOnCell.CurrentMatchThreeType))
                                {
                                    matches.Add(currentItem.ItemCell);
                                    continue;
                                }
                            }
                        }

                        break;
                    }
                }
            }

            // Anything shorter than three, including the lone center, counts as no match, and
            // callers get an empty list.
            if (matches.Count < 3)
            {
                matches.Clear();
            }

            return matches;
        }

        /// <summary>
        /// Same rule as the horizontal search, along the column. Row 0 skips the upward walk, and
        /// the last row or a null cell below skips the downward walk.
        /// </summary>
        public List<MatchThreeCell> GetMatchesVertically(MatchThreeCell currentCell, MatchThreeCell[,] currentArray, bool emtySwap = false)
        {
            List<MatchThreeCell> matches = new List<MatchThreeCell>();
            matches.Add(currentCell);

            if (currentCell.CellModel.CellType == TypeOfCell.Cell_Full ||
                currentCell.CellModel.CellType == TypeOfCell.Cell_Virtual_Hold_Matching ||
                emtySwap)
            {
                if (currentCell.Row != 0)
                {
                    // Walks toward row 0 (upward on screen) until the first cell that breaks the
                    // run.
                    for (int r = currentCell.Row - 1; r >= 0; r--)
                    {
                        MatchThreeItem currentItem = currentArray[r, currentCell.Column].CellModel.ItemOnCell;
                        if (currentItem != null)
                        {
                            if (currentArray[r, currentCell.Column].CellModel.CellType == TypeOfCell.Cell_Full ||
                                currentArray[r, currentCell.Column].CellModel.CellType == TypeOfCell.Cell_Virtual_Hold_Matching)

                            {
                                if (currentItem.CurrentMatchThreeType.ToString().Contains("Chip") 
                                    && (currentItem.CurrentMatchThreeType == currentCell.CellModel.ItemOnCell.CurrentMatchThreeType))
                                {
                                    matches.Add(currentItem.ItemCell);
                                    continue;
                                }
                            }
                        }

                        break;
                    }
                }

                if (currentCell.Row != m_currentLevelModel.rowsCount - 1 &&
                    currentArray[currentCell.Row + 1, currentCell.Column] != null)
                {
                    // Walks toward the last row (downward on screen) under the same stop rule.
                    for (int r = currentCell.Row + 1; r < m_currentLevelModel.rowsCount; r++)
                    {
                        MatchThreeItem currentItem = currentArray[r, currentCell.Column].CellModel.ItemOnCell;
                        if (currentItem != null)
                        {
                            if (currentArray[r, currentCell.Column].CellModel.CellType == TypeOfCell.Cell_Full ||
                                currentArray[r, currentCell.Column].CellModel.CellType == TypeOfCell.Cell_Virtual_Hold_Matching)

                            {
                                if (currentItem.CurrentMatchThreeType.ToString().Contains("Chip") 
                                    && (currentItem.CurrentMatchThreeType ==
                                        currentCell.CellModel.ItemOnCell.CurrentMatchThreeType))
                                {
                                    matches.Add(currentItem.ItemCell);
                                    continue;
                                }
                            }
                        }

                        break;
                    }
                }
            }

            // As in the horizontal search, a run under three becomes an empty list.
            if (matches.Count < 3)
            {
                matches.Clear();
            }

            return matches;
        }

        /// <summary>
        /// Replaces the grid reference. Every later scan, fall check and neighbor check reads the
        /// new array.
        /// </summary>
        public void GetCellsArray(MatchThreeCell[,] cellsArray)
        {
            m_cellArray = cellsArray;
        }

        /// <summary>
        /// Scans the column of currentCell from the bottom row up to row 0. At the first Full or
        /// Ore cell whose item can move diagonally and has a destination, it raises the swap event,
        /// sends a move model to the callback and returns true. Cell_None cells on the way are
        /// recorded in HoldCheckList. A factory cell raises the factory action and ends the scan.
        /// Returns false when nothing moved.
        /// </summary>
        public bool AnalyzAllCellsInColumn(MatchThreeCell currentCell)
        {
            bool haveFall = false;
            for (int r = m_currentLevelModel.rowsCount - 1; r >= 0; r--)
            {
                if (m_cellArray[r, currentCell.Column].CellModel.CellType == TypeOfCell.Cell_Full || 
                    m_cellArray[r, currentCell.Column].CellModel.CellType == TypeOfCell.Cell_Ore)
                {
                    // Full and Ore cells must hold an item here, because its hold type is read
                    // without a null check.
                    if (m_cellArray[r, currentCell.Column].CellModel.ItemOnCell.ItemHoldType ==
                        ItemHoldType.Item_Can_Move_Diagonal)
                    {
                        // The destination is either the lowest empty cell straight below or a free
                        // diagonal cell, and null means this item stays.
                        MatchThreeCell waysForFall = SuperNewCheckBottomCell(m_cellArray[r, currentCell.Column]);

                        if (waysForFall != null)
                        {
                            // A destination whose item type is M3_None is skipped. The scan then
                            // moves to the next row up instead of stopping.
                            if (waysForFall.CellModel.ItemOnCell.CurrentMatchThreeType ==
                                MatchThreeElementType.M3_None)
                            {
                                continue;
                            }

                            m_moveModel = new MatchThreeMoveModel();
                            m_moveModel.ItemToMove = m_cellArray[r, currentCell.Column].CellModel.ItemOnCell;
                            // Items start falling at a fixed speed of 2.
                            m_moveModel.StartSpeed = 2f;
                            m_moveModel.EndPosition = waysForFall.transform.position;
                            m_moveModel.EndCell = waysForFall;
                            m_moveModel.StartCell = m_cellArray[r, currentCell.Column];
                            // The swap event fires before the callback receives the model, so
                            // handlers see the swap first.
                            Singleton<ApplicationContainer>.Instance.EventHolder.OnSwapTwoCells(m_cellArray[r, currentCell.Column], waysForFall);
                            haveFall = true;
                            m_ItemMove(m_moveModel);
                            // The scan stops after the first move, so each call moves at most one
                            // item in the column.
                            break;
                        }
                    }
                }
                else if (m_cellArray[r, currentCell.Column].CellModel.CellType == TypeOfCell.Cell_None)
                {
                    HoldCheckList[currentCell.Column].Add(m_cellArray[r, currentCell.Column]);
                }
                else if (m_cellArray[r, currentCell.Column].CellModel.CellType == TypeOfCell.Cell_Factory)
                {
                    Singleton<ApplicationContainer>.Instance.EventHolder.OnFactoryAction
                        (m_cellArray[r, currentCell.Column], NeedNewAnchor);
                    // Cells above the factory are not scanned in this call.
                    break;
                }

            }

            return haveFall;
        }

        /// <summary>
        /// If the cell directly below is empty, it walks down through consecutive empty cells and
        /// returns the lowest one. For example, with an item at row 2, rows 3 and 4 empty and row 5
        /// full, it returns row 4. If the cell below is Full, None, Virtual_Hold,
        /// Virtual_Hold_Matching or Ore, it tries a diagonal instead. Any other type below, or a
        /// cell on the last row, gives null.
        /// </summary>
        private MatchThreeCell SuperNewCheckBottomCell(MatchThreeCell currentCell)
        {
            MatchThreeCell waysForMove = null;

            if (currentCell.Row != m_currentLevelModel.rowsCount - 1)
            {
                if (m_cellArray[currentCell.Row + 1, currentCell.Column].CellModel.CellType == TypeOfCell.Cell_Emty)
                {
                    waysForMove = m_cellArray[currentCell.Row + 1, currentCell.Column];
                    for (int r = currentCell.Row + 1; r <= m_currentLevelModel.rowsCount - 1; r++)
                    {
                        if (m_cellArray[r, currentCell.Column].CellModel.CellType == TypeOfCell.Cell_Emty)
                        {
                            waysForMove = m_cellArray[r, currentCell.Column];
                        }
                        else
                        {
                            break;
                        }
                    }
                    return waysForMove;
                }
                else if (m_cellArray[currentCell.Row + 1, currentCell.Column].CellModel.CellType == TypeOfCell.Cell_Full||
                    m_cellArray[currentCell.Row + 1, currentCell.Column].CellModel.CellType == TypeOfCell.Cell_None ||
                    m_cellArray[currentCell.Row + 1, currentCell.Column].CellModel.CellType == TypeOfCell.Cell_Virtual_Hold_Matching ||
                    m_cellArray[currentCell.Row + 1, currentCell.Column].CellModel.CellType == TypeOfCell.Cell_Virtual_Hold ||
                    m_cellArray[currentCell.Row + 1, currentCell.Column].CellModel.CellType == TypeOfCell.Cell_Ore)
                {
                    waysForMove = DiagonalBottomMoveCheck(currentCell);
                    return waysForMove;
                }
            }

            return null;
        }

        /// <summary>
        /// Handler for the check-bottom event. It returns the same destination that column analysis
        /// uses.
        /// </summary>
        private MatchThreeCell CheckBottomCell(MatchThreeCell FullCell)
        {
            return SuperNewCheckBottomCell(FullCell);
        }

        /// <summary>
        /// Inner columns try down-left before down-right, so down-left wins when both are free.
        /// Column 0 only checks down-right, and the last column only checks down-left. Returns null
        /// on the last row or when no diagonal cell qualifies.
        /// </summary>
        private MatchThreeCell DiagonalBottomMoveCheck(MatchThreeCell currentCell)
        {
            if (currentCell.Row != m_currentLevelModel.rowsCount - 1)
            {
                if (currentCell.Column != 0 && currentCell.Column != m_currentLevelModel.columnsCount - 1)
                {
                    if (CheckCellToFall(m_cellArray[currentCell.Row + 1, currentCell.Column - 1]))
                        return m_cellArray[currentCell.Row + 1, currentCell.Column - 1];
                    if (CheckCellToFall(m_cellArray[currentCell.Row + 1, currentCell.Column + 1]))
                        return m_cellArray[currentCell.Row + 1, currentCell.Column + 1];

                }
                else if (currentCell.Column == 0)
                {
                    if (CheckCellToFall(m_cellArray[currentCell.Row + 1, currentCell.Column + 1]))
                        return m_cellArray[currentCell.Row + 1, currentCell.Column + 1];
                }
                else if(currentCell.Column == m_currentLevelModel.columnsCount - 1)
                {
                    if (CheckCellToFall(m_cellArray[currentCell.Row + 1, currentCell.Column - 1]))
                        return m_cellArray[currentCell.Row + 1, currentCell.Column - 1];
                }
            }

            return null;
        }

        /// <summary>
        /// A diagonal target must be empty and not connected to a factory. The loop then scans its
        /// column upward from the target's own row. An Absent or Virtual_Hold(_Matching) cell found
        /// first means nothing can come straight down, so the result is true. A Full or In_Action
        /// cell found first gives false. Other types are passed over, and reaching row 0 gives
        /// true.
        /// </summary>
        private bool CheckCellToFall(MatchThreeCell cell)
        {
            if (cell.CellModel.CellType == TypeOfCell.Cell_Emty && !cell.IsFactoryConnect())
            {
                for (int r = cell.Row; r >= 0; r--)
                {
                    switch (m_cellArray[r, cell.Column].CellModel.CellType)
                    {
                        case TypeOfCell.Cell_Absent:
                        case TypeOfCell.Cell_Virtual_Hold:
                        case TypeOfCell.Cell_Virtual_Hold_Matching:
                            return true;
                        case TypeOfCell.Cell_In_Action:
                        case TypeOfCell.Cell_Full:
                            return false;
                    }
                }
                return true;
            }

            return false;
        }


        /// <summary>
        /// Looks at the neighbor at row - direction.y and column + direction.x, so Vector2.up means
        /// row - 1 and Vector2.right means column + 1. For example, (2,3) with Vector2.right checks
        /// (2,4). Bounds come from the analyzer's own level model, while levelModel is needed only
        /// when fromMarkup is true. It returns true when the neighbor holds typeOfCell, and any two
        /// Rock_Ore types count as equal.
        /// </summary>
        public bool CheckNeighbourForCell(int row, int column, MatchThreeElementType typeOfCell, Vector2 direction, MatchThreeCell[,] cellArray, bool fromMarkup = false, LevelModel levelModel = null)
        {
            MatchThreeElementType elementType = MatchThreeElementType.M3_None;
            int currentRow = row - (int)direction.y;
            int currentCol = column + (int)direction.x;
            if (currentRow < 0 || currentCol < 0 || currentRow >= m_currentLevelModel.rowsCount ||
                currentCol >= m_currentLevelModel.columnsCount)
                return false;
            // Markup mode reads the level's stored layout instead of the live cells.
            if (fromMarkup)
            {
                int type = -1;
                if (typeOfCell == MatchThreeElementType.M3_Cell)
                {
                    // The cell markup integer is turned into the enum through its name. Enum.Parse
                    // throws when the number has no enum name.
                    type = levelModel.ModelForMatchTree.CellsMarkup[currentRow, currentCol];
                    string temp = Enum.GetName(typeof(MatchThreeElementType), type);
                    elementType = (MatchThreeElementType)Enum.Parse(typeof(MatchThreeElementType), temp);
                }
                else
                {
                    // The tile markup holds ':'-separated integers. Each one is trimmed of
                    // whitespace and parsed, so an entry that is not an integer makes int.Parse
                    // throw.
                    string[] tempArr = levelModel.ModelForMatchTree.TilesOnCellMarkup[currentRow, currentCol].Split(':');
                    foreach (var s in tempArr)
                    {
                        char[] charToTrim = { '\n', '\r', '\t', ' ' };
                        string trimmed = s.Trim(charToTrim);
                        int type1 = int.Parse(trimmed);
                        string temp = Enum.GetName(typeof(MatchThreeElementType), type1);
                        elementType = (MatchThreeElementType)Enum.Parse(typeof(MatchThreeElementType), temp);
                        if (elementType == typeOfCell ||
                            (elementType.ToString().Contains("Rock_Ore") && typeOfCell.ToString().Contains("Rock_Ore")))
                        {
                            return true;
                        }
                    }

                    return false;
                }
            }
            else
            {
                // Live mode only checks the neighbor's TilesOnCell, not its item or cell type.
                MatchThreeCell checkedCell = cellArray[currentRow, currentCol];
                foreach (var tile in checkedCell.CellModel.TilesOnCell)
                {
                    elementType = tile.CurrentMatchThreeType;
                    if (elementType == typeOfCell ||
                       (elementType.ToString().Contains("Rock_Ore") && typeOfCell.ToString().Contains("Rock_Ore")))
                    {
                        return true;
                    }
                }
                return false;
            }
            // Reached only for markup with M3_Cell. Any cell type except M3_None and M3_Factory
            // counts as present.
            if (typeOfCell == MatchThreeElementType.M3_Cell && elementType != MatchThreeElementType.M3_None &&
                elementType != MatchThreeElementType.M3_Factory)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// tilesArray has the grid's shape and holds non-null entries where a tile already lies.
        /// For each such cell, its left, right, lower and upper grid neighbors are added with their
        /// direction when the neighbor exists, has no tile entry yet, is Full or Empty, and passes
        /// the priority check. A neighbor next to two tile cells is added once per tile cell.
        /// </summary>
        public List<KeyValuePair<MatchThreeCell, Vector2>> CheckPlaceForNewTiles(MatchThreeCell[,] tilesArray, int priority)
        {
            List<KeyValuePair<MatchThreeCell, Vector2>> way = new List<KeyValuePair<MatchThreeCell, Vector2>>();
            foreach (var cell in tilesArray)
            {
                if (cell != null)
                {
                    if (cell.Column != 0)
                    {
                        if (m_cellArray[cell.Row, cell.Column - 1] != null && tilesArray[cell.Row, cell.Column - 1] == null)
                        {
                            if (m_cellArray[cell.Row, cell.Column - 1].CellModel.CellType == TypeOfCell.Cell_Full || m_cellArray[cell.Row, cell.Column - 1].CellModel.CellType == TypeOfCell.Cell_Emty)
                            {
                                if (CheckTileLevelOnCell(m_cellArray[cell.Row, cell.Column - 1], priority))
                                {
                                    way.Add(new KeyValuePair<MatchThreeCell, Vector2>(m_cellArray[cell.Row, cell.Column - 1], Vector2.left));
                                }
                            }
                        }
                    }
                    if (cell.Column != m_currentLevelModel.columnsCount - 1)
                    {
                        if (m_cellArray[cell.Row, cell.Column + 1] != null && tilesArray[cell.Row, cell.Column + 1] == null)
                        {
                            if (m_cellArray[cell.Row, cell.Column + 1].CellModel.CellType == TypeOfCell.Cell_Full || m_cellArray[cell.Row, cell.Column + 1].CellModel.CellType == TypeOfCell.Cell_Emty)
                            {
                                if (CheckTileLevelOnCell(m_cellArray[cell.Row, cell.Column + 1], priority))
                                {
                                    way.Add(new KeyValuePair<MatchThreeCell, Vector2>(m_cellArray[cell.Row, cell.Column + 1], Vector2.right));
                                }
                            }
                        }
                    }
                    if (cell.Row != m_currentLevelModel.rowsCount - 1)
                    {
                        if (m_cellArray[cell.Row + 1, cell.Column] != null && tilesArray[cell.Row + 1, cell.Column] == null)
                        {
                            if (m_cellArray[cell.Row + 1, cell.Column].CellModel.CellType == TypeOfCell.Cell_Full || m_cellArray[cell.Row + 1, cell.Column].CellModel.CellType == TypeOfCell.Cell_Emty)
                            {
                                if (CheckTileLevelOnCell(m_cellArray[cell.Row + 1, cell.Column], priority))
                                {
                                    // Row + 1 is one step down on screen, matching Vector2.down in
                                    // CheckNeighbourForCell.
                                    way.Add(new KeyValuePair<MatchThreeCell, Vector2>(m_cellArray[cell.Row + 1, cell.Column], Vector2.down));
                                }
                            }
                        }
                    }
                    // Requires Row > 0, so only tiles on row 0 never spread up.
                    if (cell.Row > 0)
                    {
                        if (m_cellArray[cell.Row - 1, cell.Column] != null && tilesArray[cell.Row - 1, cell.Column] == null)
                        {
                            if (m_cellArray[cell.Row - 1, cell.Column].CellModel.CellType == TypeOfCell.Cell_Full || m_cellArray[cell.Row - 1, cell.Column].CellModel.CellType == TypeOfCell.Cell_Emty)
                            {
                                if (CheckTileLevelOnCell(m_cellArray[cell.Row - 1, cell.Column], priority))
                                {
                                    way.Add(new KeyValuePair<MatchThreeCell, Vector2>(m_cellArray[cell.Row - 1, cell.Column], Vector2.up));
                                }
                            }
                        }
                    }
                }
            }
            return way;
        }

        /// <summary>
        /// Handler for the change-anchor event. It sets the flag that later factory actions
        /// receive.
        /// </summary>
        private void ChangeNeedAnchorState(bool needAnchor)
        {
            NeedNewAnchor = needAnchor;
        }

        /// <summary>
        /// A cell with no tiles always accepts. Otherwise the highest tile priority must be
        /// strictly below the given priority. For example, tiles with priorities 1 and 3 reject
        /// priority 3 and accept priority 4.
        /// </summary>
        public bool CheckTileLevelOnCell(MatchThreeCell cell, int priority)
        {
            if (cell.CellModel.TilesOnCell.Count > 0)
            {
                var tempList = cell.CellModel.TilesOnCell.OrderBy(t => t.Priority);
                if (tempList.Last().Priority < priority)
                {
                    return true;
                }
                return false;
            }
            return true;
        }
    }


}
