/*
 * Loads the star-building models once, at construction, from the XML file named by
 * NAME_XML_STARBUILDING, grouped into lists under string keys. Each item's progress is an integer
 * kept in the game state under the key location + "_" + item. For example, "Forest" and "Tower"
 * give "Forest_Tower", and reading and saving build the same key.
 */
using System.Collections.Generic;
using Assets.Scripts.System.Application;
using UnityEngine;

namespace Assets.Scripts.System.DataBase.Models.StarBuilding
{
	public class StarBuildingProgress
	{
		private Dictionary<string, List<StarBuildingModel>> m_starBuildingModels;

		public StarBuildingProgress()
		{
			m_starBuildingModels = ApplicationContainer.Instance.DataBaseHolder.FileManager.ReadXMLStarBuildingModels(ApplicationContainer.Instance.GlobalConst.NAME_XML_STARBUILDING);		
		}
		
		public Dictionary<string, List<StarBuildingModel>> StarBuildingModels {
			get { return m_starBuildingModels; }
		}

		public int GetItemProgress(string locationName, string itemName)
		{
			return ApplicationContainer.Instance.DataBaseHolder.GameState.GetStateIntValue(locationName + "_" + itemName, 0);
		}

		public void SaveItemProgress(string locationName, string itemName, int value)
		{
			ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(locationName + "_" + itemName, value);
		}
	}
}
