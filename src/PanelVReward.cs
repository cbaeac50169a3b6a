/*
 * Shows a reward screen. It loads the files the rewards need, lays out one box per reward, waits,
 * then plays each won card's reveal in turn, and finally hands control back and destroys itself.
 * PreLoad stores the rewards, requests icons, frames, artwork and sounds, and sets the Loading
 * state. Update polls until the loader is done, then calls Init before Run, because Run writes
 * into the labels, boxes and card view that Init finds. Running then waits for the result
 * animation and a timer, either finishing at once or stepping through the card list. Finished
 * restores whichever panel, quest screen or callback the caller gave.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using CardDefense;
using Renmeto.UnityEngine;

[Prefab("Game/Exp/PanelVReward")]
public class PanelVReward : AMonoSingleton<PanelVReward>, IGamePanel
{
	#region 開箱物
	UISprite box1;
	UISprite box2;
	UITexture treasure;
	Animator anim1;
	Animator anim2;
	GameObject box;
	UILabel gold;
	GameObject rewardScreen;
	/// <summary>
	/// Start of the current wait, in tenths of a second (Time.fixedTime * 10).
	/// </summary>
	float orginTime;
	/// <summary>
	/// Wait in tenths of a second after the result animation passes 0.8: 50 is 5 seconds; Touch
	/// lowers it to 10, which is 1 second.
	/// </summary>
	float waittingTime = 50.0f;
	bool waitting = false;
	#endregion
	#region 卡片icon顯示
	IGamePanel mPanel;
	EventDelegate mEventDelegate;
	/// <summary>
	/// Cards won, in reward order, built in Run and shown one by one once IsShowCard is set.
	/// </summary>
	List<CardTable.Item> cardArray;
	UIPanel mShowCardPanel;
	UICardIcon cardArtwork;
	Animator showCardAnim;
	bool IsShowCard = false;
	/// <summary>
	/// Index of the card now being revealed; when it reaches cardArray.Count the panel finishes.
	/// </summary>
	int CardCount = 0;
	AudioClip acTotalTreasure;
	bool IsAudioPlayed = false;
	AudioClip acShowCard;
	#endregion

	private List<int> _rewardList;
	private List<int> _count;
	private EventDelegate.Callback _call;
	private int _getGold;
	private string _showText;
	/// <summary>
	/// Extra reward boxes made by Run for every reward after the first, kept so Touch can skip
	/// their animation too.
	/// </summary>
	private List<GameObject> _rewardObjList = new List<GameObject>();
	private List<OwnItemData> _rewardItemList;
	public bool IsInitialized
    {
        get
        {
            return true;
        }
    }

    public bool isFullyDone
    {
        get
        {
            return true;
        }
    }

    public void Refresh()
    {
        
    }

	private enum State
	{
		None,
		Loading,
		Running
	}
	/// <summary>
	/// Update waits on FileLoader only in Loading and runs the display only in Running; None does
	/// nothing until PreLoad is called.
	/// </summary>
	State mState =  State.None;

    /// <summary>
    /// Set in Start; the DataProto overload of Run adds each reward to it, so Start must have run
    /// first.
    /// </summary>
    PlayerCollection playerCollection;

	public void PreLoad(List<int> rewardList, List<int> count, IGamePanel panel = null, EventDelegate.Callback call = null, int getGold = 0, string showText = null)
	{
		_rewardList = rewardList;
		// The counts list is indexed in step with rewardList, so both must have the same order and
		// length.
		if (count == null)
		{
			// With no counts given, each reward gets a count of 1.
			_count = new List<int>();
			foreach (int id in rewardList)
			{
				_count.Add(1);
			}
		}
        else
        {
            _count = count;
        }
		mPanel = panel;
		_call = call;
		_getGold = getGold;
		_showText = showText;
		// Only requests the files; they are read later, once Update sees FileLoader.isDone.
		CheckResource(_rewardList);
		mState = State.Loading;
	}

	/// <summary>
	/// Splits each drop into parallel id and count lists for the main overload.
	/// </summary>
	public void PreLoad(List<DropTreasure.DropInfo> rewardList, IGamePanel panel = null, EventDelegate.Callback call = null, int getGold = 0, string showText = null)
	{
		List<int> rewardListInt = new List<int>();
		List<int> countListInt = new List<int>();
		foreach (DropTreasure.DropInfo info in rewardList)
		{
			rewardListInt.Add(info.itemId);
			countListInt.Add(info.count);
		}
		PreLoad(rewardListInt,countListInt, panel, call, getGold, showText);
	}
	/// <summary>
	/// Collects every file the display will load. The temp list stops the same file name being
	/// requested twice, and names equal to "0" are skipped.
	/// </summary>
	void CheckResource(List<int> rewardList)
	{
		FileLoader.CheckAndRequest("Audios/totaltreasure", LoadType.FromCache);
		FileLoader.CheckAndRequest("Audios/kacha", LoadType.FromCache);
		List<string> temp = new List<string>();
		foreach (int id in rewardList)
		{
			ItemTable.Item itemTable = DataTable<ItemTable, ItemTable.Item>.Instance.GetData(id);
			if (!temp.Contains(itemTable.smallFile) && !itemTable.smallFile.Equals("0"))
			{
				FileLoader.CheckAndRequest("Textures/Icons/" + itemTable.smallFile, LoadType.FromCache);
				temp.Add(itemTable.smallFile);
			}
			//中獎項目框底圖
			short rarity = itemTable.rarity;
			// Rarities above 8 are mapped to 7 before matching a frame item; Run applies the same
			// rule, so both pick the same frame.
			if (rarity > 8)
			{
				rarity = 7;
			}
			// Every item of sub-type 51 with the matching rarity adds its frame icon, not only the
			// first one.
			var itemList = DataTable<ItemTable, ItemTable.Item>.Instance.FindAllBySubType(51);
			foreach (ItemTable.Item item in itemList)
			{
				if (rarity == item.rarity)
				{
					if (!temp.Contains(item.smallFile) && !item.smallFile.Equals("0"))
					{
						FileLoader.CheckAndRequest("Textures/Icons/" + item.smallFile, LoadType.FromCache);
						temp.Add(item.smallFile);
					}
				}
			}
			//中獎卡片
			if (itemTable.cardType != 30)
			{
				if (!temp.Contains(itemTable.cardFile) && !itemTable.cardFile.Equals("0"))
				{
					FileLoader.CheckAndRequest("Textures/Artworks/" + itemTable.cardFile, LoadType.FromCache);
					temp.Add(itemTable.cardFile);
				}
			}
		}
	}

	/// <summary>
	/// Card rewards are turned into their related item with a count of 1, so both kinds go through
	/// the item-based overload.
	/// </summary>
	public void PreLoad(List<DataProto> rewardItemList, IGamePanel panel = null, EventDelegate.Callback call = null, int getGold = 0, string showText = null)
	{
		List<OwnItemData> ItemIdList = new List<OwnItemData>();
		for (int i = 0; i < rewardItemList.Count; i++)
		{
			Debug.Log ("ProtoType : " + rewardItemList[i].GetType());
			if (rewardItemList[i].GetType() == typeof(OwnItemProto))
			{
				OwnItemData reward = rewardItemList[i].MappingGet<OwnItemData>();
				Debug.Log(string.Format("AddItem : {0} - count : {1} - Key : {2}",reward.ItemId,reward.Count,reward.Id));
				ItemIdList.Add(reward);

			}
			else if (rewardItemList[i].GetType() == typeof(OwnCardProto))
			{
				OwnCardData reward = rewardItemList[i].MappingGet<OwnCardData>();
				Debug.Log(string.Format("AddCard : {0} - Key : {1}",reward.CardId,rewardItemList[i].Id));
				ItemTable.Item card = reward.CardItem.GetRelateItem();
			    var item = new OwnItemData();
			    item.ItemId = card.id;
			    item.Count = 1;
				ItemIdList.Add(item);
			}
		}
		_rewardItemList = ItemIdList;
		List<int> rewardListInt = new List<int>();
		List<int> countListInt = new List<int>();
		foreach (OwnItemData info in _rewardItemList)
		{
			rewardListInt.Add(info.ItemId);
			countListInt.Add(info.Count);
		}
		PreLoad(rewardListInt,countListInt, panel, call, getGold, showText);
	}
	void CheckResource(List<OwnItemData> rewardItemList)
	{
		FileLoader.CheckAndRequest("Audios/totaltreasure", LoadType.FromCache);
		FileLoader.CheckAndRequest("Audios/kacha", LoadType.FromCache);
		List<string> temp = new List<string>();
		foreach (OwnItemData id in rewardItemList)
		{
			ItemTable.Item itemTable = DataTable<ItemTable, ItemTable.Item>.Instance.GetData(id.ItemId);
			if (!temp.Contains(itemTable.smallFile) && !itemTable.smallFile.Equals("0"))
			{
				FileLoader.CheckAndRequest("Textures/Icons/" + itemTable.smallFile, LoadType.FromCache);
				temp.Add(itemTable.smallFile);
			}
			//中獎項目框底圖
			short rarity = itemTable.rarity;
			if (rarity > 8)
			{
				rarity = 7;
			}
			var itemList = DataTable<ItemTable, ItemTable.Item>.Instance.FindAllBySubType(51);
			foreach (ItemTable.Item item in itemList)
			{
				if (rarity == item.rarity)
				{
					if (!temp.Contains(item.smallFile) && !item.smallFile.Equals("0"))
					{
						FileLoader.CheckAndRequest("Textures/Icons/" + item.smallFile, LoadType.FromCache);
						temp.Add(item.smallFile);
					}
				}
			}
			//中獎卡片
			if (itemTable.cardType != 30)
			{
				if (!temp.Contains(itemTable.cardFile) && !itemTable.cardFile.Equals("0"))
				{
					FileLoader.CheckAndRequest("Textures/Artworks/" + itemTable.cardFile, LoadType.FromCache);
					temp.Add(itemTable.cardFile);
				}
			}
		}
	}

	/// <summary>
	/// Attaches the panel under the 2D UI root and caches the player data collection.
	/// </summary>
	void Start()
	{
		SetParent("UI Root (2D)");
        playerCollection = DataCollectionFactory.Instance.GetDataCollection<PlayerCollection>();
	}

	public void Init()
	{
		rewardScreen = transform.Find ("RewardScreen").gameObject;
		// The screen is kept active but moved off-screen at x 3000 until Update has filled it,
		// then moved back to 0.
		rewardScreen.transform.localPosition = new Vector3 (3000,0,0);
		rewardScreen.SetActive (true);
		box = transform.Find ("RewardScreen/ui_result_2").gameObject;
		box1 = transform.Find ("RewardScreen/ui_result_2/box/box1").GetComponent<UISprite>();//中獎項目框底圖
		box2 = transform.Find ("RewardScreen/ui_result_2/box/box2").GetComponent<UISprite>();
		treasure =  transform.Find ("RewardScreen/ui_result_2/box/treasure").GetComponent<UITexture>();//中獎項目圖
		anim1 = transform.Find ("RewardScreen/ui_result_2").GetComponent<Animator> ();
		anim2 = transform.Find ("RewardScreen/ui_result_2_data").GetComponent<Animator> ();
		gold = transform.Find ("RewardScreen/Gold").GetComponent<UILabel> ();//所獲金錢
		gold.text = "您獲得了寶物！";
		var mShowCardPrefab = (GameObject)Resources.Load ("Animations/ui_show_card/ui_show_card");
		// The card-reveal view is built from a resource prefab, parented here and hidden until the
		// card sequence begins.
		mShowCardPanel = ((GameObject)Instantiate(mShowCardPrefab)).GetComponent<UIPanel> ();
		mShowCardPanel.transform.parent = this.transform;
		mShowCardPanel.gameObject.SetActive (false);
		mShowCardPanel.transform.localScale = new Vector3(1, 1, 1);
		UIPanel uiPanel = mShowCardPanel.gameObject.AddComponent<UIPanel>();
		// Depth 41 is set on a UIPanel added to the card view.
		uiPanel.depth = 41;
		cardArtwork = mShowCardPanel.transform.Find("CharacterArtwork").GetComponent<UICardIcon>();
		showCardAnim = mShowCardPanel.GetComponent<Animator> ();
		acTotalTreasure = Utils.ResouceAudioLoad ("totaltreasure");
		acShowCard = Utils.ResouceAudioLoad ("kacha");
	}

	/// <summary>
	/// Fills one box per reward. For each id it finds the first sub-type 51 item whose rarity
	/// matches and stops at that match. If no item matches, the reward gets no box, but i still
	/// moves on, so its slot stays empty.
	/// </summary>
	public void Run(List<int> rewardList, List<int> count, IGamePanel panel = null, EventDelegate.Callback call = null)
	{
		mPanel = panel;
		if (call != null) {
			mEventDelegate = new EventDelegate (call);
		}
		// A caller's text replaces the default heading, and any gold amount is added on a new line
		// below it.
		if (_showText != null) {
			gold.text = _showText;
		}
		if (_getGold != 0) {
			gold.text = gold.text + "\n 你獲得金錢：" + _getGold;
		}
		int i = 0;
		foreach (int id in rewardList)
		{
			ItemTable.Item itemTable = DataTable<ItemTable, ItemTable.Item>.Instance.GetData(id);
			short rarity = itemTable.rarity;
			if (rarity > 8)
			{
				rarity = 7;
			}
			var itemList = DataTable<ItemTable, ItemTable.Item>.Instance.FindAllBySubType(51);
			foreach (ItemTable.Item item in itemList)
			{
				if (rarity == item.rarity)
				{
					if (i == 0)
					{
						if (rewardList.Count > 1)
						{
							// Boxes are spaced evenly over 1056 units centred on 0. With 3 rewards
							// the step is 1056 / 4 = 264, so the boxes sit at -264, 0 and 264. A
							// single reward keeps the prefab position.
							float pixelX = (-528.0f + 1056f / (rewardList.Count + 1) * (i + 1));
							box.transform.localPosition = new Vector3(pixelX, box.transform.localPosition.y);
						}
						UILabel label = box.transform.FindChild("box/name").GetComponent<UILabel>();
						if (count[i] > 1)
						{
							label.text = itemTable.name + " x " + count[i];
						}
						else
						{
							label.text = itemTable.name;
						}
						// The frame item's file name plus "_1" and "_2" names the two sprite
						// layers of the box.
						string itembox1 = item.smallFile + "_1";
						string itembox2 = item.smallFile + "_2";
						box1.spriteName = itembox1;
						box2.spriteName = itembox2;
						var texture = FileLoader.Load<Texture>("Textures/Icons/" + itemTable.smallFile);
						treasure.mainTexture = texture;
					}
					else
					{
						// Rewards after the first get a fresh copy of the result prefab under the
						// reward screen.
						GameObject prefab = Resources.Load("Game/Exp/ui_result_2") as GameObject;
						GameObject duplicate = (GameObject)Instantiate(prefab);
						duplicate.transform.parent = rewardScreen.transform;
						float pixelX = (-528.0f + 1056f / (rewardList.Count + 1) * (i + 1));
						duplicate.transform.localScale = new Vector3(1, 1, 1);
						duplicate.transform.localPosition = new Vector3(pixelX, prefab.transform.localPosition.y);
						UILabel label = duplicate.transform.FindChild("box/name").GetComponent<UILabel>();
						if (count[i] > 1)
						{
							label.text = itemTable.name + " x " + count[i];
						}
						else
						{
							label.text = itemTable.name;
						}
						UISprite box1 = duplicate.transform.FindChild("box/box1").GetComponent<UISprite>();
						UISprite box2 = duplicate.transform.FindChild("box/box2").GetComponent<UISprite>();
						UITexture treasure  = duplicate.transform.FindChild("box/treasure").GetComponent<UITexture>();
						string itembox1 = item.smallFile + "_1";
						string itembox2 = item.smallFile + "_2";
						box1.spriteName = itembox1;
						box2.spriteName = itembox2;
						var texture = FileLoader.Load<Texture>("Textures/Icons/" + itemTable.smallFile);
						treasure.mainTexture = texture;
						_rewardObjList.Add(duplicate);
					}
					// Items with card type 30 add no card. Others add a card only when the card
					// table has a row for their cardId.
					if (itemTable.cardType != 30)
					{
						CardTable.Item cardItem = DataTable<CardTable, CardTable.Item>.Instance.GetData(itemTable.cardId);
						if (cardItem != null)
						{
							CardTable.Item tempItem = CardTable.Create(cardItem);
							if(cardArray == null){
								cardArray = new List<CardTable.Item>();
							}
							cardArray.Add(tempItem);
							// The first card is bound right away, so it is already in view when
							// the card panel is shown.
							if (cardArray.Count == 1)
							{
								if (!itemTable.cardFile.Equals("0"))
								{
									cardArtwork.Bind(tempItem);
								}
							}
						}
					}
					break;
				}
			}
			i++;
		}
		
		// Starts the wait timer. Update only checks it once the result animation has passed 0.8.
		orginTime = Time.fixedTime * 10;
		waitting = true;

	}

	public void Run(List<DropTreasure.DropInfo> rewardList, IGamePanel panel = null, EventDelegate.Callback call = null)
	{
		List<int> rewardListInt = new List<int>();
		List<int> countListInt = new List<int>();
		foreach (DropTreasure.DropInfo info in rewardList)
		{
			rewardListInt.Add(info.itemId);
			countListInt.Add(info.count);
		}
		Run(rewardListInt,countListInt, panel, call);
	}
	/// <summary>
	/// Each proto is also added to the player's collection here. Card protos are shown through
	/// their related item with a count of 1.
	/// </summary>
	public void Run(List<DataProto> rewardList, IGamePanel panel = null, EventDelegate.Callback call = null)
	{
		List<int> ItemIdList = new List<int>();
		List<int> ItemCountList = new List<int>();
		for (int i = 0; i < rewardList.Count; i++)
		{
			Debug.Log ("ProtoType : " + rewardList[i].GetType());
			if (rewardList[i].GetType() == typeof(OwnItemProto))
			{
				int id = rewardList[i].MappingGet<OwnItemData>().ItemId;
				int count = rewardList[i].MappingGet<OwnItemData>().Count;

				Debug.Log(string.Format("AddItem : {0} - count : {1} - Key : {2}",id,count,rewardList[i].Id));
				ItemIdList.Add(id);
				ItemCountList.Add(count);
			}
			else if (rewardList[i].GetType() == typeof(OwnCardProto))
			{
				int id = rewardList[i].MappingGet<OwnCardData>().CardId;
				CardTable.Item card = DataTable<CardTable, CardTable.Item>.Instance.GetData(id);
				Debug.Log(string.Format("AddCard : {0} - Key : {1}",id,rewardList[i].Id));
				ItemIdList.Add(card.GetRelateItem().id);
				ItemCountList.Add(1);
			}
			playerCollection.AddItem((IPlayerResource)rewardList[i]);

		}
		Run(ItemIdList,ItemCountList, panel, call);
	}

	public void ClosingPanel(){
		Audio.PrimarySource.Stop();
		Destroy(gameObject);
	}

	/// <summary>
	/// Hands control back. With neither panel nor callback, it ends the quest step and brings back
	/// the quest panel and player for raid battles. With a callback only, it runs the callback.
	/// With a panel, it reactivates the panel and then runs any callback. In every branch the panel
	/// is then destroyed.
	/// </summary>
	void Finished(){
		if (Fight.fightObj != null) {
			Fight.Instance.gameObject.SetActive (true);
		}
		if (mPanel == null && _call == null) {
			if (QuestManager.Instance.GetTriggerType == QuestManager.EventTriggerType.RaidBattle) {
				PanelQuest.Instance.gameObject.SetActive(true);
				Player.Instance.Show();
			}
			QuestManager.Instance.ExpFinish(true);
		} else if (mPanel == null && _call != null) {
			if (mEventDelegate != null) {
				mEventDelegate.Execute();
			}
		} else {
			mPanel.gameObject.SetActive (true );
			if (mEventDelegate != null) {
				mEventDelegate.Execute();
			}
		}
		ClosingPanel();
	}

	/// <summary>
	/// Rebinds the artwork, unless its file name is "0", and restarts the reveal animation from
	/// time 0. Update uses that time to tell when the card is done.
	/// </summary>
	void ShowCardAnim(CardTable.Item item){
		if (!item.cardFile.Equals("0"))
		{
			cardArtwork.Bind (item);
		}
		showCardAnim.Play ("Base Layer.ui_show_card", 0, 0);
		Audio.PlayOneShot (acShowCard);
	}
	 
	/// <summary>
	/// Skips ahead while the result animation is before 0.8. The main box and every extra box jump
	/// to 0.8, and the remaining wait drops to 1 second. The extra-box list is then cleared, so
	/// later touches only check the main box, which is already past 0.8.
	/// </summary>
	public void Touch()
	{
		if (anim1 != null)
		{
			int currentAnim = Animator.StringToHash("Base Layer.ui_result_2");
			var animatorStateInfo = anim1.GetCurrentAnimatorStateInfo(0);
			if (animatorStateInfo.normalizedTime < 0.8f) {
				anim1.Play (currentAnim, 0, 0.8f);
				if (_rewardObjList.Count != 0) {
					foreach (GameObject animObj in _rewardObjList)	{
						Animator anim = animObj.GetComponent<Animator>();
						anim.Play (currentAnim, 0, 0.8f);
					}
					_rewardObjList.Clear();
				}
				orginTime = Time.fixedTime * 10;
				waittingTime = 10.0f;
			}
		}
	}

	void Update() {
		#region 狀態切換
		switch (mState) {
		case State.Loading:
			if(FileLoader.isDone){
				Init();
				Run(_rewardList,_count,mPanel,_call);
				// Moves the filled screen into view and replays both result animations from the
				// start.
				rewardScreen.transform.localPosition = new Vector3 (0,0,0);
				int currentAnim = Animator.StringToHash("Base Layer.ui_result_2");
				int currentDataAnim = Animator.StringToHash ("Base Layer.ui_result_2_data");
				anim1.Rebind();
				anim2.Rebind();
				anim1.Play (currentAnim, 0, 0);
				anim2.Play (currentDataAnim, 0, 0);
				anim1.enabled = true;
				anim2.enabled = true;
				mState = State.Running;
			}
			break;
		case State.Running:
			#region Show Treasure Wait
			if (waitting && anim1 != null) {
				AnimatorStateInfo animatorStateInfo = anim1.GetCurrentAnimatorStateInfo (0);
				if(animatorStateInfo.normalizedTime > 0.8f){
					float currTime = Time.fixedTime * 10;
					// Example: if the wait started at fixedTime 2.0 (20), the next step runs once
					// fixedTime passes 7.0 (70), when 70 - 20 > 50.
					if (currTime - orginTime > waittingTime) {
						waitting = false;
						orginTime = 0;
						// With cards won, it hides the caller's panel, the raid quest screen (when
						// no callback was given) and the fight view, then swaps the reward screen
						// for the card view. Without cards it finishes at once.
						if (cardArray != null && cardArray.Count > 0) {
							if (mPanel != null) {
								mPanel.gameObject.SetActive (false);
							}
							if (QuestManager.Instance.GetTriggerType == QuestManager.EventTriggerType.RaidBattle && _call == null) {
								PanelQuest.Instance.gameObject.SetActive (false);
								Player.Instance.Hide ();
							}
							if (Fight.fightObj != null) {
								Fight.Instance.gameObject.SetActive (false);
							}
							mShowCardPanel.gameObject.SetActive (true);
							rewardScreen.gameObject.SetActive (false);
							IsShowCard = true;
							Audio.PlayOneShot (acShowCard);
						} else {
							Finished();
						}
					}
				}
			}
			// The treasure sound plays once, when the result animation passes 0.3.
			if (!IsAudioPlayed && anim1 != null) {
				AnimatorStateInfo animatorStateInfo = anim1.GetCurrentAnimatorStateInfo (0);
				if(animatorStateInfo.normalizedTime > 0.3f){
					Audio.PlayOneShot (acTotalTreasure);
					IsAudioPlayed = true;
				}
			}
			#endregion
			// Each frame where the reveal is past 0.9, it moves to the next card. For 2 cards,
			// card 0 plays, CardCount becomes 1 and card 1 plays. Then CardCount becomes 2 with no
			// replay, and the next frame finishes.
			if (IsShowCard) {
				if (CardCount == cardArray.Count) {
					Finished();
				} else {
					AnimatorStateInfo animatorStateInfo = showCardAnim.GetCurrentAnimatorStateInfo (0);
					if(animatorStateInfo.normalizedTime > 0.9f){
						CardCount++;
						if (CardCount < cardArray.Count) {
							ShowCardAnim (cardArray [CardCount]);
						}
					}
				}
			}
			break;
		}
		#endregion
	}
}
