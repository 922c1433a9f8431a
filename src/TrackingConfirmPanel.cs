/*
 * Confirmation dialog that fills in its title, icon, description and button text and runs the
 * caller's callbacks: ConfirmAction when confirm is pressed and CancelAction when the close button
 * is pressed.
 */
using GameSparks.Core;
using UnityEngine;

public class TrackingConfirmPanel : CloseablePanel
{
    public UISprite TitleSprite;
    public System.Action ConfirmAction;
    public System.Action CancelAction;
    public UILabel ActionDescriptionLabel;
    public UILabel ConfirmButtonLabel;

    public void InitWithInfo(string title, string actionDescription, string confirmButtonText, string iconName, System.Action confirmAction, System.Action cancelAction = null)
    {
        PanelTitle.text = title;
        ConfirmButtonLabel.text = confirmButtonText;
        TitleSprite.spriteName = iconName;
        ActionDescriptionLabel.text = actionDescription;
        ConfirmAction = confirmAction;
        CancelAction = cancelAction;
    }

    public void ConfirmButtonPressed()
    {
        // Either callback may be null. Confirming closes the panel without running CancelAction.
        ConfirmAction?.Invoke();
        AudioController.PlaySelectSFX();
        AnimateClosed();
    }

    public override void CloseButtonPressed()
    {
        CancelAction?.Invoke();
        base.CloseButtonPressed();
    }
}
