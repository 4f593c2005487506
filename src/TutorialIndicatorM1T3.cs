/*
 * One-shot tutorial step: the first sonar click unsubscribes the handler, turns on the direction
 * and propulsion controls, refreshes the display and destroys this indicator.
 */
using UnityEngine;
using MiteRa.CommonTools.Controllers;

public class TutorialIndicatorM1T3 : TutorialIndicator {
	
	public AbstractButton sonarButton;
	public ControlsDisplayManager controlsDisplayManager;

	protected override void Awake() {
		base.Awake();
		sonarButton.Clicked += OnSonarClicked;
	}
	
	void OnSonarClicked (AbstractButton sender, Vector2 position) {
		sonarButton.Clicked -= OnSonarClicked;
		controlsDisplayManager.displayDirection = controlsDisplayManager.displayPropulsion = true;
		controlsDisplayManager.UpdateControls();
		Destroy(gameObject);
		
	}

}
