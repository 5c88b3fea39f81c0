/*
 * Refills a board column from a spawner cell each time the event holder raises its factory action.
 * The constructor keeps the level model, the shared cell grid, a sprite lookup and a move
 * callback, and subscribes FactoryAction; the factory is a plain object, so UnInitEvents must be
 * called to detach it. FactoryAction finds the target empty cell below the spawner, reuses the
 * chip already on that cell, gives it a type from GetCurrentTypeForNewItem, resets its flags,
 * places it at the spawner and passes a move model to the callback. Once an anchor is spawned, an
 * event tells other code it is no longer needed.
 */
using System;
using System.Linq;
using Assets.Scripts.System.Application;
using Assets.Scripts.System.DataBase.Models.Level;
using UnityEngine;

namespace Assets.Scripts.Core.Level.MatchThree
{
    public class MatchThreeFactory {
        
        #region Fields

        /// <summary>
        /// Indexed [row, column]; a null entry is a hole in the board and ends the downward scan.
        /// </summary>
        private MatchThreeCell[,] m_tilesArray;
        private Func<MatchThreeElementType, Sprite> m_getSprite;
        private Action<MatchThreeMoveModel> m_itemMove;
        /// <summary>
        /// Replaced on every spawn, so only the most recent move is kept.
        /// </summary>
        private MatchThreeMoveModel moveModel;
        private LevelModel m_currentLevelModel;

        #endregion

        #region Constructors

        public MatchThreeFactory(LevelModel levelModel, MatchThreeCell[,] tilesArray, Func<MatchThreeElementType, Sprite> getSprite, Action<MatchThreeMoveModel> itemMove) {
            m_currentLevelModel = levelModel;
            m_getSprite = getSprite;
            m_tilesArray = tilesArray;
            m_itemMove = itemMove;
            InitEvents();
        }

        #endregion

        #region Methods

        private void InitEvents() {
            ApplicationContainer.Instance.EventHolder.OnFactoryActionEvent += FactoryAction;
        }

        public void UnInitEvents() {
            ApplicationContainer.Instance.EventHolder.OnFactoryActionEvent -= FactoryAction;
        }

        /// <summary>
        /// When needNewAnchor is true the spawned chip becomes an anchor.
        /// </summary>
        private void FactoryAction(MatchThreeCell currentFactory, bool needNewAnchor) {
            MatchThreeCell nextCell = null;
            // Walks down from the spawner and stops at the first missing or non-empty cell, so
            // nextCell is the lowest empty cell in an unbroken run. The bound includes the last
            // row, and if the cell just below is not empty nothing spawns.
            for (int i = currentFactory.Row + 1; i < m_currentLevelModel.rowsCount; i++) {
                if ((m_tilesArray[i,currentFactory.Column] != null) && (m_tilesArray[i,currentFactory.Column].CellModel.CellType == TypeOfCell.Cell_Emty)) {
                    nextCell = m_tilesArray[i,currentFactory.Column];
                } else {
                    break;
                }
            }
            // nextCell is also null when the spawner sits on the last row or the cell below is
            // missing. Marking the target Cell_In_Action makes a later scan stop above it, so
            // another spawn cannot pick it before this one lands.
            if ((nextCell != null) && (nextCell.CellModel.CellType == TypeOfCell.Cell_Emty)) {
                nextCell.CellModel.CellType = TypeOfCell.Cell_In_Action;
                var currentChip = nextCell.CellModel.ItemOnCell;
                // The chip starts at the spawner plus a fixed offset and is moved to nextCell by
                // the callback.
                currentChip.transform.position = currentFactory.transform.position + ApplicationContainer.Instance.GlobalConst.MATCHTHREE_ITEM_CORRECT_POSITION;
                MatchThreeElementType newType;
                newType = GetCurrentTypeForNewItem(needNewAnchor);
                // GetCurrentTypeForNewItem(true) always returns M3_Anchor, so this branch runs
                // exactly when an anchor was requested; the reset only affects this local copy,
                // and the event informs other code.
                if ((newType == MatchThreeElementType.M3_Anchor) && (needNewAnchor)) {
                    needNewAnchor = false;
                    ApplicationContainer.Instance.EventHolder.OnChangeNeedAnchorBool(needNewAnchor);
                    currentChip.IsMatchable = false;
                } else {
                    currentChip.IsMatchable = true;
                }
                currentChip.m_spriteRenderer.sprite = null;
                currentChip.m_spriteRenderer.sprite = m_getSprite.Invoke(newType);
                currentChip.CurrentMatchThreeType = newType;
                // For example, an anchor landing at row 3, column 2 is named M3_Anchor_3_2.
                currentChip.name = newType + "_" + nextCell.Row + "_" + nextCell.Column;
                currentChip.FadeOut(0.5f, null);
                currentChip.ItemHoldType = ItemHoldType.Item_Can_Move_Diagonal;
                moveModel = new MatchThreeMoveModel();
                moveModel.ItemToMove = currentChip;
                moveModel.StartSpeed = 2;
                moveModel.EndPosition = nextCell.transform.position;
                moveModel.EndCell = nextCell;
                // StartCell is null because the chip comes from the spawner rather than another
                // cell.
                moveModel.StartCell = null;
                moveModel.AcellAnalyz = currentChip.ItemCell;
                moveModel.BcellAnalyz = null;
                moveModel.OneItemMatchCell = currentChip.ItemCell;
                moveModel.StartColumn = currentFactory.Column;
                // Raised before the flags below are reset and before the move starts.
                ApplicationContainer.Instance.EventHolder.OnItemMatchFactory();
                // These flags are set after the anchor branch, so IsMatchable stays false for an
                // anchor.
                currentChip.IsDestroyByBomb = true;
                currentChip.IsMatchable = newType != MatchThreeElementType.M3_Anchor;
                currentChip.IsDestroyByNeighbour = false;
                currentChip.IsCanDestroyNeighbor = true;
                // Falling is flagged before the move callback runs.
                ApplicationContainer.Instance.EventHolder.OnSetIsFalling(true);
                m_itemMove.Invoke(moveModel);
            }
        }

        /// <summary>
        /// With isAnchor true the result is always M3_Anchor. Otherwise Random.Range with integer
        /// bounds excludes the upper one, so with 4 level colors the index is 0 to 3. Each
        /// LevelColors entry must name a defined MatchThreeElementType, because Enum.GetName
        /// returns null otherwise and Enum.Parse then throws; an empty list leaves no valid index.
        /// </summary>
        private MatchThreeElementType GetCurrentTypeForNewItem(bool isAnchor) {
            
            var tempColorsArrayFromDifficult = m_currentLevelModel.ModelForMatchTree.LevelColors;
            int colorTypeChoose;
            MatchThreeElementType currentType = MatchThreeElementType.M3_None;
            if (!isAnchor) {
                colorTypeChoose = UnityEngine.Random.Range(0, tempColorsArrayFromDifficult.Count());
                var tempElementName = Enum.GetName(typeof(MatchThreeElementType), tempColorsArrayFromDifficult[colorTypeChoose]);
                currentType = (MatchThreeElementType) Enum.Parse(typeof(MatchThreeElementType), tempElementName);
            } else {
                int anchorNumber = (int) MatchThreeElementType.M3_Anchor;
                var tempElementName = Enum.GetName(typeof (MatchThreeElementType), anchorNumber);
                currentType = (MatchThreeElementType) Enum.Parse(typeof (MatchThreeElementType), tempElementName);
            }
            return currentType;
        }


        #endregion

    }
}
