/*
 * Static stopwatch for loading steps keyed by LoadStep: StartCounting records a start time and
 * sequence order, StopCounting computes the step duration and the time since the last reset, and
 * LoadTimeEventSender drains stopped records through GetReadyRecords and SetTracked. Dispose
 * clears all records, restarts ordering at zero and moves the reference time to now.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DalleMex.CatsApplication
{
	public class LoadTimeTracker
	{
		private static Dictionary<LoadStep, TimeRecord> _times = new Dictionary<LoadStep, TimeRecord>();
		private static float _timeOffset = 0;
		private static int _stepOrder = 0;

		public static void StartCounting(LoadAction action, LoadStep step, bool isFinal = false)
		{
			var time = new TimeRecord();
			time.Action = action;
			time.Step = step;
			time.Order = _stepOrder;
			time.IsFinal = isFinal;
			time.StartTime = GetTime();

			_stepOrder++;

			// show splash was first step in sequence
			// time is getting via Time.realtimeSincestartup
			if (step == LoadStep.ShowSplash)
			{
				time.StartTime = _timeOffset;
			}

			// Starting the same step twice throws, since Dictionary.Add rejects a duplicate key.
			_times.Add(step, time);
		}

		private static float GetTime()
		{
			return Time.realtimeSinceStartup;
		}

		/// <summary>
		/// Throws KeyNotFoundException if the step was never started since the last Dispose.
		/// </summary>
		public static void StopCounting(LoadStep step)
		{
			var time = _times[step];
			var stopTime = GetTime();

			time.StepTime = stopTime - time.StartTime;
			// Example: offset 2.0 and stop at 5.5 give TotalTime 3.5, whatever the step's own
			// start time was.
			time.TotalTime = stopTime - _timeOffset;
			time.Stopped = true;
			// TimeRecord is a struct, so the edited copy is written back.
			_times[step] = time;
			Debug.Log("Step: " + step + ", duration: " + time.StepTime);
		}

		public static List<TimeRecord> GetReadyRecords()
		{
			var records = new List<TimeRecord>();
			foreach (var record in _times)
			{
				if (record.Value.Tracked == false && record.Value.Stopped == true)
				{
					records.Add(record.Value);
				}
			}
			return records;
		}

		public static void SetTracked(LoadStep step)
		{
			var record = _times[step];
			record.Tracked = true;
			_times[step] = record;
		}

		public static void Dispose()
		{
			_stepOrder = 0;
			_times.Clear();
			_timeOffset = GetTime();
		}
	}
}
