/*
 * Turns MusicXML text into ScoreData, lays it out with ScoreView into measures of columns, staves
 * and note views, and inspects their positions, counts and drawn vector items. NewMusicFont builds
 * a font in code where every symbol is the same 37 × 32 box, so geometry depends only on the
 * layout rules. The Xml constant and the Quarters, Part, Note and Direction builders write a small
 * document for each case. Drawn and Flatten walk nested vector groups so assertions see every
 * drawn item, and Texts reads each text item's private text field.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using Component_Gakufu;
using Component_MusicXml;
using Component_Vector;
using UnityEngine;
using Xunit;

namespace briraTix.Tests
{
	public class GakufuTests
	{
		/// <summary>
		/// Two parts at divisions 1, so one division is a quarter. Voice: in 4/4, C5 and E5
		/// quarters joined by a slur and sung "Hel-lo", then a G4 and B4 half-note chord whose G is
		/// tied into measure 2, which switches to two sharps and 3/4. Bass: a whole C3, then a
		/// dotted half rest. Measure 1 thus has onsets at divisions 0, 1 and 2.
		/// </summary>
		const string Xml = @"<?xml version=""1.0"" encoding=""UTF-8""?>
<score-partwise version=""3.1"">
  <part-list>
    <score-part id=""P1""><part-name>Voice</part-name></score-part>
    <score-part id=""P2""><part-name>Bass</part-name></score-part>
  </part-list>
  <part id=""P1"">
    <measure number=""1"">
      <attributes><divisions>1</divisions><key><fifths>0</fifths></key><time><beats>4</beats><beat-type>4</beat-type></time>
        <clef><sign>G</sign><line>2</line></clef></attributes>
      <harmony><root><root-step>C</root-step></root><kind>major</kind></harmony>
      <note><pitch><step>C</step><octave>5</octave></pitch><duration>1</duration><voice>1</voice><type>quarter</type>
        <notations><slur type=""start""/></notations><lyric number=""1""><syllabic>begin</syllabic><text>Hel</text></lyric></note>
      <note><pitch><step>E</step><octave>5</octave></pitch><duration>1</duration><voice>1</voice><type>quarter</type>
        <notations><slur type=""stop""/></notations><lyric number=""1""><syllabic>end</syllabic><text>lo</text></lyric></note>
      <note><pitch><step>G</step><octave>4</octave></pitch><duration>2</duration><tie type=""start""/><voice>1</voice><type>half</type>
        <notations><tied type=""start""/></notations></note>
      <note><chord/><pitch><step>B</step><octave>4</octave></pitch><duration>2</duration><voice>1</voice><type>half</type></note>
    </measure>
    <measure number=""2"">
      <attributes><key><fifths>2</fifths></key><time><beats>3</beats><beat-type>4</beat-type></time></attributes>
      <note><pitch><step>G</step><octave>4</octave></pitch><duration>3</duration><tie type=""stop""/><voice>1</voice><type>half</type><dot/>
        <notations><tied type=""stop""/></notations></note>
    </measure>
  </part>
  <part id=""P2"">
    <measure number=""1"">
      <attributes><divisions>1</divisions><key><fifths>0</fifths></key><time><beats>4</beats><beat-type>4</beat-type></time>
        <clef><sign>F</sign><line>4</line></clef></attributes>
      <note><pitch><step>C</step><octave>3</octave></pitch><duration>4</duration><voice>1</voice><type>whole</type></note>
    </measure>
    <measure number=""2"">
      <note><rest/><duration>3</duration><voice>1</voice><type>half</type><dot/></note>
    </measure>
  </part>
</score-partwise>";

		/// <summary>
		/// The pivot (0, 0.5) puts each sprite's origin at its left edge, halfway up.
		/// </summary>
		static Sprite NewSprite(float width, float height)
		{
			return Sprite.Create(new Texture2D((int)width, (int)height), new Rect(0, 0, width, height), new Vector2(0f, 0.5f));
		}

		/// <summary>
		/// Every sprite of the font (nested sets too) is a 37 x 32 box, every text font one glyph
		/// font, every engraving thickness 0.15 spaces.
		/// </summary>
		internal static MusicFont NewMusicFont()
		{
			var glyphs = ScriptableObject.CreateInstance<VectorFont>();
			glyphs.entries = " 0123456789abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ♯♭.:=".Select(c => new VectorFont.Entry { Character = c, Sprite = NewSprite(20, 30) }).ToArray();
			glyphs.kerns = new VectorFont.Kern[0];
			// Unity calls OnAfterDeserialize only when it deserializes an object, so a font built
			// in code gets the call by hand to take in the 20 × 30 entries set above.
			glyphs.OnAfterDeserialize();

			var font = ScriptableObject.CreateInstance<MusicFont>();
			// Sets public instance fields by their type: every Sprite to a new 37 × 32 box, every
			// VectorFont to the glyph font, and every float to 0.15. It recurses into fields whose
			// type is nested in MusicFont, reading the value, filling it and writing it back; the
			// write-back matters for structs, because GetValue returns a boxed copy.
			object Fill(object target)
			{
				foreach (var field in target.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
				{
					if (field.FieldType == typeof(Sprite)) field.SetValue(target, NewSprite(37, 32));
					else if (field.FieldType == typeof(VectorFont)) field.SetValue(target, glyphs);
					else if (field.FieldType == typeof(float)) field.SetValue(target, 0.15f);
					else if (field.FieldType.DeclaringType == typeof(MusicFont)) field.SetValue(target, Fill(field.GetValue(target)));
				}
				return target;
			}
			Fill(font);
			// Overrides the 0.15 that Fill gave every float, so a staff space is 32 units, the
			// sprites' height.
			font.SpaceHeight = 32;
			// Fill does not touch Color32 fields, so the colour is set here to opaque black.
			font.Color = new Color32(0, 0, 0, 255);
			return font;
		}

		/// <summary>
		/// ScoreView needs a RectTransform. Layout is set before Load, and the tests read the
		/// laid-out result straight after Load.
		/// </summary>
		static ScoreView Load(string xml, ScoreView.LayoutMode layout, int transpose = 0)
		{
			var scoreView = new GameObject("Score", typeof(RectTransform)).AddComponent<ScoreView>();
			scoreView.Layout = layout;
			scoreView.Load(NewMusicFont(), new ScoreData(xml), transpose);
			return scoreView;
		}

		/// <summary>
		/// Each measure holds a quarter C5, eighths D5 and E5, and a half F5. At divisions 2 these
		/// last 2, 1, 1 and 4 divisions: a full 4/4 bar with onsets at 0, 2, 3 and 4. Only the
		/// first measure carries attributes.
		/// </summary>
		static string Quarters(int measures)
		{
			var text = new StringBuilder(@"<?xml version=""1.0""?><score-partwise><part-list><score-part id=""P1""><part-name>P</part-name></score-part></part-list><part id=""P1"">");
			for (var i = 0; i < measures; i++)
			{
				text.Append(@"<measure number=""" + (i + 1) + @""">");
				if (i == 0)
				{
					text.Append("<attributes><divisions>2</divisions><time><beats>4</beats><beat-type>4</beat-type></time><clef><sign>G</sign><line>2</line></clef></attributes>");
				}
				text.Append("<note><pitch><step>C</step><octave>5</octave></pitch><duration>2</duration><voice>1</voice><type>quarter</type></note>");
				text.Append("<note><pitch><step>D</step><octave>5</octave></pitch><duration>1</duration><voice>1</voice><type>eighth</type></note>");
				text.Append("<note><pitch><step>E</step><octave>5</octave></pitch><duration>1</duration><voice>1</voice><type>eighth</type></note>");
				text.Append("<note><pitch><step>F</step><octave>5</octave></pitch><duration>4</duration><voice>1</voice><type>half</type></note>");
				text.Append("</measure>");
			}
			return text.Append("</part></score-partwise>").ToString();
		}

		const string Treble = "<clef><sign>G</sign><line>2</line></clef>";
		const string Tab = "<clef><sign>TAB</sign><line>5</line></clef><staff-details><staff-lines>6</staff-lines><staff-tuning line=\"1\"><tuning-step>E</tuning-step><tuning-octave>2</tuning-octave></staff-tuning></staff-details>";

		/// <summary>
		/// Divisions 16 make a quarter 16, a half 32, a whole 64, a 32nd 2 and a 64th 1. time is
		/// pasted inside the time tag as attributes, for example " symbol=\"normal\"". clef goes
		/// into the first measure's attributes, and passing "" leaves the clef out.
		/// </summary>
		static string Part(string clef, string time, params string[] measures)
		{
			var text = new StringBuilder(@"<?xml version=""1.0""?><score-partwise><part-list><score-part id=""P1""><part-name>P</part-name></score-part></part-list><part id=""P1"">");
			for (var i = 0; i < measures.Length; i++)
			{
				text.Append(@"<measure number=""" + (i + 1) + @""">" + (i == 0 ? "<attributes><divisions>16</divisions><time" + time + "><beats>4</beats><beat-type>4</beat-type></time>" + clef + "</attributes>" : "") + measures[i] + "</measure>");
			}
			return text.Append("</part></score-partwise>").ToString();
		}

		/// <summary>
		/// pitch is two characters, step then octave, as in "C5", and null writes a rest. extra
		/// lands after the type tag (dots, stems, beams, staff), and the notations element is
		/// written even when it is empty.
		/// </summary>
		static string Note(string pitch, string type, int duration, string extra = "", string notations = "", string voice = "1")
		{
			var head = pitch == null ? "<rest/>" : "<pitch><step>" + pitch[0] + "</step><octave>" + pitch[1] + "</octave></pitch>";
			return "<note>" + head + "<duration>" + duration + "</duration><voice>" + voice + "</voice><type>" + type + "</type>" + extra + "<notations>" + notations + "</notations></note>";
		}

		static string Direction(string type) => "<direction placement=\"below\"><direction-type>" + type + "</direction-type></direction>";

		static List<VectorItem> Drawn(ScoreView view) => view.Measures.SelectMany(m => Flatten(m.VectorCanvas.Items)).ToList();

		/// <summary>
		/// Depth-first, listing each group before its own items, so counts include items at every
		/// depth.
		/// </summary>
		static IEnumerable<VectorItem> Flatten(IEnumerable<VectorItem> items) => items.SelectMany(i => new[] { i }.Concat(i is VectorGroup g ? Flatten(g.Items) : Enumerable.Empty<VectorItem>()));

		/// <summary>
		/// ScreensTests.Get reads the text field of each VectorText by name.
		/// </summary>
		static List<string> Texts(IEnumerable<VectorItem> items) => items.OfType<VectorText>().Select(t => ScreensTests.Get<string>(t, "text")).ToList();

		static NoteView NoteAt(ScoreView view, int measure, int column, int note = 0) => view.Measures[measure].Columns[column].Notes[note];

		[Fact]
		public void LoadLaysOutScoreIntoDrawnMeasures()
		{
			var scoreView = Load(Xml, ScoreView.LayoutMode.Horizontal);

			Assert.Equal(2, scoreView.Measures.Count);
			var first = scoreView.Measures[0];
			var second = scoreView.Measures[1];
			// One column per onset, at ticks 0, 1 and 2 in divisions.
			Assert.Equal(new[] { 0, 1, 2 }, first.Columns.Select(c => c.Tick));
			// Part 0's chord is a single note view with two noteheads.
			Assert.Equal(2, first.Columns[2].Notes.Single(n => n.Part == 0).Noteheads.Count);
			// One staff per part at every column.
			Assert.Equal(2, first.Columns[0].Staves.Count());
			Assert.True(first.Columns.Zip(first.Columns.Skip(1), (a, b) => a.Position.x < b.Position.x).All(b => b));
			Assert.NotNull(first.Header);
			Assert.Null(second.Header);
			Assert.NotNull(first.RightBarline);
			Assert.NotNull(second.RightBarline);
			// In horizontal layout the measures sit side by side, so the second starts where the
			// first ends.
			Assert.Equal(first.Width, second.RectTransform.anchoredPosition.x, 3);
			Assert.Equal(new[] { "Hel", "lo" }, first.LyricViews.Select(l => l.NoteView.Note.Lyrics[0].GetText()));
			Assert.All(first.LyricViews, l => Assert.True(l.Position.y > scoreView.ScoreData.Staves[0].Bottom));
			Assert.All(scoreView.Measures, m => Assert.True(m.VectorCanvas.mesh.currentVertCount > 0));

			var vertical = Load(Xml, ScoreView.LayoutMode.Vertical);
			// In vertical layout the two measures form one system stretched to the page width.
			Assert.Equal(ScoreView.PageWidth, vertical.Measures.Sum(m => m.Width), 1);
			Assert.All(vertical.Measures, m => Assert.True(m.VectorCanvas.mesh.currentVertCount > 0));
		}

		[Fact]
		public void ColumnsFollowTicksAndLongerNotesTakeMoreRoom()
		{
			var measure = Load(Quarters(1), ScoreView.LayoutMode.Horizontal).Measures[0];
			var x = measure.Columns.Select(c => c.Position.x).ToArray();

			Assert.Equal(new[] { 0, 2, 3, 4 }, measure.Columns.Select(c => c.Tick));
			// A quarter gets more room than either eighth.
			Assert.True(x[1] - x[0] > x[2] - x[1]);
			Assert.True(x[1] - x[0] > x[3] - x[2]);
			// The half note's room, from its column to where the right margin begins, exceeds the
			// quarter's.
			Assert.True(measure.Width - measure.rightMargin - x[3] > x[1] - x[0]);
		}

		[Fact]
		public void PositionAndDisplacementMapBothWaysInOrder()
		{
			var measure = Load(Quarters(1), ScoreView.LayoutMode.Horizontal).Measures[0];
			// Maps fractions of the measure's length to x. 0.25 is two of eight divisions, the
			// onset of column 1.
			var positions = new[] { 0f, 0.25f, 0.3f, 0.5f, 0.9f, 1f }.Select(measure.CalculatePositionX).ToArray();

			Assert.True(positions.Zip(positions.Skip(1), (a, b) => a < b).All(b => b));
			// The x of an onset is the centre of its notehead: column x plus half the notehead
			// width.
			Assert.Equal(measure.Columns[1].Position.x + measure.Columns[1].Notes[0].NoteheadWidth / 2, positions[1], 3);
			Assert.Equal(measure.Width - measure.rightMargin, positions[5], 3);
			// GetDisplacementInMeasure inverts the mapping. 0.3 lies between the columns at 0.25
			// and 0.375, so the round trip checks interpolation between columns; positions left of
			// the measure clamp to 0.
			Assert.Equal(0.3f, measure.GetDisplacementInMeasure(positions[2]), 3);
			Assert.Equal(0f, measure.GetDisplacementInMeasure(-100f), 3);
		}

		[Fact]
		public void GrowStretchesColumnsFromTheFirst()
		{
			var measure = Load(Quarters(1), ScoreView.LayoutMode.Horizontal).Measures[0];
			var x = measure.Columns.Select(c => c.Position.x).ToArray();
			var width = measure.Width;
			var barline = measure.RightBarline.Position.x;

			measure.Grow(120);

			Assert.Equal(width + 120, measure.Width, 3);
			Assert.Equal(barline + 120, measure.RightBarline.Position.x, 3);
			// The first column stays where it was, and the other columns are scaled away from it
			// by one common factor.
			Assert.Equal(x[0], measure.Columns[0].Position.x, 3);
			var factor = (measure.Columns[3].Position.x - x[0]) / (x[3] - x[0]);
			Assert.True(factor > 1);
			// The factor taken from column 3 predicts column 2. For example, if column 3 moved
			// from 100 to 150 past column 0, the factor is 1.5, and a column 60 past column 0
			// moves to 90.
			Assert.Equal((x[2] - x[0]) * factor, measure.Columns[2].Position.x - x[0], 2);
		}

		[Fact]
		public void VerticalLayoutBreaksSystemsToPageWidth()
		{
			// 24 measures are too wide for one line, so the vertical layout must break them into
			// several systems.
			var scoreView = Load(Quarters(24), ScoreView.LayoutMode.Vertical);
			var systems = scoreView.Measures.GroupBy(m => m.System).ToList();

			Assert.True(systems.Count > 1);
			// Systems are numbered 0, 1, 2 and so on, with no gaps.
			Assert.Equal(Enumerable.Range(0, systems.Count), systems.Select(s => s.Key));
			foreach (var system in systems)
			{
				// Each system fills the page width exactly and starts at x = 0. Only its first
				// measure has a header, and all its measures share one y.
				Assert.Equal(ScoreView.PageWidth, system.Sum(m => m.Width), 1);
				Assert.Equal(0f, system.First().RectTransform.anchoredPosition.x, 3);
				Assert.NotNull(system.First().Header);
				Assert.All(system.Skip(1), m => Assert.Null(m.Header));
				Assert.Single(system.Select(m => m.RectTransform.anchoredPosition.y).Distinct());
			}
			// Each later system sits at a lower y.
			Assert.True(systems[1].First().RectTransform.anchoredPosition.y < systems[0].First().RectTransform.anchoredPosition.y);
		}

		[Fact]
		public void HeaderKeySignatureFollowsTransposition()
		{
			// Key signature views sit one level down, inside the header's vector groups.
			List<KeySignatureView> Keys(ScoreView view) => view.Measures[0].Header.Items.OfType<VectorGroup>().SelectMany(g => g.Items).OfType<KeySignatureView>().ToList();

			// Measure 1 is in C major with no fifths, so no key signature is drawn.
			Assert.Empty(Keys(Load(Xml, ScoreView.LayoutMode.Horizontal)));
			var up = Load(Xml, ScoreView.LayoutMode.Horizontal, 2);
			// Transposing by 2 is expected to give two sharps in the key signature of each of the
			// two parts.
			Assert.Equal(2, Keys(up).Count);
			Assert.All(Keys(up), k => Assert.Equal(new[] { up.MusicFont.Accidentals.SharpSprite, up.MusicFont.Accidentals.SharpSprite }, k.Items.Cast<VectorSprite>().Select(i => i.Sprite)));
			var down = Load(Xml, ScoreView.LayoutMode.Horizontal, -2);
			// Transposing by -2 gives each key signature two flats.
			Assert.All(Keys(down), k => Assert.Equal(2, k.Items.Cast<VectorSprite>().Count(i => i.Sprite == down.MusicFont.Accidentals.FlatSprite)));
		}

		[Fact]
		public void OctaveShiftsMoveNotesDownAndSpansKeepTheirPlaceOnReload()
		{
			// Measure 1 has an 8 octave shift down and a crescendo wedge over two C7 halves.
			// Measure 2 ends that shift and starts a 15 around a whole C7. default-x and default-y
			// give the spans fixed offsets.
			var view = Load(Part(Treble, "",
				Direction("<octave-shift type=\"down\" size=\"8\" default-y=\"30\"/>") + Direction("<wedge type=\"crescendo\" default-x=\"10\"/>") + Note("C7", "half", 32)
					+ Direction("<wedge type=\"stop\" default-x=\"20\"/>") + Note("C7", "half", 32),
				Direction("<octave-shift type=\"stop\"/>") + Direction("<octave-shift type=\"down\" size=\"15\" default-y=\"-20\"/>") + Note("C7", "whole", 64)
					+ Direction("<octave-shift type=\"stop\" size=\"15\"/>")), ScoreView.LayoutMode.Horizontal);
			// Joins the line ends and item positions of every octave-shift and wedge span into one
			// string, so the geometry can be compared across a reload.
			string Spans() => string.Join(";", Drawn(view).Where(i => i is OctaveShiftView || i is WedgeView).SelectMany(i => ((VectorGroup)i).Items).Select(i => i is VectorLine l ? l.Start + "-" + l.End : i.Position.ToString()));

			// Under the 8 shift, C7 sits on the same line as an unshifted C6, one octave lower.
			Assert.Equal(Load(Part(Treble, "", Note("C6", "whole", 64)), ScoreView.LayoutMode.Horizontal).Measures[0].Columns[0].Notes[0].Noteheads[0].Line, NoteAt(view, 0, 0).Noteheads[0].Line);
			// Under the 15 shift it drops one more octave: seven diatonic steps of half a line
			// each, 3.5 lines.
			Assert.Equal(NoteAt(view, 0, 0).Noteheads[0].Line - 3.5f, NoteAt(view, 1, 0).Noteheads[0].Line);
			// Two shift spans: the 8 ends where measure 2 starts, and the 15 begins there.
			Assert.Equal(2, Drawn(view).Count(i => i is OctaveShiftView));
			Assert.Contains(Drawn(view), i => i is WedgeView);
			var spans = Spans();
			view.Reload();
			// Reload must reproduce identical span geometry.
			Assert.Equal(spans, Spans());
		}

		[Fact]
		public void DotsSitBesideTabNotesWithoutStemsAndRaiseForShortRests()
		{
			// A dotted whole (96 = 64 + 32) on a tab staff at string 1, fret 0.
			var tab = Load(Part(Tab, "", Note("E4", "whole", 96, "<dot/>", "<technical><string>1</string><fret>0</fret></technical>")), ScoreView.LayoutMode.Horizontal);
			var stemless = Load(Part(Treble, "", Note("E4", "half", 48, "<dot/><stem>none</stem>") + Note(null, "quarter", 16)), ScoreView.LayoutMode.Horizontal);
			// A dotted quarter rest (24 = 16 + 8) and a dotted 32nd rest (3 = 2 + 1).
			var rests = Load(Part(Treble, "", Note(null, "quarter", 24, "<dot/>") + Note(null, "32nd", 3, "<dot/>")), ScoreView.LayoutMode.Horizontal);
			// Height of the first notehead above the note's dot.
			float DotRise(NoteView note) => note.Noteheads[0].Position.y - note.Items.OfType<AugmentationDotView>().Single().Position.y;

			// On tab the dot stands to the right of the notehead.
			Assert.True(NoteAt(tab, 0, 0).Items.OfType<AugmentationDotView>().Single().Position.x > NoteAt(tab, 0, 0).Noteheads[0].Right);
			// Even without a stem, the dotted half gets exactly one dot.
			Assert.Single(NoteAt(stemless, 0, 0).Items.OfType<AugmentationDotView>());
			// The 32nd rest's dot sits one staff space higher, relative to its head, than the
			// quarter rest's dot does.
			Assert.Equal(DotRise(NoteAt(rests, 0, 0)) + rests.MusicFont.SpaceHeight, DotRise(NoteAt(rests, 0, 1)), 3);
		}

		[Fact]
		public void PedalsBendLabelsAndTimeSignaturesDrawTheirMarks()
		{
			string Pedal(string type) => Direction("<pedal type=\"" + type + "\"/>");
			string Bend(string alter) => "<technical><bend><bend-alter>" + alter + "</bend-alter><release/></bend></technical>";
			// Measure 1 puts start, change, continue and stop pedal marks before four quarters.
			// Measure 2 has two halves bending by -1 and -3 with a release. The time signature
			// asks for the normal symbol.
			var view = Load(Part(Treble, " symbol=\"normal\"",
				Pedal("start") + Note("C5", "quarter", 16) + Pedal("change") + Note("D5", "quarter", 16) + Pedal("continue") + Note("E5", "quarter", 16) + Pedal("stop") + Note("F5", "quarter", 16),
				Note("C5", "half", 32, "", Bend("-1")) + Note("C5", "half", 32, "", Bend("-3"))), ScoreView.LayoutMode.Horizontal);
			var pedals = new[] { view.MusicFont.Pedals.PedalOnSprite, view.MusicFont.Pedals.PedalOffSprite };

			// bend-alter is given in semitones, and the labels are in whole tones with no sign: -1
			// gives 1/2 and -3 gives 1 1/2.
			Assert.Equal(new[] { "1/2", "1 1/2" }, Texts(Drawn(view).OfType<BendView>().SelectMany(b => b.Items)));
			// Of the four pedal marks, exactly two draw the pedal-on or pedal-off sprite.
			Assert.Equal(2, Drawn(view).OfType<VectorSprite>().Count(s => pedals.Contains(s.Sprite)));
			Assert.DoesNotContain("ThisIsAPedal", Texts(Drawn(view)));
			// With symbol normal, the header writes the meter as the numerals 4 over 4.
			Assert.Equal(new[] { "4", "4" }, Texts(Flatten(view.Measures[0].Header.Items).OfType<TimeSignatureView>().SelectMany(t => t.Items)));
		}

		[Fact]
		public void StemsHooksAndSlidesFollowStaffLinesBeamLevelsAndVoices()
		{
			// Writes stem down plus one beam tag per level, numbered from 1.
			string Beams(params string[] values) => "<stem>down</stem>" + string.Concat(values.Select((v, i) => "<beam number=\"" + (i + 1) + "\">" + v + "</beam>"));
			// Measure 1 holds two up-stem quarters on A4 and F4, then a beamed 64th, dotted 32nd
			// and two 64ths with four beam levels including a forward hook, then an eighth rest.
			// Measure 2 has a slide in voice 1 and, after backing up 64 divisions to the start,
			// another slide in voice 2.
			var view = Load(Part(Treble, "",
				Note("A4", "quarter", 16, "<stem>up</stem>") + Note("F4", "quarter", 16, "<stem>up</stem>")
					+ Note("C5", "64th", 1, Beams("begin", "begin", "begin", "forward hook")) + Note("C5", "32nd", 3, "<dot/>" + Beams("continue", "continue", "continue"))
					+ Note("C5", "64th", 1, Beams("continue", "continue", "continue", "begin")) + Note("C5", "64th", 1, Beams("end", "end", "end", "end")) + Note(null, "eighth", 8),
				Note("C5", "half", 32, "", "<slide type=\"start\"/>") + Note("D5", "half", 32, "", "<slide type=\"stop\"/>") + "<backup><duration>64</duration></backup>"
					+ Note("E4", "half", 32, "", "<slide type=\"start\"/>", "2") + Note("F4", "half", 32, "", "<slide type=\"stop\"/>", "2")), ScoreView.LayoutMode.Horizontal);
			var lines = view.Measures[0].VectorCanvas.Items.OfType<VectorLine>().ToList();

			// Up stems on A4 and F4 are expected to be the same length.
			Assert.Equal(NoteAt(view, 0, 1).Stem.Length, NoteAt(view, 0, 0).Stem.Length, 3);
			Assert.Equal(2, lines.Count(l => Mathf.Approximately(l.Start.y, lines.Min(m => m.Start.y))));
			// One slide view per voice.
			Assert.Equal(2, view.Measures[1].VectorCanvas.Items.OfType<SlideView>().Count());
		}

		[Fact]
		public void SlursOfTheSameNumberOnTwoStavesOfAPartStayApart()
		{
			// One part with two staves, treble and bass. Each staff has a slur with the default
			// number running from measure 1 into measure 2, in voices 1 and 2.
			var view = Load(Part("<staves>2</staves><clef number=\"1\"><sign>G</sign><line>2</line></clef><clef number=\"2\"><sign>F</sign><line>4</line></clef>", "",
				Note("C5", "whole", 64, "<staff>1</staff>", "<slur type=\"start\"/>") + "<backup><duration>64</duration></backup>" + Note("C3", "whole", 64, "<staff>2</staff>", "<slur type=\"start\"/>", "2"),
				Note("D5", "whole", 64, "<staff>1</staff>", "<slur type=\"stop\"/>") + "<backup><duration>64</duration></backup>" + Note("D3", "whole", 64, "<staff>2</staff>", "<slur type=\"stop\"/>", "2")), ScoreView.LayoutMode.Horizontal);

			// The slurs stay separate, so two curves are drawn rather than one curve joining the
			// staves.
			Assert.Equal(2, Drawn(view).OfType<VectorBezier>().Count());
		}

		[Fact]
		public void AClefLateInTheFirstMeasureFollowsATrebleClef()
		{
			// No clef is given at the start, and an F clef appears at division 32, halfway through
			// the measure.
			var view = Load(Part("", "", Note("C5", "half", 32) + "<attributes><clef><sign>F</sign><line>4</line></clef></attributes>" + Note("C3", "half", 32)), ScoreView.LayoutMode.Horizontal);

			// Before any clef the treble clef applies, and from division 32 the F clef does.
			Assert.Equal(new[] { ClefSign.G, ClefSign.F }, new[] { 0, 32 }.Select(t => view.ScoreData.Clefs.Get(0, 0, t).Sign));
		}

		[Fact]
		public void AFlaggedGraceNoteKeepsClearOfItsMainNote()
		{
			// A grace eighth D5 with an up stem and no duration, followed by a whole C5.
			var view = Load(Part(Treble, "", "<note><grace/><pitch><step>D</step><octave>5</octave></pitch><voice>1</voice><type>eighth</type><stem>up</stem></note>" + Note("C5", "whole", 64)), ScoreView.LayoutMode.Horizontal);
			var staff = view.Measures[0].Columns[0].Staves.Single();

			// The main note's left edge must be at least 20 units to the right of the grace note's
			// right edge.
			Assert.True(staff.Notes[0].Left - staff.Items.OfType<NoteView>().Single(n => n.IsGrace).Right >= 20);
		}

		[Fact]
		public void AClosingRepeatStaysOnTheLastMeasure()
		{
			var view = Load(Part(Treble, "", Note("C5", "whole", 64) + "<barline location=\"right\"><bar-style>light-heavy</bar-style><repeat direction=\"backward\"/></barline>"), ScoreView.LayoutMode.Horizontal);

			// The backward repeat on the only measure keeps its dots on that measure's right
			// barline.
			Assert.True(view.Measures[0].RightBarline.HasDots);
		}
	}
}
