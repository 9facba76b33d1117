// Stand-in for SimpleJSON's JSONArray (library not available here): an ordered list of nodes.
using System.Collections.Generic;

namespace SimpleJSON
{
	public class JSONArray : JSONNode
	{
		private readonly List<JSONNode> items = new List<JSONNode>();

		internal void Append(JSONNode aItem)
		{
			items.Add(aItem);
		}

		public override JSONNode this[int aIndex]
		{
			get { return (aIndex >= 0 && aIndex < items.Count) ? items[aIndex] : JSONMissing.Instance; }
		}

		public override int Count { get { return items.Count; } }

		public IEnumerator<JSONNode> GetEnumerator()
		{
			return items.GetEnumerator();
		}
	}
}
