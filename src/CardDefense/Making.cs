/*
 * Runs the crafting view of a combine panel. RealStart builds the UI from four prefabs and wires
 * up the confirm button, the tabs and the material slots. _Bind then fills the scroll list with
 * the recipes the player qualifies for. Selecting an entry updates the preview card, the material
 * slots and the cost display. Confirming checks warehouse space and the price currency, asks for
 * confirmation, then _EventManufacture rechecks the materials, sends the request and, on reply,
 * updates the local counts. Awake must run before any handler, and RealStart before _Bind, because
 * they create the shared collections, list box and slots.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using Renmeto;
using Renmeto.UnityEngine;
using Renmeto.UnityEngine.Extensions;
using Renmeto.UnityEngine.NGUI.Extensions;

using AlbeRex;

// DialogueWindowTable.Dialogue.ManufactureTip
using Dialogue = CardDefense.DialogueWindowTable.Dialogue;

namespace CardDefense
{
	/// <summary>
	/// A panel section under MainBase; Reset drives it through Clear followed by Bind.
	/// </summary>
	public class Making : MainBase
	{
		/// <summary>
		/// The name of the child object inside each material slot that holds the UICardIcon.
		/// RealStart creates that child if it is missing, and the slot fill and clear methods look
		/// it up by this name.
		/// </summary>
		public const string MATERIAL_NAME = "ui";
		
		private const bool DEBUG = false;
		
		/// <summary>
		/// The preview of the selected recipe's end product. It is bound only once the icon file
		/// request in _EventSelectManufactureItem completes.
		/// </summary>
		public UICardIcon SimpleCardView { get; private set; }
		public UISprite Decoration { get; private set; }

		/// <summary>
		/// Assigned in RealStart. _Bind and _EventManufacture use it without a null check, so
		/// RealStart must have run first.
		/// </summary>
		protected  ExampleScrollViewBox ManufactureListBox;
		/// <summary>
		/// Records which recipes already have a list element, so repeated binding does not
		/// duplicate them. Clear never empties it, so a rebind takes the refresh branch of
		/// _InstantiateManufacturesObj instead.
		/// </summary>
		protected List<AlchemyRelate> _ManufactureDataList = new List<AlchemyRelate>();

		public List<AlchemyRelate> ManufactureDataList 
		{
			get { 
				return _ManufactureDataList; 
			} 
		}
		public UIManufactureStatus ManufactureStatus { get; private set; }
		
		/// <summary>
		/// The list element currently selected. It is set by _EventSelectManufactureItem and
		/// cleared by Clear, and confirming does nothing while it is null.
		/// </summary>
		protected GameObject _SelectManufactureItem;
		/// <summary>
		/// The material slot objects collected from the "Configures" children. Slot i shows
		/// material i of the selected recipe.
		/// </summary>
		protected List<GameObject> _ConfigurationList = new List<GameObject>();
		
		public List<GameObject> ConfigurationList { 
			get{
				return _ConfigurationList; 
			} 
		}
		
		public GameObject StrenthenBtn { get; private set; }
		public GameObject MakeBtn { get; private set; }

		/// <summary>
		/// Applied to both the value colour and the max-value colour of every slot's amount tip.
		/// </summary>
		private UnityEngine.Color32 mAmountValueColor = new UnityEngine.Color32(255, 164, 99, 255);

		public Making() 
			: base()
		{
			
		}

		/// <summary>
		/// Handles the confirm button. Checks run in order: the selection carries an AlchemyRelate,
		/// the target warehouse has room, and the player owns enough of the price item. Only after
		/// all of them pass is the ManufactureTip dialogue shown, and its Confirm callback runs
		/// _EventManufacture.
		/// </summary>
		private void _EventConfirmManufacture()
		{
			Debug.Log(string.Format("{0}::_EventConfirmManufacture", this.ToString()));
			
			if(_SelectManufactureItem != null)
			{
				int purchaseAmount = 0;
				AlchemyRelate data = null;
				AlchemyTable.Item alchemyItem = null;
				
				var alchemyData = _SelectManufactureItem.GetComponent<UIManufactureItem>();
				if(alchemyData == null) {
					return;
				}
				
				if(alchemyData.Parameter == null)
				{
					return;
				}
				
				if(alchemyData.Parameter is AlchemyRelate)
				{
					data = (AlchemyRelate)alchemyData.Parameter;
					alchemyItem = data.Relate;
					purchaseAmount = data.Price;
				}

				if(data == null) {
					return;
				}

				// Props use a strict comparison but cards use >=. With a max of 100, a card total
				// of 100 already counts as overflow, while an item count of 100 does not.
				bool overflow = false;
				WarehouseParameter.Option optionType = WarehouseParameter.Option.None;
				var __after_item = data.AfterItem;
				// A null result from IsProps falls back to false, so the output is checked against
				// the card warehouse.
				if(GameDefines.IsProps(__after_item).GetValueOrDefault())
				{
					overflow = ownItemCollection.itemWarehouse > ownItemCollection.maxItemWarehouse;
					optionType = WarehouseParameter.Option.Props;
				} else {
					overflow = ownCardCollection.cardTotals >= ownCardCollection.maxCardWarehouse;
					optionType = WarehouseParameter.Option.Card;
				}

				if(overflow) {
					// When the warehouse is full, the broadcast reports which warehouse it is and
					// the manufacture is abandoned. The player has to press confirm again
					// afterwards.
					Messenger.Broadcast<EventArgs>(
						"WareHouseNotEnoughHandler", 
						new WarehouseParameter() { 
							option = optionType,
							onSuccess = delegate {
								AudioClip[] SoundEffects = Renmeto.UnityEngine.AMonoSingleton<PanelCombine>.Instance.SoundEffects;

								if(SoundEffects != null && SoundEffects.Length >= 1) {
									Audio.PlayOneShot(SoundEffects[1]);
								}
							}
						}
					);
					return;
				}

				// The price item is the recipe's priceItemid when ItemTable contains it, otherwise
				// the fixed fallback id. The same expression appears in _EventManufacture and
				// _EventSelectManufactureItem, and all three must agree.
				int __priceItemId = DataTable<ItemTable, ItemTable.Item>.Instance.Contains(alchemyItem.priceItemid) ? alchemyItem.priceItemid : 30300003;

				int gotValue = ownItemCollection.Count(__priceItemId);
				
				// For example, with a price of 500 and 300 owned, the not-enough-resource dialogue
				// opens with the token item name filled in, and no request is sent.
				if(gotValue < purchaseAmount)
				{
					var dialogue = DialogueWindowTable.ShowDialogue(DialogueWindowTable.Dialogue.Combine_Not_Enough_Resource, DialogueWindowTable.DefaultTriggerDic);
					if(dialogue != null) {
						dialogue.ReplaceSymbolOfMessageText(VariableTable.TokenItem.name); // 道具
					}
					
					return;
				}
				
				// The confirmation message gets the price substituted in. Confirm runs
				// _EventManufacture before closing the dialogue.
				var __dialogue = DialogueWindowTable.ShowDialogue(
					Dialogue.ManufactureTip, 
					new Dictionary<UIDialogueWindow.EventUsage, UIDialogueWindow.DialogueEventDelegate>() {
						{ 
							UIDialogueWindow.EventUsage.Cancel, delegate(UIDialogueWindow self) { 
								self.Close();
								
								Debug.Log(string.Format("{0}::_EventConfirmManufacture - cancel", this.ToString()));
							} 
						}, 
						{ 
							UIDialogueWindow.EventUsage.Confirm, delegate(UIDialogueWindow self) {
								_EventManufacture();
								self.Close();
							} 
						} 
					}
				);

				if(__dialogue != null) {
					__dialogue.ReplaceSymbolOfMessageText(purchaseAmount.ToString());
				}
			}
		}
		
		/// <summary>
		/// Performs the manufacture. It requires a PanelCombine on Parent. It rechecks material
		/// counts against ownItemCollection, because they can change after selection. It then calls
		/// AlchemyService.PlayMaking with the recipe id, and the callback mirrors the result
		/// locally.
		/// </summary>
		private void _EventManufacture()
		{
			PanelCombine __PanelCombine = Parent.GetComponent<PanelCombine>();
			if(__PanelCombine == null) {
				return;
			}
			
			if(_SelectManufactureItem)
			{
				UIManufactureItem __ManufactureItem = _SelectManufactureItem.GetComponent<UIManufactureItem>();
				// EndProductDataDic is read under the keys "item" and "card". Item data is always
				// required, and card data is required unless the item's cardType is 30.
				ItemTable.Item EndProductItemData = (ItemTable.Item)(object)__ManufactureItem.EndProductDataDic["item"];
				CardTable.Item EndProductCardData = (CardTable.Item)(object)__ManufactureItem.EndProductDataDic["card"];

				AlchemyRelate alchemyRelate = (AlchemyRelate)__ManufactureItem.Parameter;
				AlchemyTable.Item alchemyItem = alchemyRelate.Relate;
				
				bool isValid = true;
				
				if(EndProductItemData == null) {
					return;
				}

				int cardTypeId = EndProductItemData.cardType;
				if(cardTypeId != 30) {
					if(EndProductCardData == null) {
						return;
					}
				}
				
				AlchemyRelate.Material __insuffer_item = null;

				// Stops at the first short material. For example, a recipe needing 3 of A and 2 of
				// B, with 3 A and 1 B owned, reports B in the dialogue.
				for(int index = 0; index < __ManufactureItem.MaterialDataList.Count; ++index) {
					var data = (AlchemyRelate.Material)__ManufactureItem.MaterialDataList[index];
					
					int gotValue = ownItemCollection.Count(data.MaterialItem.id);
					
					if(gotValue < data.Amount) {
						isValid = false;
						__insuffer_item = data;
						break;
					}
				}

				if(!isValid) {
					var dialogue = DialogueWindowTable.ShowDialogue(DialogueWindowTable.Dialogue.Combine_Not_Enough_Resource, DialogueWindowTable.DefaultTriggerDic);
					if(dialogue != null) {
						dialogue.ReplaceSymbolOfMessageText(__insuffer_item.MaterialItem.name);
					}

					return;
				}

				if(isValid) {
					// The callback does nothing when resource is null. Otherwise it subtracts the
					// materials, adds the gained resource, refreshes every counter, deducts the
					// price and shows the gain dialogue.
					AMonoSingleton<ServiceFactory>.Instance.GetService<AlchemyService>().PlayMaking(
						alchemyRelate.Relate.id, 
						delegate(IPlayerResource resource) {
							if(resource != null) {
								for(int index = 0; index < __ManufactureItem.MaterialDataList.Count; ++index) {
									var data = (AlchemyRelate.Material)__ManufactureItem.MaterialDataList[index];
									
									// A negative increment removes exactly the amount the recipe
									// consumed.
									ownItemCollection.Increment(data.MaterialItem.id, -data.Amount);
								}
								
								playerCollection.AddItem(resource);

								int __total_for_material = 0;

								Debug.Log(string.Format("{0}::_EventManufacture - refresh {1} config.", this.ToString(), _ConfigurationList.Count));

								// Refreshes the slot counters, with card parameters counted
								// through their related item id. If any slot lacks a UICardIcon,
								// an error is logged and the callback returns, skipping the list
								// refresh, price deduction, gain dialogue and sound below.
								for(int i = 0; i < _ConfigurationList.Count; ++i) {
									UICardIcon __icon = _ConfigurationList[i].GetComponentInChildren<UICardIcon>();
									if(__icon != null) {
										if(__icon.Parameter != null) {
											if(__icon.Parameter is CardTable.Item) {
												__total_for_material = ownItemCollection.Count(
													((CardTable.Item)__icon.Parameter).GetRelateItem().id
												);
											} else if(__icon.Parameter is ItemTable.Item) {
												__total_for_material = ownItemCollection.Count(
													((ItemTable.Item)__icon.Parameter).id
												);
											}

											__icon.AmountTip.GetComponent<ComplexAmountTip>().Amount = __total_for_material;
										}
									} else {
										Debug.LogError(
											string.Format("{0}::_EventManufacture - unexpect error on config {1}.", this.ToString(), i)
										);
										return;
									}
								}

								// Every list element's material counters are refreshed, since
								// other recipes can share the materials just consumed.
								var __all_elements = ManufactureListBox.GetElementBetterList();
								for(int i = 0; i < __all_elements.size; ++i) {
									var __item = __all_elements[i].GetComponent<UIManufactureItem>();
									
									for(int j = 0; j < __item.MaterialList.Count; ++j) {
										UIMaterialSculpture __material = __item.MaterialList[j];
										
										var __param = __material.Parameter;
										if(__param != null && __param.GetType() == typeof(AlchemyRelate.Material)) {
											AlchemyRelate.Material __temp = (AlchemyRelate.Material)__param;
											
											__total_for_material = ownItemCollection.Count(__temp.MaterialItem.id);
											__material.AmountTip.GetComponent<ComplexAmountTip>().Amount = __total_for_material;
										}
									}
								}
								
								int __priceItemId = DataTable<ItemTable, ItemTable.Item>.Instance.Contains(alchemyItem.priceItemid) ? alchemyItem.priceItemid : 30300003;

								// The price is deducted from the local record and shown. For
								// example, 1200 owned minus a price of 500 displays 700. If no
								// record exists, only an error is logged.
								OwnItemData item_data = ownItemCollection.FindFromItem(__priceItemId);
								if(item_data != null) {
									item_data.Count -= alchemyItem.price;
									ManufactureStatus.amount = item_data.Count;
								} else {
									Debug.LogError(
										string.Format(
											"{0}::_EventManufacture - missing {1} item data.", 
											this, 
											__priceItemId
										)
									);
								}
								
								var __window = DialogueWindowTable.ShowDialogue(DialogueWindowTable.Dialogue.GainingItemTips, DialogueWindowTable.DefaultTriggerDic);
								if(__window != null) {
									__window.RenderMaterialIcon(alchemyRelate.AfterItem);
									__window.ReplaceSymbolOfMessageText(alchemyRelate.AfterItem.name, alchemyRelate.AfterItem.itemMemo);
								}
								
								if(__PanelCombine.SoundEffects != null && __PanelCombine.SoundEffects[1] != null) {
									Audio.PlayOneShot(__PanelCombine.SoundEffects[1]);
								}
							}
						}
					);
					// Called right after issuing the request, not from inside its callback.
					GameEvents.AlphaWait(null, (EventDelegate.Callback)null);
				}
			}
		}
		
		private void _EventTransformMake()
		{
			Debug.Log("make");
		}
		
		/// <summary>
		/// Forwards to the parent PanelCombine. The features tab named "0" calls it.
		/// </summary>
		private void _EventTransformStrenthening()
		{
			PanelCombine __PanelCombine = Parent.GetComponent<PanelCombine>();
			__PanelCombine.EventTransformStrengthen();
		}
		
		/// <summary>
		/// Click handler for list elements, also called directly to make the initial selection. It
		/// validates the element, moves the Selected flag, swaps the preview icon, fills the
		/// material slots, and sets the status cost, amount and whether confirm is enabled.
		/// </summary>
		private void _EventSelectManufactureItem(GameObject target)
		{
			var __item = target.GetComponent<UIManufactureItem>();
			if(__item == null) {
				return;
			}
			AlchemyRelate alchemyRelate = (AlchemyRelate)__item.Parameter;
			if(alchemyRelate == null)
			{
				return;
			}
			
			AlchemyTable.Item alchemyItem = alchemyRelate.Relate;
			
			if(playerData == null) {
				return;
			}
			
			CardTable.Item __EndProductCardData = (CardTable.Item)(object)__item.EndProductDataDic["card"];
			ItemTable.Item __EndProductItemData = (ItemTable.Item)(object)__item.EndProductDataDic["item"];

			if(__EndProductItemData == null) {
				return;
			}

			if(_SelectManufactureItem) {
				_SelectManufactureItem.GetComponent<UIManufactureItem>().Selected = false;
			}
			
			__item.Selected = true;
			_SelectManufactureItem = target;


			// Releases the previously requested preview file before a new one is requested.
			if(!string.IsNullOrEmpty(LastLargeIconName)) {
				FileLoader.Release(new List<string>(1) { LastLargeIconName });
			}
			
			// Card products preview with the card's large icon. Items with cardType 30, or with no
			// card data, use the item's small icon. LastLargeIconName tracks whichever one was
			// requested.
			if(__EndProductItemData.cardType != 30 && __EndProductCardData != null) {
				string __large_icon_name = __EndProductCardData.GetLargeIconFileName();

				if(!string.IsNullOrEmpty(LastLargeIconName) && __large_icon_name != LastLargeIconName) {
					FileLoader.Release(new List<string>(1) { LastLargeIconName });
				}

				LastLargeIconName = __large_icon_name;

				// The preview is bound only in the load callback, so SimpleCardView keeps its
				// previous content until the file is available.
				FileLoader.CheckAndRequest(
					LastLargeIconName, 
					delegate(WWW www) {
						SimpleCardView.Bind(__EndProductCardData);
					}, 
					LoadType.FromCache
				);
			} else {
				Debug.Log(
					string.Format(
						"{0}::_EventSelectManufactureItem - select product [Item] data [id:'{1}', name:'{2}', cardtype:'{3}'].", 
						this.ToString(), 
						__EndProductItemData.id,
						__EndProductItemData.name,
						__EndProductItemData.cardType
					)
				);

				string __small_icon_name = __EndProductItemData.GetSmallIconFileName();

				if(!string.IsNullOrEmpty(LastLargeIconName) && __small_icon_name != LastLargeIconName) {
					FileLoader.Release(new List<string>(1) { LastLargeIconName });
				}

				LastLargeIconName = __small_icon_name;

				FileLoader.CheckAndRequest(
					LastLargeIconName, 
					delegate(WWW www) {
						SimpleCardView.Bind(__EndProductItemData);
					}, 
					LoadType.FromCache
				);
			}


			
			bool isValid = true;
			
			// Iterates over slots, not materials. A slot past the end of MaterialDataList gets
			// null and is left cleared. For example, 4 slots and 2 materials leave slots 2 and 3
			// empty. Materials beyond the slot count are not checked here, but _EventManufacture
			// checks them all.
			for(int i = 0; i < _ConfigurationList.Count; ++i)
			{
				AlchemyRelate.Material data = (AlchemyRelate.Material)__item.MaterialDataList.ElementAtOrDefault<object>(i);
				GameObject config = _ConfigurationList.ElementAtOrDefault<GameObject>(i);

				if(config == null) {
					continue;
				}
				
				_ClearConfiguration(config);
				
				if(data == null) {
					continue;
				}
				
				trySetConfiguration(config, data);
				
				if(ownItemCollection.Count(data.MaterialItem.id) < data.Amount) {
					isValid = false;
				}
				
			}



			ManufactureStatus.FeaturesComment.text = __EndProductItemData.itemMemo;
			ManufactureStatus.cost = alchemyItem.price;
			
			int __priceItemId = DataTable<ItemTable, ItemTable.Item>.Instance.Contains(alchemyItem.priceItemid) ? alchemyItem.priceItemid : 30300003;
			
			ManufactureStatus.amount = ownItemCollection.Count(__priceItemId);
			// Confirm is enabled only when every slotted material is sufficient. The price
			// currency is not considered here; it is checked when confirm is pressed.
			ManufactureStatus.ConfirmBtn.GetComponent<UIButton>().isEnabled = isValid;
		}
		
		/// <summary>
		/// Fills one slot. It hides the prompt, sets the amount tip's maximum to the required
		/// amount and its value to the owned count, then binds the related card if the material has
		/// one, otherwise the item itself. A null data disables the tip and clears the icon
		/// instead.
		/// </summary>
		private void trySetConfiguration(GameObject config, AlchemyRelate.Material data)
		{
			if(playerData == null) {
				return;
			}
			
			if(config != null)
			{
				Transform __prompt = config.transform.Find("prompt");
				UICardIcon icon = config.transform.FindChildComponent<UICardIcon>(MATERIAL_NAME);
				
				
				if(__prompt != null) {
					__prompt.gameObject.Hide();
				}
				
				if(icon != null) {
					ComplexAmountTip manager = icon.AmountTip.GetComponent<ComplexAmountTip>();
					if(data != null) {
						manager.enabled = true;
						manager.MaxAmount = data.Amount;
						manager.Amount = ownItemCollection.Count(data.MaterialItem.id);
						
						if(data.MaterialItem != null) {
							CardTable.Item __cd = data.MaterialItem.relateCardData;
							if(__cd != null) {
								icon.Bind(__cd);
							} else {
								icon.Bind(data.MaterialItem);
							}
						}
					} else {
						manager.enabled = false;
						icon.Clear();
					}
				}
			}
		}
		
		/// <summary>
		/// Returns a slot to its empty state: icon cleared, amount tip disabled, prompt shown. It
		/// returns false when the slot, its icon or its prompt is missing, and callers ignore the
		/// result.
		/// </summary>
		private bool _ClearConfiguration(GameObject configuration)
		{
			bool isValid = true;

			if(configuration != null) {
				Transform __prompt = configuration.transform.Find("prompt");

				UICardIcon icon = configuration.transform.FindChildComponent<UICardIcon>(MATERIAL_NAME);
				if(icon != null) {
					icon.Clear();

					GameObject amountTip = icon.AmountTip;
					if(amountTip != null) {
						SimpleAmountTip tip = amountTip.GetComponent<SimpleAmountTip>();
						tip.enabled = false;
					}
				} else {
					isValid = false;
				}

				if(__prompt != null) {
					__prompt.gameObject.Show();
				} else {
					isValid = false;
				}
			} else {
				isValid = false;
			}

			return isValid;
		}
		
		private void _ClearConfigurations()
		{
			for(int i = 0; i < _ConfigurationList.Count; ++i)
			{
				_ClearConfiguration(_ConfigurationList[i]);
			}
		}
		
		/// <summary>
		/// A coroutine that requests the small icon files for every Manufacture recipe's materials,
		/// main item and output item. Then, if the FileLoader singleton exists, it waits frame by
		/// frame until loading finishes.
		/// </summary>
		public override IEnumerator Load()
		{
			PanelCombine panelCombine = Parent.GetComponent<PanelCombine>();

			List<AlchemyTable.Item> alchemyItemList = DataTable<AlchemyTable, AlchemyTable.Item>.Instance.FindAllByFeaturesType(AlchemyTable.FeaturesType.Manufacture);
			if(alchemyItemList != null) {
				foreach(var ai in alchemyItemList) {
					IResourceItem[] materials = ai.GetMaterialItems();
					if(materials != null && materials.Length > 0) {
						foreach(var item in materials) {
							FileLoader.CheckAndRequest(item.GetSmallIconFileName(), LoadType.FromCache);
						}
					}
					
					var mainitem = ai.GetRefMainItemData();
					if(mainitem != null) {
						FileLoader.CheckAndRequest(mainitem.GetSmallIconFileName(), LoadType.FromCache);
					}
					
					var outitem = ai.GetRefOutItemData();
					if(outitem != null) {
						FileLoader.CheckAndRequest(outitem.GetSmallIconFileName(), LoadType.FromCache);
					}
				}
			}
			
			if (!MonoSingleton<FileLoader>.IsNull()) {
				while (!FileLoader.isDone) {
					yield return new WaitForEndOfFrame();
				}
			}

			yield break;
		}

		/// <summary>
		/// For an unseen recipe, it creates and binds a list element, hooks its click to selection
		/// and records the recipe. For a known recipe, it only re-selects the first element if
		/// nothing is selected and refreshes every element's status. Returns false only for null
		/// data.
		/// </summary>
		protected bool _InstantiateManufacturesObj(AlchemyRelate data)
		{
			if(data != null) {
				if(!_ManufactureDataList.Contains(data)) {
					var item = UIManufactureItem.Create();
					if(!item.IsInitialized) {
						item.Init();
					}

					item.Bind(data);
					item.eventListener.parameter = data.AfterCard;
					item.eventListener.onClick = _EventSelectManufactureItem;
					item.RepositionNow = true;
					item.RefreshStatus();
					
					// The first element created becomes the selection when none exists, before it
					// is added to the list box.
					if(_SelectManufactureItem == null) {
						_EventSelectManufactureItem(item.gameObject);
					}

					ManufactureListBox.AddElement(item.gameObject);
					
					_ManufactureDataList.Add(data);
				} else {
					if(_SelectManufactureItem == null) {
						var __transform = ManufactureListBox.GetElement(0);
						_EventSelectManufactureItem(__transform != null ? __transform.gameObject : null);
					}

					var __all_elements = ManufactureListBox.GetElementBetterList();
					for(int i = 0; i < __all_elements.size; ++i) {
						var __item = __all_elements[i].GetComponent<UIManufactureItem>();
						__item.RefreshStatus();
					}
				}
				
				return true;
			}
			
			Debug.LogError(
				string.Format(
					"{0}::_InstantiateManufacturesObj - unexpect error.", 
					this.ToString()
				)
			);
			return false;
		}
		
		/// <summary>
		/// These collections are fetched in Awake and read by every handler and callback in this
		/// class.
		/// </summary>
		OwnCardCollection ownCardCollection;
		OwnItemCollection ownItemCollection;
		PlayerCollection playerCollection;
		protected override void Awake()
		{
			base.Awake();
			
			ownCardCollection = DataCollectionFactory.Instance.GetDataCollection<OwnCardCollection>();
			ownItemCollection = DataCollectionFactory.Instance.GetDataCollection<OwnItemCollection>();

			playerCollection = AMonoSingleton<DataCollectionFactory>.Instance.GetDataCollection<PlayerCollection>();
		}

		/// <summary>
		/// Instantiates the decoration, list, features and information prefabs in that order. Each
		/// block is skipped when its prefab is null.
		/// </summary>
		protected override void RealStart()
		{	
			GameObject prefabInstance = null;
			UIEventTrigger eventTrigger = null;
			
			//======================Feature combine mode======================
			
			//Decoration
			prefabInstance = AddPrefabs("Game/Combine/Making_Decoration");
			if(prefabInstance != null) {
				Decoration = prefabInstance.GetComponent<UISprite>();
			}

			//ManufactureList
			prefabInstance = AddPrefabs("Game/Combine/Making_List");
			if(prefabInstance != null) {
				ManufactureListBox = prefabInstance.GetComponent<ExampleScrollViewBox>();
				if(ManufactureListBox != null) {
					ManufactureListBox.CheckInitValid();
					ManufactureListBox.Clear();
				}
			}

			//Features
			prefabInstance = AddPrefabs("Game/Combine/Making_Features");
			if(prefabInstance != null) {
				// Tabs named "01" and "02" under "Bottom" call the strengthen and retrieve
				// transforms on the PanelCombine singleton. Tabs with any other name get no
				// handler.
				var __tabs = prefabInstance.transform.Find("Bottom").gameObject.GetComponentsInChildren<UIEventTrigger>(true);
				for(int i = 0; i < __tabs.Length; ++i) {
					eventTrigger = __tabs[i];
					if(eventTrigger.name == "01") {
						eventTrigger.Add(
							EventTriggerBehavior.Click,
							new EventDelegate.Callback(AMonoSingleton<PanelCombine>.Instance.EventTransformStrengthen)
						);
					}
					if(eventTrigger.name == "02") {
						eventTrigger.Add(
							EventTriggerBehavior.Click,
							new EventDelegate.Callback(AMonoSingleton<PanelCombine>.Instance.EventTransformRetrieve)
						);
					}
				}
			}

			//Informations
			prefabInstance = AddPrefabs("Game/Combine/Making_Informations");
			if(prefabInstance != null) {
				SimpleCardView = prefabInstance.transform.FindChildComponent<UICardIcon>("SimpleCard");
				if(SimpleCardView != null) {
					SimpleCardView.ActiveComposition(UICardIcon.Composition.Lv, false);
					SimpleCardView.ActiveComposition(UICardIcon.Composition.Cost, false);
					SimpleCardView.ActiveComposition(UICardIcon.Composition.Battle, false);
					SimpleCardView.ActiveComposition(UICardIcon.Composition.Guild, false);
					SimpleCardView.ActiveComposition(UICardIcon.Composition.TitleNickName, false);
					SimpleCardView.CheckInitValid();
				}

				ManufactureStatus = prefabInstance.GetComponentInChildren<UIManufactureStatus>(true);
				if(!ManufactureStatus.IsInitialized) {
					ManufactureStatus.Init();
				}
				

				// The status panel's confirm button is the only entry point into
				// _EventConfirmManufacture.
				eventTrigger = ManufactureStatus.ConfirmBtn.GetComponent<UIEventTrigger>();
				eventTrigger.Add(
					EventTriggerBehavior.Click,
					new EventDelegate.Callback(_EventConfirmManufacture)
				);

				var configuresHolderTrans = prefabInstance.transform.Find("Configures");
				if(configuresHolderTrans != null) {
					ComplexAmountTip __complexAmountTip = null;

					// Each child of "Configures" becomes a material slot. Its icon is created if
					// missing, and a click on it opens the material tip. A ComplexAmountTip is
					// attached or reused and stays disabled until trySetConfiguration enables it.
					// The Contains check keeps the slot list free of duplicates if this runs
					// again.
					configuresHolderTrans.ForEachChild(delegate(Transform __child) {
						var __amount_prompt = __child.FindChildComponent<UILabel>("prompt");
						if(__amount_prompt != null) {
							__amount_prompt.text = "??";
						}


						var __icon = __child.FindChildComponent<UICardIcon>(MATERIAL_NAME);
						if(__icon == null) {
							__icon = __child.AddNewChild<UICardIcon>(MATERIAL_NAME, true);
						}
						__icon.ActiveComposition(UICardIcon.Composition.Lv, false);
						__icon.ActiveComposition(UICardIcon.Composition.Cost, false);
						__icon.ActiveComposition(UICardIcon.Composition.Battle, false);
						__icon.ActiveComposition(UICardIcon.Composition.Guild, false);
						__icon.ActiveComposition(UICardIcon.Composition.TitleNickName, false);
						__icon.useRarityFrame = false;

						__icon.eventListener.onClick = _EventShowMaterialTip;
						__icon.CheckInitValid();
						__icon.ResizeCollider();
						
						if(!__icon.hasAmountTip) {
							__complexAmountTip = NGUITools.AddMissingComponent<ComplexAmountTip>(new UnityEngine.GameObject("Amount"));
							__complexAmountTip.Append(__icon, AppendStyle.Spec01);
							
							__complexAmountTip.depth = 10;

							Debug.Log(string.Format("{0}::_Init - config '{1}' amount component depth is '{2}'", this.ToString(), __icon.ToString(), __complexAmountTip.depth));
						} else {
							__complexAmountTip = __icon.AmountTip.GetComponent<ComplexAmountTip>();
						}

						__complexAmountTip.BackgroundName = "ui_make_x00";
						__complexAmountTip.valueColor = mAmountValueColor;
						__complexAmountTip.maxValueColor = mAmountValueColor;

						__complexAmountTip.enabled = false;

						if(!_ConfigurationList.Contains(__child.gameObject)) {
							_ConfigurationList.Add(__child.gameObject);
						}
					});
				}

				// Selecting the tab named "0" switches to strengthening. Any other tab resets
				// makingTab and restores evoluTab's sprite index to 2. Index 2 is the default tab,
				// matching Reset.
				featuresTabGroup = prefabInstance.gameObject.transform.FindChildComponent<ExampleTabGroup>("featuresTabs");
				if(featuresTabGroup != null) {
					featuresTabGroup.DefaultOnSelectTabIdx = 2;
					featuresTabGroup.CheckInitValid();
					featuresTabGroup.RefreshImmediate();


					ExampleTab evoluTab = featuresTabGroup.Tabs[1];
					ExampleTab makingTab = featuresTabGroup.Tabs[2];

					evoluTab.CurrentSpecifySpriteIdx = 2;

					featuresTabGroup.OnSelect = delegate(ExampleTab t) {
						switch(t.name) {
						case "0":
							_EventTransformStrenthening();
							break;
						default:
							makingTab.DefaultIdx(1);

							evoluTab.CurrentSpecifySpriteIdx = 2;
							break;
						}
					};
				}
				
			}

		}

		private ExampleTabGroup featuresTabGroup;

		/// <summary>
		/// The file name of the current preview icon, large or small, kept so it can be released on
		/// the next selection.
		/// </summary>
		private string LastLargeIconName;


		
		/// <summary>
		/// Resolves a clicked slot's icon parameter to item data: directly for items, or through
		/// GetRelateItem for cards. Any other parameter is ignored and no dialogue is shown.
		/// </summary>
		private void _EventShowMaterialTip(GameObject go)
		{
			var icon = go.GetComponent<UICardIcon>();
			if(icon != null) {
				ItemTable.Item data = null;
				if(icon.Parameter != null)
				{
					if(icon.Parameter is ItemTable.Item)
					{
						data = (ItemTable.Item)icon.Parameter;
					}
					else if(icon.Parameter is CardTable.Item)
					{
						CardTable.Item temp = (CardTable.Item)icon.Parameter;
						data = temp.GetRelateItem();
					}
				}
				
				if(data == null) {
					return;
				}
				
				SimpleDialogueEvent.ShowMaterialDialogue(data);
				
				Debug.Log(
					string.Format(
						"{0}::_EventShowMaterialTip - click material '{1}:{2}'", 
						this.ToString(), 
						data.id, 
						data.name
					)
				);
			}
		}

		/// <summary>
		/// Requires playerData. It walks the recipes in CardEntities.ManufactureList, skips those
		/// AlchemyTable.ConformAlchemy rejects for this player, instantiates the rest, then
		/// refreshes the list box.
		/// </summary>
		protected override void _Bind()
		{
			if(playerData == null) {
				return;
			}
			
			List<AlchemyRelate> manufactureDataList = ASingleton<CardEntities>.Instance.ManufactureList;
			if(manufactureDataList != null)
			{
				for(int i = 0; i < manufactureDataList.Count; ++i) {
					AlchemyRelate data = manufactureDataList[i];

					if(!AlchemyTable.ConformAlchemy(playerData, data.Relate)) {
						continue;
					}

					_InstantiateManufacturesObj(data);
				}
				
				ManufactureListBox.Refresh(false);
			}
		}

		/// <summary>
		/// Empties the slots, deselects, and clears the status and preview. The list elements and
		/// _ManufactureDataList are kept.
		/// </summary>
		public override void Clear()
		{
			_ClearConfigurations();

			if(_SelectManufactureItem) {
				_SelectManufactureItem.GetComponent<UIManufactureItem>().Selected = false;
				_SelectManufactureItem = null;
			}
			
			if(ManufactureStatus != null) {
				ManufactureStatus.Clear();
			}
			
			if(SimpleCardView != null) {
				SimpleCardView.Clear();
			}
		}

		/// <summary>
		/// Clear leaves no selection. So when Bind reaches recipes that are already listed,
		/// _InstantiateManufacturesObj selects the first list element again.
		/// </summary>
		public override void Reset()
		{
			if(featuresTabGroup != null) {
				featuresTabGroup.DefaultOnSelectTabIdx = 2;
				featuresTabGroup.RefreshImmediate();
				featuresTabGroup.Tabs[1].CurrentSpecifySpriteIdx = 2;
			}

			Clear();
			Bind();
		}
	}
}
