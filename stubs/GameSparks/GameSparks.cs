// Stands in for the GameSparks SDK (GameSparks.Api.Requests, GameSparks.Api.Responses, GameSparks.Core.GSData):
// a backend of this machine that keeps its accounts (user name, password, display name) and the values posted by
// LogEventRequest in the file <PlayerPrefs.Folder>/gamesparks.json. A leaderboard's short code is the event key that
// posts to it; a player's entry is the latest value posted for the attribute of the same name (else the first
// attribute). AroundMeLeaderboardRequest answers from these values, highest first, ranks 1, 2, 3 ... (ties: the earlier
// post first): First = the top entries (SetIncludeFirst), Data = SetEntryCount entries around the signed-in player
// (the top ones when the player has no entry). Send does the work at once and answers on a later engine frame.
// Errors (HasErrors, Errors as GSData): unknown user or wrong password -> {"DETAILS":"UNRECOGNISED"}; a taken user
// name on registration -> {"USERNAME":"TAKEN"}; a request other than authentication/registration without a session
// -> {"authentication":"NOTAUTHORIZED"}.
//
// Test hook (GameSparksStandIn): Reset() ends the session.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using GameSparks.Core;
using Newtonsoft.Json;

/// <summary>
/// Keeps a GameSparks-style backend in a JSON file on this machine, whereas the real SDK talks to
/// the GameSparks cloud service; the file holds the accounts, the posted event values and the
/// leaderboards built from them. Each request's Process runs inside GSBackend.Edit, which reads the
/// whole file, applies the change and writes it all back under one lock. The only session is the
/// static SessionUserId, shared by every request in the process. Reset clears that session and
/// leaves the file as it is.
/// </summary>
public static class GameSparksStandIn
{
    public static void Reset()
    {
        GSBackend.SessionUserId = null;
    }
}

namespace GameSparks.Core
{
    /// <summary>A bag of values, as JSON.</summary>
    public class GSData
    {
        readonly Dictionary<string, object> values;

        public GSData(IDictionary<string, object> values)
        {
            this.values = new Dictionary<string, object>(values);
        }

        public string JSON { get { return JsonConvert.SerializeObject(values); } }

        public string GetString(string name)
        {
            object v;
            return values.TryGetValue(name, out v) && v != null ? v.ToString() : null;
        }
    }

    /// <summary>The stand-in's backend: the file of accounts and posted values, and this client's session.</summary>
    internal static class GSBackend
    {
        internal class Account
        {
            public string UserId;
            public string UserName;
            public string Password;
            public string DisplayName;
        }

        internal class PostRecord
        {
            public Dictionary<string, long> Attributes = new Dictionary<string, long>();
            public DateTime When;
        }

        internal class BackendFile
        {
            public Dictionary<string, Account> Accounts = new Dictionary<string, Account>();              // by user name
            public Dictionary<string, Dictionary<string, PostRecord>> Events = new Dictionary<string, Dictionary<string, PostRecord>>(); // event key -> user id -> latest post
        }

        public static string SessionUserId;
        static readonly object fileLock = new object();

        public static string FilePath { get { return Path.Combine(UnityEngine.PlayerPrefs.Folder, "gamesparks.json"); } }

        public static T Edit<T>(Func<BackendFile, T> change)
        {
            lock (fileLock) {
                var path = FilePath;
                var file = File.Exists(path) ? JsonConvert.DeserializeObject<BackendFile>(File.ReadAllText(path)) : null;
                file = file ?? new BackendFile();
                var result = change(file);
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
                File.WriteAllText(path, JsonConvert.SerializeObject(file, Formatting.Indented));
                return result;
            }
        }

        public static Account FindOrCreate(BackendFile file, string userName, string displayName)
        {
            Account account;
            if (file.Accounts.TryGetValue(userName, out account)) return account;
            string id;
            using (var sha = SHA256.Create())
                id = BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(userName)), 0, 12).Replace("-", "").ToLowerInvariant();
            account = new Account { UserId = id, UserName = userName, Password = "", DisplayName = displayName };
            file.Accounts[userName] = account;
            return account;
        }

        public static Account ById(BackendFile file, string userId)
        {
            return file.Accounts.Values.FirstOrDefault(a => a.UserId == userId);
        }

        public static void Post(BackendFile file, string userId, string eventKey, Dictionary<string, long> attributes)
        {
            Dictionary<string, PostRecord> posts;
            if (!file.Events.TryGetValue(eventKey, out posts)) file.Events[eventKey] = posts = new Dictionary<string, PostRecord>();
            posts[userId] = new PostRecord { Attributes = new Dictionary<string, long>(attributes), When = DateTime.UtcNow };
        }

        static long? BoardValue(PostRecord post, string shortCode)
        {
            long v;
            if (post.Attributes.TryGetValue(shortCode, out v)) return v;
            if (post.Attributes.Count > 0) return post.Attributes.Values.First();
            return null;
        }

        /// <summary>The board of a short code, highest value first; ties: the earlier post first.</summary>
        public static List<Api.Responses.AroundMeLeaderboardResponse._LeaderboardData> Board(BackendFile file, string shortCode)
        {
            var board = new List<Api.Responses.AroundMeLeaderboardResponse._LeaderboardData>();
            Dictionary<string, PostRecord> posts;
            if (!file.Events.TryGetValue(shortCode, out posts)) return board;
            var ordered = posts.Where(kv => BoardValue(kv.Value, shortCode) != null)
                .OrderByDescending(kv => BoardValue(kv.Value, shortCode).Value).ThenBy(kv => kv.Value.When).ToList();
            for (int i = 0; i < ordered.Count; i++) {
                var account = ById(file, ordered[i].Key);
                board.Add(new Api.Responses.AroundMeLeaderboardResponse._LeaderboardData(
                    ordered[i].Key, account != null ? account.DisplayName : null, i + 1, ordered[i].Value.When,
                    new Dictionary<string, long> { { shortCode, BoardValue(ordered[i].Value, shortCode).Value } }));
            }
            return board;
        }

        public static GSData Error(string key, string value)
        {
            return new GSData(new Dictionary<string, object> { { key, value } });
        }

        public static GSData NotAuthorized()
        {
            return SessionUserId == null ? Error("authentication", "NOTAUTHORIZED") : null;
        }
    }
}

namespace GameSparks.Api.Responses
{
    public abstract class GSTypedResponse
    {
        public GSData Errors { get; internal set; }
        public bool HasErrors { get { return Errors != null; } }
    }

    public class AuthenticationResponse : GSTypedResponse
    {
        public string UserId { get; internal set; }
        public string DisplayName { get; internal set; }
        public string AuthToken { get; internal set; }
        public bool? NewPlayer { get; internal set; }
    }

    public class RegistrationResponse : GSTypedResponse
    {
        public string UserId { get; internal set; }
        public string DisplayName { get; internal set; }
        public string AuthToken { get; internal set; }
        public bool? NewPlayer { get; internal set; }
    }

    public class ChangeUserDetailsResponse : GSTypedResponse
    {
    }

    public class LogEventResponse : GSTypedResponse
    {
    }

    public class AroundMeLeaderboardResponse : GSTypedResponse
    {
        public string LeaderboardShortCode { get; internal set; }
        public List<_LeaderboardData> First { get; internal set; }
        public List<_LeaderboardData> Data { get; internal set; }

        public class _LeaderboardData
        {
            readonly Dictionary<string, long> values;

            internal _LeaderboardData(string userId, string userName, long rank, DateTime when, Dictionary<string, long> values)
            {
                UserId = userId;
                UserName = userName;
                Rank = rank;
                When = when.ToString("o");
                this.values = values;
            }

            public string UserId { get; private set; }
            public string UserName { get; private set; }
            public long? Rank { get; private set; }
            public string When { get; private set; }

            public long? GetNumberValue(string name)
            {
                long v;
                return values.TryGetValue(name, out v) ? v : (long?)null;
            }
        }
    }
}

namespace GameSparks.Api.Requests
{
    using GameSparks.Api.Responses;

    /// <summary>A builder-style request: the Set methods return the request; Send answers on a later engine frame.</summary>
    public abstract class GSTypedRequest<TRequest, TResponse> where TRequest : GSTypedRequest<TRequest, TResponse>
    {
        internal abstract TResponse Process(GSBackend.BackendFile file);

        public void Send(Action<TResponse> callback)
        {
            // The request is processed, and the file written, on the calling thread before Send
            // returns. Only the callback waits for a later frame, through ServiceCalls.Later. The
            // real SDK instead sends the request over the network and answers when the server
            // replies.
            var response = GSBackend.Edit(Process);
            ServiceCalls.Later(() => {
                if (callback != null) callback(response);
            });
        }
    }

    public class AuthenticationRequest : GSTypedRequest<AuthenticationRequest, AuthenticationResponse>
    {
        string userName, password;

        public AuthenticationRequest SetUserName(string userName) { this.userName = userName; return this; }
        public AuthenticationRequest SetPassword(string password) { this.password = password; return this; }

        internal override AuthenticationResponse Process(GSBackend.BackendFile file)
        {
            GSBackend.Account account;
            if (userName == null || !file.Accounts.TryGetValue(userName, out account) || account.Password != (password ?? ""))
                return new AuthenticationResponse { Errors = GSBackend.Error("DETAILS", "UNRECOGNISED") };
            GSBackend.SessionUserId = account.UserId;
            // The token is a fresh random GUID on each sign-in, and nothing in the stub ever reads
            // it back. Later requests depend only on SessionUserId, so a client that holds an old
            // token still acts as whoever signed in last.
            return new AuthenticationResponse {
                UserId = account.UserId, DisplayName = account.DisplayName, NewPlayer = false, AuthToken = Guid.NewGuid().ToString() };
        }
    }

    public class RegistrationRequest : GSTypedRequest<RegistrationRequest, RegistrationResponse>
    {
        string userName, password, displayName;

        public RegistrationRequest SetUserName(string userName) { this.userName = userName; return this; }
        public RegistrationRequest SetPassword(string password) { this.password = password; return this; }
        public RegistrationRequest SetDisplayName(string displayName) { this.displayName = displayName; return this; }

        internal override RegistrationResponse Process(GSBackend.BackendFile file)
        {
            if (string.IsNullOrEmpty(userName)) return new RegistrationResponse { Errors = GSBackend.Error("USERNAME", "REQUIRED") };
            if (file.Accounts.ContainsKey(userName)) return new RegistrationResponse { Errors = GSBackend.Error("USERNAME", "TAKEN") };
            var account = GSBackend.FindOrCreate(file, userName, displayName);
            account.Password = password ?? "";
            GSBackend.SessionUserId = account.UserId;
            return new RegistrationResponse {
                UserId = account.UserId, DisplayName = account.DisplayName, NewPlayer = true, AuthToken = Guid.NewGuid().ToString() };
        }
    }

    public class ChangeUserDetailsRequest : GSTypedRequest<ChangeUserDetailsRequest, ChangeUserDetailsResponse>
    {
        string displayName;

        public ChangeUserDetailsRequest SetDisplayName(string displayName) { this.displayName = displayName; return this; }

        internal override ChangeUserDetailsResponse Process(GSBackend.BackendFile file)
        {
            var denied = GSBackend.NotAuthorized();
            if (denied != null) return new ChangeUserDetailsResponse { Errors = denied };
            var account = GSBackend.ById(file, GSBackend.SessionUserId);
            if (account != null && displayName != null) account.DisplayName = displayName;
            return new ChangeUserDetailsResponse();
        }
    }

    public class LogEventRequest : GSTypedRequest<LogEventRequest, LogEventResponse>
    {
        string eventKey;
        readonly Dictionary<string, long> attributes = new Dictionary<string, long>();

        public LogEventRequest SetEventKey(string eventKey) { this.eventKey = eventKey; return this; }
        public LogEventRequest SetEventAttribute(string name, long value) { attributes[name] = value; return this; }

        internal override LogEventResponse Process(GSBackend.BackendFile file)
        {
            var denied = GSBackend.NotAuthorized();
            if (denied != null) return new LogEventResponse { Errors = denied };
            if (string.IsNullOrEmpty(eventKey)) return new LogEventResponse { Errors = GSBackend.Error("eventKey", "INVALID") };
            GSBackend.Post(file, GSBackend.SessionUserId, eventKey, attributes);
            return new LogEventResponse();
        }
    }

    public class AroundMeLeaderboardRequest : GSTypedRequest<AroundMeLeaderboardRequest, AroundMeLeaderboardResponse>
    {
        int entryCount = 25, includeFirst;
        string shortCode;

        public AroundMeLeaderboardRequest SetEntryCount(long entryCount) { this.entryCount = (int)entryCount; return this; }
        public AroundMeLeaderboardRequest SetIncludeFirst(long includeFirst) { this.includeFirst = (int)includeFirst; return this; }
        public AroundMeLeaderboardRequest SetLeaderboardShortCode(string shortCode) { this.shortCode = shortCode; return this; }

        internal override AroundMeLeaderboardResponse Process(GSBackend.BackendFile file)
        {
            var denied = GSBackend.NotAuthorized();
            if (denied != null) return new AroundMeLeaderboardResponse { Errors = denied };
            if (string.IsNullOrEmpty(shortCode))
                return new AroundMeLeaderboardResponse { Errors = GSBackend.Error("leaderboardShortCode", "INVALID") };
            var board = GSBackend.Board(file, shortCode);
            int me = board.FindIndex(e => e.UserId == GSBackend.SessionUserId);
            int count = Math.Max(0, Math.Min(entryCount, board.Count));
            int start = me < 0 ? 0 : Math.Max(0, Math.Min(me - count / 2, board.Count - count));
            return new AroundMeLeaderboardResponse {
                LeaderboardShortCode = shortCode,
                First = board.Take(Math.Max(0, includeFirst)).ToList(),
                Data = board.Skip(start).Take(count).ToList() };
        }
    }
}
