/*
 * Switches the war cry button between two states by progress. At 1 or more, it hides the progress
 * bar, the energy UI and the inherited quantity selector, then enables the scale tween. Below 1,
 * it disables the tween, shows those parts again and fills the bar and three labels.
 */
using UnityEngine;

public class WarCryButtonController : UnitScreenUIController
{
    public UIProgressBar ProgressBar;
    public UILabel ProgressBarLabel;
    public TweenScale WarCryUIScaleTween;
    public UILabel EnergyCostLabel;
    public UILabel TimeGainLabel;
    public GameObject EnergyUI;

    public void UpdateUI(float progress, string progressBarLabelContents, string energyCostLabelContents, string timeGainLabelContents)
    {
        // Labels are written only below full progress, so at 1 or more they keep their last text
        // while hidden.
        if (progress >= 1.0f)
        {
            ProgressBar.gameObject.SetActive(false);
            EnergyUI.gameObject.SetActive(false);
            WarCryUIScaleTween.enabled = true;
            BuyQtyController.gameObject.SetActive(false);
        }
        else
        {
            WarCryUIScaleTween.enabled = false;
            ProgressBar.gameObject.SetActive(true);
            EnergyUI.gameObject.SetActive(true);
            ProgressBar.value = progress;
            ProgressBarLabel.text = progressBarLabelContents;
            EnergyCostLabel.text = energyCostLabelContents;
            TimeGainLabel.text = timeGainLabelContents;
            BuyQtyController.gameObject.SetActive(true);
        }
    }
}
