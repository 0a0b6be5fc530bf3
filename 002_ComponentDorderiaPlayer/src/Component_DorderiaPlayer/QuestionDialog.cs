/*
 * A yes/no panel whose Escape reports the key as handled. The three-argument Show passes null for
 * the base's two extra arguments.
 */
using System;
using briraTix.Dalnodex.Ui;

namespace Component_DorderiaPlayer
{
	public class QuestionDialog : ModalYesNoPanel
	{
		public new bool Escape()
		{
			base.Escape();
			return true;
		}

		public void Show(string title, string text, Action<bool> callback) => Show(title, text, null, null, callback);
	}
}
