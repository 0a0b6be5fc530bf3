// Stand-in for the BestHTTP plug-in: the request methods the app sends.
namespace BestHTTP
{
	public enum HTTPMethods
	{
		Get,
		Post,
		Put,
		Delete
	}
}
