/*
 * A shop panel that lets the player trade owned items for cards from the "City_N1" group of
 * ChangeTable entries. OnRequest preloads icon and artwork textures, then RealInit fetches the
 * collections and _Init binds the widgets and builds the list. That list has one UIRunaIcon for
 * each entry whose cost item the player holds, and the cardList map ties each icon to its change
 * id. Selecting an icon fills the stat labels through UpdateInfo, which also sets selectedId.
 * EventDrawCard then uses selectedId to request the exchange from the server and open
 * PanelDrawCard.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using CardDefense;
using AlbeRex;

using Renmeto.UnityEngine;
using Renmeto.UnityEngine.Extensions;
using Renmeto.UnityEngine.NGUI.Extensions;

using UnityEngine;

[PrefabAttribute("Game/Exchange/Exchange")]
public class PanelExchange : BaseGamePanel<PanelExchange>, IGamePanel
{
	/// <summary>
	/// Invoked by EventBack in place of returning to PanelKacha; when null, PanelKacha is shown
	/// instead.
	/// </summary>
	public EventDelegate.Callback OnBack;

	/// <summary>
	/// Static group key passed to ChangeTable.GetGroup; PreLoad and _Init both set it before the
	/// list is read.
	/// </summary>
	public static string cityName = null;

	private ExampleScrollViewBox scrollView;
	/// <summary>
	/// Maps each list icon to the ChangeTable id it stands for; cleared and rebuilt by
	/// UpdateCardListShow.
	/// </summary>
	private Dictionary<UIRunaIcon, int> cardList = new Dictionary<UIRunaIcon, int>();

	private UILabel hpLb;
	private UILabel attackLb;
	private UILabel weaponLb;
	private UILabel ResHaveCountLb;
	private UILabel defLb;
	private UILabel ResLb;
	private UICardIcon cardArwork;
	private UIRunaIcon selectedCard;

	/// <summary>
	/// Set only in UpdateInfo; while it stays 0, EventDrawCard does nothing after the space check.
	/// </summary>
	private int selectedId;
	/// <summary>
	/// Set while a warehouse purchase is in flight; only the onSuccess and onFail callbacks clear
	/// it.
	/// </summary>
	private bool isPlayingExpandSpace;

	private KachaCollection kachaColl;
	private OwnCardCollection ownCardCollection;
	private OwnItemCollection ownItemCollection;

	/// <summary>
	/// Only preloads textures; the widgets are bound later in RealInit.
	/// </summary>
	protected override IEnumerator OnRequest()
	{
		PreLoad();
	    yield break;
	}

	protected override void RealInit()
	{
		this.ownItemCollection = GetCollection<OwnItemCollection>();
		this.ownCardCollection = GetCollection<OwnCardCollection>();
		this.kachaColl = GetCollection<KachaCollection>();
		
		_Init();
	}

	/// <summary>
	/// PreLoad reads its own OwnItemCollection lookup, not the field assigned in RealInit.
	/// </summary>
	private void PreLoad()
	{
		cityName = "City_N1";
        List<int> prepareIconFileCardId = new List<int>();
        List<int> prepareIconFileItemId = new List<int>();
        List<int> prepareWeaponCardId = new List<int>();

        OwnItemCollection ownItemCollection = GetCollection<OwnItemCollection>();
        
        List<int> changeId = ChangeTable.Instance.GetGroup(cityName);
        for (int i = 0; i < changeId.Count; i++)
        {
            ChangeTable.Item changeItem = ChangeTable.Instance.GetData(changeId[i]);
            if (changeItem != null)
            {
                CardTable.Item cardItem = CardTable.Instance.GetData((int)changeItem.card1);
                int count = ownItemCollection.Count((int)changeItem.itemId);

                // Entries whose cost item the player does not hold are skipped, matching the
                // filter in UpdateCardListShow.
                if (count == 0)
                    continue;

                if (cardItem != null)
                {
                    if (!prepareIconFileCardId.Contains(cardItem.id))
                    {
                        if (!Utils.IsBlank(cardItem.smallFile))
                            FileLoader.CheckAndRequest("Textures/Icons/" + cardItem.smallFile, LoadType.FromCache);

                        // Only the first card prepared gets its large artwork. It is the same
                        // entry UpdateCardListShow auto-selects, and the other artworks are
                        // requested on click in _EventSelectedDeckCard.
                        if (prepareIconFileCardId.Count == 0)
                        {
                            if (!Utils.IsBlank(cardItem.cardFile))
                                FileLoader.CheckAndRequest("Textures/Artworks/" + cardItem.cardFile, LoadType.FromCache);
                        }

                        CardTable.Item[] soldiers = cardItem.soldiers;
                        for (int i2 = 0; i2 < soldiers.Length; i2++)
                        {
                            CardTable.Item soldierCard = soldiers[i2];
                            if (soldierCard != null)
                            {
                                if (!Utils.IsBlank(soldierCard.smallFile))
                                    FileLoader.CheckAndRequest("Textures/Icons/" + soldierCard.smallFile, LoadType.FromCache);
                            }
                        }

                        cardItem.Load(0);
                        if (cardItem.weaponCardid != 0)
                        {
                            CardTable.Item weaponCardItem = CardTable.Instance.GetData(cardItem.weaponCardid);
                            if (weaponCardItem != null)
                            {
                                // A weapon shared by several cards requests its icon only once,
                                // but Load(0) still runs for each card.
                                if (!prepareWeaponCardId.Contains(weaponCardItem.id))
                                {
                                    FileLoader.CheckAndRequest("Textures/Icons/" + weaponCardItem.smallFile, LoadType.FromCache);
                                    prepareWeaponCardId.Add(weaponCardItem.id);
                                }
                                weaponCardItem.Load(0);
                            }
                        }

                        prepareIconFileCardId.Add(cardItem.id);
                    }
                }
                else Debug.LogError(string.Format("No Card Item : {0}", changeItem.card1));
                
                //add item icon load id
                if (!prepareIconFileItemId.Contains((int)changeItem.itemId))
                {
                    ItemTable.Item itemItem = ItemTable.Instance.GetData((int)changeItem.itemId);
                    FileLoader.CheckAndRequest("Textures/Icons/" + itemItem.smallFile, LoadType.FromCache);
                    prepareIconFileItemId.Add((int)changeItem.itemId);
                }
            }
        }
    }

	/// <summary>
	/// Initializes this instance.
	/// </summary>
	public void _Init()
	{
        cityName = "City_N1";
		UIButton backBtn = null;
		// Widget paths are relative to this panel's prefab; a renamed child makes Find return null
		// and GetComponent throw.
		backBtn = transform.Find("RightBtn/BackBtn").GetComponent<UIButton>();
		backBtn.MakePerfectSpriteButton();
		backBtn.AddClickEvent(EventBack);

		hpLb = transform.Find("property/HpTxt/Value").GetComponent<UILabel>();
		attackLb = transform.Find("property/AttackTxt/Value").GetComponent<UILabel>();
		weaponLb = transform.Find("property/WeaponTxt/Value").GetComponent<UILabel>();
		ResHaveCountLb = transform.Find("ExchangeBtn/Num1").GetComponent<UILabel>();
		defLb = transform.Find("property/DefTxt/Value").GetComponent<UILabel>();
		ResLb = transform.Find("ExchangeBtn/Num").GetComponent<UILabel>();
		cardArwork = transform.Find("CardArtwork").GetComponent<UICardIcon>();

		scrollView = transform.Find("ExchangeList").GetComponent<ExampleScrollViewBox>();
		// The labels and cardArwork must already be bound, because building the list auto-selects
		// the first entry and writes to them.
		UpdateCardListShow();

		UIButton ExchangeBtn = null;
		ExchangeBtn = transform.Find("ExchangeBtn").GetComponent<UIButton>();
		ExchangeBtn.AddClickEvent(EventDrawCard);
	}

	private void EventBack()
	{
		// Quit runs on both branches, so the panel always closes after the back action.
		if (OnBack != null)
		{
			OnBack();
			PanelExchange.Quit();
		}
		else
		{
            PanelKacha.Instance.Show();
            PanelExchange.Quit();
		}
	}

	/// <summary>
	/// Events the draw card.
	/// </summary>
	private void EventDrawCard()
	{
		// Refuses to start when there is no free slot for one more card, and offers the expansion
		// dialog instead.
		if (!CheckCardsDepository (1)) {
			return;
		}

		if (selectedId != 0) {

			ChangeTable.Item item = ChangeTable.Instance.GetData (selectedId);
			int count = ownItemCollection.Count ((int)item.itemId);
			// The player's count of the cost item must reach item.cost. For example, holding 2
			// against a cost of 3 only shows the tip dialog.
			if (count < item.cost) {
				ShowTipDialog (item);
				return;
			}
		
			CardTable.Item cardItem = null;

			bool serverSuccess = false;

			Messenger.Broadcast<EventArgs>("TransformHandler", new TransformParameter()
			{
				checkGamePanelIsInstantiate = new Type[]{typeof(PanelDrawCard)},
				onBegin = delegate{
					// The server call runs inside the transition's onBegin. A null list means
					// failure, and serverSuccess then stays false.
					kachaColl.getExchange(selectedId, delegate(List<DataProto> list){
						if(list != null)
						{
							serverSuccess = true;
							// The local item count is reduced by the cost right away, so the list
							// icon can show the new number without a reload.
							ownItemCollection.Increment((int)item.itemId, -item.cost);
							// Rand computes a weighted fallback card id, which is used only when
							// the server reply does not map to a card item.
							int cardId = Rand();

							// Only an OwnCardProto in the first position is mapped to card data;
							// any other type leaves cardItem null.
							if (list [0].GetType() == typeof(OwnCardProto)) {
								OwnCardData card = list[0].MappingGet<OwnCardData>();
								cardItem = card.CardItem;
							}

							if (cardItem != null) {
								PanelDrawCard.Instance.PreLoad (cardItem, 1);
							} else {
								PanelDrawCard.Instance.PreLoad (cardId, 1);
							}

							UpdateCharaterRunaInfo ();

						}
					});
				},

				onEnd = delegate{
					// If the exchange did not succeed, a PanelDrawCard that is already awake is
					// closed so it is not left open with no card.
					if(!serverSuccess && PanelDrawCard.IsAwake)
					{
						PanelDrawCard.Quit();
					}
				}
			});
		}
	}

	private void ShowTipDialog(ChangeTable.Item item)
	{
		if (item != null)
		{
			ItemTable.Item itemData = ItemTable.Instance.GetData((int)item.itemId);
			if (itemData != null)
			{
				// Dialogue 1009 gets the cost item's name substituted into its text; a click on
				// the window closes it.
				UIDialogueWindow window = DialogueWindowTable.ShowDialogue(1009);
				window.transform.localPosition = new Vector3(0, 0, -50);
				window.ReplaceSymbolOfMessageText(new string[] { itemData.name });
				window.AddEventClick(UIDialogueWindow.EventUsage.Self, delegate()
				{
					window.Close();
				});
			}
		}
	}

	//扩充卡片仓库
	private bool CheckCardsDepository(int count)
	{
		int space = ownCardCollection.maxCardWarehouse;
		int usedCount = ownCardCollection.cardTotals;
		// Free slots are max minus used. With a maximum of 100 and 100 used, 0 < 1, so the dialog
		// shows and false is returned.
		if (space - usedCount < count)
		{
			UIDialogueWindow window = DialogueWindowTable.ShowDialogue(1011);
			window.transform.localPosition = new Vector3(0, 0, -50);
			// The dialog text receives the current warehouse capacity, not the free count.
			window.ReplaceSymbolOfMessageText(new string[] { space.ToString() });
			window.AddEventClick(UIDialogueWindow.EventUsage.Confirm, delegate()
			{
				ExpandSpace();
				window.Close();
			});

			window.AddEventClick(UIDialogueWindow.EventUsage.Cancel, delegate()
			{
				window.Close();
			});

			// Returns false even when the player confirms expanding, so the exchange has to be
			// clicked again afterward.
			return false;
		}

		return true;
	}

	//扩充
	public void ExpandSpace()
	{
		Debug.Log(string.Format("{0}::ExpandSpace", this.ToString()));
		// Guards against starting a second purchase while one is in progress; a repeat click shows
		// dialogue 1058 instead.
		if (!isPlayingExpandSpace)
		{
			isPlayingExpandSpace = true;
			Messenger.Broadcast<EventArgs>("PurchaseWarehouseHandler", new WarehouseParameter()
			{
				option = WarehouseParameter.Option.Card,
				onSuccess = delegate
				{
					UIDialogueWindow window = DialogueWindowTable.ShowDialogue(1056);
					window.transform.localPosition = new Vector3(0, 0, -50);
					window.AddEventClick(UIDialogueWindow.EventUsage.Self, delegate()
					{
						window.Close();
					});

					isPlayingExpandSpace = false;
				},
				onFail = delegate
				{
					isPlayingExpandSpace = false;
				},
				onIfGotoDeposit = delegate
				{
					// When the purchase sends the player to deposit, the player and this panel are
					// hidden; onAfterDepositBack reverses this.
					Player.Instance.Hide();
					Hide();
				},
				onAfterDepositBack = delegate
				{
					PanelDeposit.Quit();
					Show();
				}
			});
		}
		else
		{
			UIDialogueWindow window = DialogueWindowTable.ShowDialogue(1058);
			window.transform.localPosition = new Vector3(0, 0, -50);
			window.AddEventClick(UIDialogueWindow.EventUsage.Self, delegate()
			{
				window.Close();
			});
		}
	}

	private static EventDelegate.Callback ais;

	public void EventClickLargeCardIcon()
    {
        Debug.Log(string.Format("{0}::EventClickLargeCardIcon", this.ToString()));

        // Without a selection nothing happens. Otherwise the exchange panel hides at once, and
        // PanelCardInfo is set up in the transition's onEnd.
        if (selectedCard != null)
        {
            Messenger.Broadcast<EventArgs>("TransformHandler", new TransformParameter()
            {
                checkGamePanelIsInstantiate = new Type[] { typeof(PanelCardInfo) }, 
                onEnd = delegate
                {
                // The back callback of PanelCardInfo only quits it and does not call Show on this
                // panel.
                PanelCardInfo.Instance.SetPrePanel(this, delegate { 
                    PanelCardInfo.Quit(); });

                PanelCardInfo.Instance.ActiveComposition(PanelCardInfo.Composition.DeckButton, false);
                    PanelCardInfo.Instance.ActiveComposition(PanelCardInfo.Composition.EquipButton, false);


                    // The icon's Parameter holds the CardTable.Item that Bind received in
                    // UpdateCardListShow.
                    PanelCardInfo.Instance.BindCurrentPlayerCard((CardTable.Item)selectedCard.Parameter);
                    PanelCardInfo.Instance.Render();

                }
            });

            Hide();
        }
    }

    /// <summary>
    /// Builds weighted choices from the six card and chance pairs of the selected entry, and drops
    /// any pair whose card id or chance is zero.
    /// </summary>
    private int Rand()
    {
        List<int> cardCategoryId = new List<int>();
        List<int> cardCategoryWeight = new List<int>();
        ChangeTable.Item item = ChangeTable.Instance.GetData(selectedId);
        int[] card = new int[] { item.card1, item.card2, item.card3, item.card4, item.card5, item.card6 };
        float[] weight = new float[] { item.chance1, item.chance2, item.chance3, item.chance4, item.chance5, item.chance6 };
        int totalWeight = 0;

        int i = 0;
        foreach (int categoryId in card)
        {
            if (categoryId != 0 && weight[i] != 0)
            {
                cardCategoryId.Add(categoryId);
                // Chances are scaled by 100 and rounded to integers. For example, chances 0.5, 0.3
                // and 0.2 become weights 50, 30 and 20, with totalWeight 100.
                int spreadWeight = Convert.ToInt32(weight[i] * 100);
                cardCategoryWeight.Add(spreadWeight);
                totalWeight += spreadWeight;
            }
            i++;
        }
        FastRandom rm = new FastRandom();

        // The card ids, the weights and their total go to DropTreasure.GetChance, which picks the
        // card id returned.
        int cardId = DropTreasure.GetChance(rm, cardCategoryId.ToArray(), cardCategoryWeight.ToArray(), totalWeight);
        return cardId;
    }


    /// <summary>
    /// Lists the card enter box.
    /// </summary>
    /// <param name="item">Item.</param>
    private void _EventSelectedDeckCard(GameObject item)
	{
		UIRunaIcon cardIcon = item.GetComponent<UIRunaIcon>();

		Messenger.Broadcast<EventArgs>("TransformHandler", new TransformParameter()
		{
			showType = BetterWaitPanel.ShowType.AlphaBackground,
			onBegin = delegate
			{
				// The previous selection's artwork is released before the new one is requested, so
				// only the selected card's artwork stays loaded.
				List<string> atlasNames = new List<string>();
				if(selectedCard != null && selectedCard.Parameter != null)
				{
					CardTable.Item item = (CardTable.Item)selectedCard.Parameter;
					atlasNames.Add(item.cardFile);
					FileLoader.Release(atlasNames);
				}

				if(cardIcon != null && cardIcon.Parameter != null)
				{
					CardTable.Item item = (CardTable.Item)cardIcon.Parameter;

					if(item != null && !Utils.IsBlank(item.cardFile))
						FileLoader.CheckAndRequest("Textures/Artworks/" + item.cardFile, LoadType.FromCache);
				}
			},
			onEnd = delegate
			{
				// Binding and selection happen in onEnd, after the transition that covered the
				// texture request.
				if(cardIcon != null)
				{
					cardArwork.Bind((CardTable.Item)cardIcon.Parameter);
					// The stat labels and selectedId update only for icons present in cardList.
					if (cardList.ContainsKey(cardIcon))
					{
						UpdateInfo((CardTable.Item)cardIcon.Parameter, cardList[cardIcon]);
					}

					// Clears the highlight on the old icon before marking the new one, so only one
					// icon appears selected.
					if(selectedCard != null)
						selectedCard.selected = false;

					selectedCard = cardIcon;
					selectedCard.selected = true;
					selectedCard.RefreshImmediate();
				}
			}
		});
	}

	/// <summary>
	/// Same selection steps as _EventSelectedDeckCard but without the transition or texture
	/// request; UpdateCardListShow uses it for the first entry, whose artwork PreLoad already
	/// requested.
	/// </summary>
	private void FirstSelectedDeckCard(GameObject item)
	{
		UIRunaIcon cardIcon = item.GetComponent<UIRunaIcon>();
		if(cardIcon != null)
		{
			cardArwork.Bind((CardTable.Item)cardIcon.Parameter);

			if (cardList.ContainsKey(cardIcon))
			{
				UpdateInfo((CardTable.Item)cardIcon.Parameter, cardList[cardIcon]);
			}

			if(selectedCard != null)
				selectedCard.selected = false;
			
			selectedCard = cardIcon;
			selectedCard.selected = true;
			selectedCard.RefreshImmediate();
		}
	}

	/// <summary>
	/// Updates the card list show.
	/// </summary>
	public void UpdateCardListShow()
	{
		// All three are cleared first, so an empty result leaves a blank list, blank artwork and
		// no new selection.
		cardList.Clear ();
		scrollView.RemoveAllElement ();

		cardArwork.Clear ();

		int count = 0;
        List<int> changeId = ChangeTable.Instance.GetGroup(cityName);
        for (int i = 0; i < changeId.Count; i++)
		{
            ChangeTable.Item item = ChangeTable.Instance.GetData(changeId[i]);

            int itemCount = ownItemCollection.Count((int)item.itemId);

			if(itemCount == 0)
				continue;
				
			// Only card1 is shown for each entry, though Rand may weigh up to six cards.
			CardTable.Item cardItem = CardTable.Instance.GetData((int)item.card1);
			if (cardItem != null)
			{
				UnityEngine.Object cardIcon = Resources.Load("Prefabs/Cards/ui_list_exchange_box");
				
				GameObject slotObj = (GameObject)UnityEngine.Object.Instantiate(cardIcon);
				slotObj.transform.localPosition = new Vector3(0, 0, 0);
				slotObj.transform.localScale = new Vector3(1, 1, 1);
				
				UIRunaIcon cardBox = slotObj.GetComponent<UIRunaIcon>();
				if (cardBox == null) 
				{
					cardBox = slotObj.AddComponent<UIRunaIcon>();
				}

				cardBox.CheckInitValid();
				cardBox.Bind(cardItem);
				// The icon's number is the held count of the cost item, not a card count.
				cardBox.number = itemCount;
				cardBox.RefreshImmediate();
		
				cardBox.eventListener.onClick += _EventSelectedDeckCard;

				cardBox.ResizeCollider();

				// The same map lookup later lets UpdateInfo and UpdateCharaterRunaInfo find the
				// change id from an icon.
				cardList.Add(cardBox, (int)item.id);
				scrollView.AddElement(cardBox.transform);

				count++;
				// Only the first entry added is auto-selected, which sets selectedId so Exchange
				// works without a click.
				if(count == 1)
				{
					FirstSelectedDeckCard(cardBox.gameObject);
				}
			}
		}

		// Refreshes the scroll view once, after every element has been added.
		scrollView.RefreshViews ();
	}

	/// <summary>
	/// 刷新卡片属性显示
	/// </summary>
	/// <param name="item">Item.</param>
	/// <param name="changeId">Change id.</param>
	private void UpdateInfo(CardTable.Item item, int changeId)
	{
		hpLb.text = item.maxHp.ToString ();
		attackLb.text = item.attackPower.ToString ();
		weaponLb.text = item.WeaponCategoryName;
		defLb.text = item.def.ToString ();

        ChangeTable.Item changeItem = ChangeTable.Instance.GetData(changeId);
		// Shows the cost next to the held count, which is the same comparison EventDrawCard makes.
		ResLb.text = changeItem.cost.ToString ();

        int count = ownItemCollection.Count((int)changeItem.itemId);
        ResHaveCountLb.text = count.ToString ();

		// Recording the change id here is what ties the Exchange button to the card shown.
		selectedId = changeId;
	}

	/// <summary>
	/// Updates the charater runa info.
	/// </summary>
	private void UpdateCharaterRunaInfo()
	{
		// Re-reads the held count after the local decrement in EventDrawCard, so the selected icon
		// shows the remaining amount. For example, 5 held with a cost of 3 shows 2.
		if(selectedCard != null)
		{
			int changeId = cardList[selectedCard];
            ChangeTable.Item changeItem = ChangeTable.Instance.GetData(changeId);
            int count = ownItemCollection.Count((int)changeItem.itemId);
			selectedCard.number = count;
			selectedCard.RefreshImmediate();
		}
	}
}
