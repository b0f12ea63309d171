/*
 * Drives one request at a time through IRequestFactory by polling. SendRequest stores the data and
 * handler and starts the first try. The owner must then call Update every frame to pick up the
 * reply, count the wait, and resend or give up. Dispose aborts the current request and drops it
 * without calling the handler.
 */
using System;

namespace DalleMex.Libraries.Backend
{
    /// <summary>
    /// Sends one request at a time. A request with no reply after refreshSeconds is sent again;
    /// after numberOfRetry tries the handler gets the failure.
    /// </summary>
    public class RequestSender
    {
        private readonly IRequestFactory _requestFactory;
        private float _refreshSeconds;
        private int _numberOfRetry;

        private RequestData _requestData;
        private EventHandler<RequestRespondedEventArgs> _handler;
        private IRequest _request;
        private float _secondsWaiting;
        private int _tries;

        public RequestSender(IRequestFactory requestFactory, float refreshSeconds, int numberOfRetry)
        {
            _requestFactory = requestFactory;
            Init(refreshSeconds, numberOfRetry);
        }

        public void Init(float refreshSeconds, int numberOfRetry)
        {
            _refreshSeconds = refreshSeconds;
            _numberOfRetry = numberOfRetry;
        }

        public bool IsWorking()
        {
            return _request != null;
        }

        public void SendRequest(RequestData requestData, EventHandler<RequestRespondedEventArgs> handler)
        {
            _requestData = requestData;
            _handler = handler;
            _tries = 0;
            Send();
        }

        private void Send()
        {
            _tries++;
            // The wait restarts on each try, so refreshSeconds limits each try, not the whole
            // request.
            _secondsWaiting = 0f;
            _request = _requestFactory.CreateRequest(_requestData);
        }

        /// <summary>
        /// A reply with an HTTP status goes to the handler; a request that got none is resent once
        /// its time is up.
        /// </summary>
        public void Update(float deltaTime)
        {
            if (_request == null)
            {
                return;
            }

            RequestRespondedEventArgs response = _request.IsDone ? _request.Response : null;
            // A finished request with code 0, meaning no HTTP status was read, is treated like one
            // still waiting.
            if (response == null || response.ResponseCode == 0)
            {
                _secondsWaiting += deltaTime;
                if (_secondsWaiting < _refreshSeconds)
                {
                    return;
                }
                _request.Abort();
                // With numberOfRetry 3 and refreshSeconds 5, tries 1 to 3 each wait 5 seconds.
                // After the third, 3 < 3 fails and the handler gets the failure about 15 seconds
                // in. A numberOfRetry of 0 or 1 allows a single try.
                if (_tries < _numberOfRetry)
                {
                    Send();
                    return;
                }
                // A finished code-0 response is passed on with its own Error text; this message is
                // made only when nothing came back.
                response = response ?? new RequestRespondedEventArgs { Error = "No reply after " + _tries + " tries" };
            }

            // Cleared before the call, so a handler that starts a new request isn't undone by this
            // cleanup.
            _request = null;
            EventHandler<RequestRespondedEventArgs> handler = _handler;
            _handler = null;
            if (handler == null) return;
            handler(this, response);
        }

        public void Dispose()
        {
            if (_request != null)
            {
                _request.Abort();
            }
            _request = null;
            _handler = null;
        }
    }
}
