// Stand-in for the SimpleJSON plug-in: the JSONNode the app reads, parsed through Newtonsoft.Json.
// The class SimpleJSON.JSON is the app's own (008).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SimpleJSON
{
	public class JSONNode : IEnumerable<KeyValuePair<string, JSONNode>>
	{
		internal readonly JToken token;

		internal JSONNode(JToken token)
		{
			this.token = token;
		}

		public static JSONNode Parse(string aJSON)
		{
			using (var reader = new JsonTextReader(new StringReader(aJSON)) { DateParseHandling = DateParseHandling.None })
			{
				return Wrap(JToken.ReadFrom(reader));
			}
		}

		internal static JSONNode Wrap(JToken t)
		{
			return t is JObject o ? new JSONObject(o) : new JSONNode(t);
		}

		private static bool IsNull(JSONNode n)
		{
			return ReferenceEquals(n, null) || n.token == null || n.token.Type == JTokenType.Null;
		}

		public string Value
		{
			get
			{
				if (token == null)
					return null;
				if (!(token is JValue v))
					return string.Empty;
				if (v.Type == JTokenType.Null)
					return "null";
				if (v.Value is bool b)
					return b ? "true" : "false";
				return Convert.ToString(v.Value, CultureInfo.InvariantCulture);
			}
		}

		public double AsDouble
		{
			get { return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out double d) ? d : 0; }
		}

		public float AsFloat { get { return (float)AsDouble; } }

		public int AsInt { get { return (int)AsDouble; } }

		public bool AsBool
		{
			get { return bool.TryParse(Value, out bool b) ? b : AsDouble != 0; }
		}

		public int Count
		{
			get { return token is JContainer c ? c.Count : 0; }
		}

		public JSONNode this[string aKey]
		{
			// On an array or scalar this gives a node wrapping no token, not null as SimpleJSON's
			// base indexer does, so chained lookups don't throw.
			get { return Wrap((token as JObject)?[aKey]); }
		}

		public JSONNode this[int aIndex]
		{
			get
			{
				if (token is JObject o)
					return Wrap(o.Properties().ElementAtOrDefault(aIndex)?.Value);
				JArray a = token as JArray;
				return Wrap(a != null && aIndex >= 0 && aIndex < a.Count ? a[aIndex] : null);
			}
		}

		public IEnumerator<KeyValuePair<string, JSONNode>> GetEnumerator()
		{
			if (token is JObject o)
				return o.Properties().Select(p => new KeyValuePair<string, JSONNode>(p.Name, Wrap(p.Value))).GetEnumerator();
			if (token is JArray a)
				return a.Select(t => new KeyValuePair<string, JSONNode>(null, Wrap(t))).GetEnumerator();
			return Enumerable.Empty<KeyValuePair<string, JSONNode>>().GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		public override string ToString()
		{
			return token == null ? string.Empty : token.ToString(Formatting.None);
		}

		public static implicit operator string(JSONNode d)
		{
			// A JSON null gives "null" here, since only a missing reference is checked; SimpleJSON
			// tests d == null, true for its null nodes, and gives null.
			return ReferenceEquals(d, null) ? null : d.Value;
		}

		public static implicit operator int(JSONNode d)
		{
			return ReferenceEquals(d, null) ? 0 : d.AsInt;
		}

		public static bool operator ==(JSONNode a, object b)
		{
			if (b == null || b is JSONNode)
			{
				JSONNode n = b as JSONNode;
				return ReferenceEquals(a, b) || (IsNull(a) ? IsNull(n) : !IsNull(n) && JToken.DeepEquals(a.token, n.token));
			}
			string text = b is bool t ? (t ? "true" : "false") : Convert.ToString(b, CultureInfo.InvariantCulture);
			return !ReferenceEquals(a, null) && a.token != null && a.Value == text;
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
