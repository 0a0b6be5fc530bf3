// Stand-in for Unity's UnityEngine.Texture2D: LoadImage reads the width and height of PNG and JPEG data (no pixels are decoded).
namespace UnityEngine
{
	public sealed class Texture2D : Texture
	{
		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		/// <summary>
		/// Format and mipChain are ignored; Unity uses them for the pixel format and mipmaps.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) { m_Width = width; m_Height = height; }

		public bool LoadImage(byte[] data) { return LoadImage(data, false); }
		/// <summary>
		/// markNonReadable is ignored; in Unity, true drops the readable copy.
		/// </summary>
		public bool LoadImage(byte[] data, bool markNonReadable)
		{
			if (!TryReadSize(data, out int w, out int h)) { m_Width = 8; m_Height = 8; return false; }
			m_Width = w; m_Height = h;
			return true;
		}

		static bool TryReadSize(byte[] d, out int w, out int h)
		{
			w = h = 0;
			if (d == null || d.Length < 24) return false;
			if (d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G')
			{
				w = d[16] << 24 | d[17] << 16 | d[18] << 8 | d[19];
				h = d[20] << 24 | d[21] << 16 | d[22] << 8 | d[23];
				return w > 0 && h > 0;
			}
			if (d[0] != 0xFF || d[1] != 0xD8) return false;
			int i = 2;
			while (i + 9 < d.Length)
			{
				if (d[i] != 0xFF) { i++; continue; }
				byte marker = d[i + 1];
				if (marker == 0xD8 || marker == 0x01 || (marker >= 0xD0 && marker <= 0xD7) || marker == 0xFF) { i++; continue; }
				if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
				{
					h = d[i + 5] << 8 | d[i + 6];
					w = d[i + 7] << 8 | d[i + 8];
					return w > 0 && h > 0;
				}
				i += 2 + (d[i + 2] << 8 | d[i + 3]);
			}
			return false;
		}
	}
}
