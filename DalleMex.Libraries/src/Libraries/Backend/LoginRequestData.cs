/*
 * Builds a POST login request whose body is a LoginData serialized by the supplied JSON parser.
 */
namespace DalleMex.Libraries.Backend
{
    public class LoginRequestData : RequestData
    {
        private readonly IJsonParser _jsonParser;

        public LoginRequestData(string url, IJsonParser jsonParser) : base(url)
        {
            RequestType = RequestType.POST;
            _jsonParser = jsonParser;
        }

		/// <summary>
		/// The store is sent as its enum name. Each call replaces DataJson, and any optional
		/// argument left out stays null in LoginData, so how it appears depends on the parser.
		/// </summary>
		public void Init(string loginType, string identity, StoreType store, string clientVersion, string clientIdentifier = null, string credentials = null, string language=null)
		{
			var loginData = new LoginData
                            {
                                LoginType = loginType,
                                Identity = identity,
                                Credentials = credentials,
                                Language = language,
                                Extras = new ExtrasData()
                                         {
                                             ClientIdentifier = clientIdentifier,
                                             ClientVersion = clientVersion,
                                             Store = store.ToString()
                                         }
                            };

		    DataJson = _jsonParser.SerializeObject(loginData);
		}
    }
}
