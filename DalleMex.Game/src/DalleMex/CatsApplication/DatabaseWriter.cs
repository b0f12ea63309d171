/*
 * A log writer that posts entries as JSON to a remote URL. Messages arrive by two routes: the
 * Log.Logger writer calls, and Unity's logMessageReceived callback, which the constructor
 * subscribes to. Each entry is sent by a coroutine started on the given ICoroutineStarter. The
 * entry carries the session's player id, the platform, the application version and UTC ticks.
 */
using System;
using System.Collections;
using DalleMex.Libraries.Logging;
using UnityEngine;

namespace DalleMex.CatsApplication
{
    public class DatabaseWriter : Writer
    {
        private readonly ICoroutineStarter _coroutineStarter;
        private readonly string _apiUrl;
        private readonly string _platform;
        private readonly Common.Session _session;

        public DatabaseWriter(ICoroutineStarter coroutineStarter, string platform, Common.Session session, LogLevel logLevel, string apiUrl) : base(logLevel)
        {
            _platform = platform;
            _coroutineStarter = coroutineStarter;
            _apiUrl = apiUrl;
            _session = session;
            Application.logMessageReceived += LogMessagesHandler;
            Log.Logger.AddWriter(this);
        }

        private void LogMessagesHandler(string condition, string stackTrace, LogType type)
        {
            // Unity errors and exceptions are forwarded only when the ERROR flag is set in this
            // writer's LogLevel mask; other Unity log types are dropped.
            if ((LogLevel & LogLevel.ERROR) != LogLevel.ERROR)
                return;
            if (type == LogType.Error || type == LogType.Exception)
                _coroutineStarter.StartCoroutine(Send(condition, LogLevel.ERROR, stackTrace));
        }

        private IEnumerator Send(string message, LogLevel logLevel, string stackTrace = null)
        {
            // client_time is DateTime.UtcNow.Ticks as text, counted in 100-nanosecond units, not
            // Unix time. trace_stack is a one-element array that holds null when no stack is
            // given.
            var jsonData = JsonUtility.ToJson(new LogData
            {
                level = logLevel.ToString(),
                message = message,
                pid = _session.playerId.ToString(),
                platform = _platform,
                version = Application.version,
                client_time = DateTime.UtcNow.Ticks.ToString(),
                trace_stack = new[] { stackTrace }
            });

            var rawData = System.Text.Encoding.UTF8.GetBytes(jsonData.ToCharArray());
            // Giving WWW a body makes it send a POST; the coroutine resumes once the response is
            // complete.
            var request = new WWW(_apiUrl, rawData);

            yield return request;

            if (!string.IsNullOrEmpty(request.error))
                yield break;
        }

        public override void Debug<S>(S message)
        {
            // Sends only when the DEBUG flag is set in the writer's LogLevel mask; Warning checks
            // the WARNING flag the same way.
            if ((LogLevel.DEBUG & LogLevel) != 0)
                _coroutineStarter.StartCoroutine(Send(message.ToString(), LogLevel.DEBUG));
        }

        public override void Warning<S>(S message)
        {
            if ((LogLevel.WARNING & LogLevel) != 0)
                _coroutineStarter.StartCoroutine(Send(message.ToString(), LogLevel.WARNING));
        }

        public override void Error<S>(S message)
        {
            if ((LogLevel & LogLevel.ERROR) != LogLevel.ERROR)
                return;
            _coroutineStarter.StartCoroutine(Send(message.ToString(), LogLevel.ERROR));
        }

        protected override void Dispose(bool disposing)
        {
            // Unsubscribing from logMessageReceived stops a disposed writer from posting Unity
            // errors; it is not removed from Log.Logger here.
            Application.logMessageReceived -= LogMessagesHandler;
        }
    }

    [Serializable]
    public class LogData
    {
        public string level;
        public string message;
        public string pid;
        public string platform;
        public string version;
        public string client_time;
        public string[] trace_stack;
    }
}
