using EnhancedUI.EnhancedScroller;
using UnityEngine;
using UnityEngine.UI;

namespace briraTix.Dalnodex.Ui
{
	/// <summary>
	/// The main menu's scene parts for one screen shape; bar arrays are indexed by MainPanel.MainPanelState.
	/// </summary>
	public class MainMenuLayoutBase : MonoBehaviour
	{
		public EnhancedScroller body;
		public GameObject bottomLessonsPanel;
		public GameObject requestNoficationWarning;
		public GameObject[] bottomBarButtons;
		public GameObject[] bottomBarActivated;
		public LayoutElement bottomBarLayoutElement;
		public CustomDisplay noConnection;
		public Transform displayObjectParentHeader;
		public Transform displayObjectParentBottom;
	}
}
