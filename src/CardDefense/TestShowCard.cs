/*
 * Loads the tables and queues cards from ItemTable into the ShowCardListWindow on start, then
 * queues three more on each A press; the table needs at least seven entries for these indices.
 */
using UnityEngine;

namespace CardDefense
{
	public class TestShowCard : MonoBehaviour
	{
		// Use this for initialization
		void Start ()
		{
			// Tables must be loaded before ItemTable.Instance is read.
			GameInit.InitTables();
			var list = ItemTable.Instance.GetValueList();
			ShowCardListWindow window = ShowCardListWindow.Get();
			window.Add(list[0], 2);
			window.Add(list[3], 4);
			window.Play();
		}
		
		// Update is called once per frame
		void Update ()
		{
			if(Input.GetKeyDown(KeyCode.A))
			{
				ShowCardListWindow window = ShowCardListWindow.Get();
				var list = ItemTable.Instance.GetValueList();			
				window.Add(list[1], 2);
				window.Add(list[5], 4);
				window.Add(list[6], 10);
				window.Play();
			}
		}
	}
}
