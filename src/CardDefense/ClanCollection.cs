/*
 * Keeps the player's clan records, one per clan table row, each with an open flag and a doll
 * position string. Records either arrive from the server through NetworkLoad or are built from the
 * clan table by Create and followed by a CreateAll request; in both cases a non-null server list
 * replaces the local records through ResetAll. Every lookup matches by clan name, and the
 * doll-position methods derive that name from a PanelCountries.Countries member, so a clan is only
 * found when its table name equals the enum member's name. Switch and position setters change
 * local records only; server changes go through TestNetworkSave, UpdatePos and OpenAllClan.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

namespace CardDefense
{
    public class ClanCollection : ABaseDataCollection<ClanProto>, ISaveRecord, ILoadRecord
    {
        public ClanCollection() : base()
        {

        }

        /**
         * IRecordLine interface
         * 
         * Required #Init first.
         */
        public NetworkFrame Load()
        {
            // Delegates to NetworkLoad, so with no current player this returns null and the caller
            // gets no frame to wait on.
            return NetworkLoad();
        }

        /// <summary>
        /// Returns null, so SaveAll tracks no frame for clans.
        /// </summary>
        public NetworkFrame Save()
        {
            return null;
        }

        public NetworkFrame NetworkLoad()
        {
            PlayerData playerData = CurrentPlayerData;

            if (playerData != null)
            {
                var service = GetService<ClanService>();
                // The returned frame lets the caller track completion; a null list from the server
                // leaves the current records untouched.
                return service.GetAll(playerData.Id,
                    (List<ClanProto> list) =>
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
                var service = GetService<ClanService>();
                // Sends the whole local list; the result code r is ignored, and nothing is sent
                // when there is no current player.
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
                var service = GetService<ClanService>();
                // Only the player id is passed here, not dataList; when the server returns a list
                // it replaces whatever Create built locally.
                service.CreateAll(playerData.Id,
                    (List<ClanProto> list) =>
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
            // Appends to whatever dataList already holds, one record per clan table row, without
            // clearing it first.
            foreach (var data in BaseEntities.Table<ClanTable>())
            {
                var pt = data.Value;

                ClanProto proto = new ClanProto();
                proto.clanId = pt.id;
                proto.name = pt.clanName;

                // Clans whose table name contains "School" start unlocked, all others locked.
                if (proto.name.Contains("School"))
                {
                    proto.isOpen = true;
                }
                else
                {
                    proto.isOpen = false;
                }

                dataList.Add(proto);
            }

            // Uploads the built list; the server reply replaces local records.
            TestNetworkCreate();
        }

        public bool GetClanSwitch(string clanName)
        {
            // Exact, case-sensitive name match; with repeated names only the first record counts,
            // and an unknown name reads as locked.
            ClanProto agent = dataList.Find(data => data.name == clanName);
            if (agent != null)
            {
                return agent.isOpen;
            }

            return false;
        }

        /// <summary>
        /// Resolves the id through the clan table and unlocks by name, so an id not in the table
        /// changes nothing.
        /// </summary>
        public void SetClanSwitch(int id)
        {
            ClanTable.Item clanTable = DataTable<ClanTable, ClanTable.Item>.Instance.GetData(id);
            if (clanTable != null)
            {
                SetClanSwitch(clanTable.clanName);
            }
        }

        public void SetClanSwitch(string clanName)
        {
            ClanProto agent = dataList.Find(data => data.name == clanName);
            if (agent != null)
            {
                agent.isOpen = true;
            }
        }

        public string GetDollPos(PanelCountries.Countries country)
        {
            // The enum member's name is the lookup key, so a member whose name differs from every
            // clan name finds no record.
            ClanProto agent = dataList.Find(data => data.name == country.ToString());
            if (agent != null)
            {
                // Pos DB 컬럼 들어가기 전까지 임시처리
                if (agent.dollPos == null)
                {
                    // Fallback chain: the clan row's location is used as a village id, and that
                    // village's city code is cached in agent.dollPos, so later calls return it
                    // without touching the tables; the cached value stays local until UpdatePos
                    // sends it.
                    ClanTable.Item clanTable = DataTable<ClanTable, ClanTable.Item>.Instance.GetData(agent.clanId);
                    if (clanTable != null)
                    {
                        VillageTable.Item villageTable = DataTable<VillageTable, VillageTable.Item>.Instance.GetData(clanTable.location);
                        if (villageTable != null)
                        {
                            agent.dollPos = villageTable.cityCode;
                        }
                    }
                }

                return agent.dollPos;
            }

            // Null both when the country has no clan record and when no fallback could be found.
            return null;
        }

        public void SetDollPos(PanelCountries.Countries country, string countryPos)
        {
            ClanProto agent = dataList.Find(data => data.name == country.ToString());
            if (agent != null)
            {
                // Only the local record changes; UpdatePos must run for the new position to reach
                // the server.
                agent.dollPos = countryPos;

                Debug.Log(string.Format("SetDollPos - country:{0} , countryPos:{1}", country, countryPos));
            }
        }

        /// <summary>
        /// Unlike GetDollPos, table lookups are not null-checked here, so a missing clan or village
        /// row throws.
        /// </summary>
        public void ResetDollPos(PanelCountries.Countries country)
        {
            ClanProto agent = dataList.Find(data => data.name == country.ToString());
            if (agent != null)
            {
                ClanTable.Item clanTable = DataTable<ClanTable, ClanTable.Item>.Instance.GetData(agent.clanId);

                // Same clan-to-village chain as the GetDollPos fallback, but it always overwrites
                // any stored position with the village's city code.
                VillageTable.Item villageTable = DataTable<VillageTable, VillageTable.Item>.Instance.GetData(clanTable.location);

                agent.dollPos = villageTable.cityCode;
            }
        }

        public void UpdatePos(PanelCountries.Countries country, Action callback = null)
        {
            ClanProto agent = dataList.Find(data => data.name == country.ToString());
            if (agent != null)
            {
                // With a matching clan but no current player, the callback is never invoked.
                PlayerData playerData = CurrentPlayerData;

                if (playerData != null)
                {
                    var service = GetService<ClanService>();
                    // Sends the whole matching record, position included; the result code r is
                    // ignored and the callback runs once the reply arrives.
                    service.UpdatePos(agent,
                        (int r) =>
                        {
                            if (callback != null)
                            {
                                callback();
                            }
                        });
                }
            }
            else
            {
                // An unknown country still invokes the callback at once, so a caller waiting on it
                // can continue.
                Debug.Log(string.Format("Clan : data country is null : {0}", country));

                if (callback != null)
                {
                    callback();
                }
            }
        }

        public void OpenAllClan(Action callback = null)
        {
            PlayerData playerData = CurrentPlayerData;

            if (playerData != null)
            {
                var service = GetService<ClanService>();
                // Unlocking happens on the server; local records change only if a list comes back,
                // and without a current player the callback is never invoked.
                service.OpenAll(playerData.Id,
                    (List<ClanProto> list) =>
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
