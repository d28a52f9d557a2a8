// Stand-in for the Google Play billing plug-in: the store sells nothing, so only a test's own call owns a product.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GooglePurchase
{
    public enum GooglePurchaseState
    {
        Purchased,
        Canceled,
        Refunded
    }

    public string productId;
    public GooglePurchaseState purchaseState;
}

public class GoogleSkuInfo
{
    public string productId;
}

public class GoogleIABManager : MonoBehaviour
{
    public static event Action billingSupportedEvent;
    public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
    public static event Action<GooglePurchase> purchaseSucceededEvent;
    public static event Action<GooglePurchase> consumePurchaseSucceededEvent;

    internal bool pendingSupport;

    static GoogleIABManager()
    {
        Engine.OnReset += delegate
        {
            billingSupportedEvent = null;
            queryInventorySucceededEvent = null;
            purchaseSucceededEvent = null;
            consumePurchaseSucceededEvent = null;
        };
    }

    private void Update()
    {
        if (pendingSupport)
        {
            pendingSupport = false;
            if (billingSupportedEvent != null)
            {
                billingSupportedEvent();
            }
        }
    }

    internal static void QueryAnswered(List<GooglePurchase> purchases)
    {
        if (queryInventorySucceededEvent != null)
        {
            queryInventorySucceededEvent(purchases, new List<GoogleSkuInfo>());
        }
    }

    internal static void Consumed(GooglePurchase purchase)
    {
        if (consumePurchaseSucceededEvent != null)
        {
            consumePurchaseSucceededEvent(purchase);
        }
    }
}

public static class GoogleIAB
{
    private static HashSet<string> _owned = new HashSet<string>();

    static GoogleIAB()
    {
        Engine.OnReset += delegate { _owned.Clear(); };
    }

    /// <summary>For tests only: the store answers that this product is owned.</summary>
    public static void OwnForTest(string productId)
    {
        _owned.Add(productId);
    }

    public static void init(string publicKey)
    {
        var manager = UnityEngine.Object.FindObjectOfType<GoogleIABManager>();
        if (manager == null)
        {
            manager = new GameObject("GoogleIABManager").AddComponent<GoogleIABManager>();
            UnityEngine.Object.DontDestroyOnLoad(manager);
        }
        manager.pendingSupport = true;
    }

    public static void queryInventory(string[] skus)
    {
        // The stub always sends an empty sku details list, whereas the real plug-in returns
        // details for the queried skus.
        GoogleIABManager.QueryAnswered(skus.Where(s => _owned.Contains(s)).Select(s => Purchase(s)).ToList());
    }

    public static void purchaseProduct(string sku)
    {
        // No purchase ever succeeds here: it only prints and raises neither a success nor a
        // failure, whereas the real plug-in opens the Play purchase flow.
        Engine.Print("billing: the store did not sell " + sku);
    }

    public static void consumeProduct(string sku)
    {
        if (_owned.Remove(sku))
        {
            GoogleIABManager.Consumed(Purchase(sku));
        }
        else
        {
            Engine.Print("billing: the store did not consume " + sku);
        }
    }

    private static GooglePurchase Purchase(string sku)
    {
        var purchase = new GooglePurchase();
        purchase.productId = sku;
        purchase.purchaseState = GooglePurchase.GooglePurchaseState.Purchased;
        return purchase;
    }
}
