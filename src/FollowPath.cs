/*
 * Moves the object along a list of waypoints at a constant speed, using one tween per leg. Awake
 * snaps it to the first waypoint and, if enabled with a non-zero speed, starts the leg to the
 * second. Each leg's completion callback starts the next leg, wrapping to the first waypoint when
 * looping and stopping for good otherwise. SetActive pauses and resumes the current leg's tween.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Holoville.HOTween;
using MiteRa.CommonTools.Controllers.Activators;

public class FollowPath : Activable
{
    public float speed = 1.0f;
    public EaseType easeType = EaseType.Linear;
    public bool looping = true;
    public bool rotateWithPath = false;
    public List<WayPoint> waypoints;

    private Vector3 legStartPosition;
    private int nextTarget;
    private Tweener tweener = null;
    private bool tweenerWasPaused = false;
    private bool completed = false;

    private float _phase = 0.0f;

    void Awake()
    {
        nextTarget = 0;
        if (IsValid(false))
        {
            transform.position = waypoints[0].transform.position;
        }
        if (enabled && IsValid())
        {
            GoToNextTarget();
        }
    }

    void Update()
    {

    }

    void GoToNextTarget()
    {
        nextTarget++;
        // Past the last waypoint, a looping path heads back to waypoint 0. Otherwise completed is
        // set, after which SetActive does nothing.
        if (nextTarget >= waypoints.Count)
        {
            nextTarget = 0;
            if (!looping)
            {
                completed = true;
                return;
            }
        }
        legStartPosition = transform.position;
        WayPoint newTarget = waypoints[nextTarget];
        float dist = Vector3.Distance(transform.position, newTarget.transform.position);
        // Leg time is distance over speed, so a 6-unit leg at speed 2 takes 3 seconds. The tween
        // drives Phase from 0 to 1 with the chosen ease, and OnUpdate lerps from the leg's start
        // position.
        float time = dist / speed;
        if (rotateWithPath)
        {
            LookAt(newTarget.transform.position);
        }
        Phase = 0.0f;
        TweenParms parms = new TweenParms();
        parms.Prop("Phase", 1);
        parms.OnUpdate(OnUpdate);
        parms.OnComplete(GoToNextTarget);
        parms.Ease(easeType);
        parms.UpdateType(UpdateType.FixedUpdate);
        tweener = HOTween.To(this, time, parms);
    }

    void OnUpdate()
    {
        Vector3 newPosition = Vector3.Lerp(
            legStartPosition,
            waypoints[nextTarget].transform.position,
            Phase);
        transform.position = newPosition;
    }

    private void LookAt(Vector3 worldPos)
    {
        // Aims local +Z at the target with world +Z as up, then applies a fixed rotation about the
        // local axes.
        transform.LookAt(worldPos, Vector3.forward);
        transform.Rotate(-90.0f, 270.0f, 0.0f);
    }


    private bool IsValid(bool checkSpeed = true)
    {
        // Speed must be non-zero because each leg's time divides by it. Awake's first call skips
        // that check so the object is still placed on waypoint 0.
        return waypoints != null && waypoints.Count > 0
            && (!checkSpeed || !Mathf.Approximately(speed, 0.0f));
    }

    /// <summary>
    /// The tween finds this property by the name "Phase".
    /// </summary>
    public float Phase
    {
        get
        {
            return _phase;
        }
        set
        {
            _phase = value;
        }
    }

    public override void SetActive(bool active)
    {
        if (!completed)
        {
            if (active)
            {
                if (tweener != null)
                {
                    // A tween that was already paused before deactivation stays paused.
                    if (!tweenerWasPaused)
                    {
                        tweener.Play();
                    }
                }
                else if (IsValid())
                {
                    GoToNextTarget();
                }
                enabled = true;
            }
            else if (enabled)
            {
                enabled = false;
                if (tweener != null)
                {
                    tweenerWasPaused = tweener.isPaused;
                    tweener.Pause();
                }
            }
        }
    }

    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.green;

        for (int i = 1; i < waypoints.Count; i++)
        {
            Gizmos.DrawLine(waypoints[i - 1].transform.position, waypoints[i].transform.position);
        }
    }
}
