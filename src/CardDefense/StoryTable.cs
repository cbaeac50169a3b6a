/*
 * Loads dialog rows from db_dialog and from db_dialog0 through db_dialog5, and groups them by id.
 * Add starts a new list whenever a row's id differs from the previous row's, and GetDataForStory
 * returns the list for an id.
 */
using System.Collections.Generic;
using UnityEngine;
namespace CardDefense
{    
    public class StoryTable : DataTable<StoryTable, StoryTable.Item>
	{
		public class Item : DataItem
		{
			public int numberId;//1216 story表的第几个大括号
			public int characterId;
			public string name;
			public string pic;
			public string position;
			public string expression;
			public int play;
			public string text;
		}
		
		private const int dialog_Number = 5;

		protected Dictionary<int, List<StoryTable.Item>> mmDict = new Dictionary<int, List<StoryTable.Item>>();

		int id;
		List<Item> numberID;

		public StoryTable() // default constructor
		{
			mDict.Clear();
			mmDict.Clear();
			Load("db_dialog");
			// i runs from 0 through 5 inclusive, so six numbered resources follow the unnumbered
			// one.
			for(int i = 0;i <= dialog_Number;i++)
            {
				var number = "db_dialog" + i;
				Load(number);
			}
			Debug.Log("StoryTable : LoadFromResource Completed");
		}

		protected override void Add(StoryTable.Item pItem)
        {
			// This override does not call base Add, so the rows are held in mmDict. A group
			// continues only while rows with the same id arrive one after another.
			if(id != pItem.id)
            {
				numberID = new List<StoryTable.Item>();
				id = pItem.id;
				mmDict[pItem.id] = numberID;
			}

			numberID.Add(pItem);
		}

		public List<StoryTable.Item> GetDataForStory(int iId)
        {
			// An unknown id throws KeyNotFoundException.
			return mmDict[iId];
		}
	}
}
