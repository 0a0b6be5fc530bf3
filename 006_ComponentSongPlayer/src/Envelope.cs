namespace Component_SongPlayer
{
    /// <summary>
    /// ADSR envelope; rates count Process calls.
    /// </summary>
    public class Envelope : global::NAudio.Dsp.EnvelopeGenerator
    {
    }
}
