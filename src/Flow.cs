/*
 * Pushes every 2D or 3D rigidbody inside this object's trigger along the object's local +X axis
 * with a force of Strength on each physics step, and scrolls two textures of its material to show
 * the flow. Trigger enter and exit callbacks keep lists of the bodies inside, and FixedUpdate
 * reads those lists. A near-zero Strength leaves the component disabled, so nothing is pushed,
 * while the texture scrolling keeps running at a slower rate.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Holoville.HOTween;
using MiteRa.CommonTools.Controllers;
using MiteRa.CommonTools.Controllers.Activators;

public class Flow : Activable
{
    /// <summary>
    /// Created when the first body enters. Each entering collider adds one entry, so a body with
    /// two colliders inside is listed twice, and pushed twice, until both colliders exit.
    /// </summary>
    private List<Rigidbody2D> rigidBodys2D = null;
    private List<Rigidbody> rigidBodys = null;
    [SerializeField]
    private float _strength = 100.0f;
    /// <summary>
    /// Only the tween started in Awake writes to this field, and it finds the field by the string
    /// "phase", so renaming the field breaks that tween.
    /// </summary>
    [NonSerialized]
    public float phase = 0.0f;

    public float Strength
    {
        get
        {
            return _strength;
        }
        set
        {
            // A near-zero value disables the component. A non-zero value does not enable it again;
            // SetActive(true) does that.
            if (!Mathf.Approximately(_strength, value))
            {
                _strength = value;
                if (Mathf.Approximately(_strength, 0.0f))
                {
                    enabled = false;
                }
            }
        }
    }

    void Awake()
    {
        if (Mathf.Approximately(_strength, 0.0f))
        {
            enabled = false;
        }
        // Tiles the textures horizontally so texels keep the texture's aspect on a scaled object.
        // For example, a 256×512 texture (ratio 2) on a 4×2 scale (ratio 0.5) gets a tiling of (4,
        // 1).
        Texture2D texture = renderer.material.mainTexture as Texture2D;
        float ratio = texture.height / (float)texture.width;
        float localRatio = transform.localScale.y / transform.localScale.x;
        Vector2 scale = new Vector2(ratio / localRatio, 1);
        renderer.material.mainTextureScale = scale;
        renderer.material.SetTextureScale("_SecondaryTex", scale);
        
        // A one-second linear tween of phase toward 1 that loops forever on fixed steps. Its role
        // here is to call UpdateMaterial on each of those steps.
        TweenParms parms = new TweenParms();
        parms.Prop("phase", 1);
        parms.Loops(-1);
        parms.Ease(EaseType.Linear);
        parms.UpdateType(UpdateType.FixedUpdate);
        parms.OnUpdate(UpdateMaterial);
        HOTween.To(this, 1.0f, parms);
    }

    void OnDrawGizmos()
    {
        // Draws in local space, so the translucent cube shows the object's unit volume under its
        // transform. The yellow arrow points along local +X, which is the push direction.
        Gizmos.matrix = transform.localToWorldMatrix;
        Gizmos.color = new Color(0.0f, 0.0f, 1.0f, 0.125f);
        Gizmos.DrawCube(Vector3.zero, Vector3.one);
        Gizmos.color = new Color(1.0f, 1.0f, 0.0f, 0.5f);
        Gizmos.DrawLine(new Vector3(-0.25f, 0.0f), new Vector3(0.25f, 0.0f));
        Gizmos.DrawLine(new Vector3(0.25f, 0.0f), new Vector3(0.2f, 0.05f));
        Gizmos.DrawLine(new Vector3(0.25f, 0.0f), new Vector3(0.2f, -0.05f));
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        Rigidbody2D rb = other.attachedRigidbody;
        if (rb != null)
        {
            if (rigidBodys2D == null)
            {
                rigidBodys2D = new List<Rigidbody2D>();
            }
            rigidBodys2D.Add(rb);
        }
    }

    void OnTriggerExit2D(Collider2D other)
    {
        Rigidbody2D rb = other.attachedRigidbody;
        if (rb != null && rigidBodys2D != null)
        {
            rigidBodys2D.Remove(rb);
        }
    }

    void OnTriggerEnter(Collider other)
    {
        Rigidbody rb = other.attachedRigidbody;
        if (rb != null)
        {
            if(rigidBodys == null)
            {
                rigidBodys = new List<Rigidbody>();
            }
            rigidBodys.Add(rb);
        }
    }

    void OnTriggerExit(Collider other)
    {
        Rigidbody rb = other.attachedRigidbody;
        if (rb != null && rigidBodys != null)
        {
            rigidBodys.Remove(rb);
        }
    }

    private void UpdateMaterial()
    {
        Vector2 offset = renderer.material.GetTextureOffset("_SecondaryTex");
        // An enabled flow scrolls five times faster than a disabled one. The secondary texture
        // always moves at half the main texture's rate.
        if (enabled)
        {
            renderer.material.mainTextureOffset -= new Vector2(0.0125f, 0.0f);
            offset -= new Vector2(0.00625f, 0.0f);
        }
        else
        {
            renderer.material.mainTextureOffset -= new Vector2(0.0025f, 0.0f);
            offset -= new Vector2(0.00125f, 0.0f);
        }
        renderer.material.SetTextureOffset("_SecondaryTex", offset);
    }

    private void FixedUpdate()
    {
        if ((rigidBodys2D != null && rigidBodys2D.Count > 0)
                || (rigidBodys != null && rigidBodys.Count > 0))
        {
            Vector3 force = transform.TransformDirection(Vector3.right) * Strength;
            if (rigidBodys2D != null)
            {
                // Drops bodies destroyed while inside, which compare equal to null in Unity,
                // before calling AddForce on them.
                rigidBodys2D.RemoveAll(destroyed => destroyed == null);
                foreach (Rigidbody2D rb in rigidBodys2D)
                {
                    rb.AddForce(force);
                }
            }
            if (rigidBodys != null)
            {
                rigidBodys.RemoveAll(destroyed => destroyed == null);
                foreach (Rigidbody rb in rigidBodys)
                {
                    rb.AddForce(force);
                }
            }
        }
    }

    public override void SetActive(bool active)
    {
        if (active)
        {
            // Activation re-enables the component only with a non-zero strength, which is the same
            // rule Awake and the Strength setter apply.
            enabled = !Mathf.Approximately(_strength, 0.0f);
        }
        else
        {
            enabled = active;
        }
    }
}
