// Stand-in for the backend's file store: builds the .dorderia song packages (zip of info.json, song.json, song.mid,
// song.xml, chords.csv, lyrics.csv) from the server's song data, a small SFZ instrument and a blank image.
using System.IO.Compression;
using System.Security;
using System.Text;
using System.Text.Json;

namespace briraTix.Server
{
	public static class SongFiles
	{
		public static readonly byte[] Png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==");

		static readonly string[] Names = { "C", "C#", "D", "D#", "E", "F", "F#", "G", "G#", "A", "A#", "B" };

		/// <summary>Each chord of the song is one 4/4 measure whose melody is the chord broken upwards: root, third, fifth, octave.</summary>
		static int[] Arpeggio(string chord)
		{
			int root = Array.IndexOf(Names, chord.Substring(0, 1)), next = 1;
			if (chord.Length > 1 && (chord[1] == '#' || chord[1] == 'b'))
			{
				root += chord[1] == '#' ? 1 : -1;
				next = 2;
			}
			int note = 60 + (root + 12) % 12, third = chord.Length > next && chord[next] == 'm' ? 3 : 4;
			return new[] { note, note + third, note + 7, note + 12 };
		}

		public static byte[] Package(Song s, string producerName)
		{
			var measures = s.chords.Select(Arpeggio).ToList();
			var words = (s.lyrics ?? "").Split(' ', StringSplitOptions.RemoveEmptyEntries);
			var info = new { flg_premium = s.premium, artist = s.artist, genre = s.genre, language = s.language, lyricist = s.lyricist, movieName = s.movie,
				musicDirector = s.director, producerName, songName = s.name, tags = s.tags, version = "3.2", year = s.year };
			var song = new { hideKeyName = false, preferScore = true, channels = new[] { new { channel = 1, label = "Melody", notation = "Keys", tabTranspose = 0 } },
				musicXml = new[] { new { channel = 1, score = new[] { 1 }, tab = new int[0] } } };
			var files = new List<(string, byte[])>
			{
				("info.json", JsonSerializer.SerializeToUtf8Bytes(info)),
				("song.json", JsonSerializer.SerializeToUtf8Bytes(song)),
				("song.mid", Midi(measures.SelectMany(m => m))),
				("song.xml", Encoding.UTF8.GetBytes(MusicXml(s.name, measures))),
				("chords.csv", Encoding.UTF8.GetBytes(string.Join("\n", s.chords)))
			};
			if (words.Length > 0)
				files.Add(("lyrics.csv", Encoding.UTF8.GetBytes(string.Join("\n", measures.Select((m, i) => string.Join(",", words.Skip(i * 4).Take(4)))))));
			return Zip(files);
		}

		static byte[] Midi(IEnumerable<int> notes)
		{
			var track = new List<byte>();
			void Event(int delta, params byte[] data)
			{
				var length = new Stack<byte>();
				length.Push((byte)(delta & 0x7F));
				while ((delta >>= 7) > 0)
					length.Push((byte)((delta & 0x7F) | 0x80));
				track.AddRange(length);
				track.AddRange(data);
			}
			Event(0, 0xFF, 0x51, 3, 0x07, 0xA1, 0x20);
			Event(0, 0xFF, 0x58, 4, 4, 2, 24, 8);
			Event(0, 0xC0, 0);
			foreach (var n in notes)
			{
				Event(0, 0x90, (byte)n, 90);
				Event(480, 0x80, (byte)n, 0);
			}
			Event(0, 0xFF, 0x2F, 0);
			var file = new List<byte>(Encoding.ASCII.GetBytes("MThd")) { 0, 0, 0, 6, 0, 0, 0, 1, 0x01, 0xE0 };
			file.AddRange(Encoding.ASCII.GetBytes("MTrk"));
			file.AddRange(BitConverter.GetBytes(track.Count).Reverse());
			file.AddRange(track);
			return file.ToArray();
		}

		static string MusicXml(string title, List<int[]> measures)
		{
			var xml = new StringBuilder("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<score-partwise version=\"3.1\">");
			xml.Append($"<work><work-title>{SecurityElement.Escape(title)}</work-title></work><part-list><score-part id=\"P1\"><part-name>Melody</part-name></score-part></part-list><part id=\"P1\">");
			for (int m = 0; m < measures.Count; m++)
			{
				xml.Append($"<measure number=\"{m + 1}\">");
				if (m == 0)
					xml.Append("<attributes><divisions>1</divisions><key><fifths>0</fifths></key><time><beats>4</beats><beat-type>4</beat-type></time><clef><sign>G</sign><line>2</line></clef></attributes>");
				foreach (var n in measures[m])
				{
					string name = Names[n % 12], sharp = name.Length > 1 ? "<alter>1</alter>" : "";
					xml.Append($"<note><pitch><step>{name[0]}</step>{sharp}<octave>{n / 12 - 1}</octave></pitch><duration>1</duration><voice>1</voice><type>quarter</type>{(sharp != "" ? "<accidental>sharp</accidental>" : "")}</note>");
				}
				xml.Append("</measure>");
			}
			return xml.Append("</part></score-partwise>").ToString();
		}

		/// <summary>One SFZ region over the whole keyboard on a generated half-second 440 Hz sample.</summary>
		public static byte[] Instrument(string program)
		{
			const int rate = 22050;
			var wav = new MemoryStream();
			var w = new BinaryWriter(wav);
			int count = rate / 2;
			w.Write("RIFF"u8);
			w.Write(36 + count * 2);
			w.Write("WAVEfmt "u8);
			w.Write(16);
			w.Write((short)1);
			w.Write((short)1);
			w.Write(rate);
			w.Write(rate * 2);
			w.Write((short)2);
			w.Write((short)16);
			w.Write("data"u8);
			w.Write(count * 2);
			for (int i = 0; i < count; i++)
				w.Write((short)(12000 * Math.Sin(2 * Math.PI * 440 * i / rate) * Math.Exp(-4.0 * i / count)));
			var sfz = "<region> sample=sample.wav pitch_keycenter=69 lokey=0 hikey=127 loop_mode=one_shot ampeg_release=0.2\n";
			return Zip(new List<(string, byte[])> { (program + ".txt", Encoding.UTF8.GetBytes(sfz)), ("sample.wav", wav.ToArray()) });
		}

		static byte[] Zip(List<(string name, byte[] data)> files)
		{
			var zip = new MemoryStream();
			using (var archive = new ZipArchive(zip, ZipArchiveMode.Create, true))
				foreach (var (name, data) in files)
					using (var entry = archive.CreateEntry(name).Open())
						entry.Write(data);
			return zip.ToArray();
		}
	}
}
