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
		// The string is encoded as UTF-16 (Encoding.Unicode), which DataContractJsonSerializer
		// detects when reading.
		using (var _stream = new MemoryStream(Encoding.Unicode.GetBytes(value)))
		{
			var _settings = new DataContractJsonSerializerSettings();
			_settings.DateTimeFormat = new DateTimeFormat("yyyy'-'MM'-'dd'T'HH':'mm':'ssK");
			// Every subtype that can appear polymorphically must be added to KnownTypes before
			// parsing.
			_settings.KnownTypes = KnownTypes;
			
			var _serializer = new DataContractJsonSerializer(type, _settings);
			var _value = _serializer.ReadObject(_stream);
			return _value;
		}
	}

	public string SerializeObject(object value)
	{
		// Serializes by the object's runtime type, so the fields of a subclass are included. A
		// null value throws.
		var _serializer = new DataContractJsonSerializer(value.GetType());
		var _s = new MemoryStream();
		_serializer.WriteObject(_s, value);
		_s.Position = 0;
		var _sr = new StreamReader(_s);
		var _value = _sr.ReadToEnd();
		_sr.Close();
		_s.Close();
	
		return _value;
	}
}
