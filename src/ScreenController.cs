/*
 * Drives one resource screen. Showing it loads a background prefab chosen by ScreenResourceType,
 * lays out the item controllers in ScreenItemControllers and selects one. Each selection refreshes
 * the title, action buttons, shards panel and item UI, moves the background camera and saves the
 * shown unit as a player preference. ShowScreen has to run before any selection or 3D-model call,
 * because it is what creates backgroundSceneController. Subclasses supply the items, buttons and
 * info labels. HideScreen destroys the unit model and returns items and buttons to their pools.
 */
using System;
using System.Collections.Generic;
using System.Text;
using CodeStage.AntiCheat.ObscuredTypes;
using Quadruple;
using UnityEngine;

public abstract class ScreenController : Singleton<ScreenController>
{
    public List<ScreenItemController> ScreenItemControllers = new List<ScreenItemController>();
    public RESOURCE_TYPE ScreenResourceType;
    /// <summary>
    /// Holds an item's ItemIndex, not a position in ScreenItemControllers, so it survives item
    /// rebuilds, and ShowScreen reselects it.
    /// </summary>
    public int SelectedItemIndex;
    public ActionButtonController LeftActionButtonController;
    public ActionButtonController MidActionButtonController;
    public ActionButtonController RightActionButtonController;
    protected ScreenItemController selectedScreenItemController;
    protected ProgressButtonController ProgressButtonController;
    /// <summary>
    /// Stagger for button show animations: reset to zero in SetScreenActionButtons and advanced by
    /// Constants.BUTTON_ANIMATION_STAGGER for each newly pooled action button, so buttons appear
    /// one after another.
    /// </summary>
    protected float delay;
    /// <summary>
    /// Slot transform the selected unit's 3D model is instantiated under; its children are
    /// destroyed when the model is replaced or the screen hides.
    /// </summary>
    protected Transform currentUnitParent;
    protected BackgroundSceneController backgroundSceneController;

    protected abstract void UpdateScreenInfoLabels();

    /// <summary>
    /// True while GlobalUIController's current screen is this one, which ShowScreen sets;
    /// UpdateScreenUI does nothing otherwise.
    /// </summary>
    protected bool ScreenShowing => Singleton<GlobalUIController>.Instance.CurrentScreenController == this;

    /// <summary>
    /// Larvae and meat screens are always open; the others read their unlock flag from GS, and any
    /// other resource type throws.
    /// </summary>
    public bool Unlocked()
    {
        switch (ScreenResourceType)
        {
            case RESOURCE_TYPE.LARVAE:
            case RESOURCE_TYPE.MEAT:
                return true;
            case RESOURCE_TYPE.TERRITORY:
                return GS.TerritoryScreenUnlocked;
            case RESOURCE_TYPE.ENERGY:
                return GS.EnergyScreenUnlocked;
            case RESOURCE_TYPE.MUTAGEN:
                return GS.MutationScreenUnlocked;
            case RESOURCE_TYPE.INVASION:
                return GS.InvasionScreenUnlocked;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    protected StringBuilder sb = new StringBuilder();
    protected float entomologistBonus;

    public virtual bool UpdateScreenUI()
    {
        if (!ScreenShowing)
            return false;

        foreach (var scic in ScreenItemControllers) scic.UpdateUI();
        return true;
    }

    public void HideOrShowUpgradeArrows()
    {
        foreach (var scic in ScreenItemControllers) scic.HideOrShowUpgradeArrow();
    }

    /// <summary>
    /// Rebuilds the items and restores the selection. If no rebuilt item carries SelectedItemIndex,
    /// it falls back to item 0 through the full selection path; when SelectedItemIndex is itself 0,
    /// that call returns at once because the index is unchanged.
    /// </summary>
    public void ResetScreenItems()
    {
        ReturnScreenItemsToPool();
        AddScreenItems();

        if (ScreenItemControllers.Find(i => i.ItemIndex == SelectedItemIndex) == null)
            SelectScreenItemController(0);
        else
        {
            // The selected item still exists, so this only re-centres the scroll view on it and
            // marks it selected, without rerunning the title, button and camera updates.
            selectedScreenItemController =
                ScreenItemControllers.Find(i => i.ItemIndex == SelectedItemIndex);

            if (selectedScreenItemController == null)
                return;

            selectedScreenItemController.GetComponentInParent<UICenterOnChild>().CenterOn(selectedScreenItemController.transform);
            selectedScreenItemController.SetState(SCREEN_ITEM_STATE.SELECTED);
        }
    }

    /// <summary>
    /// The bonus is refreshed first. CurrentScreenController is set before selection so the
    /// UpdateScreenUI call inside selection is not skipped, and the background must exist before
    /// selection moves its camera.
    /// </summary>
    public virtual void ShowScreen()
    {
        UpdateEntomologistBonus();

        Singleton<GlobalUIController>.Instance.ShowHide3DContent(true, 1.0f, .5f);

        Singleton<GlobalUIController>.Instance.CurrentScreenController = this;
        Singleton<GlobalUIController>.Instance.SelectedItemUI.gameObject.SetActive(true);

        Singleton<GlobalUIController>.Instance.UpdateScreenInfoFontSize();

        SetScreenBackground();

        if (backgroundSceneController != null)
            backgroundSceneController.CameraPathController.SetCurrentWayPoint(SelectedItemIndex);

        AddScreenItems();
        // Passing false forces the full refresh even though SelectedItemIndex has not changed.
        SelectScreenItemController(SelectedItemIndex, false);

        GS.SetIntPlayerPref(PLAYER_PREFERENCE.SCREEN_SHOWN, (int) ScreenResourceType);
    }

    /// <summary>
    /// The multiplier is one plus the upgrade level times the upgrade's Benefit; for example, level
    /// 3 with a Benefit of 0.1 gives 1.3.
    /// </summary>
    public void UpdateEntomologistBonus()
    {
        ObscuredInt entomologistLevel = GS.GoldBugUpgrades[(int)GOLD_BUG_UPGRADE.ENTOMOLOGIST];
        GoldBugUpgradeData entomologistData = GameData.GoldBugUpgrades.Find(i =>
            i.UpgradeType == GOLD_BUG_UPGRADE.ENTOMOLOGIST);
        entomologistBonus = 1f + ((int) entomologistLevel * entomologistData.Benefit);
    }

    /// <summary>
    /// Works on whatever ScreenItemControllers holds when it runs: it stops scroll momentum so the
    /// list does not keep drifting, repositions the grid, then resets every item's tween and marks
    /// it unselected.
    /// </summary>
    protected virtual void AddScreenItems()
    {
        Singleton<GlobalUIController>.Instance.ScreenItemsGrid
            .GetComponentInParent<UIScrollView>()
            .currentMomentum = Vector3.zero;
        
        Singleton<GlobalUIController>.Instance.ScreenItemsGrid.Reposition();

        foreach (var scic in ScreenItemControllers)
        {
            scic.SetTweenPositionFromTo();
            scic.SetState(SCREEN_ITEM_STATE.UNSELECTED);
        }
    }

    /// <summary>
    /// Unselects the old item and looks up the requested ItemIndex, falling back to 0 when it is
    /// absent. For example, with SelectedItemIndex 2 and a call for a missing 5, item 2 is
    /// unselected and item 0 becomes selected with SelectedItemIndex 0; if 0 is missing too,
    /// nothing is selected and the title is blanked.
    /// </summary>
    public void SelectScreenItemController(int selectedItemIndex, bool ignoreIfSameAsSelected = true)
    {
        // For the same index, this returns unless the caller forces a refresh, in which case the
        // current item is left as it is rather than unselected.
        if (selectedItemIndex == SelectedItemIndex)
        {
            if (ignoreIfSameAsSelected)
                return;
        }
        else
        {
            var currentSelectedSIC = ScreenItemControllers.Find(i => i.ItemIndex == SelectedItemIndex);

            if (currentSelectedSIC != null)
                currentSelectedSIC.SetState(SCREEN_ITEM_STATE.UNSELECTED);
        }

        selectedScreenItemController =
            ScreenItemControllers.Find(i => i.ItemIndex == selectedItemIndex);

        if (selectedScreenItemController == null)
            selectedItemIndex = 0;

        selectedScreenItemController =
            ScreenItemControllers.Find(i => i.ItemIndex == selectedItemIndex);

        SelectedItemIndex = selectedItemIndex;

        if (selectedScreenItemController != null)
        {
            var centerOnChild = selectedScreenItemController.GetComponentInParent<UICenterOnChild>();
            if (centerOnChild != null)
                centerOnChild.CenterOn(selectedScreenItemController.transform);

            selectedScreenItemController.SetState(SCREEN_ITEM_STATE.SELECTED);
        }

        // The title, buttons and shards read selectedScreenItemController, so they must follow the
        // lookup above.
        ItemSelected();
        SetScreenTitleAndDescription();

        SetScreenActionButtons();

        UpdateShardsUI();

        UpdateScreenUI();

        // Uses the fallen-back index, so the camera and the saved unit preference agree with the
        // actual selection.
        backgroundSceneController.MoveToPoint(selectedItemIndex);

        GS.SetIntPlayerPref(PLAYER_PREFERENCE.UNIT_SHOWN, SelectedItemIndex);
    }

    protected virtual void ItemSelected()
    {
        UpdateSkinSelectorUI();
    }

    /// <summary>
    /// With no selected item, both texts are blanked and null is passed as the third value;
    /// otherwise the unit's Name, Description and Lol are shown.
    /// </summary>
    public virtual void SetScreenTitleAndDescription()
    {
        if (selectedScreenItemController == null)
        {
            Singleton<GlobalUIController>.Instance.SetScreenTitleAndDescription(string.Empty, string.Empty, null);
        }
        else
        {
            Singleton<GlobalUIController>.Instance.SetScreenTitleAndDescription(
                selectedScreenItemController.UnitItem.UnitData.Name,
                selectedScreenItemController.UnitItem.UnitData.Description, selectedScreenItemController.UnitItem.UnitData.Lol);
        }
    }

    /// <summary>
    /// Resets the stagger so the first action button shown after a new selection animates with no
    /// delay.
    /// </summary>
    protected virtual void SetScreenActionButtons()
    {
        // reset delay
        delay = 0f;
    }
    
    /// <summary>
    /// Destroys the previous background first so only one stays under BackgroundsTransform. It then
    /// instantiates "Backgrounds/" plus the name picked for the resource type and keeps that
    /// prefab's BackgroundSceneController.
    /// </summary>
    private void SetScreenBackground()
    {
        // destroy previous background
        NGUITools.DestroyChildren(Singleton<GlobalUIController>.Instance.BackgroundsTransform);

        string backgroundAsset;

        switch (ScreenResourceType)
        {
            case RESOURCE_TYPE.LARVAE:
                backgroundAsset = "larvae background";
                break;
            case RESOURCE_TYPE.MEAT:
                backgroundAsset = "meat background";
                break;
            case RESOURCE_TYPE.TERRITORY:
                backgroundAsset = "territory background";
                break;
            case RESOURCE_TYPE.ENERGY:
                backgroundAsset = "energy background";
                break;
            case RESOURCE_TYPE.MUTAGEN:
                backgroundAsset = "mutation background";
                break;
            case RESOURCE_TYPE.INVASION:
                backgroundAsset = "invasion background";
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }

        var bgInstance =
            Instantiate(Resources.Load<GameObject>("Backgrounds/" + backgroundAsset));

        bgInstance.transform.parent = Singleton<GlobalUIController>.Instance.BackgroundsTransform;
        backgroundSceneController = bgInstance.GetComponent<BackgroundSceneController>();

        Set3DBackgrounds();
    }

    public void Set3DBackgrounds()
    {
        backgroundSceneController.Set3DBackground();
    }

    public void Set3DResolution()
    {
        backgroundSceneController.SetRenderTexture();
    }

    /// <summary>
    /// Does nothing without a background and removes the old model even when nothing is selected.
    /// It then instantiates the new model under the slot at SelectedItemIndex in UnitPositions. Any
    /// exception, such as an index beyond UnitPositions or a missing prefab, is logged rather than
    /// thrown.
    /// </summary>
    public void SetScreen3DModel()
    {
        if (backgroundSceneController == null)
            return;

        RemovePrevious3DUnit();

        if (selectedScreenItemController == null)
            return;

        try
        {
            currentUnitParent = backgroundSceneController.UnitPositions[SelectedItemIndex];
            var unit3DInstance = Unit3DModel(currentUnitParent);
            
            if (unit3DInstance == null)
                return;

            ResetModelSpinAndRotation();
            ResetModelShadowsAndParticles();

            // The prefab's own transform values are replaced so the model sits exactly on its slot
            // at unit scale.
            unit3DInstance.transform.localRotation = Quaternion.identity;
            unit3DInstance.transform.localScale = Vector3.one;
            unit3DInstance.transform.localPosition = Vector3.zero;
        }
        catch (Exception ex)
        {
            Debug.LogError("3D model init ex: " + ex.Message);
        }
    }

    /// <summary>
    /// Chooses between real shadows and the projector blob: with the effects setting on, the
    /// renderer casts shadows and the projector is off, and otherwise the reverse. It returns
    /// early, leaving particles untouched as well, when either the renderer or the projector is
    /// missing.
    /// </summary>
    public void ResetModelShadowsAndParticles()
    {
        if (currentUnitParent == null)
            return;

        var unitModelRenderer = currentUnitParent.GetComponentInChildren<Renderer>();

        var unitShadow = currentUnitParent.GetComponentInChildren<Projector>();

        if (unitModelRenderer == null || unitShadow == null)
            return;

        if (Singleton<GlobalUIController>.Instance
            .EnableShadowsParticlesAndLights)
        {
            unitModelRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On;
            unitShadow.enabled = false;
        }
        else
        {
            unitModelRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            unitShadow.enabled = true;
        }
        
        var enable = Singleton<GlobalUIController>.Instance
            .EnableShadowsParticlesAndLights;

        var particleSystems = currentUnitParent.GetComponentsInChildren<ParticleSystem>(true);

        foreach (var ps in particleSystems)
        {
            // Each particle object follows the effects setting; for example, a slot scale of 2
            // turns a particle scale of 1 into 2 when enabled.
            ps.gameObject.SetActive(enable);

            // apply the parent scale to these particles
            if (enable)
                ps.transform.localScale = Vector3.Scale(currentUnitParent.localScale, ps.transform.localScale);
        }
    }

    /// <summary>
    /// Points the drag-rotation component on the current render texture at the model slot and
    /// zeroes any leftover spin, so a new model starts still.
    /// </summary>
    public void ResetModelSpinAndRotation()
    {
        var rotateOnDrag = Singleton<GlobalUIController>.Instance.CurrentUsedRenderTexture.GetComponent<RotateOnDrag>();

        rotateOnDrag.TargetTransform = currentUnitParent;
        rotateOnDrag.CurrentSpinSpeed = new Vector3();
    }

    /// <summary>
    /// Loads "Units/" plus the unit's AssetName plus a skin suffix: none for default, " gold" for
    /// gold and " boss" for swarm lord. An unknown skin throws.
    /// </summary>
    protected virtual GameObject Unit3DModel(Transform parentTransform)
    {
        string assetSuffix = string.Empty;

        switch (selectedScreenItemController.UnitItem.SkinSelected)
        {
            case SKIN_TYPE.DEFAULT:
                break;
            case SKIN_TYPE.GOLD:
                assetSuffix = " gold";
                break;
            case SKIN_TYPE.SWARM_LORD:
                assetSuffix = " boss";
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }

        return Instantiate(
                Resources.Load<GameObject>("Units/" +
                                            selectedScreenItemController.UnitItem
                                                .UnitData.AssetName + assetSuffix), parentTransform);
    }

    protected virtual void RemovePrevious3DUnit()
    {
        if (currentUnitParent == null)
            return;

        NGUITools.DestroyChildren(currentUnitParent);
    }

    public override void ProcessGameTime(float deltaTime)
    {
        base.ProcessGameTime(deltaTime);

        UpdateScreenUI();
        HideOrShowUpgradeArrows();
    }

    /// <summary>
    /// A new button comes from the pool and animates in at the current delay without advancing it;
    /// an existing one is only re-placed. EventDelegate.Set replaces any earlier click handler
    /// instead of adding another.
    /// </summary>
    protected void AddProgressButtonController(ref ProgressButtonController sbc, SCREEN_BUTTON_POSITION position,
        EventDelegate.Callback callback, bool showBuyQtySelector = true)
    {
        if (sbc == null)
        {
            var template = Singleton<GlobalUIController>.Instance.ProgressButtonControllerPrefab;

            sbc = template.GetPooledInstance<ProgressButtonController>(
                Singleton<GlobalUIController>.Instance.SelectedItemUI);

            sbc.Show(position, delay);
        }
        else
            sbc.BuyQtyController.Init(position);

        sbc.BuyQtyController.gameObject.SetActive(showBuyQtySelector);
        EventDelegate.Set(sbc.Button.onClick, callback);
    }

    protected void AddActionButtonController(ref ActionButtonController abc, SCREEN_BUTTON_POSITION position,
        EventDelegate.Callback callback, bool showProgressBar = true, bool showBuyQtySelector = true)
    {
        if (abc == null)
        {
            var template = Singleton<GlobalUIController>.Instance.ActionButtonPrefab;

            abc = template.GetPooledInstance<ActionButtonController>(
                Singleton<GlobalUIController>.Instance.SelectedItemUI);

            abc.Show(position, delay);

            delay += Constants.BUTTON_ANIMATION_STAGGER;
        }
        else
            abc.BuyQtyController.Init(position);

        if (abc.ProgressBar != null)
            abc.ProgressBar.gameObject.SetActive(showProgressBar);

        abc.BuyQtyController.gameObject.SetActive(showBuyQtySelector);

        EventDelegate.Set(abc.Button.onClick, callback);
    }

    /// <summary>
    /// Returns the button to the pool only if it is active, but always clears the reference, so the
    /// next Add call pulls a fresh one.
    /// </summary>
    protected void RemoveActionButtonController(ref ActionButtonController bbc)
    {
        if (bbc != null && bbc.isActiveAndEnabled)
            bbc.ReturnToPool();

        bbc = null;
    }
    
    protected void RemoveProgressButtonController(ref ProgressButtonController sbc)
    {
        if (sbc != null && sbc.isActiveAndEnabled)
            sbc.ReturnToPool();

        sbc = null;
    }

    private void ReturnScreenItemsToPool()
    {
        foreach (var scic in ScreenItemControllers) scic.ReturnToPool();
        ScreenItemControllers.Clear();

        selectedScreenItemController = null;
    }

    protected virtual void ReturnScreenUIButtonsToPool()
    {
        RemoveProgressButtonController(ref ProgressButtonController);
    
        RemoveActionButtonController(ref LeftActionButtonController);
        RemoveActionButtonController(ref MidActionButtonController);
        RemoveActionButtonController(ref RightActionButtonController);
    }

    protected virtual void ReturnScreenUIToPool()
    {
        ReturnScreenItemsToPool();
        ReturnScreenUIButtonsToPool();
    }

    /// <summary>
    /// Destroys the unit model and forgets its slot before pooling the items and buttons, so a
    /// later SetScreen3DModel has no old slot to clear.
    /// </summary>
    public virtual void HideScreen()
    {
        if (currentUnitParent != null)
            NGUITools.DestroyChildren(currentUnitParent);

        currentUnitParent = null;

        ReturnScreenUIToPool();
    }

    public virtual void UpdateShardsUI()
    {
        Singleton<GlobalUIController>.Instance.ShardsUI.SetActive(false);
    }

    /// <summary>
    /// The skin selector appears only when an item is selected and its unit has more than one skin.
    /// </summary>
    public void UpdateSkinSelectorUI()
    {
        Singleton<GlobalUIController>.Instance.SkinSelectorUI.SetActive(
            selectedScreenItemController != null &&
            selectedScreenItemController.UnitItem.SkinsAvailable() > 1);
    }

    /// <summary>
    /// Splits qty into the amount bought without the bonus, rounded up, and the extra from the
    /// bonus. For example, qty 13 with a bonus of 1.3 gives 10 now and 3 afterwards; with a bonus
    /// of 1 the extra is 0 and no second label appears.
    /// </summary>
    protected void SpawnEntomologistFloatingLabels(ActionButtonController actionButtonController,
        Quad qty, UnitData selectedUnitData)
    {
        Quad qtyBuyNormalAmount = Quad.Ceil(qty / (double) entomologistBonus);

        actionButtonController.ShowFloatingBuyQty(qtyBuyNormalAmount, selectedUnitData.AssetName, true);

        Quad qtyBuyExtraAmount = qty - qtyBuyNormalAmount;

        if (qtyBuyExtraAmount > 0)
        {
            // The extra amount appears on the same button, 0.5 s later.
            StartCoroutine(_ShowFloatingLabelDelayed(actionButtonController, qtyBuyExtraAmount,
                selectedUnitData.AssetName));
        }
    }

    /// <summary>
    /// Unity's null comparison also catches a button destroyed during the wait.
    /// </summary>
    protected System.Collections.IEnumerator _ShowFloatingLabelDelayed(ActionButtonController abc, Quad count, string iconName,
        bool roundSmallNumbers = true)
    {
        yield return Yielders.WaitFor(0.5f);

        if (abc != null)
        {
            abc.ShowFloatingBuyQty(count, iconName, roundSmallNumbers);
        }
    }

    /// <summary>
    /// Steps to the next skin, skipping locked gold and swarm-lord skins unless debug mode unlocks
    /// all skins, and stops at the first allowed one. Reselecting the same index with the forced
    /// flag reruns the whole selection refresh.
    /// </summary>
    public void ToggleUnitSkin()
    {
        var unitItem = selectedScreenItemController.UnitItem;

        while (true)
        {
            unitItem.SkinSelected = unitItem.SkinSelected.Next();

            if (!(Singleton<DataController>.Instance.DebugMode &&
                  Singleton<DataController>.Instance.DebugUnlockAllSkins))
            {
                if (unitItem.SkinSelected == SKIN_TYPE.GOLD &&
                    !selectedScreenItemController.UnitItem.GoldSkinUnlocked())
                    continue;

                if (unitItem.SkinSelected == SKIN_TYPE.SWARM_LORD && !selectedScreenItemController.UnitItem
                        .BossSkinUnlocked())
                    continue;
            }

            SelectScreenItemController(SelectedItemIndex, false);

            break;
        }
    }
}
