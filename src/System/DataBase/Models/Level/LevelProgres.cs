/*
 * Keeps one progress mode's chapter, completed-level count, stars, per-level scores and chapter
 * fragment values. Each value is mirrored into GameState under keys prefixed with the mode name
 * and "_". The constructor loads them back, so a fresh instance reflects the saved state. SetScore
 * is the main path: a first completion extends the completed count, also counting a following
 * bonus level, and a replay keeps the better result. The chapter, star and fragment setters write
 * through to GameState immediately.
 */
using System.Collections.Generic;
using Assets.Scripts.System.Application;
using UnityEngine;

namespace Assets.Scripts.System.DataBase.Models.Level
{
  public class LevelProgres
  {
    private int m_currentChapter;
    private int m_levelCountComplite;
    private int m_starCount;

    /// <summary>
    /// Index i holds the score of level number i. The list stays the same length as
    /// m_levelCountComplite, because each increment of the count appends one score.
    /// </summary>
    private List<float> m_levelScore = new List<float>();
    /// <summary>
    /// Filled in the constructor for chapters 0 up to the current chapter minus 1.
    /// GetMirrorFragment reads GameState directly instead of this list.
    /// </summary>
    private List<int> m_mirrorFragmentActivate = new List<int>();

    private string m_separator = "_";
    private string m_key = string.Empty;

    /// <summary>
    /// Base price in stars. PriceFragmentMirror lowers it by 2 from chapter 2 on.
    /// </summary>
    private int m_priceMirrorFragment = 6;

    public LevelProgres(ProgresType type)
    {
      m_key = type.ToString();
      m_levelScore = new List<float>();
      // Keys are built as mode name, separator and constant, for example "HiddenObject_" followed
      // by CURRENT_CHAPTER. Missing keys load as 0.
      m_currentChapter = ApplicationContainer.Instance.DataBaseHolder.GameState.GetStateIntValue(m_key + m_separator + ApplicationContainer.Instance.GlobalConst.CURRENT_CHAPTER, 0);
      m_levelCountComplite = ApplicationContainer.Instance.DataBaseHolder.GameState.GetStateIntValue(m_key + m_separator + ApplicationContainer.Instance.GlobalConst.LEVEL_COUNT_COMPLITE, 0);
      m_starCount = ApplicationContainer.Instance.DataBaseHolder.GameState.GetStateIntValue(m_key + m_separator + ApplicationContainer.Instance.GlobalConst.PLAYER_STARS_COUNT, 0);

      // Reads one score per completed level, from keys ending in "_" and the level index.
      for (int i = 0; i < m_levelCountComplite; i++)
      {
        m_levelScore.Add(ApplicationContainer.Instance.DataBaseHolder.GameState.GetStateFloatValue(m_key + m_separator + ApplicationContainer.Instance.GlobalConst.LEVEL_SCORE + m_separator + i, 0));
      }
      for (int i = 0; i < m_currentChapter; i++)
      {
        m_mirrorFragmentActivate.Add(ApplicationContainer.Instance.DataBaseHolder.GameState.GetStateIntValue(m_key + m_separator + ApplicationContainer.Instance.GlobalConst.CHAPTER_FRAGMENT_ACTIVATE + m_separator + i, 0));
      }
    }

    public int CurrentCgapter
    {
      get { return m_currentChapter; }
    }

    public int PriceFragmentMirror
    {
      // 6 stars while the current chapter is 0 or 1, and 4 stars from chapter 2 on.
      get { return m_currentChapter < 2 ? m_priceMirrorFragment : m_priceMirrorFragment - 2; }
    }

    public List<float> LevelScores
    {
      get { return m_levelScore; }
    }

    public int StarCount
    {
      get { return m_starCount; }
    }
    public void SetStars(int startcount)
    {
      m_starCount = startcount;
      ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(m_key + m_separator + ApplicationContainer.Instance.GlobalConst.PLAYER_STARS_COUNT, m_starCount);
    }

    /// <summary>
    /// The first branch handles a level not yet completed (level at or beyond the count), and the
    /// else branch handles a replay.
    /// </summary>
    public void SetScore(int level, float score)
    {
      if (level >= m_levelCountComplite)
      {
        // The score is appended, so it lands at the index equal to the old count.
        m_levelScore.Add(score);
        m_levelCountComplite++;
        // This lookup returns null when no definition exists for the next number, so it is
        // checked before .Type is read.
        LevelModel nextLevel = ApplicationContainer.Instance.DataBaseHolder.LevelDataController.GetLevelModel(m_levelCountComplite, ProgresType.HiddenObject);
        // The next level number equals the new count; when that level is "bonuse" it is counted as
        // completed too, with a score of 0. For example, with a count of 4, SetScore(4, 900)
        // stores 900 at index 4. If level 5 is "bonuse", the count becomes 6 and index 5 gets 0.
        if (nextLevel != null && nextLevel.Type == "bonuse")
        {
          m_levelCountComplite++;
          ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(m_key + m_separator + ApplicationContainer.Instance.GlobalConst.LEVEL_COUNT_COMPLITE, m_levelCountComplite);
          ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(m_key + m_separator + ApplicationContainer.Instance.GlobalConst.LEVEL_SCORE + m_separator + level, score);
          ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(m_key + m_separator + ApplicationContainer.Instance.GlobalConst.LEVEL_SCORE + m_separator + (level + 1), 0);
          m_levelScore.Add(0f);
        }
        ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(m_key + m_separator + ApplicationContainer.Instance.GlobalConst.LEVEL_COUNT_COMPLITE, m_levelCountComplite);
        ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(m_key + m_separator + ApplicationContainer.Instance.GlobalConst.LEVEL_SCORE + m_separator + level, score);
      }
      else
      {
        if (ApplicationContainer.Instance.DataBaseHolder.LevelDataController.GetLevelModel(level, ProgresType.HiddenObject).Type == "bonuse")
        {
          // For bonus levels, the fractional part of a score carries the sub-level index in
          // tenths, so 1200.2 means sub-level 2. A stored fraction of 0 is treated like a match.
          float newIndex = (score - Mathf.FloorToInt(score));
          float storedIndex = (m_levelScore[level] - Mathf.FloorToInt(m_levelScore[level]));
          // When the sub-level is the same, or there is no stored fraction, the higher raw score
          // is kept.
          if (newIndex == storedIndex || storedIndex == 0)
          {
            if (m_levelScore[level] < score)
            {
              m_levelScore[level] = score;
              ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(m_key + m_separator + ApplicationContainer.Instance.GlobalConst.LEVEL_SCORE + m_separator + level, score);
            }
          }
          else
          {
            // Different sub-levels have different targets, so the scores are compared by star
            // rating instead. Each sub-level's TotalScore comes from the current mode's
            // sub-levels.
            List<LevelModel> subLevels = ApplicationContainer.Instance.DataBaseHolder.LevelDataController.GetLevelModel(level, ProgresType.HiddenObject).GetSubLevels(ApplicationContainer.Instance.DataBaseHolder.LevelDataController.CurrentProgresType);
            int storedSubLevelNeededScore = subLevels.Find(el => { return el.IndexBonuseLevel == Mathf.RoundToInt(storedIndex * 10); }).TotalScore;
            int newSubLevelNeededScore = subLevels.Find(el => { return el.IndexBonuseLevel == Mathf.RoundToInt(newIndex * 10); }).TotalScore;

            // Stars are 3 when the score exceeds TotalScore times NEEDE_SCORE_FOR_THREE_STAR, 2
            // when it exceeds TotalScore times NEEDE_SCORE_FOR_TWO_STAR, and 1 otherwise.
            int storedSubLevelStars = (storedSubLevelNeededScore * ApplicationContainer.Instance.GlobalConst.NEEDE_SCORE_FOR_THREE_STAR) < m_levelScore[level] ? 3 : (storedSubLevelNeededScore * ApplicationContainer.Instance.GlobalConst.NEEDE_SCORE_FOR_TWO_STAR) < m_levelScore[level] ? 2 : 1;
            int newSubLevelStars = (newSubLevelNeededScore * ApplicationContainer.Instance.GlobalConst.NEEDE_SCORE_FOR_THREE_STAR) < score ? 3 : (newSubLevelNeededScore * ApplicationContainer.Instance.GlobalConst.NEEDE_SCORE_FOR_TWO_STAR) < score ? 2 : 1;

            // An equal star rating keeps the stored score even when the new raw score is higher.
            if (newSubLevelStars > storedSubLevelStars)
            {
              m_levelScore[level] = score;
              ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(m_key + m_separator + ApplicationContainer.Instance.GlobalConst.LEVEL_SCORE + m_separator + level, score);
            }
          }
        }
        else if (m_levelScore[level] < score)
        {
          m_levelScore[level] = score;
          ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(m_key + m_separator + ApplicationContainer.Instance.GlobalConst.LEVEL_SCORE + m_separator + level, score);
        }
      }
    }

    /// <summary>
    /// Until the tutorial step 13 key exists, at most one fragment price is charged; after that, as
    /// many whole prices as the stars cover are charged. For example, 14 stars at price 6 leave 8
    /// during the tutorial and 2 after it. With fewer stars than the price, nothing is deducted.
    /// </summary>
    public void ByFragment()
    {
      int fragments = 0;

      if (!ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 13))
      {
        fragments = Mathf.Min(1, m_starCount / PriceFragmentMirror);
      }
      else
      {
        fragments = m_starCount / PriceFragmentMirror;
      }
      m_starCount = m_starCount - PriceFragmentMirror * fragments;
      SetStars(m_starCount);
    }

    /// <summary>
    /// Written straight to GameState. m_mirrorFragmentActivate is not updated, and
    /// GetMirrorFragment reads the saved value.
    /// </summary>
    public void SetChapterFragment(int chapter, int fragments)
    {
      ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(m_key + m_separator + ApplicationContainer.Instance.GlobalConst.CHAPTER_FRAGMENT_ACTIVATE + m_separator + chapter, fragments);
    }

    /// <summary>
    /// Only moves forward; a lower or equal chapter is ignored and not saved.
    /// </summary>
    public void SetChapter(int chapter)
    {
      if (m_currentChapter < chapter)
      {
        m_currentChapter = chapter;
        ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(m_key + m_separator + ApplicationContainer.Instance.GlobalConst.CURRENT_CHAPTER, m_currentChapter);
      }
    }

    public int GetCurrentChapter()
    {
      return m_currentChapter;
    }

    /// <summary>
    /// Returns 0 for the next unplayed level (a level equal to the count of scores), -1 for levels
    /// further ahead, and the stored score otherwise. For example, with 3 scores, GetScore(3) is 0
    /// and GetScore(5) is -1.
    /// </summary>
    public float GetScore(int level)
    {
      if (level == m_levelScore.Count)
        return 0f;
      if (level > m_levelScore.Count)
        return -1f;
      return m_levelScore[level];
    }

    public int GetMirrorFragment(int chapter)
    {
      return ApplicationContainer.Instance.DataBaseHolder.GameState.GetStateIntValue(m_key + m_separator + ApplicationContainer.Instance.GlobalConst.CHAPTER_FRAGMENT_ACTIVATE + m_separator + chapter, 0);
    }

    public int GetLevelCountComplite()
    {
      return m_levelCountComplite;
    }
  }
}
