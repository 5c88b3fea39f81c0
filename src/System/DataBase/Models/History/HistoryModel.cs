/*
 * Holds one history entry: a chapter number, whether it is the beginning variant (true unless
 * set), and an ordered avatar id list that starts empty.
 */
using System.Collections.Generic;

namespace Assets.Scripts.System.DataBase.Models.History
{
	public class HistoryModel
	{
		private int m_chapter;
		private bool m_isBegin = true;
		private List<int> m_avatarIdList = new List<int>();

		public HistoryModel() { }

		public int Chapter { get { return m_chapter; } set { m_chapter = value; } }

		public List<int> AvatarIdList { get { return m_avatarIdList; } set { m_avatarIdList = value; } }

		public bool IsBegin { get { return m_isBegin; } set { m_isBegin = value; } }

	}
}
