// Stand-in for SimpleJSON's JSONNode (library not available here): a read-only node of a parsed JSON tree.
using System.Globalization;
using System.Text.Json;

namespace SimpleJSON
{
	public abstract class JSONNode
	{
		// A missing key or index (and a JSON null) reads as the missing node, which compares equal to null.
		public virtual JSONNode this[string aKey] { get { return JSONMissing.Instance; } }
		public virtual JSONNode this[int aIndex] { get { return JSONMissing.Instance; } }

		public virtual string Value { get { return ""; } }
		public virtual int Count { get { return 0; } }

		public int AsInt
		{
			get
			{
				int i;
				if (int.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out i))
					return i;
				double d;
				if (double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
					return (int)d;
				return 0;
			}
		}

		public float AsFloat
		{
			get
			{
				float f;
				return float.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out f) ? f : 0f;
			}
		}

		public bool AsBool
		{
			get
			{
				bool b;
				// Text other than true or false in any case, such as "1" or "yes", gives false in
				// this stub, unlike SimpleJSON, which gives true for any non-empty Value that is
				// not a bool.
				return bool.TryParse(Value, out b) && b;
			}
		}

		public JSONArray AsArray { get { return this as JSONArray; } }

		public static JSONNode Parse(string aJSON)
		{
			using (JsonDocument doc = JsonDocument.Parse(aJSON))
			{
				return FromElement(doc.RootElement);
			}
		}

		private static JSONNode FromElement(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object:
					JSONClass obj = new JSONClass();
					foreach (JsonProperty p in e.EnumerateObject())
						obj.Set(p.Name, FromElement(p.Value));
					return obj;
				case JsonValueKind.Array:
					JSONArray arr = new JSONArray();
					foreach (JsonElement item in e.EnumerateArray())
						arr.Append(FromElement(item));
					return arr;
				case JsonValueKind.String:
					return new JSONData(e.GetString());
				case JsonValueKind.Number:
					return new JSONData(e.GetRawText());
				case JsonValueKind.True:
					return new JSONData("true");
				case JsonValueKind.False:
					return new JSONData("false");
				default:
					return JSONMissing.Instance;
			}
		}

		// Missing nodes give null; other nodes give their Value.
		public static implicit operator string(JSONNode d)
		{
			return (d == null) ? null : d.Value;
		}

		public static bool operator ==(JSONNode a, object b)
		{
			if (ReferenceEquals(a, b))
				return true;
			bool aNull = a is null || a is JSONMissing;
			bool bNull = b is null || b is JSONMissing;
			return aNull && bNull;
		}

		public static bool operator !=(JSONNode a, object b)
		{
			return !(a == b);
		}

		public override bool Equals(object obj)
		{
			return this == obj;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
	}
}
