/*
 * Keeps the CanvasScaler's reference resolution matched to the GUI-scale setting. It applies the
 * value on Awake, on enable, and when "gui_scale" changes while registered with the settings
 * listeners. It needs System_Settings.singleton to be set.
 */
using UnityEngine;
using UnityEngine.UI;


public class AutoCanvasUpdater : MonoBehaviour, IListener_Settings
{
    [HideInInspector]
    public CanvasScaler canvas;

    void Awake()
    {
        canvas = GetComponent<CanvasScaler>();

        UpdateRefRes();
    }

    public void OnSettingsChanged(string name)
    {
        if (name == "gui_scale")
        {
            UpdateRefRes();
        }
    }

    private void UpdateRefRes()
    {
        // The resolution is derived by System_Settings.GetGUIReferenceResolution from the stored
        // scale fraction.
        canvas.referenceResolution = System_Settings.singleton.GetGUIReferenceResolution();
    }

    void OnEnable()
    {
        System_Settings.eventHandlers.AddHandler(this);
        UpdateRefRes();
    }

    void OnDisable()
    {
        System_Settings.eventHandlers.RemoveHandler(this);
    }
}
