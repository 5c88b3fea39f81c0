/*
 * Plain data holder for one level definition, filled through its setters and read by gameplay
 * code. Type selects the gameplay kind, and the controller and progress code check it for
 * "matchthree" and "bonuse". TypeGP limits which progress mode sees the level, and a bonus level
 * carries its own sub-level models in SubLevels. The match-three fields and ModelForMatchTree
 * describe the board, and LevelDataController attaches ModelForMatchTree after loading markup.
 * Field initializers read GlobalConst, so ApplicationContainer.Instance must exist before a
 * LevelModel is constructed.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.System.Application;
using UnityEngine;

namespace Assets.Scripts.System.DataBase.Models.Level
{
  public class LevelModel
  {
    /// <summary>
    /// Compared against literal strings such as "matchthree" and "bonuse" in LevelDataController
    /// and LevelProgres. Empty by default.
    /// </summary>
    private string m_type = string.Empty;
    /// <summary>
    /// Holds a ProgresType name, "All", or empty. GetLevelModel treats empty as matching every
    /// mode, but GetSubLevels leaves empty sub-levels out.
    /// </summary>
    private string m_typeGP = string.Empty;

    /// <summary>
    /// The default instance has zero-sized grids because the MatchThreeMarckUpModel constructor
    /// defaults to 0 rows and 0 columns. ConcotinationsOfLists may replace it with loaded markup or
    /// with null.
    /// </summary>
    private MatchThreeMarckUpModel m_modelForMatchTree = new MatchThreeMarckUpModel();
    #region BonuseVariables
    private int m_levelNumber;
    private int m_totalScore;
    private int m_time;
    /// <summary>
    /// Board size defaults to the global match-three constants, read when the object is
    /// constructed.
    /// </summary>
    private int m_rowsCount = ApplicationContainer.Instance.GlobalConst.MATCHTHREE_ROWS_COUNT;
    private int m_columnsCount = ApplicationContainer.Instance.GlobalConst.MATCHTHREE_COLUMNS_COUNT;
    private int m_pairCount;
    private int m_fakeCount;
    private int m_groups;
    private bool m_isDouble;
    private bool m_isBlackWhite;
    private bool m_isMoving;
    private bool m_isStaying;
    private bool m_isColor;
    private bool m_isRotate;
    private int m_countOfBombs;
    private int m_countOfLeaves;
    private float m_speed;
    private float m_botSpeed;
    /// <summary>
    /// Both coefficients default to 1 rather than 0.
    /// </summary>
    private float m_botSpeedCoef = 1f;
    private float m_botWaitCoef = 1f;
    private float m_botWaitTime;
    private int m_botFighter;
    private int m_siluet;
    private int m_cardSpot;
    /// <summary>
    /// Defaults to 8 unless set.
    /// </summary>
    private int m_itemsOnCard = 8;
    private int m_falseCard;
    private List<int> m_layers = new List<int>();
    /// <summary>
    /// Null until assigned, because no array is created here.
    /// </summary>
    private string[][] m_itemsPepline;
    /// <summary>
    /// LevelProgres stores this index as the tenths of a bonus score and finds the sub-level by it.
    /// For example, a score of 1500.3 points to index 3.
    /// </summary>
    private int m_indexBonuseLevel;
    /// <summary>
    /// Used for "bonuse" levels. The property has only a getter, so callers add to this same list.
    /// </summary>
    private List<LevelModel> m_subLevels = new List<LevelModel>();
    private MatchThreeElementType m_taskOneType;
    private MatchThreeElementType m_taskTwoType;
    private int m_taskOneCount;
    private int m_taskTwoCount;
    private int m_movesCount;
    private List<KeyValuePair<PlayersBot, int>> m_botsScore = new List<KeyValuePair<PlayersBot, int>>();
    private int m_anchorsOnField;
    private List<KeyValuePair<BoxType, int>> m_boxes = new List<KeyValuePair<BoxType, int>>();
    /// <summary>
    /// -1 until set, the same default as in MatchThreeMarckUpModel.
    /// </summary>
    private int m_bgIndex = -1;

    #endregion

    public LevelModel()
    {

    }

    /// <summary>
    /// Builds a new list of the sub-levels whose TypeGP is the given mode's name or "All". Unlike
    /// GetLevelModel, it leaves out sub-levels with an empty TypeGP. The result is empty when there
    /// are no sub-levels.
    /// </summary>
    public List<LevelModel> GetSubLevels(ProgresType type)
    {
      List<LevelModel> resultItems = new List<LevelModel>();
      foreach (var item in m_subLevels)
      {
        if (item.TypeGP != type.ToString() && item.TypeGP != ProgresType.All.ToString()) { continue; }
        resultItems.Add(item);
      }

      return resultItems;
    }

    public int LevelNumber
    {
      get { return m_levelNumber; }
      set { m_levelNumber = value; }
    }

    /// <summary>
    /// For bonus sub-levels, LevelProgres multiplies this by the star constants to rate a score.
    /// </summary>
    public int TotalScore
    {
      get { return m_totalScore; }
      set { m_totalScore = value; }
    }

    public string Type
    {
      get { return m_type; }
      set { m_type = value; }
    }

    public string TypeGP
    {
      get { return m_typeGP; }
      set { m_typeGP = value; }
    }

    public int Time
    {
      get { return m_time; }
      set { m_time = value; }
    }
    public List<LevelModel> SubLevels
    {
      get { return m_subLevels; }
    }

    public int IndexBonuseLevel
    {
      get { return m_indexBonuseLevel; }
      set { m_indexBonuseLevel = value; }
    }

    public int PairCount
    {
      get { return m_pairCount; }
      set { m_pairCount = value; }
    }

    public int FakeCount
    {
      get { return m_fakeCount; }
      set { m_fakeCount = value; }
    }

    public int Groups
    {
      get { return m_groups; }
      set { m_groups = value; }
    }

    public MatchThreeMarckUpModel ModelForMatchTree
    {
      get { return m_modelForMatchTree; }
      set { m_modelForMatchTree = value; }
    }

    public bool IsDouble
    {
      get { return m_isDouble; }
      set { m_isDouble = value; }
    }

    public bool IsBlackWhite
    {
      get { return m_isBlackWhite; }
      set { m_isBlackWhite = value; }
    }

    public bool IsMoving
    {
      get { return m_isMoving; }
      set { m_isMoving = value; }
    }

    public bool IsStaying
    {
      get { return m_isStaying; }
      set { m_isStaying = value; }
    }

    public int CountOfLeaves
    {
      get { return m_countOfLeaves; }
      set { m_countOfLeaves = value; }
    }

    public int CountOfBombs
    {
      get { return m_countOfBombs; }
      set { m_countOfBombs = value; }
    }

    public float Speed
    {
      get { return m_speed; }
      set { m_speed = value; }
    }

    public float BotSpeed
    {
      get { return m_botSpeed; }
      set { m_botSpeed = value; }
    }

    public float BotWaitTime
    {
      get { return m_botWaitTime; }
      set { m_botWaitTime = value; }
    }

    public float BotSpeedCoef
    {
      get { return m_botSpeedCoef; }
      set { m_botSpeedCoef = value; }
    }

    public float BotWaitCoef
    {
      get { return m_botWaitCoef; }
      set { m_botWaitCoef = value; }
    }

    public int BotFighter
    {
      get { return m_botFighter; }
      set { m_botFighter = value; }
    }

    public int Siluet
    {
      get { return m_siluet; }
      set { m_siluet = value; }
    }

    public int CardSpot
    {
      get { return m_cardSpot; }
      set { m_cardSpot = value; }
    }

    public int ItemsOnCard
    {
      get { return m_itemsOnCard; }
      set { m_itemsOnCard = value; }
    }

    public int FalseCard
    {
      get { return m_falseCard; }
      set { m_falseCard = value; }
    }

    public bool IsColor
    {
      get { return m_isColor; }
      set { m_isColor = value; }
    }

    public bool IsRotate
    {
      get { return m_isRotate; }
      set { m_isRotate = value; }
    }

    public List<int> Layers
    {
      get { return m_layers; }
      set { m_layers = value; }
    }

    public string[][] ItemsPepline
    {
      get { return m_itemsPepline; }
      set { m_itemsPepline = value; }
    }

    public MatchThreeElementType taskOneType
    {
      get { return m_taskOneType; }
      set { m_taskOneType = value; }
    }

    public MatchThreeElementType taskTwoType
    {
      get { return m_taskTwoType; }
      set { m_taskTwoType = value; }
    }

    public int taskOneCount
    {
      get { return m_taskOneCount; }
      set { m_taskOneCount = value; }
    }

    public int taskTwoCount
    {
      get { return m_taskTwoCount; }
      set { m_taskTwoCount = value; }
    }

    public int movesCount
    {
      get { return m_movesCount; }
      set { m_movesCount = value; }
    }

    public int rowsCount
    {
      get { return m_rowsCount; }
      set { m_rowsCount = value; }
    }

    public int columnsCount
    {
      get { return m_columnsCount; }
      set { m_columnsCount = value; }
    }

    public List<KeyValuePair<PlayersBot, int>> BotScore
    {
      get { return m_botsScore; }
      set { m_botsScore = value; }
    }

    public int AnchorsOnField
    {
      get { return m_anchorsOnField; }
      set { m_anchorsOnField = value; }
    }

    public List<KeyValuePair<BoxType, int>> Boxes
    {
      get { return m_boxes; }
      set { m_boxes = value; }
    }

    public int BgIndex
    {
      get { return m_bgIndex; }
      set { m_bgIndex = value; }
    }
  }
}
