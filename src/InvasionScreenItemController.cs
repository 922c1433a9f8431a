/*
 * Unit-screen item for invasion units whose count label reads as a count over a limit, or stays
 * empty.
 */
using System;
using Quadruple;

public class InvasionScreenItemController : ScreenItemController
{
    private InvasionUnitItem iui;

    public override void InitWithUnitItem(UnitItem ui, ScreenController sc)
    {
        iui = (InvasionUnitItem) ui;
        ItemIndex = (int)iui.UnitType;
        base.InitWithUnitItem(ui, sc);
    }

    protected override void UpdateUnitCountLabel()
    {
        switch (iui.UnitType)
        {
            case INVASION_UNIT_TYPE.HFL:
                // The HFL entry shows its count over CachedUnitCap once DefeatedOrUpgradedCount is
                // above zero, even when the count itself is zero.
                UnitCountLabel.text = iui.DefeatedOrUpgradedCount > 0 ?
                    string.Format("{0}/{1}", NumberFormatting.MegaFormat(UnitItem.Count), NumberFormatting.MegaFormat(iui.CachedUnitCap)) : string.Empty;
                break;
            default:
                // Other units show their count over the army size from their InvasionUnitData, but
                // only while the count is above zero.
                UnitCountLabel.text = UnitItem.Count > 0 ?
                    string.Format("{0}/{1}", NumberFormatting.MegaFormat(UnitItem.Count), NumberFormatting.MegaFormat(((InvasionUnitData)UnitItem.UnitData).DefaultArmySize)) : string.Empty;
                break;
        }
    }
}
