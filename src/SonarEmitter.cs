/*
 * Emits pooled sonar waves, answers them with echoes, and controls how the emitting sprite appears
 * once detected. SendWaveFrom takes a SonarWave from the "SonarWave" pool and copies this
 * emitter's range, speed, layers and angle range into it. SonarWave calls SendWaveBack when it
 * hits an emitter. Found and Alpha drive the sprite's visibility, and RevealImmediately shows it
 * at once and clears fog, also when a Revealable on the same object fires OnRevealed.
 */
using UnityEngine;
using Holoville.HOTween;
using MiteRa.CommonTools.Pools;

public class SonarEmitter : MonoBehaviour  {
	public AngleRange angleRange;
	public bool respondsToEcho = true;
	public bool activeEmitter = false;
	public bool hiddenAtStart = true;
	public bool alwaysPopInFog = false;
	public float repeatDelay = 0f;
	public float targetAlphaWhenFound = 1f;
	public LayerMask waveColliderLayers;
    public LayerMask waveKillerLayers;
    public float waveMaxDistance = 1500f;
    /// <summary>
    /// Phase gained per second by the wave: 0.5 reaches waveMaxDistance in 2 s, while 0.01 would
    /// need 100 s, longer than SonarWave's 5 s release timer.
    /// </summary>
    public float waveSpeed = 0.01f;
    public Vector3 revealLocation = new Vector3(64,0,0);
    public float revealRangeMultiplier = 1.1f;

    private GameManager _gameManager;
    private SubmarineController _submarine;
    private AudioSource _audioSource;
    private SpriteRenderer _spriteRenderer;
    /// <summary>
    /// Starts true so that setting Found to false in Awake counts as a change and hides the sprite.
    /// </summary>
    private bool _found = true;
    private bool hasPopedInFogOfWarManager = false;
    private bool revealWithTransition = true;

    void Awake () 
    {
		_gameManager = (GameManager)FindObjectOfType(typeof(GameManager));
		_submarine = gameObject.GetComponent<SubmarineController>();
		_spriteRenderer = gameObject.GetComponent<SpriteRenderer>();
        _audioSource = gameObject.GetComponent<AudioSource>();
        SoundManager.AddFxSource(_audioSource);
	
	    if(hiddenAtStart) {
			Found = false;
		} else {
			// With hiddenAtStart off, Found stays true and no fade tween runs.
			Alpha = Mathf.Clamp01(targetAlphaWhenFound);
		}
		
		if(activeEmitter && repeatDelay>0) {
			// The first wave goes out at once and then one every repeatDelay seconds; a zero delay
			// means no automatic waves.
			InvokeRepeating("SendWave", 0, repeatDelay);
		}

        var revealable = GetComponent<Revealable>();
        if (revealable != null)
        {
            revealable.OnRevealed += delegate
            {
                RevealImmediately();
            };
        }
	}

	public void SendWave()
    {
        bool drawWave = false;
        // Only an emitter that has a SubmarineController, with a GameManager in the scene, counts
        // the wave and gets the drawn pulse trace.
        if(_submarine && _gameManager){
            _gameManager.PushWave();
            drawWave = true;
        }
		SendWaveFrom(this, drawWave);
	}

	public static void SendWaveFrom(SonarEmitter emitter, bool drawWave)
    {
        var wavePool = GameObjectPool.GetInstance("SonarWave");
        var wave = wavePool.Allocate(emitter.transform.position, emitter.transform.rotation);

		SonarWave waveProp = wave.GetComponent<SonarWave>();
		// The floors of 1 and 0.001 keep the wave from having zero reach or a zero speed.
		waveProp.MaxDistance = Mathf.Max(emitter.waveMaxDistance, 1);
		waveProp.Speed = Mathf.Max(emitter.waveSpeed, 0.001f);
		waveProp.Emitter = emitter;
        waveProp.CollisionLayerMask = emitter.waveColliderLayers;
        waveProp.KillerLayerMask = emitter.waveKillerLayers;
		// A null or invalid angleRange leaves the wave's current ranges untouched.
		if(emitter.angleRange!=null && emitter.angleRange.Valid) {
			waveProp.AngleRange = emitter.angleRange;
		}

        if (drawWave)
        {
            var tracePool = GameObjectPool.GetInstance("SonarWavePulsedTrace");
            var wavePath = tracePool.Allocate(emitter.transform.position, emitter.transform.rotation);

            SonarWavePulsedTrace wavePulseProp = wavePath.GetComponent<SonarWavePulsedTrace>();
            wavePulseProp.distance = waveProp.MaxDistance;
            wavePulseProp.speed = waveProp.Speed;
            wavePulseProp.baseColor = new Color(1, 1, 1, 0.5f);
			wavePulseProp.angleRange = emitter.angleRange;
			// A reused trace was set up by the pool with its previous values: it is set up again.
			wavePulseProp.Deallocate();
			wavePulseProp.Allocate();
		}
      
		PlayWaveSound(emitter);
	}

	public static void SendWaveBack(SonarEmitter emitter, Vector2 origin, SonarWave sourceWave)
    {
        // Echo waves never spawn echoes of their own, so a wave is answered at most one level
        // deep.
        if (emitter == null || !emitter.respondsToEcho || sourceWave.isEcho) return;
        
        var wavePool = GameObjectPool.GetInstance("SonarWave");
		var wave = wavePool.Allocate(origin, Quaternion.identity);
		// LookAt turns local +Z toward the source wave, and the -90 degree turn about Y brings
		// local +X, the direction SonarWave raycasts at angle 0, onto that line.
		wave.transform.LookAt(sourceWave.transform.position);
		wave.transform.Rotate(new Vector3(0,-90,0));

		SonarWave waveProp = wave.GetComponent<SonarWave>();
		waveProp.Emitter = emitter;
		waveProp.OriginalEmitter = sourceWave.Emitter;
		waveProp.isEcho = true;
        waveProp.CollisionLayerMask = emitter.waveColliderLayers;
		waveProp.AngleRange = new AngleRange(357,3);
        // The echo covers the source's remaining distance in the source's remaining time: max
        // 1500, speed 0.5 and phase 0.4 give 900 at about 0.833, both taking 1.2 s at 750 units
        // per second.
        waveProp.MaxDistance = sourceWave.MaxDistance*(1-sourceWave.Phase);
		waveProp.Speed = sourceWave.Speed*(1/(1-sourceWave.Phase));
	}

	private static void PlayWaveSound(SonarEmitter emitter)
	{
		if(emitter._audioSource)
        {
			emitter._audioSource.Play();
		}
	}

    public void RevealImmediately(bool popInFogOfWarManager = true)
	{
        // Cleared before Found is set, so the sprite jumps to alpha 1 instead of fading to
        // targetAlphaWhenFound; it also stays cleared for later Found changes.
        revealWithTransition = false;
		Found = true;

        if(popInFogOfWarManager)
		{
			// Fog is cleared once per emitter unless alwaysPopInFog is set.
			if(!hasPopedInFogOfWarManager || alwaysPopInFog)
			{
                hasPopedInFogOfWarManager = true;
				// Révèle un brouillard if pas déjà deja révĂŠler ou si alwaysPopInFog
				// Revele le brouillard
                var fogOfWarManager = FindObjectOfType<FogOfWarManager>();
                if (fogOfWarManager != null)
                {
                    var size = renderer.bounds.extents;
                    // The centre is revealLocation taken in local space; the radius is the larger
                    // renderer half-extent times revealRangeMultiplier, so extents of 40 by 20
                    // give 44.
                    fogOfWarManager.RevealCircleArea(transform.TransformPoint(revealLocation), Mathf.Max(size.x, size.y) * revealRangeMultiplier);
                }
			}
		}
	}
	
	public bool Found
	{
		get
		{
			return _found;
		}
		set
		{
			// Assigning the value it already has does nothing, so a running fade is not started
			// again.
			if (_found != value)
			{
				_found = value;
				if(_found)
				{
                    if (revealWithTransition)
                    {
                        HOTween.To(this, 2f, "Alpha", Mathf.Clamp01(targetAlphaWhenFound));
                    }
                    else
                    {
                        Alpha = 1;
                    }
				}
				else
				{
					Alpha = 0f;
				}
			}
		}
	}
	
	public float Alpha
	{
		get
		{
			// Without a SpriteRenderer, the object reads as fully opaque and ignores writes.
			return (_spriteRenderer) ? _spriteRenderer.color.a : 1f;
		}
		set 
		{
			if(_spriteRenderer)
			{
				// Writing an alpha also resets the RGB channels to white.
				_spriteRenderer.color = new Color(1,1,1,value);
			}
		}
	}
}
