using System;
using Newtonsoft.Json;

namespace DalleMex.CatsApplication
{
	/// <summary>
	/// Payload sent with the "tutorial_step" event type.
	/// </summary>
	[Serializable]
	public class TutorialStepTrackData : TrackData
	{
		public const string EventType = "tutorial_step";
		public int TutorialVersion;
		public string StepId;
		public string StepGroup;
		public string StepTriggerType;
	}
}
