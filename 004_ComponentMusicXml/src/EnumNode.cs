/*
 * Base node that reads an element's text as enum T through TextEnum, using default(T) when the
 * text is missing or unknown.
 */
using System;
using System.Xml.Linq;

namespace Component_MusicXml {
public abstract class EnumNode<T> : Empty where T : struct
{
	public T Value;

	protected EnumNode( XElement root ) : base( root )
	{
		try
		{
			this.Value = TextEnum<T>.TryParse( (string)root, default );
		}
		catch( Exception exception )
		{
			this.Value = default;
		}
	}
}
}
