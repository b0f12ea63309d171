/*
 * A plain serializable record of one client log entry: player, code, client version, text, stack,
 * platform, level and device details, all held as strings.
 */
using System;
using DalleMex.Libraries.Logging;
using DalleMex.Libraries.Logging.Writers;
using UnityEngine;

namespace DalleMex.CatsApplication
{
	[Serializable]
	public class AppLogData
	{
		public string playerId;
		public string code;
		public string clientVersion;
		public string description;
		public string stack;
		public string platform;
		public string logLevel;
		public string logLevelString;
		public string deviceInfo;
		public string uuid;
	}
}
