using System;
using System.Collections.Generic;
using UnityEngine;

namespace MiteRa.CommonTools.Controllers
{
	/// <summary>
	/// Base for touch buttons: the manager calls UpdateTouchInputState once per touch per frame, in
	/// priority order, threading a shared set of already-raised events through every button.
	/// </summary>
	public class AbstractButton : MonoBehaviour
	{
		private GUIElement _guiElement;

		/// <summary>
		/// Resolved lazily by the mode getter on first use and never re-evaluated, so adding or
		/// removing colliders later does not change detection.
		/// </summary>
		private AbstractButton.Mode _mode = AbstractButton.Mode.Undefined; //The reference of the current mode in use.

		/// <summary>
		/// Gets or sets the reference camera for scaling purposes.
		/// This <see cref="MiteRa.CommonTools.Controllers.AbstractButton"/> references the 
		/// <see cref="UnityEngine.Camera.main"/> camera when it is <c>null</c>.
		/// </summary>
		/// <value>The reference camera for this dynamic button.</value>
		public Camera referenceCamera;

		/// <summary>
		/// Screen pixels; values below 1 are treated as 1 when deciding whether a drag starts.
		/// </summary>
		public float minimalDragDistance = 1f;
		/// <summary>
		/// Higher values are processed first among buttons that share the same reference camera.
		/// </summary>
		public int priority = 0;
		public bool draggable = false;
		public bool dragLockXAxis = false;
		public bool dragLockYAxis = false;
		/// <summary>
		/// Locked by default so dragging keeps the object at its current depth.
		/// </summary>
		public bool dragLockZAxis = true;
		
		private bool buttonIsDown;
		private bool dragStarted;

		/// <remarks>
		/// A dictionary is used instead of an integer so that the button can track the fingers independently.
		/// </remarks>
		private Dictionary<int, AbstractButton.TouchFingerInfo> touchFingerInfos;

		/// <summary>
		/// Each flag marks an event already raised by some button during the current frame, so only
		/// one button receives it per frame.
		/// </summary>
		[FlagsAttribute]
		internal enum CatchableInputEvents
		{
			None = 0,
			InputDown = 1 << 0, // 0x1
			InputUp = 1 << 1, // 0x2
			InputUpOutside = 1 << 2, // 0x4
			InputMove = 1 << 3, // 0x8
			Clicked = 1 << 4, // 0x10
			Enter = 1 << 5, // 0x20
			Exit = 1 << 6, // 0x40
			Pushed = 1 << 7, // 0x80
			Released = 1 << 8, // 0x100
			DragStart = 1 << 9, // 0x200
			DragStop = 1 << 10, // 0x400
			/// <summary>
			/// Every flag set: (1 &lt;&lt; 11) - 1 = 0x7FF.
			/// </summary>
			All = (DragStop<<1) - 1
		}

		public event ButtonEventHandler InputDown;
		public event ButtonEventHandler InputUp;
		public event ButtonEventHandler InputUpOutside;
		public event ButtonEventHandler InputMove;
		public event ButtonEventHandler Clicked;
		public event ButtonEventHandler Enter;
		public event ButtonEventHandler Exit;
		public event ButtonEventHandler Pushed;
		public event ButtonEventHandler Released;
		public event ButtonEventHandler DragStart;
		public event ButtonEventHandler DragStop;

		/// <summary>
		/// The layers that the buttons will take into account. If any button
		/// has a layer not specified in this mask, then it won't be taken into account
		/// whether it is on top of the finger or it was pressed previously.
		/// </summary>
		public static LayerMask activeButtonLayers = -1;
		/// <summary>
		/// Shared by all buttons; created by the first button that awakes.
		/// </summary>
		private static AbstractButtonManager manager = null; //Button framework manager for this class.

		/// <summary>
		/// Marks all the buttons in the scene to refresh and sort themselves.
		/// </summary>
		public static void UpdateButtonPriorities()
		{
			if (AbstractButton.manager != null)
			{
				AbstractButton.manager.UpdateButtonPriorities();
			}
		}

		/// <summary>
		/// Gets the reference camera for scaling purposes.
		/// This <see cref="MiteRa.CommonTools.Controllers.AbstractButton"/> references the 
		/// <see cref="UnityEngine.Camera.main"/> camera when <c>referenceCamera</c> is <c>null</c>.
		/// </summary>
		/// <value>The reference camera for this dynamic button.</value>
		public Camera ReferenceCamera
		{
			get
			{
				return (referenceCamera == null) ? Camera.main : referenceCamera;
			}
		}

		/// <summary>
		/// Gets how the the state of the button is determined.
		/// </summary>
		/// <value>The mode of detection for this button.</value>
		protected AbstractButton.Mode mode
		{
			get
			{
				if (_mode == AbstractButton.Mode.Undefined)
				{
					// Checked in this order, so a non-trigger Collider2D wins over a 3D Collider,
					// which wins over a GUI element, then a Renderer; trigger colliders are
					// skipped.
					if (GetComponent<Collider2D>() != null && !GetComponent<Collider2D>().isTrigger)
					{
						_mode = AbstractButton.Mode.Collider2D; //2D Physics Collider found, using Physics2D.OverlapPoint
					}
					else if (GetComponent<Collider>() != null && !GetComponent<Collider>().isTrigger)
					{
						_mode = AbstractButton.Mode.Collider; //Physics Collider found, using Physics.Raycast
					}
					else if (GetComponent<GUITexture>() != null || GetComponent<GUIText>() != null)
					{
						_mode = AbstractButton.Mode.GUIElement; //GUIElement found, using GUIElement.HitTest
						_guiElement = GetComponent<GUIElement>();
					}
					else if (GetComponent<Renderer>() != null)
					{
						_mode = AbstractButton.Mode.Renderer;
					}
					else
					{
						_mode = AbstractButton.Mode.None; //Unable to determine the appropriate detection method.
					}
				}
				return _mode;
			}
		}

		/// <summary>
		/// Gets a value indicating whether this button is down (a finger is down and inside the button).
		/// </summary>
		/// <value><c>true</c>if this button is down; otherwise, <c>false</c>.</value>
		public bool isButtonDown
		{
			get { return buttonIsDown; }
		}

		/// <summary>
		/// Gets a value indicating whether this button is dragged.
		/// </summary>
		/// <value><c>true</c> if this instance is dragged; otherwise, <c>false</c>.</value>
		public bool isDragged
		{
			get { return dragStarted; }
		}

		/// <summary>
		/// Simulates a click operation in the button if it is enabled.
		/// </summary>
		public void SimulateClick()
		{
			// Raises only Clicked; down, up and drag state are left untouched.
			if (enabled && Clicked != null)
			{
				Clicked.Invoke(this, Vector2.zero);
			}
		}

		#region Virtual methods
		/// <summary>
		/// Awake this instance. This method should not be overriden unless you really know what you are doing.
		/// </summary>
		protected virtual void Awake()
		{
			// Must exist before registration, since the manager may call UpdateTouchInputState as
			// soon as the button is registered.
			touchFingerInfos = new Dictionary<int, AbstractButton.TouchFingerInfo>();
			if (AbstractButton.manager == null)
			{
				AbstractButton.manager = AbstractButtonManager.Instantiate();
			}
			AbstractButton.manager.RegisterButton(this);
		}

		/// <summary>
		/// Invoked when this button gets destroyed. This method will unregister the current button within the class
		/// <see cref="AbstractButtonManager"/>. Is highly recommended to call this method if any overriding is made.
		/// </summary>
		protected virtual void OnDestroy()
		{
			// Assumes Awake ran and set the manager.
			AbstractButton.manager.UnregisterButton(this);
		}

		protected virtual void Start()
		{
		}

		/// <summary>
		/// This method performs a verification of whether the point of any given touch detected by the framework
		/// collides with the button, and raises the corresponding events.
		/// </summary>
		/// <param name='touch'>
		/// The touch information.
		/// </param>
		internal CatchableInputEvents UpdateTouchInputState (Touch touch, CatchableInputEvents catchedEvents)
		{
			// Buttons whose layer is not in the active layers are ignored.
			if (AbstractButton.activeButtonLayers != -1) // Lighter than checking LayerMask.value
			{
				LayerMask buttonLayer = 1 << gameObject.layer;
				// If the layerMask is not contained in the activeLayerMask, the button will not be taken into account.
				if ((buttonLayer & AbstractButton.activeButtonLayers) == 0)
				{
					return catchedEvents; // Button not active in current mask. Disabling button
				}
			}

			bool changedState = false;
			switch (touch.phase)
			{
				case TouchPhase.Began:
					{
						// Only the first button hit in priority order receives InputDown for this
						// frame.
						if ((catchedEvents & CatchableInputEvents.InputDown) != CatchableInputEvents.InputDown)
						{
							if (ContainsMouse(touch.position))
							{
								AbstractButton.TouchFingerInfo info = new AbstractButton.TouchFingerInfo (true, true);
								// If we have no other fingers inside this button, we send the Down event.
								if (!buttonIsDown)
								{
									if (InputDown != null)
									{
										InputDown(this, touch.position);
									}
									catchedEvents |= CatchableInputEvents.InputDown;
									changedState = true;
								}
								// If we are draggable, we need to save the offset at which the real object
								// is placed according to the touch position. If we don't do this, each time we touch
								// the draggable we'll jump.
								if (draggable && !dragStarted)
								{
									// Offset between the touch and the object's screen position,
									// for example a touch at (110, 50) on an object at (100, 40)
									// stores (10, 10), so dragging keeps that gap instead of
									// snapping the centre to the finger.
									info.dragOffset = touch.position - (Vector2)ReferenceCamera.WorldToScreenPoint (transform.position);
								}
								touchFingerInfos[touch.fingerId] = info;
							}
						}
					}
					break;
				case TouchPhase.Ended:
				case TouchPhase.Canceled:
				{
					// Fingers that never touched this button are ignored on release.
					if (touchFingerInfos.ContainsKey(touch.fingerId))
					{
						AbstractButton.TouchFingerInfo info = touchFingerInfos[touch.fingerId];
						touchFingerInfos.Remove(touch.fingerId);
						// Released, InputUp and Clicked fire only when the last tracked finger
						// lifts.
						if (touchFingerInfos.Count == 0)
						{
							buttonIsDown = false;
							// When the last finger is lifted, we check whether it was lifted over the button.
							if (ContainsMouse(touch.position))
							{
								if (Released != null)
								{
									Released(this, touch.position);
								}
								
								// Only invoke the InputUp if another InputUp has not already been invoked in this Update method.
								if ((catchedEvents & CatchableInputEvents.InputUp) != CatchableInputEvents.InputUp)
								{
									if (InputUp != null)
									{
										InputUp(this, touch.position);
									}
									catchedEvents |= CatchableInputEvents.InputUp;
								}
								
								// A click needs the touch to have begun on this button and no drag
								// to be in progress; a finger that slid in from outside only
								// produces InputUp.
								if ((catchedEvents & CatchableInputEvents.Clicked) != CatchableInputEvents.Clicked
								    && info.hasBeganOnButton && !dragStarted)
								{
									if (Clicked != null)
									{
										Clicked(this, touch.position);
									}
									catchedEvents |= CatchableInputEvents.Clicked;
								}
							}
							else
							{
								if (InputUpOutside != null)
								{
									InputUpOutside(this, touch.position);
								}
							}
						}
						// Any finger that was the dragging one ends the drag, even if other
						// fingers remain.
						if ((catchedEvents & CatchableInputEvents.DragStop) != CatchableInputEvents.DragStop
						    && dragStarted && info.dragging)
						{
							dragStarted = false;
							if (DragStop != null)
							{
								DragStop(this, touch.position);
							}
							catchedEvents |= CatchableInputEvents.DragStop;
						}
					}
				}
					break;
				case TouchPhase.Moved:
					bool containsMouse = false;
					if (ContainsMouse(touch.position))
					{
						if (!touchFingerInfos.ContainsKey(touch.fingerId))
						{
							// A finger that slid in is tracked with hasBeganOnButton false, so
							// lifting it cannot raise Clicked.
							touchFingerInfos[touch.fingerId] = new AbstractButton.TouchFingerInfo(false, true); //Moved from outside
							changedState = true;
						}
						else if (!touchFingerInfos[touch.fingerId].isOverButton)
						{
							AbstractButton.TouchFingerInfo info = touchFingerInfos[touch.fingerId];
							info.isOverButton = true;
							touchFingerInfos[touch.fingerId] = info; //Moved from outside
							changedState = true;
						}
						containsMouse = true;
					}
					// Enable the Exit event when the finger does not collide with the button
					// even if the button is being dragged.
					else if (touchFingerInfos.ContainsKey(touch.fingerId))
					{
						AbstractButton.TouchFingerInfo info = touchFingerInfos[touch.fingerId];
						if (touchFingerInfos[touch.fingerId].isOverButton)
						{
							info.isOverButton = false;
							touchFingerInfos[touch.fingerId] = info; //Moved from inside
							changedState = true;
						}
					}
					
					if (draggable && touchFingerInfos.ContainsKey(touch.fingerId))
					{
						AbstractButton.TouchFingerInfo info = touchFingerInfos[touch.fingerId];
						if (!dragStarted)
						{
							// Only one button may start a drag per frame.
							if ((catchedEvents & CatchableInputEvents.DragStart) != CatchableInputEvents.DragStart)
							{
								containsMouse = ContainsMouse(touch.position);
								// When a button is pressed, we must calculate the distance from the original button
								// position to the mouse position in which the button has been clicked to obtain the
								// minimal distance necesary to start the drag operation. Otherwise, having the button clicked in the
								// corner of it, the move of the mouse on the screen will trigger the drag operation instantly.
								if (Vector2.Distance(touch.position - info.dragOffset, ReferenceCamera.WorldToScreenPoint(transform.position)) > Mathf.Max (1f, minimalDragDistance))
								{
									dragStarted = true;
									info.dragging = true;
									touchFingerInfos[touch.fingerId] = info; // Drag started
									if (DragStart != null)
									{
										DragStart(this, touch.position);
									}
									catchedEvents |= CatchableInputEvents.DragStart;
								}
							}
						}
						else if (info.dragging)
						{
							// The touch is taken at the object's distance from the camera, so on a
							// perspective camera it lands in the object's plane; dragLockZAxis keeps
							// the object's own depth.
							Vector3 worldPos = ReferenceCamera.ScreenToWorldPoint(new Vector3(touch.position.x - info.dragOffset.x, touch.position.y - info.dragOffset.y, ReferenceCamera.WorldToScreenPoint(transform.position).z));
							if (dragLockXAxis)
							{
								worldPos.x = transform.position.x;
							}
							if (dragLockYAxis)
							{
								worldPos.y = transform.position.y;
							}
							if (dragLockZAxis)
							{
								worldPos.z = transform.position.z;
							}
							transform.position = worldPos;
							// While dragging the object follows the finger, so it counts as under
							// it for InputMove.
							containsMouse = true;
						}
					}
					if (containsMouse && InputMove != null)
					{
						InputMove(this, touch.position);
					}
					break;
			}
			
			// If there has been any change in the display of any fingers, then let us check if there is
			// any of them inside
			if (changedState)
			{
				bool someoneIsOverButton = false;
				foreach (AbstractButton.TouchFingerInfo info in touchFingerInfos.Values)
				{
					if (info.isOverButton)
					{
						someoneIsOverButton = true;
						break;
					}
				}
				
				if (someoneIsOverButton != buttonIsDown)
				{
					buttonIsDown = someoneIsOverButton;
					if (buttonIsDown)
					{
						if (Enter != null)
						{
							// Enter and Exit pass Vector2.zero because the state is derived from
							// all fingers, not one touch.
							Enter(this, Vector2.zero);
						}
						if ((catchedEvents & CatchableInputEvents.Pushed) != CatchableInputEvents.Pushed)
						{
							if (Pushed != null)
							{
								Pushed(this, Vector2.zero);
							}
							catchedEvents |= CatchableInputEvents.Pushed;
						}
					}
					else
					{
						if (Exit != null)
						{
							Exit(this, Vector2.zero);
						}
						// If any of the fingers was touching the button, then invoke the Released even if
						// another finger did the click.
						if (Released != null)
						{
							Released(this, Vector2.zero);
						}
					}
				}
			}
			return catchedEvents;
		}

		protected virtual bool ContainsMouse (Vector2 position)
		{
			switch (mode)
			{
				case AbstractButton.Mode.Collider2D:
					return GetComponent<Collider2D>().OverlapPoint(ReferenceCamera.ScreenToWorldPoint(new Vector3(position.x, position.y, ReferenceCamera.WorldToScreenPoint(transform.position).z)));
				case AbstractButton.Mode.Collider:
					RaycastHit hit;
					// Hits beyond 1000 world units along the ray are not detected.
					return GetComponent<Collider>().Raycast(ReferenceCamera.ScreenPointToRay(position), out hit, 1000.0f);
				case AbstractButton.Mode.GUIElement:
					return _guiElement.HitTest(position);
				case AbstractButton.Mode.Renderer:
					// Bounds test uses the touch at the renderer's distance from the camera, in
					// its plane.
					Bounds bounds = GetComponent<Renderer>().bounds;
					return bounds.Contains(ReferenceCamera.ScreenToWorldPoint(new Vector3(position.x, position.y, ReferenceCamera.WorldToScreenPoint(bounds.center).z)));
				default:
					return false;
			}
		}

		#endregion
		#region Callback methods
		/// <summary>
		/// This method resets the drag, down and finger state of the button and raises the Exit event.
		/// </summary>
		public void Reset()
		{
			dragStarted = false;
			buttonIsDown = false;
			if (touchFingerInfos != null)
			{
				touchFingerInfos.Clear ();
			}
			if (Exit != null)
			{
				Exit(this, Vector2.zero);
			}
		}
		#endregion
		#region Properties and auxiliary structure/classes/enum/delegates
		/// <summary>
		/// The type of detection for this button.
		/// </summary>
		protected enum Mode
		{
			GUIElement, Renderer, Collider, Collider2D, None, Undefined
		}

		/// <summary>
		/// Per-finger state; a struct, so every change must be written back into the dictionary.
		/// </summary>
		private struct TouchFingerInfo
		{
			public bool hasBeganOnButton;
			public bool isOverButton;
			public bool dragging;
			public Vector2 dragOffset;

			public TouchFingerInfo(bool beginOnButton, bool isOverButton = true)
			{
				hasBeganOnButton = beginOnButton;
				this.isOverButton = isOverButton;
				dragging = false;
				dragOffset = Vector2.zero;
			}
		}

		/// <summary>
		/// The signature of the button events.
		/// </summary>
		/// <param name="sender">The button sending the event.</param>
		/// <param name="position">The origin position of the touch that launched the event.</param>
		public delegate void ButtonEventHandler(AbstractButton sender, Vector2 position);

		#endregion
	}


	/// <summary>
	/// <para>This singleton class is the responsible of handing the order of the touch events in which the buttons
	/// receive the signals to proceed. For instance, it ensures that the closest button to the camera will be
	/// the first one in the chain of receiving the event.</para>
	/// <para>It is marked <c>internal</c> as the user doesn't need to know anything about the way the framework
	/// manages the priority of the events, and thus it is only allowed to access from within the framework.</para>
	/// </summary>
	internal sealed class AbstractButtonManager : MonoBehaviour
	{
		/// <summary>
		/// Set by UpdateButtonPriorities and on level load.
		/// </summary>
		private bool markedForInvalition = false; //Marks the button framework for review and order refresh.

		/// <summary>
		/// Contains the buttons ordered from the nearest the camera to the furthest.
		/// </summary>
		private List<AbstractButton> registeredButtons;
		/// <summary>
		/// Contains the registered cameras ordered from the deepest to the shallowest.
		/// </summary>
		private List<Camera> cameras;

		/// <summary>
		/// While true, register and unregister calls are queued so the lists are not modified
		/// during iteration.
		/// </summary>
		private bool isUpdating;
		private List<AbstractButton> buttonsToRegister;
		private List<AbstractButton> buttonsToUnregister;
		
		private static AbstractButtonManager singleton = null;

		/// <summary>
		/// <para>Instantiates this singleton class into a new <c>GameObject</c> in the scene to keep single track
		/// of <c>AbstractButton</c> and perform the proper sort of the event throwing.</para>
		/// </summary>
		public static AbstractButtonManager Instantiate()
		{
			if (AbstractButtonManager.singleton == null)
			{
				GameObject instance = new GameObject();
				instance.name = (typeof(AbstractButtonManager)).Name+"-Holder";
				DontDestroyOnLoad(instance);
				
				AbstractButtonManager.singleton = instance.AddComponent<AbstractButtonManager>();
			}
			return AbstractButtonManager.singleton;
		}

		/// <summary>
		/// Marks for review all the buttons in the scene to sort and update the order of the event throwing.
		/// </summary>
		public void UpdateButtonPriorities()
		{
			markedForInvalition = true;
		}

		private void Awake()
		{
			if (AbstractButtonManager.singleton != null)
			{
				// A second manager destroys itself so only the singleton handles touches.
				DestroyImmediate(gameObject);
				return;
			}
			registeredButtons = new List<AbstractButton>();
			cameras = new List<Camera>();
			ResetCameraList();
		}

		private void Update()
		{
			// The flag is never reset here, so once set the cameras and buttons are re-sorted
			// every frame.
			if (markedForInvalition)
			{
				ResetCameraList();
				registeredButtons.Sort(CompareButtonsByCameraAndPriority);
			}
			// With no active layers nothing is processed.
			if (AbstractButton.activeButtonLayers == 0)
			{
				return;
			}
			isUpdating = true;

			AbstractButton.CatchableInputEvents catchedEvents = AbstractButton.CatchableInputEvents.None;
			// The event set is shared across all touches of the frame, so for example only one
			// InputDown is raised per frame even with two fingers.
			foreach (Touch touch in Input.touches){
				foreach (AbstractButton buttonToProcess in registeredButtons) {
					if (buttonToProcess.enabled && buttonToProcess.gameObject.activeInHierarchy)
					{
						catchedEvents = buttonToProcess.UpdateTouchInputState(touch, catchedEvents);
					}
				}
			}
			isUpdating = false;
			
			// Unregistrations run first and also cancel pending registrations of the same button.
			if (buttonsToUnregister != null && buttonsToUnregister.Count > 0)
			{
				foreach (AbstractButton buttonToUnregister in buttonsToUnregister)
				{
					UnregisterButton(buttonToUnregister);
					if (buttonsToRegister != null)
					{
						buttonsToRegister.Remove(buttonToUnregister);
					}
				}
				buttonsToUnregister.Clear();
			}
			
			if (buttonsToRegister != null && buttonsToRegister.Count > 0)
			{
				foreach (AbstractButton buttonToRegister in buttonsToRegister)
				{
					RegisterButton(buttonToRegister, false);
				}
				// Queued buttons are added unsorted and sorted once.
				registeredButtons.Sort(CompareButtonsByCameraAndPriority);
				buttonsToRegister.Clear();
			}
		}

		private void OnLevelWasLoaded(int level)
		{
			UpdateButtonPriorities();
		}

		/// <summary>
		/// Find the cameras in the scene, ordering them by depth.
		/// </summary>
		private void ResetCameraList()
		{
			Camera[] cams = GameObject.FindObjectsOfType<Camera>();
			
			cameras.Clear();
			cameras.AddRange(cams);
			cameras.Sort(CompareCamerasByDepth);
		}

		internal void RegisterButton (AbstractButton b, bool sort = true)
		{
			if (!registeredButtons.Contains(b))
			{
				if (isUpdating)
				{
					if (buttonsToRegister == null)
					{
						buttonsToRegister = new List<AbstractButton>();
					}
					if (!buttonsToRegister.Contains(b))
					{
						buttonsToRegister.Add(b);
					}
				}
				else
				{
					registeredButtons.Add(b);
					if (sort)
					{
						registeredButtons.Sort(CompareButtonsByCameraAndPriority);
					}
				}
			}
		}
		
		internal void UnregisterButton (AbstractButton b)
		{
			if (isUpdating)
			{
				if (buttonsToUnregister == null)
				{
					buttonsToUnregister = new List<AbstractButton>();
				}
				if (!buttonsToUnregister.Contains(b))
				{
					buttonsToUnregister.Add(b);
				}
			}
			else
			{
				registeredButtons.Remove(b);
			}
		}

		// Compares first camera depths. Greater campared as first element in camera list.
		static private int CompareCamerasByDepth(Camera c1, Camera c2)
		{
			// Cameras with nearly equal depth keep no defined relative order.
			if (Mathf.Approximately(c1.depth, c2.depth))
			{
				return 0;
			}
			
			// Higher depth sorts first, so buttons seen by the top-drawn camera get events first.
			return (c1.depth > c2.depth) ? -1 : 1;
		}

		// This function is responsible of sorting the buttons according to the reference camera,
		// and then breaking the ties according to the priority property set by
		// the programmer.
		private int CompareButtonsByCameraAndPriority(AbstractButton b1, AbstractButton b2)
		{
			Camera c1 = b1.ReferenceCamera;
			Camera c2 = b2.ReferenceCamera;
			
			if (c1 == c2)
			{
				// Higher priority first; int subtraction can overflow for extreme priorities.
				return b2.priority - b1.priority;
			}
			// A camera missing from the list has index -1 and sorts its buttons before all others.
			return cameras.IndexOf(c1) - cameras.IndexOf(c2);
		}
	}
}
