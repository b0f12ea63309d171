// Stand-in for the AppsFlyer attribution SDK (legacy Unity plugin): gives an id,
// and delivers organic conversion data to the named callback object on the next frame.
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class AppsFlyer : MonoBehaviour
{
    public static class AFInAppEvents
    {
        public const string CONTENT_ID = "af_content_id";
        public const string REVENUE = "af_revenue";
        public const string CURRENCY = "af_currency";
    }

    private static string _appsFlyerId;

    public static void setAppsFlyerKey(string key)
    {
    }

    public static void setIsDebug(bool shouldEnable)
    {
    }

    public static void setAppID(string appleAppId)
    {
    }

    public static void init(string devKey, string callbackObject)
    {
        _appsFlyerId = _appsFlyerId ?? DateTime.UtcNow.Ticks + "-" + Guid.NewGuid().ToString("N").Substring(0, 8);
        // Conversion data is always organic here, unlike the SDK, which reports what its
        // attribution servers decide.
        DOVirtual.DelayedCall(0f, () => GameObject.Find(callbackObject)?.SendMessage("didReceiveConversionData", "{\"af_status\":\"Organic\"}"));
    }

    public static void enableUninstallTracking(string senderId)
    {
    }

    public static string getAppsFlyerId()
    {
        return _appsFlyerId;
    }

    public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
    {
        Debug.Log("AppsFlyer event " + eventName + ": " + string.Join(", ", eventValues));
    }
}
