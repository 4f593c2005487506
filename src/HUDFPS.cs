using UnityEngine;

/// <summary>
/// Handy component to show FPS (in a quite stupid way: it uses GUI elements)
/// </summary>
[RequireComponent(typeof(GUIText))]
public class HUDFPS : MonoBehaviour {
	private float[] frameTimes;
	private int currentIndex;
	private float sum;
	private float lastFrameTime;
	private int lastKeyFrame;

	private void Start () {
		// The ring holds one slot per target frame, so the running sum covers about one second of
		// frames at the target rate (60 when no target is set, i.e. zero or negative).
		frameTimes = new float[Application.targetFrameRate > 0 ? Application.targetFrameRate : 60];
		for (int i = 0 ; i < frameTimes.Length ; ++i) frameTimes[i] = 0;
		currentIndex = 0;
		sum = 0;

		lastFrameTime = Time.realtimeSinceStartup;
		lastKeyFrame = 0;
	}

	private void Update () {
		// Measure
		float time = Time.realtimeSinceStartup;
		float duration = time - lastFrameTime;
		// Subtract the oldest duration before overwriting it so the sum stays equal to the total
		// of the ring without re-adding every slot.
		sum -= frameTimes[currentIndex];
		frameTimes[currentIndex] = duration;
		sum += duration;

		lastFrameTime = time;
		currentIndex++;

		if (currentIndex >= frameTimes.Length) currentIndex = 0;

		// Display
		if (Time.frameCount - lastKeyFrame > 5) {
			// The text and colour refresh only about every sixth frame.
			lastKeyFrame = Time.frameCount;

			// Dividing by the ring length gives the mean frame time; e.g. a 60-slot sum of 1.2 s
			// gives 0.02 s, shown as 50.00 fps.
			float average = sum / frameTimes.Length;
			float fps = 1f / average;
			guiText.text = string.Format("{0:F2} fps", fps);

			if (fps < frameTimes.Length / 5) guiText.material.color = Color.red;
			else if (fps < frameTimes.Length / 2) guiText.material.color = new Color(1, 0.5f, 0);
			else if (fps < frameTimes.Length / 1.5f) guiText.material.color = Color.yellow;
			else guiText.material.color = Color.green;
		}
	}
}
