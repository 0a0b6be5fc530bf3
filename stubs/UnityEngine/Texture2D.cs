// Stand-in for Unity's UnityEngine.Texture2D: keeps its pixels; LoadImage reads the width and height of PNG and JPEG data.
using System;

namespace UnityEngine
{
	public sealed class Texture2D : Texture
	{
		Color32[] m_Pixels;
		byte[] m_Encoded;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
		{
			m_Width = width; m_Height = height; format = textureFormat;
			m_Pixels = new Color32[Math.Max(0, width * height)];
		}

		public TextureFormat format { get; private set; }
		public static Texture2D whiteTexture { get { var t = new Texture2D(4, 4); t.SetPixels32(System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Repeat(new Color32(255, 255, 255, 255), 16))); return t; } }

		public bool LoadImage(byte[] data) { return LoadImage(data, false); }
		public bool LoadImage(byte[] data, bool markNonReadable)
		{
			if (!TryReadSize(data, out int w, out int h)) { m_Width = 8; m_Height = 8; m_Pixels = new Color32[64]; return false; }
			m_Width = w; m_Height = h; m_Encoded = data;
			m_Pixels = new Color32[w * h];
			return true;
		}
		public byte[] EncodeToPNG() { return m_Encoded; }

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
				int len = d[i + 2] << 8 | d[i + 3];
				if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
				{
					h = d[i + 5] << 8 | d[i + 6];
					w = d[i + 7] << 8 | d[i + 8];
					return w > 0 && h > 0;
				}
				i += 2 + len;
			}
			return false;
		}

		public Color GetPixel(int x, int y) { return m_Pixels.Length == 0 ? Color.clear : (Color)m_Pixels[Mathf.Clamp(y, 0, m_Height - 1) * m_Width + Mathf.Clamp(x, 0, m_Width - 1)]; }
		public void SetPixel(int x, int y, Color color) { if (x >= 0 && y >= 0 && x < m_Width && y < m_Height) m_Pixels[y * m_Width + x] = color; }
		public Color32[] GetPixels32() { return (Color32[])m_Pixels.Clone(); }
		public void SetPixels32(Color32[] colors) { m_Pixels = (Color32[])colors.Clone(); }
		public Color[] GetPixels() { return Array.ConvertAll(m_Pixels, c => (Color)c); }
		public void SetPixels(Color[] colors) { m_Pixels = Array.ConvertAll(colors, c => (Color32)c); }
		public void Apply() { }
		public void Apply(bool updateMipmaps) { }
		public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }
		public bool Resize(int width, int height) { m_Width = width; m_Height = height; m_Pixels = new Color32[width * height]; return true; }
	}
}
