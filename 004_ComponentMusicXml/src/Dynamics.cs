/*
 * Dynamics element: print-style-align attributes go into PrintStyleAlign, and each child becomes
 * an object, a PlacementText for other-dynamics and an Empty for any other marking.
 */
using System.Xml.Linq;

namespace Component_MusicXml
{
    [ModelType("complexType")]
    public class Dynamics
    {
        public readonly object[] Values;
        public Position PrintStyleAlign;

        public Dynamics(XElement root)
        {
            PrintStyleAlign = AttributeGroups.PrintStyleAlign(root);
            Values = XmlHelper.ElmListObj<object>(root, e => e.Name.LocalName == "other-dynamics" ? new PlacementText(e) : new Empty(e), true);
        }
    }
}
