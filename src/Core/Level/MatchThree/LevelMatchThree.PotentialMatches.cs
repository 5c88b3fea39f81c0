/*
 * Finds a swap that would make a match, shows it to the player as a repeating hint, and reshuffles
 * the chips when no such swap exists. GetPotentialMathes trial-swaps each pair of neighbouring
 * items on the live cells, asks m_matchThreeAnalyzer for matches, swaps back, and keeps the
 * largest candidate. CheckPotentialMatches stores that candidate in m_potentialMatches and loops
 * ActionMoveHintChip and SizeUpCoroutine until StopCheckForPotentialMatches stops all three
 * coroutine fields. A null result starts ShuffleNoMorePotentionalMatches. The second part holds
 * level teardown in OnDestroy and MoveEnd, which closes a turn and restarts the hint loop.
 */
using Assets.Scripts.System.Application;
using Assets.Scripts.System.DataBase.Models.Level;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Assets.Scripts.Core.Level.MatchThree {
    public partial class LevelMatchThree : LevelBase {
        /// <summary>
        /// Stopping the coroutines does not stop moves or scale tweens they already started,
        /// because those run through item callbacks. So every item on the board is told to stop
        /// moving and scaling, and the last hint items are then set back to normal scale.
        /// </summary>
        private void StopCheckForPotentialMatches() {
            if (m_AnimatePotentialMatchesCoroutine != null) {
                base.StopCoroutine(m_AnimatePotentialMatchesCoroutine);
            }

            if (m_CheckPotentialMatchesCoroutine != null) {
                base.StopCoroutine(m_CheckPotentialMatchesCoroutine);
            }

            if (m_MovePotentialMatchesCoroutine != null) {
                base.StopCoroutine(m_MovePotentialMatchesCoroutine);
            }

            foreach (var cell in m_fieldCellsArray) {
                if (cell.CellModel.ItemOnCell != null) {
                    cell.CellModel.ItemOnCell.StopMoveToMatchThree();
                    ApplicationContainer.Instance.EventHolder.OnStopScale(cell.CellModel.ItemOnCell);
                }
            }

            // This resets only scale, to 0.7, the same value SizeDownForPotentialMatches uses as
            // the resting size.
            ResetPositionForPotentialMatches();
        }

        /// <summary>
        /// Stopping first keeps a single hint loop running, even when this is called from several
        /// turn ends in a row.
        /// </summary>
        private void StartCheckForPotentialMatches() {
            StopCheckForPotentialMatches();

            if (!m_isLevelComplete) {
                m_CheckPotentialMatchesCoroutine = CheckPotentialMatches();
                base.StartCoroutine(m_CheckPotentialMatchesCoroutine);
            }
        }

        /// <summary>
        /// Runs until StopCheckForPotentialMatches stops it. While the tutorial is active, the
        /// stored m_potentialMatches is reused instead of being recomputed. If that stored value is
        /// null, the tutorial case does nothing at all.
        /// </summary>
        private IEnumerator CheckPotentialMatches() {
            if (!ApplicationContainer.Instance.TutorialController.IsActive) {
                m_potentialMatches = GetPotentialMathes();
            }

            if (m_potentialMatches != null) {
                if (!ApplicationContainer.Instance.TutorialController.IsActive) {
                    // The first hint waits ten seconds in normal play and one second in the
                    // tutorial.
                    yield return new WaitForSeconds(10f);
                } else {
                    yield return new WaitForSeconds(1f);
                }

                // Each pass runs for two seconds. The move and scale coroutines started in the
                // pass are then stopped, so any part of SizeUpCoroutine whose waits go past two
                // seconds is cut off.
                while (true) {
                    // A single-item hint comes from NoMorePotentialMatches and is only scaled.
                    // Lists with two or more items also nudge the first item toward the last one,
                    // which is the swap partner.
                    if (m_potentialMatches.Count > 1) {
                        m_MovePotentialMatchesCoroutine = ActionMoveHintChip(m_potentialMatches.First(), m_potentialMatches.Last());
                        base.StartCoroutine(m_MovePotentialMatchesCoroutine);
                    }

                    m_AnimatePotentialMatchesCoroutine = SizeUpCoroutine(m_potentialMatches);
                    base.StartCoroutine(m_AnimatePotentialMatchesCoroutine);


                    yield return new WaitForSeconds(2f);

                    if (m_potentialMatches.Count > 1 && m_MovePotentialMatchesCoroutine != null) {
                        base.StopCoroutine(m_MovePotentialMatchesCoroutine);
                    }
                    base.StopCoroutine(m_AnimatePotentialMatchesCoroutine);
                }
            } else {
                // This is reached when neither a swap nor a loose bomb or rainbow was found. The
                // restart button stays disabled until the shuffle finishes laying out items.
                if (!ApplicationContainer.Instance.TutorialController.IsActive) {
                    Debug.Log("No more matches!");
                    ApplicationContainer.Instance.EventHolder.OnRestartButtonChangeInteractable(false);
                    ApplicationContainer.Instance.UIController.ShowMatchThreeLevelComplete("There are no more potential matches left. The game field will now reshuffle", null, 1.5f);
                    StartCoroutine(ShuffleNoMorePotentionalMatches());
                }
            }
        }

        /// <summary>
        /// The item is pushed 0.16 units toward the neighbour, pulled back to 0.08, pushed to 0.16
        /// again, then returned home, each step chained in the previous move's completion callback.
        /// The coroutine itself ends after one frame, so stopping it does not stop these moves.
        /// </summary>
        private IEnumerator ActionMoveHintChip(MatchThreeItem moveMe, MatchThreeItem ToMeMove) {
            var moveMeCell = moveMe.ItemCell;
            var ToMeMoveCell = ToMeMove.ItemCell;

            // The home position is the cell position plus m_itemPosCorrection, the same spot
            // MoveEnd snaps items to.
            var moveMeCurentPos = moveMeCell.transform.localPosition + m_itemPosCorrection;
            var PosForMove = new Vector3();
            var finishDist = 0.16f;
            var midleDist = 0.08f;
            var midlePos = new Vector3();


            // Candidates from GetPotentialMathes always pair orthogonal neighbours, so they share
            // a row or a column. A larger Row index moves the item up (+y) toward the target, and
            // a smaller one moves it down.
            if (moveMeCell.Row == ToMeMoveCell.Row) {
                if (moveMeCell.Column > ToMeMoveCell.Column) {
                    PosForMove = moveMeCurentPos - new Vector3(finishDist, 0, 0);
                    midlePos = moveMeCurentPos - new Vector3(midleDist, 0, 0);
                } else {
                    PosForMove = moveMeCurentPos + new Vector3(finishDist, 0, 0);
                    midlePos = moveMeCurentPos + new Vector3(midleDist, 0, 0);
                }
            } else if (moveMeCell.Column == ToMeMoveCell.Column) {
                if (moveMeCell.Row > ToMeMoveCell.Row) {
                    PosForMove = moveMeCurentPos + new Vector3(0, finishDist, 0);
                    midlePos = moveMeCurentPos + new Vector3(0, midleDist, 0);
                } else {
                    PosForMove = moveMeCurentPos - new Vector3(0, finishDist, 0);
                    midlePos = moveMeCurentPos - new Vector3(0, midleDist, 0);
                }
            }

            // The item's current depth is kept, so the nudge happens in the x/y plane only.
            PosForMove.z = moveMe.transform.localPosition.z;
            midlePos.z = moveMe.transform.localPosition.z;

            moveMe.MoveToMatchThreeLocal(PosForMove, null, t => {
                moveMe.MoveToMatchThreeLocal(midlePos, null, mp => {
                    moveMe.MoveToMatchThreeLocal(PosForMove, null, pt => {
                        moveMe.MoveToMatchThreeLocal(moveMeCurentPos, null, tt => {
                        }, 1f, 1f);
                    }, 0.5f, 1f);
                }, 0.5f, 1f);
            }, 1f, 1f);


            yield return new WaitForSeconds(0);
        }


        /// <summary>
        /// When a list has more than one item, its last entry is the swap partner, not part of the
        /// match, so the loops skip it. For example, a four-item list scales up items 0 to 2 for
        /// MATCHTHREE_AUTO_HINT_MOVE_SPEED * 4 seconds, then scales them back down.
        /// </summary>
        public IEnumerator SizeUpCoroutine(List<MatchThreeItem> potentialMatches) {
            if (potentialMatches.Count == 1) {
                SizeUpForPotentialMatches(potentialMatches.First());
            } else {
                for (int i = 0; i < potentialMatches.Count - 1; i++) {
                    SizeUpForPotentialMatches(potentialMatches[i]);
                }
            }


            // The wait is four times the scale duration, so the scale-up tween has finished before
            // the scale-down starts.
            yield return new WaitForSeconds(ApplicationContainer.Instance.GlobalConst.MATCHTHREE_AUTO_HINT_MOVE_SPEED * 4);

            if (potentialMatches.Count == 1) {
                SizeDownForPotentialMatches(potentialMatches.First());
            } else {
                for (int i = 0; i < potentialMatches.Count - 1; i++) {
                    SizeDownForPotentialMatches(potentialMatches[i]);
                }
            }
            yield return new WaitForSeconds(ApplicationContainer.Instance.GlobalConst.MATCHTHREE_WAIHT_FOR_AUTO_HINT_REPLAY);
        }
        /// <summary>
        /// A hint item grows to 0.85, compared with its resting scale of 0.7.
        /// </summary>
        private void SizeUpForPotentialMatches(MatchThreeItem go) {
            go.ScaleTo(new Vector2(0.85f, 0.85f
            ), ApplicationContainer.Instance.GlobalConst.MATCHTHREE_AUTO_HINT_MOVE_SPEED, null);
        }
        private void SizeDownForPotentialMatches(MatchThreeItem go) {
            go.ScaleTo(new Vector2(0.7f, 0.7f
            ), ApplicationContainer.Instance.GlobalConst.MATCHTHREE_AUTO_HINT_MOVE_SPEED, null);
        }
        /// <summary>
        /// Does nothing before the first search has set m_potentialMatches. Null entries are
        /// skipped.
        /// </summary>
        private void ResetPositionForPotentialMatches() {
            if (m_potentialMatches != null) {
                foreach (var sizeDownItem in m_potentialMatches) {
                    if (sizeDownItem != null) {
                        sizeDownItem.transform.localScale = new Vector3(0.7f, 0.7f, 1.0f);
                    }
                }
            }
        }

        /// <summary>
        /// Returns a list of items: the cells GetAllMatches reports after a trial swap, and the
        /// swap partner as the last entry. It returns NoMorePotentialMatches' result, possibly
        /// null, when no swap yields a match.
        /// </summary>
        private List<MatchThreeItem> GetPotentialMathes() {
            var allPotentionalMatchesList = new List<List<MatchThreeItem>>();
            var returnValue = new List<MatchThreeItem>();
            var tempArray = new MatchThreeCell[m_levelModel.rowsCount, m_levelModel.columnsCount];
            // Array.Copy copies cell references, so tempArray shares the live cells. Each
            // AnalyzSwap really changes the board and must be undone by the second AnalyzSwap
            // before the next check.
            Array.Copy(m_fieldCellsArray, tempArray, m_fieldCellsArray.Length);


            for (int i = 0; i < m_levelModel.rowsCount; i++) {
                for (int j = 0; j < m_levelModel.columnsCount; j++) {
                    // Cells with ice, and cells whose CellType is not Cell_Full, are never moved.
                    // Neighbours get the same test, and same-type neighbours are skipped because
                    // swapping them changes nothing.
                    if (tempArray[i, j].CellModel.IceOnCell == null) {
                        var cellType = tempArray[i, j].CellModel.CellType;

                        if (cellType != TypeOfCell.Cell_Full) {
                            continue;
                        }

                        if (i > 0
                            && tempArray[i - 1, j].CellModel.IceOnCell == null
                            && tempArray[i - 1, j].CellModel.CellType == TypeOfCell.Cell_Full
                            && tempArray[i, j].CellModel.ItemOnCell.CurrentMatchThreeType != tempArray[i - 1, j].CellModel.ItemOnCell.CurrentMatchThreeType) {
                            // After this swap, the item from [i, j] sits on the upper neighbour,
                            // so matches are checked at that neighbour. Each pair is visited again
                            // from the other cell, which checks the other direction of the same
                            // swap.
                            AnalyzSwap(tempArray[i, j], tempArray[i - 1, j]);

                            var lenghtList = m_matchThreeAnalyzer.GetAllMatches(tempArray[i - 1, j], tempArray);
                            if (lenghtList.Count > 0) {
                                var insideList = new List<MatchThreeItem>();

                                foreach (var matchThreeCell in lenghtList) {
                                    insideList.Add(matchThreeCell.CellModel.ItemOnCell);
                                }
                                // During the swap, [i, j] holds the neighbour's original item.
                                // This makes the swap partner the last entry, the one
                                // ActionMoveHintChip moves toward and SizeUpCoroutine leaves
                                // unscaled.
                                insideList.Add(tempArray[i, j].CellModel.ItemOnCell);

                                allPotentionalMatchesList.Add(insideList);
                            }

                            // Swapping the same two cells again puts both items and their ItemCell
                            // links back where they were.
                            AnalyzSwap(tempArray[i - 1, j], tempArray[i, j]);
                        }

                        // This and the next two blocks repeat the upward case for the cell below,
                        // left and right. The last row and column have no neighbour past them, so
                        // they are skipped.
                        if (i != m_levelModel.rowsCount - 1
                            && tempArray[i + 1, j].CellModel.IceOnCell == null
                            && tempArray[i + 1, j].CellModel.CellType == TypeOfCell.Cell_Full
                            && tempArray[i, j].CellModel.ItemOnCell.CurrentMatchThreeType != tempArray[i + 1, j].CellModel.ItemOnCell.CurrentMatchThreeType) {
                            AnalyzSwap(tempArray[i, j], tempArray[i + 1, j]);

                            var lenghtList = m_matchThreeAnalyzer.GetAllMatches(tempArray[i + 1, j], tempArray);
                            if (lenghtList.Count > 0) {
                                var insideList = new List<MatchThreeItem>();

                                foreach (var matchThreeCell in lenghtList) {
                                    insideList.Add(matchThreeCell.CellModel.ItemOnCell);
                                }
                                insideList.Add(tempArray[i, j].CellModel.ItemOnCell);

                                allPotentionalMatchesList.Add(insideList);
                            }

                            AnalyzSwap(tempArray[i + 1, j], tempArray[i, j]);
                        }

                        if (j > 0
                            && tempArray[i, j - 1].CellModel.IceOnCell == null
                            && tempArray[i, j - 1].CellModel.CellType == TypeOfCell.Cell_Full
                            && tempArray[i, j].CellModel.ItemOnCell.CurrentMatchThreeType != tempArray[i, j - 1].CellModel.ItemOnCell.CurrentMatchThreeType) {
                            AnalyzSwap(tempArray[i, j], tempArray[i, j - 1]);

                            var lenghtList = m_matchThreeAnalyzer.GetAllMatches(tempArray[i, j - 1], tempArray);
                            if (lenghtList.Count > 0) {
                                var insideList = new List<MatchThreeItem>();

                                foreach (var matchThreeCell in lenghtList) {
                                    insideList.Add(matchThreeCell.CellModel.ItemOnCell);
                                }
                                insideList.Add(tempArray[i, j].CellModel.ItemOnCell);

                                allPotentionalMatchesList.Add(insideList);
                            }

                            AnalyzSwap(tempArray[i, j - 1], tempArray[i, j]);
                        }

                        if (j != m_levelModel.columnsCount - 1
                            && tempArray[i, j + 1].CellModel.IceOnCell == null
                            && tempArray[i, j + 1].CellModel.CellType == TypeOfCell.Cell_Full
                            && tempArray[i, j].CellModel.ItemOnCell.CurrentMatchThreeType != tempArray[i, j + 1].CellModel.ItemOnCell.CurrentMatchThreeType) {
                            AnalyzSwap(tempArray[i, j], tempArray[i, j + 1]);

                            var lenghtList = m_matchThreeAnalyzer.GetAllMatches(tempArray[i, j + 1], tempArray);
                            if (lenghtList.Count > 0) {
                                var insideList = new List<MatchThreeItem>();

                                foreach (var matchThreeCell in lenghtList) {
                                    insideList.Add(matchThreeCell.CellModel.ItemOnCell);
                                }


                                insideList.Add(tempArray[i, j].CellModel.ItemOnCell);

                                allPotentionalMatchesList.Add(insideList);
                            }

                            AnalyzSwap(tempArray[i, j + 1], tempArray[i, j]);
                        }

                    }
                }
            }

            // && binds tighter than ||, so a candidate counts when its first item has task one's
            // type with m_taskOneCounter >= 0, or task two's type with m_taskTwoCounter >= 0. If
            // any candidate counts, all others are dropped. If none count, every candidate stays.
            if (m_isСollectingMatch) {
                if (allPotentionalMatchesList.Any(go => go.First().CurrentMatchThreeType == m_taskOneType && m_taskOneCounter >= 0 || go.First().CurrentMatchThreeType == m_taskTwoType && m_taskTwoCounter >= 0)) {
                    foreach (var go in allPotentionalMatchesList.ToList()) {
                        if (go.First().CurrentMatchThreeType == m_taskOneType && m_taskOneCounter >= 0 || go.First().CurrentMatchThreeType == m_taskTwoType && m_taskTwoCounter >= 0) {
                            continue;
                        }
                        allPotentionalMatchesList.Remove(go);
                    }
                }
                returnValue = FindMaxAmountPotentionalMatch(allPotentionalMatchesList);
            } else {
                returnValue = FindMaxAmountPotentionalMatch(allPotentionalMatchesList);
            }

            return returnValue;
        }

        /// <summary>
        /// Lists shorter than four are dropped. If some list is longer than four, the first longest
        /// list wins. Otherwise a four-item list is picked at random. Example, sizes [4, 6, 5]: the
        /// first pass keeps 4, raises the bar to 6 and keeps 6, then drops 5. The second pass drops
        /// 4, and the six-item list is returned.
        /// </summary>
        private List<MatchThreeItem> FindMaxAmountPotentionalMatch(List<List<MatchThreeItem>> allPotentionalMatchesList) {
            var returnValue = new List<MatchThreeItem>();
            var bombPower = 4;
            // The bar rises during this pass, so lists kept before a longer one was seen can still
            // be too short. The second pass below removes them.
            foreach (var posMatch in allPotentionalMatchesList.ToList()) {
                if (posMatch.Count > bombPower) {
                    bombPower = posMatch.Count;
                }

                if (posMatch.Count < bombPower) {
                    allPotentionalMatchesList.Remove(posMatch);
                }
            }

            if (bombPower > 4) {
                foreach (var item in allPotentionalMatchesList.ToList()) {
                    if (item.Count < bombPower) {
                        allPotentionalMatchesList.Remove(item);
                    }
                }


                returnValue = allPotentionalMatchesList.First();
            } else {
                // Unity's integer Random.Range excludes its upper bound, so every remaining index
                // can be picked.
                if (allPotentionalMatchesList.Count != 0) {
                    var temp = UnityEngine.Random.Range(0, allPotentionalMatchesList.Count);
                    returnValue = allPotentionalMatchesList[temp];
                } else {
                    // With no candidates left, the hint falls back to a loose bomb or rainbow.
                    returnValue = NoMorePotentionalMatches(allPotentionalMatchesList.Count);
                    return returnValue;
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Scans row by row for a Cell_Full cell holding a bomb or rainbow without ice, and returns
        /// it as a one-item list as soon as the first one is added. With a single entry, Range(0,
        /// 0) yields index 0. A bomb or rainbow under ice adds nothing, and the scan continues.
        /// Returns null when none is found, which leads to the reshuffle.
        /// </summary>
        private List<MatchThreeItem> NoMorePotentionalMatches(int tempInt) {
            var allPotentionalMatchesList = new List<List<MatchThreeItem>>();

            for (int i = 0; i < m_levelModel.rowsCount; i++) {
                for (int j = 0; j < m_levelModel.columnsCount; j++) {
                    if (m_fieldCellsArray[i, j] != null && m_fieldCellsArray[i, j].CellModel.CellType == TypeOfCell.Cell_Full) {
                        switch (m_fieldCellsArray[i, j].CellModel.ItemOnCell.CurrentMatchThreeType) {
                            case MatchThreeElementType.M3_Bomb_1:
                            case MatchThreeElementType.M3_Bomb_2:
                            case MatchThreeElementType.M3_Bomb_3:
                            case MatchThreeElementType.M3_Bomb_4:
                            case MatchThreeElementType.M3_Rainbow:
                                if (m_fieldCellsArray[i, j].CellModel.IceOnCell == null) {

                                    allPotentionalMatchesList.Add(new List<MatchThreeItem>() { m_fieldCellsArray[i, j].CellModel.ItemOnCell });
                                }

                                if (allPotentionalMatchesList.Count() > 0) {
                                    var list = allPotentionalMatchesList[UnityEngine.Random.Range(0, allPotentionalMatchesList.Count - 1)];
                                    return list;
                                }
                                break;

                            default:

                                break;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Swaps the items of two cells and updates each item's ItemCell back-reference. The swap
        /// is symmetric, so calling it again in either argument order restores the board.
        /// </summary>
        private void AnalyzSwap(MatchThreeCell Acell, MatchThreeCell Bcell) {
            var tempRuleCell = Bcell.CellModel.ItemOnCell;
            Bcell.CellModel.ItemOnCell = Acell.CellModel.ItemOnCell;
            Bcell.CellModel.ItemOnCell.ItemCell = Bcell;
            Acell.CellModel.ItemOnCell = tempRuleCell;
            Acell.CellModel.ItemOnCell.ItemCell = Acell;
        }

        /// <summary>
        /// Chips are taken off every non-iced Cell_Full cell from row index 1 down, identified by
        /// "Chip" in the type name. Bombs, rainbows, iced cells and row 0 keep their items. The
        /// loose chips are dealt back in random order until GetAllMatches finds no match anywhere,
        /// then animated into place.
        /// </summary>
        private IEnumerator ShuffleNoMorePotentionalMatches() {
            StopCheckForPotentialMatches();

            // Item colliders stay off from here until the last item's move finishes.
            ApplicationContainer.Instance.EventHolder.OnMatchThreeItemsActivityChangeColiders(false);
            yield return new WaitForSeconds(2f);

            var shuffleComplete = false;

            var tempCellList = new List<MatchThreeItem>();
            for (int i = 1; i < m_levelModel.rowsCount; i++) {
                for (int j = 0; j < m_levelModel.columnsCount; j++) {
                    if (m_fieldCellsArray[i, j].CellModel.CellType == TypeOfCell.Cell_Full) {
                        if (m_fieldCellsArray[i, j].CellModel.ItemOnCell.CurrentMatchThreeType.ToString().Contains("Chip")) {
                            if (m_fieldCellsArray[i, j].CellModel.IceOnCell == null) {
                                tempCellList.Add(m_fieldCellsArray[i, j].CellModel.ItemOnCell);
                                m_fieldCellsArray[i, j].CellModel.ItemOnCell = null;
                            }
                        }
                    }
                }
            }
            var tempArr = new MatchThreeCell[m_levelModel.rowsCount, m_levelModel.columnsCount];
            // Clone copies the array but not the cells, so filling tempArr fills the live board
            // cells directly.
            tempArr = (MatchThreeCell[,])m_fieldCellsArray.Clone();
            var tempTempList = new List<MatchThreeItem>();
            global::System.Random random = new global::System.Random(DateTime.Now.Millisecond);
            while (!shuffleComplete) {
                shuffleComplete = true;
                // Sorting by random keys gives a new random order of the same chips on every try.
                tempTempList = tempCellList.OrderBy(x => random.Next()).ToList();
                int shuffledIndex = 0;
                // The cells emptied above are met in the same row-major order and refilled one
                // chip each, so shuffledIndex walks through the whole list.
                for (int i = 1; i < m_levelModel.rowsCount; i++) {
                    for (int j = 0; j < m_levelModel.columnsCount; j++) {
                        if (tempArr[i, j].CellModel.CellType == TypeOfCell.Cell_Full) {
                            if (tempArr[i, j].CellModel.ItemOnCell == null) {
                                tempArr[i, j].CellModel.ItemOnCell = tempTempList[shuffledIndex];
                                shuffledIndex++;
                            }
                        }
                    }
                }

                // One match anywhere rejects the layout. The chips are pulled off the same cells
                // again, and the while loop deals a new order.
                foreach (var cell in tempArr) {
                    List<MatchThreeCell> listOfMatches = m_matchThreeAnalyzer.GetAllMatches(cell, tempArr);


                    if (listOfMatches.Count > 0) {
                        shuffleComplete = false;
                        for (int i = 1; i < m_levelModel.rowsCount; i++) {
                            for (int j = 0; j < m_levelModel.columnsCount; j++) {
                                var cell2 = tempArr[i, j];
                                if (cell2.CellModel.CellType == TypeOfCell.Cell_Full) {
                                    if (cell2.CellModel.ItemOnCell.CurrentMatchThreeType.ToString().Contains("Chip")) {
                                        if (cell2.CellModel.IceOnCell == null) {
                                            cell2.CellModel.ItemOnCell = null;
                                        }
                                    }
                                }
                            }
                        }
                        break;
                    }
                }
            }
            // This loop also touches bombs, rainbows and iced items. Their ItemCell is reset too,
            // which repairs links the dealing loop did not update.
            for (int i = 1; i < m_levelModel.rowsCount; i++) {
                for (int j = 0; j < m_levelModel.columnsCount; j++) {
                    if (m_fieldCellsArray[i, j].CellModel.CellType == TypeOfCell.Cell_Full) {

                        MatchThreeCell tempObject = m_fieldCellsArray[i, j];
                        m_fieldCellsArray[i, j].CellModel.ItemOnCell.ItemCell = m_fieldCellsArray[i, j];
                        ApplicationContainer.Instance.EventHolder.OnStopFade(m_fieldCellsArray[i, j].CellModel.ItemOnCell);
                        m_fieldCellsArray[i, j].CellModel.ItemOnCell.FadeInTo(0.3f, null, 0.4f);
                        // Each item moves to its cell's position, three units toward the camera on
                        // z. tempObject is captured so the callback reads the item on that cell
                        // when the move finishes.
                        m_fieldCellsArray[i, j].CellModel.ItemOnCell.MoveToMatchThreeLocal(m_fieldCellsArray[i, j].transform.localPosition + new Vector3(0, 0, -3), null, t => {
                            tempTempList.Remove(tempObject.CellModel.ItemOnCell);
                            ApplicationContainer.Instance.EventHolder.OnStopFade(tempObject.CellModel.ItemOnCell);
                            tempObject.CellModel.ItemOnCell.FadeOut(0.01f, null);
                            // Removing items that were never in the shuffled list does nothing.
                            // Colliders come back only once every shuffled chip has finished its
                            // move.
                            if (tempTempList.Count() == 0) {
                                ApplicationContainer.Instance.EventHolder.OnMatchThreeItemsActivityChangeColiders(true);
                            }
                        }
                        , 6f, 1f);
                    }
                }
            }
            // This runs as soon as the moves are started, not when they finish.
            ApplicationContainer.Instance.EventHolder.OnRestartButtonChangeInteractable(true);
        }
    }


    #region GlobalRegion(With properties, GetLevel,Restart, QuitLevel...)

    public partial class LevelMatchThree {

        private int GetCurrentLevel() {
            var currentLevel = m_levelModel.LevelNumber;
            return currentLevel;
        }

        /// <summary>
        /// Runs when Unity destroys the level object. It destroys the tiles on each cell,
        /// unsubscribes this level's handlers and those of the analyzer and factory, and stops
        /// every coroutine, which ends the endless hint loop.
        /// </summary>
        private void OnDestroy() {
            foreach (var cell in m_fieldCellsArray) {
                foreach (var tile in cell.CellModel.TilesOnCell) {
                    if (tile != null) {
                        tile.Destroy();
                    }
                }
            }

            UnInitEvent();
            ApplicationContainer.Instance.SetDefaultCursor();
            ApplicationContainer.Instance.EventHolder.OnDestroyM3Level();
            base.StopAllCoroutines();
            m_matchThreeAnalyzer.UnInitEvents();
            m_factory.UnInitEvents();
        }

        /// <summary>
        /// May be called from several completion points. It acts only once nothing is falling or
        /// matching, no factory requests are outstanding, and a move was started. It then settles
        /// the board, spreads darkness and slime, restarts the hint search, and checks for a win.
        /// </summary>
        private void MoveEnd() {
            if (m_listOfFallingItems.Count == 0 && m_listOfMatchingItems.Count == 0 && m_factoryRequestCounter <= 0 && m_startMove) {
                UnityEngine.Debug.Log("==============================MoveEnd_ " + m_tempNum++ + "   ===========================");
                m_collapsedSomething = false;
                m_factoryRequestCounter = 0;
                m_isMoving = false;
                m_moveFromFactory = false;
                // Tile presence is read before the per-cell loop, which reloads ore and cloud
                // tiles on every cell when any remain.
                var oreAlive = GetTileCount(MatchThreeElementType.M3_Rock_Ore_1) > 0 || GetTileCount(MatchThreeElementType.M3_Rock_Ore_2) > 0;
                var cloudAlive = GetTileCount(MatchThreeElementType.M3_Clouds) > 0;
                var doRainbow = false;

                // Each pending rainbow is tried once; one that finds no chip stays pending.
                for (int pending = m_rainbowWhenMoveEnd; pending > 0; pending--) {
                    doRainbow = true;
                    AddRainbowToField();

                }
                // Every item is snapped to its cell position plus m_itemPosCorrection at scale
                // 0.7. This undoes leftover offsets from hint nudges or interrupted moves.
                foreach (var cell in m_fieldCellsArray) {
                    if (cell.CellModel.ItemOnCell != null) {
                        cell.CellModel.ItemOnCell.transform.localPosition = cell.transform.localPosition + m_itemPosCorrection;
                        cell.CellModel.ItemOnCell.transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
                    }
                    

                    if (oreAlive) {
                        ReloadTileOnCell(cell, MatchThreeElementType.M3_Rock_Ore_1, true);

                    }
                    if (cloudAlive) {

                        ReloadTileOnCell(cell, MatchThreeElementType.M3_Clouds, true);
                    }
                }
                // After a rainbow was added, colliders are not re-enabled here.
                if (!m_isLevelComplete && !doRainbow) {
                    ApplicationContainer.Instance.EventHolder.OnMatchThreeItemsActivityChangeColiders(true);
                }
                // An erase move skips the darkness and slime spread for this turn only, because
                // the flag is cleared at once. Otherwise each spreads when it still exists and
                // none of it was destroyed this move.
                if (!m_eraseMove) {

                    if (!m_destroyedDakness && GetTileCount(MatchThreeElementType.M3_Darkness) > 0) {
                        AddTileToRandomCell(MatchThreeElementType.M3_Darkness, ApplicationContainer.Instance.GlobalConst.MATCHTHREE_DARKNESS_PRIORITY);
                    }
                    if (!m_destroyedSlime && GetTileCount(MatchThreeElementType.M3_Slim) > 0) {
                        AddTileToRandomCell(MatchThreeElementType.M3_Slim, ApplicationContainer.Instance.GlobalConst.MATCHTHREE_SLIME_PRIORITY);
                    }

                } else {
                    m_eraseMove = false;
                }

                m_destroyedDakness = false;
                m_destroyedSlime = false;
                ApplicationContainer.Instance.EventHolder.OnSetMoveStart(false);
                m_blockedTileDestroyed = false;
                ShowMatchThreeTutorial();
                // This reads m_isLevelComplete before CheckWinLevel runs in this call.
                StartCheckForPotentialMatches();

                if (!m_isLevelComplete) {
                    CheckWinLevel();
                }
                // These flags are checked after CheckWinLevel, so anything it sets is handled in
                // the same call.
                if (m_needLastBombing) {
                    StartCoroutine(LastBombing());
                }
                if (m_onComplete) {
                    OnComplete();
                }
            }
        }
    }

    #endregion
}
