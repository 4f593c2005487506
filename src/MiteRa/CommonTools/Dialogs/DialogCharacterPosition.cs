#if UNITY_5
using UnityEngine.UI;
#else
using UnityEngine;
#endif

namespace MiteRa.CommonTools.Dialogs
{
	public enum DialogCharacterPosition
	{
		Left,
		Right,
		/// <summary>
		/// Auto leaves the side choice to the dialog system.
		/// </summary>
		Auto
	}

	public static class DialogCharacterPositionExtensions
	{
		public static DialogCharacterPosition PositionFromString(string placement)
		{
			switch (placement)
			{
				case "left":
					return DialogCharacterPosition.Left;
				case "right":
					return DialogCharacterPosition.Right;
				default:
					return DialogCharacterPosition.Auto;
			}
		}
	}
}
