/*
 * Test doubles for the backend facade and the model device store. FakeBackend answers URL lookups
 * from an editable dictionary, records POSTed requests and does nothing else, never raising its
 * events. FakeDeviceStore records the names of the models it is asked to save.
 */
using System;
using System.Collections.Generic;
using DalleMex.CatsApplication;
using DalleMex.Libraries.Backend;

namespace DalleMex.Tests
{
    public class FakeBackend : IBackendFacade
    {
        public readonly List<RequestData> Posted = new List<RequestData>();
        /// <summary>
        /// The dwh_events entry keeps its :event_name: placeholder, which the load-time test
        /// expects to be turned into load_time in the posted URL. An unlisted name gives an empty
        /// string.
        /// </summary>
        public Dictionary<string, string> Urls = new Dictionary<string, string> { { "dwh_events", "http://events/:event_name:" } };

        public event EventHandler<PlayerLoggedEventArgs> PlayerLogged;
        public event EventHandler<UrlsObtainedEventArgs> UrlsObtained;
        public event EventHandler<AllDataLoadedEventArgs> AllDataLoaded;
        public event EventHandler<DataLoadedEventArgs> DataLoaded;
        public event EventHandler<DataLoadFailedEventArgs> DataLoadFailed;
        public BackendTime BackendTime { get; } = new BackendTime();
        public void GetInitialUrls(string apiUrl, StoreType store, string clientVersion, string clientIdentifier = null) { }
        public string GetUrl(Libraries.Backend.Urls url) { return GetUrl(url.ToString()); }
        public string GetUrl(string url) { return Urls.TryGetValue(url, out string value) ? value : ""; }
        public void Login(LoginType loginType, StoreType store, string version, string identity, string clientIdentifier, string credentials = null, string language = null) { }
        public void LoadInitialData() { }
        public void SendCommand(CommandData commandData, bool sendAsap = false) { }
        /// <summary>
        /// Always reports empty, since SendCommand queues nothing.
        /// </summary>
        public bool IsCommandsCollectionEmpty() { return true; }
        public void SendGetRequest(string getId, EventHandler<RequestRespondedEventArgs> handler = null) { }
        public void SendPostRequest(RequestData inputData, EventHandler<RequestRespondedEventArgs> handler = null) { Posted.Add(inputData); }
        public void Update(float deltaTime) { }
    }

    public class FakeDeviceStore : IModelsDeviceStore
    {
        public readonly List<string> Saved = new List<string>();
        public void LoadFromLocalStore() { }
        public void SaveToLocalStore(string model) { Saved.Add(model); }
    }
}
