/*
 * Declares the game's single entry point to its backend. It covers fetching service addresses,
 * logging in, loading start-up data, and sending commands or plain GET and POST requests. Results
 * come back through the events rather than return values, and Update takes each frame's elapsed
 * seconds.
 */
using System;

namespace DalleMex.Libraries.Backend
{
    public interface IBackendFacade
    {
        event EventHandler<PlayerLoggedEventArgs> PlayerLogged;
        event EventHandler<UrlsObtainedEventArgs> UrlsObtained;
        event EventHandler<AllDataLoadedEventArgs> AllDataLoaded;
        event EventHandler<DataLoadedEventArgs> DataLoaded;
        event EventHandler<DataLoadFailedEventArgs> DataLoadFailed;

        BackendTime BackendTime { get; }

        void GetInitialUrls(string apiUrl, StoreType store, string clientVersion, string clientIdentifier = null);
        string GetUrl(Urls url);
        string GetUrl(string url);
        void Login(LoginType loginType, StoreType store, string version, string identity, string clientIdentifier, string credentials = null, string language = null);
        void LoadInitialData();
        void SendCommand(CommandData commandData, bool sendAsap = false);
        bool IsCommandsCollectionEmpty();
        void SendGetRequest(string getId, EventHandler<RequestRespondedEventArgs> onRequestRespondedHandler = null);
        void SendPostRequest(RequestData inputData, EventHandler<RequestRespondedEventArgs> onPostCommandRespondedHandler = null);
        void Update(float deltaTime);
    }

    /// <summary>
    /// A POST to the named API address with this object's JSON as the body.
    /// </summary>
    public interface IPostCommandInputData
    {
        string ApiName { get; }
    }

    public class PostCommandRespondedEventArgs : EventArgs
    {
        public ResponseData Response;
    }

    /// <summary>
    /// Carries both the parsed reply and its raw text, so a handler can read fields that
    /// CommandResponseData doesn't declare.
    /// </summary>
    public class CommandsReceivedEventArgs : EventArgs
    {
        public CommandResponseData Response;
        public string ResponseData;
    }

    public class CommandsReceiveFailedEventArgs : EventArgs
    {
        public ErrorData Error;
    }
}
