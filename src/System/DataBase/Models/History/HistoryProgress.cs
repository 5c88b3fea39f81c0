/*
 * Loads history models once in the constructor through DataBaseHolder.FileManager, so
 * DataBaseHolder.Initialize must run first. GetAvatarId then picks an id by chapter, begin flag
 * and index.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.System.Application;

namespace Assets.Scripts.System.DataBase.Models.History
{
	public class HistoryProgress
	{
		private List<HistoryModel> m_historyModels;
		public HistoryProgress()
		{
			m_historyModels = Singleton<ApplicationContainer>.Instance.DataBaseHolder.FileManager.ReadXMLHistoryModels(Singleton<ApplicationContainer>.Instance.GlobalConst.NAME_XML_HISTORY);
		}

		public int GetAvatarId(int chapter, bool isBegin, int stringIndex)
		{
			// A chapter argument of 0 matches a model with Chapter 1.
			chapter++;
			var modelHistory =  m_historyModels.Find(item => item.Chapter == chapter && item.IsBegin == isBegin);
			if (modelHistory != null && stringIndex < modelHistory.AvatarIdList.Count)
			{
				return modelHistory.AvatarIdList[stringIndex];
			}
			// Returns 1 when no model matches or stringIndex is past the list end.
			return 1;
		}
	}
}
