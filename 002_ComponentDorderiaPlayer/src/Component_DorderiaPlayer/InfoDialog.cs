/*
 * A ModalPanel subclass that adds no members of its own.
 */
using briraTix.Dalnodex.Ui;

namespace Component_DorderiaPlayer
{
	public class InfoDialog : ModalPanel
	{
	}
}
