/*
 * Lets the player spend gold bugs on four permanent upgrades whose levels are stored in
 * GS.GoldBugUpgrades, indexed by the GOLD_BUG_UPGRADE value. Clicking an upgrade button records
 * its data and its button, and then UpdateUI repaints the buttons, description, cost and reset
 * state. Upgrading raises one level. Resetting goes through a confirm panel, costs RESET_COST
 * crystals and sets every level to zero. Both changes go through UpgradeLevelChanged, which
 * refreshes game-side values before redrawing.
 */
using System;
using System.Linq;
using UnityEngine;

public class GoldBugUpgradesPanel : CloseablePanel {
	public UIButton EntomologyUpgradeButton;
	public UIButton AlchemyUpgradeButton;
	public UIButton ChronomancyUpgradeButton;
	public UIButton ScarabKingUpgradeButton;
	public UIButton UpgradeButton;
	public UIButton ResetButton;
	public UILabel EntomologyUpgradeButtonLabel;
	public UILabel AlchemyUpgradeButtonLabel;
	public UILabel ChronomancyUpgradeButtonLabel;
	public UILabel ScarabKingUpgradeButtonLabel;
	public UILabel DescriptionLabel;
	public UILabel UpgradeCostLabel;

	/// <summary>
	/// Null until an upgrade button is clicked; while it is null, UpdateUI shows the general help
	/// text and hides the upgrade button.
	/// </summary>
	GoldBugUpgradeData selectedGoldBugUpgradeData;
	const int RESET_COST = 100;
	/// <summary>
	/// Button painted gold as the current selection.
	/// </summary>
	private UIButton currentButton;

	protected override void ResetState() {
		base.ResetState();
		selectedGoldBugUpgradeData = null;
		currentButton = null;
		UpdateUI();
	}

	public void ButtonSelected() {
		AudioController.PlaySelectSFX();
		// UIButton.current is the button whose click is being handled; it must carry a
		// GoldBugUpgradeitemController.
		var upgradeItem = UIButton.current.GetComponent<GoldBugUpgradeitemController>();
		selectedGoldBugUpgradeData = GameData.GoldBugUpgrades.Find(i => i.UpgradeType == upgradeItem.GoldBugUpgrade);
		currentButton = UIButton.current;
		UpdateUI();
	}

	void UpdateUI() {
		// All four buttons are reset to blue first, so a previously selected button loses its gold
		// color.
		SBUtils.SetDefaultButtonColors(EntomologyUpgradeButton, Constants.LIGHTER_BLUE_COLOR);
		SBUtils.SetDefaultButtonColors(AlchemyUpgradeButton, Constants.LIGHTER_BLUE_COLOR);
		SBUtils.SetDefaultButtonColors(ChronomancyUpgradeButton, Constants.LIGHTER_BLUE_COLOR);
		SBUtils.SetDefaultButtonColors(ScarabKingUpgradeButton, Constants.LIGHTER_BLUE_COLOR);

		if (currentButton != null) {
			SBUtils.SetDefaultButtonColors(currentButton, Constants.GOLD_COLOR);
		}

		if (selectedGoldBugUpgradeData == null) {
			DescriptionLabel.text = "Collect Gold Bugs to spend on permanent upgrades! Each time you upgrade the cost for the next level goes up. Select an upgrade to learn more.";
			UpgradeButton.gameObject.SetActive(false);
		} else {
			var upgradeCost = UpgradeCost();
			var unspentGoldBugs = GS.UnspentGoldBugs();
			// An unaffordable cost is prefixed with the red text code, and the upgrade button is
			// disabled in the same case.
			UpgradeCostLabel.text = (upgradeCost > unspentGoldBugs ? Constants.RED_TEXT : string.Empty) + NumberFormatting.MegaFormat(upgradeCost);
			UpgradeButton.gameObject.SetActive(true);
			UpgradeButton.isEnabled = upgradeCost <= unspentGoldBugs;

			DescriptionLabel.text = selectedGoldBugUpgradeData.FormattedDescription();
		}

		// Every enum value needs both a switch case and a GameData entry in
		// UpgradeButtonNameLabel, or this refresh throws.
		foreach (var type in Enum.GetValues(typeof(GOLD_BUG_UPGRADE))) {
			UpgradeButtonNameLabel((GOLD_BUG_UPGRADE)type);
		}

		// reset button
		if (GS.SpentGoldBugs() > 0) {
			// The reset button appears only once something has been spent, and it can be clicked
			// only with at least RESET_COST crystals.
			ResetButton.gameObject.SetActive(true);
			ResetButton.isEnabled = GS.Crystal.Count >= RESET_COST;
		} else {
			ResetButton.gameObject.SetActive(false);
		}
	}

	void UpgradeButtonNameLabel(GOLD_BUG_UPGRADE upgradeType) {
		var upgradeLevel = GS.GoldBugUpgrades[(int)upgradeType];
		
		// labels
		var upgradeData = GameData.GoldBugUpgrades.Find(i => i.UpgradeType == upgradeType);

		// Level 0 shows just the name; level 3 adds a new line with the level written as a Roman
		// numeral.
		switch (upgradeType) {
			case GOLD_BUG_UPGRADE.ALCHEMY:
				AlchemyUpgradeButtonLabel.text = upgradeData.UpgradeName + (upgradeLevel > 0 ? $"\n{SBUtils.RomanNumeralsForInt(upgradeLevel)}" : string.Empty);
				break;
			case GOLD_BUG_UPGRADE.CHRONOMANCY:
				ChronomancyUpgradeButtonLabel.text = upgradeData.UpgradeName + (upgradeLevel > 0 ? $"\n{SBUtils.RomanNumeralsForInt(upgradeLevel)}" : string.Empty);
				break;
			case GOLD_BUG_UPGRADE.ENTOMOLOGIST:
				EntomologyUpgradeButtonLabel.text = upgradeData.UpgradeName + (upgradeLevel > 0 ? $"\n{SBUtils.RomanNumeralsForInt(upgradeLevel)}" : string.Empty);
				break;
			case GOLD_BUG_UPGRADE.SCARAB_KING:
				ScarabKingUpgradeButtonLabel.text = upgradeData.UpgradeName + (upgradeLevel > 0 ? $"\n{SBUtils.RomanNumeralsForInt(upgradeLevel)}" : string.Empty);
				break;
			default:
				throw new ArgumentOutOfRangeException();
		}
	}

	int UpgradeCost() {
		// The next level costs one step more than the current level, so at level 2 the price is 3
		// × GOLD_BUG_UPGRADE_COST_STEP.
		var upgradeLevel = GS.GoldBugUpgrades[(int)selectedGoldBugUpgradeData.UpgradeType];
		// 10, 20, 30, 40, 50...
		return (upgradeLevel + 1) * Constants.GOLD_BUG_UPGRADE_COST_STEP;
	}

	public void UpgradeButtonPressed() {
		if (selectedGoldBugUpgradeData == null) return;

		var upgradeCost = UpgradeCost();
		var unspentGoldBugs = GS.UnspentGoldBugs();
		// Repeats the affordability check from UpdateUI and plays the error sound instead of
		// raising the level.
		if (upgradeCost > unspentGoldBugs) {
			AudioController.PlayErrorSFX();
		} else {
			AudioController.PlaySelectSFX();
			// Only the stored level changes here; UpgradeLevelChanged then applies it to the game
			// and redraws.
			GS.GoldBugUpgrades[(int)selectedGoldBugUpgradeData.UpgradeType]++;
			UpgradeLevelChanged();
		}
	}

	public void ResetButtonPressed() {
		var confirmActionPanel = Singleton<GlobalUIController>.Instance
			.ConfirmActionPanelPrefab.GetPooledInstance<ConfirmActionPanel>(Singleton<GlobalUIController>.Instance.GlobalOverlayUI);
		// ResetUpgrades runs only if the player confirms in the shared confirm panel.
		confirmActionPanel.InitWithInfo("RESET UPGRADES",
			$"Regain all your spent gold bugs ({NumberFormatting.MegaFormat(GS.SpentGoldBugs())}) so you can use them on different upgrades.",
			"RESET", String.Empty,
			ResetUpgrades);
	}

	void ResetUpgrades() {
		// Crystals are checked again at confirm time; without enough, nothing is deducted or
		// reset.
		if (GS.Crystal.Count < RESET_COST) {
			AudioController.PlayErrorSFX();
			return;
		}

		GS.Crystal.AdjustCountAndPlayerStat(-RESET_COST);
		for (int i = 0; i < GS.GoldBugUpgrades.Count; i++) {
			GS.GoldBugUpgrades[i] = 0;
		}
		
		UpgradeLevelChanged();
	}

	void UpgradeLevelChanged() {
		// Game-side values are refreshed first, and then the global UI and this panel are redrawn.
		Singleton<GameController>.Instance.UpdateWarperBuffedBenefit();
		Singleton<GlobalUIController>.Instance.CurrentScreenController.UpdateEntomologistBonus();
		Singleton<GlobalUIController>.Instance.UpdateUI();
		UpdateUI();
	}
}
