/*
 * Holds shared static values: colours, label colour tags, save names, icon names, gameplay tuning
 * numbers, durations in seconds and store product ids. The const members are compiled into the
 * code that reads them. The Color members are public static fields that are not readonly, so any
 * code can reassign one, and every later reader sees the new value.
 */
using UnityEngine;

public class Constants {

	/// <summary>
	/// Color is a struct, so setting r, g or b on a value read from one of these fields changes
	/// only that copy; only assigning the field itself changes what other readers see.
	/// </summary>
	public static Color TRANSPARENT_BLUE_COLOR = new Color(0.3058824f, 0.2509804f, 1f, .7529412f);
	public static Color LIGHTER_BLUE_COLOR = new Color(0f,0.7647059f,1f);
	public static Color GOLD_COLOR = new Color(1f,0.9294118f,0f);
	public static Color TRANSPARENT_GREY_COLOR = new Color(0.3529412f, .3529412f, .3529412f, .7529412f);
	public static Color LIGHT_GREY_COLOR = new Color(0.627451f, 0.627451f, 0.627451f);
	public static Color GREEN_COLOR = new Color(0.2627451f, 0.972549f, 0.2f);
	public static Color RED_COLOR = new Color(1f, 0.3137255f, .3137255f);
	public static Color PURPLE_COLOR = new Color(.6156863f, 0f, 1f);
	public static Color LIGHT_PURPLE_COLOR = new Color(.7843137f, .4431373f, 1f);

	/// <summary>
	/// These tags are bracketed six-digit hex colours, the inline colour markup that UILabel text
	/// accepts. They are meant to be placed before the text they colour.
	/// </summary>
	public const string GREEN_TEXT = "[22FF22]";
	public const string RED_TEXT = "[FF5050]";
	public const string YELLOW_TEXT = "[FFDD00]";
	public const string ORANGE_TEXT = "[FFB12E]";
	public const string LIGHT_GREY_TEXT = "[DDDDDD]";
	public const string WHITE_TEXT = "[FFFFFF]";
	public const string GOLD_TEXT = "[FFED00]";

	/// <summary>
	/// Renaming either save name makes any code that uses it look under the new name, so data
	/// stored under the old name is no longer read through this constant.
	/// </summary>
	public const string LOCAL_SAVE_NAME = "Swarm-Simulator.savegame";
    public const string LOCAL_STORAGE_SAVE_GAME_NAME = "SwarmSimEvolution_savegame";

    /// <summary>
    /// How often to tick processtime, in seconds
    /// </summary>
    public const float PROCESS_TIME_TICK_FREQUENCY = 0.1f;
		
	/// <summary>
	/// Icon names contain spaces and are matched as exact strings, so they must be used exactly as
	/// written.
	/// </summary>
	public const string ICON_ACHIEVEMENTS = "achievements";
	public const string ICON_SETTINGS = "settings";
	public const string ICON_LEADERBOARDS = "leaderboard";
	public const string ICON_OFFLINE_EARNINGS = "offline earnings";
	public const string ICON_UPDATE_NOTES = "updatenotes";
		
	public const string ICON_LARVA_RUSH_ABILITY = ""; //icons-myAtlas_27
	public const string ICON_SWARMWARP_ABILITY = ""; //icons-myAtlas_25
	public const string ICON_MEAT_RUSH_ABILITY = ""; //icons-myAtlas_26
	public const string ICON_TERRITORY_RUSH_ABILITY = ""; //icons-myAtlas_28
	public const string ICON_CLONE_LARVAE_ABILITY = ""; //icons-myAtlas_029
	public const string ICON_HOUSE_OF_MIRRORS_ABILITY = ""; //icons-myAtlas_29
	
	public const string ICON_ENERGY = "energy";
	public const string ICON_MUTAGEN = "mutagen";
	public const string ICON_ASCENSION = "ascension";
	public const string ICON_RESPEC = "respec";
	public const string ICON_CRYSTAL = "crystal";
	public const string ICON_COCOON = "cocoon";
	public const string ICON_MEAT = "meat";
	public const string ICON_TWINS = "twins";
	public const string ICON_FASTER = "faster";
	public const string ICON_HATCHERY = "hatchery";
	public const string ICON_HATCH = "hatch";
	public const string ICON_EXPANSION = "expansions";
	public const string ICON_EMPOWER = "empower";
	public const string ICON_ELIXIRS = "elixirs";
	public const string ICON_SHOP = "shop";
	public const string ICON_NO_VIDEO_ADS = "no video ads";
	public const string ICON_CRYSTALLINE_KING = "crystalline king";
	/// <summary>
	/// This value is the same string as ICON_ELIXIRS, so both constants name one icon.
	/// </summary>
	public const string ICON_ELIXIR_MEGA = "elixirs";
	public const string ICON_UPGRADE = "upgrade";
	public const string ICON_2X = "2x";
	public const string ICON_RED_X = "red x";
	public const string ICON_UPGRADE_ALL = "upgrade all";
	public const string ICON_INFO = "i button";
	public const string ICON_HELP = "help";
	public const string ICON_SHARD = "shard";
	/// <summary>
	/// ICON_SHARD and ICON_SHARDS differ only by the trailing letter and name different icons.
	/// </summary>
	public const string ICON_SHARDS = "shards";
	public const string ICON_ARCANE_AMPLIFIER = "arcane amplifier";
	public const string ICON_GOLD_BUG = "skitter_goldenbug";
	public const string ICON_ROCKET_FUEL = "rocket fuel";
	public const string ICON_ELIXIR_CONDUIT = "elixir conduit";
	public const string ICON_ELIXIR_FEAST = "elixir feast";
	public const string ICON_ELIXIR_RAGE = "elixir rage";
	public const string ICON_ELIXIR_WARPER = "elixir warper";
	public const string ICON_ELIXIR_WOOHOO = "elixir woohoo";
	public const string ICON_STATS = "stats";
	public const string ICON_CHALLENGES = "challenge";
	public const string ICON_CHALLENGES_LARGE = "challenge large";
	public const string ICON_CANCEL_CHALLENGE = "cancel challenge";
	public const string ICON_WAR_CRY = "war cry";
	public const string ICON_TREASURE_CHEST = "treasure chest";
	public const string ICON_TREASURE_CHEST_LARGE = "treasure chest large";
	public const string ICON_KRED = "kred";
	public const string ICON_TRADE = "trade";

    /// <summary>
    /// At 0.05 energy per second, one energy takes 20 seconds, so filling the default 10000 cap
    /// from zero takes 200000 seconds, about 55.6 hours.
    /// </summary>
    public const float DEFAULT_ENERGY_PER_SECOND = 0.05f;
	public const float DEFAULT_LARVAE_PER_SECOND = 1f;
	public const int DEFAULT_MAX_ENERGY = 10000;
	public const int DEFAULT_MAX_HFL_ENERGY = 10000;
	/// <summary>
	/// One use at this cost takes 500 of the 10000 default store, so a full store covers 20 uses.
	/// </summary>
	public const int DEFAULT_HFL_ENERGY_COST = 500;
	public const float HFL_UPGRADE_BENEFIT = 0.8f;
	/// <summary>
	/// Crystals to activate the HFL, then times the ratio for each level already bought:
	/// 100, 150, 225, 337 ... (GameState.CostToUpgradeHFL, rounded down).
	/// </summary>
	public const int HFL_UPGRADE_STARTING_COST = 100;
	/// <summary>
	/// The ratio is a double, so the cost of each level is computed in floating point before it is
	/// rounded down.
	/// </summary>
	public const double HFL_UPGRADE_COST_RATIO = 1.5d;
	public const int MAX_NUMBER_OF_NEXUS = 5;
	public const int MAX_TIME_OFFLINE_TO_TRIGGER_RESET = 60; // In seconds
	/// <summary>
	/// The expansion level threshold is twice the hatchery level threshold.
	/// </summary>
	public const int MIN_EXPANSIONS_LEVEL_TO_GRANT_MUTAGEN = 80;
	public const int MIN_HATCHERIES_LEVEL_TO_GRANT_MUTAGEN = 40;
	public const float EXPANSIONS_MUTAGEN_FACTOR = 1.12f;
	/// <summary>
	/// This factor is exactly EXPANSIONS_MUTAGEN_FACTOR squared (1.12 × 1.12 = 1.2544), so 1.12^80
	/// equals 1.2544^40 and each factor gives the same value at its own threshold level.
	/// </summary>
	public const float HATCHERIES_MUTAGEN_FACTOR = 1.2544f;
	/// <summary>
	/// This value is far above the largest long (about 9.22e18), so it must stay a double and
	/// cannot be stored in an integer type.
	/// </summary>
	public const double COCOONING_COST = 3.33333e+21;

	/// <summary>
	/// Determines how locked elements will be displayed
	/// </summary>
	public const int UNITS_TO_UNLOCK_ENERGY_SCREEN = 100;
	/// <summary>
	/// Each screen unlocks on its own measure: 10 queens for territory and 2 ascensions for
	/// invasion.
	/// </summary>
	public const int QUEENS_TO_UNLOCK_TERRITORY_SCREEN = 10;
	public const int ASCENSIONS_TO_UNLOCK_INVASION_SCREEN = 2;
	public const int MAX_POSSIBLE_UPGRADES = 1000;

	public const int MUTAGEN_RESPEC_COST = 10; // How much it currently costs to respec mutant mode

	/// <summary>
	/// Rocket fuel for the first ascension, then times the ratio for each ascension made:
	/// 50, 75, 112, 168 ... (GameState.AscensionCost, rounded down). Fuel comes at 1/1000 of the
	/// energy spent on abilities, so the first ascension takes 50000 energy, less any fuel found.
	/// </summary>
	public const int ASCENSION_STARTING_COST = 50;
	public const double ASCENSION_COST_RATIO = 1.5d;

	/// <summary>
	/// What a new game starts with.
	/// </summary>
	public const int STARTING_MEAT = 100;
	public const int STARTING_LARVAE = 10;
	public const int STARTING_TERRITORY = 0;
	public const int STARTING_ENERGY = 0;
	public const int STARTING_CRYSTALS = 0;

	/// <summary>
	/// Thawing grants 500 energy, the same amount as DEFAULT_HFL_ENERGY_COST and one twentieth of
	/// DEFAULT_MAX_ENERGY.
	/// </summary>
	public const int ENERGY_FROM_THAWING = 500;

	/// <summary>
	/// This limit is 30 times MAX_TIME_OFFLINE_TO_TRIGGER_RESET (1800 seconds against 60).
	/// </summary>
	public const int SECONDS_OFFLINE_TO_DISPLAY_AD = 1800; //30 minutes

	public const int GOLD_SKIN_THRESHOLD = 10;

	/// <summary>
	/// With GOLD_BUG_UPGRADE_COST_STEP at 10, level 1 of an upgrade costs exactly one day's default
	/// catch, and level 3 costs three days' catch.
	/// </summary>
	public const int DEFAULT_MAX_GOLD_BUGS_PER_DAY = 10;
	/// <summary>
	/// Level L of a gold-bug upgrade costs L times this many gold bugs (10, 20, 30 ...), as
	/// GoldBugUpgradesPanel.UpgradeCost charges.
	/// </summary>
	public const int GOLD_BUG_UPGRADE_COST_STEP = 10;

	/// <summary>
	/// Raising the default 10000 cap to 20000 takes 500 fused crystals at 20 each.
	/// </summary>
	public const int ENERGY_CAP_RAISE_PER_FUSED_CRYSTAL = 20;

	// IDLE TIMEOUT (time it takes to display "start tutorial" to inactive player)
	public const float IDLE_TIMEOUT = 60f;
	public const float DEFAULT_PANEL_FADE_TIME = 0.1f;
	public const float NOTIFICATION_DISPLAY_TIME = 4f;
	/// <summary>
	/// 28800 seconds is 8 hours, and the default invasion time of 172800 seconds is 48 hours.
	/// </summary>
	public const float WAR_CRY_DEFAULT_TIME = 28800f;
	public const float DEFAULT_INVASION_TIME = 172800f;
	/// <summary>
	/// Each defeat adds 2000 storage, so five defeats add 10000, as much as the default maximum
	/// energy.
	/// </summary>
	public const int ENERGY_STORAGE_PER_ENERGY_SWARM_LORD_DEFEATED = 2000;

	public const float BUTTON_ANIMATION_STAGGER = 0.1f;

	#region In App Purchase Package Ids

	/// <summary>
	/// Each id names a separate store product. The singular and plural elixir ids are distinct
	/// products, not aliases of each other.
	/// </summary>
	public const string IAPID_CRYSTALS_2 = "com.britelix.swarmsimulator.crystals2";
	public const string IAPID_CRYSTALS_5 = "com.britelix.swarmsimulator.crystals5";
	public const string IAPID_CRYSTALS_10 = "com.britelix.swarmsimulator.crystals10";
	public const string IAPID_CRYSTALS_20 = "com.britelix.swarmsimulator.crystals20";
	public const string IAPID_CRYSTALS_30 = "com.britelix.swarmsimulator.crystals30";
	public const string IAPID_CRYSTALS_50 = "com.britelix.swarmsimulator.crystals50";

	public const string IAPID_ELIXIR_WOOHOO = "com.britelix.swarmsimulator.elixirwoohoo";
	public const string IAPID_ELIXIRS_WOOHOO = "com.britelix.swarmsimulator.elixirswoohoo";

	public const string IAPID_ELIXIR_FEAST = "com.britelix.swarmsimulator.elixirfeast";
	public const string IAPID_ELIXIRS_FEAST = "com.britelix.swarmsimulator.elixirsfeast";

	public const string IAPID_ELIXIR_RAGE = "com.britelix.swarmsimulator.elixirrage";
	public const string IAPID_ELIXIRS_RAGE = "com.britelix.swarmsimulator.elixirsrage";

	public const string IAPID_ELIXIR_CONDUIT = "com.britelix.swarmsimulator.elixirconduit";
	public const string IAPID_ELIXIRS_CONDUIT = "com.britelix.swarmsimulator.elixirsconduit";

	public const string IAPID_ELIXIR_WARPER = "com.britelix.swarmsimulator.elixirwarper";
	public const string IAPID_ELIXIRS_WARPER = "com.britelix.swarmsimulator.elixirswarper";
	
	public const string IAPID_PACK_NO_ADS = "com.britelix.swarmsimulator.packnoads";

	public const string IAPID_PACK_CRYSTALLINE_KING = "com.britelix.swarmsimulator.packcrystallineking2";

	public const string IAPID_PACK_ELIXIR_MEGA = "com.britelix.swarmsimulator.packelixirmega";

	public const string IAPID_PACK_CHALLENGE_CRUSHER = "com.britelix.swarmsimulator.packchallengecrusher";
	
	public const string IAPID_PACK_ELIXIR_ULTRA = "com.britelix.swarmsimulator.packelixirultra";
	
	public const string IAPID_PACK_ARCANE_AMPLIFIER = "com.britelix.swarmsimulator.packarcaneamplifier";

	public const string IAPID_PACK_SHARD_DOUBLER = "com.britelix.swarmsimulator.packsharddoubler";

	public const string IAPID_SHARDS_1 = "com.britelix.swarmsimulator.carapaceshards1";
	public const string IAPID_SHARDS_5 = "com.britelix.swarmsimulator.carapaceshards5";
	public const string IAPID_SHARDS_10 = "com.britelix.swarmsimulator.carapaceshards10";
	
	#endregion

	#region App ID

	public const string APPLE_APP_ID = "YOUR_APPLE_APP_ID";

	public const string GOOGLE_APP_ID = "YOUR_GOOGLE_APP_ID";

	#endregion
	
}
