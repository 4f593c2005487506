using MiteRa.CommonTools.Controllers;
using UnityEngine;
using Xunit;

public class ButtonTests : GameTest {
	[Fact]
	public void TapInsideABoxColliderButtonRaisesClicked() {
		MainCamera();
		GameObject go = Place("Button", typeof(BoxCollider2D), typeof(AbstractButton));
		go.SetActive(true);
		int clicks = 0;
		go.GetComponent<AbstractButton>().Clicked += (sender, position) => clicks++;
		Frames(1);

		Tap(new Vector2(900f, 700f));
		Assert.Equal(0, clicks);
		Tap(new Vector2(512f, 384f));
		Assert.Equal(1, clicks);
	}
}
