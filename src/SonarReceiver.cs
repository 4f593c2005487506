/*
 * An activator that switches on when an echo wave reaches it from inside its angleRange. It then
 * reveals the emitter that echoed, draws a trace for echoes of submarine waves, plays a throttled
 * sound and releases the wave.
 */
using UnityEngine;
using MiteRa.CommonTools.Controllers.Activators;

public class SonarReceiver : BasicActivator  {
	public AngleRange angleRange;
    private static Material lineMaterial;
    private Color _color = Color.red;
    private AudioSource _audioSource;
    private float nextAudioTime;

    void Start()
    {
        _audioSource = GetComponent<AudioSource>();
        SoundManager.AddFxSource(_audioSource);
    }

	void Update () {
		// Reset to red each frame; EchoReceived turns it green, so the debug arc shows green until
		// the receiver's next Update.
		_color = Color.red;
	}

	void OnRenderObject()
	{
        if(GameManager.drawWavePosition)
        {
		    if(lineMaterial==null) {
                // One material is shared by all receivers and is created on the first debug draw.
                lineMaterial = new Material(Shader.Find("MiteRa/Vertex Color"));
		    }
		    lineMaterial.SetPass(0);
		    if(angleRange.Valid) {
                ArcPainter.DrawArc(transform.localToWorldMatrix, 750f, angleRange.Start, angleRange.End, _color);
		    }
		}
	}
	
	public void EchoReceived(SonarWave wave)
	{
		if(!wave.isEcho) {
			return;
		}
		
		Vector2 direction = transform.TransformDirection(Vector2.right);
		Vector2 waveDirection = wave.transform.position - transform.position;
        
        // Vector2.Angle gives 0 to 180 degrees, so 360 minus it covers the other side: a wave 30
        // degrees off the receiver's right tests both 30 and 330.
        var angle = Vector2.Angle(waveDirection, direction);
		var mirrorAngle = 360 - angle;

        if(angleRange.Valid) {
			if(angleRange.Contains((int) angle) || angleRange.Contains((int) mirrorAngle)) {
				wave.Emitter.RevealImmediately();
                
				if(wave.OriginalEmitter !=null && wave.OriginalEmitter.GetComponent<SubmarineController>()!=null) 
                {
                    var tracePool = MiteRa.CommonTools.Pools.GameObjectPool.GetInstance("SonarWaveTrace");
					var waveTraceObject = tracePool.Allocate(wave.transform.position, Quaternion.identity);

                    var p = transform.position;
                    // Matching z keeps LookAt in the plane, and the -90 degree turn about local up
                    // then points the trace's local +X at the receiver.
                    p.z = waveTraceObject.transform.position.z;

                    waveTraceObject.transform.LookAt(p);
                    waveTraceObject.transform.RotateAround(waveTraceObject.transform.position,
                                    waveTraceObject.transform.TransformDirection(Vector3.up), -90);

                    var waveTrace = waveTraceObject.GetComponent<SonarWaveTrace>();
                    // The trace length is capped by the wave's maximum reach.
                    waveTrace.distance = Mathf.Min(wave.MaxDistance, Vector2.Distance(wave.transform.position, transform.position));
                    waveTrace.Allocate();
				}
				_color = Color.green;
                wave.RequestDeallocate();




                // The realtime clock keeps the sound from restarting before its clip ends: a 2 s
                // clip played at 10 s blocks replays until 12 s.
                if(_audioSource && nextAudioTime < Time.realtimeSinceStartup){
                    nextAudioTime = Time.realtimeSinceStartup + _audioSource.clip.length;
                    _audioSource.time = 0;
                    _audioSource.Play();
                }







				Active = true;
			}
		}
	}
}
