/*
 * URL request result; Urls is the loader's live dictionary, not a copy.
 */
using System;
using System.Collections.Generic;

namespace DalleMex.Libraries.Backend
{
    public class UrlsObtainedEventArgs : EventArgs
    {
        public bool Success;
        public ErrorData Error;
        public Dictionary<string,string> Urls;
        public DateTime BackendTime;
    }
}
