using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Controller for the <see cref="LeaderboardsPanelController"/> panel.
/// </summary>
public class LeaderboardsPanelController : CloseablePanel {

    #region Inspector exposed fields

    /// <summary>
    /// The label displaying the current statistics.
    /// </summary>
    public UILabel LeaderboardTitleLabel;

    /// <summary>
    /// The label displaying the current state of the leaderboard.
    /// </summary>
    public UILabel StatusLabel;

    /// <summary>
    /// The button to switch to larvae leaderboard.
    /// </summary>
    public UIButton LarvaeLeaderboardButton;

    /// <summary>
    /// The button to switch to gold bugs leaderboard.
    /// </summary>
    public UIButton GoldBugsLeaderboardButton;

    /// <summary>
    /// The button to switch to energy leaderboard.
    /// </summary>
    public UIButton EnergyLeaderboardButton;

    /// <summary>
    /// The button to switch to mutagen leaderboard.
    /// </summary>
    public UIButton MutagenLeaderboardButton;

    /// <summary>
    /// The prefab for leaderboard entries.
    /// </summary>
    public LeaderboardItemController LeaderboardItemControllerPrefab;

    /// <summary>
    /// The grid container of the leaderboard entries.
    /// </summary>
    public UIGrid LeaderboardGrid;

    /// <summary>
    /// The loading layer.
    /// </summary>
    public GameObject LoadingLayer;

    /// <summary>
    /// The loading spinner.
    /// </summary>
    public GameObject LoadingSpinner;

    #endregion

    #region Private variables

    /// <summary>
    /// The currently displayed leaderboard.
    /// </summary>
    private LEADERBOARD currentLeaderboard;

    /// <summary>
    /// The inital scroll position.
    /// </summary>
    private Vector3 initialScrollviewPosition;

    #endregion

    #region Unity lifecycle
    
    protected override void Awake() {
        base.Awake();

        // Saves the scroll view's rest position once, before any scrolling. The scroll target is
        // always worked out from this value, not from where the view happens to be.
        initialScrollviewPosition = LeaderboardGrid.transform.parent.localPosition;
    }

    protected override void ResetState() {
        base.ResetState();

        // First remove existing entries
        RemoveExistingEntries();

        // Then update labels and button states
        SetLeaderboardTitle();
        // The title and buttons use the category kept from the last time the panel was open. The
        // first time, it is the enum's default value.
        SetButtonStates();

        // And start loading the leaderboard
        LoadLeaderboard();
    }

    #endregion

    #region Leaderboard helper methods

    /// <summary>
    /// Removes all existing leaderboard entries.
    /// </summary>
    private void RemoveExistingEntries() {
        // Remove existing leaderboard list entries
        LeaderboardItemController[] existingEntries = LeaderboardGrid.GetComponentsInChildren<LeaderboardItemController>();
        foreach (var oldEntry in existingEntries) {
            // Rows go back to the pool instead of being destroyed. They are reused when the next
            // list is built.
            oldEntry.ReturnToPool();
        }

        // Repositions the grid so the rows that are left close up.
        LeaderboardGrid.Reposition();
    }

    /// <summary>
    /// Sets the label of the leaderboard title.
    /// </summary>
    private void SetLeaderboardTitle() {
        // Update labels
        string leaderboardTitle;
        switch (currentLeaderboard) {
            case LEADERBOARD.LARVAE_SPAWNED:
                leaderboardTitle = "Larvae Spawned";
                break;
            case LEADERBOARD.MUTAGEN_ACTIVATED:
                leaderboardTitle = "Mutagen Activated";
                break;
            case LEADERBOARD.GOLD_BUGS_CAPTURED:
                leaderboardTitle = "Gold Bugs Captured";
                break;
            case LEADERBOARD.ENERGY_GENERATED:
                leaderboardTitle = "Energy Generated";
                break;
            default:
                // Thrown if the enum gets a new value that has no title here.
                throw new ArgumentOutOfRangeException();
        }

        LeaderboardTitleLabel.text = leaderboardTitle;
    }

    /// <summary>
    /// Loads the leaderboard, and automatically anchors to the current user.
    /// </summary>
    private void LoadLeaderboard(int offset = 0) {
        if (Singleton<PlayFabController>.Instance.LoggedIn) {
            LoadingLayer.SetActive(true);
            LoadingSpinner.SetActive(true);
            StatusLabel.text = "Loading ...";

            // Asks for 25 entries around the player's own rank, not from the top, so the player's
            // row is in the result to scroll to. The offset parameter is not passed on.
            Singleton<GameSparksController>.Instance.LoadLeaderboardAroundPlayer(
                currentLeaderboard,
                DisplayLeaderboardEntries,
                25
            );
        } else {
            LoadingLayer.SetActive(true);
            LoadingSpinner.SetActive(false);
            StatusLabel.text = "No cloud connection found, please try enabling it in the game menu.";
        }
    }

    /// <summary>
    /// Sets the styles of the leaderboard buttons.
    /// </summary>
    private void SetButtonStates() {
        // Every button is first reset to green. Then the selected one is set to gold below, so
        // exactly one button is highlighted.
        SBUtils.SetDefaultButtonColors(LarvaeLeaderboardButton, Constants.GREEN_COLOR, true);
        SBUtils.SetDefaultButtonColors(GoldBugsLeaderboardButton, Constants.GREEN_COLOR, true);
        SBUtils.SetDefaultButtonColors(EnergyLeaderboardButton, Constants.GREEN_COLOR, true);
        SBUtils.SetDefaultButtonColors(MutagenLeaderboardButton, Constants.GREEN_COLOR, true);

        // Set currently selected leaderboard gold colored
        switch (currentLeaderboard) {
            case LEADERBOARD.LARVAE_SPAWNED:
                SBUtils.SetDefaultButtonColors(LarvaeLeaderboardButton, Constants.GOLD_COLOR, false);
                break;
            case LEADERBOARD.MUTAGEN_ACTIVATED:
                SBUtils.SetDefaultButtonColors(MutagenLeaderboardButton, Constants.GOLD_COLOR, false);
                break;
            case LEADERBOARD.GOLD_BUGS_CAPTURED:
                SBUtils.SetDefaultButtonColors(GoldBugsLeaderboardButton, Constants.GOLD_COLOR, false);
                break;
            case LEADERBOARD.ENERGY_GENERATED:
                SBUtils.SetDefaultButtonColors(EnergyLeaderboardButton, Constants.GOLD_COLOR, false);
                break;
            default:
                // Thrown if the enum gets a new value that has no button here.
                throw new ArgumentOutOfRangeException();
        }
    }

    /// <summary>
    /// Button callback to load the leaderboards.
    /// </summary>
    public void LoadLeaderboardButtonPressed() {
        // Update currently displayed leaderboard
        currentLeaderboard = LEADERBOARD.LARVAE_SPAWNED;
        // Any button that is not one of these three, including the larvae button, selects the
        // larvae leaderboard.
        if (UIButton.current == GoldBugsLeaderboardButton) {
            currentLeaderboard = LEADERBOARD.GOLD_BUGS_CAPTURED;
        } else if (UIButton.current == EnergyLeaderboardButton) {
            currentLeaderboard = LEADERBOARD.ENERGY_GENERATED;
        } else if (UIButton.current == MutagenLeaderboardButton) {
            currentLeaderboard = LEADERBOARD.MUTAGEN_ACTIVATED;
        }

        // Then update labels and button states
        SetLeaderboardTitle();
        SetButtonStates();

        // And start loading the leaderboard
        LoadLeaderboard();
    }

    #endregion

    #region Callbacks

    /// <summary>
    /// Callback after a leaderboard has been loaded. Displays the entries in the grid.
    /// </summary>
    /// <param name="entries">The loaded leaderboard entries</param>
    private void DisplayLeaderboardEntries(List<LeaderboardEntry> entries) {
        // The loading layer is hidden as soon as any result comes in, even an empty one. An empty
        // list leaves an empty grid after the clear below.
        LoadingLayer.SetActive(false);

        // First remove existing
        RemoveExistingEntries();

        Transform scrollViewTransform = LeaderboardGrid.transform.parent;
        GameObject positionIndicator = null;

        // Skip entries whose position has already been displayed
        List<int> listPositions = new List<int>();
        foreach (var entry in entries) {

            // The same position can come back more than once in one result. Only the first entry
            // for each position gets a row, so no rank appears twice.
            if (listPositions.Contains(entry.Position)) {
                continue;
            }
            listPositions.Add(entry.Position);

            // Then instantiate new ones
            LeaderboardItemController item = LeaderboardItemControllerPrefab.GetPooledInstance<LeaderboardItemController>(LeaderboardGrid.transform);
            item.InitWithPlayerLeaderboardEntry(entry);

            // If this entry is the current user, we want to save that so we can center on him afterwards
            if (entry.PlayerID == Singleton<GameSparksController>.Instance.GameSparksId) {
                positionIndicator = item.gameObject;
            }
        }

        LeaderboardGrid.Reposition();

        // Center the leaderboard on current player if possible (= if in list of entries)
        if (positionIndicator != null) {
            // Scrolls so the player's row lands at the same spot each time. The target is the
            // start position minus the row's offset inside the grid, moved down 250 units. For
            // example, if the start y is 0 and the row sits at y = -600, the target y is 0 -
            // (-600) - 250 = 350. The final 10 is the spring strength passed to SpringPanel.
            SpringPanel.Begin(
                scrollViewTransform.gameObject,
                initialScrollviewPosition - positionIndicator.transform.localPosition + new Vector3(0, -250f, 0),
                10
            );
        }
    }

    #endregion
}
