/*
 * Signs the local platform user into GameSparks and keeps that player's leaderboard scores on the
 * server up to date. Login sends the platform user id as the user name with a fixed password. If
 * the server does not recognise the id, it registers the account and then logs in again. A
 * successful login stores the GameSparks id, which is what LoggedIn checks. It then sets the
 * display name, pushes two scores once and starts a one-minute timer for four more. Leaderboard
 * reads map the server's entry list into LeaderboardEntry objects for a caller-supplied callback.
 */
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Core;
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SocialPlatforms;


/// <summary>
/// Plain data record built from a leaderboard response, one per ranked player.
/// </summary>
public class LeaderboardEntry
{
    public string DisplayName;
    public string PlayerID;
    public int Position;
    public int LeaderboardValue;

    public LeaderboardEntry() {}
}


public class GameSparksController : Singleton<GameSparksController> {
    [NonSerialized]
    public string GameSparksId;

    /// <summary>
    /// Holds the id between the failed login and the registration that follows, because
    /// RegisterUser takes no argument and reads it from here.
    /// </summary>
    private string customIdToLoginWith;
    /// <summary>
    /// Registration and authentication both use this same password, so an account created by
    /// RegisterUser can then be logged into with only the id.
    /// </summary>
    private const string DEFAULT_PASSWORD = "defaultPassword";

    public bool LoggedIn {
        get {
            return !string.IsNullOrEmpty(GameSparksId);
        }
    }

    /// <summary>
    /// Clearing the id first is needed, because LoginAndSyncWithGameSparks returns at once while
    /// LoggedIn is true.
    /// </summary>
    public void ReLoginAndSyncWithGameSparks() {
        LogOut();
        LoginAndSyncWithGameSparks();
    }

    /// <summary>
    /// Nothing happens unless Social.localUser is already authenticated; otherwise the next call
    /// only logs a warning.
    /// </summary>
    public void LoginAndSyncWithGameSparks() {
        if (LoggedIn) {
            //user is already logged into GameSparks
            return;
        }
        Debug.Log("attempting GameSparks login");
        LoginAndSyncWithGoogleAccount();
    }


    /// <summary>
    /// Only sends the request; GameSparksId is set later, in ProcessLoginResultAndSync, when the
    /// response arrives.
    /// </summary>
    void LoginAndSyncWithCustomID(string customId) {
        Debug.Log(string.Format("Attempting GameSparks auth with custom ID: {0}", customId));
        customIdToLoginWith = customId;

        new AuthenticationRequest()
            .SetPassword(DEFAULT_PASSWORD)
            .SetUserName(customId)
            .Send(ProcessLoginResultAndSync);
    }

    void LoginAndSyncWithGoogleAccount()
    {
        if (Social.localUser.authenticated) {
            LoginAndSyncWithCustomID(Social.localUser.id);
        } else {
            Debug.LogWarning("LoginAndSyncWithGoogleAccount() should only be called after authenticating user");
        }
    }

    /// <summary>
    /// Same steps as the Google path: the platform user id becomes the GameSparks user name.
    /// </summary>
    void LoginAndSyncWithGameCenterAccount() {
        if (Social.localUser.authenticated) {
            LoginAndSyncWithCustomID(Social.localUser.id);
        } else {
            Debug.LogWarning("LoginAndSyncWithGameCenterAccount() should only be called after authenticating user");
        }
    }

    private void RegisterUser() {
        Debug.Log(string.Format("Attempting GameSparks registration with custom ID: {0}", customIdToLoginWith));

        new RegistrationRequest()
            .SetPassword(DEFAULT_PASSWORD)
            .SetUserName(customIdToLoginWith)
            .SetDisplayName(PlayerDisplayName())
            .Send(ProcessRegistrationResult);
    }

    /// <summary>
    /// On success it goes back to logging in with the same id, so the sync steps run from
    /// ProcessLoginResultAndSync. Errors are only logged and nothing is retried.
    /// </summary>
    void ProcessRegistrationResult(RegistrationResponse response) {
        if (response.HasErrors) {
            Debug.Log(string.Format("Registration failed with error(s): {0}", response.Errors.JSON));
        } else {
            Debug.Log(string.Format("GameSparks registration worked for ID: {0}", customIdToLoginWith));
            LoginAndSyncWithCustomID(customIdToLoginWith);
        }
    }

    void ProcessLoginResultAndSync(AuthenticationResponse authResult) {
        if (authResult.HasErrors) {
            Debug.Log(string.Format("GameSparks Login failed with error(s) {0}", authResult.Errors.JSON));

            // Only an unrecognised user leads to registration; any other error detail, or none,
            // ends the attempt with the error logged.
            string details = authResult.Errors.GetString("DETAILS");

            if (details != null)
            {
                switch(details)
                {
                    case "UNRECOGNISED":
                        
                        RegisterUser();

                        break;

                }
            }
            return;
        }

        // From here on LoggedIn is true, so the UpdateLeaderboardValue calls below are not
        // skipped.
        GameSparksId = authResult.UserId;

        if (authResult.NewPlayer == null)
        {

        } else if(authResult.NewPlayer.Value) {
            //player is new, created a new account
            Debug.Log("new GameSparks account " + GameSparksId + " created");
        } else {
            //returning player, logged into existing account
            Debug.Log("found existing GameSparks account " + GameSparksId);
        }

        new ChangeUserDetailsRequest()
            .SetDisplayName(PlayerDisplayName())
            .Send((response) => {
                if (response.HasErrors) {
                    Debug.Log(string.Format("Setting display name failed with error(s) {0}", response.Errors.JSON));
                } else {
                Debug.Log(string.Format("Player display name set to {0}", authResult.DisplayName));
                }
            }
        );

        // These two scores are sent once per login; the other four go through the repeating timer.
        UpdateLeaderboardValue(LEADERBOARD.MUTAGEN_ACTIVATED, GS.PlayerStats[(int)PLAYER_STAT_TYPE.MUTAGEN_ACTIVATED]);
        UpdateLeaderboardValue(LEADERBOARD.GOLD_BUGS_CAPTURED, GS.PlayerStats[(int)PLAYER_STAT_TYPE.GOLD_BUGS_CAPTURED]);

        // Cancelling first keeps a second login, such as through ReLoginAndSyncWithGameSparks,
        // from starting a second timer. The stats are then sent 1 second after login and every 60
        // seconds after that.
        CancelInvoke("UpdateLeaderboardStats");
        InvokeRepeating("UpdateLeaderboardStats", 1f, 60f);
    }

    private void UpdateLeaderboardStats ()
    {
        UpdateLeaderboardValue(LEADERBOARD.LARVAE_SPAWNED, GS.PlayerStats[(int)PLAYER_STAT_TYPE.LARVAE_SPAWNED]);
        UpdateLeaderboardValue(LEADERBOARD.TERRITORY_CONQUERED, GS.PlayerStats[(int)PLAYER_STAT_TYPE.TERRITORY_CONQUERED]);
        // The meat leaderboard takes its value from the MEAT_GENERATED stat.
        UpdateLeaderboardValue(LEADERBOARD.MEAT_COLLECTED, GS.PlayerStats[(int)PLAYER_STAT_TYPE.MEAT_GENERATED]);
        UpdateLeaderboardValue(LEADERBOARD.ENERGY_GENERATED, GS.PlayerStats[(int)PLAYER_STAT_TYPE.ENERGY_GENERATED]);
    }

    private string PlayerDisplayName()
    {
        var name = "ghost";

        name = Social.localUser.userName;

        return name;
    }

    /// <summary>
    /// The returned short code serves as the event key and the attribute name when scores are
    /// logged, and as the leaderboard short code and score field when reading. Any other enum value
    /// throws ArgumentOutOfRangeException.
    /// </summary>
    string LeaderboardName(LEADERBOARD leaderboard) {
        switch(leaderboard) {
            case LEADERBOARD.LARVAE_SPAWNED:
                return "LarvaeSpawned";
            case LEADERBOARD.MUTAGEN_ACTIVATED:
                return "MutagenActivated";
            case LEADERBOARD.GOLD_BUGS_CAPTURED:
                return "GoldBugsCaptured";
            case LEADERBOARD.TERRITORY_CONQUERED:
                return "TerritoryConquered";
            case LEADERBOARD.ENERGY_GENERATED:
                return "EnergyGenerated";
            case LEADERBOARD.MEAT_COLLECTED:
                return "MeatCollected";
            default:
                throw new ArgumentOutOfRangeException("leaderboard", leaderboard, null);
        }
    }

    /// <summary>
    /// Calls made before login are dropped, with only a log line, and are not queued. SBUtils
    /// converts the Quad to the value that is sent.
    /// </summary>
    public void UpdateLeaderboardValue(LEADERBOARD leaderboard, Quadruple.Quad value) {
        if (!LoggedIn) {
            Debug.Log("player not logged in");
            return;
        }

        var leaderboardName = LeaderboardName(leaderboard);
        var leaderboardValue = SBUtils.LeaderboardValueFromQuad(value);

        new LogEventRequest()
            .SetEventKey(leaderboardName)
            .SetEventAttribute(leaderboardName, leaderboardValue)
            .Send((response) => {
                if (response.HasErrors) {
                    Debug.Log(string.Format("LogEvent failed with errors: {0}", response.Errors.JSON));
                }
            }
        );
    }

    /// <summary>
    /// Asks for count entries around the player plus the top 3. The callback is never called when
    /// the request fails.
    /// </summary>
    public void LoadLeaderboardAroundPlayer(LEADERBOARD leaderboard, Action<List<LeaderboardEntry>> callback, int count = 25) {
        var leaderboardName = LeaderboardName(leaderboard);

        new AroundMeLeaderboardRequest()
            .SetEntryCount(count)
            .SetIncludeFirst(3)
            .SetLeaderboardShortCode(leaderboardName)
            .Send((response) => {
                if (response.HasErrors) {
                    Debug.LogWarning(string.Format("Leaderboard request failed with error(s): {0}", response.Errors.JSON));
                } else {
                    var newEntries = new List<LeaderboardEntry>();
                    // The top entries are added before the entries around the player, so the list
                    // is not in one rank order. Reading .Value throws if an entry lacks the score
                    // field or a rank.
                    foreach (var entry in response.First) {
                        var newEntry = new LeaderboardEntry() {
                            DisplayName = entry.UserName,
                            LeaderboardValue = (int) entry.GetNumberValue(leaderboardName).Value,
                            Position = (int) entry.Rank.Value,
                            PlayerID = entry.UserId
                        };
                        newEntries.Add(newEntry);
                    }

                    foreach (var entry in response.Data) {
                        var newEntry = new LeaderboardEntry() {
                            DisplayName = entry.UserName,
                            LeaderboardValue = (int) entry.GetNumberValue(leaderboardName).Value,
                            Position = (int) entry.Rank.Value,
                            PlayerID = entry.UserId
                        };
                        newEntries.Add(newEntry);
                    }

                    callback(newEntries);
                }
            }
        );
    }

    /// <summary>
    /// Only clears the id; the stats timer keeps running, but its sends are skipped while LoggedIn
    /// is false.
    /// </summary>
    void LogOut () {
        GameSparksId = null;
    }

}
