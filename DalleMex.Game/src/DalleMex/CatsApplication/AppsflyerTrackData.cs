/*
 * Carries an AppsFlyer id and a data string as a TrackData payload sent under the "appsflyer"
 * event type.
 */
using System;
using Newtonsoft.Json;

namespace DalleMex.CatsApplication
{
	[Serializable]
	public class AppsflyerTrackData : TrackData
	{
		public const string EventType = "appsflyer";
		public string AppsflyerId;
		public string AppsflyerData;
	}
}
