/*
 * Polls LoadTimeTracker on each tick and posts every stopped, not yet tracked step as a load_time
 * event with the device capabilities attached. It registers itself as a tickable when constructed
 * and unregisters once it sends a record marked final, so steps stopped after that are not sent by
 * it.
 */
using UnityEngine;

namespace DalleMex.CatsApplication
{
	public class LoadTimeEventSender : ITickable
	{
		private readonly CapabilitiesTrackData _capabilitiesData;
		private readonly TrackingModel _trackingModel;
		private readonly Common.ModelsContainer _modelsContainer;

		public LoadTimeEventSender(CapabilitiesModel capabilitiesModel, TrackingModel trackingModel, Common.ModelsContainer modelsContainer)
		{
			// The capabilities are read once here and the same object goes into each event.
			_capabilitiesData = capabilitiesModel.GetData();
			_trackingModel = trackingModel;
			_modelsContainer = modelsContainer;
			_modelsContainer.AddTickable(this);
		}

		public void Tick()
		{
			var records = LoadTimeTracker.GetReadyRecords();
			foreach (var record in records)
			{
				TrackEvent(record.Action.ToString(), record.Step.ToString(), record.Order, record.IsFinal, record.TotalTime, record.StepTime);
				// Marking the step tracked keeps the next Tick from sending it again.
				LoadTimeTracker.SetTracked(record.Step);

				if (record.IsFinal == true)
				{
					// Removal happens inside the loop, so the remaining records of this batch are
					// still sent.
					_modelsContainer.RemoveTickable(this);
				}
			}
		}

		private void TrackEvent(string action, string stepName, int stepOrder, bool isFinal, float totalTime, float stepTime)
		{
			var eventData = new LoadTimeTrackData();
			eventData.Capabilities = _capabilitiesData;
			eventData.Action = action;
			eventData.StepName = stepName;
			eventData.StepOrder = stepOrder;
			eventData.IsFinal = isFinal;
			eventData.TotalTime = totalTime;
			eventData.StepTime = stepTime;
			_trackingModel.TrackEvent(LoadTimeTrackData.EventType, eventData);
		}
	}
}
