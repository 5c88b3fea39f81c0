/*
 * Holds the level definitions read from XML and sends every progress query to a per-mode
 * LevelProgres, chosen by the current progress type. The constructor loads the levels, creates
 * HiddenObject progress and subscribes to the mode-change and reload events. Initialize must then
 * be called to load the match-three and bomb markup and to link each match-three level to its grid
 * by level number. Every progress method forwards to m_levelProgres[m_currentType], so the current
 * type must have an entry.
 */
using UnityEngine;
using System.Collections.Generic;
using Assets.Scripts.System.Application;
using System;

namespace Assets.Scripts.System.DataBase.Models.Level
{
  public class LevelDataController
  {
    /// <summary>
    /// Starts at the enum's default value until SetProgressType runs. It selects the dictionary
    /// entry that every progress call uses.
    /// </summary>
    private ProgresType m_currentType;
    /// <summary>
    /// Only HiddenObject is ever added in this class, in the constructor and in ChangeProgras. The
    /// indexer throws KeyNotFoundException for any current type without an entry.
    /// </summary>
    private Dictionary<ProgresType, LevelProgres> m_levelProgres = new Dictionary<ProgresType, LevelProgres>();
    private List<LevelModel> m_levels = new List<LevelModel>();
    private List<MatchThreeMarckUpModel> m_matchesMarkup = new List<MatchThreeMarckUpModel>();
    /// <summary>
    /// Initialize replaces this with the loaded model. Until then it is an empty model with
    /// zero-sized grids.
    /// </summary>
    private MatchThreeBombExplosionMarkUpModel m_bombsMarkup = new MatchThreeBombExplosionMarkUpModel();

    public LevelDataController()
    {
      m_levels = ApplicationContainer.Instance.DataBaseHolder.FileManager.ReadXMLLevelModel(ApplicationContainer.Instance.GlobalConst.NAME_XML_DOC);
      m_levelProgres.Add(ProgresType.HiddenObject, new LevelProgres(ProgresType.HiddenObject));

      // SetProgressType switches the mode, and ChangeProgras rebuilds progress from saved state.
      ApplicationContainer.Instance.EventHolder.OnChangeProgressTypeEvent += SetProgressType;
      ApplicationContainer.Instance.EventHolder.OnReloadProgresEvent += ChangeProgras;
    }

    public ProgresType CurrentProgresType
    {
      get { return m_currentType; }
    }

    public MatchThreeBombExplosionMarkUpModel BombsMarkup
    {
      get { return m_bombsMarkup; }
    }

    public void SetScore(int level, float score)
    {
      m_levelProgres[m_currentType].SetScore(level, score);
    }

    public void SetChapterFragment(int chapter, int fragments)
    {
      m_levelProgres[m_currentType].SetChapterFragment(chapter, fragments);
    }

    public int GetMirrorFragments(int chapter)
    {
      return m_levelProgres[m_currentType].GetMirrorFragment(chapter);
    }

    private void SetProgressType(ProgresType currentProgressType)
    {
      Debug.Log("befor = " + m_currentType);
      m_currentType = currentProgressType;
      Debug.Log("after = " + m_currentType);
      // The mode is saved under PROGRESS_TYPE as its enum name.
      ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(ApplicationContainer.Instance.GlobalConst.PROGRESS_TYPE, m_currentType.ToString());
    }

    public int GetCurrentChapter()
    {
      return m_levelProgres[m_currentType].GetCurrentChapter();
    }

    public int GetStarCount()
    {
      return m_levelProgres[m_currentType].StarCount;
    }

    public void SetStarCount(int starcount)
    {
      m_levelProgres[m_currentType].SetStars(starcount);
    }

    public void BuyFragment()
    {
      m_levelProgres[m_currentType].ByFragment();
    }

    public float GetScore(int level)
    {
      return m_levelProgres[m_currentType].GetScore(level);
    }

    public int GetLevelCountComplete()
    {
      return m_levelProgres[m_currentType].GetLevelCountComplite();
    }

    public void SetChapter(int chapter)
    {
      m_levelProgres[m_currentType].SetChapter(chapter);
    }

    public int GetPriceMirrorFragment()
    {
      return m_levelProgres[m_currentType].PriceFragmentMirror;
    }

    /// <summary>
    /// Defaults to HiddenObject, and passing None means the current mode. A level matches when its
    /// number equals levelNumber and its TypeGP names the mode, is "All", or is empty. Find returns
    /// the first match or null. For example, a level 7 with TypeGP "All" is returned for every
    /// mode.
    /// </summary>
    public LevelModel GetLevelModel(int levelNumber, ProgresType modeType = ProgresType.HiddenObject)
    {
      if (modeType == ProgresType.None)
      {
        modeType = m_currentType;
      }

      return m_levels.Find(item => { return item.LevelNumber == levelNumber && (item.TypeGP == modeType.ToString() || item.TypeGP == ProgresType.All.ToString() || item.TypeGP == string.Empty); });
    }

    /// <summary>
    /// Attaches match-three markup by level number to levels whose Type is "matchthree" and to the
    /// match-three sub-levels of "bonuse" levels. Sub-levels are looked up by their parent's
    /// LevelNumber. Find yields null when no markup has that number, and that null overwrites the
    /// default model.
    /// </summary>
    private void ConcotinationsOfLists()
    {
      foreach (var item in m_levels)
      {
        if (item.Type == "matchthree")
        {
          item.ModelForMatchTree = m_matchesMarkup.Find(el => { return el.LevelNumber == item.LevelNumber; });
        }
        else if (item.Type == "bonuse")
        {
          foreach (var model in item.SubLevels)
          {
            if (model.Type == "matchthree")
            {
              model.ModelForMatchTree = m_matchesMarkup.Find(el => { return el.LevelNumber == item.LevelNumber; });
            }
          }
        }
      }
    }

    /// <summary>
    /// Runs after the constructor, because ConcotinationsOfLists needs both m_levels and the
    /// freshly loaded markup list.
    /// </summary>
    public void Initialize()
    {
      m_matchesMarkup = ApplicationContainer.Instance.DataBaseHolder.FileManager.XMLMatchThree(ApplicationContainer.Instance.GlobalConst.NAME_XML_MATCH_MARKUP);
      m_bombsMarkup = ApplicationContainer.Instance.DataBaseHolder.FileManager.XMLMatchThreeBombsExplosions(ApplicationContainer.Instance.GlobalConst.NAME_XML_MATCH_BOMBS_EXPLOSIONS);
      ConcotinationsOfLists();
    }

    void ChangeProgras()
    {
      // Dropping and re-creating the entry makes LevelProgres read chapter, counts, stars and
      // scores from GameState again.
      m_levelProgres.Clear();
      string str = ApplicationContainer.Instance.DataBaseHolder.GameState.GetStateStringValue(ApplicationContainer.Instance.GlobalConst.PROGRESS_TYPE);
      m_levelProgres.Add(ProgresType.HiddenObject, new LevelProgres(ProgresType.HiddenObject));
    }

    /// <summary>
    /// Raises the current chapter to chapter + 1 only when three things hold: the level-complete
    /// key for chapter exists, the puzzle-complete key for chapter + 1 exists, and chapter is below
    /// LAST_CHAPTER. For example, chapter 2 with both keys and a current chapter of 1 calls
    /// SetChapter(3); with a current chapter of 3 nothing changes.
    /// </summary>
    public void SetCurrentChapterNumber(int chapter)
    {
      if (ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.CURRENT_LEVEL_COMPLETE_CHAPTER + chapter)
      )
      {
        if (ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.CURRENT_PUZZLE_COMPLETE_CHAPTER + (chapter + 1))
        && chapter < ApplicationContainer.Instance.GlobalConst.LAST_CHAPTER)
        {
          chapter++;
          if (chapter > GetCurrentChapter())
          {
            SetChapter(chapter);
          }
        }
      }
    }
  }
}
