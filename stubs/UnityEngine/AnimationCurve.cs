// Stand-in for Unity's UnityEngine.AnimationCurve: no keys are set headless, so the curve evaluates to 0 as an empty curve does.
using System;

namespace UnityEngine
{
	[Serializable]
	public class AnimationCurve
	{
		public float Evaluate(float time) { return 0f; }
	}
}
