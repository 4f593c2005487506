using UnityEngine;

/// <summary>
/// Maps a finger held on the handle to a value in [-1, 1] along the parent sprite's bounds.
/// </summary>
public class ControlBar : AbstractControlBar
{
	public bool resetOnMouseUp;

	public bool horizontal = true;
	private float currentValue;
	private bool currentValueIsDirty;
	/// <summary>
	/// The bounds are read live, so moving or scaling the parent changes the range at once.
	/// </summary>
	private UnityEngine.Bounds barBounds { get { return parentRenderer.bounds; } }
	private SpriteRenderer parentRenderer;
	private Collider2D selfCollider2D; // compute our area to check for touches

	// This is only used to avoid sending messages when the input location does not change
	private Vector3 lastScreenPosition;
	// HACK: because we cannot compare with NULL or KeyValuePair
	private bool hasLastScreenPosition;

	/// <summary>
	/// The finger id of the touch that owns this bar, or -1 when no finger does.
	/// </summary>
	private int controlTouchFingerID;

	protected void Start()
	{
		parentRenderer = transform.parent.gameObject.GetComponent<SpriteRenderer>();
		selfCollider2D = gameObject.GetComponent<Collider2D>(); // compute our area to check for touches
		if (selfCollider2D == null)
			selfCollider2D = gameObject.AddComponent<BoxCollider2D>();

		// Ensures that the bar starts at its default position
		transform.position = barBounds.center;
		currentValueIsDirty = true;

		// This is only used to avoid sending messages when the input location does not change
		hasLastScreenPosition = false;
		controlTouchFingerID = -1;
	}

	private int GetControlTouchIndex()
	{
		// The finger is matched by id because a touch's index in Input.touches can shift when
		// other fingers lift.
		if (controlTouchFingerID >= 0) {
			for (int i = 0; i < Input.touches.Length; i++) {
				Touch t = Input.touches [i];
				if (t.fingerId == controlTouchFingerID) {
					return i;
				}
			}
		}

		return -1;
	}

	protected void Update()
	{
        if (Input.touches.Length > 0)
        {
            int controlTouchIndex = GetControlTouchIndex();
            if (controlTouchIndex >= 0)
            {
                // The user is (already) controlling this bar: update the position
                Touch touch = Input.touches[controlTouchIndex];
                switch (touch.phase)
                {
                    case TouchPhase.Canceled:
                    case TouchPhase.Ended:
                        Reset();
                        break;
                    case TouchPhase.Stationary:
                        // A stationary finger only moves the handle on the first frame after the
                        // grab, before any position is recorded.
                        if (!hasLastScreenPosition)
                            UpdateFromScreenPosition(touch.position);
                        break;
                    case TouchPhase.Moved:
                        UpdateFromScreenPosition(touch.position);
                        break;
                }
            }
            else
            {
                // This bar is not controlled: check if there is a new finger on it
                foreach (Touch touch in Input.touches)
                {
                    // Only a touch that begins on the collider claims the bar, and the first such
                    // touch wins. Fingers that slide onto it are ignored.
                    if (touch.phase == TouchPhase.Began)
                    {
                        Vector3 wp = Camera.main.ScreenToWorldPoint(touch.position);
                        if (selfCollider2D.OverlapPoint(wp))
                        {
                            controlTouchFingerID = touch.fingerId;
                            break;
                        }
                    }
                }
            }
        }
	}

    private void UpdateFromScreenPosition(Vector3 screenPosition)
    {
		// An identical position is skipped so the value is not recomputed for nothing.
		if (hasLastScreenPosition && lastScreenPosition.Equals(screenPosition))
            return;
        lastScreenPosition = screenPosition;
		hasLastScreenPosition = true;

		Vector3 inputWorldPos = Camera.main.ScreenToWorldPoint (lastScreenPosition);
		Bounds bounds = barBounds;
		inputWorldPos.z = 0;
		if (horizontal)
        {
			// Clamping keeps the handle within the bar, so Position stays within [-1, 1].
			inputWorldPos.x = Mathf.Min (bounds.max.x, Mathf.Max (bounds.min.x, inputWorldPos.x));
			inputWorldPos.y = bounds.center.y;
        }
        else
        {
            inputWorldPos.x = bounds.center.x;
			inputWorldPos.y = Mathf.Min (bounds.max.y, Mathf.Max (bounds.min.y, inputWorldPos.y));
        }
		transform.position = inputWorldPos;
		currentValueIsDirty = true;
    }

    public override void Reset()
    {
		// Before Start has run, parentRenderer is null and Reset does nothing.
		if (parentRenderer != null)
        {
            // Without resetOnMouseUp the handle stays where it was released, but the finger still
            // gives up control.
            if (resetOnMouseUp)
            {
                transform.position = barBounds.center;
                currentValueIsDirty = true;
            }

			// This is only used to avoid sending messages when the input location does not change
			hasLastScreenPosition = false;
			controlTouchFingerID = -1;
        }
    }

    public override float Position
    {
        get
        {
            if (currentValueIsDirty)
            {
				var b = barBounds;
            	float barMin, barMax, barCenter, current;
				if (horizontal) {
					barMin = b.min.x;
					barMax = b.max.x;
					barCenter = b.center.x;
					current = transform.position.x;
				} else {
					barMin = b.min.y;
					barMax = b.max.y;
					barCenter = b.center.y;
					current = transform.position.y;
				}

                // Each half is scaled separately, so the ends read -1 and 1 even off-centre. For
                // example, with min 0, centre 2 and max 6, a position of 1 gives -0.5 and a
                // position of 5 gives 0.75.
                if (current == barCenter)
                    currentValue = 0;
                else if (current < barCenter)
                    currentValue = -(1 - ((current - barMin) / (barCenter - barMin)));
                else
                    currentValue = (current - barCenter) / (barMax - barCenter);

                currentValueIsDirty = false;
            }
            return currentValue;
        }
    }
}
