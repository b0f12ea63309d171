/*
 * Builds one part per backend job (urls, login, start-up data, commands and plain requests) and
 * relays their events as its own. Calls have an order. The urls come first, since Login and the
 * commands part take their addresses from them. A good login then hands the player id and token
 * on, so the data, commands and request parts are set up only then. Each good urls or login reply
 * also syncs the shared backend clock. Update passes the frame time to every part.
 */
using System;

namespace DalleMex.Libraries.Backend
{
    /// <summary>
    /// Joins the backend parts: urls, login, start-up data, commands and plain requests; after
    /// login they all carry the player's id and token.
    /// </summary>
    public class BackendFacade : IBackendFacade
    {
        public event EventHandler<PlayerLoggedEventArgs> PlayerLogged;
        public event EventHandler<UrlsObtainedEventArgs> UrlsObtained;
        public event EventHandler<AllDataLoadedEventArgs> AllDataLoaded;
        public event EventHandler<DataLoadedEventArgs> DataLoaded;
        public event EventHandler<DataLoadFailedEventArgs> DataLoadFailed;
        public event EventHandler<CommandsReceivedEventArgs> CommandsReceived;
        public event EventHandler<CommandsReceiveFailedEventArgs> CommandsReceiveFailed;

        /// <summary>
        /// Public and read when used, not at construction. Login reads the refresh and retry
        /// values, and a good login passes all four on, so a later change misses parts already set
        /// up.
        /// </summary>
        public int COMMANDS_COLLECTION_SIZE = 20;
        public float COMMANDS_AUTO_SEND_SECONDS = 5f;
        public float REFRESH_SECONDS = 10f;
        public int NUMBER_OF_RETRY = 3;

        private readonly UrlsLoader _urlsLoader;
        private readonly LoginSystem _loginSystem;
        private readonly InitialDataLoader _initialDataLoader;
        private readonly CommandsSender _commandsSender;
        private readonly RequestSystem _requestSystem;

        public BackendFacade(IDeviceIdStorage deviceIdStorage, ILoginTokenStorage loginTokenStorage, IRequestFactory requestFactory, IJsonParser jsonParser, IJsonParser jsonParserPolymorph)
        {
            // Created first because the commands sender is handed this clock.
            BackendTime = new BackendTime();
            _urlsLoader = new UrlsLoader(requestFactory, jsonParser);
            _loginSystem = new LoginSystem(deviceIdStorage, loginTokenStorage, jsonParser, requestFactory, jsonParserPolymorph);
            _initialDataLoader = new InitialDataLoader(requestFactory, jsonParser);
            _commandsSender = new CommandsSender(requestFactory, jsonParser, BackendTime);
            _requestSystem = new RequestSystem(requestFactory);

            // Subscribed in the constructor, before any request, so every part's event passes
            // through one of the handlers below.
            _urlsLoader.UrlsObtained += OnUrlsObtained;
            _loginSystem.PlayerLogged += OnPlayerLogged;
            _initialDataLoader.DataLoaded += OnDataLoaded;
            _initialDataLoader.DataLoadFailed += OnDataLoadFailed;
            _initialDataLoader.AllDataLoaded += OnAllDataLoaded;
            _commandsSender.ResponseReceivedEvent += OnCommandsResponse;
        }

        public BackendTime BackendTime { get; private set; }

        public void GetInitialUrls(string apiUrl, StoreType store, string clientVersion, string clientIdentifier = null)
        {
            _urlsLoader.GetUrls(apiUrl, store, clientVersion, clientIdentifier);
        }

        public string GetUrl(Urls url)
        {
            return _urlsLoader.GetUrl(url);
        }

        public string GetUrl(string url)
        {
            return _urlsLoader.GetUrl(url);
        }

        public void Login(LoginType loginType, StoreType store, string version, string identity, string clientIdentifier, string credentials = null, string language = null)
        {
            // Re-initialises the login part on each call with the login url from the urls reply,
            // so Login must follow a successful GetInitialUrls.
            _loginSystem.Init(GetUrl(Urls.LOGIN), REFRESH_SECONDS, NUMBER_OF_RETRY);
            // ApplicationFlow passes an empty identity and the Play Games token as credentials.
            _loginSystem.Process(new LoginInputData
            {
                LoginType = loginType,
                Store = store,
                Version = version,
                Identity = identity,
                ClientIdentifier = clientIdentifier,
                Credentials = credentials,
                Language = language
            });
        }

        public void LoadInitialData()
        {
            _initialDataLoader.Load();
        }

        public void SendCommand(CommandData commandData, bool sendAsap = false)
        {
            // Answers come back through OnCommandsResponse as CommandsReceived or
            // CommandsReceiveFailed.
            _commandsSender.AddCommand(commandData, sendAsap);
        }

        public bool IsCommandsCollectionEmpty()
        {
            return _commandsSender.IsCommandsCollectionEmpty();
        }

        public void SendGetRequest(string getId, EventHandler<RequestRespondedEventArgs> onRequestRespondedHandler = null)
        {
            _requestSystem.SendGetRequest(getId, onRequestRespondedHandler);
        }

        public void SendPostRequest(RequestData inputData, EventHandler<RequestRespondedEventArgs> onPostCommandRespondedHandler = null)
        {
            _requestSystem.SendPostRequest(inputData, onPostCommandRespondedHandler);
        }

        public void Update(float deltaTime)
        {
            // All five parts get the same deltaTime, in this order, each time this is called.
            _urlsLoader.Update(deltaTime);
            _loginSystem.Update(deltaTime);
            _initialDataLoader.Update(deltaTime);
            _commandsSender.Update(deltaTime);
            _requestSystem.Update(deltaTime);
        }

        private void OnUrlsObtained(object sender, UrlsObtainedEventArgs e)
        {
            // The clock syncs only on success, but the event is relayed either way so listeners
            // see failures too.
            if (e.Success)
            {
                BackendTime.SyncTime(e.BackendTime);
            }
            if (UrlsObtained == null) return;
            UrlsObtained(this, e);
        }

        private void OnPlayerLogged(object sender, PlayerLoggedEventArgs e)
        {
            if (!e.WasError)
            {
                // The clock and parts are set up before PlayerLogged is raised. A listener that
                // calls LoadInitialData straight away, as ApplicationFlow does, therefore finds
                // the loader ready.
                BackendTime.SyncTime(e.BackendTime);
                LoginResponseData data = e.LoginResponseData;
                _requestSystem.Init(data.AuthenticationToken, data.PlayerId);
                _initialDataLoader.Init(data.AuthenticationToken, data.PlayerId, data.InitialDataUrls);
                // The commands url comes from the urls reply, and the batch and timing fields are
                // read at this moment.
                _commandsSender.Init(GetUrl(Urls.COMMANDS), data.PlayerId, data.AuthenticationToken, COMMANDS_COLLECTION_SIZE, COMMANDS_AUTO_SEND_SECONDS, REFRESH_SECONDS, NUMBER_OF_RETRY);
            }
            if (PlayerLogged == null) return;
            PlayerLogged(this, e);
        }

        private void OnDataLoaded(object sender, DataLoadedEventArgs e)
        {
            if (DataLoaded == null) return;
            DataLoaded(this, e);
        }

        private void OnDataLoadFailed(object sender, DataLoadFailedEventArgs e)
        {
            if (DataLoadFailed == null) return;
            DataLoadFailed(this, e);
        }

        private void OnAllDataLoaded(object sender, AllDataLoadedEventArgs e)
        {
            if (AllDataLoaded == null) return;
            AllDataLoaded(this, e);
        }

        /// <summary>
        /// Splits one response by Success: good replies go out with the response and data, failures
        /// with the error only.
        /// </summary>
        private void OnCommandsResponse(object sender, CommandsResponseReceivedEventArgs e)
        {
            if (e.Response.Success)
            {
                // With no listener for that outcome, the response is dropped.
                if (CommandsReceived == null) return;
                CommandsReceived(this, new CommandsReceivedEventArgs { Response = e.Response, ResponseData = e.ResponseData });
            }
            else
            {
                if (CommandsReceiveFailed == null) return;
                CommandsReceiveFailed(this, new CommandsReceiveFailedEventArgs { Error = e.Response.Error });
            }
        }
    }
}
