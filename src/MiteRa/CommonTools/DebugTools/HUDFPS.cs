/*
 * Shows a smoothed frame rate on the attached UI Text. Each Update puts the real time since the
 * last frame into a 100-slot ring buffer. Every sixth frame, the text shows 1 over the buffer's
 * mean, coloured against the target rate.
 */
using System;
using UnityEngine;
using UGUI_Text = UnityEngine.UI.Text;

namespace MiteRa.CommonTools.DebugTools
{
	[RequireComponent(typeof(UGUI_Text))]
	[AddComponentMenu("MiteRa/Common Tools/Debug Tools/HUD FPS")]
	public class HUDFPS : DebugOnly
	{
		private const int DEFAULT_FRAMERATE = 60;

		UGUI_Text txt;
		float[] frameTimes;
		int currentIndex;
		float sum;
		float lastFrameTime;
		int lastKeyFrame;

		int TargetFrameRate
		{
			get
			{
				// Zero or negative targets fall back to 60.
				return Application.targetFrameRate <= 0 ? DEFAULT_FRAMERATE : Application.targetFrameRate;
			}
		}

		void Start()
		{
			txt = GetComponent<UGUI_Text>();
			frameTimes = new float[100];
			for (int i = 0; i < frameTimes.Length; i++)
			{
				frameTimes[i] = 0;
			}
			currentIndex = 0;
			sum = 0;
			lastFrameTime = Time.realtimeSinceStartup;
			lastKeyFrame = 0;
		}

		void Update()
		{
			float now = Time.realtimeSinceStartup;
			float delta = now - lastFrameTime;
			// Subtracting the overwritten slot first keeps sum equal to the buffer's total without
			// rescanning.
			sum -= frameTimes[currentIndex];
			frameTimes[currentIndex] = delta;
			sum += delta;
			lastFrameTime = now;

			currentIndex++;
			if (currentIndex >= frameTimes.Length)
			{
				currentIndex = 0;
			}
			if (Time.frameCount - lastKeyFrame > 5)
			{
				lastKeyFrame = Time.frameCount;
				float fr = sum / frameTimes.Length;
				float fps = 1f / fr;
				txt.text = String.Format("{0:F2} fps", fps);
				// With target 60: under 12 red, under 30 orange, under 40 yellow, else green.
				if (fps < TargetFrameRate / 5f)
				{
					txt.color = Color.red;
				}
				else if (fps < TargetFrameRate / 2f)
				{
					txt.color = new Color(1, 0.5f, 0);
				}
				else if (fps < TargetFrameRate / 1.5f)
				{
					txt.color = Color.yellow;
				}
				else
				{
					txt.color = Color.green;
				}
			}
		}
	}
}
