/*
 * Drives the energy screen: it lists the unlocked energy units as pooled grid items and, once one
 * is selected, builds that unit's action buttons, info text and affordability display. The unit
 * types fall into groups handled by parallel switches: stored energy, crystals (thaw and fuse),
 * the nexus (bought one at a time at rising meat, energy and larvae cost), hatchable nightbugs,
 * lepidoptera and bats (energy plus larvae, scaled by the entomologist bonus), and abilities that
 * spend a fixed energy amount per cast. ItemSelected must run first, because it sets the selected
 * item, its data and the cached multipliers that every UI and purchase method reads. Purchases
 * change shared state in GS, refresh the cached multipliers where needed and then ask the global
 * UI to redraw.
 */
using System;
using UnityEngine;
using System.Linq;
using GameSparks.Core;
using Quadruple;

/// <summary>
/// Screen controller for energy units; it relies on the base class for the shared StringBuilder sb,
/// the button controller fields, selection state and the entomologistBonus factor.
/// </summary>
public class EnergyScreenController : ScreenController {
	/// <summary>
	/// Prefab that each grid entry is taken from through the pool and parented under the global
	/// screen items grid.
	/// </summary>
	public EnergyScreenItemController ScreenItemControllerPrefab;
    /// <summary>
    /// Currently selected unit and its data; both are set in ItemSelected and are read without null
    /// checks by the button and label methods, so those must only run after a selection.
    /// </summary>
    private EnergyUnitItem selectedUnitItem;
    private EnergyUnitData selectedUnitData;
    /// <summary>
    /// Multipliers snapshotted by UpdateCachedBenefits so the label text and ability casts do not
    /// query the unit lists on every redraw; they go stale whenever the underlying counts change
    /// and must be refreshed after purchases.
    /// </summary>
    private Quad cachedBatBenefit, cachedLepidopteraBenefit, cachedNightbugBenefit, cachedNexusBenefit,
        cachedBatMutationBenefit, cachedBatShardBenefit, cachedNightbugShardBenefit,
        cachedLepidopteraMutationBenefit, cachedLepidopteraShardBenefit, cachedCloneLarvaeMutationBenefit,
        cachedSwarmwarpMutationBenefit, cachedRushMutationBenefit;

    /// <summary>
    /// Adds one grid item per unlocked energy unit; locked units get no entry until AddScreenItem
    /// is called for them later.
    /// </summary>
    protected override void AddScreenItems() {
        foreach (var energyItem in GS.EnergyUnits) {
            if (energyItem.Unlocked) {
                // Passing false skips the grid reposition for each item, so the grid is not relaid
                // out once per unit while the list is being filled.
                AddScreenItem(energyItem, false);
            }
        }
        // The base implementation runs after every item has been added.
        base.AddScreenItems();
    }

    /// <summary>
    /// Creates and registers a grid item for one unit, naming its GameObject with a group prefix
    /// and the zero-padded type number; repositionGrid defaults to true for a single late addition.
    /// </summary>
    private void AddScreenItem(EnergyUnitItem ui, bool repositionGrid = true) {
        // Duplicate guard: a unit that already has a controller is ignored, so calling this again
        // for an existing unit is harmless.
        if (ScreenItemControllers.Find(i => i.UnitItem == ui) != null) {
            return;
        }
        // Takes an instance from the pool rather than instantiating, parented to the shared grid
        // transform.
        var sic = ScreenItemControllerPrefab.GetPooledInstance<EnergyScreenItemController>(Singleton<GlobalUIController>.Instance.ScreenItemsGrid.transform);
        // Formats the enum value to three digits, so type 7 becomes "007" and type 12 becomes
        // "012", which keeps names the same length for string comparison.
        var prefix = ((int) ui.UnitType).ToString("d3");
        // Prefixes "1." for energy, crystal and nexus, "2." for abilities and "3." for hatchable
        // units, so a type 7 ability is named "2.007" and every group-1 name compares lower than
        // every group-2 name.
        switch (ui.UnitType) {
            case ENERGY_UNIT_TYPE.NEXUS:
            case ENERGY_UNIT_TYPE.ENERGY:
            case ENERGY_UNIT_TYPE.CRYSTAL: {
                prefix = "1." + prefix;
                break;
            }
            case ENERGY_UNIT_TYPE.NIGHTBUG:
            case ENERGY_UNIT_TYPE.LEPIDOPTERA:
            case ENERGY_UNIT_TYPE.BAT: {
                prefix = "3." + prefix;
                break;
            }
            case ENERGY_UNIT_TYPE.LARVA_RUSH:
            case ENERGY_UNIT_TYPE.SWARMWARP:
            case ENERGY_UNIT_TYPE.MEAT_RUSH:
            case ENERGY_UNIT_TYPE.TERRITORY_RUSH:
            case ENERGY_UNIT_TYPE.CLONE_LARVAE:
            case ENERGY_UNIT_TYPE.HOUSE_OF_MIRRORS: {
                prefix = "2." + prefix;
                break;
            }
            // Any unit type not listed above throws, so adding a new energy unit type requires a
            // case here and in the other switches.
            default:
                throw new ArgumentOutOfRangeException();
        }
        
        // The computed prefix replaces the pooled object's previous name.
        sic.gameObject.name = prefix;
        ScreenItemControllers.Add(sic);
        sic.InitWithUnitItem(ui, this);
        // Only single late additions relayout the grid; the bulk path in AddScreenItems passes
        // false.
        if (repositionGrid) {
            Singleton<GlobalUIController>.Instance.ScreenItemsGrid.Reposition();
        }
    }

    #region SCREEN ITEM INTERACTION

    /// <summary>
    /// Captures the selected unit and its data from the base class's selected controller, refreshes
    /// the cached multipliers, then lets the base continue; the casts assume only energy unit items
    /// appear on this screen.
    /// </summary>
    protected override void ItemSelected() {
        selectedUnitItem = (EnergyUnitItem)selectedScreenItemController.UnitItem;
        selectedUnitData = (EnergyUnitData)selectedUnitItem.UnitData;
        // This must run before the base call, because the base selection flow can go on to build
        // buttons and labels that read the cached multipliers.
        UpdateCachedBenefits();
        base.ItemSelected();
    }
    /// <summary>
    /// Starts from the base buttons and then removes what does not apply: the progress bar exists
    /// only for stored energy, and the left and right buttons only for crystals.
    /// </summary>
    protected override void SetScreenActionButtons () {
        base.SetScreenActionButtons();
        // RemoveProgressButtonController takes the field by ref so it can clear the reference
        // itself; later code then checks ProgressButtonController for null.
        if (selectedUnitItem.UnitType != ENERGY_UNIT_TYPE.ENERGY) {
            RemoveProgressButtonController(ref ProgressButtonController);
        }
        // Left and right buttons are kept only for crystals, which use them for fuse and thaw.
        if (selectedUnitItem.UnitType != ENERGY_UNIT_TYPE.CRYSTAL) {
            RemoveActionButtonController(ref LeftActionButtonController);
            RemoveActionButtonController(ref RightActionButtonController);    
        }
        switch (selectedUnitItem.UnitType) {
            case ENERGY_UNIT_TYPE.ENERGY: {
                RemoveActionButtonController(ref MidActionButtonController);
                // Stored energy has no buy action; its middle slot becomes a progress bar, and
                // pressing it jumps to another screen item through BuyMoreEnergyButtonPressed.
                AddProgressButtonController(ref ProgressButtonController, SCREEN_BUTTON_POSITION.MID, BuyMoreEnergyButtonPressed);
                ProgressButtonController.InitWithDetails(null, selectedUnitData.Name, "All your stored energy, thaw crystals to instantly refill.", "energy", "energy");
                break;
            }
            case ENERGY_UNIT_TYPE.NEXUS: {
                // The nexus buy button is only built once the energy screen is unlocked;
                // UpdateBuyButtonUI checks the same flag before touching the button.
                if (GS.EnergyScreenUnlocked) {
                    UpdateNexusBuyButton();
                }
                break;
            }
            case ENERGY_UNIT_TYPE.CRYSTAL: {
                RemoveActionButtonController(ref MidActionButtonController);
                // Thaw goes on the right and fuse on the left, and each routes through a
                // confirmation panel before any state changes.
                AddActionButtonController(ref RightActionButtonController, SCREEN_BUTTON_POSITION.RIGHT, ConfirmThawCrystal, false);
                RightActionButtonController.InitWithDetails(GS.Energy.UnitData.BuyVerb, null, 
                    GS.Energy.UnitData.AssetName, "Thaw crystals to instantly regenerate Energy.", 
                    GS.Energy.UnitData.AssetName, selectedUnitData.AssetName);
                AddActionButtonController(ref LeftActionButtonController, SCREEN_BUTTON_POSITION.LEFT, ConfirmFuseCrystal, false);
                LeftActionButtonController.InitWithDetails("Fuse", null, 
                    GS.Energy.UnitData.AssetName, "Fuse crystals to permanently raise the stored Energy capacity.", 
                    null, selectedUnitData.AssetName);
                break;
            }
            case ENERGY_UNIT_TYPE.NIGHTBUG:
            case ENERGY_UNIT_TYPE.LEPIDOPTERA:
            case ENERGY_UNIT_TYPE.BAT: {
                // Hatchable units share one middle button whose cost lines list energy and larvae,
                // matching the two costs deducted in AttemptEnergyUnitBuy.
                AddActionButtonController(ref MidActionButtonController, SCREEN_BUTTON_POSITION.MID, BuyButtonPressed);
                MidActionButtonController.InitWithDetails(selectedUnitData.BuyVerb, null, selectedUnitData.AssetName,
                    $"Trade energy and larvae to {selectedUnitData.BuyVerb} {selectedUnitData.Plural}.",
                    selectedUnitData.AssetName, GS.Energy.UnitData.AssetName, GS.Larvae.UnitData.AssetName);
                break;
            }
            case ENERGY_UNIT_TYPE.LARVA_RUSH:
            case ENERGY_UNIT_TYPE.SWARMWARP:
            case ENERGY_UNIT_TYPE.MEAT_RUSH:
            case ENERGY_UNIT_TYPE.TERRITORY_RUSH:
            case ENERGY_UNIT_TYPE.CLONE_LARVAE:
            case ENERGY_UNIT_TYPE.HOUSE_OF_MIRRORS: {
                // Abilities list only energy as a cost, since AttemptAbilityUse spends nothing
                // else.
                AddActionButtonController(ref MidActionButtonController, SCREEN_BUTTON_POSITION.MID, BuyButtonPressed, true);
                MidActionButtonController.InitWithDetails(selectedUnitData.BuyVerb, null, selectedUnitData.AssetName,
                    $"Use energy to power your {selectedUnitData.Plural}.",
                    selectedUnitData.AssetName, GS.Energy.UnitData.AssetName);
                break;
            }
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    /// <summary>
    /// Selects the screen item at index 2 of the list; this depends on the order in which the items
    /// are held.
    /// </summary>
    private void BuyMoreEnergyButtonPressed() {
        SelectScreenItemController(2);
    }

    /// <summary>
    /// Builds or re-initialises the nexus button text for the next purchase; addButton is false
    /// when the button already exists and only its details need updating after a purchase.
    /// </summary>
    private void UpdateNexusBuyButton(bool addButton = true) {
        // At or above the nexus limit the middle button is removed, which is why UpdateBuyButtonUI
        // returns early at the limit.
        if (selectedUnitItem.Count < Constants.MAX_NUMBER_OF_NEXUS) {
            // The text tracks which costs apply to the next nexus: meat only for the first, meat
            // and energy for the second, and all three resources for counts 2 to 4, matching the
            // cost switches in UpdateBuyButtonUI and AttemptNexusBuy.
            switch ((int)selectedUnitItem.Count) {
                case 0: {
                    if (addButton) {
                        AddActionButtonController(ref MidActionButtonController, SCREEN_BUTTON_POSITION.MID, BuyButtonPressed, true, false);
                    }
                    MidActionButtonController.InitWithDetails(selectedUnitData.BuyVerb, null, selectedUnitData.AssetName,
                        "Trade meat to unlock your first nexus. Nexus generate energy that can be used to perform powerful abilities.",
                        selectedUnitData.AssetName, GS.Meat.UnitData.AssetName);
                    break;
                }
                case 1: {
                    if (addButton) {
                        AddActionButtonController(ref MidActionButtonController, SCREEN_BUTTON_POSITION.MID, BuyButtonPressed, true, false);
                    }
                    MidActionButtonController.InitWithDetails(selectedUnitData.BuyVerb, null, selectedUnitData.AssetName,
                        "Trade meat and energy to unlock another nexus to boost energy generation.",
                        selectedUnitData.AssetName, GS.Meat.UnitData.AssetName, GS.Energy.UnitData.AssetName);
                    break;
                }
                case 2:
                case 3:
                case 4: {
                    if (addButton) {
                        AddActionButtonController(ref MidActionButtonController, SCREEN_BUTTON_POSITION.MID, BuyButtonPressed, true, false);
                    }
                    MidActionButtonController.InitWithDetails(selectedUnitData.BuyVerb, null, selectedUnitData.AssetName,
                        "Trade meat, energy and larvae to unlock another nexus to boost energy generation.",
                        selectedUnitData.AssetName, GS.Meat.UnitData.AssetName, GS.Energy.UnitData.AssetName, GS.Larvae.UnitData.AssetName);
                    break;
                }
            }
        } else {
            RemoveActionButtonController(ref MidActionButtonController);
        }
    }

    /// <summary>
    /// While the energy screen is locked, the title is fixed to "Energy" with an empty description
    /// instead of the selected unit's own title.
    /// </summary>
    public override void SetScreenTitleAndDescription() {
        if (!GS.EnergyScreenUnlocked) {
            Singleton<GlobalUIController>.Instance.SetScreenTitleAndDescription("Energy", string.Empty);    
        } else {
            base.SetScreenTitleAndDescription();
        }
        
    }
    #endregion

    #region UI UPDATE

    /// <summary>
    /// Returns false and updates nothing when the base refuses or no item is selected yet; the
    /// three updaters below all dereference selectedUnitItem.
    /// </summary>
    public override bool UpdateScreenUI() {
        if (!base.UpdateScreenUI() || selectedUnitItem == null) {
            return false;
        }
        UpdateScreenInfoLabels();
        UpdateBuyButtonUI();
        UpdateProgressButtonUI();
        return true;
    }

    /// <summary>
    /// Builds two pieces of text in the shared sb: first the unit-count line, then the info body,
    /// which is appended in two switches and published at the end. Nothing is built while the
    /// energy screen is locked.
    /// </summary>
    protected override void UpdateScreenInfoLabels() {
        if (GS.EnergyScreenUnlocked) {
            // Clears any text left in the shared builder by earlier callers.
            sb.Length = 0;
            switch (selectedUnitItem.UnitType) {
                case ENERGY_UNIT_TYPE.ENERGY: {
                    sb.Append("[22FF22]");
                    sb.Append(NumberFormatting.MegaFormat(selectedUnitItem.Count, true, true));
                    sb.Append("[-] ");
                    sb.Append(selectedUnitItem.Count == 1 ? selectedUnitItem.UnitData.Name : selectedUnitItem.UnitData.Plural);
                    sb.Append(" stored");
                    Singleton<GlobalUIController>.Instance.SetScreenUnitCount(sb.ToString());
                    // The count line has been published, so the builder is cleared; the "Capped
                    // at" text started next carries on into the second switch as part of the info
                    // body.
                    sb.Length = 0;
                    
                    sb.Append("Capped at ");
                    sb.Append("[22FF22]");
                    sb.Append(NumberFormatting.MegaFormat(GS.Energy.CachedUnitCap, true, false));
                    sb.Append("[-].");
                    
                    // The fused-crystal stat doubles as the number of fused crystals and is
                    // multiplied by the per-crystal raise below; FuseCrystal increments it.
                    var amountFromFusedCrystals = GS.PlayerStats[(int) PLAYER_STAT_TYPE.CRYSTALS_FUSED];
                    // Counts invasion units that have been defeated or upgraded at least once and
                    // whose resource type is energy, then multiplies by the storage granted per
                    // such unit; for example, 3 matching units give 3 times that constant.
                    var amountFromSwarmLords = GS.InvasionUnits
                        .Where(i => i.DefeatedOrUpgradedCount > 0 &&
                                    ((InvasionUnitData) i.UnitData).ResourceType == RESOURCE_TYPE.ENERGY).Count() * Constants.ENERGY_STORAGE_PER_ENERGY_SWARM_LORD_DEFEATED;
                    // The cap breakdown only appears when some modifier is active; otherwise only
                    // the "Capped at" line is shown.
                    if (cachedNightbugBenefit > 1 || amountFromFusedCrystals > 0 || amountFromSwarmLords > 0) {
                        sb.Append("\n    ");
                        sb.Append("[22FF22]");
                        sb.Append(NumberFormatting.MegaFormat(Constants.DEFAULT_MAX_ENERGY, false));
                        sb.Append("[-] default");
                        if (cachedNightbugBenefit > 1) {
                            sb.Append("\n    ");
                            sb.Append("[22FF22]");
                            sb.Append("x");
                            sb.Append(NumberFormatting.MegaFormat(cachedNightbugBenefit * cachedNightbugShardBenefit, false));
                            sb.Append("[-] from nightbugs");
                        }
                        if (amountFromFusedCrystals > 0) {
                            sb.Append("\n    ");
                            sb.Append("[22FF22]");
                            sb.Append("+");
                            sb.Append(NumberFormatting.MegaFormat(amountFromFusedCrystals * Constants.ENERGY_CAP_RAISE_PER_FUSED_CRYSTAL, false));
                            sb.Append("[-] from fusing crystals");
                        }
                        if (amountFromSwarmLords > 0) {
                            sb.Append("\n    ");
                            sb.Append("[22FF22]");
                            sb.Append("+");
                            sb.Append(NumberFormatting.MegaFormat(amountFromSwarmLords, false));
                            sb.Append("[-] from defeating Swarm Lords");
                        }
                    }
                    break;
                }
                case ENERGY_UNIT_TYPE.NEXUS:
                case ENERGY_UNIT_TYPE.CRYSTAL:
                case ENERGY_UNIT_TYPE.NIGHTBUG:
                case ENERGY_UNIT_TYPE.LEPIDOPTERA:
                case ENERGY_UNIT_TYPE.BAT: {
                    sb.Append("You own ");
                    sb.Append("[22FF22]");
                    sb.Append(NumberFormatting.MegaFormat(selectedUnitItem.Count, true, true));
                    sb.Append("[-] ");
                    sb.Append(selectedUnitItem.Count == 1 ? selectedUnitItem.UnitData.Name : selectedUnitItem.UnitData.Plural);
                    Singleton<GlobalUIController>.Instance.SetScreenUnitCount(sb.ToString());
                    // The builder is cleared so the second switch starts the info body from
                    // scratch for these types.
                    sb.Length = 0;
                    break;
                }
                case ENERGY_UNIT_TYPE.LARVA_RUSH: {
                    // Abilities have no owned count, so the count line is blanked and their info
                    // body begins here, without clearing, and continues in the second switch.
                    Singleton<GlobalUIController>.Instance.SetScreenUnitCount(string.Empty);
                    sb.Append("Each ");
                    sb.Append(selectedUnitData.BuyVerb);
                    sb.Append(" adds ");
                    sb.Append("[22FF22]");
                    // Benefit() is treated as seconds of production and formatted as time. The bat
                    // factors apply only when the base bat benefit exceeds 1, so bat mutation and
                    // shard bonuses do nothing without bats. Example: Benefit 60, rush mutation 1
                    // and bat product 1.5 give 90 seconds.
                    var amountToRush = selectedUnitItem.Benefit() * cachedRushMutationBenefit;
                    // This bat condition matches AttemptAbilityUse, so the preview and the actual
                    // gain use the same formula.
                    if (cachedBatBenefit > 1) {
                        amountToRush = amountToRush * cachedBatBenefit * cachedBatMutationBenefit * cachedBatShardBenefit;
                    }
                    sb.Append(SBUtils.FormatSecondsAsTimeString((double) amountToRush));
                    sb.Append("[-] of larvae production instantly (");
                    sb.Append("[22FF22]");
                    sb.Append("+");
                    sb.Append(NumberFormatting.MegaFormat(amountToRush * GS.Larvae.TotalProductionPerSecond, false));
                    sb.Append("[-] larvae).");
                    break;
                }
                case ENERGY_UNIT_TYPE.SWARMWARP: {
                    Singleton<GlobalUIController>.Instance.SetScreenUnitCount(string.Empty);
                    sb.Append("Each ");
                    sb.Append(selectedUnitData.BuyVerb);
                    sb.Append(" will skip your swarm ");
                    sb.Append("[22FF22]");
                    var amountToRush = selectedUnitItem.Benefit() * cachedSwarmwarpMutationBenefit;
                    if (cachedBatBenefit > 1) {
                        amountToRush = amountToRush * cachedBatBenefit * cachedBatMutationBenefit * cachedBatShardBenefit;
                    }
                    sb.Append(SBUtils.FormatSecondsAsTimeString((double) amountToRush));
                    sb.Append("[-] forward in time.");
                    break;
                }
                case ENERGY_UNIT_TYPE.MEAT_RUSH: {
                    Singleton<GlobalUIController>.Instance.SetScreenUnitCount(string.Empty);
                    sb.Append("Each ");
                    sb.Append(selectedUnitData.BuyVerb);
                    sb.Append(" adds ");
                    sb.Append("[22FF22]");
                    var amountToRush = selectedUnitItem.Benefit() * cachedRushMutationBenefit;
                    if (cachedBatBenefit > 1) {
                        amountToRush = amountToRush * cachedBatBenefit * cachedBatMutationBenefit * cachedBatShardBenefit;
                    }
                    sb.Append(SBUtils.FormatSecondsAsTimeString((double) amountToRush));
                    sb.Append("[-] of meat production instantly (");
                    sb.Append("[22FF22]");
                    sb.Append("+");
                    sb.Append(NumberFormatting.MegaFormat(amountToRush * GS.Meat.TotalProductionPerSecond, false));
                    sb.Append("[-] meat).");
                    break;
                }
                case ENERGY_UNIT_TYPE.TERRITORY_RUSH: {
                    Singleton<GlobalUIController>.Instance.SetScreenUnitCount(string.Empty);
                    sb.Append("Each ");
                    sb.Append(selectedUnitData.BuyVerb);
                    sb.Append(" adds ");
                    sb.Append("[22FF22]");
                    var amountToRush = selectedUnitItem.Benefit() * cachedRushMutationBenefit;
                    if (cachedBatBenefit > 1) {
                        amountToRush = amountToRush * cachedBatBenefit * cachedBatMutationBenefit * cachedBatShardBenefit;
                    }
                    sb.Append(SBUtils.FormatSecondsAsTimeString((double) amountToRush));
                    sb.Append("[-] of territory production instantly (");
                    sb.Append("+");
                    sb.Append("[22FF22]");
                    sb.Append(NumberFormatting.MegaFormat(amountToRush * GS.Territory.TotalProductionPerSecond, false));
                    sb.Append("[-] territory).");
                    break;
                }
                case ENERGY_UNIT_TYPE.CLONE_LARVAE: {
                    Singleton<GlobalUIController>.Instance.SetScreenUnitCount(string.Empty);
                    // Mirrors the cast formula in AttemptAbilityUse: the clone cap is 100000 times
                    // Benefit times larvae per second times the clone mutation, with the bat
                    // factors applied only when bats are active. Example: Benefit 1 and 2 larvae
                    // per second give a cap of 200000 before mutations.
                    var maxLarvae = 100000 * selectedUnitItem.Benefit() * GS.Larvae.TotalProductionPerSecond *
                                    cachedCloneLarvaeMutationBenefit;
                    if (cachedBatBenefit > 1) {
                        maxLarvae = maxLarvae * cachedBatBenefit * cachedBatMutationBenefit * cachedBatShardBenefit;
                    }
                    // Counts free larvae plus protoplasm-stage larvae, and a cast clones at most
                    // this many, which the text describes as including cocoons.
                    var totalLarvaeCount = GS.Larvae.Count + GS.LarvaeUnits[(int) LARVAE_UNIT_TYPE.PROTOPLASM].Count;
                    sb.Append("You produce ");
                    sb.Append("[22FF22]");
                    sb.Append(NumberFormatting.MegaFormat(GS.Larvae.TotalProductionPerSecond, false));
                    sb.Append("[-] larvae per second, allowing you to clone up to ");
                    sb.Append("[22FF22]");
                    sb.Append(NumberFormatting.MegaFormat(maxLarvae, false));
                    sb.Append("[-] larvae.\nYou currently have ");
                    sb.Append("[22FF22]");
                    sb.Append(NumberFormatting.MegaFormat(totalLarvaeCount, true, false));
                    sb.Append("[-] larvae (including cocoons).\n");
                    sb.Append("Using ");
                    sb.Append(selectedUnitData.Name);
                    sb.Append(" once will create ");
                    sb.Append("[22FF22]");
                    // The shown result is the smaller of cap and current total; for example, a cap
                    // of 200000 with 50000 larvae creates 50000.
                    sb.Append(NumberFormatting.MegaFormat(Quad.Min(maxLarvae, totalLarvaeCount), false));
                    sb.Append("[-] new larvae.");
                    break;
                }
                case ENERGY_UNIT_TYPE.HOUSE_OF_MIRRORS: {
                    Singleton<GlobalUIController>.Instance.SetScreenUnitCount(string.Empty);
                    sb.Append("Each ");
                    sb.Append(selectedUnitData.BuyVerb);
                    sb.Append(" multiplies your armies by ");
                    sb.Append("[22FF22]");
                    var mirrorsBenefit = selectedUnitItem.Benefit();
                    sb.Append(NumberFormatting.MegaFormat(mirrorsBenefit));
                    sb.Append("x[-] instantly.");
                    break;
                }
                default:
                    throw new ArgumentOutOfRangeException();
            }
            // The second switch appends the rest of the info body: production breakdowns, per-unit
            // output, crystal rates, multiplier breakdowns or ability costs.
            switch (selectedUnitItem.UnitType) {
                case ENERGY_UNIT_TYPE.ENERGY: {
                    sb.Append("\nYou earn ");
                    sb.Append("[22FF22]");
                    sb.Append(NumberFormatting.MegaFormat(selectedUnitItem.TotalProductionPerSecond, false, true));
                    sb.Append("[-] ");
                    sb.Append(selectedUnitItem.UnitData.Name);
                    sb.Append(" per second.");
                    
                    // The production breakdown appears when there is positive production, and also
                    // when HFLDrain is exactly 1, which the drain line below renders as -100%.
                    if (selectedUnitItem.TotalProductionPerSecond > 0 || GS.HFLDrain == 1) {
                        sb.Append("\n    ");
                        sb.Append("[22FF22]");
                        sb.Append(NumberFormatting.MegaFormat(cachedNexusBenefit, false));
                        sb.Append("/s[-] from nexus");
                        if (cachedLepidopteraBenefit > 1) {
                            sb.Append("\n    ");
                            sb.Append("[22FF22]");
                            sb.Append("x");
                            sb.Append(NumberFormatting.MegaFormat(cachedLepidopteraBenefit * cachedLepidopteraMutationBenefit * cachedLepidopteraShardBenefit, false));
                            sb.Append("[-] from lepidoptera");
                        }
                        // Each of two owned purchase items adds its own fixed x2 line to the
                        // breakdown; only the text is built here.
                        if (GS.PurchaseItemOwned("com.britelix.swarmsimulator.packarcaneamplifier")) {
                            sb.Append("\n    ");
                            sb.Append("[22FF22]");
                            sb.Append("x2[-] from arcane amplifier");
                        }
                        if (GS.PurchaseItemOwned("com.britelix.swarmsimulator.packnoads")) {
                            sb.Append("\n    ");
                            sb.Append("[22FF22]");
                            sb.Append("x2[-] from no ads pack");
                        }
                        // HFLDrain is a fraction rendered as a percentage, so 0.25 reads "-25%".
                        if (GS.HFLDrain > 0) {
                            sb.Append("\n    ");
                            sb.Append("[22FF22]");
                            sb.Append("-");
                            sb.Append(NumberFormatting.MegaFormat((GS.HFLDrain * 100), true));
                            sb.Append("%[-] for recharging the HFL");
                        }
                    }
                    break;
                }
                case ENERGY_UNIT_TYPE.NEXUS: {
                    sb.Append("Each produces ");
                    sb.Append("[22FF22]");
                    sb.Append(NumberFormatting.MegaFormat(selectedUnitItem.SingleProductionPerSecond, false));
                    sb.Append("[-] ");
                    sb.Append(GS.Energy.UnitData.Name);
                    sb.Append(" per second.");
                    // The elixir lines appear only while the nexus elixir has time remaining.
                    if (selectedUnitItem.ElixirItem.Duration > 0) {
                        sb.Append("\n    ");
                        sb.Append("[22FF22]");
                        sb.Append(NumberFormatting.MegaFormat(Constants.DEFAULT_ENERGY_PER_SECOND, false));
                        sb.Append("/s[-] default");
                        sb.Append("\n    ");
                        sb.Append("[22FF22]");
                        sb.Append("x");
                        sb.Append(selectedUnitItem.ElixirItem.ElixirData.ElixirBenefit);
                        sb.Append("[-] bonus from ");
                        sb.Append(selectedUnitItem.ElixirItem.ElixirData.ElixirName);
                        sb.Append(" elixir.");
                    }
                    // The total line is skipped when the combined production is zero.
                    if (selectedUnitItem.TotalProductionPerSecond > 0) {
                        sb.Append("\nIn total, they produce ");
                        sb.Append("[22FF22]");
                        sb.Append(NumberFormatting.MegaFormat(selectedUnitItem.TotalProductionPerSecond, false));
                        sb.Append("[-] ");
                        sb.Append(GS.Energy.UnitData.Name);
                        sb.Append(" per second.");
                    }
                    break;
                }
                case ENERGY_UNIT_TYPE.CRYSTAL: {
                    sb.Append("Fusing ");
                    sb.Append("[22FF22]");
                    sb.Append(1);
                    sb.Append("[-] ");
                    sb.Append(selectedUnitItem.UnitData.Name);
                    sb.Append(" will raise the energy cap by ");
                    sb.Append("[22FF22]");
                    sb.Append(Constants.ENERGY_CAP_RAISE_PER_FUSED_CRYSTAL);
                    sb.Append("[-].\n");
                    sb.Append("Thawing ");
                    sb.Append("[22FF22]");
                    sb.Append(1);
                    sb.Append("[-] ");
                    sb.Append(selectedUnitItem.UnitData.Name);
                    sb.Append(" will recharge ");
                    sb.Append("[22FF22]");
                    sb.Append(Constants.ENERGY_FROM_THAWING);
                    sb.Append("[-] ");
                    sb.Append(GS.Energy.UnitData.Name);
                    sb.Append(".");
                    break;
                }
                case ENERGY_UNIT_TYPE.NIGHTBUG: {
                    // Nightbug text appears only once their benefit exceeds 1; the headline
                    // multiplies the base benefit by the shard bonus, for example 2 times 1.5
                    // reads "3x".
                    if (cachedNightbugBenefit > 1) {
                        sb.Append("Your ");
                        sb.Append(selectedUnitData.Plural);
                        sb.Append(" increase energy stores by ");
                        sb.Append("[22FF22]");
                        sb.Append(NumberFormatting.MegaFormat(cachedNightbugBenefit * cachedNightbugShardBenefit, false));
                        sb.Append("x[-].");
                        if (cachedNightbugShardBenefit > 1) {
                            sb.Append("\n    ");
                            sb.Append("[22FF22]");
                            sb.Append(NumberFormatting.MegaFormat(cachedNightbugBenefit, false));
                            sb.Append("x[-] base");
                        }
                        sb.Append("\nHatching more can raise this to a maximum of 6x.");
                        if (cachedNightbugShardBenefit > 1) {
                            sb.Append("\n    ");
                            sb.Append("[22FF22]");
                            sb.Append("x");
                            sb.Append(NumberFormatting.MegaFormat(cachedNightbugShardBenefit, false));
                            sb.Append("[-] carapace shard bonus");
                        }
                    }
                    break;
                }
                case ENERGY_UNIT_TYPE.LEPIDOPTERA: {
                    // The headline multiplies base, shard and mutation bonuses; the "base" line
                    // appears only when one of the extra bonuses is above 1, so it differs from
                    // the headline.
                    if (cachedLepidopteraBenefit > 1) {
                        sb.Append("Your ");
                        sb.Append(selectedUnitData.Plural);
                        sb.Append(" generate ");
                        sb.Append("[22FF22]");
                        sb.Append(NumberFormatting.MegaFormat(cachedLepidopteraBenefit * cachedLepidopteraShardBenefit * cachedLepidopteraMutationBenefit, false));
                        sb.Append("x[-] more energy.");
                        if (cachedLepidopteraMutationBenefit > 1 || cachedLepidopteraShardBenefit > 1) {
                            sb.Append("\n    ");
                            sb.Append("[22FF22]");
                            sb.Append(NumberFormatting.MegaFormat(cachedLepidopteraBenefit, false));
                            sb.Append("x[-] base");
                        }
                        sb.Append("\nHatching more can raise this to a maximum of 2x.");
                        if (cachedLepidopteraMutationBenefit > 1) {
                            sb.Append("\n    ");
                            sb.Append("[22FF22]");
                            sb.Append("x");
                            sb.Append(NumberFormatting.MegaFormat(cachedLepidopteraMutationBenefit, false));
                            sb.Append("[-] from mutation");
                        }
                        if (cachedLepidopteraShardBenefit > 1) {
                            sb.Append("\n    ");
                            sb.Append("[22FF22]");
                            sb.Append("x");
                            sb.Append(NumberFormatting.MegaFormat(cachedLepidopteraShardBenefit, false));
                            sb.Append("[-] carapace shard bonus");
                        }
                    }
                    break;
                }
                case ENERGY_UNIT_TYPE.BAT: {
                    // Bat text follows the same pattern: the headline is base times mutation times
                    // shard, and sub-lines list whichever bonus exceeds 1.
                    if (cachedBatBenefit > 1) {
                        sb.Append("Your ");
                        sb.Append(selectedUnitData.Plural);
                        sb.Append(" make your abilities ");
                        sb.Append("[22FF22]");
                        sb.Append(NumberFormatting.MegaFormat(cachedBatBenefit * cachedBatMutationBenefit * cachedBatShardBenefit, false));
                        sb.Append("x[-] more powerful.");
                        if (cachedBatMutationBenefit > 1 || cachedBatShardBenefit > 1) {
                            sb.Append("\n    ");
                            sb.Append("[22FF22]");
                            sb.Append(NumberFormatting.MegaFormat(cachedBatBenefit, false));
                            sb.Append("x[-] base");
                        }
                        sb.Append("\nHatching more can raise this to a maximum of 1.6x.");
                        if (cachedBatMutationBenefit > 1) {
                            sb.Append("\n    ");
                            sb.Append("[22FF22]");
                            sb.Append("x");
                            sb.Append(NumberFormatting.MegaFormat(cachedBatMutationBenefit, false));
                            sb.Append("[-] from mutation");
                        }
                        if (cachedBatShardBenefit > 1) {
                            sb.Append("\n    ");
                            sb.Append("[22FF22]");
                            sb.Append("x");
                            sb.Append(NumberFormatting.MegaFormat(cachedBatShardBenefit, false));
                            sb.Append("[-] carapace shard bonus");
                        }
                    }
                    break;
                }
                case ENERGY_UNIT_TYPE.LARVA_RUSH:
                case ENERGY_UNIT_TYPE.SWARMWARP:
                case ENERGY_UNIT_TYPE.MEAT_RUSH:
                case ENERGY_UNIT_TYPE.TERRITORY_RUSH:
                case ENERGY_UNIT_TYPE.CLONE_LARVAE:
                case ENERGY_UNIT_TYPE.HOUSE_OF_MIRRORS: {
                    // The "default then x from bats" breakdown is shown only when bats are active;
                    // the default value is the unmultiplied Benefit in the unit each ability uses.
                    if (selectedUnitItem.UnitType != ENERGY_UNIT_TYPE.HOUSE_OF_MIRRORS && cachedBatBenefit > 1) {
                        sb.Append("\n    ");
                        sb.Append("[22FF22]");
                        switch (selectedUnitItem.UnitType) {
                            case ENERGY_UNIT_TYPE.HOUSE_OF_MIRRORS: {
                                sb.Append("x");
                                sb.Append(NumberFormatting.MegaFormat(selectedUnitItem.Benefit(), false));
                                break;
                            }
                            case ENERGY_UNIT_TYPE.CLONE_LARVAE: {
                                // The clone default here leaves out the clone mutation, which gets
                                // its own line below, so default times the bat factor times the
                                // mutation factor equals the cap shown earlier.
                                var maxLarvae = 100000 * selectedUnitItem.Benefit() * GS.Larvae.TotalProductionPerSecond;
                                sb.Append(NumberFormatting.MegaFormat(maxLarvae, false));
                                break;
                            }
                            default: {
                                sb.Append(SBUtils.FormatSecondsAsTimeString((double) selectedUnitItem.Benefit()));
                                break;
                            }
                        }

                        sb.Append("[-] default");
                        sb.Append("\n    ");
                        sb.Append("[22FF22]");
                        sb.Append("x");
                        sb.Append(NumberFormatting.MegaFormat(cachedBatBenefit * cachedBatMutationBenefit * cachedBatShardBenefit, false));
                        sb.Append("[-] from bats");
                    }
                    // Only one mutation line is added, chosen by ability type; the three rush
                    // types share a single rush mutation.
                    if (selectedUnitItem.UnitType == ENERGY_UNIT_TYPE.CLONE_LARVAE && cachedCloneLarvaeMutationBenefit > 1) {
                        sb.Append("\n    ");
                        sb.Append("[22FF22]");
                        sb.Append("x");
                        sb.Append(NumberFormatting.MegaFormat(cachedCloneLarvaeMutationBenefit, false));
                        sb.Append("[-] from clone larvae mutation");
                    } else if (selectedUnitItem.UnitType == ENERGY_UNIT_TYPE.SWARMWARP && cachedSwarmwarpMutationBenefit > 1) {
                        sb.Append("\n    ");
                        sb.Append("[22FF22]");
                        sb.Append("x");
                        sb.Append(NumberFormatting.MegaFormat(cachedSwarmwarpMutationBenefit, false));
                        sb.Append("[-] from swarmwarp mutation");
                    } else if (selectedUnitItem.UnitType == ENERGY_UNIT_TYPE.LARVA_RUSH ||
                               selectedUnitItem.UnitType == ENERGY_UNIT_TYPE.MEAT_RUSH ||
                               selectedUnitItem.UnitType == ENERGY_UNIT_TYPE.TERRITORY_RUSH) {
                        if (cachedRushMutationBenefit > 1) {
                            sb.Append("\n    ");
                            sb.Append("[22FF22]");
                            sb.Append("x");
                            sb.Append(NumberFormatting.MegaFormat(cachedRushMutationBenefit, false));
                            sb.Append("[-] from rush mutation");
                        }
                    }
                    // Every ability ends with its per-use energy cost, the same EnergyCost that
                    // UpdateBuyButtonUI and AttemptAbilityUse divide and multiply by.
                    sb.Append("\nThis ability costs ");
                    sb.Append("[22FF22]");
                    sb.Append(NumberFormatting.MegaFormat(selectedUnitData.EnergyCost));
                    sb.Append("[-] energy per use.");
                    break;
                }
                default:
                    throw new ArgumentOutOfRangeException();
            }
            // The body is built even when the info panel is hidden, but it is only pushed to the
            // UI when an info mode is active.
            if (Singleton<GlobalUIController>.Instance.ScreenInfoMode != SCREEN_INFO_MODE.NONE) {
                Singleton<GlobalUIController>.Instance.SetScreenInfo(sb.ToString());
            }
        }
    }

    /// <summary>
    /// The shard counter is visible only for nightbugs, lepidoptera and bats, and only after the
    /// player has received shards at least once; for other types it is hidden.
    /// </summary>
    public override void UpdateShardsUI() {
        if ((selectedUnitItem.UnitType == ENERGY_UNIT_TYPE.NIGHTBUG ||
            selectedUnitItem.UnitType == ENERGY_UNIT_TYPE.LEPIDOPTERA ||
            selectedUnitItem.UnitType == ENERGY_UNIT_TYPE.BAT) &&
            GS.PlayerStats[(int) PLAYER_STAT_TYPE.SHARDS_RECEIVED] > 0) {
            Singleton<GlobalUIController>.Instance.ShardsUI.SetActive(true);
            Singleton<GlobalUIController>.Instance.ShardsCountLabel.text = NumberFormatting.MegaFormat(selectedUnitItem.Shards, true);
        } else {
            Singleton<GlobalUIController>.Instance.ShardsUI.SetActive(false);
        }
    }

    /// <summary>
    /// Updates the stored-energy progress bar, which exists only when stored energy is selected, as
    /// set up in SetScreenActionButtons.
    /// </summary>
    private void UpdateProgressButtonUI() {
        if (ProgressButtonController != null) {
            // Fill ratio is current energy over the cached cap, for example 750 of 1000 gives
            // 0.75.
            var ratio = (float) (GS.Energy.Count / selectedUnitItem.CachedUnitCap);
            sb.Length = 0;
            sb.Append(NumberFormatting.MegaFormat(GS.Energy.Count));
            sb.Append("/");
            sb.Append(NumberFormatting.MegaFormat(selectedUnitItem.CachedUnitCap, false, false));
            // Below full, the label adds the time to fill: the remaining room divided by energy
            // per second, so 250 missing at 5 per second reads as 50 seconds.
            if (ratio < 1) {
                sb.Append(" ");
                sb.Append(SBUtils.FormatSecondsAsTimeString((double) ((selectedUnitItem.CachedUnitCap - GS.Energy.Count) / GS.Energy.TotalProductionPerSecond)));
            }
            ProgressButtonController.UpdateUI(ratio, sb.ToString());
        }
    }

    /// <summary>
    /// The previous 3D unit is kept when it sits at the first background unit position; otherwise
    /// the base removal runs.
    /// </summary>
    protected override void RemovePrevious3DUnit() {
        if (currentUnitParent != null && currentUnitParent == backgroundSceneController.UnitPositions[0]) {
            return;
        }
        base.RemovePrevious3DUnit();
    }

    /// <summary>
    /// The item at index 0 shows no 3D model; every other index uses the base model lookup.
    /// </summary>
    protected override GameObject Unit3DModel(Transform parentTransform) {
        return SelectedItemIndex == 0 ? null : base.Unit3DModel(parentTransform);
    }

    /// <summary>
    /// Recomputes the costs, affordability and progress hints on the selected unit's buttons; it is
    /// called on each UI update after a selection.
    /// </summary>
    public void UpdateBuyButtonUI() {
        switch (selectedUnitItem.UnitType) {
            case ENERGY_UNIT_TYPE.ENERGY: {
                break;
            }
            case ENERGY_UNIT_TYPE.NEXUS: {
                // The nexus count is truncated to int and used as both the cost tier and the
                // exponent of the meat cost.
                var unitCount = (int) selectedUnitItem.Count;
                if (unitCount == Constants.MAX_NUMBER_OF_NEXUS) {
                    return;
                }
                // Both early returns match SetScreenActionButtons and UpdateNexusBuyButton, where
                // no middle button exists at the limit or while the screen is locked.
                if (!GS.EnergyScreenUnlocked) {
                    return;
                }
                // Meat cost grows by a factor of 1000 per nexus owned: 3.333333333333e12 for the
                // first, 3.333333333333e15 for the second and 3.333333333333e18 for the third.
                var meatCost = (Quad) (3.333333333333e+12 * Math.Pow(1000.0, unitCount));
                bool buyable;
                switch (unitCount) {
                    case 0: {
                        // The first nexus needs only meat, so buyability and the progress hint
                        // both track meat.
                        buyable = meatCost <= GS.Meat.Count;
                        MidActionButtonController.UpdateUI(new AffordableQty(1, buyable),
                            new AffordableQty(meatCost, meatCost <= GS.Meat.Count));
                        MidActionButtonController.UpdateProgress(GS.Meat.Count, meatCost, GS.Meat.TotalProductionPerSecond);
                        break;
                    }
                    case 1: {
                        var energyCost = (Quad) 625;
                        buyable = meatCost <= GS.Meat.Count && energyCost <= GS.Energy.Count;
                        MidActionButtonController.UpdateUI(new AffordableQty(1, buyable),
                            new AffordableQty(meatCost, meatCost <= GS.Meat.Count),
                            new AffordableQty(energyCost, energyCost <= GS.Energy.Count));
                        // When the nexus is unaffordable, the progress hint follows whichever
                        // resource needs more seconds to reach its cost; ties go to energy.
                        if (!buyable) {
                            // A negative value means that resource is already covered, so it loses
                            // the comparison to any shortfall.
                            var meatNeededSeconds = (meatCost - GS.Meat.Count) / GS.Meat.TotalProductionPerSecond;
                            var energyNeededSeconds = (energyCost - GS.Energy.Count) / GS.Energy.TotalProductionPerSecond;
                            if (meatNeededSeconds > energyNeededSeconds) {
                                MidActionButtonController.UpdateProgress(GS.Meat.Count, meatCost, GS.Meat.TotalProductionPerSecond);
                            } else {
                                MidActionButtonController.UpdateProgress(GS.Energy.Count, energyCost, GS.Energy.TotalProductionPerSecond);
                            }
                        } else {
                            // Passing 1 of 1 at zero rate shows a full bar once everything is
                            // affordable.
                            MidActionButtonController.UpdateProgress(1, 1, 0);
                        }
                        break;
                    }
                    default: {
                        // Energy and larvae costs for the third nexus onward: count 2 needs 2500
                        // energy and 3333333 larvae, count 3 needs 10000 and 33333330, and any
                        // higher count uses 36000 and 333333300, matching AttemptNexusBuy.
                        Quad energyCost;
                        int larvaeCost;
                        switch (unitCount) {
                            case 2: {
                                energyCost = 2500;
                                larvaeCost = 3333333;
                                break;
                            }
                            case 3: {
                                energyCost = 10000;
                                larvaeCost = 33333330;
                                break;
                            }
                            default: {
                                energyCost = 36000;
                                larvaeCost = 333333300;
                                break;
                            }
                        }
                        buyable = meatCost <= GS.Meat.Count && energyCost <= GS.Energy.Count && larvaeCost <= GS.Larvae.Count;
                        MidActionButtonController.UpdateUI(new AffordableQty(1, buyable),
                            new AffordableQty(meatCost, meatCost <= GS.Meat.Count),
                            new AffordableQty(energyCost, energyCost <= GS.Energy.Count),
                            new AffordableQty(larvaeCost, larvaeCost <= GS.Larvae.Count));
                        if (!buyable) {
                            var meatNeededSeconds = (meatCost - GS.Meat.Count) / GS.Meat.TotalProductionPerSecond;
                            var energyNeededSeconds = (energyCost - GS.Energy.Count) / GS.Energy.TotalProductionPerSecond;
                            var larvaeNeededSeconds = (larvaeCost - GS.Larvae.Count) / GS.Larvae.TotalProductionPerSecond;
                            // The hint follows the slowest resource using strict comparisons, so
                            // if meat and energy tie for slowest, the larvae branch is taken.
                            if (meatNeededSeconds > energyNeededSeconds && meatNeededSeconds > larvaeNeededSeconds) {
                                MidActionButtonController.UpdateProgress(GS.Meat.Count, meatCost, GS.Meat.TotalProductionPerSecond);
                            } else if (energyNeededSeconds > meatNeededSeconds && energyNeededSeconds > larvaeNeededSeconds) {
                                // Energy is treated as not growing while it is at or above its
                                // cap, so the hint does not promise progress the cap blocks.
                                var energyPerSecond = GS.Energy.Count >= GS.Energy.CachedUnitCap ? 0 : GS.Energy.TotalProductionPerSecond;
                                MidActionButtonController.UpdateProgress(GS.Energy.Count, energyCost, energyPerSecond);
                            } else {
                                MidActionButtonController.UpdateProgress(GS.Larvae.Count, larvaeCost, GS.Larvae.TotalProductionPerSecond);
                            }
                        } else {
                            MidActionButtonController.UpdateProgress(1, 1, 0);
                        }
                        break;
                    }
                }
                break;
            }
            case ENERGY_UNIT_TYPE.CRYSTAL: {
                // CalcThawCrystalInfo returns crystals to use at index 0 and energy gained at
                // index 1; ConfirmThawCrystal and ThawCrystal read the same layout.
                var thawInfo = CalcThawCrystalInfo();
                var energyGained = thawInfo[1];
                var crystalsNeeded = thawInfo[0];
                // Thaw shows as affordable only when the crystals are owned and some energy would
                // actually be gained, which needs room under the cap.
                var buyable = crystalsNeeded <= selectedUnitItem.Count;
                RightActionButtonController.UpdateUI(
                    new AffordableQty(energyGained, buyable && energyGained > 0), 
                    new AffordableQty(crystalsNeeded, buyable));
                // Fuse has no cap limit, so the quantity is bounded only by the crystal count and
                // the button's chosen buy quantity.
                var desired = SBUtils.DesiredGivenMaxPossible(GS.Crystal.Count, LeftActionButtonController.BuyQtyController.BuyQtyInfo);
                var energyCapGained = desired * Constants.ENERGY_CAP_RAISE_PER_FUSED_CRYSTAL;
                buyable = desired <= GS.Crystal.Count;
                LeftActionButtonController.UpdateUI(
                    new AffordableQty(energyCapGained, buyable), 
                    new AffordableQty(desired, buyable));
                break;
            }
            case ENERGY_UNIT_TYPE.NIGHTBUG:
            case ENERGY_UNIT_TYPE.LEPIDOPTERA:
            case ENERGY_UNIT_TYPE.BAT: {
                // The selector quantity is clamped against what the player can afford; the unit's
                // current count is also passed for quantity modes that depend on it.
                var maxPossible = MaxPossibleToHatch();
                var desired = SBUtils.DesiredGivenMaxPossible(maxPossible, MidActionButtonController.BuyQtyController.BuyQtyInfo, 
                    selectedUnitItem.Count);
                var energyCost = EnergyCostToHatch(desired);
                var larvaCost = LarvaeCostToHatch(desired);
                // Also requires desired above zero, so an unaffordable selection of zero is not
                // shown as buyable.
                var buyable = maxPossible >= desired && desired > 0;
                MidActionButtonController.UpdateUI(new AffordableQty(desired, buyable), 
                    new AffordableQty(energyCost, energyCost <= GS.Energy.Count), 
                    new AffordableQty(larvaCost, larvaCost <= GS.Larvae.Count));
                break;
            }
            case ENERGY_UNIT_TYPE.LARVA_RUSH:
            case ENERGY_UNIT_TYPE.SWARMWARP:
            case ENERGY_UNIT_TYPE.MEAT_RUSH:
            case ENERGY_UNIT_TYPE.TERRITORY_RUSH:
            case ENERGY_UNIT_TYPE.CLONE_LARVAE:
            case ENERGY_UNIT_TYPE.HOUSE_OF_MIRRORS: {
                // Casts affordable is energy divided by per-cast cost, rounded down; for example,
                // 250 energy at 100 per cast allows 2.
                var maxPossible = (Quad)Math.Floor((double)GS.Energy.Count / selectedUnitData.EnergyCost);
                var desired = SBUtils.DesiredGivenMaxPossible(maxPossible, MidActionButtonController.BuyQtyController.BuyQtyInfo);
                var energyCost = desired * selectedUnitData.EnergyCost;
                var buyable = GS.Energy.Count >= desired * selectedUnitData.EnergyCost;
                MidActionButtonController.UpdateUI(new AffordableQty(desired, buyable, AFFORDABLE_PREFIX_TYPE.X), new AffordableQty(energyCost, buyable));
                // While energy sits at or above its cap, the progress rate is zero, the same as in
                // the nexus hint.
                var energyPerSecond = (GS.Energy.Count >= GS.Energy.CachedUnitCap) ? 0 : GS.Energy.TotalProductionPerSecond;
                // Progress shows the energy left after the affordable casts against one more cast;
                // with 250 energy and a cost of 100 the bar reads 50 of 100.
                MidActionButtonController.UpdateProgress(GS.Energy.Count - maxPossible * selectedUnitData.EnergyCost, selectedUnitData.EnergyCost, energyPerSecond);
                break;
            }
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    /// <summary>
    /// Shared by the thaw button display, the confirm panel and the thaw itself, so all three agree
    /// on the crystals used and the energy gained.
    /// </summary>
    private Quad[] CalcThawCrystalInfo () {
        // Thawing is limited by both crystals owned and the room left under the cap in thaw units;
        // the int cast truncates, so with 10 crystals and room for 2.5 thaws the limit is 2.
        var maxPossible = (int) Quad.Min(selectedUnitItem.Count,
            (GS.Energy.CachedUnitCap - GS.Energy.Count) / Constants.ENERGY_FROM_THAWING);
        // The quantity chosen on the right button is applied to that limit, then clamped again to
        // the limit.
        var desired = SBUtils.DesiredGivenMaxPossible(maxPossible, RightActionButtonController.BuyQtyController.BuyQtyInfo);
        desired = Quad.Min(maxPossible, desired);
        var energyGained = Constants.ENERGY_FROM_THAWING * desired;
        // The array order, crystals then energy, is what the callers index into.
        return new[] { desired, energyGained };
    }

    /// <summary>
    /// Routes the middle button by unit type; stored energy and crystals do nothing here, because
    /// their buttons call other handlers.
    /// </summary>
    public void BuyButtonPressed() {
        switch (selectedUnitItem.UnitType) {
            case ENERGY_UNIT_TYPE.ENERGY:
            case ENERGY_UNIT_TYPE.CRYSTAL: {
                break;
            }
            case ENERGY_UNIT_TYPE.NEXUS: {
                AttemptNexusBuy();
                break;            
            }
            case ENERGY_UNIT_TYPE.NIGHTBUG:
            case ENERGY_UNIT_TYPE.LEPIDOPTERA:
            case ENERGY_UNIT_TYPE.BAT: {
                AttemptEnergyUnitBuy();
                break;
            }
            case ENERGY_UNIT_TYPE.LARVA_RUSH:
            case ENERGY_UNIT_TYPE.SWARMWARP:
            case ENERGY_UNIT_TYPE.MEAT_RUSH:
            case ENERGY_UNIT_TYPE.TERRITORY_RUSH:
            case ENERGY_UNIT_TYPE.CLONE_LARVAE:
            case ENERGY_UNIT_TYPE.HOUSE_OF_MIRRORS: {
                AttemptAbilityUse();
                break;
            }
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    /// <summary>
    /// Opens a confirmation panel for fusing; the state only changes in FuseCrystal when the player
    /// confirms.
    /// </summary>
    private void ConfirmFuseCrystal() {
        // With no crystals, an error sound plays and no panel is opened.
        if (GS.Crystal.Count == 0) {
            AudioController.PlayErrorSFX();
            return;
        }
        // The quantity is recomputed here for the panel text and again in FuseCrystal, so the
        // confirmed amount reflects the state at the moment of confirmation.
        var desired = SBUtils.DesiredGivenMaxPossible(GS.Crystal.Count, LeftActionButtonController.BuyQtyController.BuyQtyInfo);
        var energyCapGained = desired * Constants.ENERGY_CAP_RAISE_PER_FUSED_CRYSTAL;
        var body = "Fusing [22FF22]" +
                   desired +
                   "[-] " +
                   (desired == 1 ? GS.Crystal.UnitData.Name : GS.Crystal.UnitData.Plural) +
                   " will permanently raise the amount of Energy you can store by " +
                   "[22FF22]" + NumberFormatting.MegaFormat(energyCapGained) + " [-].";
        // The panel is pooled under the global overlay and calls FuseCrystal on confirm.
        var confirmActionPanel = Singleton<GlobalUIController>.Instance.ConfirmActionPanelPrefab.GetPooledInstance<ConfirmActionPanel>(Singleton<GlobalUIController>.Instance.GlobalOverlayUI);
        confirmActionPanel.InitWithInfo("[22FF22]FUSE CRYSTAL", body, "[22FF22]FUSE", 
            selectedUnitData.AssetName, FuseCrystal);
    }

    /// <summary>
    /// Consumes crystals and records them in the fused-crystal stat, which the energy labels use to
    /// compute the cap increase.
    /// </summary>
    private void FuseCrystal() {
        var desired = SBUtils.DesiredGivenMaxPossible(GS.Crystal.Count, LeftActionButtonController.BuyQtyController.BuyQtyInfo);
        var energyCapGained = desired * Constants.ENERGY_CAP_RAISE_PER_FUSED_CRYSTAL;
        // Does nothing if the recomputed quantity exceeds the crystals now owned.
        if (desired > GS.Crystal.Count) {
            return;
        }
        GS.Crystal.AdjustCountAndPlayerStat(-desired);
        // The stat has to change before the cap refresh below, so that the refreshed cap includes
        // the newly fused crystals.
        GS.AdjustPlayerStat(PLAYER_STAT_TYPE.CRYSTALS_FUSED, desired);
        // CachedUnitCap is what the labels, the thaw limit and the ability progress read, so it is
        // refreshed right after fusing.
        GS.Energy.UpdateCachedCap();
        Singleton<GlobalUIController>.Instance.UpdateUI();
        Singleton<NotificationsController>.Instance.SpawnGenericNotification(
            "Crystal Fused", "Energy capacity raised by [22FF22]" + NumberFormatting.MegaFormat(energyCapGained) +
                             "[-] from fusing " +
                             (desired > 1 ? GS.Crystal.UnitData.Plural : GS.Crystal.UnitData.Name) + ".",
            "energy", UI_ATLAS.ONE);
    }

    /// <summary>
    /// Works like ConfirmFuseCrystal but takes its quantities from CalcThawCrystalInfo, which also
    /// respects the room left under the energy cap.
    /// </summary>
    private void ConfirmThawCrystal() {
        var thawInfo = CalcThawCrystalInfo();
        var crystalCount = thawInfo[0];
        var energyGained = thawInfo[1];
        // Zero crystals means either none are owned or there is no room under the cap; both play
        // the error sound and open no panel.
        if (crystalCount == 0) {
            AudioController.PlayErrorSFX();
            return;
        }
        var body = "Thawing [22FF22]" +
                   crystalCount +
                   "[-] " +
                   (crystalCount == 1 ? GS.Crystal.UnitData.Name : GS.Crystal.UnitData.Plural) +
                   " will grant [22FF22]" +
                   NumberFormatting.MegaFormat(energyGained) + " [-] " + GS.Energy.UnitData.Name + ".";
        var confirmActionPanel = Singleton<GlobalUIController>.Instance.ConfirmActionPanelPrefab.GetPooledInstance<ConfirmActionPanel>(Singleton<GlobalUIController>.Instance.GlobalOverlayUI);
        confirmActionPanel.InitWithInfo("[22FF22]THAW CRYSTAL", body, "[22FF22]THAW", 
            selectedUnitData.AssetName, ThawCrystal);
    }
    /// <summary>
    /// Recomputes the thaw at confirmation time, removes the crystals, records them in the thawed
    /// stat and adds energy directly to the count.
    /// </summary>
    private void ThawCrystal() {
        var thawInfo = CalcThawCrystalInfo();
        var crystalCount = thawInfo[0];
        var energyGained = thawInfo[1];
        // Skips the thaw if the crystals are no longer owned or if the energy gain is zero, for
        // example because energy filled up while the panel was open.
        if (crystalCount > GS.Crystal.Count || energyGained == 0) {
            return;
        }
        GS.Crystal.AdjustCountAndPlayerStat(-crystalCount);
        GS.AdjustPlayerStat(PLAYER_STAT_TYPE.CRYSTALS_THAWED, crystalCount);
        // Energy is added by assignment, unlike the crystal change above, which goes through the
        // count-and-stat adjuster.
        GS.Energy.Count += energyGained;
        Singleton<NotificationsController>.Instance.SpawnGenericNotification(
            "Crystal Thawed", "[22FF22]" + NumberFormatting.MegaFormat(energyGained) + "[-] " +
                              GS.Energy.UnitData.Name + " gained from " +
                              (crystalCount > 1 ? GS.Crystal.UnitData.Plural : GS.Crystal.UnitData.Name) + ".",
            "energy", UI_ATLAS.ONE);
    }

    #endregion


    #region OTHER METHODS

    /// <summary>
    /// Snapshots the three hatchable units' base and shard benefits, the nexus production and five
    /// mutation benefits; it runs on selection and after hatch and nexus purchases, so counts
    /// changed elsewhere appear only on the next refresh.
    /// </summary>
    public void UpdateCachedBenefits() {
        var unit = GS.EnergyUnits.Find(i => i.UnitType == ENERGY_UNIT_TYPE.BAT);
        cachedBatBenefit = unit.Benefit();
        cachedBatShardBenefit = unit.ShardBenefit;
        unit = GS.EnergyUnits.Find(i => i.UnitType == ENERGY_UNIT_TYPE.LEPIDOPTERA);
        cachedLepidopteraBenefit = unit.Benefit();
        cachedLepidopteraShardBenefit = unit.ShardBenefit;
        unit = GS.EnergyUnits.Find(i => i.UnitType == ENERGY_UNIT_TYPE.NIGHTBUG);
        cachedNightbugBenefit = unit.Benefit();
        cachedNightbugShardBenefit = unit.ShardBenefit;
        // Nexus production is read from the unit's TotalProductionPerSecond, so callers that
        // change nexus counts must update that total first, as AttemptNexusBuy does.
        UpdateNexusBenefit();
        cachedBatMutationBenefit =
            GS.MutationUnits.Find(i => i.UnitType == MUTATION_UNIT_TYPE.MUTATION_BAT).Benefit();
        cachedLepidopteraMutationBenefit =
            GS.MutationUnits.Find(i => i.UnitType == MUTATION_UNIT_TYPE.MUTATION_LEPIDOPTERA).Benefit();
        cachedCloneLarvaeMutationBenefit =
            GS.MutationUnits.Find(i => i.UnitType == MUTATION_UNIT_TYPE.MUTATION_CLONES).Benefit();
        cachedSwarmwarpMutationBenefit =
            GS.MutationUnits.Find(i => i.UnitType == MUTATION_UNIT_TYPE.MUTATION_SWARMWARPS).Benefit();
        cachedRushMutationBenefit =
            GS.MutationUnits.Find(i => i.UnitType == MUTATION_UNIT_TYPE.MUTATION_RUSHES).Benefit();
    }

    /// <summary>
    /// Caches the combined nexus energy production shown on the "from nexus" line of the
    /// stored-energy breakdown.
    /// </summary>
    public void UpdateNexusBenefit () {
        cachedNexusBenefit = GS.EnergyUnits.Find(i => i.UnitType == ENERGY_UNIT_TYPE.NEXUS).TotalProductionPerSecond;
    }

    /// <summary>
    /// Hatches nightbugs, lepidoptera or bats: it checks the quantity against what is affordable,
    /// deducts the energy and larvae, adds the units and recalculates whatever the new count
    /// affects.
    /// </summary>
    private void AttemptEnergyUnitBuy() {
        var maxPossible = MaxPossibleToHatch();
        var desired = SBUtils.DesiredGivenMaxPossible(maxPossible, MidActionButtonController.BuyQtyController.BuyQtyInfo, 
            selectedUnitItem.Count);
        // Both a zero quantity and one larger than affordable play the error sound and change
        // nothing.
        if (desired > maxPossible || desired == 0) {
            AudioController.PlayErrorSFX();
            return;
        }
        AudioController.PlaySelectSFX();
        // Costs come from the same helpers as the button display, so the entomologist bonus
        // reduces them here too.
        GS.Energy.Count -= EnergyCostToHatch(desired);
        GS.Larvae.Count -= LarvaeCostToHatch(desired);
        selectedUnitItem.AdjustCountAndPlayerStat(desired);
        // With an entomologist bonus, the base class spawns its own floating labels; otherwise a
        // single floating quantity is shown.
        if (entomologistBonus > 1) {
            SpawnEntomologistFloatingLabels(MidActionButtonController, desired, selectedUnitData);
        } else {
            MidActionButtonController.ShowFloatingBuyQty(desired, selectedUnitData.AssetName);
        }
        // Lepidoptera change energy production, so the energy and HFL calculations are redone;
        // nightbugs change storage, so only the energy cap is refreshed. Bats need neither,
        // because their effect is read from the cached multiplier at cast time.
        if (selectedUnitItem.UnitType == ENERGY_UNIT_TYPE.LEPIDOPTERA) {
            GS.Energy.UpdateUnitCalculations();
            GS.HFL.UpdateUnitCalculations();
        } else if (selectedUnitItem.UnitType == ENERGY_UNIT_TYPE.NIGHTBUG) {
            GS.Energy.UpdateCachedCap();
        }
        // Refreshes the cached multipliers so the next labels and casts use the new count.
        UpdateCachedBenefits();
        Singleton<GlobalUIController>.Instance.UpdateUI();
    }

    private void AttemptAbilityUse() {
        // The cap on casts is energy divided by per-cast cost, rounded down.
        var maxPossible = Math.Floor((double)GS.Energy.Count / selectedUnitData.EnergyCost);
        // The cast count is truncated to int for the loop below.
        var desired = (int)SBUtils.DesiredGivenMaxPossible(maxPossible, MidActionButtonController.BuyQtyController.BuyQtyInfo);
        if (desired > maxPossible) {
            AudioController.PlayErrorSFX();
            return;
        }
        AudioController.PlaySelectSFX();
        var totalGained = (Quad) 0;
        // Each cast is applied in turn and reads the current production rates and counts, so when
        // a cast changes them, later casts in the same batch see the change.
        for (int i = 0; i < desired; i++) {
            AnalyticsHelper.LogEvent("ABILITY_USE", "ability", selectedUnitData.Name);
            var gained = (Quad) 0;
            switch (selectedUnitData.UnitType) {
                case ENERGY_UNIT_TYPE.LARVA_RUSH: {
                    // Larva rush adds Benefit seconds of larvae production times the rush
                    // mutation, with bat factors when bats are active; 60 seconds at 10 larvae per
                    // second adds 600 larvae.
                    gained = selectedUnitItem.Benefit() * GS.Larvae.TotalProductionPerSecond * cachedRushMutationBenefit;
                    if (cachedBatBenefit > 1) {
                        gained = gained * cachedBatBenefit * cachedBatMutationBenefit * cachedBatShardBenefit;
                    }
                    GS.Larvae.AdjustCountAndPlayerStat(gained);
                    break;
                }
                case ENERGY_UNIT_TYPE.SWARMWARP: {
                    gained = selectedUnitItem.Benefit() * cachedSwarmwarpMutationBenefit;
                    if (cachedBatBenefit > 1) {
                        gained = gained * cachedBatBenefit * cachedBatMutationBenefit * cachedBatShardBenefit;
                    }
                    // Swarmwarp advances game time by the computed number of seconds instead of
                    // adding a resource.
                    Singleton<GameController>.Instance.AddGameTime((float)(double)gained, true);
                    break;
                }
                case ENERGY_UNIT_TYPE.MEAT_RUSH: {
                    gained = selectedUnitItem.Benefit() * GS.Meat.TotalProductionPerSecond * cachedRushMutationBenefit;
                    if (cachedBatBenefit > 1) {
                        gained = gained * cachedBatBenefit * cachedBatMutationBenefit * cachedBatShardBenefit;
                    }
                    GS.Meat.AdjustCountAndPlayerStat(gained);
                    break;
                }
                case ENERGY_UNIT_TYPE.TERRITORY_RUSH: {
                    gained = selectedUnitItem.Benefit() * GS.Territory.TotalProductionPerSecond * cachedRushMutationBenefit;
                    if (cachedBatBenefit > 1) {
                        gained = gained * cachedBatBenefit * cachedBatMutationBenefit * cachedBatShardBenefit;
                    }
                    GS.Territory.AdjustCountAndPlayerStat(gained);
                    break;
                }
                case ENERGY_UNIT_TYPE.CLONE_LARVAE: {
                    // Same clone cap as the preview label; because the larvae count grows after
                    // each cast, a second cast in the batch can clone more than the first.
                    var maxLarvae = 100000 * selectedUnitItem.Benefit() * GS.Larvae.TotalProductionPerSecond *
                                    cachedCloneLarvaeMutationBenefit;
                    if (cachedBatBenefit > 1) {
                        maxLarvae = maxLarvae * cachedBatBenefit * cachedBatMutationBenefit * cachedBatShardBenefit;
                    }
                    // Energy is deducted only after the loop, so nothing in the cast loop sees a
                    // reduced energy count.
                    var totalLarvaeCount = GS.Larvae.Count + GS.LarvaeUnits[(int) LARVAE_UNIT_TYPE.PROTOPLASM].Count;
                    // Clones at most the current larvae total, so 50000 larvae with a cap of
                    // 200000 gain 50000.
                    gained = Quad.Min(maxLarvae, totalLarvaeCount);
                    GS.Larvae.AdjustCountAndPlayerStat(gained);
                    break;
                }
                case ENERGY_UNIT_TYPE.HOUSE_OF_MIRRORS: {
                    // Doubles every territory unit count except the larvae-type entry and
                    // recomputes each unit's production, then the territory total; n casts
                    // multiply counts by 2 to the power n.
                    foreach (var item in GS.TerritoryUnits) {
                        if (item.UnitType == TERRITORY_UNIT_TYPE.LARVAE) continue;
                        item.Count *= 2;
                        item.UpdateTotalProductionPerSecond();
                    }
                    GS.Territory.UpdateTotalProductionPerSecond();
                    break;
                }
            }
            totalGained += gained;
        }
        // The title suffix appears only for multiple casts, for example " x3".
        var mult = desired > 1 ? " x" + desired : string.Empty;
        string body;
        switch (selectedUnitData.UnitType) {
            case ENERGY_UNIT_TYPE.LARVA_RUSH: {
                body = "[22FF22]" + NumberFormatting.MegaFormat(totalGained) + "[-] new " +
                       GS.Larvae.UnitData.Plural.ToLower() + " added.";
                break;
            }
            case ENERGY_UNIT_TYPE.SWARMWARP: {
                body = "Warped [22FF22]" + SBUtils.FormatSecondsAsTimeString((double) totalGained) + "[-] forwards in time.";
                break;
            }
            case ENERGY_UNIT_TYPE.MEAT_RUSH: {
                body = "[22FF22]" + NumberFormatting.MegaFormat(totalGained) + "[-] more " +
                       GS.Meat.UnitData.Plural.ToLower() + " added.";
                break;
            }
            case ENERGY_UNIT_TYPE.TERRITORY_RUSH: {
                body = "[22FF22]" + NumberFormatting.MegaFormat(totalGained) + "[-] " +
                       GS.Territory.UnitData.Plural.ToLower() + " captured.";
                break;
            }
            case ENERGY_UNIT_TYPE.CLONE_LARVAE: {
                body = "[22FF22]" + NumberFormatting.MegaFormat(totalGained) + "[-] " +
                       GS.Larvae.UnitData.Plural.ToLower() + " cloned.";
                break;
            }
            case ENERGY_UNIT_TYPE.HOUSE_OF_MIRRORS: {
                // The notification reports the compounded factor, so 3 casts read as 8x.
                body = "All territory units multiplied by [22FF22]" + NumberFormatting.MegaFormat(Math.Pow(2, desired)) +
                       "x[-]";
                break;
            }
            default:
                throw new ArgumentOutOfRangeException();
        }
        Singleton<NotificationsController>.Instance.SpawnGenericNotification(
            selectedUnitData.Name + mult, body, selectedUnitData.AssetName, UI_ATLAS.ONE);
        // Per-ability stats count casts, not energy.
        GS.AdjustPlayerStat(selectedUnitItem.PlayerStatType, desired);
        Debug.Log($"{desired} {selectedUnitItem.UnitType} casts performed");
        // The whole batch's energy is charged at once, and the same amount is added to both
        // energy-spent stats.
        var energyCost = desired * selectedUnitData.EnergyCost;
        GS.Energy.Count -= energyCost;
        GS.AdjustPlayerStat(PLAYER_STAT_TYPE.ENERGY_SPENT_THIS_ASCENSION, (Quad) energyCost);
        GS.AdjustPlayerStat(PLAYER_STAT_TYPE.TOTAL_ENERGY_SPENT, (Quad) energyCost);
        MidActionButtonController.ShowFloatingBuyQty(-energyCost, GS.Energy.UnitData.AssetName);
        // Spending energy also feeds rocket fuel at 1 per 1000 energy (5000 energy passes 5), but
        // only once the mutation screen is unlocked and while the fuel is below the ascension
        // cost.
        if (GS.MutationScreenUnlocked && GS.RocketFuel < GS.AscensionCost) {
            // The adjuster returns the raw gain, and the floating label is only started when that
            // gain is positive.
            var rocketFuelRawGain = GS.AdjustRocketFuel(energyCost / 1000);
            if (rocketFuelRawGain > 0) {
                StartCoroutine(_ShowFloatingLabelDelayed(MidActionButtonController, rocketFuelRawGain, "rocket fuel", false));
            }
        }
        GS.UpdateAscensionCost();
        Singleton<GlobalUIController>.Instance.UpdateUI();
    }
    
    /// <summary>
    /// Buys exactly one nexus using the same cost tiers as UpdateBuyButtonUI, then refreshes the
    /// production and the button text for the next tier.
    /// </summary>
    private void AttemptNexusBuy() {
        var unitCount = (int) selectedUnitItem.Count;
        // Meat cost is 3.333333333333e12 times 1000 raised to the current count, so it rises a
        // thousandfold per nexus.
        var costMeat = (Quad) (3.333333333333e+12 * Math.Pow(1000.0, unitCount));
        var costEnergy = 0;
        var costLarvae = 0;
        bool buyable;
        // Tier 0 needs meat, tier 1 adds 625 energy, and tiers 2 and up add both energy and
        // larvae; these values must stay in step with the display switch in UpdateBuyButtonUI.
        switch (unitCount) {
            case 0: {
                buyable = costMeat <= GS.Meat.Count;
                break;
            }
            case 1: {
                costEnergy = 625;
                buyable = costMeat <= GS.Meat.Count && costEnergy <= GS.Energy.Count;
                break;
            }
            default: {
                switch (unitCount) {
                    case 2: {
                        costEnergy = 2500;
                        costLarvae = 3333333;
                        break;
                    }
                    case 3: {
                        costEnergy = 10000;
                        costLarvae = 33333330;
                        break;
                    }
                    default: {
                        costEnergy = 36000;
                        costLarvae = 333333300;
                        break;
                    }
                }
                buyable = costMeat <= GS.Meat.Count && costEnergy <= GS.Energy.Count && costLarvae <= GS.Larvae.Count;
                break;
            }
        }
        // Nothing is deducted unless every required resource covers its cost.
        if (!buyable) {
            AudioController.PlayErrorSFX();
            return;
        }
        AudioController.PlaySelectSFX();
        // The count is raised before the costs are deducted; unitCount keeps the old value and
        // still selects the first-nexus bonus below.
        selectedUnitItem.AdjustCountAndPlayerStat(1);
        // The first nexus also grants 2000 energy, and since tier 0 has no energy cost, that
        // energy is kept in full.
        if (unitCount == 0) {
            GS.Energy.AdjustCountAndPlayerStat(2000);
        }
        GS.Meat.Count -= costMeat;
        GS.Energy.Count -= costEnergy;
        GS.Larvae.Count -= costLarvae;
        // Nexus production is recalculated before the energy totals that depend on it, and before
        // UpdateCachedBenefits reads it.
        selectedUnitItem.UpdateTotalProductionPerSecond();
        GS.Energy.UpdateUnitCalculations();
        GS.HFL.UpdateUnitCalculations();
        MidActionButtonController.ShowFloatingBuyQty(1, selectedUnitData.AssetName);
        // Re-initialises the existing button for the new count without adding a second one; at the
        // limit it removes the button instead.
        UpdateNexusBuyButton(false);
        UpdateCachedBenefits();
        ResetScreenItems();
        Singleton<GlobalUIController>.Instance.UpdateUI();
    }

    /// <summary>
    /// The affordable hatch count is the smaller of energy-affordable units and larvae owned,
    /// multiplied by the entomologist bonus when above 1, then rounded down.
    /// </summary>
    private Quad MaxPossibleToHatch() {
        // Example: 100 energy at a cost of 10 with 4 larvae gives min(10, 4) = 4; a bonus of 2
        // raises this to 8.
        var maxPossible = Quad.Min(GS.Energy.Count / selectedUnitData.EnergyCost, GS.Larvae.Count);
        if (entomologistBonus > 1) {
            maxPossible = maxPossible * entomologistBonus;
        }
        return Quad.Floor(maxPossible);
    }

    /// <summary>
    /// Each hatched unit costs one larva, divided by the entomologist bonus when above 1, so 8
    /// units at a bonus of 2 cost 4 larvae.
    /// </summary>
    private Quad LarvaeCostToHatch(Quad desired) {
        var larvaeCost = desired;
        if (entomologistBonus > 1) {
            larvaeCost = larvaeCost / entomologistBonus;
        }
        return larvaeCost;
    }

    /// <summary>
    /// Energy cost is quantity times the unit's EnergyCost, divided by the entomologist bonus when
    /// above 1; 8 units at 10 each with a bonus of 2 cost 40.
    /// </summary>
    private Quad EnergyCostToHatch(Quad desired) {
        var energyCost = desired * selectedUnitData.EnergyCost;
        if (entomologistBonus > 1) {
            energyCost = energyCost / entomologistBonus;
        }
        return energyCost;
    }
    #endregion
}
