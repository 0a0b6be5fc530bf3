/*
 * Pairs a chord name string with a float displacement position.
 */
namespace Component_MusicView.Notation
{
	public class MusicNotationHarmony
	{
		public string Chord;
		public float Displacement;
	}
}
