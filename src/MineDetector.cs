/*
 * Tracks objective mines overlapping this object's trigger and drives their capture state. On each
 * UpdateMines call, every tracked mine is marked in zone and given a capture state. A mine whose
 * Captured turns true is dropped from the set and reported to GameManager.MineFound. Leaving the
 * trigger removes a mine and clears both its flags.
 */
using UnityEngine;
using System.Collections.Generic;
using MiteRa.CommonTools.Tracking;

public class MineDetector : MonoBehaviour
{
	#region Members
	/// <summary>
	/// Looked up once by the first detector's Awake, then shared.
	/// </summary>
	private static GameManager gameManager;
	
	// mines that are currently detected, close to the submarine
	private HashSet<Mine> nearMines;
	#endregion // Members
	
	#region Methods
	protected void Awake()
	{
		if (gameManager == null)
		{
			gameManager = GameObject.FindObjectOfType(typeof(GameManager)) as GameManager;
		}
		nearMines = new HashSet<Mine>();
	}
	
	public bool HasNearMines()
	{
		return nearMines.Count > 0;
	}
	
	public void RemoveFromNearMines(Mine m)
	{
		nearMines.Remove(m);
	}
	#endregion

	#region Messages
	protected void OnTriggerEnter2D(Collider2D other)
	{
		Mine m = other.gameObject.GetComponent<Mine>();
		// Only mines with isObjective set are added; exits handle any mine.
		if(m && m.isObjective)
		{
			nearMines.Add(m);
		}
	}

	protected void OnTriggerExit2D(Collider2D other)
	{
		Mine m = other.gameObject.GetComponent<Mine>();
		if (m)
		{
			nearMines.Remove(m);
			// Clearing InCapture through its setter also releases the mine's rings and stops their
			// spawning.
			m.InCapture = false;
			m.InCaptureZone = false;
		}
	}
	
	/// <summary>
	/// Cancels captures but keeps the mines tracked.
	/// </summary>
	public void ResetMines()
	{
		foreach (Mine m in nearMines)
		{
			m.InCapture = false;
		}
	}
	
	public void UpdateMines(bool isCapturing)
	{
		// Copy hash set before iteration as some elements might be removed during the process
		HashSet<Mine> copy = new HashSet<Mine>(nearMines);
		
		foreach (Mine m in copy)
		{
			m.InCaptureZone = true;
			// Passive mines capture whenever tracked; Active mines capture only while isCapturing
			// is true.
			m.InCapture = 
			(
				(m.defuseMode == Mine.DefuseMode.Passive)
				||
				isCapturing
			);
			// Reading Captured can itself complete the capture.
			if (m.Captured)
			{
				// Increment mine count
				nearMines.Remove(m);
				gameManager.MineFound(m);
			}
		}
	}
	
	public bool HasActiveDefusingMines
	{
		get
		{
			foreach (Mine m in nearMines)
			{
				if (m.isObjective && m.defuseMode == Mine.DefuseMode.Active)
				{
					return true;
				}
			}
			return false;
		}
	}
	
	#endregion // Messages
}
