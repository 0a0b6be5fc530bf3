/*
 * A UI Graphic whose mesh is built from an ordered list of VectorItems. OnPopulateMesh stores the
 * VertexHelper in a field, clears it, and calls Render on each item with the rect's xMin/yMax
 * corner as the parent position. Items call back into the internal Render methods, which forward
 * to VectorRenderer using that stored helper, so those methods only work during OnPopulateMesh.
 * Changing the list does not redraw anything until Invalidate is called. Initialize supplies the
 * white sprite and the default colour.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Component_Vector
{
    // For vertex calculations, see https://assetstore.unity.com/packages/tools/integration/digital-ruby-line-sprite-37496

    public class VectorCanvas : Graphic
    {
        readonly List<VectorItem> items = new List<VectorItem>();
        Rect rect;
        /// <summary>
        /// This holds the helper of the most recent OnPopulateMesh and stays null before the first
        /// one.
        /// </summary>
        VertexHelper vertexHelper;
        Sprite white;

        public Color32 Color { get; set; }

        public List<VectorItem> Items { get { return items; } }

        public override Texture mainTexture
        {
            get
            {
                // The whole mesh is drawn with this one texture, so sprite UVs only map correctly
                // for sprites packed into the same texture as the white sprite.
                return (white == null) ? Graphic.s_WhiteTexture : white.texture;
            }
        }

        public Vector2 Size { get { return GetPixelAdjustedRect().size; } }

        public void Add(VectorItem item)
        {
            items.Add(item);
        }

        public void Clear()
        {
            items.Clear();
        }

        public void Initialize(Sprite white, Color32 color, Material canvasMaterial = null)
        {
            this.white = white;

            Color = color;
            // Raycasting is turned off so the canvas does not catch pointer events. The material
            // is only replaced when one is passed.
            raycastTarget = false;

            if (canvasMaterial != null)
            {
                material = canvasMaterial;
            }
        }

        public void Insert(int index, VectorItem item)
        {
            items.Insert(index, item);
        }

        public void Invalidate()
        {
            // This marks layout, vertices and material dirty, so the mesh is rebuilt and every
            // item is rendered again.
            SetAllDirty();
        }

        public void Remove(VectorItem item)
        {
            items.Remove(item);
        }

        // "spriteOverride" and "colorOverride" are used when eg. drawing a single item for UI; in that case we don't want to pollute the item list nor the parent canvas because the UI does never check for changes

        internal void RenderBezier(Vector2 p0, Vector2 p1, Vector2 p2, Vector2 p3, float thickness, Func<float, float> thicknessModifier = null, Sprite spriteOverride = null, Color32? colorOverride = null)
        {
            // A null colour override falls back to Color, and a null sprite override falls back to
            // the white sprite. The same pattern holds for every Render method below.
            VectorRenderer.DrawBezier(vertexHelper, p0, p1, p2, p3, thickness, thicknessModifier, (colorOverride == null) ? Color : colorOverride.Value, spriteOverride ?? white);
        }

        internal void RenderLine(Vector2 start, Vector2 end, Vector2 extrude, Sprite spriteOverride = null, Color32? colorOverride = null)
        {
            VectorRenderer.DrawLine(vertexHelper, start, end, extrude, (colorOverride == null) ? Color : colorOverride.Value, spriteOverride ?? white);
        }

        internal void RenderRectangle(Vector2 position, Vector2 size, Vector2 anchor, float? rotation = null, Color32? colorOverride = null)
        {
            // Always drawn with the white sprite, which gives a solid tinted rectangle.
            VectorRenderer.DrawSprite(vertexHelper, white, position, size, anchor, rotation, (colorOverride == null) ? Color : colorOverride.Value);
        }

        internal void RenderSprite(Sprite sprite, Vector2 position, Vector2 size, Vector2 anchor, float? rotation = null, Color32? colorOverride = null)
        {
            VectorRenderer.DrawSprite(vertexHelper, sprite, position, size, anchor, rotation, (colorOverride == null) ? Color : colorOverride.Value);
        }

        internal void RenderText(VectorFont font, string text, Vector2 position, float scale, Color32? colorOverride = null)
        {
            VectorRenderer.DrawText(vertexHelper, font, text, position, scale, (colorOverride == null) ? Color : colorOverride.Value);
        }

        protected override void OnPopulateMesh(VertexHelper v)
        {
            vertexHelper = v;
            // Clearing first matters because the renderers append at currentVertCount; without it,
            // stale vertices would remain.
            vertexHelper.Clear();

            rect = GetPixelAdjustedRect();

            Vector2 position = new Vector2(rect.xMin, rect.yMax);

            // List order is draw order, so later items are drawn over earlier ones.
            foreach (VectorItem i in items)
            {
                i.Render(this, position);
            }
        }

        protected override void Start()
        {
            base.Start();

            useLegacyMeshGeneration = false;
        }
    }
}
