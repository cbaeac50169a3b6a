/*
 * Builds a monthly sign-in reward calendar panel from the GiftTable row for a month and the player
 * state held by AwardsCalendarCollection. OnRequest preloads the icon textures for the current
 * calendar month. Once the collection supplies the month, _Init fills the daily slots and the
 * three consecutive-login slots, marks claimed slots and adds a click handler to each slot that
 * can be claimed. A click goes through GetRewardClick, which asks the collection for the reward
 * behind a wait overlay, then shows the returned items and marks the slot. Open keeps one cached
 * instance under the UIRoot and hides Player; the close button shows Player again and quits.
 */
using UnityEngine;
using System;
using System.Collections;
using Renmeto.UnityEngine;
using Renmeto.UnityEngine.Extensions;
using Renmeto.UnityEngine.NGUI.Extensions;
using CardDefense;
using System.Collections.Generic;

[Prefab("Prefabs/Windows/AwardsCalendarPanel")]
public class AwardsCalendarPanel : BaseGamePanel<AwardsCalendarPanel>, IGamePanel
{
	/// <summary>
	/// VIP label text read in _Init and used as the prefix of daily VIP tags, e.g. "{vipName} X2".
	/// </summary>
	private string vipName;

	public AwardsCalendarPanel () { }

	/// <summary>
	/// Cached panel that Open reuses; Create itself builds a new instance on every call.
	/// </summary>
	private static AwardsCalendarPanel mStaticInstance = null;

	/// <summary>
	/// Close-button handler: Player is shown again because Open hid it, then the panel quits.
	/// </summary>
	void _Event()
	{
		Debug.Log(string.Format("{0}::_Event - closed", this.ToString()));
		Player.Instance.Show();
		AwardsCalendarPanel.Quit();
	}

	protected override IEnumerator OnRequest ()
	{
		// 请求所需的动态资源
		PreLoad ();
		// PreLoad runs before the base coroutine is returned, so the icon requests are queued
		// before the panel initialises.
		return base.OnRequest ();
	}

	protected override void RealInit()
	{
		_Init();
	}

	private void _Init()
	{
		vipName = VariableTable.GetSystemValue<string> ("vip_name");
		AwardsCalendarCollection awardsCalColl = DataCollectionFactory.Instance.GetDataCollection <AwardsCalendarCollection> ();
		// Everything below runs inside the getMonth callback, so the UI is filled only after the
		// collection supplies r, which also selects the GiftTable row.
		awardsCalColl.getMonth(delegate(int r){
			transform.Find("Content/day").GetComponent<UILabel>().text = r.ToString();
			int month = r;
			GiftTable.Item data = DataTable<GiftTable, GiftTable.Item>.Instance.GetData(month);
			if (data !=null)
			{
				// The 30 numbered per-day fields are flattened into arrays so that day i (1-based)
				// reads index i-1.
				int[] itemIds = new int[30]{data.itemId1,data.itemId2,data.itemId3,data.itemId4,data.itemId5,data.itemId6,data.itemId7,data.itemId8,data.itemId9,data.itemId10,
					data.itemId11,data.itemId12,data.itemId13,data.itemId14,data.itemId15,data.itemId16,data.itemId17,data.itemId18,data.itemId19,data.itemId20,
					data.itemId21,data.itemId22,data.itemId23,data.itemId24,data.itemId25,data.itemId26,data.itemId27,data.itemId28,data.itemId29,data.itemId30};
				int[] itemVips = new int[30]{data.itemVip1,data.itemVip2,data.itemVip3,data.itemVip4,data.itemVip5,data.itemVip6,data.itemVip7,data.itemVip8,data.itemVip9,data.itemVip10,
					data.itemVip11,data.itemVip12,data.itemVip13,data.itemVip14,data.itemVip15,data.itemVip16,data.itemVip17,data.itemVip18,data.itemVip19,data.itemVip20,
					data.itemVip21,data.itemVip22,data.itemVip23,data.itemVip24,data.itemVip25,data.itemVip26,data.itemVip27,data.itemVip28,data.itemVip29,data.itemVip30};
				int[] itemQuantitys = new int[30]{data.itemQuantity1,data.itemQuantity2,data.itemQuantity3,data.itemQuantity4,data.itemQuantity5,data.itemQuantity6,data.itemQuantity7,data.itemQuantity8,data.itemQuantity9,data.itemQuantity10,
					data.itemQuantity11,data.itemQuantity12,data.itemQuantity13,data.itemQuantity14,data.itemQuantity15,data.itemQuantity16,data.itemQuantity17,data.itemQuantity18,data.itemQuantity19,data.itemQuantity20,
					data.itemQuantity21,data.itemQuantity22,data.itemQuantity23,data.itemQuantity24,data.itemQuantity25,data.itemQuantity26,data.itemQuantity27,data.itemQuantity28,data.itemQuantity29,data.itemQuantity30};
				// rewardStep acts as the count of days already claimed: slots 1..rewardStep get
				// the Select marker, and slot rewardStep+1 is the next claim.
				int rewardStep = awardsCalColl.GetRewardStep();
				transform.Find("Content/time").GetComponent<UILabel>().text = rewardStep.ToString();
				// Only slots BoxBg1..BoxBg{totalDay} are activated and filled; any later slots
				// stay as the prefab left them.
				for (int i = 1; i <= data.totalDay; i++) 
				{
					Transform boxBg = transform.Find("Content/Scroll View/BoxBgList/BoxBg"+i);
					boxBg.gameObject.SetActive(true);
					// With no ItemTable row, the icon and count are left unchanged, but the VIP
					// tag and Select marker are still applied.
					ItemTable.Item itemData = DataTable<ItemTable, ItemTable.Item>.Instance.GetData(itemIds[i-1]);
					if (itemData != null) 
					{	
						boxBg.Find("Icon").GetComponent<UITexture>().mainTexture = FileLoader.Load<Texture>("Textures/Icons/" + itemData.smallFile);
						boxBg.Find("Number").GetComponent<UILabel>().text = "X"+itemQuantitys[i-1];
					}
					// A VIP value of 0 means no tag, so the label is cleared; otherwise the tag
					// background and text are shown.
					if(itemVips[i-1] == 0)
					{
						boxBg.Find("TagText").GetComponent<UILabel>().text =string.Empty;
					}else{
						boxBg.Find("TagTextBg").gameObject.SetActive(true);
						Transform vipText = boxBg.Find("TagText");
						vipText.gameObject.SetActive(true);
						vipText.GetComponent<UILabel>().text = string.Format("{0} X{1}",vipName,itemVips[i-1]);
					}
					if (rewardStep >= i) 
					{	
						boxBg.Find("Select").gameObject.SetActive(true);
					}
				}
				int lastDay = awardsCalColl.GetLastDay();
				// A daily claim is offered only when the stored last day differs from today's day
				// of the month and not every day is claimed. Example: rewardStep 4, totalDay 30,
				// lastDay yesterday → BoxBg5 gets a frame and a button that claims itemIds[4] with
				// type 0.
				if(lastDay != DateTime.Now.Day && rewardStep < data.totalDay)
				{
					Transform CurrentBoxBg = transform.Find("Content/Scroll View/BoxBgList/BoxBg" + (rewardStep+1));
					CurrentBoxBg.Find("Frame").gameObject.SetActive(true);
					UIButton button = CurrentBoxBg.gameObject.AddComponent<UIButton>();
					button.AddClickEvent(delegate()
					                     {
						GetRewardClick(0,itemIds[rewardStep],itemQuantitys[rewardStep],CurrentBoxBg);
					},true);
				}else{
					// Either already claimed today or all days are done: the last claimed slot
					// BoxBg{rewardStep} is highlighted instead.
					Transform BoxBg= transform.Find("Content/Scroll View/BoxBgList/BoxBg" + rewardStep);
					BoxBg.Find("Frame").gameObject.SetActive(true);
					BoxBg.Find("Select").gameObject.SetActive(true);
				}
				
				// Three consecutive-login rewards, each with the number of consecutive days it
				// needs.
				int[] conItemIds = new int[3]{data.consecutiveItemId1,data.consecutiveItemId2,data.consecutiveItemId3};
				int[] conItemDays = new int[3]{data.consecutiveItemDay1,data.consecutiveItemDay2,data.consecutiveItemDay3};
				int[] conItemQuantitys = new int[3]{data.consecutiveItemQuantity1,data.consecutiveItemQuantity2,data.consecutiveItemQuantity3};
				
				for (int i = 1; i<4; i++) 
				{
					Transform conboxBg = transform.Find("Content/Consecutive/BoxBg"+i);
					ItemTable.Item itemData = DataTable<ItemTable, ItemTable.Item>.Instance.GetData(conItemIds[i-1]);
					if (itemData != null) 
					{	
						conboxBg.Find("Icon").GetComponent<UITexture>().mainTexture = FileLoader.Load<Texture>("Textures/Icons/" + itemData.smallFile);
						conboxBg.Find("Number").GetComponent<UILabel>().text = "X"+conItemQuantitys[i-1];
					}
					// A day count of 0 shows no tag; otherwise the tag reads like "7Days".
					if(conItemDays[i-1] == 0)
					{
						conboxBg.Find("TagText").GetComponent<UILabel>().text =string.Empty;
					}else{
						conboxBg.Find("TagTextBg").gameObject.SetActive(true);
						Transform vipText = conboxBg.Find("TagText");
						vipText.gameObject.SetActive(true);
						vipText.GetComponent<UILabel>().text = conItemDays[i-1] + "Days";
					}
					if (awardsCalColl.GetIsGotGift((i-1))) 
					{	
						conboxBg.Find("Select").gameObject.SetActive(true);
					}
					// A slot is claimable once the consecutive-day count reaches its threshold and
					// the gift at that 0-based index is not yet taken. Example: 7 days with
					// thresholds 3, 7, 15 → slots 1 and 2, if not yet taken.
					if(awardsCalColl.GetConsecutiveDays() >= conItemDays[i-1] && !awardsCalColl.GetIsGotGift((i-1)))
					{

						// The loop variable i is shared by every iteration, so each delegate needs
						// its own copy; without it every button would see i = 4. The value is
						// passed as type 1..3.
						int number = i;
						conboxBg.Find("Frame").gameObject.SetActive(true);
						UIButton button = conboxBg.gameObject.AddComponent<UIButton>();
						button.AddClickEvent(delegate()
						                     {
							GetRewardClick(number,conItemIds[number-1],conItemQuantitys[number-1],conboxBg);
						},true);
					}
				}
			}
			// The close button is wired even when no gift row exists; clearing first keeps a
			// repeated init from stacking handlers.
			EventDelegate _eventDelegate = new EventDelegate(new EventDelegate.Callback(_Event));
			var closeButton = transform.Find("CloseBtn").GetComponent<UIButton>();
			closeButton.ClearClickEvent();
			closeButton.AddClickEvent(_eventDelegate);
		});
	}
	
	/// <summary>
	/// Decides whether to show a badge for the current calendar month: true if the last claim day
	/// is not today, or if any consecutive reward has reached its threshold and is untaken. Returns
	/// false when the month has no GiftTable row.
	/// </summary>
	public static bool CheckNeedToShowStar()
	{
		int month = DateTime.Now.Month;
		GiftTable.Item data = DataTable<GiftTable, GiftTable.Item>.Instance.GetData(month);
		if (data == null)
		{
			return false;
		}
		int[] conItemDays = new int[3]{data.consecutiveItemDay1,data.consecutiveItemDay2,data.consecutiveItemDay3};
		bool needStar = false;
		AwardsCalendarCollection awardsCalColl = DataCollectionFactory.Instance.GetDataCollection <AwardsCalendarCollection> ();
		int lastDay = awardsCalColl.GetLastDay();
		if(lastDay != DateTime.Now.Day)
		{
			needStar = true;
		}
		for (int i = 0; i<3; i++) 
		{	
			if(awardsCalColl.GetConsecutiveDays() >= conItemDays[i] && !awardsCalColl.GetIsGotGift((i)))
			{
				
				needStar = true;
			}
		}
		return needStar;
	}

	/// <summary>
	/// Requests each distinct non-zero icon id once across the daily and consecutive lists. Ids are
	/// recorded even when the item row is missing, so they are not looked up twice.
	/// </summary>
	public void PreLoad()
	{
		int month = DateTime.Now.Month;
		GiftTable.Item data = DataTable<GiftTable, GiftTable.Item>.Instance.GetData(month);
		List<int> loadedIcons = new List<int>();
		if (data !=null)
		{
			int[] itemIds = new int[30]{data.itemId1,data.itemId2,data.itemId3,data.itemId4,data.itemId5,data.itemId6,data.itemId7,data.itemId8,data.itemId9,data.itemId10,
				data.itemId11,data.itemId12,data.itemId13,data.itemId14,data.itemId15,data.itemId16,data.itemId17,data.itemId18,data.itemId19,data.itemId20,
				data.itemId21,data.itemId22,data.itemId23,data.itemId24,data.itemId25,data.itemId26,data.itemId27,data.itemId28,data.itemId29,data.itemId30};
			int length = itemIds.Length;
			for(int i = 0;i<length;i++)
			{
				if (itemIds[i] != 0 && !loadedIcons.Contains(itemIds[i])) 
				{
					ItemTable.Item itemData = DataTable<ItemTable, ItemTable.Item>.Instance.GetData(itemIds[i]);
					if (itemData != null)
						FileLoader.CheckAndRequest("Textures/Icons/" + itemData.smallFile, LoadType.FromCache);
					loadedIcons.Add(itemIds[i]);
				}
			}

			int[] conItemIds = new int[3]{data.consecutiveItemId1,data.consecutiveItemId2,data.consecutiveItemId3};
			foreach(int id in conItemIds)
			{
				if (id != 0 && !loadedIcons.Contains(id)) 
				{
					ItemTable.Item itemData = DataTable<ItemTable, ItemTable.Item>.Instance.GetData(id);
					if (itemData != null)
						FileLoader.CheckAndRequest("Textures/Icons/" + itemData.smallFile, LoadType.FromCache);
					loadedIcons.Add(id);
				}
			}
		}
	}

	public static AwardsCalendarPanel Open()
	{
		if(mStaticInstance == null)
		{
			mStaticInstance = AwardsCalendarPanel.Create();
		}
		// The panel is reparented under the first UIRoot found in the scene on every Open,
		// including reuse of the cached instance.
		mStaticInstance.transform.AppendTo(UnityEngine.Object.FindObjectOfType<UIRoot>().transform);

		Player.Instance.Hide();
		return mStaticInstance;
	}
	
	public static AwardsCalendarPanel Create()
	{
		// The path is built from the config's "WindowPrefab" entry, not from the Prefab attribute
		// above.
		string prefab = GameConfigDefined.PathConfig.FindValue("WindowPrefab") + "/AwardsCalendarWindow";
		return UnityUtil.Create<AwardsCalendarPanel>(prefab);
	}

	/// <summary>
	/// type is 0 for the daily reward and 1..3 for a consecutive slot. The collection request runs
	/// in onBegin of the TransformHandler broadcast, behind an alpha-background wait panel.
	/// </summary>
	public void GetRewardClick(int type, int itemId, int itemCount, Transform boxBg = null )
	{

		AwardsCalendarCollection awardsCalColl = DataCollectionFactory.Instance.GetDataCollection <AwardsCalendarCollection> ();
		Messenger.Broadcast<System.EventArgs>("TransformHandler",new TransformParameter{showType = BetterWaitPanel.ShowType.AlphaBackground ,onBegin = delegate()
		                                                                                                                                                 {
			awardsCalColl.getReward(type,delegate(List<DataProto> itemList) {
				// Only a daily claim changes the step, so only then is the time label refreshed.
				if(type == 0)
				{
					int rewardStep = awardsCalColl.GetRewardStep();
					transform.Find("Content/time").GetComponent<UILabel>().text = rewardStep.ToString();
				}
				Player.Instance.Hide();
				if (itemList != null && itemList.Count > 0) {
					// boxBg is marked Select only after PanelVReward has finished preloading the
					// items; an empty result leaves it unmarked.
					PanelVReward.Instance.PreLoad(itemList, PanelWorld.Instance, delegate()
		                                              {
						if(boxBg != null)
						{
							boxBg.Find("Select").gameObject.SetActive(true);
						}
					});
				} else {
					Debug.Log("itemList is null or Count = 0.");
				}
			});
		}});

	}
}
