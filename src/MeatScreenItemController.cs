/// <summary>
/// Screen item for meat units that sets ItemIndex from the unit type and otherwise keeps the base
/// behaviour.
/// </summary>
public class MeatScreenItemController : ScreenItemController
{
    private MeatUnitItem mui;

    public override void InitWithUnitItem(UnitItem ui, ScreenController sc)
    {
        mui = (MeatUnitItem) ui;
        ItemIndex = (int)mui.UnitType;
        base.InitWithUnitItem(ui, sc);
    }
}
