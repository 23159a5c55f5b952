// Stands in for the Google billing plugin's GoogleIAB: the store. It answers UNPAID: billing is
// supported once initialised, an inventory query answers the catalogue asked for, priced, with
// nothing owned, and every purchase fails. Only a test's own call to AnswerPaidForTests(true)
// makes purchases go through. The start's --billing and billing: step set the store's State: a
// phone with no store ("none", at start-up or after) is told billing is not supported, and an
// unreachable store ("down") fails its queries. Every answer is an event raised on a later frame.
using System;
using System.Collections.Generic;
using System.Globalization;
using Prime31;

public static class GoogleIAB
{
    private static bool s_Initialised;
    private static bool s_AnswerPaid;
    private static readonly HashSet<string> s_Catalogue = new HashSet<string>();
    private static readonly List<GooglePurchase> s_Owned = new List<GooglePurchase>();

    /// <summary>
    /// For tests only: true makes purchases succeed (the player pays), false restores the unpaid
    /// answers.
    /// </summary>
    public static void AnswerPaidForTests(bool paid)
    {
        s_AnswerPaid = paid;
    }

    private static string s_State = "up";

    /// <summary>
    /// The phone's store: "up", "none" (the phone has no store) or "down" (it can't be reached).
    /// A store gone after start-up tells the game that billing is not supported any more.
    /// </summary>
    public static string State
    {
        get { return s_State; }
        set
        {
            s_State = value;
            if (s_Initialised && value == "none")
                EventPump.Later(() => GoogleIABManager.BillingNotSupported("Billing is not available on this device"));
        }
    }

    public static void init(string publicKey)
    {
        s_Initialised = true;
        if (State == "none")
            EventPump.Later(() => GoogleIABManager.BillingNotSupported("Billing is not available on this device"));
        else
            EventPump.Later(GoogleIABManager.BillingSupported);
    }

    /// <summary>
    /// Every sku asked for is in the catalogue, priced by its place in the query: £0.99, £1.99,
    /// £2.99...
    /// </summary>
    public static void queryInventory(string[] skus)
    {
        if (!s_Initialised || State != "up")
        {
            EventPump.Later(() => GoogleIABManager.QueryInventoryFailed(s_Initialised ? "The store can't be reached" : "Billing is not initialised"));
            return;
        }
        List<GoogleSkuInfo> infos = new List<GoogleSkuInfo>();
        for (int i = 0; i < skus.Length; i++)
        {
            s_Catalogue.Add(skus[i]);
            infos.Add(new GoogleSkuInfo { productId = skus[i], title = skus[i], description = "Store item " + skus[i], price = string.Format(CultureInfo.InvariantCulture, "£{0:0.00}", i + 0.99) });
        }
        List<GooglePurchase> owned = new List<GooglePurchase>(s_Owned);
        EventPump.Later(() => GoogleIABManager.QueryInventorySucceeded(owned, infos));
    }

    public static void purchaseProduct(string sku)
    {
        if (!s_Initialised || !s_Catalogue.Contains(sku))
        {
            EventPump.Later(() => GoogleIABManager.PurchaseFailed("Item unavailable: " + sku, 4)); // Google Play's ITEM_UNAVAILABLE
            return;
        }
        if (!s_AnswerPaid)
        {
            EventPump.Later(() => GoogleIABManager.PurchaseFailed("Payment declined: the stand-in store takes no payments", 6)); // Google Play's ERROR
            return;
        }
        GooglePurchase purchase = new GooglePurchase { productId = sku, purchaseToken = Guid.NewGuid().ToString("N"), purchaseState = GooglePurchase.GooglePurchaseState.Purchased };
        s_Owned.Add(purchase);
        EventPump.Later(() =>
        {
            // The stand-in store signs nothing, so the signature is empty.
            GoogleIABManager.PurchaseCompleteAwaitingVerification("{\"productId\":\"" + sku + "\",\"purchaseToken\":\"" + purchase.purchaseToken + "\"}", string.Empty);
            GoogleIABManager.PurchaseSucceeded(purchase);
        });
    }

    public static void consumeProduct(string sku)
    {
        GooglePurchase purchase = s_Owned.Find(p => p.productId == sku);
        if (purchase == null)
        {
            EventPump.Later(() => GoogleIABManager.ConsumePurchaseFailed("Item not owned: " + sku));
            return;
        }
        s_Owned.Remove(purchase);
        EventPump.Later(() => GoogleIABManager.ConsumePurchaseSucceeded(purchase));
    }
}
