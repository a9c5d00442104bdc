// Stand-in for the Android native plug-in's Google Play billing: a store with the products the game adds, that answers unpaid (nothing bought, nothing to restore).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BillingResult
{
    public int response;
    public string message;
    public GooglePurchaseTemplate purchase;
    public bool isSuccess { get { return response == AndroidInAppPurchaseManager.BILLING_RESPONSE_RESULT_OK; } }
    public BillingResult(int response, string message, GooglePurchaseTemplate purchase = null)
    {
        this.response = response;
        this.message = message;
        this.purchase = purchase ?? new GooglePurchaseTemplate();
    }
}

public class GooglePurchaseTemplate
{
    public enum PurchaseState { Purchased, Canceled, Refunded }
    public string SKU, packageName, originalJson, signature, orderId, token;
    public PurchaseState state;
}

public class GoogleProductTemplate
{
    public string SKU, title, description, price;
}

public class AndroidInventory
{
    public readonly List<GoogleProductTemplate> products = new List<GoogleProductTemplate>();
    public readonly List<GooglePurchaseTemplate> purchases = new List<GooglePurchaseTemplate>();
}

public class AndroidInAppPurchaseManager
{
    public const int BILLING_RESPONSE_RESULT_OK = 0;
    public const int BILLING_RESPONSE_RESULT_USER_CANCELED = 1;
    public const int BILLING_RESPONSE_RESULT_ITEM_NOT_OWNED = 8;

    static AndroidInAppPurchaseManager _instance;
    public static AndroidInAppPurchaseManager instance { get { return _instance ?? (_instance = new AndroidInAppPurchaseManager()); } }

    public static event Action<BillingResult> ActionProductPurchased = delegate { };
    public static event Action<BillingResult> ActionProductConsumed = delegate { };
    public static event Action<BillingResult> ActionBillingSetupFinished = delegate { };
    public static event Action<BillingResult> ActionRetrieveProducsFinished = delegate { };

    /// <summary>Whether the store charges the player: false here, always; only a test sets it.</summary>
    public static bool Paid;

    readonly List<string> skus = new List<string>();
    public AndroidInventory inventory = new AndroidInventory();
    public bool IsConnectd { get; private set; }

    public void addProduct(string sku) { if (!skus.Contains(sku)) skus.Add(sku); }
    /// <summary>
    /// Connects at once and always reports success, whereas the plug-in connects to Google Play
    /// asynchronously and can report a setup failure.
    /// </summary>
    public void loadStore()
    {
        IsConnectd = true;
        ActionBillingSetupFinished(new BillingResult(BILLING_RESPONSE_RESULT_OK, "Setup successful."));
    }
    public void retrieveProducDetails()
    {
        inventory.products.Clear();
        // The title is the SKU and the description and price are empty, whereas the plug-in fills
        // these from Google Play's product listing.
        inventory.products.AddRange(skus.Select(s => new GoogleProductTemplate { SKU = s, title = s, description = "", price = "" }));
        ActionRetrieveProducsFinished(new BillingResult(BILLING_RESPONSE_RESULT_OK, "Products retrieved."));
    }
    public void purchase(string sku)
    {
        if (!Paid)
        {
            ActionProductPurchased(new BillingResult(BILLING_RESPONSE_RESULT_USER_CANCELED, "Payment was not made.", new GooglePurchaseTemplate { SKU = sku, packageName = Application.bundleIdentifier, state = GooglePurchaseTemplate.PurchaseState.Canceled }));
            return;
        }
        var p = new GooglePurchaseTemplate { SKU = sku, packageName = Application.bundleIdentifier, orderId = Guid.NewGuid().ToString("N"), state = GooglePurchaseTemplate.PurchaseState.Purchased };
        p.originalJson = "{\"orderId\":\"" + p.orderId + "\",\"packageName\":\"" + p.packageName + "\",\"productId\":\"" + sku + "\",\"purchaseState\":0}";
        // Google Play signs originalJson with RSA so the app's public key can verify it; here the
        // signature is only a SHA-256 hash.
        p.signature = Convert.ToBase64String(System.Security.Cryptography.SHA256.HashData(System.Text.Encoding.UTF8.GetBytes(p.originalJson)));
        inventory.purchases.Add(p);
        ActionProductPurchased(new BillingResult(BILLING_RESPONSE_RESULT_OK, "Purchased.", p));
    }
    public void consume(string sku)
    {
        var p = inventory.purchases.FirstOrDefault(x => x.SKU == sku);
        if (p == null) { ActionProductConsumed(new BillingResult(BILLING_RESPONSE_RESULT_ITEM_NOT_OWNED, "Item not owned.", new GooglePurchaseTemplate { SKU = sku })); return; }
        inventory.purchases.Remove(p);
        ActionProductConsumed(new BillingResult(BILLING_RESPONSE_RESULT_OK, "Consumed.", p));
    }
}

/// <summary>A native message box: logged, as the stand-in has no native UI.</summary>
public class AndroidMessage
{
    public string title, message;
    public static AndroidMessage Create(string title, string message)
    {
        Debug.Log("[AndroidMessage] " + title + ": " + message);
        return new AndroidMessage { title = title, message = message };
    }
}

namespace UnionAssets.FLE
{
    /// <summary>The plug-in family's event object; nothing in the game reads one.</summary>
    public class CEvent { }
}
