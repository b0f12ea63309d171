/*
 * Asks the platform, asynchronously, for the device advertising identifier and reports it once as
 * a tracking event through TrackingModel; nothing happens until Start is called.
 */
using UnityEngine;

namespace DalleMex.CatsApplication
{
    public class AdvertisingIdTracker
    {
        private string _advertisingId;
        private readonly TrackingModel _trackingModel;

        public AdvertisingIdTracker(TrackingModel trackingModel)
        {
            _trackingModel = trackingModel;
        }

        public void Start()
        {
            Application.RequestAdvertisingIdentifierAsync(SaveAdvertisingID);
        }

        private void SaveAdvertisingID(string advertisingId, bool trackingEnabled, string error)
        {
            this._advertisingId = advertisingId;
            // An event is sent on every callback; Disabled inverts trackingEnabled, and IdType is
            // always the fixed text shown.
            var trackData = new DeviceAdIdObtainedTrackData
            {
                DeviceAdId = this._advertisingId,
                Disabled = !trackingEnabled,
                IdType = "AAID"
            };
            _trackingModel.TrackEvent(DeviceAdIdObtainedTrackData.EventType, trackData);
        }
    }
}
