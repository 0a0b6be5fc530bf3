/*
 * Base node that reads its element's text as an integer Value.
 */
using System.Xml.Linq;

namespace Component_MusicXml {
public abstract class IntNode : Empty
{
	public int Value;

	public IntNode( XElement root ) : base( root )
	{
		this.Value = (int)root;
	}
}
}
