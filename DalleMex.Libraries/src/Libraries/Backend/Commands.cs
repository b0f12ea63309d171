using System;
using System.Collections.Generic;

namespace DalleMex.Libraries.Backend
{
    /// <summary>
    /// A gameplay command; each command type adds its own fields.
    /// </summary>
    [Serializable]
    public class CommandData
    {
    }

    [Serializable]
    public class CommandCollection
    {
        public int Id;
        public DateTime Time;
        public List<CommandData> Commands = new List<CommandData>();
    }

    /// <summary>
    /// A POST whose body is the JSON of a command collection.
    /// </summary>
    public class CommandRequestData : RequestData
    {
        private readonly IJsonParser _jsonParser;

        public CommandRequestData(string url, IJsonParser jsonParser) : base(url)
        {
            RequestType = RequestType.POST;
            _jsonParser = jsonParser;
        }

        public void Populate(CommandCollection commandCollection)
        {
            DataJson = _jsonParser.SerializeObject(commandCollection);
        }
    }

    /// <summary>
    /// The backend's clock, kept as an offset from this machine's clock.
    /// </summary>
    public class BackendTime
    {
        private TimeSpan _offset;

        public void SyncTime(DateTime backendTime)
        {
            _offset = backendTime - DateTime.UtcNow;
        }

        public DateTime GetTime()
        {
            return DateTime.UtcNow + _offset;
        }
    }
}
