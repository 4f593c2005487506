/*
 * Pointer event helpers that inspect the object under the current raycast. They test whether it
 * has a component T or return that component, and both check that the raycast is valid first.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace UnityEngine.EventSystems
{
    public static class EventDataExtensions
    {
        public static bool IsCurrentRaycastResult<T>(this PointerEventData eventData) where T : Component
        {
            return eventData.pointerCurrentRaycast.isValid && eventData.pointerCurrentRaycast.gameObject.HasComponent<T>();
        }

        public static T CurrentRaycastResultAs<T>(this PointerEventData eventData) where T : Component
        {
            // Null when the raycast hit nothing or the object lacks T.
            return eventData.pointerCurrentRaycast.isValid ? eventData.pointerCurrentRaycast.gameObject.GetComponent<T>() : null;
        }
    }
}
