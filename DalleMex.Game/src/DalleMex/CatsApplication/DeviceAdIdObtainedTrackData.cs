/*
 * TrackData payload reporting an obtained device advertising id, its id type and a disabled flag.
 */
using System;
using Newtonsoft.Json;

namespace DalleMex.CatsApplication
{
	[Serializable]
	public class DeviceAdIdObtainedTrackData : TrackData
	{
		public const string EventType = "device_ad_id_obtained";
		public string DeviceAdId;
		public string IdType;
		public bool Disabled;
	}
}
