/*
 * Drives the mutation screen, where the player activates and upgrades mutations with mutagen,
 * respecs them for crystals and starts ascension once enough rocket fuel is stored. Selecting an
 * item caches the selected unit, its data and the next activation cost. The button, label and
 * effect methods all read that cached selection. Actions change the counts in the shared game
 * state, refresh the game-wide calculations each mutation affects, rebuild the buttons and then
 * redraw the UI. The base class's shared string builder is cleared before each text it builds.
 */
using System;
using Quadruple;
using UnityEngine;
using Object = UnityEngine.Object;

public class MutationScreenController : ScreenController
{
	public MutationScreenItemController ScreenItemControllerPrefab;

	/// <summary>
	/// Set in ItemSelected; most later methods read it without a null check, so they assume an item
	/// has been selected.
	/// </summary>
	MutationUnitItem selectedUnitItem;

	MutationUnitData selectedUnitData;

	/// <summary>
	/// Inactive mutagen item, looked up again on every state change and every time the screen is
	/// shown, so the ascension texts never read a stale item.
	/// </summary>
	MutationUnitItem dormantMutagenItem;
	/// <summary>
	/// Activation cost for the next mutation, computed from the active-mutation count when a
	/// non-mutagen item is selected. UnlockMutation charges exactly this value, and the labels show
	/// it.
	/// </summary>
	Quad cachedNextMutationUnlockCost;

	protected override void GameStateChanged(GameState gameState)
	{
		base.GameStateChanged(gameState);
		
		dormantMutagenItem = GS.MutationUnits.Find(i => i.UnitType == MUTATION_UNIT_TYPE.MUTAGEN_INACTIVE);
	}

	public override void ShowScreen()
	{
		dormantMutagenItem = GS.MutationUnits.Find(i => i.UnitType == MUTATION_UNIT_TYPE.MUTAGEN_INACTIVE);
		
		base.ShowScreen();
	}

	protected override void AddScreenItems()
	{
		// Only unlocked units get an item. Passing false skips a grid reposition for each item;
		// the base call runs after the loop.
		foreach (var ui in GS.MutationUnits)
		{
			if (ui.Unlocked)
				AddScreenItem(ui, false);
		}

		base.AddScreenItems();
	}

	void AddScreenItem(MutationUnitItem ui, bool repositionGrid = true)
	{
		// Skips units that already have a controller, so calling this again cannot add the same
		// unit twice.
		if (ScreenItemControllers.Find(i => i.UnitItem == ui) != null)
			return;

		var controller =
			ScreenItemControllerPrefab.GetPooledInstance<MutationScreenItemController>(Singleton<GlobalUIController>.Instance.ScreenItemsGrid.transform);
		// The object is named after the zero-padded numeric type, e.g. type 7 becomes "007".
		controller.gameObject.name = ((int)ui.UnitType).ToString("d3");
		ScreenItemControllers.Add(controller);
		controller.InitWithUnitItem(ui, this);

		if (repositionGrid)
			Singleton<GlobalUIController>.Instance.ScreenItemsGrid.Reposition();
	}

	protected override void ItemSelected()
	{
		selectedUnitItem = (MutationUnitItem)selectedScreenItemController.UnitItem;
		selectedUnitData = (MutationUnitData)selectedUnitItem.UnitData;

		// Mutagen itself has no activation cost. The active-mutation stat is converted to long and
		// then to int for the cost lookup.
		if (selectedUnitItem.UnitType != MUTATION_UNIT_TYPE.MUTAGEN_ACTIVE)
			cachedNextMutationUnlockCost = SBUtils.MutationUnlockCost((int)(long)GS.PlayerStats[(int)PLAYER_STAT_TYPE.ACTIVE_MUTATIONS]);

		base.ItemSelected();
	}

	protected override GameObject Unit3DModel(Transform parentTransform)
	{
		switch (selectedUnitItem.UnitType)
		{
			default:
				return base.Unit3DModel(parentTransform);
			// These two types have no model of their own, so the mutagen unit's asset is loaded
			// from the "Units/" resource folder and placed under the given parent.
			case MUTATION_UNIT_TYPE.MUTATION_META:
			case MUTATION_UNIT_TYPE.MUTATION_FREQUENCY:
				return Instantiate(Resources.Load("Units/" + GS.Mutagen.UnitData.AssetName) as GameObject, parentTransform);
		}
	}

	protected override void SetScreenActionButtons()
	{
		// Starts from the base button set and then removes what this item can't use. Mutagen loses
		// the mid button. A mutation loses the left button, plus the progress button if active or
		// the mid button if not, before the matching button is added below.
		base.SetScreenActionButtons();

		if (selectedUnitItem.UnitType == MUTATION_UNIT_TYPE.MUTAGEN_ACTIVE)
		{
			RemoveActionButtonController(ref MidActionButtonController);
		}
		else
		{
			RemoveActionButtonController(ref LeftActionButtonController);

			if (selectedUnitItem.Active)
				RemoveProgressButtonController(ref ProgressButtonController);
			else
				RemoveActionButtonController(ref MidActionButtonController);
		}

		switch (selectedUnitItem.UnitType)
		{
			case MUTATION_UNIT_TYPE.MUTATION_BAT:
			case MUTATION_UNIT_TYPE.MUTATION_CLONES:
			case MUTATION_UNIT_TYPE.MUTATION_SWARMWARPS:
			case MUTATION_UNIT_TYPE.MUTATION_RUSHES:
			case MUTATION_UNIT_TYPE.MUTATION_FREQUENCY:
			case MUTATION_UNIT_TYPE.MUTATION_LEPIDOPTERA:
			case MUTATION_UNIT_TYPE.MUTATION_DRONE:
			case MUTATION_UNIT_TYPE.MUTATION_LARVA:
			case MUTATION_UNIT_TYPE.MUTATION_META:
			case MUTATION_UNIT_TYPE.MUTATION_TERRITORY:
				// An active mutation gets a mid upgrade button that invests mutagen. An inactive
				// one gets a progress button that charges the cached activation cost.
				if (selectedUnitItem.Active)
				{
					AddActionButtonController(ref MidActionButtonController, SCREEN_BUTTON_POSITION.MID, UpgradeMutation, false, true);
					MidActionButtonController.InitWithDetails("Upgrade", null,
						selectedUnitData.AssetName,
						string.Format("Invest mutagen to upgrade the {0} mutation.", selectedUnitData.Name),
						selectedUnitData.AssetName, "mutagen");
				}
				else
				{
					AddProgressButtonController(ref ProgressButtonController, SCREEN_BUTTON_POSITION.MID, UnlockMutation, false);
					ProgressButtonController.InitWithDetails(null, "Activate",
						string.Format("Activate the {0} mutation.", selectedUnitData.Name), selectedUnitData.AssetName,
						"mutagen", true);
				}

				break;
			case MUTATION_UNIT_TYPE.MUTAGEN_ACTIVE:
				// The ascension and respec buttons are added only once the mutation screen is
				// unlocked. The title shows a Roman numeral for the next level only after the
				// first ascension, e.g. one ascension done gives "Ascension II".
				if (GS.MutationScreenUnlocked)
				{
					AddProgressButtonController(ref ProgressButtonController, SCREEN_BUTTON_POSITION.MID, OpenAscendDialog, false);
					var ascensionLvl = GS.Mutagen.AscensionUpgrade.Count;
					ProgressButtonController.InitWithDetails(selectedUnitItem.AscensionUpgrade,
						"Ascension" + (ascensionLvl > 0 ? " " + SBUtils.RomanNumeralsForInt(ascensionLvl + 1) : string.Empty),
						"Ascending resets progress but activates mutagen to enable powerful swarm mutations.",
						"ascension", "rocket fuel", true, "mutagen");

					// Respec is offered only while at least one mutation is active; otherwise any
					// left button from an earlier state is removed.
					if (GS.PlayerStats[(int)PLAYER_STAT_TYPE.ACTIVE_MUTATIONS] > Quad.Zero)
					{
						AddActionButtonController(ref LeftActionButtonController, SCREEN_BUTTON_POSITION.LEFT, ConfirmRespecMutagen, false, false);
						LeftActionButtonController.InitWithDetails("Respec", null,
							"respec", "Refund all your spent mutagen so you can pick new mutations.", "mutagen", "crystal");
					}
					else
					{
						RemoveActionButtonController(ref LeftActionButtonController);											
					}
				}

				break;
			case MUTATION_UNIT_TYPE.MUTAGEN_INACTIVE:
				break;
			default:
				// Any unit type not handled above throws, so a new mutation type must be added to
				// every switch in this class.
				throw new ArgumentOutOfRangeException();
		}
	}

	public override void SetScreenTitleAndDescription()
	{
		// Before the screen unlocks, the selected unit's own name and Lol text are shown instead
		// of the base title.
		if (GS.MutationScreenUnlocked)
			base.SetScreenTitleAndDescription();
		else
			Singleton<GlobalUIController>.Instance.SetScreenTitleAndDescription(selectedUnitData.Name, string.Empty,
				selectedUnitData.Lol);
	}

	public override bool UpdateScreenUI()
	{
		// Stops when the base update fails or nothing is selected; callers get false in both
		// cases.
		if (!base.UpdateScreenUI() || selectedUnitItem == null)
			return false;

		UpdateScreenInfoLabels();

		UpdateBuyButtonUI();

		UpdateProgressButtonUI();

		return true;
	}

	protected override void UpdateScreenInfoLabels()
	{
		// The unit count is always cleared. The info text is rebuilt only when the screen is
		// unlocked and an info mode is chosen.
		Singleton<GlobalUIController>.Instance.SetScreenUnitCount(string.Empty);

		if (GS.MutationScreenUnlocked && Singleton<GlobalUIController>.Instance.ScreenInfoMode != SCREEN_INFO_MODE.NONE)
		{
			sb.Length = 0;

			switch (selectedUnitItem.UnitType)
			{
				case MUTATION_UNIT_TYPE.MUTATION_BAT:
				case MUTATION_UNIT_TYPE.MUTATION_CLONES:
				case MUTATION_UNIT_TYPE.MUTATION_SWARMWARPS:
				case MUTATION_UNIT_TYPE.MUTATION_RUSHES:
				case MUTATION_UNIT_TYPE.MUTATION_FREQUENCY:
				case MUTATION_UNIT_TYPE.MUTATION_LEPIDOPTERA:
				case MUTATION_UNIT_TYPE.MUTATION_DRONE:
				case MUTATION_UNIT_TYPE.MUTATION_LARVA:
				case MUTATION_UNIT_TYPE.MUTATION_META:
				case MUTATION_UNIT_TYPE.MUTATION_TERRITORY:
					if (selectedUnitItem.Active)
					{
						sb.Append("[22FF22]");
						sb.Append(NumberFormatting.MegaFormat(selectedUnitItem.Count, false, true));
						sb.Append("[-] mutagen invested in ");
						sb.Append(selectedUnitData.Name);
						sb.Append(" gives a ");
						sb.Append("[22FF22]");
						sb.Append(NumberFormatting.MegaFormat(selectedUnitItem.Benefit(), false, false));
						sb.Append("x[-] benefit to ");
						sb.Append(selectedUnitData.BenefitReceiver);

						if (selectedUnitItem.UnitType == MUTATION_UNIT_TYPE.MUTATION_FREQUENCY)
						{
							sb.Append(" (currently ");
							sb.Append("[22FF22]");
							// The benefit is shown as a percentage: 0.2 × benefit × 100, so a 2.5x
							// benefit reads 50% and the 5x cap reads 100%.
							sb.Append(NumberFormatting.MegaFormat(0.2f * selectedUnitItem.Benefit() * 100, false, false));
							sb.Append("%[-]). This mutation has diminishing returns, benefit caps at ");
							sb.Append("[22FF22]");
							sb.Append("5x[-] (100% spawn chance)");
						}
						else if (selectedUnitItem.UnitType == MUTATION_UNIT_TYPE.MUTATION_LEPIDOPTERA)
						{
							sb.Append(". This mutation has diminishing returns, caps at ");
							sb.Append("[22FF22]");
							sb.Append("2x[-]");
						}
						else if (selectedUnitItem.UnitType == MUTATION_UNIT_TYPE.MUTATION_LARVA)
						{
							sb.Append(".\nYou also gain a larvae production bonus from active mutagen, don't over-invest in this mutation");
						}

						sb.Append(".");
					}
					else
					{
						// The cost shown is the one cached in ItemSelected, so it matches what
						// UnlockMutation will charge.
						sb.Append("Activate this mutation for ");
						sb.Append("[22FF22]");
						sb.Append(NumberFormatting.MegaFormat(cachedNextMutationUnlockCost, true, true));
						sb.Append("[-] mutagen. Each active mutation raises the activation cost for other mutations dramatically.");
					}

					break;
				case MUTATION_UNIT_TYPE.MUTAGEN_ACTIVE:
					if (GS.Mutagen.Count > Quad.Zero)
					{
						sb.Append("You have ");
						sb.Append("[22FF22]");
						sb.Append(NumberFormatting.MegaFormat(GS.Mutagen.Count, false, true));
						sb.Append("[-] active mutagen, boosting larvae production by ");
						sb.Append("[22FF22]");
						sb.Append("x");
						sb.Append(NumberFormatting.MegaFormat(GS.Mutagen.Benefit(), false, true));
						sb.Append("[-].");
					}

					// The newline goes in only when the active-mutagen line was written, so the
					// dormant line never starts with a blank line.
					if (dormantMutagenItem.Count > Quad.Zero)
					{
						if (sb.Length > 0)
							sb.Append("\n");

						sb.Append("You have ");
						sb.Append("[22FF22]");
						sb.Append(NumberFormatting.MegaFormat(dormantMutagenItem.Count, false, true));
						sb.Append("[-] dormant mutagen waiting for ascension.");
					}

					// This line is always appended, with a leading newline even when nothing came
					// before it.
					sb.Append("\nUsing abilities creates rocket fuel to power ascension.");

					break;
				case MUTATION_UNIT_TYPE.MUTAGEN_INACTIVE:
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}

			Singleton<GlobalUIController>.Instance.SetScreenInfo(sb.ToString());
		}
	}

	void UpdateProgressButtonUI()
	{
		if (ProgressButtonController != null)
		{
			if (selectedUnitItem.UnitType == MUTATION_UNIT_TYPE.MUTAGEN_ACTIVE)
			{
				// Progress is rocket fuel over ascension cost, e.g. 50 of 200 gives 0.25. The
				// button counts as affordable once the ratio reaches 1.
				var progress = (double)GS.RocketFuel / (double)GS.AscensionCost;
				sb.Length = 0;
				sb.Append(NumberFormatting.MegaFormat(GS.RocketFuel, true));
				sb.Append("/");
				sb.Append(NumberFormatting.MegaFormat(GS.AscensionCost, true));

				ProgressButtonController.UpdateUI(progress, sb.ToString(), new AffordableQty(dormantMutagenItem.Count, progress >= 1.0));
			}
			else
			{
				// Progress is mutagen over the cached activation cost, e.g. 30 of 120 gives 0.25.
				// A percentage is added to the label only while the ratio is below 1.
				var progress = (float)(GS.Mutagen.Count / cachedNextMutationUnlockCost);
				sb.Length = 0;
				sb.Append(NumberFormatting.MegaFormat(GS.Mutagen.Count, true, false));
				sb.Append("/");
				sb.Append(NumberFormatting.MegaFormat(cachedNextMutationUnlockCost, true, false));

				if (progress < 1f)
				{
					sb.Append(" (");
					sb.Append(NumberFormatting.MegaFormat(progress * 100));
					sb.Append("%) ");
				}

				ProgressButtonController.UpdateUI(progress, sb.ToString(), new AffordableQty(GS.Mutagen.Count, progress >= 1f));
			}
		}
	}

	void UpdateBuyButtonUI()
	{
		if (MidActionButtonController != null)
		{
			var currency = GS.Mutagen.Count;

			// The amount to invest comes from the player's mutagen, the quantity chosen on the
			// button and the selected item's current count.
			var buyQty = SBUtils.DesiredGivenMaxPossible(currency, MidActionButtonController.BuyQtyController.BuyQtyInfo,
				selectedUnitItem.Count);

			var max = buyQty;

			// Affordable only when there is enough mutagen and the amount is positive, so a zero
			// amount shows as not buyable.
			var hasCurrency = currency >= buyQty && buyQty > Quad.Zero;

			MidActionButtonController.UpdateUI(new AffordableQty(buyQty, hasCurrency),
				new[] { new AffordableQty(max, hasCurrency) });
		}

		if (LeftActionButtonController != null)
		{
			// The respec price is fixed at 10 crystals.
			var respecCost = Constants.MUTAGEN_RESPEC_COST;
			var hasCurrency = GS.Crystal.Count >= respecCost;

			// The respec button shows the total mutagen it would refund, priced at the respec cost
			// in crystals.
			LeftActionButtonController.UpdateUI(
				new AffordableQty(GS.CachedTotalMutagenSpent, hasCurrency),
				new[] { new AffordableQty(respecCost, hasCurrency) });
		}
	}

	void UnlockMutation()
	{
		// Plays the error sound and changes nothing when mutagen is below the cached cost.
		if (GS.Mutagen.Count < cachedNextMutationUnlockCost)
		{
			AudioController.PlayErrorSFX();
			return;
		}

		// The stat is raised before the cost is deducted, so the next selection's cached cost
		// reflects this new activation.
		GS.AdjustPlayerStat(PLAYER_STAT_TYPE.ACTIVE_MUTATIONS);

		selectedUnitItem.Active = true;
		GS.Mutagen.Count -= cachedNextMutationUnlockCost;
		GS.UpdateCachedMutagenSpent();
		// Active mutagen went down, so larvae are refreshed along with the new mutation's effect.
		UpdateMutationEffect(selectedUnitItem);
		UpdateMutationEffect(GS.Mutagen);

		ProgressButtonController.ShowFloatingBuyQty(-cachedNextMutationUnlockCost, GS.Mutagen.UnitData.AssetName, true);

		// The item is now active, so the buttons are rebuilt and the progress button is swapped
		// for the upgrade button.
		SetScreenActionButtons();

		Singleton<GlobalUIController>.Instance.UpdateUI();
	}

	void UpgradeMutation()
	{
		var currency = GS.Mutagen.Count;

		var amount = SBUtils.DesiredGivenMaxPossible(currency, MidActionButtonController.BuyQtyController.BuyQtyInfo,
			selectedUnitItem.Count);

		// Refuses the upgrade if the amount exceeds the mutagen held or is zero.
		if (amount > GS.Mutagen.Count || amount == Quad.Zero)
		{
			AudioController.PlayErrorSFX();
			return;
		}

		AudioController.PlaySelectSFX();

		GS.Mutagen.Count -= amount;
		selectedUnitItem.Count += amount;
		GS.UpdateCachedMutagenSpent();

		// Larvae are recalculated right away because active mutagen just went down. The two effect
		// updates then refresh the mutation's own targets and mutagen.
		GS.Larvae.UpdateUnitCalculations();

		UpdateMutationEffect(selectedUnitItem);
		UpdateMutationEffect(GS.Mutagen);

		Singleton<GlobalUIController>.Instance.UpdateUI();

		MidActionButtonController.ShowFloatingBuyQty(-amount, GS.Mutagen.UnitData.AssetName, true);
	}

	void ConfirmRespecMutagen()
	{
		var confirmActionPanel =
			Singleton<GlobalUIController>.Instance.ConfirmActionPanelPrefab.GetPooledInstance<ConfirmActionPanel>(Singleton<GlobalUIController>.Instance.GlobalOverlayUI);
		// Only opens a confirmation panel; RespecMutagen runs only if the player confirms it.
		confirmActionPanel.InitWithInfo("[22FF22]Respec Mutagen", "Consumes [FF5050]-" + Constants.MUTAGEN_RESPEC_COST + "[-] crystals in order to reset all your mutations. You will gain [22FF22]+" + NumberFormatting.MegaFormat(GS.CachedTotalMutagenSpent, false, false) + "[-] active mutagen.", "[22FF22]RESPEC", "respec", RespecMutagen);
	}
	
	void RespecMutagen()
	{
		// Re-checks crystals, since they may have changed between opening the panel and
		// confirming.
		if (GS.Crystal.Count < Constants.MUTAGEN_RESPEC_COST)
			return;

		// Each active mutation is reset to zero count and marked inactive, and the active-mutation
		// stat drops by one each time. Mutagen items fall outside the switch and are left alone.
		foreach (var ui in GS.MutationUnits)
			switch (ui.UnitType)
			{
				case MUTATION_UNIT_TYPE.MUTATION_BAT:
				case MUTATION_UNIT_TYPE.MUTATION_CLONES:
				case MUTATION_UNIT_TYPE.MUTATION_SWARMWARPS:
				case MUTATION_UNIT_TYPE.MUTATION_RUSHES:
				case MUTATION_UNIT_TYPE.MUTATION_FREQUENCY:
				case MUTATION_UNIT_TYPE.MUTATION_LEPIDOPTERA:
				case MUTATION_UNIT_TYPE.MUTATION_DRONE:
				case MUTATION_UNIT_TYPE.MUTATION_LARVA:
				case MUTATION_UNIT_TYPE.MUTATION_META:
				case MUTATION_UNIT_TYPE.MUTATION_TERRITORY:
					if (ui.Active)
					{
						GS.AdjustPlayerStat(PLAYER_STAT_TYPE.ACTIVE_MUTATIONS, -1);

						ui.Count = Quad.Zero;
						ui.Active = false;
					}
					break;
			}

		// The refund and the notification text both read the cached total before
		// UpdateCachedMutagenSpent recomputes it. Moving that call earlier would change what is
		// refunded.
		GS.Mutagen.Count += GS.CachedTotalMutagenSpent;

		GS.Crystal.AdjustCountAndPlayerStat(-Constants.MUTAGEN_RESPEC_COST);

		Singleton<NotificationsController>.Instance.SpawnGenericNotification("Respec Mutagen", NumberFormatting.MegaFormat(GS.CachedTotalMutagenSpent, false, false) + " Mutagen refunded.", "mutagen", UI_ATLAS.ONE);

		GS.UpdateCachedMutagenSpent();

		// Every effect is refreshed, because any number of mutations may have been reset.
		UpdateAllMutationEffects();

		SetScreenActionButtons();
		
		Singleton<GlobalUIController>.Instance.UpdateUI();
	}

	void UpdateAllMutationEffects()
	{
		foreach (var ui in GS.MutationUnits)
			UpdateMutationEffect(ui);
	}

	void UpdateMutationEffect(MutationUnitItem ui)
	{
		// Types that change shared calculations refresh them. Types with an empty case change no
		// calculations here.
		switch (ui.UnitType)
		{
			case MUTATION_UNIT_TYPE.MUTAGEN_ACTIVE:
				GS.Larvae.UpdateUnitCalculations();
				break;
			case MUTATION_UNIT_TYPE.MUTATION_BAT:
				break;
			case MUTATION_UNIT_TYPE.MUTATION_CLONES:
				break;
			case MUTATION_UNIT_TYPE.MUTATION_SWARMWARPS:
				break;
			case MUTATION_UNIT_TYPE.MUTATION_RUSHES:
				break;
			case MUTATION_UNIT_TYPE.MUTATION_FREQUENCY:
				break;
			case MUTATION_UNIT_TYPE.MUTATION_LEPIDOPTERA:
				// Lepidoptera affects the matching energy unit, energy, HFL and the ascension
				// cost, all refreshed here.
				GS.EnergyUnits.Find(i => i.UnitType == ENERGY_UNIT_TYPE.LEPIDOPTERA)
					.UpdateUnitCalculations();
				GS.Energy.UpdateUnitCalculations();
				GS.HFL.UpdateUnitCalculations();
				GS.UpdateAscensionCost();
				break;
			case MUTATION_UNIT_TYPE.MUTATION_DRONE:
				GS.MeatUnits.Find(i => i.UnitType == MEAT_UNIT_TYPE.DRONE).UpdateMutationMultiplier();
				GS.Meat.UpdateUnitCalculations();
				break;
			case MUTATION_UNIT_TYPE.MUTATION_LARVA:
				GS.Larvae.UpdateUnitCalculations();
				break;
			case MUTATION_UNIT_TYPE.MUTATION_META:
				break;
			case MUTATION_UNIT_TYPE.MUTATION_TERRITORY:
				// Every territory unit recomputes its mutation multiplier before its other
				// calculations.
				for (var i = GS.TerritoryUnits.Count - 1; i >= 0; i--)
				{
					var tui = GS.TerritoryUnits[i];

					tui.UpdateMutationMultiplier();
					tui.UpdateUnitCalculations();
				}
				break;
			case MUTATION_UNIT_TYPE.MUTAGEN_INACTIVE:
				break;
			default:
				throw new ArgumentOutOfRangeException();
		}
	}

	public void OpenAscendDialog()
	{
		// Returns with no dialog while rocket fuel is below the ascension cost.
		if (GS.RocketFuel < GS.AscensionCost)
			return;

		sb.Length = 0;
		sb.Append("Ascending launches your swarm into space to find a new planet to infest ... but space travel is harsh. This restarts the game except for your Mutagen, Crystals, Shards, Gold Bug upgrades and achievements in order to activate all your ");
		sb.Append("[22FF22]");
		sb.Append(NumberFormatting.MegaFormat(dormantMutagenItem.Count, false, true));
		sb.Append("[-] dormant Mutagen.\n\nMutagen can then be spent on powerful mutations to help your swarm grow faster and stronger than ever!");
		
		Debug.Log("ascend");
		// The panel gets Ascend as its callback, so the game state only ascends after the player
		// confirms.
		Singleton<NotificationsController>.Instance.AddScrollingTextPanel("Ascension", sb.ToString(), "ascension", "Ascend", Ascend);
	}

	void Ascend()
	{
		GS.Ascend();
	}
}
