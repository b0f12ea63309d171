/*
 * Login body serialized to JSON; Extras carries the store, client version and identifier.
 */
using System;

namespace DalleMex.Libraries.Backend
{
    [Serializable]
    public class LoginData
    {
        public string LoginType;
        public string Identity;
        public string Credentials;
        public string Language;

        public ExtrasData Extras;
    }
}
