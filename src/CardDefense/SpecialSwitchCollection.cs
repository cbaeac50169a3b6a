/*
 * Keeps the player's named special switches, loaded from SpecialSwitchService. Load fetches them
 * all and replaces the list when the response is non-null, and TestNetworkSave sends the full list
 * while ignoring the result.
 */
using Renmeto;
using UnityEngine;
using AlbeRex;

namespace CardDefense
{
    public class SpecialSwitchCollection : ABaseDataCollection<SpecialSwitchProto>, ISaveRecord, ILoadRecord
    {

        public SpecialSwitchCollection()
        {
        }

        public NetworkFrame Load()
        {
            return NetworkLoad();
        }
        public NetworkFrame Save()
        {
            return null;
        }
        public NetworkFrame NetworkLoad()
        {
            var player = this.CurrentPlayerData;
            if (player == null)
            {
                return null;
            }
            var service = this.GetService<SpecialSwitchService>();
            return service.GetAll(player.Id, list =>
            {
                if (list != null)
                {
                    ResetAll(list);
                }
            });

        }

        public void TestNetworkSave()
        {
            var player = this.CurrentPlayerData;
            if (player == null)
            {
                return;
            }

            var service = this.GetService<SpecialSwitchService>();
            service.SaveAll(player.Id, this.dataList, resultCode => { });
        }

        /// <summary>
        /// Scans the list in order and returns the first entry whose name equals the argument
        /// exactly. When no entry matches, it logs an error and returns null.
        /// </summary>
        public SpecialSwitchProto GetSpSwitch(string name)
        {
            foreach (var list in dataList)
            {
                if (list.name == name)
                {
                    return list;
                }
            }
            Debug.LogError(string.Format("Special Switch Proto : {0} is not found !", name));
            return null;
        }
    }
}
