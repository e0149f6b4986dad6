/*
 * Connects the game's catalog to Unity IAP and credits what the store reports bought. Reading
 * instance for the first time builds the listener and registers every cash product of InAppCons.
 * The store later calls OnInitialized, which keeps the controller and extensions in static fields,
 * attaches store data to each cash product and notifies IxvenexStore. BuyProductID and
 * RestorePurchases work through that kept controller, and ProcessPurchase credits levels or
 * currency through IxvenexData, counts the purchase in PurchasesModel and saves it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

public class LCInApp : IStoreListener {

    private const string evCat = "InApp";

    private static LCInApp _instance;
    /// <summary>
    /// Set only by OnInitialized, and null until the store has answered.
    /// </summary>
    private static IStoreController storeController;
    private static IExtensionProvider storeExtensions;

    /// <summary>
    /// Becomes true on successful initialization and is not set back.
    /// </summary>
    public static bool isStoreDataLoaded = false;

    public static LCInApp instance {
        get {
            if (_instance == null) {
                _instance = new LCInApp();
                // Initialization is asynchronous: this returns at once, and the store answers
                // later through OnInitialized or OnInitializeFailed.
                _instance.InitializePurchasing();
            }
            return _instance;
        }
    }

    void InitializePurchasing() {
        LCAnalytics.Event(evCat, "Initialize", "Start");
        ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        foreach (InAppProduct product in InAppCons.productsData.Values) {
            // Non-cash products are kept out of the store configuration.
            if (product.IsCashPurchase) {
                builder.AddProduct(product.productID, product.productType);
            }
        }
        UnityPurchasing.Initialize(this, builder);
    }

    public static InAppProduct productObj(string productID) {
        return InAppCons.ItemObj(productID);
    }

    public static void BuyProductID(string productID) {
        LCAnalytics.Event(evCat, "Buy", productID);
        // Needs OnInitialized to have run, because it uses the kept controller.
        storeController.InitiatePurchase(productID);
    }

    public void RestorePurchases() {
        if (storeController == null) {
            LCAnalytics.Event(evCat, "Restore", "Not Initialized");
            return;
        }
        // Restoring is offered only on Apple platforms; elsewhere it is just logged.
        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer) {
            LCAnalytics.Event(evCat, "Restore", "Start");
            storeExtensions.GetExtension<IAppleExtensions>().RestoreTransactions((result) => {
                LCAnalytics.Event(evCat, "Restore", result ? "Success" : "Failed");
            });
        } else {
            LCAnalytics.Event(evCat, "Restore", "Not Supported: " + Application.platform);
        }
    }

    //------------------------------------------------- IStoreListener

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions) {
        LCAnalytics.Event(evCat, "Initialize", "Success");
        storeController = controller;
        storeExtensions = extensions;
        foreach (InAppProduct product in InAppCons.productsData.Values) {
            if (product.IsCashPurchase) {
                product.storeData = controller.products.WithID(product.productID);
            }
        }
        isStoreDataLoaded = true;
        IxvenexStore.InAppLoaded();
    }

    public void OnInitializeFailed(InitializationFailureReason error) {
        LCAnalytics.Event(evCat, "Initialize", "Failed: " + error);
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args) {
        // Looked up by the store product id in the local catalog. An unknown id is still
        // completed, so the store does not deliver it again.
        InAppProduct product = InAppCons.ItemObj(args.purchasedProduct.definition.id);
        Dictionary<string, object> evParams = new Dictionary<string, object>();
        evParams.Add("product", args.purchasedProduct.definition.id);
        if (product == null) {
            LCAnalytics.Event(evCat, "Purchase", "Unknown", evParams);
            return PurchaseProcessingResult.Complete;
        }
        LCAnalytics.Event(evCat, "Purchase", "Success", evParams);
        if (product.productType == ProductType.NonConsumable) {
            // Non-consumables raise the item's level through upgradeLevel, so the item's category
            // decides whether coins change too, as it does there.
            IxvenexData.upgradeLevel(product.productID);
            PurchasesModel.root.n++;
        } else {
            if (product.productCat == InAppProduct.Category.COIN) {
                IxvenexData.updateCoins(product.reward, IxvenexData.CurrencyUpdateType.BOUGHT);
            } else if (product.productCat == InAppProduct.Category.POTION) {
                IxvenexData.updatePotions(product.reward, IxvenexData.CurrencyUpdateType.BOUGHT);
            }
            // Consumables of any other category are only counted. The counters are n for
            // non-consumables, c for consumables and t for all purchases.
            PurchasesModel.root.c++;
        }
        PurchasesModel.root.t++;
        PurchasesModel.SaveData();
        IxvenexStore.PurchaseMade();
        // Always Complete: the reward has already been credited locally, with no pending step.
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason) {
        Dictionary<string, object> evParams = new Dictionary<string, object>();
        // The product can be null, in which case the id falls back to none.
        evParams.Add("product", product != null ? product.definition.id : "none");
        evParams.Add("reason", failureReason.ToString());
        LCAnalytics.Event(evCat, "Purchase", "Failed", evParams);
    }
}
