// Stand-in for the Facebook SDK (Facebook.Unity): signs in one stand-in user and answers profile
// queries with the fields asked for; payments answer unpaid. A plain stand-in for the service.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    /// <summary>
    /// Every call here answers at once, on the calling thread, instead of later through the SDK.
    /// </summary>
    public delegate void InitDelegate();

    public delegate void HideUnityDelegate(bool isUnityShown);

    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public interface IResult
    {
        string Error { get; }
        bool Cancelled { get; }
        string RawResult { get; }
        IDictionary<string, object> ResultDictionary { get; }
    }

    public interface ILoginResult : IResult
    {
    }

    public interface IGraphResult : IResult
    {
    }

    public interface IPayResult : IResult
    {
    }

    internal class Result : ILoginResult, IGraphResult, IPayResult
    {
        public string Error { get; set; }
        public bool Cancelled { get; set; }
        public string RawResult { get; set; }
        public IDictionary<string, object> ResultDictionary { get; set; }
    }

    public enum ShareDialogMode
    {
        WEB
    }

    public enum HttpMethod
    {
        GET
    }

    public static class AppEventName
    {
        public const string AchievementUnlocked = "fb_mobile_achievement_unlocked";
    }

    public static class AppEventParameterName
    {
        public const string Description = "fb_description";
    }

    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; internal set; }

        public string UserId { get; internal set; }

        public string TokenString { get; internal set; }
    }

    public static class FB
    {
        private static readonly Dictionary<string, object> _profile = new Dictionary<string, object>
        {
            { "id", "100000000000001" }, { "first_name", "Stand" }, { "last_name", "In" }, { "email", "stand.in@example.invalid" }
        };

        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn
        {
            get { return AccessToken.CurrentAccessToken != null; }
        }

        public static string AppId
        {
            get { return "stand-in-app"; }
        }

        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            IsInitialized = true;
            onInitComplete?.Invoke();
        }

        public static void ActivateApp()
        {
        }

        /// <summary>
        /// Permissions are ignored, and sign-in always succeeds with no dialog, error or
        /// cancellation.
        /// </summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            AccessToken.CurrentAccessToken = new AccessToken { UserId = (string)_profile["id"], TokenString = "stand-in-facebook-token" };
            callback(new Result { RawResult = "{\"access_token\":\"stand-in-facebook-token\"}" });
        }

        public static void LogInWithPublishPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            LogInWithReadPermissions(permissions, callback);
        }

        public static void LogOut()
        {
            AccessToken.CurrentAccessToken = null;
        }

        /// <summary>
        /// Answers "/me?fields=..." with those fields of the signed-in user.
        /// </summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
        {
            // The path and the HTTP method are ignored: any query is answered from one fixed
            // profile, with id always included and unknown fields dropped.
            var result = new Result();
            if (!IsLoggedIn)
            {
                result.Error = "Not logged in";
            }
            else
            {
                var fields = new Dictionary<string, object> { { "id", _profile["id"] } };
                int start = query.IndexOf("fields=", StringComparison.Ordinal);
                foreach (string field in start < 0 ? new string[0] : query.Substring(start + 7).Split(','))
                {
                    if (_profile.ContainsKey(field))
                    {
                        fields[field] = _profile[field];
                    }
                }
                result.ResultDictionary = fields;
                result.RawResult = JsonUtility.ToJson(fields);
            }
            callback?.Invoke(result);
        }

        /// <summary>
        /// App events and purchases are only written to the log and never sent.
        /// </summary>
        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
        {
            Debug.Log("Facebook app event: " + logEvent);
        }

        public static void LogPurchase(float logPurchase, string currency = null, Dictionary<string, object> parameters = null)
        {
            Debug.Log("Facebook purchase: " + logPurchase + " " + currency);
        }

        public static class Mobile
        {
            public static ShareDialogMode ShareDialogMode { get; set; }
        }

        public static class Canvas
        {
            public static void Pay(string product, string action = "purchaseitem", int quantity = 1, int? quantityMin = null, int? quantityMax = null, string requestId = null, string pricepointId = null, string testCurrency = null, FacebookDelegate<IPayResult> callback = null)
            {
                // Payment always fails with an error, and no dialog opens.
                callback?.Invoke(new Result { Error = "Payment not completed: unpaid" });
            }
        }
    }
}
