/*
 * Confirmation dialog. InitWithInfo sets the texts, icon and both callbacks. The confirm button
 * runs ConfirmAction and then fades the panel out, and the close button runs CancelAction before
 * the base close.
 */
using System;
using UnityEngine;

public class ConfirmActionPanel : CloseablePanel
{
    public UISprite TitleSprite;
    public Action ConfirmAction;
    public Action CancelAction;

    public UILabel ActionDescriptionLabel;
    public UILabel ConfirmButtonLabel;

    public void InitWithInfo(string title, string actionDescription, string confirmButtonText, string iconName, Action confirmAction, Action cancelAction = null)
    {
        PanelTitle.text = title;
        ConfirmButtonLabel.text = confirmButtonText;
        TitleSprite.spriteName = iconName;
        ActionDescriptionLabel.text = actionDescription;
        ConfirmAction = confirmAction;
        // Passing no cancel action clears any action left from a previous use of this pooled
        // panel.
        CancelAction = cancelAction;
    }

    /// <summary>
    /// The confirm action runs before the panel starts closing, once: closing disables the close
    /// button, as CloseButtonPressed reads it.
    /// </summary>
    public void ConfirmButtonPressed()
    {
        if (!CloseButton.isEnabled)
        {
            return;
        }
        if (ConfirmAction != null)
        {
            ConfirmAction();
        }
        AudioController.PlaySelectSFX();
        AnimateClosed();
    }

    public override void CloseButtonPressed()
    {
        // CancelAction runs even when the close button is already disabled, because the enabled
        // check happens only in the base call.
        if (CancelAction != null)
        {
            CancelAction();
        }
        base.CloseButtonPressed();
    }
}
