/*
 * Wraps each VertexHelperExtensions drawing call in a closure whose arguments are fixed when the
 * command is made. A list of commands can therefore be kept and replayed on any VertexHelper
 * through Execute. The constructor is private, so commands come only from the factory methods, and
 * each factory method mirrors the parameters of one extension method.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Component_MusicView.Helpers
{
    /// <summary>
    /// One recorded drawing call, replayed into the mesh each time it is rebuilt.
    /// </summary>
    public class RenderCommand
    {
        readonly Action<VertexHelper> draw;

        RenderCommand(Action<VertexHelper> draw)
        {
            this.draw = draw;
        }

        public void Execute(VertexHelper vh)
        {
            draw(vh);
        }

        public static RenderCommand DrawLineH(Vector2 start, float width, float thickness, Color color, Sprite sprite)
        {
            // Vector2, float and Color are structs, so their values are copied into the closure.
            // The sprite is a reference, so a replay draws whatever that object holds at replay
            // time.
            return new RenderCommand(vh => vh.DrawLineH(start, width, thickness, color, sprite));
        }

        public static RenderCommand DrawLineSlantedH(Vector2 start, Vector2 end, float thickness, Color color, Sprite sprite)
        {
            return new RenderCommand(vh => vh.DrawLineSlantedH(start, end, thickness, color, sprite));
        }

        public static RenderCommand DrawLineV(Vector2 start, float height, float thickness, Color color, Sprite sprite)
        {
            return new RenderCommand(vh => vh.DrawLineV(start, height, thickness, color, sprite));
        }

        public static RenderCommand DrawSprite(Sprite sprite, Vector2 position, Vector2 size, Color color)
        {
            return new RenderCommand(vh => vh.DrawSprite(sprite, position, size, color));
        }

        public static RenderCommand DrawSpriteFlipV(Sprite sprite, Vector2 position, Vector2 size, Color color)
        {
            return new RenderCommand(vh => vh.DrawSpriteFlipV(sprite, position, size, color));
        }

        public static RenderCommand DrawTie(Vector2 start, float width, float height, int direction, int thickness, Color color, Sprite sprite)
        {
            return new RenderCommand(vh => vh.DrawTie(start, width, height, direction, thickness, color, sprite));
        }
    }
}
