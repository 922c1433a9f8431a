/*
 * Connects the game's shop to Unity IAP: it registers shop items with the store, starts purchases,
 * validates the receipts the store delivers, and grants rewards into GS before saving.
 * PurchaseItem records the item in ItemBeingPurchased, sets PurchasingItem and asks the store to
 * buy. The store answers through ProcessPurchase or OnPurchaseFailed, and both paths can end in
 * ResetPurchasingState, which clears that state and tells any open shop panel the outcome. Store
 * handles are static, so one instance's initialization is seen by all. IAPPurchased also grants
 * gifts and transactions reported with no purchase started, which it treats as restores.
 */
using System.Collections.Generic;
using GameSparks.Api.Responses;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;

/// <summary>
/// Passed as the listener to UnityPurchasing.Initialize, so the store's initialization and purchase
/// callbacks arrive on this object.
/// </summary>
public class IAPController : Singleton<IAPController>, IStoreListener
{
    public ShopPanelController ShopPanelPrefab;
    /// <summary>
    /// The item the current flow acts on. PurchaseItem, ProcessPurchase and GrantItemForFree set
    /// it, IAPPurchased reads it, and ResetPurchasingState sets it back to null.
    /// </summary>
    public ShopItemData ItemBeingPurchased;
    /// <summary>
    /// True only between PurchaseItem and the next reset. IAPPurchased uses it to tell a
    /// player-started purchase from a restore or a gift.
    /// </summary>
    public bool PurchasingItem = false;

    /// <summary>
    /// IsInitialized needs both handles set, and only OnInitialized sets them.
    /// </summary>
    static IStoreController controller;
    static IExtensionProvider extensions;

    void Start()
    {
        // Skips initialization when an earlier instance already connected to the store.
        if (controller == null)
        {
            InitPurchaseAPI();
        }
    }

    protected override void GameStateChanged(GameState gameState)
    {
        base.GameStateChanged(gameState);

        // Logs each recorded purchase with its count after the base class has handled the state
        // change.
        foreach (var purchasedItem in GS.PurchaseItems)
        {
            Debug.Log($"Purchase Item: {purchasedItem.IAPID} ({purchasedItem.PurchaseCount})");
        }
    }

    public void OpenShardShop()
    {
        OpenShop(SHOP_ITEM_TYPE.SHARDS);
    }

    public void OpenCrystalShop()
    {
        OpenShop(SHOP_ITEM_TYPE.CRYSTAL);
    }

    public void OpenShop(SHOP_ITEM_TYPE shopItemType = SHOP_ITEM_TYPE.PACKS)
    {
        // While the store is not ready, this retries initialization and asks the player to wait
        // instead of opening the shop.
        if (!IsInitialized())
        {
            InitPurchaseAPI();
            NotificationsController.Instance.SpawnGenericNotification("Store Not Ready", "Attempting to re-init the store details, please try again in a few seconds!");
            return;
        }

        // Reuses a panel already in the scene. Only when none exists does it call
        // ShopPanelPrefab.GetPooledInstance with the global overlay UI.
        ShopPanelController spc = FindObjectOfType<ShopPanelController>() ?? ShopPanelPrefab.GetPooledInstance<ShopPanelController>(GlobalUIController.Instance.GlobalOverlayUI);
        spc.SelectShopArea(shopItemType);
    }

    public void GrantItemForFree(ShopItemData item)
    {
        // Crystal items are added directly and never recorded in GS.PurchaseItems. Packs go
        // through IAPPurchased, so their contents and purchase record are granted the same way as
        // a bought pack.
        if (item.ShopItemType == SHOP_ITEM_TYPE.CRYSTAL)
        {
            GS.Crystal.AdjustCountAndPlayerStat((int)item.Quantity, true);
            NotificationsController.Instance.SpawnGenericNotification(item.ItemName + " Gifted!");
        }
        else if (item.ShopItemType == SHOP_ITEM_TYPE.PACKS)
        {
            ItemBeingPurchased = item;
            // With gift true, IAPPurchased skips the "Restored" notification. If PurchasingItem is
            // false, IAPPurchased still skips an already-owned single-use pack.
            IAPPurchased(null, true);
            NotificationsController.Instance.SpawnGenericNotification(item.ItemName + " Gifted!");
        }
        else
        {
            Debug.Log("inventory item consumption not implemented " + item.IAPID);
        }
    }


    public void IAPPurchased(string receipt = null, bool gift = false)
    {
        // Only purchases started by PurchaseItem are sent to analytics. Restores and gifts arrive
        // here with the flag false.
        if (PurchasingItem)
        {
            var paramz = new Dictionary<string, object>();
            paramz["Item"] = ItemBeingPurchased.IAPID;
            AnalyticsHelper.LogEvent("SHOP_ITEM_PURCHASED", paramz);
        }

        // Looked up before granting. Null here means the item is being recorded for the first
        // time, which decides whether the one-time recalculation below runs.
        PurchaseItem playerPurchasedItem = GS.PurchaseItems.Find((i) => { return i.IAPID == ItemBeingPurchased.IAPID; });

        if (ItemBeingPurchased.ShopItemType == SHOP_ITEM_TYPE.CRYSTAL)
        {
            // Crystal items grant their Quantity and have no case in the pack switch below.
            GS.Crystal.AdjustCountAndPlayerStat((int)ItemBeingPurchased.Quantity, true);
        }
        else if (ItemBeingPurchased.ShopItemType == SHOP_ITEM_TYPE.PACKS)
        {
            // With the flag false, the store re-delivered a transaction or this is a gift. For
            // example, a single-use pack already in PurchaseItems returns here before any reward,
            // count increment, reset or save, so it is not counted twice.
            if (!PurchasingItem)
            {
                if (playerPurchasedItem != null && ItemBeingPurchased.SingleUse)
                {
                    Debug.Log("Player already has item '" + ItemBeingPurchased.ItemName + "'applied to their game save, don't double count it.");
                    return;
                }

                if (!gift)
                {
                    NotificationsController.Instance.SpawnGenericNotification("Restored " + ItemBeingPurchased.ItemName + "!");
                }
            }

            // Each pack ID maps to a fixed bundle of crystals, or the same count added to every
            // elixir item, or both. For example, the shard doubler gives 20 of each elixir plus
            // 1000 crystals. A pack ID with no case grants nothing here but is still recorded
            // below.
            switch ((string)ItemBeingPurchased.IAPID)
            {
                case "com.britelix.swarmsimulator.packnoads":
                    {
                        GS.Crystal.AdjustCountAndPlayerStat(300, true);
                        foreach (var e in GS.ElixirItems)
                        {
                            e.AdjustCountAndAcquireStat(5, true);
                        }

                        // Every pack that grants elixirs also spawns the FIRST_ELIXIR dialog.
                        TutorialController.Instance.SpawnDialog(DIALOG_SEQUENCE.FIRST_ELIXIR);
                    }
                    break;
                case "com.britelix.swarmsimulator.packcrystallineking2":
                    {
                        GS.Crystal.AdjustCountAndPlayerStat(750, true);

                        break;
                    }
                case "com.britelix.swarmsimulator.packarcaneamplifier":
                    {
                        GS.Crystal.AdjustCountAndPlayerStat(1000, true);
                    }
                    break;
                case "com.britelix.swarmsimulator.packelixirmega":
                    {
                        foreach (var e in GS.ElixirItems)
                        {
                            e.AdjustCountAndAcquireStat(10, true);
                        }

                        TutorialController.Instance.SpawnDialog(DIALOG_SEQUENCE.FIRST_ELIXIR);
                    }
                    break;
                case "com.britelix.swarmsimulator.packelixirultra":
                    {
                        foreach (var e in GS.ElixirItems)
                        {
                            e.AdjustCountAndAcquireStat(60, true);
                        }

                        TutorialController.Instance.SpawnDialog(DIALOG_SEQUENCE.FIRST_ELIXIR);
                    }
                    break;
                case "com.britelix.swarmsimulator.packsharddoubler":
                    {
                        foreach (var e in GS.ElixirItems)
                        {
                            e.AdjustCountAndAcquireStat(20, true);
                        }

                        TutorialController.Instance.SpawnDialog(DIALOG_SEQUENCE.FIRST_ELIXIR);
                        GS.Crystal.AdjustCountAndPlayerStat(1000, true);
                    }
                    break;
                case "com.britelix.swarmsimulator.packchallengecrusher":
                    {
                        GS.Crystal.AdjustCountAndPlayerStat(1000, true);
                    }
                    break;
            }
        }

        // The first record of any of these three packs calls the matching recalculation methods
        // and refreshes the UI. Later purchases skip this because the record already exists.
        if (playerPurchasedItem == null)
        {
            playerPurchasedItem = new PurchaseItem(ItemBeingPurchased.IAPID, 0);
            GS.PurchaseItems.Add(playerPurchasedItem);

            if (ItemBeingPurchased.IAPID == "com.britelix.swarmsimulator.packarcaneamplifier")
            {
                GS.Energy.UpdateUnitCalculations();
                GS.HFL.UpdateUnitCalculations();
                GlobalUIController.Instance.UpdateUI();
            }
            else if (ItemBeingPurchased.IAPID == "com.britelix.swarmsimulator.packnoads")
            {
                DataController.Instance.UpdateAllUnitCalcs();
                GlobalUIController.Instance.UpdateUI();
            }
            else if (ItemBeingPurchased.IAPID == "com.britelix.swarmsimulator.packchallengecrusher")
            {
                GS.UpdateHFLLevelAndCosts();
                GlobalUIController.Instance.UpdateUI();
            }
        }

        // A new record starts at 0, so the first purchase leaves it at 1.
        playerPurchasedItem.PurchaseCount++;

        // This must run after the last read of ItemBeingPurchased, because the reset nulls it. The
        // save comes last so the grant and the record are persisted together.
        ResetPurchasingState(true);
        DataController.Instance.SaveGame();
    }

    public void SetStartPurchasingItem(ShopItemData item)
    {
        PurchasingItem = true;
        ItemBeingPurchased = item;
    }

    /// <summary>
    /// Ends a flow whether it succeeded or failed. An open panel, if any, receives the outcome
    /// flag.
    /// </summary>
    public void ResetPurchasingState(bool purchasedItem)
    {
        PurchasingItem = false;
        ItemBeingPurchased = null;

        var spc = FindObjectOfType<ShopPanelController>();
        if (spc != null)
        {
            spc.ItemPurchaseResult(purchasedItem);
        }
    }

    public List<ShopItemData> AvailableShopItemsForArea(SHOP_ITEM_TYPE shopArea)
    {
        List<ShopItemData> availableShopItems;

        // Each area lists items of its own type plus specific cross-listed packs. For example, the
        // crystal area also shows the 750-crystal pack, while the packs area lists only PACKS
        // items.
        switch (shopArea)
        {
            case SHOP_ITEM_TYPE.CRYSTAL:
                availableShopItems = GameData.ShopItems.FindAll((i) => { return i.ShopItemType == SHOP_ITEM_TYPE.CRYSTAL; });
                availableShopItems.Add(GameData.ShopItems.Find((i) => { return i.IAPID == "com.britelix.swarmsimulator.packcrystallineking2"; }));
                break;

            case SHOP_ITEM_TYPE.ELIXIRS:
                availableShopItems = GameData.ShopItems.FindAll((i) => { return i.ShopItemType == SHOP_ITEM_TYPE.ELIXIRS; });
                availableShopItems.Add(GameData.ShopItems.Find((i) => { return i.IAPID == "com.britelix.swarmsimulator.packelixirmega"; }));
                availableShopItems.Add(GameData.ShopItems.Find((i) => { return i.IAPID == "com.britelix.swarmsimulator.packelixirultra"; }));
                break;
            case SHOP_ITEM_TYPE.SHARDS:
                availableShopItems = GameData.ShopItems.FindAll((i) => { return i.ShopItemType == SHOP_ITEM_TYPE.SHARDS; });
                availableShopItems.Add(GameData.ShopItems.Find((i) => { return i.IAPID == "com.britelix.swarmsimulator.packsharddoubler"; }));
                break;
            case SHOP_ITEM_TYPE.PACKS:
                availableShopItems = GameData.ShopItems.FindAll((i) => { return i.ShopItemType == SHOP_ITEM_TYPE.PACKS; });
                break;

            default:
                // An unmapped area yields an empty list, so the panel shows nothing.
                availableShopItems = new List<ShopItemData>();
                Debug.LogError("unmapped shop area for items");
                break;
        }

        // Walks backwards so that removing an item does not shift the ones not yet checked.
        // Single-use items already in GS.PurchaseItems are hidden, and repeatable ones stay.
        for (int i = availableShopItems.Count - 1; i >= 0; i--)
        {
            ShopItemData sid = availableShopItems[i];
            if (sid.SingleUse)
            {
                var purchasedItem = GS.PurchaseItems.Find((p) => p.IAPID == sid.IAPID);
                if (purchasedItem != null)
                {
                    availableShopItems.Remove(sid);
                }
            }
        }

        // The challenge pack stays hidden until the invasion screen is unlocked.
        if (!GS.InvasionScreenUnlocked)
        {
            availableShopItems.Remove(availableShopItems.Find((i) => i.IAPID == "com.britelix.swarmsimulator.packchallengecrusher"));
        }

        return availableShopItems;
    }

    void InitPurchaseAPI()
    {
        // Returns early once both store handles exist.
        if (IsInitialized()) { return; }

        ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        foreach (ShopItemData itemData in GameData.ShopItems)
        {
            // Only crystal and pack items are registered, single-use ones as NonConsumable and the
            // rest as Consumable. Items of other types are not store products, so BuyProductID
            // finds no product for them and resets with a failure.
            if (itemData.ShopItemType == SHOP_ITEM_TYPE.CRYSTAL || itemData.ShopItemType == SHOP_ITEM_TYPE.PACKS)
            {
                builder.AddProduct(itemData.IAPID, itemData.SingleUse ? ProductType.NonConsumable : ProductType.Consumable);
            }
        }
        // Initialization is asynchronous, and the result arrives later in OnInitialized or
        // OnInitializeFailed.
        UnityPurchasing.Initialize(this, builder);
    }

    bool IsInitialized()
    {
        return controller != null && extensions != null;
    }

    public void PurchaseItem(ShopItemData item)
    {
        // The state is set before the store call because the store's callbacks read
        // ItemBeingPurchased and PurchasingItem.
        SetStartPurchasingItem(item);
        BuyProductID(item.IAPID);
    }

    void BuyProductID(string productId)
    {
        if (IsInitialized())
        {
            Product product = controller.products.WithID(productId);
            // A missing or unavailable product ends the flow at once with a failed result.
            if (product != null && product.availableToPurchase)
            {
                Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                // The outcome comes back later through ProcessPurchase or OnPurchaseFailed.
                controller.InitiatePurchase(product);
            }
            else
            {
                Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
                ResetPurchasingState(false);
            }
        }
        else
        {
            Debug.Log("BuyProductID FAIL. Not initialized.");
            NotificationsController.Instance.SpawnGenericNotification("Purchase Error", "Purchases not initialized. Please check your internet connection and restart the app.");
            ResetPurchasingState(false);
        }
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        Debug.Log("OnInitialized: PASS");
        IAPController.controller = controller;
        IAPController.extensions = extensions;
    }


    public void OnInitializeFailed(InitializationFailureReason error)
    {
        // Only logs the reason. The handles stay null, so the next OpenShop retries
        // initialization.
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        Debug.Log(string.Format("ProcessPurchase got event for product ID: {0}", e.purchasedProduct.definition.id));
        // The item is resolved from the product the store reports. A transaction delivered without
        // PurchaseItem, such as a restore, still knows what to grant.
        ShopItemData itemData = GameData.ShopItems.Find((i) => { return i.IAPID == e.purchasedProduct.definition.id; });

        if (itemData != null)
        {
            ItemBeingPurchased = itemData;

            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", e.purchasedProduct.definition.id));
            var validPurchase = true;

            // Receipts are checked against the GooglePlayTangle and AppleTangle data and
            // Application.identifier. Validate throws IAPSecurityException when a receipt fails
            // the check.
            var validator = new CrossPlatformValidator(GooglePlayTangle.Data(),
                    AppleTangle.Data(), Application.identifier);
            try
            {
                // on Google Play, result has a single product ID.
                // On Apple stores, receipts contain multiple products.
                var result = validator.Validate(e.purchasedProduct.receipt);
                Debug.Log("Receipt is valid. Contents:");
                var receiptHasProduct = false;
                foreach (IPurchaseReceipt receipt in result)
                {
                    Debug.Log(receipt.productID);
                    Debug.Log(receipt.purchaseDate);
                    Debug.Log(receipt.transactionID);
                    // The purchase counts only if some receipt entry matches the delivered
                    // product's store-specific ID.
                    if (receipt.productID == e.purchasedProduct.definition.storeSpecificId)
                    {
                        receiptHasProduct = true;
                    }
                }

                if (!receiptHasProduct)
                {
                    Debug.Log("Receipt does not contain purchased product, not unlocking content");
                    NotificationsController.Instance.SpawnGenericNotification("Purchase Receipt Error",
                        "Something went wrong with purchasing " + e.purchasedProduct.definition.id + ", please let the developer know!");
                    validPurchase = false;
                }
            }
            catch (IAPSecurityException)
            {
                // In the macOS editor a failed validation is ignored, so test purchases still
                // grant content there.
                if (Application.platform != RuntimePlatform.OSXEditor)
                {
                    Debug.Log("Invalid receipt, not unlocking content");
                    NotificationsController.Instance.SpawnGenericNotification("Purchase Receipt Error",
                        "Something went wrong with purchasing " + e.purchasedProduct.definition.id + ", please let the developer know!");
                    validPurchase = false;
                }
            }

            if (validPurchase)
            {
                // Rewards are granted and saved before the revenue events are sent.
                IAPPurchased(e.purchasedProduct.receipt);

                //af
                Dictionary<string, string> eventValues = new Dictionary<string, string>();
                // Revenue is reported as the localized price with its ISO currency code and a
                // quantity of 1.
                eventValues.Add("af_content_id", e.purchasedProduct.definition.storeSpecificId);
                eventValues.Add("af_revenue", e.purchasedProduct.metadata.localizedPrice.ToString());
                eventValues.Add("af_currency", e.purchasedProduct.metadata.isoCurrencyCode);
                eventValues.Add("af_quantity", "1");

                AppsFlyer.trackRichEvent("af_purchase", eventValues);

                //tapjoy
                TapjoyUnity.Tapjoy.TrackPurchase(itemData.ItemName, e.purchasedProduct.metadata.isoCurrencyCode,
                                                 (double)e.purchasedProduct.metadata.localizedPrice, null);
            }
            
        }
        else
        {
            Debug.Log(string.Format("ProcessPurchase: FAIL. Unrecognized product: '{0}'", e.purchasedProduct.definition.id));
            NotificationsController.Instance.SpawnGenericNotification("Purchase Error",
                "Something went wrong with purchasing " + e.purchasedProduct.definition.id + ", please let the developer know!");
            ResetPurchasingState(false);
        }

        // Complete is returned on every path, valid or not, which tells the store this transaction
        // is finished and need not be delivered again.
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
        NotificationsController.Instance.SpawnGenericNotification("Purchase Failure", "Reason: " + failureReason);
        // Clears the purchase state and reports the failure to any open shop panel.
        ResetPurchasingState(false);
    } 

    public void RestorePurchases()
    {
        if (!IsInitialized())
        {
            Debug.Log("RestorePurchases FAIL. Not initialized.");
            return;
        }

        // Only Apple platforms get an explicit restore. Restored transactions then arrive through
        // ProcessPurchase, where IAPPurchased treats them as restores when no purchase is in
        // progress.
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            Debug.Log("RestorePurchases started ...");

            var apple = extensions.GetExtension<IAppleExtensions>();
            apple.RestoreTransactions((result) => {
                Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
            });
        }
        else
        {
            Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }

    public string LocalPriceStringForIAPID(string IAPID)
    {
        Product item = controller.products.WithID(IAPID);

        // Falls back to "???" when the store has no product with that ID.
        return item == null ? "???" : item.metadata.localizedPriceString;
    }
}
