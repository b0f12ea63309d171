/*
 * Requests named URLs from an API, sending client information as JSON in a header. It stores each
 * name and address in a dictionary and raises UrlsObtained with that dictionary. Update must be
 * ticked until the response arrives, and GetUrl returns an empty string for a name that has not
 * been received.
 */
using System;
using System.Collections.Generic;

namespace DalleMex.Libraries.Backend
{
    public class UrlsLoader
    {
        #region events

        public event EventHandler<UrlsObtainedEventArgs> UrlsObtained;


        #endregion events


        #region fields

        public float REFRESH_SECONDS = 10f;
        public int NUMBER_OF_RETRY = 3;

        private RequestSender _requestSender;

        private readonly IRequestFactory _requestFactory;
        private readonly IJsonParser _jsonParser;
        private readonly Dictionary<string, string> _urlsDictionary;
        #endregion


        #region setup

        public UrlsLoader(IRequestFactory requestFactory, IJsonParser jsonParser)
        {
            _requestFactory = requestFactory;
            _jsonParser = jsonParser;
            _urlsDictionary = new Dictionary<string, string>();
        }

        #endregion



        #region updates

        public void Update(float deltaTime)
        {
            if (_requestSender == null)
            {
                return;
            }

            _requestSender.Update(deltaTime);
        }



        public void GetUrls(string apiUrl, StoreType store, string clientVersion, string clientIdentifier = null)
        {
            var requestData = new RequestData(apiUrl);
            requestData.RequestType = RequestType.GET;
            var extraData = new ExtrasData
                            {
                                Store = store.ToString(),
                                ClientVersion = clientVersion,
                                ClientIdentifier = clientIdentifier
                            };
            requestData.AddHeader("x-client-information",_jsonParser.SerializeObject(extraData));

            // Replaces any earlier sender without disposing it.
            _requestSender = new RequestSender(_requestFactory, REFRESH_SECONDS, NUMBER_OF_RETRY);
            _requestSender.SendRequest(requestData, OnRequestRespondedHandler);
        }

        public string GetUrl(Urls url)
        {
            // The enum value's name is the lookup key.
            return GetUrl(url.ToString());
        }

        public string GetUrl(string url)
        {
            if (_urlsDictionary.ContainsKey(url))
            {
                return _urlsDictionary[url];
            }

            return string.Empty;
        }

        #endregion updates

        #region UrlsLoader

        private void OnRequestRespondedHandler(object sender, RequestRespondedEventArgs e)
        {
            bool success = false;
            // This default error carries only the transport error text.
            var error = new ErrorData
                        {
                            Message = e.Error
                        };
            DateTime backendTime = DateTime.UtcNow;

            if (e.ResponseCode == 200)
            {
                UrlsResponseData urlsResponseData = _jsonParser.DeserializeObject<UrlsResponseData>(e.ResponseData);

                if (urlsResponseData != null)
                {
                    backendTime = urlsResponseData.Time;

                    // URLs are stored even when the body reports Success false.
                    if (urlsResponseData.Data != null && urlsResponseData.Data.Urls != null)
                    {
                        foreach (var urlData in urlsResponseData.Data.Urls)
                        {
                            // A later GetUrls call replaces the address stored under the same name.
                            _urlsDictionary[urlData.Name] = urlData.Url;
                        }
                    }

                    success = urlsResponseData.Success;
                    // Once the body parses, the body's own Error replaces the transport error, and
                    // it may be null.
                    error = urlsResponseData.Error;
                }
            }
            
            if (UrlsObtained == null)
            {
                return;
            }

            // Urls is the live dictionary, not a copy, so later GetUrls responses change what
            // subscribers hold.
            UrlsObtained(this,new UrlsObtainedEventArgs
                              {
                                  BackendTime = backendTime,
                                  Urls = _urlsDictionary,
                                  Success = success,
                                  Error = error
                              });
        }

        /// <summary>
        /// Disposes the current sender and removes every subscriber.
        /// </summary>
        public void Dispose()
        {
            if (_requestSender != null)
            {
                _requestSender.Dispose();
            }

            if (UrlsObtained != null)
            {
                foreach (EventHandler<UrlsObtainedEventArgs> d in UrlsObtained.GetInvocationList())
                {
                    UrlsObtained -= d;
                }
            }
        }

        #endregion
    }
}
