/*
 * Login outcome; on error the data is null and BackendTime is local UTC now.
 */
using System;

namespace DalleMex.Libraries.Backend
{
    public class PlayerLoggedEventArgs : EventArgs
    {
        public bool WasError;
        public LoginResponseData LoginResponseData;
        public string Message;
        public DateTime BackendTime;
    }
}
