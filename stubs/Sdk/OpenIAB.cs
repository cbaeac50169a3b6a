// Stand-in for the OpenIAB billing plugin (OnePF): billing is not rebuilt and answers unpaid.
// Store queries list the asked SKUs with no purchases; a purchase always fails through
// purchaseFailedEvent. Only a test's own call to OpenIAB.TestOnlyReportPurchase reports one.
using System;
using System.Collections.Generic;
using System.Text.Json;

namespace OnePF
{
    public static class OpenIAB_Android
    {
        public const string STORE_GOOGLE = "com.google.play";
    }

    public static class OpenIAB_iOS
    {
        public const string STORE = "com.apple.appstore";
    }

    public class Options
    {
        public bool checkInventory;
        public string[] availableStoreNames;
        // Typed Enum: OptionsVerifyMode and SearchStrategy are declared in the game's src/OnePF
        // sources, which the stand-ins do not reference.
        public Enum verifyMode;
        public Enum storeSearchStrategy;
    }

    public class SkuDetails
    {
        internal SkuDetails(string sku)
        {
            Sku = sku;
        }

        public string Sku { get; private set; }
    }

    /// <summary>
    /// What the store answered: the SKUs asked for, and no purchases.
    /// </summary>
    public class Inventory
    {
        private readonly List<SkuDetails> skus = new List<SkuDetails>();

        internal Inventory(string[] skuIds)
        {
            foreach (string sku in skuIds)
            {
                skus.Add(new SkuDetails(sku));
            }
        }

        public List<SkuDetails> GetAllAvailableSkus()
        {
            return new List<SkuDetails>(skus);
        }
    }

    /// <summary>
    /// A store receipt. Its public properties are the ones AndroidIOSIABService copies by name into
    /// IABItemPurchaseProto, so each has a same-named field there. Serialize and the string
    /// constructor round-trip it as JSON.
    /// </summary>
    public class Purchase
    {
        public Purchase(string json)
        {
            using (JsonDocument doc = JsonDocument.Parse(json))
            {
                JsonElement root = doc.RootElement;
                ItemType = GetString(root, "itemType");
                OrderId = GetString(root, "orderId");
                PackageName = GetString(root, "packageName");
                Sku = GetString(root, "sku");
                PurchaseTime = root.TryGetProperty("purchaseTime", out JsonElement time) ? time.GetInt64() : 0;
                PurchaseState = root.TryGetProperty("purchaseState", out JsonElement state) ? state.GetInt32() : 0;
                DeveloperPayload = GetString(root, "developerPayload");
                Token = GetString(root, "token");
                OriginalJson = GetString(root, "originalJson");
                Signature = GetString(root, "signature");
                AppstoreName = GetString(root, "appstoreName");
                Receipt = GetString(root, "receipt");
            }
        }

        public string ItemType { get; private set; }
        public string OrderId { get; private set; }
        public string PackageName { get; private set; }
        public string Sku { get; private set; }
        public long PurchaseTime { get; private set; }
        public int PurchaseState { get; private set; }
        public string DeveloperPayload { get; private set; }
        public string Token { get; private set; }
        public string OriginalJson { get; private set; }
        public string Signature { get; private set; }
        public string AppstoreName { get; private set; }
        public string Receipt { get; private set; }

        public string Serialize()
        {
            var values = new Dictionary<string, object>
            {
                { "itemType", ItemType },
                { "orderId", OrderId },
                { "packageName", PackageName },
                { "sku", Sku },
                { "purchaseTime", PurchaseTime },
                { "purchaseState", PurchaseState },
                { "developerPayload", DeveloperPayload },
                { "token", Token },
                { "originalJson", OriginalJson },
                { "signature", Signature },
                { "appstoreName", AppstoreName },
                { "receipt", Receipt }
            };
            return JsonSerializer.Serialize(values);
        }

        private static string GetString(JsonElement root, string name)
        {
            JsonElement value;
            if (root.TryGetProperty(name, out value) && value.ValueKind == JsonValueKind.String)
            {
                return value.GetString();
            }
            return null;
        }
    }

    /// <summary>
    /// The plugin's events. The stand-in raises them at once, from inside the OpenIAB call; no
    /// component is needed for that.
    /// </summary>
    public static class OpenIABEventManager
    {
        public static event Action billingSupportedEvent;
        public static event Action<string> billingNotSupportedEvent;
        public static event Action<Inventory> queryInventorySucceededEvent;
        public static event Action<string> queryInventoryFailedEvent;
        public static event Action<Purchase> purchaseSucceededEvent;
        public static event Action<int, string> purchaseFailedEvent;
        public static event Action<Purchase> consumePurchaseSucceededEvent;
        public static event Action<string> consumePurchaseFailedEvent;

        internal static void RaiseBillingSupported()
        {
            if (billingSupportedEvent != null) billingSupportedEvent();
        }

        internal static void RaiseQueryInventorySucceeded(Inventory inventory)
        {
            if (queryInventorySucceededEvent != null) queryInventorySucceededEvent(inventory);
        }

        internal static void RaisePurchaseSucceeded(Purchase purchase)
        {
            if (purchaseSucceededEvent != null) purchaseSucceededEvent(purchase);
        }

        internal static void RaisePurchaseFailed(int errorCode, string error)
        {
            if (purchaseFailedEvent != null) purchaseFailedEvent(errorCode, error);
        }

        internal static void RaiseConsumePurchaseSucceeded(Purchase purchase)
        {
            if (consumePurchaseSucceededEvent != null) consumePurchaseSucceededEvent(purchase);
        }

        internal static void RaiseConsumePurchaseFailed(string error)
        {
            if (consumePurchaseFailedEvent != null) consumePurchaseFailedEvent(error);
        }
    }

    public static class OpenIAB
    {
        // Google Play's response code for "billing unavailable".
        private const int BillingUnavailable = 3;

        // SKUs of purchases reported by TestOnlyReportPurchase and not yet consumed.
        private static readonly List<string> unconsumedSkus = new List<string>();

        public static void mapSku(string sku, string storeName, string storeSku)
        {
        }

        /// <summary>
        /// Billing is reported as supported, so the store screens can list items.
        /// </summary>
        public static void init(Options options)
        {
            OpenIABEventManager.RaiseBillingSupported();
        }

        public static void unbindService()
        {
        }

        /// <summary>
        /// Lists the asked SKUs; the inventory holds no purchases.
        /// </summary>
        public static void queryInventory(string[] skus)
        {
            OpenIABEventManager.RaiseQueryInventorySucceeded(new Inventory(skus));
        }

        /// <summary>
        /// Always fails: nothing is paid here.
        /// </summary>
        public static void purchaseProduct(string sku, string developerPayload)
        {
            OpenIABEventManager.RaisePurchaseFailed(BillingUnavailable, "Billing is not available in this build: " + sku);
        }

        /// <summary>
        /// Succeeds only for a purchase that a test reported and that is not consumed yet.
        /// </summary>
        public static void consumeProduct(Purchase purchase)
        {
            if (purchase != null && unconsumedSkus.Remove(purchase.Sku))
            {
                OpenIABEventManager.RaiseConsumePurchaseSucceeded(purchase);
                return;
            }
            OpenIABEventManager.RaiseConsumePurchaseFailed("No unconsumed purchase for " + (purchase == null ? "null" : purchase.Sku));
        }

        /// <summary>
        /// TEST ONLY: reports the given purchase as paid through purchaseSucceededEvent and lets one
        /// consumeProduct of it succeed. Nothing in the game calls this.
        /// </summary>
        public static void TestOnlyReportPurchase(Purchase purchase)
        {
            unconsumedSkus.Add(purchase.Sku);
            OpenIABEventManager.RaisePurchaseSucceeded(purchase);
        }
    }
}
