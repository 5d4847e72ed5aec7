/*
 * Destroys the shared game zone object and clears its static reference, once at Start and again
 * one second later.
 */
using UnityEngine;


public class DeleteGameZone : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {
        Invoke("deleteGameZone", 1);
        deleteGameZone();
    }

    public void deleteGameZone()
    {
        if (System_GameZone.gameZone != null)
        {
            Destroy(System_GameZone.gameZone.gameObject);
            System_GameZone.gameZone = null;
        }
    }
}
