/*
 * An offline IBackendFacade that never uses the network. It answers each call at once,
 * synchronously, with a successful result built from the local session and a clock synced to the
 * device's UTC time. Events fire only when something has subscribed, and calls with no handler
 * return quietly. Commands, post requests, updates and command maps are accepted and dropped.
 */
using System;
using System.Collections.Generic;
using DalleMex.Common;
using DalleMex.Libraries.Backend;

public class DummyBackend : IBackendFacade
{
    private readonly ISession _session;

    public DummyBackend(ISession session)
    {
        _session = session;
        BackendTime = new BackendTime();
        // Backend time is synced once, to device UTC at construction; GetTime and every response
        // timestamp read from it.
        BackendTime.SyncTime(DateTime.UtcNow);
    }

    public event EventHandler<PlayerLoggedEventArgs> PlayerLogged;
    public event EventHandler<UrlsObtainedEventArgs> UrlsObtained;
    public event EventHandler<AllDataLoadedEventArgs> AllDataLoaded;
    public event EventHandler<DataLoadedEventArgs> DataLoaded;
    public event EventHandler<DataLoadFailedEventArgs> DataLoadFailed;
    public event EventHandler<CommandsReceivedEventArgs> CommandsReceived;
    public event EventHandler<CommandsReceiveFailedEventArgs> CommandsReceiveFailed;
    public event EventHandler ClientVersionOutdated;

    public DateTime GetTime()
    {
        return BackendTime.GetTime();
    }

    public BackendTime BackendTime { get; }

    public void GetInitialUrls(string apiUrl, StoreType store, string clientVersion, string clientIdentifier = null)
    {
        // Returns before building a reply when no one listens; the reply carries an empty URL map,
        // matching the empty strings from GetUrl.
        if (UrlsObtained == null)
            return;

        UrlsObtained(this, new UrlsObtainedEventArgs
        {
            Success = true,
            BackendTime = GetTime(),
            Urls = new Dictionary<string, string>()
        });
    }

    public string GetUrl(Urls url)
    {
        return string.Empty;
    }

    public string GetUrl(string url)
    {
        return string.Empty;
    }

    public void Login(LoginType loginType, StoreType store, string version, string identity, string clientIdentifier, string credentials = null, string language = null)
    {
        if (PlayerLogged == null)
            return;

        var loginResponseData = new LoginResponseData();
        // A first login with no player id makes up one in [1000000, 9999999), which is always
        // seven digits, and writes it into the session; later logins read it back from there.
        if (_session.playerId == 0)
            _session.playerId = UnityEngine.Random.Range(1000000, 9999999);

        loginResponseData.PlayerId = _session.playerId.ToString();
        // Tokens and device id are echoed from the session unchanged, so a caller that stores them
        // gets back what it already had.
        loginResponseData.LoginToken = _session.loginToken;

        loginResponseData.AuthenticationToken = _session.authenticationToken;
        loginResponseData.DeviceId = _session.deviceId;

        PlayerLogged(this, new PlayerLoggedEventArgs
        {
            WasError = false,
            LoginResponseData = loginResponseData,
            Message = string.Empty,
            BackendTime = GetTime()
        });
    }

    public void LoadInitialData()
    {
        // Fires AllDataLoaded straight away; DataLoaded and the failure events are never raised.
        OnAllLoaded();
    }

    public void SendCommand(CommandData commandData, bool sendAsap = false)
    {
    }

    public bool IsCommandsCollectionEmpty()
    {
        return false;
    }

    /// <summary>
    /// GET calls reply with code 200, an empty error and an empty body.
    /// </summary>
    public void SendApiGetRequest(string getId, EventHandler<RequestRespondedEventArgs> onRequestRespondedHandler = null)
    {
        if (onRequestRespondedHandler == null)
            return;

        onRequestRespondedHandler(this, new RequestRespondedEventArgs
        {
            Error = string.Empty,
            ResponseCode = 200,
            ResponseData = string.Empty
        });
    }

    public void SendApiPostCommand(IPostCommandInputData inputData, EventHandler<PostCommandRespondedEventArgs> onPostCommandRespondedHandler = null)
    {
        var response = new ResponseData
        {
            Success = true,
            Time = GetTime()
        };

        if (onPostCommandRespondedHandler == null)
            return;

        onPostCommandRespondedHandler(this, new PostCommandRespondedEventArgs
        {
            Response = response
        });
    }

    private void OnAllLoaded()
    {
        if (AllDataLoaded == null)
            return;

        AllDataLoaded(this, new AllDataLoadedEventArgs());
    }

    public void SendGetRequest(string getId, EventHandler<RequestRespondedEventArgs> onRequestRespondedHandler = null)
	{
        if (onRequestRespondedHandler == null)
            return;

        onRequestRespondedHandler(this, new RequestRespondedEventArgs
        {
            Error = string.Empty,
            ResponseCode = 200,
            ResponseData = string.Empty
        });
    }

    /// <summary>
    /// Post requests get no reply at all, unlike API post commands, so a handler passed here is
    /// never called.
    /// </summary>
    public void SendPostRequest(RequestData inputData, EventHandler<RequestRespondedEventArgs> onPostCommandRespondedHandler = null)
	{
	}

    public void Update(float deltaTime)
	{
	}

    public void SetBackendCommandsMap(Dictionary<object, Type> commandsMapping)
    {
    }
}
