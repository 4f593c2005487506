/*
 * Holds one world of levels, read from a JSON object and filled through AddLevel, which stores
 * each level both in a dictionary keyed by its id string and in a list in insertion order. Id
 * lookups use the dictionary and position lookups use the list, while star totals are summed from
 * the levels.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Boomlagoon.JSON;
using MiteRa.CommonTools.Localization;

public class World : IEnumerable
{
	string key;
	int id;
	int displayedId;
	int stars;
	int requiredStarsCount;
	bool locked;
	Dictionary<string, Level> levels;
	List<Level> orderedLevels;

	public World(JSONObject source)
	{
		key = source.GetString ("key");
		id = (int)source.GetNumber ("id");
		// Falls back to the internal id when displayedId is absent.
		displayedId = source.ContainsKey ("displayedId") ? (int)source.GetNumber("displayedId") : id;
		stars = (int)source.GetNumber ("stars");
		// Defaults to 15 required stars when requiresStars is absent.
		requiredStarsCount = source.ContainsKey ("requiresStars") ? (int)source.GetNumber ("requiresStars") : 15;
		locked = source.ContainsKey ("locked") && source.GetBoolean ("locked");

		levels = new Dictionary<string, Level> ();
		orderedLevels = new List<Level> ();
	}

	public string Name
	{
		get { return L10n.GetText(key, null); }
	}

	public int Id
	{
		get { return id; }
	}

	public int DisplayedId
	{
		get { return displayedId; }
	}

	public int StarCount
	{
		get { return stars; }
	}

	public int GainedStarCount
	{
		get
		{
			int sum = 0;
			foreach (var pair in levels)
			{
				sum += pair.Value.GainedStarCount;
			}
			return sum;
		}
	}

	public int RequiredStarsCount
	{
		get { return requiredStarsCount; }
	}

	public bool Locked
	{
		get { return locked; }
	}

	public bool HasBeenUnlocked
	{
		get { return false; }
	}

	/// <summary>
	/// Yields dictionary pairs of id and Level, not bare Level objects.
	/// </summary>
	IEnumerator IEnumerable.GetEnumerator() {
		return levels.GetEnumerator ();
	}

	public void AddLevel(JSONObject source) {
		Level l = new Level (source, this);
		// Dictionary.Add throws on a duplicate id before the list append runs, so a duplicate
		// leaves both collections unchanged.
		levels.Add (source.GetString ("id"), l);
		orderedLevels.Add (l);
	}

	public bool HasLevel(string id) {
		return levels.ContainsKey (id);
	}

	/// <summary>
	/// Counts levels in order until the first with no stars; star counts 3, 2, 0, 3 give 2.
	/// </summary>
	public int CompletedLevelCount {
		get {
			int v = 0;
			foreach (var l in orderedLevels) {
				if (l.GainedStarCount > 0) {
					v++;
				} else {
					break;
				}
			}
			return v;
		}
	}

	public int LevelCount {
		get {
			return levels.Count;
		}
	}

	public Level GetLevelById(string id) {
		return HasLevel (id) ? levels [id] : null;
	}

	public Level GetLevelByIndex(int index) {
		// Throws for an index outside 0 to LevelCount minus 1.
		return orderedLevels [index];
	}

	public int GetLevelIndex(Level l) {
		return orderedLevels.IndexOf(l);
	}
}
