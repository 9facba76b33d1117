// Stand-in for SimpleJSON's JSONClass (library not available here): a JSON object that keeps its key order.
using System.Collections.Generic;

namespace SimpleJSON
{
	internal sealed class JSONClass : JSONNode
	{
		private readonly List<KeyValuePair<string, JSONNode>> pairs = new List<KeyValuePair<string, JSONNode>>();
		private readonly Dictionary<string, int> indexByKey = new Dictionary<string, int>();

		// A repeated key keeps its first place and takes the later value.
		internal void Set(string aKey, JSONNode aValue)
		{
			int i;
			if (indexByKey.TryGetValue(aKey, out i))
			{
				pairs[i] = new KeyValuePair<string, JSONNode>(aKey, aValue);
			}
			else
			{
				indexByKey[aKey] = pairs.Count;
				pairs.Add(new KeyValuePair<string, JSONNode>(aKey, aValue));
			}
		}

		public override JSONNode this[string aKey]
		{
			get
			{
				int i;
				return (aKey != null && indexByKey.TryGetValue(aKey, out i)) ? pairs[i].Value : JSONMissing.Instance;
			}
		}

		// By position, in the file's key order.
		public override JSONNode this[int aIndex]
		{
			get { return (aIndex >= 0 && aIndex < pairs.Count) ? pairs[aIndex].Value : JSONMissing.Instance; }
		}

		public override int Count { get { return pairs.Count; } }
	}
}
