/*
 * Larvae unit definition loaded from JSON, with its localization key prefix.
 */
using Newtonsoft.Json;
public class LarvaeUnitData : UnitData
{
    public LARVAE_UNIT_TYPE UnitType;

    public LarvaeUnitData()
    {
    }

    protected override string translationClass => "Larvae Units/";
}
