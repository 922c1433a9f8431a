/*
 * Tracks the player's elixir stock and lets the player spend it through a radial menu. Opening the
 * menu builds one action item per entry in GS.ElixirItems on a pooled menu instance. Pressing a
 * menu button either consumes one of that elixir or, at zero stock, closes the menu and opens the
 * elixir shop. The radialMenuController field holds the open menu and is cleared through the
 * RadialMenuClosed callback, so a second open call closes the menu rather than stacking another.
 * After an elixir is used or expires, ElixirUsedOrExpired recalculates the units that elixir type
 * affects and refreshes the total count label.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ElixirMenuController : Singleton<ElixirMenuController>, IActionMenu
{
	public UILabel ElixirCountLabel;

	public ElixirRadialMenuController RadialMenuPrefab;

	public GameObject ElixirsMenuButton;

	/// <summary>
	/// Non-null only while a radial menu is open; OpenRadialMenu uses it to toggle, and
	/// RadialMenuClosed resets it.
	/// </summary>
	private ElixirRadialMenuController radialMenuController;

	protected override void GameStateChanged(GameState gameState)
	{
		base.GameStateChanged(gameState);
		this.SetElixirsMenuButtonState();
		this.SetElixirCountLabel();
	}

	public void SetElixirsMenuButtonState()
	{
		// The button shows once the first elixir dialog has started or any elixir has a positive
		// count, so it can stay visible at zero stock after that dialog.
		this.ElixirsMenuButton.SetActive(GS.DialogsStarted.Contains((int)DIALOG_SEQUENCE.FIRST_ELIXIR) || GS.ElixirItems.FindAll((ElixirItem i) => i.Count > 0).Count > 0);
	}

	public void ElixirItemCountChanged(ElixirItem e)
	{
		this.SetElixirCountLabel();
		// Count changes can arrive while no menu is open, so they are forwarded only to an
		// existing menu.
		if (this.radialMenuController == null)
		{
			return;
		}
		this.radialMenuController.ElixirItemCountChanged(e);
	}

	private void SetElixirCountLabel()
	{
		// Sums Count over every elixir, e.g. counts 2, 0 and 3 give 5, which MegaFormat then
		// renders.
		int totalCount = 0;
		using (List<ElixirItem>.Enumerator enumerator = GS.ElixirItems.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				ElixirItem current = enumerator.Current;
				totalCount += current.Count;
			}
		}
		ElixirCountLabel.text = NumberFormatting.MegaFormat(totalCount, true);
	}

	public void RadialMenuClosed()
	{
		this.radialMenuController = null;
	}

	public void OpenRadialMenu()
	{
		// A second press while the menu is open closes it, and the close callback then clears the
		// field.
		if (this.radialMenuController != null)
		{
			this.radialMenuController.CloseMenu(false);
			return;
		}
		this.radialMenuController = this.RadialMenuPrefab.GetPooledInstance<ElixirRadialMenuController>(Singleton<GlobalUIController>.Instance.GlobalOverlayUI);
		List<ElixirRadialMenuActionItem> actionItems = new List<ElixirRadialMenuActionItem>();
		using (List<ElixirItem>.Enumerator enumerator = GS.ElixirItems.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				ElixirItem current = enumerator.Current;
				actionItems.Add(new ElixirRadialMenuActionItem(this.RadialButtonPressed, current));
			}
		}
		// UIButton.current is the button whose press triggered this call, and its widget is passed
		// to Init with the action items.
		this.radialMenuController.Init(UIButton.current.GetComponent<UIWidget>(), actionItems);
		this.radialMenuController.OpenMenu(this.RadialMenuClosed);
	}

	private void RadialButtonPressed()
	{
		// Finds the pressed elixir through the radial button controller that is a parent of the
		// pressed button.
		ElixirItem elixirItem = UIButton.current.GetComponentInParent<ElixirRadialMenuButtonController>().ElixirRadialMenuActionItem.ElixirItem;
		AudioController.PlaySelectSFX();
		if (elixirItem.Count > 0)
		{
			// Consuming takes one from stock, counts one use in the elixir's consume stat and adds
			// the buffed duration to the remaining Duration, so repeated uses extend the buff.
			elixirItem.Count--;
			GS.AdjustPlayerStat(elixirItem.ConsumeStatType, 1u);
			elixirItem.Duration += elixirItem.ElixirData.GoldBugUpgradeBuffedDuration();
			Singleton<ActiveBuffsGridController>.Instance.AddElixirBuffItem(elixirItem);
			this.ElixirUsedOrExpired(elixirItem.ElixirType);
			Singleton<GlobalUIController>.Instance.SpawnFloatingLabel("-1", elixirItem.ElixirData.AssetName, UIButton.current.transform, Constants.RED_COLOR, 0, 80, false, 0f, UI_ATLAS.ONE);
			return;
		}
		// With no stock left, the press sends the player to the elixirs shop instead.
		this.radialMenuController.CloseMenu(false);
		Singleton<IAPController>.Instance.OpenShop(SHOP_ITEM_TYPE.ELIXIRS);
	}

	public void ElixirUsedOrExpired(ELIXIR_TYPE elixirType)
	{
		// WARPER needs no recalculation but still reaches the label refresh; an unlisted type
		// throws before the label is refreshed.
		switch (elixirType)
		{
		case ELIXIR_TYPE.WOOHOO:
			GS.Larvae.UpdateUnitCalculations();
			break;
		case ELIXIR_TYPE.FEAST:
			GS.Meat.UpdateUnitCalculations();
			break;
		case ELIXIR_TYPE.RAGE:
		{
			int i = GS.TerritoryUnits.Count - 1;
			while (i >= 0)
			{
				GS.TerritoryUnits[i].UpdateUnitCalculations();
				i--;
			}
			break;
		}
		case ELIXIR_TYPE.CONDUIT:
			GS.EnergyUnits.Find((EnergyUnitItem i) => i.UnitType == ENERGY_UNIT_TYPE.NEXUS).UpdateUnitCalculations();
			GS.Energy.UpdateUnitCalculations();
			GS.HFL.UpdateUnitCalculations();
			// The nexus benefit display is refreshed only when the energy screen is showing, whose
			// controller is cast to EnergyScreenController.
			if (Singleton<GlobalUIController>.Instance.CurrentScreenController.ScreenResourceType == RESOURCE_TYPE.ENERGY)
			{
				((EnergyScreenController)Singleton<GlobalUIController>.Instance.CurrentScreenController).UpdateNexusBenefit();
			}
			break;
		case ELIXIR_TYPE.WARPER:
			break;
		default:
			throw new ArgumentOutOfRangeException();
		}
		this.SetElixirCountLabel();
	}
}
