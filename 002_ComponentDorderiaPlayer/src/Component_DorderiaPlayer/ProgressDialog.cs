/*
 * Escape does what the progress panel's base Escape does, then reports the key as handled.
 */
using briraTix.Dalnodex.Ui;

namespace Component_DorderiaPlayer
{
	public class ProgressDialog : ModalProgressPanel
	{
		public new bool Escape()
		{
			base.Escape();
			return true;
		}
	}
}
