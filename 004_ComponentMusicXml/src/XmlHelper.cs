/*
 * Extension methods that read typed values from an XElement's attributes and child elements. Most
 * kinds come in a required form that converts directly and throws on missing or invalid input.
 * Each also has an Opt form that returns null when the attribute or element is absent. Enum
 * readers go through TextEnum, and object readers hand the node to a factory delegate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Component_MusicXml {
public static class XmlHelper
{
	public static T AtrEnum<T>( this XElement root, string name ) where T : struct
	{
		// A missing attribute converts to null, which TextEnum.Parse rejects by throwing; unknown
		// text throws as well.
		return TextEnum<T>.Parse( (string)root.Attribute( name ) );
	}

	public static T? AtrEnumOpt<T>( this XElement root, string name ) where T : struct
	{
		var attribute = root.Attribute( name );
		// Text that is present but unrecognised gives null, the same as absence.
		return attribute != null ? TextEnum<T>.TryParse( (string)attribute ) : null;
	}

	public static float AtrFlt( this XElement root, string name )
	{
		// The explicit XAttribute conversion throws ArgumentNullException when the attribute is
		// missing and FormatException on bad text.
		return (float)root.Attribute( name );
	}

	public static float? AtrFltOpt( this XElement root, string name )
	{
		var attribute = root.Attribute( name );
		// A present but malformed value still throws; only absence yields null.
		return attribute != null ? (float)attribute : null;
	}

	public static int AtrInt( this XElement root, string name )
	{
		return (int)root.Attribute( name );
	}

	public static int? AtrIntOpt( this XElement root, string name )
	{
		var attribute = root.Attribute( name );
		return attribute != null ? (int)attribute : null;
	}

	public static T AtrObjOpt<T>( this XElement root, string name, Func<XAttribute, T> create ) where T : class
	{
		var attribute = root.Attribute( name );
		// The factory is called only when the attribute exists.
		return attribute != null ? create( attribute ) : null;
	}

	public static string AtrStr( this XElement root, string name )
	{
		return (string)root.Attribute( name );
	}

	public static string AtrStrOpt( this XElement root, string name )
	{
		var attribute = root.Attribute( name );
		return attribute != null ? (string)attribute : null;
	}

	public static T ElmEnum<T>( this XElement root, string name ) where T : struct
	{
		return TextEnum<T>.Parse( (string)root.Element( name ) );
	}

	public static T? ElmEnumOpt<T>( this XElement root, string name ) where T : struct
	{
		var element = root.Element( name );
		return element != null ? TextEnum<T>.TryParse( (string)element ) : null;
	}

	public static float ElmFlt( this XElement root, string name )
	{
		return (float)root.Element( name );
	}

	public static float? ElmFltOpt( this XElement root, string name )
	{
		var element = root.Element( name );
		return element != null ? (float)element : null;
	}

	public static int ElmInt( this XElement root, string name )
	{
		// Converting a missing element to int throws ArgumentNullException.
		return (int)root.Element( name );
	}

	public static int? ElmIntOpt( this XElement root, string name )
	{
		var element = root.Element( name );
		return element != null ? (int)element : null;
	}

	public static T[] ElmListObj<T>( this XElement root, Func<XElement, T> create, bool removeNull )
	{
		// Reads every child element, whatever its name. removeNull drops null factory results and
		// keeps the others in order, and ToArray runs the factory once per child.
		IEnumerable<T> enumerable = root.Elements().Select( create );
		if( removeNull )
		{
			enumerable = enumerable.Where( e => e != null );
		}
		return enumerable.ToArray();
	}

	public static T[] ElmListObj<T>( this XElement root, string name, Func<XElement, T> create, bool removeNull = false )
	{
		// Only children with this name are read, in document order.
		IEnumerable<T> enumerable = root.Elements( name ).Select( create );
		if( removeNull )
		{
			enumerable = enumerable.Where( e => e != null );
		}
		return enumerable.ToArray<T>();
	}

	/// <summary>
	/// Each string is the element's full text, with nested descendant text joined together.
	/// </summary>
	public static string[] ElmListStr( this XElement root, string name ) => root.Elements( name ).Select( e => (string)e ).ToArray();

	public static T ElmObj<T>( this XElement root, string name, Func<XElement, T> create ) where T : class
	{
		// The factory receives null when the element is absent, so it must handle that case
		// itself.
		return create( root.Element( name ) );
	}

	public static T ElmObjOpt<T>( this XElement root, string name, Func<XElement, T> create ) where T : class
	{
		XElement xelement = root.Element( name );
		return xelement != null ? create( xelement ) : null;
	}

	public static string ElmStr( this XElement root, string name )
	{
		// A missing element converts to null here, so this returns the same as ElmStrOpt.
		return (string)root.Element( name );
	}

	public static string ElmStrOpt( this XElement root, string name )
	{
		var element = root.Element( name );
		return element != null ? (string)element : null;
	}
}
}
