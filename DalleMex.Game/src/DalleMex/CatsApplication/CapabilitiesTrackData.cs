/*
 * Describes the device's OS, screen, language, model and memory sizes as a TrackData payload;
 * LoadTimeEventSender attaches one instance to every load-time event it sends.
 */
using System;
using Newtonsoft.Json;

namespace DalleMex.CatsApplication
{
	[Serializable]
	public class CapabilitiesTrackData : TrackData
	{
		public const string EventType = "capabilities";
		public string Os;
		public string OsVersion;
		public int ResolutionX;
		public int ResolutionY;
		public float Dpi;
		public string Language;
		public string DeviceModel;
		public int SystemMemorySize;
		public int GraphicsMemorySize;
	}
}
