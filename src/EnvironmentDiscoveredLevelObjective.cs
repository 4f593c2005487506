using System.Collections.Generic;
using UnityEngine;
using Boomlagoon.JSON;

// Level completed when every environment has been found
public class EnvironmentDiscoveredLevelObjective : LevelObjective
{
	private List<SonarEmitter> environmentEmitters = null;

	public EnvironmentDiscoveredLevelObjective(JSONValue source) : base(source)
	{
	}

	public override EndLevelCases Status(GameManager gameManager)
	{
		environmentEmitters = new List<SonarEmitter> ();
		// Emitters are collected from the loaded level each time it is judged. If none qualify,
		// Status reports Completed.
		SonarEmitter[] emitters = GameObject.FindObjectsOfType<SonarEmitter> ();
		foreach (SonarEmitter emitter in emitters) {
			if (emitter.respondsToEcho && emitter.hiddenAtStart)
				environmentEmitters.Add (emitter);
		}
		foreach (SonarEmitter emitter in environmentEmitters) {
			if (!emitter.Found)
			    return EndLevelCases.Live;
		}
		return EndLevelCases.Completed;
	}

	public override string GetMessage(GameManager gameManager)
	{
		return "Explorer toute la zone";
	}
}
