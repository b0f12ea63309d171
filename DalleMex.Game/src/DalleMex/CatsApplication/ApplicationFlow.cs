/*
 * Runs start-up as a chain of event callbacks. Start subscribes to the backend and to a one-time
 * sign-in event, then asks for the service urls. Good urls start the Play Games model, and its
 * processed sign-in triggers the backend login. A good login saves the player id and token and
 * asks for start-up data. Each data piece goes to the parser, and the all-loaded event raises the
 * progress and context-start events. A failed url or login reply is only logged, so the chain
 * stops at that step and nothing after it runs.
 */
using DalleMex.Libraries.Backend;
using DalleMex.Test;
using UnityEngine;

namespace DalleMex.CatsApplication
{
    /// <summary>
    /// The start-up: service urls, Play Games sign-in, backend login, start-up data, then the
    /// models start.
    /// </summary>
    public class ApplicationFlow
    {
        public class ProgressLoadedEvent
        {
        }

        public class StartMainAndGameContextRequestedEvent
        {
        }

        public class StartIdObtainedEvent
        {
        }

        private readonly MainContext _mainContext;

        public ApplicationFlow(MainContext mainContext)
        {
            _mainContext = mainContext;
        }

        public void Start()
        {
            IBackendFacade backend = _mainContext.Backend;
            backend.UrlsObtained += OnUrlsObtained;
            backend.PlayerLogged += OnPlayerLogged;
            backend.DataLoaded += OnDataLoaded;
            backend.AllDataLoaded += OnAllDataLoaded;
            // Registered once, so it is removed before its first run and a repeated sign-in event
            // does not log in twice.
            _mainContext.EventAggregator.RegisterOnce<GoogleLoginProcessedEvent>(OnGoogleLoginProcessed);
            Log.Debug("ApplicationFlow: getting service urls");
            backend.GetInitialUrls(_mainContext.GameSettings.BackendUrl, StoreType.GooglePlay, _mainContext.GameSettings.Version);
        }

        private void OnUrlsObtained(object sender, UrlsObtainedEventArgs e)
        {
            if (!e.Success)
            {
                Log.Error("ApplicationFlow: service urls not obtained: " + (e.Error == null ? null : e.Error.Message));
                return;
            }
            _mainContext.GooglePlayGamesModel.Start();
        }

        /// <summary>
        /// A guest login; the Play Games token goes along as the credentials.
        /// </summary>
        private void OnGoogleLoginProcessed(GoogleLoginProcessedEvent evt)
        {
            Log.Debug("ApplicationFlow: logging in");
            // The backend takes the login url from the urls loader, so this step relies on
            // OnUrlsObtained having succeeded first.
            _mainContext.Backend.Login(LoginType.guest, StoreType.GooglePlay, _mainContext.GameSettings.Version, string.Empty,
                SystemInfo.deviceModel, _mainContext.GoogleTokenStorage.GetGoogleToken(), Application.systemLanguage.ToString());
        }

        private void OnPlayerLogged(object sender, PlayerLoggedEventArgs e)
        {
            if (e.WasError)
            {
                Log.Error("ApplicationFlow: login failed: " + e.Message);
                return;
            }
            // int.Parse throws if the backend's id is not a whole number, which ends the chain
            // before the session is saved.
            _mainContext.Session.playerId = int.Parse(e.LoginResponseData.PlayerId);
            _mainContext.Session.authenticationToken = e.LoginResponseData.AuthenticationToken;
            _mainContext.Session.Save();
            Log.Debug("ApplicationFlow: logged in as player " + e.LoginResponseData.PlayerId);
            // Raised after the session is set and saved, so handlers that read the session see the
            // new id.
            _mainContext.EventAggregator.Trigger(new StartIdObtainedEvent());
            _mainContext.Backend.LoadInitialData();
        }

        private void OnDataLoaded(object sender, DataLoadedEventArgs e)
        {
            _mainContext.InitialDataParser.ParseData(e.Data);
        }

        private void OnAllDataLoaded(object sender, AllDataLoadedEventArgs e)
        {
            Log.Debug("ApplicationFlow: start-up data loaded");
            _mainContext.EventAggregator.Trigger(new ProgressLoadedEvent());
            _mainContext.EventAggregator.Trigger(new StartMainAndGameContextRequestedEvent());
            if (_mainContext.GameSettings.Bot)
            {
                new TestBot();
            }
        }
    }
}
