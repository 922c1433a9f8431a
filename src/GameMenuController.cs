/*
 * Runs the game menu, a radial menu with settings, achievements, leaderboards and statistics
 * entries, and builds the statistics text. Settings, achievements and leaderboards are opened as
 * pooled panel instances under the global overlay UI. Statistics are written line by line into a
 * shared StringBuilder through AddPlayerStatItem and passed to the notifications controller as a
 * scrolling text panel. The radial menu uses the same pattern as the elixir menu:
 * radialMenuController is set on open, and a second open call closes the menu, which clears the
 * field through RadialMenuClosed.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class GameMenuController : Singleton<GameMenuController>
{
	public GameMenuRadialMenuController RadialMenuPrefab;

	public SettingsPanelController SettingsPanelPrefab;

	public AchievementsPanelController AchievementsPanelPrefab;

	public LeaderboardsPanelController LeaderboardsPanelPrefab;

	/// <summary>
	/// Null while no menu is open; this drives the open/close toggle in OpenRadialMenu.
	/// </summary>
	private GameMenuRadialMenuController radialMenuController;

	/// <summary>
	/// Reused for every statistics build; OpenStats clears it first so text from an earlier build
	/// does not carry over.
	/// </summary>
	private StringBuilder sb = new StringBuilder();

	public void RadialMenuClosed()
	{
		this.radialMenuController = null;
	}

	public void OpenRadialMenu()
	{
		if (this.radialMenuController != null)
		{
			this.radialMenuController.CloseMenu(false);
			return;
		}
		this.radialMenuController = this.RadialMenuPrefab.GetPooledInstance<GameMenuRadialMenuController>(Singleton<GlobalUIController>.Instance.GlobalOverlayUI);
		// Each action item pairs the callback to run with the GAME_MENU_ITEM value that identifies
		// the button.
		List<GameMenuRadialMenuActionItem> actionItems = new List<GameMenuRadialMenuActionItem>
		{
			new GameMenuRadialMenuActionItem(this.OpenSettings, GAME_MENU_ITEM.SETTINGS),
			new GameMenuRadialMenuActionItem(this.OpenAchievements, GAME_MENU_ITEM.ACHIEVEMENTS),
			new GameMenuRadialMenuActionItem(this.OpenLeaderboards, GAME_MENU_ITEM.LEADERBOARDS),
			new GameMenuRadialMenuActionItem(this.OpenStats, GAME_MENU_ITEM.STATS)
		};
		this.radialMenuController.Init(UIButton.current.GetComponent<UIWidget>(), actionItems);
		// RadialMenuClosed is passed as the close callback so the field returns to null however
		// the menu is closed.
		this.radialMenuController.OpenMenu(this.RadialMenuClosed);
	}

	public void RadialButtonPressed()
	{
		// The action item is found as a component on a parent of the pressed button.
		GameMenuRadialMenuActionItem actionItem = UIButton.current.GetComponentInParent<GameMenuRadialMenuActionItem>();
		switch (actionItem.GameMenuButtonAction)
		{
		// For all four known entries the press only closes the menu; an unlisted value throws.
		case GAME_MENU_ITEM.SETTINGS:
		case GAME_MENU_ITEM.ACHIEVEMENTS:
		case GAME_MENU_ITEM.LEADERBOARDS:
		case GAME_MENU_ITEM.STATS:
			this.radialMenuController.CloseMenu(false);
			return;
		default:
			throw new ArgumentOutOfRangeException();
		}
	}

	public void OpenAchievements()
	{
		// The returned instance is not kept, so each call asks the pool for a new panel.
		this.AchievementsPanelPrefab.GetPooledInstance<AchievementsPanelController>(Singleton<GlobalUIController>.Instance.GlobalOverlayUI);
	}

	public void OpenSettings()
	{
		this.SettingsPanelPrefab.GetPooledInstance<SettingsPanelController>(Singleton<GlobalUIController>.Instance.GlobalOverlayUI);
	}

	public void OpenLeaderboards()
	{
		this.LeaderboardsPanelPrefab.GetPooledInstance<LeaderboardsPanelController>(Singleton<GlobalUIController>.Instance.GlobalOverlayUI);
	}

	public void OpenStats()
	{
		// Clearing Length keeps the builder's buffer while dropping earlier text.
		this.sb.Length = 0;
		// Lines appear in this fixed order, and AddPlayerStatItem writes nothing for a stat whose
		// value is zero, so lines show up only once the player has progressed that far.
		this.AddPlayerStatItem(PLAYER_STAT_TYPE.LARVAE_SPAWNED);
		this.AddPlayerStatItem(PLAYER_STAT_TYPE.MEAT_GENERATED);
		this.AddPlayerStatItem(PLAYER_STAT_TYPE.TERRITORY_CONQUERED);
		this.AddPlayerStatItem(PLAYER_STAT_TYPE.ENERGY_GENERATED);
		this.AddPlayerStatItem(PLAYER_STAT_TYPE.CRYSTAL_EARNED);
		this.AddPlayerStatItem(PLAYER_STAT_TYPE.CRYSTALS_FUSED);
		this.AddPlayerStatItem(PLAYER_STAT_TYPE.CRYSTALS_THAWED);
		this.AddPlayerStatItem(PLAYER_STAT_TYPE.GOLD_BUGS_CAPTURED);
		this.AddPlayerStatItem(PLAYER_STAT_TYPE.SHARDS_EARNED);
		this.AddPlayerStatItem(PLAYER_STAT_TYPE.SKINS_UNLOCKED);
		this.AddPlayerStatItem(PLAYER_STAT_TYPE.ABILITY_LARVA_RUSH_CAST);
		this.AddPlayerStatItem(PLAYER_STAT_TYPE.ABILITY_SWARMWARP_CAST);
		this.AddPlayerStatItem(PLAYER_STAT_TYPE.ABILITY_MEAT_RUSH_CAST);
		this.AddPlayerStatItem(PLAYER_STAT_TYPE.ABILITY_TERRITORY_RUSH_CAST);
		this.AddPlayerStatItem(PLAYER_STAT_TYPE.ABILITY_CLONE_LARVAE_CAST);
		this.AddPlayerStatItem(PLAYER_STAT_TYPE.ABILITY_HOUSE_OF_MIRRORS_CAST);
		this.AddPlayerStatItem(PLAYER_STAT_TYPE.WOOHOO_ELIXIRS_CONSUMED);
		this.AddPlayerStatItem(PLAYER_STAT_TYPE.FEAST_ELIXIRS_CONSUMED);
		this.AddPlayerStatItem(PLAYER_STAT_TYPE.RAGE_ELIXIRS_CONSUMED);
		this.AddPlayerStatItem(PLAYER_STAT_TYPE.CONDUIT_ELIXIRS_CONSUMED);
		this.AddPlayerStatItem(PLAYER_STAT_TYPE.WARPER_ELIXIRS_CONSUMED);
		// A blank line separates the counters from the play time section.
		this.sb.Append("\n");
		// The ascension game time line shows only once the player has ascended.
		if (GS.PlayerStats[(int)PLAYER_STAT_TYPE.ASCENSIONS] > 0L)
		{
			this.AddPlayerStatItem(PLAYER_STAT_TYPE.GAME_TIME_ELAPSED_THIS_ASCENSION);
		}
		this.AddPlayerStatItem(PLAYER_STAT_TYPE.TOTAL_GAME_TIME_ELAPSED);
		this.sb.Append("Started Playing: ");
		// The start date is wrapped in the same color tag as the stat values and closed with the
		// [-] tag.
		this.sb.Append("[22FF22]");
		// The format gives the full month name, a two-digit day and a four-digit year.
		this.sb.Append(GS.StartedPlaying.ToString("MMMM dd, yyyy"));
		this.sb.Append("[-]\n");
		this.sb.Append("\nStats added as game features unlocked.");
		// The title, the built text and the "stats" identifier go to the notifications controller.
		Singleton<NotificationsController>.Instance.AddScrollingTextPanel("Statistics", this.sb.ToString(), "stats", null, null);
	}

	/// <summary>
	/// Appends one line in the form "Label: value", with the value in a color tag, for a non-zero
	/// stat, and nothing for a zero stat.
	/// </summary>
	private void AddPlayerStatItem(PLAYER_STAT_TYPE s)
	{
		// GS is reloaded from DataController before each read so the value comes from the current
		// game state.
		base.GS = Singleton<DataController>.Instance.GS;
		Quadruple.Quad num = GS.PlayerStats[(int)s];
		// Returning here skips both the label and the value, which is how zero stats stay out of
		// the panel.
		if (num == 0L)
		{
			return;
		}
		switch (s)
		{
		// Types whose case only breaks append no label, and the ": " separator and the value below
		// still follow.
		case PLAYER_STAT_TYPE.UNKNOWN:
		case PLAYER_STAT_TYPE.NONE:
			break;
		case PLAYER_STAT_TYPE.LARVAE_SPAWNED:
			this.sb.Append("Larvae Spawned");
			break;
		case PLAYER_STAT_TYPE.MEAT_GENERATED:
			this.sb.Append("Meat Generated");
			break;
		case PLAYER_STAT_TYPE.TERRITORY_CONQUERED:
			this.sb.Append("Territory Conquered");
			break;
		case PLAYER_STAT_TYPE.ENERGY_GENERATED:
			this.sb.Append("Energy Generated");
			break;
		case PLAYER_STAT_TYPE.DRONES_HATCHED:
			this.sb.Append("Drones Hatched");
			break;
		case PLAYER_STAT_TYPE.QUEENS_HATCHED:
		case PLAYER_STAT_TYPE.NESTS_BUILT:
		case PLAYER_STAT_TYPE.GREATER_QUEENS_HATCHED:
		case PLAYER_STAT_TYPE.HIVES_BUILT:
		case PLAYER_STAT_TYPE.HIVE_QUEENS_HATCHED:
		case PLAYER_STAT_TYPE.HIVE_EMPRESSS_HATCHED:
		case PLAYER_STAT_TYPE.NEUROPROPHETS_HATCHED:
		case PLAYER_STAT_TYPE.HIVE_NEURONS_HATCHED:
		case PLAYER_STAT_TYPE.NEURAL_CLUSTERS_HATCHED:
		case PLAYER_STAT_TYPE.HIVE_NETWORKS_HATCHED:
		case PLAYER_STAT_TYPE.LESSER_HIVE_MINDS_HATCHED:
		case PLAYER_STAT_TYPE.HIVE_MINDS_HATCHED:
		case PLAYER_STAT_TYPE.ARCH_MINDS_HATCHED:
		case PLAYER_STAT_TYPE.OVERMINDS_HATCHED:
		case PLAYER_STAT_TYPE.ASCENDED_HATCHED:
		case PLAYER_STAT_TYPE.COSMIC_NETWORKS_HATCHED:
		case PLAYER_STAT_TYPE.GALACTIC_CLUSTERS_HATCHED:
		case PLAYER_STAT_TYPE.UNIVERSAL_CORTEX_HATCHED:
		case PLAYER_STAT_TYPE.ENDLESS_HATCHED:
		case PLAYER_STAT_TYPE.SWARMLINGS_HATCHED:
		case PLAYER_STAT_TYPE.STINGERS_HATCHED:
		case PLAYER_STAT_TYPE.ARACHNOMORPHS_HATCHED:
		case PLAYER_STAT_TYPE.CULICIMORPHS_HATCHED:
		case PLAYER_STAT_TYPE.LOCUSTS_HATCHED:
		case PLAYER_STAT_TYPE.ROACHS_HATCHED:
		case PLAYER_STAT_TYPE.GIANT_ARACHNOMORPHS_HATCHED:
		case PLAYER_STAT_TYPE.CHILOPODOMORPHS_HATCHED:
		case PLAYER_STAT_TYPE.WASPS_HATCHED:
		case PLAYER_STAT_TYPE.DEVOURERS_HATCHED:
		case PLAYER_STAT_TYPE.GOONS_HATCHED:
		case PLAYER_STAT_TYPE.ACTIVE_NEXUS:
			break;
		case PLAYER_STAT_TYPE.EXPANSIONS_BUILT:
			this.sb.Append("Expansions Built");
			break;
		case PLAYER_STAT_TYPE.ASCENSIONS:
			this.sb.Append("Ascensions");
			break;
		case PLAYER_STAT_TYPE.CRYSTAL_EARNED:
			this.sb.Append("Crystals Earned");
			break;
		case PLAYER_STAT_TYPE.NIGHTBUGS:
			this.sb.Append("Nightbugs Hatched");
			break;
		case PLAYER_STAT_TYPE.LEPIDOPTERA:
		case PLAYER_STAT_TYPE.BATS:
		case PLAYER_STAT_TYPE.ACTIVE_MUTATIONS:
			break;
		case PLAYER_STAT_TYPE.TOTAL_GAME_TIME_ELAPSED:
			this.sb.Append("Total Game Time");
			break;
		case PLAYER_STAT_TYPE.GAME_TIME_ELAPSED_THIS_ASCENSION:
			this.sb.Append("Game Time This Ascension");
			break;
		case PLAYER_STAT_TYPE.ABILITY_LARVA_RUSH_CAST:
			this.sb.Append("Larva Rushes");
			break;
		case PLAYER_STAT_TYPE.ABILITY_SWARMWARP_CAST:
			this.sb.Append("Swarmwarps");
			break;
		case PLAYER_STAT_TYPE.ABILITY_MEAT_RUSH_CAST:
			this.sb.Append("Meat Rushes");
			break;
		case PLAYER_STAT_TYPE.ABILITY_TERRITORY_RUSH_CAST:
			this.sb.Append("Territory Rushes");
			break;
		case PLAYER_STAT_TYPE.ABILITY_CLONE_LARVAE_CAST:
			this.sb.Append("Clone Larvae Casts");
			break;
		case PLAYER_STAT_TYPE.ABILITY_HOUSE_OF_MIRRORS_CAST:
			this.sb.Append("House of Mirrors Casts");
			break;
		case PLAYER_STAT_TYPE.ENERGY_SPENT_THIS_ASCENSION:
			break;
		case PLAYER_STAT_TYPE.TOTAL_ENERGY_SPENT:
			this.sb.Append("Total Energy Spent");
			break;
		case PLAYER_STAT_TYPE.MEAT_GENERATED_THIS_ASCENSION:
			break;
		case PLAYER_STAT_TYPE.WOOHOO_ELIXIRS_CONSUMED:
			this.sb.Append("Woohoo Elixirs Used");
			break;
		case PLAYER_STAT_TYPE.FEAST_ELIXIRS_CONSUMED:
			this.sb.Append("Feast Elixirs Used");
			break;
		case PLAYER_STAT_TYPE.RAGE_ELIXIRS_CONSUMED:
			this.sb.Append("Rage Elixirs Used");
			break;
		case PLAYER_STAT_TYPE.CONDUIT_ELIXIRS_CONSUMED:
			this.sb.Append("Conduit Elixirs Used");
			break;
		case PLAYER_STAT_TYPE.WARPER_ELIXIRS_CONSUMED:
			this.sb.Append("Warper Elixirs Used");
			break;
		case PLAYER_STAT_TYPE.WOOHOO_ELIXIRS_ACQUIRED:
		case PLAYER_STAT_TYPE.FEAST_ELIXIRS_ACQUIRED:
		case PLAYER_STAT_TYPE.RAGE_ELIXIRS_ACQUIRED:
		case PLAYER_STAT_TYPE.CONDUIT_ELIXIRS_ACQUIRED:
		case PLAYER_STAT_TYPE.WARPER_ELIXIRS_ACQUIRED:
			break;
		case PLAYER_STAT_TYPE.GOLD_BUGS_CAPTURED:
			this.sb.Append("Gold Bugs Captured");
			break;
		case PLAYER_STAT_TYPE.SHARDS_EARNED:
			this.sb.Append("Carapace Shards Found");
			break;
		case PLAYER_STAT_TYPE.SKINS_UNLOCKED:
			this.sb.Append("Unit Skins Unlocked");
			break;
		case PLAYER_STAT_TYPE.MUTAGEN_ACTIVATED:
			break;
		case PLAYER_STAT_TYPE.CRYSTALS_FUSED:
			this.sb.Append("Crystals Fused");
			break;
		case PLAYER_STAT_TYPE.CRYSTALS_THAWED:
			this.sb.Append("Crystals Thawed");
			break;
		default:
			// Any PLAYER_STAT_TYPE not listed above gets this placeholder label in the panel.
			this.sb.Append("Something went wrong ... tell the lazy developer!");
			break;
		}
		this.sb.Append(": ");
		this.sb.Append("[22FF22]");
		// The two time stats hold seconds and are shown as a time string; every other stat is
		// shown as a number through MegaFormat.
		if (s == PLAYER_STAT_TYPE.GAME_TIME_ELAPSED_THIS_ASCENSION || s == PLAYER_STAT_TYPE.TOTAL_GAME_TIME_ELAPSED)
		{
			this.sb.Append(SBUtils.FormatSecondsAsTimeString((double)num));
		}
		else
		{
			this.sb.Append(NumberFormatting.MegaFormat(num, true, false));
		}
		this.sb.Append("[-]\n");
	}
}
