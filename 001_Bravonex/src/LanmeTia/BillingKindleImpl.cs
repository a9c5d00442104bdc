/*
 * Connects the shared billing flow to the Amazon store: onStart reports the user id and turns the
 * store's product data into items, purchases report success or the store's failure reason, and
 * owned items and consumption are both read from the store's purchase updates. Item types come
 * from the catalog, and a SKU missing from it counts as consumable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanmeTia;
using UnityEngine;

namespace LanmeTia {
namespace Billing {
	/// <summary>
	/// Amazon Appstore billing through the AmazonIAPManager that LanmeTiaBilling adds before
	/// building this; the receipt id is the purchase token.
	/// </summary>
	internal class BillingKindleImpl : BillingImpl {
		Catalog catalog;

		public BillingKindleImpl(BillingParent parent, Catalog catalog) {
			// Storing the catalog here lets typeOf work even before onStart runs.
			this.catalog = catalog;
		}

		public void onStart(BillingParent parent, Catalog catalog) {
			this.catalog = catalog;
			parent.setUserName(AmazonIAPManager.Instance.UserId);
			// The product list is set asynchronously, only when the store's callback runs.
			AmazonIAPManager.Instance.GetProductData(catalog.Items.Select(i => i.Id), products => {
				var items = new List<Item>();
				foreach (var product in products)
					items.Add(new Item(typeOf(product.sku), product.sku, product.title, product.description, product.price));
				parent.setAvailableItems(items);
			});
		}

		private BillingType typeOf(string sku) {
			var catalogItem = catalog.Items.FirstOrDefault(i => i.Id == sku);
			// SKUs not in the catalog are treated as consumable.
			return catalogItem != null ? catalogItem.Type : BillingType.CONSUMABLE;
		}

		public void requestPurchase(BillingParent parent, Item item, Action<Result> act) {
			AmazonIAPManager.Instance.Purchase(item.Id, (receipt, reason) => {
				if (receipt != null)
					act(new Result(Result.BillingState.SUCCESS, item, receipt.receiptId, null));
				else
					act(new Result(Result.BillingState.FAILED, item, null, reason));
			});
		}

		public void onEnabled (BillingParent parent)
		{
		}

		public void onDisabled (BillingParent parent)
		{
		}

		public List<Result> getPurchasedItems ()
		{
			// Rebuilt items carry only sku and type; title, description and price are empty
			// strings.
			return AmazonIAPManager.Instance.GetPurchaseUpdates().Select(r => new Result(Result.BillingState.SUCCESS,
				new Item(typeOf(r.sku), r.sku, string.Empty, string.Empty, string.Empty), r.receiptId, null)).ToList();
		}

        public void requestConsume(BillingParent parent, string sku)
        {
			// Only the first receipt with this sku is fulfilled; with no match, nothing is sent.
			var receipt = AmazonIAPManager.Instance.GetPurchaseUpdates().FirstOrDefault(r => r.sku == sku);
			if (receipt != null)
				AmazonIAPManager.Instance.NotifyFulfillment(receipt.receiptId);
		}

        public void restore(Action<Result> act)
        {
        }
	}
}
}
