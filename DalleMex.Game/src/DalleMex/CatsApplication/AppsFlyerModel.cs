/*
 * Passes AppsFlyer conversion data on to the tracking model. Start tracks at once if an id is
 * already stored, then tracks again each time the conversion-data event fires. The values are
 * always read from the static AppsFlyerTrackerCallbacks properties, not from the event arguments.
 * Dispose detaches the handler, and purchases go straight to the callbacks class.
 */
using DalleMex.Common;
using UnityEngine;

namespace DalleMex.CatsApplication
{
    public class AppsFlyerModel: IAppsFlyerModel
    {
        private readonly TrackingModel _trackingModel;

        public AppsFlyerModel(TrackingModel trackingModel)
        {
            _trackingModel = trackingModel;
        }

        public void Start()
        {
            // The id is read once here, since conversion data may already have arrived before this
            // model started.
            if (AppsFlyerTrackerCallbacks.AppsFlyerId != string.Empty)
            {
                TrackEvent();
            }

            // Subscribing after the immediate check means an event raised earlier is not replayed;
            // the check above covers that case.
            AppsFlyerTrackerCallbacks.ConversionDataReceivedEvent += OnAppsflyerDataReceivedEvent;
        }

        public void Dispose()
        {
            AppsFlyerTrackerCallbacks.ConversionDataReceivedEvent -= OnAppsflyerDataReceivedEvent;
        }

		/// <summary>
		/// Both arguments go unused, because TrackEvent rereads the static properties instead.
		/// </summary>
		private void OnAppsflyerDataReceivedEvent(string appsflyerid, string conversiondata)
		{
			TrackEvent();
		}

		private void TrackEvent()
		{
			// Sends when either value is present, so a partial record can be tracked.
			if (!string.IsNullOrEmpty(AppsFlyerTrackerCallbacks.AppsFlyerId) || !string.IsNullOrEmpty(AppsFlyerTrackerCallbacks.ConversionData))
			{
				AppsflyerTrackData data = new AppsflyerTrackData();
				data.AppsflyerId = AppsFlyerTrackerCallbacks.AppsFlyerId;
				data.AppsflyerData = AppsFlyerTrackerCallbacks.ConversionData;
				_trackingModel.TrackEvent(AppsflyerTrackData.EventType, data);
			}
        }

        public void TrackPurchase(string contentId, string revenue, string currency)
        {
            AppsFlyerTrackerCallbacks.TrackPurchase(contentId, revenue, currency);
        }
    }
}
