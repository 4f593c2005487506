using UnityEngine;
using System.Collections.Generic;
using Boomlagoon.JSON;
using MiteRa.CommonTools.Localization;

public class CheckPointLevelObjective : LevelObjective {
	List<string> checkPointNames;
	bool ordered;

	public CheckPointLevelObjective(JSONValue source) : base(source) {
		if (source.Type != JSONValueType.Object) {
			throw new System.InvalidOperationException();
		}

		JSONObject obj = source.Obj;
		checkPointNames = new List<string>();
		foreach (JSONValue cpn in obj["points"].Array) {
			checkPointNames.Add(cpn.Str);
		}

		// Order checking is only used when "ordered" is present and true.
		ordered = obj.ContainsKey("ordered") && obj["ordered"].Boolean;
	}

	public override EndLevelCases Status(GameManager gameManager) {
		string[] currentCP = gameManager.CheckPoints;

		if (ordered) {
			// retrieve passed checkpoints from required ones
			int cpFound = 0;

			// Checkpoints are scanned in the order they were reached; each listed one must be the
			// next required one.
			foreach (string cp in currentCP) {
				// if the current checkpoint is listed
				if (checkPointNames.Contains(cp)) {
					// we allow completion of a checkpoint..
					// if it comes right after the last one it: current index == (nb found) == (index of new cp in required list)

					if (checkPointNames.IndexOf(cp) != cpFound) {
						// we've completed a checkpoint too early
						return EndLevelCases.Failed;
					}
					// remember we've got one more checkpoint passed
					cpFound++;
				}
			}

			return (cpFound == checkPointNames.Count) ? EndLevelCases.Completed : EndLevelCases.Live;
		}
		else {
			foreach (string checkPointName in checkPointNames) {
				// Unordered: every listed point must be reached; extra checkpoints are ignored.
				if (System.Array.IndexOf(currentCP, checkPointName) < 0) {
					return EndLevelCases.Live;
				}
			}
		}

		return EndLevelCases.Completed;
	}
	public override string GetMessage(GameManager gameManager) {
		return string.Format(L10n.GetText("obj_checkpoint", checkPointNames.Count), checkPointNames.Count);
	}
}
