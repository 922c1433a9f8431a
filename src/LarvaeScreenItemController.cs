/// <summary>
/// Screen item for larvae units; it sets ItemIndex from the unit type and otherwise keeps the base
/// behaviour.
/// </summary>
public class LarvaeScreenItemController : ScreenItemController
{
    private LarvaeUnitItem lui;

    public override void InitWithUnitItem(UnitItem ui, ScreenController sc)
    {
        lui = (LarvaeUnitItem) ui;
        ItemIndex = (int)lui.UnitType;
        base.InitWithUnitItem(ui, sc);
    }
}
