/*
 * Serializable record of Facebook login and profile fields that FacebookSessionModel wraps and the
 * device store saves as JSON; the constructor sets every field to an empty string, so a new
 * instance has no null fields.
 */
using System;

namespace DalleMex.CatsApplication
{
    [Serializable]
    public class FacebookSessionData : ISessionData
    {
        public string UserId;
        public string Token;
        public string FirstName;
        public string LastName;
        public string Email;
        public string Avatar;
        
        public FacebookSessionData()
        {
            UserId = string.Empty;
            Token = string.Empty;
            Avatar = string.Empty;
            Email = string.Empty;
            FirstName = string.Empty;
            LastName = string.Empty;
        }
    }
}
