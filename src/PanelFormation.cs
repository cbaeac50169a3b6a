/*
 * Runs a team-formation screen. The player's cards with card type 10 fill a scrolling list, and
 * the icons under "Teams", each named by its seat order, show the team chosen in a popup. Bind
 * loads six team dictionaries, the master group and save callbacks from the formation collection.
 * OnKeepUpdate then acts each frame on dirty flags raised by property setters to redraw the list,
 * cost cap, team and leader mark. Selecting a seat and a list card, in either order, lets
 * OnKeepUpdate attach the card after duplicate and cost checks and save it through
 * onChangePosition; double-clicking a seat empties it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Renmeto.UnityEngine.Extensions;
using AlbeRex;
using System.Linq;
using CardDefense;

[Renmeto.UnityEngine.Prefab("Game/Formation/Formation")]
public class PanelFormation : BaseGamePanel<PanelFormation>, IGamePanel {

	/// <summary>
	/// Renders the cost label as current over maximum, e.g. cost 7 and cap 12 print "7/12".
	/// </summary>
	private const string COST_FORMAT = "{0}/{1}"; 
	/// <summary>
	/// Popup values are this prefix followed by the group number, e.g. "Team2";
	/// GetCurrentTeamGroupNo strips it and OnKeepUpdate builds it.
	/// </summary>
	private const string POPUP_VALUE_PREFIX = "Team";


	#region Define Shape

	/// <summary>
	/// Keys are the seat icons registered in RealInit; each value is the list icon whose card sits
	/// in that seat, or null, so its Formation prompt can be reset when the seat changes.
	/// </summary>
	private Dictionary<UICardIcon, UICardIcon> relatePositionsAndCharacterListDic = new Dictionary<UICardIcon, UICardIcon> ();
	protected ExampleScrollViewBox scrollViewBox;
	protected UICardIcon largeCardIcon;
	protected UIField field;
	protected SimpleSoldierListView soldierList;
	/// <summary>
	/// Seat last clicked; AttachPositionFromCharacterList pairs it with selectFromCharacterList,
	/// and ClearSelectFromPosition resets it.
	/// </summary>
	protected UICardIcon selectFromPosition;
	protected UICardIcon selectFromCharacterList;
	/// <summary>
	/// Card shown in the detail area; EventClickLargeCardIcon opens its info page.
	/// </summary>
	protected OwnCardData selectCardData;

	private UIPopupList teamPopupList;
	private UISprite fristPositionStatus;
	private UILabel labelValueCost;
	private FormationGroup _master = FormationGroup.TeamA;
	/// <summary>
	/// Seat order parsed from the selected seat's name; 0 means none, which SetPosition ignores.
	/// </summary>
	private int selectOrder = 0;
	private ExampleSort raritySort;
	private ExampleSort lvSort;
	/// <summary>
	/// Sort replayed after seat changes and team redraws; RealInit sets it to raritySort, and it
	/// stays null if no sort object is found.
	/// </summary>
	private ExampleSort currentSorting;
	private UICardIcon EquipIcon;

	#endregion

	#region Define Delegate

	/// <summary>
	/// Raised by SetPosition after a seat in teams changes; a null card means the seat was emptied.
	/// </summary>
	public delegate void ChangePositionDelegate(FormationGroup g, int order, OwnCardData oc);
	public ChangePositionDelegate onChangePosition;

	public delegate void ChangeMasterDelegate(FormationGroup g);
	public ChangeMasterDelegate onChangeMaster;

	/// <summary>
	/// Invoked by EventBack just before the panel object is destroyed; Bind sets it to an empty
	/// delegate.
	/// </summary>
	public EventDelegate.Callback onBack;

	#endregion


	#region Parameters

	private List<OwnCardData> _yourCharacterList = null;
	/// <summary>
	/// Assigning any list, even the same one, sets playOnceCharacterList so the next OnKeepUpdate
	/// rebuilds the list icons.
	/// </summary>
	public List<OwnCardData> yourCharacterList {
		get { return _yourCharacterList; }
		set {
			playOnceCharacterList = true;
			_yourCharacterList = value;
		}
	}

	/// <summary>
	/// Consumed by OnKeepUpdate, which syncs the popup and calls RenderTeam, then resets it.
	/// </summary>
	private bool playOnceTeam;

	private FormationGroup _group = default(FormationGroup);
	/// <summary>
	/// A different, non-default group flags a team redraw; assigning the same group or the default
	/// value sets the flag to false.
	/// </summary>
	public FormationGroup group {
		get { return _group; }
		set {
			playOnceTeam = _group != value && value != default(FormationGroup);
			_group = value;
		}
	}

	/// <summary>
	/// Any assignment, even of the same value, makes OnKeepUpdate call RenderMasterMark, which
	/// saves the master through onChangeMaster.
	/// </summary>
	public FormationGroup master {
		get { return _master; }
		set {
			playOnceMasterMark = true;
			_master = value;
		}
	}

	/// <summary>
	/// While false, seat "1" of the master team cannot be emptied by double click.
	/// </summary>
	protected bool canDetachLeader = false;

	/// <summary>
	/// One seat-order-to-card map per group, indexed by the group's integer value minus one;
	/// SetTeamData may replace an entry with a dictionary supplied by the collection.
	/// </summary>
	private Dictionary<int, OwnCardData>[] _teams = new Dictionary<int, OwnCardData>[]{ 
		new Dictionary<int, OwnCardData>(),
		new Dictionary<int, OwnCardData>(),
		new Dictionary<int, OwnCardData>(),
		new Dictionary<int, OwnCardData>(),
		new Dictionary<int, OwnCardData>(),
		new Dictionary<int, OwnCardData>()
	}; 

	public Dictionary<int, OwnCardData>[] teams {
		get { return _teams; }
	}

	/// <summary>
	/// Artwork file of the card last shown large; FileLoader releases it when a different card's
	/// artwork replaces it.
	/// </summary>
	private string LastLargeIconName = null;

	#endregion

	#region EVENT FUNCTIONS
	/// <summary>
	/// Works only once the panel is fully done. It writes _group directly, bypassing the group
	/// setter's flag, and redraws immediately when the popup group differs from the shown one.
	/// </summary>
	public void EventPopupChange() {
		UnityEngine.Debug.Log(string.Format("{0}::EventPopupChange", this.ToString()));
		if (isFullyDone) {
			var g = GetCurrentTeamGroup();
			if (_group != g) {
				_group = g;
				RenderTeam(_group);
			}
		}
	}

	public void EventBack() {
		UnityEngine.Debug.Log(string.Format("{0}::EventBack", this.ToString()));
		// The callback passed to Transition invokes onBack first and then destroys this panel's
		// object.
		GameEvents.Transition(null, delegate() {
			if(onBack != null) {
				onBack();
			}
			NGUITools.Destroy(this.gameObject);
		});

	}

	public void EventLvSorting() {
		UnityEngine.Debug.Log(string.Format("{0}::EventLvSorting", this.ToString()));
		// Only swaps which sort later seat changes and team redraws replay; nothing is re-sorted
		// here.
		currentSorting = lvSort;
	}

	public void EventRaritySorting() {
		UnityEngine.Debug.Log(string.Format("{0}::EventRaritySorting", this.ToString()));
		currentSorting = raritySort;
	}

	public void EventClickBecomeLeaderStatus() {
		UnityEngine.Debug.Log(string.Format("{0}::EventClickBecomeLeaderStatus", this.ToString()));

		// Seat "1" is the leader seat; the popup's current group becomes master only while that
		// seat holds a card.
		var uci = GetPositionCardList().Find(o=>o.name == "1");
		if(uci.Parameter != null) {
			master = GetCurrentTeamGroup();
		}

	}

	public void EventClickLargeCardIcon() {
		UnityEngine.Debug.Log(string.Format("{0}::EventClickLargeCardIcon", this.ToString()));
		// Opens the info page for the detail card and hides this panel; the empty callback does
		// nothing on return.
		if(selectCardData != null) {
			GameEvents.GotoCardInfo(selectCardData, PanelCardInfo.Part.Base, this.gameObject, delegate() {
			});
			Hide();
		}
	}

	public void EventClickTeamPosition(GameObject go) {
		UnityEngine.Debug.Log(string.Format("{0}::EventClickTeamPosition - {1}", this.ToString(), go.name));

		var uci = go.GetComponent<UICardIcon>();

		// Only one seat stays highlighted; pairing it with a list card happens later in
		// OnKeepUpdate.
		if(selectFromPosition != null) {
			selectFromPosition.selected = false;
		}
		uci.selected = true;
		selectOrder = ParseOrderFromPositionObj(go);
		selectFromPosition = uci;


	}

	public void EventDoubleClickTeamPosition(GameObject go) {
		if(go == null) {
			return;
		}
		UnityEngine.Debug.Log(string.Format("{0}::EventDoubleClickTeamPosition - {1}", this.ToString(), go.name));

		var uci = go.GetComponent<UICardIcon>();

		// The master team's leader seat stays occupied unless canDetachLeader is set.
		if(!canDetachLeader && group == master && go.name == "1") {
			UnityEngine.Debug.LogWarning(string.Format("{0}::EventDoubleClickTeamPosition - can't detach leader on '{1}'", this.ToString(), master));
			return;
		}

		// go must be a seat registered in RealInit or the dictionary indexer throws. The linked
		// list card loses its Formation prompt before the link is dropped.
		if(relatePositionsAndCharacterListDic[uci] != null) {
			relatePositionsAndCharacterListDic[uci].prompt = UICardIcon.Prompt.None;
			relatePositionsAndCharacterListDic[uci] = null;
		}
		// Empties the seat in teams and saves it; ClearSelectFromPosition(true) then subtracts the
		// selected seat's card cost and clears that icon.
		if(uci.Parameter != null) {
			SetPosition(null, _group, ParseOrderFromPositionObj(go));
			ClearSelectFromPosition(true);

			if(currentSorting != null) {
				// Replays the sort so the released card is ordered among the unplaced cards;
				// ModeNotAffectedOnNextTime precedes each replay in this class.
				currentSorting.ModeNotAffectedOnNextTime();
				currentSorting.Play();
			}
		}


	}

	public void EventClickCharacterList(GameObject go) {
		if(go == null) {
			return;
		}
		UICardIcon uci = go.GetComponent<UICardIcon>();
		OwnCardData ocd = uci.Parameter as OwnCardData;
		// Selects a list card and fills the detail area with its artwork, fields, soldier list and
		// weapon icon.
		UnityEngine.Debug.Log(string.Format("{0}::EventClickCharacterList - {1}({2}) => card item '{3}': {4}", this.ToString(), go.name, ocd.Id, ocd.CardItem.id, ocd.CardItem.name));

		if(selectFromCharacterList != null) {
			selectFromCharacterList.selected = false;
		}
		uci.selected = true;

		if(largeCardIcon != null) {
			var cardItem = ocd.GetCardItem();
			if(cardItem != null) {
				var largeIconName = cardItem.GetLargeIconFileName();
				// Releases the previous artwork only when the file changes, so clicking the same
				// card twice keeps it loaded.
				if(!string.IsNullOrEmpty(LastLargeIconName) && LastLargeIconName != largeIconName) {
					var lastlist = new List<string>(); lastlist.Add(LastLargeIconName);
					FileLoader.Release(lastlist);
				}
				LastLargeIconName = largeIconName;
				largeCardIcon.Bind(ocd);
			}
		}
		if(field != null) {
			field.Bind(ocd.CardItem);
		}
		if(soldierList != null) {
			soldierList.HeroCharacterCard = ocd;
		}

		if(EquipIcon != null) {
			// The equip icon is shown only when the card has a weapon equipped.
			var weapen = ocd.Equip(CharacterEquip.Weapon);
			if(weapen != null) {
				NGUITools.SetActive(EquipIcon.gameObject, true);
				EquipIcon.Bind(weapen);
			}
			else {
				NGUITools.SetActive(EquipIcon.gameObject, false);
			}
		}

		this.selectCardData = ocd;
		selectFromCharacterList = uci;
	}


	private int _cost;
	/// <summary>
	/// Clamped at 0 on every write, e.g. subtracting 5 from 3 stores 0; each write reprints the
	/// label with the current _costMax.
	/// </summary>
	private int cost {
		get { return _cost; }
		set {
			_cost = value;
			if(_cost < 0) {
				_cost = 0;
			}
			if(labelValueCost != null) {
				labelValueCost.text = string.Format(COST_FORMAT, _cost, _costMax);
			}
		}
	}

	private int _costMax;
	/// <summary>
	/// Clamped at 0 like cost; RenderCostMax fills it from playerData.FormationMaxCost.
	/// </summary>
	private int costMax {
		get { return _costMax; }
		set {
			_costMax = value;
			if(_costMax < 0) {
				_costMax = 0;
			}
			if(labelValueCost != null) {
				labelValueCost.text = string.Format(COST_FORMAT, _cost, _costMax);
			}
		}
	}

	/// <summary>
	/// Returns, in list order, the list icons whose card matches one of cardDatas by reference; the
	/// break adds each icon at most once. Returns an empty array when there is nothing to search.
	/// </summary>
	private UICardIcon[] FindCardsFromCharacterList(params OwnCardData[] cardDatas) {
		if(scrollViewBox != null && cardDatas != null && cardDatas.Length > 0 && scrollViewBox.GetElementCount() > 0) {
			var uciList = new List<UICardIcon>();

			for(int i=0; i<scrollViewBox.GetElementCount(); i++) {
				var character = scrollViewBox.GetElement(i);
				var uci = character.GetComponent<UICardIcon>();
				for(int j=0; j<cardDatas.Length; j++) if(uci.Parameter == cardDatas[j]) {
					uciList.Add(uci);
					break;
				}
			}

			return uciList.ToArray();
		}
		return new UICardIcon[0];
	}

	#endregion

	#region Private or Protected Methods


	/// <summary>
	/// Unlinks every seat and resets the linked card's prompt. Keys are copied to an array first
	/// because changing values while enumerating Keys would invalidate the enumerator.
	/// </summary>
	private void ClearPositionsMatchCharacterListValue() {
		foreach(var key in relatePositionsAndCharacterListDic.Keys.ToArray()) {
			var value = relatePositionsAndCharacterListDic[key] as UICardIcon;
			if(value != null) {
				value.prompt = UICardIcon.Prompt.None;
			}
			relatePositionsAndCharacterListDic[key] = null;
		}
	}

	/// <summary>
	/// With isFully false both selections are only deselected; with true the icons are also cleared
	/// and the seat card's cost subtracted.
	/// </summary>
	private void ClearAllSelect(bool isFully) {
		ClearSelectFromCharacterList(isFully);
		ClearSelectFromPosition(isFully);
	}

	private void ClearSelectFromCharacterList(bool isfully) {
		if(selectFromCharacterList != null) {
			if(isfully) {
				selectFromCharacterList.Clear();
			}
			selectFromCharacterList.selected = false;
		}
		selectFromCharacterList = null;
	}

	private void ClearSelectFromPosition(bool isfully) {
		// A full clear removes the seat card's cost from the running total before the icon loses
		// its card.
		if(selectFromPosition != null) {
			/* check & refresh cost */ {
				if(isfully) {
					if(selectFromPosition.Parameter != null) {
						cost -= (selectFromPosition.Parameter as OwnCardData).CardItem.cost;
					}
				}
			}
			if(isfully) {
				selectFromPosition.Clear();
			}
			selectFromPosition.selected = false;
		}
		selectFromPosition = null;
		// Resetting selectOrder to 0 makes SetPosition ignore it until another seat is clicked.
		selectOrder = 0;
	}

	/// <summary>
	/// Strips the prefix and parses the rest, e.g. "Team3" gives 3. Returns 0 when there is no
	/// popup or no value, and logs an error when the rest is not a number.
	/// </summary>
	private int GetCurrentTeamGroupNo() {
		var cur = 0;
		if(teamPopupList != null && !string.IsNullOrEmpty(teamPopupList.value)) {
			var temp = teamPopupList.value.Substring(POPUP_VALUE_PREFIX.Length);
			if(!int.TryParse(temp, out cur)) {
				UnityEngine.Debug.LogError(string.Format("{0}::GetCurrentTeamGroupNo - parse error for '{1}'", this.ToString(), temp));
			}
		}
		return cur;
	}

	private FormationGroup GetCurrentTeamGroup() {
		return EnumUtils.GetEnumValue<FormationGroup>(GetCurrentTeamGroupNo());
	}

	/// <summary>
	/// Seats are named by their order, e.g. "3" gives 3; a name that is not a number gives 0.
	/// </summary>
	private int ParseOrderFromPositionObj(GameObject go) {
		int order = 0;
		if(go != null) {
			int.TryParse(go.name, out order);
		}
		return order;
	}

	private void SetPosition(OwnCardData oc, FormationGroup g, int order) {
		UnityEngine.Debug.Log(string.Format("{0}::SetPosition - card data '{1}', group '{2}', order '{3}'", this.ToString(), (oc != null ? oc.Id.ToString() : "null"), g, order));
		// Unknow groups and order 0 are ignored. Otherwise the card goes to teams[group -
		// 1][order], e.g. group 2 with order 3 writes teams[1][3], and then onChangePosition is
		// raised.
		if(g != FormationGroup.Unknow && order > 0) {
			teams[(int)g - 1][order] = oc;
			if(onChangePosition != null) {
				onChangePosition(g, order, oc);
			}
		}
	}

	private List<UICardIcon> _PositionCardList = null;
	/// <summary>
	/// Cached on the first call, so seats must already be registered by RealInit; later dictionary
	/// writes change only values, never keys.
	/// </summary>
	private List<UICardIcon> GetPositionCardList() {
		if(_PositionCardList == null) {
			_PositionCardList = new List<UICardIcon>(relatePositionsAndCharacterListDic.Keys);
		}
		return _PositionCardList;
	}

	private int CurrentPositionCostTotals() {
		int result = 0;
		GetPositionCardList().ForEach(o=>{
			var data = o.Parameter as OwnCardData;
			if(data != null) {
				result += data.CardItem.cost;
			}
		});
		return result;
	}

	private void AttachCommonSortFilter(ExampleSort sort) {
		if(sort != null) {
			// Adds a level-99 filter that picks out list icons holding a card with the Formation
			// prompt, the prompt set on cards placed in the shown team.
			sort.SetFilterLevel(99, delegate(Transform t) {
				UICardIcon uci = t.GetComponent<UICardIcon>();
				if(uci != null && uci.Parameter != null) {
					return uci.prompt == UICardIcon.Prompt.Formation;
				}
				return false;
			});
		}
	}

	#endregion

	#region Public Methods
	/// <summary>
	/// Must run before rendering is meaningful: it assigns the character list, master and teams,
	/// whose setters raise the dirty flags OnKeepUpdate consumes. Each save callback starts a save
	/// that only logs its result, then calls GameEvents.AlphaWait(null).
	/// </summary>
	public virtual void Bind() {
		UnityEngine.Debug.Log(string.Format("{0}::Bind", this.ToString()));

		var fc = GetCollection<FormationCollection>();
		var yourCharacterCollection = GetCollection<OwnCardCollection> ();
		yourCharacterList = yourCharacterCollection.FindAll (oc => {
			return oc.CardItem != null && oc.CardItem.cardType == 10;
		});

		onChangePosition = delegate(FormationGroup g, int order, OwnCardData oc) {
			fc.SavePosition(g, order, oc, (bool r)=>{
				UnityEngine.Debug.Log(string.Format("{0} - save position '{1}'", this.ToString(), r));
			});
			GameEvents.AlphaWait(null);
		};
		
		onChangeMaster = delegate(FormationGroup g) {
			fc.SaveMasterGroup(g, (bool r)=>{
				UnityEngine.Debug.Log(string.Format("{0} - save master group '{1}'", this.ToString(), r));
			});
			GameEvents.AlphaWait(null);
		};

		// get & reset master team group
		master = fc.MasterGroup;

		// init teams
		var enumItems = EnumUtils.GetEnumValues<FormationGroup>();
		foreach(var item in enumItems) {
			// Unknow has no team slot; each other group gets its dictionary from the collection
			// through SetTeamData.
			if(item == FormationGroup.Unknow) continue;
			// get team info
			SetTeamData(item, fc.GetTeamDic(item));
		}

		onBack = delegate() {};

	}

	/// <summary>
	/// Re-clicks the selected list card to refresh the detail area; with no selection it passes
	/// null, which EventClickCharacterList ignores.
	/// </summary>
	void OnEnables() {
		if(isFullyDone) {
			EventClickCharacterList(selectFromCharacterList != null ? selectFromCharacterList.gameObject : null);
		}
	}

	/// <summary>
	/// Stores the given dictionary by reference and flags a team redraw. Returns false for Unknow,
	/// for null data, or for a group past the end of the array.
	/// </summary>
	public bool SetTeamData(FormationGroup g, Dictionary<int, OwnCardData> teamDataDic) {
		if(g != FormationGroup.Unknow && teamDataDic != null) {
			var index = (int)g - 1;
			if(index < teams.Length) {
				teams[index] = teamDataDic;
				playOnceTeam = true;
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Returns the live dictionary, not a copy, or null for Unknow or an out-of-range group.
	/// </summary>
	public Dictionary<int, OwnCardData> GetTeamData(FormationGroup g) {
		if(g != FormationGroup.Unknow) {
			var index = (int)g - 1;
			if(index < teams.Length) {
				return teams[index];
			}
		}
		return null;
	}
	#endregion

	#region Private or Protected Methods
	/// <summary>
	/// Shows the leader sprite when true and the first-seat sprite otherwise; it does nothing if
	/// the sprite was not found.
	/// </summary>
	protected void ChangeFirstBecomeLeader(bool s) {
		if(fristPositionStatus == null) {
			return;
		}
		if(s) {
			fristPositionStatus.spriteName = "ui_team_glassbg_leader";
		}
		else {
			fristPositionStatus.spriteName = "ui_team_glassbg_1st";
		}
	}
	#endregion
	#region Pansheet implement
	/// <summary>
	/// Finds child widgets by path, and any that is missing stays null and is skipped where used.
	/// Each seat icon gets click handlers and an empty link entry. Both sorts get a value fetcher
	/// (rarity or level) and the shared filter, and rarity becomes the current sort.
	/// </summary>
	protected override void RealInit ()
	{
		scrollViewBox = transform.FindChildComponent<ExampleScrollViewBox>("List");
		if(scrollViewBox != null) {
			scrollViewBox.Clear();
		}
		
		largeCardIcon = transform.FindChildComponent<UICardIcon>("Informations/artwork");
		field = transform.FindChildComponent<UIField>("Informations/SimpleProperty");
		soldierList = transform.FindChildComponent<SimpleSoldierListView>("Informations/SoldierList");
		EquipIcon = transform.FindChildComponent<UICardIcon>("Informations/Equip");
		
		teamPopupList = transform.FindChildComponent<UIPopupList>("TeamPopupList");
		fristPositionStatus = transform.FindChildComponent<UISprite>("Teams/SeatHeadStatus");
		
		labelValueCost = transform.FindChildComponent<UILabel>("Cost/label_value");
		
		var teamF = transform.Find("Teams");
		if(teamF != null) {
			
			var uciF = teamF.GetComponentsInChildren<UICardIcon>(true);
			foreach(var uci in uciF) {
				uci.eventListener.onClick = EventClickTeamPosition;
				uci.eventListener.onDoubleClick = EventDoubleClickTeamPosition;
				relatePositionsAndCharacterListDic.Add(uci, null);
			}
		}
		raritySort = transform.FindChildComponent<ExampleSort>("Features/sorts/1");
		if(raritySort != null) {
			raritySort.onFetchElementValue = delegate(Transform t) {
				UICardIcon uci = t.GetComponent<UICardIcon>();
				OwnCardData cardData = uci.Parameter as OwnCardData;
				if(cardData != null && cardData.CardItem != null) {
					return cardData.CardItem.rarity;
				}
				return 0;
			};
			AttachCommonSortFilter(raritySort);
			currentSorting = raritySort;
		}
		lvSort = transform.FindChildComponent<ExampleSort>("Features/sorts/2");
		if (lvSort != null) {
			lvSort.onFetchElementValue = delegate(Transform t) {
				UICardIcon uci = t.GetComponent<UICardIcon>();
				OwnCardData cardData = uci.Parameter as OwnCardData;
				if (cardData != null) {
					return cardData.Lv;
				}
				return 0;
			};
			AttachCommonSortFilter(lvSort);
		}
	}
	/// <summary>
	/// Attaching runs first, then the one-shot renders in this order: list, cost cap, team, leader
	/// mark. The list must exist before RenderTeam can find and mark list icons of seated cards.
	/// </summary>
	protected override void OnKeepUpdate ()
	{
		AttachPositionFromCharacterList();
		
		if(playOnceCharacterList) {
			RenderCharacterList();
			playOnceCharacterList = false;
		}
		if(playOnceCostMax) {
			RenderCostMax();
			playOnceCostMax = false;
		} 
		
		if(playOnceTeam) {
			// Unknow means no group has been chosen yet, so the master team is shown, and the
			// popup is set to e.g. "Team1" for group 1.
			if(_group == FormationGroup.Unknow) {
				_group = master;
			}
			var temp = ((int)_group);
			if(temp > 0 && teamPopupList != null) {
				teamPopupList.value = POPUP_VALUE_PREFIX + temp.ToString();
			}
			RenderTeam(_group);
			playOnceTeam = false;
		}
		if(playOnceMasterMark) {
			RenderMasterMark();
			playOnceMasterMark = false;
		}
		
		
		// The card info panel is hidden once it reports fully done, and this happens only once.
		if(PanelCardInfo.IsAwake && waitPanelCardInfoInit && PanelCardInfo.Instance.isFullyDone) {
			PanelCardInfo.Instance.Hide();
			waitPanelCardInfoInit = false;
			UnityEngine.Debug.Log(string.Format("{0} - wait panel card info is complete.", this.ToString()));
		}
	}

	/// <summary>
	/// Acts once both a seat and a list card are selected. The same card does nothing. A card whose
	/// item name matches any seated card shows a dialogue, unless it is replacing a same-named card
	/// in this seat. Exceeding the cap shows another dialogue. Worked cost: total 10, outgoing card
	/// 3, incoming 5 gives 12, allowed only if costMax is at least 12.
	/// </summary>
	void AttachPositionFromCharacterList() {
		if(selectFromCharacterList != null && selectFromPosition != null) {
			// pickup origin position card and select character list card
			OwnCardData oriPositionCardData = selectFromPosition.Parameter as OwnCardData;
			OwnCardData targetCardData = selectFromCharacterList.Parameter as OwnCardData;
			
			if(targetCardData == null) {
				UnityEngine.Debug.LogError(string.Format("{0}::AttachPositionFromCharacterList - missing target card data.", this.ToString()));
			}
			
			// repeat attaching should be just cancel - handle in the first
			if(oriPositionCardData == targetCardData) {
				return;
			}
			
			// same SN or the same item card should be ignored - handle in the second
			var ignore0 = false;
			if(oriPositionCardData != null && oriPositionCardData.CardItem.name == targetCardData.CardItem.name) {
				ignore0 = true;
			}
			else {
				ignore0 = GetPositionCardList().TrueForAll(o=>(o.Parameter != targetCardData) && (o.Parameter != null ? ((o.Parameter as OwnCardData).CardItem.name != targetCardData.CardItem.name) : true));
				if(!ignore0) {
					DialogueWindowTable.ShowDialogue(DialogueWindowTable.Dialogue.Formation_Has_Exist_Character, DialogueWindowTable.DefaultTriggerDic);
					// cancel attach
					ClearAllSelect(false);
					return;
				}
			}

			var ignore1 = false;
			int expectedCost = 0;
			if(oriPositionCardData != null) {
				expectedCost = cost - oriPositionCardData.CardItem.cost + targetCardData.CardItem.cost;
			}
			else {
				expectedCost = cost + targetCardData.CardItem.cost;
			}
			ignore1 = expectedCost <= costMax;
			if(!ignore1) {
				DialogueWindowTable.ShowDialogue(DialogueWindowTable.Dialogue.Formation_Not_Enough_Cost_Tip, DialogueWindowTable.DefaultTriggerDic);
				// cancel attach
				ClearAllSelect(false);
				return;
			}
			if(oriPositionCardData != null) {
				// The outgoing cost is taken off here and the incoming cost added in the attach
				// block.
				cost -= oriPositionCardData.CardItem.cost;
			}
			
			// check the follows
			ignore0 &= ignore1;
			// CanTeamUp returns true here; subclasses can override it to veto the attach.
			ignore0 &= CanTeamUp(targetCardData);
			
			// attach
			if(ignore0) {
				// The seat's previous list card loses its Formation prompt before the seat is
				// linked to the new one.
				if(relatePositionsAndCharacterListDic[selectFromPosition] != null) {
					relatePositionsAndCharacterListDic[selectFromPosition].prompt = UICardIcon.Prompt.None;
				}
				cost += targetCardData.CardItem.cost;
				selectFromPosition.Bind(targetCardData);
				BindCardIconExtended(selectFromPosition, (targetCardData));
				SetPosition(targetCardData, _group, selectOrder);
				selectFromCharacterList.prompt = UICardIcon.Prompt.Formation;
				relatePositionsAndCharacterListDic[selectFromPosition] = selectFromCharacterList;

				if(currentSorting != null) {
					currentSorting.ModeNotAffectedOnNextTime();
					currentSorting.Play();
				}
			}
			
			// clear select
			ClearAllSelect(false);
		}
	}

	protected virtual bool CheckPositionFromCharacterListExtended() {
		return true;
	}

	/// <summary>
	/// Raises onChangeMaster with master on every call, so each master assignment gets saved; the
	/// leader sprite shows only when the popup group is the master.
	/// </summary>
	private void RenderMasterMark() {
		var temp = GetCurrentTeamGroup();
		var isAsMaster = temp == master;
		UnityEngine.Debug.Log(string.Format("{0}::RenderMasterMark - {1}", this.ToString(), isAsMaster));
		if(onChangeMaster != null) {
			onChangeMaster(master);
		}
		ChangeFirstBecomeLeader(isAsMaster);
	}
	
	/// <summary>
	/// Rebuilds the seats for group g. It zeroes cost, clears selections and links, binds each
	/// numbered seat from the team dictionary while summing costs, then marks and links the list
	/// icons of seated cards. Index 0 only logs an error.
	/// </summary>
	protected void RenderTeam(FormationGroup g) {
		UnityEngine.Debug.Log(string.Format("{0}::RenderTeam - '{1}'", this.ToString(), g));
		int index = (int)g;
		if (index > 0) {
			int order = 0;
			var dic = teams[index - 1];
			/* renew cost */ {
				cost = 0;
				// force clear all selected, cancel selected card from character list
				ClearAllSelect(false);
				// force clear all position relate to character card, and by the way, refresh character cards
				ClearPositionsMatchCharacterListValue();
				// active or non-activ first icon
				ChangeFirstBecomeLeader(g == master);
			}
			// set position and refresh cost
			GetPositionCardList().ForEach(o=>{
				int.TryParse(o.name, out order);
				if(order > 0) {
					// Seats with no entry, or a null entry, are cleared.
					var ocd = dic.ContainsKey(order) ? dic[order] : null;
					if(ocd != null) {
						o.Bind(ocd);
						BindCardIconExtended(o, ocd);
						cost += ocd.CardItem.cost;
					} 
					else {
						o.Clear();
					}
				}
			});
			
			// has character card in this position
			var temp = dic.Values;
			if(temp.Count > 0) {
				// List icons are matched to seated cards by reference, and each match is linked to
				// the seat holding the same card.
				var cards = FindCardsFromCharacterList(new List<OwnCardData>(dic.Values).ToArray());
				for(int i=0; i<cards.Length; i++) {
					// set character card value-'prompt'
					cards[i].prompt = UICardIcon.Prompt.Formation;

					// set the target UICardIcon as represent of position value-'relatePositionsAndCharacterListDic'
					var value = GetPositionCardList().Find(o=>o.Parameter == cards[i].Parameter);
					if(value != null) {
						relatePositionsAndCharacterListDic[value] = cards[i];
					}
				}
			}
			
			// without any character item selected
			if(currentSorting != null) {
				currentSorting.ModeNotAffectedOnNextTime();
				currentSorting.Play();
				// With no list card selected, the first element after sorting, or the first in the
				// scroll box, is clicked to fill the detail area.
				if(selectFromCharacterList == null) {
					var first = currentSorting.GetElement(0);
					if(first != null) {
						EventClickCharacterList(first.gameObject);
					}
				}
			} else if (selectFromCharacterList == null && scrollViewBox != null) {
				var first = scrollViewBox.GetElement(0);
				if(first != null) {
					EventClickCharacterList(first.gameObject);
				}
			}
		} else {
			UnityEngine.Debug.LogError(string.Format("{0}::RenderTeam - error '{1}'.", this.ToString(), g));
		}
	}

	protected virtual bool CanTeamUp(OwnCardData ownCard) {
		return true;
	}

	/// <summary>
	/// Every flag starts true, so the first OnKeepUpdate renders everything and later waits to hide
	/// the card info panel.
	/// </summary>
	private bool waitPanelCardInfoInit = true;
	private bool playOnceMasterMark = true;
	private bool playOnceCostMax = true;
	protected bool playOnceCharacterList = true;
	private void RenderCostMax() {
		if(playerData != null) {
			costMax = playerData.FormationMaxCost;
		}
	}
	
	/// <summary>
	/// Reuses existing scroll elements by index and creates new ones past the end, binds each card,
	/// then hides the surplus. E.g. with 8 elements and 5 cards, elements 0–4 are bound and shown
	/// and 5–7 are hidden.
	/// </summary>
	private void RenderCharacterList() {
		UnityEngine.Debug.Log(string.Format("{0}::RenderCharacterList", this.ToString()));
		if(yourCharacterList != null && scrollViewBox != null) {
			UICardIcon oriUci = null;
			int remainElementTotal = scrollViewBox.GetElementCount() - yourCharacterList.Count;
			for(int i=0; i<yourCharacterList.Count; i++) {
				OwnCardData ocd = yourCharacterList[i];
				Transform element = scrollViewBox.GetElement(i);
				if(element != null) {
					oriUci = element.GetComponent<UICardIcon>();
					// A reused element keeps any click handler it already has, and hidden ones are
					// reactivated.
					if(oriUci.eventListener.onClick == null) {
						oriUci.eventListener.onClick = EventClickCharacterList;
					}
					if(!oriUci.gameObject.activeSelf) {
						NGUITools.SetActive(oriUci.gameObject, true);
					}
				}
				else {
					oriUci = AddNewCharacterItem(i);
					oriUci.eventListener.onClick = EventClickCharacterList;
					oriUci.CheckInitValid();
					scrollViewBox.AddElement(oriUci.transform);
				}
				oriUci.Bind(ocd);
				BindCardIconExtended(oriUci, ocd);
				oriUci.RefreshImmediate();
			}
			scrollViewBox.RefreshImmediate();
			// hide other element
			if(remainElementTotal > 0) {
				for(int i= scrollViewBox.GetElementCount() - remainElementTotal; i< scrollViewBox.GetElementCount(); i++) {
					Transform element = scrollViewBox.GetElement(i);
					if(element != null) {
						NGUITools.SetActive(element.gameObject, false);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// The new child is named by its index; subclasses can supply a different icon.
	/// </summary>
	protected virtual UICardIcon AddNewCharacterItem(int index) {
		var r = gameObject.AddNewChild<UICardIcon>(index.ToString(), false);
		return r;
	}

	/// <summary>
	/// Hook for subclasses, called after each seat or list icon is bound in this class.
	/// </summary>
	protected virtual void BindCardIconExtended(UICardIcon uci, OwnCardData ocd) {}

	#endregion

	#region IGamePanel implement
	/// <summary>
	/// The explicit IGamePanel members forward to the base panel's own members.
	/// </summary>
	void IGamePanel.Init() {
		Init();
	}

	Coroutine IGamePanel.StartCoroutine(IEnumerator routine) {
		return base.StartCoroutine(routine);
	}

	Coroutine IGamePanel.StartCoroutine(string methodName) {
		return base.StartCoroutine(methodName);
	}

	Coroutine IGamePanel.StartCoroutine(string methodName, object parameter) {
		return base.StartCoroutine(methodName, parameter);
	}

	GameObject IGamePanel.gameObject {
		get { return base.gameObject; }
	}

	bool IGamePanel.IsInitialized {
		get { return IsInitialized; }
	}
	#endregion
}
