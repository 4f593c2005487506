/*
 * Mine objective built from JSON. With the captured flag, any exploded mine fails it; otherwise it
 * only completes once no mines remain.
 */
using UnityEngine;
using Boomlagoon.JSON;

public class AllMinesLevelObjective : LevelObjective {
	/// <summary>
	/// Stays true when the JSON value is not an object.
	/// </summary>
	private bool capturedOnly = true;
	
	public AllMinesLevelObjective (JSONValue v) : base (v) {
		if (v.Type == JSONValueType.Object) {
			capturedOnly = v.Obj.GetBoolean("captured");
		}
	}
	
	public override EndLevelCases Status(GameManager gameManager) {
		if (capturedOnly) {
			if (gameManager.ExplodedMines > 0) {
				return EndLevelCases.Failed;
			}
			else if (gameManager.RemainingMines > 0) {
				return EndLevelCases.Live;
			}
			else {
				return EndLevelCases.Completed;
			}
		}
		else {
			return gameManager.RemainingMines==0 ? EndLevelCases.Completed : EndLevelCases.Live;
		}
	}
	public override string GetMessage(GameManager gameManager) {
		return MiteRa.CommonTools.Localization.L10n.GetText("obj_mines");
	}
}
