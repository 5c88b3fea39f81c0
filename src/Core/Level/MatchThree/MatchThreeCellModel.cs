/*
 * A plain data model for one grid cell holds its type, the item on it, the stacked tiles, bomb and
 * rainbow objects, special ice, ore and anchor tiles, and a factory-connection flag. Each property
 * reads and writes its private field without checks.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;
using Assets.Scripts.System.Application;
using Assets.Scripts.System.DataBase.Models.Level;
using Random = UnityEngine.Random;

namespace Assets.Scripts.Core.Level.MatchThree
{

    public class MatchThreeCellModel
    {
        /// <summary>
        /// New cells start as Cell_None. A column scan records such cells in its hold list.
        /// </summary>
        private TypeOfCell m_cellType = TypeOfCell.Cell_None;

        /// <summary>
        /// May be null. A null item ends a match run in the analyzer.
        /// </summary>
        private MatchThreeItem m_itemOnCell;

        /// <summary>
        /// The analyzer iterates this list when checking neighbors and tile priorities.
        /// </summary>
        private List<MatchThreeTile> m_tilesOnCell;

        private GameObject m_bombOnCell;

        private GameObject m_rainbowOnCell;
        
        private MatchThreeTile m_anchorGetter;

        /// <summary>
        /// When true, the analyzer will not move an item diagonally into this cell.
        /// </summary>
        private bool m_isFactoryConnect;

        private MatchThreeTile m_iceOnCell;

        private MatchThreeTile m_oreOnCell;

        public MatchThreeCellModel()
        {
            // Created here so TilesOnCell is an empty list, not null, unless a caller assigns
            // null.
            m_tilesOnCell = new List<MatchThreeTile>();
       }

        public MatchThreeItem ItemOnCell
        {
            get { return m_itemOnCell; }
            set { m_itemOnCell = value; }
        }

        public TypeOfCell CellType
        {
            get { return m_cellType; }
            set { m_cellType = value; }
        }

        public List<MatchThreeTile> TilesOnCell
        {
            get { return m_tilesOnCell;}
            set { m_tilesOnCell = value;}
        }
        
        public GameObject BombOnCell
        {
            get { return m_bombOnCell; }
            set { m_bombOnCell = value; }
        }

        public GameObject RainbowOnCell
        {
            get { return m_rainbowOnCell; }
            set { m_rainbowOnCell = value; }
        }

        public MatchThreeTile AnchorGetter
        {
            get { return m_anchorGetter; }
            set { m_anchorGetter = value; }
        }

        public bool IsFactoryConnect
        {
            get { return m_isFactoryConnect; }
            set { m_isFactoryConnect = value; }
        }

        public MatchThreeTile IceOnCell
        {
            get { return m_iceOnCell; }
            set { m_iceOnCell = value; }
        }

        public MatchThreeTile OreOnCell
        {
            get { return m_oreOnCell; }
            set { m_oreOnCell = value; }
        }
    }
}
