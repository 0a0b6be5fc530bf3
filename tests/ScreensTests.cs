/*
 * Builds the app's screens inside a hidden scene root and drives them through the GUI manager, the
 * event bus and PlayerLoop, then checks what they show and what they send. The constructor sends
 * standard error to a buffer, empties the bus's listener table, points persistent data at a temp
 * folder for this process and adds the GuiManager under the inactive root. Panel, Add, Tab, Prefab
 * and MainScene create components whose empty serialized references Wire fills with fresh child
 * objects. Each test builds what it needs, calls Start to activate the root and run a frame, posts
 * events and reads the messages it subscribed to with Record. Dispose unsubscribes every component
 * and recorder, destroys the root and fails the test if any exception text reached standard error.
 * The second class runs search and request jobs through the app started by its class fixture.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using briraTix.Dalnodex.Enum;
using briraTix.Dalnodex.Enum.Search;
using briraTix.Dalnodex.Environment;
using briraTix.Dalnodex.Events;
using briraTix.Dalnodex.Events.Models;
using briraTix.Dalnodex.Models;
using briraTix.Dalnodex.Ui;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;
using static briraTix.Tests.AppStartTests;

namespace briraTix.Tests
{
	/// <summary>
	/// Screens built as the scene would hold them: objects made here, [SerializeField] references set by Wire.
	/// </summary>
	public class ScreensTests : IDisposable
	{
		/// <summary>
		/// Instance members of any visibility, declared on the exact type only. Because of
		/// DeclaredOnly, Field and Call walk the base types themselves, and Wire visits each
		/// level's fields once.
		/// </summary>
		internal const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		/// <summary>
		/// Wire stops climbing the type chain when it leaves this assembly, so fields of
		/// UnityEngine base classes such as MonoBehaviour are never filled.
		/// </summary>
		static readonly Assembly App = typeof(GuiManager).Assembly;
		/// <summary>
		/// Every object a test builds hangs under this root, so the single DestroyImmediate in
		/// Dispose removes them all.
		/// </summary>
		readonly GameObject scene = new GameObject("Scene");
		readonly GuiManager gui;
		/// <summary>
		/// Recorders are plain objects, not components, so GetComponentsInChildren in Dispose
		/// cannot find them; this list is how they get unsubscribed.
		/// </summary>
		readonly List<object> recorders = new List<object>();
		/// <summary>
		/// The writer in place before the test, put back in Dispose.
		/// </summary>
		readonly TextWriter stderr = Console.Error;
		/// <summary>
		/// Collects everything written to standard error during the test; Dispose fails the test if
		/// it holds any exception text.
		/// </summary>
		readonly StringWriter logged = new StringWriter();

		public ScreensTests()
		{
			// Redirected first so that errors raised while the scene is being built are caught as
			// well.
			Console.SetError(logged);
			// Listeners that earlier tests left on the shared bus (the app's Orchestrator, their panels) stay out of these screens.
			Get<System.Collections.IDictionary>(EventBus.Instance, "listeners").Clear();
			// The folder name carries the process id, so each test process writes its persistent
			// data to its own folder under the temp directory.
			System.Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Path.Combine(Path.GetTempPath(), "briraTix-screens-" + System.Environment.ProcessId));
			DatabaseTests.UseShippedAssets();
			// The root stays inactive while panels are added and wired; Start activates it once
			// the test has built everything.
			scene.SetActive(false);
			gui = Add<GuiManager>(scene.transform);
		}

		/// <summary>
		/// Tears the scene down and asserts on the collected error output.
		/// </summary>
		public void Dispose()
		{
			// The true argument includes components on inactive children, such as closed panels,
			// which could still hold bus subscriptions.
			foreach (var listener in scene.GetComponentsInChildren<MonoBehaviour>(true).Concat(recorders))
			{
				EventBus.Instance.Unsubscribe(listener);
			}
			// Unsubscribing comes before destruction, so the bus never keeps a reference to a
			// destroyed component.
			Object.DestroyImmediate(scene);
			// Standard error is restored before the assertion, so a failing check still leaves the
			// console writer as it was found.
			Console.SetError(stderr);
			// This runs last, after the scene is gone and the writer is restored, so a failure
			// here leaves nothing behind.
			Assert.DoesNotContain("Exception: ", logged.ToString());
		}

		// ---- scene building ----

		internal static GameObject Child(Transform parent, string name)
		{
			// UI components expect a RectTransform. Passing false to SetParent keeps the new
			// object's local position and scale instead of adjusting them to keep the world
			// position.
			var go = new GameObject(name, typeof(RectTransform));
			go.transform.SetParent(parent, false);
			return go;
		}

		static T Add<T>(Transform parent) where T : Component
		{
			// The child is named after the component type and wired at once, while the root is
			// usually still inactive.
			var c = Child(parent, typeof(T).Name).AddComponent<T>();
			Wire(c);
			return c;
		}

		/// <summary>
		/// Builds an inactive-root panel with an Animator whose open and close clips end in an
		/// event. The panel's Type and exhibition mode are set before Wire runs.
		/// </summary>
		static T Panel<T>(Transform parent, PanelType type, PanelExibitionType exibition = PanelExibitionType.EXCLUSIVE) where T : BasePanel
		{
			var go = Child(parent, type.ToString());
			// Each clip is 0.25 s long and fires OnAnimationOpened or OnAnimationClosed at its
			// end. That is why tests run PlayerLoop for 0.5 s after closing a popup before they
			// expect its callback.
			go.AddComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController { animationClips = new[] { Clip("Open", "OnAnimationOpened"), Clip("Close", "OnAnimationClosed") } };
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
			// Walks from the concrete type up through its base types for as long as they belong to
			// the app's assembly.
			for (var t = c.GetType(); t != null && t.Assembly == App; t = t.BaseType)
			{
				foreach (var f in t.GetFields(Fields))
				{
					var ft = f.FieldType;
					// Skips fields the scene would not serialize (private without SerializeField),
					// readonly fields and references already set. The cast to UnityEngine.Object
					// makes the null test use Unity's equality. Panel and DisplayPanel references
					// are also left alone, because Panel and Tab build those, so such a field
					// stays empty unless a test sets it.
					if ((!f.IsPublic && !f.IsDefined(typeof(SerializeField))) || f.IsInitOnly || f.GetValue(c) as Object != null
					    || typeof(BasePanel).IsAssignableFrom(ft) || typeof(DisplayPanel).IsAssignableFrom(ft))
					{
						continue;
					}
					// A missing array becomes an empty array of its element type, and a missing
					// List<> becomes an empty list. An array that is already set matches none of
					// the branches and is left as it is.
					if (f.GetValue(c) == null && ft.IsArray)
					{
						f.SetValue(c, Array.CreateInstance(ft.GetElementType(), 0));
					}
					else if (f.GetValue(c) == null && ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
					{
						f.SetValue(c, Activator.CreateInstance(ft));
					}
					else if (ft == typeof(GameObject))
					{
						// A GameObject reference gets an empty child named after the field.
						f.SetValue(c, Child(c.transform, f.Name));
					}
					else if (typeof(Component).IsAssignableFrom(ft) && !ft.IsAbstract && depth < 3)
					{
						var go = Child(c.transform, f.Name);
						// A GameObject already owns its Transform and cannot take a second one, so
						// Transform-typed fields receive the child's own transform.
						var made = typeof(Transform).IsAssignableFrom(ft) ? go.transform : go.AddComponent(ft);
						f.SetValue(c, made);
						Wire(made, depth + 1);
					}
				}
			}
			(c as CustomDisplay)?.SetStartParent(c.transform.parent);
		}

		/// <summary>
		/// Returns the first field with that name, searching from the runtime type upward, so a
		/// field hiding one of the same name in a base class wins. Throws MissingFieldException
		/// naming the runtime type if no level declares it.
		/// </summary>
		static FieldInfo Field(object o, string name)
		{
			for (var t = o.GetType(); t != null; t = t.BaseType)
			{
				var f = t.GetField(name, Fields);
				if (f != null) return f;
			}
			throw new MissingFieldException(o.GetType().Name, name);
		}

		internal static void Set(object o, string name, object value) { Field(o, name).SetValue(o, value); }

		/// <summary>
		/// The cast throws InvalidCastException if T does not match the stored value's type.
		/// </summary>
		internal static T Get<T>(object o, string name) { return (T)Field(o, name).GetValue(o); }

		/// <summary>
		/// Searches by name only, so a type that declares overloads of the name makes GetMethod
		/// throw AmbiguousMatchException. The args are passed to Invoke as given, and the result is
		/// returned as object.
		/// </summary>
		internal static object Call(object o, string name, params object[] args)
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
			return Prefab(typeof(T), more);
		}

		/// <summary>
		/// Builds an inactive prefab outside the scene root: the extra components are added first,
		/// then the main component, which alone is wired. Because it sits outside the root, Dispose
		/// does not destroy it.
		/// </summary>
		static GameObject Prefab(Type type, params Type[] more)
		{
			var go = new GameObject(type.Name, typeof(RectTransform));
			go.SetActive(false);
			foreach (var t in more) go.AddComponent(t);
			Wire(go.AddComponent(type));
			return go;
		}

		/// <summary>
		/// Pairs every pool type the main menu spawns with the component its prefab carries.
		/// Several pool types share a component: both SongInfoDisplay sizes, both horizontal header
		/// sizes and the two album displays.
		/// </summary>
		static readonly (PoolManager.PoolType, Type)[] Cells =
		{
			(PoolManager.PoolType.USER_SONG_DISPLAY, typeof(UserSongDisplay)), (PoolManager.PoolType.SONG_INFO_DISPLAY, typeof(SongInfoDisplay)),
			(PoolManager.PoolType.SONG_INFO_DISPLAY_LARGE, typeof(SongInfoDisplay)), (PoolManager.PoolType.VIDEO, typeof(VideoDisplayButton)),
			(PoolManager.PoolType.SHOW_MORE_OR_LESS_BUTTON, typeof(DisplayShowMoreOrLessButton)), (PoolManager.PoolType.SONG_REQUEST_DISPLAY, typeof(SongRequestDisplay)),
			(PoolManager.PoolType.DISPLAY_OBJECT_BUTTON, typeof(DisplayGroupButton)), (PoolManager.PoolType.GENRE_DISPLAY_OBJECT_BUTTON, typeof(GenreDisplayButton)),
			(PoolManager.PoolType.CLASS_INFO_DISPLAY, typeof(ClassLessonButton)), (PoolManager.PoolType.CLASS_PRODUCER_INFO_DISPLAY, typeof(ProducerClassDisplay)),
			(PoolManager.PoolType.PRODUCER_INFO, typeof(ProducerInfoDisplay)), (PoolManager.PoolType.TOPIC_DISPLAY_BUTTON, typeof(DisplayTopicButton)),
			(PoolManager.PoolType.GENRE_HORIZONTAL_HEADER_DISPLAY, typeof(HorizontalGenreDisplayHeader)), (PoolManager.PoolType.HORIZONTAL_HEADER_DISPLAY, typeof(HorizontalSongInfoDisplayHeader)),
			(PoolManager.PoolType.HORIZONTAL_HEADER_DISPLAY_LARGE, typeof(HorizontalSongInfoDisplayHeader)), (PoolManager.PoolType.VERTICAL_HEADER_DISPLAY, typeof(VerticalDisplayHeader)),
			(PoolManager.PoolType.DISPLAY_OBJECT_TEXT, typeof(TextDisplayObject)), (PoolManager.PoolType.ALBUM_INFO_DISPLAY, typeof(AlbumInfoDisplay)),
			(PoolManager.PoolType.ALBUM_TRACK_DISPLAY, typeof(TrackDisplay)), (PoolManager.PoolType.ALBUM_BUTTON_DISPLAY, typeof(AlbumDisplay)),
			(PoolManager.PoolType.ALBUM_HOME_DISPLAY, typeof(AlbumDisplay)), (PoolManager.PoolType.CLASS_TITLE, typeof(ClassTittleDisplay)),
			(PoolManager.PoolType.TOPIC_PREFAB, typeof(Topic)), (PoolManager.PoolType.TOPIC_COLOR_BLOCK, typeof(Image)), (PoolManager.PoolType.STATS_SLIDER_BLOCK, typeof(LayoutElement)),
			(PoolManager.PoolType.LANGUAGE_BUTTON, typeof(LanguageButton))
		};

		/// <summary>
		/// The main menu as the scene holds it: header bar, main panel with its layout and the five tabs plus the request
		/// form, the pool with a prefab for every cell, and the overlays.
		/// </summary>
		MainPanel MainScene()
		{
			// The menu panel's MenuButtonGO is only a plain child after Wire, so the Button it
			// needs is added by hand.
			var menu = Panel<MenuPanel>(gui.transform, PanelType.MenuPanel);
			Get<GameObject>(menu, "MenuButtonGO").AddComponent<Button>();
			var main = Panel<MainPanel>(gui.transform, PanelType.MainPanel);
			// Points scrollController at the scroller the tests read through DalnodexViewScroller,
			// replacing any separate object Wire gave it.
			Set(main, "scrollController", main.DalnodexViewScroller);
			// The layout object comes from wiring the GuiManager.
			var layout = gui.Layout.CurrentLayout;
			// Five bar buttons and five "activated" markers, one per bottom tab. The tab test
			// expects index 0 for Home and index 1 for Library.
			layout.bottomBarButtons = Enumerable.Range(0, 5).Select(i => Child(layout.transform, "Bar" + i)).ToArray();
			layout.bottomBarActivated = Enumerable.Range(0, 5).Select(i => Child(layout.transform, "BarOn" + i)).ToArray();
			Tab<HomeDisplayPanel>(layout, MainPanel.MainPanelState.HomePage);
			Tab<LibraryDisplayPanel>(layout, MainPanel.MainPanelState.Library);
			Tab<RequestsDisplayPanel>(layout, MainPanel.MainPanelState.Requests);
			// The search tab's RequestButtonPrefab is a CustomDisplay that Wire created. It is
			// given a Button and a wired RequestSongButton so it works as a request button.
			var requestButton = Get<CustomDisplay>(Tab<SearchDisplayPanel>(layout, MainPanel.MainPanelState.Search), "RequestButtonPrefab").gameObject;
			requestButton.AddComponent<Button>();
			Wire(requestButton.AddComponent<RequestSongButton>());
			Tab<LessonsDisplayPanel>(layout, MainPanel.MainPanelState.Lessons);
			var form = Tab<RequestSongPanel>(layout, MainPanel.MainPanelState.RequestSong);
			Get<CustomDisplay>(form, "StillNoMatchButtonPrefab").gameObject.AddComponent<Button>();
			// Seven input fields and seven cancel objects for the request form. The tests use
			// index 0 for the song name, 1 for the movie and 3 for the artist, as the saved
			// request shows.
			Set(form, "InputFields", Enumerable.Range(0, 7).Select(i => Child(form.transform, "Field" + i).AddComponent<InputField>()).ToArray());
			Set(form, "CancelInputFieldButton", Enumerable.Range(0, 7).Select(i => Child(form.transform, "Cancel" + i)).ToArray());
			Add<LoadingOverlay>(scene.transform);
			Add<Blocker>(scene.transform);
			// The screen transition needs an Animator, which Add does not provide.
			Add<ScreenTransition>(scene.transform).gameObject.AddComponent<Animator>();
			// One inactive prefab per Cells entry, each with a LayoutElement and a Button added
			// before its display component.
			Pool(Cells.Select(c => (c.Item1, Prefab(c.Item2, typeof(LayoutElement), typeof(Button)))).ToArray());
			return main;
		}

		/// <summary>
		/// The state is assigned after Add, so Wire has already run when the tab learns which
		/// main-panel state it belongs to.
		/// </summary>
		static T Tab<T>(MainMenuLayoutBase layout, MainPanel.MainPanelState state) where T : DisplayPanel
		{
			var tab = Add<T>(layout.transform);
			tab.PanelType = state;
			return tab;
		}

		/// <summary>
		/// Start runs first so every panel has started before the profile is set and the main panel
		/// is shown. With enrolled set to true, the main panel opens on Lessons rather than
		/// HomePage, as the lessons test expects.
		/// </summary>
		void OpenMain(MainPanel main, bool enrolled = false)
		{
			Start();
			gui.UserProfile = new UserProfile { Email = "ana@example.com", FirstName = "Ana", LastName = "Lima", NewestVersion = "1.0", LastNewestVersion = "1.0", EnrolledInPrivateClasses = enrolled };
			gui.ActivateExclusivePanel(PanelType.MainPanel, PanelType.MenuPanel);
		}

		/// <summary>
		/// Calls the tab's non-public GetGroupByID; a null result passes through the cast
		/// unchanged.
		/// </summary>
		static DisplayGroup Group(DisplayPanel tab, string id) { return (DisplayGroup)Call(tab, "GetGroupByID", id); }

		/// <summary>
		/// The id of the group the tab is showing right now.
		/// </summary>
		static string Current(DisplayPanel tab) { return Get<string>(tab, "currentGroupID"); }

		/// <summary>
		/// Keeps every message of T it receives, in the order they arrive.
		/// </summary>
		class Recorder<T> : IEventListener<T>
		{
			public readonly List<T> Messages = new List<T>();

			public void HandleEvent(T message) { Messages.Add(message); }
		}

		/// <summary>
		/// Returns the recorder's live list, so later assertions see messages posted after this
		/// call. The recorder is also remembered so Dispose can unsubscribe it.
		/// </summary>
		List<T> Record<T>()
		{
			var recorder = new Recorder<T>();
			recorders.Add(recorder);
			EventBus.Instance.Subscribe(recorder);
			return recorder.Messages;
		}

		/// <summary>
		/// ServerGUID and SongName are both the given name, so songs built with different names are
		/// distinct songs.
		/// </summary>
		static UserSong Song(string name, string language = "Hindi", bool favorite = false)
		{
			return new UserSong { FavoriteFlag = favorite, SongInfo = new SongInfo { ServerGUID = name, SongName = name, Artist = "Artist", Language = language, Version = "1.0" } };
		}

		/// <summary>
		/// A successful result with an empty search string, a single display list under the given
		/// kind and no searched-song lists. Tests change fields on it before posting.
		/// </summary>
		static OnSendDisplayResults Results(SearchTypes type, DisplayObjectType kind, params object[] items)
		{
			return new OnSendDisplayResults
			{
				SearchType = type, Successfull = true, SearchString = string.Empty,
				DictOfDisplayDatas = new Dictionary<DisplayObjectType, List<object>> { { kind, items.ToList() } },
				DictListsSearchedSongs = new Dictionary<WorldSearchSubCategories, List<UserSong>>()
			};
		}

		PoolManager Pool(params (PoolManager.PoolType, GameObject)[] prefabs)
		{
			var pool = Add<PoolManager>(scene.transform);
			// Adds to the pool's own prefabs list, which already exists by then, through Wire or
			// the field's initializer.
			Get<List<PoolManager.PoolPrefab>>(pool, "prefabs").AddRange(prefabs.Select(p => new PoolManager.PoolPrefab { type = p.Item1, prefab = p.Item2 }));
			return pool;
		}

		/// <summary>
		/// Activates the root, then advances PlayerLoop by one frame.
		/// </summary>
		void Start()
		{
			scene.SetActive(true);
			PlayerLoop.Frame();
		}

		/// <summary>
		/// Builds a 0.25 s clip that fires the named method as its last event.
		/// </summary>
		static AnimationClip Clip(string name, string endEvent)
		{
			var clip = new AnimationClip { name = name, length = 0.25f };
			clip.AddEvent(new AnimationEvent { functionName = endEvent, time = clip.length });
			return clip;
		}


		// ---- GUI infrastructure ----

		[Fact]
		public void GuiManagerOpensPanelsExclusivelyKeepsAdditivePopupsAndBackReturnsToTheProfile()
		{
			// The profile is a bare BasePanel, which is all the back-navigation checks need.
			var profile = Panel<BasePanel>(gui.transform, PanelType.UserPanel);
			var password = Panel<ChangePasswordPanel>(gui.transform, PanelType.ChangePasswordPanel);
			// ErrorGO is only a plain child after Wire, and the password panel writes its errors
			// into a Text on it.
			Get<GameObject>(password, "ErrorGO").AddComponent<Text>();
			var progress = Panel<ModalProgressPanel>(gui.transform, PanelType.ModalProgress, PanelExibitionType.ADDITIVE);
			Start();
			Assert.False(profile.gameObject.activeSelf);

			// An exclusive panel; the additive progress popup shown next sits on top without
			// closing it.
			gui.ActivateExclusivePanel(PanelType.UserPanel, PanelType.MenuPanel);
			ModalProgressPanel.Show("Downloading", "Song");
			Assert.True(gui.IsPanelActive(PanelType.UserPanel) && gui.IsPanelActive(PanelType.ModalProgress));
			ModalProgressPanel.Hide();
			Assert.False(progress.gameObject.activeSelf);

			// Opening a second exclusive panel deactivates the profile.
			gui.ActivateExclusivePanel(PanelType.ChangePasswordPanel, PanelType.MenuPanel);
			Assert.False(profile.IsActive);
			Assert.True(password.IsActive);

			// Back closes the password panel and reactivates the exclusive panel that was open
			// before it.
			gui.OnBackButton();
			Assert.True(profile.IsActive);
			Assert.False(password.gameObject.activeSelf);
			Assert.Same(password, gui.GetPanel<ChangePasswordPanel>(PanelType.ChangePasswordPanel));
			// GetPanel returns null when the registered panel is not of the requested type.
			Assert.Null(gui.GetPanel<ModalPanel>(PanelType.ChangePasswordPanel));
		}

		[Fact]
		public void LegalPanelShowsTheLegalTextAndBackReturnsToTheProfile()
		{
			var profile = Panel<BasePanel>(gui.transform, PanelType.UserPanel);
			var legal = Panel<LegalPanel>(gui.transform, PanelType.LegalPanel);
			Start();

			gui.ActivateExclusivePanel(PanelType.LegalPanel, PanelType.MenuPanel);
			Post(new OnSendLegalText { LegalText = "Terms of use" });
			Assert.Equal("Terms of use", Get<Text>(legal, "legalText").text);
			// Escape works like back here: the legal panel closes and the profile returns.
			gui.ActivateEscape();
			Assert.True(profile.IsActive);
			Assert.False(legal.IsActive);
		}

		[Fact]
		public void PoolManagerReusesRecycledObjects()
		{
			var prefab = Prefab<Text>();
			var pool = Pool((PoolManager.PoolType.DISPLAY_OBJECT_TEXT, prefab));
			Start();

			// The first spawn creates a new, active instance because nothing has been recycled
			// yet.
			var first = pool.Spawn(PoolManager.PoolType.DISPLAY_OBJECT_TEXT);
			Assert.True(first.activeSelf);
			pool.Recycle(PoolManager.PoolType.DISPLAY_OBJECT_TEXT, first);
			Assert.False(first.activeSelf);
			// A spawn after Recycle hands back the same deactivated instance. The next spawn finds
			// nothing left to reuse and creates another.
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

			// The overlay counts "Search" and "Home" as separate groups, and "Searching" is the
			// label shown for the first one.
			overlay.Show("Search", "Searching");
			overlay.Show("Home");
			// Hiding the label with an empty group removes the label but leaves the "Home" group
			// open, so the content stays up and the text falls back to "Loading".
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
			// The callback waits for the close clip's end event; the 0.5 s run covers the 0.25 s
			// clip.
			modal.ButtonPressed();
			Assert.Equal(0, closed);
			PlayerLoop.Run(0.5f);
			Assert.False(modal.IsActive);

			ModalYesNoPanel.Show("Exit?", "Would you like to exit?", "Yes", "Cancel", yes => answer = yes);
			// A true answer reaches the yes/no callback as true after the close clip.
			question.ButtonPressed(true);
			PlayerLoop.Run(0.5f);
			Assert.False(question.IsActive);

			FraudPanel.Show("Notice", "Account flagged", () => closed++);
			// Escape closes the fraud popup and runs its callback, which brings the counter to 2
			// together with the modal's.
			fraud.Escape();
			PlayerLoop.Run(0.5f);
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
			// A modal is already open, so closing the language popup must leave it active.
			ModalPanel.Show("Other", "popup");
			Dictionary<string, bool> chosen = null;

			// With "All" on and no language chosen, each single-language button starts out
			// forced-selected.
			gui.ShowLanguagePopup(new Dictionary<string, bool> { { "All", true }, { "Hindi", false }, { "Tamil", false } }, d => chosen = d);
			var hindi = popup.GetComponentsInChildren<LanguageButton>().Single(b => b.SongLanguage == "Hindi");
			Assert.Equal(LanguageButton.ButtonStateType.FORCED_SELECTED, hindi.ButtonState);
			// Clicking Hindi makes it the only selected language in the dictionary handed to the
			// callback.
			hindi.GetComponent<Button>().onClick.Invoke();
			popup.ButtonPressed();
			PlayerLoop.Run(0.5f);

			Assert.False(popup.IsActive);
			Assert.True(modal.IsActive);
			Assert.Equal(new[] { "Hindi" }, chosen.Where(p => p.Value).Select(p => p.Key));
		}

		[Fact]
		public void VideoPopupPlaysInLandscapeAndClosesWithThePlayer()
		{
			var popup = Panel<VideoPopupPlayer>(gui.transform, PanelType.Video, PanelExibitionType.ADDITIVE);
			var display = Add<Component_VideoPlayer.VideoDisplayController>(popup.transform);
			Set(Add<Component_VideoPlayer.VideoPlayer>(popup.transform), "display", display);
			Start();

			// Showing a video turns the screen to landscape, and closing it with the player's
			// close button turns it back to portrait.
			VideoPopupPlayer.ShowVideo("http://127.0.0.1/intro.mp4", Component_VideoPlayer.VideoType.SERVER);
			Assert.True(popup.IsActive);
			Assert.Equal(ScreenOrientation.LandscapeLeft, Screen.orientation);
			Assert.True(Get<Button>(display, "pauseButton").gameObject.activeSelf);
			Get<Button>(display, "closeButton").onClick.Invoke();
			Assert.False(popup.IsActive);
			Assert.Equal(ScreenOrientation.Portrait, Screen.orientation);
		}

		[Fact]
		public void SubscriptionPopupListsProductsAndAPressedProductStartsItsPurchase()
		{
			var modal = Panel<ModalPanel>(gui.transform, PanelType.ModalPanel, PanelExibitionType.ADDITIVE);
			var popup = Panel<SubscriptionPurchasePanel>(gui.transform, PanelType.PurchaseSubscription, PanelExibitionType.ADDITIVE);
			Pool((PoolManager.PoolType.SUBSCRIPTION_PURCHASE_BUTTON, Prefab<SubscriptionPurchaseButton>()));
			Add<Blocker>(scene.transform);
			var purchases = Record<OnRequestSubscriptionPurchase>();
			Start();
			bool? subscribed = null;
			Assert.False(popup.gameObject.activeSelf);

			SubscriptionPurchasePanel.Show((ok, subscription) => subscribed = ok);
			// Three products; the one without a price is left out of the list.
			Post(new OnInitializedSubscriptions { listSubscriptionProducts = new List<SubscriptionProductInfo>
			{
				new SubscriptionProductInfo { name = "Yearly", price = "$20", period = 12 }, new SubscriptionProductInfo { name = "Monthly", price = "$2", period = 1 },
				new SubscriptionProductInfo { name = "Unpriced", period = 6 }
			} });
			var buttons = popup.GetComponentsInChildren<SubscriptionPurchaseButton>();
			// The list is ordered by period, so Monthly (1) comes before Yearly (12), and each
			// label is the name, " - ", then the price.
			Assert.Equal(new[] { "Monthly - $2", "Yearly - $20" }, buttons.Select(b => Get<Text>(b, "subscriptionText").text));
			// buttons[1] is Yearly, so its purchase request carries that product.
			buttons[1].OnClicked();
			Assert.Equal("Yearly", purchases.Single().subscriptionInfo.name);

			// A failed purchase closes the popup and shows a failure modal without calling the
			// Show callback, so subscribed stays null.
			purchases.Single().finishCallback(false, null, default(SubscriptionPurchaseResponseType));
			Assert.False(popup.IsActive);
			Assert.Equal("Purchase failed, please try again", Get<Text>(modal, "BodyText").text);
			Assert.Null(subscribed);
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
			// The login button only becomes interactable once both the email and the password are
			// filled in.
			Assert.True(Get<Button>(page, "loginButton").interactable);
			page.ButtonLogin();
			// The blocker is up while the login request runs, and RunUntil then waits up to 20 s
			// for the failure modal.
			Assert.True(blocker.IsActive());
			Assert.True(PlayerLoop.RunUntil(() => modal.IsActive, 20f));

			Assert.Equal("Email not found.", Get<Text>(modal, "BodyText").text);
			// The blocker is lowered when the answer arrives, and the login panel stays open.
			Assert.False(blocker.IsActive());
			Assert.True(login.IsActive);
		}

		[Fact]
		public void LoginPageDropsTheTextAnimationOfAKeyboardThatHidAgain()
		{
			var page = Add<LoginSlidingPage>(scene.transform);
			Start();
			page.Open();
			PlayerLoop.Run(0.3f);

			// The keyboard shows and hides again 0.1 s later; once the remaining animation time
			// has passed, the text must not be left open.
			page.gameObject.SendMessage("OnKeyboardChanged", true);
			PlayerLoop.Run(0.1f);
			page.gameObject.SendMessage("OnKeyboardChanged", false);
			PlayerLoop.Run(0.3f);
			Assert.False(Get<bool>(page, "isTextOpen"));
		}

		// ---- main menu ----

		[Fact]
		public void MainPanelSwitchesTabsAndRoutesResultsIntoTheirPanelsGroups()
		{
			var main = MainScene();
			OpenMain(main);
			var layout = gui.Layout.CurrentLayout;
			Assert.Equal(MainPanel.MainPanelState.HomePage, main.GetCurrentState());

			// Switching to Library moves the active bar marker from index 0 to index 1.
			main.LibraryButtonPressed();
			Assert.Equal(MainPanel.MainPanelState.Library, main.GetCurrentState());
			Assert.True(layout.bottomBarActivated[1].activeSelf);
			Assert.False(layout.bottomBarActivated[0].activeSelf);

			// Popular results fill the Home tab's "Most Played Songs" group.
			Post(Results(SearchTypes.Popular, DisplayObjectType.SONG_INFO, Song("Popular song").SongInfo));
			// Only the favorite song from the library results reaches the "Songs" group.
			Post(Results(SearchTypes.Library, DisplayObjectType.USER_SONG, Song("Liked song", favorite: true), Song("Not liked")));
			var home = main.GetDisplay(MainPanel.MainPanelState.HomePage);
			var library = main.GetDisplay(MainPanel.MainPanelState.Library);
			Assert.Equal("Popular song", ((SongInfo)Group(home, "Most Played Songs").ListOfDisplayDatas.Single()).SongName);
			Assert.Equal("Liked song", ((UserSong)Group(library, "Songs").ListOfDisplayDatas.Single()).SongInfo.SongName);
			Assert.Contains(main.DalnodexViewScroller.CurrentDisplayObjects, cell => cell is UserSongDisplay);

			Post(Results(SearchTypes.Genres, DisplayObjectType.GENRE, new GenreDisplayData { GenreName = "Folk" }));
			// Genre top songs are sorted by DownloadedTimes, highest first: Hit (9) before Rare
			// (2). They go into a group named after the searched genre plus "TopTracks".
			OnSendDisplayResults top = Results(SearchTypes.GenresTopSongs, DisplayObjectType.SONG_INFO, new SongInfo { SongName = "Rare", DownloadedTimes = 2 }, new SongInfo { SongName = "Hit", DownloadedTimes = 9 });
			top.SearchedGenre = "Folk";
			Post(top);
			Assert.Equal(new[] { "Hit", "Rare" }, Group(home, "FolkTopTracks").ListOfDisplayDatas.Cast<SongInfo>().Select(s => s.SongName));
		}

		[Fact]
		public void SearchIsDebouncedGroupedAndFilteredByLanguage()
		{
			var main = MainScene();
			var popup = Panel<LanguagePopup>(gui.transform, PanelType.Languages, PanelExibitionType.ADDITIVE);
			var searches = Record<OnSendSearchRequest>();
			PlayerPreferencesManager.DefaultLanguage = "all";
			OpenMain(main);
			main.SearchButtonPressed();
			var search = (SearchDisplayPanel)main.GetDisplay(MainPanel.MainPanelState.Search);
			var field = Get<CustomInputField>(search, "SearchInputField");

			// The second edit comes 0.1 s after the first and resets the wait. After 0.3 s only
			// the last text, "tum", has been sent as a search.
			field.text = "tu";
			search.SearchInputUpdated();
			PlayerLoop.Run(0.1f);
			field.text = "tum";
			search.SearchInputUpdated();
			PlayerLoop.Run(0.3f);
			Assert.Equal(new[] { "tum" }, searches.Select(m => m.SearchValue));

			Post(new OnSyncLanguagesFinished { ListOfLanguages = new List<string> { "hindi", "tamil" } });
			var results = Results(SearchTypes.World, DisplayObjectType.ALBUM_INFO);
			results.SearchString = "tum";
			results.FoundString = true;
			// Two song-name hits in different languages and one artist hit; there is no movie
			// list, so the MovieNames group stays disabled.
			results.DictListsSearchedSongs[WorldSearchSubCategories.SongName] = new List<UserSong> { Song("Tum Hi Ho", "hindi"), Song("Tum Tamil", "tamil") };
			results.DictListsSearchedSongs[WorldSearchSubCategories.Artist] = new List<UserSong> { Song("Tum Artist", "tamil") };
			Post(results);
			Assert.Equal(2, Group(search, "SongName").ListOfDisplayDatas.Count);
			Assert.True(Group(search, "Artist").Enabled);
			Assert.False(Group(search, "MovieNames").Enabled);

			Get<Button>(search, "SelectLanguagesButton").onClick.Invoke();
			// Choosing only hindi filters SongName down to the hindi song, disables Artist (its
			// only song is tamil) and saves hindi as the default language.
			popup.GetComponentsInChildren<LanguageButton>().Single(b => b.SongLanguage == "hindi").GetComponent<Button>().onClick.Invoke();
			popup.ButtonPressed();
			PlayerLoop.Run(0.5f);
			Assert.Equal("Tum Hi Ho", ((UserSong)Group(search, "SongName").GetFilteredListOfDatasByLanguageAndSearchTerm().Single()).SongInfo.SongName);
			Assert.False(Group(search, "Artist").Enabled);
			Assert.Equal("hindi", PlayerPreferencesManager.DefaultLanguage);
			Assert.Equal("Results for hindi", Get<Text>(search, "SelectedLanguagesText").text);
		}

		[Fact]
		public void SavedSearchLanguageIsRestoredAtSignIn()
		{
			var main = MainScene();
			// The saved language is set before the main panel opens, and the search tab shows it
			// capitalized as "Hindi".
			PlayerPreferencesManager.DefaultLanguage = "hindi";
			OpenMain(main);
			Post(new OnSyncLanguagesFinished { ListOfLanguages = new List<string> { "hindi", "tamil" } });
			main.SearchButtonPressed();
			var search = (SearchDisplayPanel)main.GetDisplay(MainPanel.MainPanelState.Search);

			Assert.Equal("hindi", PlayerPreferencesManager.DefaultLanguage);
			Assert.Equal("Hindi", Get<Text>(search, "SelectedLanguagesText").text);
			Assert.Equal(new[] { "hindi" }, Group(search, "SongName").LanguagesToDisplay);
		}

		/// <summary>
		/// Goes to the Requests tab and opens the new-request form from it; the form is the
		/// RequestSong display.
		/// </summary>
		static RequestSongPanel OpenRequestForm(MainPanel main)
		{
			main.RequestsButtonPressed();
			((RequestsDisplayPanel)main.GetDisplay(MainPanel.MainPanelState.Requests)).ButtonOpenNewSongRequest();
			return (RequestSongPanel)main.GetDisplay(MainPanel.MainPanelState.RequestSong);
		}

		[Fact]
		public void RequestFormFindsMatchesAndSavesTheRequest()
		{
			var main = MainScene();
			var matching = Record<OnSendMatchingRequests>();
			var existing = Record<OnSendSearchingForExistingSongs>();
			var saved = Record<OnSendSongRequest>();
			OpenMain(main);
			var form = OpenRequestForm(main);
			var fields = Get<InputField[]>(form, "InputFields");
			Assert.Equal(MainPanel.MainPanelState.RequestSong, main.GetCurrentState());

			fields[0].text = "Tum Hi Ho";
			// After the 0.3 s wait, one edit of the name field sends both a matching-requests
			// search and an existing-songs search for that name.
			form.InputFieldModified();
			PlayerLoop.Run(0.3f);
			Assert.Equal("Tum Hi Ho", matching.Single().SearchValue);
			Assert.Equal("Tum Hi Ho", existing.Single().SearchValue);
			var similar = new OnSendMatchingRequestResults
			{
				SearchString = "Tum Hi Ho", RequestsType = MatchingRequestsSearchType.SIMILAR, Sucess = true,
				SimilarMatchingSongRequests = new List<SongRequest> { new SongRequest { SongName = "Tum Se Hi", RequestCount = 3 } }
			};
			Post(similar);
			Assert.Single(Group(form, "Similar Requests").ListOfDisplayDatas);
			Assert.True(Group(form, "New Request").Enabled);

			// The "still no match" path lets the user fill in the other fields. Saving sends name,
			// movie and artist from fields 0, 1 and 3, and returns to the Requests tab.
			form.StillNoMatchButtonPressed();
			fields[1].text = "Aashiqui 2";
			fields[3].text = "Arijit";
			form.SaveButtonPressed();
			Assert.Equal(("Tum Hi Ho", "Aashiqui 2", "Arijit"), (saved.Single().SongName, saved.Single().Movie, saved.Single().SongArtist));
			Assert.Equal(MainPanel.MainPanelState.Requests, main.GetCurrentState());

			((RequestsDisplayPanel)main.GetDisplay(MainPanel.MainPanelState.Requests)).ButtonOpenNewSongRequest();
			fields[0].text = "Tum Hi Ho";
			form.InputFieldModified();
			PlayerLoop.Run(0.3f);
			Post(similar);
			Assert.True(main.DalnodexViewScroller.CurrentDisplayObjects.Single(d => d.Data.ParentGroup.ID == "New Request").GetComponentInChildren<Button>().interactable);
		}

		[Fact]
		public void LibraryOpensAnAlbumAndBackReturnsToItsTab()
		{
			var main = MainScene();
			OpenMain(main);
			main.LibraryButtonPressed();
			var library = main.GetDisplay(MainPanel.MainPanelState.Library);
			Assert.Equal("Songs", Current(library));

			// The library starts on "Songs"; the tab switch goes through the non-public handler
			// with the tab id.
			Call(library, "HandleTabButton", "Albums");
			Post(Results(SearchTypes.LibraryAlbums, DisplayObjectType.ALBUM_INFO, new AlbumInfo { Id = 7, AlbumName = "Album A", Language = "hindi" }));
			// Opening album Id 7 from the Albums tab shows a group whose id is "Album", the id and
			// the tab name, with the album name as its header.
			main.DalnodexViewScroller.CurrentDisplayObjects.OfType<AlbumDisplay>().Single().OnClicked();
			Assert.Equal("Album7Albums", Current(library));
			Assert.Equal("Album A", Group(library, "Album7Albums").HeaderTittle);

			// Back returns from the album group to the tab it was opened from.
			main.OnBackButton();
			Assert.Equal("Albums", Current(library));
		}

		[Fact]
		public void OfflineLibraryWithNoStoredSongsShowsItsEmptyText()
		{
			var main = MainScene();
			OpenMain(main);
			// With the connection lost, the library lists stored songs; an empty result puts the
			// empty text in the header's first row.
			gui.LostInternetConnection();
			main.LibraryButtonPressed();
			var library = main.GetDisplay(MainPanel.MainPanelState.Library);

			Post(Results(SearchTypes.StoredSongs, DisplayObjectType.USER_SONG));
			Assert.Equal("No stored songs yet", ((HeaderDisplayGroup)Group(library, "Stored Songs")).ListOfObjectDatasInDisplayHeader[0].Param);
		}

		[Fact]
		public void LessonsOpenAClassAndATopicAndBackSkipsToTheClassPage()
		{
			var main = MainScene();
			OpenMain(main, enrolled: true);
			var lessons = main.GetDisplay(MainPanel.MainPanelState.Lessons);
			Assert.Equal(MainPanel.MainPanelState.Lessons, main.GetCurrentState());
			var lesson = new LessonInfo { title = "Lesson 1", enabled = true, userLessonSong = Song("Lesson song") };
			var topic = new LessonTopicInfo { ID = 3, Title = "Chords", Enabled = true, LessonList = new List<LessonInfo> { lesson } };
			var module = new ModuleInfo { ID = 2, Title = "Basics", ListTopicInfo = new List<LessonTopicInfo> { topic } };
			var guitar = new ClassInfo { serverID = 1, title = "Guitar", moduleList = new List<ModuleInfo> { module } };
			var results = Results(SearchTypes.Classes, DisplayObjectType.CLASS_INFO, guitar);
			results.classInfo = new List<ClassInfo> { guitar };
			Post(results);

			// Group ids chain each level's title and id: the class is "Guitar1", its module
			// "Guitar1Basics2" and the topic "Guitar1Basics2Chords3".
			main.DalnodexViewScroller.CurrentDisplayObjects.OfType<ClassLessonButton>().Single().OnClicked();
			Assert.Equal("Guitar1", Current(lessons));
			var rows = ((HeaderDisplayGroup)Group(lessons, "Guitar1Basics2")).ListOfObjectDatasInDisplayHeader;
			Enumerable.Range(0, rows.Count).Select(i => rows[i]).Single(d => d.DisplayType == DisplayObjectType.TOPIC_INFO).OnClickAction();
			Assert.Equal("Guitar1Basics2Chords3", Current(lessons));

			// Back from the topic skips the module and lands on the class page, and a second back
			// returns to "Lessons".
			main.OnBackButton();
			Assert.Equal("Guitar1", Current(lessons));
			main.OnBackButton();
			Assert.Equal("Lessons", Current(lessons));
		}

		// ---- profile ----

		[Fact]
		public void ProfileShowsTheWeeksStatisticsAndExportsThemAsCsv()
		{
			var menu = Panel<MenuPanel>(gui.transform, PanelType.MenuPanel);
			Get<GameObject>(menu, "MenuButtonGO").AddComponent<Button>();
			var profile = Panel<UserPanel>(gui.transform, PanelType.UserPanel);
			var week = Get<WeekInfo>(profile, "weekInfo");
			// One WeekData entry per WeekDays value, each with its own bar, slider and text
			// children under the week view.
			Get<List<WeekData>>(week, "weekDataList").AddRange(Enum.GetValues(typeof(WeekDays)).Cast<WeekDays>().Select(day => new WeekData
			{
				WekDay = day, parentObject = Child(week.transform, "Bars"), SliderImagesParent = Child(week.transform, "Slider"), NoSliderImage = Child(week.transform, "None"),
				WekDayText = Child(week.transform, "Day").AddComponent<Text>(), WeekMinutesText = Child(week.transform, "Minutes").AddComponent<Text>()
			}));
			Add<LoadingOverlay>(scene.transform);
			var blocker = Add<Blocker>(scene.transform);
			// The profile's pool prefabs carry an Image next to the LayoutElement instead of a
			// Button.
			Pool(Cells.Select(c => (c.Item1, Prefab(c.Item2, typeof(LayoutElement), typeof(Image)))).ToArray());
			Start();
			// The played week totals 90 minutes with a previous best of 45, shown as "1h 30m" and
			// "45m". Its Monday has two sessions, which become two slider children in the first
			// day entry.
			var played = new WeekStatusData { WeekID = 1, WeekStartDate = new DateTime(2021, 3, 1), TotalTime = 90, PreviousBestTime = 45 };
			played.ListOfWeekDaysData.Add(new DayInformation { Day = WeekDays.Monday, TotalTimeForTheDay = 90, ListOfDaySessionsDuration = new List<int> { 30, 60 } });
			played.ListOfTopicsData.Add(new TopicInformation { TopicName = "Chords", TotalTimeInMinutes = 90 });
			var idle = new WeekStatusData { WeekID = 2, WeekStartDate = new DateTime(2021, 3, 8) };
			idle.ListOfWeekDaysData.AddRange(Enum.GetValues(typeof(WeekDays)).Cast<WeekDays>().Select(day => new DayInformation { Day = day }));
			gui.UserProfile = new UserProfile { Email = "ana@example.com", FirstName = "Ana", LastName = "Lima", UserSongsStatisticsStatus = new List<WeekStatusData> { idle, played } };

			menu.Profile();
			profile.InitializeSongsStatistics();
			Assert.Equal("Ana Lima", Get<Text>(profile, "UserNameText").text);
			Assert.Equal("1h 30m", Get<Text>(profile, "totalTimeText").text);
			Assert.Equal("45m", Get<Text>(profile, "previousBestText").text);
			Assert.Equal(2, Get<List<WeekData>>(week, "weekDataList")[0].SliderImagesParent.transform.childCount);
			// Going to the previous week shows the idle week, whose total shows as "0".
			Get<Button>(profile, "previousWeekButton").onClick.Invoke();
			Assert.Equal(new DateTime(2021, 3, 8).ToString("MMM dd yyyy"), Get<Text>(profile, "weekStartDateText").text);
			Assert.Equal("0", Get<Text>(profile, "totalTimeText").text);

			var listener = new HttpListener();
			// The port is derived from the process id and lies between 20000 and 39999; for
			// example, process id 123456 gives 20000 + 3456 = 23456.
			var port = 20000 + System.Environment.ProcessId % 20000;
			listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			listener.Start();
			// Answers a single request with a small CSV and reports the request path, which must
			// end with the profile's email.
			var serve = Task.Run(() =>
			{
				var context = listener.GetContext();
				var csv = Encoding.UTF8.GetBytes("week,minutes\n1,90\n");
				context.Response.OutputStream.Write(csv, 0, csv.Length);
				context.Response.Close();
				return context.Request.Url.AbsolutePath;
			});
			var baseUrl = EnvironmentVariables.URLBase;
			// The API base is pointed at the local listener only for the export. The finally block
			// restores it and stops the listener even if the wait fails.
			EnvironmentVariables.URLBase = "http://127.0.0.1:" + port + "/api";
			try
			{
				Get<Button>(profile, "exportCSV").onClick.Invoke();
				// The export counts as done once a URL ending in ".CSV" has been opened; its local
				// file must hold exactly the served bytes, and the blocker must be down.
				Assert.True(PlayerLoop.RunUntil(() => PlayerLoop.OpenedUrls.Any(u => u.EndsWith(".CSV")), 10f));
			}
			finally
			{
				EnvironmentVariables.URLBase = baseUrl;
				listener.Stop();
			}
			Assert.EndsWith("/ana@example.com", serve.Result);
			Assert.Equal("week,minutes\n1,90\n", File.ReadAllText(new Uri(PlayerLoop.OpenedUrls.Last()).LocalPath));
			Assert.False(blocker.IsActive());
		}

		[Fact]
		public void PopupCallbackCanOpenTheSamePopupAgain()
		{
			var modal = Panel<ModalPanel>(gui.transform, PanelType.ModalPanel, PanelExibitionType.ADDITIVE);
			var question = Panel<ModalYesNoPanel>(gui.transform, PanelType.ModalYesNoPanel, PanelExibitionType.ADDITIVE);
			Start();
			bool closed = false;
			bool? answer = null;

			// Each callback opens the same popup again. The first pass closes both popups and
			// their callbacks reopen them, and the second pass closes the reopened ones, so closed
			// becomes true and answer false.
			ModalPanel.Show("Saving", "The recording could not be saved.", () => ModalPanel.Show("Saving", "Try again later.", () => closed = true));
			ModalYesNoPanel.Show("Exit?", "Would you like to exit?", null, null, yes => ModalYesNoPanel.Show("Exit?", "Save first?", null, null, save => answer = save));
			for (int i = 0; i < 2; i++)
			{
				modal.ButtonPressed();
				question.ButtonPressed(false);
				PlayerLoop.Run(0.5f);
			}
			Assert.True(closed);
			Assert.False(answer);
		}

		[Fact]
		public void RequestFormKeepsResultsOfUnchangedTermsAndAsksAgainAfterTheNameWasCleared()
		{
			var main = MainScene();
			var existing = Record<OnSendSearchingForExistingSongs>();
			OpenMain(main);
			var form = OpenRequestForm(main);
			var fields = Get<InputField[]>(form, "InputFields");
			fields[0].text = "Tum Hi Ho";
			form.InputFieldModified();
			PlayerLoop.Run(0.3f);
			Post(new OnSendMatchingRequestResults { SearchString = "Tum Hi Ho", RequestsType = MatchingRequestsSearchType.EXISTING, Sucess = true, ExistingSongs = new List<UserSong> { Song("Tum Hi Ho") } });

			fields[3].text = "Arijit";
			// Editing and cancelling another field (index 3) must not repeat the search, so the
			// existing-song result stays.
			form.CancelButtonPressed(3);
			PlayerLoop.Run(0.3f);
			Assert.Single(Group(form, "Existing Songs").ListOfDisplayDatas);

			// Clearing the name and typing it again sends a new existing-songs search, making two
			// in all.
			fields[0].text = string.Empty;
			form.InputFieldModified();
			PlayerLoop.Run(0.3f);
			fields[0].text = "Tum Hi Ho";
			form.InputFieldModified();
			PlayerLoop.Run(0.3f);
			Assert.Equal(2, existing.Count);
		}
	}

	/// <summary>
	/// Search and request jobs that run through the app's controllers against the backend stand-in.
	/// </summary>
	[Collection("PlayerLoop")]
	public class SearchAndRequestTests : IClassFixture<AppStartTests.App>
	{
		/// <summary>
		/// The fixture instance is not used here; requesting it is what ties these tests to the
		/// started app.
		/// </summary>
		public SearchAndRequestTests(AppStartTests.App app)
		{
		}

		[Fact]
		public void SearchWithoutHitsIsReportedEmptyAndANewRequestKeepsItsArtist()
		{
			LogIn();
			// A search term with no hits comes back as a World result with FoundString false and
			// no searched-song lists.
			OnSendDisplayResults none = Wait<OnSendDisplayResults>(() => Post(new OnSendSearchRequest { SearchValue = "Xylophonia" }), r => r.SearchType == SearchTypes.World);
			Assert.False(none.FoundString);
			Assert.Empty(none.DictListsSearchedSongs);

			Wait<OnSongRequestSuccess>(() => Post(new OnSendSongRequest { SongName = "Paper Boats", SongArtist = "Meera Iyer", Lyricist = "Ravi Lal", Year = "2021" }));
			// The similar-request lookup for the new song's name must return that request with the
			// artist it was saved with.
			OnSendMatchingRequestResults similar = Wait<OnSendMatchingRequestResults>(() => Post(new OnSendMatchingRequests { SearchValue = "Paper Boats", MaxNumberOfList = 5 }),
				r => r.RequestsType == MatchingRequestsSearchType.SIMILAR);
			Assert.Equal("Meera Iyer", similar.SimilarMatchingSongRequests.Single().SongArtist);
		}
	}
}
