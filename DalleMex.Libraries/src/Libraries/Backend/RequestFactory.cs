/*
 * Turns RequestData into an in-flight request. CreateRequest starts Run as a coroutine through the
 * injected starter and returns the request at once. The caller then polls IsDone and Response, as
 * RequestSender does, or calls Abort to drop the result.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace DalleMex.Libraries.Backend
{
    /// <summary>
    /// Runs each request as a coroutine on WWW: a JSON body or form fields for POST, the headers
    /// of the request data, and the reply's status code, body and error handed back.
    /// </summary>
    public class RequestFactory : IRequestFactory
    {
        private readonly ICoroutineStarter _coroutineStarter;

        public RequestFactory(ICoroutineStarter coroutineStarter)
        {
            _coroutineStarter = coroutineStarter;
        }

        public IRequest CreateRequest(RequestData requestData)
        {
            var request = new WWWRequest();
            _coroutineStarter.StartCoroutine(request.Run(requestData));
            return request;
        }

        private class WWWRequest : IRequest
        {
            private bool _aborted;

            public bool IsDone { get; private set; }

            public RequestRespondedEventArgs Response { get; private set; }

            public void Abort()
            {
                _aborted = true;
            }

            public IEnumerator Run(RequestData requestData)
            {
                // Copied so that the Content-Type written below never changes the caller's
                // RequestData headers.
                var headers = new Dictionary<string, string>(requestData.Headers);
                byte[] body = null;
                if (requestData.RequestType == RequestType.POST)
                {
                    var form = new List<string>();
                    foreach (KeyValuePair<string, string> field in requestData.FormData)
                    {
                        form.Add(WWW.EscapeURL(field.Key) + "=" + WWW.EscapeURL(field.Value));
                    }
                    // Form fields take precedence over DataJson. With fields a=1 and b=2 the body
                    // is a=1&b=2, sent form-urlencoded. With no fields the body is DataJson sent
                    // as JSON, or an empty body when DataJson is null.
                    headers["Content-Type"] = form.Count > 0 ? "application/x-www-form-urlencoded" : "application/json";
                    body = Encoding.UTF8.GetBytes(form.Count > 0 ? string.Join("&", form) : requestData.DataJson ?? string.Empty);
                }

                var www = new WWW(requestData.Url, body, headers);
                yield return www;
                // An aborted request stops here without setting Response or IsDone, so it never
                // reports done.
                if (_aborted)
                {
                    yield break;
                }

                int responseCode = 0;
                if (www.responseHeaders.TryGetValue("STATUS", out string status))
                {
                    // A status line such as HTTP/1.1 200 OK splits to 200 at index 1. With no
                    // STATUS header, or a non-number there, the code is 0, which RequestSender
                    // treats as no reply.
                    int.TryParse(status.Split(' ')[1], out responseCode);
                }
                Response = new RequestRespondedEventArgs
                {
                    ResponseCode = responseCode,
                    ResponseData = www.text,
                    Error = www.error
                };
                // Set after Response, so a poller that sees IsDone always finds Response filled.
                IsDone = true;
            }
        }
    }
}
