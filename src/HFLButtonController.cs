/*
 * Button for the HFL control that shows an upgrade progress bar and a capacity bar, with label
 * text supplied by the caller. While the button is live it listens to its BuyQtyController, and
 * each quantity change asks the game state to recompute the HFL drain. The handler is added in
 * ResetState and removed in ReturnToPool, so a pooled instance that is reused keeps a single
 * subscription.
 */
using UnityEngine;

public class HFLButtonController : UnitScreenUIController
{
    public UIProgressBar UpgradeProgressBar;
    public UIProgressBar CapacityProgressBar;
    public UILabel UpgradeProgressBarLabel;
    public UILabel CapacityProgressBarLabel;

    protected override void ResetState()
    {
        base.ResetState();
        BuyQtyController.onQuantityChanged += OnQuantityChanged;
    }

    public void InitWithDetails(int hflLevel, string title, string tooltipText)
    {
        // At level 0 the capacity bar and the quantity picker are hidden; at levels above 1,
        // SBUtils.RomanNumeralsForInt of the level is added to the title.
        CapacityProgressBar.gameObject.SetActive(hflLevel > 0);
        BuyQtyController.gameObject.SetActive(hflLevel > 0);
        if (hflLevel > 1)
        {
            TitleLabel.text = title + " " + SBUtils.RomanNumeralsForInt(hflLevel);
        }
        else
        {
            TitleLabel.text = title;
        }
        
        TooltipTool.TooltipText = tooltipText;
        UpgradeAvailableButton.gameObject.SetActive(false);
    }

    public void UpdateUI(double upgradeProgress, string upgradeLabelContents, double capacityProgress, string capacityLabelContents)
    {
        UpgradeProgressBar.value = (float) upgradeProgress;
        UpgradeProgressBarLabel.text = upgradeLabelContents;
        CapacityProgressBar.value = (float) capacityProgress;
        CapacityProgressBarLabel.text = capacityLabelContents;
        // The button turns blue once upgradeProgress reaches 1 and stays grey before that.
        SBUtils.SetDefaultButtonColors(Button, upgradeProgress >= 1 ? Constants.TRANSPARENT_BLUE_COLOR : Constants.TRANSPARENT_GREY_COLOR);
    }

    private void OnQuantityChanged()
    {
        Singleton<DataController>.Instance.GS.UpdateHFLDrain();
    }

    public override void ReturnToPool()
    {
        BuyQtyController.onQuantityChanged -= OnQuantityChanged;
        base.ReturnToPool();
    }
}
