// Stand-in for the SimpleJSON plug-in: a JSON array node (see JSONNode).
using Newtonsoft.Json.Linq;

namespace SimpleJSON
{
	public class JSONArray : JSONNode
	{
		public JSONArray() : base(new JArray())
		{
		}

		internal JSONArray(JArray a) : base(a)
		{
		}
	}
}
