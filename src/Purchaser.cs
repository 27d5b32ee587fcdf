using System;
using UnityEngine;

using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;

[AddComponentMenu("Unity IAP/Demo")]
public class Purchaser : MonoBehaviour, IStoreListener
{
    // General product identifiers for the consumable products.
    // Use these handles in the code to reference which product to purchase. Also use these values 
    // when defining the Product Identifiers on the store.
    public static string PRODUCT_1000_COIN = "coin1000";
    public static string PRODUCT_3000_COIN = "coin3000";
    public static string PRODUCT_5000_COIN = "coin5000";
    private static string kProductNameAppleSubscription = "com.unity3d.subscription.new";
    private static string kProductNameGooglePlaySubscription = "com.unity3d.subscription.original";

    private MessageBox pMessageBox;
    /// <summary>
    /// Static so the store connection outlives this component; a second Purchaser in a later scene
    /// sees it set and skips InitializePurchasing.
    /// </summary>
    private static IStoreController m_StoreController;          // The Unity Purchasing system.
    private static IExtensionProvider m_StoreExtensionProvider; // The store-specific Purchasing subsystems.
    private NetManager pNetManager;

    void Start()
    {
        pNetManager = NetManager.GetInst();

        pMessageBox = MessageBox.GetInst();

        // If we haven't set up the Unity Purchasing reference
        if (m_StoreController == null)
        {
            // Begin to configure our connection to Purchasing
            InitializePurchasing();
        }
    }


    /// <summary>
    /// Safe to call more than once: returns early when both store references are already set. The
    /// result arrives later in OnInitialized or OnInitializeFailed.
    /// </summary>
    public void InitializePurchasing()
    {
        // If we have already connected to Purchasing ...
        if (IsInitialized())
        {
            // ... we are done here.
            return;
        }

        // Create a builder, first passing in a suite of Unity provided stores.
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        // Add a product to sell / restore by way of its identifier.
        builder.AddProduct(PRODUCT_1000_COIN, ProductType.Consumable);  // 1000원
        // Each id is registered as Consumable, so it can be bought repeatedly and is not kept as
        // owned by the store.
        builder.AddProduct(PRODUCT_3000_COIN, ProductType.Consumable);  // 3000원
        builder.AddProduct(PRODUCT_5000_COIN, ProductType.Consumable);  // 5000원

        // Kick off the remainder of the set-up with an asynchrounous call, passing the configuration 
        // and this class' instance. Expect a response either in OnInitialized or OnInitializeFailed.
        UnityPurchasing.Initialize(this, builder);
    }


    /// <summary>
    /// Both references are assigned together in OnInitialized, so either one being null means
    /// initialization has not finished or failed.
    /// </summary>
    private bool IsInitialized()
    {
        // Only say we are initialized if both the Purchasing references are set.
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }


    public void BuyCoin1000()
    {
        // Buy the consumable product using its general identifier. Expect a response either 
        // through ProcessPurchase or OnPurchaseFailed asynchronously.

        BuyProductID(PRODUCT_1000_COIN);
    }

    public void BuyCoin3000()
    {
        // Buy the consumable product using its general identifier. Expect a response either 
        // through ProcessPurchase or OnPurchaseFailed asynchronously.

        BuyProductID(PRODUCT_3000_COIN);
    }

    public void BuyCoin5000()
    {
        // Buy the consumable product using its general identifier. Expect a response either 
        // through ProcessPurchase or OnPurchaseFailed asynchronously.

        BuyProductID(PRODUCT_5000_COIN);
    }

    /// <summary>
    /// Does nothing but log when the store is not ready or the id is unknown to this device's
    /// store; the caller gets no failure callback in that case.
    /// </summary>
    void BuyProductID(string productId)
    {
        // If Purchasing has been initialized ...
        if (IsInitialized())
        {
            // ... look up the Product reference with the general product identifier and the Purchasing 
            // system's products collection.
            Product product = m_StoreController.products.WithID(productId);

            // If the look up found a product for this device's store and that product is ready to be sold ... 
            if (product != null && product.availableToPurchase)
            {
                Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                // ... buy the product. Expect a response either through ProcessPurchase or OnPurchaseFailed 
                // asynchronously.
                m_StoreController.InitiatePurchase(product);
            }
            // Otherwise ...
            else
            {
                // ... report the product look-up failure situation  
                Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
            }
        }
        // Otherwise ...
        else
        {
            // ... report the fact Purchasing has not succeeded initializing yet. Consider waiting longer or 
            // retrying initialization.
            Debug.Log("BuyProductID FAIL. Not initialized.");
        }
    }


    // Restore purchases previously made by this customer. Some platforms automatically restore purchases, like Google. 
    // Apple currently requires explicit purchase restoration for IAP, conditionally displaying a password prompt.
    public void RestorePurchases()
    {
        // If Purchasing has not yet been set up ...
        if (!IsInitialized())
        {
            // ... report the situation and stop restoring. Consider either waiting longer, or retrying initialization.
            Debug.Log("RestorePurchases FAIL. Not initialized.");
            // Restoring before initialization would dereference the null extension provider.
            return;
        }

        // If we are running on an Apple device ... 
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            // ... begin restoring purchases
            Debug.Log("RestorePurchases started ...");

            // Fetch the Apple store-specific subsystem.
            var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
            // Begin the asynchronous process of restoring purchases. Expect a confirmation response in 
            // the Action<bool> below, and ProcessPurchase if there are previously purchased products to restore.
            apple.RestoreTransactions((result) =>
            {
                // The first phase of restoration. If no more responses are received on ProcessPurchase then 
                // no purchases are available to be restored.
                Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
            });
        }
        // Otherwise ...
        else
        {
            // We are not running on an Apple device. No work is necessary to restore purchases.
            Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }


    //  
    // --- IStoreListener
    //

    // IStoreListener 초기화가 되면 (Starat에서 초기화 성공 했을 때)
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        // Purchasing has succeeded initializing. Collect our Purchasing references.
        Debug.Log("초기화에 성공했습니다: PASS");

        // Overall Purchasing system, configured with products for this application.
        m_StoreController = controller;
        // Store specific subsystem, for accessing device-specific store features.
        m_StoreExtensionProvider = extensions;

        // ReceiptCheck runs only on Android, iPhone and macOS players, so editor and other
        // platforms skip it.
        if (Application.platform == RuntimePlatform.Android ||
            Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            ReceiptCheck();
        }
    }

    // IStoreListener 초기화가 안 댐.
    public void OnInitializeFailed(InitializationFailureReason error)
    {
        // Purchasing set-up has not succeeded. Check error for reason. Consider sharing this reason with the user.
        Debug.Log("호출이 실패:" + error);
    }


    /// <summary>
    /// Called by Unity IAP for each completed transaction, including ones restored or replayed
    /// after a restart. Returning Complete tells the store the consumable is finished, so it will
    /// not be delivered again even if the server report below never arrived.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        // A consumable product has been purchased by this user.
        int iPrise = 0;
        if (String.Equals(args.purchasedProduct.definition.id, PRODUCT_1000_COIN, StringComparison.Ordinal))
        {
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
            Debug.Log("1000 지불");  // 1000원 지불

            iPrise = 1000;
        }
        // Or ... another consumable product has been purchased by this user.
        else if (String.Equals(args.purchasedProduct.definition.id, PRODUCT_3000_COIN, StringComparison.Ordinal))
        {
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
            Debug.Log("3000 지불");  // 3000원 지불

            iPrise = 3000;
        }
        // Or ... another consumable product has been purchased by this user.
        else if (String.Equals(args.purchasedProduct.definition.id, PRODUCT_5000_COIN, StringComparison.Ordinal))
        {
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
            Debug.Log("5000 지불");  // 5000원 지불

            iPrise = 5000;
        }
        // Or ... an unknown product has been purchased by this user. Fill in additional products here....
        else
        {
            Debug.Log(string.Format("ProcessPurchase: FAIL. Unrecognized product: '{0}'", args.purchasedProduct.definition.id));
        }

        // receipt 받아왔습니다.
        string strReceipt = args.purchasedProduct.receipt;

        // Unrecognized product ids leave iPrise at 0, so nothing is sent to the server for them,
        // yet the completion message below is still shown and Complete is still returned.
        if(iPrise != 0)
        {
            pNetManager = NetManager.GetInst();
            // PutInit resets the shared buffer index; it must run before any Put call or the
            // previous packet's bytes would prefix this one.
            Netdll.pNet.PutInit();				// 버퍼의 인덱스를 초기화 합니다.

            // Field order is the packet layout: packet number 38, then the charge amount as a
            // 16-bit word, then the receipt string. The server reads them in this order, so
            // reordering breaks parsing.
            Netdll.pNet.PutWORD(38);			// 패킷 Number 를 적는다.
            // The cast to ushort keeps only values up to 65535; the current amounts (1000, 3000,
            // 5000) fit, but a larger pack would wrap silently.
            Netdll.pNet.PutWORD((ushort)iPrise);		// 충전할 캐시
            Netdll.pNet.PutStrcpy(strReceipt);	// 구매에 성공한 아이템 정보

            // 전송
            pNetManager.Send();
        }

        pMessageBox = MessageBox.GetInst();
        pMessageBox.Message("구매가 완료되었습니다.");

        return PurchaseProcessingResult.Complete;
    }


    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        // A product purchase attempt did not succeed. Check failureReason for more detail. Consider sharing 
        // this reason with the user to guide their troubleshooting actions.
        Debug.Log(string.Format("제품 구매에 실패: FAIL. Product: '{0}', PurchaseFailureReason: {1}",
                                product.definition.storeSpecificId, failureReason));
    }

    public void ReceiptCheck()
    {
    }
}
