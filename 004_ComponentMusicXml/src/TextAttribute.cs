/*
 * Maps enum values to and from their XML text. A TextAttribute on an enum field supplies the text;
 * a field without one uses its own name. TextEnum<T> builds both dictionaries once per T, by
 * reflection over T's public static fields. It offers a throwing Parse and ToString, and TryParse
 * forms that return null or a given default.
 */
using System;
using System.Linq;

namespace Component_MusicXml {
public class TextAttribute : Attribute
{
	public readonly string Text;

	public TextAttribute( string text )
	{
		Text = text;
	}
}

//────────────────

public static class TextEnum<T> where T : struct
{
	public static T Parse( string text )
	{
		// Null text throws ArgumentNullException and unknown text throws KeyNotFoundException.
		return Converter.TextToValue[text];
	}

	public static string ToString( T value )
	{
		return Converter.ValueToText[value];
	}

	public static T? TryParse( string text )
	{
		if( string.IsNullOrEmpty( text ) ) return null;

		return Converter.TextToValue.ContainsKey( text ) ? (T?)Converter.TextToValue[text] : null;
	}

	public static T TryParse( string text, T defaultValue )
	{
		if( string.IsNullOrEmpty( text ) ) return defaultValue;

		return Converter.TextToValue.ContainsKey( text ) ? (T)Converter.TextToValue[text] : defaultValue;
	}

	static class Converter
	{
		public static readonly System.Collections.Generic.Dictionary<string, T> TextToValue;
		public static readonly System.Collections.Generic.Dictionary<T, string> ValueToText;

		static Converter()
		{
			TextToValue = new System.Collections.Generic.Dictionary<string, T>();
			ValueToText = new System.Collections.Generic.Dictionary<T, string>();

			System.Reflection.FieldInfo[] fieldInfos = typeof( T ).GetFields( System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static );
			for( int i = 0; i < fieldInfos.Length; i++ )
			{
				System.Reflection.FieldInfo fieldInfo = fieldInfos[i];
				T value = (T)fieldInfo.GetValue( null );

				TextAttribute textAttribute = fieldInfo.GetCustomAttributes( typeof( TextAttribute ), false ).FirstOrDefault() as TextAttribute;
				string text = textAttribute != null ? textAttribute.Text : value.ToString();

				// If two fields share a text, the later field wins here. Enum aliases with equal
				// values keep the later field's text.
				TextToValue[text] = value;
				ValueToText[value] = text;
			}
		}
	}
}
}
