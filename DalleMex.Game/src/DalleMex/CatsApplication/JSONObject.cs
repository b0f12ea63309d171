/*
 * JSONNode subclass that maps keys to child nodes, where adding an existing key replaces its node.
 */
using System.Collections.Generic;

namespace DalleMex.CatsApplication
{
    public class JSONObject : JSONNode
    {
        private readonly Dictionary<string, JSONNode> _nodes = new Dictionary<string, JSONNode>();

        public override void Add(string aKey, JSONNode aItem)
        {
			if (_nodes.ContainsKey(aKey))
			{
				_nodes[aKey] = aItem;
			}
			else
			{
				_nodes.Add(aKey, aItem);
			}
		}

		/// <summary>
		/// Throws KeyNotFoundException for an unknown key.
		/// </summary>
		public JSONNode GetNode(string key)
		{
			return _nodes[key];
		}
    }
}
