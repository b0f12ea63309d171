/*
 * Wraps the Facebook Unity SDK for initialization, app activation, login and profile fetch. The
 * constructor registers its own FacebookSessionModel in ModelsStore under
 * FacebookModelEnvelope.Name, so store loading and the device store reach the same instance. Login
 * stores the caller's callbacks. Control then passes to AuthCallback, which saves the token, and
 * to FetchProfileCallback, which adds name and email, saves again and calls the success callback.
 * Failures before the profile request go to the failure callback instead.
 */
using System;
using System.Collections.Generic;
using Facebook.Unity;
using DalleMex.Common;
using UnityEngine;
using UnityEngine.Events;

namespace DalleMex.CatsApplication
{
    public class FacebookModel : IFacebookModel
    {
        private readonly FacebookSessionModel _sessionModel;
        private readonly IModelsDeviceStore _deviceStore;
        /// <summary>
        /// Set by Login and invoked later from SDK callbacks, so each outcome goes to whichever
        /// callbacks the most recent Login stored.
        /// </summary>
        private UnityAction OnLoginFailCallback;
        private UnityAction OnLoginSuccessCallback;

        public FacebookModel(ModelsStore modelsStore, IModelsDeviceStore deviceStore)
        {
            _sessionModel = new FacebookSessionModel();
            _deviceStore = deviceStore;
            modelsStore.AddModel(FacebookModelEnvelope.Name, _sessionModel);
        }

        public bool IsInitialized
        {
            get { return FB.IsInitialized; }
        }

        public bool IsLoggedIn
        {
            get { return FB.IsLoggedIn; }
        }
        
        public void InitSDK()
        {
            // An already initialized SDK skips FB.Init and runs the completion steps directly, so
            // each repeated InitSDK call activates the app again.
            if (FB.IsInitialized)
            {
                OnInitComplete();
            }
            else
            {
                // OnHideByFBWindow is the SDK's hide handler, called when a Facebook window covers
                // or uncovers the game.
                FB.Init(OnInitComplete, OnHideByFBWindow);
            }
        }
        
        void ActivateApp()
        {
            FB.ActivateApp();
        }

        void OnInitComplete()
        {
            ActivateApp();
            // ShareDialogMode.NATIVE should be preferred for showing dialog as it's the only one to provide native UI,
            // but on some mobiles with a wrongly configured FB app (e.g. disabled native login for iOS) it's possible that the native dialog
            // opening may fail. In such case we switch it to WEB which uses the WebView.
            FB.Mobile.ShareDialogMode = ShareDialogMode.WEB;
        }

        void OnHideByFBWindow(bool isGameShown)
        {
            // Freezes game time while the game is hidden and sets it back to exactly 1 when it is
            // shown, replacing any other time scale set in between.
            Time.timeScale = isGameShown ? 1 : 0;
        }

        /// <summary>
        /// Only a resume does anything: it reactivates the app, or starts initialization if it has
        /// not completed.
        /// </summary>
        public void OnApplicationPause(bool pauseStatus)
        {
            // Check the pauseStatus to see if we are in the foreground
            // or background
            if (!pauseStatus)
            {
                //app resume
                if (FB.IsInitialized)
                {
                    ActivateApp();
                }
                else
                {
                    //Handle FB.Init
                    InitSDK();
                }
            }
        }
        
        public void Login(UnityAction p_OnLoginSuccessCallback, UnityAction p_OnLoginFailCallback, List<string> extraPermissions = null)
        {
            OnLoginSuccessCallback = p_OnLoginSuccessCallback;
            OnLoginFailCallback = p_OnLoginFailCallback;

            // The three base read permissions are always requested and extra ones are appended, so
            // a duplicate name is sent twice.
            var permissions = new List<string>() {"public_profile", "email", "user_friends"};
            if (extraPermissions != null)
            {
                permissions.AddRange(extraPermissions);
            }
            FB.LogInWithReadPermissions(permissions, AuthCallback);
        }

        public void LoginForPublish()
        {
            // Also routes through AuthCallback, so its outcome goes to the callbacks stored by the
            // last Login.
            FB.LogInWithPublishPermissions(new List<string>() { "publish_actions" }, AuthCallback);
        }

        public void Logout()
        {
            FB.LogOut();
        }
        
        void AuthCallback(ILoginResult result)
        {
            // Checks run in this order: null result, error text, cancellation, then a non-empty
            // raw result as success; anything left over counts as an empty response.
            if (result == null)
            {
                LoginFailed("Null Response");                
                return;
            }
            
            if(!String.IsNullOrEmpty(result.Error)){
                Log.Debug("FacebookManager: login failed - " + result.Error);
                LoginFailed(result.Error);
            }
            else if (result.Cancelled)
            {
                LoginFailed("Cancelled - " + result.RawResult);
            }
            else if (!String.IsNullOrEmpty(result.RawResult))
            {
                // The id and token come from the SDK's current access token rather than from the
                // result, and they are saved before the profile request, so a failed profile fetch
                // still leaves the login stored.
                AccessToken aToken = AccessToken.CurrentAccessToken;
                Log.Debug(aToken.UserId);
                
                _sessionModel.UID = aToken.UserId;
                _sessionModel.Token = aToken.TokenString;
                
                _deviceStore.SaveToLocalStore(FacebookModelEnvelope.Name);

                // The Graph API request asks only for first name, last name and email, and its
                // answer arrives in FetchProfileCallback.
                FB.API("/me?fields=first_name,last_name,email", HttpMethod.GET, FetchProfileCallback);
            }
            else
            {
                LoginFailed("Empty Response");
            }
        }

        private void LoginFailed(string message)
        {
            // The failure callback runs before the message is logged.
            OnLoginFailCallback();
            Log.Debug("FacebookModel: login failed - " + message);
        }
        
        void FetchProfileCallback(IGraphResult result)
        {
            Log.Debug("FacebookModel: " + result.RawResult);
            
            // A null dictionary skips the profile update and the save, but the success callback
            // still runs; each field is overwritten only when its key is present, so missing
            // fields keep earlier values.
            var dict = (Dictionary<string, object>)result.ResultDictionary;
            if (dict != null)
            {
                if (dict.ContainsKey("first_name"))
                {
                    _sessionModel.FirstName = dict["first_name"].ToString();
                }
                if (dict.ContainsKey("last_name"))
                {
                    _sessionModel.LastName = dict["last_name"].ToString();
                }
                if (dict.ContainsKey("email"))
                {
                    _sessionModel.Email = dict["email"].ToString();
                }
            
                _deviceStore.SaveToLocalStore(FacebookModelEnvelope.Name);
            }
            OnLoginSuccessCallback();
        }

        public void AppEventExample()
        {
            var eventName = AppEventName.AchievementUnlocked;
            // Null means no numeric value is summed for the event.
            float? optionalValueToSum = null;
            var eventParameters = new Dictionary<string, object>();
            eventParameters.Add(AppEventParameterName.Description, "Clicked 'Log AppEvent' button");
            FB.LogAppEvent(eventName, optionalValueToSum, eventParameters);
            Log.Debug("You may see results showing up at https://www.facebook.com/analytics/" + FB.AppId);
        }

        /*
         * Example that shows how to open the payment dialog.
         * This is a webplayer only function.
         */
        void CallFBPayExample()
        {
            FB.Canvas.Pay(
                "SomeProductID",
                "purchaseitem",
                1, // quantity
                null, // quantityMin
                null, // quantityMax
                null, // requestId
                null, // pricepointId
                null, // testCurrency
                this.HandleResult);
        }
        
        void HandleResult(IPayResult result)
        {
            // Uses the same outcome order as AuthCallback, but each case is only logged.
            if (result == null)
            {
                Log.Debug("Null Response\n");
                return;
            }

            if (!String.IsNullOrEmpty(result.Error))
            {
                Log.Debug("Error Response:\n" + result.Error);
            }
            else if (result.Cancelled)
            {
                Log.Debug("Cancelled Response:\n" + result.RawResult);
            }
            else if (!String.IsNullOrEmpty(result.RawResult))
            {
                Log.Debug("Success Response:\n" + result.RawResult);
            }
            else
            {
                Log.Debug("Empty Response\n");
            }
        }
    }
}
