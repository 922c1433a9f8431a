/*
 * Describes an elixir loaded from JSON and builds its description text, with the duration
 * stretched by the player's alchemy gold bug upgrade level.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
public class ElixirData
{
    public ELIXIR_TYPE ElixirType;
    public string ElixirName;
    public string ElixirDescription;
    public string AssetName;
    public float ElixirBenefit;
    public int ElixirDuration;
    public int ElixirCost;

    public ElixirData()
    {
    }

    public int GoldBugUpgradeBuffedDuration()
    {
        GoldBugUpgradeData goldBugUpgradeData = GameData.GoldBugUpgrades.Find(i => i.UpgradeType == GOLD_BUG_UPGRADE.ALCHEMY);
        ObscuredInt currentUpgradeCount = DataController.Instance.GS.GoldBugUpgrades[(int) GOLD_BUG_UPGRADE.ALCHEMY];
        // Duration grows linearly with level: 600 s with Benefit 0.25 at level 2 gives 600 × (1 +
        // 2 × 0.25) = 900. The int cast truncates any fraction.
        var buffedDuration = ElixirDuration * (1 + (int)currentUpgradeCount * goldBugUpgradeData.Benefit);
        return (int) buffedDuration;
    }

    public string FormattedElixirDescription()
    {
        // The "[22FF22]" and "[-]" tags color the inserted value.
        string formattedDescription = ElixirDescription.Replace("BENEFITX", "[22FF22]" + ElixirBenefit + "x[-]");
        formattedDescription =
            formattedDescription.Replace("DURATION", "[22FF22]" + SBUtils.FormatSecondsAsTimeString(GoldBugUpgradeBuffedDuration()) + "[-]");
        return formattedDescription;
    }
}
