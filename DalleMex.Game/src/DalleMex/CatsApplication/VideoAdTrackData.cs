using System;
using Newtonsoft.Json;

namespace DalleMex.CatsApplication
{
	/// <summary>
	/// Payload sent with the "video_ad" event type.
	/// </summary>
	[Serializable]
	public class VideoAdTrackData : TrackData
	{
		public const string EventType = "video_ad";
		public string Action;
		public string Placement;
	}
}
