// Stand-in for the BestHTTP plug-in: the states a request passes through.
namespace BestHTTP
{
	public enum HTTPRequestStates
	{
		Initial,
		Processing,
		Finished,
		Error,
		Aborted,
		ConnectionTimedOut,
		TimedOut
	}
}
