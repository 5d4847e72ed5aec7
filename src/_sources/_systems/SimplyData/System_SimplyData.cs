/*
 * A thin static wrapper over Unity PlayerPrefs that serves as the persistent key-value store for
 * the settings. Reading a missing int or float key returns 0. Load and Unload only call the base
 * implementation.
 */
using UnityEngine;

public class System_SimplyData : ISystem
{
    public static SystemGroup __group = SystemGroup.Engine;
    public static bool __isSupportingSceneChanging = true;

    public override void Load()
    {
        base.Load();
    }

    public static void SetString(string key, string value)
    {
        PlayerPrefs.SetString(key, value);
    }
    public static void SetInt(string key, int value)
    {
        PlayerPrefs.SetInt(key, value);
    }
    public static void SetFloat(string key, float value)
    {
        PlayerPrefs.SetFloat(key, value);
    }

    public static string GetString(string key)
    {
        return PlayerPrefs.GetString(key);
    }
    public static int GetInt(string key)
    {
        return PlayerPrefs.GetInt(key);
    }
    public static float GetFloat(string key)
    {
        return PlayerPrefs.GetFloat(key);
    }

    public override void Unload()
    {
        base.Unload();
    }
}
