/*
 * A front end for game options stored through System_SimplyData under string keys. Each setter
 * writes its value and then broadcasts the key to every IListener_Settings, and listeners re-read
 * whatever they care about. OnReady detects the first launch and writes defaults once, when the
 * stored settings version is below 1. The class also turns the GUI scale into a reference
 * resolution and a screen scale, and it loads the additive settings scene, whose UI_Settings
 * registers itself here.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class System_Settings : ISystem
{
    public static bool is1Play = false;
    public static System_Settings singleton;
    public static SystemGroup __group = SystemGroup.Game;
    /// <summary>
    /// Created statically so components can add or remove themselves at any time. Load and Unload
    /// clear it, which drops any earlier registrations.
    /// </summary>
    public static EventHandlers<IListener_Settings> eventHandlers = new EventHandlers<IListener_Settings>();

    public UI_Settings ui_settings;

    /// <summary>
    /// The name is the storage key that just changed; listeners compare it to decide whether to
    /// react.
    /// </summary>
    public void Trigger_OnSettingsChanged(string name)
    {
        for (int i = 0; i < eventHandlers.Count; i++)
        {
            eventHandlers[i].OnSettingsChanged(name);
        }
    }

    public void ShowSettingsWindow()
    {
        ui_settings.ShowOptionsWindow();
    }

    public void HideSettingsWindow()
    {
        ui_settings.HideOptionsWindow();
    }

    public void SetWaterQuality(int lvl)
    {
        System_SimplyData.SetInt("water_quality", lvl);
        Trigger_OnSettingsChanged("water_quality");
    }

    public void SetGraphicsQuality(int lvl)
    {
        System_SimplyData.SetInt("graphics_quality", lvl);
        Trigger_OnSettingsChanged("graphics_quality");
    }

    public void SetControllingMode(int mode)
    {
        System_SimplyData.SetInt("controll_mode", mode);
        Trigger_OnSettingsChanged("controll_mode");
    }

    public void SetDrawDistance(float frac)
    {
        System_SimplyData.SetFloat("draw_dist", frac);
        Trigger_OnSettingsChanged("draw_dist");
    }

    public void SetGUIScale(float frac)
    {
        System_SimplyData.SetFloat("gui_scale", frac);
        Trigger_OnSettingsChanged("gui_scale");
    }

    public void SetSenivity(float frac)
    {
        System_SimplyData.SetFloat("sensivity", frac);
        Trigger_OnSettingsChanged("sensivity");
    }

    public void SetClouds(int state)
    {
        System_SimplyData.SetInt("clouds", state);
        Trigger_OnSettingsChanged("clouds");
    }

    public void SetAimAssist(int state)
    {
        System_SimplyData.SetInt("aim_assist", state);
        Trigger_OnSettingsChanged("aim_assist");
    }

    public int GetCloudsState()
    {
        return System_SimplyData.GetInt("clouds");
    }

    public int GetAimAssist()
    {
        return System_SimplyData.GetInt("aim_assist");
    }

    public int GetWaterQuality()
    {
        return System_SimplyData.GetInt("water_quality");
    }

    public int GetGraphicsQuality()
    {
        return System_SimplyData.GetInt("graphics_quality");
    }

    public int GetControllingMode()
    {
        return System_SimplyData.GetInt("controll_mode");
    }

    public float GetDrawDistance()
    {
        return System_SimplyData.GetFloat("draw_dist");
    }

    public float GetGUIScale()
    {
        return System_SimplyData.GetFloat("gui_scale");
    }

    /// <summary>
    /// Interpolates from the minimum to 1000x800 by frac. The minimum is 800x600 on mobile and
    /// 900x700 elsewhere. For example, frac 0.5 on a non-mobile device gives 950x750. frac is not
    /// clamped here.
    /// </summary>
    public Vector2 GetGUIReferenceResolution()
    {
        float frac = GetGUIScale();

        float minW = 800;
        float minH = 600;

        if (!Core.IsMobile())
        {
            minW = 900;
            minH = 700;
        }

        float maxW = 1000;
        float maxH = 800;

        float finalW = minW + (maxW - minW) * frac;
        float finalH = minH + (maxH - minH) * frac;

		return new Vector2(finalW, finalH);
	}

    /// <summary>
    /// Both branches come out as screen height divided by reference height. For example, 1080
    /// against 750 gives 1.44, and 600 against 750 gives 0.8.
    /// </summary>
    public float GetCanvasScalerScreenScale()
    {
        float currentScreenY = Screen.height;
        float refY = GetGUIReferenceResolution().y;

        float screenScale;
        if (currentScreenY > refY)
        {
            float change = (currentScreenY - refY) / refY;
            screenScale = 1 + change;
        }
        else
        {
            screenScale = currentScreenY / refY;
        }

        return screenScale;
    }

    public float GetSenivity()
    {
        return System_SimplyData.GetFloat("sensivity");
    }
    private void SetSettingsVersion(int newVersion)
    {
        System_SimplyData.SetInt("ver_settings", newVersion);
    }

    private int GetSettingsVersion()
    {
        return System_SimplyData.GetInt("ver_settings");
    }

    public override void Load()
    {
        base.Load();

        singleton = this;
        // Clearing here removes listeners registered before this load.
        eventHandlers.Clear();

        Core.LoadScene("Additive_Settings", LoadSceneMode.Additive);
    }

    public override void OnReady()
    {
        base.OnReady();

        // GetInt yields 0 for a missing key, so a first run is detected. is1Play then stays true
        // for the rest of the session.
        if (System_SimplyData.GetInt("1play") == 0)
        {
            is1Play = true;
            System_SimplyData.SetInt("1play", 1);
        }

        int myVersion = GetSettingsVersion();

        // Defaults are written only while the stored version is below 1, and setting version 1 at
        // the end stops them from being written again. Each setter also broadcasts to listeners
        // already registered. A device-model check picks a GUI scale of 0.6 or 0.
        if (myVersion < 1)
        {
            SetDrawDistance(0.3f);
            if (SystemInfo.deviceModel.Contains("iPad"))
            {
                SetGUIScale(0.6f);
            }
            else
            {
                SetGUIScale(0f);
            }
            SetGraphicsQuality(4);
            SetSenivity(0.25f);
            SetClouds(1);
            SetAimAssist(1);
            SetControllingMode(1);
            SetClouds(1);
            SetSettingsVersion(1);
        }
    }

    public override void Unload()
    {
        base.Unload();

        singleton = null;
        Core.UnloadScene("Additive_Settings");
        eventHandlers.Clear();
    }
}
