/*
 * Lays out one measure of a lyrics line and keeps its lyric labels in step with playback.
 * Initialize stores the measure's state, turns its lyrics into width buckets with CreateBuckets,
 * and lets ChordSpaceHelper adjust the width and give chord x positions. It then clones the
 * prototype Text objects into lyric and chord labels and destroys the prototypes. OnPopulateMesh
 * draws the barlines from measureNumber and isLastMeasure. ChangeHighlight recolors the labels
 * collected in Initialize as the playback displacement passes them.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Component_MusicView.Helpers;
using Component_MusicView.Notation;

namespace Component_MusicView.Viewer
{
	public class MusicViewMeasureLyrics : MusicViewMeasure
	{
		public Color emptyColor;
		public Color highlightColor;

		[SerializeField]
		protected Text chordPrototype;

		bool isLastMeasure;

		[SerializeField]
		Text lyricsPrototype;

		int measureNumber;

		[SerializeField]
		Text measureNumberLabel;

		MusicNotationMeasure notationMeasure;

		[SerializeField]
		Text notesPrototype;

		readonly List<TextDisplacement> labels = new List<TextDisplacement>();

		public override Texture mainTexture
		{
			get { return musicView != null ? musicView.TabSprites.Blank.texture : null; }
		}

		/// <summary>
		/// Colors a label with highlightColor once the displacement reaches its start, and with the
		/// prototype color otherwise. The cached highlighted flag means only labels whose state
		/// flips get their color set.
		/// </summary>
		public override void ChangeHighlight(float displacement)
		{
			var labelCount = labels.Count;
			for (var labelIndex = 0; labelIndex < labelCount; labelIndex++)
			{
				var highlight = displacement >= labels[labelIndex].start;
				if (highlight == labels[labelIndex].highlighted) continue;
				labels[labelIndex].text.color = highlight ? highlightColor : lyricsPrototype.color;
				labels[labelIndex].highlighted = highlight;
			}
		}

		public override float Initialize(MusicView musicView, MusicViewMeasure previousMeasure, float x, MusicNotationSong notation, int measure,
			int channel,
			int transpose, float scaleFactor, bool isBass, bool isTransposed)
		{
			measureNumber = measure;
			this.musicView = musicView;
			useLegacyMeshGeneration = false;
			// The measure argument is 1-based, since notation lookups use measure - 1, so the last
			// measure is the one equal to notation.Count.
			isLastMeasure = measureNumber == notation.Count;
			notationMeasure = notation.GetNotation(channel, transpose, measure - 1, isBass);
			var rectTransform = GetComponent<RectTransform>();
			measureNumberLabel.text = measure.ToString();
			// -1 is passed as the track when the song has no multi-track lyrics.
			var track = notation.HasMultiTrackLyrics ? notation.GetTrackWithMostEventsFromChannel(channel) : -1;
			var lyricList = notation.GetLyrics(track, channel, measure - 1);
			float measurement;
			// The summed bucket sizes become the starting width. ChordSpaceHelper then takes width
			// and contentWidth by reference and may change them. It returns x positions indexed
			// like notationMeasure.Harmonies.
			var newBuckets = MusicViewMeasureLyrics.CreateBuckets(lyricList, lyricsPrototype, isLastMeasure, out measurement);
			Buckets.AddRange(newBuckets);
			width = measurement;
			var xPositions = ChordSpaceHelper.Calculate(notationMeasure, CalculatePositionX, ref width, ref contentWidth, chordPrototype, Buckets);
			rectTransform.anchoredPosition = new Vector2(x, rectTransform.anchoredPosition.y);
			rectTransform.sizeDelta = new Vector2(width, rectTransform.sizeDelta.y);
			this.x = x;
			height = rectTransform.rect.height;
			// With no lyrics, a single "Empty" label is placed at displacement 0. It is not added
			// to labels, so ChangeHighlight never recolors it.
			if (lyricList.Count == 0) CreateLyrics("Empty", 0, emptyColor);
			else
			{
				foreach (var lyric in lyricList)
				{
					var preprocess = lyric.Text;
					// A trailing hyphen is dropped only when the text is longer than one
					// character, so a lone "-" is still shown. CreateBuckets measures with the
					// same rule.
					if (preprocess.Length > 1 && preprocess.EndsWith("-")) preprocess = preprocess.Substring(0, preprocess.Length - 1);
					var lyricsLabel = CreateLyrics(preprocess, lyric.Displacement, lyricsPrototype.color);
					labels.Add(new TextDisplacement
					{
						text = lyricsLabel,
						start = lyric.Displacement
					});
				}
			}
			// The prototypes are destroyed once cloning is done, so Initialize can build labels
			// only once per instance.
			Destroy(lyricsPrototype.gameObject);
			Destroy(notesPrototype.gameObject);
			for (var harmonyIndex = 0; harmonyIndex < notationMeasure.Harmonies.Count; harmonyIndex++)
			{
				var harmony = notationMeasure.Harmonies[harmonyIndex];
				CreateChord(harmony.Chord, harmony.Displacement, xPositions[harmonyIndex]);
			}
			Destroy(chordPrototype.gameObject);
			SetAllDirty();
			return width;
		}

		protected override void OnPopulateMesh(VertexHelper vh)
		{
			vh.Clear();
			if (musicView == null) return;
			var rect = GetPixelAdjustedRect();
			// The first measure gets a 2-wide opening line at its left edge.
			if (measureNumber == 1)
				vh.DrawLineV(rect.min + new Vector2(1, 0), rect.height, 2, color, musicView.TabSprites.Blank);
			// The last measure ends with a 6-wide line at the right edge and a 2-wide line about
			// 10 units inside it. Every other measure gets a single 2-wide line at the right edge.
			if (isLastMeasure)
			{
				vh.DrawLineV(rect.min + new Vector2(rect.width - 3, 0), rect.height, 6, color, musicView.TabSprites.Blank);
				vh.DrawLineV(rect.min + new Vector2(rect.width - 1 - 10, 0), rect.height, 2, color, musicView.TabSprites.Blank);
			}
			else vh.DrawLineV(rect.min + new Vector2(rect.width - 1, 0), rect.height, 2, color, musicView.TabSprites.Blank);
		}

		/// <summary>
		/// Gives each lyric a bucket from its displacement to the next lyric's displacement, with
		/// the last one running to 1. Each bucket's Right is the measured word width. Non-final
		/// words get 10 added. Hyphenated non-final words lose 88% of a hyphen's width. For
		/// example, "lo-" measuring 30 followed by "ve" measuring 20 gives 30 + 10 - h and 20.
		/// </summary>
		static List<MusicViewMeasureBucket> CreateBuckets(IList<MusicNotationLyrics> lyricsSource, Text measurementPrototype, bool isLastMeasure,
			out float width)
		{
			var buckets = new List<MusicViewMeasureBucket>();
			var empty = lyricsSource.Count == 0;
			var lyricsFinal = new List<MusicNotationLyrics>();
			// An empty source still yields one bucket from MusicNotationLyrics.Empty, so the
			// buckets[0] and last-bucket accesses below are always valid.
			if (empty) lyricsFinal.Add(MusicNotationLyrics.Empty);
			else lyricsFinal.AddRange(lyricsSource);
			var widths = new float[lyricsFinal.Count];
			float totalWidth = 0;
			var hyphenWidth = TextMeasurements.Get(measurementPrototype, "-", 0.5f) * 0.88f;
			for (int lyricIndex = 0, count = lyricsFinal.Count; lyricIndex < count; lyricIndex++)
			{
				var lyricLabel = lyricsFinal[lyricIndex].Text;
				var substractWidth = 0f;
				if (lyricLabel.Length > 1 && lyricLabel.EndsWith("-"))
				{
					lyricLabel = lyricLabel.Substring(0, lyricLabel.Length - 1);
					if (lyricIndex != count - 1) substractWidth = hyphenWidth;
				}
				var wordWidth = TextMeasurements.Get(measurementPrototype, lyricLabel, 0.5f);
				if (count > 1 && lyricIndex < count - 1) wordWidth += 10;
				wordWidth -= substractWidth;
				widths[lyricIndex] = wordWidth;
				totalWidth += wordWidth;
			}
			MusicViewMeasureBucket previousBucket = null;
			for (var lyricIndex = 0; lyricIndex < lyricsFinal.Count; lyricIndex++)
			{
				var lyric = lyricsFinal[lyricIndex];
				var bucket = new MusicViewMeasureBucket
				{
					Center = 0,
					DisplacementStart = lyric.Displacement,
					DisplacementEnd = 1,
					Left = 0,
					Right = widths[lyricIndex]
				};
				buckets.Add(bucket);
				if (previousBucket != null)
					previousBucket.DisplacementEnd = bucket.DisplacementStart;
				previousBucket = bucket;
			}
			var firstBucketStart = buckets[0].DisplacementStart;
			// When the first lyric starts late, a lead-in bucket is added so the words fill the
			// remaining fraction. The width is total / (1 - start) - total. With a total of 100
			// and a start of 0.5 this gives 100, which is clamped to 80.
			if (firstBucketStart > 0)
			{
				var relativeWidth = totalWidth;
				var width2 = relativeWidth / (1f - firstBucketStart) - relativeWidth;
				width2 = Mathf.Clamp(width2, 0, 80f);
				var bucket = new MusicViewMeasureBucket
				{
					Center = 0,
					DisplacementStart = 0,
					DisplacementEnd = firstBucketStart,
					Left = 0,
					Right = width2
				};
				buckets.Insert(0, bucket);
			}
			var lastBucketDisplay = buckets[buckets.Count - 1].DisplacementStart;
			var lastBucketWidthRelative = widths[widths.Length - 1] / totalWidth;
			var expectedWidth = 1f - lastBucketWidthRelative;
			// When the last lyric starts earlier than its share of the width implies, its bucket
			// is widened. For example, widths of 60 and 40 give a share of 0.4 and an expected
			// start of 0.6. A start of 0.5 then adds 100 * 0.1 = 10, capped at 80.
			if (lastBucketDisplay < expectedWidth)
			{
				var adjustedTotal = totalWidth;
				var missingWidth = adjustedTotal * (expectedWidth - lastBucketDisplay);
				missingWidth = Mathf.Clamp(missingWidth, 0, 80f);
				buckets[buckets.Count - 1].Right += missingWidth;
			}
			// Adds 24 units of padding at both ends of the measure.
			buckets[0].Left += 24;
			buckets[buckets.Count - 1].Right += 24;
			// In the last measure, the right padding moves into an extra bucket pinned at
			// displacement 1, which leaves room for the final barline.
			if (isLastMeasure)
			{
				buckets[buckets.Count - 1].Right -= 24;
				var bucket = new MusicViewMeasureBucket
				{
					Center = 24,
					Left = 0,
					Right = 24,
					DisplacementStart = 1,
					DisplacementEnd = 1
				};
				buckets.Add(bucket);
			}
			width = 0;
			foreach (var bucket in buckets) width += bucket.Size;
			return buckets;
		}

		/// <summary>
		/// Places the clone under the prototype's parent with the prototype's y and z. The x comes
		/// from the ChordSpaceHelper positions.
		/// </summary>
		void CreateChord(string text, float displacement, float x)
		{
			var chordLabel = Object.Instantiate(chordPrototype.gameObject).GetComponent<Text>();
			chordLabel.transform.SetParent(chordPrototype.transform.parent, false);
			chordLabel.transform.localPosition = chordPrototype.transform.localPosition;
			chordLabel.transform.localPosition = new Vector3(x, chordLabel.transform.localPosition.y, chordLabel.transform.localPosition.z);
			chordLabel.text = text;
		}

		Text CreateLyrics(string text, float displacement, Color color)
		{
			var lyrics = Object.Instantiate(lyricsPrototype.gameObject).GetComponent<Text>();
			lyrics.transform.SetParent(lyricsPrototype.transform.parent, false);
			lyrics.transform.localPosition = lyricsPrototype.transform.localPosition;
			// The x position comes from the base class's CalculatePositionX for the lyric's
			// displacement.
			lyrics.transform.localPosition = new Vector3(CalculatePositionX(displacement), lyrics.transform.localPosition.y, lyrics.transform.localPosition.z);
			lyrics.text = text;
			lyrics.color = color;
			return lyrics;
		}

		Text CreateNote(string text, float displacement, Color color)
		{
			var noteLabel = Object.Instantiate(notesPrototype.gameObject).GetComponent<Text>();
			noteLabel.transform.SetParent(notesPrototype.transform.parent, false);
			noteLabel.transform.localPosition = notesPrototype.transform.localPosition;
			noteLabel.transform.localPosition = new Vector3(CalculatePositionX(displacement), noteLabel.transform.localPosition.y, noteLabel.transform.localPosition.z);
			noteLabel.text = text;
			noteLabel.color = color;
			return noteLabel;
		}

		/// <summary>
		/// Holds a label's start displacement and its last applied highlight state for
		/// ChangeHighlight.
		/// </summary>
		class TextDisplacement
		{
			public bool highlighted;
			public float start;
			public Text text;
		}
	}
}
