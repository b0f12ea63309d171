/*
 * Loads groups of URLs in order. All URLs in a group are requested at once, and the next group
 * starts only when every sender reports it is idle. Each 200 raises DataLoaded, and a failed
 * response raises DataLoadFailed. AllDataLoaded follows the last group. The calls go Init, then
 * Load, then Update each frame.
 */
using System;
using System.Collections.Generic;

namespace DalleMex.Libraries.Backend
{
    public class InitialDataLoader
    {
        #region fields
        /// <summary>
        /// Read each time a sender is created, so a change affects only later requests.
        /// </summary>
        public float REFRESH_SECONDS = 10f;
        public int NUMBER_OF_RETRY = 3;

        private string _authenticationToken;
        private string _playerId;

        /// <summary>
        /// Senders from every group stay here until loading ends, and all of them are updated each
        /// frame.
        /// </summary>
        private readonly List<RequestSender> _requestSenders;

        private int _currentLoadGroup;

        /// <summary>
        /// The list passed to Init, not a copy; it is cleared when loading finishes.
        /// </summary>
        private List<List<string>> _initUrls;

        private bool _loading;

        private readonly IRequestFactory _requestFactory;
        private readonly IJsonParser _jsonParser;

        #endregion fields


        #region events

        public event EventHandler<AllDataLoadedEventArgs> AllDataLoaded;

        public event EventHandler<DataLoadedEventArgs> DataLoaded;

        public event EventHandler<DataLoadFailedEventArgs> DataLoadFailed;

        #endregion events


        #region setup

        public InitialDataLoader(IRequestFactory requestFactory, IJsonParser jsonParser)
        {
            _requestFactory = requestFactory;
            _jsonParser = jsonParser;
            _requestSenders = new List<RequestSender>();
        }

        public void Init(string authenticationToken, string playerId, List<List<string>> initUrls)
        {
            _initUrls = initUrls;
            _playerId = playerId;
            _authenticationToken = authenticationToken;
        }

        public void Load()
        {
            // With a null or empty list, AllDataLoaded is raised immediately and Update does
            // nothing.
            if (_initUrls != null && _initUrls.Count > 0)
            {
                _loading = true;
                LoadGroup(0);
            }
            else
            {
                DispatchAllLoaded();
            }
        }

        private void DispatchAllLoaded()
        {
            if (AllDataLoaded == null)
            {
                return;
            }

            AllDataLoaded(this, new AllDataLoadedEventArgs());
        }

        private void LoadGroup(int group)
        {
            _currentLoadGroup = group;

            // An empty group adds no senders, so the next Update finds nothing working and moves
            // on.
            foreach (string apiUrl in _initUrls[group])
            {
                SendRequest(apiUrl);
            }
        }



        private void SendRequest(string apiUrl)
        {
            var requestData = new LoadRequestData(apiUrl);
            requestData.AddAuthorizeHeaders(_authenticationToken, _playerId);

            _loading = true;
            var requestSender = new RequestSender(_requestFactory, REFRESH_SECONDS, NUMBER_OF_RETRY);
            _requestSenders.Add(requestSender);
            requestSender.SendRequest(requestData, OnRequestRespondedHandler);
        }

        #endregion setup


        public void Update(float deltaTime)
        {
            if (!_loading)
            {
                return;
            }

            bool working = false;
            foreach (RequestSender requestSender in _requestSenders)
            {
                requestSender.Update(deltaTime);
                working |= requestSender.IsWorking();
            }

            if (!working)
            {
                // For groups [[a,b],[c]]: a and b are sent, and once both are idle group 1 sends
                // c. When c is idle, the current group is 1, which equals Count - 1, so loading
                // finishes.
                if (_initUrls.Count == 0 || _currentLoadGroup == _initUrls.Count - 1)
                {
                    if (_initUrls.Count > 0)
                    {
                        // This empties the caller's list, because it is the same object.
                        _initUrls.Clear();
                    }
                    _loading = false;
                    _requestSenders.Clear();
                    DispatchAllLoaded();
                }
                else
                {
                    LoadGroup(_currentLoadGroup + 1);
                }
            }
        }

        #region OnlineDataLoader

        private void OnRequestRespondedHandler(object sender, RequestRespondedEventArgs e)
        {
            // A 200 raises DataLoaded with the raw body, whatever it contains.
            if (e.ResponseCode == 200) //SUCCESS
            {
                if (DataLoaded == null)
                {
                    return;
                }

                DataLoaded(this, new DataLoadedEventArgs
                                          {
                                              Data = e.ResponseData
                                          });
            }
            else
            {
                try
                {
                    var jsonErrorObject = _jsonParser.DeserializeObject<ResponseData>(e.ResponseData);
                    // A non-200 response whose body has Success true raises no event.
                    if (!jsonErrorObject.Success)
                    {
                        if (DataLoadFailed == null)
                        {
                            return;
                        }

                        DataLoadFailed(this, new DataLoadFailedEventArgs
                                          {
                                              Error = jsonErrorObject.Error
                                          });
                    }
                }
                catch(Exception exception)
                {
                    // A body that cannot be parsed yields an error that holds only the exception
                    // message.
                    if (DataLoadFailed == null)
                    {
                        return;
                    }

                    DataLoadFailed(this, new DataLoadFailedEventArgs
                                          {
                                              Error = new ErrorData
                                                      {
                                                          Message = exception.Message
                                                      }
                                          });
                }
            }
        }



        /// <summary>
        /// Disposes the senders and removes subscribers from all three events.
        /// </summary>
        public void Dispose()
        {
            foreach (RequestSender requestSender in _requestSenders)
            {
                requestSender.Dispose();
            }
            _requestSenders.Clear();

            if (DataLoaded != null)
            {
                foreach (EventHandler<DataLoadedEventArgs> d in DataLoaded.GetInvocationList())
                {
                    DataLoaded -= d;
                }
            }

            if (AllDataLoaded != null)
            {
                foreach (EventHandler<AllDataLoadedEventArgs> d in AllDataLoaded.GetInvocationList())
                {
                    AllDataLoaded -= d;
                }
            }

            if (DataLoadFailed != null)
            {
                foreach (EventHandler<DataLoadFailedEventArgs> d in DataLoadFailed.GetInvocationList())
                {
                    DataLoadFailed -= d;
                }
            }
        }

        #endregion
    }
}
