/*
 * Removes its whole GameObject on Awake in any non-debug build.
 */
using UnityEngine;

public class DebugOnly : MonoBehaviour
{
    void Awake()
    {
        if (!Debug.isDebugBuild)
        {
            Destroy(this.gameObject);
        }
    }
}
