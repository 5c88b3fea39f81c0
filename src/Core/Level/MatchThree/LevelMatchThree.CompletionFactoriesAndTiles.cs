/*
 * Runs the end of a match-three level, keeps each cell's link to a factory current, spreads and
 * redraws tiles, and breaks items next to a match. CheckWinLevel starts ShowLevelCompletePanel
 * once both task counters reach zero. That panel sequence locks input and then starts LastBombing,
 * which fires any bombs and rainbows left on the field. When none are left, MoveToBomb turns spare
 * moves into bombs on chip cells and hands back to LastBombing, until moves or chips run out and
 * MoveEnd is called. AnalyzAll polls every column in an endless loop and also calls MoveEnd, gated
 * by m_moveFromFactory and m_factoryRequestCounter.
 */
using Assets.Scripts.Core.Level.MatchThree.MatchThreeTiles;
using Assets.Scripts.System.Application;
using Assets.Scripts.System.Tools;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Tilemaps;
using UnityEngine.UI;

namespace Assets.Scripts.Core.Level.MatchThree {
	public partial class LevelMatchThree : LevelBase {

		/// <summary>
		/// Restart and item colliders are turned off before m_isLevelComplete is set, so the player
		/// cannot act during the sequence. It then waits 1s, shows the completion panel, waits 2s
		/// more and starts LastBombing.
		/// </summary>
		private IEnumerator ShowLevelCompletePanel()
		{
			Singleton<ApplicationContainer>.Instance.EventHolder.OnRestartButtonChangeInteractable(false);
			Singleton<ApplicationContainer>.Instance.EventHolder.OnMatchThreeItemsActivityChangeColiders(false);
			m_isLevelComplete = true;
			yield return new WaitForSeconds(1f);
			Singleton<ApplicationContainer>.Instance.UIController.ShowMatchThreeLevelComplete("All goals complete!", null, 1.5f);
			yield return new WaitForSeconds(2f);
			StartCoroutine(LastBombing());
		}
		/// <summary>
		/// Does one detonation pass. If it finds bombs or rainbows, it fires them and only sets
		/// m_needLastBombing; it does not start MoveToBomb in that branch. If it finds none, it
		/// starts MoveToBomb after a further 0.5s.
		/// </summary>
		private IEnumerator LastBombing()
		{
			Singleton<ApplicationContainer>.Instance.EventHolder.OnSetMoveStart(true);
			yield return new WaitForSeconds(0.5f);
			// Cells are gathered first and fired in a second loop, so no detonation starts until
			// the whole field has been scanned.
			List<MatchThreeCell> tempBombsRainbowsList = new List<MatchThreeCell>();
			foreach (MatchThreeCell cell in m_fieldCellsArray)
			{
				if (cell.CellModel.ItemOnCell != null)
				{
					// Only items on Cell_Full or Cell_Emty cells count; items on any other cell
					// type are not fired here.
					if (cell.CellModel.CellType == TypeOfCell.Cell_Full || cell.CellModel.CellType == TypeOfCell.Cell_Emty)
					{
						switch (cell.CellModel.ItemOnCell.CurrentMatchThreeType)
						{
							case MatchThreeElementType.M3_Bomb_1:
							case MatchThreeElementType.M3_Bomb_2:
							case MatchThreeElementType.M3_Bomb_3:
							case MatchThreeElementType.M3_Bomb_4:
							case MatchThreeElementType.M3_Rainbow:
								tempBombsRainbowsList.Add(cell);
								break;
						}
					}
				}
			}
			yield return new WaitForSeconds(0.5f);
			if (tempBombsRainbowsList.Count > 0)
			{
				// Cleared while leftover specials are firing; MoveToBomb sets it back to true when
				// the sequence finishes.
				m_onComplete = false;
				foreach (MatchThreeCell cell in tempBombsRainbowsList)
				{
					switch (cell.CellModel.ItemOnCell.CurrentMatchThreeType)
					{
						case MatchThreeElementType.M3_Bomb_1:
						case MatchThreeElementType.M3_Bomb_2:
						case MatchThreeElementType.M3_Bomb_3:
						case MatchThreeElementType.M3_Bomb_4:
							this.BombCollaps(cell, null);
							break;
						case MatchThreeElementType.M3_Rainbow:
							// A rainbow's target is a random item whose type name contains "Chip",
							// taken from the whole field. Random.Range with ints excludes the
							// upper bound, so with 12 chips corCount is 0 to 11. With no chips,
							// the rainbow is left unfired.
							List<MatchThreeItem> tempCellList = new List<MatchThreeItem>();
							foreach (MatchThreeCell c1 in m_fieldCellsArray)
							{
								if (c1.CellModel.ItemOnCell != null)
								{
									if (c1.CellModel.ItemOnCell.CurrentMatchThreeType.ToString().Contains("Chip"))
									{
										tempCellList.Add(c1.CellModel.ItemOnCell);
									}
								}
							}
							if (tempCellList.Count() > 0)
							{
								int corCount = UnityEngine.Random.Range(0, tempCellList.Count);
								this.StartCoroutine(this.RainbowAction(cell.CellModel.ItemOnCell, tempCellList[corCount]));
							}
							break;
					}
				}
				m_needLastBombing = true;
			}
			else
			{
				// Nothing was left to fire, so the leftover moves are turned into bombs next.
				yield return new WaitForSeconds(0.5f);
				m_needLastBombing = true;
				this.StartCoroutine(MoveToBomb());
			}
			yield return null;
		}

		/// <summary>
		/// In profile Mode 1 with moves left, each loop step spends one move, turns a random chip
		/// cell into a bomb, and removes that cell so it is not picked twice. Otherwise the
		/// sequence ends with m_onComplete true and MoveEnd.
		/// </summary>
		private IEnumerator MoveToBomb()
		{
			StopCheckForPotentialMatches();

			// Only Mode 1 profiles turn leftover moves into bombs; any other mode, or zero moves,
			// goes straight to the finishing branch.
			if (m_movesCount > 0 && Singleton<ApplicationContainer>.Instance.DataBaseHolder.Profiles.CurrentProfile.Mode == 1)
			{
				List<MatchThreeCell> tempCellList = new List<MatchThreeCell>();
				foreach (MatchThreeCell c in m_fieldCellsArray)
				{
					if (c.CellModel.ItemOnCell != null)
					{
						if (c.CellModel.ItemOnCell.CurrentMatchThreeType.ToString().Contains("Chip"))
						{
							tempCellList.Add(c);
						}
					}
				}
				while (m_movesCount > 0 && tempCellList.Count() > 0)
				{
					m_movesCount--;
					this.ChangeMovesText(this.m_movesCount);
					int rnd = UnityEngine.Random.Range(0, tempCellList.Count);
					// The int overload excludes 6, so rndNum is 4 or 5.
					int rndNum = UnityEngine.Random.Range(4, 6);
					CreateBomb(tempCellList[rnd], rndNum);
					tempCellList.Remove(tempCellList[rnd]);
					yield return new WaitForSeconds(0.3f);
					// Chips ran out while moves remain, so LastBombing fires the new bombs at
					// once; yield break skips the trailing 0.1s wait.
					if (m_movesCount > 0 && tempCellList.Count() == 0)
					{
						this.StartCoroutine(this.LastBombing());
						yield break;
					}
				}
				// Example: 3 moves and 10 chips give 3 bombs and 0 moves, and LastBombing then
				// fires them.
				this.StartCoroutine(this.LastBombing());
			}
			else
			{
				yield return new WaitForSeconds(0.5f);
				// Both flags change only here, at the end of the sequence, before MoveEnd is
				// called.
				m_needLastBombing = false;
				m_onComplete = true;
				MoveEnd();
			}
			yield return new WaitForSeconds(0.1f);

		}

		/// <summary>
		/// The win check runs first and returns. A move that completes both goals with the last
		/// move therefore counts as a win and never reaches the loss branch.
		/// </summary>
		private void CheckWinLevel()
		{
			// The !m_onComplete guard stops the completion sequence from starting again once
			// MoveToBomb has finished it.
			if (m_taskOneCounter == 0 && m_taskTwoCounter == 0 && !m_onComplete)
			{
				StopCheckForPotentialMatches();
				Debug.Log("OnComplete");
				StartCoroutine(ShowLevelCompletePanel());
				return;
			}

			// Running out of moves counts as a loss only for Mode 1 profiles.
			if (m_movesCount == 0 && Singleton<ApplicationContainer>.Instance.DataBaseHolder.Profiles.CurrentProfile.Mode == 1)
			{
				StopCheckForPotentialMatches();
				LoseLevel("You are out of moves. The level will now restart.");
			}
		}

		/// <summary>
		/// Builds new inner lists instead of reusing the level model's, so later edits to
		/// m_gnomesList leave the model's GnomesList unchanged.
		/// </summary>
		private void GetGnomesToList()
		{
			m_gnomesList = new List<List<string>>();
			foreach (var gnomeGroup in this.m_levelModel.ModelForMatchTree.GnomesList)
			{
				var tempList = new List<string>();
				foreach (var gnome in gnomeGroup)
				{
					tempList.Add(gnome);
				}
				m_gnomesList.Add(tempList);
			}
		}

		/// <summary>
		/// Cells without an item are skipped. The erase clickability follows the same flag, so both
		/// are locked or unlocked together.
		/// </summary>
		private void ActivityChangeColiders(bool active)
		{
			foreach (MatchThreeCell cell in m_fieldCellsArray)
			{
				if (cell.CellModel.ItemOnCell != null)
				{
					cell.CellModel.ItemOnCell.SetCollider(active);
				}
			}

			Singleton<ApplicationContainer>.Instance.EventHolder.OnChangeEraseClickable(active);
		}

		/// <summary>
		/// Scores the moves used, which is the starting count minus what remains. Indices
		/// 0..halfMoves inclusive earn V1 and the rest earn V2, with one extra V2 when the count is
		/// odd. For 5 moves, half is 2, giving 3×V1 + 2×V2, then +V2 for odd: 3×V1 + 3×V2. For 4
		/// moves it gives 3×V1 + 1×V2.
		/// </summary>
		private void MovesToScoreLevelComplete()
		{
			int movesUsed = m_levelModel.movesCount - m_movesCount;
			if (movesUsed > 0)
			{
				int halfMoves = movesUsed / 2;
				for (int i = 0; i < movesUsed; i++)
				{
					if (i <= halfMoves)
					{
						m_scoreLevelComplete += Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_SCORE_FOR_ONE_MOVE_V1;
					}
					else
					{
						m_scoreLevelComplete += Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_SCORE_FOR_ONE_MOVE_V2;
					}
				}

				if (movesUsed % 2 > 0)
				{
					m_scoreLevelComplete += Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_SCORE_FOR_ONE_MOVE_V2;
				}
			}
		}

		/// <summary>
		/// Uses the same split as MovesToScoreLevelComplete, but on the remaining moves and into
		/// m_score. For 1 move, half is 0, so i=0 gives V1 and the odd bonus adds V2. Zero or
		/// negative moves add nothing.
		/// </summary>
		private void MovesToScore()
		{
			if (m_movesCount > 0)
			{
				int halfMoves = m_movesCount / 2;
				for (int i = 0; i < m_movesCount; i++)
				{
					if (i <= halfMoves)
					{
						m_score += Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_SCORE_FOR_ONE_MOVE_V1;
					}
					else
					{
						m_score += Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_SCORE_FOR_ONE_MOVE_V2;
					}
				}

				if (m_movesCount % 2 > 0)
				{
					m_score += Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_SCORE_FOR_ONE_MOVE_V2;
				}
			}
		}

		/// <summary>
		/// Sets every cell's factory flag once, with absent and factory cells included.
		/// </summary>
		private void SetFactoryConnectOnStart()
		{
			foreach(MatchThreeCell cell in m_fieldCellsArray)
			{
				cell.SetFactoryConnect(CheckFactoryConnect(cell));
			}
		}

		/// <summary>
		/// Walks up the column from the cell's own row toward row 0. The first blocking cell
		/// (absent or either virtual hold type) gives false, and the first factory gives true.
		/// Reaching row 0 with neither also gives false. The cell itself is tested first, so a
		/// factory cell reports true. Example: factory at row 0 and a virtual hold at row 2 means
		/// row 4 gives false and row 1 gives true.
		/// </summary>
		private bool CheckFactoryConnect(MatchThreeCell cell)
		{
			for(int i = cell.Row; i >=0; i--)
			{
				if(m_fieldCellsArray[i, cell.Column].CellModel.CellType == TypeOfCell.Cell_Absent || m_fieldCellsArray[i, cell.Column].CellModel.CellType == TypeOfCell.Cell_Virtual_Hold || m_fieldCellsArray[i, cell.Column].CellModel.CellType == TypeOfCell.Cell_Virtual_Hold_Matching)
				{
					return false;
				}
				if(m_fieldCellsArray[i, cell.Column].CellModel.CellType == TypeOfCell.Cell_Factory)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Goes from the bottom row up to row 1; row 0 is not revisited. Absent and factory cells
		/// keep their current flag.
		/// </summary>
		private void ChangeFactoryConnectOnColumn(int column)
		{
			for(int i = this.m_levelModel.rowsCount-1; i > 0; i--)
			{
				MatchThreeCell cell = m_fieldCellsArray[i, column];
				if(cell.CellModel.CellType != TypeOfCell.Cell_Absent && cell.CellModel.CellType != TypeOfCell.Cell_Factory)
				{
					cell.SetFactoryConnect(CheckFactoryConnect(cell));
				}
			}
		}

		/// <summary>
		/// The first call only creates the highlight and parks it at local (0,0,300), ignoring both
		/// arguments. Later calls move it to currentPos, or back to the parked position when
		/// needHide is true.
		/// </summary>
		private void ShowHammerHighLight(Vector3 currentPos, bool needHide)
		{
			if(m_hammerHlObject == null)
			{
				m_hammerHlObject = ObjectCreator<SpriteRenderer>.Create(Singleton<ApplicationContainer>.Instance.GlobalConst.HammerHighLightPath, m_itemsParent.transform);
				m_hammerHlObject.transform.localPosition = new Vector3(0, 0, 300);
			}
			else
			{
				if (needHide)
				{
					m_hammerHlObject.transform.localPosition = new Vector3(0, 0, 300);
				}
				else
				{
					m_hammerHlObject.transform.localPosition = currentPos;
				}
			}
		}
		#region TILES_METHODS

			/// <summary>
			/// Hands the cell array to the analyzer once, then raises the column analysis for each
			/// column's row-0 cell roughly every 0.01s, forever.
			/// </summary>
			private IEnumerator AnalyzAll()
			{
				int tempNum = 0;
				m_matchThreeAnalyzer.GetCellsArray(m_fieldCellsArray);
				while (true)
				{
					for (int i = 0; i < m_levelModel.columnsCount; i++)
					{
						bool success = Singleton<ApplicationContainer>.Instance.EventHolder.OnAnalyzAllCellsInColumn(m_fieldCellsArray[0, i]);
						tempNum++;
					}
					// After a full sweep tempNum equals columnsCount, so this block runs on every
					// pass whenever the field has columns.
					if (tempNum >= m_levelModel.columnsCount)
					{
						tempNum = 0;

						// MoveEnd is held back while a factory fall has been reported since the
						// last pass. m_blockedTileDestroyed is cleared here, but
						// m_collapsedSomething is not.
						if (m_blockedTileDestroyed)
						{
							if (!m_moveFromFactory)
							{
								m_blockedTileDestroyed = false;
								MoveEnd();
							}
						}

						// If both flags are set and no fall was reported, MoveEnd is called twice
						// in the same pass.
						if (m_collapsedSomething)
						{
							if (!m_moveFromFactory)
							{
								m_factoryRequestCounter = 0;
								MoveEnd();
							}
						}
						// Cleared every pass, so a fall report from SetIsFalling delays MoveEnd by
						// one pass only.
						m_moveFromFactory = false;
					}
					yield return new WaitForSeconds(0.01f);
				}
			}

			private void SetIsFalling(bool isfalling)
			{
				m_moveFromFactory = isfalling;
			}

			/// <summary>
			/// Stops the counter at zero; AnalyzAll also resets it to zero when a collapse ends a
			/// move.
			/// </summary>
			private void DecreaseFactoryRequest()
			{
				if (m_factoryRequestCounter > 0)
				{
					m_factoryRequestCounter--;
				}
			}

			private void IncreaseFactoryrequest()
			{
				m_factoryRequestCounter++;
			}

			/// <summary>
			/// The analyzer picks candidate cells from m_tilesArray (filled by GetTilesArray) and
			/// pairs each with the direction the tile slides in. One candidate is chosen at random.
			/// Darkness never lands on a cell holding an anchor.
			/// </summary>
			private void AddTileToRandomCell(MatchThreeElementType tileType, int priority)
			{
				GetTilesArray(tileType);
				if (m_tilesArray.Length > 0)
				{
					List<KeyValuePair<MatchThreeCell, Vector2>> result = m_matchThreeAnalyzer.CheckPlaceForNewTiles(m_tilesArray, priority);

					if (tileType == MatchThreeElementType.M3_Darkness)
						result.RemoveAll((KeyValuePair<MatchThreeCell, Vector2> t) => t.Key.CellModel.ItemOnCell.CurrentMatchThreeType == MatchThreeElementType.M3_Anchor);

					if (result.Count > 0)
					{
						int resultNum = UnityEngine.Random.Range(0, result.Count);

						MatchThreeCell cell = result[resultNum].Key;

						MatchThreeTile tile = UnityEngine.Object.Instantiate(GetTilePrefab(tileType), m_tilesModesParent.transform).
							GetComponent<MatchThreeTile>();
						string name = Enum.GetName(typeof(MatchThreeElementType), tileType);
						tile.name = name + "_" + cell.Row + "_" + cell.Column;
						tile.gameObject.transform.localScale = Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_NORMAL_ITEM_SCALE;
						tile.CurrentCell = cell;
						tile.CurrentMatchThreeType = tileType;
						switch (tileType)
						{
							// Darkness hides the item and blocks the cell as Cell_Virtual_Hold.
							// Since CheckFactoryConnect stops at that type, the column's factory
							// flags are recomputed right after.
							case MatchThreeElementType.M3_Darkness:
								cell.CellModel.ItemOnCell.SetCollider(false);
								(tile as TileDarkness).Initialize(GenerateTiledSprites(new Vector2(cell.Row, cell.Column), "Darkness", MatchThreeElementType.M3_Darkness, m_levelModel, false));
								tile.transform.position = cell.transform.position + Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_TILE_POS_OVER;
							CreateTileMoveAnimation(tile, tile.transform.position, result[resultNum].Value);
							m_fieldCellsArray[cell.Row, cell.Column].CellModel.ItemOnCell.ItemHoldType = ItemHoldType.Item_Hold_Not_Visible;
								m_fieldCellsArray[cell.Row, cell.Column].CellModel.CellType = TypeOfCell.Cell_Virtual_Hold;
								ChangeFactoryConnectOnColumn(cell.Column);
								break;
							case MatchThreeElementType.M3_Slim:
								(tile as TileSlime).Initialize(GenerateTiledSprites(new Vector2(cell.Row, cell.Column), "Slime", MatchThreeElementType.M3_Slim, m_levelModel, false));
								tile.transform.position = cell.transform.position + Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_TILE_POS_UNDER;
							CreateTileMoveAnimation(tile, tile.transform.position, result[resultNum].Value);
							m_fieldCellsArray[cell.Row, cell.Column].CellModel.ItemOnCell.ItemHoldType = ItemHoldType.Item_Can_Move_Diagonal;
								break;
						}

						// The tile must be in TilesOnCell before ReloadTileOnNeighbours, so
						// neighbours see it when redrawing their edges.
						cell.CellModel.TilesOnCell.Add(tile);
						ReloadTileOnNeighbours(cell, tileType);
						// Spreading raises the matching goal counter, adding one more tile to
						// clear; at most one of the two counters changes.
						if (m_taskOneType == tileType)
						{
							m_taskOneCounter++;
							Singleton<ApplicationContainer>.Instance.EventHolder.OnChangeTaskCounterOnM3(1, m_taskOneCounter);
						}
						else if (m_taskTwoType == tileType)
						{
							m_taskTwoCounter++;
							Singleton<ApplicationContainer>.Instance.EventHolder.OnChangeTaskCounterOnM3(2, m_taskTwoCounter);
						}
					}
				}
			}

			/// <summary>
			/// Cells that already carry any tile are skipped, so at most one tile is added per
			/// cell. Each added tile lowers the matching goal counter, which never drops below
			/// zero.
			/// </summary>
			private void AddTileToCells(MatchThreeElementType tileType, List<MatchThreeCell> cellsList)
			{

				foreach (MatchThreeCell cell in cellsList)
				{
					if (cell.CellModel.TilesOnCell.Count > 0)
						continue;
					MatchThreeTile tile = UnityEngine.Object.Instantiate(GetTilePrefab(tileType), m_tilesModesParent.transform).
						GetComponent<MatchThreeTile>();
					string name = Enum.GetName(typeof(MatchThreeElementType), tileType);
					tile.name = name + "_" + cell.Row + "_" + cell.Column;
					tile.gameObject.transform.localScale = Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_NORMAL_ITEM_SCALE;
					tile.CurrentCell = cell;
					tile.CurrentMatchThreeType = tileType;
					switch (tileType)
					{
						case MatchThreeElementType.M3_Clouds:
							(tile as TileClouds).Initialize(GenerateTiledSprites(new Vector2(cell.Row, cell.Column), "RaysOfGoodness", MatchThreeElementType.M3_Clouds, m_levelModel, false));
							tile.transform.position = cell.transform.position + Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_TILE_POS_UNDER;
							CreateTileScaleAnimation(tile);
							break;
					}

					cell.CellModel.TilesOnCell.Add(tile);
					ReloadTileOnNeighbours(cell, tileType);
					if (m_taskOneType == tileType && m_taskOneCounter > 0)
					{
						m_taskOneCounter--;
						Singleton<ApplicationContainer>.Instance.EventHolder.OnChangeTaskCounterOnM3(1, m_taskOneCounter);
					}
					else if (m_taskTwoType == tileType && m_taskTwoCounter > 0)
					{
						m_taskTwoCounter--;
						Singleton<ApplicationContainer>.Instance.EventHolder.OnChangeTaskCounterOnM3(2, m_taskTwoCounter);
					}
				}
			}

			/// <summary>
			/// Counts every tile of the given type across the whole field, including several on one
			/// cell.
			/// </summary>
			private int GetTileCount(MatchThreeElementType tileType)
			{
				int t = 0;
				foreach(MatchThreeCell cell in m_fieldCellsArray)
				{
					foreach(MatchThreeTile tile in cell.CellModel.TilesOnCell)
					{
						if(tile.CurrentMatchThreeType == tileType)
						{
							t++;
						}
					}
				}
				return t;
			}

			/// <summary>
			/// For each of the eight directions that the analyzer reports as holding the same tile
			/// type, redraws that neighbour so joined edges match. The neighbour indices are
			/// computed without bounds checks, so a true result must only come for a neighbour
			/// inside the field. Vector2.up maps to Row-1 and Vector2.left to Column-1.
			/// </summary>
			private void ReloadTileOnNeighbours(MatchThreeCell cell, MatchThreeElementType tileType, bool needAngles = true)
			{
				if (m_matchThreeAnalyzer.CheckNeighbourForCell(cell.Row, cell.Column, tileType,
					Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_DIAGONAL_TOP_LEFT,
					m_fieldCellsArray,
					false, m_levelModel))
				{
					ReloadTileOnCell(m_fieldCellsArray[cell.Row - 1, cell.Column - 1], tileType, needAngles);
				}

				if (m_matchThreeAnalyzer.CheckNeighbourForCell(cell.Row, cell.Column, tileType,
				Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_DIAGONAL_TOP_RIGHT,
				m_fieldCellsArray,
				false, m_levelModel))
				{
					ReloadTileOnCell(m_fieldCellsArray[cell.Row - 1, cell.Column + 1], tileType, needAngles);
				}

				if (m_matchThreeAnalyzer.CheckNeighbourForCell(cell.Row, cell.Column, tileType,
				Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_DIAGONAL_BOTTOM_LEFT,
				m_fieldCellsArray,
				false, m_levelModel))
				{
					ReloadTileOnCell(m_fieldCellsArray[cell.Row + 1, cell.Column - 1], tileType, needAngles);
				}

				if (m_matchThreeAnalyzer.CheckNeighbourForCell(cell.Row, cell.Column, tileType,
				Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_DIAGONAL_BOTTOM_RIGHT,
				m_fieldCellsArray,
				false, m_levelModel))
				{
					ReloadTileOnCell(m_fieldCellsArray[cell.Row + 1, cell.Column + 1], tileType, needAngles);
				}

				if (m_matchThreeAnalyzer.CheckNeighbourForCell(cell.Row, cell.Column, tileType,
				Vector2.left,
				m_fieldCellsArray,
				false, m_levelModel))
				{
					ReloadTileOnCell(m_fieldCellsArray[cell.Row, cell.Column - 1], tileType, needAngles);
				}


				if (m_matchThreeAnalyzer.CheckNeighbourForCell(cell.Row, cell.Column, tileType,
				Vector2.right,
				m_fieldCellsArray,
				false, m_levelModel))
				{
					ReloadTileOnCell(m_fieldCellsArray[cell.Row, cell.Column + 1], tileType, needAngles);
				}


				if (m_matchThreeAnalyzer.CheckNeighbourForCell(cell.Row, cell.Column, tileType,
				Vector2.up,
				m_fieldCellsArray,
				false, m_levelModel))
				{
					ReloadTileOnCell(m_fieldCellsArray[cell.Row - 1, cell.Column], tileType, needAngles);
				}


				if (m_matchThreeAnalyzer.CheckNeighbourForCell(cell.Row, cell.Column, tileType,
				Vector2.down,
				m_fieldCellsArray,
				false, m_levelModel))
				{
					ReloadTileOnCell(m_fieldCellsArray[cell.Row + 1, cell.Column], tileType, needAngles);
				}
			}

			/// <summary>
			/// Cells in action are left as they are. Otherwise the first tile of the same type is
			/// redrawn; for any Rock_Ore type, a tile of any ore level also matches. Without a
			/// match, nothing changes.
			/// </summary>
			private void ReloadTileOnCell(MatchThreeCell cell, MatchThreeElementType tileType, bool needAngles = true)
			{
				if (cell.CellModel.CellType == TypeOfCell.Cell_In_Action)
					return;

				MatchThreeTile tile = null;

				foreach (MatchThreeTile tileInModel in cell.CellModel.TilesOnCell)
				{
					if (tileInModel.CurrentMatchThreeType != tileType)
					{
						if (tileType.ToString().Contains("Rock_Ore"))
						{
							if (tileInModel.CurrentMatchThreeType.ToString().Contains("Rock_Ore"))
							{
								tile = tileInModel;
								break;
							}
						}

						continue;
					}

					tile = tileInModel;
					break;
				}

				if (tile == null)
					return;

				switch (tileType)
				{
					// Old quarter sprites are destroyed before new ones are generated from the
					// current neighbours.
					case MatchThreeElementType.M3_Darkness:
						(tile as TileDarkness).DestroyQuarters();
						(tile as TileDarkness).Initialize(GenerateTiledSprites(new Vector2(cell.Row, cell.Column), "Darkness", tileType, m_levelModel, false));
						tile.transform.localPosition = cell.transform.localPosition + Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_TILE_POS_OVER;
						break;
					case MatchThreeElementType.M3_Slim:
						(tile as TileSlime).DestroyQuarters();
						(tile as TileSlime).Initialize(GenerateTiledSprites(new Vector2(cell.Row, cell.Column), "Slime", tileType, m_levelModel, false));
						tile.transform.localPosition = cell.transform.localPosition + Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_TILE_POS_UNDER;
						break;
					case MatchThreeElementType.M3_Clouds:
						(tile as TileClouds).DestroyQuarters();
						(tile as TileClouds).Initialize(GenerateTiledSprites(new Vector2(cell.Row, cell.Column), "RaysOfGoodness", tileType, m_levelModel, false));
						tile.transform.localPosition = cell.transform.localPosition + Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_TILE_POS_UNDER;
						break;
					case MatchThreeElementType.M3_Rock_Ore_1:
					case MatchThreeElementType.M3_Rock_Ore_2:
					case MatchThreeElementType.M3_Rock_Ore_3:
						(tile as TileOre).DestroyQuarters();
						(tile as TileOre).Initialize(GenerateTiledSprites(new Vector2(cell.Row, cell.Column), "Ore", tileType, m_levelModel, false), GetSprite(tileType), false, needAngles);
						tile.transform.localPosition = Singleton<ApplicationContainer>.Instance.GlobalConst.MATCHTHREE_TILE_POS_OVER;
						break;
				}

			}

			/// <summary>
			/// Starts the tile at row + direction.y and column - direction.x, keeping the end z.
			/// For direction (1,0) it starts one column to the left; for (0,1) it starts one row
			/// below. That neighbour must exist in the array.
			/// </summary>
			private void CreateTileMoveAnimation(MatchThreeTile tile, Vector3 endPos, Vector2 direction)
			{
				tile.transform.position = m_fieldCellsArray[tile.CurrentCell.Row + (int)direction.y, tile.CurrentCell.Column - (int)direction.x].transform.position;
				tile.transform.position = new Vector3(tile.transform.position.x, tile.transform.position.y, endPos.z);
				tile.MoveToMatchThree(endPos, null, null, 2, 1f);
			}

			/// <summary>
			/// Flattens the tile to y=0.001 and scales it back to its stored scale over 0.2s.
			/// </summary>
			private void CreateTileScaleAnimation(MatchThreeTile tile)
			{
				Vector2 finalScale = tile.transform.localScale;
				tile.transform.localScale = new Vector3(1, 0.001f, 1);
				tile.ScaleTo(finalScale, 0.2f, null);
			}

		#endregion

		#region CHECK_ITEM_NEIGHBORS

		/// <summary>
		/// A cell destroyed by a bomb breaks no neighbours. Otherwise each orthogonal neighbour
		/// inside the field that is not null and not absent is passed to ItemNeighborDestroy.
		/// </summary>
		private void CheckItemNeighbors(MatchThreeCell cell)
		{
			List<MatchThreeCell> neighborCells = new List<MatchThreeCell>();

			if(!cell.DestroyWithBomb)
			{
				if (cell.Column != 0
					&& m_fieldCellsArray[cell.Row, cell.Column - 1] != null
					&& m_fieldCellsArray[cell.Row, cell.Column - 1].CellModel.CellType != TypeOfCell.Cell_Absent
					)
				{
					neighborCells.Add(m_fieldCellsArray[cell.Row, cell.Column - 1]);
				}
				if (cell.Column != m_levelModel.columnsCount - 1
					&& m_fieldCellsArray[cell.Row, cell.Column + 1] != null
					&& m_fieldCellsArray[cell.Row, cell.Column + 1].CellModel.CellType != TypeOfCell.Cell_Absent
					)
				{
					neighborCells.Add(m_fieldCellsArray[cell.Row, cell.Column + 1]);
				}
				if (cell.Row != m_levelModel.rowsCount - 1
					&& m_fieldCellsArray[cell.Row + 1, cell.Column] != null
					&& m_fieldCellsArray[cell.Row + 1, cell.Column].CellModel.CellType != TypeOfCell.Cell_Absent
					)
				{
					neighborCells.Add(m_fieldCellsArray[cell.Row + 1, cell.Column]);
				}
				if (cell.Row != 0
					&& m_fieldCellsArray[cell.Row - 1, cell.Column] != null
					&& m_fieldCellsArray[cell.Row - 1, cell.Column].CellModel.CellType != TypeOfCell.Cell_Absent
					)
				{
					neighborCells.Add(m_fieldCellsArray[cell.Row - 1, cell.Column]);
				}
			}

			foreach (MatchThreeCell c in neighborCells)
			{
				ItemNeighborDestroy(c);
			}
		}

		private void ItemNeighborDestroy(MatchThreeCell cell)
		{
			// Only items marked as breaking from a nearby match are cleared. Cells with no item
			// are skipped.
			if (cell.CellModel.ItemOnCell != null && cell.CellModel.ItemOnCell.IsDestroyByNeighbour)
			{
				ItemMatch(cell.CellModel.ItemOnCell, false, null);
			}
		}
		#endregion

	}
}
