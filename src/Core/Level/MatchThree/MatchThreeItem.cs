/*
 * Drives one playable piece on a match-three board: it reacts to clicks and drags, tracks whether
 * it is selected, and swaps places with an adjacent selected piece. Every piece subscribes in
 * Initialize to the shared EventHolder events and unsubscribes in OnDestroy, so raising
 * OnMatchThreeItemActive for a cell makes every piece run OnActiveItem against that cell. A swap
 * first animates both transforms in the Move coroutine, then SuperSwap exchanges the cell data,
 * and only then is OnSwapCollapse raised with the two new cells. When hammer (erase) mode is on, a
 * click erases or detonates the piece instead of selecting it, and on certain levels the first
 * such actions record tutorial steps in GameState.
 */
using Assets.Scripts.System.Application;
using System;
using System.Collections;
using UnityEngine;

namespace Assets.Scripts.Core.Level.MatchThree
{
    /// <summary>
    /// A piece bound to one MatchThreeCell. Selection is kept in IsActive and shown by scale: 0.7
    /// at rest, 0.85 when selected.
    /// </summary>
    public class MatchThreeItem : MatchThreeElement
    {
		#region fields private

		/// <summary>
		/// The cell this piece sits on. It must stay paired with that cell's CellModel.ItemOnCell,
		/// which SuperSwap keeps in step when two pieces trade cells.
		/// </summary>
		private MatchThreeCell m_currentCell;
		private ItemHoldType m_chipHoldType;

        /// <summary>
        /// Holds -1 until Initialize reads the real level, so no level-specific tutorial branch can
        /// match before then.
        /// </summary>
        private int m_currentLevel = -1;

		#endregion

		#region properties

		public MatchThreeCell ItemCell
		{
			get { return m_currentCell; }
			set { m_currentCell = value; }
		}

		public ItemHoldType ItemHoldType
		{
			get { return m_chipHoldType; }
			set { m_chipHoldType = value; }
		}

        #endregion

        /// <summary>
        /// Must run before the piece takes input, because it loads the level and subscribes the
        /// handlers. Each call subscribes again, so calling it twice would make every handler run
        /// twice per event.
        /// </summary>
        public override void Initialize(Sprite sprite)
        {
            base.Initialize(sprite);
            m_currentLevel = Singleton<ApplicationContainer>.Instance.EventHolder.OnGetCurrentLevel();
            // Subscribing after the level is stored means a handler never sees the -1 placeholder.
            InitEvents();
        }

        /// <summary>
        /// Each piece adds its own handlers to the shared events. One raise of OnDestroyItemEvent
        /// therefore destroys every subscribed piece, and StopFade and StopScale come from the base
        /// class.
        /// </summary>
        private void InitEvents()
        {
            Singleton<ApplicationContainer>.Instance.EventHolder.OnMatchThreeItemActiveEvent += OnActiveItem;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnStopFadeEvent += StopFade;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnStopScaleEvent += StopScale;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnDestroyItemEvent += Destroy;
        }        

        /// <summary>
        /// Removes exactly the four handlers InitEvents added. OnDestroy calls it so the shared
        /// EventHolder keeps no references to destroyed pieces.
        /// </summary>
        private void UnInitEvents()
        {
            Singleton<ApplicationContainer>.Instance.EventHolder.OnMatchThreeItemActiveEvent -= OnActiveItem;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnStopFadeEvent -= StopFade;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnStopScaleEvent -= StopScale;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnDestroyItemEvent -= Destroy;
        }

        /// <summary>
        /// Handles a tap in two modes. In erase mode the piece is erased or detonated and the
        /// method returns. Otherwise the tap toggles selection, and a second tap on a selected bomb
        /// detonates it.
        /// </summary>
        public override void OnClick()
        {
            // The potential-match check is stopped on every click, even one that the next check
            // rejects.
            Singleton<ApplicationContainer>.Instance.EventHolder.OnStopCheckForPotentialMatches();
            // Ignores clicks when the cell's element type is M3_Cell, when the cell is a factory,
            // or while an erase is already pending. In those cases nothing else happens, not even
            // the click sound.
            if (ItemCell.CurrentMatchThreeType == MatchThreeElementType.M3_Cell || ItemCell.CellModel.CellType == TypeOfCell.Cell_Factory || ErasePending)
                return;

            Singleton<ApplicationContainer>.Instance.AudioController.PlaySound("m3/klik_po_fishke");
            // Erase-mode branch. It always ends in the return below, so a click in this mode never
            // changes selection.
            if (IsReadyForErase)
            {
                // On level 5 the first erase click stores its tutorial key and closes the step.
                // Later clicks find the key and skip it.
                if (m_currentLevel == 5)
                {
                    // The offset is appended as text to TUTORIAL_STEP_NUMBER, which gives the
                    // GameState key.
                    string state = ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 115;
                    if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(state))
                    {
                        Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(state, 1);
                        Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();
                    }
                }

                Singleton<ApplicationContainer>.Instance.AudioController.PlaySound("m3/use_hint");                
                // Erase mode is turned off before acting, so each erase click is used once,
                // whatever the piece type.
                Singleton<ApplicationContainer>.Instance.EventHolder.OnEraseDeactivate();
                // Bombs detonate, anchors and rainbows are left alone, and any other piece erases
                // its cell only when the cell is Full or Emty.
                switch(CurrentMatchThreeType)
                {
                    case MatchThreeElementType.M3_Bomb_1:
                    case MatchThreeElementType.M3_Bomb_2:
                    case MatchThreeElementType.M3_Bomb_3:
                    case MatchThreeElementType.M3_Bomb_4:
                        Singleton<ApplicationContainer>.Instance.EventHolder.OnSetMoveStart(true);
                        // Passing null as the second cell starts the bomb collapse from this cell
                        // alone.
                        Singleton<ApplicationContainer>.Instance.EventHolder.OnBombCollaps(ItemCell, null);
                        if (Singleton<ApplicationContainer>.Instance.TutorialController.IsActive)
                        {
                            Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();
                        }
                        break;
                    // For these types nothing is erased, but erase mode has already been turned
                    // off above.
                    case MatchThreeElementType.M3_Anchor:
                    case MatchThreeElementType.M3_Rainbow:
                        break;
                    default:
                        if(ItemCell.CellModel.CellType == TypeOfCell.Cell_Full || ItemCell.CellModel.CellType == TypeOfCell.Cell_Emty)
                        {
                            // Makes the same call OnMouseExit uses to clear the hammer highlight
                            // before the cell is erased.
                            Singleton<ApplicationContainer>.Instance.EventHolder.OnShowHammerHighLight(Vector3.zero, true);

                            if (Singleton<ApplicationContainer>.Instance.TutorialController.IsActive)
                            {
                                Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();
                            }

                            Singleton<ApplicationContainer>.Instance.EventHolder.OnEraseCell(ItemCell);
                        }
                        break;
                }

                return;
            }

            // Normal mode: the first tap selects the piece and raises the shared event, and the
            // second tap deselects it.
            if (!IsActive)
            {
                IsActive = true;
                // If the scale is exactly 0.7 it grows to 0.85; any other scale is set back to
                // 0.7.
                ReScaleItem(gameObject);

                // Every subscribed piece gets this cell in OnActiveItem. A selected orthogonal
                // neighbour then swaps with this piece, and a selected non-neighbour drops its
                // selection.
                Singleton<ApplicationContainer>.Instance.EventHolder.OnMatchThreeItemActive(ItemCell);
            }
            else
            {
                // Second tap on the same piece: deselect and restore rest scale.
                IsActive = false;
                ResetScaleForItem(gameObject);
                // Only bombs act on deselection. OnSwapCollapse gets this cell and null, so the
                // bomb detonates where it lies.
                switch (CurrentMatchThreeType)
                {
                    case MatchThreeElementType.M3_Bomb_1:
                    case MatchThreeElementType.M3_Bomb_2:
                    case MatchThreeElementType.M3_Bomb_3:
                    case MatchThreeElementType.M3_Bomb_4:
                        Singleton<ApplicationContainer>.Instance.EventHolder.OnSetMoveStart(true);
                        Singleton<ApplicationContainer>.Instance.EventHolder.OnSwapCollapse(ItemCell, null, true);
                        break;
                    default:
                        break;
                }
            }
        }

		/// <summary>
		/// Forwards to the base mouse handling, which sets the press state that OnMouseEnter reads
		/// through IsMouseDown.
		/// </summary>
		public override void OnMouseDown()
		{
			base.OnMouseDown();
		}

		public override void OnMouseUp()
		{
			base.OnMouseUp();
		}

        /// <summary>
        /// Unity calls this when the pointer enters this piece's collider, so the piece needs an
        /// enabled collider (see SetCollider).
        /// </summary>
        public void OnMouseEnter()
        {
            if (IsReadyForErase && ItemCell.CellModel.CellType != TypeOfCell.Cell_Factory)
            {
                // Places the hammer highlight over this cell, shifted 8 units toward negative z
                // from the cell's local position. Factory cells get no highlight.
                Singleton<ApplicationContainer>.Instance.EventHolder.OnShowHammerHighLight(ItemCell.transform.localPosition + new Vector3(0, 0, -8), false);
            }

            // Dragging with the button held onto this piece raises the same event a tap would. A
            // previously selected neighbour then swaps with it, which gives drag-to-swap.
            if (IsMouseDown)
            {
                Singleton<ApplicationContainer>.Instance.EventHolder.OnMatchThreeItemActive(ItemCell);
            }
        }

        /// <summary>
        /// Clears the hammer highlight when the pointer leaves, but only while erase mode is on.
        /// </summary>
        public void OnMouseExit()
        {
            if (IsReadyForErase)
            {
                Singleton<ApplicationContainer>.Instance.EventHolder.OnShowHammerHighLight(Vector3.zero, true);
            }
        }        

        /// <summary>
        /// Runs on every piece for each activation event. A is the piece on the raised cell and B
        /// is this piece. If B is a selected orthogonal neighbour of A, B starts the swap;
        /// otherwise B only changes its own selection.
        /// </summary>
        private void OnActiveItem(MatchThreeCell item)
        {
            // Reads the piece from the raised cell's model, so ItemOnCell must already point at
            // the piece that raised the event.
            MatchThreeItem A = item.CellModel.ItemOnCell;
            MatchThreeItem B = this;

            // A selected piece on an Emty-type cell is deselected and every handler returns early.
            // The first handler to run clears A.IsActive, and later handlers go on to the normal
            // checks because the flag is now false.
            if(A.ItemCell.CellModel.CellType == TypeOfCell.Cell_Emty && A.IsActive == true)
            {
                A.IsActive = false;
                return;
            }

            // The piece that raised the event skips the rest, because it cannot swap with itself.
            if (A != B)
            {                
                // When the two cells are not orthogonal neighbours, whatever holds either piece,
                // the selection is dropped instead of swapping, and the piece returns to rest
                // scale only if it was enlarged.
                if (!AreVerticalOrHorizontalNeighbors(item, ItemCell))
                {
                    if (IsActive)
                    {
                        ResetScaleForItem(gameObject);
                    }
                    IsActive = false;
                    return;
                }              
                

                // Only a piece selected before this event acts as B. In a tap-tap swap that is the
                // first piece tapped, and A is the second.
                if (IsActive)
                {
                    //add condition for forbidden fields
                    if(A.ItemCell.CellModel.CellType != TypeOfCell.Cell_Factory)
                    {
                        // Both pieces are deselected before the animation starts, so no other
                        // event during the animation can start a second swap with them.
                        A.IsActive = false;
                        B.IsActive = false;

                        // Tutorial steps tied to swaps. On each listed level, only the first step
                        // key not yet in GameState is stored and closed, so each swap advances at
                        // most one step. For example, on level 4 the first swap stores offset 101,
                        // the second 102 and the third 103, and later swaps change nothing.
                        if (m_currentLevel == 4)
                        {
                            if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 101))
                            {
                                Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 101, 1);
                                Singleton<ApplicationContainer>.Instance.EventHolder.OnSetEraseInteractable(true);
                                Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();
                                // A closed step turns erase back on and restarts the
                                // potential-match check that OnClick stopped.
                                Singleton<ApplicationContainer>.Instance.EventHolder.OnStartCheckForPotentialMatches();
                            }
                            else if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 102))
                            {
                                Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 102, 1);
                                Singleton<ApplicationContainer>.Instance.EventHolder.OnSetEraseInteractable(true);
                                Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();
                                Singleton<ApplicationContainer>.Instance.EventHolder.OnStartCheckForPotentialMatches();
                            }
                            else if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 103))
                            {
                                Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 103, 1);
                                Singleton<ApplicationContainer>.Instance.EventHolder.OnSetEraseInteractable(true);
                                Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();
                                Singleton<ApplicationContainer>.Instance.EventHolder.OnStartCheckForPotentialMatches();
                            }
                        }
                        else if (m_currentLevel == 9)
                        {
                            if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 106))
                            {
                                Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 106, 1);
                                Singleton<ApplicationContainer>.Instance.EventHolder.OnSetEraseInteractable(true);
                                Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();
                                Singleton<ApplicationContainer>.Instance.EventHolder.OnStartCheckForPotentialMatches();
                            }
                            else if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 107))
                            {
                                Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 107, 1);
                                Singleton<ApplicationContainer>.Instance.EventHolder.OnSetEraseInteractable(true);
                                Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();
                                Singleton<ApplicationContainer>.Instance.EventHolder.OnStartCheckForPotentialMatches();
                            }
                        }
                        else if (m_currentLevel == 14)
                        {
                            if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 108))
                            {
                                Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 108, 1);
                                Singleton<ApplicationContainer>.Instance.EventHolder.OnSetEraseInteractable(true);
                                Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();
                                Singleton<ApplicationContainer>.Instance.EventHolder.OnStartCheckForPotentialMatches();
                            }
                            else if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 110))
                            {
                                Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 110, 1);
                                Singleton<ApplicationContainer>.Instance.EventHolder.OnSetEraseInteractable(true);
                                Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();
                                Singleton<ApplicationContainer>.Instance.EventHolder.OnStartCheckForPotentialMatches();
                            }
                        }
                        else if (m_currentLevel == 19)
                        {
                            if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 111))
                            {
                                Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 111, 1);
                                Singleton<ApplicationContainer>.Instance.EventHolder.OnSetEraseInteractable(true);
                                Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();
                                Singleton<ApplicationContainer>.Instance.EventHolder.OnStartCheckForPotentialMatches();
                            }
                        }
                        else if (m_currentLevel == 24)
                        {
                            if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 116))
                            {
                                Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 116, 1);
                                Singleton<ApplicationContainer>.Instance.EventHolder.OnSetEraseInteractable(true);
                                Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();
                                Singleton<ApplicationContainer>.Instance.EventHolder.OnStartCheckForPotentialMatches();
                            }
                        }
                        else if (m_currentLevel == 34)
                        {
                            if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 118))
                            {
                                Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 118, 1);
                                Singleton<ApplicationContainer>.Instance.EventHolder.OnSetEraseInteractable(true);
                                Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();
                                Singleton<ApplicationContainer>.Instance.EventHolder.OnStartCheckForPotentialMatches();
                            }
                            else if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 119))
                            {
                                Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 119, 1);
                                Singleton<ApplicationContainer>.Instance.EventHolder.OnSetEraseInteractable(true);
                                Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();
                                Singleton<ApplicationContainer>.Instance.EventHolder.OnStartCheckForPotentialMatches();
                            }
                        }
                        else if (m_currentLevel == 53)
                        {
                            if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 121))
                            {
                                Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 121, 1);
                                Singleton<ApplicationContainer>.Instance.EventHolder.OnSetEraseInteractable(true);
                                Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();
                                Singleton<ApplicationContainer>.Instance.EventHolder.OnStartCheckForPotentialMatches();
                            }
                            else if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 122))
                            {
                                Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 122, 1);
                                Singleton<ApplicationContainer>.Instance.EventHolder.OnSetEraseInteractable(true);
                                Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();
                                Singleton<ApplicationContainer>.Instance.EventHolder.OnStartCheckForPotentialMatches();
                            }
                        }
                        else if (m_currentLevel == 63)
                        {
                            if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 124))
                            {
                                Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 124, 1);
                                Singleton<ApplicationContainer>.Instance.EventHolder.OnSetEraseInteractable(true);
                                Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();
                                Singleton<ApplicationContainer>.Instance.EventHolder.OnStartCheckForPotentialMatches();
                            }
                        }
                        else if (m_currentLevel == 39)
                        {
                            if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 127))
                            {
                                Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 127, 1);
                                Singleton<ApplicationContainer>.Instance.EventHolder.OnSetEraseInteractable(true);
                                Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();
                                Singleton<ApplicationContainer>.Instance.EventHolder.OnStartCheckForPotentialMatches();
                            }
                        }
                        else if (m_currentLevel == 54)
                        {
                            if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 128))
                            {
                                Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 128, 1);
                                Singleton<ApplicationContainer>.Instance.EventHolder.OnSetEraseInteractable(true);
                                Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();
                                Singleton<ApplicationContainer>.Instance.EventHolder.OnStartCheckForPotentialMatches();
                            }
                        }
                        else if (m_currentLevel == 42)
                        {
                            // The branches for levels 42, 50 and 69 close their steps without
                            // calling OnSetEraseInteractable.
                            if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 130))
                            {
                                Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 130, 1);
                                Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();
                                Singleton<ApplicationContainer>.Instance.EventHolder.OnStartCheckForPotentialMatches();
                            }
                            else if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 131))
                            {
                                Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 131, 1);
                                Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();
                                Singleton<ApplicationContainer>.Instance.EventHolder.OnStartCheckForPotentialMatches();
                            }
                        }
                        else if (m_currentLevel == 50)
                        {
                            if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 133))
                            {
                                Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 133, 1);
                                Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();
                                Singleton<ApplicationContainer>.Instance.EventHolder.OnStartCheckForPotentialMatches();
                            }
                            else if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 134))
                            {
                                Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 134, 1);
                                Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();
                                Singleton<ApplicationContainer>.Instance.EventHolder.OnStartCheckForPotentialMatches();
                            }
                        }
                        else if (m_currentLevel == 69)
                        {
                            if (!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 136))
                            {
                                Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.SetState(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 136, 1);
                                Singleton<ApplicationContainer>.Instance.EventHolder.OnCloseStep();
                                Singleton<ApplicationContainer>.Instance.EventHolder.OnStartCheckForPotentialMatches();
                            }
                        }

                        // Asks for item colliders to be turned off before the animation, so no
                        // click can reach pieces while they are moving.
                        Singleton<ApplicationContainer>.Instance.EventHolder.OnMatchThreeItemsActivityChangeColiders(false);
                        // Starts the animation on this piece, B. The callback runs once, after
                        // both transforms reach each other's start positions; speed 5 and force 1
                        // keep the step constant at 5 units per second.
                        SwapMove(A, B, () =>
                        {
                            // The cell data is exchanged only after the animation, because Move
                            // reads each piece's cell position as its target when it starts.
                            SuperSwap(A, B);
                            // After SuperSwap, B.ItemCell is A's former cell and A.ItemCell is B's
                            // former cell, so the collapse check runs on both pieces in their new
                            // places.
                            Singleton<ApplicationContainer>.Instance.EventHolder.OnSwapCollapse(B.ItemCell, A.ItemCell, true);
                            ResetScaleForItem(A.gameObject);
                            ResetScaleForItem(B.gameObject);
                        }, 5f, 1f);
                    }
                }
            }
        }

        /// <summary>
        /// True for the same cell or for cells one step apart in a row or column. For example, (col
        /// 2, row 3) and (2, 4) pass, (2, 3) and (3, 4) fail because they share neither, and (2, 3)
        /// and (2, 5) fail because the rows differ by 2.
        /// </summary>
        private bool AreVerticalOrHorizontalNeighbors(MatchThreeCell a, MatchThreeCell b)
        {
            return (a.Column == b.Column || a.Row == b.Row)
                && Mathf.Abs(a.Column - b.Column) <= 1 && Mathf.Abs(a.Row - b.Row) <= 1;
        }

        /// <summary>
        /// Swaps which cells the two pieces occupy. Each cell's bomb, rainbow and cell type move
        /// with the piece that had them, and each cell's ItemOnCell is pointed at its new piece.
        /// </summary>
        public void SuperSwap(MatchThreeItem AObject, MatchThreeItem BObject)
        {
            // Every value is copied out before any write, because the writes below replace the
            // same fields the later steps need.
            MatchThreeCell _temp = AObject.ItemCell;
            TypeOfCell TempObject_CellType = AObject.ItemCell.CellModel.CellType;
            TypeOfCell BObject_CellType = BObject.ItemCell.CellModel.CellType;

            GameObject TempBomb = AObject.ItemCell.CellModel.BombOnCell;
            GameObject BObject_Bomb = BObject.ItemCell.CellModel.BombOnCell;

            GameObject TempRainbow = AObject.ItemCell.CellModel.RainbowOnCell;
            GameObject BObject_Rainbow = BObject.ItemCell.CellModel.RainbowOnCell;

            // For example, if cell X is Full with bomb K under A and cell Y is Emty with no bomb
            // under B, the result is Y Full with bomb K holding A, and X Emty with no bomb holding
            // B.
            AObject.ItemCell = BObject.ItemCell;

            //add bomb and rainbow
            AObject.ItemCell.CellModel.BombOnCell = TempBomb;
            AObject.ItemCell.CellModel.RainbowOnCell = TempRainbow;
            AObject.ItemCell.CellModel.CellType = TempObject_CellType;

            BObject.ItemCell = _temp;
            BObject.ItemCell.CellModel.BombOnCell = BObject_Bomb;
            BObject.ItemCell.CellModel.RainbowOnCell = BObject_Rainbow;
            BObject.ItemCell.CellModel.CellType = BObject_CellType;

            // ItemOnCell is updated last so each cell ends up pointing back at the piece now
            // stored in that piece's ItemCell, as OnActiveItem expects.
            AObject.ItemCell.CellModel.ItemOnCell = AObject;
            BObject.ItemCell.CellModel.ItemOnCell = BObject;

        }
        
        /// <summary>
        /// Toggles between the two scales. The exact comparison can match because ResetScaleForItem
        /// writes the same 0.7f value; a scale set any other way falls to the reset branch.
        /// </summary>
        private void ReScaleItem(GameObject go)
        {
            if(go.transform.localScale.x == 0.7f)
            {
                go.transform.localScale = new Vector3(0.85f, 0.85f, 1);
            }
            else
            {
                ResetScaleForItem(go);
            }
        }

        /// <summary>
        /// Sets the rest scale with z left at 1. ReScaleItem compares against this x value.
        /// </summary>
        private void ResetScaleForItem(GameObject go)
        {
            go.transform.localScale = new Vector3(0.7f, 0.7f, 1);
        }

        /// <summary>
        /// Runs Move on this component. The coroutine stops if this GameObject is disabled or
        /// destroyed, so onFinish would then never run.
        /// </summary>
        public void SwapMove(MatchThreeItem A_object, MatchThreeItem B_object, Action onFinish = null, float moveSped = 2.0f, float force = 1.0f)
        {
            StartCoroutine(Move(A_object, B_object, onFinish, moveSped, force));
        }


        /// <summary>
        /// Runs the same Move coroutine as SwapMove, with the same motion and defaults.
        /// </summary>
        public void UndoSwapMove(MatchThreeItem A_object, MatchThreeItem B_object, Action onFinish = null, float moveSped = 2.0f, float force = 1.0f)
        {

            StartCoroutine(Move(A_object, B_object, onFinish, moveSped, force));
        }

        /// <summary>
        /// Moves the two transforms toward each other's starting cell positions, one step per
        /// frame. It calls onFinish once, in the frame where both arrive.
        /// </summary>
        private IEnumerator Move(MatchThreeItem A_item, MatchThreeItem B_item, Action onFinish, float moveSped, float force)
        {
            bool move = true;
            // The targets are fixed when the coroutine starts: each cell's position moved 3 units
            // toward negative z. They do not follow cells changed later, for example by SuperSwap.
            Vector3 A_start_pos = A_item.ItemCell.transform.position + new Vector3(0, 0, -3);
            Vector3 B_start_pos = B_item.ItemCell.transform.position + new Vector3(0, 0, -3);
            while (move)
            {
                // Speed is multiplied by force every frame, so force 1 keeps it constant and force
                // 2 doubles it each frame. With speed 5 at 60 fps, each step is about 5 × 0.0167 ≈
                // 0.083 units, so a 1-unit swap takes about 12 frames.
                moveSped *= force;
                // MoveTowards never overshoots and returns the target exactly once it is within
                // one step. That lets the exact equality check below succeed.
                A_item.transform.position = Vector3.MoveTowards(A_item.transform.position, B_start_pos, Time.deltaTime * moveSped);
                B_item.transform.position = Vector3.MoveTowards(B_item.transform.position, A_start_pos, Time.deltaTime * moveSped);
                // Ends only when both pieces are exactly at their targets; one arriving early
                // keeps the loop running.
                if (A_item.transform.position == B_start_pos && B_item.transform.position == A_start_pos)
                {
                    move = false;

                    // onFinish is called before the final yield, in the same frame as arrival. The
                    // loop then exits on its next resume.
                    if (onFinish != null)
                        onFinish();
                }

                yield return null;
            }
        }


        /// <summary>
        /// Also runs the same Move coroutine, which moves in a straight line toward each target
        /// whatever the direction.
        /// </summary>
        public void DiagonalSwapMove(MatchThreeItem A_object, MatchThreeItem B_object, Action onFinish = null, float moveSped = 2.0f, float force = 1.0f)
        {
            StartCoroutine(Move(A_object, B_object, onFinish, moveSped, force));
        }

        /// <summary>
        /// Unity calls this when the piece is destroyed. Unsubscribing here covers pieces removed
        /// by OnDestroyItemEvent as well as by any other Destroy call.
        /// </summary>
        private void OnDestroy()
        {
            UnInitEvents();
        }

        /// <summary>
        /// Handler for OnDestroyItemEvent. The call inside resolves to UnityEngine.Object.Destroy
        /// on this piece's GameObject, which Unity removes later in the frame and then calls
        /// OnDestroy.
        /// </summary>
        private void Destroy()
        {
            Destroy(gameObject);
        }

        /// <summary>
        /// Enables or disables the BoxCollider2D on the sprite renderer's GameObject. Without an
        /// enabled collider Unity sends no mouse events to this piece.
        /// </summary>
        public void SetCollider(bool state)
        {
            // Skips quietly when the renderer or its collider is missing, so calling it on a piece
            // without a collider has no effect.
            if(m_spriteRenderer != null && m_spriteRenderer.GetComponent<BoxCollider2D>() != null)
            {
                m_spriteRenderer.GetComponent<BoxCollider2D>().enabled = state;
            }
        }
    }
}
