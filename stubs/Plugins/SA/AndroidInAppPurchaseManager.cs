// Stand-in for the Android plug-in's Google Play billing: results arrive on the next frame; purchases answer unpaid unless a test sets AnswerPaid.
using System;
using System.Collections.Generic;
using SA.Common.Pattern;
using UnityEngine;

public class GooglePurchaseTemplate
{
    public string SKU;
    public string PackageName;
    public string Token;
    public long Time;
}

public class BillingResult
{
    public bool isSuccess { get; private set; }
    public int Response { get; private set; }
    public string Message { get; private set; }
    public GooglePurchaseTemplate Purchase { get; private set; }

    /// <summary>
    /// Response is Google Play's code: 0 OK, 1 user canceled, 8 item not owned.
    /// </summary>
    public BillingResult(int response, string message, GooglePurchaseTemplate purchase = null)
    {
        isSuccess = response == 0;
        Response = response;
        Message = message;
        Purchase = purchase;
    }
}

public class GoogleProductInventory
{
    /// <summary>
    /// Paid and not yet consumed.
    /// </summary>
    public List<GooglePurchaseTemplate> Purchases { get; } = new List<GooglePurchaseTemplate>();
}

public class AndroidInAppPurchaseManager : Singleton<AndroidInAppPurchaseManager>
{
    /// <summary>
    /// Only a test's own call sets it; while false every purchase ends unpaid.
    /// </summary>
    public static bool AnswerPaid;

    public static event Action<BillingResult> ActionBillingSetupFinished;
    public static event Action<BillingResult> ActionRetrieveProducsFinished;
    public static event Action<BillingResult> ActionProductPurchased;
    public static event Action<BillingResult> ActionProductConsumed;

    private readonly List<Action> pending = new List<Action>();

    public static AndroidInAppPurchaseManager Client
    {
        get { return Instance; }
    }

    public GoogleProductInventory Inventory { get; } = new GoogleProductInventory();

    public void Connect()
    {
        // Setup always answers OK, even on a device without Google Play, where the real billing
        // connection would fail.
        pending.Add(() => Raise(ActionBillingSetupFinished, new BillingResult(0, "Billing connected")));
    }

    public void RetrieveProducDetails()
    {
        pending.Add(() => Raise(ActionRetrieveProducsFinished, new BillingResult(0, "Products retrieved")));
    }

    public void Purchase(string sku)
    {
        Debug.Log(string.Format("Billing (stand-in): purchase {0}, {1}", sku, AnswerPaid ? "paid" : "unpaid"));
        // No purchase dialog appears, and the outcome rests on AnswerPaid alone, whereas the real
        // flow lets the player pay or cancel in Google Play's dialog.
        if (!AnswerPaid)
        {
            pending.Add(() => Raise(ActionProductPurchased, new BillingResult(1, "User canceled")));
            return;
        }
        GooglePurchaseTemplate purchase = new GooglePurchaseTemplate
        {
            SKU = sku,
            PackageName = Application.identifier,
            Token = Guid.NewGuid().ToString("N"),
            Time = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds()
        };
        Inventory.Purchases.Add(purchase);
        pending.Add(() => Raise(ActionProductPurchased, new BillingResult(0, "Purchased", purchase)));
    }

    public void Consume(string sku)
    {
        GooglePurchaseTemplate purchase = Inventory.Purchases.Find(p => p.SKU == sku);
        Inventory.Purchases.Remove(purchase);
        BillingResult result = purchase == null ? new BillingResult(8, "Item not owned") : new BillingResult(0, "Consumed", purchase);
        pending.Add(() => Raise(ActionProductConsumed, result));
    }

    private static void Raise(Action<BillingResult> action, BillingResult result)
    {
        if (action != null)
            action(result);
    }

    private void Update()
    {
        Action[] due = pending.ToArray();
        pending.Clear();
        foreach (Action raise in due)
            raise();
    }
}
