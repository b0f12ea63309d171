// Stand-in for the Google Play Games plugin (GooglePlayGames): signs in one stand-in user, whose
// id token is given when the configuration asked for it. A plain stand-in for the sign-in service.
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using GooglePlayGames.BasicApi;

namespace GooglePlayGames
{
    /// <summary>
    /// Sign-in always succeeds at once, silent or not, and no server auth code is ever produced.
    /// </summary>
    public class PlayGamesPlatform
    {
        private PlayGamesClientConfiguration _configuration;
        private readonly PlayGamesLocalUser _localUser = new PlayGamesLocalUser();

        public static bool DebugLogEnabled { get; set; }

        public static PlayGamesPlatform Instance { get; private set; }

        public ILocalUser localUser
        {
            get { return _localUser; }
        }

        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
            Instance = new PlayGamesPlatform { _configuration = configuration };
        }

        public static PlayGamesPlatform Activate()
        {
            Instance = Instance ?? new PlayGamesPlatform();
            Social.localUser = Instance._localUser;
            return Instance;
        }

        public void Authenticate(Action<bool, string> callback, bool silent)
        {
            _localUser.SignIn(_configuration.RequestIdToken);
            callback(true, null);
        }

        public void Authenticate(Action<bool, string> callback)
        {
            Authenticate(callback, false);
        }

        public void SignOut()
        {
            _localUser.SignOut();
        }
    }

    public class PlayGamesLocalUser : ILocalUser
    {
        private string _idToken;

        public bool authenticated { get; private set; }

        internal void SignIn(bool withIdToken)
        {
            authenticated = true;
            _idToken = withIdToken ? "stand-in-google-id-token" : null;
        }

        internal void SignOut()
        {
            authenticated = false;
            _idToken = null;
        }

        public string GetIdToken()
        {
            return _idToken;
        }

        public void GetStats(Action<CommonStatusCodes, PlayerStats> callback)
        {
            // Stats always come back empty, with days since last played reported as known and
            // zero.
            callback(authenticated ? CommonStatusCodes.Success : CommonStatusCodes.SignInRequired, new PlayerStats());
        }
    }
}

namespace GooglePlayGames.BasicApi
{
    public enum CommonStatusCodes
    {
        SignInRequired = 4,
        Success = 0
    }

    public class PlayerStats
    {
        public int DaysSinceLastPlayed { get; private set; }

        public bool HasDaysSinceLastPlayed()
        {
            return true;
        }
    }

    public struct PlayGamesClientConfiguration
    {
        internal bool RequestIdToken;

        public class Builder
        {
            private bool _requestIdToken;

            public Builder RequestServerAuthCode(bool forceRefresh)
            {
                return this;
            }

            public Builder RequestIdToken()
            {
                _requestIdToken = true;
                return this;
            }

            public PlayGamesClientConfiguration Build()
            {
                return new PlayGamesClientConfiguration { RequestIdToken = _requestIdToken };
            }
        }
    }
}

namespace GooglePlayGames.BasicApi.Multiplayer
{
    public class TurnBasedMatch
    {
    }

    public class Invitation
    {
    }
}
