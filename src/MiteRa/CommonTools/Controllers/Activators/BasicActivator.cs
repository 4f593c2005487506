/*
 * Holds an on/off flag whose setter raises Activated or Deactivated, then Changed, whenever the
 * value flips. With triggerEventsRepeatedly set, assigning any value re-raises them once more than
 * minimumInterval real-time seconds have passed since the last raise.
 */
using UnityEngine;

namespace MiteRa.CommonTools.Controllers.Activators
{
	public class BasicActivator : MonoBehaviour
	{
		public bool triggerEventsRepeatedly;
		public float minimumInterval = 5f;
		private float lastTriggeredEventTime;
		
		private bool _Active;
		public bool Active
		{
			get
			{
				return _Active;
			}
			set
			{
				// Example: minimumInterval 5, last raise at t=10; setting the same value at t=14
				// does nothing, at t=16 raises the events again.
				if (_Active != value || triggerEventsRepeatedly && (Time.realtimeSinceStartup - lastTriggeredEventTime) > minimumInterval)
				{
					lastTriggeredEventTime = Time.realtimeSinceStartup;
					_Active = value;
					if (_Active)
					{
						if (Activated != null)
						{
							Activated.Invoke(this);
						}
					}
					else if (Deactivated != null)
					{
						Deactivated.Invoke(this);
					}
					if (Changed != null)
					{
						Changed.Invoke(this, _Active);
					}
				}
			}
		}

		public event ActivationHandler Activated;
		public event ActivationHandler Deactivated;
		public event ChangeHandler Changed;

		public delegate void ActivationHandler(object sender);
		public delegate void ChangeHandler(object sender, bool status);
	}
}
