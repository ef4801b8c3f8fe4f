/*
 * Sells in-app products through Unity IAP and applies each successful purchase to the shop and
 * player data. When no store controller exists yet, Start registers six products, each with an App
 * Store and a Google Play identifier. OnInitialized keeps the controller and extension provider in
 * static fields, so later instances reuse them. Every Buy method goes through BuyProductID, which
 * lets only one purchase run at a time; ProcessPurchase or OnPurchaseFailed releases that lock. A
 * completed purchase is routed by product id to OnProcessPurchasePassed, which updates the data,
 * shows a confirmation modal and refreshes the shop panel half a second later.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using UnityEngine.Events;

public class Purchaser : MonoBehaviour , IStoreListener
{
    /// <summary>
    /// Static, so the store connection outlives this component. Start skips initialization when it
    /// is already set.
    /// </summary>
    private static IStoreController _storeController;
    private static IExtensionProvider _storeExtensionProvider;
    /// <summary>
    /// Reassigned by every Start. ProcessPurchase and OnPurchaseFailed act on this instance, the
    /// most recently started one, which may differ from the listener passed to
    /// UnityPurchasing.Initialize.
    /// </summary>
    private static Purchaser singleton;

    private bool _isGooglePlayStoreSelected;
    /// <summary>
    /// Set when a purchase starts and cleared by ProcessPurchase or OnPurchaseFailed. While it is
    /// set, new purchase requests are dropped.
    /// </summary>
    private bool _isProcessing;

    /// <summary>
    /// These ids act both as the cross-store product ids and as the App Store ids.
    /// </summary>
    private const string PRODUCT_ID_DOUBLE_AWARD_BADGE = "com.torteno.Lukia.iap.double.award.badge";
    private const string PRODUCT_ID_MOONLIGHT_STONE_TIER_1 = "com.torteno.Lukia.iap.moonlight.stone.tier.1";
    private const string PRODUCT_ID_MOONLIGHT_STONE_TIER_2 = "com.torteno.Lukia.iap.moonlight.stone.tier.2";
    private const string PRODUCT_ID_MOONLIGHT_STONE_TIER_3 = "com.torteno.Lukia.iap.moonlight.stone.tier.3";
    private const string PRODUCT_ID_MOONLIGHT_STONE_TIER_4 = "com.torteno.Lukia.iap.moonlight.stone.tier.4";
    private const string PRODUCT_ID_UNLOCK_HERO_0 = "com.torteno.Lukia.iap.unlock.hero.0";

    /// <summary>
    /// The Google Play ids differ from the App Store ids only by the case of one letter, so the
    /// per-store mapping below is needed.
    /// </summary>
    private const string PRODUCT_ID_DOUBLE_AWARD_BADGE_GOOGLE_PLAY = "com.torteno.lukia.iap.double.award.badge";
    private const string PRODUCT_ID_MOONLIGHT_STONE_TIER_1_GOOGLE_PLAY = "com.torteno.lukia.iap.moonlight.stone.tier.1";
    private const string PRODUCT_ID_MOONLIGHT_STONE_TIER_2_GOOGLE_PLAY = "com.torteno.lukia.iap.moonlight.stone.tier.2";
    private const string PRODUCT_ID_MOONLIGHT_STONE_TIER_3_GOOGLE_PLAY = "com.torteno.lukia.iap.moonlight.stone.tier.3";
    private const string PRODUCT_ID_MOONLIGHT_STONE_TIER_4_GOOGLE_PLAY = "com.torteno.lukia.iap.moonlight.stone.tier.4";
    private const string PRODUCT_ID_UNLOCK_HERO_0_GOOGLE_PLAY = "com.torteno.lukia.iap.unlock.hero.0";

    private GameDataManager _myGameDataManager;

    private ShopDataManager _myShopDataManager;

    private ModalPanelDisplay _myModalPanelDisplay;

    private LanguageManager _myLanguageManager;
    
    private ShopPanelDisplay _myShopPanelDisplay;

    private void Start()
    {
        _myGameDataManager = GameDataManager.singleton;

        _myShopDataManager = ShopDataManager.singleton;

        _myModalPanelDisplay = ModalPanelDisplay.singleton;

        _myLanguageManager = LanguageManager.singleton;

        // ShopPanelDisplay must be on the same GameObject. The refresh methods called after a
        // purchase depend on it.
        _myShopPanelDisplay = GetComponent<ShopPanelDisplay>();

        // Set before initialization starts, so store callbacks that go through singleton find this
        // instance.
        singleton = this;

        // An earlier instance may already have initialized the store, in which case the static
        // controller is reused. After a failed initialization the controller stays null, and the
        // next Start tries again.
        if (_storeController == null)
        {
            InitializePurchasing();
        }
    }

    private void InitializePurchasing()
    {
        if (IsInitialized())
        {
            return;
        }

        var module = StandardPurchasingModule.Instance();
        var builder = ConfigurationBuilder.Instance(module);

        // True only on Android builds whose module targets Google Play. Other Android stores and
        // all other platforms give false.
        _isGooglePlayStoreSelected = Application.platform == RuntimePlatform.Android && module.androidStore == AndroidStore.GooglePlay;

        // A non-consumable is owned once and can come back on restore, while consumables such as
        // the stone tiers can be bought repeatedly.
        builder.AddProduct(PRODUCT_ID_DOUBLE_AWARD_BADGE, ProductType.NonConsumable, new IDs
        {
            { PRODUCT_ID_DOUBLE_AWARD_BADGE , AppleAppStore.Name },
            { PRODUCT_ID_DOUBLE_AWARD_BADGE_GOOGLE_PLAY, GooglePlay.Name }
        });

        builder.AddProduct(PRODUCT_ID_MOONLIGHT_STONE_TIER_1, ProductType.Consumable, new IDs
        {
            { PRODUCT_ID_MOONLIGHT_STONE_TIER_1 , AppleAppStore.Name},
            { PRODUCT_ID_MOONLIGHT_STONE_TIER_1_GOOGLE_PLAY, GooglePlay.Name }
        });
        builder.AddProduct(PRODUCT_ID_MOONLIGHT_STONE_TIER_2, ProductType.Consumable, new IDs
        {
            { PRODUCT_ID_MOONLIGHT_STONE_TIER_2 , AppleAppStore.Name},
            { PRODUCT_ID_MOONLIGHT_STONE_TIER_2_GOOGLE_PLAY, GooglePlay.Name }
        });
        builder.AddProduct(PRODUCT_ID_MOONLIGHT_STONE_TIER_3, ProductType.Consumable, new IDs
        {
            { PRODUCT_ID_MOONLIGHT_STONE_TIER_3 , AppleAppStore.Name},
            { PRODUCT_ID_MOONLIGHT_STONE_TIER_3_GOOGLE_PLAY, GooglePlay.Name }
        });
        builder.AddProduct(PRODUCT_ID_MOONLIGHT_STONE_TIER_4, ProductType.Consumable, new IDs
        {
            { PRODUCT_ID_MOONLIGHT_STONE_TIER_4 , AppleAppStore.Name},
            { PRODUCT_ID_MOONLIGHT_STONE_TIER_4_GOOGLE_PLAY, GooglePlay.Name }
        });

        builder.AddProduct(PRODUCT_ID_UNLOCK_HERO_0, ProductType.NonConsumable, new IDs
        {
            { PRODUCT_ID_UNLOCK_HERO_0 , AppleAppStore.Name },
            { PRODUCT_ID_UNLOCK_HERO_0_GOOGLE_PLAY , GooglePlay.Name }
        });

        // Initialization is asynchronous. Until OnInitialized runs, IsInitialized is false and
        // every buy, restore or price request returns early.
        UnityPurchasing.Initialize(this, builder);
    }

    private bool IsInitialized()
    {
        // Both store objects must be set, and OnInitialized assigns them together.
        return (_storeController != null && _storeExtensionProvider != null);
    }

    private void BuyProductID(string productId)
    {
        if (IsInitialized())
        {
            Product product = _storeController.products.WithID(productId);

            // A product that is missing from the catalogue or unavailable is only logged, so the
            // caller gets no error back.
            if (product != null && product.availableToPurchase)
            {
                Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                // A second request while a purchase is pending is ignored, although the log line
                // above still prints.
                if (!_isProcessing)
                {
                    _isProcessing = true;
                    _storeController.InitiatePurchase(product);
                }
            }
            else
            {
                Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
            }
        }
        else
        {
            Debug.Log("BuyProductID FAIL. Not initialized.");
        }
    }

    /// <summary>
    /// Matches on the cross-store id from the product definition, so a Google Play purchase still
    /// reaches these App Store-form cases.
    /// </summary>
    private void OnProcessPurchasePassed(string productID)
    {
        switch (productID)
        {
            case PRODUCT_ID_DOUBLE_AWARD_BADGE:
                Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", productID));
                _myShopDataManager.myShopData.PostBuyDoubleAwardBadge();
                // Invoke resolves methods by name, so renaming the update methods breaks these
                // calls silently. The shop panel refreshes 0.5 s after the data changes.
                Invoke("UpdateAfterPurchasingNonConsumable", 0.5f);
                _myModalPanelDisplay.PopUpModalPanel(new ModalPanelDetails
                {
                    question = _myLanguageManager.GetString("Purchaser_001"),
                    confirmAction = new UnityAction(CloseModalPanel)
                });
                break;
            case PRODUCT_ID_MOONLIGHT_STONE_TIER_1:
                Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", productID));
                _myShopDataManager.myShopData.PostBuyMoonlightStoneTier1();
                // Every stone tier records the purchase in both the shop data and the player
                // profile. The award badge case updates only the shop data.
                _myGameDataManager.currentPlayerProfile.PostBuyMoonlightStone();
                Invoke("UpdateAfterPurchasingMoonlightStones", 0.5f);
                _myModalPanelDisplay.PopUpModalPanel(new ModalPanelDetails
                {
                    question = _myLanguageManager.GetString("Purchaser_001"),
                    confirmAction = new UnityAction(CloseModalPanel)
                });
                break;
            case PRODUCT_ID_MOONLIGHT_STONE_TIER_2:
                Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", productID));
                _myShopDataManager.myShopData.PostBuyMoonlightStoneTier2();
                _myGameDataManager.currentPlayerProfile.PostBuyMoonlightStone();
                Invoke("UpdateAfterPurchasingMoonlightStones", 0.5f);
                _myModalPanelDisplay.PopUpModalPanel(new ModalPanelDetails
                {
                    question = _myLanguageManager.GetString("Purchaser_001"),
                    confirmAction = new UnityAction(CloseModalPanel)
                });
                break;
            case PRODUCT_ID_MOONLIGHT_STONE_TIER_3:
                Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", productID));
                _myShopDataManager.myShopData.PostBuyMoonlightStoneTier3();
                _myGameDataManager.currentPlayerProfile.PostBuyMoonlightStone();
                Invoke("UpdateAfterPurchasingMoonlightStones", 0.5f);
                _myModalPanelDisplay.PopUpModalPanel(new ModalPanelDetails
                {
                    question = _myLanguageManager.GetString("Purchaser_001"),
                    confirmAction = new UnityAction(CloseModalPanel)
                });
                break;
            case PRODUCT_ID_MOONLIGHT_STONE_TIER_4:
                Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", productID));
                _myShopDataManager.myShopData.PostBuyMoonlightStoneTier4();
                _myGameDataManager.currentPlayerProfile.PostBuyMoonlightStone();
                Invoke("UpdateAfterPurchasingMoonlightStones", 0.5f);
                _myModalPanelDisplay.PopUpModalPanel(new ModalPanelDetails
                {
                    question = _myLanguageManager.GetString("Purchaser_001"),
                    confirmAction = new UnityAction(CloseModalPanel)
                });
                break;
            case PRODUCT_ID_UNLOCK_HERO_0:
                Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", productID));
                _myShopDataManager.myShopData.PostBuyHero0();
                _myGameDataManager.currentPlayerProfile.PostBuyHero0();
                Invoke("UpdateAfterPurchasingNonConsumable", 0.5f);
                _myModalPanelDisplay.PopUpModalPanel(new ModalPanelDetails
                {
                    question = _myLanguageManager.GetString("Purchaser_001"),
                    confirmAction = new UnityAction(CloseModalPanel)
                });
                break;
            // An unknown id is only logged: no data changes and no modal appears, yet
            // ProcessPurchase still returns Complete.
            default:
                Debug.Log(string.Format("ProcessPurchase: FAIL. Unrecognized product: '{0}'", productID));
                break;
        }
    }

    private void UpdateAfterPurchasingMoonlightStones()
    {
        _myShopPanelDisplay.UpdateMoonlightStonePanel();
    }

    private void UpdateAfterPurchasingNonConsumable()
    {
        _myShopPanelDisplay.UpdateCommodityPanel();
    }

    /// <summary>
    /// Serves as the confirm action of every purchase modal.
    /// </summary>
    private void CloseModalPanel()
    {
        _myModalPanelDisplay.modalPanelController.ClosePanel();
    }

    /// <summary>
    /// Before initialization, returns false with a null array. Otherwise the array has six prices
    /// in a fixed order: badge, stone tiers 1 to 4, then hero 0.
    /// </summary>
    public bool FetchCommodityPrices(out string[] priceStringArray)
    {
        if (!IsInitialized())
        {
            priceStringArray = null;
            return false;
        }

        priceStringArray = new string[6];
        priceStringArray[0] = _storeController.products.WithID(PRODUCT_ID_DOUBLE_AWARD_BADGE).metadata.localizedPriceString;
        priceStringArray[1] = _storeController.products.WithID(PRODUCT_ID_MOONLIGHT_STONE_TIER_1).metadata.localizedPriceString;
        priceStringArray[2] = _storeController.products.WithID(PRODUCT_ID_MOONLIGHT_STONE_TIER_2).metadata.localizedPriceString;
        priceStringArray[3] = _storeController.products.WithID(PRODUCT_ID_MOONLIGHT_STONE_TIER_3).metadata.localizedPriceString;
        priceStringArray[4] = _storeController.products.WithID(PRODUCT_ID_MOONLIGHT_STONE_TIER_4).metadata.localizedPriceString;
        priceStringArray[5] = _storeController.products.WithID(PRODUCT_ID_UNLOCK_HERO_0).metadata.localizedPriceString;

        return true;
    }

    public void BuyDoubleAwardBadge()
    {
        BuyProductID(PRODUCT_ID_DOUBLE_AWARD_BADGE);
    }

    public void BuyMoonlightStoneTier1()
    {
        BuyProductID(PRODUCT_ID_MOONLIGHT_STONE_TIER_1);
    }

    public void BuyMoonlightStoneTier2()
    {
        BuyProductID(PRODUCT_ID_MOONLIGHT_STONE_TIER_2);
    }

    public void BuyMoonlightStoneTier3()
    {
        BuyProductID(PRODUCT_ID_MOONLIGHT_STONE_TIER_3);
    }

    public void BuyMoonlightStoneTier4()
    {
        BuyProductID(PRODUCT_ID_MOONLIGHT_STONE_TIER_4);
    }

    public void BuyUnlockHero0()
    {
        BuyProductID(PRODUCT_ID_UNLOCK_HERO_0);
    }

    public void RestorePurchases()
    {
        if (!IsInitialized())
        {
            Debug.Log("RestorePurchases FAIL. Not initialized.");
            return;
        }
        // Restore runs only on iOS and macOS players. Restored products are delivered through
        // ProcessPurchase, so the same rewards and modals apply.
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            Debug.Log("RestorePurchases started ...");
            var apple = _storeExtensionProvider.GetExtension<IAppleExtensions>();
            apple.RestoreTransactions((result) => {
                // The bool result only reports whether the restore request ran, and it is only
                // logged.
                Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
            });
        }
        else
        {
            Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }

    /// <summary>
    /// Called by Unity IAP after UnityPurchasing.Initialize succeeds. Both fields are static, so
    /// IsInitialized becomes true for every instance.
    /// </summary>
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        Debug.Log("OnInitialized: PASS");

        _storeController = controller;
        _storeExtensionProvider = extensions;
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        // Only logged. The static controller stays null, so purchases stay disabled until a later
        // Start initializes again.
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }

    /// <summary>
    /// Called for each completed or restored purchase. Rewards are applied synchronously before
    /// returning Complete, which tells Unity IAP the purchase is finished and need not be delivered
    /// again.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        singleton.OnProcessPurchasePassed(args.purchasedProduct.definition.id);
        singleton._isProcessing = false;
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
        // Clears the lock so the player can try again. No modal is shown on failure.
        singleton._isProcessing = false;
    }
}
