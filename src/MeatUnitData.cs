/*
 * Meat unit definition loaded from JSON; translationClass gives its localization key prefix.
 */
using Newtonsoft.Json;
public class MeatUnitData : UnitData
{
    public MEAT_UNIT_TYPE UnitType;
    public double MeatCost;
    public double UnitCost;
    public int UnitProduction;

    public MeatUnitData()
    {
    }

    protected override string translationClass => "Meat Units/";
}
