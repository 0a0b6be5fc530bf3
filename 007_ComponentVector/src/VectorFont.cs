/*
 * A ScriptableObject font that maps characters to glyph sprites, advance factors and kerning
 * pairs, with another font as fallback through inherits. OnAfterDeserialize copies the serialized
 * entries into two lookup dictionaries. Each lookup tries its own tables, then recurses into
 * inherits, and finally returns a default: advance 1, kerning 0, no sprite. MeasureText follows
 * the same advance and kerning steps as VectorRenderer.DrawText, so measured width matches drawn
 * width.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Component_Vector
{
    [CreateAssetMenu]
    public class VectorFont : ScriptableObject, ISerializationCallbackReceiver
    {
        /// <summary>
        /// These caches are rebuilt only in OnAfterDeserialize, so edits to entries at runtime are
        /// not seen by lookups until the next deserialization.
        /// </summary>
        [System.NonSerialized]
        readonly Dictionary<char, float> advances = new Dictionary<char, float>();
        [System.NonSerialized]
        readonly Dictionary<char, Sprite> sprites = new Dictionary<char, Sprite>();

        [SerializeField]
        public Entry[] entries;

        [SerializeField]
        public VectorFont inherits;

        [SerializeField]
        public Kern[] kerns;

        public float GetAdvance(char current)
        {
            float result;

            if (advances.TryGetValue(current, out result))
            {
                return result;
            }

            // The advance is a factor of the glyph's scaled width, and 1 means the full width.
            return inherits != null ? inherits.GetAdvance(current) : 1.0f;
        }

        public float GetKerning(char current, char next)
        {
            // This is a linear scan in which the first matching pair wins; kerns must not be null.
            foreach (Kern k in kerns)
            {
                if (k.From == current && k.To == next)
                {
                    return k.Amount;
                }
            }

            return inherits != null ? inherits.GetKerning(current, next) : 0.0f;
        }

        public Sprite GetSprite(char current)
        {
            Sprite result;

            if (sprites.TryGetValue(current, out result))
            {
                return result;
            }

            return inherits != null ? inherits.GetSprite(current) : null;
        }

        public float MeasureText(string text, float scale = 1.0f)
        {
            float width, height, offsetY;

            MeasureText(text, scale, out width, out height, out offsetY);

            return width;
        }

        /// <summary>
        /// Width is the pen travel in total. height spans from the highest glyph top to the lowest
        /// glyph bottom around the pivot line. offsetY is the distance from that top down to the
        /// pivot line.
        /// </summary>
        public void MeasureText(string text, float scale, out float width, out float height, out float offsetY)
        {
            width = 0.0f;
            height = 0.0f;
            offsetY = 0.0f;

            if (text == null)
            {
                return;
            }

            float maxY = 0.0f;
            float minY = 0.0f;
            float x = 0.0f;

            // Characters with no sprite are skipped completely. Spaces and tabs advance the pen
            // but never change the height.
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                Sprite s = GetSprite(c);

                if (s == null)
                {
                    continue;
                }

                Vector2 size = s.GetSize() * scale;

                if (c == ' ' || c == '\t')
                {
                    x += GetAdvance(c) * size.x;
                    continue;
                }

                Vector2 anchor = s.GetAnchor();

                // With the anchor measured from the top, low is the glyph top relative to the
                // pivot and high is its bottom. A glyph 10 tall with its pivot 2 above the bottom
                // gives low -8 and high 2, so height is 10 and offsetY is 8.
                float low = -size.y * anchor.y;

                if (low < minY)
                {
                    minY = low;
                }

                float high = size.y * (1.0f - anchor.y);

                if (high > maxY)
                {
                    maxY = high;
                }

                x += GetAdvance(c) * size.x;

                if (i < text.Length - 1)
                {
                    // Kerning is scaled by the current glyph's width and is applied even if the
                    // next character has no sprite. Widths 10 and 12 with advance 1 and kerning
                    // -0.1 give 10 - 1 + 12 = 21.
                    x += GetKerning(c, text[i + 1]) * size.x;
                }
            }

            width = x;
            offsetY = -minY;
            height = maxY - minY;
        }

        public void OnAfterDeserialize()
        {
            sprites.Clear();
            advances.Clear();

            // entries must not be null. A later entry with the same character overwrites an
            // earlier one.
            foreach (Entry entry in entries)
            {
                sprites[entry.Character] = entry.Sprite;

                // A zero advance is not stored, so the lookup falls through to inherits or to the
                // default of 1.
                if (!Mathf.Approximately(entry.Advance, 0.0f))
                {
                    advances[entry.Character] = entry.Advance;
                }
            }
        }

        public void OnBeforeSerialize()
        {
        }

        /// <summary>
        /// Every entry whose sprite has this name is updated, but only in the serialized array; the
        /// advances cache stays as it was.
        /// </summary>
        public void SetAdvanceOfEntryWithSpriteName(string spriteName, float advance)
        {
            for (int i = 0; i < entries.Length; i++)
            {
                if (entries[i].Sprite != null && entries[i].Sprite.name == spriteName)
                {
                    entries[i].Advance = advance;
                }
            }
        }

        [System.Serializable]
        public struct Entry
        {
            public char Character;
            public Sprite Sprite;
            public float Advance;
        }

        [System.Serializable]
        public struct Kern
        {
            public char From;
            public char To;
            public float Amount;
        }
    }
}
