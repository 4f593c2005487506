/*
 * Base for MonoBehaviours that expose one instance of T through a static field set in Awake. An
 * instance whose serialized keepAsOnlyInstance flag is on survives scene loads. Any later instance
 * that wakes while that kept one exists destroys its own GameObject. Without the flag, the newest
 * instance replaces the stored one. gI falls back to a scene search, not cached, when nothing is
 * stored.
 */
using UnityEngine;

namespace MiteRa.CommonTools
{
	public class SingletonBehaviorException : System.Exception {
		public SingletonBehaviorException() {
		}
	}


	public abstract class SingletonBehavior<T> : MonoBehaviour where T : MonoBehaviour {

		[SerializeField]
		private bool keepAsOnlyInstance;

        private static T singleInstance;
		private static bool singleInstanceShouldBeKept = false;

        // In case the script still needs to override Awake
        protected virtual void Awake()
        {
            // Unity's null check also treats a destroyed stored instance as null, so a new
            // instance can take over after it is gone.
            if (singleInstance != null && singleInstanceShouldBeKept)
            {
				Destroy (this.gameObject);
				return;
			}
            
            if (keepAsOnlyInstance)
            {
                DontDestroyOnLoad(this.gameObject);
            }
            singleInstance = this as T;
			singleInstanceShouldBeKept = keepAsOnlyInstance;
		}

		public static T gI
        {
            get
            {
                if (singleInstance == null)
                {
                    return FindObjectOfType<T>();
                }
                else
                {
                    return singleInstance;
                }
            }
		}
	}
}
