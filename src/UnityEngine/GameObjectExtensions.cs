/*
 * HasComponent tests whether GetComponent finds a T. The Component overload checks the component's
 * GameObject.
 */
using UnityEngine;

namespace UnityEngine
{
    public static class GameObjectExtensions
    {
        public static bool HasComponent<T> (this GameObject go) where T : Component
        {
            return go.GetComponent<T> () != null;
        }

        public static bool HasComponent<T> (this Component comp) where T : Component
        {
            return comp.gameObject.HasComponent<T> ();
        }
    }
}
