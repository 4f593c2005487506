/*
 * Places the library's components the way the game's scenes and code do, then checks what comes
 * out. The tests cover localized texts and language switchers, touch buttons and dragging, pools
 * across scene loads, anchoring and screen scaling, and prefs saved and reloaded. They also cover
 * text, enum and collection helpers, activators, the analytics and rating bridges, screen
 * definitions, camera tools, platform filters and geometry helpers. Frames, touches, screens and
 * the log are driven through the host helpers the class inherits. Local helpers reset private
 * statics by reflection, build internal types, capture console output, and configure localized or
 * switching objects before enabling them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Boomlagoon.JSON;
using MiteRa.CommonTools;
using MiteRa.CommonTools.CameraTools;
using MiteRa.CommonTools.Controllers;
using MiteRa.CommonTools.Controllers.Activators;
using MiteRa.CommonTools.Localization;
using MiteRa.CommonTools.Pools;
using MiteRa.CommonTools.Rating;
using MiteRa.CommonTools.ScreenDefinitionManager;
using MiteRa.CommonTools.StructuredPrefs;
using MiteRa.CommonTools.Tracking;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using Prefs = MiteRa.CommonTools.StructuredPrefs.StructuredPlayerPrefs;

// The studio library (jobs 20-23, 25-27, 32, 33) placed and called as the game's scenes and code do.
public class LibraryTests : GameTest {
	/// <summary>
	/// Counts LanguageChanged calls, so a test can see how often a language switch notifies
	/// L10nBehaviour subclasses.
	/// </summary>
	public class LanguageWatcher : L10nBehaviour {
		public int changes;

		public override void LanguageChanged() {
			changes++;
		}
	}

	/// <summary>
	/// An empty singleton used to check that a kept instance outlives a scene load.
	/// </summary>
	public class Keeper : SingletonBehavior<Keeper> {
	}

	internal static void SetStatic(Type type, string field, object value) {
		// Writes a private static field, which lets a test clear cached singletons and bridges so
		// the next call builds them again. A wrong field name makes GetField return null and
		// SetValue throw.
		type.GetField(field, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, value);
	}

	internal static T Internal<T>(string typeName) {
		// Looks up a type by full name in the game's assembly and creates it through a non-public
		// parameterless constructor.
		return (T) Activator.CreateInstance(typeof(GameManager).Assembly.GetType(typeName), true);
	}

	// What the calls print (the device stand-in prints the calls it receives).
	private static string Printed(Action action) {
		// Console output goes to a StringWriter and is restored in finally, so even a throwing
		// action leaves the console as it was.
		TextWriter old = Console.Out;
		StringWriter writer = new StringWriter();
		Console.SetOut(writer);
		try {
			action();
		} finally {
			Console.SetOut(old);
		}
		return writer.ToString();
	}

	private static GameObject Localized(string name, Type text, string id, string key, int count, string pattern = null) {
		// The serialized fields are set before SetActive, so the component already has them when
		// it first runs.
		GameObject go = Place(name, text, typeof(L10nGameObject));
		L10nGameObject l10n = go.GetComponent<L10nGameObject>();
		Serialized(l10n, "id", id);
		Serialized(l10n, "key", key);
		Serialized(l10n, "count", count);
		Serialized(l10n, "pattern", pattern);
		go.SetActive(true);
		return go;
	}

	private static L10nSwitcher Switcher(string language) {
		GameObject go = Place("Switch " + language, typeof(Text), typeof(L10nSwitcher));
		Serialized(go.GetComponent<L10nSwitcher>(), "targetLanguage", language);
		go.SetActive(true);
		return go.GetComponent<L10nSwitcher>();
	}

	[Fact]
	public void Job20_TextsFollowTheSystemLanguageThenTheLanguageASwitcherPicks() {
		Application.systemLanguage = SystemLanguage.French;
		// No config is written here, so the game's own resources decide: only fr is accepted
		// beside the default en.
		Assert.Equal(new List<string> { "fr" }, L10n.acceptedLanguages);
		Assert.Equal("en", L10n.DefaultLanguage);
		Assert.Equal("fr", L10n.Language);

		// unlock_stars with count 2 is formatted into the pattern, which gives the leading > in
		// the French text below.
		GameObject stars = Localized("Stars", typeof(GUIText), "stars", "unlock_stars", 2, "> {0}");
		GameObject credits = Localized("Credits", typeof(TextMesh), null, "credits1", 0);
		GameObject pro = Localized("Pro", typeof(TMPro.TextMeshPro), null, "credits1", 0);
		GameObject custom = Localized("Custom", typeof(Text), "custom", "world01", 0);
		// The custom text for id custom replaces the world01 entry once the texts refresh.
		L10n.SetCustomText("custom", "Abysse");
		L10nSwitcher fr = Switcher("fr"), english = Switcher("default");
		LanguageWatcher watcher = new GameObject("Watcher").AddComponent<LanguageWatcher>();

		Assert.Equal("> Gagnez encore 2 étoiles dans le monde précédent pour débloquer", stars.GetComponent<GUIText>().text);
		Assert.Equal("A game by the studio team", credits.GetComponent<TextMesh>().text);
		Assert.Equal("A game by the studio team", pro.GetComponent<TMPro.TextMeshPro>().text);
		// A switcher's label is green while its target is the current language, and white
		// otherwise.
		Assert.Equal(Color.green, fr.GetComponent<Text>().color);

		// Switching stores default in PlayerPrefs, updates every localized text and recolours the
		// switchers. It also calls LanguageChanged exactly once on the watcher.
		english.SwitchToTargetLanguage();
		Assert.Equal("default", PlayerPrefs.GetString("language"));
		Assert.Equal("> Win 2 more stars in the previous world to unlock", stars.GetComponent<GUIText>().text);
		Assert.Equal("Abysse", custom.GetComponent<Text>().text);
		Assert.Equal(Color.white, fr.GetComponent<Text>().color);
		Assert.Equal(Color.green, english.GetComponent<Text>().color);
		Assert.Equal(1, watcher.changes);

		// A stored choice wins over the system language.
		Application.systemLanguage = SystemLanguage.French;
		Assert.Equal("default", L10n.Language);
	}

	[Fact]
	public void Job21_ButtonRaisesItsEventsOnATapAndADraggedButtonFollowsTheFingerWithoutAClick() {
		MainCamera();
		GameObject go = Place("Button", typeof(BoxCollider2D), typeof(AbstractButton));
		// A z of 5 is set so the drag check below can show that depth is kept.
		go.transform.position = new Vector3(0f, 0f, 5f);
		go.transform.localScale = new Vector3(100f, 100f, 1f);
		AbstractButton button = go.GetComponent<AbstractButton>();
		button.draggable = true;
		go.SetActive(true);
		List<string> events = LibraryRulesTests.Record(button);
		Frames(1);

		LibraryRulesTests.Touches(TouchPhase.Began, 512f, TouchPhase.Ended, 512f);
		// A tap on the centre raises the full press sequence, ending in Clicked.
		Assert.Equal(new[] { "InputDown", "Enter", "Pushed", "Released", "InputUp", "Clicked" }, events);

		events.Clear();
		LibraryRulesTests.Touches(TouchPhase.Began, 512f, TouchPhase.Moved, 612f, TouchPhase.Moved, 712f, TouchPhase.Ended, 712f);
		// Two moves of 100 pixels move the button 200 units in x with z kept at 5. The drag ends
		// in DragStop and no Clicked.
		Assert.Equal(new Vector3(200f, 0f, 5f), go.transform.position);
		Assert.Contains("DragStart", events);
		Assert.Equal("DragStop", events[events.Count - 1]);
		Assert.DoesNotContain("Clicked", events);
		Assert.False(button.isDragged);

		// A flick off the button leaves it up, so the next press goes down again.
		events.Clear();
		// The press ends at x 900, outside the button, so InputUpOutside closes it without
		// Released.
		LibraryRulesTests.Touches(TouchPhase.Began, 712f, TouchPhase.Ended, 900f, TouchPhase.Began, 712f);
		Assert.Equal(new[] { "InputDown", "Enter", "Pushed", "InputUpOutside", "InputDown", "Enter", "Pushed" }, events);

		events.Clear();
		// SimulateClick raises Clicked only while the component is enabled, so the second call
		// adds nothing.
		button.SimulateClick();
		button.enabled = false;
		button.SimulateClick();
		Assert.Equal(new[] { "Clicked" }, events);

		// A renderer-only button seen through a perspective camera (one unit a pixel at its depth) is
		// touched and dragged in its own plane.
		Camera eye = new GameObject("Eye").AddComponent<Camera>();
		// With a 90 degree field of view and the button 384 units deep, half the 768-pixel screen
		// height spans 384 units. A pixel is then one unit in the button's plane, so 100 pixels of
		// drag move it about 100.
		eye.fieldOfView = 90f;
		GameObject shown = Place("Shown", typeof(MeshRenderer), typeof(AbstractButton));
		shown.transform.position = new Vector3(0f, 0f, 384f);
		shown.transform.localScale = new Vector3(100f, 100f, 1f);
		shown.GetComponent<AbstractButton>().referenceCamera = eye;
		shown.GetComponent<AbstractButton>().draggable = true;
		shown.SetActive(true);
		events = LibraryRulesTests.Record(shown.GetComponent<AbstractButton>());
		LibraryRulesTests.Touches(TouchPhase.Began, 512f, TouchPhase.Moved, 562f, TouchPhase.Moved, 612f, TouchPhase.Ended, 612f);
		Assert.Contains("InputDown", events);
		Assert.InRange(shown.transform.position.x, 99f, 101f);
	}

	[Fact]
	public void Job22_AutoInstantiatedPoolsWarmUpHandOutReuseAndTakeBackTheirObjectsAcrossScenes() {
		// Every scene loaded from here on gets a main camera through this hook.
		EngineHost.PlaceScene = scene => MainCamera();
		Place("Pools", typeof(PoolAutoInstantiator)).SetActive(true);
		GameObjectPool rings = GameObjectPool.GetInstance("MineRing");
		Assert.Equal(8, UnityEngine.Object.FindObjectsOfType<GameObjectPool>().Length);
		// Eight pools exist in all, and MineRing starts with two warm rings.
		Assert.Equal(2, rings.Available);

		bool strong;
		// The first two allocations take warm rings, so strong is false. The third finds none
		// free, creates one and sets strong.
		GameObject first = rings.Allocate(new Vector3(5f, 6f, 0f), Quaternion.identity, out strong);
		Assert.False(strong);
		Assert.True(first.activeSelf);
		Assert.Equal(new Vector3(5f, 6f, 0f), first.transform.position);
		rings.Allocate(Vector3.zero, Quaternion.identity);
		rings.Allocate(Vector3.zero, Quaternion.identity, out strong);
		Assert.True(strong);
		Assert.Equal(3, rings.Allocated);
		// TotalAllocated counts every ring ever created, which is three here.
		Assert.Equal(3, rings.TotalAllocated);

		// The pools and their objects outlive the scene; each ring asks to go back at the end of
		// its animation.
		Application.LoadLevel("WorldSelect");
		// Ninety frames let each ring's animation finish and hand it back. The rings outlive the
		// load as inactive objects.
		Frames(90);
		Assert.Same(rings, GameObjectPool.GetInstance("MineRing"));
		Assert.Equal(0, rings.Allocated);
		Assert.Equal(3, rings.Available);
		Assert.False(first.activeSelf);
		// != uses Unity's overloaded comparison, so this shows the ring was not destroyed, not
		// just that the reference is set.
		Assert.True(first != null);
		Assert.DoesNotContain(EngineHost.Log, line => line.Contains("Exception") || line.StartsWith("Error"));
	}

	[Fact]
	public void Job23_AnchoredAndAdaptedElementsKeepTheirPlaceAndSizeOnAnotherScreen() {
		MainCamera();
		GameObject go = Place("Corner", typeof(AutoAnchor));
		go.transform.position = new Vector3(0f, 0f, 3f);
		AutoAnchor anchor = go.GetComponent<AutoAnchor>();
		anchor.anchor = TextAnchor.UpperRight;
		anchor.offsetFromAnchor = new Vector2(100f, 50f);
		anchor.minimumScreenRatio = 1f;
		go.SetActive(true);
		Frames(1);
		// The element sits 100 x 50 inward from the upper-right corner of a 1024 x 768 view
		// centred on the origin: 512 - 100 = 412 and 384 - 50 = 334, with z kept at 3.
		Assert.Equal(new Vector3(412f, 334f, 3f), go.transform.position);

		// Passing true saves the scale along with the placement, as the pop below brings
		// localScale back to one.
		anchor.PushStatus(true);
		anchor.SetAnchor(TextAnchor.LowerLeft);
		anchor.offsetFromAnchor = new Vector2(-100f, -100f);
		go.transform.localScale = new Vector3(2f, 2f, 2f);
		Frames(1);
		// Lower left with offset -100, -100 moves inward from the corner: -512 + 100 = -412 and
		// -384 + 100 = -284.
		Assert.Equal(new Vector3(-412f, -284f, 3f), go.transform.position);
		anchor.PopStatus();
		Frames(1);
		Assert.Equal(new Vector3(412f, 334f, 3f), go.transform.position);
		Assert.Equal(Vector3.one, go.transform.localScale);

		// An animated pop starts where the element is and moves it back over the duration.
		anchor.PushStatus();
		anchor.SetAnchor(TextAnchor.MiddleCenter);
		anchor.offsetFromAnchor = Vector2.zero;
		Frames(1);
		Assert.Equal(new Vector3(0f, 0f, 3f), go.transform.position);
		int done = 0;
		// The pop runs linearly over 0.5 s, about 30 frames at 60 a second. After 15 frames x is
		// near halfway to 412, and the callback runs once at the end.
		anchor.PopStatusWithAnimation(0.5f, Holoville.HOTween.EaseType.Linear, () => done++);
		Frames(1);
		Assert.InRange(go.transform.position.x, 0f, 30f);
		Frames(14);
		Assert.InRange(go.transform.position.x, 150f, 260f);
		Assert.Equal(0, done);
		Frames(20);
		Assert.Equal(1, done);
		Assert.Equal(new Vector3(412f, 334f, 3f), go.transform.position);

		GameObject label = Place("Label", typeof(GUITexture), typeof(GUIText), typeof(ScreenResolutionAdapter));
		label.GetComponent<GUITexture>().pixelInset = new Rect(10f, 20f, 100f, 50f);
		label.GetComponent<GUIText>().fontSize = 30;
		label.GetComponent<GUIText>().pixelOffset = new Vector2(10f, 10f);
		label.GetComponent<ScreenResolutionAdapter>().minimalTextFontSize = 20;
		label.SetActive(true);
		GameObject sprite = Place("Sprite", typeof(ScreenResolutionAdapter));
		sprite.GetComponent<ScreenResolutionAdapter>().minimumScreenRatio = 1f;
		sprite.GetComponent<ScreenResolutionAdapter>().applyToTransform = true;
		sprite.SetActive(true);

		Screen.width = 512;
		Screen.height = 384;
		// At half the screen size the ratio is 0.5. Insets and offsets halve, and the font stops
		// at its minimum of 20 instead of 15. The label's transform is untouched, while the
		// sprite, which applies to its transform, ends at scale 2.
		Frames(1);
		Assert.Equal(0.5f, ScreenTools.screenRatio);
		Assert.Equal(new Rect(5f, 10f, 50f, 25f), label.GetComponent<GUITexture>().pixelInset);
		Assert.Equal(20, label.GetComponent<GUIText>().fontSize);
		Assert.Equal(new Vector2(5f, 5f), label.GetComponent<GUIText>().pixelOffset);
		Assert.Equal(Vector3.one, label.transform.localScale);
		Assert.Equal(new Vector3(2f, 2f, 2f), sprite.transform.localScale);
		// The anchor's offset keeps its minimum ratio of 1: 100 x 50 screen pixels from the corner.
		Assert.Equal(new Vector3(312f, 284f, 3f), go.transform.position);

		// With a camera of its own, a kept offset is measured on that camera's screen.
		anchor.referenceCamera = new GameObject("Other").AddComponent<Camera>();
		anchor.referenceCamera.transform.position = new Vector3(1000f, 0f, -10f);
		anchor.referenceCamera.orthographic = true;
		Frames(1);
		Vector3 placed = go.transform.position;
		// Passing true keeps the current on-screen offset, so changing the anchor to lower left
		// leaves the element where it was.
		anchor.SetAnchor(TextAnchor.LowerLeft, true);
		Frames(1);
		Assert.Equal(placed, go.transform.position);
	}

	[Fact]
	public void Job25_StructuredPrefsKeepNestedGroupsArraysAndValuesForTheNextStart() {
		// Prefs go to a temporary file, which is deleted in finally.
		EngineHost.PrefsPath = Path.GetTempFileName();
		try {
			// During a batch edit nothing reaches PlayerPrefs until Flush, as the HasKey checks on
			// either side of it show.
			Prefs.StartBatchEdit();
			Assert.True(Prefs.CreateGroup("player"));
			Prefs.SetString("name", "Nemo");
			Prefs.SetInt("level", 3);
			// Passing true makes scores an array and the current group, so the Add calls below
			// fill it.
			Assert.True(Prefs.CreateGroup("scores", true));
			Prefs.AddInt(10);
			Prefs.AddFloat(2.5f);
			Prefs.AddBool(true);
			Prefs.AddNull();
			// CreateGroupInArray appends a group as the fifth element and enters it.
			Assert.True(Prefs.CreateGroupInArray());
			Prefs.SetString("medal", "gold");
			Prefs.MoveToRoot();
			Prefs.SetBool("sound", false);
			// Creating a group under a name that already exists returns false.
			Assert.False(Prefs.CreateGroup("player"));
			Assert.False(PlayerPrefs.HasKey("com.mitera.structuredprefs"));
			Prefs.Flush();
			Assert.True(PlayerPrefs.HasKey("com.mitera.structuredprefs"));
			// volume is written after Flush but before EndBatchEdit, and it is still read back
			// after the restart, so ending the batch stores it.
			Prefs.SetFloat("volume", 0.25f);
			Prefs.EndBatchEdit();
			PlayerPrefs.Save();

			EngineHost.Reset();
			// Reset stands for a restart. Clearing the cached instance makes the next call load
			// from the saved prefs.
			SetStatic(typeof(Prefs), "_singleInstance", null);
			Prefs.Flush();
			Assert.Equal(StructuredPrefsType.Group, Prefs.Type("player"));
			Assert.False(Prefs.GetBool("sound", true));
			Assert.Equal(0.25f, Prefs.GetFloat("volume"));
			Assert.True(Prefs.MoveToGroup("player"));
			Assert.Equal("Nemo", Prefs.GetString("name"));
			Assert.Equal(3, Prefs.GetInt("level"));
			Assert.True(Prefs.IsArray("scores"));
			Assert.True(Prefs.MoveToGroup("scores"));
			// Four added values plus the group give a length of five.
			Assert.Equal(5, Prefs.Length);
			Assert.Equal(10, Prefs.GetInt(0));
			Assert.Equal(2.5f, Prefs.GetFloat(1));
			Assert.True(Prefs.GetBool(2));
			Assert.True(Prefs.IsNull(3));
			Assert.True(Prefs.IsGroup(4));
			Assert.True(Prefs.MoveToGroup(4));
			Assert.Equal("gold", Prefs.GetString("medal"));
			// The medal group's parent is the scores array, and two more steps lead back to the
			// root.
			Prefs.MoveToParentGroup();
			Assert.True(Prefs.CurrentGroupIsArray);
			Prefs.MoveToParentGroup();
			Prefs.MoveToParentGroup();
			Assert.True(Prefs.CurrentGroupIsRoot);
			Assert.DoesNotContain(EngineHost.Log, line => line.StartsWith("Error"));
		} finally {
			File.Delete(EngineHost.PrefsPath);
		}
	}

	[Fact]
	public void Job26_TextAndNumberToolsDoWhatTheGameAsksOfThem() {
		// strong and em become b and i. Font attributes turn into nested color then size tags
		// while face is dropped, and an empty em pair disappears.
		Assert.Equal("<b>Bold</b> and <color=\"red\"><size=\"12\"><i>red</i></size></color>",
			StringTools.ConvertHTMLToUnityFormat("<strong>Bold</strong> and <font color=\"red\" size=\"12\" face=\"x\"><em>red</em></font><em></em>"));
		Assert.Equal("Press <i>Start</i>", StringTools.ConvertHTMLToUnityFormat("Press <EM>Start</EM>"));
		// Tag names match regardless of case, and a font tag with no attributes is removed while
		// its text is kept.
		Assert.Equal("<size=\"9\">Big</size> and plain", StringTools.ConvertHTMLToUnityFormat("<FONT SIZE=\"9\">Big</FONT> and <font>plain</font>"));
		// Lines break at spaces so that none is longer than 8 characters, and existing newlines
		// are kept.
		Assert.Equal("one two\nthree\nfour five", StringTools.SplitInLines("one two three\nfour five", 8));
		Assert.Equal("fr", StringTools.SystemToISOLanguage(SystemLanguage.French));
		Assert.Equal("ja", StringTools.SystemToISOLanguage(SystemLanguage.Japanese));
		Assert.Equal("bg", StringTools.SystemToISOLanguage(SystemLanguage.Bulgarian));
		// An unknown language gives the fallback passed in.
		Assert.Equal("x", StringTools.SystemToISOLanguage(SystemLanguage.Unknown, "x"));
		// Block comments, even ones spanning lines, are stripped so that the Boomlagoon parser
		// reads 7.
		Assert.Equal(7.0, JSONObject.Parse(StringTools.CleanupJSONComments("{/* a */\"a\": /* b\n*/ 7}")).GetNumber("a"));
		Assert.Equal("cba", StringTools.ReverseString("abc"));
		Assert.Equal("00A0FF", StringTools.ToHex(new byte[] { 0, 160, 255 }));
		Assert.True(StringTools.IsValidEmail("captain.nemo@nautilus.sea"));
		Assert.False(StringTools.IsValidEmail("nemo@nautilus"));

		// Passive gets 0, as kinds[0] shows below, and Moving follows the explicit 5 with 6. The
		// default ends as Active.
		DynamicEnum kinds = new DynamicEnum("MineKind", e => {
			e.RegisterValue("Passive", false);
			e.RegisterValue(5, "Active");
			e.RegisterValue("Moving");
		});
		kinds.Lock();
		Assert.Same(kinds, DynamicEnum.GetEnum("MineKind"));
		Assert.Equal(6, (int) kinds["Moving"]);
		Assert.Equal("Active", kinds.Default.Name);
		Assert.Equal(DynamicEnum.UNDEFINED, (int) kinds.Undefined);
		// Given Active's value, GetDefinedValues returns the other values in order of
		// registration.
		Assert.Equal(new[] { "Passive", "Moving" }, Array.ConvertAll(kinds.GetDefinedValues(kinds[5]), v => v.Name));
		Assert.Equal(kinds[0], kinds["Passive"]);
		// After Lock no value can be added, and a second enum with the same name is refused.
		Assert.Throws<InvalidOperationException>(() => kinds.RegisterValue("Late"));
		Assert.Throws<ArgumentException>(() => new DynamicEnum("MineKind", e => { }));

		int[] numbers = { 1, 2, 3, 4, 5, 6, 7, 8 };
		ArrayTools.Shuffle(numbers);
		Array.Sort(numbers);
		Assert.Equal(new[] { 1, 2, 3, 4, 5, 6, 7, 8 }, numbers);
		List<string> names = new List<string> { "a", null, "b" };
		ArrayTools.Shuffle(names);
		Assert.Equal(2, names.CountNonNullValues());
		// Each order of three comes out about as often, from an array and from a list.
		int[] orders = new int[12];
		for (int i = 0; i < 30000; i++) {
			int[] a = { 0, 1, 2 };
			List<int> l = new List<int>(a);
			ArrayTools.Shuffle(a);
			ArrayTools.Shuffle(l);
			orders[a[0] * 2 + (a[1] > a[2] ? 1 : 0)]++;
			orders[6 + l[0] * 2 + (l[1] > l[2] ? 1 : 0)]++;
		}
		Assert.All(orders, n => Assert.InRange(n, 4700, 5300));
		Dictionary<string, int> stars = new Dictionary<string, int> { { "M1T1", 3 }, { "M1T2", 1 } };
		Assert.Equal(new[] { "M1T1", "M1T2" }, stars.KeysToArray());
		Assert.Equal(new[] { 3, 1 }, stars.ValuesToArray());
		Assert.Equal("M1T2", stars.GetKeyFromValue(1));
		// An empty dictionary gives null rather than an empty array.
		Assert.Null(new Dictionary<string, int>().KeysToArray());
	}

	[Fact]
	public void Job27_AButtonsActivatorReachesAnActivableThroughARouterAndRepeatsOnlyAfterItsInterval() {
		MainCamera();
		GameObject target = Place("Hidden wreck", typeof(Revealable));
		Revealable wreck = target.GetComponent<Revealable>();
		// The wreck starts hidden, and the router passes the activator's activation on to it.
		wreck.revealed = false;
		int reveals = 0;
		wreck.OnRevealed += sender => reveals++;
		target.SetActive(true);
		GameObject lever = Place("Lever", typeof(BoxCollider2D), typeof(BasicActivator), typeof(ActivatorButton));
		lever.transform.localScale = new Vector3(100f, 100f, 1f);
		lever.SetActive(true);
		BasicActivator activator = lever.GetComponent<BasicActivator>();
		List<string> events = new List<string>();
		activator.Activated += sender => events.Add("Activated");
		activator.Deactivated += sender => events.Add("Deactivated");
		activator.Changed += (sender, status) => events.Add("Changed " + status);
		GameObject router = Place("Router", typeof(ActivatorRouter));
		router.GetComponent<ActivatorRouter>().activator = activator;
		router.GetComponent<ActivatorRouter>().activable = wreck;
		router.SetActive(true);
		Frames(1);

		Tap(new Vector2(512f, 384f));
		// The second tap changes nothing: there is no second Activated, and the wreck is revealed
		// once.
		Tap(new Vector2(512f, 384f));
		Assert.True(wreck.revealed);
		Assert.Equal(1, reveals);
		Assert.Equal(new[] { "Activated", "Changed True" }, events);

		events.Clear();
		activator.triggerEventsRepeatedly = true;
		// With repeats on and a one-second interval, setting false again within a second is
		// ignored. After 70 frames, past one second, it fires again.
		activator.minimumInterval = 1f;
		activator.Active = false;
		activator.Active = false;
		Frames(30);
		activator.Active = false;
		Assert.Equal(new[] { "Deactivated", "Changed False" }, events);
		Frames(40);
		activator.Active = false;
		Assert.Equal(new[] { "Deactivated", "Changed False", "Deactivated", "Changed False" }, events);
	}

	[Fact]
	public void Job32_AnalyticsGoThroughTheAndroidBridgeAndRatingThroughTheDummyOrAndroidOne() {
		// Analytics on Android use the Android bridge, which talks to the device stand-in; rating uses
		// the dummy one in this non-Android build.
		Application.platform = RuntimePlatform.Android;
		string printed = Printed(() => {
			// Booting the splash scene on Android starts analytics through the Android bridge,
			// whose calls are printed.
			Boot("Splash");
			GoogleAnalytics.SendEventWithNumericValue("game_event", "level_completed", "M1T1", 1200);
			GoogleAnalytics.ResetView();
			Rater.UserDidSignificantEvent();
		});
		Assert.Contains("AndroidJavaObject com.mitera.tracking.GoogleAnalytics.Init(UA-00000000-0)", printed);
		Assert.Contains("AndroidJavaObject com.mitera.tracking.GoogleAnalytics.SendEventWithNumericValue(game_event, level_completed, M1T1, 1200)", printed);
		Assert.Contains("AndroidJavaObject com.mitera.tracking.GoogleAnalytics.SetView(null, False)", printed);
		// Elsewhere analytics go to the dummy bridge.
		SetStatic(typeof(GoogleAnalytics), "_bridge", null);
		Application.platform = RuntimePlatform.WindowsEditor;
		// The dummy bridge prints nothing.
		Assert.Equal("", Printed(() => GoogleAnalytics.SendEvent("ui_event", "dialog_started")));
		Assert.DoesNotContain("Appirater", printed);
		AndroidJavaClass appirater = new AndroidJavaClass("com.mitera.appiraterlib.Appirater");
		// The rater never reached the Android class during the boot, so its static is still 0.
		Assert.Equal(0, appirater.GetStatic<int>("SIG_EVENTS_UNTIL_PROMPT"));

		// With the Android rater set by hand, Setup's values land in the class statics and the
		// event call is forwarded.
		SetStatic(typeof(Rater), "_bridge", Internal<object>("MiteRa.CommonTools.Rating.AndroidRater"));
		printed = Printed(() => {
			Rater.Setup("", 1.5f, 4, 7, 2f, true);
			Rater.UserDidSignificantEvent();
		});
		Assert.Contains("AndroidJavaObject com.mitera.appiraterlib.Appirater.userDidSignificantEvent(True)", printed);
		Assert.Equal(1.5f, appirater.GetStatic<float>("DAYS_UNTIL_PROMPT"));
		Assert.Equal(4, appirater.GetStatic<int>("USES_UNTIL_PROMPT"));
		Assert.Equal(7, appirater.GetStatic<int>("SIG_EVENTS_UNTIL_PROMPT"));
		Assert.Equal(2f, appirater.GetStatic<float>("TIME_BEFORE_REMINDING"));
		Assert.True(appirater.GetStatic<bool>("DEBUG"));
	}

	[Fact]
	public void Job33_ScreenDefinitionsCameraToolsAndPlatformHelpersActInAScene() {
		Resolution[] resolutions = Screen.resolutions;
		// The current screen, 1024 x 768, is the entry shown in green. An entry without a refresh
		// rate leaves out the Hz part.
		Screen.resolutions = new[] {
			new Resolution { width = 800, height = 600, refreshRate = 60 },
			new Resolution { width = 1024, height = 768, refreshRate = 60 },
			new Resolution { width = 1280, height = 720 },
		};
		try {
			GameObject list = new GameObject("List");
			GameObject entry = Place("Entry", typeof(Text), typeof(ScreenDefinitionTextEntry));
			GameObject manager = Place("Definitions", typeof(ScreenDefinitionManager));
			manager.GetComponent<ScreenDefinitionManager>().entryContainer = list.transform;
			manager.GetComponent<ScreenDefinitionManager>().entryPrefab = entry.GetComponent<ScreenDefinitionTextEntry>();
			manager.SetActive(true);
			Frames(1);
			Text[] texts = list.GetComponentsInChildren<Text>(true);
			Assert.Equal(new[] { "800 x 600 px @ 60 Hz", "1024 x 768 px @ 60 Hz", "1280 x 720 px" }, Array.ConvertAll(texts, t => t.text));
			Assert.Equal(new[] { Color.white, Color.green, Color.white }, Array.ConvertAll(texts, t => t.color));
			// Choosing an entry sets the screen to its size.
			texts[2].GetComponent<ScreenDefinitionTextEntry>().SetAsCurrentDefinition();
			Assert.Equal(1280, Screen.width);
			Assert.Equal(720, Screen.height);
		} finally {
			Screen.resolutions = resolutions;
		}

		Camera main = MainCamera();
		GameObject placeholder = Place("Close-up", typeof(CameraPlaceholder));
		placeholder.transform.position = new Vector3(0f, 0f, -50f);
		CameraPlaceholder view = placeholder.GetComponent<CameraPlaceholder>();
		// MatchCamera copies the main camera's projection and position: orthographic, size 384, z
		// -10.
		view.MatchCamera(main);
		Assert.True(view.orthographic);
		Assert.Equal(384f, view.orthographicSize);
		Assert.Equal(new Vector3(0f, 0f, -10f), placeholder.transform.position);
		GameObject target = new GameObject("Wreck");
		target.transform.position = new Vector3(100f, 0f, 0f);
		view.transform.position = new Vector3(0f, 0f, -100f);
		view.orthographic = false;
		view.fieldOfView = 40f;
		view.target = target.transform;
		view.trackedCamera = main;
		main.gameObject.AddComponent<CameraTarget>();
		placeholder.SetActive(true);
		// While trackedCamera is set, the main camera takes the placeholder's position and
		// projection, and its CameraTarget gets the placeholder's target.
		Frames(2);
		Assert.Equal(new Vector3(0f, 0f, -100f), main.transform.position);
		Assert.False(main.orthographic);
		Assert.Equal(40f, main.fieldOfView);
		Assert.Same(target.transform, main.GetComponent<CameraTarget>().target);
		view.trackedCamera = null;
		Frames(1);
		// Released from tracking, the camera faces the target: from (0, 0, -100) toward (100, 0,
		// 0) the direction is (100, 0, 100), normalized x about 0.707.
		Vector3 forward = main.transform.forward;
		Assert.Equal(new Vector3(100f, 0f, 100f).normalized.x, forward.x, 4);
		Assert.Equal(0f, forward.y, 4);

		// Platform and build filters.
		string[] names = Enum.GetNames(typeof(RuntimePlatform));
		GameObject androidOnly = Place("Android only", typeof(PlatformOnly));
		// platforms is read as a bit mask indexed by each name's position in the enum. Only the
		// object whose mask holds the current platform survives being enabled.
		androidOnly.GetComponent<PlatformOnly>().platforms = (RuntimePlatform) (1 << Array.IndexOf(names, "Android"));
		GameObject desktop = Place("Desktop", typeof(PlatformOnly));
		desktop.GetComponent<PlatformOnly>().platforms = (RuntimePlatform) (1 << Array.IndexOf(names, "LinuxPlayer") | 1 << Array.IndexOf(names, "WindowsPlayer"));
		androidOnly.SetActive(true);
		desktop.SetActive(true);
		Assert.True(androidOnly == null);
		Assert.True(desktop != null);

		GameObject debugOnly = Place("Debug", typeof(MiteRa.CommonTools.DebugOnly));
		// The debug-only object is enabled while isDebugBuild is still false, and it ends up
		// destroyed.
		debugOnly.SetActive(true);
		Debug.isDebugBuild = true;
		GameObject fps = Place("FPS", typeof(Text), typeof(MiteRa.CommonTools.DebugTools.HUDFPS));
		fps.SetActive(true);
		// 130 frames at a steady rate give the counter time to report about 60, with an fps suffix
		// and a green colour.
		Frames(130);
		Assert.True(debugOnly == null);
		string shown = fps.GetComponent<Text>().text;
		Assert.EndsWith(" fps", shown);
		Assert.InRange(float.Parse(shown.Split(' ')[0], System.Globalization.CultureInfo.InvariantCulture), 59.5f, 60.5f);
		Assert.Equal(Color.green, fps.GetComponent<Text>().color);

		// A kept singleton outlives a scene load and the copy that scene brings destroys itself.
		GameObject kept = Place("Kept", typeof(Keeper));
		// keepAsOnlyInstance lets this instance survive loads. The copy the next scene places sees
		// gI taken and destroys itself.
		Serialized(kept.GetComponent<Keeper>(), "keepAsOnlyInstance", true);
		kept.SetActive(true);
		EngineHost.PlaceScene = scene => {
			GameObject copy = Place("Kept", typeof(Keeper));
			copy.SetActive(true);
		};
		Application.LoadLevel("WorldSelect");
		Frames(2);
		Assert.Same(kept.GetComponent<Keeper>(), Keeper.gI);
		Assert.Single(UnityEngine.Object.FindObjectsOfType<Keeper>());
	}

	[Fact]
	public void Job33_GeometryToolsAndExtensionsGiveMeshesRotationsBoundsAndLookups() {
		// A polygon of 4 gets a centre vertex plus one per corner, with a fan of triangles from
		// the centre. The first corner is at (1, 0, 0), with uv (1, 0.5).
		Mesh square = PolygonTools.BuildPolygonMesh(4);
		Assert.Equal(5, square.vertices.Length);
		Assert.Equal(new[] { 0, 2, 1, 0, 3, 2, 0, 4, 3, 0, 1, 4 }, square.triangles);
		Assert.Equal(new Vector3(1f, 0f, 0f), square.vertices[1]);
		Assert.Equal(0f, square.vertices[2].x, 5);
		Assert.Equal(1f, square.vertices[2].y, 5);
		Assert.Equal(new Vector2(1f, 0.5f), square.uv[1]);
		// Passing true lays the polygon in the XZ plane: the second corner, at 120 degrees, has z
		// = sin 120, about 0.866.
		Vector3 flat = PolygonTools.BuildPolygonMesh(3, true).vertices[2];
		Assert.Equal(0f, flat.y);
		Assert.Equal(0.866f, flat.z, 3);
		// Fewer than three sides give null.
		Assert.Null(PolygonTools.BuildPolygonMesh(2));

		// Adding 60 degrees about z to 30 gives 90.
		Quaternion turned = QuaternionTools.RotateQuaternion(Quaternion.Euler(0f, 0f, 30f), 0f, 0f, 60f);
		Assert.Equal(90f, turned.eulerAngles.z, 3);

		GameObject parent = new GameObject("Group");
		GameObject a = new GameObject("A", typeof(MeshRenderer));
		a.transform.parent = parent.transform;
		a.transform.position = new Vector3(10f, 10f, 0f);
		a.transform.localScale = new Vector3(2f, 2f, 2f);
		GameObject b = new GameObject("B", typeof(MeshRenderer));
		b.transform.parent = a.transform;
		b.transform.position = new Vector3(20f, 5f, 0f);
		b.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
		// The bounds are the union of each renderer's bounds. A spans 9 to 11 around (10, 10) at
		// scale 2. B, at world scale 1, spans 19.5 to 20.5 around (20, 5). Together they reach 9
		// to 20.5 in x and 4.5 to 11 in y.
		Bounds bounds = GameObjectTools.BoundsWithChildren(parent);
		Assert.Equal(new Vector3(9f, 4.5f, -1f), bounds.min);
		Assert.Equal(new Vector3(20.5f, 11f, 1f), bounds.max);

		Assert.True(a.HasComponent<Renderer>());
		Assert.False(a.transform.HasComponent<Camera>());
		PointerEventData pointer = new PointerEventData();
		// With no raycast result, both lookups give false and null rather than throwing.
		Assert.False(pointer.IsCurrentRaycastResult<Renderer>());
		Assert.Null(pointer.CurrentRaycastResultAs<Renderer>());
		pointer.pointerCurrentRaycast = new RaycastResult { gameObject = a };
		Assert.True(pointer.IsCurrentRaycastResult<Renderer>());
		Assert.False(pointer.IsCurrentRaycastResult<Camera>());
		Assert.Same(a.GetComponent<MeshRenderer>(), pointer.CurrentRaycastResultAs<MeshRenderer>());
	}
}

namespace TMPro {
	// TextMesh Pro's text component, which comes in its own assembly.
	public class TextMeshPro : UnityEngine.MonoBehaviour {
		/// <summary>
		/// Only the text property is provided, and the localized text test sets it and reads it
		/// back.
		/// </summary>
		public string text { get; set; }
	}
}
