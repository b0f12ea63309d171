using System;
using Newtonsoft.Json;
using DalleMex.Libraries.Serialization.Converters;

namespace DalleMex.CatsApplication
{
	/// <summary>
	/// Payload sent with the "appsflyer" event type.
	/// </summary>
	[Serializable]
	public class AppsflyerTrackData : TrackData
	{
		public const string EventType = "appsflyer";
		public string AppsflyerId;
		public string AppsflyerData;
	}
}
