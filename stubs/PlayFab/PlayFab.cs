// Stands in for the PlayFab client SDK (PlayFab.PlayFabClientAPI, PlayFabSettings, PlayFabError/PlayFabErrorCode): a
// cloud of this machine that keeps each player's account, user data (the cloud save) and inventory in the file
// <PlayerPrefs.Folder>/playfab.json. A call does its work at once and answers through its callback on a later engine
// frame. Calls other than the logins need a logged-in session (else NotAuthenticated).
//
// Test hook (PlayFabStandIn): Reset() logs out.
// The game logs in with a custom id (its sign-in id, SignInStandIn.PlayerId). Errors: NotAuthenticated (no login yet),
// AccountNotFound, ItemNotFound, NoRemainingUses (consuming an item without uses left, or one that is not consumable),
// InvalidParams.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using PlayFab.ClientModels;

public static class PlayFabStandIn
{
    public static void Reset()
    {
        PlayFab.PlayFabCloud.SessionId = null;
        PlayFab.PlayFabCloud.SessionExpired = false;
    }
}

namespace PlayFab
{
    public static class PlayFabSettings
    {
        public static string TitleId = "STANDIN";
    }

    public enum PlayFabErrorCode
    {
        Unknown,
        InvalidParams,
        AccountNotFound,
        NotAuthenticated,
        InvalidSessionTicket,
        ItemNotFound,
        NoRemainingUses,
    }

    public class PlayFabError
    {
        public int HttpCode;
        public PlayFabErrorCode Error;
        public string ErrorMessage;
    }

    /// <summary>The stand-in's cloud: the file of accounts, and the session of this client.</summary>
    internal static class PlayFabCloud
    {
        internal class DataRecord
        {
            public string Value;
            public DateTime LastUpdated;
        }

        internal class ItemRecord
        {
            public string ItemId;
            public string ItemInstanceId;
            public int? RemainingUses;
            public DateTime PurchaseDate;
        }

        internal class Player
        {
            public string PlayFabId;
            public string DisplayName;
            public DateTime Created;
            public Dictionary<string, DataRecord> Data = new Dictionary<string, DataRecord>();
            public List<ItemRecord> Inventory = new List<ItemRecord>();
        }

        internal class CloudFile
        {
            public long LastInstance;
            public Dictionary<string, string> Logins = new Dictionary<string, string>();   // "custom:<id>" -> PlayFabId
            public Dictionary<string, Player> Players = new Dictionary<string, Player>();  // PlayFabId -> player
        }

        public static string SessionId;
        public static bool SessionExpired;
        static readonly object fileLock = new object();

        public static string FilePath { get { return Path.Combine(UnityEngine.PlayerPrefs.Folder, "playfab.json"); } }

        static CloudFile Load()
        {
            var path = FilePath;
            if (!File.Exists(path)) return new CloudFile();
            return JsonConvert.DeserializeObject<CloudFile>(File.ReadAllText(path)) ?? new CloudFile();
        }

        static void Save(CloudFile cloud)
        {
            var path = FilePath;
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            File.WriteAllText(path, JsonConvert.SerializeObject(cloud, Formatting.Indented));
        }

        /// <summary>Runs a change on the file under a lock; saves it afterwards.</summary>
        public static T Edit<T>(Func<CloudFile, T> change)
        {
            lock (fileLock) {
                var cloud = Load();
                var result = change(cloud);
                Save(cloud);
                return result;
            }
        }

        public static Player FindOrCreate(CloudFile cloud, string loginKey, bool create, out bool created)
        {
            created = false;
            string id;
            if (cloud.Logins.TryGetValue(loginKey, out id) && cloud.Players.ContainsKey(id)) return cloud.Players[id];
            if (!create) return null;
            using (var sha = SHA256.Create()) {
                var hash = sha.ComputeHash(Encoding.UTF8.GetBytes(loginKey));
                // The PlayFabId is the first 8 bytes of the login key's SHA-256, written as 16 hex
                // digits, so a login gets the same id again even in a new file; the service
                // assigns its own ids.
                id = BitConverter.ToString(hash, 0, 8).Replace("-", "");
            }
            var player = new Player { PlayFabId = id, Created = DateTime.UtcNow };
            cloud.Logins[loginKey] = id;
            cloud.Players[id] = player;
            created = true;
            return player;
        }

        public static PlayFabError Fail(PlayFabErrorCode code, int httpCode, string message)
        {
            return new PlayFabError { Error = code, HttpCode = httpCode, ErrorMessage = message };
        }

        /// <summary>The session's player, or an error.</summary>
        public static Player SessionPlayer(CloudFile cloud, out PlayFabError error)
        {
            error = null;
            // A call without a login ends here in NotAuthenticated through the error callback; the
            // Unity SDK instead throws a PlayFabException at the call and sends nothing.
            if (SessionId == null) {
                error = Fail(PlayFabErrorCode.NotAuthenticated, 401, "Must be logged in to call this method");
                return null;
            }
            if (SessionExpired) {
                error = Fail(PlayFabErrorCode.InvalidSessionTicket, 401, "Session ticket expired");
                return null;
            }
            Player player;
            if (!cloud.Players.TryGetValue(SessionId, out player))
                error = Fail(PlayFabErrorCode.AccountNotFound, 400, "User not found");
            return player;
        }
    }

    public static class PlayFabClientAPI
    {
        /// <summary>Does the work now (on the file) and answers on a later engine frame.</summary>
        static void Call<TResult>(Func<PlayFabCloud.CloudFile, Tuple<TResult, PlayFabError>> work,
            Action<TResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            var outcome = PlayFabCloud.Edit(work);
            ServiceCalls.Later(() => {
                if (outcome.Item2 != null) {
                    if (errorCallback != null) errorCallback(outcome.Item2);
                } else if (resultCallback != null) {
                    resultCallback(outcome.Item1);
                }
            });
        }

        static Tuple<T, PlayFabError> Ok<T>(T result) { return Tuple.Create(result, (PlayFabError)null); }
        static Tuple<T, PlayFabError> Err<T>(PlayFabError error) { return Tuple.Create(default(T), error); }

        static void Login(string loginKey, bool create, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Call(cloud => {
                bool created;
                var player = PlayFabCloud.FindOrCreate(cloud, loginKey, create, out created);
                if (player == null)
                    return Err<LoginResult>(PlayFabCloud.Fail(PlayFabErrorCode.AccountNotFound, 400, "User not found"));
                PlayFabCloud.SessionId = player.PlayFabId;
                PlayFabCloud.SessionExpired = false;
                return Ok(new LoginResult {
                    PlayFabId = player.PlayFabId, NewlyCreated = created, SessionTicket = player.PlayFabId + "-" + Guid.NewGuid().ToString("N") });
            }, resultCallback, errorCallback);
        }

        /// <summary>
        /// customData and extraHeaders are ignored in this stub, and results have no CustomData;
        /// the SDK hands customData back on the result.
        /// </summary>
        public static void LoginWithCustomID(LoginWithCustomIDRequest request, Action<LoginResult> resultCallback,
            Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            if (string.IsNullOrEmpty(request.CustomId)) {
                Call(cloud => Err<LoginResult>(PlayFabCloud.Fail(PlayFabErrorCode.InvalidParams, 400, "CustomId is required")), resultCallback, errorCallback);
                return;
            }
            Login("custom:" + request.CustomId, request.CreateAccount == true, resultCallback, errorCallback);
        }

        public static void LoginWithKongregate(LoginWithKongregateRequest request, Action<LoginResult> resultCallback,
            Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            if (string.IsNullOrEmpty(request.KongregateId) || string.IsNullOrEmpty(request.AuthTicket)) {
                Call(cloud => Err<LoginResult>(PlayFabCloud.Fail(PlayFabErrorCode.InvalidParams, 400, "KongregateId and AuthTicket are required")), resultCallback, errorCallback);
                return;
            }
            // Only a non-empty AuthTicket is required here; the service checks the ticket with
            // Kongregate before it logs in.
            Login("kongregate:" + request.KongregateId, request.CreateAccount == true, resultCallback, errorCallback);
        }

        public static void UpdateUserTitleDisplayName(UpdateUserTitleDisplayNameRequest request,
            Action<UpdateUserTitleDisplayNameResult> resultCallback, Action<PlayFabError> errorCallback,
            object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call(cloud => {
                PlayFabError error;
                var player = PlayFabCloud.SessionPlayer(cloud, out error);
                if (player == null) return Err<UpdateUserTitleDisplayNameResult>(error);
                // Any non-empty name is accepted and never checked for uniqueness or length; the
                // service wants 3 to 25 characters and refuses a name that another player holds.
                if (string.IsNullOrEmpty(request.DisplayName))
                    return Err<UpdateUserTitleDisplayNameResult>(PlayFabCloud.Fail(PlayFabErrorCode.InvalidParams, 400, "DisplayName is required"));
                player.DisplayName = request.DisplayName;
                return Ok(new UpdateUserTitleDisplayNameResult { DisplayName = player.DisplayName });
            }, resultCallback, errorCallback);
        }

        public static void GetUserInventory(GetUserInventoryRequest request, Action<GetUserInventoryResult> resultCallback,
            Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call(cloud => {
                PlayFabError error;
                var player = PlayFabCloud.SessionPlayer(cloud, out error);
                if (player == null) return Err<GetUserInventoryResult>(error);
                return Ok(new GetUserInventoryResult {
                    Inventory = player.Inventory.Select(i => new ItemInstance {
                        ItemId = i.ItemId, ItemInstanceId = i.ItemInstanceId, RemainingUses = i.RemainingUses, PurchaseDate = i.PurchaseDate
                    }).ToList() });
            }, resultCallback, errorCallback);
        }

        public static void ConsumeItem(ConsumeItemRequest request, Action<ConsumeItemResult> resultCallback,
            Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call(cloud => {
                PlayFabError error;
                var player = PlayFabCloud.SessionPlayer(cloud, out error);
                if (player == null) return Err<ConsumeItemResult>(error);
                var item = player.Inventory.Find(i => i.ItemInstanceId == request.ItemInstanceId);
                if (item == null)
                    return Err<ConsumeItemResult>(PlayFabCloud.Fail(PlayFabErrorCode.ItemNotFound, 400, "Item instance not found"));
                if (request.ConsumeCount <= 0)
                    return Err<ConsumeItemResult>(PlayFabCloud.Fail(PlayFabErrorCode.InvalidParams, 400, "ConsumeCount must be positive"));
                if (item.RemainingUses == null || item.RemainingUses < request.ConsumeCount)
                    return Err<ConsumeItemResult>(PlayFabCloud.Fail(PlayFabErrorCode.NoRemainingUses, 400, "Not enough uses left on the item"));
                item.RemainingUses -= request.ConsumeCount;
                if (item.RemainingUses == 0) player.Inventory.Remove(item);
                return Ok(new ConsumeItemResult { ItemInstanceId = item.ItemInstanceId, RemainingUses = item.RemainingUses.Value });
            }, resultCallback, errorCallback);
        }

        public static void GetUserData(GetUserDataRequest request, Action<GetUserDataResult> resultCallback,
            Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call(cloud => {
                PlayFabError error;
                var player = PlayFabCloud.SessionPlayer(cloud, out error);
                if (player == null) return Err<GetUserDataResult>(error);
                // Another player's data comes back in full here with no permission check; the
                // service gives another player only Public data, and these records have no
                // Permission.
                if (!string.IsNullOrEmpty(request.PlayFabId) && !cloud.Players.TryGetValue(request.PlayFabId, out player))
                    return Err<GetUserDataResult>(PlayFabCloud.Fail(PlayFabErrorCode.AccountNotFound, 400, "User not found"));
                var data = new Dictionary<string, UserDataRecord>();
                foreach (var kv in player.Data)
                    if (request.Keys == null || request.Keys.Contains(kv.Key))
                        data[kv.Key] = new UserDataRecord { Value = kv.Value.Value, LastUpdated = kv.Value.LastUpdated };
                return Ok(new GetUserDataResult { Data = data });
            }, resultCallback, errorCallback);
        }

        public static void UpdateUserData(UpdateUserDataRequest request, Action<UpdateUserDataResult> resultCallback,
            Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            Call(cloud => {
                PlayFabError error;
                var player = PlayFabCloud.SessionPlayer(cloud, out error);
                if (player == null) return Err<UpdateUserDataResult>(error);
                if (request.Data != null) {
                    foreach (var kv in request.Data) {
                        // A null value deletes the key in this stub; the service deletes keys
                        // listed in KeysToRemove, a field this request lacks.
                        if (kv.Value == null) player.Data.Remove(kv.Key);
                        else player.Data[kv.Key] = new PlayFabCloud.DataRecord { Value = kv.Value, LastUpdated = DateTime.UtcNow };
                    }
                }
                return Ok(new UpdateUserDataResult());
            }, resultCallback, errorCallback);
        }
    }
}

namespace PlayFab.ClientModels
{
    public class LoginWithCustomIDRequest
    {
        public string TitleId;
        public string CustomId;
        public bool? CreateAccount;
    }

    public class LoginWithKongregateRequest
    {
        public string TitleId;
        public string KongregateId;
        public string AuthTicket;
        public bool? CreateAccount;
    }

    public class LoginResult
    {
        public string PlayFabId;
        public bool NewlyCreated;
        public string SessionTicket;
    }

    public class UpdateUserTitleDisplayNameRequest
    {
        public string DisplayName;
    }

    public class UpdateUserTitleDisplayNameResult
    {
        public string DisplayName;
    }

    public class GetUserInventoryRequest
    {
    }

    public class ItemInstance
    {
        public string ItemId;
        public string ItemInstanceId;
        public int? RemainingUses;
        public DateTime? PurchaseDate;
    }

    public class GetUserInventoryResult
    {
        public List<ItemInstance> Inventory;
    }

    public class ConsumeItemRequest
    {
        public string ItemInstanceId;
        public int ConsumeCount;
    }

    public class ConsumeItemResult
    {
        public string ItemInstanceId;
        public int RemainingUses;
    }

    public class GetUserDataRequest
    {
        public string PlayFabId;
        public List<string> Keys;
    }

    public class UserDataRecord
    {
        public string Value;
        public DateTime LastUpdated;
    }

    public class GetUserDataResult
    {
        public Dictionary<string, UserDataRecord> Data;
    }

    public class UpdateUserDataRequest
    {
        public Dictionary<string, string> Data;
    }

    public class UpdateUserDataResult
    {
    }
}
