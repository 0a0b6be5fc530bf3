/*
 * Provides a tap marking: CreateSprite puts the right-hand tap sprite at the origin at 0.8 scale,
 * and IsTap matches exactly one text. The constructor adds no items.
 */
using Component_Vector;
using UnityEngine;

namespace Component_Gakufu
{
    public class TapView : VectorGroup
    {
        private const float Scale = 0.8f;

        public TapView()
        {
        }

        public static VectorSprite CreateSprite(MusicFont musicFont)
        {
            Vector2 position = new Vector2(0, 0);

            Sprite tapSprite = musicFont.Notations.RightHandTapSprite;

            return new VectorSprite(tapSprite, position, Scale);
        }

        public static bool IsTap(string text)
        {
            return text == "Closed/mute below";
        }
    }
}
