/*
 * Models an expanding pooled sonar wave: each frame Phase grows by Speed times the frame time, and
 * the wave's radius is MaxDistance times Phase. With a collision mask set, the wave raycasts every
 * whole degree of each angle range out to the current radius and keeps only the unblocked degrees
 * as its new ranges. Hits on SonarEmitters go to SendWaveBack, a killer layer ends the wave, and a
 * SonarReceiver gets the wave. It asks to be released at phase 1, or 5 s after Allocate.
 */
using System.Collections.Generic;
using UnityEngine;
using MiteRa.CommonTools.Pools;

public class SonarWave : MonoBehaviour, IObjectPoolable, IPoolableObjectComponent
{    
	public bool isEcho = false;
    /// <summary>
    /// Shared by all waves and created in the first Awake.
    /// </summary>
    private static Material lineMaterial;
    private SonarEmitter _emitter;
    private SonarEmitter _originalEmitter;
	private float _phase = 0f;
	private float _speed = 1f;
  /// <summary>
  /// Maximum distance of the drawn wave in world units
  /// </summary>
	private float _maxDistance = 1500f;
	private Color _color = Color.white;
    private LayerMask _killerLayerMask = 0;
	private LayerMask _collisionLayerMask = 0;
    private List<AngleRange> _angleRanges;

    public event System.EventHandler OnRequestDeallocate;
    void Awake()
    {
        if (lineMaterial == null)
        {
            lineMaterial = new Material(Shader.Find("MiteRa/Vertex Color"));
        }
    }
	public void Allocate()
	{
		_phase = 0;
		_originalEmitter = null;
		isEcho = false;
        if (_angleRanges == null)
		{
            _angleRanges = new List<AngleRange>();
		}
		// Release timer: a slow wave is dropped after 5 s even if its phase is still below 1.
		Invoke("RequestDeallocate", 5f);
	}

	public void Deallocate()
	{
	}
	
	public void RequestDeallocate()
	{
        // Cancels the 5 s timer, and any other Invoke on this component, before raising the event.
        CancelInvoke();
        if (OnRequestDeallocate != null) OnRequestDeallocate(gameObject, null);
	}
	
	void Update()
	{ 
		if(_phase >= 0 && _phase < 1 )
		{
			// Clamped so it stops at 1; the next frame then takes the else branch and requests
			// release.
			_phase = Mathf.Clamp01(_phase + (_speed * Time.deltaTime));
			
            // With an empty mask, the wave only expands and fades and touches nothing.
            if (_collisionLayerMask.value > 0)
            {
                List<AngleRange> newAngleRanges = new List<AngleRange>();
                foreach (var range in _angleRanges)
                {
                    if (!range.Valid) continue;

                    AngleRange currentNegativeRange = null;
                    // Rebuilds the ranges from clear rays: a range of 10 to 20 with degrees 14 and
                    // 15 blocked becomes 10 to 13 and 16 to 20.
                    for (int i = range.Start; i <= range.End; i++)
                    {
                        Vector2 direction = Quaternion.AngleAxis(i, Vector3.forward) * Vector3.right;
                        Vector3 worldDirection = transform.TransformDirection(direction);
                        RaycastHit2D info = Physics2D.Raycast(transform.position, worldDirection, CurrentDistanceFromSource, _collisionLayerMask.value);
                        if (info.collider == null)
                        {
                            if (currentNegativeRange == null)
                            {
                                if (i != 0)
                                {
                                    currentNegativeRange = new AngleRange(i, i);
                                    newAngleRanges.Add(currentNegativeRange);
                                }
                            }
                            else
                            {
                                currentNegativeRange.End = i;
                            }
                        }
                        else
                        {
                            GameObject hittedGameObject = info.collider.gameObject;
                            var emitters = hittedGameObject.GetComponents<SonarEmitter>();
                            foreach (SonarEmitter emitter in emitters)
                            {
                                // Tests the hit object's layer against the killer mask; the wave
                                // is released and its ranges are left as they were.
                                if (((int)_killerLayerMask & (1 << emitter.gameObject.layer)) != 0)
                                {
                                    RequestDeallocate();
                                    return;
                                }

                                // Every SonarEmitter component on the hit object can echo from the
                                // hit point.
                                SonarEmitter.SendWaveBack(emitter, info.point, this);
                            }
                            var receiver = hittedGameObject.GetComponent<SonarReceiver>();
                            if (receiver)
                            {
                                receiver.EchoReceived(this);
                                // Processing stops at the first receiver, which also skips the
                                // remaining degrees and the range update.
                                return;
                            }
                            else
                            {
                                // A blocked ray closes the open range, so the next clear ray
                                // starts a new one.
                                if (currentNegativeRange != null) currentNegativeRange = null;
                            }
                        }
                    }
                }
                _angleRanges = newAngleRanges;
            }
		}
		else
		{
			RequestDeallocate();
		}
	}
	
	void OnRenderObject()
	{
        if(GameManager.drawWavePosition)
        {
		    lineMaterial.SetPass(0);
            // Fades the arc as it grows: at phase 0.25 it draws with alpha 0.75 at a quarter of
            // MaxDistance.
            _color.a = 1 - _phase;
		    foreach (var range in _angleRanges)
		    {
                if (!range.Valid) continue;
                ArcPainter.DrawArc(transform.localToWorldMatrix, _phase * _maxDistance, range.Start, range.End, _color);
		    }
		}
	}
	
	public SonarEmitter Emitter
	{
		get
		{
			return _emitter;
		}
		set
		{
			_emitter = value;
		}
	}
	
	public SonarEmitter OriginalEmitter
	{
		get
		{
			return _originalEmitter;
		}
		set
		{
			_originalEmitter = value;
		}
	}
	
	public float Phase
	{
		get
		{
			return _phase;
		}
	}
	
	public float Speed
	{
		get
		{
			return _speed;
		}
		set
		{
			// Negative speeds become 0; such a wave never reaches phase 1 and depends on the 5 s
			// timer.
			_speed = Mathf.Max(0,value);
		}
	}
	
	public float MaxDistance
	{
		get
		{
			return _maxDistance;
		}
		set
		{
			_maxDistance = value;
		}
	}
	
	public float CurrentDistanceFromSource
	{
		get
		{
			// MaxDistance 1500 at phase 0.4 gives 600, the ray length used in Update.
			return _maxDistance * _phase;
		}
	}

    public LayerMask CollisionLayerMask
    {
        get { return _collisionLayerMask; }
        set { _collisionLayerMask = value; }
    }
    public LayerMask KillerLayerMask
    {
        get { return _killerLayerMask; }
        set { _killerLayerMask = value; }
    }

    /// <summary>
    /// Replaces every current range with the single given one.
    /// </summary>
    public AngleRange AngleRange
    {
        set
        {
            if (_angleRanges == null)
            {
                _angleRanges = new List<AngleRange>();
            }
            else
            {
                _angleRanges.Clear();
            }
            _angleRanges.Add(value);
        }
    }
}
