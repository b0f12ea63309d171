using System;
using Newtonsoft.Json;
using DalleMex.Libraries.Serialization.Converters;

namespace DalleMex.CatsApplication
{
	/// <summary>
	/// The "sync" event carries no fields beyond its type.
	/// </summary>
	[Serializable]
	public class SyncTrackData : TrackData
	{
		public const string EventType = "sync";
	}
}
