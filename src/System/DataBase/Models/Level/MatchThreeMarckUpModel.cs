/*
 * Describes one match-three board layout: integer grids for cells and items, string grids for
 * tiles and gnomes, a gnome list, the colors used and a background index. LevelNumber ties it to a
 * level, and LevelDataController attaches an instance to each level whose number equals its
 * LevelNumber.
 */
using System.Collections.Generic;
using Assets.Scripts.System.Application;

namespace Assets.Scripts.System.DataBase.Models.Level
{
  public class MatchThreeMarckUpModel
  {
    private int m_bgIndex = -1;
    /// <summary>
    /// The constructor replaces these GlobalConst-sized arrays, but the initializers still run
    /// first, so ApplicationContainer.Instance must exist.
    /// </summary>
    private int[,] m_cellsMarkup = new int[ApplicationContainer.Instance.GlobalConst.MATCHTHREE_ROWS_COUNT, ApplicationContainer.Instance.GlobalConst.MATCHTHREE_COLUMNS_COUNT];
    private int[,] m_itemsMarkup = new int[ApplicationContainer.Instance.GlobalConst.MATCHTHREE_ROWS_COUNT, ApplicationContainer.Instance.GlobalConst.MATCHTHREE_COLUMNS_COUNT];
    private string[,] m_tilesOnCellMarkup = new string[ApplicationContainer.Instance.GlobalConst.MATCHTHREE_ROWS_COUNT, ApplicationContainer.Instance.GlobalConst.MATCHTHREE_COLUMNS_COUNT];
    private string[,] m_gnomesMarkup = new string[ApplicationContainer.Instance.GlobalConst.MATCHTHREE_ROWS_COUNT, ApplicationContainer.Instance.GlobalConst.MATCHTHREE_COLUMNS_COUNT];
    private List<List<string>> m_gnomesList = new List<List<string>>();
    private List<int> m_levelColors = new List<int>();
    /// <summary>
    /// -1 until set, so an unassigned model matches no level numbered 0 or above.
    /// </summary>
    private int m_levelNumber = -1;

    /// <summary>
    /// With no arguments all four grids are 0 by 0 and hold no cells. Sizes come from the arguments
    /// or from arrays assigned through the setters.
    /// </summary>
    public MatchThreeMarckUpModel(int rowsCount = 0, int colsCount = 0)
    {
      m_cellsMarkup = new int[rowsCount, colsCount];
      m_itemsMarkup = new int[rowsCount, colsCount];
      m_tilesOnCellMarkup = new string[rowsCount, colsCount];
      m_gnomesMarkup = new string[rowsCount, colsCount];
      m_gnomesList = new List<List<string>>();
    }

    public int[,] CellsMarkup
    {
      get { return m_cellsMarkup; }
      set { m_cellsMarkup = value; }
    }

    public int LevelNumber
    {
      get { return m_levelNumber; }
      set { m_levelNumber = value; }
    }

    public int[,] ItemsMarkup
    {
      get { return m_itemsMarkup; }
      set { m_itemsMarkup = value; }
    }

    public string[,] TilesOnCellMarkup
    {
      get { return m_tilesOnCellMarkup; }
      set { m_tilesOnCellMarkup = value; }
    }

    public string[,] GnomesMarkup
    {
      get { return m_gnomesMarkup; }
      set { m_gnomesMarkup = value; }
    }

    public List<List<string>> GnomesList
    {
      get { return m_gnomesList; }
      set { m_gnomesList = value; }
    }

    public List<int> LevelColors
    {
      get { return m_levelColors; }
      set { m_levelColors = value; }
    }

    public int BgIndex
    {
      get { return m_bgIndex; }
      set { m_bgIndex = value; }
    }
  }
}
