/*
 * Collects the lower-bar buttons from its children in Awake, keyed by ScreenResourceType, and
 * gives each a back-reference in Start. On every onProcessGameTime tick it refreshes all buttons.
 * On a game-state change it binds each button to the new state's resource items. A button press
 * tells GlobalUIController which screen was chosen, then marks that button selected and every
 * other button unselected.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LowerMenuController : MonoBehaviour
{
	public Dictionary<RESOURCE_TYPE, LowerMenuButtonController> Buttons = new Dictionary<RESOURCE_TYPE, LowerMenuButtonController>();

	[NonSerialized]
	private GameState GS;

	private void Awake()
	{
		Singleton<DataController>.Instance.onGameStateChanged += this.GameStateChanged;
		Singleton<GameController>.Instance.onProcessGameTime += this.ProcessGameTime;
		LowerMenuButtonController[] componentsInChildren = base.GetComponentsInChildren<LowerMenuButtonController>();
		foreach (LowerMenuButtonController lowerMenuButtonController in componentsInChildren)
		{
			// Dictionary.Add throws on a repeated key, so two child buttons with the same
			// ScreenResourceType make Awake fail.
			this.Buttons.Add(lowerMenuButtonController.ScreenResourceType, lowerMenuButtonController);
		}
	}

	private void Start()
	{
		foreach (LowerMenuButtonController current in this.Buttons.Values)
		{
			current.LMC = this;
		}
	}

	private void GameStateChanged(GameState gameState)
	{
		GS = gameState;
		foreach (LowerMenuButtonController current in this.Buttons.Values)
		{
			switch (current.ScreenResourceType)
			{
			case RESOURCE_TYPE.ENERGY:
				current.PrimaryUnitItem = GS.Energy;
				break;
			case RESOURCE_TYPE.LARVAE:
				current.PrimaryUnitItem = GS.Larvae;
				break;
			case RESOURCE_TYPE.MEAT:
				current.PrimaryUnitItem = GS.Meat;
				break;
			case RESOURCE_TYPE.MUTAGEN:
				current.PrimaryUnitItem = GS.Mutagen;
				// The mutagen button also gets the inactive-mutagen unit as its secondary item for
				// the "(+N)" sub label.
				current.SecondaryUnitItem = GS.MutationUnits.Find((MutationUnitItem i) => i.UnitType == MUTATION_UNIT_TYPE.MUTAGEN_INACTIVE);
				break;
			case RESOURCE_TYPE.TERRITORY:
				current.PrimaryUnitItem = GS.Territory;
				break;
			case RESOURCE_TYPE.INVASION:
				// Nothing is bound for invasion; that button's UpdateUI checks for a null
				// PrimaryUnitItem.
				break;
			default:
				throw new NotSupportedException();
			}
		}
	}

	public void SelectScreen(RESOURCE_TYPE screenResourceType)
	{
		// The indexer throws KeyNotFoundException when no child button has that screen type.
		this.ButtonPressed(this.Buttons[screenResourceType]);
	}

	private void ProcessGameTime(float deltaTime)
	{
		this.UpdateUI();
	}

	public void UpdateUI()
	{
		foreach (LowerMenuButtonController current in this.Buttons.Values)
		{
			current.UpdateUI();
		}
	}

	public void ButtonPressed(LowerMenuButtonController button)
	{
		Singleton<GlobalUIController>.Instance.ScreenSelected(button.ScreenResourceType);
		foreach (LowerMenuButtonController current in this.Buttons.Values)
		{
			current.SetState((current != button) ? BUTTON_STATE.UNSELECTED : BUTTON_STATE.SELECTED);
		}
	}
}
