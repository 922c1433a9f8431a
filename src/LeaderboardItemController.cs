/*
 * Fills one leaderboard row with a name, a formatted score and a rank, and colors its background.
 */
using UnityEngine;

public class LeaderboardItemController : PooledObject {
	public UILabel NameLabel;
	public UILabel ScoreLabel;
	public UILabel PositionLabel;
	public UISprite Background;

	public void InitWithPlayerLeaderboardEntry(LeaderboardEntry e) {
		// Falls back to the player id when no display name is set.
		NameLabel.text = string.IsNullOrEmpty(e.DisplayName) ? e.PlayerID : e.DisplayName;
		ScoreLabel.text = NumberFormatting.MegaFormat(SBUtils.QuadFromLeaderboardValue(e.LeaderboardValue));
		PositionLabel.text = e.Position + ".";

		// highlight local player's score in different color
		if (e.PlayerID == Singleton<GameSparksController>.Instance.GameSparksId) {
			Background.color = Constants.GREEN_COLOR;
		} else {
			// Other rows alternate by rank: even positions are purple and odd positions are light
			// purple.
			Background.color = e.Position % 2 == 0 ? Constants.PURPLE_COLOR : Constants.LIGHT_PURPLE_COLOR;
		}
	}
}
