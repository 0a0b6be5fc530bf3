using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading;
using Component_DorderiaPlayer;
using NAudio.Midi;
using Ongaku.Data;
using Ongaku.IO;
using UnityEngine;
using Xunit;

namespace briraTix.Tests
{
	[Collection("PlayerLoop")]
	public class PlayerTests : IDisposable
	{
		private readonly string dir = Directory.CreateTempSubdirectory("player-tests").FullName;

		public void Dispose()
		{
			PlayerLoop.Reset();
			Directory.Delete(dir, true);
		}

		private static byte[] Midi(params int[] notes)
		{
			var events = new MidiEventCollection(1, 480);
			for (var i = 0; i < notes.Length; i++)
			{
				events.AddEvent(new NoteOnEvent(i * 480, 1, notes[i], 100, 480), 0);
				events.AddEvent(new NoteEvent(i * 480 + 480, 1, MidiCommandCode.NoteOff, notes[i], 0), 0);
			}
			events.AddEvent(new MetaEvent(MetaEventType.EndTrack, 0, notes.Length * 480), 0);
			events.PrepareForExport();
			var stream = new MemoryStream();
			MidiFile.Export(stream, events);
			return stream.ToArray();
		}

		private string Package(params (string name, byte[] data)[] entries)
		{
			var path = Path.Combine(dir, Guid.NewGuid() + ".zip");
			using (var zip = ZipFile.Open(path, ZipArchiveMode.Create))
			{
				foreach (var (name, data) in entries)
				{
					using (var stream = zip.CreateEntry(name).Open())
					{
						stream.Write(data);
					}
				}
			}
			return path;
		}

		private static (string, byte[]) Text(string name, string text) => (name, Encoding.UTF8.GetBytes(text));

		private static SongPackage Open(string path)
		{
			using (var reader = new ZipReader(File.OpenRead(path)))
			{
				return SongPackage.Open(reader);
			}
		}

		[Fact]
		public void PackageWithOnlyTheMidiLoadsDefaultsForTheMissingEntries()
		{
			var package = Open(Package(("song.mid", Midi(60, 62))));

			Assert.Equal(Midi(60, 62), package.MidiBytes);
			Assert.Equal("Hindi", package.MetaData.Language);
			Assert.Equal("Bollywood", package.MetaData.Genre);
			Assert.Equal("", package.MetaData.SongName);
			Assert.Equal(0, package.SongData.ChannelsCount);
			Assert.Equal(0, package.Chords.LineCount);
			Assert.Null(package.ReadmeText);
			Assert.Null(package.CoverBytes);
			Assert.Null(package.MusicXmlText);
		}

		[Fact]
		public void SavedPackageOpensAgainTheSame()
		{
			var package = Open(Package(
				Text("info.json", "{\"flg_premium\":1,\"artist\":\"Singer\",\"songName\":\"Test\",\"year\":\"1999\",\"tags\":[\"a\",\"b\"],\"version\":\"1.0\"}"),
				Text("song.json", "{\"preferScore\":true,\"channels\":[{\"channel\":1,\"label\":\"Lead\",\"notation\":\"Guitar\",\"tabTranspose\":2}],\"musicXml\":[{\"channel\":10,\"score\":[1],\"tab\":[]}]}"),
				("song.mid", Midi(60)),
				Text("chords.csv", "c;am|nc\n\ng#dim,Bbmaj7\n"),
				Text("lyrics.csv", "la\tla\n"),
				Text("readme.txt", "Read me")));
			var saved = new MemoryStream();
			using (var writer = new ZipWriter(saved))
			{
				package.Save(writer);
			}
			saved.Position = 0;
			using var reader = new ZipReader(saved);
			var again = SongPackage.Open(reader);

			Assert.Equal(new[] { "info.json", "song.json", "song.mid", "readme.txt", "chords.csv", "lyrics.csv" }, reader.FileNames);
			Assert.True(again.MetaData.IsPremium);
			Assert.Equal(("Test", "Singer", "1999", "3.2"), (again.MetaData.SongName, again.MetaData.Artist, again.MetaData.Year, again.MetaData.Version));
			Assert.Equal(new[] { "a", "b" }, again.MetaData.Tags);
			Assert.True(again.SongData.PreferScore);
			var channel = Assert.Single(again.SongData.Channels);
			Assert.Equal((1, "Lead", "Guitar", 2), (channel.ChannelNumber, channel.Label, channel.Notation, channel.TabTranspose));
			Assert.True(again.SongData.HasMusicXmlDrums());
			Assert.Equal(Midi(60), again.MidiBytes);
			Assert.Equal("Read me", again.ReadmeText);
			again.Chords.Refresh();
			Assert.Equal(new[] { "C", "Am", "N.C." }, again.Chords.Chords[0]);
			Assert.Empty(again.Chords.Chords[1]);
			Assert.Equal(new[] { "G♯°", "B♭M7" }, again.Chords.Chords[2]);
			Assert.Equal(package.Lyrics.ToCsv(), again.Lyrics.ToCsv());
		}

		[Fact]
		public void DispatcherRunsWorkInTheBackgroundAndItsResultOnTheMainThread()
		{
			var main = Thread.CurrentThread.ManagedThreadId;
			int worker = 0, done = 0;
			Dispatcher.Create();
			Dispatcher.Run(() => worker = Thread.CurrentThread.ManagedThreadId, () => done = Thread.CurrentThread.ManagedThreadId);

			Assert.True(SpinWait.SpinUntil(() => worker != 0, 5000));
			Thread.Sleep(50);
			Assert.Equal(0, done);
			Assert.True(PlayerLoop.RunUntil(() => done != 0));
			Assert.NotEqual(main, worker);
			Assert.Equal(main, done);
		}
	}
}
