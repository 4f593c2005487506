// Part of the plain stand-in of the Unity engine (UnityEngine.UI, UnityEngine.Events,
// UnityEngine.EventSystems) that runs the game's scripts under Mono: the few uGUI types the scripts use.
// Values are kept, events call their listeners; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine.UI {
	public abstract class Graphic : Behaviour {
		public virtual Color color { get; set; } = Color.white;
	}

	public class Text : Graphic {
		public virtual string text { get; set; } = "";
	}

	public class InputField : Behaviour {
		public enum ContentType { Standard, EmailAddress }

		private string value = "";
		public ContentType contentType { get; set; }

		public string text {
			get { return value; }
			set { this.value = value ?? ""; }
		}
	}
}

namespace UnityEngine.Events {
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	// Listeners added at run time only; a copied event (Instantiate) starts without them, as in Unity.
	[Serializable]
	public abstract class UnityEventBase {
		[NonSerialized]
		private List<Delegate> listeners = new List<Delegate>();

		internal void Add(Delegate call) {
			(listeners ?? (listeners = new List<Delegate>())).Add(call);
		}

		internal Delegate[] Calls() {
			return listeners == null ? new Delegate[0] : listeners.ToArray();
		}
	}

	[Serializable]
	public class UnityEvent : UnityEventBase {
		public void AddListener(UnityAction call) {
			Add(call);
		}

		public void Invoke() {
			foreach (Delegate call in Calls()) {
				((UnityAction) call)();
			}
		}
	}

	[Serializable]
	public abstract class UnityEvent<T0> : UnityEventBase {
		public void AddListener(UnityAction<T0> call) {
			Add(call);
		}

		public void Invoke(T0 arg0) {
			foreach (Delegate call in Calls()) {
				((UnityAction<T0>) call)(arg0);
			}
		}
	}
}

namespace UnityEngine.EventSystems {
	public class BaseEventData {
	}

	public class PointerEventData : BaseEventData {
		public RaycastResult pointerCurrentRaycast { get; set; }
	}

	public struct RaycastResult {
		public GameObject gameObject;

		public bool isValid {
			get { return gameObject != null; }
		}
	}
}
