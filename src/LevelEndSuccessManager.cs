/*
 * Builds the level-complete screen. Awake hides the gears and buttons and reads the score, score
 * details, best score and objective results from the scene's GameManager, using sample values when
 * there is none. It also sizes the screenshot quad and the background to the orthographic camera.
 * A single time-scale-independent HOTween sequence counts the score up through DisplayedScore over
 * two seconds and pops one gear per objective, one second apart. When the sequence completes, it
 * writes the details and best-score labels. Clicking the screenshot calls ShowButtons, which jumps
 * the sequence to its end; otherwise a callback during the last gear's pop reveals the buttons
 * without skipping.
 */
using UnityEngine;
using System.Collections.Generic;
using Holoville.HOTween;
using MiteRa.CommonTools;
using MiteRa.CommonTools.Localization;
using MiteRa.CommonTools.Controllers;

public class LevelEndSuccessManager : MonoBehaviour
{
	public Renderer textureReceiver;
	public Transform background;
	/// <summary>
	/// Backing value for DisplayedScore; it is changed only through that property so the score
	/// label stays in step.
	/// </summary>
	int _displayedScore = 0;
	public TextMesh missionLabel;
	public TextMesh scoreLabel;
	public TextMesh scoreDetailsLabel;
	public TextMesh bestScoreLabel;
	/// <summary>
	/// Holds two entries per objective: index 2i is shown when objective i is not completed and
	/// 2i+1 when it is. The loop runs Count/2 times, so gearParticles and gearLabels need at least
	/// that many entries.
	/// </summary>
	public List<Transform> gears;
	public List<ParticleSystem> gearParticles;
	public List<TextMesh> gearLabels;
	public List<AbstractButton> buttons;
	/// <summary>
	/// Set on the first ShowButtons call so later calls, from the click or the sequence callback,
	/// do nothing.
	/// </summary>
	bool buttonsShown = false;
	Sequence seq;

	void Awake ()
	{
		scoreLabel.text = "0";

		foreach (Transform gear in gears) {
			gear.gameObject.SetActive(false);
		}

		foreach (AbstractButton button in buttons) {
			button.gameObject.SetActive(false);
		}

		GameManager g = FindObjectOfType<GameManager>();
		// Without a GameManager in the scene, a sample score of 10000 and a fixed details text are
		// shown, and every objective shows its not-completed gear.
		int levelScore = g == null ? 10000 : g.LevelScore;
		string scoreDetailsString;
		if (g == null) {
			scoreDetailsString = string.Format(L10n.GetText("total_points", null), 10000) + "\n";
			scoreDetailsString += "<color=\"#ff8080\">" + string.Format(L10n.GetText("malus_seconds", 25, null), 250, 10, 25) + "</color>\n";
			scoreDetailsString += "<color=\"#ff8080\">" + string.Format(L10n.GetText("malus_damages", 30, null), 210, 7, 30) + "</color>\n";
			scoreDetailsString += "<color=\"#ff8080\">" + string.Format(L10n.GetText("malus_sonar", 30, null), 150, 5, 30) + "</color>\n";
			scoreDetailsString += "<color=\"#80ff80\">" + string.Format(L10n.GetText("bonus_perfect", null), 200) + "</color>";
		} else {
			scoreDetailsString = g.LevelScoreDetails;
			missionLabel.text = g.MissionText;
		}
		// Both labels start empty and are filled only by the sequence's OnComplete, so the details
		// appear after the count-up and gear pops finish or are skipped.
		scoreDetailsLabel.text = string.Empty;
		bestScoreLabel.text = string.Empty;
		bool newBestScore = (g == null) ? false : g.IsLevelBestScore;
		int bestScore = (g == null) ? 0 : g.BestLevelScore;

		if (g != null && g.CaptureTexture != null) {
			textureReceiver.material.mainTexture = g.CaptureTexture;
		}
		// Fills the camera view: width is orthographicSize*aspect*2 and height is
		// orthographicSize*2, e.g. size 5 and aspect 1.5 give 15 by 10.
		textureReceiver.transform.localScale = new Vector3(Camera.main.orthographicSize * Camera.main.aspect * 2, Camera.main.orthographicSize * 2, 1);
		background.localScale = new Vector3(Camera.main.orthographicSize * 1.5f, Camera.main.orthographicSize * 2, 1);

		AbstractButton textureButton = textureReceiver.GetComponent<AbstractButton>();
		if (textureButton != null) {
			textureButton.Clicked += (a, b) => {
				ShowButtons();
			};
		}

		float scoreDelay = 2;
		// The arguments after the callback become its parms: [0] is the details label, [1] its
		// text, [3] the new-best flag and [4] the best score.
		seq = new Sequence(new SequenceParms().UpdateType(UpdateType.TimeScaleIndependentUpdate).OnComplete( delegate (TweenEvent p_callbackData){
			((TextMesh)p_callbackData.parms[0]).text = p_callbackData.parms[1] as string;
			if ((bool)p_callbackData.parms[3]) {
				bestScoreLabel.text = L10n.GetText("new_best_score", null);
				bestScoreLabel.color = new Color(1f, 0.75f, 0f);
			} else {
				bestScoreLabel.text = string.Format(L10n.GetText("best_score", null), p_callbackData.parms[4]);
				bestScoreLabel.color = new Color(0.5f, 0.5f, 0.5f);
			}
		}, scoreDetailsLabel, scoreDetailsString, bestScoreLabel, newBestScore, bestScore));
		// SCORE
		seq.Insert(0, HOTween.To(this, scoreDelay, new TweenParms().Prop("DisplayedScore", levelScore).Ease(EaseType.Linear)));

		// Used with HOTween.From, so each gear and label grows from zero to its set scale with an
		// overshoot; one parameter set is shared by every tween.
		TweenParms gearsTweenParms = new TweenParms().Prop("localScale", Vector3.zero).Ease(EaseType.EaseOutBack);
		// Objective i starts at i seconds on the sequence, e.g. six gears give objectives 0, 1 and
		// 2 at 0, 1 and 2 s.
		for (int g_index=0; g_index<gears.Count / 2; g_index ++) {
			bool newObj = false;
			if (g != null && g.LevelHasCompletedObjective(g_index)) {
				// Fills newObj by ref; particles play only for objectives completed in this run,
				// and newObj also adds the highlighted header to the label.
				if (g.LevelHasCompletedObjectiveInCurrentRun(g_index, ref newObj)) {
					seq.InsertCallback(g_index, delegate(TweenEvent p_callbackData) {
						(p_callbackData.parms[0] as ParticleSystem).gameObject.SetActive(true);
					}, gearParticles[g_index]);
				}
				gears[1 + g_index*2].gameObject.SetActive(true);
				seq.Insert(g_index, HOTween.From(gears[1 + g_index*2], 0.5f, gearsTweenParms));
			} else {
				gears[g_index*2].gameObject.SetActive(true);
				seq.Insert(g_index, HOTween.From(gears[g_index*2], 0.5f, gearsTweenParms));
			} 
			if (g != null) {
				string gearText = g.LevelObjectiveMessage(g_index);
				if (newObj) {
					gearText = "<color=\"#ffc000\">" + L10n.GetText("obj_new", null) + "</color>\n" + gearText;
				}
				gearLabels[g_index].text = StringTools.SplitInLines(gearText, 18);
			}
			seq.Insert(g_index, HOTween.From(gearLabels[g_index].transform, 0.5f, gearsTweenParms));
		}

		// Integer division places this at the start of the last gear's pop, e.g. six gears give
		// 5/2 = 2 s. Passing false shows the buttons without completing the sequence, so the
		// particles keep running.
		seq.InsertCallback((gears.Count - 1) / 2, () => {
			ShowButtons(false);
		});

		seq.Play();
	}

	/// <summary>
	/// When skipping (true) before the end, Complete jumps every tween to its end state and fires
	/// OnComplete, which fills the labels; all gear particles are then turned off.
	/// </summary>
	void ShowButtons(bool autoCompleteAnimation=true) {
		if (!buttonsShown) {
			buttonsShown = true;

			// if user skips the animation, reset them
			if (autoCompleteAnimation && !seq.isComplete) {
				seq.Complete();
				foreach (ParticleSystem p in gearParticles) {
					p.gameObject.SetActive(false);
				}
			}

			foreach (AbstractButton button in buttons) {
				button.gameObject.SetActive(true);
			}
		}
	}

	/// <summary>
	/// Tweened by name as "DisplayedScore"; the setter rewrites the label only when the integer
	/// value actually changes.
	/// </summary>
	public int DisplayedScore {
		get {
			return _displayedScore;
		}
		set {
			if (_displayedScore != value) {
				_displayedScore = value;
				scoreLabel.text = value.ToString();
			}
		}
	}
}
