/*
 * Builds, once in the singleton constructor, a map from village name to the clans that own a
 * village with that name, scanning the village table once per clan. GetClanListByVillageName
 * returns the cached list, or null for a name not in the map.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Renmeto;
using CardDefense;

public class GameEntities : ASingleton<GameEntities>
{
    Dictionary<string, List<ClanTable.Item>> _VillageOfClanDic = new Dictionary<string, List<ClanTable.Item>>();
    public Dictionary<string, List<ClanTable.Item>> VillageOfClanDic { get { return _VillageOfClanDic; } }

    public GameEntities() : base()
    {
        foreach (ClanTable.Item item in BaseEntities.Instance.Clan.Values)
        {
            ClanTable.Item clanData = item;
            // Keeps villages whose clanId equals this clan's id. Example: clan 3 owning villages
            // "A" and "B" is added to both lists.
            foreach (VillageTable.Item vil in BaseEntities.Instance.Village.Values.Cast<VillageTable.Item>().Where(data => data.clanId == clanData.id))
            {
                if (!VillageOfClanDic.ContainsKey(vil.name))
                {
                    VillageOfClanDic.Add(vil.name, new List<ClanTable.Item>());
                }
                // Two villages of the same clan with the same name add that clan twice to one
                // list.
                VillageOfClanDic[vil.name].Add(clanData);
            }
        }
    }

    /// <summary>
    /// Getclan of village. name as dictionary key.
    /// </summary>
    /// <param name="name"></param>
    /// <returns>return clan list; return Null for 'had not any clan'</returns>
    public List<ClanTable.Item> GetClanListByVillageName(string name)
    {
        if (VillageOfClanDic.ContainsKey(name))
        {
            // Returns the stored list itself, not a copy.
            return VillageOfClanDic[name];
        }
        return null;
    }
}
