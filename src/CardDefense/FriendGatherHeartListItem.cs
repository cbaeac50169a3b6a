/*
 * Drives one row of the heart-gathering friend list. Assigning ItemData redraws the row: the
 * friend's own heart count, progress toward an exchange item looked up by the friend's guild, that
 * item's icon, and the mask that blocks further adds. Clicking the add button first asks
 * SocialMainPanel to spend a heart point. If it agrees, the row is masked and a request goes out
 * through a lazily added FriendGatherHeartListItemSQLService. The reply either reassigns ItemData
 * and may announce an exchanged item, or lifts the mask and has the panel recount heart points.
 */
using AlbeRex.Extensions;
using UnityEngine;

namespace CardDefense
{
	public class FriendGatherHeartListItem : BaseFriendListItem
	{
		/// <summary>
		/// Renders progress as collected over required; for example, 7 collected of 10 shows
		/// "7/10".
		/// </summary>
		private const string ItemHeartPointCountFormat = "{0}/{1}";
		/// <summary>
		/// Dialogue table ID shown when a heart-point add also exchanges an item.
		/// </summary>
		private const int ExchangeItemSuccessMessageId = 1201;

		public UILabel ItemHeartPointCountLabel;
		public UILabel FriendSelfHeartPointCountLabel;
		public UITexture ItemTexture;
		public GameObject AddHeartButton;
		public GameObject AlphaMaskBlock;

		/// <summary>
		/// Created on first access by adding the component to this GameObject, so rows that are
		/// never clicked get no service.
		/// </summary>
		private FriendGatherHeartListItemSQLService ListItemSQLService
		{
			get
			{
				if (mListItemSQLService == null)
				{
					mListItemSQLService = gameObject.AddComponent<FriendGatherHeartListItemSQLService>();
				}
				return mListItemSQLService;
			}
		}
		private FriendGatherHeartListItemSQLService mListItemSQLService;
		
		protected override void Start()
		{
			if (AddHeartButton != null)
			{
				UIEventListener.Get(AddHeartButton).onClick = OnAddHeartButtonClick;
			}
		}

		/// <summary>
		/// Showing also raises the panel's full-screen loading, even when no mask object is
		/// assigned. Hiding only deactivates the mask.
		/// </summary>
		void ShowAlphaMaskBlock(bool isShow)
		{
			if(isShow)
			{
				SocialMainPanel.Instance.ShowFullScreenLoading();
			}
			if (AlphaMaskBlock == null)
			{
				return;
			}
			AlphaMaskBlock.SetActive(isShow);
		}
		
		public FriendGatherHeartProto.FriendListItemData ItemData
		{
			get { return mItemData; }
			// Each assignment refreshes in a fixed order: base FriendData, then the friend's heart
			// label, then the exchange entry keyed by the friend's guild. If no entry exists, the
			// error is logged and the item label, icon, shortage count and mask keep their
			// previous state.
			set
			{
				mItemData = value;
				FriendData = value.FriendData;
			
				SetFriendSelfHeartPointCountLabel();
			
				var exchangeItemTableData = DataTable<FriendGatherHeartExchangeTable, FriendGatherHeartExchangeTable.Item>.Instance.GetData(value.FriendData.FriendGuild);
				if (exchangeItemTableData == null)
				{
					Utils.ErrorLog("FriendGatherHeartExchangeTable can't find this ID = " + value.FriendData.FriendGuild);
					return;
				}

				SetItemHeartPointCountLabel(exchangeItemTableData);
				SetItemTexture(exchangeItemTableData);
				
				ShowAlphaMaskBlock(value.HaveAddHeartPoint);
			}
		}
		private FriendGatherHeartProto.FriendListItemData mItemData;

		// 道具剩餘數量 排序用
		public int ItemHeartPointShortageCount
		{
			get;
			protected set;
		}

		#region Set UI 相關

		/// <summary>
		/// The required amount is read at this row's ExchangeItemIndex. Shortage is required minus
		/// collected, so 10 required and 7 collected gives 3, which the panel's completeness sort
		/// uses. When the label is unassigned, the shortage is not updated either.
		/// </summary>
		private void SetItemHeartPointCountLabel(FriendGatherHeartExchangeTable.Item exchangeItemTableData)
		{
			if (Utils.IsNull(ItemHeartPointCountLabel, "ItemHeartPointCountLabel"))
				return;

			var itemAccount = exchangeItemTableData.heartgiftItemAccounts[ItemData.ExchangeItemIndex];
			ItemHeartPointShortageCount = itemAccount - ItemData.ItemHeartPointCount;
			ItemHeartPointCountLabel.text = string.Format(ItemHeartPointCountFormat, ItemData.ItemHeartPointCount, itemAccount);
		}

		private void SetFriendSelfHeartPointCountLabel()
		{
			if (Utils.IsNull(FriendSelfHeartPointCountLabel, "FriendSelfHeartPointCountLabel"))
				return;
			
			FriendSelfHeartPointCountLabel.text = ItemData.FriendSelfHeartPointCount.ToString();
		}

		private void SetItemTexture(FriendGatherHeartExchangeTable.Item exchangeItemTableData)
		{
			if (Utils.IsNull(ItemTexture, "ItemTexture"))
				return;
			
			// The icon comes from the item whose ID sits at the same ExchangeItemIndex in the
			// table's item ID list. It is loaded from the icon directory through the cache.
			var itemData = DataTable<ItemTable, ItemTable.Item>.Instance.GetData(exchangeItemTableData.heartgiftItemIDs[ItemData.ExchangeItemIndex]);
			var iconPath = GameConfigDefined.IconDir + itemData.smallFile;
			ItemTexture.AsyncLoad(iconPath, LoadType.FromCache);
		}

		#endregion

		#region 事件連結

		/// <summary>
		/// On success, reassigning ItemData redraws the row and sets the mask from the new
		/// HaveAddHeartPoint flag. A positive ExchangeItemId also opens a dialogue filled with that
		/// item's icon, name and memo, which closes on confirm. Any other result lifts the mask and
		/// asks the panel to recount current heart points.
		/// </summary>
		private void OnAddHeartPointFinished(FriendGatherHeartListItemSQLService.AddHeartPointResult resultData)
		{
			if (resultData.ResultState == ClientResponseProto.Result.Success)
			{
				ItemData = resultData.NewItemData;

				if (resultData.ExchangeItemId > 0)
				{
					var dialog = DialogueWindowTable.ShowDialogue(ExchangeItemSuccessMessageId, DialogueWindowTable.DefaultTriggerDic);
					if (dialog != null)
					{
						var itemData = DataTable<ItemTable, ItemTable.Item>.Instance.GetData(resultData.ExchangeItemId);
						dialog.RenderMaterialIcon(itemData.id);
						dialog.ReplaceSymbolOfMessageText(itemData.name, itemData.itemMemo);
						dialog.AddEventClick(UIDialogueWindow.EventUsage.Confirm, () =>
							{
								dialog.Close();
							});
					}
				}
			}
			else
			{
				ShowAlphaMaskBlock(false);
				SocialMainPanel.Instance.CountCurrentHeartPointCount();
			}
		}

		/// <summary>
		/// The panel must accept spending a heart point first; only then is the row masked and the
		/// request sent with this friend's player ID.
		/// </summary>
		private void OnAddHeartButtonClick(GameObject go)
		{
			if (!SocialMainPanel.Instance.ReduceCurrentHeartPointCount())
				return;
			
			ShowAlphaMaskBlock(true);
			ListItemSQLService.AddHeartPoint(FriendData.FriendPlayerId, OnAddHeartPointFinished);
		}

		#endregion
	}
}
