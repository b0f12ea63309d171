/*
 * Forwards application log messages as error reports to a configured URL. Two paths feed it:
 * Unity's logMessageReceived callback, and the Debug, Warning and Error overrides that the project
 * logger calls after the constructor registers this writer. Both paths filter by the ErrorLogLevel
 * setting. SendAppLog then adds player, version, platform and device data, and Send posts the
 * result as JSON. Dispose undoes both registrations.
 */
using System;
using DalleMex.Common;
using DalleMex.Libraries.Backend;
using DalleMex.Libraries.Logging;
using UnityEngine;
using DalleMex.GameSettings;

namespace DalleMex.CatsApplication
{
    public class AppLogsModel: DalleMex.Libraries.Logging.Writer
    {
        private readonly ISession _session;
        private readonly IBackendFacade _backend;
        private readonly GameSettings.GameSettings _gameSettings;
        private readonly string _platform;
        private readonly string _deviceInfo;
        
        public AppLogsModel(ISession session, IBackendFacade backend, GameSettings.GameSettings gameSettings) : base(LogLevel.ERROR)
        {
            _gameSettings = gameSettings;
            _session = session;    
            _backend = backend;
            // Subscribing to a static Unity event keeps this instance reachable and reporting
            // until Dispose removes the handler; platform and device model are read once below and
            // reused for every report.
            Application.logMessageReceived += OnLogMessage;
            _platform = Application.platform.ToString();
            _deviceInfo = SystemInfo.deviceModel;
            Log.Logger.AddWriter(this);
        }

        private void OnLogMessage(string description, string stackTrace, LogType type)
        {
            // Any exception while filtering or sending is swallowed, so a failing report never
            // propagates back into Unity's log dispatch.
            try
            {
                if (!CompareLogLevel(type, _gameSettings.ErrorLogLevel))
                {
                    return;
                }

                // LogType.Log never reaches this point because CompareLogLevel rejects it at every
                // level, so NONE is only a fallback.
                LogLevel logLevel = LogLevel.NONE;
                
                switch (type)
                {
                    case LogType.Assert:
                    case LogType.Error:                        
                    case LogType.Exception:
                        logLevel = LogLevel.ERROR;
                        break;
                    case LogType.Warning:
                        logLevel = LogLevel.WARNING;
                        break;
                }
                
                SendAppLog(type.ToString(), description, stackTrace, logLevel);
            }
            catch {}
        }

        private void SendAppLog(string code, string description, string stackTrace, LogLevel logLevel)
        {
            // A player id of 0 is reported as "unknown", for example for messages logged before
            // the session has a player.
            string playerId = _session.playerId == 0 ? "unknown" : _session.playerId.ToString();
            string clientVersion = _gameSettings.Version;

            // code is the Unity LogType name, such as "Exception", or "0" for writer calls;
            // logLevel is sent both as its integer value and as its name, and each report gets a
            // fresh GUID.
            AppLogData data = new AppLogData
            {
                playerId = playerId,
                code = code,
                clientVersion = clientVersion,
                description = description,
                stack = stackTrace,
                platform = _platform,
                deviceInfo = _deviceInfo,
                logLevel = ((int)logLevel).ToString(),
                logLevelString = logLevel.ToString(),
                uuid = Guid.NewGuid().ToString()
            };

            Send(data);
        }

        /// <summary>
        /// Maps the configured level to the Unity log types it admits, and each level includes
        /// those of stricter levels. DEBUG admits every type except Log, which is the same set as
        /// WARNING, so plain Debug.Log messages are never reported; any other level value admits
        /// nothing.
        /// </summary>
        private bool CompareLogLevel(LogType logType, LogLevel logLevel)
        {
            switch (logLevel)
            {
                case LogLevel.NONE:
                    return false;
                case LogLevel.ERROR:
                    return logType == LogType.Assert || logType == LogType.Error || logType == LogType.Exception;
                case LogLevel.WARNING:
                    return logType == LogType.Assert || logType == LogType.Error || logType == LogType.Exception || logType == LogType.Warning;
                case LogLevel.DEBUG:
                    return logType != LogType.Log;
            }

            return false;
        }

        public override void Debug<S>(S message)
        {
            // Writer debug messages are sent only when the setting is exactly DEBUG.
            if (_gameSettings.ErrorLogLevel != LogLevel.DEBUG)
            {
                return;
            }

            SendAppLog("0", message.ToString(), String.Empty, LogLevel.DEBUG);
        }
        
        public override void Warning<S>(S message)
        {
            // Passes when the setting is WARNING or DEBUG.
            if (!CompareLogLevel(LogType.Warning, _gameSettings.ErrorLogLevel))
            {
                return;
            }
            
            SendAppLog("0", message.ToString(), String.Empty, LogLevel.WARNING);
        }

        public override void Error<S>(S message)
        {
            // Passes for ERROR, WARNING or DEBUG.
            if (!CompareLogLevel(LogType.Error, _gameSettings.ErrorLogLevel))
            {
                return;
            }
            
            SendAppLog("0", message.ToString(), String.Empty, LogLevel.ERROR);
        }

        private void Send(AppLogData data)
        {
            String requestUrl = _gameSettings.ErrorLogUrl;
            // A null or empty ErrorLogUrl drops the report without sending anything.
            if (!string.IsNullOrEmpty(requestUrl))
            {
                RequestData requestData = new RequestData(requestUrl);
                requestData.RequestType = RequestType.POST;
                requestData.AddFormData("LOG", JsonUtility.ToJson(data));
                _backend.SendPostRequest(requestData, OnRequestResponseHandler);
            }
        }

        /// <summary>
        /// Responses are ignored, so a failed post is neither retried nor logged.
        /// </summary>
        private void OnRequestResponseHandler(object sender, RequestRespondedEventArgs eventArgs)
        {
        }

        public void Dispose()
        {
            Application.logMessageReceived -= OnLogMessage;
            Log.Logger.RemoveWriter(this);
        }
    }
}
