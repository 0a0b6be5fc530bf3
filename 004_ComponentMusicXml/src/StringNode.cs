/*
 * Base node holding an element's text, or text passed in directly through Empty's parameterless
 * constructor.
 */
using System;
using System.Xml.Linq;

namespace Component_MusicXml {
public abstract class StringNode : Empty
{
	public string Value;

	public StringNode( XElement root ) : base( root )
	{
		try
		{
			Value = (string)root;
		}
		catch( Exception exception )
		{
			Value = string.Empty;
		}
	}

	public StringNode( string text )
	{
		Value = text;
	}
}
}
