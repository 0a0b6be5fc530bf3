// Stand-in for the OneSignal plug-in's MiniJSON: writes plain objects as JSON text through Newtonsoft.Json.
using Newtonsoft.Json;

namespace OneSignalPush.MiniJSON
{
	public static class Json
	{
		public static string Serialize(object obj)
		{
			return JsonConvert.SerializeObject(obj);
		}
	}
}
