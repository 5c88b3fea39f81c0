/*
 * Mutable description of one star-building item as properties over private fields. Strings start
 * empty and the star list starts empty rather than null. The StarsForLevelUp getter returns the
 * live list, so callers that change it change the model.
 */
using System.Collections.Generic;

namespace Assets.Scripts.System.DataBase.Models.StarBuilding
{
	public class StarBuildingModel
	{
		private string m_itemName = string.Empty;
		private int m_activationChapter;
		private List<int> m_starsForLevelup = new List<int>();
		private int m_puzzlesForLevelup;
		private string m_blockerName = string.Empty;
		private string m_deactivateName = string.Empty;

		public StarBuildingModel()
		{
		}

		public string ItemName
		{
			get { return m_itemName; }
			set { m_itemName = value; }
		}

		public int ActivationChapter
		{
			get { return m_activationChapter; }
			set { m_activationChapter = value; }
		}
		
		public List<int> StarsForLevelUp
		{
			get { return m_starsForLevelup; }
			set { m_starsForLevelup = value; }
		}

		public int PuzzlesForLevelUp
		{
			get { return m_puzzlesForLevelup; }
			set { m_puzzlesForLevelup = value; }
		}

		public string BlockerName
		{
			get { return m_blockerName; }
			set { m_blockerName = value; }
		}

		public string DeactivateName
		{
			get { return m_deactivateName; }
			set { m_deactivateName = value; }
		}
	}
}
