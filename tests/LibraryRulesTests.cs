/*
 * Pins down edge cases of the library the game rests on. It covers how L10n picks a text form by
 * number and falls back to the default database, and how number ranges are read from text. It also
 * checks how touch buttons order their events and share one touch by priority and layer, and how
 * pools refuse duplicate keys and objects they never gave out. Buttons are driven through Record,
 * which hooks every event, and Touches, which feeds one touch a frame. The L10n test writes its
 * config and databases into a temporary folder that the host then reads as its resources.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using MiteRa.CommonTools.Controllers;
using MiteRa.CommonTools.Localization;
using MiteRa.CommonTools.Pools;
using MiteRa.CommonTools.RangedNumbers;
using UnityEngine;
using Xunit;

// The rules the library jobs rest on: L10n forms and fallback, number ranges, touch buttons, pools.
public class LibraryRulesTests : GameTest {
	// Every event of a button, by name, in the order raised.
	internal static List<string> Record(AbstractButton button) {
		List<string> events = new List<string>();
		// Reflection subscribes one handler to each public event, so every raise appends that
		// event's name. Each event must use the ButtonEventHandler delegate type, or
		// AddEventHandler throws.
		foreach (EventInfo e in typeof(AbstractButton).GetEvents()) {
			string name = e.Name;
			e.AddEventHandler(button, (AbstractButton.ButtonEventHandler) ((sender, position) => events.Add(name)));
		}
		return events;
	}

	// One touch a frame, each a phase and a screen x on the middle line.
	internal static void Touches(params object[] steps) {
		// Steps come in pairs of a TouchPhase and a float x. An odd count or a wrong type throws,
		// and each pair takes one frame.
		for (int i = 0; i < steps.Length; i += 2) {
			Input.SetTouches(new Touch { fingerId = 1, phase = (TouchPhase) steps[i], position = new Vector2((float) steps[i + 1], 384f) });
			Frames(1);
		}
	}

	private static AbstractButton Button(string name, int priority = 0) {
		GameObject go = Place(name, typeof(BoxCollider2D), typeof(AbstractButton));
		// With one world unit a screen pixel for the main camera, a scale of 100 gives a button
		// centred at x 512, so a touch at x 700 lies outside it.
		go.transform.localScale = new Vector3(100f, 100f, 1f);
		go.GetComponent<AbstractButton>().priority = priority;
		go.SetActive(true);
		return go.GetComponent<AbstractButton>();
	}

	private static void Asset(string folder, string name, string text) {
		File.WriteAllText(Path.Combine(folder, name), text);
	}

	private static string Database(string stars, string extra = "") {
		// The JSON names the database type and holds one stars entry whose forms are spliced in as
		// raw text. The extra argument appends further entries after it.
		return "{\"type\": \"MiteRa.CommonTools.Localization.L10nDatabase\", \"entries\": [{\"key\": \"stars\", \"forms\": [" + stars + "]}" + extra + "]}";
	}

	[Fact]
	public void L10nPicksTheFirstMatchingFormFallsBackToDefaultAndStoresOnlyAcceptedLanguages() {
		string folder = Path.Combine(Path.GetTempPath(), "l10n-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(folder);
		try {
			// The accepted list carries a number and a duplicate. The asserts below require both
			// to be dropped, leaving fr then de in their first order.
			Asset(folder, "L10n-config.json", "{\"accepted\": [\"fr\", 2, \"fr\", \"de\"], \"default\": \"de\"}");
			Asset(folder, "L10n-default.asset", Database("{\"number\": \"1\", \"text\": \"one star\"}, {\"number\": \"n\", \"text\": \"{0} stars\"}",
				", {\"key\": \"only_default\", \"forms\": [{\"number\": \"n\", \"text\": \"English only\"}]}"));
			// The French forms overlap: 1 matches both the first and the second form, and the
			// first listed wins. The range 9-7 is written high to low and still matches 8.
			Asset(folder, "L10n-fr.asset", Database("{\"number\": \"1,3-5\", \"text\": \"quelques\"}, {\"number\": \"0-1\", \"text\": \"une\"}, {\"number\": \"9-7\", \"text\": \"beaucoup\"}"));
			EngineHost.ResourcesPath = folder;

			Assert.Equal(new List<string> { "fr", "de" }, L10n.acceptedLanguages);
			Assert.Equal("de", L10n.DefaultLanguage);
			Application.systemLanguage = SystemLanguage.German;
			Assert.Equal("de", L10n.Language);
			Application.systemLanguage = SystemLanguage.Spanish;
			// Spanish is not accepted, so the language reads as the literal default, not as the
			// configured default de.
			Assert.Equal("default", L10n.Language);

			L10n.Language = "fr";
			Assert.Equal("une", L10n.GetText("stars", 0));
			Assert.Equal("quelques", L10n.GetText("stars", 1));
			Assert.Equal("quelques", L10n.GetText("stars", 4));
			Assert.Equal("beaucoup", L10n.GetText("stars", 8));
			// No French form for 2 or 12, and no French entry at all: the default database answers.
			Assert.Equal("{0} stars", L10n.GetText("stars", 2));
			Assert.Equal("{0} stars", L10n.GetText("stars", 12));
			Assert.Equal("English only", L10n.GetText("only_default"));
			// An absent key returns the fallback given, or null when none is given.
			Assert.Equal("fallback", L10n.GetText("nowhere", "fallback"));
			Assert.Null(L10n.GetText("nowhere"));

			// An accepted language without a database reads the default one.
			L10n.Language = "de";
			Assert.Equal("one star", L10n.GetText("stars", 1));
			L10n.Language = "es";
			// Setting a language that is not accepted stores default under the language
			// preference, not es.
			Assert.Equal("default", PlayerPrefs.GetString("language"));
			L10n.Language = "";
			Assert.Equal("default", L10n.Language);
			Assert.Equal("one star", L10n.GetText("stars", 1));
		} finally {
			Directory.Delete(folder, true);
		}
	}

	[Fact]
	public void NumberRangesReadAnEqualRangeAsOneNumberLeadingZerosAndTextThatIsNoListAsNothing() {
		// 3-3 collapses to a SingleNumberRange, and leading zeros parse as plain decimals. A list
		// with a space after its comma matches nothing, not even 1.
		NumberRange three = NumberRange.RangeFromString("3-3");
		Assert.IsType<SingleNumberRange>(three);
		Assert.True(three.Contains(3));
		Assert.True(NumberRange.RangeFromString("07").Contains(7));
		Assert.True(NumberRange.RangeFromString("1,07").Contains(7));
		Assert.False(NumberRange.RangeFromString("1, 3").Contains(1));
	}

	[Fact]
	public void AButtonLeftBeforeReleaseOrEnteredBySlidingGivesNoClickAndADragStartsPastItsDistance() {
		MainCamera();
		AbstractButton button = Button("Button");
		List<string> events = Record(button);
		Frames(1);

		Touches(TouchPhase.Began, 512f, TouchPhase.Moved, 700f, TouchPhase.Ended, 700f);
		// Sliding off while held raises Exit and Released. Lifting outside then gives
		// InputUpOutside with no Clicked, and leaves the button up.
		Assert.Equal(new[] { "InputDown", "Enter", "Pushed", "Exit", "Released", "InputUpOutside" }, events);
		Assert.False(button.isButtonDown);

		events.Clear();
		Touches(TouchPhase.Began, 700f, TouchPhase.Moved, 512f, TouchPhase.Ended, 512f);
		// A touch that begins outside raises InputMove until it slides in. Lifting there gives
		// InputUp but still no Clicked, since the press did not start on the button.
		Assert.Equal(new[] { "InputMove", "Enter", "Pushed", "Released", "InputUp" }, events);

		events.Clear();
		button.draggable = true;
		button.minimalDragDistance = 30f;
		// A move of 20 pixels stays under the 30-pixel minimum. The next move reaches 40 pixels
		// from the start (552 - 512) and begins the drag.
		Touches(TouchPhase.Began, 512f, TouchPhase.Moved, 532f);
		Assert.DoesNotContain("DragStart", events);
		Touches(TouchPhase.Moved, 552f);
		Assert.Contains("DragStart", events);
		Assert.True(button.isDragged);
	}

	[Fact]
	public void OnlyTheFirstButtonByPriorityInTheActiveLayersGetsATouch() {
		MainCamera();
		AbstractButton low = Button("Low"), high = Button("High", 5);
		List<string> lowEvents = Record(low), highEvents = Record(high);
		Frames(1);

		// Both buttons cover x 512. Priority 5 beats the default 0, so only high sees the touch.
		Touches(TouchPhase.Began, 512f, TouchPhase.Ended, 512f);
		Assert.Empty(lowEvents);
		Assert.Contains("Clicked", highEvents);

		highEvents.Clear();
		low.priority = 10;
		// Priorities are sorted again by this call after a change, so low, now at 10, takes the
		// touch.
		AbstractButton.UpdateButtonPriorities();
		Touches(TouchPhase.Began, 512f, TouchPhase.Ended, 512f);
		Assert.Contains("Clicked", lowEvents);
		Assert.Empty(highEvents);

		// A button whose layer is not active is passed over, and no layer means no button.
		lowEvents.Clear();
		high.gameObject.layer = 8;
		// activeButtonLayers is a bit mask, so 1 << 8 admits only buttons on layer 8, and that is
		// only high.
		AbstractButton.activeButtonLayers = 1 << 8;
		Touches(TouchPhase.Began, 512f, TouchPhase.Ended, 512f);
		Assert.Empty(lowEvents);
		Assert.Contains("Clicked", highEvents);
		highEvents.Clear();
		AbstractButton.activeButtonLayers = 0;
		Touches(TouchPhase.Began, 512f, TouchPhase.Ended, 512f);
		Assert.Empty(highEvents);

		// A destroyed button leaves the manager: the next one gets the touch.
		AbstractButton.activeButtonLayers = -1;
		UnityEngine.Object.Destroy(low.gameObject);
		// One frame lets the destroy take effect before the next touch. The log check below shows
		// the manager does not trip over the removed button.
		Frames(1);
		Touches(TouchPhase.Began, 512f, TouchPhase.Ended, 512f);
		Assert.Contains("Clicked", highEvents);
		Assert.DoesNotContain(EngineHost.Log, line => line.Contains("Exception"));
	}

	[Fact]
	public void PoolsRefuseASecondPoolOfAKeyAndObjectsTheyDoNotHold() {
		// Enabling a PoolAutoInstantiator creates the game's pools. A second one finds the
		// MineRing key taken, logs an error and keeps the first pool, so the count stays at eight.
		Place("Pools", typeof(PoolAutoInstantiator)).SetActive(true);
		GameObjectPool rings = GameObjectPool.GetInstance("MineRing");
		Place("Pools again", typeof(PoolAutoInstantiator)).SetActive(true);
		Assert.Same(rings, GameObjectPool.GetInstance("MineRing"));
		Assert.Equal(8, UnityEngine.Object.FindObjectsOfType<GameObjectPool>().Length);
		Assert.Contains("Error: A GameObjectPool with key MineRing already exists.", EngineHost.Log);

		GameObject ring = rings.Allocate(Vector3.zero, Quaternion.identity);
		// Deallocate returns false both for an object this pool never handed out and for one
		// already returned.
		Assert.False(rings.Deallocate(new GameObject("Stranger")));
		Assert.True(rings.Deallocate(ring));
		Assert.False(rings.Deallocate(ring));
		// MineRing warms up two rings: one was taken and returned, so both are free again.
		Assert.Equal(2, rings.Available);

		SimpleObjectPool<List<int>> lists = SimpleObjectPool<List<int>>.GetInstance();
		List<int> empty = lists.Allocate(), full = lists.Allocate();
		full.Add(1);
		lists.Deallocate(empty);
		Assert.True(lists.Deallocate(full));
		Assert.False(lists.Deallocate(full));
		bool strong;
		// Allocate with a predicate hands out a free item it accepts. strong stays false because
		// no new item had to be created.
		Assert.Same(full, lists.Allocate(l => l.Count == 1, out strong));
		Assert.False(strong);
		// With no match a free item is still handed out rather than a new one.
		Assert.Same(empty, lists.Allocate(l => l.Count == 5, out strong));
		Assert.False(strong);
		// Only two lists were ever created, and both are out again.
		Assert.Equal(2, lists.TotalAllocated);
		Assert.Equal(2, lists.Allocated);
	}
}
