/*
 * Basic player data: a fixed position name for each listed country, a current main id that
 * defaults to 1001, fight rank 1500, next clan 1, and an open state per VillageTable city. The
 * city states are filled only when InitChildsData runs, either directly or through the constructor
 * given true.
 */
using System.Collections.Generic;

namespace CardDefense
{
    public class PlayerModel
    {
        /// <summary>
        /// Fixed lookup from each of the eight listed countries to a position name string.
        /// </summary>
        public Dictionary<PanelCountries.Countries, string> DollPos = new Dictionary<PanelCountries.Countries, string>()
        {
            {PanelCountries.Countries.body01, "City_N1A1"},
            {PanelCountries.Countries.Red2, "City_R2A1"},
            {PanelCountries.Countries.mountain01, "City_G1A1"},
            {PanelCountries.Countries.ytower01, "City_C1A1"},
            {PanelCountries.Countries.Blue2, "City_C2A1"},
            {PanelCountries.Countries.village01, "City_B1A1"},
            {PanelCountries.Countries.White, "City_W1A1"},
            {PanelCountries.Countries.head01, "City_R1A1"}
        };

        private bool _HasInitChildsData;
        private int _CurrentMain = 1001;

        public Dictionary<int /* VillageTable.id */, bool> CitiesState = new Dictionary<int, bool>();
        public int FightRank = 1500;
        public int NextClan = 1;

        public PlayerModel() { }

        public PlayerModel(bool applyInitChildsData) : this()
        {
            if (applyInitChildsData)
            {
                InitChildsData();
            }
        }

        public int CurrentMain
        {
            get
            {
                return _CurrentMain;
            }
            // Zero or negative values are replaced with 1001, so assigning 0 or -5 stores 1001.
            set
            {
                if (value <= 0)
                {
                    value = 1001;
                }
                
                _CurrentMain = value;
            }
        }

        public bool HasInitChildsData
        {
            get
            {
                return _HasInitChildsData;
            }
        }

        public void InitChildsData()
        {
            // Initialises VillageTable first if it has not been loaded yet.
            if (!DataTable<VillageTable, VillageTable.Item>.IsAwake)
            {
                DataTable<VillageTable, VillageTable.Item>.Init();
            }

            foreach (var pair in DataTable<VillageTable, VillageTable.Item>.Instance)
            {
                var item = pair.Value;
                // Existing entries are left as they are, so calling this again only adds ids that
                // are missing, each using the table's switchFlag.
                if (!CitiesState.ContainsKey(item.id))
                {
                    CitiesState.Add(item.id, item.switchFlag);
                }
            }

            _HasInitChildsData = true;
        }
    }
}
