/// <summary>
/// Screen item for mutation units whose count label is empty unless the mutation is Active; mui is
/// set before the base init, which already draws that label.
/// </summary>
public class MutationScreenItemController : ScreenItemController
{
    private MutationUnitItem mui;

    public override void InitWithUnitItem(UnitItem ui, ScreenController sc)
    {
        mui = (MutationUnitItem) ui;
        ItemIndex = (int)mui.UnitType;
        base.InitWithUnitItem(ui, sc);
    }

    protected override void UpdateUnitCountLabel()
    {
        if (mui.Active)
        {
            base.UpdateUnitCountLabel();
        }
        else
        {
            UnitCountLabel.text = string.Empty;
        }
    }
}
