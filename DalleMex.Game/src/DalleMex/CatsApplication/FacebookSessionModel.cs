/*
 * Exposes one FacebookSessionData through properties that read and write its fields directly, and
 * lets the model store swap or export that object. Load replaces the wrapped instance. ExportData
 * returns the same live object, so later property changes appear in it.
 */
namespace DalleMex.CatsApplication
{ 
    public class FacebookSessionModel : ISessionModel
    {
        private FacebookSessionData _sessionData;

        public FacebookSessionModel()
        {
            _sessionData = new FacebookSessionData();
        }

        public string Email
        {
            get { return _sessionData.Email; }
            set { _sessionData.Email = value; }
        }

        public string Avatar
        {
            get { return _sessionData.Avatar; }
            set { _sessionData.Avatar = value; }
        }

        public string FirstName
        {
            get { return _sessionData.FirstName; }
            set { _sessionData.FirstName = value; }
        }

        public string LastName
        {
            get { return _sessionData.LastName; }
            set { _sessionData.LastName = value; }
        }

        public string Token
        {
            get { return _sessionData.Token; }
            set { _sessionData.Token = value; }
        }

        public string UID
        {
            get { return _sessionData.UserId; }
            set { _sessionData.UserId = value; }
        }

        public void Load(ISessionData sessionData)
        {
            // Callers must pass a FacebookSessionData, because the as cast turns anything else
            // into null, which every property then dereferences.
            _sessionData = sessionData as FacebookSessionData;
        }

        public ISessionData ExportData()
        {
            return _sessionData;
        }
    }
}
