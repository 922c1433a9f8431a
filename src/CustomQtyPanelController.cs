/*
 * Panel for typing a custom buy quantity. Init chooses the title and help text by allowed mode,
 * stores the BuyQtyController, shows the starting text and fixes the panel's position.
 * SetCustomQtyLabel replaces the shown text, and the controller is notified when the close button
 * is pressed.
 */
using UnityEngine;

public class CustomQtyPanelController : CloseablePanel
{
    public UILabel CustomQtyLabel;
    public UILabel InfoLabel1;
    public UILabel InfoLabel2;
    public UISprite Panel;

    private BuyQtyController buyQtyButtonsController;

    public void Init(BuyQtyController controller, string customLabelContents, QTYS_ALLOWED_MODE qMode)
    {
        switch (qMode)
        {
            case QTYS_ALLOWED_MODE.ALL:
                PanelTitle.text = "CUSTOM QTY";
                InfoLabel1.text = "Enter a custom number (500, 5%, 1e30, 3k, @100, etc.)";
                InfoLabel2.text = "Using '@' means 'up to' that number.";
                break;
            case QTYS_ALLOWED_MODE.PERCENTAGES_ONLY:
                PanelTitle.text = "CUSTOM %";
                InfoLabel1.text = "Enter a custom percentage (1%, 5%, 50%, etc.)";
                InfoLabel2.text = string.Empty;
                break;
            default:
                // Only ALL and PERCENTAGES_ONLY are handled; any other mode throws before the
                // controller is stored.
                throw new System.ArgumentOutOfRangeException("qMode", qMode, null);
        }
        buyQtyButtonsController = controller;
        SetCustomQtyLabel(customLabelContents);
        Panel.transform.localPosition = new Vector3(0, 460, 0);
    }

    public void SetCustomQtyLabel(string contents)
    {
        CustomQtyLabel.text = contents;
    }

    public override void CloseButtonPressed()
    {
        // The controller is notified before the base call checks whether the button is enabled, so
        // this also happens on a press during the fade-out.
        buyQtyButtonsController.CustomQtyPanelControllerClosed();
        base.CloseButtonPressed();
    }
}
