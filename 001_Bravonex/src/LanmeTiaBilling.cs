/*
 * Scene-level billing facade that picks a store backend and forwards calls to it. Init must run
 * before any other call, because impl is set only there. It stores the catalog, reads
 * LanmeTiaSetting to choose the Google or Kindle backend, throws for any other AndroidType, and
 * starts the backend. The backend later reports the store's products through setAvailableItems.
 * Enable and disable events reach the backend only after Init.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using LanmeTia;
using LanmeTia.Billing;
using LanmeTia.IO;
using UnityEngine;

public class LanmeTiaBilling : MonoBehaviour, BillingParent {

	public static LanmeTiaBilling Instance {
		get {
            return SingletonAutoNew<LanmeTiaBilling>.Instance;
		}
	}

	public Catalog Catalog { get; private set; }
	public List<Item> AvailableItems { get; private set; }
	public List<string> UnavailableIds { get; private set; }
	public string UserId { get; private set; }

	private BillingImpl impl;

	public void setAvailableItems(List<Item> availableItems) {
		AvailableItems = availableItems;

		if (Catalog.Items != null)
			UnavailableIds = new List<string>(Catalog.Items.Where(z => !availableItems.Any(it => it.Id == z.Id)).Select(z => z.Id));
	}

	public void setUserName(string userName) {
		UserId = userName;
	}

	public void Init(Catalog catalog) {
		UserId = string.Empty;
		Catalog = catalog;


        LanmeTiaSetting setting = LanmeTiaSetting.Load();
        if (setting.AndroidType == AndroidType.Google)
        {
            this.impl = LanmeTia.Billing.BillingGoogleImpl.Instance;
        }
        else if (setting.AndroidType == AndroidType.Kindle)
        {
            // AmazonIAPManager is added to this object before the Kindle backend is created.
            this.gameObject.AddComponent<AmazonIAPManager>();
            impl = new LanmeTia.Billing.BillingKindleImpl(this, Catalog);
        }
        else
        {
            throw new Exception("Unknown platform: " + setting.AndroidType);
        }

		impl.onStart (this, Catalog);
	}

	void OnEnable() {
		if (impl != null)
			impl.onEnabled(this);
	}

	void OnDisable() {
		if (impl != null)
			impl.onDisabled(this);
	}

	/**
	 * アイテム購入のトランザクションを開始
	 * @param item 商品
	 * @param act 結果通知のイベントハンドラ
	 */
	public void RequestPurchase(Item item, Action<Result> act) {
		// The wrapper lets callers pass a null act.
		impl.requestPurchase(this, item, result => {
			if (act != null)
				act(result);
		});
	}

	/**
	 * アイテム消費処理を開始
	 * @param product_id 商品ID
	 */
	public void RequestConsume(string product_id) {
		impl.requestConsume(this, product_id);
	}

	/**
	 * 購入情報一覧を取得
	 * @return 購入結果一覧
	 */
	public List<Result> GetPurchasedItems() {
		return impl.getPurchasedItems();
	}

	public void Restore(Action<Result> act) {
		impl.restore(result => {
			if (act != null)
				act(result);
		});
	}
}
