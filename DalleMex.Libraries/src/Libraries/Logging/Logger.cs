using System.Collections.Generic;
using DalleMex.Libraries.Logging.Writers;

namespace DalleMex.Libraries.Logging
{
    /// <summary>
    /// Holds the writers; it starts with the one that writes to the Unity console.
    /// </summary>
    public class Logger
    {
        private readonly List<Writer> _writers = new List<Writer>();

        public Logger()
        {
            DefaultUnityWriter = new UnityWriter();
            AddWriter(DefaultUnityWriter);
        }

        public Writer DefaultUnityWriter { get; private set; }

        public void AddWriter(Writer writer)
        {
            _writers.Add(writer);
        }

        public void RemoveWriter(Writer writer)
        {
            _writers.Remove(writer);
        }

        /// <summary>
        /// A copy, so a writer may add or remove writers while a message is written.
        /// </summary>
        public Writer[] GetWriters()
        {
            return _writers.ToArray();
        }
    }
}
