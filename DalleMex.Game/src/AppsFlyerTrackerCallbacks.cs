/*
 * Sets up the AppsFlyer SDK and receives its native callbacks as a Unity component that persists
 * across scenes. Start reads the keys from game settings and initializes the SDK, passing a
 * receiver name for callbacks. Conversion data that arrives later is stored in static fields and
 * raised through a static event, so other code can subscribe or read the last values. The other
 * handlers only log, and TrackPurchase is static so it can be called without a reference to the
 * component.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using DalleMex.GameSettings;

public class AppsFlyerTrackerCallbacks : MonoBehaviour
{

	public delegate void ConversionDataReceivedDelegate(string AppsFlyerId, string ConversionData);
	/// <summary>
	/// Raised from didReceiveConversionData with the id and the raw conversion string; handlers are
	/// static, so they stay attached until they are removed explicitly.
	/// </summary>
	public static event ConversionDataReceivedDelegate ConversionDataReceivedEvent;

	/// <summary>
	/// Shared by all code: it is set in Init and refreshed on each conversion callback, while
	/// ConversionData stays null until the first one arrives.
	/// </summary>
	public static string AppsFlyerId;
	public static string ConversionData;

	private bool _tokenSent = false;
	

	void Start ()
	{
		Init();
	}

	void Awake ()
	{
		// Without this the GameObject would be destroyed on a scene change, taking the callback
		// handlers with it.
		DontDestroyOnLoad(gameObject);
	}

	void Update () 
	{

	}


	private void Init()
	{
		GameSettings settings = GameSettingsLoader.Load(Env.None);
		string devKey = settings.AppFlyerKey;
		string gcmProjectNumber = settings.GCMProjectNumber;
		string packageName = settings.ApplicationIdentifier;

		// An empty key skips all SDK setup, so no tracking starts and AppsFlyerId is not set here.
		if (devKey == string.Empty)
		{
			return;
		}
		Log.Debug("AppsFlyer Start");
		AppsFlyer.setAppsFlyerKey(devKey);
		AppsFlyer.setIsDebug(true);
		AppsFlyer.setAppID(packageName);
		// The second argument names the GameObject that native callbacks are sent to by method
		// name, which is why the public handlers below keep these exact names.
		AppsFlyer.init(devKey, "AppsFlyerTrackerCallbacks");

		// Uninstall tracking is enabled only when a GCM project number is configured.
		if (gcmProjectNumber != string.Empty)
		{
			AppsFlyer.enableUninstallTracking(gcmProjectNumber);
		}

		AppsFlyerId = AppsFlyer.getAppsFlyerId();
		
	}

	//Mandatory - String callback from Android/IOS
	public void didReceiveConversionData(string conversionData)
	{
		Log.Debug("AppsFlyer: got conversion data = " + conversionData);
		AppsFlyerId = AppsFlyer.getAppsFlyerId();
		ConversionData = conversionData;

		// The null check avoids a NullReferenceException when nothing has subscribed.
		if (ConversionDataReceivedEvent != null)
		{
			ConversionDataReceivedEvent(AppsFlyerId, ConversionData);
		}
	}

	//Mandatory - String callback from Android/IOS
	public void didReceiveConversionDataWithError(string error)
	{
		Log.Warning("AppsFlyer: got conversion with error: " + error);
	}

	//Optional - String callback from Android/IOS
	public void onAppOpenAttribution(string validateResult)
	{
		Log.Debug("AppsFlyer: got onAppOpenAttribution with result: " + validateResult);
	}

	//Optional - String callback from Android/IOS
	public void onAppOpenAttributionFailure(string error)
	{
		Log.Warning("AppsFlyer: got onAppOpenAttributionFailure with error: " + error);
	}

	//Mandatory - String callback from iOS >= 8.0
	public void didFinishValidateReceipt(string validateResult)
	{
		Log.Debug("AppsFlyer: got didFinishValidateReceipt with result: " + validateResult);
	}

	//Mandatory - String callback from iOS >= 8.0
	public void didFinishValidateReceiptWithError(string error)
	{
		Log.Debug("AppsFlyer: got idFinishValidateReceiptWithError with error: " + error);
	}

	//Mandatory - String callback from Android 
	public void onInAppBillingSuccess()
	{
		Log.Debug("AppsFlyer: got onInAppBillingSuccess succcess");

	}

	//Mandatory - String callback from Android 
	public void onInAppBillingFailure(string error)
	{
		Log.Debug("AppsFlyer: got onInAppBillingFailure with error = " + error);
	}

    public void TrackPurchaseExample(string contentId, string revenue, string currency)
    {
        string EVENT_NAME_PURCHASE = "af_revenue";
        Dictionary<string, string> eventValues = new Dictionary<string, string>();
        eventValues.Add(AppsFlyer.AFInAppEvents.CONTENT_ID, contentId);
        eventValues.Add(AppsFlyer.AFInAppEvents.REVENUE, revenue);
        eventValues.Add(AppsFlyer.AFInAppEvents.CURRENCY, currency);
        AppsFlyer.trackRichEvent(EVENT_NAME_PURCHASE, eventValues);
    }

    /**
	 * https://support.appsflyer.com/hc/en-us/articles/207032146-AppsFlyer-SDK-Events-API-Android-
	 * https://support.appsflyer.com/hc/en-us/articles/207028416-AppsFlyer-SDK-Events-API-iOS-
	 */ 
    public static void TrackPurchase(string contentId, string revenue, string currency)
    {
        // Any exception from building or sending the event is caught and only logged as a warning,
        // so purchase flows continue if tracking fails; revenue and currency pass through
        // unchanged as strings.
        try
        {
            Dictionary<string, string> eventValues = new Dictionary<string, string>();
            eventValues.Add(AppsFlyer.AFInAppEvents.CONTENT_ID, contentId);
            eventValues.Add(AppsFlyer.AFInAppEvents.REVENUE, revenue);
            eventValues.Add(AppsFlyer.AFInAppEvents.CURRENCY, currency);
            AppsFlyer.trackRichEvent("af_revenue", eventValues);
        }
        catch
        {
            Log.Warning("Error: AppsFlyerTrackerCallbacks.TrackPurchase failed");
        }
    }
}
