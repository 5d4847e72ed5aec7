/*
 * A MonoBehaviour whose Start method does nothing.
 */
using UnityEngine;

public class DeleteWater : MonoBehaviour
{

    void Start()
    {
    }
}
