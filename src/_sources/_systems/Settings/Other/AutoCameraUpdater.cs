/*
 * Sets its camera's far clip plane and linear fog from the draw-distance setting. This happens on
 * Awake, on enable, and whenever "draw_dist" changes while the component is registered with the
 * settings listeners. The last computed distance is also copied into the static zFarReadOnly for
 * other code to read.
 */
using UnityEngine;

public class AutoCameraUpdater : MonoBehaviour, IListener_Settings
{
    private static float maxZFar = 1024f;
    private static float minZFar = 16f;

    [HideInInspector]
    public Camera cam;
    public static float zFarReadOnly;

    void Awake()
    {
        cam = GetComponent<Camera>();

        UpdateCamera();
    }

    public void OnSettingsChanged(string name)
    {
        if (name == "draw_dist")
        {
            UpdateCamera();
        }
    }

    /// <summary>
    /// Maps the draw-distance fraction linearly from 16 up to the maximum. The maximum is 1024, or
    /// 512 in the Play scene's TankAttack mode. For example, 0.3 gives 16 + 1008 × 0.3 = 318.4.
    /// Returns 500 when the settings system is not loaded.
    /// </summary>
    public static float getCameraFarClip()
    {
        float maxValue = maxZFar;

        if (System_Settings.singleton == null)
        {
            return 500f;
        }

        if (Application.loadedLevelName == "Play" && Scene_Play.prefs_singleplayer_gamemode_id == AIGameMode.TankAttack)
        {
            maxValue *= 0.5f;
        }

        return minZFar + (maxValue - minZFar) * System_Settings.singleton.GetDrawDistance();
    }

    private void UpdateCamera()
    {
        // If no camera is cached yet, it is fetched but this update is skipped; the next call
        // applies the values.
        if (this.cam == null)
        {
            cam = GetComponent<Camera>();
            return;
        }

        float normalValue = getCameraFarClip();
        cam.farClipPlane = normalValue;
        zFarReadOnly = normalValue;

        RenderSettings.fog = true;
        RenderSettings.fogMode = FogMode.Linear;
        // Fog runs from 30% to 99% of the far clip, so 318.4 gives a start of 95.52 and an end of
        // 315.216.
        RenderSettings.fogStartDistance = cam.farClipPlane * 0.3f;
        RenderSettings.fogEndDistance = cam.farClipPlane * 0.99f;

        // The fog colour follows the skybox's _BottomColor when that property exists; otherwise
        // the colour is left unchanged.
        if (RenderSettings.skybox != null && RenderSettings.skybox.HasProperty("_BottomColor"))
        {
            RenderSettings.fogColor = RenderSettings.skybox.GetColor("_BottomColor");
        }
    }

    void OnEnable()
    {
        System_Settings.eventHandlers.AddHandler(this);
        UpdateCamera();
    }
    void OnDisable()
    {
        System_Settings.eventHandlers.RemoveHandler(this);
    }
}
