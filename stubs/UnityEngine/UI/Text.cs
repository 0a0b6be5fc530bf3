// Stand-in for Unity's UnityEngine.UI.Text: the string and font size; measuring goes through TextGenerator.
namespace UnityEngine.UI
{
	public class Text : MaskableGraphic
	{
		[SerializeField] string m_Text = "";
		[SerializeField] int m_FontSize = 14;

		public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }

		public int fontSize { get { return m_FontSize; } set { m_FontSize = value; } }

		public TextGenerationSettings GetGenerationSettings(Vector2 extents)
		{
			return new TextGenerationSettings { fontSize = fontSize };
		}
	}
}
