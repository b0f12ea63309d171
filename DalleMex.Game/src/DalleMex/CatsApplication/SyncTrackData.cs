/*
 * Field-less TrackData payload sent under the "sync" event type.
 */
using System;
using Newtonsoft.Json;

namespace DalleMex.CatsApplication
{
	[Serializable]
	public class SyncTrackData : TrackData
	{
		public const string EventType = "sync";
	}
}
