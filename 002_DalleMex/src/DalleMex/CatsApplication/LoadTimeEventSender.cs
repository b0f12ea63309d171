using UnityEngine;

namespace DalleMex.CatsApplication
{
	/// <summary>
	/// Each tick, sends load steps that have stopped but not yet been tracked, then unregisters
	/// itself once the final step is sent.
	/// </summary>
	public class LoadTimeEventSender : ITickable
	{
		private readonly CapabilitiesTrackData _capabilitiesData;
		private readonly TrackingModel _trackingModel;
		private readonly Common.ModelsContainer _modelsContainer;

		public LoadTimeEventSender(CapabilitiesModel capabilitiesModel, TrackingModel trackingModel, Common.ModelsContainer modelsContainer)
		{
			// The capabilities are read once at construction, so every event shares that snapshot.
			_capabilitiesData = capabilitiesModel.GetData();
			_trackingModel = trackingModel;
			_modelsContainer = modelsContainer;
			_modelsContainer.AddTickable(this);
		}

		public void Tick()
		{
			var _records = LoadTimeTracker.GetReadyRecords();
			foreach (var _record in _records)
			{
				TrackEvent(_record.Action.ToString(), _record.Step.ToString(), _record.Order, _record.IsFinal, _record.TotalTime, _record.StepTime);
				// Each step is marked as sent so the next tick does not send it again.
				LoadTimeTracker.SetTracked(_record.Step);

				if (_record.IsFinal == true)
				{
					_modelsContainer.RemoveTickable(this);
				}
			}
		}

		private void TrackEvent(string action, string stepName, int stepOrder, bool isFinal, float totalTime, float stepTime)
		{
			var _eventData = new LoadTimeTrackData();
			_eventData.Capabilities = _capabilitiesData;
			_eventData.Action = action;
			_eventData.StepName = stepName;
			_eventData.StepOrder = stepOrder;
			_eventData.IsFinal = isFinal;
			_eventData.TotalTime = totalTime;
			_eventData.StepTime = stepTime;
			_trackingModel.TrackEvent(LoadTimeTrackData.EventType, _eventData);
		}
	}
}
