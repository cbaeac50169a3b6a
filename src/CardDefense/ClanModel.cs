/*
 * Tracks an on/off switch for each clan name in ClanTable. Clans whose name contains "School"
 * start on, and all others start off. Switches can only be turned on, either by clan id, by clan
 * name, or for every clan at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Renmeto.UnityEngine;

namespace CardDefense{
	[Serializable]
	public class ClanModel
	{
		private Dictionary<string,bool> clanSwitch = new Dictionary<string,bool>() ;//派系開關

		public ClanModel(){

			foreach (var item in BaseEntities.Table<ClanTable>())
			{
				ClanTable.Item table = item.Value;
				if (table.clanName.Contains("School"))
				{
					// A repeated clanName in the table would make Dictionary.Add throw here.
					clanSwitch.Add(table.clanName,true);
				}
				else
				{
					clanSwitch.Add(table.clanName,false);
				}
			}
			
		}

		public bool GetClanSwitch(string clanName)
		{
			if (clanSwitch.ContainsKey(clanName))
			{
				return clanSwitch[clanName];
			}
			
			return false;
		}

		public void SetClanSwitch(int id)
		{
			ClanTable.Item table = ClanTable.Instance.GetData(id);
			if(table != null)
				SetClanSwitch(table.clanName);
		}

		public void SetClanSwitch(string clanName)
		{
			// Unknown names are ignored, and there is no path that turns a switch back off.
			if(clanSwitch.ContainsKey(clanName))
				clanSwitch[clanName] = true;
		}

		public void OpenAllClan()
		{
			// Keys are copied first because writing through the indexer while looping over
			// clanSwitch would invalidate the enumerator.
			Dictionary<string,bool> tmp = new Dictionary<string,bool>();
			foreach (var item in clanSwitch) {
				tmp.Add(item.Key,true);
			}

			foreach (var item in tmp) {
				SetClanSwitch(item.Key);
			}
		}

	}
}
