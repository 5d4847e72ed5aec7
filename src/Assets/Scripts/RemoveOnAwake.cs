/*
 * Removes its object on Awake; deactivating hides it immediately, since Destroy waits until the
 * end of the frame.
 */
using UnityEngine;

public class RemoveOnAwake : MonoBehaviour
{
    void Awake()
    {
        Destroy(gameObject);
        gameObject.active = false;
    }
}
