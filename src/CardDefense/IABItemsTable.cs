/*
 * Loads billing entries and, for each row, copies its three item name, id and quantity columns
 * into parallel arrays at indexes 0 to 2. GetItem finds an entry by its billing id string by
 * scanning the rows.
 */
using System;
using System.Collections.Generic;

namespace CardDefense
{
	[Serializable()]
	public class IABItemsTable : DataTable<IABItemsTable, IABItemsTable.Item>
	{
		public IABItemsTable()
		{
			mDict.Clear();
			Load("db_billing_charge");

			foreach (KeyValuePair<int, Item> pair in mDict)
			{
				Item item = pair.Value;
				// Index 0 is item1, 1 is item2 and 2 is item3, so the same index in all three
				// arrays describes one granted item.
				item.itemNames = new string[] { item.item1Name, item.item2Name, item.item3Name };
				item.itemIds = new int[] { item.item1Id, item.item2Id, item.item3Id };
				item.itemQuantities = new int[] { item.item1Quantity, item.item2Quantity, item.item3Quantity };
			}
		}

		public Item GetItem(string billingId)
		{
			foreach (KeyValuePair<int, Item> pair in mDict)
			{
				Item curItem = pair.Value;
				// Returns the first row whose billingId equals the argument exactly, or null after
				// a full scan.
				if (curItem.billingId.Equals(billingId))
					return curItem;
			}

			return null;
		}

		[Serializable()]
		public class Item : DataItem
		{
			public int billingType;
			public int subType;
			public string billingId;
			public float money;
			public float usdMoney;
			public string item1Name;
			public int item1Id;
			public int item1Quantity;
			public string item2Name;
			public int item2Id;
			public int item2Quantity;
			public string item3Name;
			public int item3Id;
			public int item3Quantity;
			public string icon;
			public string memo;
			public string[] itemNames;
			public int[] itemIds;
			public int[] itemQuantities;
		}
	}
}
