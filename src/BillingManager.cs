/*
 * Routes in-app purchases to the active store and reports each completed item id through the
 * onPurchased event. On PlayStore, Start connects, OnBillingConnected then loads the inventory,
 * and every successful purchase is consumed, with onPurchased raised only once the consume
 * succeeds. On Xsolla the connector's result callback raises onPurchased directly, once per
 * transaction. Purchase sets Purchasing before starting a payment, and the purchase result
 * handlers clear it.
 */
using System.Collections.Generic;
using UnityEngine;

public class BillingManager : MonoBehaviour
{

    private const bool DEBUG = false;
    private bool init;
    Dictionary<string, int> price = new Dictionary<string, int>();
    public delegate void OnPurchased(string item);
    public event OnPurchased onPurchased;
    Dictionary<string, string> items = new Dictionary<string, string>();

    public static BillingManager Instance { get; private set; }
    public bool Purchasing { get; private set; }

    private AndroidJavaObject AndroidPlugin;

    void Awake()
    {
        // Each Awake overwrites Instance, so the most recently awoken manager is the one other
        // code reaches.
        Instance = this;
    }

    public void ResetCallback()
    {
        // Drops every subscriber at once, including ones added by other objects.
        onPurchased = null;
    }

    void Start()
    {
        if (AppData.Platform == AppData.ePlatform.Xsolla)
        {
            Belbevio.XsollaConnector.Instance.OnResult += OnXCProductPurchased;
            Belbevio.XsollaConnector.Instance.OnError += (error) =>//購入失敗
            {
                Debug.Log("ErrorHandler 1 " + error.elementName + "/" + error.errorCode + ":" + error.errorMessage);
                return;
            };
            return;
        }

        if (AppData.Platform == AppData.ePlatform.AppStore)
        {
            return;
        }

        if (AppData.Platform == AppData.ePlatform.PlayStore)
        {
            AndroidInAppPurchaseManager.ActionBillingSetupFinished += OnBillingConnected;
            AndroidInAppPurchaseManager.ActionProductPurchased += OnProductPurchased;
            AndroidInAppPurchaseManager.ActionProductConsumed += OnProductConsumed;
            AndroidInAppPurchaseManager.Client.Connect();
        }
    }

    void OnBillingConnected(BillingResult result)
    {
        // Each handler in the setup chain unsubscribes itself, so it runs once per Start.
        AndroidInAppPurchaseManager.ActionBillingSetupFinished -= OnBillingConnected;
        if (result.isSuccess)
        {
            AndroidInAppPurchaseManager.Client.RetrieveProducDetails();
            AndroidInAppPurchaseManager.ActionRetrieveProducsFinished += OnRetriveProductsFinised;
        }
    }

    void OnRetriveProductsFinised(BillingResult result)
    {
        AndroidInAppPurchaseManager.ActionRetrieveProducsFinished -= OnRetriveProductsFinised;
        if (result.isSuccess)
        {
            init = true;
            foreach (GooglePurchaseTemplate purchase in AndroidInAppPurchaseManager.Client.Inventory.Purchases)
            {
                // Consuming purchases left in the inventory routes them through OnProductConsumed,
                // so items bought but never consumed are delivered to onPurchased at startup.
                AndroidInAppPurchaseManager.Client.Consume(purchase.SKU);
            }
        }

        Debug.Log("Connection Responce: " + result.Response.ToString() + " " + result.Message);
    }



    void OnProductPurchased(BillingResult result)
    {
        if (result.isSuccess)
        {
            // The item is granted later, in OnProductConsumed; a failed purchase only clears
            // Purchasing.
            AndroidInAppPurchaseManager.Client.Consume(result.Purchase.SKU);
        }

        Purchasing = false;
    }



    void OnXCProductPurchased(string _access_token, string _status, string _user_id, string _invoice)
    {
        if (_status == "done")
        {
            // Unknown tokens and transactions already marked complete are ignored, so a repeated
            // result for one payment grants the item once.
            if (!Belbevio.XsollaConnector.Instance.transactions_.ContainsKey(_access_token)) return;
            string sku = Belbevio.XsollaConnector.Instance.transactions_[_access_token].sku_;
            if (Belbevio.XsollaConnector.Instance.transactions_[_access_token].complete_to_pay_)
            {
                return;
            }

            // The transaction is marked complete only after a subscriber received the item; with
            // no subscriber it stays open, so a later result for the same token can still deliver
            // it.
            if (onPurchased != null)
            {
                onPurchased(sku);
                Belbevio.XsollaConnector.Instance.transactions_[_access_token].complete_to_pay_ = true;
            }
        }

        Purchasing = false;
    }

    /// <summary>
    /// Asks the server to check a Play purchase and consumes it only when the reply has Result 1,
    /// ConsumptionState 0 and the same purchase time; otherwise it shows the network-unreachable
    /// message.
    /// </summary>
    void Verification(GooglePurchaseTemplate purchase)
    {
        UserController.IAP(new pIAP()
        {
            Package = purchase.PackageName,
            SubscriptionID = purchase.SKU,
            PurchaseToken = purchase.Token
        }
        , delegate (BaseProtocol Response)
        {
            pIAP data = Response as pIAP;
            if (data.Result == 1 && data.ConsumptionState == 0 && purchase.Time == data.PurchaseTimeMillis)
            {
                AndroidInAppPurchaseManager.Client.Consume(purchase.SKU);
            }
            else
            {
                // Purchase failed
                MessagePopup.Show(GoogleDocsLocalization.Instance.Get("Message_network_unreachable"));
            }
        });
    }

    void OnProductConsumed(BillingResult result)
    {
        if (result.isSuccess)
        {
            if (onPurchased != null)
            {
                onPurchased(result.Purchase.SKU);
            }
        }
    }

    public void Purchase(string item)
    {
        Purchasing = true;
        if (AppData.Platform == AppData.ePlatform.Xsolla)
        {
            int sdkInt = Belbevio.XsollaConnector.getSDKInt();
            if (sdkInt < 21)
            {//Android OS 4.4w以下は メッセージを表示して何もしない。
                SSingleton<UIMessage>.Instance.Show(" ", "只能在安卓OS5。0以上版本进行充值。\n 请更新OS后重试。", UIMessage.eType.OK);
            }
            else
            {
                Belbevio.XsollaConnector.Instance.OpenPaymentVirtualCurrencyPackage(item);
            }
        }
        else if (AppData.Platform == AppData.ePlatform.PlayStore)
        {
            AndroidInAppPurchaseManager.Client.Purchase(item);
        }
    }

    public string Price(string item)
    {
        string result = string.Empty;
        if (AppData.Platform == AppData.ePlatform.Xsolla)
        {
            result = "¥ " + Belbevio.XsollaConnector.Instance.vc_packages_[item].price_.ToString();
        }

        // Reached when the Xsolla branch is not taken; items missing from price give an empty
        // string.
        if (result.Length == 0)
        {
            if (price.ContainsKey(item))
                result = string.Format(@"\{0:N0}", price[item]);
            else
                result = string.Empty;
        }
        return result;
    }

}
