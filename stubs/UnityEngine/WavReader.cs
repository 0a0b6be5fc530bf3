// Part of the engine stand-in: reads a RIFF WAVE file (PCM 8/16/24/32-bit or float) into an AudioClip.
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
	internal static class WavReader
	{
		internal static AudioClip Read(byte[] bytes, string path)
		{
			using (var r = new BinaryReader(new MemoryStream(bytes)))
			{
				if (r.BaseStream.Length < 12 || Encoding.ASCII.GetString(r.ReadBytes(4)) != "RIFF") { Debug.LogError("Not a WAV file: " + path); return null; }
				r.ReadInt32();
				if (Encoding.ASCII.GetString(r.ReadBytes(4)) != "WAVE") { Debug.LogError("Not a WAV file: " + path); return null; }
				int format = 1, channels = 1, rate = 44100, bits = 16;
				while (r.BaseStream.Position + 8 <= r.BaseStream.Length)
				{
					var id = Encoding.ASCII.GetString(r.ReadBytes(4));
					int size = r.ReadInt32();
					long next = r.BaseStream.Position + size + (size & 1);
					if (id == "fmt ")
					{
						format = r.ReadInt16(); channels = r.ReadInt16(); rate = r.ReadInt32(); r.ReadInt32(); r.ReadInt16(); bits = r.ReadInt16();
						if (format == 0xFFFE && size >= 26) { r.ReadInt16(); r.ReadInt16(); r.ReadInt32(); format = r.ReadInt16(); }
					}
					else if (id == "data")
					{
						size = (int)Math.Min(size, r.BaseStream.Length - r.BaseStream.Position);
						var raw = r.ReadBytes(size);
						int bps = bits / 8, count = raw.Length / bps;
						var data = new float[count];
						for (int i = 0; i < count; i++)
						{
							int o = i * bps;
							if (format == 3 && bits == 32) data[i] = BitConverter.ToSingle(raw, o);
							else if (format == 3 && bits == 64) data[i] = (float)BitConverter.ToDouble(raw, o);
							else if (bits == 8) data[i] = (raw[o] - 128) / 128f;
							else if (bits == 16) data[i] = BitConverter.ToInt16(raw, o) / 32768f;
							else if (bits == 24) data[i] = ((raw[o] | raw[o + 1] << 8 | (sbyte)raw[o + 2] << 16)) / 8388608f;
							else if (bits == 32) data[i] = BitConverter.ToInt32(raw, o) / 2147483648f;
						}
						var clip = AudioClip.Create(Path.GetFileNameWithoutExtension(path), count / Math.Max(1, channels), channels, rate, false);
						clip.SetData(data, 0);
						return clip;
					}
					r.BaseStream.Position = next;
				}
				Debug.LogError("WAV file has no data: " + path);
				return null;
			}
		}
	}
}
