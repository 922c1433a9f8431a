/// <summary>
/// A button that opens a radial menu of actions (buy quantity, upgrades, elixirs).
/// </summary>
public interface IActionMenu
{
    /// <summary>
    /// Opens the menu; a press while it is open closes it.
    /// </summary>
    void OpenRadialMenu();

    /// <summary>
    /// Called by the radial menu once it has closed.
    /// </summary>
    void RadialMenuClosed();
}
