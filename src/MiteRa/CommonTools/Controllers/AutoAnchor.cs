/*
 * Pins a GameObject every frame to one of nine screen anchor points, shifted by offsetFromAnchor
 * after ScreenTools scales it with minimumScreenRatio. GUIElements are placed in viewport space,
 * other objects in world space at their current camera depth. SetAnchor can switch anchors while
 * re-deriving the offset so the object stays where it is. PushStatus and PopStatus save and
 * restore anchor, offset and optionally local scale on a stack, and PopStatusWithAnimation tweens
 * back to them while Update keeps following the changing offset.
 */
using System;
using System.Collections.Generic;
using Holoville.HOTween;
using UnityEngine;

namespace MiteRa.CommonTools.Controllers
{
	public class AutoAnchor : MonoBehaviour
	{
		public TextAnchor anchor;
		public Vector2 offsetFromAnchor;
		public bool is2D = true;
		public float minimumScreenRatio;
		/// <summary>
		/// When null, Camera.main is used, looked up again on each call.
		/// </summary>
		public Camera referenceCamera;
		private bool isGUIElement;
		
		/// <summary>
		/// Snapshot pushed by PushStatus; localScale only counts when localScaleSaved is true.
		/// </summary>
		private struct AutoAnchorStatus
		{
			public TextAnchor anchor;
			public Vector2 offsetFromAnchor;
			public bool localScaleSaved;
			public Vector3 localScale;
		}
		
		private Stack<AutoAnchorStatus> statusStack;
		
		private void Start()
		{
			// Caches whether a GUIElement is present, then positions the object right away instead
			// of waiting for the first Update.
			isGUIElement = GetComponent<GUIElement>() != null;
			Update();
		}
		
		private void Update()
		{
			Camera cam = (referenceCamera != null) ? referenceCamera : Camera.main;
			// With no camera available, logs this object's name and pauses the editor through
			// Debug.Break.
			if (cam == null)
			{
				Debug.Log(name);
				Debug.Break();
			}
			
			// Coordinates left unset by the switches stay 0, so Lower anchors sit on the bottom
			// edge and Left anchors on the left edge.
			Vector2 screenPosition = new Vector2();
			switch (anchor)
			{
				case TextAnchor.MiddleCenter:
				case TextAnchor.MiddleLeft:
				case TextAnchor.MiddleRight:
					screenPosition.y = cam.pixelHeight / 2f;
					break;
				case TextAnchor.UpperCenter:
				case TextAnchor.UpperLeft:
				case TextAnchor.UpperRight:
					screenPosition.y = cam.pixelHeight;
					break;
			}
			switch (anchor)
			{
				case TextAnchor.MiddleCenter:
				case TextAnchor.LowerCenter:
				case TextAnchor.UpperCenter:
					screenPosition.x = cam.pixelWidth / 2f;
					break;
				case TextAnchor.MiddleRight:
				case TextAnchor.LowerRight:
				case TextAnchor.UpperRight:
					screenPosition.x = cam.pixelWidth;
					break;
			}
			
			Vector2 screenCorrector = ScreenTools.PixelsToScreenRatio(offsetFromAnchor, minimumScreenRatio);
			// The offset is subtracted, so a positive x puts the object left of the anchor and a
			// positive y puts it below.
			screenPosition -= screenCorrector;
			
			Vector3 screenProjection;
			if (isGUIElement)
			{
				screenProjection = cam.ScreenToViewportPoint(screenPosition);
			}
			else
			{
				// Uses the object's current distance from the camera as depth, so the world point
				// stays in the object's plane.
				screenProjection = cam.ScreenToWorldPoint(new Vector3(screenPosition.x, screenPosition.y, cam.WorldToScreenPoint(transform.position).z));
			}
			// Keeps the object's own z so only x and y follow the anchor.
			screenProjection.z = transform.position.z;
			transform.position = screenProjection;
		}
		
		/// <summary>
		/// With maintainRelativeOffset false only the anchor changes, so the object moves to the
		/// old offset from the new anchor. With true the offset is recomputed from the current
		/// screen position.
		/// </summary>
		public void SetAnchor(TextAnchor newAnchor, bool maintainRelativeOffset = false)
		{
			if (newAnchor == anchor)
			{
				return;
			}
			if (maintainRelativeOffset)
			{
				// We have to get the screen position again to re-evaluate the offset
				Camera cam = (referenceCamera != null) ? referenceCamera : Camera.main;
				Vector2 currentdDelta;
				if (isGUIElement)
				{
					currentdDelta = cam.ViewportToScreenPoint(transform.position);
				}
				else
				{
					currentdDelta = cam.WorldToScreenPoint(transform.position);
				}
				
				// Computes anchor minus current position, matching Update's subtraction. Example:
				// pixelHeight 600, object at screen y 450, Upper anchor gives 600 - 450 = 150.
				switch (newAnchor)
				{
					case TextAnchor.LowerCenter:
					case TextAnchor.LowerLeft:
					case TextAnchor.LowerRight:
						currentdDelta.y = -currentdDelta.y;
						break;
					case TextAnchor.MiddleCenter:
					case TextAnchor.MiddleLeft:
					case TextAnchor.MiddleRight:
						currentdDelta.y = cam.pixelHeight / 2f - currentdDelta.y;
						break;
					case TextAnchor.UpperCenter:
					case TextAnchor.UpperLeft:
					case TextAnchor.UpperRight:
						currentdDelta.y = cam.pixelHeight - currentdDelta.y;
						break;
				}
				
				switch (newAnchor)
				{
					case TextAnchor.LowerLeft:
					case TextAnchor.MiddleLeft:
					case TextAnchor.UpperLeft:
						currentdDelta.x = -currentdDelta.x;
						break;
					case TextAnchor.LowerCenter:
					case TextAnchor.MiddleCenter:
					case TextAnchor.UpperCenter:
						currentdDelta.x = cam.pixelWidth / 2f  - currentdDelta.x;
						break;
					case TextAnchor.LowerRight:
					case TextAnchor.MiddleRight:
					case TextAnchor.UpperRight:
						currentdDelta.x = cam.pixelWidth - currentdDelta.x;
						break;
				}
				// Stored through ScreenTools.ScreenToPixelsRatio with the same minimumScreenRatio
				// that Update uses.
				offsetFromAnchor = ScreenTools.ScreenToPixelsRatio (currentdDelta, minimumScreenRatio);
			}
			anchor = newAnchor;
		}
		
		/// <summary>
		/// The stack is created on the first push; local scale is saved only on request.
		/// </summary>
		public void PushStatus(bool saveLocalScale = false)
		{
			if (statusStack == null)
			{
				statusStack = new Stack<AutoAnchorStatus>();
			}
			AutoAnchorStatus status = new AutoAnchorStatus();
			status.anchor = anchor;
			status.offsetFromAnchor = offsetFromAnchor;
			status.localScaleSaved = saveLocalScale;
			if (saveLocalScale)
			{
				status.localScale = transform.localScale;
			}
			statusStack.Push(status);
		}

		/// <summary>
		/// Throws InvalidOperationException if nothing was ever pushed; Stack.Pop throws the same
		/// on an emptied stack.
		/// </summary>
		public void PopStatus()
		{
			if (statusStack == null)
			{
				throw new InvalidOperationException();
			}
			{
				AutoAnchorStatus status = statusStack.Pop();
				anchor = status.anchor;
				offsetFromAnchor = status.offsetFromAnchor;
				if (status.localScaleSaved)
				{
					transform.localScale = status.localScale;
				}
			}
		}
		
		public delegate void AnimationCallback();
		
		/// <summary>
		/// Pops the saved status and switches to its anchor with the offset re-derived, so nothing
		/// jumps. It then tweens offsetFromAnchor, and optionally local scale, back to the saved
		/// values.
		/// </summary>
		public Sequence PopStatusWithAnimation (float duration, EaseType easing = EaseType.Linear, AnimationCallback completeCallback = null,  float delay = 0, Sequence _sequence = null, bool autoPlay = true)
		{
			if (statusStack == null)
			{
				throw new InvalidOperationException();
			}
			AutoAnchorStatus status = statusStack.Pop();
			SetAnchor(status.anchor, true);
			
			Sequence instance;
			if (_sequence != null)
			{
				instance = _sequence;
			}
			else if (completeCallback != null)
			{
				SequenceParms sequenceParms = new SequenceParms().OnComplete (delegate() {
					completeCallback();
				});
				instance = new Sequence(sequenceParms);
			}
			else // completeCallbak == null
			{
				instance = new Sequence();
			}
			
			TweenParms positionParams = new TweenParms();
			// HOTween finds the field by this name, so renaming offsetFromAnchor breaks the tween.
			positionParams.Prop("offsetFromAnchor", status.offsetFromAnchor);
			positionParams.Ease(easing);
			// A fresh sequence already runs the callback; a given one gets it from the tween.
			if (completeCallback != null && _sequence != null)
			{
				positionParams.OnComplete (delegate() {
					completeCallback();
				});
			}
			// Both tweens are inserted at the same delay, so position and scale animate together
			// over duration.
			instance.Insert(delay, HOTween.To(this, duration, positionParams));

			if (status.localScaleSaved)
			{
				TweenParms localScaleParams = new TweenParms();
				localScaleParams.Prop("localScale", status.localScale);
				localScaleParams.Ease(easing);
				instance.Insert(delay, HOTween.To(transform, duration, localScaleParams));
			}
			
			// With autoPlay false the caller must play the returned sequence.
			if (autoPlay)
			{
				instance.Play ();
			}
			
			return instance;
		}
	}
}
