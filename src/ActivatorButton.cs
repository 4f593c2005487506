/*
 * Turns each click into activation by setting the required BasicActivator's Active flag to true.
 */
using MiteRa.CommonTools.Controllers;
using MiteRa.CommonTools.Controllers.Activators;
using UnityEngine;

[RequireComponent(typeof(BasicActivator))]
public class ActivatorButton : AbstractButton {
	protected override void Awake () {
		base.Awake();
		this.Clicked += this.OnClicked;
	}
	
	private void OnClicked(object sender, Vector2 pos) {
		this.GetComponent<BasicActivator>().Active = true;
	}
}
