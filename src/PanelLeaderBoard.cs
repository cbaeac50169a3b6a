/*
 * Shows the player's own leaderboard entry. OnRequest runs PreLoad, which requests the formation
 * leader's small icon from cache, and RealInit's _Init then finds the MyLeaderInfo labels and
 * portrait, fills in fight rank, current rank and a fixed name, and loads that icon. A Foreach
 * over the formation can set the portrait a second time.
 */
using UnityEngine;
using System.Collections;
using Renmeto.UnityEngine;
using Renmeto.UnityEngine.Extensions;
using System.Collections.Generic;
using CardDefense;

[Prefab("Game/Pvp/Leaderboard")]
public class PanelLeaderBoard : BaseGamePanel<PanelLeaderBoard>
{

	private UILabel myFigjtRankLb;
	private UITexture myLeaderTexture;
	private UILabel myRank;
	private UILabel myName;

	/// <summary>
	/// Each read calls GetCollection again, so nothing is stored in a field.
	/// </summary>
	private FormationCollection formationCollection{
		get{ return GetCollection<FormationCollection>(); }
	}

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
		List<string> fileList = new List<string>();
			CardTable.Item leaderIem = formationCollection.LeaderItem;
			// The null check guards smallFile. Only the leader icon is preloaded, matching the
			// Load in _Init.
			if (leaderIem != null && !fileList.Contains(leaderIem.smallFile) && !leaderIem.smallFile.Equals("0"))
            {
                FileLoader.CheckAndRequest("Textures/Icons/" + leaderIem.smallFile, LoadType.FromCache);
                fileList.Add(leaderIem.smallFile);
            }
    }

    private void _Init()
    {
			// Each Find path is relative to the panel root, so if a child is renamed in the
			// prefab, Find returns null and the GetComponent call throws.
			myFigjtRankLb = transform.Find ("MyLeaderInfo/OrderTxt").GetComponent<UILabel> ();
			myLeaderTexture = transform.Find ("MyLeaderInfo/CharacterPic").GetComponent<UITexture> ();
			myRank = transform.Find ("MyLeaderInfo/RankTxt").GetComponent<UILabel> ();
			myName = transform.Find ("MyLeaderInfo/CharacterName").GetComponent<UILabel> ();

			myFigjtRankLb.text = Player.Instance.Data.FightRank.ToString();


		CardTable.Item leaderIem = formationCollection.LeaderItem;
		if (leaderIem != null)
		{
		    // If there is no leader, CharacterPic keeps the texture the prefab already had.
		    myLeaderTexture.mainTexture = FileLoader.Load<Texture2D>("Textures/Icons/" + leaderIem.smallFile);
		}

			myRank.text = playerData.CurrentRank.ToString();
			myName.text = "Player 1";


			// Seat -1 is skipped and seat 0 counts as seat 1. The portrait set above is
			// only refreshed from the leader's own card.
			formationCollection.Foreach( (party, seatNo, oc) => {
            if (seatNo != -1)
            {
				if(seatNo == 0){ //leader
					seatNo = 1;
				}

                CardTable.Item item = oc.CardItem;
                if(seatNo == 1 && item == leaderIem){
			    myLeaderTexture.mainTexture = FileLoader.Load<Texture2D>("Textures/Icons/" + item.smallFile);
				}

            }
        });
    }
	
	public void ClosePanel(){
		gameObject.Destroy();
	}
}
