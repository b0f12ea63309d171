// Stand-in for Unity's WWW (UnityEngine): real HTTP through HttpClient in the background; the
// instruction is done when the reply arrives. A plain stand-in, not the engine.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction
    {
        private static readonly HttpClient _client = new HttpClient();

        private volatile bool _isDone;

        public WWW(string url, byte[] postData) : this(url, postData, new Dictionary<string, string>())
        {
        }

        /// <summary>
        /// POSTs the data when there is any, else GETs; the reply's status line is kept in
        /// responseHeaders["STATUS"].
        /// </summary>
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            responseHeaders = new Dictionary<string, string>();
            Task.Run(() => Send(postData, headers));
        }

        public static string EscapeURL(string s)
        {
            // Uri.EscapeDataString writes a space as %20 with upper-case hex digits, whereas
            // Unity's EscapeURL writes a space as + and uses lower-case hex.
            return Uri.EscapeDataString(s);
        }

        public string url { get; private set; }

        public string text { get; private set; }

        public string error { get; private set; }

        public Dictionary<string, string> responseHeaders { get; private set; }

        public bool isDone
        {
            get { return _isDone; }
        }

        public override bool keepWaiting
        {
            get { return !_isDone; }
        }

        private async Task Send(byte[] postData, Dictionary<string, string> headers)
        {
            try
            {
                var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
                if (postData != null)
                {
                    request.Content = new ByteArrayContent(postData);
                }
                foreach (KeyValuePair<string, string> header in headers)
                {
                    if (!request.Headers.TryAddWithoutValidation(header.Key, header.Value))
                    {
                        request.Content?.Headers.TryAddWithoutValidation(header.Key, header.Value);
                    }
                }
                HttpResponseMessage response = await _client.SendAsync(request);
                text = await response.Content.ReadAsStringAsync();
                // Only the status line is stored here, whereas Unity's WWW also copies every reply
                // header into this dictionary.
                responseHeaders["STATUS"] = "HTTP/1.1 " + (int)response.StatusCode + " " + response.ReasonPhrase;
                if (!response.IsSuccessStatusCode)
                {
                    error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception exception)
            {
                error = exception.Message;
            }
            _isDone = true;
        }
    }
}
