/*
 * Builds, lays out and resets a match-three board for a LevelBase subclass, and holds the scene
 * prefabs, parent objects and run-time state that the rest of the partial class works on.
 * Initialize creates the analyzer first, then a builder that shares it and the tile array, and
 * fills a new cell grid in three passes (cells, items, tiles). It then positions the board,
 * creates the factory over that grid, loads the move and task counters, and starts the AnalyzAll
 * coroutine. OnRestart runs the same build sequence after stopping coroutines, resetting variables
 * and calling UnInitEvents on the old analyzer and factory. ShowLevelBegin is handed to the
 * loading screen as a callback, and the potential-match check starts once the level-begin UI calls
 * back; the debug helpers log the grid.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Core.Level.Builders;
using Assets.Scripts.System.Application;
using Assets.Scripts.System.DataBase;
using Assets.Scripts.System.DataBase.Models.Level;
using Assets.Scripts.System.Tools;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.U2D;
using Random = UnityEngine.Random;

namespace Assets.Scripts.Core.Level.MatchThree
{
    public partial class LevelMatchThree : LevelBase
    {
#pragma warning disable 649
        /// <summary>
        /// Prefab that BuildCells instantiates under m_cellsParent for the cells of the grid.
        /// </summary>
        [SerializeField] protected GameObject m_levelCellObj;
        [SerializeField] protected GameObject m_tileObject;
        [SerializeField] public SpriteAtlas m_spriteAtlas;
        [Header("Background")] [SerializeField] protected Sprite[] m_bgImages16x9;
        [SerializeField] protected Sprite[] m_bgImages3x4;
        [SerializeField] protected SpriteRenderer m_bgLeftSide;
        [SerializeField] protected SpriteRenderer m_bgRightSide;

        [Header("Items")]
        [SerializeField] private GameObject m_itemFreak;
        [SerializeField] private GameObject m_itemChip;

        [Header("Tiles")] //!!!НЕ ПЕРЕПУТАТЬ
        //любой порядок, лишь бы где SerializeField
        //добавлять только в конец списка
        [SerializeField] protected GameObject m_tileBox;
        [SerializeField] protected GameObject m_tileChains;
        [SerializeField] protected GameObject m_tileClouds;
        [SerializeField] protected GameObject m_tileDarkness;
        [SerializeField] protected GameObject m_tileGnomes;
        [SerializeField] protected GameObject m_tileIce;
        [SerializeField] protected GameObject m_tileGrass;
        [SerializeField] protected GameObject m_tileSlime;

        [SerializeField] protected GameObject m_tileOre;
        [SerializeField] protected GameObject m_tileAnchorGetter;

        /// <summary>
        /// Initialize gives these three parents the same scale and position changes, so cells,
        /// items and tiles stay lined up on screen.
        /// </summary>
        [Header("Parents")]
        [SerializeField] protected GameObject m_cellsParent;
        [SerializeField] protected GameObject m_itemsParent;
        [SerializeField] protected GameObject m_tilesModesParent;

        private SpriteRenderer m_hammerHlObject;
        private MatchThree_Builder m_builder;
        /// <summary>
        /// Passed to both the analyzer and the builder constructors, so both receive the same array
        /// reference.
        /// </summary>
        private MatchThreeCell[,] m_tilesArray;
        private MatchThreeBombExplosionMarkUpModel m_bombsExplosionsModel;
        private float m_rainbowScore;
        private Vector3 m_itemPosCorrection = new Vector3(0f, 0f, -3f);
        private bool m_eraseActive;
        private bool m_eraseMove;
        private MatchThreeFactory m_factory;
        private MatchThreeAnalyzer m_matchThreeAnalyzer;
        /// <summary>
        /// Backing field of FieldCellsArray, indexed [row, column]; Initialize and OnRestart each
        /// replace it with a new rowsCount by columnsCount grid.
        /// </summary>
        private MatchThreeCell[,] m_fieldCellsArray;
        /// <summary>
        /// Takes levelModel.movesCount only when the current profile's Mode is above zero;
        /// otherwise it is set to 0.
        /// </summary>
        private int m_movesCount;
        private bool m_needNewAnchor;
        /// <summary>
        /// Start from taskOneCount and taskTwoCount; a task whose count is zero or less leaves both
        /// its counter and its type untouched.
        /// </summary>
        private int m_taskOneCounter;
        private int m_taskTwoCounter;
        /// <summary>
        /// M3_None by default, so an unused second task is left out of ShowLevelBegin's list and
        /// fails the "Chip" name test.
        /// </summary>
        private MatchThreeElementType m_taskOneType = MatchThreeElementType.M3_None;
        private MatchThreeElementType m_taskTwoType = MatchThreeElementType.M3_None;
        private Vector3 m_hammerAnimOffset = new Vector3(0.55f, -0.35f, -50f);
        private LevelModel m_levelModel;
        /// <summary>
        /// Read-only alias for m_levelModel.
        /// </summary>
        private LevelModel level { get { return m_levelModel; } }
        private IEnumerator m_CheckPotentialMatchesCoroutine;
        private IEnumerator m_AnimatePotentialMatchesCoroutine;
        private IEnumerator m_MovePotentialMatchesCoroutine;
        private List<MatchThreeItem> m_potentialMatches;
        private List<MatchThreeItem> m_listOfFallingItems = new List<MatchThreeItem>();
        private List<MatchThreeItem> m_listOfMatchingItems = new List<MatchThreeItem>();
        /// <summary>
        /// Initialize and OnRestart set this to true when either task type's enum name contains
        /// "Chip"; neither method sets it to false.
        /// </summary>
        private bool m_isСollectingMatch;
        private bool m_onComplete;
        private bool m_isLevelComplete;
        private List<List<string>> m_gnomesList;
        private bool m_isMoving;
        /// <summary>
        /// Holds the AnalyzAll enumerator most recently passed to StartCoroutine.
        /// </summary>
        private IEnumerator m_AnalysisCoroutine;
        private int m_factoryRequestCounter;
        private bool m_destroyedDakness;
        private bool m_destroyedSlime;
        private int m_rainbowWhenMoveEnd;
        private bool m_startMove;
        private bool m_collapsedSomething;
        private bool m_blockedTileDestroyed;
        private bool m_moveFromFactory;
        private bool m_bustBeOnCloud;
        private bool m_needLastBombing;
        // временная переменная для увеличения приоритета второго анализа
        // пока я делал "конвейер", как в CandyCrash
        private int m_tempNum;
#pragma warning restore 649

        #region Initialization

        /// <summary>
        /// Exposes the live grid; both entry points assign a new array here before the builder
        /// fills it.
        /// </summary>
        public MatchThreeCell[,] FieldCellsArray
        {
            get { return m_fieldCellsArray; }
            set { m_fieldCellsArray = value; }
        }

        /// <summary>
        /// The order of steps matters: the analyzer must exist before the builder, the grid must be
        /// filled before the factory and the gnome list are made, and the factory must exist before
        /// SetFactoryConnectOnStart.
        /// </summary>
        public override void Initialize(LevelModel levelModel)
        {
            base.Initialize(levelModel);
            // Shows the loading screen before any building so the partly built board is not
            // visible.
            Singleton<ApplicationContainer>.Instance.EventHolder.OnShowLoadingScreen(null);
            Singleton<ApplicationContainer>.Instance.EventHolder.OnRestartButtonChangeInteractable(true);
            // Subscribes GetCurrentLevel so other code can ask this level for itself through the
            // event holder.
            Singleton<ApplicationContainer>.Instance.EventHolder.OnGetCurrentLevelEvent += GetCurrentLevel;
            Singleton<ApplicationContainer>.Instance.EventHolder.OnChangeEraseClickable(true);

            m_levelModel = levelModel;

            Singleton<ApplicationContainer>.Instance.AudioController.PlayRandomMusic();

            // The analyzer comes first because the builder constructor takes it as an argument.
            m_matchThreeAnalyzer = new MatchThreeAnalyzer(levelModel, m_tilesArray, MoveItem);

            m_builder = new MatchThree_Builder(levelModel, m_tilesArray, m_matchThreeAnalyzer);

            //DESCRIPTION: create cell objects on field;
            FieldCellsArray = new MatchThreeCell[levelModel.rowsCount, levelModel.columnsCount];
            // Cells are built first because BuildItem and BuildTile then place items and tiles
            // onto the cells already in FieldCellsArray.
            m_builder.BuildCells(levelModel, m_levelCellObj, m_cellsParent, FieldCellsArray, GenerateTiledSprites);

            //DESCRIPTION: create items;
            m_builder.BuildItem(levelModel, GetItemPrefab, m_levelItemObj, m_itemsParent, FieldCellsArray, GetSprite);

            //DESCRIPTION: create tiles for locations and ting;
            m_builder.BuildTile(levelModel, GetTilePrefab, m_tilesModesParent, FieldCellsArray, GetSprite, GenerateTiledSprites);

            // On mobile, all three parents are scaled by 1.13 and moved to a fixed height chosen
            // by the number of rows.
            if (ApplicationContainer.Instance.IsMobile)
            {
                var levelScale = new Vector3(1.13f, 1.13f, 1f);
                m_cellsParent.transform.localScale = levelScale;
                m_itemsParent.transform.localScale = levelScale;
                m_tilesModesParent.transform.localScale = levelScale;

                float YOffset = 0;
                // Offsets exist for 2 to 10 rows and rise by about 0.55 to 0.6 per added row; for
                // example, 5 rows gives -3.54. Any other count leaves YOffset at 0.
                switch (m_builder.pureRowsCount)
                {
                    //точно не измерено:
                    case 2:
                        YOffset = -5.3f;
                        break;
                    case 3:
                        YOffset = -4.7f;
                        break;
                    case 4:
                        YOffset = -4.1f;
                        break;
                    case 5:
                        YOffset = -3.54f;
                        break;
                    case 6:
                        YOffset = -2.95f;
                        break;
                    case 7:
                        YOffset = -2.35f;
                        break;
                    case 8:
                        YOffset = -1.77f;
                        break;
                    case 9:
                        YOffset = -1.22f;
                        break;
                    case 10:
                        YOffset = -0.68f;
                        break;

                }
                // Sets localPosition outright, so the value does not build up; the desktop branch
                // instead subtracts from the world position.
                var levelPos = new Vector3(0, YOffset, 0);
                m_cellsParent.transform.localPosition = levelPos;
                m_itemsParent.transform.localPosition = levelPos;
                m_tilesModesParent.transform.localPosition = levelPos;
            }
            else if (m_builder.pureRowsCount < ApplicationContainer.Instance.GlobalConst.MATCHTHREE_ROWS_COUNT)//[Max_rows - pure_rows]/2 - для проверки
            {
                // Number of rows by which the board is shorter than the maximum row count.
                int testInt = ApplicationContainer.Instance.GlobalConst.MATCHTHREE_ROWS_COUNT - m_builder.pureRowsCount;
                // Half the height of the missing rows. For example, a gap of 2 rows with a size
                // constant of 80 gives 2 * 0.8 / 2 = 0.8, and the board is then moved down by 0.8.
                Vector3 centeringTable = new Vector3(0, testInt * (ApplicationContainer.Instance.GlobalConst.CHIP_SIZE_AND_BORDER / 100f) / 2, 0);

                // Subtracted from the current position; OnRestart does not repeat this step, so
                // the shift is applied only once.
                m_cellsParent.transform.position -= centeringTable;
                m_itemsParent.transform.position -= centeringTable;
                m_tilesModesParent.transform.position -= centeringTable;
            }

            // Runs after BuildTile, once the tiles it reads from are on the grid.
            GetGnomesToList();

            // The factory receives the filled grid together with the sprite lookup and move
            // callbacks.
            m_factory = new MatchThreeFactory(levelModel, m_fieldCellsArray, GetSprite, MoveItem);

            // A profile Mode of zero or less starts the level with a move count of 0.
            if (ApplicationContainer.Instance.DataBaseHolder.Profiles.CurrentProfile.Mode > 0)
            {
                m_movesCount = levelModel.movesCount;
            }
            else { m_movesCount = 0; }
            ChangeMovesText(m_movesCount);

            //DESCRIPTION: first task;
            if (levelModel.taskOneCount > 0)
            {
                m_taskOneType = levelModel.taskOneType;
                m_taskOneCounter = levelModel.taskOneCount;
                var taskSprite = m_taskOneType;
                // Sends task slot 1 its count and the sprite for the task element type to the UI.
                Singleton<ApplicationContainer>.Instance.EventHolder.OnSetTaskMatchThree(1, m_taskOneCounter, GetSprite(taskSprite));
            }

            //DESCRIPTION: second task;
            if (levelModel.taskTwoCount > 0)
            {
                m_taskTwoType = levelModel.taskTwoType;
                m_taskTwoCounter = levelModel.taskTwoCount;
                var taskSprite = m_taskTwoType;
                // Same as the first task, but for slot 2.
                Singleton<ApplicationContainer>.Instance.EventHolder.OnSetTaskMatchThree(2, m_taskTwoCounter, GetSprite(taskSprite));
            }

            // есть ли в уровне задача по работе с чиппами
            if (m_taskOneType.ToString().Contains("Chip") || m_taskTwoType.ToString().Contains("Chip"))
                m_isСollectingMatch = true;
            // Bomb explosion markup is read from the level data controller.
            m_bombsExplosionsModel = ApplicationContainer.Instance.DataBaseHolder.LevelDataController.BombsMarkup;

            //Починили прогрессбар для Радуги
            m_rainbowScore = 0;
            // Resets the rainbow score and pushes the empty progress line to the UI.
            RainbowProgressLineChange(m_rainbowScore);

            // The hammer highlight sprite is created under the items parent so it moves and scales
            // with the items.
            m_hammerHlObject = ObjectCreator<SpriteRenderer>.Create(
                ApplicationContainer.Instance.GlobalConst.HammerHighLightPath, m_itemsParent.transform);
            // Placed at local z = 300 inside the items parent.
            m_hammerHlObject.transform.localPosition = new Vector3(0, 0, 300);

            // Event hookup runs before the background is set up.
            InitEvent();
            InitializeBackground();

            if (ApplicationContainer.Instance.UIController.Loadingscreen != null)
            {
                // Only when a loading screen exists is ShowLevelBegin passed to it, to run as a
                // callback; without one it is not called from here.
                ApplicationContainer.Instance.UIController.Loadingscreen.OnLoadingStart(ShowLevelBegin);
            }
            // Both score fields are reset before CalculateScore publishes the starting value.
            m_score = 0;
            m_scoreLevelComplete = 0;
            CalculateScore(m_score);

            // Needs m_factory, which is created above.
            SetFactoryConnectOnStart();

            // A fresh enumerator is needed because a finished iterator cannot be run again.
            m_AnalysisCoroutine = AnalyzAll();
            StartCoroutine(m_AnalysisCoroutine);

            ShowMatchThreeTutorial(null, true);
        }

        /// <summary>
        /// Stops and clears the running level before rebuilding the board with the same
        /// m_levelModel; the parent transforms keep the scale and position set in Initialize.
        /// </summary>
        public override void OnRestart()
        {

            base.OnRestart();
            Singleton<ApplicationContainer>.Instance.EventHolder.OnRestartButtonChangeInteractable(true);
            // Stops every coroutine on this component, including AnalyzAll, so none of them acts
            // on the grid while it is being replaced.
            StopAllCoroutines();
            StopCheckForPotentialMatches();
            ResetVariables();
            EraseDeactivate();

            Singleton<ApplicationContainer>.Instance.EventHolder.OnShowLoadingScreen(null);
            Singleton<ApplicationContainer>.Instance.EventHolder.OnDestroyItem();
            // The old analyzer and factory call UnInitEvents before new ones are created in their
            // place.
            m_matchThreeAnalyzer.UnInitEvents();
            m_factory.UnInitEvents();
            Singleton<ApplicationContainer>.Instance.EventHolder.OnGetCurrentLevelEvent += GetCurrentLevel;
            Singleton<ApplicationContainer>.Instance.AudioController.PlayRandomMusic();

            // The rebuild follows the same order as Initialize: analyzer, builder, cells, items,
            // tiles, gnomes, factory.
            m_matchThreeAnalyzer = new MatchThreeAnalyzer(m_levelModel, m_tilesArray, MoveItem);

            m_builder = new MatchThree_Builder(m_levelModel, m_tilesArray, m_matchThreeAnalyzer);

            //DESCRIPTION: create cell objects on field;
            FieldCellsArray = new MatchThreeCell[m_levelModel.rowsCount, m_levelModel.columnsCount];
            m_builder.BuildCells(m_levelModel, m_levelCellObj, m_cellsParent, FieldCellsArray, GenerateTiledSprites);

            //DESCRIPTION: create items;
            m_builder.BuildItem(m_levelModel, GetItemPrefab, m_levelItemObj, m_itemsParent, FieldCellsArray, GetSprite);

            //DESCRIPTION: create tiles for locations and ting;
            m_builder.BuildTile(m_levelModel, GetTilePrefab, m_tilesModesParent, FieldCellsArray, GetSprite, GenerateTiledSprites);

            GetGnomesToList();

            m_factory = new MatchThreeFactory(m_levelModel, m_fieldCellsArray, GetSprite, MoveItem);

            if (ApplicationContainer.Instance.DataBaseHolder.Profiles.CurrentProfile.Mode > 0)
            {
                m_movesCount = m_levelModel.movesCount;
            }
            else { m_movesCount = 0; }
            // Move and task counters are loaded exactly as in Initialize.
            ChangeMovesText(m_movesCount);

            //DESCRIPTION: first task;
            if (m_levelModel.taskOneCount > 0)
            {
                m_taskOneType = m_levelModel.taskOneType;
                m_taskOneCounter = m_levelModel.taskOneCount;
                var taskSprite = m_taskOneType;
                Singleton<ApplicationContainer>.Instance.EventHolder.OnSetTaskMatchThree(1, m_taskOneCounter, GetSprite(m_taskOneType));
            }

            //DESCRIPTION: second task;
            if (m_levelModel.taskTwoCount > 0)
            {
                m_taskTwoType = m_levelModel.taskTwoType;
                m_taskTwoCounter = m_levelModel.taskTwoCount;
                var taskSprite = m_taskTwoType;
                Singleton<ApplicationContainer>.Instance.EventHolder.OnSetTaskMatchThree(2, m_taskTwoCounter, GetSprite(m_taskTwoType));
            }

            // есть ли в уровне задача по работе с чиппами
            if (m_taskOneType.ToString().Contains("Chip") || m_taskTwoType.ToString().Contains("Chip"))
                m_isСollectingMatch = true;
            m_bombsExplosionsModel = ApplicationContainer.Instance.DataBaseHolder.LevelDataController.BombsMarkup;

            //Починили прогрессбар для Радуги
            m_rainbowScore = 0;
            RainbowProgressLineChange(m_rainbowScore);

            // Unlike Initialize, which waits for the ShowLevelBegin callback, restart starts the
            // potential-match check right away.
            StartCheckForPotentialMatches();

            InitializeBackground();
            // Hands the new grid to the new analyzer.
            m_matchThreeAnalyzer.GetCellsArray(m_fieldCellsArray);
            m_score = 0;
            CalculateScore(m_score);
            if (ApplicationContainer.Instance.UIController.Loadingscreen != null)
            {
                ApplicationContainer.Instance.UIController.Loadingscreen.OnLoadingStart(ShowLevelBegin);
            }

            Singleton<ApplicationContainer>.Instance.EventHolder.OnChangeEraseClickable(true);
            // Runs after the new factory is created.
            SetFactoryConnectOnStart();



            // A new enumerator is made here so the rebuilt board is analyzed from the start.
            m_AnalysisCoroutine = AnalyzAll();
            StartCoroutine(m_AnalysisCoroutine);
        }

        #endregion

        #region Debug

        /// <summary>
        /// Logs the cell type and item name of every cell, row by row; it reads ItemOnCell.name for
        /// every cell.
        /// </summary>
        private void arDebug()
        {
            for (int r = 0; r < m_levelModel.rowsCount; r++)
            {
                for (int c = 0; c < m_levelModel.columnsCount; c++)
                {

                    Debug.Log("r= " + r + " c= " + c + " CellType= " + m_fieldCellsArray[r, c].CellModel.CellType + " ItemName= " +
                              m_fieldCellsArray[r, c].CellModel.ItemOnCell.name);
                }
            }
        }
        /// <summary>
        /// Logs one column from the highest row index down to 0, under the tempStr label.
        /// </summary>
        private void serviceDebug(int column, string tempStr)
        {
            Debug.Log("Service_Check= " + tempStr);
            for (int r = m_levelModel.rowsCount - 1; r >= 0; r--)
            {
                // Full item, tile and ice details are read only for cells that are neither
                // Cell_Emty nor Cell_Factory; those two types log only their cell type.
                if (m_fieldCellsArray[r, column].CellModel.CellType != TypeOfCell.Cell_Emty &&
                    m_fieldCellsArray[r, column].CellModel.CellType != TypeOfCell.Cell_Factory)
                {
                    Debug.Log("r= " + r + "c= " + column + " CellType= " + m_fieldCellsArray[r, column].CellModel.CellType +
                              " _Item_name " + m_fieldCellsArray[r, column].CellModel.ItemOnCell.name +
                              " ___ItemType= " + m_fieldCellsArray[r, column].CellModel.ItemOnCell.CurrentMatchThreeType +
                              " __itemType= " + m_fieldCellsArray[r, column].CellModel.ItemOnCell.ItemHoldType +
                              " count= " + m_fieldCellsArray[r, column].CellModel.TilesOnCell.Count +
                              " ice= " + m_fieldCellsArray[r, column].CellModel.IceOnCell);
                }
                else
                {
                    Debug.Log("r= " + r + "c= " + column + " CellType= " + m_fieldCellsArray[r, column].CellModel.CellType);
                }
            }
        }
        #endregion

        #region Main

        /// <summary>
        /// Builds the task names for the level-begin screen; the first task type is always added,
        /// even when it is M3_None.
        /// </summary>
        private void ShowLevelBegin()
        {
            var taskList = new List<string>();
            taskList.Add(m_taskOneType.ToString());
            if (m_taskTwoType != MatchThreeElementType.M3_None) taskList.Add(m_taskTwoType.ToString());
            // The callback runs when the level-begin UI finishes; it shows the tutorial and starts
            // looking for potential matches.
            Singleton<ApplicationContainer>.Instance.EventHolder.OnShowLevelBegin(m_levelModel.Type, taskList, () =>
            {
                ShowMatchThreeTutorial(null, true);
                StartCheckForPotentialMatches();
            });
            
        }
        
        #endregion
    }
}
