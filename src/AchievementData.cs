/// <summary>
/// Holds one achievement's definition as loaded from JSON, and builds its display text by filling
/// placeholders in RequirementDescription. The completion target replaces $REQUIRED, and unit names
/// come from the unit data matched to the completion stat.
/// </summary>
public class AchievementData
{
    public string AchievementName;
    public string RequirementDescription;
    public int AchievementID;
    public int AchievementPointsGranted;
    public PLAYER_STAT_TYPE CompleteRequirement;
    public double RequirementCountToComplete;
    public PLAYER_STAT_TYPE RevealRequirement;
    public double RequirementCountToReveal;
    
    public AchievementData()
    {
    }
    
    public string FormattedRequirementDescription()
    {
        string formattedDescription = RequirementDescription;
        
        formattedDescription =
            formattedDescription.Replace("$REQUIRED", NumberFormatting.MegaFormat(RequirementCountToComplete));
        
        UnitData unitData = SBUtils.UnitDataForPlayerStatType(CompleteRequirement);

        if (unitData != null)
        {
            // "$UNITS" is replaced before "$UNIT" because the shorter token also matches inside
            // the longer one and would leave a stray "S".
            formattedDescription = formattedDescription.Replace("$UNITS", unitData.Plural);
            formattedDescription = formattedDescription.Replace("$UNIT", unitData.Name);
        }
        
        return formattedDescription;
    }

}
