/*
 * Panel listing every achievement as a pooled row, with an overall progress bar. ResetState builds
 * one row per GS.AchievementItems entry and sums all points to get the earned fraction. Each game
 * tick refreshes every row, AchievementItemEarned re-initialises the matching row, and
 * ReturnToPool hands the rows back before the panel itself is pooled.
 */
using System.Collections.Generic;
using UnityEngine;

public class AchievementsPanelController : CloseablePanel
{
    public AchievementItemController AchievementItemControllerPrefab;
    public UIGrid AchievementsGrid;
    public UIProgressBar ProgressBar;
    public UILabel ProgressBarLabel;

    /// <summary>
    /// Filled by ResetContents and cleared in ReturnToPool, so a reused panel starts with no rows.
    /// </summary>
    private List<AchievementItemController> AchievementItemControllers = new List<AchievementItemController>();

    protected override void ResetState()
    {
        base.ResetState();
        // The base call comes first because it assigns GS, which ResetContents reads.
        ResetContents();
    }

    private void ResetContents()
    {
        int totalAchievementPoints = 0;
        foreach (var item in GS.AchievementItems)
        {
            totalAchievementPoints += item.AD.AchievementPointsGranted;
            var itemController = AchievementItemControllerPrefab.GetPooledInstance<AchievementItemController>(AchievementsGrid.transform);
            itemController.InitWithAchievementItem(item);
            AchievementItemControllers.Add(itemController);
        }
        AchievementsGrid.Reposition();
        // Earned points over all points, e.g. 30 earned of 120 gives 0.25, shown as 25%.
        float percentComplete = (float)GS.AchievementPointsEarned / (float)totalAchievementPoints;
        ProgressBar.value = percentComplete;
        ProgressBarLabel.text = "Earned: " + NumberFormatting.MegaFormat(GS.AchievementPointsEarned, false) + " Total: " + NumberFormatting.MegaFormat(totalAchievementPoints, false) + " (" + NumberFormatting.MegaFormat(percentComplete * 100f) + "%)";
    }

    public void AchievementItemEarned(AchievementItem ai)
    {
        // Rows are matched by AchievementID; an item with no row in this panel is ignored.
        var foundItem = AchievementItemControllers.Find(i => i.AI.AchievementID == ai.AchievementID);
        if (foundItem == null)
        {
            return;
        }
        foundItem.InitWithAchievementItem(ai);
    }

    public override void ReturnToPool()
    {
        foreach (var item in AchievementItemControllers)
        {
            item.ReturnToPool();
        }
        AchievementItemControllers.Clear();
        base.ReturnToPool();
    }

    protected override void ProcessGameTime(float deltaTime)
    {
        base.ProcessGameTime(deltaTime);
        foreach (var item in AchievementItemControllers)
        {
            item.UpdateUI();
        }
    }
}
