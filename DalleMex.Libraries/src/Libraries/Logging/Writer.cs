/*
 * Base for log destinations. Each level method is an empty virtual, so a subclass overrides only
 * the levels it writes and the rest are dropped. Writer itself never checks LogLevel. Dispose is
 * reached only through IDisposable, which forwards to the overridable Dispose(bool).
 */
using System;

namespace DalleMex.Libraries.Logging
{
    /// <summary>
    /// A log destination; LogLevel says which levels it was created for.
    /// </summary>
    public abstract class Writer : IDisposable
    {
        protected Writer(LogLevel logLevel)
        {
            LogLevel = logLevel;
        }

        public LogLevel LogLevel { get; private set; }

        public virtual void Debug<S>(S message)
        {
        }

        public virtual void Warning<S>(S message)
        {
        }

        public virtual void Error<S>(S message)
        {
        }

        void IDisposable.Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }
}
