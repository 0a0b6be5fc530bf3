using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using briraTix.Dalnodex.Enum;
using briraTix.Dalnodex.Events;
using briraTix.Dalnodex.Ui;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace briraTix.Tests
{
	/// <summary>
	/// Screens built as the scene would hold them: objects made here, [SerializeField] references set by Wire.
	/// </summary>
	public class ScreensTests : IDisposable
	{
		const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Assembly App = typeof(GuiManager).Assembly;
		readonly GameObject scene = new GameObject("Scene");
		readonly GuiManager gui;

		public ScreensTests()
		{
			System.Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Path.Combine(Path.GetTempPath(), "briraTix-screens-" + System.Environment.ProcessId));
			if (!File.Exists(Path.Combine(Application.streamingAssetsPath, "Tabs3.sqdb")))
			{
				System.Environment.SetEnvironmentVariable("UNITY_STREAMING_ASSETS_PATH", ShippedAssetsPath());
			}
			scene.SetActive(false);
			gui = Add<GuiManager>(scene.transform);
		}

		public void Dispose()
		{
			foreach (var behaviour in scene.GetComponentsInChildren<MonoBehaviour>(true))
			{
				EventBus.Instance.Unsubscribe(behaviour);
			}
			Object.DestroyImmediate(scene);
		}

		static string ShippedAssetsPath([CallerFilePath] string testFile = "")
		{
			return Path.Combine(Path.GetDirectoryName(testFile), "..", "008_briraTix", "StreamingAssets");
		}

		// ---- scene building ----

		static GameObject Child(Transform parent, string name)
		{
			var go = new GameObject(name, typeof(RectTransform));
			go.transform.SetParent(parent, false);
			return go;
		}

		static T Add<T>(Transform parent) where T : Component
		{
			var c = Child(parent, typeof(T).Name).AddComponent<T>();
			Wire(c);
			return c;
		}

		static T Panel<T>(Transform parent, PanelType type, PanelExibitionType exibition = PanelExibitionType.EXCLUSIVE) where T : BasePanel
		{
			var go = Child(parent, type.ToString());
			go.AddComponent<Animator>();
			var panel = go.AddComponent<T>();
			panel.Type = type;
			panel.exibitionType = exibition;
			Wire(panel);
			return panel;
		}

		/// <summary>
		/// Gives every empty scene reference of the app's own component a fresh child object, as the scene would.
		/// </summary>
		static void Wire(Component c, int depth = 0)
		{
			for (var t = c.GetType(); t != null && t.Assembly == App; t = t.BaseType)
			{
				foreach (var f in t.GetFields(Fields))
				{
					var ft = f.FieldType;
					if ((!f.IsPublic && !f.IsDefined(typeof(SerializeField))) || f.GetValue(c) as Object != null
					    || typeof(BasePanel).IsAssignableFrom(ft) || typeof(DisplayPanel).IsAssignableFrom(ft))
					{
						continue;
					}
					if (ft == typeof(GameObject))
					{
						f.SetValue(c, Child(c.transform, f.Name));
					}
					else if (typeof(Component).IsAssignableFrom(ft) && !ft.IsAbstract && depth < 3)
					{
						var go = Child(c.transform, f.Name);
						var made = typeof(Transform).IsAssignableFrom(ft) ? go.transform : go.AddComponent(ft);
						f.SetValue(c, made);
						Wire(made, depth + 1);
					}
				}
			}
		}

		static FieldInfo Field(object o, string name)
		{
			for (var t = o.GetType(); t != null; t = t.BaseType)
			{
				var f = t.GetField(name, Fields);
				if (f != null) return f;
			}
			throw new MissingFieldException(o.GetType().Name, name);
		}

		static void Set(object o, string name, object value) { Field(o, name).SetValue(o, value); }

		static T Get<T>(object o, string name) { return (T)Field(o, name).GetValue(o); }

		static object Call(object o, string name, params object[] args)
		{
			for (var t = o.GetType(); t != null; t = t.BaseType)
			{
				var m = t.GetMethod(name, Fields);
				if (m != null) return m.Invoke(o, args);
			}
			throw new MissingMethodException(o.GetType().Name, name);
		}

		static GameObject Prefab<T>(params Type[] more) where T : Component
		{
			var go = new GameObject(typeof(T).Name, typeof(RectTransform));
			go.SetActive(false);
			foreach (var type in more) go.AddComponent(type);
			Wire(go.AddComponent<T>());
			return go;
		}

		PoolManager Pool(params (PoolManager.PoolType, GameObject)[] prefabs)
		{
			var pool = Add<PoolManager>(scene.transform);
			Get<List<PoolManager.PoolPrefab>>(pool, "prefabs").AddRange(prefabs.Select(p => new PoolManager.PoolPrefab { type = p.Item1, prefab = p.Item2 }));
			return pool;
		}

		void Start()
		{
			scene.SetActive(true);
			PlayerLoop.Frame();
		}

		/// <summary>
		/// What the popup's "Close" clip does at its end: its animation event.
		/// </summary>
		static void CloseClipEnds(BasePanel popup)
		{
			popup.gameObject.SendMessage("OnAnimationClosed");
		}

		// ---- GUI infrastructure ----

		[Fact]
		public void GuiManagerOpensPanelsExclusivelyKeepsAdditivePopupsAndBackReturnsToTheProfile()
		{
			var profile = Panel<BasePanel>(gui.transform, PanelType.UserPanel);
			var password = Panel<ChangePasswordPanel>(gui.transform, PanelType.ChangePasswordPanel);
			Get<GameObject>(password, "ErrorGO").AddComponent<Text>();
			var progress = Panel<ModalProgressPanel>(gui.transform, PanelType.ModalProgress, PanelExibitionType.ADDITIVE);
			Start();
			Assert.False(profile.gameObject.activeSelf);

			gui.ActivateExclusivePanel(PanelType.UserPanel, PanelType.MenuPanel);
			ModalProgressPanel.Show("Downloading", "Song");
			Assert.True(gui.IsPanelActive(PanelType.UserPanel) && gui.IsPanelActive(PanelType.ModalProgress));
			ModalProgressPanel.Hide();
			Assert.False(progress.gameObject.activeSelf);

			gui.ActivateExclusivePanel(PanelType.ChangePasswordPanel, PanelType.MenuPanel);
			Assert.False(profile.IsActive);
			Assert.True(password.IsActive);

			gui.OnBackButton();
			Assert.True(profile.IsActive);
			Assert.False(password.gameObject.activeSelf);
			Assert.Same(password, gui.GetPanel<ChangePasswordPanel>(PanelType.ChangePasswordPanel));
			Assert.Null(gui.GetPanel<ModalPanel>(PanelType.ChangePasswordPanel));
		}

		[Fact]
		public void PoolManagerReusesRecycledObjects()
		{
			var prefab = Prefab<Text>();
			var pool = Pool((PoolManager.PoolType.DISPLAY_OBJECT_TEXT, prefab));
			Start();

			var first = pool.Spawn(PoolManager.PoolType.DISPLAY_OBJECT_TEXT);
			Assert.True(first.activeSelf);
			pool.Recycle(PoolManager.PoolType.DISPLAY_OBJECT_TEXT, first);
			Assert.False(first.activeSelf);
			Assert.Same(first, pool.Spawn(PoolManager.PoolType.DISPLAY_OBJECT_TEXT));
			Assert.NotSame(first, pool.Spawn(PoolManager.PoolType.DISPLAY_OBJECT_TEXT));
			Assert.Same(prefab, pool.GetPrefab(PoolManager.PoolType.DISPLAY_OBJECT_TEXT));
		}

		[Fact]
		public void LoadingOverlayStaysUpUntilEveryGroupHidItsLabel()
		{
			var overlay = Add<LoadingOverlay>(scene.transform);
			Start();
			var content = Get<GameObject>(overlay, "content");

			overlay.Show("Search", "Searching");
			overlay.Show("Home");
			overlay.Hide(string.Empty, "Searching");
			Assert.True(content.activeSelf);
			Assert.Equal("Loading", Get<Text>(overlay, "label").text);
			overlay.Hide("Home");
			Assert.False(content.activeSelf);
		}

		[Fact]
		public void PopupsShowAndRunTheirCallbackOnceTheCloseClipEnds()
		{
			var modal = Panel<ModalPanel>(gui.transform, PanelType.ModalPanel, PanelExibitionType.ADDITIVE);
			var question = Panel<ModalYesNoPanel>(gui.transform, PanelType.ModalYesNoPanel, PanelExibitionType.ADDITIVE);
			var fraud = Panel<FraudPanel>(gui.transform, PanelType.Fraud, PanelExibitionType.ADDITIVE);
			Start();
			int closed = 0;
			bool? answer = null;

			ModalPanel.Show("Clear Cache", "Application cache was cleared!", () => closed++);
			Assert.True(modal.IsActive);
			Assert.Equal("Application cache was cleared!", Get<Text>(modal, "BodyText").text);
			modal.ButtonPressed();
			CloseClipEnds(modal);
			Assert.False(modal.IsActive);

			ModalYesNoPanel.Show("Exit?", "Would you like to exit?", "Yes", "Cancel", yes => answer = yes);
			question.ButtonPressed(true);
			CloseClipEnds(question);
			Assert.False(question.IsActive);

			FraudPanel.Show("Notice", "Account flagged", () => closed++);
			fraud.Escape();
			CloseClipEnds(fraud);
			Assert.False(fraud.IsActive);
			Assert.Equal(2, closed);
			Assert.True(answer);
		}

		[Fact]
		public void LanguagePopupClosesItselfAndHandsBackTheChoice()
		{
			var modal = Panel<ModalPanel>(gui.transform, PanelType.ModalPanel, PanelExibitionType.ADDITIVE);
			var popup = Panel<LanguagePopup>(gui.transform, PanelType.Languages, PanelExibitionType.ADDITIVE);
			Pool((PoolManager.PoolType.LANGUAGE_BUTTON, Prefab<LanguageButton>(typeof(Button))));
			Start();
			ModalPanel.Show("Other", "popup");
			Dictionary<string, bool> chosen = null;

			gui.ShowLanguagePopup(new Dictionary<string, bool> { { "All", true }, { "Hindi", false }, { "Tamil", false } }, d => chosen = d);
			var hindi = popup.GetComponentsInChildren<LanguageButton>().Single(b => b.SongLanguage == "Hindi");
			Assert.Equal(LanguageButton.ButtonStateType.FORCED_SELECTED, hindi.ButtonState);
			hindi.GetComponent<Button>().onClick.Invoke();
			popup.ButtonPressed();
			CloseClipEnds(popup);

			Assert.False(popup.IsActive);
			Assert.True(modal.IsActive);
			Assert.Equal(new[] { "Hindi" }, chosen.Where(p => p.Value).Select(p => p.Key));
		}

		[Fact]
		public void LoginPageSendsTheLoginAndShowsTheFailure()
		{
			var modal = Panel<ModalPanel>(gui.transform, PanelType.ModalPanel, PanelExibitionType.ADDITIVE);
			var login = Panel<LoginPanel>(gui.transform, PanelType.Login);
			var page = Get<LoginPage>(login, "loginPage");
			Set(page, "loginPanel", login);
			var blocker = Add<Blocker>(scene.transform);
			Start();
			Assert.True(login.IsActive);

			page.InputEmailChanged("nobody@example.com");
			page.InputPasswordChanged("secret");
			Assert.True(Get<Button>(page, "loginButton").interactable);
			page.ButtonLogin();
			Assert.True(blocker.IsActive());
			Assert.True(PlayerLoop.RunUntil(() => modal.IsActive, 20f));

			Assert.Equal("Email not found.", Get<Text>(modal, "BodyText").text);
			Assert.False(blocker.IsActive());
			Assert.True(login.IsActive);
		}
	}
}
