/*
 * Pairs a platform billing implementation with the behaviour that owns it. The owner passes itself
 * as BillingParent into the start, enable, disable, purchase and consume calls. The implementation
 * reports back through setAvailableItems and setUserName. Purchase and restore results arrive
 * through Action<Result> callbacks, while getPurchasedItems returns a list directly.
 */
using System;
using System.Collections.Generic;

namespace LanmeTia.Billing
{
	/** 　iOS側から実装されるインターフェイス */
	internal interface BillingImpl
	{
		void onStart	(BillingParent parent, Catalog catalog);
		void requestPurchase(BillingParent parent, Item item, Action<Result> act);
		void requestConsume  (BillingParent parent, string sku);
		List<Result> getPurchasedItems();
		void onEnabled	(BillingParent parent);
		void onDisabled (BillingParent parent);
		void restore	(Action<Result> act);
	}
	
	/** iOS側に渡される親ビヘイビアのインターフェイス */
	internal interface BillingParent
	{
		void setAvailableItems(List<Item> availableItems);
		void setUserName(string userName);
	}
}
