using System;
using System.Collections;
using System.Collections.Generic;
using LanmeTia;
using UnityEngine;

namespace LanmeTia {
namespace Billing {
	internal class BillingDummyImpl : BillingImpl {
		public BillingDummyImpl() {
		}

		public void onStart(BillingParent parent, Catalog catalog) {
			var items = new List<Item>();

			foreach (var item in catalog.Items) {
				items.Add(new Item(item.Type, item.Id, string.Empty, string.Empty, string.Empty));
				Debug.Log(item.Id);
			}
			parent.setAvailableItems(items);
		}

		public void requestPurchase(BillingParent parent, Item item, Action<Result> act) {
            LanmeTiaEventDispatcher.Instance.StartCoroutine(CompletePurchaseAfterDelay(item, act));
		}

        private IEnumerator CompletePurchaseAfterDelay(Item item, Action<Result> act)
        {
            // Runs as a coroutine on the dispatcher, so act is called on a later frame rather than
            // inside requestPurchase.
            yield return new WaitForSeconds(1f);
            act(new Result(Result.BillingState.SUCCESS, item, "hoge", "fuga"));
        }

		public void onEnabled (BillingParent parent)
		{
			
		}

		public void onDisabled (BillingParent parent)
		{
			
		}

		public List<Result> getPurchasedItems()
		{
			return new List<Result> ();
		}

        public void requestConsume(BillingParent parent, string sku)
        {
		}

        public void restore(Action<Result> act)
        {
        }
	}
}
}
