/*
 * JsonSubtypes converter whose subtype mapping comes from one static map set through SetMap, so
 * all instances and all base types share the same mapping.
 */
using System;
using System.Collections.Generic;
using JsonSubTypes;
using Newtonsoft.Json;
using DalleMex.CatsApplication;

namespace DalleMex.CatsApplication
{			
	public class ModelsConverter : JsonSubtypes
	{
		private static Dictionary<object, Type> _map;

		public ModelsConverter()
		{
			
		}

		public ModelsConverter(string typeMappingPropertyName) : base(typeMappingPropertyName)
		{
		}

		public static void SetMap(Dictionary<object, Type> map)
		{
			_map = map;
		}
		
		protected override Dictionary<object, Type> GetSubTypeMapping(Type type)
		{
			// Returns null until SetMap has been called.
			return _map;
		}
	}
}
