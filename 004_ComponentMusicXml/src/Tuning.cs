/*
 * Reads one string tuning: a required step and octave, and an optional alter that defaults to 0
 * and is truncated to an integer.
 */
using System.Xml.Linq;

namespace Component_MusicXml {
[ModelType( "group" )]
public class Tuning
{
	public int TuningAlter;
	public int TuningOctave;
	public Step TuningStep;

	public Tuning( XElement root )
	{
		this.TuningStep = root.ElmEnum<Step>( "tuning-step" );
		this.TuningAlter = (int)( root.ElmFltOpt( "tuning-alter" ) ?? 0.0f );
		this.TuningOctave = root.ElmInt( "tuning-octave" );
	}
}
}
