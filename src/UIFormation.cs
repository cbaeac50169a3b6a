/*
 * Builds or reuses the four child parts of a team formation screen: a cost display, a
 * leader-status sprite, a team popup list and a group of teams. Init must run first. It loads the
 * prefab templates from Resources, instantiates any part that isn't already a child, wires the
 * cost-click and popup-change handlers, and fills SeatList. Reposition then names the teams, shows
 * only the selected one, lists their names in the popup and hooks each seat's click. Changing the
 * popup switches the visible team and recomputes its total cost, and clicking the cost marks the
 * team's first seat as leader.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using CardDefense;
using static CardDefense.CardTable;
using System.Linq;
using Renmeto.UnityEngine.NGUI.Extensions;
using UnityEngine;

/// <summary>
/// Parts are stored under the string name of their Composition member in Init and read back by the
/// enum member in DefaultPosition, so member names must match the child object names.
/// </summary>
public class UIFormation : UIBaseView<UIFormation.Composition> {
	public enum Composition {
		[Description("隊伍選擇")]
		TeamPopupList,
		[Description("花費")]
		Cost,
		[Description("隊伍列")]
		Teams,
		[Description("隊長狀態")]
		SeatHeadStatus,
	}

	public const string RESOURCE_TEAMS = "Game/Team/DecorationPrefabs/Teams";
	public const string RESOURCE_TEAM = "Game/Team/DecorationPrefabs/Team";
	public static readonly string RESOURCE_COST = "Prefabs/Cards/UICost";
	public const string RESOURCE_POPUPLIST = "Prefabs/PopupList";
	public const string RESOURCE_SEATHEADSTATUS = "Game/Team/SeatHeadStatus";
	/// <summary>
	/// Reposition names teams with this prefix plus a 1-based index (Team1, Team2, …). The popup
	/// shows these names, and the popup handler finds the team child by them.
	/// </summary>
	public const string KEYWORD_VALUE = "Team";
	/// <summary>
	/// A seat with ItemId 1 carries either this name or KEYWORD_FIRSTSEAT_NOT_LEADER, and the
	/// leader is recognised only by this name.
	/// </summary>
	public const string KEYWORD_FIRSTSEAT_LEADER = "Leader";
	public const string KEYWORD_FIRSTSEAT_NOT_LEADER = "1st";
	// Resource
	public const string RESOURCE_DECORATION_ATLAS = "Atlases/CardDecorationAtlas";

	// 模塊
	public UIGroup TeamModule;
	public UIGroup TeamsModule;
	public UICost CostModule;
	public UIPopupList TeamPopupListModule;

	// Data Model
	public bool StartPlayFormation { get; set; } // 開始進入遊戲，設置特殊標記不能使用UI介面排序
	/// <summary>
	/// Reposition rebuilds TeamsGroup only when its Items count differs from this value.
	/// </summary>
	public int Teams; // Team count

	// Reposition Flags
	public bool DefaultPositionNow;

	public UICost Cost { get; private set; }
	public UISprite SeatHeadStatus { get; private set; }
	public UIPopupList TeamPopupList { get; private set; }
	public UIGroup TeamsGroup { get; private set; }

	/// <summary>
	/// Set by the popup handler; while null, Reposition shows only the first team.
	/// </summary>
	public GameObject SelectTeam;
	public GameObject SelectSeat;
	/// <summary>
	/// Seats of every team, without duplicates; entries for destroyed seats are pruned at the end
	/// of Reposition.
	/// </summary>
	List<GameObject> _seatList = new List<GameObject>();
	public List<GameObject> SeatList { get { return _seatList; } }
	public GameObject LeaderSeat { get; set; }
	EventDelegate _eventTeampopupOnChange;
	public CanSelectItem canSelectItem;
	public OnSelectItem onSelectItem;
	public delegate bool CanSelectItem(UIItem item);
	public delegate void OnSelectItem(UIItem item);
	/// <summary>
	/// "Leader" and "1st" both name the first seat but map to different numbers, 0 and 1.
	/// </summary>
	static Dictionary<string, int> _seatFlagDic = new Dictionary<string, int>() { { KEYWORD_FIRSTSEAT_LEADER, 0 }, { KEYWORD_FIRSTSEAT_NOT_LEADER, 1 }, { "2nd", 2 }, { "3rd", 3 }, { "4th", 4 } };
	public static Dictionary<string, int> SeatFlagDic {
		get { return _seatFlagDic; }
	}

	protected override void Update() {
		// One-shot flag: the positions are applied on the next frame and the flag is cleared so
		// they are not reapplied every frame.
		if (DefaultPositionNow) {
			DefaultPosition();
			DefaultPositionNow = false;
		}
		base.Update();
	}

	/// <summary>
	/// canSelectItem acts as a veto: when it returns false, SelectSeat stays unchanged and
	/// onSelectItem is not called. With no veto delegate, every click is accepted.
	/// </summary>
	private void EventOnSelectSeat(UIItem item) {
		if (canSelectItem != null) {
			// 如果return TRUE則可以選取
			if (!canSelectItem(item)) {
				return;
			}
		}

		SelectSeat = item.gameObject;

		if (onSelectItem != null) {
			onSelectItem(item);
		}
	}

	/// <summary>
	/// Requires SelectTeam to be set. Only a first seat (ItemId 1) that holds a value and a
	/// non-default head sculpture can become leader; the previous leader is renamed back to "1st".
	/// </summary>
	void EventCostOnClickForLeaderTeam(UIItem item) {
		UIGroup team = SelectTeam.GetComponent<UIGroup>();
		GameObject seat1st = team.ItemList.Find(game => {
			int itemId = game.GetComponent<UIItem>().ItemId;
			return (itemId == 1);
		});
		if (seat1st != null) {
			UIHeadSculpture seat1stHeadSculpture = seat1st.GetComponent<UIHeadSculpture>();
			UIItem seatUIitem = seat1st.GetComponent<UIItem>();
			if (seat1stHeadSculpture.IsDefault) {
				return;
			}
			if (seatUIitem.HasValue == false) {
				return;
			}
			if (LeaderSeat != seat1st) {
				if (LeaderSeat != null) {
					LeaderSeat.GetComponent<UIItem>().ItemName = KEYWORD_FIRSTSEAT_NOT_LEADER;
				}
				seatUIitem.ItemName = KEYWORD_FIRSTSEAT_LEADER;
				LeaderSeat = seat1st;
				SeatHeadStatus.spriteName = "ui_team_glassbg_leader";
			}
			return;
		}
		// Reached only when the selected team has no seat with ItemId 1.
		Debug.LogError(string.Format("the '{0}' first seat is null ", team.name));
	}

	/// <summary>
	/// Finds the TeamsGroup child whose name equals the popup value, hides every team, shows that
	/// one and sums the cost of its filled seats. For example, seats costing 3 and 5 plus an empty
	/// seat give renderCost 8. If no child matches, only StartPlayFormation is cleared.
	/// </summary>
	public void EventTeamPopupListOnSelectChange() {
		if (TeamPopupList != null && TeamsGroup != null) {
			int totalCost = 0;
			Transform teamTransform = TeamsGroup.transform.Find(TeamPopupList.value);
			StartPlayFormation = false;
			if (teamTransform != null) {
				SelectTeam = teamTransform.gameObject;
				foreach (Transform iter in TeamsGroup.transform) {
					if (iter.gameObject.activeInHierarchy) {
						iter.gameObject.SetActive(false);
					}
				}
				SelectTeam.SetActive(true);
				// Starts from the non-leader sprite; the seat loop switches it back if the team's
				// first seat is named "Leader".
				SeatHeadStatus.spriteName = "ui_team_glassbg_1st";
				UIGroup Team = SelectTeam.GetComponent<UIGroup>();
				ForeachTeamSeat(Team, (GameObject seat, UIItem item) => {
					if (item.ItemId == 1 && item.ItemName == KEYWORD_FIRSTSEAT_LEADER) {
						SeatHeadStatus.spriteName = "ui_team_glassbg_leader";
						LeaderSeat = seat.gameObject;
					}

					if (item.HasValue == true) {
						Item cardItem = item.GetItemValue<Item>();
						totalCost += cardItem.cost;
					}
				});
				Cost.renderCost = totalCost;
			}
		}
	}

	/// <summary>
	/// Can be called more than once: existing children are reused by name, and each handler is
	/// added only if it is not already registered.
	/// </summary>
	public override void Init() {
		name = "FormationLayout";

		// 初始化模塊
		if (TeamModule == null) {
			TeamModule = Resources.Load<UIGroup>(RESOURCE_TEAM);
		}
		if (TeamsModule == null) {
			TeamsModule = Resources.Load<UIGroup>(RESOURCE_TEAMS);
		}
		if (CostModule == null) {
			CostModule = Resources.Load<UICost>(RESOURCE_COST);
		}
		if (TeamPopupListModule == null) {
			TeamPopupListModule = Resources.Load<UIPopupList>(RESOURCE_POPUPLIST);
		}

		if (_eventTeampopupOnChange == null) {
			// The delegate refers to its target by method name, so that method must keep this
			// exact name.
			_eventTeampopupOnChange = new EventDelegate(this, "EventTeamPopupListOnSelectChange");
		}

		string composition;               // Reference
		Transform compositionTransform; // Result (預存變數)

        // Composition Cost 初始化
		composition = Composition.Cost.ToString();
		compositionTransform = transform.Find(composition);
		if (compositionTransform == null) {
			compositionTransform = (UnityEngine.Object.Instantiate(CostModule.transform) as Transform);
			compositionTransform.name = composition;
		}
		Cost = compositionTransform.GetComponent<UICost>();
		// The collider is sized to the cost background so that clicks on it reach the
		// leader-selection handler.
		BoxCollider boxCost = Cost.gameObject.AddMissingComponent<BoxCollider>();
		boxCost.Resized(Cost.Background);
		UIItem itemCost = Cost.GetComponent<UIItem>();
		if (itemCost == null) {
			itemCost = Cost.gameObject.AddComponent<UIItem>();
		}
		if (itemCost.ContainActions(UIItem.Trigger.OnClick, EventCostOnClickForLeaderTeam) == false) {
			itemCost.AddAction(UIItem.Trigger.OnClick, EventCostOnClickForLeaderTeam);
		}
		this[composition] = compositionTransform;


		// Composition Seat head status 初始化
		composition = Composition.SeatHeadStatus.ToString();
		compositionTransform = LoadResources(composition, RESOURCE_SEATHEADSTATUS);
		compositionTransform.name = composition;
		SeatHeadStatus = compositionTransform.GetComponent<UISprite>();
		this[composition] = compositionTransform;

		// Composition TeamPopupList 初始化
		composition = Composition.TeamPopupList.ToString();
		compositionTransform = transform.Find(composition);
		if (compositionTransform == null) {
			compositionTransform = (UnityEngine.Object.Instantiate(TeamPopupListModule.transform) as Transform);
			compositionTransform.name = composition;
		}
		TeamPopupList = compositionTransform.GetComponent<UIPopupList>();
		// The popup starts empty; Reposition adds the team names.
		TeamPopupList.items.Clear();
		if(TeamPopupList.onChange.Contains(_eventTeampopupOnChange) == false) {
			TeamPopupList.onChange.Add(_eventTeampopupOnChange);
		}
		this[composition] = compositionTransform;

		// Composition Team列 初始化
		composition = Composition.Teams.ToString();
		compositionTransform = transform.Find(composition);
		if (compositionTransform == null) {
			compositionTransform = (UnityEngine.Object.Instantiate(TeamsModule.transform) as Transform);
			compositionTransform.name = composition;
		}
		TeamsGroup = compositionTransform.GetComponent<UIGroup>();
		TeamsGroup.Items = Teams;
		// The pending flag is cleared and Reposition is called directly, so ItemList already holds
		// the cloned teams when the loop below reads it.
		TeamsGroup.RepositionNow = false;
		TeamsGroup.CloneModule = TeamModule.gameObject;
		TeamsGroup.Reposition();
		TeamsGroup.ItemList.ForEach(team => {
			if (team.transform.childCount > 0) {
				foreach (Transform children in team.transform) {
					UIItem item = children.GetComponent<UIItem>();
					if (item.ItemId == 1) {
						// Every first seat starts as "1st", so no team has a leader until the cost
						// display is clicked.
						item.ItemName = KEYWORD_FIRSTSEAT_NOT_LEADER;
					}
					if (SeatList.Contains(children.gameObject) == false) {
						SeatList.Add(children.gameObject);
					}
				}
			}
		});
		this[composition] = compositionTransform;
		// Reposition and GetTeam depend on this flag.
		_IsInitialized = true;
	}

	public void DefaultPosition() {
		// Fixed local offsets, applied only to the parts that have been registered.
		if (Contains(Composition.SeatHeadStatus)) {
			this[Composition.SeatHeadStatus].localPosition = new Vector3(67, 128, 0);
		}
		if (Contains(Composition.TeamPopupList)) {
			this[Composition.TeamPopupList].localPosition = new Vector3(-6.5f, 280f);
		}
		if (Contains(Composition.Teams)) {
			this[Composition.Teams].localPosition = new Vector3(0, 250, 0);
		}
	}

	public override void Reposition() {
		// 沒有初始化過就不重整
		if (_IsInitialized == false) {
			return;
		}

		if (TeamsGroup != null) {
			// The group is rebuilt only when the team count has changed.
			if (TeamsGroup.Items != Teams) {
				TeamsGroup.Items = Teams;
				TeamsGroup.Reposition();
			}

			// id is incremented before use, so the first team is named Team1 and gets ItemId 1.
			int id = 0;
			TeamsGroup.ItemList.ForEach(team => {
				team.name = string.Format("{0}{1}", KEYWORD_VALUE, ++id);

				// With no selection, only the first team is shown and the popup is set to its
				// name; otherwise only SelectTeam stays active.
				if (SelectTeam == null) {
					if (id != 1) {
						team.SetActive(false);
					}
					else {
						TeamPopupList.value = team.name;
						team.SetActive(true);
					}
				}
				else if (SelectTeam == team) {
					team.SetActive(true);
				}
				else {
					team.SetActive(false);
				}

				UIItem itemScript = team.GetComponent<UIItem>();
				if (itemScript != null) {
					itemScript.ItemId = id;
					itemScript.ItemName = team.name;
				}

				// The Contains check keeps repeated Reposition calls from listing a name twice.
				if (TeamPopupList.items.Contains(team.name) == false) {
					TeamPopupList.items.Add(team.name);
				}

				// Team Item
				if (team.transform.childCount > 0) {
					foreach (Transform children in team.transform) {
						// Each seat gets a UIItem and a head sculpture if missing; the sculpture
						// is initialised once but repositioned on every call.
						UIItem Item = children.gameObject.AddMissingComponent<UIItem>();
						UIHeadSculpture Headsculpture = children.gameObject.AddMissingComponent<UIHeadSculpture>();
						if (Headsculpture.IsInitialized == false) {
							Headsculpture.Init();
						}
						Headsculpture.Reposition();

						if (Item.ContainActions(UIItem.Trigger.OnClick, EventOnSelectSeat) == false) {
							Item.AddAction(UIItem.Trigger.OnClick, EventOnSelectSeat);
						}

						if (SeatList.Contains(children.gameObject) == false) {
							SeatList.Add(children.gameObject);
						}
					}
				}
			});

			if (SeatList.Count > 0) {
				// Removes seats that Unity reports as destroyed.
				SeatList.RemoveAll(seat => {
					return (seat == null);
				});
			}
		}
		RepositionNow = false;
	}

	public UIGroup GetTeam(int teamNo) {
		if (_IsInitialized == false) {
			Init();
		}
		if (TeamsGroup != null) {
			// teamNo is 1-based; an out-of-range number gives null. For example, teamNo 0 means
			// index -1, which yields null.
			GameObject team = TeamsGroup.ItemList.ElementAtOrDefault(teamNo - 1);
			if (team != null) {
				return team.GetComponent<UIGroup>();
			}
		}
		return null;
	}

	public GameObject GetSeat(int teamNo, int seatNo) {
		UIGroup teamScript = GetTeam(teamNo);
		if (teamScript != null) {
			// seatNo is 1-based: seat 1 is child index 0.
			Transform result = teamScript.transform.GetChild(seatNo - 1);
			if (result != null) {
				return result.gameObject;
			}
		}
		return null;
	}

	/// <summary>
	/// Returns the TComp component of each seat, leaving out seats without one, or null when the
	/// team does not exist.
	/// </summary>
	public List<TComp> GetSeatList<TComp>(int teamNo)
		where TComp : MonoBehaviour {
		UIGroup teamScript = GetTeam(teamNo);
		if (teamScript != null) {
			List<TComp> result = teamScript.ItemList.Select(seat => {
				return seat.GetComponent<TComp>();
			}).ToList();
			result.RemoveAll(pred => {
				return (pred == null);
			});
			return result;
		}
		return null;
	}

	public void ForeachTeam(Action<UIGroup> action) {
		if (TeamsGroup != null && action != null) {
			TeamsGroup.ItemList.ForEach(team => {
				action(team.GetComponent<UIGroup>());
			});
		}
	}

	/// <summary>
	/// Visits the seats of all teams through SeatList, initialising the view first if needed.
	/// </summary>
	public void ForeachSeat(Action<GameObject, UIItem> action) {
		if (_IsInitialized == false) {
			Init();
		}
		if (SeatList != null && action != null) {
			SeatList.ForEach(seat => {
				action(seat, seat.GetComponent<UIItem>());
			});
		}
	}

	public void ForeachTeamSeat(UIGroup team, Action<GameObject, UIItem> action) {
		if (team != null && action != null) {
			// The team is initialised first so that its ItemList is filled before it is read.
			if (team.IsInitialized == false) {
				team.Init();
			}
			if (team.ItemList != null) {
				team.ItemList.ForEach(game => {
					action(game, game.GetComponent<UIItem>());
				});
			}
		}
	}

	/// <summary>
	/// Null means no such team; 0 means the team exists but no seat holds a card.
	/// </summary>
	public int? GetTeamCost(int teamNo) {
		return GetTeamCost(GetTeam(teamNo));
	}

	public int? GetTeamCost(UIGroup team) {
		if (team != null && team.ItemList != null) {
			int cost = 0;
			team.ForeachItem(uiitem => {
				if (uiitem.HasValue) {
					Item cardItem = uiitem.GetItemValue<Item>();
					cost += cardItem.cost;
				}
			});
			return cost;
		}
		return null;
	}

	/// <summary>
	/// For example, "3rd" gives 3 and "Leader" gives 0, while a null, empty or unknown flag gives
	/// -1.
	/// </summary>
	public static int GetSeatNumericValueByFlag(string flagName) {
		if (string.IsNullOrEmpty(flagName) == false) {
			if (SeatFlagDic.ContainsKey(flagName)) {
				return SeatFlagDic[flagName];
			}
		}
		return -1;
	}
}
