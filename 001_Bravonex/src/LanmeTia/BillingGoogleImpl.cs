/*
 * Google Play billing backend driven by AndroidInAppPurchaseManager's events. onStart stores the
 * parent and catalog, registers each catalog id as a product, subscribes the purchase and consume
 * handlers and loads the store. The setup-finished handler unsubscribes itself and, on success,
 * requests product details; that handler turns the store inventory into Items and hands them to
 * the parent. Only one purchase can be pending: requestPurchase stores the callback and item, and
 * OnProductPurchased reports the outcome through them and then clears both. Setup, retrieval and
 * consume failures are shown as native Android messages.
 */
using System.Collections;
using System;
using System.Collections.Generic;
using System.Linq;
using LanmeTia;
using UnityEngine;

namespace LanmeTia {
namespace Billing {
	internal class BillingGoogleImpl : MonoBehaviour, BillingImpl {
		BillingParent parent;
		Catalog catalog;
		/// <summary>
		/// Set by requestPurchase and cleared by OnProductPurchased; while it is set, further
		/// purchase requests are refused.
		/// </summary>
		Action<Result> onPurchaseCompleted;
		Item purchasingItem;
		
		
		public static BillingGoogleImpl Instance {
		
			get {
                return SingletonAutoNew<BillingGoogleImpl>.Instance;
			}
		}
		
        private void init(IEnumerable<Catalog.Item> items)
        {
			foreach(var item in items) {
				// Registers every catalog id with the manager before init subscribes the handlers
				// and loads the store.
				AndroidInAppPurchaseManager.instance.addProduct(item.Id);
			}
			init();


        }

        private void init()
        {
			AndroidInAppPurchaseManager.ActionProductPurchased += OnProductPurchased;
			AndroidInAppPurchaseManager.ActionProductConsumed += OnProductConsumed;
			
			AndroidInAppPurchaseManager.ActionBillingSetupFinished += OnBillingConnected;
			AndroidInAppPurchaseManager.instance.loadStore();
		}

		public void onStart(BillingParent parent, Catalog catalog) {
			this.parent = parent;
			this.catalog = catalog;
            this.init(catalog.Items);
		}

		private void OnBillingConnected(BillingResult result ) {
			// Unsubscribes first so a repeated setup event does not request product details a
			// second time.
			AndroidInAppPurchaseManager.ActionBillingSetupFinished -= OnBillingConnected; 
			if(result.isSuccess) {
				AndroidInAppPurchaseManager.ActionRetrieveProducsFinished += OnRetrieveProductsFinished;			
				AndroidInAppPurchaseManager.instance.retrieveProducDetails();
			} else {
				Debug.Log("Error on BillingConnected");
				AndroidMessage.Create("Connection Responce", result.response.ToString() + " " +  result.message );
			}
		}
		private void OnProductConsumed(BillingResult result ) {
			Debug.Log("Product Consumed: " + result.purchase.packageName);
			if(result.isSuccess) {
			} else {
				AndroidMessage.Create("Product Cousume Failed", result.response.ToString() + " " +  result.message );
			}
		}
		
		
		private void OnProductPurchased(BillingResult result) {
			Debug.Log("Product Purchased: " + result.purchase.packageName);
			
			// A purchase event that arrives with no pending request throws instead of being
			// reported.
			if (onPurchaseCompleted == null)
				throw new Exception();
			
			if(result.isSuccess) {	
                // On success the raw purchase JSON becomes the result's token and the store's
                // signature is copied onto it.
                var sr = new Result(Result.BillingState.SUCCESS, purchasingItem, result.purchase.originalJson, null);
                sr.Signature = result.purchase.signature;
                onPurchaseCompleted(sr);
			} else {
				onPurchaseCompleted(new Result(Result.BillingState.FAILED, purchasingItem, null, result.message));
			}
				
			// Cleared after the callback so the next requestPurchase is accepted.
			onPurchaseCompleted = null;
			purchasingItem = null;
		}
		
		
		private void OnRetrieveProductsFinished(BillingResult result) {
			AndroidInAppPurchaseManager.ActionRetrieveProducsFinished -= OnRetrieveProductsFinished; 
			
			if(result.isSuccess) {
				
				var items = new List<Item>();				
				
				foreach (var product in AndroidInAppPurchaseManager.instance.inventory.products) {
						
					var catalogItem = catalog.Items.FirstOrDefault(i => i.Id == product.SKU);
                    // Products the catalog does not list default to CONSUMABLE.
                    var type = catalogItem != null ? catalogItem.Type : BillingType.CONSUMABLE;

					items.Add(new Item(type, product.SKU, product.title, product.description, product.price));
				}
				
				parent.setAvailableItems(items);
			} else {
				Debug.Log("Error on RetrieveProductsFinished");
				AndroidMessage.Create("Connection Responce", result.response.ToString() + " " +  result.message );
			}
		}

		public void requestPurchase(BillingParent parent, Item item, Action<Result> act) {
		
			// When not connected or when another purchase is pending, the request is dropped with
			// an error log and act is never called.
			if(!AndroidInAppPurchaseManager.instance.IsConnectd) {
				Debug.LogError( "Not connected" );
				return;
			}
		
			if (this.onPurchaseCompleted != null) {
				Debug.LogError("A previous purchase is still in progress.");
				return;
			}

			this.onPurchaseCompleted = act;
			this.purchasingItem = item;
			AndroidInAppPurchaseManager.instance.purchase(item.Id);
		}
		
		public void onEnabled (BillingParent parent)
		{
		}
		
		public void onDisabled (BillingParent parent)
		{
		}
		
		public List<Result> getPurchasedItems ()
		{
			var results = new List<Result> ();
			foreach (var purchase in AndroidInAppPurchaseManager.instance.inventory.purchases) {
				// Only purchases in the Purchased state are reported; each gets an Item with empty
				// name, description and price, typed from the catalog or CONSUMABLE by default.
				if (purchase.state != GooglePurchaseTemplate.PurchaseState.Purchased)
					continue;
				
				var catalogItem = catalog.Items.FirstOrDefault(i => i.Id == purchase.SKU);
				var type = catalogItem != null ? catalogItem.Type : BillingType.CONSUMABLE;
                var result = new Result(Result.BillingState.SUCCESS,
						new Item(type, purchase.SKU, string.Empty, string.Empty, string.Empty), purchase.originalJson,
						null);
                result.Signature = purchase.signature;
                results.Add(result);
			}
			
			return results;

		}

        public void requestConsume(BillingParent parent, string sku)
        {
			// The outcome arrives later in OnProductConsumed, which surfaces only failures.
			AndroidInAppPurchaseManager.instance.consume(sku);
		}

        /// <summary>
        /// Does nothing, so act is never called.
        /// </summary>
        public void restore(Action<Result> act)
        {
        }
	}
}
}
