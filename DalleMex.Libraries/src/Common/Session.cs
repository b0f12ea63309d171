/*
 * Session state behind ISession. Session keeps one serialisable record that the properties read
 * and write. It replaces that record from the local store on Init, so values set before Init are
 * lost, and writes it whole on Save. DummySession keeps the same values in memory only.
 */
using System;

namespace DalleMex.Common
{
    public interface ISession
    {
        int playerId { get; set; }
        string loginToken { get; set; }
        string authenticationToken { get; set; }
        string deviceId { get; set; }
        string googleToken { get; set; }
        void Init();
        void Save();
    }

    public interface ILocalStore
    {
        string LoadJson(string fileName);
        T LoadJson<T>(string fileName);
        void SaveJson(string fileName, object data);
        void SaveTxt(string fileName, string data);
    }

    /// <summary>
    /// The player's session, kept in the local store as session.json.
    /// </summary>
    public class Session : ISession
    {
        private const string FILE_NAME = "session.json";

        [Serializable]
        public class SessionData
        {
            public int playerId;
            public string loginToken;
            public string authenticationToken;
            public string deviceId;
            public string googleToken;
        }

        private readonly ILocalStore _localStore;
        /// <summary>
        /// Starts as an empty record, so the properties work before Init.
        /// </summary>
        private SessionData _data = new SessionData();

        public Session(ILocalStore localStore)
        {
            _localStore = localStore;
        }

        public int playerId { get { return _data.playerId; } set { _data.playerId = value; } }
        public string loginToken { get { return _data.loginToken; } set { _data.loginToken = value; } }
        public string authenticationToken { get { return _data.authenticationToken; } set { _data.authenticationToken = value; } }
        public string deviceId { get { return _data.deviceId; } set { _data.deviceId = value; } }
        public string googleToken { get { return _data.googleToken; } set { _data.googleToken = value; } }

        public void Init()
        {
            // A null from the store is replaced with an empty record, so the properties never see
            // a null record.
            _data = _localStore.LoadJson<SessionData>(FILE_NAME) ?? new SessionData();
        }

        public void Save()
        {
            // Writes every field, so saving a new player id also writes the tokens as they now
            // stand.
            _localStore.SaveJson(FILE_NAME, _data);
        }
    }

    /// <summary>
    /// A session that lives in memory only.
    /// </summary>
    public class DummySession : ISession
    {
        /// <summary>
        /// Init and Save do nothing, so these values last only as long as the object.
        /// </summary>
        public int playerId { get; set; }
        public string loginToken { get; set; }
        public string authenticationToken { get; set; }
        public string deviceId { get; set; }
        public string googleToken { get; set; }

        public void Init()
        {
        }

        public void Save()
        {
        }
    }
}
