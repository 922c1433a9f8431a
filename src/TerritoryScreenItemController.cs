/// <summary>
/// Screen item for territory units whose name label shows the unit's EmpoweredName; tui is set
/// before the base init, which draws that label.
/// </summary>
public class TerritoryScreenItemController : ScreenItemController
{
    private TerritoryUnitItem tui;

    public override void InitWithUnitItem(UnitItem ui, ScreenController sc)
    {
        tui = (TerritoryUnitItem) ui;
        ItemIndex = (int)tui.UnitType;
        base.InitWithUnitItem(ui, sc);
    }

    public override void UpdateNameLabel()
    {
        UnitNameLabel.text = tui.EmpoweredName();
    }
}
