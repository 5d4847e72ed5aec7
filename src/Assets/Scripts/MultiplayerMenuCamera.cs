/*
 * Exposes the most recently started instance through the static Singleton.
 */
using UnityEngine;

public class MultiplayerMenuCamera : MonoBehaviour {

    public static MultiplayerMenuCamera Singleton;
    void Start()
    {
        Singleton = this;
    }

    void Update()
    {
    }

}
