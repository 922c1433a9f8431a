/*
 * Shows the figures of a cloud save beside those of the current game and lets the player choose
 * one. InitWithCloudGameSave keeps the cloud GameState and builds comparison text for crystals,
 * shards, ascensions, gold bugs and earned achievements. Keeping local asks PlayFabController to
 * overwrite the cloud copy and then closes the panel. Loading the cloud save resets the game with
 * the stored state.
 */
using System.Linq;
using System.Text;

public class ConfirmCloudLoadPanelController : CloseablePanel
{
    public UILabel ContentsLabel;

    [System.NonSerialized]
    private GameState cloudSave;

    public void InitWithCloudGameSave(GameState cloudGameState)
    {
        cloudSave = cloudGameState;
        var contentsBuilder = new StringBuilder();
        contentsBuilder.Append("Hello! It looks like you might have a cloud save with more progress than your current game:\n\n");
        // GS is read here, so ResetState must have run on this panel before this call.
        contentsBuilder.Append(string.Format("Cloud Crystals Earned: {0} Current: {1}\n", NumberFormatting.MegaFormat(cloudGameState.Crystal.Count, true, false), NumberFormatting.MegaFormat(GS.Crystal.Count, true, false)));
        contentsBuilder.Append(string.Format("Cloud Shards Collected: {0} Current: {1}\n", NumberFormatting.MegaFormat(cloudGameState.PlayerStats[(int)PLAYER_STAT_TYPE.SHARDS_EARNED], true, false), NumberFormatting.MegaFormat(GS.PlayerStats[(int)PLAYER_STAT_TYPE.SHARDS_EARNED], true, false)));
        contentsBuilder.Append(string.Format("Cloud Ascensions: {0} Current: {1}\n", NumberFormatting.MegaFormat(cloudGameState.PlayerStats[(int)PLAYER_STAT_TYPE.ASCENSIONS], true, false), NumberFormatting.MegaFormat(GS.PlayerStats[(int)PLAYER_STAT_TYPE.ASCENSIONS], true, false)));
        contentsBuilder.Append(string.Format("Cloud Gold Bugs Collected: {0} Current: {1}\n", NumberFormatting.MegaFormat(cloudGameState.PlayerStats[(int)PLAYER_STAT_TYPE.GOLD_BUGS_CAPTURED], true, false), NumberFormatting.MegaFormat(GS.PlayerStats[(int)PLAYER_STAT_TYPE.GOLD_BUGS_CAPTURED], true, false)));
        // An achievement counts as earned when its DateEarned is above 0, the same
        // zero-means-unearned rule the achievement rows use.
        contentsBuilder.Append(string.Format("Cloud Achievements: {0} Current: {1}", NumberFormatting.MegaFormat(cloudGameState.AchievementItems.Count(a => a.DateEarned > 0d), true), NumberFormatting.MegaFormat(GS.AchievementItems.Count(a => a.DateEarned > 0d), true)));
        ContentsLabel.text = contentsBuilder.ToString();
    }
    
    public void KeepLocalButtonSelected()
    {
        Singleton<PlayFabController>.Instance.OverwriteCloudGameState(false);
        CloseButtonPressed();
    }

    public void LoadCloudSaveButtonSelected()
    {
        Singleton<DataController>.Instance.ResetGameWithNewGameState(cloudSave);
    }
}
