/*
 * Builds a snapshot of screen resolution, DPI, platform, OS version, device model, memory sizes
 * and language from Unity's Screen, SystemInfo and Application. Start sends it through the
 * tracking model under the CapabilitiesTrackData event type. GetData is public and builds a fresh
 * snapshot on each call without sending it.
 */
using DalleMex.Common;
using UnityEngine;

namespace DalleMex.CatsApplication
{
    /// <summary>
    /// Reports device screen, memory, OS and language once through the tracking model.
    /// </summary>
    public class CapabilitiesModel
    {
        private readonly TrackingModel _trackingModel;

        public CapabilitiesModel(TrackingModel trackingModel)
        {
            _trackingModel = trackingModel;
        }

        public void Start()
        {            
            TrackEvent();
        }

        public CapabilitiesTrackData GetData()
        {
            // Screen.currentResolution is the display's resolution, which can differ from the
            // window size, and Screen.dpi is 0 when Unity cannot determine it.
            return new CapabilitiesTrackData()
            {
                ResolutionX = Screen.currentResolution.width,
                ResolutionY = Screen.currentResolution.height,
                Dpi = Screen.dpi,
                Os = Application.platform.ToString(),
                OsVersion = SystemInfo.operatingSystem,
                DeviceModel = SystemInfo.deviceModel,
                SystemMemorySize = SystemInfo.systemMemorySize,
                GraphicsMemorySize = SystemInfo.graphicsMemorySize,
                Language = Application.systemLanguage.ToString()
            };
        }
        
        private void TrackEvent()
        {
            _trackingModel.TrackEvent(CapabilitiesTrackData.EventType, GetData());  
        }
    }
}
