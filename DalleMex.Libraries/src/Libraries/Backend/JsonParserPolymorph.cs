using System;
using Newtonsoft.Json;

namespace DalleMex.Libraries.Backend
{
    /// <summary>
    /// Newtonsoft parser, so the [JsonConverter] attributes pick the concrete envelope types.
    /// </summary>
    public class JsonParserPolymorph : IJsonParser
    {
        public T DeserializeObject<T>(string value)
        {
            return JsonConvert.DeserializeObject<T>(value);
        }

        public object DeserializeObject(string value, Type type)
        {
            return JsonConvert.DeserializeObject(value, type);
        }

        public string SerializeObject(object value)
        {
            return JsonConvert.SerializeObject(value);
        }
    }
}
