/*
 * The settings window. Awake registers it on System_Settings.singleton and starts it hidden.
 * Showing it copies the stored values into the dropdowns, sliders and toggles. Each control's
 * change callback writes back through System_Settings, which persists the value and notifies
 * listeners; toggles are stored as 1 or 0.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_Settings : MonoBehaviour
{
    public GameObject optionsWindow;

    public Dropdown dropdown_waterQuality;
    public Dropdown dropdown_graphicsQuality;
    public Dropdown dropdown_steeringMode;

    public Slider slider_sensivity;
    public Slider slider_guiScale;
    public Slider slider_drawDistance;
    public Toggle toggle_clouds;
    public Toggle toggle_aimAssist;
    public Transform dialog_credits;
    public Transform btn_restore;

    public bool isVisible
    {
        get
        {
            return optionsWindow.active;
        }
    }

    public void ShowDialog_Credits()
    {
        dialog_credits.gameObject.SetActive(true);
    }

    /// <summary>
    /// Assigning value or isOn on Unity UI controls normally raises their change events. If those
    /// events are wired to the handlers below, the same values are written back and broadcast
    /// again.
    /// </summary>
    public void UpdateGUIOptionsBasedOnUserSettings()
    {
        // A dropdown index is the stored int itself, so stored values must stay within each
        // dropdown's option range.
        dropdown_waterQuality.value = System_Settings.singleton.GetWaterQuality();
        dropdown_graphicsQuality.value = System_Settings.singleton.GetGraphicsQuality();
        dropdown_steeringMode.value = System_Settings.singleton.GetControllingMode();
        slider_sensivity.value = System_Settings.singleton.GetSenivity();
        slider_guiScale.value = System_Settings.singleton.GetGUIScale();
        slider_drawDistance.value = System_Settings.singleton.GetDrawDistance();

        int cloudsEnabled = System_Settings.singleton.GetCloudsState();
        // Any positive stored value counts as on; 0, which is also what a missing key gives,
        // counts as off.
        if (cloudsEnabled > 0)
        {
            toggle_clouds.isOn = true;
        }
        else
        {
            toggle_clouds.isOn = false;
        }

        int aimAssistEnabled = System_Settings.singleton.GetAimAssist();
        if (aimAssistEnabled > 0)
        {
            toggle_aimAssist.isOn = true;
        }
        else
        {
            toggle_aimAssist.isOn = false;
        }
    }

    /// <summary>
    /// The bool is stored as 1 or 0, matching the "&gt; 0" test used when the window is filled.
    /// </summary>
    public void OnToggleCloudsValueChanged(bool value)
    {
        if (value)
        {
            System_Settings.singleton.SetClouds(1);
        }
        else
        {
            System_Settings.singleton.SetClouds(0);
        }
    }

    public void OnToggleAimAssistValueChanged(bool value)
    {
        if (value)
        {
            System_Settings.singleton.SetAimAssist(1);
        }
        else
        {
            System_Settings.singleton.SetAimAssist(0);
        }
    }

    public void OnSliderSensivityChanged(float value)
    {
        System_Settings.singleton.SetSenivity(value);
    }

    public void OnSliderGUIScaleChanged(float value)
    {
        System_Settings.singleton.SetGUIScale(value);
    }

    public void OnSliderDrawDistanceChanged(float value)
    {
        System_Settings.singleton.SetDrawDistance(value);
    }


    public void OnDropdownWaterQualityChanged(int value)
    {
        System_Settings.singleton.SetWaterQuality(value);
    }

    public void OnDropdownGraphicsQualityChanged(int value)
    {
        System_Settings.singleton.SetGraphicsQuality(value);
    }

    public void OnDropdownControllingModeChanged(int value)
    {
        System_Settings.singleton.SetControllingMode(value);
    }

    public void RestoreIAPs()
    {
        iaps.singleton.RestorePurchases();
    }

    /// <summary>
    /// The window is activated before it is refreshed, and the credits dialog is always reset to
    /// closed.
    /// </summary>
    public void ShowOptionsWindow()
    {
        optionsWindow.SetActive(true);
        UpdateGUIOptionsBasedOnUserSettings();

        dialog_credits.gameObject.SetActive(false);
    }

    public void HideOptionsWindow()
    {
        optionsWindow.SetActive(false);
        dialog_credits.gameObject.SetActive(false);
    }

    /// <summary>
    /// System_Settings.Load must run first, or singleton is null. The restore-purchases button
    /// starts hidden.
    /// </summary>
    void Awake()
    {
        System_Settings.singleton.ui_settings = this;
        HideOptionsWindow();

        btn_restore.gameObject.SetActive(false);
    }
}
