using System.Collections.Generic;
using briraTix.Dalnodex.Utilities;
using UnityEngine;
using UnityEngine.UI;

namespace briraTix.Dalnodex.Ui
{
	/// <summary>
	/// Loading label over the main menu, shown while any group ID still has a label up; an empty ID hides a label for every group.
	/// </summary>
	public class LoadingOverlay : MonoBehaviourSingleton<LoadingOverlay>
	{
		private const string DefaultLabel = "Loading";

		[SerializeField]
		private GameObject content;

		[SerializeField]
		private Text label;

		private readonly List<KeyValuePair<string, string>> shown = new List<KeyValuePair<string, string>>();

		protected override void Awake()
		{
			base.Awake();
			Refresh();
		}

		public void Show(string id)
		{
			Show(id, DefaultLabel);
		}

		public void Show(string id, string text)
		{
			var key = new KeyValuePair<string, string>(id ?? string.Empty, text);
			if (!shown.Contains(key))
			{
				shown.Add(key);
			}
			Refresh();
		}

		public void Hide(string id)
		{
			shown.RemoveAll(k => k.Key == (id ?? string.Empty));
			Refresh();
		}

		public void Hide(string id, string text)
		{
			shown.RemoveAll(k => (string.IsNullOrEmpty(id) || k.Key == id) && k.Value == text);
			Refresh();
		}

		private void Refresh()
		{
			content.SetActive(shown.Count > 0);
			if (shown.Count > 0)
			{
				label.text = shown[shown.Count - 1].Value;
			}
		}
	}
}
