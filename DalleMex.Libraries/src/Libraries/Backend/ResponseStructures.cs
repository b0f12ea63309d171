/*
 * Declares the data that crosses the backend boundary. Every Serializable reply carries Success,
 * an Error and a server Time. Alongside these are the login input, enums naming stores, login
 * kinds and service addresses, and the contract for keeping a device id.
 */
using System;
using System.Collections.Generic;

namespace DalleMex.Libraries.Backend
{
    [Serializable]
    public class ResponseData
    {
        public bool Success;
        public ErrorData Error;
        public DateTime Time;
    }

    [Serializable]
    public class ErrorData
    {
        /// <summary>
        /// There are two message fields; the stub server fills only Message and Code.
        /// </summary>
        public string ErrorMessage;
        public string Message;
        public int Code;
    }

    [Serializable]
    public class CommandResponseData : ResponseData
    {
    }

    public class CommandsResponseReceivedEventArgs : EventArgs
    {
        public CommandResponseData Response;
        public string ResponseData;
    }

    [Serializable]
    public class UrlsData
    {
        public List<UrlData> Urls;
    }

    [Serializable]
    public class UrlData
    {
        public string Name;
        public string Url;
    }

    public enum Urls
    {
        LOGIN,
        COMMANDS,
        TRANSACTIONS
    }

    public enum StoreType
    {
        GooglePlay
    }

    public enum LoginType
    {
        guest,
        login_token
    }

    public class LoginInputData
    {
        public string Identity;
        public LoginType LoginType;
        public StoreType Store;
        public string Version;
        public string ClientIdentifier;
        public string Credentials;
        public string Language;
    }

    public interface IDeviceIdStorage
    {
        void Init();
        string GetDeviceId();
        void SaveDeviceId(string deviceId);
    }
}
