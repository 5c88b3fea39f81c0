/*
 * Match-three markup that also carries bomb explosion data as a list of integer lists. It is built
 * through base(), so its inherited grids start at zero size.
 */
using System.Collections.Generic;


namespace Assets.Scripts.System.DataBase.Models.Level
{
  public class MatchThreeBombExplosionMarkUpModel : MatchThreeMarckUpModel
  {
    private List<List<int>> m_exploisonsMarkup = new List<List<int>>();

    public MatchThreeBombExplosionMarkUpModel() : base() { }

    public List<List<int>> ExplosionsMarkup
    {
      get { return m_exploisonsMarkup; }
      set { m_exploisonsMarkup = value; }
    }
  }
}
