using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace CardDefense
{
	/// <summary>
	/// The game's tunable values, one named value per row (e.g. "mailbox_max" = "50"). The fight
	/// values are copied into the static fields when the table loads; the field name is the row
	/// name written the way DataTable writes headers ("fight_critical_damage" ->
	/// fightCriticalDamage). Lists are comma separated.
	/// </summary>
	public class VariableTable : DataTable<VariableTable, VariableTable.Item>
	{
		public class Item : DataItem
		{
			public string name;
			public string value;
		}

		// fight
		public static float fightCriticalDamage;
		public static float defDmgReduce;
		public static float mdefDmgReduce;
		public static float dotBasicDamage;
		public static float meleeRange;
		public static float beforeHitTime;
		public static float deathAcceleration;
		public static float skillTimestop;
		public static int npcSpeed;
		public static int costRevive;
		public static int circleSec;
		public static int aiEnemyNumber;
		public static float aiSkillUsetime1;
		public static float aiSkillUsetime2;
		public static int baseLife;
		public static int baseRankLife;
		public static float[] baseDamage;

		public const int SoulGemID = 30300001;

		public Dictionary<string, Item> NameValuesDic = new Dictionary<string, Item>();

		public VariableTable()
		{
			Load("db_variable");

			foreach (Item item in Values)
			{
				NameValuesDic[item.name] = item;
			}

			fightCriticalDamage = GetValue<float>("fight_critical_damage");
			defDmgReduce = GetValue<float>("def_dmg_reduce");
			mdefDmgReduce = GetValue<float>("mdef_dmg_reduce");
			dotBasicDamage = GetValue<float>("dot_basic_damage");
			meleeRange = GetValue<float>("melee_range");
			beforeHitTime = GetValue<float>("before_hit_time");
			deathAcceleration = GetValue<float>("death_acceleration");
			skillTimestop = GetValue<float>("skill_timestop");
			npcSpeed = GetValue<int>("npc_speed");
			costRevive = GetValue<int>("cost_revive");
			circleSec = GetValue<int>("circle_sec");
			aiEnemyNumber = GetValue<int>("ai_enemy_number");
			aiSkillUsetime1 = GetValue<float>("ai_skill_usetime1");
			aiSkillUsetime2 = GetValue<float>("ai_skill_usetime2");
			baseLife = GetValue<int>("base_life");
			baseRankLife = GetValue<int>("base_rank_life");
			baseDamage = GetValues<float>("base_damage");
		}

		/// <summary>
		/// The named value as T; a missing name is logged and gives default(T).
		/// </summary>
		public static T GetSystemValue<T>(string name)
		{
			return Instance.GetValue<T>(name);
		}

		T GetValue<T>(string name)
		{
			Item item;
			if (!NameValuesDic.TryGetValue(name, out item))
			{
				Debug.LogError(string.Format("{0}: Miss variable '{1}'", this, name));
				return default(T);
			}
			return (T)Convert.ChangeType(item.value, typeof(T), CultureInfo.InvariantCulture);
		}

		T[] GetValues<T>(string name)
		{
			Item item;
			if (!NameValuesDic.TryGetValue(name, out item))
			{
				Debug.LogError(string.Format("{0}: Miss variable '{1}'", this, name));
				return new T[0];
			}
			string[] parts = item.value.Split(',');
			T[] values = new T[parts.Length];
			for (int i = 0; i < parts.Length; ++i)
			{
				values[i] = (T)Convert.ChangeType(parts[i].Trim(), typeof(T), CultureInfo.InvariantCulture);
			}
			return values;
		}

		// warehouses and materials

		public static int DefaultCardWarehouse { get { return GetSystemValue<int>("default_card_warehouse"); } }
		public static int MaxCardWarehouse { get { return GetSystemValue<int>("max_card_warehouse"); } }
		public static int EachExpandCardWarehouse { get { return GetSystemValue<int>("each_expand_card_warehouse"); } }
		public static int EachExpandCardWarehouseRequireSoulGemAmount { get { return GetSystemValue<int>("each_expand_card_warehouse_soulgem"); } }
		public static int DefaultItemWarehouse { get { return GetSystemValue<int>("default_item_warehouse"); } }
		public static int MaxItemWarehouse { get { return GetSystemValue<int>("max_item_warehouse"); } }
		public static int EachExpandItemWarehouse { get { return GetSystemValue<int>("each_expand_item_warehouse"); } }
		public static int EachExpandItemWarehouseRequireSoulGemAmount { get { return GetSystemValue<int>("each_expand_item_warehouse_soulgem"); } }
		public static int StackPerMaterial { get { return GetSystemValue<int>("stack_per_material"); } }
		public static int AlchemyMaterialPerCost { get { return GetSystemValue<int>("alchemy_material_per_cost"); } }
		public static int RealMaxAPLimit { get { return GetSystemValue<int>("real_max_ap_limit"); } }
		public static int[] CommonPropsIDs { get { return Instance.GetValues<int>("common_props_ids"); } }

		public static ItemTable.Item GoldItem { get { return GameDefines.GetGoldItem(); } }
		public static ItemTable.Item TokenItem { get { return GameDefines.GetTokenItem(); } }
		public static ItemTable.Item SoulGemItem { get { return GameDefines.GetSoulGemItem(); } }

		/// <summary>
		/// Most of an item one player may hold ("item_limit_" + id); null when the item has no
		/// limit.
		/// </summary>
		public static float? GetCommonItemLimitAmount(int itemId)
		{
			Item item;
			if (Instance.NameValuesDic.TryGetValue("item_limit_" + itemId, out item))
				return float.Parse(item.value, CultureInfo.InvariantCulture);
			return null;
		}

		/// <summary>
		/// Limit break levels one limit break material gives a card of this rarity.
		/// </summary>
		public static int GetLimitBreakLevel(int rarity)
		{
			return GetSystemValue<int>("limit_break_level" + rarity);
		}

		/// <summary>
		/// Card id of the limit break material: 1 for characters, 2 for equipment.
		/// </summary>
		public static int GetLimitBreakMaterialId(int type)
		{
			return GetSystemValue<int>("limit_break_material" + type);
		}

		/// <summary>
		/// Base success rate, in percent, of strengthening equipment of this rarity.
		/// </summary>
		public static float GetSuccessRate(int rarity)
		{
			return GetSystemValue<float>("success_rate" + rarity);
		}
	}
}
