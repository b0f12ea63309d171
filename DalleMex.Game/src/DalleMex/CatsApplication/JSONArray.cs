/*
 * JSONNode subclass that collects child nodes and plain strings in two separate lists, ignoring
 * the key argument of both Add overloads.
 */
using System.Collections.Generic;

namespace DalleMex.CatsApplication
{
	public class JSONArray : JSONNode
	{
		private readonly List<JSONNode> _array = new List<JSONNode>();
		private readonly List<string> _stringArray = new List<string>();

		public override void Add(string key, JSONNode aItem)
		{
			_array.Add(aItem);
		}

		public override void Add(string tokenName, string aItem)
		{
			_stringArray.Add(aItem);
		}

		/// <summary>
		/// Returns the list field itself, so callers see later additions.
		/// </summary>
		public List<JSONNode> GetArray()
		{
			return _array;
		}

		public List<string> GetStringArray()
		{
			return _stringArray;
		}
	}
}
