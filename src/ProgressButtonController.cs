/*
 * Pooled unit-screen button with a progress bar, an optional upgrade control and an optional
 * '+quantity' label for what it buys. InitWithDetails configures the button and resets the buy
 * cache. UpdateUI is then called with fresh progress and rebuilds the quantity label only when the
 * quantity or affordability differs from the last drawn value.
 */
using UnityEngine;

public class ProgressButtonController : UnitScreenUIController
{
	public UIProgressBar ProgressBar;
    public UILabel ProgressBarLabel;
    public UILabel BuyingQtyLabel;
    public UISprite ProgressIcon;

    private bool progressDisables;
    private string buyItemIcon;

    public void InitWithDetails(UpgradeItem upgradeItem, string title, string tooltipText, string buttonIcon,
        string progressIcon, bool disableFromProgress = false, string buyingItemIcon = null)
    {
        // -1 with not affordable is the unset marker, so the first UpdateUI call with any other
        // value draws the label.
        cachedBuyQty = new AffordableQty(-1, false);
        UpgradeAvailableButton.gameObject.SetActive(upgradeItem != null);
        if (upgradeItem != null)
        {
            UpgradeController.Init(upgradeItem);
        }
        
        TitleLabel.text = title;
        TooltipTool.TooltipText = tooltipText;
        ButtonIcon.spriteName = buttonIcon;
        ProgressIcon.spriteName = progressIcon;
        progressDisables = disableFromProgress;
        // The quantity label exists only when a buying icon is given, and UpdateUI skips it while
        // it is inactive.
        BuyingQtyLabel.gameObject.SetActive(buyingItemIcon != null);
        buyItemIcon = buyingItemIcon;
    }

    /// <summary>
    /// When buyQty is left out, the default AffordableQty is used; this only matters while the
    /// quantity label is shown.
    /// </summary>
    public void UpdateUI(double progress, string progressBarLabelContents, AffordableQty buyQty = new AffordableQty())
    {
        ProgressBar.value = (float) progress;
        ProgressBarLabel.text = progressBarLabelContents;

        if (BuyingQtyLabel.isActiveAndEnabled)
        {
            if (buyQty.Qty != cachedBuyQty.Qty || buyQty.Afforable != cachedBuyQty.Afforable)
            {
                sb.Length = 0;
                sb.Append(buyQty.Afforable ? "[22FF22]" : "[DDDDDD]");
                sb.Append("+");
                sb.Append(NumberFormatting.MegaFormat(buyQty.Qty, false));
                sb.Append("#");
                sb.Append(buyItemIcon);
                BuyingQtyLabel.text = sb.ToString();
                cachedBuyQty = buyQty;    
            }
        }

        // With disableFromProgress set, the button stays grey until progress reaches 1; otherwise
        // it is always blue.
        if (progressDisables)
        {
            SBUtils.SetDefaultButtonColors(Button, progress >= 1 ? Constants.TRANSPARENT_BLUE_COLOR : Constants.TRANSPARENT_GREY_COLOR);    
        }
        else
        {
            SBUtils.SetDefaultButtonColors(Button, Constants.TRANSPARENT_BLUE_COLOR);
        }

        if (UpgradeController != null)
        {
            UpgradeController.SetAvailabilityState();
        }
    }
}
