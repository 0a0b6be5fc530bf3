/*
 * Tests VectorCanvas mesh output and VectorGroup alignment directly, without a scene fixture.
 * Sharing the PlayerLoop collection keeps these tests from running at the same time as others in
 * it.
 */
using Component_Vector;
using UnityEngine;
using Xunit;

namespace briraTix.Tests
{
	[Collection("PlayerLoop")]
	public class VectorTests
	{
		[Fact]
		public void ItemsAddedToACanvasComeOutAsVerticesAndTriangles()
		{
			var white = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
			var canvas = new GameObject("canvas").AddComponent<VectorCanvas>();
			canvas.Initialize(white, new Color32(0, 0, 0, 255));
			canvas.Add(VectorLine.Horizontal(new Vector2(0, 0), new Vector2(100, 0), 2f));
			canvas.Add(new VectorSprite(white, new Vector2(10, 10)));
			canvas.Invalidate();

			// Two items giving 8 vertices and 12 indices fits one quad per item, with 4 vertices
			// and 2 triangles each.
			Assert.Equal(8, canvas.mesh.currentVertCount);
			Assert.Equal(12, canvas.mesh.currentIndexCount);
			var vertex = new UIVertex();
			canvas.mesh.PopulateUIVertex(ref vertex, 0);
			// The first vertex should carry the color passed to Initialize.
			Assert.Equal(new Color32(0, 0, 0, 255), vertex.color);
		}

		[Fact]
		public void AlignLeftKeepsTheGroupsBoundsOnItsItems()
		{
			var group = new VectorGroup { Position = new Vector2(100, 100) };
			group.Items.Add(new VectorSprite(Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f)), new Vector2(10, -20)));
			group.SizeToFit();
			group.AlignLeft();

			Assert.Equal(new Vector2(108, 78), new Vector2(group.Left, group.Top));
			// The group's top-left must equal its position plus the first item's top-left offset.
			Assert.Equal(new Vector2(group.Left, group.Top), group.Position + new Vector2(group.Items[0].Left, group.Items[0].Top));
		}
	}
}
