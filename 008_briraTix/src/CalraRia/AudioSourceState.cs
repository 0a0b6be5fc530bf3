/*
 * Audio source states; FREE is the only member and the zero value.
 */
namespace CalraRia
{
    public enum AudioSourceState
    {
        FREE
    }
}
