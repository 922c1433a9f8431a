/*
 * Fills one pooled achievement row from an AchievementItem and refreshes it on demand.
 * InitWithAchievementItem stores the item and calls UpdateUI. UpdateUI takes one snapshot of the
 * item's state, then sets the labels and icon colour, the progress bar and the GameObject name
 * from that snapshot, so all three agree within one refresh. Hidden achievements mask the title
 * and requirement but still show their points.
 */
using System;
using UnityEngine;

public class AchievementItemController : PooledObject
{
    public UILabel TitleLabel;
    public UILabel DateEarnedLabel;
    public UILabel RequirementLabel;
    public UILabel PointsGrantedLabel;
    public UILabel ProgressBarLabel;
    public UIProgressBar ProgressBar;
    public UISprite StatusIcon;

    public AchievementItem AI;

    /// <summary>
    /// State copied at the start of UpdateUI; the three update steps read this copy rather than
    /// AI.AchievementState.
    /// </summary>
    private ACHIEVEMENT_STATE knownAchievementState;

    public void InitWithAchievementItem(AchievementItem ai)
    {
        AI = ai;
        UpdateUI();
    }

    /// <summary>
    /// Can be called repeatedly, and the panel calls it every game tick; AI must already be set by
    /// InitWithAchievementItem, or the first read throws a NullReferenceException.
    /// </summary>
    public void UpdateUI()
    {
        knownAchievementState = AI.AchievementState;
        UpdateUIForState();
        UpdateProgressBar();
        UpdateName();
    }

    private void UpdateUIForState()
    {
        if (knownAchievementState == ACHIEVEMENT_STATE.HIDDEN)
        {
            TitleLabel.text = "???";
            RequirementLabel.text = "???";
            PointsGrantedLabel.text = AI.AD.AchievementPointsGranted + string.Empty;
            DateEarnedLabel.text = string.Empty;
        }
        else
        {
            TitleLabel.text = AI.AD.AchievementName;
            RequirementLabel.text = AI.AD.FormattedRequirementDescription();
            PointsGrantedLabel.text = AI.AD.AchievementPointsGranted + string.Empty;
            // A DateEarned of 0 means no earn time is recorded yet and is shown as "Earning ...";
            // any other value is read as a Unix timestamp and shown in local time with the current
            // culture.
            DateEarnedLabel.text = AI.DateEarned == 0d ? "Earning ..." : "Earned: " + SBUtils.ConvertFromUnixTimestamp(AI.DateEarned).ToLocalTime().ToString(System.Globalization.CultureInfo.CurrentCulture);
        }
        switch (knownAchievementState)
        {
            case ACHIEVEMENT_STATE.HIDDEN:
                StatusIcon.color = Color.black;
                break;
            case ACHIEVEMENT_STATE.EARNING:
                StatusIcon.color = Constants.TRANSPARENT_GREY_COLOR;
                break;
            case ACHIEVEMENT_STATE.COMPLETE:
                StatusIcon.color = Color.white;
                break;
            // Any state other than the three handled ones throws, so a new enum value needs a case
            // here and in UpdateName.
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    private void UpdateProgressBar()
    {
        ProgressBar.value = AI.Progress;
        // The bar value is a 0–1 fraction, so 0.25 becomes 25 before formatting, and the % sign is
        // appended afterwards.
        ProgressBarLabel.text = NumberFormatting.MegaFormat(ProgressBar.value * 100f, true) + "%";
    }

    /// <summary>
    /// Builds a name whose text order groups rows as earning (1), complete (2), hidden (3). Earning
    /// rows add the remaining fraction and zero-padded points, e.g. Progress 0.75 with 50 points
    /// gives "1.Earning 0.250 0050".
    /// </summary>
    private void UpdateName()
    {
        switch (knownAchievementState)
        {
            case ACHIEVEMENT_STATE.HIDDEN:
                name = "3." + Strings.HIDDEN;
                break;
            case ACHIEVEMENT_STATE.EARNING:
                name = "1.Earning " + (1f - AI.Progress).ToString("n3") + " " + AI.AD.AchievementPointsGranted.ToString("d4");
                break;
            case ACHIEVEMENT_STATE.COMPLETE:
                name = "2." + Strings.COMPLETE;
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }
}
