/*
 * GuiManager passes each periodic connection check result to panels implementing this.
 */
namespace briraTix.Dalnodex.Ui
{
	public interface InternetConnectionPanelInterface
	{
		void InternetConnectionStatusChanged(bool p_isInternetUp);
	}
}
