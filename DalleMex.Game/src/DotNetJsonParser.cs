/*
 * IJsonParser built on DataContractJsonSerializer: deserialization reads UTF-16 encoded bytes with
 * an ISO-style date format and the caller-supplied KnownTypes, while serialization uses the
 * value's runtime type with default settings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;
using DalleMex.Libraries.Backend;

public class DotNetJsonParser : IJsonParser
{
	public List<Type> KnownTypes = new List<Type>();

	public T DeserializeObject<T>(string value)
	{
		return (T) DeserializeObject(value, typeof(T));
	}

	public object DeserializeObject(string value, Type type)
	{
		using (var stream = new MemoryStream(Encoding.Unicode.GetBytes(value)))
		{
			var settings = new DataContractJsonSerializerSettings();
			// Dates are read as year-month-day, a T, hours-minutes-seconds and an optional time
			// zone.
			settings.DateTimeFormat = new DateTimeFormat("yyyy'-'MM'-'dd'T'HH':'mm':'ssK");
			settings.KnownTypes = KnownTypes;
			
			var serializer = new DataContractJsonSerializer(type, settings);
			return serializer.ReadObject(stream);
		}
	}

	public string SerializeObject(object value)
	{
		// KnownTypes is not applied when serializing.
		var serializer = new DataContractJsonSerializer(value.GetType());
		var stream = new MemoryStream();
		serializer.WriteObject(stream, value);
		// Rewinding to the start lets the reader return all of the written JSON.
		stream.Position = 0;
		var reader = new StreamReader(stream);
		var json = reader.ReadToEnd();
		reader.Close();
		stream.Close();
	
		return json;
	}
}
