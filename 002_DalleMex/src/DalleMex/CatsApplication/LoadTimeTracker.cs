using System.Collections.Generic;
using UnityEngine;

namespace DalleMex.CatsApplication
{
	/// <summary>
	/// A static per-step timer. Each step may be started once until Dispose, because Dictionary.Add
	/// throws on a duplicate step.
	/// </summary>
	public class LoadTimeTracker
	{
		private static Dictionary<LoadStep, TimeRecord> _times = new Dictionary<LoadStep, TimeRecord>();
		private static float _timeOffset = 0;
		private static int _stepOrder = 0;

		public static void StartCounting(LoadAction action, LoadStep step, bool isFinal = false)
		{
			var _time = new TimeRecord();
			_time.Action = action;
			_time.Step = step;
			// Order is the start sequence, starting at 0 and reset by Dispose.
			_time.Order = _stepOrder;
			_time.IsFinal = isFinal;
			_time.StartTime = GetTime();

			_stepOrder++;

			// show splash was first step in sequence
			// time is getting via Time.realtimeSincestartup
			if (step == LoadStep.ShowSplash)
			{
				// Measuring from the offset means ShowSplash also counts time before
				// StartCounting. For example, an offset of 0 and a stop at 2.5 s gives a StepTime
				// of 2.5.
				_time.StartTime = _timeOffset;
			}

			_times.Add(step, _time);
		}

		private static float GetTime()
		{
			return Time.realtimeSinceStartup;
		}

		public static void StopCounting(LoadStep step)
		{
			// Throws if the step was never started.
			var _time = _times[step];
			var _stopTime = GetTime();

			_time.StepTime = _stopTime - _time.StartTime;
			_time.TotalTime = _stopTime - _timeOffset;
			_time.Stopped = true;
			// TimeRecord is written back after editing, which would matter if it is a value type.
			_times[step] = _time;
			Debug.Log("Step: " + step + ", duration: " + _time.StepTime);
		}

		public static List<TimeRecord> GetReadyRecords()
		{
			var _records = new List<TimeRecord>();
			foreach (var _record in _times)
			{
				if (_record.Value.Tracked == false && _record.Value.Stopped == true)
				{
					_records.Add(_record.Value);
				}
			}
			return _records;
		}

		public static void SetTracked(LoadStep step)
		{
			var _record = _times[step];
			_record.Tracked = true;
			_times[step] = _record;
		}

		public static void Dispose()
		{
			_stepOrder = 0;
			_times.Clear();
			// The new offset becomes the zero point for the next run's TotalTime.
			_timeOffset = GetTime();
		}
	}
}
