/*
 * Lets callers convert JSON by generic or runtime type without naming a library.
 */
using System;

namespace DalleMex.Libraries.Backend
{
    public interface IJsonParser
    {
        T DeserializeObject<T>(string value);
        object DeserializeObject(string value, Type type);
        string SerializeObject(object value);
    }
}
