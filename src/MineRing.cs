/*
 * A pooled, expanding and fading circle. Allocate tweens phase from 0 to 1 over duration with
 * cubic ease-out. Each render draws a circle whose radius moves from startRadius toward endRadius
 * and whose alpha falls to zero as phase rises. When the tween ends, the ring raises
 * OnRequestDeallocate with its GameObject as sender, and Deallocate kills any running tween.
 */
using UnityEngine;
using System;
using Holoville.HOTween;
using MiteRa.CommonTools.Pools;
using MiteRa.CommonTools.Tracking;

public class MineRing : MonoBehaviour, IObjectPoolable, IPoolableObjectComponent
{
	private static Material lineMaterial;
	
	public Color color = Color.green;
	public float startRadius;
	public float endRadius;
	public float duration = 1f;
	/// <summary>
	/// HOTween animates this by the name "phase", so renaming it breaks the tween.
	/// </summary>
	[NonSerialized] public float phase = 0;
	private Tweener tweener;
	
	public event EventHandler OnRequestDeallocate;
	
	protected void Awake()
	{
		if (lineMaterial == null)
		{
			lineMaterial = new Material(Shader.Find("MiteRa/Vertex Color"));
		}

		SoundManager.AddFxSource(audio, "default");
	}
	
	protected void OnRenderObject()
	{
		// Drawing is skipped while time scale is zero.
		if (Time.timeScale > 0)
		{
			lineMaterial.SetPass(0);

			Color c = Color.Lerp(color, new Color(color.r, color.g, color.b, 0), phase);
			float radius = Mathf.Lerp(startRadius, endRadius, phase);
			ArcPainter.DrawArc(transform.localToWorldMatrix, radius, 0, 360, c);
		}
	}
	
	#region Pooling
	public void Allocate()
	{
		phase = 0;
		
		TweenParms pars = new TweenParms();
		pars.OnComplete(() => { RequestDeallocate(); });
		pars.Ease(EaseType.EaseOutCubic);
		pars.Prop("phase", 1);
		tweener = HOTween.To(this, duration, pars);
	}
	
	public void Deallocate()
	{
		if (tweener != null)
		{
			tweener.Kill();
			tweener = null;
		}
	}
	
	public void RequestDeallocate()
	{
		if (OnRequestDeallocate != null)
		{
			OnRequestDeallocate(gameObject, null);
		}
	}
	#endregion // Pooling
}
