/*
 * Gold bug upgrade definition that renders its description by swapping tokens for per-level and
 * total benefit values, using the player's current level of this upgrade.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using Newtonsoft.Json;

public class GoldBugUpgradeData
{
    public GOLD_BUG_UPGRADE UpgradeType;
    public string UpgradeName;
    public string Description;
    public float Benefit;
    public float SecondaryBenefit;

    public GoldBugUpgradeData()
    {
    }

    public string FormattedDescription()
    {
        ObscuredInt currUpgradeLevel = DataController.Instance.GS.GoldBugUpgrades[(int) UpgradeType];

        string formattedDescription = Description;
        // Percentages are truncated by the int cast: Benefit 0.05 at level 3 gives 3 × 0.05 × 100
        // = 15, so "15%".
        formattedDescription = formattedDescription.Replace("TOTALBENEFITPERCENTAGE", (int) ((int)currUpgradeLevel * Benefit * 100.0f) + "%");
        formattedDescription = formattedDescription.Replace("TOTALSECONDARYBENEFITPERCENTAGE", (int) ((int)currUpgradeLevel * SecondaryBenefit * 100.0f) + "%");
        // Tokens are replaced longest first because each shorter token is contained in a longer
        // one; replacing "BENEFIT" early would break "TOTALBENEFITPERCENTAGE".
        formattedDescription = formattedDescription.Replace("SECONDARYBENEFITPERCENTAGE", (int) (SecondaryBenefit * 100.0f) + "%");
        formattedDescription = formattedDescription.Replace("BENEFITPERCENTAGE", (int) (Benefit * 100.0f) + "%");
        // Non-percentage forms use the float's default string form.
        formattedDescription = formattedDescription.Replace("TOTALBENEFIT", (Benefit * (int) currUpgradeLevel) + "");
        formattedDescription = formattedDescription.Replace("SECONDARYBENEFIT", SecondaryBenefit + "");
        formattedDescription = formattedDescription.Replace("BENEFIT", Benefit + "");
        return formattedDescription;
    }
}
