/*
 * Shows found and total mine counts as child MineIndicators sorted by name. The first TotalMines
 * indicators are enabled, and the first FoundMines of those are lit.
 */
using UnityEngine;
using System.Collections.Generic;

public class MineJauge : MonoBehaviour, IComparer<MineIndicator>
{
	#region Members
	private MineIndicator[] indicators;
	
	private int _foundMines = 0;
	private int _totalMines = -1;
	#endregion // Members

	#region Comparer
	int IComparer<MineIndicator>.Compare(MineIndicator m1, MineIndicator m2)
	{
		return m1.name.CompareTo(m2.name);
	}
	#endregion // Comparer
	
	#region Messages
	protected void Awake()
	{
		indicators = transform.GetComponentsInChildren<MineIndicator>();
		
		// Sorting fixes which indicator each index refers to, so the lighting order follows the
		// child names.
		System.Array.Sort(indicators, this);
	}
	
	protected void OnEnable()
	{
		foreach (MineIndicator indicator in indicators)
		{
			indicator.IsOn = false;
		}
	}
	
	public int TotalMines
	{
		get
		{
			return _totalMines;
		}
		set
		{
			// The check compares against the value clamped to the indicator count. With 3
			// indicators and 3 stored, setting 5 gives min(5,3) = 3, which counts as no change.
			if ((value >= 0) && (_totalMines != Mathf.Min(value, indicators.Length)))
			{
				_totalMines = value;
				_foundMines = Mathf.Min(_totalMines, _foundMines);
				UpdateStatus();
			}
		}
	}
	
	public int FoundMines
	{
		get
		{
			return _foundMines;
		}
		set
		{
			// Since _totalMines starts at -1, every FoundMines assignment made before TotalMines
			// is set is ignored.
			if ((value >= 0) && (value <= _totalMines) && (_foundMines != value))
			{
				_foundMines = value;
				UpdateStatus();
			}
		}
	}
	
	private void UpdateStatus()
	{
		for (int i = 0; i < indicators.Length; i++)
		{
			MineIndicator indicator = indicators[i];
			// Toggling enabled fires MineIndicator's OnEnable or OnDisable, which shows or hides
			// its renderer.
			indicator.enabled = (i < TotalMines);
			if (indicator.enabled)
			{
				indicator.IsOn = (i < FoundMines);
			}
		}
	}
	#endregion // Messages
}
