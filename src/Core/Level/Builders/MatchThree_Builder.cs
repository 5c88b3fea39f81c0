/*
 * Builds a match-three board from a LevelModel's markup grids by creating cell, item, tile and
 * gnome GameObjects and wiring them into one shared MatchThreeCell[,] array. The public Build
 * methods must run in this order: BuildCells, then BuildItem, then BuildTile. BuildCells fills the
 * array and each cell's CellType. BuildItem reads those CellTypes to place items and then
 * overwrites them. BuildTile attaches tiles that read and change the item already on each cell.
 * Sprite and prefab lookups arrive as delegates, which each Build call stores in fields for the
 * private Create methods it runs.
 */
using Assets.Scripts.Core.Level.MatchThree;
using Assets.Scripts.Core.Level.MatchThree.MatchThreeItems;
using Assets.Scripts.Core.Level.MatchThree.MatchThreeTiles;
using Assets.Scripts.System.Application;
using Assets.Scripts.System.DataBase.Models.Level;
using Assets.Scripts.System.Tools;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Assets.Scripts.Core.Level.Builders
{
    /// <summary>
    /// Holds lookup delegates between a Build call and the Create methods it runs. m_getSprite is
    /// written by both BuildItem and BuildTile, and m_getSpriteList by both BuildCells and
    /// BuildTile, so each holds the value from the latest call.
    /// </summary>
    public class MatchThree_Builder
    {
        /// <summary>
        /// Maps an element type to a single sprite; used for items, ice, chains, grass, boxes and
        /// gnomes.
        /// </summary>
        private Func<MatchThreeElementType, Sprite> m_getSprite;
        /// <summary>
        /// Takes the cell as (row, column), a category string such as "Field", "Ore",
        /// "RaysOfGoodness", "Slime" or "Darkness", the element type and the level, and returns a
        /// sprite list for multi-sprite objects.
        /// </summary>
        private Func<Vector2, string, MatchThreeElementType, LevelModel, List<Sprite>> m_getSpriteList;

        private LevelModel m_currentLevelModel;
        private MatchThreeAnalyzer m_matchThreeAnalyzer;

        /// <summary>
        /// Per-type prefab for both markup tiles and gnomes, set by BuildTile.
        /// </summary>
        private Func<MatchThreeElementType, GameObject> m_getTilePrefab;
        /// <summary>
        /// Per-type prefab used only for M3_Freak and for types whose name contains "Chip"; other
        /// items use the shared prefab passed to BuildItem.
        /// </summary>
        private Func<MatchThreeElementType, GameObject> m_getItemPrefab;

        /// <summary>
        /// Stays -1 until CreateCells runs. After that it is rowsCount minus the number of rows in
        /// which every CellsMarkup entry is M3_None.
        /// </summary>
        private int m_pureRowsCount = -1;

        /// <summary>
        /// Keeps the analyzer that CreateItems uses to test random items against matches already on
        /// the board.
        /// </summary>
        public MatchThree_Builder(LevelModel levelModel, MatchThreeCell[,] cellArray, MatchThreeAnalyzer matchThreeAnalyzer)
        {
            m_currentLevelModel = levelModel;

            m_matchThreeAnalyzer = matchThreeAnalyzer;
        }

        /// <summary>
        /// Example: a 9-row level whose rows 0 and 8 hold only M3_None reads 7 here. The rows that
        /// are subtracted need not be adjacent.
        /// </summary>
        public int pureRowsCount
        {
            get
            {
                return m_pureRowsCount;
            }
        }

        /// <summary>
        /// Must run first. It fills mainObjectArray and sets each cell's CellType, which
        /// CreateItems reads to skip Cell_Emty cells.
        /// </summary>
        public void BuildCells(LevelModel levelModel, GameObject goPrefab, GameObject goParent, MatchThreeCell[,] mainObjectArray, Func<Vector2, string, MatchThreeElementType, LevelModel, List<Sprite>> currentSprite)
        {
            m_getSpriteList = currentSprite;
            CreateCells(levelModel, goPrefab, goParent.transform, mainObjectArray);
        }

        /// <summary>
        /// goPrefabOLD is the prefab for every ordinary and random item. currentPrefab is consulted
        /// only for M3_Freak and for types whose name contains "Chip".
        /// </summary>
        public void BuildItem(LevelModel levelModel, Func<MatchThreeElementType, GameObject> currentPrefab, GameObject goPrefabOLD, GameObject goParent, MatchThreeCell[,] mainObjectArray, Func<MatchThreeElementType, Sprite> currentSprite)
        {
            m_getSprite = currentSprite;
            m_getItemPrefab = currentPrefab;
            CreateItems(levelModel, goPrefabOLD, goParent.transform, mainObjectArray);
        }

        /// <summary>
        /// Must follow BuildItem, because every tile kind handled in the switch reads the cell's
        /// ItemOnCell. Gnomes are created after the markup tiles, so on a shared cell a gnome comes
        /// after them in TilesOnCell.
        /// </summary>
        public void BuildTile(LevelModel levelModel, Func<MatchThreeElementType, GameObject> currentPrefab, GameObject goParent, MatchThreeCell[,] mainObjectArray, Func<MatchThreeElementType, Sprite> currentSprite, Func<Vector2, string, MatchThreeElementType, LevelModel, List<Sprite>> currentSpriteList)
        {
            m_getSprite = currentSprite;
            m_getSpriteList = currentSpriteList;
            m_getTilePrefab = currentPrefab;
            CreateTilesModesObjects(levelModel, goParent.transform, mainObjectArray);
            CreateGnomeObjects(levelModel, goParent.transform, mainObjectArray);
        }

        private void CreateCells(LevelModel levelModel, GameObject go, Transform goParent, MatchThreeCell[,] mainObjectArray)
        {
            // Starts at the full row count and loses one for each row that holds no markup other
            // than M3_None.
            int innerPureRowCount = levelModel.rowsCount;

            for (int row = 0; row < levelModel.rowsCount; row++)
            {
                // Stays true only while every column of this row is M3_None; a single other value
                // clears it.
                var isPures = true;

                for (int column = 0; column < levelModel.columnsCount; column++)
                {
                    var obj = GameObject.Instantiate(go, goParent);
                    var currentCell = obj.GetComponent<MatchThreeCell>();

                    var currentValue = levelModel.ModelForMatchTree.CellsMarkup[row, column];
                    // GetName turns the stored integer into the enum member name, and Parse turns
                    // that name back into the value. An integer with no named member gives a null
                    // name, and Parse then throws.
                    var currentName = Enum.GetName(typeof(MatchThreeElementType), currentValue);

                    var cellsMarkup = (MatchThreeElementType)Enum.Parse(typeof(MatchThreeElementType), currentName);

                    if (cellsMarkup != MatchThreeElementType.M3_None)
                    {
                        isPures = false;
                    }

                    // The grid position is passed as a Vector2 of (row, column), so x carries the
                    // row.
                    currentCell.Initialize(m_getSpriteList(new Vector2(row, column), "Field", cellsMarkup, levelModel));
                    currentCell.transform.localScale = new Vector3(0.85f, 0.85f, 1);
                    currentCell.transform.localPosition = GetCurrentGoPosition(row, column);

                    // Names follow the pattern type_row_column, e.g. M3_None_2_5 for row 2, column
                    // 5. Items and tiles use the same pattern.
                    currentCell.name = currentName + "_" + (row) + "_" + (column);

                    currentCell.Row = row;
                    currentCell.Column = column;

                    mainObjectArray[row, column] = currentCell;
                    // The same integer is read as a TypeOfCell by member name, so each cell-markup
                    // value must also be a defined TypeOfCell number or Parse throws. CreateItems
                    // later overwrites this CellType for cells that receive items.
                    mainObjectArray[row, column].CellModel.CellType = (TypeOfCell)Enum.Parse(typeof(TypeOfCell), Enum.GetName(typeof(TypeOfCell), currentValue));
                }

                if (isPures)
                {
                    innerPureRowCount--;
                }
            }
            m_pureRowsCount = innerPureRowCount;
        }

        private void CreateItems(LevelModel levelModel, GameObject goItem, Transform goParent, MatchThreeCell[,] mainObjectArray)
        {
            // The color pool for random items; the second pass indexes into it directly.
            var levelModelList = levelModel.ModelForMatchTree.LevelColors;

            for (int row = 0; row < levelModel.rowsCount; row++)
            {
                for (int column = 0; column < levelModel.columnsCount; column++)
                {
                    var currentItem = levelModel.ModelForMatchTree.ItemsMarkup[row, column];

                    // Random cells are left for the second pass.
                    if (currentItem == (int)MatchThreeElementType.M3_Random)
                    {
                        continue;
                    }

                    // Cells that CreateCells marked Cell_Emty get no fixed item, and their item
                    // markup is ignored.
                    if (mainObjectArray[row, column].CellModel.CellType != TypeOfCell.Cell_Emty)
                    {
                        var currentMatchThreeItemType = MatchThreeElementType.M3_None;

                        var currentName = Enum.GetName(typeof(MatchThreeElementType), currentItem);
                        currentMatchThreeItemType = (MatchThreeElementType)Enum.Parse(typeof(MatchThreeElementType), currentName);

                        MatchThreeItem currentItemObj = null;

                        // Freak items and every type whose name contains "Chip" get their own
                        // prefab. Everything else shares goItem and differs only by sprite.
                        if (currentMatchThreeItemType == MatchThreeElementType.M3_Freak || (currentMatchThreeItemType.ToString().Contains("Chip")))
                        {
                            currentItemObj = GameObject.Instantiate(m_getItemPrefab(currentMatchThreeItemType), goParent).GetComponent<MatchThreeItem>();
                        }
                        else
                        {
                            currentItemObj = GameObject.Instantiate(goItem, goParent).GetComponent<MatchThreeItem>();
                        }

                        currentItemObj.Initialize(m_getSprite(currentMatchThreeItemType));
                        currentItemObj.CurrentMatchThreeType = currentMatchThreeItemType;
                        currentItemObj.name = currentName + "_" + (row) + "_" + (column);
                        // Item and cell point to each other: ItemCell leads to the cell and
                        // ItemOnCell leads back to the item.
                        currentItemObj.ItemCell = mainObjectArray[row, column];
                        mainObjectArray[row, column].CellModel.ItemOnCell = currentItemObj;

                        currentItemObj.transform.localScale = new Vector3(0.7f, 0.7f, 1);
                        // Items sit at the cell's grid position moved to z -3, while cells stay at
                        // z 0.
                        currentItemObj.transform.localPosition = GetCurrentGoPosition(row, column) + new Vector3(0, 0, -3);


                        if (currentMatchThreeItemType == MatchThreeElementType.M3_Rainbow)
                        {
                            // The idle overlay is loaded from RainbowIdlePath, placed at the
                            // item's origin at scale 1.1, and recorded in RainbowOnCell. Both of
                            // its renderers get sorting order 0.
                            var rainbow = ObjectCreator<ItemRainbow>.Create(ApplicationContainer.Instance.GlobalConst.RainbowIdlePath);

                            rainbow.transform.parent = currentItemObj.transform;

                            rainbow.transform.localPosition = Vector3.zero;
                            rainbow.transform.localScale = new Vector3(1.1f, 1.1f, 1.1f);

                            currentItemObj.ItemCell.CellModel.RainbowOnCell = rainbow.gameObject;

                            rainbow.m_spriteRenderer.sortingOrder = 0;
                            rainbow.CircleIdleAnim.sortingOrder = 0;
                        }
                        else if (currentMatchThreeItemType >= MatchThreeElementType.M3_Bomb_1 && currentMatchThreeItemType <= MatchThreeElementType.M3_Bomb_4)
                        {
                            SpriteRenderer currentTmpBomb = null;

                            switch (currentMatchThreeItemType)
                            {
                                case MatchThreeElementType.M3_Bomb_1:
                                    currentTmpBomb = ObjectCreator<SpriteRenderer>.Create(ApplicationContainer.Instance.GlobalConst.BombIdlePath + 1);
                                    break;
                                case MatchThreeElementType.M3_Bomb_2:
                                    currentTmpBomb = ObjectCreator<SpriteRenderer>.Create(ApplicationContainer.Instance.GlobalConst.BombIdlePath + 2);
                                    break;
                                case MatchThreeElementType.M3_Bomb_3:
                                    currentTmpBomb = ObjectCreator<SpriteRenderer>.Create(ApplicationContainer.Instance.GlobalConst.BombIdlePath + 3);
                                    break;
                                case MatchThreeElementType.M3_Bomb_4:
                                    currentTmpBomb = ObjectCreator<SpriteRenderer>.Create(ApplicationContainer.Instance.GlobalConst.BombIdlePath + 4);
                                    break;
                            }

                            currentTmpBomb.transform.parent = currentItemObj.transform;

                            // Only the alpha channel is set to 0, which hides the item's own
                            // sprite so that the bomb renderer shows in its place.
                            currentItemObj.m_spriteRenderer.color = new Color(currentItemObj.m_spriteRenderer.color.r, currentItemObj.m_spriteRenderer.color.g, currentItemObj.m_spriteRenderer.color.b, 0);

                            // This uses world position: the cell's position moved to z -4, one
                            // unit beyond the item's -3 offset.
                            currentTmpBomb.transform.position = currentItemObj.ItemCell.transform.position + new Vector3(0, 0, -4);
                            currentTmpBomb.transform.localScale = new Vector3(1, 1, 1);

                            currentItemObj.ItemCell.CellModel.BombOnCell = currentTmpBomb.gameObject;
                        }

                        // Every non-generator item marks its cell Cell_Full. A generator turns its
                        // cell Cell_Emty, unless CreateCells made it Cell_Factory, in which case
                        // it stays a factory.
                        if (currentItem != (int)MatchThreeElementType.M3_Generator)
                        {
                            mainObjectArray[row, column].CellModel.CellType = TypeOfCell.Cell_Full;
                        }
                        else if (currentItem == (int)MatchThreeElementType.M3_Generator && mainObjectArray[row, column].CellModel.CellType != TypeOfCell.Cell_Factory)
                        {
                            mainObjectArray[row, column].CellModel.CellType = TypeOfCell.Cell_Emty;
                        }

                        // Set for every fixed item whatever its type; BuildTile may override it
                        // later.
                        currentItemObj.ItemHoldType = ItemHoldType.Item_Can_Move_Diagonal;
                    }
                }
            }

            // Random cells are filled in a second pass so every fixed piece from the first pass is
            // already on the board when GetAllMatches checks for a starting match. This pass
            // covers every row, including row 0.
            for (int row = 0; row < levelModel.rowsCount; row++)
            {
                for (int column = 0; column < levelModel.columnsCount; column++)
                {
                    var currentItem = levelModel.ModelForMatchTree.ItemsMarkup[row, column];
                    // Only M3_Random cells are handled here; every other cell was handled by the
                    // first pass or skipped.
                    if (currentItem != (int)MatchThreeElementType.M3_Random)
                    {
                        continue;
                    }

                    // Random items always come from goItem and never from m_getItemPrefab.
                    var currentItemObj = GameObject.Instantiate(goItem, goParent).GetComponent<MatchThreeItem>();

                    var currentMatchThreeItemType = MatchThreeElementType.M3_None;
                    // The first draw picks an index into LevelColors, so it yields only listed
                    // colors, like the re-roll below. An empty LevelColors list makes
                    // LevelColors[0] throw.
                    var tmpCurrentItem = UnityEngine.Random.Range(0, levelModelList.Count());

                    // Each LevelColors entry goes through the same GetName and Parse round trip as
                    // the markup values.
                    var currentName = Enum.GetName(typeof(MatchThreeElementType), levelModelList[tmpCurrentItem]);
                    currentMatchThreeItemType = (MatchThreeElementType)Enum.Parse(typeof(MatchThreeElementType), currentName);

                    currentItemObj.Initialize(m_getSprite(currentMatchThreeItemType));

                    currentItemObj.transform.localScale = new Vector3(0.7f, 0.7f, 1);
                    currentItemObj.transform.localPosition = GetCurrentGoPosition(row, column) + new Vector3(0, 0, -3);

                    while (true)
                    {
                        // Each iteration writes the item into the cell before testing, so
                        // GetAllMatches sees the current color at this cell. Random cells later in
                        // scan order have no item from this pass yet, so they play no part in the
                        // test.
                        currentItemObj.CurrentMatchThreeType = currentMatchThreeItemType;
                        currentItemObj.ItemCell = mainObjectArray[row, column];
                        currentItemObj.name = currentName + "_" + (row) + "_" + (column);
                        mainObjectArray[row, column].CellModel.ItemOnCell = currentItemObj;
                        // Unlike the first pass, this pass never checks CellType. Every random
                        // cell ends up Cell_Full, including one that CreateCells marked Cell_Emty.
                        mainObjectArray[row, column].CellModel.CellType = TypeOfCell.Cell_Full;

                        var arrayToDestroy = m_matchThreeAnalyzer.GetAllMatches(mainObjectArray[row, column], mainObjectArray, false);

                        // A result of three or more items forces a new color: a count of 3 loops
                        // again, while a count of 2 keeps the current color. A re-roll can return
                        // the same color, which the next iteration simply tests again.
                        if (arrayToDestroy.Count >= 3)
                        {
                            // A re-roll picks an index into LevelColors, so it draws only from
                            // the listed entries. The upper bound of Range is exclusive.
                            currentItem = levelModelList[UnityEngine.Random.Range(0, levelModelList.Count())];
                            currentName = Enum.GetName(typeof(MatchThreeElementType), currentItem);

                            currentMatchThreeItemType = (MatchThreeElementType)Enum.Parse(typeof(MatchThreeElementType), currentName);

                            // ChangeSprite reuses the existing object instead of creating a new
                            // one. The name picks up the new color at the top of the next
                            // iteration.
                            currentItemObj.ChangeSprite(m_getSprite(currentMatchThreeItemType));
                        }
                        else
                        {
                            break;
                        }
                    }

                    // Set only after the final color is fixed.
                    currentItemObj.ItemHoldType = Assets.Scripts.System.Application.ItemHoldType.Item_Can_Move_Diagonal;
                }
            }
        }

        private void CreateTilesModesObjects(LevelModel levelModel, Transform goParent, MatchThreeCell[,] mainObjectArray)
        {
            for (int row = 0; row < levelModel.rowsCount; row++)
            {
                for (int column = 0; column < levelModel.columnsCount; column++)
                {
                    // A cell's tile markup is a colon-separated list of element numbers. For
                    // example, "12:7" puts two tiles on one cell, created in list order.
                    var tmpTilesMarkup = levelModel.ModelForMatchTree.TilesOnCellMarkup[row, column].Split(new char[] { ':' });

                    foreach (var itemValue in tmpTilesMarkup)
                    {
                        var character = new char[] { '\n', '\r', '\t', ' ' };
                        // Whitespace and line breaks around each number are trimmed first. An
                        // empty or non-numeric token still makes int.Parse throw a
                        // FormatException.
                        var currentValue = itemValue.Trim(character);

                        var currentCountValue = int.Parse(currentValue);

                        var currentName = Enum.GetName(typeof(MatchThreeElementType), currentCountValue);

                        var currentItem = (MatchThreeElementType)Enum.Parse(typeof(MatchThreeElementType), currentName);
                        // An M3_Emty_Tile entry creates nothing, so a cell whose markup is only
                        // that value gets no tile.
                        if (currentItem != MatchThreeElementType.M3_Emty_Tile)
                        {
                            var currentTile = GameObject.Instantiate(m_getTilePrefab(currentItem), goParent).GetComponent<MatchThreeTile>();

                            currentTile.name = currentName + "_" + (row) + "_" + (column);
                            currentTile.transform.localScale = ApplicationContainer.Instance.GlobalConst.MATCHTHREE_NORMAL_ITEM_SCALE;
                            currentTile.CurrentCell = mainObjectArray[row, column];

                            // The anchor getter has its own single slot, so a second one on the
                            // same cell replaces the first. Every other tile is appended to
                            // TilesOnCell in markup order.
                            if (currentItem == MatchThreeElementType.M3_Anchor_Getter)
                            {
                                mainObjectArray[row, column].CellModel.AnchorGetter = currentTile;
                            }
                            else
                            {
                                mainObjectArray[row, column].CellModel.TilesOnCell.Add(currentTile);
                            }

                            // Later tokens on a cell overwrite the CellType and ItemHoldType
                            // written by earlier ones. For example, M3_Ice_1 followed by
                            // M3_Chain_1 ends with Item_Hold_Visible and
                            // Cell_Virtual_Hold_Matching. Every case below reads ItemOnCell, so
                            // such a cell needs an item from BuildItem, or a
                            // NullReferenceException follows.
                            switch (currentItem)
                            {
                                case MatchThreeElementType.M3_Rock_Ore_1:
                                case MatchThreeElementType.M3_Rock_Ore_2:
                                case MatchThreeElementType.M3_Rock_Ore_3:
                                    (currentTile as TileOre).Initialize(m_getSpriteList(new Vector2(row, column), "Ore", currentItem, levelModel), m_getSprite(currentItem), true, true);

                                    // The local position is computed against goParent before
                                    // reparenting. Assigning Transform.parent keeps the world
                                    // position, so the ore stays over its cell and afterwards
                                    // moves with the item.
                                    currentTile.transform.localPosition = this.GetCurrentGoPosition(row, column) + ApplicationContainer.Instance.GlobalConst.MATCHTHREE_TILE_POS_OVER;

                                    currentTile.transform.parent = mainObjectArray[row, column].CellModel.ItemOnCell.transform;
                                    mainObjectArray[row, column].CellModel.OreOnCell = currentTile;

                                    mainObjectArray[row, column].CellModel.ItemOnCell.ItemHoldType = ItemHoldType.Item_Can_Move_Diagonal;
                                    // Cell_Ore replaces the Cell_Full that CreateItems set.
                                    mainObjectArray[row, column].CellModel.CellType = TypeOfCell.Cell_Ore;
                                    break;
                                case MatchThreeElementType.M3_Ice_1:

                                    currentTile.Initialize(m_getSprite(currentItem));

                                    currentTile.transform.localPosition = this.GetCurrentGoPosition(row, column) + ApplicationContainer.Instance.GlobalConst.MATCHTHREE_TILE_POS_OVER;

                                    mainObjectArray[row, column].CellModel.ItemOnCell.ItemHoldType = ItemHoldType.Item_Can_Move_Diagonal;

                                    currentTile.transform.parent = mainObjectArray[row, column].CellModel.ItemOnCell.transform;
                                    mainObjectArray[row, column].CellModel.IceOnCell = currentTile;
                                    // Setting IceLevel to 1 here, and to 2 for M3_Ice_2, is the
                                    // only difference between the two ice cases. In both cases the
                                    // iced item stops being destroyable by bombs.
                                    mainObjectArray[row, column].CellModel.ItemOnCell.IceLevel = 1;
                                    mainObjectArray[row, column].CellModel.ItemOnCell.IsDestroyByBomb = false;
                                    break;
                                case MatchThreeElementType.M3_Ice_2:

                                    currentTile.Initialize(m_getSprite(currentItem));

                                    currentTile.transform.localPosition = this.GetCurrentGoPosition(row, column) + ApplicationContainer.Instance.GlobalConst.MATCHTHREE_TILE_POS_OVER;

                                    mainObjectArray[row, column].CellModel.ItemOnCell.ItemHoldType = ItemHoldType.Item_Can_Move_Diagonal;

                                    currentTile.transform.parent = mainObjectArray[row, column].CellModel.ItemOnCell.transform;
                                    mainObjectArray[row, column].CellModel.IceOnCell = currentTile;
                                    mainObjectArray[row, column].CellModel.ItemOnCell.IceLevel = 2;
                                    mainObjectArray[row, column].CellModel.ItemOnCell.IsDestroyByBomb = false;
                                    break;
                                case MatchThreeElementType.M3_Chain_1:

                                    currentTile.Initialize(m_getSprite(currentItem));

                                    currentTile.transform.localPosition = this.GetCurrentGoPosition(row, column) + ApplicationContainer.Instance.GlobalConst.MATCHTHREE_TILE_POS_OVER;

                                    // Chains keep the item visible but held, clear
                                    // IsDestroyByNeighbour and mark the cell
                                    // Cell_Virtual_Hold_Matching. Unlike ice and ore, they stay
                                    // parented under goParent.
                                    mainObjectArray[row, column].CellModel.ItemOnCell.ItemHoldType = ItemHoldType.Item_Hold_Visible;
                                    mainObjectArray[row, column].CellModel.ItemOnCell.IsDestroyByNeighbour = false;
                                    mainObjectArray[row, column].CellModel.CellType = TypeOfCell.Cell_Virtual_Hold_Matching;
                                    break;
                                case MatchThreeElementType.M3_Chain_2:

                                    currentTile.Initialize(m_getSprite(currentItem));

                                    currentTile.transform.localPosition = this.GetCurrentGoPosition(row, column) + ApplicationContainer.Instance.GlobalConst.MATCHTHREE_TILE_POS_OVER;

                                    mainObjectArray[row, column].CellModel.ItemOnCell.ItemHoldType = ItemHoldType.Item_Hold_Visible;
                                    mainObjectArray[row, column].CellModel.ItemOnCell.IsDestroyByNeighbour = false;
                                    mainObjectArray[row, column].CellModel.CellType = TypeOfCell.Cell_Virtual_Hold_Matching;
                                    break;
                                case MatchThreeElementType.M3_Grass_1:
                                    currentTile.Initialize(m_getSprite(currentItem));

                                    // Grass layers sit at the UNDER offset. The only thing they
                                    // change on the cell is the item's hold type, set to the same
                                    // value CreateItems already gave it.
                                    currentTile.transform.localPosition = this.GetCurrentGoPosition(row, column) + ApplicationContainer.Instance.GlobalConst.MATCHTHREE_TILE_POS_UNDER;

                                    mainObjectArray[row, column].CellModel.ItemOnCell.ItemHoldType = ItemHoldType.Item_Can_Move_Diagonal;
                                    break;
                                case MatchThreeElementType.M3_Grass_2:
                                    currentTile.Initialize(m_getSprite(currentItem));

                                    currentTile.transform.localPosition = this.GetCurrentGoPosition(row, column) + ApplicationContainer.Instance.GlobalConst.MATCHTHREE_TILE_POS_UNDER;

                                    mainObjectArray[row, column].CellModel.ItemOnCell.ItemHoldType = ItemHoldType.Item_Can_Move_Diagonal;
                                    break;
                                case MatchThreeElementType.M3_Grass_3:

                                    currentTile.Initialize(m_getSprite(currentItem));

                                    currentTile.transform.localPosition = this.GetCurrentGoPosition(row, column) + ApplicationContainer.Instance.GlobalConst.MATCHTHREE_TILE_POS_UNDER;

                                    mainObjectArray[row, column].CellModel.ItemOnCell.ItemHoldType = ItemHoldType.Item_Can_Move_Diagonal;
                                    break;
                                case MatchThreeElementType.M3_Clouds:

                                    (currentTile as TileClouds).Initialize(m_getSpriteList(new Vector2(row, column), "RaysOfGoodness", currentItem, levelModel));

                                    currentTile.transform.localPosition = this.GetCurrentGoPosition(row, column) + ApplicationContainer.Instance.GlobalConst.MATCHTHREE_TILE_POS_UNDER;

                                    mainObjectArray[row, column].CellModel.ItemOnCell.ItemHoldType = ItemHoldType.Item_Can_Move_Diagonal;
                                    break;
                                case MatchThreeElementType.M3_Slim:

                                    (currentTile as TileSlime).Initialize(m_getSpriteList(new Vector2(row, column), "Slime", currentItem, levelModel));

                                    currentTile.transform.localPosition = this.GetCurrentGoPosition(row, column) + ApplicationContainer.Instance.GlobalConst.MATCHTHREE_TILE_POS_UNDER;

                                    mainObjectArray[row, column].CellModel.ItemOnCell.ItemHoldType = ItemHoldType.Item_Can_Move_Diagonal;
                                    break;
                                case MatchThreeElementType.M3_Darkness:
                                    (currentTile as TileDarkness).Initialize(m_getSpriteList(new Vector2(row, column), "Darkness", currentItem, levelModel));

                                    // Darkness uses the OVER2 offset, hides the item, and marks
                                    // the cell Cell_Virtual_Hold rather than the matching variant
                                    // used by chains and boxes.
                                    currentTile.transform.localPosition = this.GetCurrentGoPosition(row, column) + ApplicationContainer.Instance.GlobalConst.MATCHTHREE_TILE_POS_OVER2;

                                    mainObjectArray[row, column].CellModel.ItemOnCell.ItemHoldType = ItemHoldType.Item_Hold_Not_Visible;
                                    mainObjectArray[row, column].CellModel.CellType = TypeOfCell.Cell_Virtual_Hold;
                                    break;
                                case MatchThreeElementType.M3_Box_1:
                                    currentTile.Initialize(m_getSprite(currentItem));

                                    currentTile.transform.localPosition = this.GetCurrentGoPosition(row, column) + ApplicationContainer.Instance.GlobalConst.MATCHTHREE_TILE_POS_OVER;

                                    // All four box levels share this setup; only the sprite
                                    // differs between them.
                                    mainObjectArray[row, column].CellModel.CellType = TypeOfCell.Cell_Virtual_Hold_Matching;

                                    mainObjectArray[row, column].CellModel.ItemOnCell.ItemHoldType = ItemHoldType.Item_Hold_Not_Visible;
                                    break;
                                case MatchThreeElementType.M3_Box_2:
                                    currentTile.Initialize(m_getSprite(currentItem));

                                    currentTile.transform.localPosition = this.GetCurrentGoPosition(row, column) + ApplicationContainer.Instance.GlobalConst.MATCHTHREE_TILE_POS_OVER;

                                    mainObjectArray[row, column].CellModel.CellType = TypeOfCell.Cell_Virtual_Hold_Matching;
                                    mainObjectArray[row, column].CellModel.ItemOnCell.ItemHoldType = ItemHoldType.Item_Hold_Not_Visible;
                                    break;
                                case MatchThreeElementType.M3_Box_3:
                                    currentTile.Initialize(m_getSprite(currentItem));

                                    currentTile.transform.localPosition = this.GetCurrentGoPosition(row, column) + ApplicationContainer.Instance.GlobalConst.MATCHTHREE_TILE_POS_OVER;

                                    mainObjectArray[row, column].CellModel.CellType = TypeOfCell.Cell_Virtual_Hold_Matching;
                                    mainObjectArray[row, column].CellModel.ItemOnCell.ItemHoldType = ItemHoldType.Item_Hold_Not_Visible;
                                    break;
                                case MatchThreeElementType.M3_Box_4:
                                    currentTile.Initialize(m_getSprite(currentItem));

                                    currentTile.transform.localPosition = this.GetCurrentGoPosition(row, column) + ApplicationContainer.Instance.GlobalConst.MATCHTHREE_TILE_POS_OVER;

                                    mainObjectArray[row, column].CellModel.CellType = TypeOfCell.Cell_Virtual_Hold_Matching;
                                    mainObjectArray[row, column].CellModel.ItemOnCell.ItemHoldType = ItemHoldType.Item_Hold_Not_Visible;
                                    break;
                            }

                            // Types outside the switch, including M3_Anchor_Getter, get only the
                            // name, scale and cell set above, with no Initialize call and no
                            // position change. Every created tile still records its type here.
                            currentTile.CurrentMatchThreeType = currentItem;
                        }
                    }
                }
            }
        }

        private void CreateGnomeObjects(LevelModel levelModel, Transform goParent, MatchThreeCell[,] mainObjectArray)
        {
            for (int row = 0; row < levelModel.rowsCount; row++)
            {
                for (int column = 0; column < levelModel.columnsCount; column++)
                {
                    var currentItemValue = levelModel.ModelForMatchTree.GnomesMarkup[row, column];
                    // A null entry means the cell has no gnome.
                    if (currentItemValue == null)
                    {
                        continue;
                    }

                    // Gnome markup splits on '/'. Of the first part, only whether it contains an
                    // underscore is read; the second part selects the size. A value without '/'
                    // yields a single part and creates no gnome.
                    var tmpGnomeMarkups = currentItemValue.Split(new char[] { '/' });

                    if (tmpGnomeMarkups.Length > 1)
                    {
                        var currentItem = GameObject.Instantiate(this.m_getTilePrefab(MatchThreeElementType.M3_Gnome), goParent).GetComponent<TileGnomes>();
                        currentItem.CurrentCell = mainObjectArray[row, column];

                        currentItem.Initialize(m_getSprite(MatchThreeElementType.M3_Gnome));

                        var posXMax = new Vector3(0.276f, 0.51f, 0);
                        var posXMin = new Vector3(0.509f, -0.259f, 0);
                        Vector3 tmpGnomePos = Vector3.zero;

                        if (tmpGnomeMarkups[0].Contains("_"))
                        {
                            // An underscore in the first part turns the gnome 90 degrees about z,
                            // in world space.
                            currentItem.transform.eulerAngles = new Vector3(0, 0, 90);

                        }

                        // Size "1" uses the small scale with no offset. Size "2" uses the large
                        // scale plus an offset that depends on the rotation. Any other value keeps
                        // the prefab's scale and adds no offset.
                        switch (tmpGnomeMarkups[1])
                        {
                            case "1":
                                currentItem.transform.localScale = new Vector3(0.38f, 0.535f, 1f);
                                break;
                            case "2":
                                currentItem.transform.localScale = new Vector3(0.8f, 0.81f, 1f);

                                if (tmpGnomeMarkups[0].Contains("_"))
                                {
                                    tmpGnomePos = posXMax;
                                }
                                else
                                {
                                    tmpGnomePos = posXMin;
                                }
                                break;
                        }

                        // Example: markup "_/2" on a cell at (x, y, 0) rotates the gnome, scales
                        // it to 0.8 by 0.81, and places it at (x + 0.276, y + 0.51, -0.5). Markup
                        // "a/2" places it at (x + 0.509, y - 0.259, -0.5) with no rotation.
                        currentItem.transform.localPosition = this.GetCurrentGoPosition(row, column) + new Vector3(0, 0, -.5f) + tmpGnomePos;

                        // Gnomes join the same TilesOnCell list as markup tiles, after any that
                        // CreateTilesModesObjects added to this cell.
                        mainObjectArray[row, column].CellModel.TilesOnCell.Add(currentItem);

                        currentItem.CurrentMatchThreeType = MatchThreeElementType.M3_Gnome;
                    }
                }
            }
        }

        /// <summary>
        /// Columns step right from MATCHTHREE_OFFSET_LEFT and rows step down from
        /// MATCHTHREE_OFFSET_TOP, each by CHIP_SIZE_AND_BORDER / 100 units. If CHIP_SIZE_AND_BORDER
        /// were 80, row 2, column 3 would lie at (left + 2.4, top - 1.6, 0). Dividing by 100f keeps
        /// the fractional part. z is always 0, and callers add their own depth.
        /// </summary>
        public Vector3 GetCurrentGoPosition(int row, int column)
        {
            Vector3 result = new Vector3();

            float xValue = ApplicationContainer.Instance.GlobalConst.MATCHTHREE_OFFSET_LEFT + ((ApplicationContainer.Instance.GlobalConst.CHIP_SIZE_AND_BORDER * column) / 100f);
            float yValue = ApplicationContainer.Instance.GlobalConst.MATCHTHREE_OFFSET_TOP - ((ApplicationContainer.Instance.GlobalConst.CHIP_SIZE_AND_BORDER * row) / 100f);
            result = new Vector3(xValue, yValue, 0);

            return result;
        }
    }
}
