/*
 * Builds pedal markings. CreateSprite uses the pedal-on glyph for Start and the off glyph for
 * every other type, at 0.65 scale at the origin. IsPedal accepts a direction only when its first
 * direction type is a Pedal of type Start or Stop.
 */
using Component_MusicXml;
using Component_Vector;

using UnityEngine;

namespace Component_Gakufu
{
    public class PedalView : VectorGroup
    {
        private const float Scale = 0.65f;

        public static VectorSprite CreateSprite(MusicFont musicFont, Pedal pedal)
        {
            Sprite sprite = pedal.Type == StartStopChangeContinue.Start
                                ? musicFont.Pedals.PedalOnSprite
                                : musicFont.Pedals.PedalOffSprite;

            return new VectorSprite(sprite, Vector2.zero, Scale);
        }


        public static bool IsPedal(Direction directionsInformationDirection)
        {
            var pedal = directionsInformationDirection.DirectionTypes[ 0 ] as Pedal;

            return pedal != null
                   && (pedal.Type == StartStopChangeContinue.Start || pedal.Type == StartStopChangeContinue.Stop);
        }
    }
}
