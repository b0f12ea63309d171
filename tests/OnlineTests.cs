/*
 * Exercises the game's online code against a local backend server that each test instance starts
 * in its constructor and stops in Dispose. Some tests run the Player process on a temporary build
 * whose settings point at that server, then check the request lines the server recorded. Others
 * wire the backend, logging, sign-in and tracking models in-process and step engine frames with
 * Run.Frames until a condition holds. FakeBackend captures posted requests where no network is
 * needed. Static state, such as writers on Log.Logger and the AppsFlyerTrackerCallbacks fields, is
 * reset by hand because it outlives each test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using DalleMex.CatsApplication;
using DalleMex.Common;
using DalleMex.Libraries.Backend;
using DalleMex.Libraries.Logging;
using Facebook.Unity;
using GooglePlayGames;
using UnityEngine;
using Xunit;
using BackendServer = DalleMex.GameServer.Server;

namespace DalleMex.Tests
{
    public class OnlineTests : IDisposable
    {
        private readonly BackendServer _server;
        private readonly string _baseUrl;

        public OnlineTests()
        {
            // StartServer picks a free loopback port and returns a base URL ending in a slash, so
            // tests append relative paths such as "urls" or "logs".
            _server = Run.StartServer(out _baseUrl);
        }

        public void Dispose()
        {
            _server.Stop();
        }

        /// <summary>
        /// Matches by prefix, so a start made of method, path and the opening of a JSON body is
        /// enough to identify a request.
        /// </summary>
        private bool Received(string start)
        {
            // Takes the lock of the recorded list itself while scanning it.
            lock (_server.Received)
            {
                return _server.Received.Any(r => r.StartsWith(start));
            }
        }

        [Fact]
        public void OnlineStartLogsInLoadsDataAndPostsTheAnalyticsEvents()
        {
            // A fresh folder per run, so parallel or repeated runs never share settings.
            string build = Path.Combine(Path.GetTempPath(), "online-" + Guid.NewGuid());
            Directory.CreateDirectory(Path.Combine(build, "Resources"));
            // Only GameSettings.json is copied from the "online" build, with the default local
            // server address replaced by this test's base URL so the Player talks to this server.
            string settings = File.ReadAllText(Path.Combine(Run.Build("online"), "Resources", "GameSettings.json")).Replace("http://localhost:5080/", _baseUrl);
            File.WriteAllText(Path.Combine(build, "Resources", "GameSettings.json"), settings);

            // Stops the Player as soon as the load_time event arrives, which is the last request
            // checked below, or after the default 20 seconds.
            Run.Player(build, null, o => Received("POST /events/load_time"));
            Directory.Delete(build, true);

            // Order is not checked, only that each request appears at least once; the assert
            // message names the missing request.
            foreach (string request in new[] { "GET /urls", "POST /login {\"LoginType\":\"guest\"", "GET /data/player_profile", "GET /data/progress",
                "POST /events/capabilities {", "POST /events/device_ad_id_obtained {", "POST /events/appsflyer {", "POST /events/load_time {" })
            {
                Assert.True(Received(request), request);
            }
        }

        [Fact]
        public void ProfileNameComesFromTheStandInsStartUpData()
        {
            var session = new DummySession();
            var deviceIdStorage = new DeviceIdStorage(session);
            deviceIdStorage.Init();
            // Each session storage is backed by the in-memory DummySession, and requests run as
            // coroutines on the "Requests" object.
            var backend = new BackendFacade(deviceIdStorage, new LoginTokenStorage(session), new RequestFactory(new GameObject("Requests").AddComponent<CoroutineMonoBehaviour>()), new JsonParserPolymorph(), new JsonParserPolymorph());
            var parser = new InitialDataParser(new JsonParserPolymorph());
            // Maps the profile envelope name to its type so the parser can build the profile data
            // from the start-up payload.
            parser.AddMap(new Dictionary<object, Type> { { PlayerProfileEnvelope.Name, typeof(PlayerProfileEnvelope) } });
            var store = new ModelsStore();
            // The instance is not kept; the test relies only on what its constructor does with the
            // store and the parser.
            new AppModelsParser(new EventAggregator(), store, parser, new DotNetJsonParser());
            var profile = new PlayerProfileModel();
            profile.Init(store, session);
            bool loaded = false;
            // The handlers form a chain: urls obtained, guest login, initial data load, parse of
            // each data chunk, then a flag once all data is in.
            backend.UrlsObtained += (s, e) => backend.Login(LoginType.guest, StoreType.GooglePlay, "1", "", "test");
            backend.PlayerLogged += (s, e) => backend.LoadInitialData();
            backend.DataLoaded += (s, e) => parser.ParseData(e.Data);
            backend.AllDataLoaded += (s, e) => loaded = true;

            backend.GetInitialUrls(_baseUrl + "urls", StoreType.GooglePlay, "1");
            // Each frame advances the backend by 0.02 seconds, for at most the default 10 seconds.
            Assert.True(Run.Frames(() => { backend.Update(0.02f); return loaded; }));
            UnityEngine.Object.Destroy(GameObject.Find("Requests"));
            profile.Start();
            // Expects the name "Player 10" followed by at least one digit, for example "Player
            // 1042".
            Assert.Matches("^Player 10[0-9]+$", profile.GetName());
        }

        [Fact]
        public void ErrorLogsArePostedAsFormFieldsFilteredByLevel()
        {
            var backend = new FakeBackend();
            var settings = new GameSettings.GameSettings { ErrorLogUrl = "http://logs", ErrorLogLevel = LogLevel.WARNING, Version = "1.2" };
            // The model reads the settings object live, so the changes below take effect after
            // construction.
            var model = new AppLogsModel(new DummySession { playerId = 42 }, backend, settings);
            // Trace: Debug is below WARNING and is dropped; "careful" is posted; after the level
            // becomes ERROR, "dropped" is filtered; with an empty URL, "nowhere" is not posted;
            // after Dispose, "disposed" is not posted even with URL and level restored.
            Log.Debug("quiet");
            Log.Warning("careful");
            settings.ErrorLogLevel = LogLevel.ERROR;
            Log.Warning("dropped");
            settings.ErrorLogUrl = "";
            Log.Error("nowhere");
            model.Dispose();
            settings.ErrorLogUrl = "http://logs";
            settings.ErrorLogLevel = LogLevel.WARNING;
            Log.Warning("disposed");

            Assert.NotEmpty(backend.Posted);
            Assert.All(backend.Posted, r => Assert.Equal("http://logs", r.Url));
            // Every posted LOG field holding "careful" proves no other message was posted.
            Assert.All(backend.Posted, r => Assert.Contains("careful", r.FormData["LOG"]));
            string log = backend.Posted[0].FormData["LOG"];
            // The player id is carried as a JSON string, not a number.
            Assert.Contains("\"playerId\":\"42\"", log);
            Assert.Contains("\"logLevelString\":\"WARNING\"", log);
        }

        [Fact]
        public void DatabaseWriterPostsUnityErrorsToItsAddress()
        {
            var root = new GameObject("Writer").AddComponent<CoroutineMonoBehaviour>();
            // Posts go through coroutines on root, which is why the assertions below step frames.
            var writer = new DatabaseWriter(root, "linux", new Session(new DummyLocalStore()), LogLevel.ERROR, _baseUrl + "logs");
            // A Unity error log reaches the writer without calling it directly.
            UnityEngine.Debug.LogError("boom");
            Assert.True(Run.Frames(() => Received("POST /logs {\"level\":\"ERROR\",\"message\":\"boom\"")));
            writer.Error("direct");
            Assert.True(Run.Frames(() => Received("POST /logs {\"level\":\"ERROR\",\"message\":\"direct\"")));
            ((IDisposable)writer).Dispose();
            // The writer is removed from the global logger so later tests do not post through it.
            Log.Logger.RemoveWriter(writer);
            UnityEngine.Object.Destroy(root.gameObject);
        }

        [Fact]
        public void PlayGamesSignInKeepsTheTokenAndSignsOutOnLogoutEvent()
        {
            var session = new DummySession();
            var aggregator = new EventAggregator();
            // Stays null unless the event is triggered, so the assertion below would throw instead
            // of failing cleanly.
            GoogleLoginProcessedEvent processed = null;
            aggregator.Register<GoogleLoginProcessedEvent>(e => processed = e);
            var model = new GooglePlayGamesModel(aggregator, new GoogleTokenStorage(session), new LoginTokenStorage(session), null);

            // Sign-in completes within Start, since the event is checked right after it.
            model.Start();
            Assert.True(processed.Success);
            Assert.Equal("stand-in-google-id-token", session.googleToken);
            // The logout event must sign the platform user out.
            aggregator.Trigger(new GPGSLogoutEvent());
            Assert.False(PlayGamesPlatform.Instance.localUser.authenticated);
            model.Dispose();
        }

        /// <summary>
        /// A denied, not cancelled, login result with an empty raw result and no dictionary.
        /// </summary>
        private class FailedLogin : ILoginResult
        {
            public string Error { get { return "denied"; } }
            public bool Cancelled { get { return false; } }
            public string RawResult { get { return ""; } }
            public IDictionary<string, object> ResultDictionary { get { return null; } }
        }

        [Fact]
        public void FacebookLoginFillsTheSessionModelAndFailureCallsBack()
        {
            var store = new ModelsStore();
            var deviceStore = new FakeDeviceStore();
            var model = new FacebookModel(store, deviceStore);
            var results = new List<string>();
            // Login completes synchronously here, so the store is filled before the next line.
            model.Login(() => results.Add("ok"), () => results.Add("fail"));

            var data = (FacebookSessionData)store.ExportData(FacebookModelEnvelope.Name);
            Assert.Equal(new[] { "100000000000001", "stand-in-facebook-token", "Stand", "In", "stand.in@example.invalid" }, new[] { data.UserId, data.Token, data.FirstName, data.LastName, data.Email });
            // The device store records the login type twice.
            Assert.Equal(new[] { "facebook", "facebook" }, deviceStore.Saved);
            // AuthCallback is private, so it is called by reflection with the failed result to
            // reach the failure callback.
            typeof(FacebookModel).GetMethod("AuthCallback", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(model, new object[] { new FailedLogin() });
            // Success and failure callbacks each ran once, in that order.
            Assert.Equal(new[] { "ok", "fail" }, results);
            FB.LogOut();
        }

        [Fact]
        public void AppsFlyerStartsWithTheKeyAndItsDataIsTracked()
        {
            // UNITY_DATA_PATH selects the build folder whose data the engine reads.
            Environment.SetEnvironmentVariable("UNITY_DATA_PATH", Run.Build("server"));
            // Static fields persist across tests, so they are cleared first.
            AppsFlyerTrackerCallbacks.AppsFlyerId = null;
            var callbacks = new GameObject("AppsFlyerTrackerCallbacks").AddComponent<AppsFlyerTrackerCallbacks>();
            // With the server build's data, one second of frames leaves the id unset.
            Run.Frames(() => false, 1);
            Assert.Null(AppsFlyerTrackerCallbacks.AppsFlyerId);
            UnityEngine.Object.Destroy(callbacks.gameObject);

            Environment.SetEnvironmentVariable("UNITY_DATA_PATH", Run.Build("client"));
            var backend = new FakeBackend();
            var model = new AppsFlyerModel(new TrackingModel(new DummySession(), backend, new DotNetJsonParser()));
            AppsFlyerTrackerCallbacks.ConversionData = null;
            // The model starts before the callbacks component exists.
            model.Start();
            callbacks = new GameObject("AppsFlyerTrackerCallbacks").AddComponent<AppsFlyerTrackerCallbacks>();
            Assert.True(Run.Frames(() => AppsFlyerTrackerCallbacks.ConversionData != null));
            model.Dispose();
            UnityEngine.Object.Destroy(callbacks.gameObject);

            // The last posted request must be the tracking event and carry the id obtained above.
            RequestData tracked = backend.Posted.Last();
            Assert.Equal("http://events/appsflyer", tracked.Url);
            Assert.Contains(AppsFlyerTrackerCallbacks.AppsFlyerId, tracked.DataJson);
        }
    }
}
