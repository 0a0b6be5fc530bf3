/*
 * GuiManager sends the back key to the most recently activated open panel that implements this.
 */
namespace briraTix.Dalnodex.Ui
{
	public interface EscapePossibleInterface
	{
		void Escape();
	}
}
