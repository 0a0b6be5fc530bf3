namespace Component_Ongaku {
	/// <summary>
	/// data is interleaved floats, and channels gives the interleave count.
	/// </summary>
	public delegate void AudioLoaderResult(bool success, float[] data, int channels, int sampleRate);
}
