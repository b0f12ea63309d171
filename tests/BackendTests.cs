/*
 * Drives the backend client against a local test server: each test builds a BackendFacade over a
 * real request factory and a DummySession, then waits for its events by advancing it frame by
 * frame. Most tests first obtain the service URLs and log in as a guest, then check what the
 * server recorded (request lines, bodies, headers) and what the facade raised. A canned request,
 * or a loader or parser used on its own, reaches error paths that the server does not produce.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DalleMex.CatsApplication;
using DalleMex.Common;
using BackendServer = DalleMex.GameServer.Server;
using DalleMex.Libraries.Backend;
using UnityEngine;
using Xunit;

namespace DalleMex.Tests
{
    public class BackendTests : IDisposable
    {
        /// <summary>
        /// Each command carries one number, so the posted JSON shows it as {"To":n} and the order
        /// of commands can be checked.
        /// </summary>
        public class MoveCommand : CommandData
        {
            public int To;
        }

        private readonly BackendServer _server;
        private readonly string _baseUrl;
        private readonly DummySession _session = new DummySession();
        private readonly BackendFacade _backend;
        private readonly RequestFactory _requestFactory;

        /// <summary>
        /// xUnit creates a new instance for each test, so each test has its own server, request
        /// host and facade. The device id storage is initialised before the facade is built, since
        /// the guest login test reads the session's device id straight away and expects to find it
        /// in the first request.
        /// </summary>
        public BackendTests()
        {
            _server = Run.StartServer(out _baseUrl);
            _requestFactory = new RequestFactory(new GameObject("Requests").AddComponent<CoroutineMonoBehaviour>());
            var deviceIdStorage = new DeviceIdStorage(_session);
            deviceIdStorage.Init();
            _backend = new BackendFacade(deviceIdStorage, new LoginTokenStorage(_session), _requestFactory, new JsonParserPolymorph(), new JsonParserPolymorph());
        }

        public void Dispose()
        {
            _server.Stop();
            UnityEngine.Object.Destroy(GameObject.Find("Requests"));
        }

        /// <summary>
        /// Each frame advances the facade by 0.02 s and then checks the condition. Callers assert
        /// the result, so a wait that never comes true fails the test.
        /// </summary>
        private bool Pump(Func<bool> until)
        {
            return Run.Frames(() =>
            {
                _backend.Update(0.02f);
                return until();
            });
        }

        /// <summary>
        /// Fetching the URLs must succeed before the guest login starts. Both handlers stay
        /// attached afterwards, so any later login in the same test also sets logged.
        /// </summary>
        private PlayerLoggedEventArgs Login()
        {
            bool urls = false;
            _backend.UrlsObtained += (s, e) => urls = e.Success;
            _backend.GetInitialUrls(_baseUrl + "urls", StoreType.GooglePlay, "1.0");
            Assert.True(Pump(() => urls));
            PlayerLoggedEventArgs logged = null;
            _backend.PlayerLogged += (s, e) => logged = e;
            _backend.Login(LoginType.guest, StoreType.GooglePlay, "1.0", "", "test");
            Assert.True(Pump(() => logged != null));
            return logged;
        }

        [Fact]
        public void ServiceUrlsAreObtainedAndUnknownNamesGiveEmpty()
        {
            Login();
            Assert.Equal(_baseUrl + "login", _backend.GetUrl(Urls.LOGIN));
            // The :event_name: placeholder comes back unreplaced, and a name the server did not
            // list gives an empty string.
            Assert.Equal(_baseUrl + "events/:event_name:", _backend.GetUrl("dwh_events"));
            Assert.Equal("", _backend.GetUrl("unknown"));

            bool again = false;
            _backend.UrlsObtained += (s, e) => again = e.Success;
            _backend.GetInitialUrls(_baseUrl + "urls", StoreType.GooglePlay, "1.0");
            Assert.True(Pump(() => again));
            Assert.Equal(_baseUrl + "login", _backend.GetUrl(Urls.LOGIN));

            // A 200 reply whose body says Success false still counts as a failure and passes on
            // the server's message. The canned request is done at once, so a single Update
            // delivers it.
            var failure = new RequestRespondedEventArgs { ResponseCode = 200, ResponseData = "{\"Success\":false,\"Error\":{\"Code\":3,\"Message\":\"down\"}}" };
            var loader = new UrlsLoader(new AnsweredRequests { Response = failure }, new JsonParserPolymorph());
            UrlsObtainedEventArgs obtained = null;
            loader.UrlsObtained += (s, e) => obtained = e;
            loader.GetUrls(_baseUrl + "urls", StoreType.GooglePlay, "1.0");
            loader.Update(0.02f);
            Assert.False(obtained.Success);
            Assert.Equal("down", obtained.Error.Message);
        }

        /// <summary>
        /// Factory and request in one object: every request created is this object, it is always
        /// done and Abort does nothing, so the reply is the Response the test set.
        /// </summary>
        private class AnsweredRequests : IRequestFactory, IRequest
        {
            public RequestRespondedEventArgs Response { get; set; }
            public bool IsDone { get { return true; } }
            public IRequest CreateRequest(RequestData requestData) { return this; }
            public void Abort() { }
        }

        [Fact]
        public void GuestLoginUsesDeviceIdThenSavedTokenAndRetriesRejectedToken()
        {
            // The device id exists before any login. The first guest login sends it as the
            // identity and stores the returned login token in the session.
            string deviceId = _session.deviceId;
            PlayerLoggedEventArgs first = Login();
            Assert.False(first.WasError);
            Assert.Contains(_server.Received, r => r.Contains("\"LoginType\":\"guest\",\"Identity\":\"" + deviceId + "\""));
            Assert.Equal(deviceId, _session.deviceId);
            Assert.Equal(first.LoginResponseData.LoginToken, _session.loginToken);

            // Once a token is saved, a guest login sends it with LoginType login_token and yields
            // the same player.
            var later = new List<PlayerLoggedEventArgs>();
            _backend.PlayerLogged += (s, e) => later.Add(e);
            _backend.Login(LoginType.guest, StoreType.GooglePlay, "1.0", "", "test");
            Assert.True(Pump(() => later.Count == 1));
            Assert.Contains(_server.Received, r => r.Contains("\"LoginType\":\"login_token\",\"Identity\":\"" + first.LoginResponseData.LoginToken + "\""));
            Assert.Equal(first.LoginResponseData.PlayerId, later[0].LoginResponseData.PlayerId);

            // A token the server does not know still reaches it, yet the login ends without error
            // for the same player id.
            _session.loginToken = "login-forged";
            _backend.Login(LoginType.guest, StoreType.GooglePlay, "1.0", "", "test");
            Assert.True(Pump(() => later.Count == 2));
            Assert.False(later[1].WasError);
            Assert.Contains(_server.Received, r => r.Contains("login-forged"));
            Assert.Equal(first.LoginResponseData.PlayerId, later[1].LoginResponseData.PlayerId);
        }

        [Fact]
        public void StartUpDataLoadsGroupByGroupAndParsesIntoProfileEnvelope()
        {
            Login();
            var bodies = new List<string>();
            bool all = false;
            _backend.DataLoaded += (s, e) => bodies.Add(e.Data);
            _backend.AllDataLoaded += (s, e) => all = true;
            // This server's start-up data arrives as two bodies, and the profile must be requested
            // before progress.
            _backend.LoadInitialData();
            Assert.True(Pump(() => all));
            Assert.Equal(2, bodies.Count);
            Assert.True(_server.Received.FindIndex(r => r.StartsWith("GET /data/player_profile")) < _server.Received.FindIndex(r => r.StartsWith("GET /data/progress")));

            // With only player_profile mapped, the first body parses into exactly one
            // PlayerProfileEnvelope. Text that is not JSON raises InitialDataParseFailed instead.
            var parser = new InitialDataParser(new JsonParserPolymorph());
            parser.AddMap(new Dictionary<object, Type> { { PlayerProfileEnvelope.Name, typeof(PlayerProfileEnvelope) } });
            InitialDataEnvelope[] parsed = null;
            string failed = null;
            parser.InitialDataParsed += (s, e) => parsed = e.Data;
            parser.InitialDataParseFailed += (s, e) => failed = e.Message;
            parser.ParseData(bodies[0]);
            var profile = Assert.IsType<PlayerProfileEnvelope>(Assert.Single(parsed));
            Assert.StartsWith("Player 10", profile.data.Name);
            parser.ParseData("not json");
            Assert.Contains("parse problem", failed);
        }

        [Fact]
        public void FailingAddressRaisesDataLoadFailedAndLoadingCompletes()
        {
            var loader = new InitialDataLoader(_requestFactory, new JsonParserPolymorph());
            // Two groups of one address each: the first address is not served and reports 404
            // through DataLoadFailed, yet the second group still loads and AllDataLoaded fires.
            loader.Init("token", "1", new List<List<string>> { new List<string> { _baseUrl + "data/missing" }, new List<string> { _baseUrl + "data/progress" } });
            ErrorData error = null;
            int loaded = 0;
            bool all = false;
            loader.DataLoadFailed += (s, e) => error = e.Error;
            loader.DataLoaded += (s, e) => loaded++;
            loader.AllDataLoaded += (s, e) => all = true;
            loader.Load();
            Assert.True(Run.Frames(() => { loader.Update(0.02f); return all; }));
            Assert.Equal(404, error.Code);
            Assert.Equal(1, loaded);
        }

        [Fact]
        public void CommandsGoOutAsNumberedCollectionsWhenFullOrAsap()
        {
            // With a collection size of two, a single command is held back: fifty updates of 0.02
            // s send nothing.
            _backend.COMMANDS_COLLECTION_SIZE = 2;
            Login();
            var replies = new List<CommandsReceivedEventArgs>();
            _backend.CommandsReceived += (s, e) => replies.Add(e);
            _backend.SendCommand(new MoveCommand { To = 1 });
            for (int frame = 0; frame < 50; frame++)
            {
                _backend.Update(0.02f);
            }
            Assert.Empty(replies);
            // The second command fills the collection, which goes out as Id 1 holding both
            // commands in order. The sendAsap call then sends the third command alone as Id 2.
            _backend.SendCommand(new MoveCommand { To = 2 });
            Assert.True(Pump(() => replies.Count == 1));
            _backend.SendCommand(new MoveCommand { To = 3 }, true);
            Assert.True(Pump(() => replies.Count == 2));
            // The fourth command, sent normally, must still go out as the third POST, leaving
            // nothing queued.
            _backend.SendCommand(new MoveCommand { To = 4 });
            Assert.True(Pump(() => replies.Count == 3));

            List<string> sent = _server.Received.Where(r => r.StartsWith("POST /commands")).ToList();
            Assert.Contains("\"Id\":1,", sent[0]);
            Assert.Contains("{\"To\":1},{\"To\":2}", sent[0]);
            Assert.Contains("\"Id\":2,", sent[1]);
            Assert.Contains("{\"To\":4}", sent[2]);
            Assert.True(_backend.IsCommandsCollectionEmpty());
        }

        [Fact]
        public void AuthorizedRequestsCarryThePlayersHeaders()
        {
            PlayerLoggedEventArgs logged = Login();
            int replies = 0;
            // The GET handler counts only a 200 reply, while the POST handler counts any reply.
            _backend.SendGetRequest(_baseUrl + "data/progress", (s, e) => replies += e.ResponseCode == 200 ? 1 : 0);
            _backend.SendPostRequest(new RequestData(_baseUrl + "anything") { RequestType = RequestType.POST, DataJson = "{\"a\":1}" }, (s, e) => replies++);
            Assert.True(Pump(() => replies == 2));
            // Both recorded requests must end with the player id and authentication token from the
            // login response, written in this form.
            string expected = "player=" + logged.LoginResponseData.PlayerId + " token=" + logged.LoginResponseData.AuthenticationToken;
            Assert.Contains(_server.Received, r => r.StartsWith("GET /data/progress") && r.EndsWith(expected));
            Assert.Contains(_server.Received, r => r.StartsWith("POST /anything {\"a\":1}") && r.EndsWith(expected));
        }
    }
}
