/*
 * Drives the territory screen: it lists the unlocked territory units and, for the selected one,
 * shows up to three action buttons: twins upgrades on the left, hatching in the middle and empower
 * upgrades on the right. ItemSelected caches the selected unit item and its data, and every later
 * refresh, cost and buy method reads them, so a selection must come first. UpdateHatchUI stores
 * the desired hatch quantity and its meat and larvae costs in fields that UpdateScreenInfoLabels
 * then reads for its advanced text. Each buy path repeats the desired-versus-affordable check of
 * its UI refresh, spends meat and larvae from the shared game state, recalculates production and
 * asks the global UI to refresh. The TERRITORY unit itself gets no buttons and only a
 * total-production line.
 */
using UnityEngine;
using Quadruple;
using System.Linq;
using System.Text;
using System;

public class TerritoryScreenController : ScreenController
{
	public TerritoryScreenItemController ScreenItemControllerPrefab;

	/// <summary>
	/// Set in ItemSelected and null until a unit is selected; UpdateScreenUI checks for null before
	/// refreshing anything that reads it.
	/// </summary>
	TerritoryUnitItem selectedUnitItem;
	TerritoryUnitData selectedUnitData;
	/// <summary>
	/// Written by UpdateHatchUI on every refresh and read by the advanced info text, so that text
	/// always shows the quantity and costs from the latest hatch refresh.
	/// </summary>
	Quad desiredUnitsToHatch;
	Quad meatCostToHatchDesired;
	Quad larvaeCostToHatchDesired;

	protected override void AddScreenItems()
	{
		// Only unlocked units get an item, and the grid is not repositioned per item while
		// looping.
		foreach (var ui in GS.TerritoryUnits)
		{
			if (ui.Unlocked)
				AddScreenItem(ui, false);
		}
		base.AddScreenItems();
	}

	/// <summary>
	/// Returns early if an item for this unit already exists, so calling it twice for the same unit
	/// adds no duplicate.
	/// </summary>
	void AddScreenItem(TerritoryUnitItem ui, bool repositionGrid = true)
	{
		if (ScreenItemControllers.Find(i => i.UnitItem == ui) != null)
			return;

		var sic = ScreenItemControllerPrefab.GetPooledInstance<TerritoryScreenItemController>(Singleton<GlobalUIController>.Instance.ScreenItemsGrid.transform);
		// The type number is zero-padded to three digits, for example type 7 becomes "007", so
		// text order matches numeric order for types below 1000.
		sic.name = ((int)ui.UnitType).ToString("d3");
		ScreenItemControllers.Add(sic);
		sic.InitWithUnitItem(ui, this);
		if (repositionGrid)
			Singleton<GlobalUIController>.Instance.ScreenItemsGrid.Reposition ();
	}

	protected override void ItemSelected()
	{
		// Both fields are set before base.ItemSelected runs, so any overrides it reaches in this
		// class already see the new selection.
		selectedUnitItem = (TerritoryUnitItem)selectedScreenItemController.UnitItem;
		selectedUnitData = (TerritoryUnitData)selectedUnitItem.UnitData;
		base.ItemSelected();
	}

	protected override void SetScreenActionButtons()
	{
		base.SetScreenActionButtons();

		// The TERRITORY unit removes all three buttons and returns, so none of the button setup
		// below runs for it.
		switch(selectedUnitItem.UnitType)
		{
		case TERRITORY_UNIT_TYPE.TERRITORY:
			RemoveActionButtonController(ref LeftActionButtonController);
			RemoveActionButtonController(ref MidActionButtonController);
			RemoveActionButtonController(ref RightActionButtonController);
			return;
		default:
			break;
		}

		// left button
		AddActionButtonController(ref LeftActionButtonController, SCREEN_BUTTON_POSITION.LEFT, TwinsButtonPressed, true);
		LeftActionButtonController.InitWithDetails(TwinsButtonTitle(), selectedUnitItem.TwinsUpgrade, "twins", string.Format("Each {0} twins upgrade halves the resources needed to {1} {2}.", 
			selectedUnitData.Name, selectedUnitData.BuyVerb, selectedUnitData.Plural), "twins", GS.Larvae.UnitData.AssetName, GS.Meat.UnitData.AssetName);

		// middle button
		AddActionButtonController(ref MidActionButtonController, SCREEN_BUTTON_POSITION.MID, HatchButtonPressed, false);
		MidActionButtonController.InitWithDetails(selectedUnitData.BuyVerb, null, selectedUnitData.AssetName, string.Format("Trade larvae and meat to {0} {1}.",
			selectedUnitData.BuyVerb, selectedUnitData.Plural), selectedUnitData.AssetName, GS.Larvae.UnitData.AssetName, GS.Meat.UnitData.AssetName);

		// right button
		ShowHideEmpowerButton();
	}

	void ShowHideEmpowerButton()
	{
		// The empower button appears once at least one empower level is owned or one is
		// affordable, and it stays after a purchase even if no more are affordable.
		if (selectedUnitItem.EmpowerUpgrade.Count > 0 || selectedUnitItem.MaxPossibleEmpowerUpgrades() > 0)
		{
			AddActionButtonController(ref RightActionButtonController, SCREEN_BUTTON_POSITION.RIGHT, EmpowerButtonPressed, true);
			RightActionButtonController.InitWithDetails(EmpoweredButtonTitle(), selectedUnitItem.EmpowerUpgrade, "empower", string.Format("Trade meat and all your {0} to vastly increase the amount of territory each empowered {1} captures.", selectedUnitData.Plural, selectedUnitData.Name), "empower", GS.Meat.UnitData.AssetName, selectedUnitItem.UnitData.AssetName);
			// Refreshes the new button's quantity, cost and progress immediately instead of
			// waiting for the next UpdateScreenUI.
			UpdateEmpowerUI();
		}
		else
		{
			RemoveActionButtonController(ref RightActionButtonController);
		}
	}

	public override void SetScreenTitleAndDescription()
	{
		// The description is replaced by an empty string until the territory screen is unlocked;
		// the title uses the empowered name of the unit.
		Singleton<GlobalUIController>.Instance.SetScreenTitleAndDescription(((TerritoryUnitItem)selectedScreenItemController.UnitItem).EmpoweredName(), GS.TerritoryScreenUnlocked ? selectedScreenItemController.UnitItem.UnitData.Description : string.Empty, selectedUnitData.Lol);
	}

	public override bool UpdateScreenUI()
	{
		// Stops when the base refresh reports false or nothing is selected, since everything below
		// reads selectedUnitItem.
		if (!base.UpdateScreenUI() || selectedUnitItem == null)
			return false;
		switch(selectedUnitItem.UnitType)
		{
		case TERRITORY_UNIT_TYPE.TERRITORY:
			break;
		default:
			// The hatch refresh runs before UpdateScreenInfoLabels because it fills
			// desiredUnitsToHatch and the cost fields the advanced text reads.
			UpdateHatchUI();
			UpdateEmpowerUI();
			UpdateTwinsUI();
			break;
		}
		UpdateScreenInfoLabels();
		return true;
	}

	protected override void UpdateScreenInfoLabels()
	{
		// While the territory screen is locked, neither the unit count nor the info text is
		// updated.
		if (GS.TerritoryScreenUnlocked)
		{
			// The shared builder is cleared before each of the two texts it builds; if the info
			// mode is NONE, the second text stays empty and SetScreenInfo gets an empty string.
			sb.Length = 0;
			sb.Append("You own ");
			sb.Append("[22FF22]");
			sb.Append(NumberFormatting.MegaFormat(selectedUnitItem.Count, true, true));
			sb.Append("[-] ");
			sb.Append(selectedUnitItem.Count == 1 ? selectedUnitItem.UnitData.Name : selectedUnitItem.UnitData.Plural);
			Singleton<GlobalUIController>.Instance.SetScreenUnitCount(sb.ToString());
			if (Singleton<GlobalUIController>.Instance.ScreenInfoMode != SCREEN_INFO_MODE.NONE)
			{
				sb.Length = 0;
				switch(selectedUnitItem.UnitType)
				{
				case TERRITORY_UNIT_TYPE.TERRITORY:
					sb.Append("You earn ");
					sb.Append("[22FF22]");
					sb.Append(NumberFormatting.MegaFormat(selectedUnitItem.TotalProductionPerSecond, false, true));
					sb.Append("[-] territory per second.");
					break;
				default:
					sb.Append("Each produces ");
					sb.Append("[22FF22]");
					sb.Append(NumberFormatting.MegaFormat(selectedUnitItem.SingleProductionPerSecond, false, true));
					sb.Append("[-] territory per second.");
					// Owning this purchase both adds the x2 line below and forces the default line
					// to appear.
					bool packnoads = GS.PurchaseItemOwned("com.britelix.swarmsimulator.packnoads");
					// The default-rate line appears only when at least one multiplier line
					// (shards, elixir, mutation or pack) follows it.
					if (selectedUnitItem.Shards > 0 || selectedUnitItem.ElixirItem.Duration > 0 || selectedUnitItem.MutationMultiplier > 1 || packnoads)
					{
						sb.Append("\n    ");
						sb.Append("[22FF22]");
						sb.Append(NumberFormatting.MegaFormat(selectedUnitItem.EmpoweredProductionPerSecond(), false, true));
						sb.Append("/s[-] default");
					}
					if (selectedUnitItem.Shards > 0)
					{
						sb.Append("\n    ");
						sb.Append("[22FF22]");
						sb.Append("x");
						sb.Append(NumberFormatting.MegaFormat(selectedUnitItem.ShardBenefit, false, false));
						sb.Append("[-] carapace shards bonus");
					}
					if (selectedUnitItem.ElixirItem.Duration > 0)
					{
						sb.Append("\n    ");
						sb.Append("[22FF22]");
						sb.Append("x");
						sb.Append(selectedUnitItem.ElixirItem.ElixirData.ElixirBenefit);
						sb.Append("[-] bonus from ");
						sb.Append(selectedUnitItem.ElixirItem.ElixirData.ElixirName);
						sb.Append(" elixir.");
					}
					if (selectedUnitItem.MutationMultiplier > 1)
					{
						sb.Append("\n    ");
						sb.Append("[22FF22]");
						sb.Append("x");
						sb.Append(NumberFormatting.MegaFormat(selectedUnitItem.MutationMultiplier, false, false));
						sb.Append("[-] from territory mutation)");
					}
					// Two to the power of the number of invasion units that were defeated or
					// upgraded and whose resource type is territory; for example three such units
					// give x8, and none gives 1, which skips the line.
					double defeatedSwarmLordsMultiplier = Math.Pow(2d, GS.InvasionUnits.Count(i => i.DefeatedOrUpgradedCount > 0 && ((InvasionUnitData)i.UnitData).ResourceType == RESOURCE_TYPE.TERRITORY));
					if (defeatedSwarmLordsMultiplier > 1)
					{
						sb.Append("\n    ");
						sb.Append("[22FF22]");
						sb.Append("x");
						sb.Append(NumberFormatting.MegaFormat(defeatedSwarmLordsMultiplier));
						sb.Append("[-] from defeating Swarm Lords");
					}
					if (packnoads)
					{
						sb.Append("\n    ");
						sb.Append("[22FF22]");
						sb.Append("x2[-] from no ads pack");
					}
					if (selectedUnitItem.Count > 0)
					{
						sb.Append("\nTogether they produce ");
						sb.Append("[22FF22]");
						sb.Append(NumberFormatting.MegaFormat(selectedUnitItem.TotalProductionPerSecond, false, true));
						sb.Append("[-] territory per second, ");
						sb.Append("[22FF22]");
						// The unit's share of all territory production, for example 25/s out of
						// 100/s shows 25%.
						sb.Append(NumberFormatting.MegaFormat(selectedUnitItem.TotalProductionPerSecond / GS.Territory.TotalProductionPerSecond * 100, false, false));
						sb.Append("%[-] of total production.");
					}
					if (Singleton<GlobalUIController>.Instance.ScreenInfoMode == SCREEN_INFO_MODE.ADVANCED)
					{
						sb.Append("\n");
						sb.Append(selectedUnitData.ProgressiveBuyVerb.FirstLetterToUpperCase());
						sb.Append(" ");
						sb.Append("[22FF22]");
						sb.Append(NumberFormatting.MegaFormat(desiredUnitsToHatch, true, true));
						sb.Append("[-] ");
						sb.Append(desiredUnitsToHatch > 1 ? selectedUnitData.Plural : selectedUnitData.Name);
						sb.Append(" will cost ");
						sb.Append("[22FF22]");
						// Costs are shown as a percent of the floored stock, for example a cost of
						// 50 against 200.7 larvae gives 25%.
						sb.Append(NumberFormatting.MegaFormat(larvaeCostToHatchDesired / Quad.Floor(GS.Larvae.Count) * 100, false, false));
						sb.Append("%[-] of your larvae, ");
						sb.Append("[22FF22]");
						sb.Append(NumberFormatting.MegaFormat(meatCostToHatchDesired / Quad.Floor(GS.Meat.Count) * 100, false, false));
						sb.Append("%[-] of your meat, increase the % of total production by your ");
						sb.Append(selectedUnitData.Plural);
						sb.Append(" to ");
						sb.Append("[22FF22]");

						var additionalUnitProduction = selectedUnitItem.SingleProductionPerSecond * desiredUnitsToHatch;
						// The share after hatching counts the added production in both parts of
						// the fraction; for example 2/s each, 10 owned, 5 desired and 100/s total
						// gives (10 + 20) / 110, about 27.3%.
						var productionPercentage = (additionalUnitProduction + selectedUnitItem.SingleProductionPerSecond * selectedUnitItem.Count) / (GS.Territory.TotalProductionPerSecond + additionalUnitProduction);

						sb.Append(NumberFormatting.MegaFormat(productionPercentage * 100, false, false));
						sb.Append("%[-].");

						// Per-unit costs turn production rates into how many hatches per second
						// each resource could pay for.
						Quad meatCostToHatch = MeatCostToHatch(1);
						Quad larvaeCostToHatch = LarvaeCostToHatch(1);
						Quad meatPossibleHatchesPerSecond = GS.Meat.TotalProductionPerSecond / meatCostToHatch;
						Quad larvaePossibleHatchesPerSecond = GS.Larvae.TotalProductionPerSecond / larvaeCostToHatch;
						// The scarcer resource sets the rate; for example 1000 meat/s at 100 each
						// allows 10/s, and 4 larvae/s at 1 each allows 4/s, so 4 per second is
						// shown.
						Quad maxPossibleHatchesPerSecond = larvaePossibleHatchesPerSecond > meatPossibleHatchesPerSecond ? meatPossibleHatchesPerSecond : larvaePossibleHatchesPerSecond;
						// Below one hatch per second the time for one is the reciprocal, for
						// example 0.25 per second gives 4 seconds; at or above one it is fixed at
						// 1.
						Quad timeToHatchOne = maxPossibleHatchesPerSecond >= 1 ? 1 : 1 / maxPossibleHatchesPerSecond;

						sb.Append("\nYou can ");
						sb.Append(selectedUnitData.BuyVerb);
						sb.Append(" ");
						sb.Append("[22FF22]");
						if (maxPossibleHatchesPerSecond >= 1)
						{
							sb.Append(NumberFormatting.MegaFormat(maxPossibleHatchesPerSecond, false, false));
							sb.Append("[-] ");
							sb.Append(selectedUnitData.Plural);
							sb.Append(" per second using ");
						}
						else
						{
							sb.Append("1");
							sb.Append("[-] ");
							sb.Append(selectedUnitData.Name);
							sb.Append(" in ");
							sb.Append("[22FF22]");
							sb.Append(NumberFormatting.MegaFormat(timeToHatchOne, false, false));
							sb.Append("[-] seconds using ");
						}
						sb.Append("[22FF22]");
						// The share of each resource's production that hatching at the bounded
						// rate would use; the scarcer resource comes out at 100%.
						sb.Append(NumberFormatting.MegaFormat(larvaeCostToHatch * maxPossibleHatchesPerSecond / GS.Larvae.TotalProductionPerSecond * 100, false, false));
						sb.Append("%[-] of your larvae, ");
						sb.Append("[22FF22]");
						sb.Append(NumberFormatting.MegaFormat(meatCostToHatch * maxPossibleHatchesPerSecond / GS.Meat.TotalProductionPerSecond * 100, false, false));
						sb.Append("%[-] of meat production.");
					}
					break;
				}
			}
			Singleton<GlobalUIController>.Instance.SetScreenInfo(sb.ToString());
		}
	}

	/// <summary>
	/// The shards display is hidden for the TERRITORY unit and until any shards have been earned.
	/// </summary>
	public override void UpdateShardsUI()
	{
		switch(selectedUnitItem.UnitType)
		{
		case TERRITORY_UNIT_TYPE.TERRITORY:
			Singleton<GlobalUIController>.Instance.ShardsUI.SetActive(false);
			break;
		default:
			if (GS.PlayerStats[(int)PLAYER_STAT_TYPE.SHARDS_EARNED] > 0)
			{
				Singleton<GlobalUIController>.Instance.ShardsUI.SetActive(true);
				Singleton<GlobalUIController>.Instance.ShardsCountLabel.text = NumberFormatting.MegaFormat(selectedUnitItem.Shards, true);
			}
			else
			{
				Singleton<GlobalUIController>.Instance.ShardsUI.SetActive(false);
			}
			break;
		}
	}

	void UpdateEmpowerUI()
	{
		// Without a right button, ShowHideEmpowerButton either creates one (which calls back here
		// with the button present) or removes it, so this never reads a null button below.
		if (RightActionButtonController == null)
		{
			ShowHideEmpowerButton();
			return;
		}

		int maxPossible = selectedUnitItem.MaxPossibleEmpowerUpgrades();
		// The quantity comes from the button's buy-quantity setting, capped at
		// MAX_POSSIBLE_UPGRADES and truncated to int; EmpowerButtonPressed computes it the same
		// way, so the shown quantity matches what a press buys.
		int desired = (int)Quad.Min(Constants.MAX_POSSIBLE_UPGRADES, SBUtils.DesiredGivenMaxPossible(maxPossible, RightActionButtonController.BuyQtyController.BuyQtyInfo, selectedUnitItem.EmpowerUpgrade.Count));
		bool canBuy = maxPossible >= desired && desired > 0;

		Quad meatCost = selectedUnitItem.EmpowerUpgradeCost(selectedUnitItem.EmpowerUpgrade.Count, desired);
		RightActionButtonController.UpdateUI(new AffordableQty(desired, canBuy, AFFORDABLE_PREFIX_TYPE.PLUS), new AffordableQty[]{new AffordableQty(meatCost, meatCost <= GS.Meat.Count, AFFORDABLE_PREFIX_TYPE.PLUS), new AffordableQty(-1, true, AFFORDABLE_PREFIX_TYPE.PLUS)});

		// Progress compares the meat left after buying every affordable level with the cost of the
		// next level beyond them.
		Quad nextCost = selectedUnitItem.EmpowerUpgradeCost(selectedUnitItem.EmpowerUpgrade.Count + maxPossible, 1);
		Quad curCost = selectedUnitItem.EmpowerUpgradeCost(selectedUnitItem.EmpowerUpgrade.Count, maxPossible);
		RightActionButtonController.UpdateProgress(GS.Meat.Count - curCost, nextCost, GS.Meat.TotalProductionPerSecond);
	}

	public void EmpowerButtonPressed()
	{
		int maxPossible = selectedUnitItem.MaxPossibleEmpowerUpgrades();
		int desired = (int)Quad.Min(Constants.MAX_POSSIBLE_UPGRADES, SBUtils.DesiredGivenMaxPossible(maxPossible, RightActionButtonController.BuyQtyController.BuyQtyInfo, selectedUnitItem.EmpowerUpgrade.Count));
		// A press fails with the error sound when nothing is desired or the desired count exceeds
		// what is affordable.
		if (maxPossible < desired || desired == 0)
		{
			AudioController.PlayErrorSFX();
			return;
		}
		AudioController.PlaySelectSFX();
		BuyEmpowerUpgradesForUnit(selectedUnitItem, desired);
	}

	void BuyEmpowerUpgradesForUnit(TerritoryUnitItem ui, int desired)
	{
		// The cost is taken before the level count rises, because it is priced from the starting
		// level.
		Quad meatCost = ui.EmpowerUpgradeCost(ui.EmpowerUpgrade.Count, desired);
		ui.EmpowerUpgrade.Count += desired;
		// Empowering consumes every owned unit of this type, as the button description tells the
		// player.
		ui.Count = 0;
		GS.Meat.Count -= meatCost;
		ui.UpdateEmpowerMultiplier();
		ui.UpdateUnitCalculations();
		GS.Territory.UpdateTotalProductionPerSecond();
		// The button and label updates run only for the selected unit, because UpgradeAllEmpower
		// also passes other units through here.
		if (selectedUnitItem == ui)
		{
			RightActionButtonController.ResetCachedCosts();
			UpdateEmpoweredButtonTitle();
			selectedScreenItemController.UpdateNameLabel();
			RightActionButtonController.ShowFloatingBuyQty(desired, "empower", true);
		}
		Singleton<GlobalUIController>.Instance.UpdateUI();
	}

	void UpdateEmpoweredButtonTitle()
	{
		RightActionButtonController.TitleText = EmpoweredButtonTitle();
	}

	string EmpoweredButtonTitle()
	{
		// For example three owned levels give "EMPOWER 3", and none gives just "EMPOWER".
		return "EMPOWER" + (selectedUnitItem.EmpowerUpgrade.Count > 0 ? " " + selectedUnitItem.EmpowerUpgrade.Count : string.Empty);
	}

	void UpdateTwinsUI()
	{
		int maxPossible = selectedUnitItem.MaxPossibleTwinUpgrades();
		int desired = (int)Quad.Min(Constants.MAX_POSSIBLE_UPGRADES, SBUtils.DesiredGivenMaxPossible(maxPossible, LeftActionButtonController.BuyQtyController.BuyQtyInfo, selectedUnitItem.TwinsUpgrade.Count));
		bool canBuy = maxPossible >= desired && desired > 0;

		// Meat and larvae use the same cost arguments here as in BuyTwinsUpgradesForUnit, so the
		// displayed cost matches the amount charged.
		Quad meatCost = SBUtils.UpgradeCost(desired, 100, selectedUnitItem.TwinsUpgrade.Count, 500, 0);
		Quad larvaeCost = SBUtils.UpgradeCost(desired, 1, selectedUnitItem.TwinsUpgrade.Count, 50, 0);
		LeftActionButtonController.UpdateUI(new AffordableQty(desired, canBuy, AFFORDABLE_PREFIX_TYPE.PLUS), new AffordableQty[]{new AffordableQty(larvaeCost, larvaeCost <= GS.Larvae.Count, AFFORDABLE_PREFIX_TYPE.PLUS), new AffordableQty(meatCost, meatCost <= GS.Meat.Count, AFFORDABLE_PREFIX_TYPE.PLUS)});

		// The cost of one more level after all affordable ones is passed with maxPossible as the
		// last argument, next to the cost of those affordable levels.
		Quad meatCostNextMax = SBUtils.UpgradeCost(1, 100, selectedUnitItem.TwinsUpgrade.Count, 500, maxPossible);
		Quad larvaeCostNextMax = SBUtils.UpgradeCost(1, 1, selectedUnitItem.TwinsUpgrade.Count, 50, maxPossible);
		Quad meatCostMax = SBUtils.UpgradeCost(maxPossible, 100, selectedUnitItem.TwinsUpgrade.Count, 500, 0);
		Quad larvaeCostMax = SBUtils.UpgradeCost(maxPossible, 1, selectedUnitItem.TwinsUpgrade.Count, 50, 0);
		// Seconds until each resource covers all affordable levels plus the next one, at current
		// production.
		Quad timeUntilNextMeat = (meatCostMax + meatCostNextMax - GS.Meat.Count) / GS.Meat.TotalProductionPerSecond;
		Quad timeUntilNextLarvae = (larvaeCostMax + larvaeCostNextMax - GS.Larvae.Count) / GS.Larvae.TotalProductionPerSecond;
		// When larvae would be ready first the bar tracks meat, otherwise it tracks larvae.
		if (timeUntilNextLarvae < timeUntilNextMeat)
			LeftActionButtonController.UpdateProgress(GS.Meat.Count - meatCostMax, meatCostNextMax, GS.Meat.TotalProductionPerSecond);
		else
			LeftActionButtonController.UpdateProgress(GS.Larvae.Count - larvaeCostMax, larvaeCostNextMax, GS.Larvae.TotalProductionPerSecond);
	}

	public void TwinsButtonPressed()
	{
		int maxPossible = selectedUnitItem.MaxPossibleTwinUpgrades();
		int desired = (int)Quad.Min(Constants.MAX_POSSIBLE_UPGRADES, SBUtils.DesiredGivenMaxPossible(maxPossible, LeftActionButtonController.BuyQtyController.BuyQtyInfo, selectedUnitItem.TwinsUpgrade.Count));
		if (maxPossible < desired || desired == 0)
		{
			AudioController.PlayErrorSFX();
			return;
		}
		AudioController.PlaySelectSFX();
		BuyTwinsUpgradesForUnit(selectedUnitItem, desired);
	}

	void BuyTwinsUpgradesForUnit(TerritoryUnitItem ui, int desired)
	{
		// Costs are computed from the starting twins level, before the level count is raised.
		Quad meatCost = SBUtils.UpgradeCost(desired, 100, ui.TwinsUpgrade.Count, 500, 0);
		Quad larvaeCost = SBUtils.UpgradeCost(desired, 1, ui.TwinsUpgrade.Count, 50, 0);
		ui.TwinsUpgrade.Count += desired;
		GS.Meat.Count -= meatCost;
		GS.Larvae.Count -= larvaeCost;
		ui.UpdateTwinsMultiplier();
		// Button updates run only when the upgraded unit is the selected one, since
		// UpgradeAllTwins passes other units too.
		if (selectedUnitItem == ui)
		{
			LeftActionButtonController.ResetCachedCosts();
			UpdateTwinsButtonTitle();
			LeftActionButtonController.ShowFloatingBuyQty(desired, "twins", true);
		}
		Singleton<GlobalUIController>.Instance.UpdateUI();
	}

	void UpdateTwinsButtonTitle()
	{
		LeftActionButtonController.TitleText = TwinsButtonTitle();
	}

	string TwinsButtonTitle()
	{
		return "TWINS" + (selectedUnitItem.TwinsUpgrade.Count > 0 ? " " + selectedUnitItem.TwinsUpgrade.Count : string.Empty);
	}

	void UpdateHatchUI()
	{
		Quad maxPossible = MaxPossibleToHatch();
		// The unit's current count is passed to the quantity helper along with the affordable
		// maximum.
		desiredUnitsToHatch = SBUtils.DesiredGivenMaxPossible(maxPossible, MidActionButtonController.BuyQtyController.BuyQtyInfo, selectedUnitItem.Count);
		bool canBuy = maxPossible >= desiredUnitsToHatch && desiredUnitsToHatch > 0;

		meatCostToHatchDesired = MeatCostToHatch(desiredUnitsToHatch);
		larvaeCostToHatchDesired = LarvaeCostToHatch(desiredUnitsToHatch);
		MidActionButtonController.UpdateUI(new AffordableQty(desiredUnitsToHatch, canBuy, AFFORDABLE_PREFIX_TYPE.PLUS), new AffordableQty[]{new AffordableQty(larvaeCostToHatchDesired, larvaeCostToHatchDesired <= GS.Larvae.Count, AFFORDABLE_PREFIX_TYPE.PLUS), new AffordableQty(meatCostToHatchDesired, meatCostToHatchDesired <= GS.Meat.Count, AFFORDABLE_PREFIX_TYPE.PLUS)});
	}

	Quad MaxPossibleToHatch()
	{
		Quad empoweredMeatCost = EmpoweredAdjustedMeatCost();
		// Twins make each hatch cheaper: meat per unit is the adjusted cost divided by the twins
		// multiplier, and each unit needs 1 / multiplier larvae.
		Quad meatPossibleHatches = GS.Meat.Count / (empoweredMeatCost / selectedUnitItem.TwinsMultiplier);
		Quad larvaePossibleHatches = GS.Larvae.Count * selectedUnitItem.TwinsMultiplier;
		// For example 1000 meat at 100 per unit with twins 4 allows 40, and 5 larvae allow 20, so
		// 20; a bonus of 1.5 raises it to 30 before flooring.
		Quad minPossibleHatches = Quad.Min(larvaePossibleHatches, meatPossibleHatches);
		if (entomologistBonus > 1f)
			minPossibleHatches *= entomologistBonus;
		return Quad.Floor(minPossibleHatches);
	}

	Quad EmpoweredAdjustedMeatCost()
	{
		// With no empower levels, the base meat cost applies; otherwise the per-unit meat cost
		// becomes the total cost of all owned empower levels counted from zero.
		return selectedUnitItem.EmpowerUpgrade.Count == 0 ? selectedUnitData.MeatCost : selectedUnitItem.EmpowerUpgradeCost(0, selectedUnitItem.EmpowerUpgrade.Count);
	}

	Quad MeatCostToHatch(Quad numberToBuy)
	{
		// Reverses MaxPossibleToHatch: for 30 units with bonus 1.5, twins 4 and cost 100, 30 / 1.5
		// = 20, 20 / 4 = 5, and 5 * 100 = 500 meat.
		if (entomologistBonus > 1f)
			numberToBuy /= entomologistBonus;
		return (numberToBuy / selectedUnitItem.TwinsMultiplier) * EmpoweredAdjustedMeatCost();
	}

	Quad LarvaeCostToHatch(Quad numberToBuy)
	{
		if (entomologistBonus > 1f)
			numberToBuy /= entomologistBonus;
		// Same scaling without a meat factor, so the example above costs 5 larvae.
		return numberToBuy / selectedUnitItem.TwinsMultiplier;
	}

	public void HatchButtonPressed()
	{
		Quad maxPossible = MaxPossibleToHatch();
		// Recomputed here rather than read from desiredUnitsToHatch, so the press uses current
		// resources.
		Quad desired = SBUtils.DesiredGivenMaxPossible(maxPossible, MidActionButtonController.BuyQtyController.BuyQtyInfo, selectedUnitItem.Count);
		if (maxPossible < desired || desired == 0)
		{
			AudioController.PlayErrorSFX();
			return;
		}
		AudioController.PlaySelectSFX();
		// Costs depend only on desired, not on the unit count, so adding the units before
		// subtracting the costs does not change the charge.
		selectedUnitItem.AdjustCountAndPlayerStat(desired, false);
		GS.Larvae.Count -= LarvaeCostToHatch(desired);
		GS.Meat.Count -= MeatCostToHatch(desired);
		if (entomologistBonus > 1f)
			SpawnEntomologistFloatingLabels(MidActionButtonController, desired, selectedUnitData);
		else
			MidActionButtonController.ShowFloatingBuyQty(desired, selectedUnitData.AssetName, true);
		// Unit production is recalculated before the territory total that sums it, then the energy
		// screen unlock is checked against the new state.
		selectedUnitItem.UpdateTotalProductionPerSecond();
		GS.Territory.UpdateTotalProductionPerSecond();
		GS.CheckEnergyScreenUnlock();
		Singleton<GlobalUIController>.Instance.UpdateUI();
	}

	public void UpgradeAllTwins()
	{
		var upgrades = new StringBuilder();
		// The selected unit is tried first and so gets first claim on the resources, and the loop
		// then tries every unlocked non-TERRITORY unit.
		TryToUpgradeTwinsForUnitItem(selectedUnitItem, upgrades);
		foreach (var unitItem in GS.TerritoryUnits)
		{
			if (unitItem.Unlocked && unitItem.UnitType != TERRITORY_UNIT_TYPE.TERRITORY)
				TryToUpgradeTwinsForUnitItem(unitItem, upgrades);
		}
		if (upgrades.Length > 0)
		{
			// Removes the trailing ", " left by the last entry and ends the list with a period;
			// with no purchases, no notification is shown.
			upgrades.Length -= 2;
			upgrades.Append(".");
			Singleton<NotificationsController>.Instance.SpawnGenericNotification("Upgrades!", upgrades.ToString(), "twins", UI_ATLAS.ONE);
		}
	}

	void TryToUpgradeTwinsForUnitItem(TerritoryUnitItem unitItem, StringBuilder upgraded)
	{
		// A fixed percentage setting with both values at 100 is used instead of any button's
		// choice, so every unit is sized the same way.
		var buyQtyInfo = new ScreenButtonBuyQtyInfo(BUY_QTY_PREFERENCE.PERCENTAGE, BUY_QTY_PREFERENCE.CUSTOM_PERCENTAGE, 100, 100);
		int maxPossible = unitItem.MaxPossibleTwinUpgrades();
		int desired = (int)Quad.Min(Constants.MAX_POSSIBLE_UPGRADES, SBUtils.DesiredGivenMaxPossible(maxPossible, buyQtyInfo, unitItem.TwinsUpgrade.Count));
		bool canBuy = maxPossible >= desired && desired > 0;
		if (canBuy)
		{
			BuyTwinsUpgradesForUnit(unitItem, desired);
			upgraded.Append(unitItem.UnitData.Name.FirstLettersOfWordsToUpperCase());
			upgraded.Append(" +");
			upgraded.Append("[22FF22]");
			upgraded.Append(desired);
			upgraded.Append("[-], ");
		}
	}

	public void UpgradeAllEmpower()
	{
		var upgrades = new StringBuilder();
		// Same order and message handling as UpgradeAllTwins, but each empower purchase also
		// consumes all units of that type.
		TryToUpgradeEmpowerForUnitItem(selectedUnitItem, upgrades);
		foreach (var unitItem in GS.TerritoryUnits)
		{
			if (unitItem.Unlocked && unitItem.UnitType != TERRITORY_UNIT_TYPE.TERRITORY)
				TryToUpgradeEmpowerForUnitItem(unitItem, upgrades);
		}
		if (upgrades.Length > 0)
		{
			upgrades.Length -= 2;
			upgrades.Append(".");
			Singleton<NotificationsController>.Instance.SpawnGenericNotification("Upgrades!", upgrades.ToString(), "empower", UI_ATLAS.ONE);
		}
	}

	void TryToUpgradeEmpowerForUnitItem(TerritoryUnitItem unitItem, StringBuilder upgraded)
	{
		var buyQtyInfo = new ScreenButtonBuyQtyInfo(BUY_QTY_PREFERENCE.PERCENTAGE, BUY_QTY_PREFERENCE.CUSTOM_PERCENTAGE, 100, 100);
		int maxPossible = unitItem.MaxPossibleEmpowerUpgrades();
		int desired = (int)Quad.Min(Constants.MAX_POSSIBLE_UPGRADES, SBUtils.DesiredGivenMaxPossible(maxPossible, buyQtyInfo, unitItem.EmpowerUpgrade.Count));
		bool canBuy = maxPossible >= desired && desired > 0;
		if (canBuy)
		{
			BuyEmpowerUpgradesForUnit(unitItem, desired);
			upgraded.Append(unitItem.UnitData.Name.FirstLettersOfWordsToUpperCase());
			upgraded.Append(" +");
			upgraded.Append("[22FF22]");
			upgraded.Append(desired);
			upgraded.Append("[-], ");
		}
	}
}
