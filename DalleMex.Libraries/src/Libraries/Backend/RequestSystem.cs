/*
 * Sends authorized GET and POST requests through two separate sender pools. An idle sender is
 * reused, and a new one is created only when every sender in that pool is busy. Update must be
 * ticked each frame so the senders progress.
 */
using System;

namespace DalleMex.Libraries.Backend
{
    public class RequestSystem
    {
        #region fields
        /// <summary>
        /// Used only when a new sender is created.
        /// </summary>
        public float REFRESH_SECONDS = 10f;
        public int NUMBER_OF_RETRY = 3;

        protected IRequestFactory _requestFactory;

        protected string _authenticationToken;
        protected string _playerId;

        private RequestSenders _getRequestSenders;
        protected RequestSenders _postRequestSenders;
        #endregion


        #region setup

        public RequestSystem(IRequestFactory requestFactory)
        {
            _requestFactory = requestFactory;

            _getRequestSenders = new RequestSenders();
            _postRequestSenders = new RequestSenders();
        }
        
        /// <summary>
        /// The headers on each request come from the values stored by the last Init.
        /// </summary>
        public void Init(string authenticationToken, string playerId)
        {
            _playerId = playerId;
            _authenticationToken = authenticationToken;
        }

        public void SendGetRequest(string url, EventHandler<RequestRespondedEventArgs> onRequestRespondedHandler = null)
        {
            var requestData = new LoadRequestData(url);
            requestData.AddAuthorizeHeaders(_authenticationToken, _playerId);

            // Senders are never removed before Dispose. For example, three GETs sent while all
            // senders are busy add three new senders.
            var requestSender = _getRequestSenders.GetSender();
            if (requestSender == null)
            {
                requestSender = new RequestSender(_requestFactory, REFRESH_SECONDS, NUMBER_OF_RETRY);
                _getRequestSenders.AddSender(requestSender);
            }
            requestSender.SendRequest(requestData, onRequestRespondedHandler);
        }

        public void SendPostRequest(RequestData inputData, EventHandler<RequestRespondedEventArgs> onPostCommandRespondedHandler = null)
        {
            // The headers are added to the caller's own RequestData object.
            inputData.AddAuthorizeHeaders(_authenticationToken, _playerId);
            RequestSender requestSender = _postRequestSenders.GetSender();

            if (requestSender == null)
            {
                requestSender = new RequestSender(_requestFactory, REFRESH_SECONDS, NUMBER_OF_RETRY);
                _postRequestSenders.AddSender(requestSender);
            }
            requestSender.SendRequest(inputData, onPostCommandRespondedHandler);
        }

        #endregion

        public void Update(float deltaTime)
        {
            _postRequestSenders.Update(deltaTime);
            _getRequestSenders.Update(deltaTime);
        }

        /// <summary>
        /// The fields are nulled, so any call after Dispose throws NullReferenceException.
        /// </summary>
        public virtual void Dispose()
        {
            _getRequestSenders.Dispose();
            _getRequestSenders = null;

            _postRequestSenders.Dispose();
            _postRequestSenders = null;
            _requestFactory = null;
        }
    }
}
