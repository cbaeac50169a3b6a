/*
 * Tracks a display type and a current doc value for each road id. The constructor seeds both
 * dictionaries with 0 for every RoadTable row. Setters accept only ids that RoadTable knows and
 * log an error otherwise, and getters log an error and return -1 for ids without an entry.
 */
using UnityEngine;
using System.Collections.Generic;

namespace CardDefense
{
    [System.Serializable]
    public class RoadModel
    {
		private Dictionary<int, int> ShowType = new Dictionary<int, int>();
		private Dictionary<int, int> CurrentDoc = new Dictionary<int, int>();
		
		public RoadModel()
		{
			var qi = BaseEntities.Table<RoadTable>().GetEnumerator();
			while (qi.MoveNext())
			{
				var item = qi.Current.Value;
				// The initial display type is 0, not a value read from the table row.
				ShowType.Add(item.id, 0);
				CurrentDoc.Add(item.id, 0);
			}
		}
		
		
        public void SetRoadCurrentDoc(int key, int value)
        {
			if (RoadTable.Instance.GetData (key) != null)
			{
				if(CurrentDoc.ContainsKey(key))
				{
					CurrentDoc [key] = value;
				}
				else
				{
					CurrentDoc.Add(key, value);
				}
			}
			else
			{
				Debug.LogError("RoadTable can not found the key : " + key);
			}
        }
		
		public void SetRoadShowType(int key, int value)
		{
			if (RoadTable.Instance.GetData (key) != null)
			{
				if (ShowType.ContainsKey (key))
				{
					ShowType [key] = value;
				}
				else
				{
					ShowType.Add(key, value);
				}
			}
			else
			{
				Debug.LogError("RoadTable can not found the key : " + key);
			}
		}
		
		public int GetRoadShowType(int key)
		{
			if (ShowType.ContainsKey(key))
			{
				return ShowType [key];
			}
			
			Debug.LogError ("PlayerModel.RoadValue (ShowType) can not found the key : " + key);
			// -1 is the result for a missing id, so it should not be read as a stored display
			// type.
			return -1;
		}
		
		public int GetRoadCurrentDoc(int key)
		{
			if(CurrentDoc.ContainsKey (key))
			{
				return CurrentDoc [key];
			}
			
			Debug.LogError ("PlayerModel.RoadValue (Current) can not found the key : " + key);
			return -1;
		}
    }
}
