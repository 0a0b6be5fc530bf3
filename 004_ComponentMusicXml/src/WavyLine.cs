/*
 * Reads a wavy line's optional number, null when absent, and its required start, stop or continue
 * type.
 */
using System.Xml.Linq;

namespace Component_MusicXml
{
    [ModelType("complexType")]
    public class WavyLine
    {
        public int? Number;
        public StartStopContinue Type;

        public WavyLine(XElement root)
        {
            Number = XmlHelper.AtrIntOpt(root, "number");
            Type = XmlHelper.AtrEnum<StartStopContinue>(root, "type");
        }
    }
}
