/*
 * Central UI hub for the scene. It holds references to screens, labels, prefabs and atlases,
 * persists the player's display options, and refreshes counters, tooltips and upgrade indicators.
 * Awake registers every ScreenController by resource type, and ScreenSelected then swaps between
 * those screens. The game loop reaches it in two ways: through ProcessGameTime, which runs the
 * upgrade scan once per second, and through GameStateChanged, which runs the scan and redraws the
 * gold bug and crystal widgets. Most screen-specific work is forwarded to CurrentScreenController,
 * which many methods treat as possibly null. Pooled prefab instances for panels, floating labels
 * and invasion bugs are parented under GlobalOverlayUI.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class GlobalUIController : Singleton<GlobalUIController> {
    
    public delegate void OnNumberFormatChanged();
    public OnNumberFormatChanged onNumberFormatChanged = null;

    public delegate void OnLanguageChanged();
    public OnLanguageChanged onLanguageChanged = null;
    
    #region Prefabs
	
    public Transform UIRoot;
	public UIAtlas UIAtlas;
    public UIAtlas UI2Atlas;
    public UIAtlas PixelPerfectAtlas;
    
    public FloatingLabelController FloatingLabelControllerPrefab;
    public ScrollingTextPanel ScrollingTextPanelPrefab;
    public OfflineEarningsPanel OfflineEarningsPanelPrefab;
    public ActionButtonController ActionButtonPrefab;
    public ProgressButtonController ProgressButtonControllerPrefab;
    public WarCryButtonController WarCryButtonControllerPrefab;
    public ImageButtonController ImageButtonControllerPrefab;
    public HFLButtonController HFLButtonControllerPrefab;
    public ConfirmActionPanel ConfirmActionPanelPrefab;
    public SwarmpediaPanel SwarmpediaPanelPrefab;
    public GoldBugUpgradesPanel GoldBugUpgradesPanel;
    
    #endregion
    
    #region Global Transforms and References
    
    public LowerMenuController LowerMenuController;
    public ScreenController CurrentScreenController;
    /// <summary>
    /// Lookup from resource type to its screen, filled once in Awake; ScreenSelected indexes it
    /// directly, so a type with no registered screen throws KeyNotFoundException.
    /// </summary>
    public Dictionary<RESOURCE_TYPE, ScreenController> ScreenControllers = new Dictionary<RESOURCE_TYPE, ScreenController>();
    
    public Transform SelectedItemUI;
    public Transform GlobalOverlayUI;
    public Transform BackgroundsTransform;
    public UIGrid ScreenItemsGrid;
    public UILabel ScreenTitleLabel;
    public UILabel ScreenDescriptionLabel;
    public UILabel ScreenInfoLabel;
    public UILabel ScreenUnitCountLabel;
    public UILabel LockScreenMessage;
    public UILabel ShardsCountLabel;
    public UILabel GoldBugCountLabel;
    public UILabel GoldBugsRemainingLabel;
    public UILabel CrystalCountLabel;
    public UILabel IdleDurationLabel;
    public UILabel ChronomancyBenefitLabel;
    /// <summary>
    /// Stack of open panels: Update treats the last entry as the topmost one when Escape is
    /// pressed.
    /// </summary>
    public List<CloseablePanel> OpenGamePanels = new List<CloseablePanel>();
    public List<RadialMenuController> OpenRadialMenuControllers = new List<RadialMenuController>();
    
    #endregion
    
    #region Player Options
    
    public bool RevealAllUnits;
    public bool EnableShadowsParticlesAndLights;
    public bool LowAnimationMode;
    public bool Enable3DBackgrounds;
    public bool UseHiResRenderTexture;
    public bool ShowTooltips;
    
    // Screen info mode
    public SCREEN_INFO_MODE ScreenInfoMode;
    
    #endregion
    
    #region Unit Specific Variables and References
    
    #region 3D Backgrounds
    
    public TweenAlpha TweenAlpha3DBackground;
    public GameObject LockScreenPanel;
    public GameObject ShardsUI;
    public GameObject GoldBugUI;
    public GameObject SkinSelectorUI;
    public GameObject CrystalUI;
    public GameObject IdleUI;
    public GameObject ChronomancyUI;
    public UIButton ShopButton;
    
    #endregion
    
    #region Render textures
    
    public RenderTexture HiResRenderTexture;
    public RenderTexture LoResRenderTexture;
    public GameObject CurrentUsedRenderTexture;
    public GameObject HiResRenderTextureTexture;
    public GameObject LoResRenderTextureTexture;
    
    #endregion
    
    #endregion
    
    #region Invasion
    
    public InvasionBugController InvasionBugControllerPrefab;
    
    #endregion
    
    /// <summary>
    /// Seconds accumulated since the last periodic upgrade scan; ProcessGameTime resets it to zero
    /// each time the scan runs.
    /// </summary>
    float timeSinceGlobalUIUpdate = 0;
    const float UPDATE_GLOBAL_UI_TICK = 1.0f;

    /// <summary>
    /// Shared builder reused by the crystal and gold bug tooltip methods; each one clears it with
    /// Length = 0 before appending.
    /// </summary>
    private StringBuilder sb = new StringBuilder();

    #region Unity Events

    /// <summary>
    /// Clears any placeholder children from the item grid, then registers every ScreenController
    /// found in the scene. Dictionary.Add throws if two screens share a ScreenResourceType.
    /// FindObjectsOfType returns only active objects, so inactive screens are not registered.
    /// </summary>
    protected override void Awake () {
        base.Awake();
        NGUITools.DestroyChildren(ScreenItemsGrid.transform);
        ScreenController[] screenControllers = FindObjectsOfType<ScreenController>();
        foreach(ScreenController s in screenControllers) {
            ScreenControllers.Add(s.ScreenResourceType, s);
        }
    }
    
    private void Update() {
        // Escape acts as a back button. If any panel is open, only the most recently added one is
        // asked to close. If none is open, the application quits.
        if (Input.GetKeyDown(KeyCode.Escape)) {
            if (OpenGamePanels.Count > 0) {
                OpenGamePanels[OpenGamePanels.Count - 1].CloseButtonPressed();
            } else {
                Application.Quit();
            }
        }
    }

    #endregion
    
    #region Logic updates from GameController

    /// <summary>
    /// Throttles the upgrade scan to once per UPDATE_GLOBAL_UI_TICK of game time. The timer is
    /// reset to 0 rather than reduced by the tick, so overshoot is dropped. With steps of 0.3, the
    /// timer reads 0.3, 0.6, 0.9, then 1.2, which fires; the spare 0.2 is lost.
    /// </summary>
    public override void ProcessGameTime(float deltaTime) {
        base.ProcessGameTime(deltaTime);

        timeSinceGlobalUIUpdate += deltaTime;
        if (timeSinceGlobalUIUpdate >= UPDATE_GLOBAL_UI_TICK) {
            timeSinceGlobalUIUpdate = 0;
            UpdateUpgradesAvailability();
        }
    }

    #endregion

    #region UI Update Methods

    /// <summary>
    /// Does nothing when the requested screen is already current. The saved item index is applied
    /// only on the very first selection, when no screen is current yet; later switches just hide
    /// the old screen first.
    /// </summary>
    public void ScreenSelected(RESOURCE_TYPE screenResourceType) {
        if (CurrentScreenController == null || CurrentScreenController.ScreenResourceType != screenResourceType) {
            if (CurrentScreenController != null) {
                CurrentScreenController.HideScreen();
            } else {
                // On app load default unit is the last one the player look at
                int lastItemShown = GS.GetIntPlayerPref(PLAYER_PREFERENCE.UNIT_SHOWN);
                ScreenControllers[screenResourceType].SelectedItemIndex = lastItemShown;
            }

            ScreenControllers[screenResourceType].ShowScreen();
            
            // CheckScreenLock reads CurrentScreenController, so that field must already point at
            // the newly shown screen by this step.
            if (RevealAllUnits) {
                LockScreenPanel.SetActive(false);
            } else {
                CheckScreenLock();
            }
            
        }
    }
        
    /// <summary>
    /// Shows the lock overlay and hides the info label's parent while the current screen is locked.
    /// A message is written only for the four listed resource types; a locked screen of any other
    /// type keeps whatever text the label held before.
    /// </summary>
    public void CheckScreenLock() {
        bool unlocked = CurrentScreenController.Unlocked();

        if (!unlocked) {
            switch (CurrentScreenController.ScreenResourceType) {
                case RESOURCE_TYPE.TERRITORY:
                    LockScreenMessage.text = "Hatch Queens to unlock Territory swarm units!";
                    break;
                case RESOURCE_TYPE.ENERGY:
                    LockScreenMessage.text = "Spawn Territory units to discover Energy capture and Abilities!";
                    break;
                case RESOURCE_TYPE.MUTAGEN:
                    LockScreenMessage.text = "Build " + NumberFormatting.MegaFormat(Constants.MIN_EXPANSIONS_LEVEL_TO_GRANT_MUTAGEN) + " Expansions or " + NumberFormatting.MegaFormat(Constants.MIN_HATCHERIES_LEVEL_TO_GRANT_MUTAGEN) + " Hatcheries to start unlocking the mysteries of Mutagen.";
                    break;
                case RESOURCE_TYPE.INVASION:
                    LockScreenMessage.text = "Ascend twice to unlock Swarm Lord Invasion Challenges.";
                    break;
            }
        }

        LockScreenPanel.SetActive(!unlocked);
        ScreenInfoLabel.transform.parent.gameObject.SetActive(unlocked);
    }
    
    public void SetScreenTitleAndDescription(string title, string description, string tooltip = null) {
        ScreenTitleLabel.text = title;
        ScreenDescriptionLabel.text = description;
        // The description label must carry a TooltipTool. Omitting the tooltip argument sets the
        // tooltip text to null.
        ScreenDescriptionLabel.GetComponent<TooltipTool>().TooltipText = tooltip;

    }

    public void SetScreenInfo(string info) {
        ScreenInfoLabel.text = info;
    }
    
    public void SetScreenUnitCount(string unitCountInfo) {
        ScreenUnitCountLabel.text = unitCountInfo;
    }

    #endregion

    #region GameState Event Handling

    /// <summary>
    /// Refreshes only the upgrade indicators and the gold bug and crystal widgets. The idle label
    /// and the lower menu are updated only through UpdateUI.
    /// </summary>
    protected override void GameStateChanged(GameState gameState) {
        base.GameStateChanged(gameState);
        UpdateUpgradesAvailability();
        UpdateGoldBugUI();
        UpdateCrystalUI();
    }
    
    #endregion
    
    public void OpenStartingScreen() {
        RESOURCE_TYPE lastScreenShown = (RESOURCE_TYPE)GS.GetIntPlayerPref(PLAYER_PREFERENCE.SCREEN_SHOWN);
        LowerMenuController.SelectScreen(lastScreenShown);
    }
    
    /// <summary>
    /// Full refresh: the global widgets first, then the lower menu, then the current screen's
    /// contents and title, with both screen steps skipped when no screen is current.
    /// </summary>
    public void UpdateUI() {
        UpdateGoldBugUI();
        UpdateCrystalUI();
        UpdateIdleUI();
        UpdateUpgradesAvailability();
        
        LowerMenuController.UpdateUI();
        
        CurrentScreenController?.UpdateScreenUI();
        
        CurrentScreenController?.SetScreenTitleAndDescription();        
    }
    
    /// <summary>
    /// Runs the same pattern for the five unit groups, Larvae, Meat, Territory, Energy and Mutagen.
    /// Locked units are skipped and not refreshed. Each unlocked unit recomputes its own state, and
    /// the group's menu button shows an arrow if at least one unit reports an upgrade.
    /// </summary>
    public void UpdateUpgradesAvailability() {
        
        // Check every upgrade to see if it is available, starting with Larvae
	    bool upgradesAvailable = false;
	    foreach (LarvaeUnitItem lUnit in GS.LarvaeUnits) {
		    if (!lUnit.Unlocked) continue;

		    lUnit.UpdateUpgradeAvailableState();
		    if (lUnit.ShowUpgradeAvailable) upgradesAvailable = true;
	    }
	    
	    LowerMenuController.Buttons[RESOURCE_TYPE.LARVAE].HideOrShowUpgradeArrow(upgradesAvailable);
	    
	    // Meat
	    upgradesAvailable = false;
	    foreach (MeatUnitItem mUnit in GS.MeatUnits) {
		    if (!mUnit.Unlocked) continue;

		    mUnit.UpdateUpgradeAvailableState();
		    if (mUnit.ShowUpgradeAvailable) upgradesAvailable = true;
	    }
	    
	    LowerMenuController.Buttons[RESOURCE_TYPE.MEAT].HideOrShowUpgradeArrow(upgradesAvailable);
        
        // Territory
        upgradesAvailable = false;
        foreach (TerritoryUnitItem tUnit in GS.TerritoryUnits) {
            if (!tUnit.Unlocked) continue;

            tUnit.UpdateUpgradeAvailableState();
            if (tUnit.ShowUpgradeAvailable) upgradesAvailable = true;
        }
	    
        LowerMenuController.Buttons[RESOURCE_TYPE.TERRITORY].HideOrShowUpgradeArrow(upgradesAvailable);
        
	    // Energy
	    upgradesAvailable = false;
	    foreach (EnergyUnitItem eUnit in GS.EnergyUnits) {
		    if (!eUnit.Unlocked) continue;

		    eUnit.UpdateUpgradeAvailableState();
		    if (eUnit.ShowUpgradeAvailable) upgradesAvailable = true;
	    }
	    
	    LowerMenuController.Buttons[RESOURCE_TYPE.ENERGY].HideOrShowUpgradeArrow(upgradesAvailable);
	    
	    // Mutagen
	    upgradesAvailable = false;
	    foreach (MutationUnitItem mUnit in GS.MutationUnits) {
		    if (!mUnit.Unlocked) continue;

		    mUnit.UpdateUpgradeAvailableState();
		    if (mUnit.ShowUpgradeAvailable) upgradesAvailable = true;
	    }

	    LowerMenuController.Buttons[RESOURCE_TYPE.MUTAGEN].HideOrShowUpgradeArrow(upgradesAvailable);
	    
	    // Invasion
	    LowerMenuController.Buttons[RESOURCE_TYPE.INVASION].HideOrShowUpgradeArrow(false);
	    bool showSecondaryIcon = false;
	    // The treasure chest icon wins when the active invasion unit's count is 0. Otherwise the
	    // war cry icon appears once the war cry timer has run out. The sprite name is changed only
	    // when the icon is going to be shown.
	    if (GS.ActiveInvasionUnit != null) {
		    if (GS.ActiveInvasionUnit.Count == 0) {
			    LowerMenuController.Buttons[RESOURCE_TYPE.INVASION].SecondaryStatusIcon.spriteName = "treasure chest";
			    showSecondaryIcon = true;
		    } else if (GS.WarCryTimeRemaining <= 0) {
			    LowerMenuController.Buttons[RESOURCE_TYPE.INVASION].SecondaryStatusIcon.spriteName = "war cry";
			    showSecondaryIcon = true;
		    }
	    }

	    LowerMenuController.Buttons[RESOURCE_TYPE.INVASION].HideOrShowSecondaryStatusIcon(showSecondaryIcon);
	    
	    // Hide or show unit upgrade arrows on current screen controller
	    CurrentScreenController?.HideOrShowUpgradeArrows();
    }

    /// <summary>
    /// Closes all open radial menus, except those set to stay open by default unless forced
	/// </summary>
	/// <param name="forceCloseMenus">Closes even ones set to stay visible by default, set to "true" when clicking outside a menu</param>
    public void CloseAllActionMenus(bool forceCloseMenus) {

	    // Walks the list backwards so indexes stay valid if closing a menu removes it from the
	    // list. Menus with StayOpenByDefault survive unless forceCloseMenus is true.
	    for (int i = OpenRadialMenuControllers.Count - 1; i >= 0; i--) {
		    RadialMenuController rC = OpenRadialMenuControllers[i];
		    if (!rC.StayOpenByDefault || forceCloseMenus) {
			    rC.CloseMenu(false);
		    }
	    }
    }
    
    public void CloseAllOpenGamePanels() {
	    // Iterates from the end for the same reason, closing the topmost panel first.
	    for (int i = OpenGamePanels.Count - 1; i >= 0; i--) {
		    OpenGamePanels[i].CloseButtonPressed();
	    }
    }
    
    #region Player Options
    
    /// <summary>
    /// Flips the flag and stores it as 0 or 1. The same integer is then used directly as the Unity
    /// quality level index.
    /// </summary>
    public void ShadowsAndLightsToggled() {
        EnableShadowsParticlesAndLights = !EnableShadowsParticlesAndLights;
        
        int enablelights = EnableShadowsParticlesAndLights ? 1 : 0;
        GS.SetIntPlayerPref(PLAYER_PREFERENCE.ENABLE_ALL_GRAPHICS_OPTIONS, enablelights);
        
        SetGraphicsQuality(enablelights);
        
        CurrentScreenController?.ResetModelShadowsAndParticles();
    }
    
    public void HighResolution3DToggled() {
        UseHiResRenderTexture = !UseHiResRenderTexture;
        // Stored as 1 for high resolution and 0 for low; SetRenderTextureQuality then swaps the
        // visible texture object.
        GS.SetIntPlayerPref(PLAYER_PREFERENCE.USE_HI_RES_RENDER_TEXTURE, (UseHiResRenderTexture ? 1 : 0));
        SetRenderTextureQuality();
    }
    
    public void BackgroundsToggled() {
        Enable3DBackgrounds = !Enable3DBackgrounds;
        GS.SetIntPlayerPref(PLAYER_PREFERENCE.ENABLE_3D_BACKGROUNDS, (Enable3DBackgrounds ? 1 : 0));
        CurrentScreenController?.Set3DBackgrounds();
    }
    
    public void TooltipsToggled() {
        ShowTooltips = !ShowTooltips;
        GS.SetIntPlayerPref(PLAYER_PREFERENCE.TOOLTIPS, (ShowTooltips ? 1 : 0));
    }
    
    public void ScreenInfoToggled() {
        AudioController.PlaySelectSFX();
        // Next() advances to the following mode; the result is stored as its integer value.
        ScreenInfoMode = ScreenInfoMode.Next();
        GS.SetIntPlayerPref(PLAYER_PREFERENCE.SCREEN_INFO_MODE, (int)ScreenInfoMode);
        CurrentScreenController?.UpdateScreenUI();
        UpdateScreenInfoFontSize();

        // Counts toggles in PlayerPrefs so that an explanatory notification is shown only for the
        // first nine toggles. A stored count of 0 through 8 is incremented and notified; from 9
        // on, both steps are skipped. A mode outside the three handled cases throws.
        int toggleTimes = PlayerPrefs.GetInt("SCREEN_INFO_MODE_TOGGLES");
        if (toggleTimes < 9) {
            PlayerPrefs.SetInt("SCREEN_INFO_MODE_TOGGLES", toggleTimes + 1);
            switch (ScreenInfoMode) {
                case SCREEN_INFO_MODE.NONE:
                    NotificationsController.Instance.SpawnGenericNotification("Unit info display: None", "Will hide all unit info except for the count.", "i button");
                    break;
                case SCREEN_INFO_MODE.DEFAULT:
                    NotificationsController.Instance.SpawnGenericNotification("Unit info display: Normal", "Will show default information for the selected unit.", "i button");
                    break;
                case SCREEN_INFO_MODE.ADVANCED:
                    NotificationsController.Instance.SpawnGenericNotification("Unit info display: Advanced", "Will show advanced unit calculations and info, if available.", "i button");
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }

    public void UpdateScreenInfoFontSize() {
        // A font size of 0 hides the info text when the mode is NONE or the current screen is
        // locked; otherwise the size is 50. This requires CurrentScreenController to be non-null.
        ScreenInfoLabel.fontSize = ScreenInfoMode == SCREEN_INFO_MODE.NONE || !CurrentScreenController.Unlocked() ? 0 : 50;
    }
    
    /// <summary>
    /// Sets the flag from the level, so any level above 0 counts as enabled. Every active camera is
    /// disabled while the quality level changes and enabled again afterwards. A camera that was
    /// disabled before the call ends up enabled.
    /// </summary>
    public void SetGraphicsQuality(int qualityLevel) {
        EnableShadowsParticlesAndLights = qualityLevel > 0;

        foreach (Camera camera in FindObjectsOfType<Camera>()) {
            camera.enabled = false;
        }

        QualitySettings.SetQualityLevel(qualityLevel);

        foreach (Camera camera in FindObjectsOfType<Camera>()) {
            camera.enabled = true;
        }
    }

    /// <summary>
    /// Exactly one of the two render texture objects stays active, and CurrentUsedRenderTexture
    /// records that one. The current screen then resizes and resets its model.
    /// </summary>
    public void SetRenderTextureQuality() {
        HiResRenderTextureTexture.SetActive(UseHiResRenderTexture);
        LoResRenderTextureTexture.SetActive(!UseHiResRenderTexture);
        CurrentUsedRenderTexture = UseHiResRenderTexture ? HiResRenderTextureTexture : LoResRenderTextureTexture;
        CurrentScreenController?.Set3DResolution();
        CurrentScreenController?.ResetModelSpinAndRotation();
    }
    
    /// <summary>
    /// A value of -1 is a sentinel for both optional arguments. A duration of -1 keeps the tween's
    /// existing duration, and a start of -1 starts from the tween's current value. The target alpha
    /// is 0 when show is true and 1 otherwise. For example, ShowHide3DContent(false) at a current
    /// value of 0.4 tweens from 0.4 to 1.
    /// </summary>
    public void ShowHide3DContent(bool show, float startValue = -1, float duration = -1) {
        
        if (duration != -1) {
            TweenAlpha3DBackground.duration = duration;
        }
        TweenAlpha3DBackground.from = startValue == -1 ? TweenAlpha3DBackground.value : startValue;
        TweenAlpha3DBackground.to = show ? 0 : 1;
        TweenAlpha3DBackground.ResetToBeginning();
        TweenAlpha3DBackground.PlayForward();
    }
    
    #endregion

    public void SwitchScreenIfNeeded(RESOURCE_TYPE r) {
        // Always forwards to the lower menu, with no check of the current screen here.
        LowerMenuController.SelectScreen(r);
    }
    
    public void SpawnFloatingLabel(string message, string spriteName, Transform parent, Color labelColor, int depth = 0, int fontSize = 80, bool forceShow = false, float delay = 0, UI_ATLAS atlas = UI_ATLAS.ONE) {
        // Suppressed in low animation mode unless forceShow is set. The pooled label lives under
        // GlobalOverlayUI, while the given parent is handed to InitWithInfo.
        if (!LowAnimationMode || forceShow) {
            FloatingLabelController floatingLabel = FloatingLabelControllerPrefab.GetPooledInstance<FloatingLabelController>(GlobalOverlayUI);
            floatingLabel.InitWithInfo(message, spriteName, labelColor, parent, depth, fontSize, delay, atlas);
        }
    }

    public void OpenSwarmpedia() {
        SwarmpediaPanelPrefab.GetPooledInstance<SwarmpediaPanel>(GlobalOverlayUI);
    }
    
    public void UpdateCrystalUI() {
        // The crystal widget appears only once the player has earned at least one crystal. The
        // tooltip wraps the count in bracketed color tags that the trailing [-] closes.
        if (GS.PlayerStats[(int)PLAYER_STAT_TYPE.CRYSTAL_EARNED] > 0) {
            CrystalUI.SetActive(true);
            CrystalCountLabel.text = NumberFormatting.MegaFormat(GS.Crystal.Count);
            
            sb.Length = 0;
            sb.Append("You currently have ");
            sb.Append("[22FF22]");
            sb.Append(NumberFormatting.MegaFormat(GS.Crystal.Count));
            sb.Append("[-] Crystals, get more in the shop or from Gold Bugs!");
				
            CrystalCountLabel.transform.parent.GetComponentInChildren<TooltipTool>().TooltipText = sb.ToString();
        } else {
            CrystalUI.SetActive(false);
        }
    }

    public void UpdateIdleUI() {
        // Subtracts 60 before formatting, so 150 seconds idle is shown as 90 seconds.
        if (GameController.Instance.Idle) {
            IdleDurationLabel.text = SBUtils.FormatSecondsAsTimeString(GameController.Instance.SecondsIdle - 60);
        }
    }

    public void UpdateGoldBugUI() {
        // The widget stays hidden until at least one gold bug has been captured.
        if (GS.PlayerStats[(int)PLAYER_STAT_TYPE.GOLD_BUGS_CAPTURED] > 0) {
            GoldBugUI.SetActive(true);
            GoldBugCountLabel.text = NumberFormatting.MegaFormat(GS.UnspentGoldBugs(), false);
            // The daily cap is the SCARAB_KING upgrade level plus the default constant. The
            // remaining count is that cap minus ads watched, clamped at 0 for display. For a cap
            // of 7 with 9 ads watched, the label reads 0/7.
            int maxGoldBugs = GS.GoldBugUpgrades[(int)GOLD_BUG_UPGRADE.SCARAB_KING] + Constants.DEFAULT_MAX_GOLD_BUGS_PER_DAY;
            int goldbugsLeft = maxGoldBugs - GS.AdsWatched.Count;
            GoldBugsRemainingLabel.text = Math.Max(0, goldbugsLeft) + "/" + maxGoldBugs;
            
            sb.Length = 0;
            sb.Append("Gold Bugs - collect more to unlock permanent upgrades!\n\n");
            sb.Append("[22FF22]");
            sb.Append(NumberFormatting.MegaFormat(Math.Max(0, goldbugsLeft)));
            sb.Append("[-] Bugs available to catch (max ");
            sb.Append("[22FF22]");
            sb.Append(NumberFormatting.MegaFormat(maxGoldBugs));
            sb.Append("[-] each day, resets in ");
            sb.Append("[22FF22]");
            TimeSpan serverTime = GameController.Instance.CurrentServerTime().TimeOfDay;
            // Seconds left in the current server day. At a server time of 18:00, TotalSeconds is
            // 64800, so 21600 seconds remain.
            double secondsUntil2359 = (86400 - serverTime.TotalSeconds);
            sb.Append(SBUtils.FormatSecondsAsTimeString(secondsUntil2359));
            sb.Append("[-]).");
                
            GoldBugsRemainingLabel.transform.parent.GetComponentInChildren<TooltipTool>().TooltipText = sb.ToString();
        } else {
            GoldBugUI.SetActive(false);
        }
    }

    public void OpenGoldBugUpgradesUI() {
        // The GoldBugUpgradesPanel field itself serves as the pool prefab; the opened instance is
        // not kept here.
        GoldBugUpgradesPanel.GetPooledInstance<GoldBugUpgradesPanel>(GlobalOverlayUI);
    }

    public void ToggleUnitSkin() {
        AudioController.PlaySelectSFX();
        CurrentScreenController?.ToggleUnitSkin();
    }

    public UIAtlas AtlasForUIAtlasType(UI_ATLAS atlas) {
        // Maps the enum to one of the three assigned atlases; any other value throws
        // ArgumentOutOfRangeException.
        switch (atlas) {
            case UI_ATLAS.ONE:
                return UIAtlas;
            case UI_ATLAS.TWO:
                return UI2Atlas;
            case UI_ATLAS.PIXEL_PERFECT:
                return PixelPerfectAtlas;
            default:
                throw new ArgumentOutOfRangeException(nameof(atlas), atlas, null);
        }
    }
    
    public void TestFunc()
    {
        // Finds the selected item controller and casts its unit to InvasionUnitItem. This throws
        // if nothing matches or if the selected unit is not an invasion unit, and then sets its
        // DefeatedOrUpgradedCount to 1.
        var item = CurrentScreenController.ScreenItemControllers.Find(i => i.ItemIndex == CurrentScreenController.SelectedItemIndex);
        InvasionUnitItem invaler = (InvasionUnitItem)item.UnitItem;
        invaler.DefeatedOrUpgradedCount = 1;
    }

    /// <summary>
    /// Coroutine that resets the war cry timer and spawns up to 20 waves, one per second. It stops
    /// early when the looked-up invasion unit's count reaches 0 or no invasion is active. If no
    /// unit matches the active type, it exits before touching the timer.
    /// </summary>
    public IEnumerator _SpawnWarCryBugs() {
        int count = 20;
        InvasionUnitItem bug = GS.InvasionUnits.Find(i => i.UnitType == GS.ActiveInvasionUnitType);
        if (bug == null) yield break;
        
        GS.WarCryTimeRemaining = Constants.WAR_CRY_DEFAULT_TIME;

        while (count > 0 && bug.Count > 0 && GS.ActiveInvasionUnitType != INVASION_UNIT_TYPE.NONE) {
            SpawnInvasionBug();
            yield return Yielders.WaitFor(1);
            count--;
        }
    }

    public void SpawnInvasionBug() {
        // No bug is spawned while any active CloseablePanel exists or a tutorial dialog sequence
        // is running. During the war cry loop these skipped waves still count toward the 20.
        CloseablePanel openPanel = FindObjectOfType<CloseablePanel>();
        if (openPanel != null) return;
        if (Singleton<TutorialController>.Instance.CurrentDialogSequence != DIALOG_SEQUENCE.NONE) return;
        
        InvasionUnitData id = GameData.InvasionUnits.Find(i => i.UnitType == GS.ActiveInvasionUnitType);
        // Owning one particular store purchase doubles the bugs per wave from 1 to 2, each
        // initialized from the same invasion data.
        int imax = GS.PurchaseItemOwned("com.britelix.swarmsimulator.packchallengecrusher") ? 2 : 1;
        for (int i = 0; i < imax; i++) {
            InvasionBugController ibc = InvasionBugControllerPrefab.GetPooledInstance<InvasionBugController>(GlobalOverlayUI);
            ibc.InitWithInvasionUnitData(id);
        }
    }
}
