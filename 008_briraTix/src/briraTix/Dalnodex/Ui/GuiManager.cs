/*
 * Acts as the central UI controller. At wake it collects the scene's panels, then opens and closes
 * them while tracking the order they were activated, and sends the back key to the newest open
 * panel that accepts it. Start runs Setup on every panel before showing the login screen. A
 * coroutine polls the connection on an interval and passes each result to the listening panels.
 * The no-connection message is shown only once until the connection returns. Event bus messages
 * trigger the displayed messages and the switch to the main screen after login, which can also
 * show the fraud notice once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using briraTix.Dalnodex.DataAccess;
using briraTix.Dalnodex.Enum;
using briraTix.Dalnodex.Events;
using briraTix.Dalnodex.Events.Models;
using briraTix.Dalnodex.Models;
using briraTix.Dalnodex.Utilities;
using UnityEngine;

namespace briraTix.Dalnodex.Ui
{
	/// <summary>
	/// Knows the scene's panels (the BasePanels under it) by their Type and opens and closes them; sends the back key to
	/// the panel on top, checks the connection on an interval for the panels, and shows the app's messages.
	/// </summary>
	public class GuiManager : MonoBehaviourSingleton<GuiManager>, IEventListener<OnSendDisplayableMessage>, IEventListener<OnUserLoginSuccessOpenMainPanel>
	{
		[SerializeField]
		private LayoutChooser layout;

		/// <summary>
		/// One panel per PanelType. If two child panels share a type, the first found in Awake is
		/// kept and the other is never reached through this manager.
		/// </summary>
		private readonly Dictionary<PanelType, BasePanel> panels = new Dictionary<PanelType, BasePanel>();
		/// <summary>
		/// Panels in the order they were last activated, with the newest at the end. Closing a
		/// panel removes it, and reactivating it moves it back to the end.
		/// </summary>
		private readonly List<BasePanel> openOrder = new List<BasePanel>();
		/// <summary>
		/// Seconds between connection checks; ResetInternetLoopAndSetInterval replaces this value.
		/// </summary>
		private float internetCheckInterval = 20f;
		private Coroutine internetLoop;
		/// <summary>
		/// Keeps LostInternetConnection from showing the no-connection message twice; InternetLoop
		/// clears it once a check finds the connection up.
		/// </summary>
		private bool lostConnectionShown;

		/// <summary>
		/// Falls back to the first LayoutChooser among the children, inactive ones included, and
		/// caches the result in the field.
		/// </summary>
		public LayoutChooser Layout { get { return layout != null ? layout : (layout = GetComponentInChildren<LayoutChooser>(true)); } }

		public UserProfile UserProfile { get; set; }

		/// <summary>
		/// Starts true, so code that asks before the first check assumes a connection.
		/// </summary>
		public bool IsInternetUp { get; private set; } = true;

		public bool HasDisplayedFraudulentPanelAlready { get; set; }

		protected override void Awake()
		{
			base.Awake();
			// Passing true includes inactive children, so panels that start closed are registered
			// too.
			foreach (var panel in GetComponentsInChildren<BasePanel>(true))
			{
				if (!panels.ContainsKey(panel.Type))
				{
					panels.Add(panel.Type, panel);
				}
			}
			EventBus.Instance.Subscribe(this);
		}

		private void Start()
		{
			// Setup runs on every child panel, including duplicates left out of the dictionary,
			// before the login panel opens.
			foreach (var panel in GetComponentsInChildren<BasePanel>(true))
			{
				panel.Setup();
			}
			ActivateExclusivePanel(PanelType.Login);
			ResetInternetLoopAndSetInterval(internetCheckInterval);
		}

		private void OnDestroy()
		{
			EventBus.Instance.Unsubscribe(this);
		}

		private void Update()
		{
			if (Input.GetKeyDown(KeyCode.Escape))
			{
				ActivateEscape();
			}
		}

		public T GetPanel<T>(PanelType type) where T : BasePanel
		{
			BasePanel panel;
			// Null when no panel has that type or when the panel is not a T.
			return panels.TryGetValue(type, out panel) ? panel as T : null;
		}

		public bool IsPanelActive(PanelType type)
		{
			var panel = GetPanel<BasePanel>(type);
			return panel != null && panel.IsActive;
		}

		public void ActivatePanel(bool active, PanelType type)
		{
			var panel = GetPanel<BasePanel>(type);
			if (panel == null)
			{
				return;
			}
			if (active)
			{
				// Remove then Add moves an already listed panel to the end, so it becomes the
				// back-key target again.
				openOrder.Remove(panel);
				openOrder.Add(panel);
				if (!panel.IsActive)
				{
					// Open runs only for a panel that is not yet active, so reactivating a panel
					// does not reopen it.
					panel.Open();
				}
			}
			else if (panel.IsActive || panel.gameObject.activeSelf)
			{
				// A panel counts as open here if it reports active or its GameObject is active, so
				// one that is only partly shown is still closed.
				openOrder.Remove(panel);
				panel.Close();
			}
		}

		public void ActivateExclusivePanel(params PanelType[] types)
		{
			// Only panels marked EXCLUSIVE that are not named are closed; panels of other
			// exhibition types keep their state.
			foreach (var panel in panels.Values.ToList())
			{
				if (!types.Contains(panel.Type) && panel.exibitionType == PanelExibitionType.EXCLUSIVE)
				{
					ActivatePanel(false, panel.Type);
				}
			}
			// Named panels open in the given order, so the last one named ends up at the top of
			// openOrder. For example, with MainPanel then MenuPanel, the menu panel is tried first
			// for the back key.
			foreach (var type in types)
			{
				ActivatePanel(true, type);
			}
		}

		public void ActivateEscape()
		{
			// Searches from the end for the newest panel that is still active and implements
			// escape. Panels without the interface are skipped, so back reaches one lower down. If
			// none qualifies, nothing happens.
			var top = openOrder.LastOrDefault(p => p.IsActive && p is EscapePossibleInterface);
			if (top != null)
			{
				((EscapePossibleInterface)top).Escape();
			}
		}

		public void OnBackButton()
		{
			// While the main panel is active it handles back itself, even when another panel sits
			// above it in openOrder.
			var mainPanel = GetPanel<MainPanel>(PanelType.MainPanel);
			if (mainPanel != null && mainPanel.IsActive)
			{
				mainPanel.OnBackButton();
			}
			else
			{
				ActivateEscape();
			}
		}

		public void ShowLanguagePopup(Dictionary<string, bool> languages, Action<Dictionary<string, bool>> onClosed)
		{
			var popup = GetPanel<LanguagePopup>(PanelType.Languages);
			if (popup != null)
			{
				// The popup gets its data and close callback before it is opened.
				popup.Show(languages, onClosed);
				ActivatePanel(true, PanelType.Languages);
			}
		}

		public void ResetInternetLoopAndSetInterval(float seconds)
		{
			internetCheckInterval = seconds;
			if (internetLoop != null)
			{
				// Stopping the old coroutine keeps a single loop running.
				StopCoroutine(internetLoop);
			}
			// The new loop checks at once, then waits the new interval.
			internetLoop = StartCoroutine(InternetLoop());
		}

		private IEnumerator InternetLoop()
		{
			while (true)
			{
				IsInternetUp = DataManager.Instance.VerifyInternetConnection();
				// Clears the shown flag when the connection is up, so the next loss shows the
				// message again; while the connection is down the flag keeps its value.
				lostConnectionShown &= !IsInternetUp;
				// Every panel implementing the interface hears the result of every check, not only
				// changes.
				foreach (var panel in panels.Values.OfType<InternetConnectionPanelInterface>().ToList())
				{
					panel.InternetConnectionStatusChanged(IsInternetUp);
				}
				yield return new WaitForSeconds(internetCheckInterval);
			}
		}

		public void LostInternetConnection()
		{
			// Marks the connection down at once without waiting for a check; the next loop pass
			// can set it back to true.
			IsInternetUp = false;
			if (!lostConnectionShown)
			{
				lostConnectionShown = true;
				ShowMessage(DisplayableMessage.NoConnection, null, null);
			}
		}

		void IEventListener<OnSendDisplayableMessage>.HandleEvent(OnSendDisplayableMessage message)
		{
			ShowMessage(message.TheMessage, message.Data, message.CallBack);
		}

		void IEventListener<OnUserLoginSuccessOpenMainPanel>.HandleEvent(OnUserLoginSuccessOpenMainPanel message)
		{
			ActivateExclusivePanel(PanelType.MainPanel, PanelType.MenuPanel);
			// The fraud notice appears at most once per manager, and only when a profile has been
			// set and carries the fraud flag.
			if (UserProfile != null && UserProfile.FraudFlag && !HasDisplayedFraudulentPanelAlready)
			{
				HasDisplayedFraudulentPanelAlready = true;
				FraudPanel.Show(null, MessageText(DisplayableMessage.FraudDetectedError));
			}
		}

		private static void ShowMessage(DisplayableMessage message, string data, Action callback)
		{
			// None shows nothing, and its callback is never called.
			if (message != DisplayableMessage.None)
			{
				// Any extra data goes on a new line under the message text.
				ModalPanel.Show(null, string.IsNullOrEmpty(data) ? MessageText(message) : MessageText(message) + "\n" + data, callback);
			}
		}

		private static string MessageText(DisplayableMessage message)
		{
			// Inserts a space between each lower-case letter and the upper-case letter after it.
			// It then keeps the first letter, lower-cases the rest and adds a full stop, so
			// NoConnection gives "No connection.".
			string words = Regex.Replace(message.ToString(), "(?<=[a-z])(?=[A-Z])", " ");
			return words.Substring(0, 1) + words.Substring(1).ToLowerInvariant() + ".";
		}
	}
}
