/*
 * Notification that carries one AchievementItem, stored as the constructor receives it.
 */
using UnityEngine;

public class AchievementNotification : Notification
{
	public AchievementItem AI;
	public AchievementNotification(AchievementItem ai)
	{
		AI = ai;
	}
}
