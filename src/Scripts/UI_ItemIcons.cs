/*
 * Holds the shared default item sprite in a static singleton that is set on Awake and cleared on
 * destroy.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UI_ItemIcons : MonoBehaviour
{
    public static UI_ItemIcons singleton;
    public Sprite defaultIco;

    void Awake()
    {
        Core.SetScriptExecutionOrder(this, -1);
        singleton = this;
    }

    void OnDestroy()
    {
        singleton = null;
    }
}
