/*
 * Implements ILoginTokenStorage on the session's loginToken field and calls Session.Save after
 * every change.
 */
using DalleMex.Common;

namespace DalleMex.CatsApplication
{
    public class LoginTokenStorage : ILoginTokenStorage
    {
        private readonly ISession _session;

        public LoginTokenStorage(ISession session)
        {
            _session = session;
        }

        /// <summary>
        /// Init does nothing, because the token lives only in the session.
        /// </summary>
        public void Init()
        {
        }

        public string GetLoginToken()
        {
            return _session.loginToken;
        }

        /// <summary>
        /// Expiring writes an empty string and saves the session.
        /// </summary>
        public void ExpireLoginToken()
        {
            SaveLoginToken(string.Empty);
        }

        public void SaveLoginToken(string loginToken)
        {
            _session.loginToken = loginToken;
            _session.Save();
        }
    }
}
