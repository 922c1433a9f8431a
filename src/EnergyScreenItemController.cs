/*
 * Unit-screen item for energy units that keeps the normal count label for the first six listed
 * types and blanks it for the six action types.
 */
using System;

public class EnergyScreenItemController : ScreenItemController
{
    private EnergyUnitItem eui;

    public override void InitWithUnitItem(UnitItem ui, ScreenController sc)
    {
        // The cast throws if another UnitItem subtype is passed in. eui must be set before the
        // base call, because base.InitWithUnitItem calls UpdateUnitCountLabel, which reads it.
        eui = (EnergyUnitItem) ui;
        ItemIndex = (int)eui.UnitType;
        base.InitWithUnitItem(ui, sc);
    }

    protected override void UpdateUnitCountLabel()
    {
        switch (eui.UnitType)
        {
            case ENERGY_UNIT_TYPE.NEXUS:
            case ENERGY_UNIT_TYPE.ENERGY:
            case ENERGY_UNIT_TYPE.CRYSTAL:
            case ENERGY_UNIT_TYPE.NIGHTBUG:
            case ENERGY_UNIT_TYPE.LEPIDOPTERA:
            case ENERGY_UNIT_TYPE.BAT:
                base.UpdateUnitCountLabel();
                break;
            case ENERGY_UNIT_TYPE.LARVA_RUSH:
            case ENERGY_UNIT_TYPE.SWARMWARP:
            case ENERGY_UNIT_TYPE.MEAT_RUSH:
            case ENERGY_UNIT_TYPE.TERRITORY_RUSH:
            case ENERGY_UNIT_TYPE.CLONE_LARVAE:
            case ENERGY_UNIT_TYPE.HOUSE_OF_MIRRORS:
                UnitCountLabel.text = string.Empty;
                break;
            default:
                // Any unit type not listed above throws.
                throw new ArgumentOutOfRangeException();
        }
    }
}
