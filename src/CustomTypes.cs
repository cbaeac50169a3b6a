/*
 * Static helpers for screen changes, plus the parameter types they and the purchase handler send.
 * Most GameEvents methods build a TransformParameter and broadcast it under the key
 * "TransformHandler". The receiver of that key calls onBegin and onEnd around the change, and the
 * panels and callbacks are wired inside those two callbacks. The base helpers wrap the caller's
 * onEnd so that playerSwitch runs first. AlphaWait uses the same key to show a waiting overlay
 * that skips the fade-out.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using CardDefense;
using Renmeto.UnityEngine;
using Renmeto.UnityEngine.Extensions;
using UITable = CardDefense.DialogueWindowTable;

public class GameEvents{

	#region base
	/// <summary>
	/// A null player does nothing. When activeRemainPanel is false the remain panel's GameObject is
	/// destroyed, not hidden, so showing it again needs a new panel.
	/// </summary>
	public static void playerSwitch(Player player, bool active, bool activeRemainPanel){
		if(player != null){
			if(activeRemainPanel){
				player.CurrentRemainPanel.Show();
			}
			else{
				player.CurrentRemainPanel.gameObject.Destroy();
			}

			if(active){
				player.Show();
			}
			else
			{
				player.Hide();
			}
		}
	}

	/// <summary>
	/// The caller's onEnd runs only after playerSwitch has applied activePlayer and activeRemain.
	/// </summary>
	public static void Goto(bool activePlayer, bool activeRemain, bool releaseResource, Type[] panelTypes, EventDelegate.Callback onBegin, EventDelegate.Callback onEnd)
	{
		var parameter = new TransformParameter()
			{
				releaseAllResource = releaseResource,
				checkGamePanelIsInstantiate = panelTypes,
				onBegin = onBegin,
				onEnd = ()=>{
					GameEvents.playerSwitch(Player.Instance, activePlayer, activeRemain);
					if(onEnd != null) onEnd();
				}
			};
		
		Messenger.Broadcast<EventArgs>("TransformHandler", (EventArgs)parameter);
	}

	/// <summary>
	/// Releases all resources and checks the current remain panel type, whose value is read when
	/// the call is made; onEnd shows both the player and the remain panel.
	/// </summary>
	public static void Transition(EventDelegate.Callback onBegin, EventDelegate.Callback onEnd = null){		
		var parameter = new TransformParameter()
			{
				releaseAllResource = true,
				checkGamePanelIsInstantiate = new System.Type[]{ Player.Instance.CurrentRemainType },
				onBegin = onBegin,
				onEnd = ()=>{
					GameEvents.playerSwitch(Player.Instance, true, true);
					if(onEnd != null) onEnd();
				}
			};
		
		Messenger.Broadcast<EventArgs>("TransformHandler", (EventArgs)parameter);
	}
	
	#endregion

	#region Formation
	public static void GotoFormation(){
		
		var parameter = new TransformParameter()
			{
				releaseAllResource = false,
				loadResources = null,
				checkGamePanelIsInstantiate = new System.Type[]{ typeof(PanelCardInfo), typeof(PanelFormation) },
				onBegin = ()=>{
					// Cached files are released before the icon requests, so the requested small
					// icons are loaded after the release.
					FileLoader.ReleaseAll();

					DataCollectionFactory.Instance.GetDataCollection<OwnCardCollection>()
						.RequestAllCardResource(new ResourceType[]{ ResourceType.SmallIcon }, new ItemType[]{ ItemType.Character, ItemType.Equip } );

					var panelFormation = PanelFormation.Instance;
					panelFormation.Bind();
					// Back from formation: a live card info panel is destroyed, the player is
					// shown again, and the countries panel is preferred over the special map. Only
					// the special-map branch also hides the base status.
					panelFormation.onBack = ()=>{
						
						if(PanelCardInfo.IsAwake) NGUITools.Destroy(PanelCardInfo.Instance.gameObject);
						
						Player.Instance.Show();
						
						if(PanelCountries.IsAwake) PanelCountries.Instance.HideBack(true);
						else if(PanelSpecialMap.IsAwake){
							PanelSpecialMap.Instance.HideBack(true);
							Player.Instance.BaseStatus.Hide();
						}
					};
					
					var panelCardInfo = PanelCardInfo.Instance;
					panelCardInfo.Dependency = panelFormation.gameObject;
					// Card info opened from formation returns to the formation panel.
					panelCardInfo.OnBack = ()=>{
						PanelFormation.Instance.Show();
					};
				},
				onEnd = ()=>{
					// Hides the player and destroys the remain panel once the formation screen is
					// in place.
					GameEvents.playerSwitch(Player.Instance, false, false);
				}
			};
		
		Messenger.Broadcast<EventArgs>("TransformHandler", (EventArgs)parameter);

	}
	#endregion
	#region Store
	public static void GotoStore(EventDelegate.Callback action){
		// Shortcut that opens the General category.
		GotoStore(ShopTable.StoreCategory.General, action);
	}
	public static void GotoStore(ShopTable.StoreCategory storeCategory, EventDelegate.Callback action){
		
		// Loads both the shopping and the common props paths as one array.
		List<string> resPaths = new List<string>();
		resPaths.AddRange(GameConfigDefined.AllShoppingResourcePaths);
		resPaths.AddRange(GameConfigDefined.CommonPropsResourcePaths);
		var parameter = new TransformParameter()
			{
				releaseAllResource = false,
				loadResources = resPaths.ToArray(),
				checkGamePanelIsInstantiate = new System.Type[]{ typeof(PanelStore) },
				onBegin = ()=>{
					
					FileLoader.ReleaseAll();
				},
				onEnd = ()=>{
					GameEvents.playerSwitch(Player.Instance, false, false);
					var panelStore = PanelStore.Instance;
					panelStore.CheckInitValid();
					// The category is set before Refresh so that the refresh draws that category.
					panelStore.currentStoreCategory = storeCategory;
					panelStore.Refresh();
					PanelStore.Instance.OnBack = action;
				}
			};
		
		Messenger.Broadcast<EventArgs>("TransformHandler", (EventArgs)parameter);
	}

	#endregion
	#region Combine
	public static void GotoCombine(PanelCombine.Part part = PanelCombine.Part.Strengthening, EventDelegate.Callback action = null){
		var parameter = new TransformParameter()
			{
				releaseAllResource = false,
				loadResources = null,
				checkGamePanelIsInstantiate = new System.Type[]{ typeof(PanelCardInfo), typeof(PanelCombine), typeof(PanelExchange) },
				onBegin = ()=>{
					
					FileLoader.ReleaseAll();
					// Small icons are requested only when the combine panel already exists and the
					// Strengthening part is requested.
					if(PanelCombine.IsAwake && part == PanelCombine.Part.Strengthening){
						DataTable<AlchemyTable, AlchemyTable.Item>.Instance.RequestAllSmallIconResource(AlchemyTable.FeaturesType.Manufacture);
					}
					var panelCombine = PanelCombine.Instance;
					panelCombine.Show();
					panelCombine.CurrentPart = part;
				},
				onEnd = ()=>{
					GameEvents.playerSwitch(Player.Instance, false, false);
					var panelCombine = PanelCombine.Instance;
					
					panelCombine.CardInfoDetail = PanelCardInfo.Instance;

					var panelExchange = PanelExchange.Instance;
					// The exchange panel is parented under the combine panel and hidden until it
					// is needed.
					panelExchange.transform.parent = panelCombine.transform;
					panelExchange.Hide();

					PanelCombine.Instance.OnBack = action;
				}
			};
		
		Messenger.Broadcast<EventArgs>("TransformHandler", (EventArgs)parameter);
	}
	#endregion
	#region Deposit
	public static void GotoDeposit(EventDelegate.Callback onBack = null){
		
		// Hides the player, destroys the remain panel and keeps loaded resources.
		Goto(false, false, false, new System.Type[]{ typeof(PanelDeposit) },
			()=>{
				FileLoader.ReleaseAll();
			},
			()=>{
				var panelDeposit = PanelDeposit.Instance;
				panelDeposit.Show();
				panelDeposit.OnBack = onBack;
			});
	}
	
	#endregion
	#region Partner
	public static void GotoPartner(EventDelegate.Callback action = null){
		
		var parameter = new TransformParameter()
			{
				releaseAllResource = false,
				loadResources = null,
				checkGamePanelIsInstantiate = new System.Type[]{ typeof(SocialMainPanel) },
				onBegin = ()=>{
					FileLoader.ReleaseAll();
					
				},
				onEnd = ()=>{

					GameEvents.playerSwitch(Player.Instance, false, false);
					
					SocialMainPanel.Instance.OnBack = action;
				}
			};

		Messenger.Broadcast<EventArgs>("TransformHandler", (EventArgs)parameter);
	}
	#endregion
	#region PropsLibrary
	public static void GotoPropsLibrary(bool backToSquareOne = false){

		// Captured when the call is made; OnBack restores this player object.
		var player = Player.Instance;
		PanelPropslibrary.DestroyWhenBackThisTime();

		var parameter = new TransformParameter()
			{
				releaseAllResource = false,
				loadResources = GameConfigDefined.PlayerAllMaterialPaths,
				checkGamePanelIsInstantiate = new System.Type[]{ typeof(PanelPropslibrary) },
				onBegin = ()=>{
					var remain = player.CurrentRemainPanel;
					player.Hide();
					if(remain != null){
						// With backToSquareOne the remain panel is only hidden so it can be
						// reused; otherwise it is destroyed.
						if(!backToSquareOne)
							remain.gameObject.Destroy();
						else 
							remain.gameObject.Hide();
					}
					
				},
				onEnd = ()=>{
					if(!backToSquareOne) GameEvents.playerSwitch(Player.Instance, false, false);
					else Player.Instance.Hide();
					var panelPropslibrary = PanelPropslibrary.Instance;
					panelPropslibrary.BackToSquareOne = backToSquareOne;
					// Back from the library shows the captured player and its remain panel, then
					// restores whichever map panel is awake in the same order as formation.
					panelPropslibrary.OnBack = ()=>{
						GameEvents.playerSwitch(player, true, true);
						Player.Instance.Show();
						if(PanelCountries.IsAwake) PanelCountries.Instance.HideBack(true);
						else if(PanelSpecialMap.IsAwake){
							PanelSpecialMap.Instance.HideBack(true);
							Player.Instance.BaseStatus.Hide();
						}
					};
				}
			};
		
		Messenger.Broadcast<EventArgs>("TransformHandler", (EventArgs)parameter);
	}
	#endregion

	#region CardInfo
	/// <summary>
	/// Opens card details for an owned card; willBackGame is hidden during the transition, and
	/// becomes the panel's Dependency afterwards.
	/// </summary>
	public static void GotoCardInfo(OwnCardData cardData, PanelCardInfo.Part part, GameObject willBackGame, EventDelegate.Callback onBack){
	
		var parameter = new TransformParameter()
			{
				checkGamePanelIsInstantiate = new System.Type[]{ typeof(PanelCardInfo) },
				onBegin = ()=>{
					var player = Player.Instance;
					player.Hide();
					if(willBackGame != null) willBackGame.Hide();
					var panelCardInfo = PanelCardInfo.Instance;
					// The model container stays off from onBegin until onEnd has bound and
					// rendered the card.
					panelCardInfo.ActiveModelContainer(false);
					var card = cardData.GetCardItem();
					if(card != null){
						card.Load(0);
						FileLoader.CheckAndRequest(card.GetSmallIconFileName(), LoadType.FromCache);
						FileLoader.CheckAndRequest(card.GetLargeIconFileName(), LoadType.FromCache);
					}
				},
				onEnd= ()=>{
					PanelCardInfo panelCardInfo = PanelCardInfo.Instance;
					panelCardInfo.BindCurrentPlayerCard(cardData);
					panelCardInfo.Render(part);
					panelCardInfo.Dependency = willBackGame;
					panelCardInfo.OnBack = onBack;
					panelCardInfo.ActiveModelContainer(true);
				},
				onFinishFadingOut = ()=>{
				}
			};

		Messenger.Broadcast<EventArgs>("TransformHandler", (EventArgs)parameter);

	}
	public static void GotoCardInfo(CardTable.Item cardData, PanelCardInfo.Part part, GameObject willBackGame, EventDelegate.Callback onBack){
		
		// A null card returns before anything is broadcast.
		if(cardData == null) return;
		var parameter = new TransformParameter()
			{
				checkGamePanelIsInstantiate = new System.Type[]{ typeof(PanelCardInfo) },
				onBegin = ()=>{
					var player = Player.Instance;
					player.Hide();
					
					if(willBackGame != null) willBackGame.Hide();
					var panelCardInfo = PanelCardInfo.Instance;
					panelCardInfo.ActiveModelContainer(false);
					if(willBackGame != null) willBackGame.Hide();
					cardData.Load(0);
					FileLoader.CheckAndRequest(cardData.GetSmallIconFileName(), LoadType.FromCache);
					FileLoader.CheckAndRequest(cardData.GetLargeIconFileName(), LoadType.FromCache);
				},
				onEnd= ()=>{
					PanelCardInfo panelCardInfo = PanelCardInfo.Instance;
					panelCardInfo.BindCurrentPlayerCard(cardData);
					panelCardInfo.Render(part);
					panelCardInfo.Dependency = willBackGame;
					panelCardInfo.OnBack = onBack;
					panelCardInfo.ActiveModelContainer(true);


				}
			};

		Messenger.Broadcast<EventArgs>("TransformHandler", (EventArgs)parameter);
		
	}
	#endregion

	public static void GotoOption(EventDelegate.Callback action = null){
		
		// Hides the player, destroys the remain panel and keeps loaded resources while opening the
		// settings panel.
		Goto(false, false, false, new System.Type[]{ typeof(PanelSetting) },
			()=>{
				FileLoader.ReleaseAll();
			},
			()=>{
				PanelSetting.Instance.OnBack = action;
			});
	}

	#region wait
	/// <summary>
	/// A call with no arguments or with null gives a null array; the log then reports "has no
	/// handle".
	/// </summary>
	public static void AlphaWait(params IEnumerator[] handles){
		AlphaWait(handles, BetterWaitPanel.ShowType.AlphaBackground, null);
	}
	public static void AlphaWait(IEnumerator[] handles, EventDelegate.Callback onEnd){
		AlphaWait(handles, BetterWaitPanel.ShowType.AlphaBackground, onEnd);
	}
	/// <summary>
	/// All overloads end here; onEnd becomes onFinishFadingOut, and skipFadeOutThisTime is set to
	/// true for this wait.
	/// </summary>
	public static void AlphaWait(IEnumerator[] handles, BetterWaitPanel.ShowType showType, EventDelegate.Callback onEnd){
		
		Debug.Log(string.Format("GameEvents::AlphaWait - {0} {1}", showType, (handles != null && handles.Length > 0) ? "has handle" : "has no handle"));
		var parameter = new TransformParameter()
			{
				showType = showType,
				skipFadeOutThisTime = true,
				handlers = handles,
				onFinishFadingOut = onEnd
			};
		
		Messenger.Broadcast<EventArgs>("TransformHandler", (EventArgs)parameter);
	}

	#endregion

}

public class WarehouseParameter : MessengerParameter
{
	/// <summary>
	/// Members take the int values 0, 1 and 2 in the order listed.
	/// </summary>
	public enum Option : int {
		None,
		Props,
		Card,
	}
	public Option option;
	public Callback onSuccess;
	public Callback onFail;
	public Callback onIfGotoDeposit;
	public EventDelegate.Callback onAfterDepositBack;
}
public class TransformParameter : MessengerParameter
{
	/// <summary>
	/// Panel types passed to the transition receiver as checkGamePanelIsInstantiate; every helper
	/// above sets at least one type except AlphaWait.
	/// </summary>
	public System.Type[] checkGamePanelIsInstantiate;
	public string[] loadResources;
	/// <summary>
	/// Default overlay style; AlphaWait replaces it with the alpha background.
	/// </summary>
	public BetterWaitPanel.ShowType showType = BetterWaitPanel.ShowType.FillWithCharacter;
	public IEnumerator[] handlers;
	public EventDelegate.Callback onBegin;
	public EventDelegate.Callback onEnd;
	
	public bool releaseAllResource;
	public bool skipFadeOutThisTime;
	public EventDelegate.Callback onFinishFadingOut;
		
}

public class BuyCommodityParameter : MessengerParameter
{
	public ShopTable.Item ShopItem;
	public Callback onSuccess;
	/// <summary>
	/// BuyCommodityHandler calls this with false, both for a null shop item and for an empty
	/// service result.
	/// </summary>
	public Callback<bool> onFail;
}
public class ResourceNotEnoughParameter : MessengerParameter
{
	/// <summary>
	/// The cost item the player is short of; onDeposit carries the buyer's failure callback.
	/// </summary>
	public DataItem parameter;
	
	public Callback<bool> onDeposit;
}
