/*
 * Invasion unit definition loaded from JSON; translationClass gives its localization key prefix.
 */
using Newtonsoft.Json;
public class InvasionUnitData : UnitData
{
    public INVASION_UNIT_TYPE UnitType;
    public INVASION_UNIT_TYPE UnlockedBy;
    public int DefaultArmySize;

    public InvasionUnitData()
    {
    }

    protected override string translationClass => "Invasion Units/";
}
