/*
 * Base node that keeps string, bool and double values in one key-to-object dictionary; subclasses
 * override the virtual Add overloads to hold child nodes or lists instead.
 */
using System.Collections.Generic;

namespace DalleMex.CatsApplication
{
	public class JSONNode
	{
		private readonly Dictionary<string, object> _data = new Dictionary<string, object>();

		public virtual void Add(string aKey, JSONNode aItem){}

		/// <summary>
		/// A duplicate string key is logged and ignored, keeping the first value; the bool and
		/// double overloads throw on a duplicate instead.
		/// </summary>
		public virtual void Add(string tokenName, string aItem)
		{
			if (_data.ContainsKey(tokenName) == false)
			{
				_data.Add(tokenName, aItem);
			}
			else
			{
				Log.Debug("add string - duplicity: " + tokenName);
			}
		}
		
		public void Add(string tokenName, bool aItem)
		{
			_data.Add(tokenName, aItem);
		}

		public void Add(string tokenName, double aItem)
		{
			_data.Add(tokenName, aItem);
		}

		/// <summary>
		/// A missing key gives an empty string; a key holding a bool or double gives null through
		/// the as cast.
		/// </summary>
		public string GetField(string key)
		{
			if (_data.ContainsKey(key) == true)
			{
				return _data[key] as string;
			}

			return string.Empty;
		}

		public Dictionary<string, object> GetData()
		{
			return _data;
		}
	}
}
