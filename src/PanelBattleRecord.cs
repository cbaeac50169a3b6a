/*
 * Shows the player's PVP battle history as a scrolling list. OnRequest runs PreLoad, which asks
 * the PvpCollection for battle records, stores them in battleRecordList and requests each distinct
 * leader icon from the cache. RealInit then runs _Init, which clears the grid, adds two plain
 * rows, builds one row per record through CreateRivalItem and springs the scroll view to its top
 * offset. _Init reads battleRecordList, so the record callback must have run before RealInit.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Renmeto.UnityEngine;
using Renmeto.UnityEngine.Extensions;
using CardDefense;

[Prefab("Game/Pvp/BattleRecord")]
public class PanelBattleRecord : BaseGamePanel<PanelBattleRecord>
{

	/// <summary>
	/// Grid that holds every row; it is set in _Init and used by CreateRivalItem, so _Init must run
	/// before any row is built.
	/// </summary>
	private UIGrid BoardList;
	/// <summary>
	/// Records from the last GetBattleRecord callback; rows are built in this list's order.
	/// </summary>
	private List<BattleRecordProto> battleRecordList;

    /// <summary>
    /// 請求資料並準備UI所需資源。
    /// </summary>
    protected override IEnumerator OnRequest()
    {
			PreLoad();
        yield break;
    }

    /// <summary>
    /// 透過已準備好的資源實例化UI元件。
    /// </summary>
    protected override void RealInit()
    {
        _Init();
    }

    private void PreLoad()
    {
		PvpCollection collection = GetCollection<PvpCollection>();
		collection.GetBattleRecord (
			(list) => {
				battleRecordList = list;
				// fileList keeps icon requests unique, so three records whose leaders share one
				// smallFile make a single request, and a smallFile of "0" makes none.
				if(battleRecordList.Count >0){
					List<string> fileList = new List<string>();
					foreach(BattleRecordProto battleRecord in battleRecordList){
						CardTable.Item leaderData = DataTable<CardTable, CardTable.Item>.Instance.GetData(battleRecord.leaderId);
						if (!fileList.Contains(leaderData.smallFile) && !leaderData.smallFile.Equals("0"))
		                {
		                    FileLoader.CheckAndRequest("Textures/Icons/" + leaderData.smallFile, LoadType.FromCache);
		                    fileList.Add(leaderData.smallFile);
		                }
					}
				}
			}
		);
    }

    private void _Init()
    {
			BoardList = transform.Find("Scroll View/BoardList").GetComponent<UIGrid>();
			// Children are first detached from the grid, then eight grid children are removed by
			// index and destroyed, and the pooled child list is released.
			BetterList<Transform> childs = BoardList.GetChildList();
			foreach (Transform child in childs.buffer) {
	            BoardList.RemoveChild(child);
	        }
			for (int i = 0; i < 8; i++)
	        {
	            Transform child = BoardList.RemoveChild(i);
	            Destroy(child.gameObject);
	        }
			childs.Release();

			// Two rows from the List1 prefab go in ahead of the records and keep the prefab's own
			// contents.
			GameObject boardItem=null;
			boardItem = Resources.Load<GameObject>( "Game/Pvp/List1" );	
			GameObject item = (GameObject)GameObject.Instantiate(boardItem);
			item.transform.parent = BoardList.transform;
	        item.transform.localPosition = new Vector3(0, 1, 0);
	        item.transform.localScale = new Vector3(1, 1, 1);
			BoardList.AddChild(item.transform);
	        item.transform.localPosition = new Vector3(0, 0, 0);
			
			GameObject boardItem2=null;
			boardItem2 = Resources.Load<GameObject>( "Game/Pvp/List1" );	
			GameObject item2 = (GameObject)GameObject.Instantiate(boardItem2);
			item2.transform.parent = BoardList.transform;
	        item2.transform.localPosition = new Vector3(0, 1, 0);
	        item2.transform.localScale = new Vector3(1, 1, 1);
			BoardList.AddChild(item2.transform);
	        item2.transform.localPosition = new Vector3(0, 0, 0);
			
			foreach(BattleRecordProto battleRecordData in battleRecordList){
				CreateRivalItem(battleRecordData);
			}
			
			
			// Reposition lays out every row added above in one pass.
			BoardList.Reposition();
			
			UIScrollView scrollview = transform.Find("Scroll View").GetComponent<UIScrollView>();
			Vector3 pos = scrollview.transform.localPosition;
			pos.x = Mathf.Round(pos.x);
			// The scroll panel is sprung to y = -8 at strength 13, with x rounded to a whole unit,
			// and is then kept within its bounds.
			pos.y = -8;
			SpringPanel.Begin(scrollview.panel.gameObject, pos, 13f);
			scrollview.RestrictWithinBounds(false, false, true);
    }

	private void CreateRivalItem (BattleRecordProto battleRecordData)
	{
		GameObject boardItem=null;
		boardItem = Resources.Load<GameObject>( "Game/Pvp/List1" );	
		GameObject item = (GameObject)GameObject.Instantiate(boardItem);
		item.transform.parent = BoardList.transform;
        item.transform.localPosition = new Vector3(0, 1, 0);
        item.transform.localScale = new Vector3(1, 1, 1);
		BoardList.AddChild(item.transform);
        item.transform.localPosition = new Vector3(0, 0, 0);
		
		
		
		// The icon path is the same one PreLoad requested for this leader.
		CardTable.Item leaderData = DataTable<CardTable, CardTable.Item>.Instance.GetData(battleRecordData.leaderId);
		UITexture characterTexture = item.transform.Find("CharacterPic").GetComponent<UITexture>();
		characterTexture.mainTexture = FileLoader.Load<Texture2D>( "Textures/Icons/" + leaderData.smallFile );
		
		UILabel rank = item.transform.Find("RankTxt").GetComponent<UILabel>();
		rank.text = battleRecordData.rank.ToString();
		
		UILabel characterName = item.transform.Find("CharacterName").GetComponent<UILabel>();
		characterName.text = battleRecordData.Name;
		
		Transform win = item.transform.Find("Win");
		Transform lose = item.transform.Find("Lose");
		// Exactly one of the Win and Lose markers stays active for each row.
		if(battleRecordData.IsWin){
			win.gameObject.SetActive(true);
			lose.gameObject.SetActive(false);
		}else{
			win.gameObject.SetActive(false);
			lose.gameObject.SetActive(true);
		}
		
		
		UILabel OrderChangeNum = item.transform.Find("OrderChangeNum").GetComponent<UILabel>();
		OrderChangeNum.text = battleRecordData.rankUp.ToString();
		
		
		
		UILabel TimeTxt = item.transform.Find("TimeTxt").GetComponent<UILabel>();

		// battleTimeTick is treated as milliseconds since 1970-01-01 UTC: multiplying by 10000
		// gives ticks, and 621355968000000000 is that date in DateTime ticks.
		long beginTime=621355968000000000+System.Convert.ToInt64(battleRecordData.battleTimeTick)*10000;
		long currentTicks=System.DateTime.UtcNow.Ticks-beginTime;
		System.TimeSpan ts=new System.TimeSpan(currentTicks);
		
		// Elapsed time picks the label: 42 s gives "42秒鐘之前", 3 h 5 min gives TotalMinutes 185 and
		// "185分鐘之前", and 2 days 4 h gives "2天之前", counting only whole days.
		if(ts.Days == 0){
			if((int)ts.TotalMinutes == 0){
				TimeTxt.text = ts.Seconds+"秒鐘之前";
			}else{
				TimeTxt.text = (int)ts.TotalMinutes+"分鐘之前";
			}
		}else{
			TimeTxt.text = ts.Days+"天之前";
		}
	}
	
	
	/// <summary>
	/// Appends one row per given record to the existing grid without clearing or repositioning it,
	/// then springs the scroll view the same way _Init does.
	/// </summary>
	public void CreateRivalItem(List<BattleRecordProto> battleRecordList){
		
		foreach(BattleRecordProto battleRecordData in battleRecordList){
			CreateRivalItem(battleRecordData);
		}
		
		UIScrollView scrollview = transform.Find("Scroll View").GetComponent<UIScrollView>();
		Vector3 pos = scrollview.transform.localPosition;
		pos.x = Mathf.Round(pos.x);
		pos.y = -8;
		SpringPanel.Begin(scrollview.panel.gameObject, pos, 13f);
		scrollview.RestrictWithinBounds(false, false, true);
	}

	/// <summary>
	/// Destroys the whole panel GameObject, rows included.
	/// </summary>
	public void ClosePanel(){
		gameObject.Destroy();
	}
}
