// Stand-in for Unity's UnityEngine.AnimationEvent: a message sent to the animated GameObject once the clip reaches its time.
namespace UnityEngine
{
	public sealed class AnimationEvent
	{
		public string functionName { get; set; }
		public float time { get; set; }
	}
}
