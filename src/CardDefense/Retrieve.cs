/*
 * Runs a card-selling ("retrieve") screen inside a PanelCombine. It lists owned cards or enhance
 * items, lets the player mark cards for sale, keeps running totals in a UICardRetrieve, and sends
 * the sale to StoreService. Awake caches the data collections, and Load pre-requests small icons
 * and waits for the FileLoader. RealStart then loads the prefabs and wires every button, and _Bind
 * opens the deck view. A click on a card goes through EventClickCardFromDeck, which shows the card
 * and toggles it in _OnSellList through _CouldOnSell; the confirm button goes through
 * _EventClickRetrieve. _OnSellList and the CardRetrieve counters are shared state and must change
 * together.
 */
using Renmeto.UnityEngine;
using UnityEngine;
using AlbeRex;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Renmeto.UnityEngine.Extensions;
using Renmeto.UnityEngine.NGUI;
using Renmeto.UnityEngine.NGUI.Extensions;

namespace CardDefense
{
  public class Retrieve : MainBase
	{
		public bool UpdateCardStatusNow = true;
		/// <summary>
		/// Card icon objects currently marked for sale. In this class only icons whose Parameter is
		/// OwnCardData are added, which GetAllSellId and the sell callback rely on when they cast.
		/// </summary>
		private List<GameObject> _OnSellList = new List<GameObject>();

		/// <summary>
		/// The values double as tab indices: GetTabEnum casts TabList.IndexOf, so the order of
		/// TabGroup.Tabs must follow this enum. A tab missing from the list yields -1, which is
		/// NONE.
		/// </summary>
		public enum Page
		{
      NONE = -1,
			Card = 0,
			Tatter = 1,
			Stuff = 2,
		}

		private OwnCardCollection			    ownCardCollection = null;
		private OwnItemCollection			    ownItemCollection = null;
		private PlayerCollection			    playerCollection = null;
		private FormationCollection			  formationCollection = null;
		private UILabel 					          cardWarehouseLabel = null;
		private ExampleScrollViewBox		    _listBox = null;
		private bool						            refreshOnceSellStatus = false;
		private NGUIProgress				        expProgress = null;
		private UICardIcon					        selectUiCard = null;

		public ExampleTabGroup TabGroup = null;
		public Page FirstSelectedTab = Page.Card;
		/// <summary>
		/// Stops ExpandSpace from broadcasting again while a purchase flow is open. Only the
		/// onSuccess and onFail callbacks clear it.
		/// </summary>
		private bool isPlayingExpandSpace = false;
		public UISimpleCard SimpleCardView { get; private set; }
		public UICardIcon CardArtwork { get; private set; }
		public UIField SimplePropertyView { get; private set; }
		public CharacterInfoButton InfoButton { get; private set; }
		public UICardRetrieve CardRetrieve { get; private set; }
		/// <summary>
		/// Created lazily on first access and then cached. If the prefab or its
		/// ExampleScrollViewBox is missing it returns null, and because _listBox stays null the
		/// next access tries again.
		/// </summary>
		protected ExampleScrollViewBox listBox
		{
			get
			{
				if (_listBox == null)
				{
					string path = string.Format("{0}{1}", "Game/Combine/", "Retrieve_ListBox");
					GameObject prefab = AddPrefabs(path);
					if (prefab == null)
					{
						return null;
					}

					_listBox = prefab.GetComponent<ExampleScrollViewBox>();
					if (_listBox == null)
					{
						return null;
					}

					_listBox.CheckInitValid();
				}

				return _listBox;
			}
		}

		/// <summary>
		/// Looked up on Parent on every access rather than cached.
		/// </summary>
		private PanelCombine panelCombine
		{
			get
			{
				return Parent.GetComponent<PanelCombine>();
			}
		}

		protected ExampleTab CurrentSelectedTab { get; set; }

		protected IList<ExampleTab> TabList { get; set; }

		/// <summary>
		/// Copies the group's tabs, installs OnSelectTab as the select handler and uses
		/// FirstSelectedTab as the default index. With no tabs it returns whatever Utils.ErrorLog
		/// returns.
		/// </summary>
		protected bool InitialTabGroup()
		{
			TabList = new List<ExampleTab>(TabGroup.Tabs);
			if (TabList == null || TabList.Count <= 0)
			{
				return Utils.ErrorLog("No tabs");
			}

			TabGroup.OnSelect = OnSelectTab;
			TabGroup.DefaultOnSelectTabIdx = (int)FirstSelectedTab;
			TabGroup.AllowInvokeOnSelectEventInRefresh = true;
			return true;
		}

        /// <summary>
        /// Swaps the sprites of the previously selected tab back and then swaps the new one.
        /// Selecting the tab that is already current swaps it twice, so it stays in its pressed
        /// look.
        /// </summary>
        protected virtual void OnSelectTab(ExampleTab selectedTab)
        {
            Debug.Log("current selected tab = " + selectedTab.name);

            if (CurrentSelectedTab != null)
            {
                SwapTabButtonNormalAndPressedSprite(CurrentSelectedTab);
                CurrentSelectedTab = null;
            }

            CurrentSelectedTab = selectedTab;
            SwapTabButtonNormalAndPressedSprite(CurrentSelectedTab);
        }

		protected Page GetTabEnum(ExampleTab tab)
		{
			return (Page)(TabList.IndexOf(tab));
		}

		/// <summary>
		/// Trace with normal A and pressed B: after one call, normal is B, hover is B and pressed
		/// is A. A second call gives normal A, hover A, pressed B, so hover ends as the new normal
		/// sprite rather than its original value.
		/// </summary>
		protected void SwapTabButtonNormalAndPressedSprite(ExampleTab tab)
		{
			UIButton button = tab.GetComponent<UIButton>();
			if (button == null)
			{
				return;
			}

			string tempSprite = button.normalSprite;
			button.normalSprite = button.pressedSprite;
			button.hoverSprite = button.pressedSprite;
			button.pressedSprite = tempSprite;
		}

		/// <summary>
		/// Puts every tab button back to its normal colour and state, then selects index 1
		/// (Page.Tatter) by calling OnSelectTab directly rather than through the group.
		/// </summary>
		public void EnableAllTab()
		{
			foreach (var tab in TabList)
			{
				UIButton button = tab.GetComponent<UIButton>();
				button.DefaultStatusWhiteColor();
				button.SetState(UIButtonColor.State.Normal, true);
			}

			TabGroup.DefaultOnSelectTabIdx = 1;
			TabGroup.AllowInvokeOnSelectEventInRefresh = true;
			OnSelectTab(TabList[1]);
		}

		#region Handler

		/// <summary>
		/// Confirm-button handler for a sale. When itemWarehouse is above maxItemWarehouse it only
		/// broadcasts the warehouse-full flow and returns. Otherwise it opens the SellTips
		/// dialogue, whose confirm calls StoreService.Sell with the marked ids.
		/// </summary>
		private void _EventClickRetrieve()
		{
			PanelCombine _PanelCombine = Parent.GetComponent<PanelCombine>();
			if (_PanelCombine == null)
			{
				return;
			}

			if (playerData == null)
			{
				return;
			}

			if (ownItemCollection.itemWarehouse > ownItemCollection.maxItemWarehouse)
			{
				Messenger.Broadcast("WareHouseNotEnoughHandler", new WarehouseParameter()
				{
					option = WarehouseParameter.Option.Props,
					onSuccess = delegate()
						{
							AudioClip[] effects = AMonoSingleton<PanelCombine>.Instance.SoundEffects;
							if (effects != null && effects.Length > 1)
							{
								Audio.PlayOneShot(effects[1]);
							}
						},
				});
				return;
			}

			// Captured by the closures below; it is cleared first so that only this sale's rewards
			// are shown.
			ShowCardListWindow showCardWindow = ShowCardListWindow.Get();
			showCardWindow.Clear();

			var window = DialogueWindowTable.ShowDialogue(DialogueWindowTable.Dialogue.SellTips,
				new Dictionary<UIDialogueWindow.EventUsage, UIDialogueWindow.DialogueEventDelegate>()
				{
					{UIDialogueWindow.EventUsage.Cancel, delegate(UIDialogueWindow __self) {
						__self.Close();
					}},
					{UIDialogueWindow.EventUsage.Confirm,
						delegate(UIDialogueWindow __self) {
							if (playerData == null)
							{
								Debug.LogError(string.Format("{0}::_EventClickRetrieve - missing player data.", this.ToString()));
								return;
							}

							// On failure the dialogue closes and the marks stay in place. On
							// success each returned resource is added to the reveal window and to
							// playerCollection. Each marked card is then removed from
							// playerCollection and its icon destroyed, and the views are
							// recomputed.
							AMonoSingleton<ServiceFactory>.Instance.GetService<StoreService>().Sell(GetAllSellId(),
							                                                                        delegate(bool success, IPlayerResource[] resources) {
								if (!success){
									__self.Close();
									return;
								}

								if (resources != null && resources.Length > 0)
								{
									for (int i = 0; i < resources.Length; i++)
									{
										if (resources[i] is OwnCardData)
										{
											OwnCardData ownCard = (OwnCardData)resources[i];
											ownCard.RequestSmallIconResources();
											showCardWindow.Add(ownCard.CardItem);
										}
										else if (resources[i] is OwnItemData)
										{
											OwnItemData ownItem = (OwnItemData)resources[i];
											ItemTable.Item rItem = ownItem.GetItem();
											ownItem.RequestSmallIconResources();
											showCardWindow.Add(rItem, ownItem.Count);
										}

										// Applied to every returned resource, including types that
										// match neither branch above.
										playerCollection.AddItem(resources[i]);
									}
								}

								_OnSellList.ForEach(delegate(GameObject __card) {
									UICardIcon __uiCard = __card.GetComponent<UICardIcon>();
									OwnCardData __ownCard = (OwnCardData)__uiCard.Parameter;
									if (__ownCard == null)
									{
										Debug.LogError(string.Format("{0}::_EventClickRetrieve - error", this.ToString()));
										return;
									}

									// If removal fails the icon is kept, but the list is still
									// cleared below, so that icon is no longer counted as marked.
									if (!playerCollection.RemoveItem(__ownCard))
									{
										return;
									}

									NGUITools.Destroy(__uiCard.gameObject);
								});
								_OnSellList.Clear();
								
								// Order matters here. _UpdateRetrieveView folds the consumption
								// into GTotal and GoldTotal and zeroes it, so that
								// _UpdatePlayerData then sees zero consumption and writes the
								// totals back to ownItemCollection.
								listBox.Refresh(false);
								_UpdateRetrieveView();
								_UpdatePlayerData();
								_DefaultStatus();
								__self.Close();
							});
							
							// Queued from the confirm handler next to the Sell call, not from
							// inside the Sell callback. It plays the reveal window only if the
							// window has entries.
							GameEvents.AlphaWait(null, delegate()
								{
									if (!showCardWindow.IsEmpty)
									{
										showCardWindow.Play();
									}
									
									if (_PanelCombine.SoundEffects != null &&
									    _PanelCombine.SoundEffects[1] != null)
									{
										Audio.PlayOneShot(_PanelCombine.SoundEffects[1]);
									}
								});
					}},
				});
			
			if (window != null)
			{
				// The dialogue's placeholders are filled in this order: GConsumption first, then
				// GoldConsumption.
				window.ReplaceSymbolOfMessageText(new string[] {
				CardRetrieve.GConsumption.ToString(),
				CardRetrieve.GoldConsumption.ToString() });
			}			
		}

		/// <summary>
		/// Opens the card-warehouse purchase flow. Success refreshes the warehouse label; the
		/// deposit callbacks hide the panel and later quit the deposit panel, then show and refresh
		/// this panel.
		/// </summary>
		public void ExpandSpace()
		{
			Debug.Log(string.Format("{0}::ExpandSpace", this.ToString()));

			if (!isPlayingExpandSpace)
			{
				isPlayingExpandSpace = true;
				Messenger.Broadcast("PurchaseWarehouseHandler", new WarehouseParameter()
				{
					option = WarehouseParameter.Option.Card,
					onSuccess = delegate()
						{
							ViewPlayerCardWarehouse();
							isPlayingExpandSpace = false;
						},
					onFail = delegate()
						{
							isPlayingExpandSpace = false;
						},
					onIfGotoDeposit = delegate()
						{
							panelCombine.Hide();
						},
					onAfterDepositBack = delegate()
						{
							AMonoSingleton<PanelDeposit>.Quit();
							panelCombine.Show();
							panelCombine.Refresh();
						},
				});
			}
		}

		/// <summary>
		/// Click handler for every list icon. It ignores icons without a Parameter, moves the
		/// selected highlight and always shows the artwork. For an OwnCardData it also fills the
		/// property view, the exp bar and the panel's SelectCardData. For an OwnItemData it only
		/// binds the artwork.
		/// </summary>
		private void EventClickCardFromDeck(GameObject go)
		{
			PanelCombine _PanelCombine = Parent.GetComponent<PanelCombine>();
			UICardIcon uiCard = go.GetComponent<UICardIcon>();

			if (uiCard == null)
			{
				return;
			}

			if (uiCard.Parameter == null)
			{
				return;
			}

			if (selectUiCard != null)
			{
				selectUiCard.selected = false;
			}

			uiCard.selected = true;

			NGUITools.SetActive(CardArtwork.gameObject, true);
			if (uiCard.Parameter is OwnCardData)
			{
				OwnCardData cardData = (OwnCardData)(uiCard.Parameter);
				// A card toggles its sale mark on each click, but only when it is not in a
				// formation, not locked and not equipped. Selecting and marking are therefore the
				// same click.
				if (!formationCollection.ContainFromCharacter(cardData) && !cardData.Locked && !cardData.IsEquipped)
				{
					_CouldOnSell(go);
				}

				// The lock control is shown for CHARACTER and WEAPON cards. The nickname title is
				// shown for CHARACTER, RUNE and ARMOR cards.
				if (cardData.CardItem.cardType == (int)ItemTable.eCardType.CHARACTER || cardData.CardItem.cardType == (int)ItemTable.eCardType.WEAPON)
				{
					CardArtwork.ActiveComposition(UICardIcon.Composition.Lock, true);
				}
				else
				{
					CardArtwork.ActiveComposition(UICardIcon.Composition.Lock, false);
				}

				if (cardData.CardItem.cardType == (int)ItemTable.eCardType.CHARACTER ||
					cardData.CardItem.cardType == (int)ItemTable.eCardType.RUNE ||
					cardData.CardItem.cardType == (int)ItemTable.eCardType.ARMOR)
				{
					CardArtwork.ActiveComposition(UICardIcon.Composition.TitleNickName, true);
				}
				else
				{
					CardArtwork.ActiveComposition(UICardIcon.Composition.TitleNickName, false);
				}

				string curLargeIconName = cardData.GetCardItem().GetLargeIconFileName();
				// Example: if the last icon was "A" and this card uses "B", then "A" is released.
				// Clicking a card with the same icon keeps it loaded.
				if (!string.IsNullOrEmpty(LastLargeIconName) && curLargeIconName != LastLargeIconName)
				{
					FileLoader.Release(new List<string>() { LastLargeIconName });
				}

				LastLargeIconName = curLargeIconName;
				// The artwork is bound only once the large icon has been loaded from cache.
				FileLoader.CheckAndRequest(LastLargeIconName,
					delegate(WWW www)
					{
						CardArtwork.Bind(cardData);
					}, LoadType.FromCache);

				SimplePropertyView.Bind(cardData.CardItem);
				setCurrentCardExpStatus(cardData.CardItem);
				// Read later by EventShowCardInfo and Refresh.
				_PanelCombine.SelectCardData = cardData.CardItem;
			}
			else if (uiCard.Parameter is OwnItemData)
			{
				OwnItemData itemData = (OwnItemData)(uiCard.Parameter);
				CardArtwork.Bind(itemData);
			}

			selectUiCard = uiCard;
		}

		private void EventShowCardInfo()
		{
			PanelCombine _PanelCombine = Parent.GetComponent<PanelCombine>();
			Debug.Log(string.Format("{0}::EventShowCardInfo - {1}", this, _PanelCombine.SelectCardData));

			clearSellStatus();
			_PanelCombine.EventShowCardInfo();
		}

		/// <summary>
		/// Lock-toggle callback from the artwork. It acts only while the artwork shows the same
		/// object as the selected icon, and it treats that object as OwnCardData. Both lock flags
		/// are updated and the change is saved through OwnCardService.
		/// </summary>
		private void EventClickLockup(bool status)
		{
			if (selectUiCard != null && CardArtwork != null && CardArtwork.Parameter == selectUiCard.Parameter)
			{
				OwnCardData ownCardData = ((OwnCardData)(selectUiCard.Parameter));
				ownCardData.Locked = status;
				ownCardData.CardItem.lockUp = status;
				AMonoSingleton<ServiceFactory>.Instance.GetService<OwnCardService>().SaveLock(ownCardData.Id, status);

				// Cards in a formation or equipped keep their prompt.
				if (formationCollection.ContainFromCharacter(ownCardData))
				{
					return;
				}

				if (ownCardData.CardItem.isEquipped)
				{
					return;
				}

				// Locking a card that is marked for sale calls _CouldOnSell again, which unmarks
				// it and subtracts its amounts before the Locking prompt is set.
				if (status)
				{
					GameObject g = _OnSellList.Find(delegate(GameObject __card) {
						return __card == selectUiCard.gameObject;
					});

					if (g != null)
					{
						_CouldOnSell(g);
					}

					selectUiCard.prompt = UICardIcon.Prompt.Locking;
				}
				else
				{
					selectUiCard.prompt = UICardIcon.Prompt.None;
				}
            }
		}

		#endregion

		/// <summary>
		/// Returns ids in list order and uses 0 for any entry with a null Parameter. An empty list
		/// gives an empty array.
		/// </summary>
		private long[] GetAllSellId()
		{
			if (_OnSellList != null && _OnSellList.Count > 0)
			{
				long[] ret = new long[_OnSellList.Count];
				for (int i = 0; i < _OnSellList.Count; i++)
				{
					UICardIcon uiCard = _OnSellList[i].GetComponent<UICardIcon>();
					OwnCardData ownCard = (OwnCardData)uiCard.Parameter;
					ret[i] = (ownCard != null) ? ownCard.Id : 0;
				}

				return ret;
			}
			else
			{
				return new long[] { };
			}
		}

		/// <summary>
		/// Shows the count as "used / max". For example, 45 cards and a limit of 100 gives "45 /
		/// 100".
		/// </summary>
		private void ViewPlayerCardWarehouse()
		{
			if (cardWarehouseLabel != null)
			{
				int Size = ownCardCollection.cardTotals;
				int maxSize = ownCardCollection.maxCardWarehouse;
				cardWarehouseLabel.text = string.Format("{0} / {1}", Size, maxSize);
			}
		}
		
		/// <summary>
		/// Toggles one icon in or out of the sale list and adjusts the CardRetrieve counters by the
		/// same amounts, so two toggles in a row restore the counters. It does nothing without
		/// CardRetrieve. The confirm button is enabled exactly when the list is not empty.
		/// </summary>
		protected void _CouldOnSell(GameObject cardItem)
		{
			if (cardItem != null && _OnSellList != null && CardRetrieve != null)
			{
                UICardIcon uiCard = cardItem.GetComponent<UICardIcon>();
                AmountTip amountTip = uiCard.GetAmountTip(1);
				int _card_rarity = 0;

                if (uiCard.Parameter != null)
                {
                    if (uiCard.Parameter is CardTable.Item)
                    {
                        // Gold cost is rarity minus 2, floored at 0 below. For example, rarity 5
                        // adds 3 and rarity 2 or lower adds 0.
                        _card_rarity = ((CardTable.Item)uiCard.Parameter).rarity - 2;
                    }
                    else if (uiCard.Parameter is OwnCardData)
                    {
                        _card_rarity = ((OwnCardData)uiCard.Parameter).CardItem.rarity - 2;
                    }
                    else if (uiCard.Parameter is ItemTable.Item)
                    {
                        _card_rarity = ((ItemTable.Item)uiCard.Parameter).rarity - 2;
                    }
                    else if (uiCard.Parameter is OwnItemData)
                    {
                        _card_rarity = ((OwnItemData)uiCard.Parameter).GetItem().rarity - 2;
                    }
                }

				if (_card_rarity < 0)
				{
					_card_rarity = 0;
				}

				if (!_OnSellList.Contains(cardItem))
				{
					if (uiCard != null)
					{
						uiCard.prompt = UICardIcon.Prompt.Choosing;
						uiCard.disabled = true;
					}

					_OnSellList.Add(cardItem);

					CardRetrieve.CardAmount++;
					CardRetrieve.GoldConsumption += _card_rarity;
					// Slot 0 of amount tip group 1 holds the sell price that RenderDeck wrote for
					// this card.
					CardRetrieve.GConsumption += amountTip[0];
				}
				else
				{
					if (uiCard != null)
					{
						uiCard.prompt = UICardIcon.Prompt.None;
						uiCard.disabled = false;
					}

					_OnSellList.Remove(cardItem);

					CardRetrieve.CardAmount--;
					CardRetrieve.GoldConsumption -= _card_rarity;
					CardRetrieve.GConsumption -= amountTip[0];
				}


				if (_OnSellList.Count > 0)
				{
					CardRetrieve.ConfirmBtn.GetComponent<UIButton>().isEnabled = true;
				}
				else
				{
					CardRetrieve.ConfirmBtn.GetComponent<UIButton>().isEnabled = false;
				}

				CardRetrieve.RepositionNow = true;
			}
		}

		/// <summary>
		/// Clears the panel's selection and the artwork, and disables confirm. It does not touch
		/// _OnSellList or the icon prompts.
		/// </summary>
		protected void _DefaultStatus()
		{
			PanelCombine _PanelCombine = Parent.GetComponent<PanelCombine>();
			if (_PanelCombine != null)
			{
				_PanelCombine.SelectCardData = null;
			}

			if (CardArtwork != null)
			{
				CardArtwork.Clear();
				CardArtwork.mainTexture = null;
			}

			if (CardRetrieve != null)
			{
				CardRetrieve.ConfirmBtn.GetComponent<UIButton>().isEnabled = false;
			}
		}

		/// <summary>
		/// Unmarks every listed icon and empties the list. The counters and the confirm button are
		/// reset only when CardRetrieve and its ConfirmBtn exist.
		/// </summary>
		private void clearSellStatus()
		{
			if (_OnSellList != null)
			{
				for (int i = 0; i < _OnSellList.Count; i++)
				{
					GameObject g = _OnSellList[i];
					UICardIcon card = g.GetComponent<UICardIcon>();

					if (card != null)
					{
						card.prompt = UICardIcon.Prompt.None;
						card.disabled = false;
					}
				}

				_OnSellList.Clear();
			}

			if (CardRetrieve != null &&  CardRetrieve.ConfirmBtn != null)
			{
				CardRetrieve.ConfirmBtn.GetComponent<UIButton>().isEnabled = false;
				CardRetrieve.CardAmount = 0;
				CardRetrieve.GoldConsumption = 0;
				CardRetrieve.GConsumption = 0;
				CardRetrieve.RepositionNow = true;
			}
		}

		/// <summary>
		/// CHARACTER cards use CardExpTable and WEAPON cards use WeaponExpTable for the bar total.
		/// Any other type clears the bar. Passing an extra of 0 makes both occupy marks equal to
		/// the current exp.
		/// </summary>
		private void setCurrentCardExpStatus(CardTable.Item cardData)
		{
			if (cardData != null)
			{
				switch ((ItemTable.eCardType)cardData.cardType)
				{
					case ItemTable.eCardType.CHARACTER:
						setExpProgressOccupy(cardData.exp, 0);
						setExpProgressTotalExp(DataTable<CardExpTable, CardExpTable.Item>.Instance.GetTargetExp(cardData));
						break;
	
					case ItemTable.eCardType.WEAPON:
						setExpProgressOccupy(cardData.exp, 0);
						setExpProgressTotalExp(DataTable<WeaponExpTable, WeaponExpTable.Item>.Instance.GetTargetExp(cardData));
						break;

					default:
						resetExpProgress();
						break;
				}
			}
		}

		private void setExpProgressTotalExp(int exp)
		{
			if (expProgress != null)
			{
				expProgress.Total = exp;
			}
		}

		/// <summary>
		/// Example: origin 120 with extra 30 sets Occupy1 to 120 and Occupy2 to 150.
		/// </summary>
		private void setExpProgressOccupy(int origin, int extra)
		{
			if (expProgress != null)
			{
				expProgress.Occupy1 = origin;
				expProgress.Occupy2 = origin + extra;
			}
		}

		private void resetExpProgress()
		{
			if (expProgress != null)
			{
				expProgress.Clear();
			}
		}

		/// <summary>
		/// Adds the pending consumption to the shown totals and then zeroes it. For example, gold
		/// 1000 with GConsumption 250 gives a GTotal of 1250 and a GConsumption of 0. The card
		/// count is taken from the current list size, and the maximum from cardTotals.
		/// </summary>
		protected void _UpdateRetrieveView()
		{
			if (CardRetrieve != null)
			{
				CardRetrieve.GTotal = ownItemCollection.GetGold() + (int)CardRetrieve.GConsumption;
				CardRetrieve.GoldTotal = ownItemCollection.GetRune() + (int)CardRetrieve.GoldConsumption;
				CardRetrieve.CardAmount = _OnSellList.Count;
				CardRetrieve.maxCardAmount = ownCardCollection.cardTotals;
				CardRetrieve.GConsumption = 0;
				CardRetrieve.GoldConsumption = 0;
				CardRetrieve.RepositionNow = true;
			}

			ViewPlayerCardWarehouse();
		}

		/// <summary>
		/// -1 means "do not write". A total is written back only when its consumption is zero,
		/// which is why this runs after _UpdateRetrieveView. Without CardRetrieve nothing is
		/// written.
		/// </summary>
		protected void _UpdatePlayerData()
		{
			int _gold = -1;
			int _rune = -1;
			if (CardRetrieve != null)
			{
				if (CardRetrieve.GConsumption == 0)
				{
					_gold = CardRetrieve.GTotal;
				}
				if (CardRetrieve.GoldConsumption == 0)
				{
					_rune = CardRetrieve.GoldTotal;
				}
			}

			if (_gold > -1)
			{
				ownItemCollection.SetGold(_gold);
			}
			if (_rune > -1)
			{
				ownItemCollection.SetRune(_rune);
			}
		}
		/// <summary>
		/// File name of the large icon last requested for the artwork; it is kept so that the next
		/// different card can release it.
		/// </summary>
		string LastLargeIconName;
		UIButton deckBtn = null;
		UIButton fragmentBtn = null;
		UIButton materialBtn = null;
		UIButton extendWarehouseBtn = null;
		GameObject infomation = null;

		/// <summary>
		/// Wires the three left buttons to the deck, fragment and material views, and takes the tab
		/// group from their parent grid.
		/// </summary>
		protected void InitDecoration(GameObject go)
		{
			if (go != null)
			{
				deckBtn = go.transform.FindChildComponent<UIButton>("LeftBtnGrid/Btn01");
				if (deckBtn != null)
				{
					deckBtn.AddClickEvent(RenderDeck);
				}
				fragmentBtn = go.transform.FindChildComponent<UIButton>("LeftBtnGrid/Btn02");
				if (fragmentBtn != null)
				{
					fragmentBtn.AddClickEvent(RenderFragment);
				}
				materialBtn = go.transform.FindChildComponent<UIButton>("LeftBtnGrid/Btn03");
				if (materialBtn != null)
				{
					materialBtn.AddClickEvent(RenderMaterial);
				}

				TabGroup = go.transform.FindChildComponent<ExampleTabGroup>("LeftBtnGrid");
				if (!InitialTabGroup())
				{
					Debug.LogError("InitialTabGroup failed");
				}
			}
		}

		/// <summary>
		/// Points both sort controls at the list. "Rare" sorts by card or item rarity and "Lv" by
		/// card level; anything else sorts as 0. The bottom triggers are matched by object name:
		/// "01" goes back, "02" opens the props library and "03" expands the warehouse.
		/// </summary>
		private void InitFeatures(GameObject go)
		{
			if (go != null)
			{
				ExampleSort sort = go.transform.FindChildComponent<ExampleSort>("CardSort/Rare");
				if (sort != null)
				{
					sort.target = listBox.gameObject;
					sort.onFetchElementValue = delegate(Transform t) {
						UICardIcon icon = t.GetComponent<UICardIcon>();
						object value = (icon != null) ? icon.Parameter : null;
						if (value != null)
						{
							if (value is OwnCardData)
							{
								OwnCardData ownCard = (OwnCardData)value;
								return (ownCard.CardItem != null) ? ownCard.CardItem.rarity : 0;
							}
							else if (value is OwnItemData)
							{
								OwnItemData ownItem = (OwnItemData)value;
								ItemTable.Item rItem = ownItem.GetItem();
								return (rItem != null) ? rItem.rarity : 0;
							}
						}

						return 0;
					};
				}

				sort = go.transform.FindChildComponent<ExampleSort>("CardSort/Lv");
				if (sort != null)
				{
					sort.target = listBox.gameObject;
					sort.onFetchElementValue = delegate(Transform t) {
						UICardIcon icon = t.GetComponent<UICardIcon>();
						object value = (icon != null) ? icon.Parameter : null;
						if (value != null && value is OwnCardData)
						{
							return ((OwnCardData)value).Lv;
						}

						return 0;
					};
				}

				// Assumes the features prefab has a "Bottom" child and includes inactive triggers
				// in the search.
				UIEventTrigger[] eventTriggers = go.transform.Find("Bottom").gameObject.GetComponentsInChildren<UIEventTrigger>(true);
				for (int i = 0; i < eventTriggers.Length; i++)
				{
					UIEventTrigger eventTrigger = eventTriggers[i];
					switch (eventTrigger.name)
					{
						case "01":
							eventTrigger.Add(EventTriggerBehavior.Click, delegate() {
								if (AMonoSingleton<PanelExchange>.IsAwake)
								{
									AMonoSingleton<PanelExchange>.Quit();
								}

								if (AMonoSingleton<PanelCombine>.IsAwake)
								{
									panelCombine.EventTransformBack();
								}
							});
							break;

						case "02":
							eventTrigger.Add(EventTriggerBehavior.Click, delegate() {
								AMonoSingleton<PanelCombine>.Instance.Hide();
								GameEvents.GotoPropsLibrary(false);
							});
							break;

						case "03":
							eventTrigger.Add(EventTriggerBehavior.Click, ExpandSpace);
							break;
					}
				}
			}
		}

		private void ActiveExtendWarehouse(bool s)
		{
			if (cardWarehouseLabel != null)
			{
				NGUITools.SetActive(cardWarehouseLabel.gameObject, s);
			}
		}

		/// <summary>
		/// Looks up the info widgets. Both the info button and a click on the artwork lead to
		/// EventShowCardInfo, and the CardRetrieve confirm trigger leads to _EventClickRetrieve.
		/// CardRetrieve is initialised only if it is not already.
		/// </summary>
		private void InitInfo(GameObject go)
		{
			if (go != null)
			{
				SimplePropertyView = go.GetComponentInChildren<UIField>(true);
				SimplePropertyView.allowBindOnEquipAffect = true;

				cardWarehouseLabel = go.transform.FindChildComponent<UILabel>("CardWarehouseLabel");
				extendWarehouseBtn = go.transform.FindChildComponent<UIButton>("CardWarehouseLabel/CardWarehouseBtn");
				if (extendWarehouseBtn != null)
				{
					extendWarehouseBtn.AddClickEvent(ExpandSpace);
				}

				expProgress = go.transform.FindChildComponent<NGUIProgress>("ExpBG");

				CharacterInfoButton infoButton = go.GetComponentInChildren<CharacterInfoButton>(true);
				if (infoButton != null)
				{
					infoButton.uiButton.AddClickEvent(EventShowCardInfo);
				}

				CardArtwork = go.GetComponentInChildren<UICardIcon>(true);
				CardArtwork.onLockup = EventClickLockup;
				CardArtwork.mainTexture = null;
				CardArtwork.eventTrigger.Add(EventTriggerBehavior.Click, EventShowCardInfo);
				CardArtwork.CheckInitValid();

				CardRetrieve = go.GetComponentInChildren<UICardRetrieve>(true);
				if (!CardRetrieve.IsInitialized)
				{
					CardRetrieve.Init();
				}

				UIEventTrigger confirmBtn = CardRetrieve.ConfirmBtn.GetComponent<UIEventTrigger>();
				confirmBtn.Add(EventTriggerBehavior.Click, _EventClickRetrieve);

				if (SimpleCardView != null)
				{
					SimpleCardView.UseLockComponent = true;
					SimpleCardView.CurrentSizeStyle = UISimpleCard.SizeCustomized.Normal;
					SimpleCardView.FileDirectory = UISimpleCard.DEFAULT_FILE_DIRECTORY;
					SimpleCardView.enabled = false;
				}
			}

			// Stored even when go is null; activeSomething uses it to show or hide the info area.
			infomation = go;
		}
		
		/// <summary>
		/// Caches the shared data collections that every later step reads.
		/// </summary>
		protected override void Awake ()
		{
			base.Awake();
			ownCardCollection = AMonoSingleton<DataCollectionFactory>.Instance.GetDataCollection<OwnCardCollection>();
			ownItemCollection = AMonoSingleton<DataCollectionFactory>.Instance.GetDataCollection<OwnItemCollection>();
			playerCollection  = AMonoSingleton<DataCollectionFactory>.Instance.GetDataCollection<PlayerCollection>();
			formationCollection = AMonoSingleton<DataCollectionFactory>.Instance.GetDataCollection<FormationCollection>();
		}

		/// <summary>
		/// Requests small icons for the same cards that RenderDeck will list, using the same
		/// RetrieveNotInCardTypeList filter. It then yields each frame until the FileLoader reports
		/// that it is done.
		/// </summary>
		public override IEnumerator Load ()
		{
			PanelCombine panelCombine = Parent.GetComponent<PanelCombine>();
			List<OwnCardData> cardDataList = ownCardCollection.FindAll(delegate(OwnCardData c) {
				if (panelCombine.RetrieveNotInCardTypeList != null && c.CardItem != null)
				{
					return !panelCombine.RetrieveNotInCardTypeList.Contains(c.CardItem.cardType);
				}

				return true;
			});

			foreach (OwnCardData card in cardDataList)
			{
				card.RequestSmallIconResources();
			}
			
			if (!FileLoader.IsNull())
			{
				while (!FileLoader.isDone)
				{
					yield return new WaitForEndOfFrame();
				}
			}

			yield break;
		}

		/// <summary>
		/// Order matters: the tabs come first, then the list box is created and cleared, because
		/// InitFeatures uses listBox as the target of its sort controls. The reveal window starts
		/// disabled and is moved under Target.
		/// </summary>
		protected override void RealStart ()
		{
			InitDecoration(AddPrefabs("Game/Combine/Retrieve_Decoration"));
			listBox.Clear();
			InitFeatures(AddPrefabs("Game/Combine/Retrieve_Features"));
			InitInfo(AddPrefabs("Game/Combine/Retrieve_Informations"));

			ShowCardListWindow showCardWindow = ShowCardListWindow.Get();
			showCardWindow.enabled = false;
			showCardWindow.transform.AppendTo(Target);
		}
		
		#region Render from tab

		/// <summary>
		/// Deck view. It resets the sale state and the exp bar, hides the exchange panel and
		/// rebuilds one icon per owned card that passes the type filter.
		/// </summary>
		private void RenderDeck()
		{
			Debug.Log(string.Format("{0}::RenderDeck", this.ToString()));
			activeSomething(true);
			ActiveExtendWarehouse(true);
			clearSellStatus();
			resetExpProgress();
			if (CardRetrieve != null)
			{
				CardRetrieve.Active(UICardRetrieve.FeaturesEnum.BtnRetrieve, true);
			}
			if (AMonoSingleton<PanelExchange>.IsAwake)
			{
				AMonoSingleton<PanelExchange>.Instance.Hide();
			}
			
			List<OwnCardData> dataList = ownCardCollection.FindAll(delegate(OwnCardData c) {
				if (panelCombine.RetrieveNotInCardTypeList != null && c.CardItem != null)
				{
					return !panelCombine.RetrieveNotInCardTypeList.Contains(c.CardItem.cardType);
				}

				return true;
			});

			if (CardArtwork != null)
			{
				CardArtwork.ActiveComposition(UICardIcon.Composition.Lock, true);
				CardArtwork.ColliderEnable = true;
				CardArtwork.Clear();
				NGUITools.SetActive(CardArtwork.gameObject, false);
			}

			listBox.Clear();

			for (int i = 0; i < dataList.Count; i++)
			{
				OwnCardData data = dataList.ElementAtOrDefault(i);
				if (data == null)
					continue;

				UICardIcon __card = new GameObject(data.Id.ToString()).AddMissingComponent<UICardIcon>();
				// A click on an icon first notifies panelCombine.EventSelectData and then
				// EventClickCardFromDeck.
				__card.eventListener.onClick = (UIEventListener.VoidDelegate)
					DelegateUtils.CombineDistinctDelegate(__card.eventListener.onClick, (UIEventListener.VoidDelegate)panelCombine.EventSelectData);

				__card.eventListener.onClick = (UIEventListener.VoidDelegate)
					DelegateUtils.CombineDistinctDelegate(__card.eventListener.onClick, (UIEventListener.VoidDelegate)EventClickCardFromDeck);
				
				__card.ActiveComposition(UICardIcon.Composition.Cost, false);
				__card.ActiveComposition(UICardIcon.Composition.Prompt, true);
				__card.CheckInitValid();
				__card.Bind(data);
				__card.RefreshStatus();
				__card.RefreshImmediate();

				AmountTipGroup amountTipGroup = __card.GetAmountTipGroup();
				if (amountTipGroup != null)
				{
					amountTipGroup.Depth = 10;
					AmountTip amountTipData = amountTipGroup.Get(1);
					// This is the price that _CouldOnSell adds to GConsumption. It is 0 when the
					// card has no related item or no sell price is found.
					amountTipData[0] = (data.CardItem.GetRelateItem() != null) ? ItemTable.GetSellPrice(data.CardItem.GetRelateItem().id).GetValueOrDefault() : 0;
				}

				listBox.AddElement(__card.transform);
			}

			CardRetrieve.GTotal = ownItemCollection.GetGold();
			CardRetrieve.GoldTotal = ownItemCollection.GetRune();
			// Here the maximum is the number of listed cards, whereas _UpdateRetrieveView uses
			// cardTotals after a sale.
			CardRetrieve.maxCardAmount = dataList.Count;
			ViewPlayerCardWarehouse();

			listBox.ResetPosition();
		}

		/// <summary>
		/// Fragment view. It shows the exchange panel if it is awake, hides the list, the info
		/// area, the warehouse label and the retrieve button, and clears any marks.
		/// </summary>
		private void RenderFragment()
		{
			Debug.Log(string.Format("{0}::RenderFragment", this.ToString()));
			if (AMonoSingleton<PanelExchange>.IsAwake)
			{
				AMonoSingleton<PanelExchange>.Instance.Show();
			}

			activeSomething(false);
			ActiveExtendWarehouse(false);
			if (CardRetrieve != null)
			{
				CardRetrieve.Active(UICardRetrieve.FeaturesEnum.BtnRetrieve, false);
			}

			if (CardArtwork != null)
			{
				CardArtwork.Clear();
				NGUITools.SetActive(CardArtwork.gameObject, false);
			}

			clearSellStatus();
			resetExpProgress();
		}

		/// <summary>
		/// Toggles the list and the info area together, and hides the reveal window in every case.
		/// </summary>
		private void activeSomething(bool active)
		{
			if (listBox != null)
			{
				NGUITools.SetActive(listBox.gameObject, active);
			}

			if (infomation != null)
			{
				NGUITools.SetActive(infomation, active);
			}
			
			NGUITools.SetActive(ShowCardListWindow.Get().gameObject, false);
		}

		/// <summary>
		/// Material view. It lists only PROP items of subtype ENHANCE with a positive count. Their
		/// icons are wired only to EventClickCardFromDeck, which binds item artwork but never marks
		/// items for sale. The artwork collider is disabled here.
		/// </summary>
		private void RenderMaterial()
		{
			Debug.Log(string.Format("{0}::RenderMaterial", this.ToString()));
			activeSomething(true);
			ActiveExtendWarehouse(false);
			clearSellStatus();
			resetExpProgress();
			if (CardRetrieve != null)
			{
				CardRetrieve.Active(UICardRetrieve.FeaturesEnum.BtnRetrieve, false);
			}
			if (AMonoSingleton<PanelExchange>.IsAwake)
			{
				AMonoSingleton<PanelExchange>.Instance.Hide();
			}

			List<OwnItemData> dataList = ownItemCollection.FindAll(delegate(OwnItemData oi)
				{
					ItemTable.Item item = oi.GetItem();
					return (item != null 
						&& item.cardType == (int)ItemTable.eCardType.PROP 
						&& item.subType == (int)ItemTable.eSubType.ENHANCE 
						&& oi.Count > 0);
				});

			if (CardArtwork != null)
			{
				CardArtwork.ActiveComposition(UICardIcon.Composition.Lock, false);
				CardArtwork.ColliderEnable = false;
				CardArtwork.Clear();
				NGUITools.SetActive(CardArtwork.gameObject, false);
			}
			listBox.Clear();

			if (dataList == null)
				return;

			for (int i = 0; i < dataList.Count; i++)
			{
				OwnItemData data = dataList.ElementAtOrDefault(i);
				if (data == null)
					continue;

				UICardIcon __card = new GameObject(data.Id.ToString()).AddMissingComponent<UICardIcon>();
				__card.eventListener.onClick = (UIEventListener.VoidDelegate)
					DelegateUtils.CombineDistinctDelegate(__card.eventListener.onClick, (UIEventListener.VoidDelegate)EventClickCardFromDeck);
				
				__card.CheckInitValid();
				__card.Bind(data);
				__card.RefreshStatus();
				__card.RefreshImmediate();

				AmountTipGroup amountTipGroup = __card.GetAmountTipGroup();
				if (amountTipGroup != null)
				{
					amountTipGroup.Depth = 10;
					AmountTip amountTipData = amountTipGroup.Get(0);
					// Group 0 shows the item count, unlike the sell price that the deck view shows
					// in group 1.
					amountTipData[0] = data.Count;
				}

				listBox.AddElement(__card.transform);
			}

			CardRetrieve.GTotal = ownItemCollection.GetGold();
			CardRetrieve.GoldTotal = ownItemCollection.GetRune();
			CardRetrieve.maxCardAmount = dataList.Count;
			ViewPlayerCardWarehouse();

			listBox.ResetPosition();
		}

		#endregion


		/// <summary>
		/// Binding always opens the deck view.
		/// </summary>
		protected override void _Bind()
		{
			RenderDeck();
		}

		/// <summary>
		/// Runs only after initialisation. It empties _OnSellList without resetting the icon
		/// prompts; Reset follows it with Bind.
		/// </summary>
		public override void Clear()
		{
			if (_IsInitialized)
			{
				if (CardArtwork != null)
				{
					CardArtwork.Clear();
					CardArtwork.mainTexture = null;
				}

				if (SimplePropertyView != null)
				{
					SimplePropertyView.ClearAllValue();
				}

				if (SimpleCardView != null)
				{
					SimpleCardView.Clear();
				}

				if (CardRetrieve != null)
				{
					CardRetrieve.ClearAllValue();
				}

				_OnSellList.Clear();

				_DefaultStatus();
			}
		}

		public override void Reset ()
		{
			Clear();
			Bind();
		}

		/// <summary>
		/// Rebinds the property view to the panel's current SelectCardData and refreshes the status
		/// of each list element, skipping null entries.
		/// </summary>
		public override void Refresh()
		{
			PanelCombine _PanelCombine = Parent.GetComponent<PanelCombine>();
			SimplePropertyView.Bind(_PanelCombine.SelectCardData);

			if (listBox != null)
			{
				BetterList<Transform> elements = listBox.GetElementBetterList(true);

				if (elements == null)
				{
					return ;
				}

				int size = elements.size;

				if (size > 0)
				{
					for (int i = 0; i < size; i++)
					{
						Transform t = elements[i];
						if (t == null)
						{
							continue;
						}

						UICardIcon card = t.GetComponent<UICardIcon>();

						card.RefreshStatus();
					}
				}
			}
		}
    }
}
