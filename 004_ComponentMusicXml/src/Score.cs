/*
 * Builds the score from its root element, with the header, the parts in order and a swing flag,
 * while FromText parses raw text first.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace Component_MusicXml
{
    [ModelType("complexType")]
    public class Score
    {
        public ScoreHeader Header;
        public bool IsSwing;
        public List<Part> Parts;

        public Score(XElement root)
        {
            Header = new ScoreHeader(root);
            Parts = root.Elements("part").Select(e => new Part(e)).ToList();
            // Any swing element anywhere in the document that lacks a straight child turns the
            // flag on.
            IsSwing = root.Descendants("swing").Any(e => e.Element("straight") == null);
        }

        public static Score FromText(string text)
        {
            // A DOCTYPE is skipped rather than rejected, and no external resource is resolved.
            var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null };
            using (var reader = XmlReader.Create(new StringReader(text), settings))
            {
                return new Score(XDocument.Load(reader).Root);
            }
        }
    }
}
