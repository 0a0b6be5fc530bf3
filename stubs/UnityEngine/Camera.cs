// Stand-in for Unity's UnityEngine.Camera (passed through; nothing is rendered).
namespace UnityEngine
{
	public sealed class Camera : Behaviour
	{
		public static Camera main { get { return FindObjectOfType<Camera>(); } }
		public float orthographicSize { get; set; } = 5f;
		public bool orthographic { get; set; }
		public Color backgroundColor { get; set; }
		public Vector3 WorldToScreenPoint(Vector3 position) { return position; }
		public Vector3 ScreenToWorldPoint(Vector3 position) { return position; }
	}
}
