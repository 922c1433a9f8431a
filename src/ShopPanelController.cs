/*
 * Shop panel split into areas; selecting an area fades the item table out, refills it with pooled
 * item controllers for that area's available items and fades it back in. Elixir and shard
 * purchases are settled at once against the crystal count. Other item types go to the purchase
 * controller, with the close button disabled until ItemPurchaseResult runs. The item being bought
 * is kept in itemToBePurchased, shared by BuyButtonPressed, ShowBuyFloatingLabels and
 * ItemPurchaseResult. The selected area persists between openings because ResetState does not
 * reset it.
 */
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using System.Linq;

public class ShopPanelController : CloseablePanel
{
    public UILabel AreaDescriptionLabel;
    public UIButton CrystalButton;
    public UIButton ElixirsButton;
    public UIButton ShardsButton;
    public UIButton PacksButton;
    public UIButton OfferwallButton;
    public UITable ShopItemsTable;
    public ShopItemController ItemPrefab;

    /// <summary>
    /// Area whose items the table shows; it starts as the enum's default value and keeps the last
    /// selection after the panel closes.
    /// </summary>
    SHOP_ITEM_TYPE currentShopArea;
    /// <summary>
    /// Item from the latest buy press; BuyButtonPressed sets it, and _RepopulateTable clears it
    /// only while the close button is enabled, so a purchase in progress keeps it.
    /// </summary>
    ShopItemData itemToBePurchased;

    #region Panel management

    protected override void ResetState()
    {
        base.ResetState();
        // Items are returned to the pool at once, then ResetAreaDetails starts the fade-and-refill
        // coroutine for the current area.
        RemoveAllPurchases();
        ResetAreaDetails();
        // The offerwall button is shown only when the offer wall controller reports it available.
        OfferwallButton.gameObject.SetActive(Singleton<TapjoyController>.Instance.TapjoyAvailable);
    }

    void ResetAreaDetails()
    {
        SetAreaTitle();
        ResetAreaSelectButtons();

        StartCoroutine(_RepopulateTable());
    }

    void SetAreaTitle()
    {
        string areaTitle = string.Empty;
        // An area value with no case leaves the title as an empty string.
        switch (currentShopArea)
        {
            case SHOP_ITEM_TYPE.NONE:
                areaTitle = "Shop!";
                break;
            case SHOP_ITEM_TYPE.CRYSTAL:
                areaTitle = "Crystals";
                break;
            case SHOP_ITEM_TYPE.ELIXIRS:
                areaTitle = "Elixirs";
                break;
            case SHOP_ITEM_TYPE.SHARDS:
                areaTitle = "Shards";
                break;
            case SHOP_ITEM_TYPE.PACKS:
                areaTitle = "Special Offer Packs";
                break;
        }

        PanelTitle.text = areaTitle;
    }

    void ResetAreaSelectButtons()
    {
        SBUtils.SetDefaultButtonColors(CrystalButton, Constants.GREEN_COLOR);
        SBUtils.SetDefaultButtonColors(ElixirsButton, Constants.GREEN_COLOR);
        SBUtils.SetDefaultButtonColors(ShardsButton, Constants.GREEN_COLOR);
        SBUtils.SetDefaultButtonColors(PacksButton, Constants.GREEN_COLOR);

        // The selected area's button is gold and the rest green.
        if (currentShopArea == SHOP_ITEM_TYPE.CRYSTAL)
            SBUtils.SetAllButtonColors(CrystalButton, Constants.GOLD_COLOR);
        else if (currentShopArea == SHOP_ITEM_TYPE.ELIXIRS)
            SBUtils.SetAllButtonColors(ElixirsButton, Constants.GOLD_COLOR);
        else if (currentShopArea == SHOP_ITEM_TYPE.SHARDS)
            SBUtils.SetAllButtonColors(ShardsButton, Constants.GOLD_COLOR);
        else if (currentShopArea == SHOP_ITEM_TYPE.PACKS)
            SBUtils.SetAllButtonColors(PacksButton, Constants.GOLD_COLOR);
    }

    IEnumerator _RepopulateTable()
    {
        // The fade-out starts from the table's current alpha rather than 1, so a refill started
        // mid-fade continues from where the last fade stopped.
        TweenAlpha ta = ShopItemsTable.GetComponent<TweenAlpha>();
        ta.@from = ShopItemsTable.GetComponent<UIWidget>().alpha;
        ta.to = 0;
        ta.ResetToBeginning();
        ta.PlayForward();

        // Waits out the fade so the old items are removed only after the fade-out has finished.
        yield return Yielders.WaitFor(ta.duration);

        int purchasables = 0;
        // Clears the selection because the old items are about to be pooled; an IAP purchase still
        // pending (close disabled) keeps its item for ItemPurchaseResult.
        if (CloseButton.isEnabled)
        {
            itemToBePurchased = null;
        }

        RemoveAllPurchases();
        
        switch (currentShopArea)
        {
            case SHOP_ITEM_TYPE.CRYSTAL:
                AreaDescriptionLabel.text = "Buy crystals to instantly refill your energy or to spend on elixirs.";
                break;
            case SHOP_ITEM_TYPE.ELIXIRS:
                AreaDescriptionLabel.text =
                    "Elixirs grant powerful effects for a few hours of play, think carefully about when to use them to get the most benefit!";
                break;
            case SHOP_ITEM_TYPE.SHARDS:
                // The {0} placeholder is filled with 10, giving "Collect 10 on a single unit to
                // unlock a gold skin!".
                AreaDescriptionLabel.text = string.Format(
                    "Carapace shards randomly assign to larva, one of the meat or territory units. Each shard boosts production by another 10%. Collect {0} on a single unit to unlock a gold skin!",
                    10);
                break;
            case SHOP_ITEM_TYPE.PACKS:
                AreaDescriptionLabel.text = "Special offer packs unlock at different points in the game and give bundles of items at reduced costs!";
                break;
        }

        List<ShopItemData> shopItems = Singleton<IAPController>.Instance.AvailableShopItemsForArea(currentShopArea);
        
        // Each available item gets a pooled controller under the table; purchasables counts them
        // to choose the hint appended below.
        foreach (ShopItemData item in shopItems)
        {
            ShopItemController currentItem = ItemPrefab.GetPooledInstance<ShopItemController>(ShopItemsTable.transform);
            currentItem.InitWithShopItemData(item, this);
            purchasables++;
        }

        if (purchasables == 0)
        {
            AreaDescriptionLabel.text += "\n\nNothing available currently!";
        }
        else
        {
            AreaDescriptionLabel.text += "\nSelect an item to see more details.";
        }

        ShopItemsTable.Reposition();
        // Repositioned once, then again after yielding a frame, so the layout is recomputed after
        // the new items have been through a frame.
        yield return 0;
        ShopItemsTable.Reposition();
        
        UIScrollView sv = ShopItemsTable.GetComponentInParent<UIScrollView>();
        // The scroll view is reset and its vertical scroll bar set to 0, then the fade-in runs
        // from the current alpha to 1.
        sv.ResetPosition();
        sv.verticalScrollBar.value = 0;
        ta.@from = ShopItemsTable.GetComponent<UIWidget>().alpha;
        ta.to = 1;
        ta.ResetToBeginning();
        ta.PlayForward();
    }

    void RemoveAllPurchases()
    {
        // Only active ShopItemControllers under the table are found and returned to their pool.
        ShopItemController[] sic = ShopItemsTable.GetComponentsInChildren<ShopItemController>();

        foreach (ShopItemController c in sic)
        {
            c.ReturnToPool();
        }
    }

    #endregion

    public void BuyButtonPressed(ShopItemData item)
    {
        itemToBePurchased = item;

        // A single-use item already present in the purchase records, matched by IAP ID, plays the
        // error sound and stops before anything is charged.
        if (itemToBePurchased.SingleUse && GS.PurchaseItems.Find(i => (ObscuredString)i.IAPID == itemToBePurchased.IAPID) != null)
        {
            AudioController.PlayErrorSFX();
            return;
        }

        AudioController.PlaySelectSFX();

        if (itemToBePurchased.ShopItemType == SHOP_ITEM_TYPE.ELIXIRS ||
            itemToBePurchased.ShopItemType == SHOP_ITEM_TYPE.SHARDS)
        {
            // With 50 crystals and a cost of 60 the check fails, and nothing is granted or
            // charged; the only feedback is the select sound played above.
            if (GS.Crystal.Count >= (int)itemToBePurchased.Cost)
            {
                if (itemToBePurchased.ShopItemType == SHOP_ITEM_TYPE.ELIXIRS)
                {
                    ElixirData ed =
                        SBUtils.ElixirDataForIAPID(itemToBePurchased.IAPID);
                    ShowBuyFloatingLabels();
                    // Grants the elixir whose type matches the item's IAP ID; the FIRST_ELIXIR
                    // tutorial dialog is requested on every elixir purchase.
                    ElixirItem ci = GS.ElixirItems.Find(i => i.ElixirType == ed.ElixirType);
                    ci.AdjustCountAndAcquireStat((int)itemToBePurchased.Quantity, true);
                    Singleton<TutorialController>.Instance.SpawnDialog(DIALOG_SEQUENCE.FIRST_ELIXIR);
                }
                else if (itemToBePurchased.ShopItemType == SHOP_ITEM_TYPE.SHARDS)
                {
                    ShowBuyFloatingLabels();
                    Singleton<GameController>.Instance.GrantShards((int)itemToBePurchased.Quantity);
                }

                // Crystals are deducted after the items are granted.
                GS.Crystal.AdjustCountAndPlayerStat(-(int)itemToBePurchased.Cost, false);
                string itemName = (string)itemToBePurchased.IAPID;

                AnalyticsHelper.LogEvent("SHOP_ITEM_PURCHASED", new Dictionary<string, object>{
                    {"Item", itemName}
                });

                // Every ShopItemController in the scene refreshes its buy button, since the
                // crystal count has just changed.
                ShopItemController[] items = FindObjectsOfType<ShopItemController>();

                foreach (var item1 in items)
                {
                    item1.SetBuyButtonState();
                }
            }
        }
        else
        {
            // Real-money items disable the close button until ItemPurchaseResult re-enables it,
            // which also stops a refill from clearing itemToBePurchased meanwhile.
            CloseButton.isEnabled = false;

            AnalyticsHelper.LogEvent("SHOP_ITEM_PURCHASE_ATTEMPT", new Dictionary<string, object>{
                    {"Item", itemToBePurchased.IAPID}
                });
            Singleton<IAPController>.Instance.PurchaseItem(itemToBePurchased);
        }
    }

    public void ShowBuyFloatingLabels()
    {
        // An item no longer in the table (another area is shown) has its label over the table.
        ShopItemController bought = ShopItemsTable.GetComponentsInChildren<ShopItemController>()
                .FirstOrDefault(i => i.ShopItemData.IAPID == itemToBePurchased.IAPID);
        // The label is anchored to the matching item's buy button, found by IAP ID among the
        // table's children.
        Transform item = bought != null ? bought.BuyButton.transform : ShopItemsTable.transform;

        // Items of type NONE get no label; PACKS has no sprite case, so its label uses an empty
        // sprite name.
        if (itemToBePurchased.ShopItemType == SHOP_ITEM_TYPE.NONE)
        {
            return;
        }

        string spriteName = string.Empty;
        switch (itemToBePurchased.ShopItemType)
        {
            case SHOP_ITEM_TYPE.ELIXIRS:
                spriteName = itemToBePurchased.SpriteNameForItem();
                break;
            case SHOP_ITEM_TYPE.CRYSTAL:
                spriteName = "crystal";
                break;
            case SHOP_ITEM_TYPE.SHARDS:
                spriteName = "shard";
                break;
        }

        Singleton<GlobalUIController>.Instance.SpawnFloatingLabel("+" + NumberFormatting.MegaFormat(itemToBePurchased.Quantity), spriteName, item, Constants.GREEN_COLOR, 0, 100);
    }

    public void ShopAreaButtonPressed()
    {
        AudioController.PlaySelectSFX();

        // UIButton.current identifies which button raised the click, so one handler serves all
        // four area buttons.
        if (UIButton.current == CrystalButton)
            SelectShopArea(SHOP_ITEM_TYPE.CRYSTAL);
        else if (UIButton.current == ElixirsButton)
            SelectShopArea(SHOP_ITEM_TYPE.ELIXIRS);
        else if (UIButton.current == ShardsButton)
            SelectShopArea(SHOP_ITEM_TYPE.SHARDS);
        else if (UIButton.current == PacksButton)
            SelectShopArea(SHOP_ITEM_TYPE.PACKS);
    }

    public void SelectShopArea(SHOP_ITEM_TYPE newArea)
    {
        // Selecting the area already shown does nothing, so no fade or refill runs.
        if (newArea != currentShopArea)
        {
            currentShopArea = newArea;
            ResetAreaDetails();
        }
    }

    public void ItemPurchaseResult(bool purchasedItem)
    {
        // Close is re-enabled whether or not the purchase succeeded.
        CloseButton.isEnabled = true;

        if (purchasedItem)
        {
            ShowBuyFloatingLabels();

            // Single-use items trigger a refill; because close is already re-enabled, that refill
            // also clears itemToBePurchased after the fade-out.
            if (itemToBePurchased.SingleUse)
            {
                StartCoroutine(_RepopulateTable());
            }
        }
    }

    public void OfferwallButtonPressed()
    {
        // Opens the offer wall with OfferWallShown as the callback, which only logs whether it was
        // shown.
        Singleton<TapjoyController>.Instance.ShowOfferwall(OfferWallShown);
    }

    void OfferWallShown(bool shown)
    {
        Debug.Log(string.Format("Offerwall shown: {0}", shown));
    }
}
