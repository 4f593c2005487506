/*
 * Poolable sonar wave that draws a colored arc and fades it out, then asks its pool to take it
 * back. Allocate rebuilds the arc mesh from distance, angleRange and baseColor, but only when
 * angleRange is set and valid, and gives the renderer its own copy of the PulsedWaves material.
 * Update raises _phase by speed per second and sends 1 - _phase to the shader; once _phase reaches
 * 1 it raises OnRequestDeallocate. Deallocate detaches the mesh and hands it to the Mesh pool.
 */
using System;
using MiteRa.CommonTools.Pools;
using UnityEngine;

public class SonarWavePulsedTrace : MonoBehaviour, IObjectPoolable, IPoolableObjectComponent {
	private static Material waveMaterial;
	
	public Color baseColor = Color.white;
	public float distance = 10;
	public float speed = 1;
	public AngleRange angleRange;
	private float _phase;
	
	public event EventHandler OnRequestDeallocate;
	
	private bool started;
	
	// Use this for initialization
	private void Start () {
		// Allocate also checks started, so pool calls made before Start do nothing and Start
		// performs the first allocation.
		if(!this.started) {
			this.started = true;
			this.Allocate();
		}
	}
	
	// Update is called once per frame
	private void Update () {
		if(this._phase < 1) {
			// With speed 1 the fade lasts about one second; with speed 0.5 it lasts about two.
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
		if(this.started && this.angleRange != null && this.angleRange.Valid) {
			this._phase = 0;
			MeshFilter mf = this.gameObject.GetComponent<MeshFilter>();
			if(mf == null) {
				mf = gameObject.AddComponent<MeshFilter>();
			}
			mf.mesh = ArcPainter.BuildArcMesh(this.distance, this.angleRange.Start, this.angleRange.End, this.baseColor, 0.5f, true);
			MeshRenderer mr = this.gameObject.GetComponent<MeshRenderer>();
			if(mr == null) {
				mr = gameObject.AddComponent<MeshRenderer>();
			}
			// Each allocation creates a new material instance so per-wave _Phase values don't
			// affect other waves; the previous allocation's instance is destroyed first.
			Destroy(mr.sharedMaterial);
			mr.material = this.InstantiateMaterial();
		}
	}
	
	public void Deallocate() {
		MeshFilter mf = this.gameObject.GetComponent<MeshFilter>();
		if(mf != null) {
			Mesh mesh = mf.mesh;
			mf.mesh = null;
			SimpleObjectPool<Mesh>.GetInstance().Deallocate(mesh);
		}
	}
	
	protected Material InstantiateMaterial () {
		if(SonarWavePulsedTrace.waveMaterial == null) {
			SonarWavePulsedTrace.waveMaterial = Resources.Load<Material>("PulsedWaves");
		}
		return Material.Instantiate(SonarWavePulsedTrace.waveMaterial);
	}
	
	public void RequestDeallocate () {
		if(this.OnRequestDeallocate != null) {
			this.OnRequestDeallocate(this.gameObject, null);
		}
	}
}
