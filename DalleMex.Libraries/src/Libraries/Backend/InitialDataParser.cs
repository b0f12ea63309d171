/*
 * Turns the initial-data response into typed envelopes. When Newtonsoft.Json deserializes an
 * envelope, the InitialDataConverter picks its subtype from the value of its "Type" property. The
 * lookup uses a static map that AddMap fills, so AddMap must run before ParseData for envelopes to
 * get their mapped types.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using JsonSubTypes;

namespace DalleMex.Libraries.Backend
{
    public class DataParsedEventArgs : EventArgs
    {
        public InitialDataEnvelope[] Data;
    }

    public class DataParseFailedEventArgs : EventArgs
    {
        public string Message;
        public string ResponseData;
    }

    public class InitialDataConverter : JsonSubtypes
    {
        /// <summary>
        /// Static, so it is shared by all converters and parsers. The last SetMap call from any
        /// parser wins.
        /// </summary>
        private static Dictionary<object, Type> _map;

        public InitialDataConverter() { }

        public InitialDataConverter(string typeMappingPropertyName) : base(typeMappingPropertyName)
        {
        }

        public static void SetMap(Dictionary<object, Type> map)
        {
            _map = map;
        }

        /// <summary>
        /// The same map is returned for every base type, since the type argument is not used.
        /// </summary>
        protected override Dictionary<object, Type> GetSubTypeMapping(Type type)
        {
            return _map;
        }
    }

    /// <summary>
    /// "Type" is passed to the converter's string constructor as the name of the JSON property to
    /// match.
    /// </summary>
    [JsonConverter(typeof(InitialDataConverter), "Type")]
    public class InitialDataEnvelope
    {
        public  InitialDataEnvelope()
        { }

        public virtual string Type { get; set; }
    }

    public class InitialDataParser
    {
        public event EventHandler<DataParsedEventArgs> InitialDataParsed;

        public event EventHandler<DataParseFailedEventArgs> InitialDataParseFailed;

        private readonly Dictionary<object, Type> _modelsMapping;

        private readonly IJsonParser _jsonParser;


        public InitialDataParser(IJsonParser jsonParser)
        {
            _modelsMapping = new Dictionary<object, Type>();
            _jsonParser = jsonParser;
        }

        /// <summary>
        /// Dictionary.Add throws ArgumentException on a key already present, including one from an
        /// earlier call. Entries added before that key remain.
        /// </summary>
        public void AddMap(Dictionary<object, Type> modelsMapping)
        {
            foreach (KeyValuePair<object, Type> keyValuePair in modelsMapping)
            {
                _modelsMapping.Add(keyValuePair.Key, keyValuePair.Value);
            }

            // The parser's own dictionary is handed over by reference, so later AddMap entries are
            // visible to the converter.
            InitialDataConverter.SetMap(_modelsMapping);
        }

        public void ParseData(string responseData)
        {
            LoadResponseData data = null;
            try
            {
                data = _jsonParser.DeserializeObject<LoadResponseData>(responseData);
            }
            catch (Exception e)
            {
                // After a failure, data stays null, so the success event below cannot also fire.
                if (InitialDataParseFailed == null)
                {
                    return;
                }

                InitialDataParseFailed(this, new DataParseFailedEventArgs
                                    {
                                        Message = "LoadDataParser - parse problem: " + e.Message,
                                        ResponseData = responseData
                                    });
            }

            // A response with Success false raises neither event.
            if (data != null && data.Success)
            {
                if (InitialDataParsed == null)
                {
                    return;
                }
                InitialDataParsed(this, new DataParsedEventArgs
                                        {
                                            Data = data.Data
                                        });
            }
        }

        #region DataLoadParser

        /// <summary>
        /// Removes only InitialDataParsed subscribers.
        /// </summary>
        public void Dispose()
        {
            if (InitialDataParsed != null)
            {
                foreach (EventHandler<DataParsedEventArgs> d in InitialDataParsed.GetInvocationList())
                {
                    InitialDataParsed -= d;
                }
            }
        }

        #endregion DataLoadParser
    }
}
