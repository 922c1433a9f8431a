/*
 * Keeps the player's game state and purchases in step with a PlayFab account. Login uses the
 * authenticated social-platform user ID as a PlayFab custom ID. A successful login stores
 * PlayFabId, sets the display name and starts two repeating timers: one for cloud sync and one for
 * inventory checks. Cloud sync reads the stored save. If the cloud copy has more progress, the
 * player is offered it; otherwise the local state overwrites it. An invalid or expired session
 * triggers a fresh login, which restarts the timers.
 */
using PlayFab;
using PlayFab.ClientModels;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

//https://playfab.wordpress.com/2014/04/09/a-guide-for-new-playfab-users/
//Unity3D: https://api.playfab.com/playstream/2015/08/unity3d-gettingstarted
public class PlayFabController : Singleton<PlayFabController> {
    /// <summary>
    /// Reads and writes both use this single user-data key, which holds the whole exported game
    /// state as one string.
    /// </summary>
    private const string CLOUD_SAVE_NAME = "savegame";
    /// <summary>
    /// Only ProcessLoginResultAndSync sets this, and LogOut clears it. Every guarded method treats
    /// null or empty as logged out.
    /// </summary>
    public string PlayFabId;

    public ConfirmCloudLoadPanelController ConfirmCloudLoadPanelControllerPrefab;

    public bool LoggedIn {
        get {
            return !string.IsNullOrEmpty(PlayFabId);
        }
    }

    /// <summary>
    /// LogOut runs first so that LoggedIn is false. LoginAndSyncWithPlayFab then takes the login
    /// branch instead of syncing with the dead session.
    /// </summary>
    public void ReLoginAndSyncWithPlayFab() {
        LogOut();
        LoginAndSyncWithPlayFab();
    }

    /// <summary>
    /// Once logged in, this call only syncs; it does not log in again.
    /// </summary>
    public void LoginAndSyncWithPlayFab() {
        if (LoggedIn) {
            SyncGameStateWithCloud();
        } else {
            Debug.Log("attempting PlayFab login");
            LoginAndSyncWithGoogleAccount();
        }
    }

    /// <summary>
    /// With CreateAccount true, the first login with an ID creates the account, and later logins
    /// with the same ID reach that same account.
    /// </summary>
    void LoginAndSyncWithCustomID(string customId) {
        Debug.Log(string.Format("Logging in with custom ID: {0}", customId));

        var request = new LoginWithCustomIDRequest {
            TitleId = PlayFabSettings.TitleId,
            CreateAccount = true,
            CustomId = customId,
        };

        PlayFabClientAPI.LoginWithCustomID(request, ProcessLoginResultAndSync, (error) => { Debug.Log("Error logging in player with custom ID: " + error.ErrorMessage); });
    }

    #region Google

    /// <summary>
    /// If the social user is not authenticated, this only logs a warning. PlayFabId stays empty, so
    /// the sync and inventory methods keep refusing to run.
    /// </summary>
    void LoginAndSyncWithGoogleAccount() {
        if (Social.localUser.authenticated) {
            LoginAndSyncWithCustomID(Social.localUser.id);
        } else {
            Debug.LogWarning("LoginAndSyncWithGoogleAccount() should only be called after authenticating user");
        }
    }

    #endregion

    #region Game Center

    void LoginAndSyncWithGameCenterAccount() {
        if (Social.localUser.authenticated) {
            LoginAndSyncWithCustomID(Social.localUser.id);
        } else {
            Debug.LogWarning("LoginAndSyncWithGameCenterAccount() should only be called after authenticating user");
        }
    }

    #endregion

    #region Kongregate

    /// <summary>
    /// The numeric ID is sent as its decimal string, e.g. 1234 becomes "1234".
    /// </summary>
    void LoginAndSyncWithKongregate(int kongId, string authTicket) {
        var request = new LoginWithKongregateRequest {
            TitleId = PlayFabSettings.TitleId,
            KongregateId = "" + kongId,
            AuthTicket = authTicket,
            CreateAccount = true,
        };

        PlayFabClientAPI.LoginWithKongregate(request, ProcessLoginResultAndSync, (error) => {
            Debug.Log("Error logging in player with Kongregate details: ");
            Debug.Log(error.ErrorMessage);
            Debug.Log("TitleId:: " + PlayFabSettings.TitleId + " KongregateId: " + kongId);
        });
    }

    #endregion 

    /// <summary>
    /// All login paths finish here. Setting PlayFabId is what makes LoggedIn true for every later
    /// call.
    /// </summary>
    void ProcessLoginResultAndSync(LoginResult loginResult) {
        PlayFabId = loginResult.PlayFabId;

        if (loginResult.NewlyCreated) {
            Debug.Log("new PlayFab account " + PlayFabId + " created");
        } else {
            Debug.Log("found existing PlayFab account " + PlayFabId);
        }

        var request = new UpdateUserTitleDisplayNameRequest {
            DisplayName = PlayerDisplayName()
        };

        // A failure to set the display name is only logged and does not stop the timers below.
        PlayFabClientAPI.UpdateUserTitleDisplayName(request, (result) => {
            Debug.Log("set player display name");
        }, (error) => {
            Debug.Log("Error setting player display name:");
            Debug.Log(error.ErrorMessage);
        });

        // Cancelling first stops repeated logins from stacking duplicate timers. After login at
        // time t, the first sync runs at t+3s and then every 60s. The first inventory check runs
        // at t+5s and then every 3600s. The timers find methods by name, so renaming them silently
        // stops the timers.
        CancelInvoke("SyncGameStateWithCloud");
        InvokeRepeating("SyncGameStateWithCloud", 3.0f, 60.0f);
        CancelInvoke("CheckInventory");
        InvokeRepeating("CheckInventory", 5.0f, 3600.0f);
    }

    string PlayerDisplayName() {
        var displayName = string.Empty;

        displayName = Social.localUser.userName; //works for both GC and GPG

        return displayName;
    }

    void CheckInventory() {
        if (!LoggedIn) {
            Debug.LogWarning("Not logged into PlayFab, can't check inventory");
            return;
        }

        Debug.Log("checking inventory");

        GetUserInventoryRequest request = new GetUserInventoryRequest();
        PlayFabClientAPI.GetUserInventory(request, (GetUserInventoryResult result) => {
            List<ItemInstance> inventory = result.Inventory;
            // An empty inventory does nothing.
            if (inventory.Count > 0) {
                foreach (var inventoryItem in inventory) {
                    //is a known item
                    var shopItemData = GameData.ShopItems.Find(i => i.IAPID == inventoryItem.ItemId);
                    if (shopItemData == null) {
                        Debug.Log("unknown player inventory item");
                        continue;
                    }

                    // Single-use items stay in the PlayFab inventory and are seen again at every
                    // hourly check. The local purchase list is what stops them being granted
                    // twice.
                    if (shopItemData.SingleUse) {
                        if (GS.PurchaseItems.Find(i => i.IAPID == shopItemData.IAPID) != null) { //player already has it
                            Debug.Log("player already has item " + shopItemData.ItemName);
                            continue;
                        }

                        Debug.Log(string.Format("granting {0}", shopItemData.IAPID));
                        IAPController.Instance.GrantItemForFree(shopItemData);
                    } else { //delete it
                        ConsumeInventoryItem(inventoryItem, shopItemData);
                    }
                }
            }
        }, (error) => {
            Debug.LogWarning("couldn't get user inventory: " + error.ErrorMessage);
        });
    }

    /// <summary>
    /// One use is consumed per call. The grant happens only in the success callback, so a failed
    /// consume grants nothing and leaves the item for the next check.
    /// </summary>
    void ConsumeInventoryItem(ItemInstance item, ShopItemData shopItemData) {
        var request = new ConsumeItemRequest {
            ItemInstanceId = item.ItemInstanceId,
            ConsumeCount = 1
        };

        PlayFabClientAPI.ConsumeItem(request, (result) => {
            IAPController.Instance.GrantItemForFree(shopItemData);
            Debug.Log("consumed player inventory item " + item.ItemId);
        }, (error) => {
            Debug.LogWarning("failed to consume player inventory item: " + error.ErrorMessage);
        });
    }

    #region Sync Game State
    /// <summary>
    /// The repeating timer calls this parameterless overload, so scheduled syncs never notify the
    /// player.
    /// </summary>
    public void SyncGameStateWithCloud() {
        SyncGameStateWithCloud(false);
    }

    public void SyncGameStateWithCloud(bool notifyPlayer) {
        if (!LoggedIn) {
            Debug.LogWarning("Not logged into PlayFab, can't set cloud save");
            return;
        }

        Debug.Log("trying cloud sync");

        var request = new GetUserDataRequest {
            PlayFabId = PlayFabId,
            Keys = new List<string> { CLOUD_SAVE_NAME }
        };

        PlayFabClientAPI.GetUserData(request, (result) => {
            //no save found, create one
            if (result.Data == null || result.Data.Count == 0) {
                Debug.Log("no existing cloud save found, writing cloud state");
                OverwriteCloudGameState(notifyPlayer);
            } else {
                //check existing cloud save
                var savedState = result.Data[CLOUD_SAVE_NAME].Value;

                //get game state object
                GameState cloudGameState = DataController.Instance.GameStateFromExportString(savedState);

                //if more progress in cloud version, let the player choose to load it
                if (SBUtils.GameStateHasMoreProgressThanCurrent(cloudGameState)) {
                    // Nothing is written to the cloud on this branch; what happens next is left to
                    // the panel. Because of this, a cloud save with more progress is not
                    // overwritten by later timed syncs.
                    Debug.Log("cloud game state has more progress than current, give player option to load it.");
                    var confirmCloudLoadPanel = ConfirmCloudLoadPanelControllerPrefab.GetPooledInstance<ConfirmCloudLoadPanelController>(GlobalUIController.Instance.GlobalOverlayUI);
                    confirmCloudLoadPanel.InitWithCloudGameSave(cloudGameState);
                } else {
                    Debug.Log("local save has more or same progress as cloud, allowing overwrite.");
                    OverwriteCloudGameState(notifyPlayer);
                }
            }
        }, (error) => {
            Debug.Log("Got error retrieving cloud save: " + error.ErrorMessage);

            // Only these two codes trigger a fresh login. Any other error is just logged, and the
            // next timed sync tries again.
            switch (error.Error) {
                case PlayFabErrorCode.InvalidSessionTicket:
                    Debug.Log("invalid session ticket. trying to log back in");
                    ReLoginAndSyncWithPlayFab();
                    break;
                case PlayFabErrorCode.NotAuthenticated:
                    Debug.Log("player not authenticated. trying to log back in");
                    ReLoginAndSyncWithPlayFab();
                    break;
            }
        });
    }

    public void OverwriteCloudGameState(bool notifyPlayer = false) {
        if (!LoggedIn) {
            Debug.Log("couldn't overwrite cloud state as not logged in");
            return;
        }

        // The entire value under the save key is replaced by the current exported state. The
        // previous cloud copy is not merged.
        var request = new UpdateUserDataRequest {
            Data = new Dictionary<string, string> {
                { CLOUD_SAVE_NAME, DataController.Instance.ExportGameString(GS) }
            }
        };

        PlayFabClientAPI.UpdateUserData(request, (result) => {
            Debug.Log("updated cloud save");
            // Only callers that pass true get the on-screen confirmation.
            if (notifyPlayer) {
                NotificationsController.Instance.SpawnGenericNotification("Cloud Saved", "Game state saved to cloud!", string.Empty, UI_ATLAS.ONE);
            }
        }, (error) => {
            // These are the same two session errors as in the read path. Re-login restarts the
            // sync timers.
            switch (error.Error) {
                case PlayFabErrorCode.InvalidSessionTicket:
                    Debug.Log("invalid session ticket. trying to log back in");
                    ReLoginAndSyncWithPlayFab();
                    break;
                case PlayFabErrorCode.NotAuthenticated:
                    Debug.Log("player not authenticated. trying to log back in");
                    ReLoginAndSyncWithPlayFab();
                    break;
                default:
                    break;
            }

            Debug.Log("Got error setting cloud save: " + error.ErrorMessage);
        });
    }
    #endregion

    /// <summary>
    /// Both timers are cancelled before the ID is cleared, so no scheduled call runs while logged
    /// out.
    /// </summary>
    private void LogOut() {
        CancelInvoke("SyncGameStateWithCloud");
        CancelInvoke("CheckInventory");
        PlayFabId = null;
    }
}
