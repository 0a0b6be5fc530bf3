// Stand-in for Unity's UnityEngine.UI.Dropdown: the option list and the chosen index.
using System.Collections.Generic;

namespace UnityEngine.UI
{
	public class Dropdown : Selectable
	{
		[SerializeField] int m_Value;
		[SerializeField] List<string> m_Options = new List<string>();

		public int value
		{
			get { return m_Value; }
			// Unlike Unity, setting value raises no onValueChanged.
			set
			{
				if (m_Options.Count > 0)
				{
					m_Value = Mathf.Clamp(value, 0, m_Options.Count - 1);
				}
			}
		}

		public void AddOptions(List<string> options)
		{
			m_Options.AddRange(options);
		}

		public void ClearOptions()
		{
			m_Options.Clear();
			m_Value = 0;
		}
	}
}
