/*
 * Resolves what happens to field objects when they are matched in the match-three level: clearing
 * items, wearing down layered tiles, tracking task counters and score, and running the rainbow's
 * field-wide clear. RainbowAction finds each matching chip or freak item and fires a comet at it.
 * Each comet's animation event calls ItemMatch, and the collected cells are then collapsed through
 * TotalCollapse. ChangeTileOnMatch strips the top tile of a cell, and its chain and ice cases free
 * the item so that a later ItemMatch can clear it. Score and the two task counters are shared
 * fields that several of these methods change, and each change is broadcast through the
 * application's event holder.
 */
using Assets.Scripts.Core.Level.MatchThree.MatchThreeTiles;
using Assets.Scripts.System.Application;
using Assets.Scripts.System.Tools;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
namespace Assets.Scripts.Core.Level.MatchThree
{
    public partial class LevelMatchThree : LevelBase
    {
        /// <summary>
        /// Clears one matched item from its cell and keeps factory requests balanced. Paths that do
        /// not clear the item call DecreaseFactoryRequest. A cleared chip, anchor or freak calls
        /// IncreaseFactoryrequest. The default case clears the item without either call.
        /// </summary>
        private void ItemMatch(MatchThreeItem item, bool bombCollapse = false, MatchThreeCell bCell = null)
        {
            // A bomb collapse never clears an item on a cell that holds a bomb; it only reduces
            // the factory request.
            if (bombCollapse && item.ItemCell.CellModel.BombOnCell != null)
            {
                DecreaseFactoryRequest();
                return;
            }
            // Items in a cell busy with an action, and rainbows, are dropped from
            // m_listOfMatchingItems. Execution continues, but the inner block below skips them.
            if (item.ItemCell.CellModel.CellType == TypeOfCell.Cell_In_Action || item.CurrentMatchThreeType == MatchThreeElementType.M3_Rainbow)
            {
                DecreaseFactoryRequest();
                m_listOfMatchingItems.Remove(item);
            }

            // Frozen items, with IceLevel above zero, are not cleared here, and the else branch
            // only reduces the factory request. ChangeTileOnMatch sets IceLevel to 0 when the last
            // ice layer breaks.
            if (item.IceLevel == 0)
            {
                if (item.ItemCell.CellModel.CellType != TypeOfCell.Cell_In_Action && item.CurrentMatchThreeType != MatchThreeElementType.M3_Rainbow)
                {
                    // Anchors survive bomb collapses. Any item whose hold type is not
                    // Item_Can_Move_Diagonal is left untouched; ChangeTileOnMatch sets that hold
                    // type when a last chain breaks.
                    if (bombCollapse && item.CurrentMatchThreeType == MatchThreeElementType.M3_Anchor)
                        return;
                    if (item.ItemHoldType != ItemHoldType.Item_Can_Move_Diagonal)
                        return;

                    // The cell is marked empty, and the sprite is hidden by setting its alpha to 0
                    // rather than destroying the object.
                    item.ItemCell.CellModel.CellType = TypeOfCell.Cell_Emty;
                    item.m_spriteRenderer.color = new Color(item.m_spriteRenderer.color.r, item.m_spriteRenderer.color.g, item.m_spriteRenderer.color.b, 0);
                    switch (item.CurrentMatchThreeType)
                    {
                        // Each chip colour spawns its own destroy cloud, parented to the cell and
                        // placed at the cell position plus m_itemPosCorrection.
                        case MatchThreeElementType.M3_Chip_White:
                            var destroyCloud1 = ObjectCreator<SpriteRenderer>.Create(ApplicationContainer.Instance.GlobalConst.ChipDestroyWhitPath, item.ItemCell.transform);
                            destroyCloud1.transform.position = item.ItemCell.transform.position + m_itemPosCorrection;
                            IncreaseFactoryrequest();
                            break;

                        case MatchThreeElementType.M3_Chip_Blue:
                            var destroyCloud2 = ObjectCreator<SpriteRenderer>.Create(ApplicationContainer.Instance.GlobalConst.ChipDestroyBluePath, item.ItemCell.transform);
                            destroyCloud2.transform.position = item.ItemCell.transform.position + m_itemPosCorrection;
                            IncreaseFactoryrequest();
                            break;

                        case MatchThreeElementType.M3_Chip_Red:
                            var destroyCloud3 = ObjectCreator<SpriteRenderer>.Create(ApplicationContainer.Instance.GlobalConst.ChipDestroyRedPath, item.ItemCell.transform);
                            destroyCloud3.transform.position = item.ItemCell.transform.position + m_itemPosCorrection;
                            IncreaseFactoryrequest();
                            break;

                        case MatchThreeElementType.M3_Chip_Green:
                            var destroyCloud4 = ObjectCreator<SpriteRenderer>.Create(ApplicationContainer.Instance.GlobalConst.ChipDestroyGreenPath, item.ItemCell.transform);
                            destroyCloud4.transform.position = item.ItemCell.transform.position + m_itemPosCorrection;
                            IncreaseFactoryrequest();
                            break;

                        case MatchThreeElementType.M3_Chip_Purple:
                            var destroyCloud5 = ObjectCreator<SpriteRenderer>.Create(ApplicationContainer.Instance.GlobalConst.ChipDestroyPurplePath, item.ItemCell.transform);
                            destroyCloud5.transform.position = item.ItemCell.transform.position + m_itemPosCorrection;
                            IncreaseFactoryrequest();
                            break;

                        case MatchThreeElementType.M3_Chip_Yellow:
                            var destroyCloud6 = ObjectCreator<SpriteRenderer>.Create(ApplicationContainer.Instance.GlobalConst.ChipDestroyyellowPath, item.ItemCell.transform);
                            destroyCloud6.transform.position = item.ItemCell.transform.position + m_itemPosCorrection;
                            IncreaseFactoryrequest();
                            break;

                        case MatchThreeElementType.M3_Anchor:
                            // NeedNewAnchor is set only while m_taskOneCounter exceeds
                            // m_levelModel.AnchorsOnField, e.g. 3 against 2; at 2 against 2 no new
                            // anchor is asked for. The counter is checked before this item is
                            // counted below.
                            if (m_taskOneCounter > m_levelModel.AnchorsOnField)
                                m_matchThreeAnalyzer.NeedNewAnchor = true;
                            IncreaseFactoryrequest();
                            break;

                        case MatchThreeElementType.M3_Freak:
                            var destroyAnim1 = ObjectCreator<GameObject>.CreateGameObject(ApplicationContainer.Instance.GlobalConst.FreekDestroyAnimPath, item.ItemCell.transform);
                            destroyAnim1.transform.position = item.ItemCell.transform.position + m_itemPosCorrection;
                            IncreaseFactoryrequest();
                            break;

                        // Other types are emptied with no effect and no factory request.
                        default:
                            break;
                    }
                    // Score is added for every item that reaches this point, including those that
                    // fall into the default case.
                    CalculateScore(ApplicationContainer.Instance.GlobalConst.MATCHTHREE_SCORE_MATCH);
                    // Task one is checked first. Because of else-if, one item counts toward at
                    // most one task, and a counter already at zero is not decremented. The index
                    // sent with the event (1 or 2) says which task was hit.
                    if (item.CurrentMatchThreeType == m_taskOneType && m_taskOneCounter > 0)
                    {
                        Assets.Scripts.DataTools.ItemData taskItem = new DataTools.ItemData();
                        taskItem.Texture = GetSprite(m_taskOneType);
                        taskItem.Position = item.ItemCell.transform.position;
                        m_taskOneCounter--;
                        ApplicationContainer.Instance.EventHolder.OnM3CollectTaskItem(taskItem, 1, Vector3.zero);
                    }
                    else if (item.CurrentMatchThreeType == m_taskTwoType && m_taskTwoCounter > 0)
                    {
                        Assets.Scripts.DataTools.ItemData taskItem = new DataTools.ItemData();
                        taskItem.Texture = GetSprite(m_taskTwoType);
                        taskItem.Position = item.ItemCell.transform.position;
                        m_taskTwoCounter--;
                        ApplicationContainer.Instance.EventHolder.OnM3CollectTaskItem(taskItem, 2, Vector3.zero);
                    }
                    // The type is reset last so that the switch and the task checks above see the
                    // item's original type.
                    item.CurrentMatchThreeType = MatchThreeElementType.M3_Emty_Item;
                }
            }
            else
            {
                DecreaseFactoryRequest();
            }
        }

        /// <summary>
        /// Returns true when ACell carries a cloud tile. BCell is checked only when it is given,
        /// ACell holds a rainbow or a bomb, and ACell has no cloud itself. For example, a plain
        /// chip cell without clouds returns false even if BCell has clouds.
        /// </summary>
        private bool CheckCellForClouds(MatchThreeCell ACell, MatchThreeCell BCell = null)
        {
            bool result = false;
            IEnumerable<MatchThreeTile> cloud = ACell.CellModel.TilesOnCell.Where<MatchThreeTile>(x => x.CurrentMatchThreeType == MatchThreeElementType.M3_Clouds);
            if (cloud.Count<MatchThreeTile>() > 0)
                result = true;

            if (BCell != null)
            {
                if (ACell.CellModel.RainbowOnCell != null || ACell.CellModel.BombOnCell != null)
                {
                    if (!result)
                    {
                        IEnumerable<MatchThreeTile> cloud2 = BCell.CellModel.TilesOnCell.Where<MatchThreeTile>(x => x.CurrentMatchThreeType == MatchThreeElementType.M3_Clouds);
                        if (cloud2.Count<MatchThreeTile>() > 0)
                            result = true;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Adds the same amount to the running score and to m_scoreLevelComplete, then broadcasts
        /// the new total rather than the increment.
        /// </summary>
        private void CalculateScore(float scoreCount)
        {
            m_score += scoreCount;
            m_scoreLevelComplete += scoreCount;
            ApplicationContainer.Instance.EventHolder.OnAddScore(m_score);
        }

        /// <summary>
        /// The value is sent as text via float.ToString, so it follows the current culture's number
        /// formatting.
        /// </summary>
        private void ChangeMovesText(float movesChanger)
        {
            ApplicationContainer.Instance.EventHolder.OnChangeMovesInIngamePanel(movesChanger.ToString());
        }

        /// <summary>
        /// Builds a field-sized grid in which a cell is set only if one of its tiles has tileType;
        /// all other entries stay null. A new array is allocated on each call and also stored in
        /// m_tilesArray, so an array returned earlier is not updated.
        /// </summary>
        private MatchThreeCell[,] GetTilesArray(MatchThreeElementType tileType)
        {
            m_tilesArray = new MatchThreeCell[ApplicationContainer.Instance.GlobalConst.MATCHTHREE_ROWS_COUNT,
                    ApplicationContainer.Instance.GlobalConst.MATCHTHREE_COLUMNS_COUNT];
            for (int row = 0; row < ApplicationContainer.Instance.GlobalConst.MATCHTHREE_ROWS_COUNT; row++)
            {
                for (int column = 0; column < ApplicationContainer.Instance.GlobalConst.MATCHTHREE_COLUMNS_COUNT; column++)
                {
                    if (m_fieldCellsArray[row, column].CellModel.TilesOnCell.Count > 0)
                    {
                        foreach (var tile in m_fieldCellsArray[row, column].CellModel.TilesOnCell)
                        {
                            // One matching tile is enough, so break stops scanning the rest of
                            // that cell's tiles.
                            if (tile.CurrentMatchThreeType == tileType)
                            {
                                m_tilesArray[row, column] = m_fieldCellsArray[row, column];
                                break;
                            }
                        }
                    }
                }
            }
            return m_tilesArray;
        }

        /// <summary>
        /// Handles the top tile of a matched cell, meaning the one with the highest Priority. Only
        /// tiles with Priority above 0 can be picked, and on a tie the first in the list wins
        /// because the comparison is strict. Two-layer tiles drop to their one-layer form by
        /// swapping type and sprite, while one-layer tiles are removed and destroyed. Returns true
        /// only in the chain and ice cases.
        /// </summary>
        private bool ChangeTileOnMatch(MatchThreeCell cell)
        {
            var listOfTilesOnCell = cell.CellModel.TilesOnCell;
            int tempPriority = 0;
            MatchThreeTile tempTile = null;
            bool result = false;

            if (listOfTilesOnCell != null && listOfTilesOnCell.Count > 0)
            {
                foreach (var item in listOfTilesOnCell)
                {
                    if (item.Priority > tempPriority)
                    {
                        tempPriority = item.Priority;
                        tempTile = item;
                    }
                }

                if (tempTile != null)
                {
                    switch (tempTile.CurrentMatchThreeType)
                    {
                        // Breaking the last chain frees the item. It gets the hold type that
                        // ItemMatch requires, the cell counts as full again, and the column's
                        // factory connection is updated.
                        case MatchThreeElementType.M3_Chain_1:
                            cell.CellModel.ItemOnCell.IsDestroyByBomb = true;
                            if (cell.CellModel.ItemOnCell.CurrentMatchThreeType == MatchThreeElementType.M3_Freak)
                            {
                                cell.CellModel.ItemOnCell.IsDestroyByNeighbour = true;
                            }
                            // The tile is removed from TilesOnCell before it is destroyed, so the
                            // cell model no longer refers to it.
                            cell.CellModel.TilesOnCell.Remove(tempTile);
                            cell.CellModel.ItemOnCell.ItemHoldType = ItemHoldType.Item_Can_Move_Diagonal;
                            cell.CellModel.CellType = TypeOfCell.Cell_Full;
                            tempTile.Destroy();
                            CreateDestroyAnimation(ApplicationContainer.Instance.GlobalConst.ChainDestroyPath, cell);
                            ChangeFactoryConnectOnColumn(cell.Column);
                            m_blockedTileDestroyed = true;
                            result = true;
                            AnchorCollector(cell);
                            break;

                        case MatchThreeElementType.M3_Chain_2:
                            tempTile.CurrentMatchThreeType = MatchThreeElementType.M3_Chain_1;
                            tempTile.m_spriteRenderer.sprite = GetSprite(MatchThreeElementType.M3_Chain_1);
                            CreateDestroyAnimation(ApplicationContainer.Instance.GlobalConst.ChainDestroyPath, cell);
                            m_blockedTileDestroyed = true;
                            result = true;
                            break;

                        // Grass counts toward whichever task targets M3_Grass_1, task one first,
                        // and only while that counter is above 0.
                        case MatchThreeElementType.M3_Grass_1:
                            if (m_taskOneType == MatchThreeElementType.M3_Grass_1 && m_taskOneCounter > 0)
                            {
                                m_taskOneCounter--;
                                ApplicationContainer.Instance.EventHolder.OnChangeTaskCounterOnM3(1, m_taskOneCounter);
                            }
                            else if (m_taskTwoType == MatchThreeElementType.M3_Grass_1 && m_taskTwoCounter > 0)
                            {
                                m_taskTwoCounter--;
                                ApplicationContainer.Instance.EventHolder.OnChangeTaskCounterOnM3(2, m_taskTwoCounter);
                            }
                            cell.CellModel.TilesOnCell.Remove(tempTile);
                            // CheckGnomes runs after the grass tile has been removed from the
                            // cell.
                            CheckGnomes(cell);
                            tempTile.Destroy();
                            var destroyAnim1 = ObjectCreator<GameObject>.CreateGameObject(ApplicationContainer.Instance.GlobalConst.GrassDestroyAnnimPath, cell.transform);
                            destroyAnim1.transform.position = cell.transform.position + m_itemPosCorrection;
                            break;

                        case MatchThreeElementType.M3_Grass_2:
                            tempTile.CurrentMatchThreeType = MatchThreeElementType.M3_Grass_1;
                            tempTile.m_spriteRenderer.sprite = GetSprite(MatchThreeElementType.M3_Grass_1);
                            var destroyAnim2 = ObjectCreator<GameObject>.CreateGameObject(ApplicationContainer.Instance.GlobalConst.GrassDestroyAnnimPath, cell.transform);
                            destroyAnim2.transform.position = cell.transform.position + m_itemPosCorrection;
                            break;

                        // On the last ice layer, IceOnCell is cleared along with the tile. The
                        // item's IceLevel is reset to 0 so that ItemMatch can clear the item
                        // afterwards.
                        case MatchThreeElementType.M3_Ice_1:
                            if (m_taskOneType == MatchThreeElementType.M3_Ice_1 && m_taskOneCounter > 0)
                            {
                                m_taskOneCounter--;
                                ApplicationContainer.Instance.EventHolder.OnChangeTaskCounterOnM3(1, m_taskOneCounter);
                            }
                            else if (m_taskTwoType == MatchThreeElementType.M3_Ice_1 && m_taskTwoCounter > 0)
                            {
                                m_taskTwoCounter--;
                                ApplicationContainer.Instance.EventHolder.OnChangeTaskCounterOnM3(2, m_taskTwoCounter);
                            }
                            cell.CellModel.ItemOnCell.IsDestroyByBomb = true;
                            cell.CellModel.TilesOnCell.Remove(tempTile);
                            cell.CellModel.IceOnCell = null;
                            tempTile.Destroy();
                            cell.CellModel.ItemOnCell.IceLevel = 0;
                            m_blockedTileDestroyed = true;
                            CreateDestroyAnimation(ApplicationContainer.Instance.GlobalConst.IceDestroyPath, cell);
                            result = true;
                            AnchorCollector(cell);
                            break;

                        // Ice_2 becomes Ice_1, and the item's IceLevel is set to 1 to match.
                        case MatchThreeElementType.M3_Ice_2:
                            tempTile.CurrentMatchThreeType = MatchThreeElementType.M3_Ice_1;
                            tempTile.m_spriteRenderer.sprite = GetSprite(MatchThreeElementType.M3_Ice_1);
                            cell.CellModel.ItemOnCell.IceLevel = 1;
                            CreateDestroyAnimation(ApplicationContainer.Instance.GlobalConst.IceDestroyPath, cell);
                            result = true;
                            break;

                        // Slime updates the task counters the same way grass does and sets
                        // m_destroyedSlime. It then calls ReloadTileOnNeighbours with this cell,
                        // M3_Slim and true.
                        case MatchThreeElementType.M3_Slim:
                            if (m_taskOneType == MatchThreeElementType.M3_Slim && m_taskOneCounter > 0)
                            {
                                m_taskOneCounter--;
                                ApplicationContainer.Instance.EventHolder.OnChangeTaskCounterOnM3(1, m_taskOneCounter);
                            }
                            else if (m_taskTwoType == MatchThreeElementType.M3_Slim && m_taskTwoCounter > 0)
                            {
                                m_taskTwoCounter--;
                                ApplicationContainer.Instance.EventHolder.OnChangeTaskCounterOnM3(2, m_taskTwoCounter);
                            }
                            m_destroyedSlime = true;
                            cell.CellModel.TilesOnCell.Remove(tempTile);
                            tempTile.Destroy();
                            CreateDestroyAnimation(ApplicationContainer.Instance.GlobalConst.SlimeDestroyAnimPath, cell);
                            ReloadTileOnNeighbours(cell, MatchThreeElementType.M3_Slim, true);
                            break;

                        default:
                            break;
                    }
                    // Tile score is added once for the chosen tile in every case, including grass,
                    // slime and types without a case, even though those return false.
                    CalculateScore(ApplicationContainer.Instance.GlobalConst.MATCHTHREE_SCORE_TILE_MATCH);
                }
            }
            return result;
        }

        /// <summary>
        /// Updates gnome groups when grass on currentCell is cleared. The GnomesMarkup entry for
        /// the cell gives a key, cut at the first '/' if one is present. The key is removed from
        /// every list in m_gnomesList that contains it. When a list shrinks to exactly two entries,
        /// those are parsed as a row and column, e.g. {key, "3", "5"} loses its key and the gnome
        /// tile at [3,5] is destroyed.
        /// </summary>
        private void CheckGnomes(MatchThreeCell currentCell)
        {
            string gnomeCell = m_levelModel.ModelForMatchTree.GnomesMarkup[currentCell.Row, currentCell.Column];
            if (gnomeCell != null)
            {
                if (gnomeCell.Contains("/"))
                {
                    gnomeCell = gnomeCell.Split('/')[0];
                }

                List<List<string>> tempListForDelete = new List<List<string>>();
                foreach (var list in m_gnomesList)
                {
                    if (list.Contains(gnomeCell))
                    {
                        // List.Remove drops only the first occurrence of the key.
                        list.Remove(gnomeCell);
                        if (list.Count == 2)
                        {
                            foreach (var item in m_fieldCellsArray[int.Parse(list[0]), int.Parse(list[1])].CellModel.TilesOnCell)
                            {
                                if (item is TileGnomes)
                                {
                                    // myCounter tells DestroyGnome which task counter was reduced.
                                    // It stays 1 when neither task targets gnomes or both counters
                                    // are already at zero.
                                    int myCounter = 1;
                                    if (m_taskOneType == MatchThreeElementType.M3_Gnome && m_taskOneCounter > 0)
                                    {
                                        m_taskOneCounter--;
                                        myCounter = 1;
                                    }
                                    else if (m_taskTwoType == MatchThreeElementType.M3_Gnome && m_taskTwoCounter > 0)
                                    {
                                        myCounter = 2;
                                        m_taskTwoCounter--;
                                    }
                                    (item as TileGnomes).DestroyGnome(myCounter);
                                }
                            }
                            // Finished lists are collected here and removed after the loop,
                            // because removing from m_gnomesList while enumerating it would throw
                            // InvalidOperationException.
                            tempListForDelete.Add(list);
                        }
                    }
                }
                foreach (var tempList in tempListForDelete)
                {
                    m_gnomesList.Remove(tempList);
                    DataTools.ItemData gnome = new DataTools.ItemData();
                    gnome.Texture = GetSprite(m_taskOneType);
                }
            }
        }

        /// <summary>
        /// Switches hammer mode. Turning it on stops the potential-match check and sets both
        /// m_eraseActive and m_eraseMove. Turning it off restarts the check and clears both.
        /// Listeners receive the new state either way.
        /// </summary>
        private void EraseToggle()
        {
            if (!m_eraseActive)
            {
                StopCheckForPotentialMatches();
                m_eraseActive = true;
                m_eraseMove = true;
                ApplicationContainer.Instance.SetHammerCursor();
            }
            else
            {
                StartCheckForPotentialMatches();
                m_eraseActive = false;
                m_eraseMove = false;
                ApplicationContainer.Instance.SetDefaultCursor();
            }            
            ApplicationContainer.Instance.EventHolder.OnEraseChange(m_eraseActive);
        }

        /// <summary>
        /// Turns hammer mode off without restarting the potential-match check and without touching
        /// m_eraseMove, unlike the off branch of EraseToggle. It also calls OnShowHammerHighLight
        /// with Vector3.zero and true.
        /// </summary>
        private void EraseDeactivate()
        {
            ApplicationContainer.Instance.SetDefaultCursor();
            m_eraseActive = false;
            ApplicationContainer.Instance.EventHolder.OnEraseChange(m_eraseActive);
            ApplicationContainer.Instance.EventHolder.OnShowHammerHighLight(Vector3.zero, true);
        }

        /// <summary>
        /// Coroutine for a rainbow used together with actionItem. It spends a move unless the level
        /// is complete. It then targets every item of actionItem's type outside virtual-hold cells.
        /// </summary>
        private IEnumerator RainbowAction(MatchThreeItem rainbow, MatchThreeItem actionItem)
        {
            bool needAddClouds = false;

            if (!m_isLevelComplete)
                DecreaseMove(1);

            // m_AnalysisCoroutine stays stopped for the whole run and is restarted only at the end
            // of this coroutine.
            StopCoroutine(m_AnalysisCoroutine);

            List<MatchThreeCell> tempList = new List<MatchThreeCell>();
            var targetType = actionItem.CurrentMatchThreeType;
            var items = m_fieldCellsArray;

            var rows = items.GetLength(0);
            var columns = items.GetLength(1);
            for (var row = 0; row < rows; ++row)
            {
                for (var column = 0; column < columns; ++column)
                {
                    var cell = items[row, column];
                    if (cell.CellModel.ItemOnCell != null 
                        && cell.CellModel.CellType != TypeOfCell.Cell_Virtual_Hold 
                        && cell.CellModel.ItemOnCell.CurrentMatchThreeType == targetType)
                    {
                        // Only chip and freak types pass, because the type name must contain
                        // "Chip" or "Freak"; any other matching type is skipped.
                        if (!cell.CellModel.ItemOnCell.CurrentMatchThreeType.ToString().Contains("Chip"))
                            if (!cell.CellModel.ItemOnCell.CurrentMatchThreeType.ToString().Contains("Freak"))
                                continue;

                        tempList.Add(cell);
                        ApplicationContainer.Instance.AudioController.PlaySound("m3/rainbow_lasers");
                        // Each comet's animation event matches whatever item is on the cell at
                        // that moment. Because cell is declared inside the loop, each callback
                        // captures its own cell. Once needAddClouds becomes true, it is not
                        // checked again.
                        CreateCometAnimation(rainbow.ItemCell, cell).GetComponent<AnimationEventHolder>().OnTimeTrigger += () =>
                        {
                            if (!needAddClouds)
                            {
                                needAddClouds = CheckCellForClouds(cell, rainbow.ItemCell);
                            }
                            ItemMatch(cell.CellModel.ItemOnCell);
                        };
                        // A 0.05 s pause between comets staggers them, so with 4 targets the scan
                        // takes at least 0.2 s.
                        yield return new WaitForSeconds(0.05f);
                    }
                }
            }
            // When no target is found, nothing is collapsed and the rainbow's cell is left as it
            // is.
            if (tempList.Count > 0)
            {
                ApplicationContainer.Instance.AudioController.PlaySound("m3/rainbow_magic");
                var rainbowActionAnim = ObjectCreator<GameObject>.CreateGameObject(ApplicationContainer.Instance.GlobalConst.RainbowIdleStartPath, rainbow.transform);
                rainbowActionAnim.transform.localPosition = new Vector3(0, 0, -5);
                rainbowActionAnim.name = rainbow.name + "_" + rainbowActionAnim.name;
                // The rainbow's own cell joins the list so that TotalCollapse clears it together
                // with the targets.
                tempList.Add(rainbow.ItemCell);
                Destroy(rainbow.ItemCell.CellModel.RainbowOnCell);
                Destroy(rainbowActionAnim);
                // Waits 0.03 s per collected cell, e.g. 5 targets plus the rainbow cell gives 6 ×
                // 0.03 = 0.18 s.
                yield return new WaitForSeconds((tempList.Count) * 0.03f);
                rainbow.ItemCell.CellModel.CellType = TypeOfCell.Cell_Emty;
                rainbow.m_spriteRenderer.color = new Color(rainbow.m_spriteRenderer.color.r, rainbow.m_spriteRenderer.color.g, rainbow.m_spriteRenderer.color.b, 0);

                // Clouds are added at most once per m_bustBeOnCloud flag, which is cleared here.
                // They go on the cells that FilteringCellsForClouds picks from the list.
                if (needAddClouds && m_bustBeOnCloud)
                {
                    m_bustBeOnCloud = false;
                    AddTileToCells(MatchThreeElementType.M3_Clouds, FilteringCellsForClouds(tempList));
                }
                TotalCollapse(tempList, true, true);
            }
            // When actionItem's type name contains "Bomb", a bomb collapse is raised on its cell,
            // whether or not any targets were found.
            if (actionItem.CurrentMatchThreeType.ToString().Contains("Bomb"))
            {
                ApplicationContainer.Instance.EventHolder.OnBombCollaps(actionItem.ItemCell, null);
            }
            StartCoroutine(m_AnalysisCoroutine);
        }

        /// <summary>
        /// Spawns a comet sprite as a child of the rainbow cell, placed at local z -5. It is turned
        /// toward destinationCell by GetLineDirection plus 180 degrees. Its x scale is the distance
        /// divided by 5.5, e.g. a distance of 11 gives 2, while y stays 0.7. Callers read
        /// AnimationEventHolder from the returned GameObject.
        /// </summary>
        private GameObject CreateCometAnimation(MatchThreeCell rainbowCell, MatchThreeCell destinationCell)
        {
            var cometFly = ObjectCreator<SpriteRenderer>.Create(ApplicationContainer.Instance.GlobalConst.CometaFlyScalePath, rainbowCell.transform);
            cometFly.transform.localPosition = new Vector3(0, 0, -5);
            cometFly.transform.eulerAngles = new Vector3(0, 0, Utilities.GetLineDirection(rainbowCell.transform.position, destinationCell.transform.position) + 180);
            float scale = Vector2.Distance(rainbowCell.transform.position, destinationCell.transform.position) / 5.5f;
            cometFly.transform.localScale = new Vector3(scale, 0.7f, 1);
            cometFly.name = rainbowCell.name + "_" + cometFly.name;
            return cometFly.gameObject;
        }
    }
}
