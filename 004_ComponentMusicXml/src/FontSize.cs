/*
 * Reads a font size as a matching CSS keyword if there is one, or otherwise as an
 * invariant-culture number, leaving the other field null.
 */
namespace Component_MusicXml {
[ModelType( "simpleType" )]
public class FontSize
{
	public CssFontSize? Css;
	public float? Size;

	public FontSize( string value )
	{
		Css = TextEnum<CssFontSize>.TryParse( value );
		Size = Css == null ? float.Parse( value, System.Globalization.CultureInfo.InvariantCulture ) : (float?)null;
	}
}
}
