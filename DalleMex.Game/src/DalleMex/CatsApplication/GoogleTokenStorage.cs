/*
 * Reads and stores the googleToken field of the shared session; every change is written out
 * through ISession.Save.
 */
namespace DalleMex.CatsApplication
{
    public class GoogleTokenStorage
    {
        private readonly DalleMex.Common.ISession _session;

        public GoogleTokenStorage(DalleMex.Common.ISession session)
        {
            _session = session;
        }

        public string GetGoogleToken()
        {
            return _session.googleToken;
        }

        public void SaveGoogleToken(string token)
        {
            _session.googleToken = token;
            _session.Save();
        }

        /// <summary>
        /// Expiring stores an empty string and saves; it does not set the token to null.
        /// </summary>
        public void ExpireGoogleToken()
        {
            SaveGoogleToken(string.Empty);
        }
    }
}
