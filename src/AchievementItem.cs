/*
 * Holds one achievement's id and earned timestamp, written under the keys "I" and "D" by
 * GetObjectData and read back by the private constructor. The achievement definition and the game
 * state live in non-serialized fields that are looked up on first use and cached. AchievementState
 * and Progress combine DateEarned with the player stat that the definition names.
 */
using System;
using System.Runtime.Serialization;

[Serializable]
public class AchievementItem : ISerializable
{
  public int AchievementID;
  public double DateEarned;
  [NonSerialized] private AchievementData _ad;

  [NonSerialized] private GameState _gs;

  public AchievementItem(int achievementID)
  {
    AchievementID = achievementID;
    DateEarned = 0;
  }

  /// <summary>
  /// Deserialization constructor: _ad and _gs are not restored here and stay null until AD or GS
  /// first fills them.
  /// </summary>
  private AchievementItem(SerializationInfo info, StreamingContext context)
  {
    AchievementID = (int) info.GetValue("I", typeof(int));
    DateEarned = (double) info.GetValue("D", typeof(double));
  }

  public ACHIEVEMENT_STATE AchievementState
  {
    // A positive DateEarned counts as complete even when the stat is below the requirement; HIDDEN
    // applies only when a reveal stat is set and is still under its reveal count.
    get
    {
      // completed
      if (DateEarned > 0 || GS.PlayerStats[(int) AD.CompleteRequirement] >= AD.RequirementCountToComplete) return ACHIEVEMENT_STATE.COMPLETE;

      // hidden but not completed
      if (AD.RevealRequirement != PLAYER_STAT_TYPE.NONE && GS.PlayerStats[(int) AD.RevealRequirement] < AD.RequirementCountToReveal)
        return ACHIEVEMENT_STATE.HIDDEN;

      // earning but not completed
      return ACHIEVEMENT_STATE.EARNING;
    }
  }

  public AchievementData AD
  {
    get { return _ad ?? (_ad = GameData.Achievements.Find(i => i.AchievementID == AchievementID)); }
  }

  private GameState GS
  {
    get { return _gs ?? (_gs = DataController.Instance.GS); }
  }

  public float Progress
  {
    // A positive DateEarned gives exactly 1; otherwise the value is the stat divided by the
    // completion count, with no clamp applied.
    get { return DateEarned > 0 ? 1 : (float) (GS.PlayerStats[(int) AD.CompleteRequirement] / AD.RequirementCountToComplete); }
  }

  public void GetObjectData(SerializationInfo info, StreamingContext context)
  {
    info.AddValue("I", AchievementID);
    info.AddValue("D", DateEarned);
  }
}
