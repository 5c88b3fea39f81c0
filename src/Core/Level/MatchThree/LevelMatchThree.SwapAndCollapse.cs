/*
 * Handles the swap-and-match part of the match-three level: event wiring, building tile sprites
 * from the atlas by neighbour shape, and resolving a swap into matches, bombs, rainbows or an
 * undo. Handlers are attached in InitEvent and must be detached in UnInitEvent with the same
 * method groups. A swap flows from SwapTwoCells, which exchanges items and marks cells in action,
 * into SwapCollapse, which gathers matches for both cells and hands lists of three or more to
 * TotalCollapse. The level fields m_listOfMatchingItems, m_listOfFallingItems, m_AnalysisCoroutine
 * and the cloud and tile flags are shared across these steps.
 */
using System.Collections.Generic;
using Assets.Scripts.System.Application;
using Assets.Scripts.System.DataBase.Models.Level;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.U2D;

namespace Assets.Scripts.Core.Level.MatchThree
{
    public partial class LevelMatchThree : LevelBase
    {
        /// <summary>
        /// Subscribes every level handler to the shared event holder; since C# multicast events
        /// keep one entry per `+=`, calling this twice without UnInitEvent would make each handler
        /// run twice per raise.
        /// </summary>
        private void InitEvent()
        {
            Singleton<ApplicationContainer>.Instance.EventHolder.OnSwapCollapseEvent += SwapCollapse;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnSwapTwoCellsEnvent += SwapTwoCells;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnEraseActivateEvent += EraseToggle;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnEraseDeactivateEvent += EraseDeactivate;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnEraseCellEvent += EraseCell;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnBombCollapsEvent += BombCollaps;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnM3ChangeTaskCounterEvent += ChangeTaskCounter;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnShowMatchThreeTutorialEvent += ShowMatchThreeTutorial;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnReloadButtonClickEvent += OnRestart;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnStartCheckForPotentialMatchesEvent +=
                StartCheckForPotentialMatches;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnStopCheckForPotentialMatchesEvent += StopCheckForPotentialMatches;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnMoveEndEvent += MoveEnd;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnMatchThreeItemsActivityChangeColidersEvent += ActivityChangeColiders;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnShowHammerHighLightEvent += ShowHammerHighLight;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnItemMatchFactoryEvent += DecreaseFactoryRequest;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnGenerateSquareTileEvent += GenerateSquareTile;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnSetIsFallingEvent += SetIsFalling;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnSetMoveStartEvent += SetMoveStart;
        }

        /// <summary>
        /// Mirrors InitEvent handler for handler; any handler added there and left out here keeps
        /// this level referenced by the event holder after teardown.
        /// </summary>
        private void UnInitEvent()
        {
            Singleton<ApplicationContainer>.Instance.EventHolder.OnSwapCollapseEvent -= SwapCollapse;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnSwapTwoCellsEnvent -= SwapTwoCells;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnEraseActivateEvent -= EraseToggle;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnEraseDeactivateEvent -= EraseDeactivate;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnEraseCellEvent -= EraseCell;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnBombCollapsEvent -= BombCollaps;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnM3ChangeTaskCounterEvent -= ChangeTaskCounter;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnShowMatchThreeTutorialEvent -= ShowMatchThreeTutorial;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnReloadButtonClickEvent -= OnRestart;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnStartCheckForPotentialMatchesEvent -=
                StartCheckForPotentialMatches;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnStopCheckForPotentialMatchesEvent -= StopCheckForPotentialMatches;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnMoveEndEvent -= MoveEnd;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnMatchThreeItemsActivityChangeColidersEvent -=
                ActivityChangeColiders;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnShowHammerHighLightEvent -= ShowHammerHighLight;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnItemMatchFactoryEvent -= DecreaseFactoryRequest;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnGenerateSquareTileEvent -= GenerateSquareTile;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnSetIsFallingEvent -= SetIsFalling;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnSetMoveStartEvent -= SetMoveStart;
        }

        /// <summary>
        /// Looks the sprite up in the atlas by the enum member's name, so an element type only gets
        /// art if the atlas holds a sprite named exactly like it.
        /// </summary>
        public Sprite GetSprite(MatchThreeElementType currentType)
        {
            Sprite sprite = m_spriteAtlas.GetSprite(currentType.ToString());
            return sprite;
        }

        /// <summary>
        /// Clears per-level state before a level is built or restarted: the falling-item list and
        /// the move, rainbow-score and factory-request counters.
        /// </summary>
        private void ResetVariables()
        {
            m_listOfFallingItems.Clear();
            m_rainbowScore = 0f;
            m_movesCount = 0;
            m_rainbowScore = 0f;
            m_factoryRequestCounter = 0;
        }

        private void LevelBuildComplete()
        {
        }
        
        /// <summary>
        /// Convenience overload that treats the neighbour data as coming from the markup
        /// (fromMarkup = true).
        /// </summary>
        public List<Sprite> GenerateTiledSprites(Vector2 coords, string spritePrefix, MatchThreeElementType currentType, LevelModel levelModel)
        {
           return GenerateTiledSprites(coords, spritePrefix, currentType, levelModel, true);
        }

        /// <summary>
        /// Returns eight entries, two per quarter 1..4: the quarter sprite and then either the
        /// corner sprite named prefix + "_C" + quarter or null; coords.x is used as the row and
        /// coords.y as the column, both truncated to int.
        /// </summary>
        public List<Sprite> GenerateTiledSprites(Vector2 coords, string spritePrefix, MatchThreeElementType currentType, LevelModel levelModel, bool fromMarkup)
        {
            List<Sprite> spAlist = new List<Sprite>();         
            bool needAngle = false;
            for (int quart = 1; quart <= 4; quart++)
            {                
                    // needAngle is set by GenerateQuarterSprite for this quarter and decides
                    // whether the following slot gets a corner sprite; for empty-cell and factory
                    // types both slots stay null.
                    spAlist.Add(GenerateQuarterSprite(quart, (int)coords.x, (int)coords.y, spritePrefix, currentType, levelModel, fromMarkup, false, out needAngle));

                    if (needAngle)
                    {
                        spAlist.Add(m_spriteAtlas.GetSprite(spritePrefix + "_C" + quart));
                    }
                    else
                    {
                        spAlist.Add(null);
                    }
            }
            return spAlist;
        }

        /// <summary>
        /// Builds a tile with every neighbour check skipped, so each quarter resolves to prefix +
        /// "_HV" + quarter and every corner slot is null, keeping the same eight-slot layout as
        /// GenerateTiledSprites.
        /// </summary>
        public List<Sprite> GenerateSquareTile(string spritePrefix, MatchThreeElementType currentType)
        {
            List<Sprite> spAlist = new List<Sprite>();
            bool needAngle = false;
            for (int quart = 1; quart <= 4; quart++)
            {
                // Row and column 0 are passed only to fill the signature; with forceMakeSquare set
                // they are never read.
                spAlist.Add(GenerateQuarterSprite(quart, 0, 0, spritePrefix, currentType, m_levelModel, false, true, out needAngle));
                spAlist.Add(null);
            }
            return spAlist;
        }

        /// <summary>
        /// Picks one quarter of a tile sprite from three neighbour checks (diagonal, horizontal,
        /// vertical) in that quarter's direction, building the atlas name as prefix + suffix +
        /// quarter number; empty cells and factories get no sprite and no corner.
        /// </summary>
        private Sprite GenerateQuarterSprite(int quarter, int row, int column, string spritePrefix, MatchThreeElementType currentType, LevelModel levelModel, bool fromMarkup, bool forceMakeSquare, out bool needAngle)
        {
            if (currentType == MatchThreeElementType.M3_Empty_Cell || currentType == MatchThreeElementType.M3_Factory)
            {
                needAngle = false;
                return null;
            }
            Vector2 point = Vector2.zero;
            Vector2 pointH = Vector2.zero;
            Vector2 pointV = Vector2.zero;
            // Quarter 1 looks up-left, 2 up-right, 3 down-left and 4 down-right; Unity's up is (0,
            // 1) and left is (-1, 0), so quarter 1's diagonal is (-1, 1). Any other number leaves
            // all three directions at zero.
            switch (quarter)
            {
                case 1:
                    point = Vector2.left + Vector2.up;
                    pointH = Vector2.left;
                    pointV = Vector2.up;
                    break;
                case 2:
                    point = Vector2.right + Vector2.up;
                    pointH = Vector2.right;
                    pointV = Vector2.up;
                    break;
                case 3:
                    point = Vector2.left + Vector2.down;
                    pointH = Vector2.left;
                    pointV = Vector2.down;
                    break;
                case 4:
                    point = Vector2.right + Vector2.down;
                    pointH = Vector2.right;
                    pointV = Vector2.down;
                    break;
                default:
                    break;
            }
            bool checkPoint = false;
            bool checkPointH = false;
            bool checkPointV = false;
            // With forceMakeSquare all three checks stay false, which always lands in the final
            // "_HV" branch below.
            if (!forceMakeSquare)
            {
                checkPoint = m_matchThreeAnalyzer.CheckNeighbourForCell(row, column, currentType, point, m_fieldCellsArray, fromMarkup, levelModel);
                checkPointH = m_matchThreeAnalyzer.CheckNeighbourForCell(row, column, currentType, pointH, m_fieldCellsArray, fromMarkup, levelModel);
                checkPointV = m_matchThreeAnalyzer.CheckNeighbourForCell(row, column, currentType, pointV, m_fieldCellsArray, fromMarkup, levelModel);
            }
            // A corner piece is requested when the diagonal check passes but the horizontal one
            // fails; Darkness narrows this further below.
            needAngle = checkPoint && !checkPointH;
            // For non-Darkness types a passing diagonal, or horizontal and vertical both passing,
            // gives "_N". Example for quarter 3: diagonal true, horizontal false gives "_N3" and
            // needAngle true.
            if (checkPoint || (checkPointH && checkPointV))
            {
                // Darkness uses its own table: diagonal only gives "_HV", diagonal plus vertical
                // gives "_V" with a corner, horizontal without vertical gives "_H", and horizontal
                // plus vertical gives "_N".
                if (currentType == MatchThreeElementType.M3_Darkness)
                {
                    needAngle = checkPoint && !checkPointH && checkPointV;
                    if (checkPoint && !checkPointH && !checkPointV)
                    {
                        return m_spriteAtlas.GetSprite(spritePrefix + "_HV" + quarter);
                    }
                    else
                    {
                        if (!checkPointH)
                        {
                            return m_spriteAtlas.GetSprite(spritePrefix + "_V" + quarter);
                        }
                        else
                        {
                            if (!checkPointV)
                            {
                                return m_spriteAtlas.GetSprite(spritePrefix + "_H" + quarter);
                            }
                            else
                            {
                                return m_spriteAtlas.GetSprite(spritePrefix + "_N" + quarter);
                            }
                        }
                    }
                }
                else
                {
                    return m_spriteAtlas.GetSprite(spritePrefix + "_N" + quarter);
                }
            }
            else
            {
                // Diagonal failed and horizontal and vertical did not both pass, so at most one of
                // them is true: vertical alone gives "_V", horizontal alone "_H", neither "_HV".
                if (checkPointV)
                {
                    return m_spriteAtlas.GetSprite(spritePrefix + "_V" + quarter);
                }
                else
                if (checkPointH)
                {
                    return m_spriteAtlas.GetSprite(spritePrefix + "_H" + quarter);
                }
                else
                {
                    return m_spriteAtlas.GetSprite(spritePrefix + "_HV" + quarter);
                }
            }
        }

        /// <summary>
        /// Resolves a swap of aCell and bCell: a rainbow swapped by hand is handed to a rainbow
        /// coroutine and returns early; otherwise matches of both cells are gathered, bombs and
        /// anchors are triggered, lists of three or more are collapsed, and a swap with no match
        /// and no bomb is animated back.
        /// </summary>
        private void SwapCollapse(MatchThreeCell aCell, MatchThreeCell bCell, bool isMovedByHand = false)
        {
            // For a player swap the move is flagged as started and the analysis coroutine is
            // stopped; every exit below that is reached by hand, except the single-rainbow branch,
            // restarts it.
            if (isMovedByHand)
            {
                Singleton<ApplicationContainer>.Instance.EventHolder.OnSetMoveStart(true);
                Singleton<ApplicationContainer>.Instance.AudioController.PlaySound("m3/swap_fishek");
                StopCoroutine(m_AnalysisCoroutine);

            }
            List<MatchThreeCell> aCellList = new List<MatchThreeCell>();
            List<MatchThreeCell> bCellList = new List<MatchThreeCell>();
            MatchThreeCell BombCenterCell = null;
            bool firstCell = false;
            if (aCell != null)
            {
                // Only aCell's lookup receives the by-hand flag; bCell's lookup below always
                // passes false.
                aCellList = m_matchThreeAnalyzer.GetAllMatches(aCell, m_fieldCellsArray, isMovedByHand);

                if (isMovedByHand)
                {
                    // Bomb items are recognised by "Bomb" appearing in the enum name; firstCell
                    // records that the bomb was found on aCell, which later decides which cell
                    // goes out as the second bomb argument.
                    if (aCell.CellModel.ItemOnCell.CurrentMatchThreeType.ToString().Contains("Bomb"))
                    {
                        firstCell = true;
                        BombCenterCell = aCell;
                    }                    
                }
                // A rainbow swapped by hand with anything other than an empty item or an anchor
                // skips normal matching entirely; the cloud flag is computed first so the rainbow
                // coroutines can read it.
                if (isMovedByHand && aCell.CellModel.ItemOnCell.CurrentMatchThreeType == MatchThreeElementType.M3_Rainbow && bCell != null && bCell.CellModel.ItemOnCell.CurrentMatchThreeType != MatchThreeElementType.M3_Emty_Item && bCell.CellModel.ItemOnCell.CurrentMatchThreeType != MatchThreeElementType.M3_Anchor)
                {
                    m_bustBeOnCloud = CheckCellForClouds(aCell, bCell);                    
                    if (bCell.CellModel.ItemOnCell.CurrentMatchThreeType == MatchThreeElementType.M3_Rainbow)
                    {
                        StartCoroutine(TwoRainbowsCollapseAction(aCell.CellModel.ItemOnCell, bCell.CellModel.ItemOnCell));

                        // This check is always true here, since the enclosing condition already
                        // requires a hand move.
                        if (isMovedByHand)
                        {
                            StartCoroutine(m_AnalysisCoroutine);
                        }
                    }
                    else
                    {
                        StartCoroutine(RainbowAction(aCell.CellModel.ItemOnCell, bCell.CellModel.ItemOnCell));
                    }
                    return;
                }
                // Matched items are merged into the shared list without duplicates, since a cell
                // can show up in both aCell's and bCell's matches.
                foreach (MatchThreeCell item in aCellList)
                {
                    if (!m_listOfMatchingItems.Contains(item.CellModel.ItemOnCell))
                    {
                        m_listOfMatchingItems.Add(item.CellModel.ItemOnCell);
                    }
                }
            }
            if (bCell != null)
            {
                bCellList = m_matchThreeAnalyzer.GetAllMatches(bCell, m_fieldCellsArray, false);

                if (isMovedByHand)
                {
                    if (bCell.CellModel.ItemOnCell.CurrentMatchThreeType.ToString().Contains("Bomb"))
                    {
                        BombCenterCell = bCell;
                    }                    
                }
                // Same rainbow rule as for aCell, with bCell as the rainbow and aCell as its
                // partner.
                if (isMovedByHand && bCell.CellModel.ItemOnCell.CurrentMatchThreeType == MatchThreeElementType.M3_Rainbow && aCell != null && aCell.CellModel.ItemOnCell.CurrentMatchThreeType != MatchThreeElementType.M3_Emty_Item && aCell.CellModel.ItemOnCell.CurrentMatchThreeType != MatchThreeElementType.M3_Anchor)
                {
                    m_bustBeOnCloud = CheckCellForClouds(bCell, aCell);                    
                    if (aCell.CellModel.ItemOnCell.CurrentMatchThreeType == MatchThreeElementType.M3_Rainbow)
                    {
                        StartCoroutine(TwoRainbowsCollapseAction(bCell.CellModel.ItemOnCell, aCell.CellModel.ItemOnCell));

                        if (isMovedByHand)
                        {
                            StartCoroutine(m_AnalysisCoroutine);
                        }
                    }
                    else
                    {
                        StartCoroutine(RainbowAction(bCell.CellModel.ItemOnCell, aCell.CellModel.ItemOnCell));
                    }
                    return;
                }
                // An anchor is collected when the other cell's swap produced a match of three or
                // more or when a bomb took part.
                if (aCell.CellModel.ItemOnCell.CurrentMatchThreeType == MatchThreeElementType.M3_Anchor)
                {
                    if (bCellList.Count >= 3 || BombCenterCell != null)
                    {
                        AnchorCollector(aCell);
                    }
                }
                if (bCell.CellModel.ItemOnCell.CurrentMatchThreeType == MatchThreeElementType.M3_Anchor)
                {
                    if (aCellList.Count >= 3 || BombCenterCell != null)
                    {
                        AnchorCollector(bCell);
                    }
                }
                foreach (MatchThreeCell item in bCellList)
                {
                    if (!m_listOfMatchingItems.Contains(item.CellModel.ItemOnCell))
                    {
                        m_listOfMatchingItems.Add(item.CellModel.ItemOnCell);
                    }
                }
            }

            // A bomb swap spends one move and raises the bomb event with the bomb cell and the
            // other swapped cell.
            if (BombCenterCell != null)
            {
                if (isMovedByHand)
                {
                    DecreaseMove(1);
                }
                
                if (firstCell)
                {
                    Singleton<ApplicationContainer>.Instance.EventHolder.OnBombCollaps(BombCenterCell, bCell);
                }
                else
                { 
                    Singleton<ApplicationContainer>.Instance.EventHolder.OnBombCollaps(BombCenterCell, aCell);
                }                
            }

            // At most one move is spent per hand swap: this branch requires that no bomb was
            // found, so it never runs together with the bomb branch above.
            if ((aCellList.Count >= 3 || bCellList.Count >= 3) && BombCenterCell == null)
            {
                if (isMovedByHand)
                {
                    DecreaseMove(1);
                }
            }

            // Combo score is added only when not moved by hand, so cascades score it and a player
            // swap does not; only aCell's match list scores here.
            if (aCellList.Count >= 3)
            {
                if (!isMovedByHand)
                {
                    CalculateScore(Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_SCORE_COMBO);
                }
                // The opposite cell is passed along so TotalCollapse can use it for the cloud
                // check and ItemMatch.
                TotalCollapse(aCellList, false, false, isMovedByHand, bCell);
            }

            if (bCellList.Count >= 3)
            {
                TotalCollapse(bCellList, false, false, isMovedByHand, aCell);
            }
            // By operator precedence this reads (isMovedByHand and aCellList non-empty) or
            // bCellList non-empty. After merging, aCellList's count covers both lists, so e.g. 2
            // plus 1 gives 3 and the undo below is skipped.
            if ((isMovedByHand && (aCellList.Count > 0) || (bCellList.Count > 0)))
            {
                aCellList.AddRange(bCellList);
            }
            // With no match of three and no bomb, the swap is animated back; the callback clears
            // the move-start flag, swaps the items back with SuperSwap, sets bCell to Cell_Full
            // and re-enables analysis, potential-match hints and item colliders.
            if (!(aCellList.Count >= 3) && !(bCellList.Count >= 3) && BombCenterCell == null)
            {
                if (aCell != null && bCell != null)
                {
                    aCell.CellModel.ItemOnCell.UndoSwapMove(aCell.CellModel.ItemOnCell, bCell.CellModel.ItemOnCell, () =>
                    {
                        Singleton<ApplicationContainer>.Instance.EventHolder.OnSetMoveStart(false);
                        aCell.CellModel.ItemOnCell.SuperSwap(aCell.CellModel.ItemOnCell, bCell.CellModel.ItemOnCell);
                        bCell.CellModel.CellType = TypeOfCell.Cell_Full;
                        if (isMovedByHand)
                        {
                            StartCoroutine(m_AnalysisCoroutine);
                        }
                        StartCheckForPotentialMatches();
                        Singleton<ApplicationContainer>.Instance.EventHolder.OnMatchThreeItemsActivityChangeColiders(true);
                    }, 2, 1f);
                }
            }

            else if (isMovedByHand)
            {
                StartCoroutine(m_AnalysisCoroutine);
            }
        }

        /// <summary>
        /// Clears a matched group: plays a match sound, runs ItemMatch, cloud and tile effects per
        /// cell, removes items from the shared match list, may create a bomb, then re-enables
        /// colliders and ends the move.
        /// </summary>
        private void TotalCollapse(List<MatchThreeCell> aList, bool explosionMatch = false, bool rainbowMatch = false, bool isMovedByHand = false, MatchThreeCell bCell = null)
        {
            bool isCloudsExist = false;
            if (aList != null)
            {
                bool isCheckActEnded = true;
                // By hand the loop runs once. Otherwise it ends after a pass only if some cell in
                // the list has no ice; while every cell has ice it repeats.
                while (isCheckActEnded)
                {
                    if (!isMovedByHand)
                    {
                        foreach (var cellIt in aList)
                        {
                            if (cellIt.CellModel.IceOnCell == null)
                            {
                                isCheckActEnded = false;
                                break;
                            }
                        }
                    }
                    else
                    {
                        isCheckActEnded = false;
                    }

                    m_collapsedSomething = true;
                    // Unity's integer Random.Range excludes the maximum, so the sound key ends in
                    // 1, 2 or 3.
                    Singleton<ApplicationContainer>.Instance.AudioController.PlaySound("m3/sobrali_match_" + Random.Range(1, 4));

                    // For a normal match, any cell still in action decreases the factory request,
                    // clears the whole match list and returns at once, skipping item removal, bomb
                    // creation and MoveEnd.
                    if (!explosionMatch)
                    {
                        foreach (var cells in aList)
                        {
                            if (cells.CellModel.CellType == TypeOfCell.Cell_In_Action)
                            {
                                DecreaseFactoryRequest();

                                m_listOfMatchingItems.Clear();
                                return;
                            }
                        }
                    }
                    else
                    {
                        // For an explosion each in-action cell decreases the factory request and
                        // clears the match list, but processing carries on; the continue only
                        // moves to the next cell.
                        foreach (var cells in aList)
                        {
                            if (cells.CellModel.CellType == TypeOfCell.Cell_In_Action)
                            {
                                DecreaseFactoryRequest();

                                m_listOfMatchingItems.Clear();
                                continue;
                            }
                        }
                    }

                    foreach (MatchThreeCell cell in aList)
                    {
                        // Read before ItemMatch runs, so it reflects the item's type at the start
                        // of this cell's handling.
                        bool isEmptyItem = cell.CellModel.ItemOnCell.CurrentMatchThreeType ==
                                           MatchThreeElementType.M3_Emty_Item;
                        if (!rainbowMatch)
                        {
                            // Once a cell touching clouds is found the flag stays set until clouds
                            // are spread below, so later cells are not rechecked until then.
                            if (!isCloudsExist)
                            {
                                isCloudsExist = CheckCellForClouds(cell, bCell);
                            }

                            ItemMatch(cell.CellModel.ItemOnCell, explosionMatch, bCell);
                        }

                        if (isCloudsExist)
                        {
                            // Normal matches spread clouds to the filtered cells whenever the flag
                            // is set; explosions do so only when m_bustBeOnCloud is set, and then
                            // consume it.
                            if (!explosionMatch || m_bustBeOnCloud)
                            {
                                if (explosionMatch)
                                {
                                    m_bustBeOnCloud = false;
                                }

                                AddTileToCells(MatchThreeElementType.M3_Clouds, FilteringCellsForClouds(aList));
                                isCloudsExist = false;
                            }
                        }

                        // Normal and rainbow matches only reach neighbour tiles when no blocking
                        // tile on this cell was destroyed and the item is not empty (rainbow
                        // overrides that); plain explosions run ChangeTilesOncell instead.
                        bool isCellBlockTileDestroyed = ChangeTileOnMatch(cell);
                        if (!explosionMatch || rainbowMatch)
                        {
                            if (!isCellBlockTileDestroyed)
                            {
                                if (!isEmptyItem || rainbowMatch)
                                {
                                    NeighborTilesChecker(cell);
                                }
                            }

                            if (cell.CellModel.ItemOnCell.IsCanDestroyNeighbor)
                            {
                                CheckItemNeighbors(cell);
                            }
                        }
                        else
                        {
                            bool isTileDestroyed = ChangeTilesOncell(cell);
                            if (isTileDestroyed)
                            {
                                // Only a true result is stored, so once set the flag stays set
                                // here and stops MoveEnd at the end of this method.
                                m_blockedTileDestroyed = isTileDestroyed;
                            }
                        }

                        m_listOfMatchingItems.Remove(cell.CellModel.ItemOnCell);
                    }
                    if (!explosionMatch)
                    {
                        // Four or more matched cells create a bomb on the first cell, typed by the
                        // group size capped at 7: 5 cells give type 5, 9 cells give 7. The bomb is
                        // created only on the pass that ends the loop.
                        if (aList.Count > 3)
                        {
                            int bombType = aList.Count;
                            if (bombType > 7)
                            {
                                bombType = 7;
                            }
                            if (!isCheckActEnded)
                            {
                                CreateBomb(aList[0], bombType);
                            }
                            m_listOfFallingItems.Remove(aList[0].CellModel.ItemOnCell);
                        }
                    }
                }

                // Colliders are re-enabled only when nothing is still moving.
                if (!m_isMoving)
                {
                    Singleton<ApplicationContainer>.Instance.EventHolder.OnMatchThreeItemsActivityChangeColiders(true);
                }

                // The move ends here unless a blocking tile was destroyed; explosions end it only
                // during an erase move.
                if (!m_blockedTileDestroyed)
                {
                    if (!explosionMatch || m_eraseMove)
                    {
                        MoveEnd();
                    }
                }
            }
        }

        /// <summary>
        /// Keeps cells with no tiles, and cells whose tiles all sit below the clouds priority; with
        /// a priority of 5, a cell holding tiles of priority 2 and 5 is dropped.
        /// </summary>
        private List<MatchThreeCell> FilteringCellsForClouds(List<MatchThreeCell> aList)
        {
            List<MatchThreeCell> matchCells = new List<MatchThreeCell>();
            foreach (MatchThreeCell cell in aList)
            {
                if (cell.CellModel.TilesOnCell.Count > 0)
                {
                    bool isTileOkay = true;
                    foreach (MatchThreeTile tile in cell.CellModel.TilesOnCell)
                    {
                        if (tile.Priority >=
                            Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_CLOUDS_PRIORITY)
                        {
                            isTileOkay = false;
                            break;
                        }
                    }

                    if (isTileOkay)
                    {
                        matchCells.Add(cell);
                    }
                }
                else
                {
                    matchCells.Add(cell);
                }
            }

            return matchCells;
        }

        /// <summary>
        /// Exchanges the items of two cells and points each item's ItemCell back at its new cell;
        /// the temp copy is taken before Bcell's item is overwritten.
        /// </summary>
        public void SwapTwoCells(MatchThreeCell Acell, MatchThreeCell Bcell)
        {
            MatchThreeItem temp = Bcell.CellModel.ItemOnCell;
            // Bcell is always marked in action, while Acell keeps its type when it is a factory
            // cell.
            Bcell.CellModel.CellType = TypeOfCell.Cell_In_Action;
            Bcell.CellModel.ItemOnCell = Acell.CellModel.ItemOnCell;
            Bcell.CellModel.ItemOnCell.ItemCell = Bcell;
            if (Acell.CellModel.CellType != TypeOfCell.Cell_Factory)
            {
                Acell.CellModel.CellType = TypeOfCell.Cell_In_Action;
            }
            Acell.CellModel.ItemOnCell = temp;
            Acell.CellModel.ItemOnCell.ItemCell = Acell;
        }
    }
}
