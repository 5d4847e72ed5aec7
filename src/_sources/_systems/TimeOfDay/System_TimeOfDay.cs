/*
 * Loads the additive time-of-day scene and forwards values to the cloud dome and the TimeOfDay
 * component. Those references are assigned from outside this class. Each setter returns without
 * effect while its target is null, so calls made before assignment are ignored rather than
 * throwing.
 */
using UnityEngine;
using AC;
using AC.TimeOfDaySystemFree;
using UnityEngine.SceneManagement;

public class System_TimeOfDay : ISystem
{
    public static SystemGroup __group = SystemGroup.Game;

    public static System_TimeOfDay singleton;

    public CloudsDome clouds;
    public TimeOfDay tod;

    public void SetClouds(bool state)
    {
        if (clouds == null)
            return;

        // Clouds are switched by activating or deactivating the whole dome object.
        clouds.gameObject.SetActive(state);
    }

    public void SetTime(float time)
    {
        if (tod == null)
            return;

        // The timeline value is passed through without any range check.
        tod.timeline = time;
    }

    public void SetCloudsShadow(float value)
    {
        if (clouds == null)
            return;

        clouds.cloudsShadow = value;
    }

    public void SetFogColor(Color col)
    {
        if (tod == null)
            return;

        tod.FogColor = col;
    }

    public void SetFogDensity(float val)
    {
        if (tod == null)
            return;

        tod.FogDensity = val;
    }

    public override void Load()
    {
        base.Load();
        // The singleton is published before the additive scene is requested, so objects in that
        // scene can reach it to assign clouds and tod.
        singleton = this;

        Core.LoadScene("Additive_TimeOfDay", LoadSceneMode.Additive);
    }

    public override void Unload()
    {
        base.Unload();
        Core.UnloadScene("Additive_TimeOfDay");
        singleton = null;
    }
}
