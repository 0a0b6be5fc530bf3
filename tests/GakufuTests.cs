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
			glyphs.OnAfterDeserialize();

			var font = ScriptableObject.CreateInstance<MusicFont>();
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
			font.SpaceHeight = 32;
			font.Color = new Color32(0, 0, 0, 255);
			return font;
		}

		static ScoreView Load(string xml, ScoreView.LayoutMode layout, int transpose = 0)
		{
			var scoreView = new GameObject("Score", typeof(RectTransform)).AddComponent<ScoreView>();
			scoreView.Layout = layout;
			scoreView.Load(NewMusicFont(), new ScoreData(xml), transpose);
			return scoreView;
		}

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

		[Fact]
		public void LoadLaysOutScoreIntoDrawnMeasures()
		{
			var scoreView = Load(Xml, ScoreView.LayoutMode.Horizontal);

			Assert.Equal(2, scoreView.Measures.Count);
			var first = scoreView.Measures[0];
			var second = scoreView.Measures[1];
			Assert.Equal(new[] { 0, 1, 2 }, first.Columns.Select(c => c.Tick));
			Assert.Equal(2, first.Columns[2].Notes.Single(n => n.Part == 0).Noteheads.Count);
			Assert.Equal(2, first.Columns[0].Staves.Count());
			Assert.True(first.Columns.Zip(first.Columns.Skip(1), (a, b) => a.Position.x < b.Position.x).All(b => b));
			Assert.NotNull(first.Header);
			Assert.Null(second.Header);
			Assert.NotNull(first.RightBarline);
			Assert.NotNull(second.RightBarline);
			Assert.Equal(first.Width, second.RectTransform.anchoredPosition.x, 3);
			Assert.Equal(new[] { "Hel", "lo" }, first.LyricViews.Select(l => l.NoteView.Note.Lyrics[0].GetText()));
			Assert.All(first.LyricViews, l => Assert.True(l.Position.y > scoreView.ScoreData.Staves[0].Bottom));
			Assert.All(scoreView.Measures, m => Assert.True(m.VectorCanvas.mesh.currentVertCount > 0));

			var vertical = Load(Xml, ScoreView.LayoutMode.Vertical);
			Assert.Equal(ScoreView.PageWidth, vertical.Measures.Sum(m => m.Width), 1);
			Assert.All(vertical.Measures, m => Assert.True(m.VectorCanvas.mesh.currentVertCount > 0));
		}

		[Fact]
		public void ColumnsFollowTicksAndLongerNotesTakeMoreRoom()
		{
			var measure = Load(Quarters(1), ScoreView.LayoutMode.Horizontal).Measures[0];
			var x = measure.Columns.Select(c => c.Position.x).ToArray();

			Assert.Equal(new[] { 0, 2, 3, 4 }, measure.Columns.Select(c => c.Tick));
			Assert.True(x[1] - x[0] > x[2] - x[1]);
			Assert.True(x[1] - x[0] > x[3] - x[2]);
			Assert.True(measure.Width - measure.rightMargin - x[3] > x[1] - x[0]);
		}

		[Fact]
		public void PositionAndDisplacementMapBothWaysInOrder()
		{
			var measure = Load(Quarters(1), ScoreView.LayoutMode.Horizontal).Measures[0];
			var positions = new[] { 0f, 0.25f, 0.3f, 0.5f, 0.9f, 1f }.Select(measure.CalculatePositionX).ToArray();

			Assert.True(positions.Zip(positions.Skip(1), (a, b) => a < b).All(b => b));
			Assert.Equal(measure.Columns[1].Position.x + measure.Columns[1].Notes[0].NoteheadWidth / 2, positions[1], 3);
			Assert.Equal(measure.Width - measure.rightMargin, positions[5], 3);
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
			Assert.Equal(x[0], measure.Columns[0].Position.x, 3);
			var factor = (measure.Columns[3].Position.x - x[0]) / (x[3] - x[0]);
			Assert.True(factor > 1);
			Assert.Equal((x[2] - x[0]) * factor, measure.Columns[2].Position.x - x[0], 2);
		}

		[Fact]
		public void VerticalLayoutBreaksSystemsToPageWidth()
		{
			var scoreView = Load(Quarters(24), ScoreView.LayoutMode.Vertical);
			var systems = scoreView.Measures.GroupBy(m => m.System).ToList();

			Assert.True(systems.Count > 1);
			Assert.Equal(Enumerable.Range(0, systems.Count), systems.Select(s => s.Key));
			foreach (var system in systems)
			{
				Assert.Equal(ScoreView.PageWidth, system.Sum(m => m.Width), 1);
				Assert.Equal(0f, system.First().RectTransform.anchoredPosition.x, 3);
				Assert.NotNull(system.First().Header);
				Assert.All(system.Skip(1), m => Assert.Null(m.Header));
				Assert.Single(system.Select(m => m.RectTransform.anchoredPosition.y).Distinct());
			}
			Assert.True(systems[1].First().RectTransform.anchoredPosition.y < systems[0].First().RectTransform.anchoredPosition.y);
		}

		[Fact]
		public void HeaderKeySignatureFollowsTransposition()
		{
			List<KeySignatureView> Keys(ScoreView view) => view.Measures[0].Header.Items.OfType<VectorGroup>().SelectMany(g => g.Items).OfType<KeySignatureView>().ToList();

			Assert.Empty(Keys(Load(Xml, ScoreView.LayoutMode.Horizontal)));
			var up = Load(Xml, ScoreView.LayoutMode.Horizontal, 2);
			Assert.Equal(2, Keys(up).Count);
			Assert.All(Keys(up), k => Assert.Equal(new[] { up.MusicFont.Accidentals.SharpSprite, up.MusicFont.Accidentals.SharpSprite }, k.Items.Cast<VectorSprite>().Select(i => i.Sprite)));
			var down = Load(Xml, ScoreView.LayoutMode.Horizontal, -2);
			Assert.All(Keys(down), k => Assert.Equal(2, k.Items.Cast<VectorSprite>().Count(i => i.Sprite == down.MusicFont.Accidentals.FlatSprite)));
		}
	}
}
