using UnityEngine;

namespace MiteRa.CommonTools
{
    public class GameObjectTools
    {
        public GameObjectTools ()
        {
        }

        // The bounds of the GameObject's renderer (if any), enlarged by enclosing all descendant objects
        public static Bounds BoundsWithChildren (GameObject go)
        {
            // Is this GameObject a renderable?
            Bounds bounds = new Bounds ();
            Renderer containedRenderer = go.GetComponent<Renderer> ();
            if (containedRenderer != null)
            {
                bounds = containedRenderer.bounds;
            }

            // Now recurse through each child GO (if there are any):
            // Encapsulate their renderers
            for (int i = 0; i < go.transform.childCount; i++)
            {
                var child = go.transform.GetChild (i);

                // Encapsulate child bounds
                var childBounds = BoundsWithChildren (child.gameObject);
                if (childBounds.size != Vector3.zero)
                {
                    // Adopts the first child's box instead of encapsulating it, so the default box
                    // at the origin is never stretched to include the origin.
                    if (bounds.size == Vector3.zero)
                    {
                        bounds = childBounds;
                    }
                    else
                    {
                        bounds.Encapsulate (childBounds);
                    }
                }
            }

            return bounds;
        }
    }
}
