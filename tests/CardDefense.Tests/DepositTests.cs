/*
 * Exercises in-app billing through AndroidIOSIABService, with paid purchases reported directly by
 * OpenIAB.TestOnlyReportPurchase. OpenBilling gives each test a new player, no kept receipts and
 * no open dialogue, then waits for initialisation; each test destroys the service's object at its
 * end. Results are checked as credited items, the receipts IABReceiptContainer keeps, and the IAB
 * player info.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CardDefense;
using OnePF;
using Renmeto.UnityEngine;
using UnityEngine;
using Xunit;

namespace CardDefense.Tests
{
	public class DepositTests
	{
		/// <summary>The deposit panel's billing object (its prefab holds an AndroidIOSIABService), initialised as the panel's Start does.</summary>
		static AndroidIOSIABService OpenBilling()
		{
			Game.NewPlayer();
			var receipts = new IABReceiptContainer();
			// Receipts persist across IABReceiptContainer instances, so ones left by an earlier
			// test are erased here.
			foreach (var sku in receipts.GetReceiptSkus()) receipts.EraseAReceipt(sku);
			CloseDialogues();
			var service = new GameObject("AndroidIOSIABPanel").AddComponent<AndroidIOSIABService>();
			bool ready = false;
			// The handler is added before Initial so a success reported during that call still
			// counts.
			service.OnInitialSucceedCallback += () => ready = true;
			service.Initial();
			Assert.True(Game.Run(() => ready));
			return service;
		}

		static void CloseDialogues()
		{
			UIDialogueWindow open;
			while ((open = UnityEngine.Object.FindObjectOfType<UIDialogueWindow>()) != null)
			{
				// Deactivating first stops FindObjectOfType, which finds only active objects, from
				// returning the same window if Close doesn't remove it at once.
				open.gameObject.SetActive(false);
				open.Close();
			}
		}

		/// <summary>The player's tap on the message dialogue that holds back a failed answer.</summary>
		static void TapDialogue()
		{
			UIDialogueWindow window = null;
			Assert.True(Game.Run(() => (window = UnityEngine.Object.FindObjectOfType<UIDialogueWindow>()) != null));
			// Runs the window's onClick delegates as a tap would.
			EventDelegate.Execute(window.GetComponent<UIEventTrigger>().onClick);
		}

		static Purchase Paid(string sku)
		{
			// Each call gets a fresh orderId; reporting the same Purchase object twice is what
			// makes a duplicate.
			return new Purchase("{\"sku\":\"" + sku + "\",\"orderId\":\"" + Guid.NewGuid().ToString("N") + "\",\"itemType\":\"inapp\"}");
		}

		[Fact]
		public void UnpaidPurchaseSendsNothingAndKeepsNoReceipt()
		{
			var service = OpenBilling();
			List<IABItemData> inventory = null;
			service.OnQueryInventorySucceedCallback += list => inventory = list;
			service.QueryInventory();
			Assert.True(Game.Run(() => inventory != null));
			var gems = Game.Collection<OwnItemCollection>().GetSoulGem();
			// An unchanged network frame count at the end shows the unpaid purchase sent no
			// request.
			int frames = AMonoSingleton<Network>.Instance.frameCount;
			AbstractIABService.ErrorCode? failed = null;
			bool credited = false;
			service.OnPurchaseItemFailedCallback += (code, error) => failed = code;
			service.OnPurchaseItemSucceedCallback += result => credited = true;

			service.PurchaseItem(inventory[0]);
			StandIn.RunFrames(20);

			// With nothing reported by the store, the purchase fails with the Unknown code within
			// 20 frames.
			Assert.Equal(AbstractIABService.ErrorCode.Unknown, failed);
			Assert.False(credited);
			Assert.Equal(frames, AMonoSingleton<Network>.Instance.frameCount);
			Assert.Empty(new IABReceiptContainer().GetReceiptSkus());
			Assert.Equal(gems, Game.Collection<OwnItemCollection>().GetSoulGem());
			UnityEngine.Object.Destroy(service.gameObject);
		}

		[Fact]
		public void PaidPurchaseIsCreditedOnceAndItsDuplicateReceiptIsClearedWithoutCredit()
		{
			var service = OpenBilling();
			var charge = DataTable<IABItemsTable, IABItemsTable.Item>.Instance.GetItem("gem_pack_1");
			var purchase = Paid(charge.billingId);
			var items = Game.Collection<OwnItemCollection>();
			var before = items.Load();
			Assert.True(Game.Run(() => before.state == Network.Frame.State.Done));
			// The held count comes from a fresh load, so the final check sees exactly one pack's
			// quantity added.
			int held = items.Count(charge.item1Id);
			IABItemPurchaseResultProto credited = null;
			service.OnPurchaseItemSucceedCallback += result => credited = result;

			OpenIAB.TestOnlyReportPurchase(purchase);
			Assert.True(Game.Run(() => credited != null));

			var gem = Assert.IsAssignableFrom<OwnItemProto>(credited.IncrementResourceList.Single());
			Assert.Equal(charge.item1Id, gem.ItemId);
			Assert.Equal(charge.item1Quantity, gem.Count);
			Assert.Empty(new IABReceiptContainer().GetReceiptSkus());

			// The store reports the same receipt again: the server answers 6004, nothing is credited,
			// and "repair purchases" then clears the kept receipt.
			string failed = null;
			service.OnPurchaseItemFailedCallback += (code, error) => failed = error;
			OpenIAB.TestOnlyReportPurchase(purchase);
			// Tapping the dialogue lets the failure callback come; the receipt stays kept under
			// the billing id.
			TapDialogue();
			Assert.True(Game.Run(() => failed != null));
			Assert.Equal(new[] { charge.billingId }, new IABReceiptContainer().GetReceiptSkus());

			bool exchanged = false;
			// exchange starts as the earlier non-null result, so a null afterwards proves the
			// exchange callback set it.
			IABItemPurchaseResultProto exchange = credited;
			// The single kept receipt is exchanged once the query answers; its result is null, so
			// nothing is credited again.
			service.OnQueryReceiptSucceedCallback += receipts => service.ReceiptExchangeItem(receipts.Single());
			service.OnReceiptExchangeSucceedCallback += result => { exchange = result; exchanged = true; };
			service.QueryReceipt();
			TapDialogue();
			Assert.True(Game.Run(() => exchanged));
			Assert.Null(exchange);
			Assert.Empty(new IABReceiptContainer().GetReceiptSkus());

			var load = items.Load();
			Assert.True(Game.Run(() => load.state == Network.Frame.State.Done));
			// Across both reports the pack's item rose by one quantity only.
			Assert.Equal(held + charge.item1Quantity, items.Count(charge.item1Id));
			UnityEngine.Object.Destroy(service.gameObject);
		}

		[Fact]
		public void PaidMonthlyProductAddsItsDaysToTheKeptIABInfo()
		{
			var service = OpenBilling();
			var charge = DataTable<IABItemsTable, IABItemsTable.Item>.Instance.GetItem("monthly_silver");
			var info = Game.Await<IABPlayerInfoProto>(done => Game.Service<IABMainPanelSQLService>().GetPlayerIABInfo(done));
			Assert.Empty(info.MonthlyPaymentList ?? new List<IABPlayerInfoProto.MonthlyPayment>());
			IABItemPurchaseResultProto credited = null;
			service.OnPurchaseItemSucceedCallback += result => credited = result;

			OpenIAB.TestOnlyReportPurchase(Paid(charge.billingId));
			Assert.True(Game.Run(() => credited != null));

			// The deposit screen reads the answer's player info and the kept one alike.
			var paid = Assert.IsType<IABPlayerInfoProto>(credited.CurrentPlayerInfo).MonthlyPaymentList.Single();
			var kept = Game.Await<IABPlayerInfoProto>(done => Game.Service<IABMainPanelSQLService>().GetPlayerIABInfo(done)).MonthlyPaymentList.Single();
			Assert.Equal(PanelDeposit.MonthlyPayment.Silver.ToString(), kept.PaymentType);
			Assert.True(kept.PaymentDays > 0);
			// The purchase answer and the later fetch agree on the monthly days added.
			Assert.Equal(paid.PaymentDays, kept.PaymentDays);
			UnityEngine.Object.Destroy(service.gameObject);
		}
	}
}
