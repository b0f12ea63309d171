/*
 * Payload of a load_time event: one step's action, name, order, final flag and timings in seconds,
 * plus a device capabilities snapshot.
 */
using System;
using Newtonsoft.Json;

namespace DalleMex.CatsApplication
{
	[Serializable]
	public class LoadTimeTrackData : TrackData
	{
		public const string EventType = "load_time";
		public string Action;
		public string StepName;
		public int StepOrder;
		public bool IsFinal;
		public float TotalTime;
		public float StepTime;
		public string Uuid;
		public CapabilitiesTrackData Capabilities;
	}
}
