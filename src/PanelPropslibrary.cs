/*
 * Shows the player's owned items as card icons in a scroll view and lets the player use them, sort
 * them and leave to other panels. RealInit caches the item collections, finds the child widgets,
 * and wires the buttons and the two sort components. Changing CurrentUseType sets allowUpdateOnce,
 * and OnOnceUpdate rebuilds the list from the owned items and that use type, hooking each icon's
 * click to SelectItem. SelectItem opens a dialogue whose confirm uses the item, takes one from its
 * bundle and refreshes the amount tips. Back, Deck and BackToStrengthen leave the panel;
 * DestroyWhenBackThisTime's static flag turns the next Back from a hide into a destroy.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using Renmeto.UnityEngine;
using Renmeto.UnityEngine.Extensions;
using Renmeto.UnityEngine.NGUI.Extensions;

using CardDefense;

using AlbeRex;

[Prefab("Game/PropsLibrary/PanelPropslibrary")]
public partial class PanelPropslibrary : BaseGamePanel<PanelPropslibrary>, IGamePanel
{
	////////////////////////////////////////////////
	// Register EventDelegates

	public EventDelegate.Callback OnBack { get; set; }

	////////////////////////////////////////////////
	// Public Properties

	[UnityEngine.SerializeField]
	CardDefense.UseTypeOfProps _CurrentUseType = CardDefense.UseTypeOfProps.All;
	/// <summary>
	/// Every assignment sets allowUpdateOnce, even one that repeats the current value.
	/// </summary>
	public CardDefense.UseTypeOfProps CurrentUseType
	{
		get
		{
			return _CurrentUseType;
		}
		set
		{
			_CurrentUseType = value;
			allowUpdateOnce = true;
		}
	}

	bool _BackToSquareOne = false;
	/// <summary>
	/// Once the panel is initialized, a changed value rewires the 01_prop_back button: true sends
	/// it to Back, false to BackToStrengthen.
	/// </summary>
	public bool BackToSquareOne { 
		get {
			return _BackToSquareOne;
		}
		set {
			// Before initialization only a warning is logged, but the value is still stored below,
			// and RealInit reads it when it first wires the back button.
			if(IsInitialized)
			{
				if(_BackToSquareOne != value)
				{
					var back = Features01.FindChildComponent<UIButton>("01_prop_back");
					if(value)
						setBtnEvent(back, Back);
					else
						setBtnEvent(back, BackToStrengthen);
				}
			}
			else
			{
				Debug.LogWarning(string.Format("{0}::BackToSquareOne - unexpect error.", this.ToString()));
			}
			_BackToSquareOne = value;
		}
	}

	////////////////////////////////////////////////
	// Public Methods

	public void SelectItem(GameObject go)
	{
		// Click handler that OnOnceUpdate assigns to every icon, where go is the clicked icon's
		// object.
		if(go == null)
		{
			Debug.LogError(string.Format("{0}::SelectItem - doesn't any game object selected.", this));
			return ;
		}

		UICardIcon icon = null;
		// Clearing the previous icon's flag keeps at most one icon marked selected.
		if(select != null)
		{
			icon = select.GetComponent<UICardIcon>();
			icon.selected = false;
		}
		icon = go.GetComponent<UICardIcon>();
		icon.selected = true;

		// The parameter is the bundle stored in OnOnceUpdate; a null parameter stays null through
		// the cast and is caught below.
		var bundle = (CardDefense.PlayerResourceBundle)icon.eventListener.parameter;
		if(bundle == null)
		{
			Debug.LogWarning(string.Format("{0}::SelectItem - unexpect error. missing '{1}' bundle.", this, go));
			return ;
		}
		
		var itemData = (CardDefense.OwnItemData)bundle.Resource;
		if(itemData == null)
		{
			Debug.LogWarning(string.Format("{0}::SelectItem - unexpect error. missing '{1}' item data.", this, go));
			return;
		}
		var item = itemData.GetItem();

		int subType = item.GetMainSubType();
		// Items whose main subtype passes ContainAvailableItem get a use dialogue; all other items
		// only get the material dialogue at the end.
		if(CardDefense.ItemTable.ContainAvailableItem(subType))
		{
			UIDialogueWindow uiDialogue = null;			
			bool useThis = true;
			
			// Subtype 52 with a positive keyRefItemId takes its own dialogue path and clears
			// useThis, so the general usage dialogue below is not shown.
			switch( subType )
			{
				case 52:
					if( item.keyRefItemId > 0)
					{
						// The number of owned items with id keyRefItemId picks the dialogue: above
						// zero shows 2007 with cancel and confirm actions, otherwise 2005 with the
						// default triggers.
						int chipCount = ownItemCollection.Count(item.keyRefItemId);
						ItemTable.Item chipItem = ItemTable.Find(item.keyRefItemId);
						if(chipCount > 0)
						{
							uiDialogue = DialogueWindowTable.ShowDialogue(2007, new Dictionary<UIDialogueWindow.EventUsage, UIDialogueWindow.DialogueEventDelegate> ()
							{
								{ UIDialogueWindow.EventUsage.Cancel, (d) => d.Close()}, // no, i don't want to convert this material.
								{ UIDialogueWindow.EventUsage.Confirm, (d) => 
								{
									// Confirm uses the item. On success the bundle loses one and
									// the amount tips refresh; the dialogue closes whether or not
									// the use succeeded.
									itemBaffAbilityCollection.Use(itemData, success => 
									{
										// Use success will content consume log.
										Debug.Log(string.Format("{0}::SelectItem - use item '{1}'({2}) result '{3}'", this, itemData.Id, item.id, success));

										if(success)
										{
											bundle.IncrementAmount(-1);
											UpdateAllAmountTip();
										}
										d.Close();                
									});                                                        
								} }, // yes, please convert this material and have a chips.
							});

							if(uiDialogue != null)
							{
								uiDialogue.RenderMaterialIcon(item);
								uiDialogue.Message2Text = item.itemMemo;
								uiDialogue.ReplaceSymbolOfMessageText(chipItem.name);
							}
						}
						else
						{
							uiDialogue = DialogueWindowTable.ShowDialogue(2005, DialogueWindowTable.DefaultTriggerDic);
							if(uiDialogue != null)
							{
								uiDialogue.RenderMaterialIcon(item);
								uiDialogue.Message2Text = item.itemMemo;
								uiDialogue.ReplaceSymbolOfMessageText(chipItem.name);
							}
						}
						
						useThis = false;
					}
					break;
			}
			
			// This is the general path for usable items, with the same confirm behaviour as the
			// subtype 52 dialogue.
			if(useThis)
			{
				uiDialogue = DialogueWindowTable.ShowDialogue(DialogueWindowTable.Dialogue.UsageTips, new Dictionary<UIDialogueWindow.EventUsage, UIDialogueWindow.DialogueEventDelegate> ()
				{
					{ UIDialogueWindow.EventUsage.Cancel, (d) => d.Close()},
					{ UIDialogueWindow.EventUsage.Confirm, (d) => 
						{
							itemBaffAbilityCollection.Use(itemData, success => 
							{
								// Use success will content consume log.
								Debug.Log(string.Format("{0}::SelectItem - use item '{1}'({2}) result '{3}'", this, itemData.Id, item.id, success));

								if(success)
								{
									bundle.IncrementAmount(-1);
									UpdateAllAmountTip();
								}
								d.Close();                
							});                                                        
						} },
				});
				
				if(uiDialogue != null)
				{
					uiDialogue.RenderMaterialIcon(item);
					uiDialogue.Message2Text = item.itemMemo;
				}
			}
		}
		else
		{
			SimpleDialogueEvent.ShowMaterialDialogue(item);
		}

		// The selection is recorded on every path that gets this far, whichever dialogue was
		// opened.
		select = go;
		Debug.Log(string.Format("{0}::SelectItem - select '{1}'", this, select));
	}

	public void ExcerptPropsByUse(SimpleTab tab)
	{
		if(tab == null)
			return ;

		// The tab's value is converted to the enum and goes through the CurrentUseType setter, so
		// the list is flagged for rebuilding.
		CurrentUseType = EnumUtils.GetEnumValue<CardDefense.UseTypeOfProps>((int)tab.Value);
		Debug.Log(string.Format("{0}::ExcerptPropsByUse - use {1}", this.ToString(), tab.Value));
	}

	public void SortPropsByGuild(SimpleTab tab)
	{
		if(tab == null)
			return ;

		// When no guild collection is available this returns without sorting.
		if(mGuildCollection == null || mGuildCollection.Count <= 0)
			return ;

		// ShiftPrimary gives the new guild order that GuildCompare ranks by; the view refreshes
		// only when that order is non-empty.
		mGuildOrderList = GenericUtils.ShiftPrimary<int>(mGuildCollection, (int)tab.Value);
		if(mGuildOrderList != null && mGuildOrderList.Count > 0)
			scrollViewBox.Refresh();

		Debug.Log(string.Format("{0}::SortPropsByGuild - guild {1}", this.ToString(), tab.Value));
	}

	public void ExpandSpace()
	{
		Debug.Log(string.Format("{0}::ExpandSpace", this.ToString()));

		// Asks the warehouse purchase handler to expand props space. A success refreshes the tips.
		// Going to deposit hides this panel, and returning from deposit quits PanelDeposit, then
		// shows and refreshes this panel.
		Messenger.Broadcast<EventArgs>("PurchaseWarehouseHandler", new WarehouseParameter()
		                               {
			option = WarehouseParameter.Option.Props,
			onSuccess = () =>
			{
				UpdateAllAmountTip();
			},
			onIfGotoDeposit = () =>
			{
				Hide();
			},
			onAfterDepositBack = () =>
			{
				PanelDeposit.Quit();
				
				Show();
				Refresh();
			},
		});
	}

	public void Deck()
	{
		Debug.Log(string.Format("{0}::Deck", this.ToString()));
		
		// The panel is destroyed first. An awake PanelCombine is switched to retrieve in place;
		// otherwise GameEvents opens combine at its Retrieve part.
		gameObject.Destroy();

		if(PanelCombine.IsAwake)
		{
			PanelCombine cp = PanelCombine.Instance;
			cp.EventTransformRetrieve();
		}
		else
		{
			GameEvents.GotoCombine(PanelCombine.Part.Retrieve);
		}
	}

	public void Back() 
	{
		Debug.Log(string.Format("{0}::Back", this.ToString()));
		// The static flag is consumed by one Back, so the following Back hides again.
		if(mAllowDestroyWhenBackThisTime)
		{
			gameObject.Destroy();
			mAllowDestroyWhenBackThisTime = false;
		}
		else
		{
			Hide();
		}
		// OnBack runs as the callback given to BetterWaitPanel's Play, and is skipped when unset.
		BetterWaitPanel.Instance.Play
		(
			new EventDelegate.Callback(
				() =>
				{
					if( OnBack != null )
						OnBack();					
				}
			)
		);
	}

	public void BackToStrengthen()
	{
		Debug.Log(string.Format("{0}::BackToStrengthen", this.ToString()));
		
		// This mirrors Deck, but the target is the strengthening part of combine.
		gameObject.Destroy();
		
		if(PanelCombine.IsAwake)
		{
			Debug.Log(string.Format("{0}::BackToStrengthen - combine is awake.", this.ToString()));
			PanelCombine cp = PanelCombine.Instance;
			cp.EventTransformStrengthen();
		}
		else
		{
			GameEvents.GotoCombine(PanelCombine.Part.Strengthening);
		}		
	}

	////////////////////////////////////////////////
	// Private Fields

	ExampleScrollViewBox scrollViewBox = null;

	/// <summary>
	/// These two tips are refreshed together by UpdateAllAmountTip.
	/// </summary>
	ComplexAmountTip MaterialSpaceTip = null;
	SimpleAmountTip SoulGemAmount = null;

	/// <summary>
	/// Each Features transform is looked up by name on first use and cached; a failed lookup leaves
	/// null, so the search repeats on the next access.
	/// </summary>
	Transform _Features01 = null;
	Transform Features01
	{
		get
		{
			if(_Features01 == null)
			{				
				_Features01 = transform.Find("Features01");
			}
			return _Features01;
		}
	}
	Transform _Features02 = null;
	Transform Features02
	{
		get
		{
			if(_Features02 == null)
			{				
				_Features02 = transform.Find("Features02");
			}
			return _Features02;
		}
	}
	Transform _Features03 = null;
	Transform Features03
	{
		get
		{
			if(_Features03 == null)
			{				
				_Features03 = transform.Find("Features03");
			}
			return _Features03;
		}
	}

	/// <summary>
	/// This is the last icon object passed to SelectItem, used to deselect it on the next click.
	/// </summary>
	GameObject select = null;

	SimpleTab useTypeTab = null;
	SimpleTab guildTypeTab = null;

	ExampleSort guildSort = null;

	List<int> mGuildCollection = null;
	List<int> mGuildOrderList = null;

	/// <summary>
	/// The flag is static, so DestroyWhenBackThisTime can be called before an instance exists and
	/// the flag is shared by all instances.
	/// </summary>
	static bool mAllowDestroyWhenBackThisTime = false;

	////////////////////////////////////////////////
	// Public Static Methods

	public static void DestroyWhenBackThisTime()
	{
		mAllowDestroyWhenBackThisTime = true;
	}

	////////////////////////////////////////////////
	// Private Methods

	void Awake()
	{
		// The base background name is filled in only when nothing has been set already.
		if(string.IsNullOrEmpty(DefaultBackgroundName))
			DefaultBackgroundName = "background04";
	}

	/// <summary>
	/// Clearing first leaves the given callback as the button's only click handler; a null button
	/// or callback changes nothing.
	/// </summary>
	void setBtnEvent(UIButton btn, EventDelegate.Callback e)
	{
		if(btn != null && e != null)
		{
			btn.ClearClickEvent();
			btn.AddClickEvent(e, false);
		}
	}

	CardDefense.OwnItemCollection ownItemCollection;
	CardDefense.ItemBaffAbilityCollection itemBaffAbilityCollection;

	protected override void RealInit()
	{
		// Both collections are cached here, and OnOnceUpdate, SelectItem and UpdateAllAmountTip
		// rely on them being set.
		ownItemCollection = GetCollection<CardDefense.OwnItemCollection>();
		itemBaffAbilityCollection = GetCollection<CardDefense.ItemBaffAbilityCollection>();

		Transform features = null;

		scrollViewBox = transform.FindChildComponent<ExampleScrollViewBox>("PropsList");
		if(scrollViewBox == null)
		{
			Debug.LogError(string.Format("{0} - lost PropsList", this));
		}

		MaterialSpaceTip = gameObject.AddNewChild<ComplexAmountTip>("PropsAmount");
		SoulGemAmount = transform.FindChildComponent<SimpleAmountTip>("SoulGemAmount");

		if(Features01 != null)
		{
			// The back button uses setBtnEvent so later BackToSquareOne changes replace its
			// handler; deck and extend only append one.
			Features01.ForEachChild
			(
				t =>
				{
					var btn = t.GetComponent<UIButton>();
					if(btn != null)
					{
						switch( t.name )
						{
							case "01_prop_back":								
								if(_BackToSquareOne)
									setBtnEvent(btn, Back);
								else
									setBtnEvent(btn, BackToStrengthen);
								break;
							case "02_prop_deck":
								btn.AddClickEvent(Deck, false);
								break;
							case "03_prop_extend":
								btn.AddClickEvent(ExpandSpace, false);
								break;
						}
					}
				}
			);
		}
		if(Features02 != null)
		{
			features = Features02.Find("01");
			if(features != null)
			{
				var costUpDown = features.gameObject.AddMissingComponent<ExampleSort>();
				costUpDown.target = scrollViewBox.gameObject;
				// The cost sort ranks icons 1 when the item passes ContainAvailableItem and 0
				// otherwise, grouping usable items apart from the rest.
				costUpDown.onFetchElementValue = t =>
				{
					var itemData = ((UICardIcon)t.GetComponent<UICardIcon>()).Parameter as CardDefense.OwnItemData;
					var item = itemData.GetItem();
					int value = ItemTable.ContainAvailableItem(item.GetMainSubType()) ? 1 : 0;
					return value;
				};

				useTypeTab = features.GetComponent<SimpleTab>();
				if(useTypeTab != null && string.IsNullOrEmpty(useTypeTab.Prefix))
				{
					useTypeTab.Prefix = "ui_cargo_props_";
				}
			}
			
			features = Features02.Find("02");
			if(features != null)
			{
				guildSort = features.gameObject.AddMissingComponent<ExampleSort>();
				guildSort.target = scrollViewBox.gameObject;
				// The guild sort cycles through groups keyed by each item's color value.
				guildSort.mode = ExampleSort.Mode.Cycle;

				guildSort.onFetchElementValue = t =>
				{
					var itemData = ((UICardIcon)t.GetComponent<UICardIcon>()).Parameter as CardDefense.OwnItemData;
					var item = itemData.GetItem();
					return item.color;
				};

				guildTypeTab = features.GetComponent<SimpleTab>();
				if(guildTypeTab != null && string.IsNullOrEmpty(guildTypeTab.Prefix))
				{
					guildTypeTab.Prefix = "ui_cargo_guild_large_";
				}
			}
		}
		
		// The scroll view starts empty; OnOnceUpdate fills it.
		scrollViewBox.NumericNamed = true;
		scrollViewBox.CheckInitValid();
		scrollViewBox.RemoveAllElement();

		Debug.Log(string.Format("{0}::RealInit - complete.", this));
	}

	protected override void OnOnceUpdate()
	{
		UpdateAllAmountTip();
		List<CardDefense.OwnItemData> itemList = ownItemCollection.ToList();
		// Bundles are built from all owned items and the current use type.
		var bundles = PlayerResourceBundleHelper.GetItemBundles(itemList, _CurrentUseType);
		scrollViewBox.Clear();

		Debug.Log(string.Format("{0}::OnOnceUpdate - fetch '{1}' total {2} resource.", this, _CurrentUseType, bundles.Length));

		for(int index = 0; index < bundles.Length; ++index)
		{
			var bundle = bundles[index];
			// Each icon calls SelectItem with its own bundle as the listener parameter, and
			// releasing a bundle refreshes the scroll view.
			bundle.Icon.eventListener.onClick = SelectItem;
			bundle.Icon.eventListener.parameter = bundle;
			bundle.Icon.Refresh(false);
			bundle.OnRelease = () => 
            {
                scrollViewBox.RefreshViews();
            };
			// After the loop this holds the last added icon, which OnGUI reports on.
			currentIcon = bundle.Icon;
			scrollViewBox.AddElement(bundle.Icon.transform);
		}

		scrollViewBox.ResetPosition();
		
		if(guildSort != null)
		{
			try
			{
				// Guild group values come from every owned item, not only the bundles shown.
				var itemList2 = itemList.ConvertAll(oi => oi.GetItem());
				guildSort.sortGroupValues = ItemTable.GetDistinctGuildArr(itemList2);
				
				guildSort.Play();
			}
			catch(Exception exception)
			{
				// A failing guild sort is logged, and the list already built stays in place.
				Debug.LogException(exception);
			}
		}
		
		Debug.Log(string.Format("{0}::OnOnceUpdate - has {1} item bundles on scroll view box", this, scrollViewBox.GetElementCount()));		
	}

	// for debug
	UICardIcon currentIcon;
	void OnGUI()
	{
		var uiCamera = NGUIUtil.CurrentUICamera;
		// The overlay is drawn only after the panel is fully done and while the current UI camera
		// has debug on.
		if(isFullyDone && uiCamera != null && uiCamera.debug)
		{
			Vector3 boundSize = Vector3.zero;
			if(currentIcon != null)
				boundSize = currentIcon.GetBoxCollider().size;

			string m = string.Format("{0} panelDepth={1}, scrollviewDepth={2}, dragOutlineDepth={3}, currentElementUicardiconDepth={4}, currentElementCollider[x={5},y={6}]",
                                     this,
			                         panel.depth, 
			                         scrollViewBox.uiScrollPanel.depth, 
			                         scrollViewBox.DragOutline.GetComponent<UIWidget>().depth, 
			                         currentIcon != null ? currentIcon.depth : 0,
			                         boundSize.x,
			                         boundSize.y
			                        );
			GUILayout.Label(string.Empty);
			GUILayout.Label(m);
		}
	}

	/// <summary>
	/// Icons are ranked by their color's index in mGuildOrderList, or by the raw color when no
	/// order is set. With order [3,1,2], color 3 gets index 0 and color 1 gets index 1, so color 3
	/// sorts first.
	/// </summary>
	int GuildCompare(Transform left, Transform right)
	{
		var leftUICardIcon = left.GetComponent<UICardIcon>();
		var rightUICardIcon = right.GetComponent<UICardIcon>();

		var leftItemData = leftUICardIcon.Parameter as CardDefense.OwnItemData;
		var rightItemData = rightUICardIcon.Parameter as CardDefense.OwnItemData;
		if(leftItemData != null && rightItemData != null)
		{
			var leftItem = leftItemData.GetItem();
			var rightItem = rightItemData.GetItem();

			int leftValue = mGuildOrderList != null ? mGuildOrderList.IndexOf(leftItem.color) : leftItem.color;
			int rightValue = mGuildOrderList != null ? mGuildOrderList.IndexOf(rightItem.color) : rightItem.color;

			if(leftValue != -1 && rightValue != -1)
			{
				if(leftValue > rightValue)
					return 1;
				else if(leftValue < rightValue)
					return -1;
				else
					return 0;
			}
		}
		// Missing item data, or a color absent from the order, gives -1.
		return -1;
	}

	void UpdateAllAmountTip()
	{
		// Space used and warehouse maximum feed the material tip, and the soul gem count feeds its
		// own tip.
		MaterialSpaceTip.MaxAmount = ownItemCollection.maxItemWarehouse;
		MaterialSpaceTip.Amount = ownItemCollection.itemWarehouse;
		SoulGemAmount.Amount = ownItemCollection.GetSoulGem();
	}
	
}
