/*
 * Event arguments for initial loading: completion, one response body, and an error.
 */
using System;

namespace DalleMex.Libraries.Backend
{
    public class AllDataLoadedEventArgs : EventArgs
    {

    }

    public class DataLoadedEventArgs : EventArgs
    {
        public string Data;
    }

    public class DataLoadFailedEventArgs : EventArgs
    {
        public ErrorData Error;
    }
}
