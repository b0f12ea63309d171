/*
 * Describes one HTTP request and its reply: a RequestData starts as a GET with empty headers and
 * form fields, and IRequestFactory turns it into an IRequest whose Response carries the code, body
 * or error once IsDone.
 */
using System.Collections.Generic;

namespace DalleMex.Libraries.Backend
{
    public enum RequestType
    {
        GET,
        POST
    }

    /// <summary>
    /// One HTTP request: address, method, headers and a JSON body or form fields.
    /// </summary>
    public class RequestData
    {
        /// <summary>
        /// The dictionaries are created here and have private setters, so they are never null and
        /// AddHeader or AddFormData can write straight into them.
        /// </summary>
        public RequestData(string url)
        {
            Url = url;
            Headers = new Dictionary<string, string>();
            FormData = new Dictionary<string, string>();
        }

        public string Url { get; private set; }

        public RequestType RequestType { get; set; }

        public Dictionary<string, string> Headers { get; private set; }

        public Dictionary<string, string> FormData { get; private set; }

        public string DataJson { get; set; }

        public void AddHeader(string name, string value)
        {
            // The indexer overwrites, so a repeated name keeps the last value instead of throwing
            // as Add would.
            Headers[name] = value;
        }

        public void AddAuthorizeHeaders(string authenticationToken, string playerId)
        {
            // A null token or id becomes an empty string, so both headers exist with a string
            // value.
            AddHeader("x-authentication-token", authenticationToken ?? string.Empty);
            AddHeader("x-player-id", playerId ?? string.Empty);
        }

        public void AddFormData(string name, string value)
        {
            FormData[name] = value;
        }
    }

    public class RequestRespondedEventArgs : System.EventArgs
    {
        public int ResponseCode;
        public string ResponseData;
        public string Error;
    }

    /// <summary>
    /// Starts requests; the request it returns is done once a reply, or a failure, has arrived.
    /// </summary>
    public interface IRequestFactory
    {
        IRequest CreateRequest(RequestData requestData);
    }

    public interface IRequest
    {
        bool IsDone { get; }
        RequestRespondedEventArgs Response { get; }
        void Abort();
    }
}
