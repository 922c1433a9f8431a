/*
 * Energy unit definition loaded from JSON; translationClass gives its localization key prefix.
 */
using Newtonsoft.Json;
public class EnergyUnitData : UnitData
{
    public ENERGY_UNIT_TYPE UnitType;
    public double EnergyCost;
    public float Val1;
    public float Val2;

    public EnergyUnitData()
    {
    }

    protected override string translationClass => "Energy Units/";
}
