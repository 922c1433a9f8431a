/*
 * Watches the game state's achievements and grants the rewards of each one that becomes complete.
 * When a game state arrives, every achievement with no earned date is copied into a working list.
 * A check that repeats once per second walks that list and handles the first complete entry: it
 * stamps the entry with the current time, removes it, adds its points, refreshes the UI and
 * notifications, and adds crystals once the first-nexus dialog is done.
 */
using System.Collections.Generic;
using UnityEngine;

public class AchievementsController : Singleton<AchievementsController> {

    private List<AchievementItem> unearnedAchievements = new List<AchievementItem>();

    void Start()
    {
        // The method is found by its name string, so it must keep that name; the first check runs
        // one second after Start and then repeats every second.
        InvokeRepeating("CheckForCompletedAchievements", 1, 1);
    }

    protected override void GameStateChanged(GameState gameState)
    {
        base.GameStateChanged(gameState);

        // Improve performance as achievements are checked repeatedly
        unearnedAchievements.Clear();
        foreach(AchievementItem ai in GS.AchievementItems) {
            // A DateEarned of zero marks an achievement as not yet earned; earned ones get a Unix
            // timestamp in CheckForCompletedAchievements.
            if(ai.DateEarned == 0) {
                unearnedAchievements.Add(ai);
            }
        }
    }

    public void CheckForCompletedAchievements()
    {
        foreach(AchievementItem ai in unearnedAchievements) {
            if(ai.AchievementState == ACHIEVEMENT_STATE.COMPLETE) {
                Debug.Log("Achieve earned: " + ai.AD.AchievementName);
                ai.DateEarned = SBUtils.ConvertToUnixTimestamp(System.DateTime.Now);

                // Removing from the list being enumerated works only because the loop breaks right
                // after, so at most one achievement is granted per tick and any others wait for
                // the next second.
                unearnedAchievements.Remove(ai);

                // hand out rewards
                GS.AchievementPointsEarned += ai.AD.AchievementPointsGranted;
                GS.Larvae.UpdateUnitCalculations();

                Singleton<GlobalUIController>.Instance.UpdateUI();
                Singleton<NotificationsController>.Instance.AddAchievementGrantedNotification(ai);

                // Crystals equal to the granted points are added only once the first-nexus dialog,
                // which introduces crystals, is finished.
                if(GS.DialogsFinished.Contains((int)DIALOG_SEQUENCE.FIRST_NEXUS_BOUGHT)) {
                    GS.Crystal.AdjustCountAndPlayerStat(ai.AD.AchievementPointsGranted, false);
                }

                // FindObjectOfType searches the loaded scene, so the panel is told only when one
                // exists.
                AchievementsPanelController apc = FindObjectOfType(typeof(AchievementsPanelController)) as AchievementsPanelController;
                if(apc != null) {
                    apc.AchievementItemEarned(ai);
                }

                break;
            }
        }
    }

    public void UpdateAchievementsProgress(PLAYER_STAT_TYPE statType, Quadruple.Quad progress)
    {
    }

    public void SyncAchievements()
    {
    }
}
