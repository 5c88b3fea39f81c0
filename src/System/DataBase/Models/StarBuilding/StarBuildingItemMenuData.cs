/*
 * Plain holder of auto-properties for one star-building menu entry; strings start null and
 * integers start at 0, since nothing sets defaults.
 */
namespace Assets.Scripts.System.DataBase.Models.StarBuilding
{
	public class StarBuildingItemMenuData
	{
		public StarBuildingItemMenuData()
		{
		}
	
		public string ItemName { get; set; }

		public string PictureName { get; set; }
		
		public int ItemIndex { get; set; }

		public int CurrentUpgradeLevel { get; set; }

		public int MaximalUpgradeLevel { get; set; }

		public int UpgradePrice { get; set; }
	}
}
