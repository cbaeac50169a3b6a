/*
 * Tracks which cities are open for the current player, one CityProto per city, and syncs the list
 * with CityService. Create builds local records from VillageTable and then asks the server to
 * create the player's cities, replacing the local list with what comes back. Open flags are read
 * and set locally by id or by city code. OpenAllCity and NetworkLoad overwrite the list with
 * server data.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

namespace CardDefense
{
    public class CityCollection : ABaseDataCollection<CityProto>, ISaveRecord, ILoadRecord
    {
        public CityCollection() : base()
        {

        }

        /**
         * IRecordLine interface
         * 
         * Required #Init first.
         */
        public NetworkFrame Load()
        {
            return NetworkLoad();
        }

        public NetworkFrame Save()
        {
            // Returns no frame, so the factory's save pass tracks nothing here. Local changes
            // reach the server only through TestNetworkSave.
            return null;
        }

        /// <summary>
        /// Returns the service frame for the factory to poll, or null with no request when no
        /// player is set.
        /// </summary>
        public NetworkFrame NetworkLoad()
        {
            PlayerData playerData = CurrentPlayerData;

            if (playerData != null)
            {
                var service = GetService<CityService>();
                return service.GetAll(playerData.Id,
                    (List<CityProto> list) =>
                    {
                        if (list != null)
                        {
                            ResetAll(list);
                        }
                    });
            }

            return null;
        }

        public void TestNetworkSave()
        {
            PlayerData playerData = CurrentPlayerData;

            if (playerData != null)
            {
                var service = GetService<CityService>();
                service.SaveAll(playerData.Id, dataList,
                    (int r) =>
                    {
                        return;
                    });
            }
        }

        public void TestNetworkCreate()
        {
            PlayerData playerData = CurrentPlayerData;

            if (playerData != null)
            {
                var service = GetService<CityService>();
                // CreateAll is sent only the player id, not the locally built list. A non-null
                // result replaces the local records; on null, the list built by Create is kept.
                service.CreateAll(playerData.Id,
                    (List<CityProto> list) =>
                    {
                        if (list != null)
                        {
                            ResetAll(list);
                        }
                    });
            }
        }

        public void Create()
        {
            foreach (var data in BaseEntities.Table<VillageTable>())
            {
                var pt = data.Value;

                // Rows whose cityCode is "0" get no city record.
                if (!pt.cityCode.Equals("0"))
                {
                    CityProto proto = new CityProto();
                    proto.cityId = pt.id;
                    // The city code doubles as the name that the string overloads below search by.
                    proto.name = pt.cityCode;

                    // Only these ids start open; every other city keeps isOpen at its default.
                    switch(proto.cityId)
                    {
                        case 1001:
                        case 1101:
                        case 1201:
                        case 2101:

                        case 3101:
                        case 3201:
                        case 4101:
                        case 5101:
                            proto.isOpen = true;
                            break;
                    }

                    dataList.Add(proto);
                }

            }

            TestNetworkCreate();
        }

        public bool GetCitySwitch(int id)
        {
            // Find returns the first match, and an unknown id reads as closed (false).
            CityProto agent = dataList.Find(data => data.cityId == id);
            if (agent != null)
            {
                return agent.isOpen;
            }

            return false;
        }

        public bool GetCitySwitch(string cityName)
        {
            CityProto agent = dataList.Find(data => data.name == cityName);
            if (agent != null)
            {
                return agent.isOpen;
            }

            return false;
        }

        /// <summary>
        /// Only ever opens a city, never closes one. An unknown id or name is ignored, and the
        /// change stays local until saved.
        /// </summary>
        public void SetCitySwitch(int id)
        {
            CityProto agent = dataList.Find(data => data.cityId == id);
            if (agent != null)
            {
                agent.isOpen = true;
            }
        }

        public void SetCitySwitch(string cityName)
        {
            CityProto agent = dataList.Find(data => data.name == cityName);
            if (agent != null)
            {
                agent.isOpen = true;
            }
        }

        /// <summary>
        /// The server opens every city, and its list replaces the local one. The callback runs even
        /// when that list is null, but not when no player is set.
        /// </summary>
        public void OpenAllCity(Action callback = null)
        {
            PlayerData playerData = CurrentPlayerData;

            if (playerData != null)
            {
                var service = GetService<CityService>();
                service.OpenAll(playerData.Id,
                    (List<CityProto> list) =>
                    {
                        if (list != null)
                        {
                            ResetAll(list);
                        }

                        if (callback != null)
                        {
                            callback();
                        }
                    });
            }
        }
    }
}
