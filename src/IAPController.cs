using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// 内购控制器
/// </summary>
public class IAPController : Singleton<IAPController>, IStoreListener
{
    // CHANGED: Mark that IAP initialized.
    public System.Action IAPInitializedDelegate;

    // CHANGED: Use this delegate to callback if IAP verification passed.
    public System.Action<IAPProduct, Dictionary<string, object>> IAPPurchasedDelegate;

    // CHANGED: Use this delegate to callback if IAP verification failed.
    public System.Action<IAPProduct> IAPPurchaseFailedDelegate;

    // NEW: Unity store controller.
    private static IStoreController m_StoreController;

    // NEW: Unity store extension provider.
    private static IExtensionProvider m_StoreExtensionProvider;

    // NEW: Placehold for all IAP products.
    private Dictionary<string, IAPProduct> allIAPProducts = new Dictionary<string, IAPProduct>();

    // NEW: Mark if IAP initialized successfully or not.
    public static bool IsInitialized
    {
        get
        {
            // Both are set only in OnInitialized, so a failed initialization leaves this false and
            // InitIAP may be retried.
            return (m_StoreController != null && m_StoreExtensionProvider != null);
        }
    }

    // NEW: IAP spending in USD.
    public decimal IAPSpendingInUSD
    {
        get;
        set;
    }

    // NEW: Step 3. Called when Unity IAP is ready.
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        m_StoreController = controller;
        m_StoreExtensionProvider = extensions;

        // Rebuilt on each successful initialization, so lookups only find products the store
        // actually returned.
        allIAPProducts = new Dictionary<string, IAPProduct>();

        // NEW: Add all existing products.
        foreach (var unityProduct in controller.products.all)
        {
            // Add throws on a duplicate id; ids are unique because each comes from a distinct enum
            // value.
            allIAPProducts.Add(unityProduct.definition.id, new IAPProduct(unityProduct));
        }

        if (IAPInitializedDelegate != null)
        {
            IAPInitializedDelegate();
        }
    }

    // NEW: Step 3. Called when Unity IAP encounters an unrecoverable initialization error.
    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.LogError("IAP OnInitializeFailed InitializationFailureReason: " + error);
    }

    // NEW: Step 6. Called when a purchase completes.
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        Debug.Log("IAP purchased successfully, validating receipt...");

        VerifyIAPReceipt(e);

        // Pending keeps the transaction open until ConfirmPendingPurchase is called after the
        // server verifies it; Unity IAP replays unconfirmed purchases through ProcessPurchase on
        // later launches.
        return PurchaseProcessingResult.Pending;
    }

    // NEW: Step 6. Called when a purchase fails.
    public void OnPurchaseFailed(Product i, PurchaseFailureReason p)
    {
        Debug.LogError(string.Format("Failed to purchase product <{0}>: {1}", i.definition.id, p.ToString())); 

        if (IAPPurchaseFailedDelegate != null)
        {
            // The product may be null if the id was not loaded at initialization; handlers must
            // allow null.
            IAPPurchaseFailedDelegate(GetIAPProduct(i.definition.id));
        }
    }

    // NEW: Initialize IAP products with configured identifiers.
    public void InitIAP()
    {
        if (IsInitialized)
        {
            return;
        }

        ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        // NEW: Register iap products according to the IAPItem enum.
        foreach (IAPItem item in System.Enum.GetValues(typeof(IAPItem)))
        {
            // Every enum value is registered as consumable, so adding an IAPItem value registers a
            // new product id.
            builder.AddProduct(GetIAPIdentifier(item), ProductType.Consumable);
        }

        // NEW: Start initialization.
        UnityPurchasing.Initialize(this, builder);
    }

    // NEW: Convert IAPItem enum to specified identifer string.
    public static string GetIAPIdentifier(IAPItem item)
    {
        // For example, bundle "com.x.game" and item Gems gives "com.x.game.Gems"; GetIAPItem
        // strips the same prefix to reverse it.
        return GameModel.bundleIdentifier + "." + item.ToString();
    }

    // NEW: Return IAPItem according to product id.
    public static IAPItem GetIAPItem(string identifier)
    {
        string _heading = GameModel.bundleIdentifier + ".";
        // Assumes the id starts with the bundle identifier plus a dot; a shorter id throws, and a
        // tail that is not an IAPItem name makes Enum.Parse throw.
        string _tail = identifier.Substring(_heading.Length);
        return (IAPItem)System.Enum.Parse(typeof(IAPItem), _tail);
    }

    // NEW: Return specified product.
    public IAPProduct GetIAPProduct(IAPItem item)
    {
        return GetIAPProduct(GetIAPIdentifier(item));
    }

    // NEW: Return specified product.
    public IAPProduct GetIAPProduct(string productID)
    {
        if (allIAPProducts.ContainsKey(productID))
        {
            return allIAPProducts[productID];
        }
        else
        {
            Debug.LogError("IAP not found: " + productID);

            return null;
        }
    }

    // NEW: Get product price.
    public decimal GetIAPPrice(IAPItem item)
    {
        string _identifier = GetIAPIdentifier(item);

        if (allIAPProducts.ContainsKey(_identifier))
        {
            return allIAPProducts[_identifier].price;
        }
        else
        {
            Debug.LogError("IAP not found: " + item);

            // Zero and "0" stand in for unknown products, so callers cannot tell a missing product
            // from a free one.
            return 0;
        }
    }

    // NEW: Get formatted product price.
    public string GetFormattedPrice(IAPItem item)
    {
        string _identifier = GetIAPIdentifier(item);

        if (allIAPProducts.ContainsKey(_identifier))
        {
            return allIAPProducts[_identifier].formattedPrice;
        }
        else
        {
            Debug.LogError("IAP not found: " + item);

            return "0";
        }
    }

    // NEW: Start an IAP purchasing.
    public void PurchaseIAP(IAPItem item)
    {
        if (!IsInitialized)
        {
            Debug.LogError("Shop not initialized yet");

            return;
        }

        string _identifier = GetIAPIdentifier(item);

        if (allIAPProducts.ContainsKey(_identifier))
        {
            Product product = allIAPProducts[_identifier].unityIAPProduct;
            // Unavailable products are skipped with no log and no failure callback.
            if (product != null && product.availableToPurchase)
            {
                // NEW: Step 5. Initial purchasing.
                m_StoreController.InitiatePurchase(product);
            }
        }
        else
        {
            Debug.LogError("IAP item does not exist: " + item);
        }
    }

    // NEW: Set IAP spending after successful consuming.
    public void SetIAPSpending(decimal amount)
    {
        IAPSpendingInUSD = amount;
    }

    // NEW: Step 7. Send receipt to the server for validation.
    private void VerifyIAPReceipt(PurchaseEventArgs args)
    {
        Dictionary<string, object> _wrapper = (MiniJSON.Json.Deserialize(args.purchasedProduct.receipt) as Dictionary<string, object>);
        // If the receipt is not a JSON object, nothing is sent and the purchase stays pending.
        if (_wrapper != null)
        {
            // Missing fields are sent as empty strings rather than stopping verification.
            string _store = string.Empty, _identifier = string.Empty, _payload = string.Empty, _signature = string.Empty;

            // NOTE: For Android, Payload = { [{"json": jsonData, "signature": signatureData}] }
            if (_wrapper.ContainsKey("Store"))
            {
                _store = _wrapper["Store"].ToString();
            }

            // NEW: Always use the token as order id because omitted CP.
            if (_wrapper.ContainsKey("TransactionID"))
            {
                _identifier = _wrapper["TransactionID"].ToString();
            }

            if(_wrapper.ContainsKey("Payload"))
            {
                // Payload is itself a JSON string, so it is decoded a second time to reach json
                // and signature.
                Dictionary<string, object> _payloadDict = (MiniJSON.Json.Deserialize(_wrapper["Payload"].ToString()) as Dictionary<string, object>);

                if(_payloadDict != null && _payloadDict.ContainsKey("json"))
                {
                    _payload = _payloadDict["json"].ToString();
                }

                if(_payloadDict != null && _payloadDict.ContainsKey("signature"))
                {
                    _signature = _payloadDict["signature"].ToString();
                }
            }

            // NEW: Prepare local storage.
            object _storage = Singleton<IAPModel>.instance.CreateIAPSenderObject(args.purchasedProduct, args.purchasedProduct.definition.id, _payload, _signature);

            // Both branches send the same fields; only the server endpoint differs by store.
            if (GameModel.isAmazonAppStore)
            {
                ServerAPI.VerifyReceiptAmazon(_identifier, args.purchasedProduct.definition.id, Singleton<AccountModel>.instance.adID, _payload, Singleton<IAPModel>.instance.VerifyReceiptHander, _storage);
            }
            else
            {
                // NEW: Verify iap receipt on my server.
                ServerAPI.VerifyReceiptAndroid(_identifier, args.purchasedProduct.definition.id, Singleton<AccountModel>.instance.adID, _payload, Singleton<IAPModel>.instance.VerifyReceiptHander, _storage);
            }
        }
    }

    // NEW: Step 9. Notice Unity IAP that current purchasing is done so it does not keep triggering "OnProcessPurchase".
    public void ConfirmPendingPurchase(Product product)
    {
        // Must come after Step 8 verification; calling it before initialization throws because the
        // controller is null.
        m_StoreController.ConfirmPendingPurchase(product);
    }
}
