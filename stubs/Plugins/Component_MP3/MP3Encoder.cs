// Stand-in for the Component_MP3 encoder plug-in (not rebuilt): no encoder is available, so callers
// write WAV instead.
using System;

namespace Component_MP3
{
	public static class MP3Encoder
	{
		public static bool Available
		{
			get { return false; }
		}

		public static bool Encode(string path, byte[] data, int length, int channels, int sampleRate, Action<float> progress)
		{
			return false;
		}
	}
}
