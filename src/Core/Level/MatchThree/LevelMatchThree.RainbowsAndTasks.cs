/*
 * Drives the special effects and bookkeeping of a match-three level. These cover the
 * double-rainbow blast that clears the board, placing an earned rainbow on a random chip, hammer
 * erasing, hits on blocking tiles, task counters, move counting and level completion. Rainbow
 * progress builds in AddRainbowScore and raises m_rainbowWhenMoveEnd, which AddRainbowToField
 * spends by choosing a chip cell and starting AddRainbowFly. Tile damage runs from
 * NeighborTilesChecker into ChangeTilesOncell, which edits the cell model, task counters and
 * factory requests. Clearing actions pass a cell list to TotalCollapse from inside animation event
 * callbacks, so the board changes only when those events fire.
 */
#region

using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.System.Application;
using Assets.Scripts.System.Tools;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;
using System;

using Types = Assets.Scripts.System.Application.TypeOfCell;
using MItemType = Assets.Scripts.System.Application.MatchThreeElementType;
using ItemHoldType = Assets.Scripts.System.Application.ItemHoldType;
using Assets.Scripts.Core.Level.MatchThree.MatchThreeItems;
using Assets.Scripts.DataTools;
using Color = UnityEngine.Color;
using UnityEngine.UI;

#endregion

namespace Assets.Scripts.Core.Level.MatchThree
{
    public partial class LevelMatchThree : LevelBase
    {
        /// <summary>
        /// Coroutine for a two-rainbow combination. It costs one move, adds the fixed
        /// double-rainbow score and plays the effects, then after half a second spawns the blast
        /// whose OnTimeTrigger event does the real clearing. The board is untouched when the
        /// coroutine itself ends; it changes only when that event fires.
        /// </summary>
        private IEnumerator TwoRainbowsCollapseAction(MatchThreeItem rainbowA, MatchThreeItem rainbowB)
        {
            DecreaseMove(1);
            CalculateScore(Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_SCORE_TWO_RAINBOW_MATCH);
            Singleton<ApplicationContainer>.Instance.AudioController.PlaySound("m3/double_rainbow_boom");
            // Captured by the trigger lambda below and filled only when the event fires, not
            // during the coroutine.
            List<MatchThreeCell> tempList = new List<MatchThreeCell>();
            GameObject rainbowActionAnimA = ObjectCreator<GameObject>.CreateGameObject(Singleton<ApplicationContainer>.Instance.GlobalConst.RainbowIdleStartPath, rainbowA.transform);
            // z of -5 draws the idle effect in front of its rainbow in local space.
            rainbowActionAnimA.transform.localPosition = new Vector3(0, 0, -5);
            rainbowActionAnimA.name = rainbowA.name + "_" + rainbowActionAnimA.name;
            GameObject rainbowActionAnimB = ObjectCreator<GameObject>.CreateGameObject(Singleton<ApplicationContainer>.Instance.GlobalConst.RainbowIdleStartPath, rainbowB.transform);
            rainbowActionAnimB.transform.localPosition = new Vector3(0, 0, -5);
            rainbowActionAnimB.name = rainbowB.name + "_" + rainbowActionAnimB.name;
            GameObject rainbowEnergyAnim = ObjectCreator<GameObject>.CreateGameObject(Singleton<ApplicationContainer>.Instance.GlobalConst.TwoRainbowExploidPath, m_itemsParent.transform);
            // The energy effect sits midway between the two rainbows; rainbows at x 1 and x 2 give
            // x 1.5.
            rainbowEnergyAnim.transform.position = (rainbowA.transform.position + rainbowB.transform.position) / 2;
            rainbowEnergyAnim.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);

            // Rainbows on different rows form a vertical pair, so the effect turns 90 degrees to
            // lie along the column; on the same row it stays horizontal.
            if (rainbowA.ItemCell.Row != rainbowB.ItemCell.Row)
            {
                rainbowEnergyAnim.transform.eulerAngles = new Vector3(0, 0, 90);
            }
            rainbowEnergyAnim.name = rainbowEnergyAnim.name + "_" + rainbowA.name + "_" + rainbowB.name; 
            yield return new WaitForSeconds(0.5f);
            GameObject rainbowExplodeAnim = ObjectCreator<GameObject>.CreateGameObject(Singleton<ApplicationContainer>.Instance.GlobalConst.TwoRainbowBoomPath, m_itemsParent.transform);
            // One unit nearer on z than the energy effect, so the blast draws over it.
            rainbowExplodeAnim.transform.position = rainbowEnergyAnim.transform.position + new Vector3(0, 0, -1);
            rainbowExplodeAnim.transform.localScale = new Vector3(8, 8, 8);
            
            // All cleanup and clearing runs in this handler; if the animation never raises
            // OnTimeTrigger, the effects stay and no collapse happens.
            rainbowExplodeAnim.GetComponent<AnimationEventHolder>().OnTimeTrigger += () =>
            {
                Destroy(rainbowA.ItemCell.CellModel.RainbowOnCell);
                Destroy(rainbowB.ItemCell.CellModel.RainbowOnCell);
                Destroy(rainbowEnergyAnim);
                Destroy(rainbowActionAnimA);
                Destroy(rainbowActionAnimB);

                MatchThreeCell tempCell;
                MatchThreeCell[,] tempCellsArray = m_fieldCellsArray;
                int length1 = tempCellsArray.GetLength(0);
                int length2 = tempCellsArray.GetLength(1);
                // Every cell of the field is scanned, and each cell typed Full,
                // Virtual_Hold_Matching or Ore is collected; every other cell type is skipped.
                for (int i = 0; i < length1; i++)
                {
                    for (int j = 0; j < length2; j++)
                    {
                        tempCell = tempCellsArray[i, j];
                        // Each slot is dereferenced directly, so this loop requires every entry of
                        // m_fieldCellsArray to be non-null.
                        switch (tempCell.CellModel.CellType)
                        {
                            case TypeOfCell.Cell_Full:
                            case TypeOfCell.Cell_Virtual_Hold_Matching:
                            case TypeOfCell.Cell_Ore:
                                tempList.Add(tempCell);
                                // A full cell carrying a bomb loses the bomb object and is marked
                                // Empty, but it was already added to tempList and still reaches
                                // the collapse.
                                if (tempCell.CellModel.BombOnCell!= null && tempCell.CellModel.CellType == TypeOfCell.Cell_Full)
                                {
                                    Destroy(tempCell.CellModel.BombOnCell);
                                    tempCell.CellModel.CellType = TypeOfCell.Cell_Emty;
                                }
                                break;
                        }
                    }
                }
                // Both rainbow cells become Empty, and their sprites turn invisible by setting
                // alpha to 0 while keeping the red, green and blue values.
                rainbowA.ItemCell.CellModel.CellType = TypeOfCell.Cell_Emty;
                rainbowA.m_spriteRenderer.color = new Color(rainbowA.m_spriteRenderer.color.r, rainbowA.m_spriteRenderer.color.g, rainbowA.m_spriteRenderer.color.b, 0);
                rainbowB.ItemCell.CellModel.CellType = TypeOfCell.Cell_Emty;
                rainbowB.m_spriteRenderer.color = new Color(rainbowB.m_spriteRenderer.color.r, rainbowB.m_spriteRenderer.color.g, rainbowB.m_spriteRenderer.color.b, 0);
                TotalCollapse(tempList, true, false, false);
            };
        }

        /// <summary>
        /// Spends one pending rainbow by decrementing m_rainbowWhenMoveEnd, collecting candidate
        /// cells and starting a flight to a random one. A candidate is Full, not active, has no ice
        /// and holds an item whose type name contains "Chip", so the match depends on enum names.
        /// </summary>
        private void AddRainbowToField()
        {
            m_rainbowWhenMoveEnd--;
            List<MatchThreeCell> listCell = new List<MatchThreeCell>();
            MatchThreeCell tempCell;
            MatchThreeCell[,] tempCellsArray = m_fieldCellsArray;
            int length1 = tempCellsArray.GetLength(0);
            int length2 = tempCellsArray.GetLength(1);
            for (int i = 0; i < length1; i++)
            {
                for (int j = 0; j < length2; j++)
                {
                    tempCell = tempCellsArray[i, j];
                    if (tempCell.CellModel.CellType == TypeOfCell.Cell_Full && !tempCell.IsActive && tempCell.CellModel.IceOnCell == null)
                    {
                        if (tempCell.CellModel.ItemOnCell.CurrentMatchThreeType.ToString().Contains("Chip"))
                        {
                            listCell.Add(tempCell);
                        }
                    }
                }
            }
            // Random.Range with integers excludes the maximum, so coef runs from 0 to Count - 1.
            // If no cell qualifies, the rainbow stays pending for a later move end, and input is
            // turned back on, as no flight lands to do it.
            if (listCell.Count == 0)
            {
                m_rainbowWhenMoveEnd++;
                Singleton<ApplicationContainer>.Instance.EventHolder.OnMatchThreeItemsActivityChangeColiders(true);
                return;
            }
            int coef = Random.Range(0, listCell.Count);
            // Input is not re-enabled on this path; the flight's landing callback turns colliders
            // back on.
            StartCoroutine(AddRainbowFly(listCell[coef]));
        }

        /// <summary>
        /// Turns the chosen chip into a rainbow in the model straight away by setting its type,
        /// hold type, name, Full cell type and RainbowOnCell. It then flies a rainbow object onto
        /// the item. Since the model changes first, the cell already counts as a rainbow while the
        /// object is still moving. The landing callback shows the effect and re-enables item
        /// colliders.
        /// </summary>
        private IEnumerator AddRainbowFly(MatchThreeCell cell)
        {
            ItemRainbow tempRainbowGo = ObjectCreator<ItemRainbow>.Create(Singleton<ApplicationContainer>.Instance.GlobalConst.RainbowIdlePath);
            // The start point is set before reparenting; assigning transform.parent keeps the
            // world position, so the flight begins there and ends at the item's local zero.
            tempRainbowGo.transform.localPosition = Singleton<ApplicationContainer>.Instance.UIController.RainbowBallPosition;
            tempRainbowGo.transform.parent = cell.CellModel.ItemOnCell.transform;
            cell.CellModel.ItemOnCell.ItemHoldType = ItemHoldType.Item_Can_Move_Diagonal;
            cell.CellModel.ItemOnCell.CurrentMatchThreeType = MItemType.M3_Rainbow;
            // A rainbow at row 3, column 5 gets the name M3_Rainbow_3_5.
            cell.CellModel.ItemOnCell.name = MItemType.M3_Rainbow + "_" + cell.Row + "_" + cell.Column;
            cell.CellModel.CellType = Types.Cell_Full;
            cell.CellModel.RainbowOnCell = tempRainbowGo.gameObject;
            tempRainbowGo.MoveToMatchThreeLocal(Vector3.zero, null, t =>
            {
                cell.CellModel.ItemOnCell.FadeIn(0.3f, null);
                // Clearing the chip's own sprite leaves only the rainbow object visible on the
                // cell.
                cell.CellModel.ItemOnCell.m_spriteRenderer.sprite = null;
                tempRainbowGo.m_spriteRenderer.sortingOrder = 0;
                tempRainbowGo.CircleIdleAnim.sortingOrder = 0;
                GameObject obj = ObjectCreator<GameObject>.CreateGameObject(Singleton<ApplicationContainer>.Instance.GlobalConst.RainbowShowAnimPath, tempRainbowGo.transform);
                obj.transform.localPosition = Vector3.zero;
                // The appearance effect removes itself after two seconds.
                Destroy(obj, 2);
                tempRainbowGo.ScaleTo(new Vector3(1.1f, 1.1f, 1.1f), 0.3f);
                Singleton<ApplicationContainer>.Instance.EventHolder.OnMatchThreeItemsActivityChangeColiders(true);
            }, 400f, 1f);
            // Yields once and ends; the landing callback runs later on its own, driven by the
            // move.
            yield return null;
        }

        /// <summary>
        /// Item prefab for a type. The empty item and all chip types share m_itemChip, and Freak
        /// gets m_itemFreak. Anchor, bombs, rainbow and any type not listed fall through to null,
        /// which callers must handle.
        /// </summary>
        public GameObject GetItemPrefab(MatchThreeElementType currentType)
        {
            switch (currentType)
            {
                case MItemType.M3_Emty_Item:
                case MItemType.M3_Ramdom_Chip:
                case MItemType.M3_Chip_White:
                case MItemType.M3_Chip_Blue:
                case MItemType.M3_Chip_Red:
                case MItemType.M3_Chip_Green:
                case MItemType.M3_Chip_Purple:
                case MItemType.M3_Chip_Yellow:
                    return m_itemChip;
                case MItemType.M3_Anchor:
                    break;
                case MItemType.M3_Bomb_1:
                case MItemType.M3_Bomb_2:
                case MItemType.M3_Bomb_3:
                case MItemType.M3_Bomb_4:
                    break;
                case MItemType.M3_Rainbow:
                    break;
                case MItemType.M3_Freak:
                    return m_itemFreak;
            }
            return null;
        }

        /// <summary>
        /// Tile prefab for a type. Every stage of a family (boxes 1 to 4, ice, chains, grass, ore)
        /// shares one prefab, and any type not listed returns null.
        /// </summary>
        public GameObject GetTilePrefab(MatchThreeElementType currentType)
        {
            switch (currentType)
            {
                case MItemType.M3_Anchor_Getter:
                    return m_tileAnchorGetter;
                case MItemType.M3_Box_1:
                    return m_tileBox;
                case MItemType.M3_Box_2:
                    return m_tileBox;
                case MItemType.M3_Box_3:
                    return m_tileBox;
                case MItemType.M3_Box_4:
                    return m_tileBox;
                case MItemType.M3_Ice_1:
                    return m_tileIce;
                case MItemType.M3_Ice_2:
                    return m_tileIce;
                case MItemType.M3_Chain_1:
                    return m_tileChains;
                case MItemType.M3_Chain_2:
                    return m_tileChains;
                case MItemType.M3_Grass_1:
                    return m_tileGrass;
                case MItemType.M3_Grass_2:
                    return m_tileGrass;
                case MItemType.M3_Grass_3:
                    return m_tileGrass;
                case MItemType.M3_Clouds:
                    return m_tileClouds;
                case MItemType.M3_Slim:
                    return m_tileSlime;
                case MItemType.M3_Darkness:
                    return m_tileDarkness;
                case MItemType.M3_Gnome:
                    return m_tileGnomes;
                case MItemType.M3_Rock_Ore_1:
                    return m_tileOre;
                case MItemType.M3_Rock_Ore_2:
                    return m_tileOre;
                case MItemType.M3_Rock_Ore_3:
                    return m_tileOre;
            }

            return null;
        }

        /// <summary>
        /// Hammer erase of one cell. It marks an action pending, spends one erase and reports the
        /// new count at once. It then waits for the hammer animation's OnFinish before clearing the
        /// pending flag, signalling move start and collapsing that single cell.
        /// </summary>
        private void EraseCell(MatchThreeCell cell)
        {
            Singleton<ApplicationContainer>.Instance.EventHolder.OnActionPending(true);
            m_eraseCount--;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnChangeEraseCount(m_eraseCount);
            CreateHammerAnimation(cell).GetComponent<AnimationEventHolder>().OnFinish += () =>
            {
                Singleton<ApplicationContainer>.Instance.EventHolder.OnActionPending(false);
                List<MatchThreeCell> tempList = new List<MatchThreeCell>();
                Singleton<ApplicationContainer>.Instance.EventHolder.OnSetMoveStart(true);
                tempList.Add(cell);
                // The cell list holds only the erased cell; the last flag is true here, while the
                // double-rainbow collapse passes false.
                TotalCollapse(tempList, true, false, true);
            };
        }

        private void SetMoveStart(bool coef)
        {
            m_startMove = coef;
        }

        /// <summary>
        /// The hammer effect is parented to the cell and shifted by m_hammerAnimOffset, added to
        /// the prefab's own local position; its name is prefixed with the cell name.
        /// </summary>
        private GameObject CreateHammerAnimation(MatchThreeCell currentCell)
        {
            GameObject obj = ObjectCreator<GameObject>.CreateGameObject(Singleton<ApplicationContainer>.Instance.GlobalConst.HammerPath, currentCell.transform);
            obj.name = currentCell.name + "_" + obj.name;
            obj.transform.localPosition += m_hammerAnimOffset;
            return obj;
        }

        /// <summary>
        /// Collects only when the cell has an anchor getter and the item on it is an anchor; in
        /// every other case nothing happens.
        /// </summary>
        private void AnchorCollector(MatchThreeCell cell)
        {
            if (cell.CellModel.AnchorGetter != null && cell.CellModel.ItemOnCell.CurrentMatchThreeType == MItemType.M3_Anchor)
            {
                Singleton<ApplicationContainer>.Instance.AudioController.PlaySound("m3/sobrali_yakor");
                ItemMatch(cell.CellModel.ItemOnCell);
            }
        }

        /// <summary>
        /// Gathers up to four orthogonal neighbours that are inside the grid, non-null and not
        /// Empty, and gives each one tile hit through ChangeTilesOncell, ignoring its result. A
        /// cell flagged DestroyWithBomb leaves the list empty, so no neighbour is hit.
        /// </summary>
        private void NeighborTilesChecker(MatchThreeCell cell)
        {
            List<MatchThreeCell> neighborsArray = new List<MatchThreeCell>();
            if (!cell.DestroyWithBomb)
            {
                // Each bound test comes before the array access, so column 0 or the last column,
                // and row 0 or the last row, never index outside the grid.
                if (cell.Column != 0 && m_fieldCellsArray[cell.Row, cell.Column - 1] != null && m_fieldCellsArray[cell.Row, cell.Column - 1].CellModel.CellType != TypeOfCell.Cell_Emty)
                {
                    neighborsArray.Add(m_fieldCellsArray[cell.Row, cell.Column - 1]);
                }
                if (cell.Column != m_levelModel.columnsCount - 1 && m_fieldCellsArray[cell.Row, cell.Column + 1] != null && m_fieldCellsArray[cell.Row, cell.Column + 1].CellModel.CellType != TypeOfCell.Cell_Emty)
                {
                    neighborsArray.Add(m_fieldCellsArray[cell.Row, cell.Column + 1]);
                }
                if (cell.Row != m_levelModel.rowsCount - 1 && m_fieldCellsArray[cell.Row + 1, cell.Column] != null && m_fieldCellsArray[cell.Row + 1, cell.Column].CellModel.CellType != TypeOfCell.Cell_Emty)
                {
                    neighborsArray.Add(m_fieldCellsArray[cell.Row + 1, cell.Column]);
                }
                if (cell.Row != 0 && m_fieldCellsArray[cell.Row - 1, cell.Column] != null && m_fieldCellsArray[cell.Row - 1, cell.Column].CellModel.CellType != TypeOfCell.Cell_Emty)
                {
                    neighborsArray.Add(m_fieldCellsArray[cell.Row - 1, cell.Column]);
                }
            }
            foreach (MatchThreeCell tempCell in neighborsArray)
            {
                ChangeTilesOncell(tempCell);
            }
        }

        /// <summary>
        /// Applies one hit to every tile on the cell. Iterating a copy lets tiles be removed from
        /// TilesOnCell inside the loop, where changing a List during foreach would throw. It
        /// returns true when a tile is removed (Box_1, Box_2, Darkness, Ore_1, Ore_2); Box_3 and
        /// Box_4 only step down, so a Box_4 needs two hits, first to Box_2 and then removal.
        /// </summary>
        private bool ChangeTilesOncell(MatchThreeCell cell)
        {
            bool result = false;
            MatchThreeTile[] _tilesOnCell = cell.CellModel.TilesOnCell.ToArray();
            foreach (MatchThreeTile tempTile in _tilesOnCell)
            {
                switch (tempTile.CurrentMatchThreeType)
                {
                    // Removing Box_1 empties the cell, frees the item to move diagonally, updates
                    // the factory link on the column and requests one more item from the factory.
                    case MItemType.M3_Box_1:
                        tempTile.CurrentMatchThreeType = MItemType.M3_Emty_Item;
                        tempTile.m_spriteRenderer.sprite = GetSprite(MItemType.M3_Emty_Item);
                        cell.CellModel.TilesOnCell.Remove(tempTile);
                        cell.CellModel.ItemOnCell.ItemHoldType = ItemHoldType.Item_Can_Move_Diagonal;
                        cell.CellModel.CellType = TypeOfCell.Cell_Emty;
                        tempTile.Destroy();
                        ChangeFactoryConnectOnColumn(cell.Column);
                        CreateDestroyAnimation(Singleton<ApplicationContainer>.Instance.GlobalConst.BoxDestroyAnimPath, cell);
                        result = true;
                        IncreaseFactoryrequest();
                        break;
                    case MItemType.M3_Box_2:
                        // A feather from Box_2 counts toward task one first and toward task two
                        // only when task one is another type or already done; if neither needs it,
                        // the box is still removed with nothing collected.
                        if (m_taskOneType == MItemType.M3_Box_2 && m_taskOneCounter > 0)
                        {
                            ItemData tempData = new ItemData();
                            tempData.Texture = GetSprite(MItemType.M3_Main_Feather);
                            tempData.Position = cell.transform.position;
                            m_taskOneCounter--;
                            Singleton<ApplicationContainer>.Instance.EventHolder.OnM3CollectTaskItem(tempData, 1, Vector3.zero);
                        }
                        else if (m_taskTwoType == MItemType.M3_Box_2 && m_taskTwoCounter > 0)
                        {
                            ItemData tempData = new ItemData();
                            tempData.Texture = GetSprite(MItemType.M3_Main_Feather);
                            tempData.Position = cell.transform.position;
                            m_taskTwoCounter--;
                            Singleton<ApplicationContainer>.Instance.EventHolder.OnM3CollectTaskItem(tempData, 2, Vector3.zero);
                        }
                        tempTile.CurrentMatchThreeType = MItemType.M3_Emty_Item;
                        tempTile.m_spriteRenderer.sprite = GetSprite(MItemType.M3_Emty_Item);
                        cell.CellModel.TilesOnCell.Remove(tempTile);
                        cell.CellModel.ItemOnCell.ItemHoldType = ItemHoldType.Item_Can_Move_Diagonal;
                        cell.CellModel.CellType = TypeOfCell.Cell_Emty;
                        tempTile.Destroy();
                        ChangeFactoryConnectOnColumn(cell.Column);
                        CreateDestroyAnimation(Singleton<ApplicationContainer>.Instance.GlobalConst.BoxDestroyAnimPath, cell);
                        result = true;
                        IncreaseFactoryrequest();
                        break;
                    case MItemType.M3_Box_3:
                        // Box_3 steps down to Box_1 with the empty-open effect, and Box_4 steps
                        // down to Box_2 with the feather effect; the tile stays and result is
                        // unchanged.
                        tempTile.CurrentMatchThreeType = MItemType.M3_Box_1;
                        tempTile.m_spriteRenderer.sprite = GetSprite(MItemType.M3_Box_1);
                        CreateDestroyAnimation(Singleton<ApplicationContainer>.Instance.GlobalConst.BoxOpenEmptyAnimPath, cell);
                        break;
                    case MItemType.M3_Box_4:
                        tempTile.CurrentMatchThreeType = MItemType.M3_Box_2;
                        tempTile.m_spriteRenderer.sprite = GetSprite(MItemType.M3_Box_2);
                        CreateDestroyAnimation(Singleton<ApplicationContainer>.Instance.GlobalConst.BoxOpenFeatherAnimPath, cell);
                        break;
                    case MItemType.M3_Darkness:
                        // Darkness reports its task by sending the new counter value rather than a
                        // flying item, using the same task-one-first order.
                        if (m_taskOneType == MItemType.M3_Darkness && m_taskOneCounter > 0)
                        {
                            m_taskOneCounter--;
                            Singleton<ApplicationContainer>.Instance.EventHolder.OnChangeTaskCounterOnM3(1, m_taskOneCounter);
                        }
                        else if (m_taskTwoType == MItemType.M3_Darkness && m_taskTwoCounter > 0)
                        {
                            m_taskTwoCounter--;
                            Singleton<ApplicationContainer>.Instance.EventHolder.OnChangeTaskCounterOnM3(2, m_taskTwoCounter);
                        }
                        cell.CellModel.ItemOnCell.IsDestroyByBomb = true;
                        m_destroyedDakness = true;
                        cell.CellModel.TilesOnCell.Remove(tempTile);
                        cell.CellModel.ItemOnCell.ItemHoldType = ItemHoldType.Item_Can_Move_Diagonal;
                        // The cell's type after removal follows its item: an empty item makes the
                        // cell Empty and requests a factory item, while a real item makes it Full
                        // and SwapCollapse then checks it for matches.
                        if (cell.CellModel.ItemOnCell.CurrentMatchThreeType == MItemType.M3_Emty_Item)
                        {
                            cell.CellModel.CellType = TypeOfCell.Cell_Emty;
                        }
                        else
                        {
                            cell.CellModel.CellType = TypeOfCell.Cell_Full;
                        }
                        tempTile.Destroy();
                        ReloadTileOnNeighbours(cell, MItemType.M3_Darkness, true);
                        ChangeFactoryConnectOnColumn(cell.Column);
                        CreateDestroyAnimation(Singleton<ApplicationContainer>.Instance.GlobalConst.DarknessDestroyAnimPath, cell);
                        result = true;
                        if (cell.CellModel.ItemOnCell.CurrentMatchThreeType == MItemType.M3_Emty_Item)
                        {
                            IncreaseFactoryrequest();
                        }
                        SwapCollapse(cell, null, false);
                        break;
                    case MItemType.M3_Rock_Ore_1:
                        // Ore_1 is the last stage. Its OreOnCell is destroyed and cleared, and the
                        // cell empties; tempTile still reports Ore_1 when passed to
                        // ReloadTileOnNeighbours, because its type is never changed.
                        cell.CellModel.OreOnCell.Destroy();
                        cell.CellModel.OreOnCell = null;
                        cell.CellModel.TilesOnCell.Remove(tempTile);
                        cell.CellModel.CellType = TypeOfCell.Cell_Emty;
                        ReloadTileOnNeighbours(cell, tempTile.CurrentMatchThreeType, true);
                        Destroy(tempTile.gameObject);
                        CreateDestroyAnimation(Singleton<ApplicationContainer>.Instance.GlobalConst.OreDestroyAnimPath, cell);
                        result = true;
                        IncreaseFactoryrequest();
                        break;
                    case MItemType.M3_Rock_Ore_2:
                        // Ore_2 counts toward an ore task in the same task-one-first order and is
                        // then removed outright, exactly as Ore_1 is.
                        if (m_taskOneType == MItemType.M3_Rock_Ore_2 && m_taskOneCounter > 0)
                        {
                            ItemData tempData = new ItemData();
                            tempData.Texture = GetSprite(MItemType.M3_Ore_Icon);
                            tempData.Position = cell.transform.position;
                            m_taskOneCounter--;
                            Singleton<ApplicationContainer>.Instance.EventHolder.OnM3CollectTaskItem(tempData, 1, Vector3.zero);
                        }
                        else if (m_taskTwoType == MItemType.M3_Rock_Ore_2 && m_taskTwoCounter > 0)
                        {
                            ItemData tempData = new ItemData();
                            tempData.Texture = GetSprite(MItemType.M3_Ore_Icon);
                            tempData.Position = cell.transform.position;
                            m_taskTwoCounter--;
                            Singleton<ApplicationContainer>.Instance.EventHolder.OnM3CollectTaskItem(tempData, 2, Vector3.zero);
                        }
                        cell.CellModel.OreOnCell.Destroy();
                        cell.CellModel.OreOnCell = null;
                        cell.CellModel.TilesOnCell.Remove(tempTile);
                        ReloadTileOnNeighbours(cell, tempTile.CurrentMatchThreeType, true);
                        cell.CellModel.ItemOnCell.ItemHoldType = ItemHoldType.Item_Can_Move_Diagonal;
                        cell.CellModel.CellType = TypeOfCell.Cell_Emty;
                        Destroy(tempTile.gameObject);
                        CreateDestroyAnimation(Singleton<ApplicationContainer>.Instance.GlobalConst.OreDestroyAnimPath, cell);
                        result = true;
                        IncreaseFactoryrequest();
                        break;
                }
            }
            return result;

        }

        /// <summary>
        /// Builds rainbow progress only while the level is not complete and its number is at least
        /// 2. At the threshold, one threshold is subtracted and one rainbow is queued, and the rest
        /// carries over. With a threshold of 1000, 900 plus 250 gives 150 and one rainbow. Only one
        /// threshold is taken per call, so 900 plus 2500 leaves 2400.
        /// </summary>
        private void AddRainbowScore(float score)
        {
            if (!m_isLevelComplete && m_levelModel.LevelNumber >= 2)
            {
                m_rainbowScore += score;
                if (m_rainbowScore >= Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_SCORE_FOR_RAINBOW)
                {
                    m_rainbowScore -= Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_SCORE_FOR_RAINBOW;
                    m_rainbowWhenMoveEnd++;
                }
                RainbowProgressLineChange(m_rainbowScore);
            }
        }

        /// <summary>
        /// When the profile mode is above zero, moves count down, and the only check is that moves
        /// are still positive before subtracting: 1 minus 3 gives -2. In any other mode, the count
        /// goes up by the amount given. The text refreshes in both cases.
        /// </summary>
        private void DecreaseMove(int decreaseCount)
        {
            if (Singleton<ApplicationContainer>.Instance.DataBaseHolder.Profiles.CurrentProfile.Mode > 0)
            {
                if (m_movesCount > 0)
                {
                    m_movesCount -= decreaseCount;
                }
            }
            else
            {
                m_movesCount += decreaseCount;
            }
            ChangeMovesText(m_movesCount);
        }

        /// <summary>
        /// Shows task one's or task two's counter; any other index leaves the text unchanged.
        /// </summary>
        private void ChangeTaskCounter(Text tempCounter, int currentCounter)
        {
            switch (currentCounter)
            {
                case 1:
                    tempCounter.text = m_taskOneCounter.ToString();
                    break;
                case 2:
                    tempCounter.text = m_taskTwoCounter.ToString();
                    break;
            }
        }

        /// <summary>
        /// Finishes the level by stopping the potential-match checks and enabling restart, then
        /// scoring by mode and rating stars. Mode above zero turns leftover moves into score and
        /// records it. Other modes rank the bots and score 150 above the best one. Stars minus one
        /// hammers go to the player only past level 5, but the level data always stores that value
        /// as HammerCount. Events are removed before the base completion.
        /// </summary>
        public override void OnComplete()
        {
            StopCheckForPotentialMatches();
            Singleton<ApplicationContainer>.Instance.EventHolder.OnRestartButtonChangeInteractable(true);
            if (Singleton<ApplicationContainer>.Instance.DataBaseHolder.Profiles.CurrentProfile.Mode > 0)
            {
                MovesToScore();
                m_scoreLevelComplete = m_score;
            }
            else
            {
                m_levelModel.BotScore.Sort((KeyValuePair<PlayersBot, int> a, KeyValuePair<PlayersBot, int> b) =>
                {
                    // Subtracting a from b sorts bots by descending score, so index 0 holds the
                    // best; an empty BotScore makes the following [0] throw.
                    return b.Value - a.Value;
                });
                m_score = m_levelModel.BotScore[0].Value + 150;
                MovesToScoreLevelComplete();
            }
            // The comparisons are strict. With TotalScore 100, a three-star factor of 5 and a
            // two-star factor of 3, a score of 400 gives two stars, a score of 501 gives three,
            // and exactly 500 gives two.
            int countStar = m_levelModel.TotalScore * Singleton<ApplicationContainer>.Instance.GlobalConst.NEEDE_SCORE_FOR_THREE_STAR < m_score ? 3 :
                            m_levelModel.TotalScore * Singleton<ApplicationContainer>.Instance.GlobalConst.NEEDE_SCORE_FOR_TWO_STAR < m_score ? 2 : 1;
            int tempEraseCount = countStar - 1;
            if (m_levelModel.LevelNumber > 5)
            {
                m_eraseCount += tempEraseCount;
            }
            Singleton<ApplicationContainer>.Instance.EventHolder.OnChangeEraseCount(m_eraseCount);
            // Only the mode above zero assigns m_scoreLevelComplete inside this method; the other
            // branch leaves its value to MovesToScoreLevelComplete or earlier state.
            m_levelData.Score = m_scoreLevelComplete;
            m_levelData.LevelNumber = m_levelModel.LevelNumber;
            m_levelData.BotScore = m_levelModel.BotScore;
            m_levelData.StarCount = countStar;
            m_levelData.HammerCount = tempEraseCount;
            if(m_eraseActive)
            {
                Singleton<ApplicationContainer>.Instance.SetDefaultCursor();
            }
            // Events are removed before base.OnComplete, so later board callbacks no longer reach
            // this level.
            UnInitEvent();
            base.OnComplete();
        }

        private void RainbowProgressLineChange(float coef)
        {
            Singleton<ApplicationContainer>.Instance.EventHolder.OnRainbowProgressLineChange(coef);
        }

        /// <summary>
        /// Enables restart before the base loss handling runs.
        /// </summary>
        protected override void LoseLevel(string message)
        {
            Singleton<ApplicationContainer>.Instance.EventHolder.OnRestartButtonChangeInteractable(true);
            base.LoseLevel(message);
        }
    }
}
