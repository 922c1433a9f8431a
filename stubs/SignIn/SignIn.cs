// Stands in for the platform sign-in: UnityEngine.Social (its localUser), the UnityEngine.SocialPlatforms interfaces,
// and GooglePlayGames.PlayGamesPlatform (Activate). Authenticate signs in a local player (SignInStandIn.PlayerId,
// SignInStandIn.PlayerName) and calls back true on a later engine frame.
//
// Test hooks (SignInStandIn): Refuse = true makes Authenticate call back false and leave the player signed out;
// PlayerId / PlayerName choose the local player; SignOut() signs the player out; Reset() restores the defaults
// (signs in "local-player" / "Local Player", not refusing, signed out).
using System;
using UnityEngine.SocialPlatforms;

public static class SignInStandIn
{
    public static bool Refuse;
    public static string PlayerId = "local-player";
    public static string PlayerName = "Local Player";

    public static void SignOut()
    {
        LocalPlayer.Instance.SignedIn = false;
    }

    public static void Reset()
    {
        Refuse = false;
        PlayerId = "local-player";
        PlayerName = "Local Player";
        SignOut();
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface IUserProfile
    {
        string userName { get; }
        string id { get; }
    }

    public interface ILocalUser : IUserProfile
    {
        void Authenticate(Action<bool> callback);
        bool authenticated { get; }
    }

    public interface ISocialPlatform
    {
    }

    /// <summary>The one player of this device.</summary>
    internal sealed class LocalPlayer : ILocalUser
    {
        public static readonly LocalPlayer Instance = new LocalPlayer();

        public bool SignedIn;
        string signedInId, signedInName;

        public bool authenticated { get { return SignedIn; } }
        public string id { get { return SignedIn ? signedInId : ""; } }
        public string userName { get { return SignedIn ? signedInName : ""; } }

        public void Authenticate(Action<bool> callback)
        {
            ServiceCalls.Later(() => {
                if (!SignedIn && !SignInStandIn.Refuse) {
                    signedInId = SignInStandIn.PlayerId;
                    signedInName = SignInStandIn.PlayerName;
                    SignedIn = true;
                }
                Debug.Log(SignedIn ? "Sign-in: signed in " + signedInName + " (" + signedInId + ")" : "Sign-in: refused");
                if (callback != null) callback(SignedIn);
            });
        }
    }
}

namespace UnityEngine
{
    public static class Social
    {
        public static SocialPlatforms.ILocalUser localUser { get { return SocialPlatforms.LocalPlayer.Instance; } }
    }
}

namespace GooglePlayGames
{
    public sealed class PlayGamesPlatform : ISocialPlatform
    {
        static readonly PlayGamesPlatform instance = new PlayGamesPlatform();

        /// <summary>Makes this the platform that UnityEngine.Social uses (here there is only one).</summary>
        public static PlayGamesPlatform Activate()
        {
            return instance;
        }
    }
}
