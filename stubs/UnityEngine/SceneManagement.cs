// Stand-in for the Unity engine: SceneManager. Scene files are not written: a load destroys
// what is not kept (single mode) and makes what code can know of the scene: a GameObject with
// the component Scene_<name> where that type exists; then sceneLoaded is raised. Loads happen
// at the start of the next frame, as in the engine.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        internal int handleValue;
        internal string nameValue;
        public string name { get { return nameValue; } }
        public int handle { get { return handleValue; } }
    }

    public static class SceneManager
    {
        static int nextHandle = 1;
        static Scene activeScene;
        static readonly List<Scene> loaded = new List<Scene>();
        internal static readonly Scene dontDestroyOnLoadScene = new Scene { handleValue = -1, nameValue = "DontDestroyOnLoad" };

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;

        /// <summary>
        /// Before the first load has run, this returns a default Scene with a null name and handle
        /// 0, unlike Unity, where the first scene is already active when the game starts.
        /// </summary>
        public static Scene GetActiveScene() { return activeScene; }

        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            Engine.QueueSceneEvent(() => Load(sceneName, mode));
        }

        static void Load(string sceneName, LoadSceneMode mode)
        {
            Scene scene = new Scene { handleValue = nextHandle++, nameValue = sceneName };
            if (mode == LoadSceneMode.Single)
            {
                foreach (GameObject go in new List<GameObject>(Engine.AllGameObjects()))
                    if (!go.destroyed && go.transform.parent == null && go.scene.handle != dontDestroyOnLoadScene.handle)
                        Object.DestroyImmediate(go);
                foreach (Scene s in loaded.ToArray()) { loaded.Remove(s); sceneUnloaded?.Invoke(s); }
                activeScene = scene;
            }
            loaded.Add(scene);
            Type starter = FindType("Scene_" + sceneName);
            if (starter != null)
            {
                GameObject go = new GameObject("Scene_" + sceneName);
                go.MoveToScene(scene);
                go.AddComponent(starter);
            }
            sceneLoaded?.Invoke(scene, mode);
        }

        static Type FindType(string typeName)
        {
            foreach (System.Reflection.Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type t = a.GetType(typeName, false);
                if (t != null && typeof(Component).IsAssignableFrom(t)) return t;
            }
            return null;
        }

        public static bool UnloadScene(string sceneName)
        {
            Scene scene = loaded.Find(s => s.name == sceneName);
            if (scene.handle == 0) return false;
            foreach (GameObject go in new List<GameObject>(Engine.AllGameObjects()))
                if (!go.destroyed && go.transform.parent == null && go.scene.handle == scene.handle) Object.DestroyImmediate(go);
            loaded.Remove(scene);
            sceneUnloaded?.Invoke(scene);
            return true;
        }

        internal static void Reset()
        {
            loaded.Clear();
            activeScene = default(Scene);
            sceneLoaded = null;
            sceneUnloaded = null;
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
}
