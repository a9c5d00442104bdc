// Stand-in for the Amazon in-app purchasing plug-in: a store with the products the game asks for, that answers unpaid (nothing bought, nothing to restore).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AmazonIAPManager : MonoBehaviour
{
    public class Product { public string sku, title, description, price; }
    public class Receipt { public string sku, receiptId; }

    /// <summary>Whether the store charges the player: false here, always; only a test sets it.</summary>
    public static bool Paid;

    /// <summary>The manager the game added last.</summary>
    public static AmazonIAPManager Instance { get; private set; }

    /// <summary>Bought and not yet fulfilled.</summary>
    readonly List<Receipt> purchases = new List<Receipt>();

    void Awake() { Instance = this; }

    /// <summary>The store account of this device.</summary>
    public string UserId { get { return SystemInfo.deviceUniqueIdentifier; } }

    public void GetProductData(IEnumerable<string> skus, Action<List<Product>> onProducts)
    {
        onProducts(skus.Select(s => new Product { sku = s, title = s, description = "", price = "" }).ToList());
    }

    /// <summary>Calls back with the receipt, or with null and the reason when nothing was paid.</summary>
    public void Purchase(string sku, Action<Receipt, string> onPurchase)
    {
        if (!Paid)
        {
            onPurchase(null, "Payment was not made.");
            return;
        }
        var receipt = new Receipt { sku = sku, receiptId = Guid.NewGuid().ToString("N") };
        purchases.Add(receipt);
        onPurchase(receipt, null);
    }

    public List<Receipt> GetPurchaseUpdates() { return new List<Receipt>(purchases); }

    /// <summary>The game has granted the purchase, so it leaves the purchase updates.</summary>
    public void NotifyFulfillment(string receiptId) { purchases.RemoveAll(r => r.receiptId == receiptId); }
}
