using System.Collections;
using System.Collections.Generic;
using Boomlagoon.JSON;

/// <summary>
/// A single level in a world.
/// This object is also the key between all entities (level manager, level data controller, game status, etc.)
/// to know what to have to do, and what has been done (stars...)
/// </summary>
public class Level : IEnumerator, IEnumerable {
	#region Public members
	// Main properties
	public string Id { get { return id; } }
	public int WorldId { get { return world.Id; } }

	// Story management
	public string OnWin { get { return onWin; } }

	// Objectives
	public LevelObjective MainObjective { get { return objectives[0]; } }
	/// <summary>
	/// Returns a copy, so changes to the array do not reach the level.
	/// </summary>
	public LevelObjective[] Objectives { get { return objectives.ToArray(); } }

	// Enumerator
	public IEnumerator GetEnumerator () { Reset(); return this; }
	#endregion

	#region Private members
	private string id;
	private World world;

	private string onWin;
	private LevelObjective mainObjective;
	private List<LevelObjective> objectives;
	private int currentObjective;
	private bool[] objectiveStatus; // True if the objective is completed (aka. star shown in titlemenu instead of black star)
	private bool[] objectiveStatusForCurrentRun; // True if the objective is completed in the current run (black text on win overlay)
	private bool[] objectiveStatusBeforeCurrentRun; // True if the objective was completed before the current run (star badge on win overlay)
	#endregion

	#region Constructor and destructor
	public Level (JSONObject source, World w) {
		world = w;

		// Base level data
		id = source.GetString("id");
		onWin = source.ContainsKey("onWin") ? source.GetString("onWin") : string.Empty;

		// Load objective
		objectives = new List<LevelObjective>();
		// main_objective is read without a presence check, unlike the optional keys.
		objectives.Add(LevelObjective.CreateFromJSONValue(source.GetValue("main_objective")));
		if (source.ContainsKey("extra_objectives")) {
			foreach (JSONValue extra in source.GetArray("extra_objectives")) {
				objectives.Add(LevelObjective.CreateFromJSONValue(extra));
			}
		}
		// Puts the enumerator before the first objective.
		Reset();

		// Load score tiers (actually could be derived from main objective)
		if (source.ContainsKey("score_tiers")) {
			JSONArray scoreTiersArray = source.GetArray("score_tiers");
			// The first three entries of score_tiers are read in order, so the array needs at
			// least three.
			scoreTiers = new LevelScoreTiers((int)scoreTiersArray[0].Number, (int)scoreTiersArray[1].Number, (int)scoreTiersArray[2].Number);
		} else {
			scoreTiers = new LevelScoreTiers(0, 5000, 10000); //for debug purposes
		}

		// Objective statuses
		objectiveStatus = new bool[3];
		objectiveStatusForCurrentRun = new bool[3];
		objectiveStatusBeforeCurrentRun = new bool[3];
	}
	#endregion



	#region Level status management
	/// <summary>
	/// Set and get the status of an objective (changes last tried run status)
	/// </summary>
	public void SetObjectiveStar (int index, bool status) {
		// Both the saved star and the current run's star take the same value.
		objectiveStatus[index] = status;
		objectiveStatusForCurrentRun[index] = status;
	}

	public bool GetObjectiveStar (int index) { return objectiveStatus[index]; }
	public bool GetObjectiveStarForCurrentRun (int index) { return objectiveStatusForCurrentRun[index]; }
	/// <summary>
	/// True only for stars earned this run that were not held before it started.
	/// </summary>
	public bool IsObjectiveStarNew (int index) { return GetObjectiveStarForCurrentRun(index) && !objectiveStatusBeforeCurrentRun[index]; }

	public void ResetObjectiveStarsForCurrentRun () {
		for (int i = 0 ; i < objectiveStatusForCurrentRun.Length ; ++i) {
			objectiveStatusForCurrentRun[i] = false;
			// Snapshot the saved stars so the win screen can tell newly earned stars apart.
			objectiveStatusBeforeCurrentRun[i] = objectiveStatus[i];
		}
	}



	public int GainedStarCount {
		get {
			int count = 0;
			for (int i = 0 ; i < 3 ; ++i) if (objectiveStatus[i]) count++;
			return count;
		}
	}

	public bool Locked {
		get {
			int index = world.GetLevelIndex(this);
			if (index < 1) return false; // First level is always aviable
			Level previousLevel = world.GetLevelByIndex(index - 1);
			// A level opens once the one before it has at least one star.
			return previousLevel.GainedStarCount == 0;
		}
	}
	public LevelScoreTiers ScoreTiers { get { return scoreTiers; } }
	#endregion




	#region Enumerator
	/// <summary>
	/// The level is its own enumerator, so nested or concurrent loops over it share one position.
	/// </summary>
	public bool MoveNext () {
		currentObjective++;
		return currentObjective < objectives.Count;
	}
	public void Reset () { currentObjective = -1; }
	public object Current {
		get {
			if (currentObjective >= 0 && currentObjective < objectives.Count) {
				return objectives[currentObjective];
			} else {
				throw new System.InvalidOperationException();
			}
		}
	}
	#endregion



	#region Runtime data
	private int bestScore;
	private LevelScoreTiers scoreTiers;
	public int BestScore { get { return bestScore; } set { bestScore = value; } }
	#endregion
}
