/*
 * Reads one part: its id and every measure child in document order, with each Measure taking its
 * PartId from this same element.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Component_MusicXml
{
    [ModelType("complexType")]
    public class Part
    {
        public string Id;
        public List<Measure> Measures;

        public Part(XElement root)
        {
            Id = XmlHelper.AtrStr(root, "id");
            Measures = root.Elements("measure").Select(e => new Measure(e)).ToList();
        }
    }
}
