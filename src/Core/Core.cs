/*
 * Registry and lifecycle driver for ISystem subclasses. Systems are created by reflection, loaded,
 * kept in a static ordered list and ticked from Update, but only while no additive scene load
 * started through LoadScene is pending. OnReady is queued and released only once those loads
 * finish. Optional static fields on a system type (__executeOrder, __group,
 * __isSupportingSceneChanging and singleton) steer its list position, grouping, survival across
 * Core destruction and reset on unload. OnReady queuing and ticking need a Core instance, which
 * Start(go) creates.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Linq;
using UnityEngine.Events;

public class Core : MonoBehaviour
{
    public static Core singleton;
    public static int ScriptExecutionOrder_Core = -10;
    public static int ScriptExecutionOrder_MainScenes = -20;
    /// <summary>
    /// Names of additive loads started through LoadScene and not yet reported by sceneLoaded; while
    /// any remain, OnReady and OnUpdate are held back. A name loaded twice is listed twice, and
    /// each load report removes one entry.
    /// </summary>
    List<string> additiveLoadingScenes = new List<string>();

    public static bool IsMobile()
    {
        return true;
    }
    
    /// <summary>
    /// The name is dropped too, so a scene unloaded before it finished loading no longer blocks
    /// readiness.
    /// </summary>
    public static void UnloadScene(string name)
    {
        UnityEngine.SceneManagement.SceneManager.UnloadScene(name);
        if (Core.singleton != null)
            Core.singleton.additiveLoadingScenes.Remove(name);
    }
    public static void LoadScene(string name, LoadSceneMode mode)
    {
        UnityEngine.SceneManagement.SceneManager.LoadScene(name, mode);
        // Single-mode loads are not tracked and never hold systems back.
        if (mode == LoadSceneMode.Additive && Core.singleton != null)
            Core.singleton.additiveLoadingScenes.Add(name);
    }

    /// <summary>
    /// Systems that are loaded but not yet told OnReady, kept in load order.
    /// </summary>
    List<ISystem> onReadyWaiter = new List<ISystem>();

    public void DoOnReadyGuard()
    {
        if (additiveLoadingScenes.Count > 0)
            return;

        while (onReadyWaiter.Count > 0)
        {
            // Each entry is removed only after its OnReady returns.
            onReadyWaiter[0].OnReady();
            onReadyWaiter.RemoveAt(0);
        }
    }

    public static void LoadSystem(Type type)
    {

        // Non-systems and types that are already loaded are ignored, so there is at most one
        // instance per type.
        if (IsSystem(type) == false)
            return;

        if (IsSystemLoaded(type) == true)
            return;
        ISystem sys = (ISystem)Activator.CreateInstance(type);
        sys.Load();

        // The optional static __executeOrder is a list index capped at the current count. With 3
        // systems loaded, 1 inserts at index 1 and 10 appends at index 3; a negative value makes
        // Insert throw.
        FieldInfo __executeOrder = type.GetField("__executeOrder");
        if (__executeOrder != null)
        {
            int executeOrder = Convert.ToInt32(__executeOrder.GetValue(null));
            loadedSystems.Insert(Math.Min(executeOrder, loadedSystems.Count), sys);
        } else
        {
            loadedSystems.Add(sys);
        }

        // Without a Core instance, the system is loaded but never queued for OnReady.
        if (Core.singleton != null)
        {
            Core.singleton.onReadyWaiter.Add(sys);
            Core.singleton.DoOnReadyGuard();
        }

    }
    /// <summary>
    /// Static, so systems outlive a destroyed Core; the list order is the OnUpdate order.
    /// </summary>
    static List<ISystem> loadedSystems = new List<ISystem>();

    public static int GetLoadedSystemsCount()
    {
        return loadedSystems.Count;
    }

    public static void UnloadSystem(Type type, bool deleteInstance = true)
    {
        if (IsSystem(type) == false)
            return;

        ISystem sys = GetLoadedSystem(type);
        if (sys == null)
            return;
        // An optional static singleton field on the system type is set to null after Unload.
        FieldInfo __singleton = type.GetField("singleton");

        sys.Unload();
        
        loadedSystems.Remove(sys);
        if (deleteInstance == true)
        {
            sys = null;
        }

        if (__singleton != null)
            __singleton.SetValue(null, null);

        // Frees assets that nothing references any more after the unload.
        Cleanup();
    }
    public static bool IsSystemLoaded(Type type)
    {
        foreach (ISystem sys in loadedSystems)
        {
            // Exact type match: a subclass of a loaded system counts as not loaded.
            if (sys.GetType() == type)
            {                
                return true;
            }
        }
        return false;
    }

    public static ISystem GetLoadedSystem(Type type)
    {
        foreach (ISystem sys in loadedSystems)
        {
            if (type == sys.GetType())
            {                
                return sys;
            }
        }
        return null;
    }

    public static bool IsSystem(Type type)
    {
        // ISystem itself is excluded, since IsSubclassOf is false for the same type.
        if (type.IsSubclassOf(typeof(ISystem)))
        {
            return true;
        }
        return false;
    }
    


    public static void ReloadSystem(Type type)
    {
        // The new instance goes through Load and the OnReady queue again; a type that was not
        // loaded is simply loaded.
        UnloadSystem(type, true);
        Core.LoadSystem(type);        
    }

    public static void LoadAllSystems()
    {
        // Every type in the assembly is offered, and LoadSystem discards the non-systems.
        foreach (Type myType in Assembly.GetExecutingAssembly().GetTypes())
        {
            LoadSystem(myType);
        }
    }
    public static void LoadAllSystemsByGroup(SystemGroup group)
    {
        foreach (Type myType in Assembly.GetExecutingAssembly().GetTypes())
        {
            if (Core.IsSystem(myType) && group == GetSystemGroup(myType))
            {
                LoadSystem(myType);
            }
        }
    }
    public static void UnloadAllSystemsByGroup(SystemGroup group)
    {
        foreach (Type myType in Assembly.GetExecutingAssembly().GetTypes())
        {
            if (Core.IsSystem(myType) && group == GetSystemGroup(myType))
            {
                UnloadSystem(myType);
            }
        }
    }
    public static SystemGroup GetSystemGroup(Type type)
    {
        SystemGroup ret = SystemGroup.Default;
        FieldInfo __group = type.GetField("__group");
        if (__group != null)
        {
            // Reads the optional static __group through an Int16 conversion; types without it
            // belong to SystemGroup.Default.
            ret = (SystemGroup)Convert.ToInt16(__group.GetValue(null));
        }
        return ret;
    }

    public static void UnloadAllSystemsExcept(Type[] exceptList)
    {

        // Walks backwards because UnloadSystem removes entries, which would shift the indices
        // ahead of a forward walk.
        for (int i = loadedSystems.Count - 1; i >= 0; i--)
        {
            bool isExcepted = false;
            for (int i2 = 0; i2 < exceptList.Length; i2++)
            {
                if (loadedSystems[i].GetType() == exceptList[i2])
                {
                    isExcepted = true; //don't unload
                    break;
                }
            }

            if (isExcepted == false)
                UnloadSystem(loadedSystems[i].GetType());
        }
    }

    public static void UnloadAllSystemsNotSupportingSceneChanging(Type[] exceptList = null)
    {
        for (int i = loadedSystems.Count - 1; i >= 0; i--)
        {
            ISystem sys = GetLoadedSystem(loadedSystems[i].GetType());

            bool isExcepted = false;
            if (exceptList != null)
            {
                for (int i2 = 0; i2 < exceptList.Length; i2++)
                {
                    if (loadedSystems[i].GetType() == exceptList[i2])
                        isExcepted = true; //don't unload
                }
            }
            if (isExcepted)
                continue;
                    
            // Systems with no __isSupportingSceneChanging field, or with it set to false, are
            // unloaded; a null exceptList exempts none.
            bool __isSupportingSceneChanging = false;
            FieldInfo _isSupportingSceneChanging = sys.GetType().GetField("__isSupportingSceneChanging");
            if (_isSupportingSceneChanging != null)
            {
                __isSupportingSceneChanging = System.Convert.ToBoolean(_isSupportingSceneChanging.GetValue(null));
            }
            if (__isSupportingSceneChanging == false)
            {
                UnloadSystem(sys.GetType());
            }
        }
    }


    
    public static void UnloadAllSystems()
    {
        // The loop ends because each UnloadSystem call removes the last entry, so systems go in
        // reverse load order.
        while(loadedSystems.Count > 0)
        {
            ISystem sys = loadedSystems.Last();
            UnloadSystem(sys.GetType());
        }
    }

    public static void SetScriptExecutionOrder(MonoBehaviour script, int order)
    {
    }

    void Awake()
    {
        DebugLog("Core:Awake:frameCount="+Time.frameCount);

        SetScriptExecutionOrder(this, Core.ScriptExecutionOrder_Core);

        // From here on, LoadSystem queues new systems for OnReady.
        Core.singleton = this;
    }

    

    public static void QuitGame()
    {
        Application.Quit();
    }

    void OnApplicationQuit()
    {
        UnloadAllSystems();
    }

    public static void Cleanup()
    {
        Resources.UnloadUnusedAssets();
    }

    void OnDestroy()
    {
        // Every system is told first, in reverse order, before any are unloaded; the survivors
        // stay in the static list for the next Core.
        for (int i = loadedSystems.Count - 1; i >= 0; i--)
        {
            ISystem sys = GetLoadedSystem(loadedSystems[i].GetType());
            sys.OnCoreDestroy();
        }

        UnloadAllSystemsNotSupportingSceneChanging();

        DebugLog("Core:OnDestroy");
    }

    public static void Stop()
    {
        Core.singleton = null;
    }
    public static void Start(GameObject go)
    {
        // Unity runs Awake during AddComponent on an active object, so singleton is set before the
        // cleanup calls.
        go.AddComponent<Core>();

        Cleanup();

        CleanEventSystems();
    }

    // Update is called once per frame
    void Update()
    {
        // Systems are not ticked at all while an additive load is pending.
        if (additiveLoadingScenes.Count == 0)
        {
            for (int i = 0; i < loadedSystems.Count; i++)
            {
                loadedSystems[i].OnUpdate();
            }
        }
    }
    static Func<GameObject, bool> isEventSystem;

    public static void CleanEventSystems()
    {
        GameObject[] allObjs = Resources.FindObjectsOfTypeAll<GameObject>();
        // The predicate is built once and cached in the static field.
        if (isEventSystem == null)
        {
            isEventSystem = (GameObject obj) =>
            {
                return obj.name == "EventSystem";
            };
        }

        IEnumerable<GameObject> events = allObjs.Where(isEventSystem);
        foreach (GameObject ev in events)
        {
            if (ev.name != "MainEventSystem")
            {
                // FindObjectsOfTypeAll also returns prefabs and other assets, whose scene name is
                // null. Only scene objects named exactly EventSystem are destroyed, so one named
                // MainEventSystem survives.
                if (ev.scene.name != null)
                {
                    Destroy(ev.gameObject);
                }
            }
        }

    }


    void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        // Additive loads clear their pending entry first, so the guard below can release queued
        // OnReady calls once the last one arrives.
        if (mode == LoadSceneMode.Additive)
        {
            this.additiveLoadingScenes.Remove(scene.name);
            Debug.Log("Scene " + scene.name + " loaded frame="+Time.frameCount);
        }

        if (Core.singleton != null)
            Core.singleton.DoOnReadyGuard();

        // Runs on every load, so event systems brought in by a new scene are removed.
        CleanEventSystems();
    }
    void OnSceneUnloaded(Scene scene)
    {
        Cleanup();
    }
    void OnEnable()
    {
        // Subscribed here and removed in OnDisable, so a disabled or destroyed Core gets no scene
        // callbacks.
        UnityEngine.SceneManagement.SceneManager.sceneLoaded += OnSceneLoaded;
        UnityEngine.SceneManagement.SceneManager.sceneUnloaded += OnSceneUnloaded;
    }
    void OnDisable()
    {
        UnityEngine.SceneManagement.SceneManager.sceneLoaded -= OnSceneLoaded;
        UnityEngine.SceneManagement.SceneManager.sceneUnloaded -= OnSceneUnloaded;
    }

    


    public static void DebugLog(string text)
    {
    }
    public static void DebugLog(float n)
    {
    }
    public static void DebugLog(int n)
    {
    }

}
