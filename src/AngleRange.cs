/*
 * Serializable degree range whose stored ends are kept in [0, 360). Start reads 360 lower when the
 * range wraps past zero, so 300..30 reads as -60..30, and 0..0 reads as the full circle 0..360.
 */
using System;
using UnityEngine;

[Serializable]
public class AngleRange {
	[SerializeField] private int start;
	[SerializeField] private int end;

	public AngleRange (int start, int end)
	{
		Start = start;
		End = end;
	}
	
	public int Start {
		get {
			ValidateValue(ref start);
			return start > end ? start - 360 : start;
		}
		set {
			start = value;
			ValidateValue(ref start);
		}
	}
	public int End {
		get {
			ValidateValue(ref end);
			return (end == start && end == 0) ? 360 : end;
		}
		set {
			end = value;
			ValidateValue(ref end);
		}
	}
	
	public bool Valid {
		get {
			return start != end || (start == 0 && end == 0);
		}
	}
	
	public bool IsCounterClockWise () {
		return start > end;
	}
	
	public bool Contains (int angle) {
		if (!Valid)
			return false;
		
		if (start == 0 && end == 0)
			return true;
		
		// Example: -30 % 360 is -30, so it becomes 330, which lies inside a 300..30 range.
		angle = angle % 360;
		if (angle < 0)
			angle = angle + 360;
		
		if (start < end)
			return angle >= start && angle <= end;
		else
			return angle >= start || angle <= end;
	}
	
	void ValidateValue (ref int value) {
		value = value % 360;
		if (value < 0) {
			value = value + 360;
		}
	}
}
