/*
 * Base type for level objectives read from JSON. An objective is either a bare string naming its
 * type or an object whose "type" field names it. CreateFromJSONValue looks that name up in a
 * lazily built table and calls the subclass constructor that takes the JSONValue, which hands it
 * on to this base constructor.
 */
using System;

using System.Collections.Generic;
using Boomlagoon.JSON;
using MiteRa.CommonTools.Localization;

public abstract class LevelObjective
{
	private string type;
	static Dictionary<string, Type> objectiveTypeByName = null;

	public string Type {
		get {
			return type;
		}
	}

	public static LevelObjective CreateFromJSONValue(JSONValue v) {
		RegisterObjectiveTypes();
		string type;
		if (v.Type == JSONValueType.String) {
			type = v.Str;
		} else {
			type = v.Obj.GetString("type");
		}
		// An unregistered name makes the dictionary indexer throw KeyNotFoundException; each
		// registered subclass needs a public constructor taking one JSONValue.
		return (LevelObjective)Activator.CreateInstance(objectiveTypeByName[type], v);
	}

	public LevelObjective(JSONValue source) {
		if (source.Type == JSONValueType.String) {
			type = source.Str;
		} else {
			type = source.Obj.GetString("type");
		}
	}

	public abstract EndLevelCases Status(GameManager gameManager);
	public abstract string GetMessage(GameManager gameManager);

	/// <summary>
	/// The table is built once, on the first factory call, with four names; later calls return at
	/// the null check.
	/// </summary>
	private static void RegisterObjectiveTypes() {
		if (objectiveTypeByName != null) {
			return;
		}

		objectiveTypeByName = new Dictionary<string, Type>();
		objectiveTypeByName.Add("max", typeof(MaxLevelObjective));
		objectiveTypeByName.Add("all_mines", typeof(AllMinesLevelObjective));
		objectiveTypeByName.Add("check_points", typeof(CheckPointLevelObjective));
		objectiveTypeByName.Add("env_discovered", typeof(EnvironmentDiscoveredLevelObjective));
	}
}
