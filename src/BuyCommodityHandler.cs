/*
 * Handles a purchase request from a shop item through a confirmation dialogue. Invoke checks that
 * the player owns enough of the cost item, then either broadcasts a shortage event or opens a
 * buying dialogue. Payment runs when Confirm is pressed: it rechecks the balance, calls the store
 * service and shows a waiting overlay. When the service answers, Payment deducts the cost locally
 * and adds the gained resources. Start must run before Invoke, because both methods read the
 * collections it caches.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using CardDefense;
using Renmeto.UnityEngine;
using UITable = CardDefense.DialogueWindowTable;

public class BuyCommodityHandler : BaseHandler{
	/// <summary>
	/// Holds the most recently opened dialogue; the buying dialogue and later the gain dialogue
	/// both overwrite it.
	/// </summary>
	UIDialogueWindow w;
	PlayerCollection playerCollection;
	OwnItemCollection ownItemCollection;
	/// <summary>
	/// The window whose Confirm button was pressed, kept so that Payment can close it.
	/// </summary>
	UIDialogueWindow onSelectWindow;

	/// <summary>
	/// One dictionary is reused across calls, so Invoke clears it before adding the Cancel and
	/// Confirm entries; otherwise a second Add of the same key would throw.
	/// </summary>
	Dictionary<UIDialogueWindow.EventUsage, UIDialogueWindow.DialogueEventDelegate> dialogueEventDic = new Dictionary<UIDialogueWindow.EventUsage, UIDialogueWindow.DialogueEventDelegate>();
	/// <summary>
	/// One shared instance is reused for every shortage broadcast, so each send overwrites its
	/// fields.
	/// </summary>
	ResourceNotEnoughParameter resourceNotEnoughParameter = new ResourceNotEnoughParameter();
	
	void Start(){
		playerCollection = GetCollection<PlayerCollection>();
		ownItemCollection = GetCollection<OwnItemCollection>();
	}

	public override void Invoke (EventArgs args)
	{
		// Any other argument type, or null, is ignored and no callback runs.
		if(args != null && args is BuyCommodityParameter){
			BuyCommodityParameter realArgs = (BuyCommodityParameter)args;
			var shopItem = realArgs.ShopItem;

			if(shopItem == null){
				if(realArgs.onFail != null) realArgs.onFail(false);
				return;
			}
			// Owned quantity of the cost item. For example, owning 30 against a costAmount of 50
			// takes the shortage branch below.
			var ownAmount = ownItemCollection.Count(shopItem.costItem.id);

			dialogueEventDic.Clear();
			if(ownAmount < shopItem.costAmount){
				resourceNotEnoughParameter.parameter = shopItem.costItem;
				// The buyer's failure callback is passed on as the shortage handler's onDeposit
				// callback.
				resourceNotEnoughParameter.onDeposit = realArgs.onFail;
				Messenger.Broadcast<EventArgs>("ResourceNotEnoughHandler", resourceNotEnoughParameter);
				return;
			}



			dialogueEventDic.Add(UIDialogueWindow.EventUsage.Cancel, (self)=>{ self.Close(); });
			// The handler passes the clicked window in as self, and it is stored before Payment so
			// that Payment can close that same window.
			dialogueEventDic.Add(UIDialogueWindow.EventUsage.Confirm, (self)=>{ onSelectWindow = self; Payment(realArgs); });
			

			w = DialogueWindowTable.ShowDialogue(DialogueWindowTable.Dialogue.BuyingTips, dialogueEventDic);
				if(w != null)
				{
					w.ReplaceSymbolOfMessageText(new string[]{ shopItem.Commodity.name });
					w.RenderMaterialIcon(shopItem.Commodity);
					w.Message2Text = shopItem.Commodity.itemMemo;
					w.RenderCost(shopItem.costItem, shopItem.costAmount);
				}

		}

	}

	/// <summary>
	/// Called from the Confirm button. Once the balance check passes, the window is closed and the
	/// purchase request is sent; the service callback then applies the result.
	/// </summary>
	void Payment(BuyCommodityParameter parameter){

		if(parameter != null){
			ShopTable.Item shopItem = parameter.ShopItem;
			
			// Rechecked because the balance may have changed while the dialogue was open; on a
			// shortage here it returns without calling onSuccess or onFail.
			var ownAmount = ownItemCollection.Count(shopItem.costItem.id);
			if(ownAmount < shopItem.costAmount){
				return;
			}

			if(onSelectWindow != null) onSelectWindow.Close();
			
			AMonoSingleton<ServiceFactory>.Instance.GetService<StoreService>()
				.BuyCommodity(shopItem.id,(IPlayerResource[] resources)=>{
					if(resources != null){
						
						// Deducts costAmount locally by incrementing with a negative value, e.g.
						// 50 owned minus a cost of 20 leaves 30; the return value is not used.
						if(ownItemCollection.Increment(shopItem.costItem.id, -shopItem.costAmount) == null){}
						
						for(var i = 0; i < resources.Length; i++){
							playerCollection.AddItem(resources[i]);
						}

						// Uses the default trigger set instead of the Cancel/Confirm dictionary
						// that Invoke built.
						w = DialogueWindowTable.ShowDialogue(DialogueWindowTable.Dialogue.GainingItemTips, DialogueWindowTable.DefaultTriggerDic);
						if(w != null){
							w.RenderMaterialIcon(shopItem.Commodity);
							w.ReplaceSymbolOfMessageText(new string[]{ shopItem.Commodity.name, shopItem.Commodity.itemMemo });
						}
						else{
							Debug.LogWarning(string.Format("{0}::Payment - lost dialogue '{1}'", this, 1010));
						}

						if(parameter.onSuccess!= null) parameter.onSuccess();
					}else{
						// A null resources array is treated as a failed purchase and reported as
						// false.
						if(parameter.onFail != null) parameter.onFail(false);
					};
					
				});
			
			// Runs right after the request is sent, not inside the callback; a null handle list
			// still broadcasts a wait with the alpha background.
			GameEvents.AlphaWait(null);
		}
	}
	
}
