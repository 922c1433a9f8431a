/*
 * Territory unit definition loaded from JSON, with its meat cost, reveal threshold, production
 * rate, and key prefix.
 */
using Newtonsoft.Json;
public class TerritoryUnitData : UnitData
{
    public TERRITORY_UNIT_TYPE UnitType;
    public double MeatCost;
    public double MeatQtyToReveal;
    public double ProductionPerSecond;

    public TerritoryUnitData()
    {
    }

    protected override string translationClass => "Territory Units/";
}
