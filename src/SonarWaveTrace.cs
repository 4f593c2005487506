/*
 * Poolable sonar wave that reuses one static arc mesh of radius 1 and sizes it by scaling the
 * transform to distance. Awake attaches that shared mesh and gives each instance its own copy of
 * the Waves material. Update raises _phase by speed per second, sends 1 - _phase to the shader,
 * and raises OnRequestDeallocate once _phase reaches 1. Allocate resets the phase and scale, and
 * Deallocate does nothing.
 */
using System;
using MiteRa.CommonTools.Pools;
using UnityEngine;

public class SonarWaveTrace : MonoBehaviour, IObjectPoolable, IPoolableObjectComponent {
	private static Material waveMaterial;
	
	public Color baseColor = new Color(0.5f, 1, 0, 0.25f);
	public float distance = 10;
	public float speed = 1;
	public AngleRange angleRange;
	private float _phase;
	private static Mesh sharedMesh;
	
	public event EventHandler OnRequestDeallocate;

	// Use this for initialization
	private void Awake () {
		// The mesh is built from the first instance's angleRange and then shared by every later
		// instance, so later instances' ranges are not used.
		if(SonarWaveTrace.sharedMesh == null) {
			SonarWaveTrace.sharedMesh = ArcPainter.BuildArcMesh(1, this.angleRange.Start, this.angleRange.End, new Color(0.5f, 1, 0, 0.25f), 0.25f, false);
		}
		MeshFilter mf = this.gameObject.GetComponent<MeshFilter>();
		if(mf == null) {
			mf = gameObject.AddComponent<MeshFilter>();
		}
		mf.sharedMesh = SonarWaveTrace.sharedMesh;
		MeshRenderer mr = this.gameObject.GetComponent<MeshRenderer>();
		if(mr == null) {
			mr = gameObject.AddComponent<MeshRenderer>();
			mr.castShadows = false;
			mr.receiveShadows = false;
		}
		mr.material = this.InstantiateMaterial();
	}
	
	private bool started;
	
	// Use this for initialization
	private void Start () {
		if(!this.started) {
			this.started = true;
			this.Allocate();
		}
	}
	
	// Update is called once per frame
	private void Update () {
		if(this._phase < 1) {
			this._phase += this.speed * Time.deltaTime;
			if(this.renderer != null) {
				this.renderer.material.SetFloat("_Phase", 1-this._phase);
			}
		}
		else {
			this.RequestDeallocate();
		}
	}
	
	public void Allocate() {
		this._phase = 0;
		// The mesh has radius 1, so scaling by distance sets the real size; distance 10 gives a
		// 10-unit arc.
		this.transform.localScale = new Vector3(this.distance, this.distance, 1);
	}
	
	public void Deallocate() {
	}
	
	protected virtual Material InstantiateMaterial () {
		if(SonarWaveTrace.waveMaterial == null) {
			SonarWaveTrace.waveMaterial = Resources.Load<Material>("Waves");
		}
		return Material.Instantiate(SonarWaveTrace.waveMaterial);
	}
	
	public void RequestDeallocate () {
		if(this.OnRequestDeallocate != null) {
			this.OnRequestDeallocate(this.gameObject, null);
		}
	}
}
