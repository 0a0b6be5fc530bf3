/*
 * Converts a SongPackage into a Song, its SongData and a MusicNotationSong, passing the parsing
 * work and a completion step that reports all three through the callback to Dispatcher.Run. A
 * failure in the main parse reports three nulls, while a MusicXML failure only drops scores and
 * tabs, so the song and chords stay usable. Local builds instrument asset bundle loaders rooted in
 * streaming assets or persistent data.
 */
using System;
using System.IO;
using System.Linq;
using Component_Gakufu;
using Component_Ongaku;
using Component_SongPlayer;
using Component_MusicView.Notation;
using Component_MusicXml;
using JetBrains.Annotations;
using Ongaku.Data;
using Ongaku.IO;
using UnityEngine;

namespace Component_DorderiaPlayer
{
	public static class PlaybackLoader
	{
		public static void Extract([NotNull] SongPackage songPackage,
		                           [NotNull] Action<Song, SongData, MusicNotationSong> callback)
		{
			// A null package reports three nulls at once, without going through Dispatcher.
			if (songPackage == null)
			{
				callback(null, null, null);
				return;
			}

			Song song = null;
			SongData songData = null;
			MusicNotationSong notation = null;

			Dispatcher.Run(() =>
				{
					try
					{
						song = Song.FromData(songPackage.MidiBytes, null);
						notation = new MusicNotationSong(song);
						// Chords and lyrics are refreshed and applied only when they have at least
						// one line.
						if (songPackage.Chords.LineCount > 0)
						{
							songPackage.Chords.Refresh();
							notation.SetChords(songPackage.Chords.Chords);
						}

						if (songPackage.Lyrics.LineCount > 0)
						{
							songPackage.Lyrics.Refresh();
							notation.SetCsvLyrics(songPackage.Lyrics.Lyrics);
						}

						// Tab transposes
						foreach (SongData.Channel channel in songPackage.SongData.Channels)
						{
							notation.SetTabTranspose(channel.ChannelNumber, channel.TabTranspose);
						}

						string musicXmlText = songPackage.MusicXmlText;

						songData = songPackage.SongData;

						// Music XML
						try
						{
							notation.ClearScores();
							notation.ClearTabs();
							if (!string.IsNullOrEmpty(musicXmlText))
							{
								Score score = Score.FromText(musicXmlText);
								// Load score assignments
								foreach (SongData.MusicXmlAssignment musicXml in songData.MusicXml)
								{
									if (musicXml.ScoreCount == 0)
									{
										continue;
									}

									// Each index is reduced by one before building ScoreData:
									// Score [1, 3] becomes [0, 2].
									int[] rightIndices = musicXml.Score.ToArray();
									for (int i = 0; i < rightIndices.Length; i++)
									{
										rightIndices[i]--;
									}

									ScoreData rightHandData = new ScoreData(score, rightIndices);
									notation.AddScores(musicXml.ChannelNumber, rightHandData);
									// Automatically include score as tab if it is the drums
									if (musicXml.ChannelNumber == Synth.DrumsChannel)
									{
										notation.AddTabs(musicXml.ChannelNumber, rightHandData);
									}
								}
								// Load tab assignments
								foreach (SongData.MusicXmlAssignment musicXml in songData.MusicXml)
								{
									if (musicXml.TabCount == 0)
									{
										continue;
									}

									// Manually skip this tab if it is the drums
									// (Even if manually overridden, it should be ignored)
									if (musicXml.ChannelNumber == Synth.DrumsChannel)
									{
										continue;
									}

									int[] leftIndices = musicXml.Tab.ToArray();
									for (int i = 0; i < leftIndices.Length; i++)
									{
										leftIndices[i]--;
									}

									ScoreData leftHandData = new ScoreData(score, leftIndices);
									notation.AddTabs(musicXml.ChannelNumber, leftHandData);
								}
							}
						}
						catch (Exception e)
						{
							Debug.LogError($"Error loading MusicXML: {e}");
							// Clear scores and tabs
							notation.ClearScores();
							notation.ClearTabs();
						}
					}
					catch (Exception e)
					{
						Debug.LogError("" + e);
						// Clear everything
						song = null;
						songData = null;
						notation = null;
					}
				},
				() =>
				{
					callback(song, songData, notation);
				});
		}

		[NotNull]
		public static LocalAssetBundleLoader Local(bool fromStreamingAssets)
		{
			// Example: with streaming assets the directory becomes
			// streamingAssetsPath/Instruments/Windows. Each call creates a new GameObject carrying
			// a PlaybackLoaderManager for the loader.
			string basePath = fromStreamingAssets ? Application.streamingAssetsPath : Application.persistentDataPath;
			string localBasePath = Path.Combine(basePath, "Instruments");
			string localBaseDirPath = Path.Combine(localBasePath, GetPlatformName());
			PlaybackLoaderManager manager = new GameObject("LocalAssetBundleLoader")
				.AddComponent<PlaybackLoaderManager>();
			return new LocalAssetBundleLoader(manager, localBaseDirPath);
		}

		[NotNull]
		internal static string GetPlatformName()
		{
			// Returns "Windows" on every platform, so every local instrument path uses that
			// folder.
			return "Windows";
		}

		[UsedImplicitly]
		class PlaybackLoaderManager : MonoBehaviour
		{
		}
	}
}
