/*
 * Checks the MusicXML reader and its music-theory helpers against one embedded partwise score. Two
 * tests parse the string with Score.FromText. The first walks the header, part list, measure
 * elements and note details. The second transposes the harmony, key and pitches read from the
 * score. The other tests call enum token parsing, clef line mapping, barline weights and
 * accidental lookup directly. Every index into an element or value list relies on children being
 * kept in the order they appear in the XML.
 */
using System.Collections.Generic;
using System.Linq;
using Component_MusicXml;
using Xunit;

namespace briraTix.Tests
{
	public class MusicXmlTests
	{
		/// <summary>
		/// Two parts of two measures each. P1 has divisions 2, a harmony, a swing direction, two
		/// voices split by a backup of 6, and a repeat barline, then a key change and a tied whole
		/// note. P2 is a tab part with divisions 1, a six-line staff and a bent open string, then a
		/// whole-measure rest.
		/// </summary>
		const string Xml = @"<?xml version=""1.0"" encoding=""UTF-8""?>
<!DOCTYPE score-partwise PUBLIC ""-//Recordare//DTD MusicXML 3.1 Partwise//EN"" ""http://www.musicxml.org/dtds/partwise.dtd"">
<score-partwise version=""3.1"">
  <movement-title>Test</movement-title>
  <part-list>
    <part-group type=""start"" number=""1""><group-symbol>bracket</group-symbol></part-group>
    <score-part id=""P1""><part-name>Voice</part-name></score-part>
    <score-part id=""P2""><part-name>Guitar</part-name></score-part>
    <part-group type=""stop"" number=""1""/>
  </part-list>
  <part id=""P1"">
    <measure number=""1"">
      <attributes><divisions>2</divisions><key><fifths>-1</fifths><mode>major</mode></key>
        <time symbol=""common""><beats>4</beats><beat-type>4</beat-type></time><staves>1</staves>
        <clef><sign>G</sign><line>2</line></clef></attributes>
      <harmony><root><root-step>D</root-step></root><kind>minor-seventh</kind><bass><bass-step>C</bass-step></bass></harmony>
      <direction placement=""below""><direction-type><dynamics><mf/></dynamics></direction-type><sound><swing><first>2</first><second>1</second><swing-type>eighth</swing-type></swing></sound></direction>
      <note default-x=""12""><pitch><step>B</step><alter>-1</alter><octave>4</octave></pitch><duration>4</duration><tie type=""start""/><voice>1</voice><type>half</type><accidental parentheses=""yes"">flat</accidental><stem>up</stem>
        <notations><tied type=""start""/><articulations><staccato placement=""above""/></articulations></notations>
        <lyric number=""1"" name=""verse""><syllabic>begin</syllabic><text>Hel</text><extend/></lyric></note>
      <note><chord/><pitch><step>D</step><octave>5</octave></pitch><duration>4</duration><voice>1</voice><type>half</type></note>
      <note><rest/><duration>1</duration><voice>1</voice><type>eighth</type></note>
      <note><pitch><step>F</step><octave>4</octave></pitch><duration>1</duration><voice>1</voice><type>16th</type><dot/><notehead filled=""no"">inverted triangle</notehead><beam number=""1"">forward hook</beam>
        <time-modification><actual-notes>3</actual-notes><normal-notes>2</normal-notes></time-modification><notations><tuplet type=""start"" bracket=""yes""/></notations></note>
      <backup><duration>6</duration></backup>
      <note><unpitched><display-step>E</display-step><display-octave>5</display-octave></unpitched><duration>8</duration><voice>2</voice><type>whole</type><notehead>cluster</notehead></note>
      <barline location=""right""><bar-style>light-heavy</bar-style><repeat direction=""backward""/></barline>
    </measure>
    <measure number=""2"">
      <attributes><key><fifths>2</fifths></key></attributes>
      <note><pitch><step>B</step><alter>-1</alter><octave>4</octave></pitch><duration>8</duration><voice>1</voice><type>whole</type>
        <notations><tied type=""stop""/><ornaments><inverted-mordent/><tremolo type=""single"">3</tremolo></ornaments></notations></note>
    </measure>
  </part>
  <part id=""P2"">
    <measure number=""1"">
      <attributes><divisions>1</divisions><clef><sign>TAB</sign><line>5</line></clef>
        <staff-details><staff-lines>6</staff-lines><staff-tuning line=""1""><tuning-step>E</tuning-step><tuning-octave>2</tuning-octave></staff-tuning></staff-details></attributes>
      <note><pitch><step>A</step><octave>2</octave></pitch><duration>4</duration><voice>1</voice><type>whole</type>
        <notations><technical><string>5</string><fret>0</fret><bend><bend-alter>2</bend-alter><pre-bend/></bend></technical></notations></note>
    </measure>
    <measure number=""2""><note><rest measure=""yes""/><duration>4</duration><voice>1</voice></note></measure>
  </part>
</score-partwise>";

		/// <summary>
		/// Parses the embedded score once and checks it element by element.
		/// </summary>
		[Fact]
		public void FromTextParsesPartwiseScore()
		{
			var score = Score.FromText(Xml);

			// Set by the swing element inside the direction's sound in measure 1.
			Assert.True(score.IsSwing);
			Assert.Equal("Test", score.Header.MovementTitle);
			// The list holds part-groups and score-parts together in XML order. Index 0 is the
			// starting bracket group, 1 and 2 are the parts, and 3 is the stop group.
			var partList = score.Header.PartList.Elements;
			Assert.Equal(GroupSymbolValue.Bracket, ((PartGroup)partList[0]).GroupSymbol.Value);
			Assert.Equal(new[] { "P1", "P2" }, partList.OfType<ScorePart>().Select(p => p.Id));
			Assert.Equal(StartStop.Stop, ((PartGroup)partList[3]).Type);
			Assert.Equal(2, score.Parts.Count);
			Assert.Equal(2, score.Parts[1].Measures.Count);
			// Each measure records the id of the part it came from.
			Assert.Equal("P2", score.Parts[1].Measures[0].PartId);

			var m1 = score.Parts[0].Measures[0].Elements;
			// Element classes follow the order of the measure's children. The backup counts as an
			// element, which is what lets Onsets rewind for the second voice.
			Assert.Equal(new[] { "Attributes", "Harmony", "Direction", "Note", "Note", "Note", "Note", "Backup", "Note", "Barline" }, m1.Select(e => e.GetType().Name));
			var attributes = (Attributes)m1[0];
			Assert.Equal(2, attributes.Divisions);
			Assert.Equal(-1, attributes.Keys[0].Fifths);
			Assert.Equal(TimeSymbol.Common, attributes.Times[0].Symbol);
			Assert.Equal(ClefSign.G, attributes.Clefs[0].Sign);
			// Direction types come back as arrays, and the mf marking is an Empty element that
			// keeps only its tag name.
			Assert.Equal("mf", ((Empty)((Dynamics[])((Direction)m1[2]).DirectionTypes[0])[0].Values[0]).ElementName);

			var bFlat = (Note)m1[3];
			// The flat is carried as alter -1, not in the step.
			Assert.Equal((Step.B, -1, 4), (bFlat.Pitch.Step, bFlat.Pitch.Alter, bFlat.Pitch.Octave));
			Assert.Equal(NoteTypeValue.Half, bFlat.Type.Value);
			Assert.Equal(AccidentalValue.Flat, bFlat.Accidental.Value);
			Assert.Equal(YesNo.Yes, bFlat.Accidental.Parentheses);
			Assert.Equal(StemValue.up, bFlat.Stem.Value);
			Assert.Equal(12f, bFlat.Position.DefaultX);
			// Notation values keep XML order: tied first, then articulations.
			Assert.Equal(StartStopContinue.Start, ((Tied)bFlat.Notations[0].Values[0]).Type);
			var staccato = (EmptyPlacement)((Articulations)bFlat.Notations[0].Values[1]).Values[0];
			Assert.Equal(("staccato", AboveBelow.Above), (staccato.ElementName, staccato.Placement.Value));
			var lyric = bFlat.Lyrics[0];
			// The lyric's name and number are joined with a bar, as name|number.
			Assert.Equal(("Hel", Syllabic.Begin, "verse|1"), (lyric.GetText(), lyric.GetSyllabic(), lyric.GetNameAndNumber()));
			Assert.NotNull(lyric.Extend);
			// No dot element gives an empty list rather than null; the sixteenth below has exactly
			// one.
			Assert.Empty(bFlat.Dots);

			var chordNote = (Note)m1[4];
			Assert.True(chordNote.Chord);
			Assert.False(bFlat.Chord);
			// A pitch written without alter reads as 0.
			Assert.Equal(0, chordNote.Pitch.Alter);
			Assert.NotNull(((Note)m1[5]).Rest);

			var sixteenth = (Note)m1[6];
			Assert.Equal(NoteTypeValue.Note16, sixteenth.Type.Value);
			Assert.Single(sixteenth.Dots);
			// The space-separated notehead text maps to Inverted_Triangle, and filled=no maps to
			// YesNo.No.
			Assert.Equal((NoteheadValue.Inverted_Triangle, YesNo.No), (sixteenth.Notehead.Value, sixteenth.Notehead.Filled));
			Assert.Equal((BeamValue.ForwardHook, 1), (sixteenth.Beams[0].Value, sixteenth.Beams[0].Number));
			Assert.Equal(3, sixteenth.TimeModification.ActualNotes);
			Assert.Equal(YesNo.Yes, ((Tuplet)sixteenth.Notations[0].Values[0]).Bracket);

			// The chord note shares the B-flat's start, and the backup of 6 rewinds from tick 6,
			// so the five notes start at 0, 0, 4, 5 and 0 divisions.
			var onsets = Onsets(m1);
			Assert.Equal(new[] { 0, 0, 4, 5, 0 }, onsets);
			var drum = (Note)m1[8];
			Assert.Equal((Step.E, 5), (drum.Unpitched.DisplayStep.Value, drum.Unpitched.DisplayOctave.Value));
			// The cluster notehead written in the XML is expected to read back as Normal.
			Assert.Equal(NoteheadValue.Normal, drum.Notehead.Value);

			var barline = (Barline)m1[9];
			Assert.Equal((RightLeftMiddle.Right, BarStyle.LightHeavy, BackwardForward.Backward), (barline.Location, barline.BarStyle.Value, barline.Repeat.Direction));

			var m2 = score.Parts[0].Measures[1].Elements;
			Assert.Equal(2, ((Attributes)m2[0]).Keys[0].Fifths);
			// Index 1 because the tied stop comes before the ornaments in this note's notations.
			var ornaments = (Ornaments)((Note)m2[1]).Notations[0].Values[1];
			// inverted-mordent is read as a Mordent that keeps its tag name.
			Assert.Equal("inverted-mordent", ((Mordent)ornaments.Values[0]).ElementName);
			// The tremolo's text 3 becomes Value and its type attribute becomes Type.
			Assert.Equal((3, StartStopSingle.Single), (((Tremolo)ornaments.Values[1]).Value, ((Tremolo)ornaments.Values[1]).Type));

			var tab = score.Parts[1].Measures[0].Elements;
			var details = ((Attributes)tab[0]).StaffDetails[0];
			Assert.Equal((6, Step.E, 2), (details.StaffLines.Value, details.StaffTunings[0].TuningStep, details.StaffTunings[0].TuningOctave));
			var guitar = (Note)tab[1];
			// Returns true and reads string 5 and fret 0 from the note's technical notations.
			Assert.True(guitar.GetGuitarStringFret(out var guitarString, out var fret));
			Assert.Equal((5, 0), (guitarString, fret));
			// Technical values follow XML order: string, fret, then the bend at index 2.
			var bend = (Bend)((Technical)guitar.Notations[0].Values[0]).Values[2];
			// An empty pre-bend element reads as true.
			Assert.Equal((2f, true), (bend.BendAlter.Value, bend.PreBend));
			// The rest in P2's second measure carries measure=yes.
			Assert.Equal(YesNo.Yes, ((Note)score.Parts[1].Measures[1].Elements[0]).Rest.Measure);
		}

		/// <summary>
		/// Returns each note's start in divisions, in element order. tick is the running position
		/// and last is the start of the latest non-chord note. A chord note reuses last and does
		/// not advance. Other notes start at tick and move it by their duration, or by 0 when it is
		/// null. A backup moves tick back by its duration. Measure 1 traces as: B-flat 0 (tick to
		/// 4), chord D 0, rest 4 (to 5), F 5 (to 6), backup to 0, drum 0.
		/// </summary>
		static int[] Onsets(object[] elements)
		{
			var result = new List<int>();
			int tick = 0, last = 0;
			foreach (var element in elements)
			{
				if (element is Note note)
				{
					result.Add(note.Chord ? last : tick);
					if (!note.Chord) { last = tick; tick += note.Duration ?? 0; }
				}
				else if (element is Backup backup) tick -= backup.Duration;
			}
			return result.ToArray();
		}

		[Fact]
		public void HarmonyKeyAndPitchTranspose()
		{
			var score = Score.FromText(Xml);
			var harmony = (Harmony)score.Parts[0].Measures[0].Elements[1];
			// The first argument moves root and bass by the same step: 2 turns D and C into E and
			// D, and -1 into D♭ and C♭. The kind minor-seventh prints as m7.
			Assert.Equal("D m7 / C", harmony.GetText(0, -1));
			Assert.Equal("E m7 / D", harmony.GetText(2, 0));
			Assert.Equal("D♭ m7 / C♭", harmony.GetText(-1, 0));

			var key = ((Attributes)score.Parts[0].Measures[0].Elements[0]).Keys[0];
			// The key has fifths -1: GetName(0) names it F major and GetName(2) names it G major.
			Assert.Equal("F major", key.GetName(0));
			Assert.Equal("G major", key.GetName(2));
			// These are extension methods on int. 0 moved by 1 gives 7, and 3 moved by 12 returns
			// to 3. Normalize(false) folds 7 to -5, and 8 normalizes to -4; both results are 12
			// lower.
			Assert.Equal(7, 0.Transpose(1));
			Assert.Equal(3, 3.Transpose(12));
			Assert.Equal(-5, 0.Transpose(1).Normalize(false));
			Assert.Equal(-4, 8.Normalize());

			// The constructor takes step, octave, then alter. A semitone up from B3 is spelled B♯
			// in octave 3 rather than moving to C.
			var bSharp = new Pitch(Step.B, 3, 0).Transpose(1, 0);
			Assert.Equal((Step.B, 1, 3), (bSharp.Step, bSharp.Alter, bSharp.Octave));
			// Likewise, a semitone down from C4 gives C♭, still in octave 4.
			var cFlat = new Pitch(Step.C, 4, 0).Transpose(-1, 0);
			Assert.Equal((Step.C, -1, 4), (cFlat.Step, cFlat.Alter, cFlat.Octave));
		}

		/// <summary>
		/// Token lookups and member aliases; only the last line parses a score.
		/// </summary>
		[Fact]
		public void EnumTokensAndAliases()
		{
			// TextEnum maps between enum members and their XML tokens, and both Whole and _Whole
			// relate to the token whole.
			Assert.Equal(NoteTypeValue.Whole, TextEnum<NoteTypeValue>.Parse("whole"));
			Assert.Equal("whole", TextEnum<NoteTypeValue>.ToString(NoteTypeValue._Whole));
			// Breve and Double are the same value, as are G and GClef, while each pair checked
			// with NotEqual holds distinct members.
			Assert.Equal(NoteTypeValue.Breve, NoteTypeValue.Double);
			Assert.NotEqual(NoteTypeValue.EightDotted, NoteTypeValue.Long);
			Assert.Equal(ClefSign.G, ClefSign.GClef);
			Assert.Equal("TAB", TextEnum<ClefSign>.ToString(ClefSign.Tab));
			Assert.NotEqual(NoteheadValue.Arrow_Down, NoteheadValue.Down_Arrow);
			Assert.NotEqual(NoteheadValue.XCircle, NoteheadValue.CircleX);
			Assert.Equal(NoteheadValue.X, TextEnum<NoteheadValue>.Parse("x"));
			Assert.Equal(AccidentalValue.FlatFlat, TextEnum<AccidentalValue>.Parse("flat-flat"));
			Assert.Equal(KindValue.DominantEleventh, TextEnum<KindValue>.Parse("dominant-11th"));
			// An unknown clef sign makes parsing throw KeyNotFoundException or a subclass of it,
			// rather than falling back to a default.
			Assert.ThrowsAny<KeyNotFoundException>(() => Score.FromText(Xml.Replace("<sign>G</sign>", "<sign>Q</sign>")));
		}

		[Fact]
		public void ClefBarlineAndAccidentalHelpers()
		{
			var treble = new Clef(ClefSign.G);
			Assert.Equal(1f, new Pitch(Step.E, 4, 0).ToLine(treble));
			Assert.Equal(5f, new Pitch(Step.A, 3, 0).ToLine(new Clef(ClefSign.F)));
			Assert.Equal(3f, new Pitch(Step.C, 4, 0).ToLine(new Clef(ClefSign.C)));
			Assert.Equal(4.5f, new Pitch(Step.E, 4, 0).ToLine(new Clef(ClefSign.G, 2, -1)));
			Assert.Equal(1f, new Pitch(Step.E, 4, 0).ToLine(new Clef(ClefSign.G, 2, -1), true));
			// LineOrDefault returns the line given to the constructor.
			Assert.Equal(4, new Clef(ClefSign.C, 4).LineOrDefault());
			// The F clef's reference pitch is F3.
			Assert.Equal((Step.F, 3), (new Clef(ClefSign.F).GetReferencePitch().Step, new Clef(ClefSign.F).GetReferencePitch().Octave));

			// Expected left and right values from GetLeftRight for each style: light-heavy gives 1
			// and 2, and None gives 0 and 0.
			var styles = new Dictionary<BarStyle, (int, int)>
			{
				[BarStyle.Regular] = (1, 0), [BarStyle.LightHeavy] = (1, 2), [BarStyle.HeavyLight] = (2, 1),
				[BarStyle.LightLight] = (1, 1), [BarStyle.Heavy] = (2, 0), [BarStyle.None] = (0, 0),
			};
			foreach (var pair in styles)
			{
				pair.Key.GetLeftRight(out var left, out var right);
				Assert.Equal(pair.Value, (left, right));
			}

			// FromAlter maps a semitone alteration to its accidental: -2 is double flat, 0 natural
			// and 1 sharp.
			Assert.Equal(AccidentalValue.DoubleFlat, AccidentalExtensions.FromAlter(-2));
			Assert.Equal(AccidentalValue.Natural, AccidentalExtensions.FromAlter(0));
			Assert.Equal(AccidentalValue.Sharp, AccidentalExtensions.FromAlter(1));
		}
	}
}
