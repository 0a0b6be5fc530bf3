// Stand-in for Unity's UnityEngine.Audio.AudioMixerGroup (a name only; no mixer runs).
namespace UnityEngine.Audio
{
	public class AudioMixerGroup : Object
	{
	}
}
