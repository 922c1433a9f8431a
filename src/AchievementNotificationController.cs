using UnityEngine;

/// <summary>
/// Pop-up shown when an achievement is earned.
/// </summary>
public class AchievementNotificationController : NotificationController
{
    public UILabel AchievementNameLabel;
    public UILabel PointsGrantedLabel;
    public UILabel RequirementLabel;
    public UILabel CrystalLabel;

    public override void Init(Notification n)
    {
        var achievementNotification = (AchievementNotification)n;
        var ai = achievementNotification.AI;
        AchievementNameLabel.text = ai.AD.AchievementName;
        PointsGrantedLabel.text = ai.AD.AchievementPointsGranted + string.Empty;
        RequirementLabel.text = ai.AD.FormattedRequirementDescription();
        // The crystal reward line is shown only after the first nexus dialog has been finished.
        // Until then it is hidden, even though points are granted.
        if (Singleton<DataController>.Instance.GS.DialogsFinished.Contains((int)DIALOG_SEQUENCE.FIRST_NEXUS_BOUGHT))
        {
            CrystalLabel.text = "+" + ai.AD.AchievementPointsGranted;
            CrystalLabel.gameObject.SetActive(true);
        }
        else
        {
            CrystalLabel.gameObject.SetActive(false);
        }
        // The base Init runs last, so the labels are already filled when the fade-in starts.
        base.Init(n);
    }

    public void AchievementSelected()
    {
        Singleton<GameMenuController>.Instance.OpenAchievements();
    }

}
