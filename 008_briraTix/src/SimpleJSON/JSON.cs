/*
 * Forwards a JSON string to JSONNode.Parse and returns its root node.
 */
namespace SimpleJSON
{
	public static class JSON
	{
		public static JSONNode Parse(string aJSON)
		{
			return JSONNode.Parse (aJSON);
		}
	}
}
