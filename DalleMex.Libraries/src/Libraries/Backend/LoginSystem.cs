/*
 * Logs a player in and reports the result through PlayerLogged. A stored login token takes
 * priority over the requested login type, and a guest login uses the stored device id as its
 * identity. On success the device id and login token are saved; a server error code of 2 expires
 * the token and retries. The calls go Init, then Process, then Update each frame until a response
 * arrives.
 */
using System;

namespace DalleMex.Libraries.Backend
{
    public class LoginSystem
    {
        #region events

        public event EventHandler<PlayerLoggedEventArgs> PlayerLogged;

        #endregion events

        #region setup

        private string _apiUrl;
        private float _refreshSeconds;
        private int _numberOfRetry;
        private RequestSender _requestSender;
        /// <summary>
        /// Builds the request body.
        /// </summary>
        private readonly IJsonParser _jsonParser;
        /// <summary>
        /// Reads the login response.
        /// </summary>
        private readonly IJsonParser _jsonParserPolymorph;

        private readonly IRequestFactory _requestFactory;

        
        private readonly IDeviceIdStorage _deviceIdStorage;
        private readonly ILoginTokenStorage _loginTokenStorage;

        private LoginInputData _loginInputData;

        #endregion

        public LoginSystem(IDeviceIdStorage deviceIdStorage, ILoginTokenStorage loginTokenStorage, 
            IJsonParser jsonParser, IRequestFactory requestFactory, IJsonParser jsonParserPolymorph)
        {
            _deviceIdStorage = deviceIdStorage;
            _loginTokenStorage = loginTokenStorage;
            _jsonParser = jsonParser;
            _requestFactory = requestFactory;
            _jsonParserPolymorph = jsonParserPolymorph;
        }

        public void Init(string apiUrl, float refreshSeconds, int numberOfRetry)
        {
            _apiUrl = apiUrl;
            _refreshSeconds = refreshSeconds;
            _numberOfRetry = numberOfRetry;
        }

        public void Process(LoginInputData loginInputData)
        {
            _loginInputData = loginInputData;

            var requestData = new LoginRequestData(_apiUrl, _jsonParser);
            // Replaces any sender from an earlier Process without disposing it.
            _requestSender = new RequestSender(_requestFactory, _refreshSeconds, _numberOfRetry);

            var identity = _loginInputData.Identity;
            var loginType = _loginInputData.LoginType.ToString();

            var loginToken = _loginTokenStorage.GetLoginToken();
            // A saved token wins over the input: the login type becomes login_token and the token
            // becomes the identity.
            if (!string.IsNullOrEmpty(loginToken))
            {
                loginType = LoginType.login_token.ToString();
                identity = loginToken;
            }
            else if (loginType == LoginType.guest.ToString())
            {
                identity = _deviceIdStorage.GetDeviceId();
            }

            requestData.Init(loginType,
                             identity,
                             _loginInputData.Store, _loginInputData.Version,
                             _loginInputData.ClientIdentifier,
                             _loginInputData.Credentials, _loginInputData.Language);

            _requestSender.SendRequest(requestData, OnRequestRespondedHandler);
        }



        #region pull login

        private void OnRequestRespondedHandler(object sender, RequestRespondedEventArgs e)
        {
            // Cleared first, so Update stops ticking; a retry through Process creates a new
            // sender.
            _requestSender = null;
            LoginResponse loginResponse = null;

            // Any other status code leaves loginResponse null, which gives WasError true, an empty
            // message, code 0 and no retry.
            if (e.ResponseCode == 200 || e.ResponseCode == 500) //(200)SUCCESS or (500)Backend error
            {
                loginResponse = _jsonParserPolymorph.DeserializeObject<LoginResponse>(e.ResponseData);
            }

            bool wasError = true;
            LoginResponseData loginResponseData = null;
            string message = string.Empty;
            DateTime backendTime = DateTime.UtcNow;
            long responseCode = 0;

            if (loginResponse != null)
            {
                if (loginResponse.Success)
                {
                    loginResponseData = loginResponse.Data;
                    backendTime = loginResponse.Time;
                    // The device id is saved only when it is non-empty, but the login token is
                    // saved even if null or empty.
                    if (!string.IsNullOrEmpty(loginResponseData.DeviceId))
                    {
                        _deviceIdStorage.SaveDeviceId(loginResponseData.DeviceId);
                    }
                    _loginTokenStorage.SaveLoginToken(loginResponseData.LoginToken);
                
                    wasError = false;
                }
                else
                {
                    message = e.Error + " " + loginResponse.Error.Message;
                    responseCode = loginResponse.Error.Code;
                }
            }

            // Once GetLoginToken returns empty, the retry uses the original login type and
            // identity.
            if (wasError && responseCode == 2)
            {
                _loginTokenStorage.ExpireLoginToken();
                Process(_loginInputData);
                return;
            }

            if (PlayerLogged == null)
            {
                return;
            }

            // On error, LoginResponseData is null and BackendTime is the local UTC time.
            PlayerLogged(this, new PlayerLoggedEventArgs
            {
                WasError = wasError,
                LoginResponseData = loginResponseData,
                Message = message,
                BackendTime = backendTime
            });
        }

        #endregion pull login

        /// <summary>
        /// Does nothing while no request is pending.
        /// </summary>
        public void Update(float deltaTime)
        {
            if (_requestSender == null)
            {
                return;
            }

            _requestSender.Update(deltaTime);
        }

        public void Dispose()
        {
            if (_requestSender != null)
            {
                _requestSender.Dispose();
            }

            if (PlayerLogged != null)
            {
                foreach (EventHandler<PlayerLoggedEventArgs> d in PlayerLogged.GetInvocationList())
                {
                    PlayerLogged -= d;
                }
            }
        }
    }
}
