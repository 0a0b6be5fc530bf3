// Stand-in for the Facebook SDK for Unity: the result handed to an SDK callback.
namespace Facebook.Unity
{
	public interface IResult
	{
		bool Cancelled { get; }
	}

	public interface IPayResult : IResult
	{
	}

	public delegate void FacebookDelegate<T>(T result) where T : IResult;
}
