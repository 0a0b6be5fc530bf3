// Stand-in for the SimpleJSON plug-in: a JSON object node (see JSONNode).
using Newtonsoft.Json.Linq;

namespace SimpleJSON
{
	public class JSONObject : JSONNode
	{
		internal JSONObject(JObject o) : base(o)
		{
		}
	}
}
