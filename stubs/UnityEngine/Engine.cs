// Stand-in for the Unity engine: the frame loop that the engine itself would run.
// The host and the tests drive it: Engine.RunFrame() runs one frame of 1/60 s: pending scene
// events, Start for new components, FixedUpdate, Update, due Invokes and coroutines,
// LateUpdate, then the destroys that are due. Engine.Reset() gives a clean engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        public const float FrameSeconds = 1f / 60f;

        static readonly List<GameObject> gameObjects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly HashSet<Component> awoken = new HashSet<Component>();
        static readonly HashSet<Component> started = new HashSet<Component>();
        static readonly List<KeyValuePair<Object, float>> pendingDestroys = new List<KeyValuePair<Object, float>>();
        static readonly List<Action> pendingSceneEvents = new List<Action>();
        static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        static readonly List<CoroutineState> coroutines = new List<CoroutineState>();
        static readonly Dictionary<string, MethodInfo> methodCache = new Dictionary<string, MethodInfo>();

        class InvokeEntry { public MonoBehaviour target; public string method; public float due; public float repeat; }
        class CoroutineState
        {
            public MonoBehaviour owner;
            public Coroutine handle;
            public Stack<IEnumerator> stack = new Stack<IEnumerator>();
            public object waitingOn;
            public float waitUntil;
        }

        internal static void Register(GameObject go) { gameObjects.Add(go); }
        internal static IEnumerable<GameObject> AllGameObjects()
        {
            foreach (GameObject go in gameObjects.ToArray()) if (!go.destroyed) yield return go;
        }

        internal static IEnumerable<Object> FindObjects(Type type, bool includeInactive)
        {
            foreach (GameObject go in AllGameObjects())
            {
                if (!includeInactive && !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) { yield return go; continue; }
                foreach (Component c in go.components.ToArray())
                    if (!c.destroyed && type.IsInstanceOfType(c)) yield return c;
            }
        }

        // ---- messages ----
        internal static MethodInfo FindMethod(Type type, string name)
        {
            string key = type.FullName + "::" + name;
            if (methodCache.TryGetValue(key, out MethodInfo found)) return found;
            MethodInfo m = null;
            for (Type t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            methodCache[key] = m;
            return m;
        }

        // A message with one argument (OnTriggerEnter(Collider)...) to every live behaviour of the object.
        internal static void SendMessage(GameObject go, string name, object arg)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || !Live(mb)) continue;
                MethodInfo m = null;
                for (Type t = c.GetType(); t != null && m == null; t = t.BaseType)
                    m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, new[] { arg.GetType() }, null);
                if (m == null) continue;
                try { m.Invoke(c, new[] { arg }); }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            }
        }

        internal static void SendMessage(Component c, string name)
        {
            MethodInfo m = FindMethod(c.GetType(), name);
            if (m == null) return;
            try
            {
                object r = m.Invoke(c, null);
                if (r is IEnumerator routine && c is MonoBehaviour mb) StartCoroutine(mb, routine);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
        }

        // ---- lifecycle ----
        internal static void ComponentAdded(Component c)
        {
            if (c is MonoBehaviour mb) behaviours.Add(mb);
            if (c.gameObject.activeInHierarchy) Wake(c);
        }

        static void Wake(Component c)
        {
            if (c.destroyed) return;
            if (awoken.Add(c)) SendMessage(c, "Awake");
            if (!c.destroyed && c is Behaviour b && b.enabled) SendMessage(c, "OnEnable");
        }

        internal static void ActivationChanged(GameObject go, bool active)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (active) Wake(c);
                else if (c is Behaviour b && b.enabled && awoken.Contains(c)) SendMessage(c, "OnDisable");
            }
            foreach (Transform child in go.transform)
                if (child.gameObject.activeSelf) ActivationChanged(child.gameObject, active);
        }

        internal static void EnabledChanged(Behaviour b, bool enabled)
        {
            if (b.destroyed || !b.gameObject.activeInHierarchy) return;
            if (!awoken.Contains(b)) { Wake(b); return; }
            SendMessage(b, enabled ? "OnEnable" : "OnDisable");
        }

        // ---- destroy ----
        internal static void QueueDestroy(Object obj, float delay)
        {
            pendingDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                List<Component> all = new List<Component>();
                CollectForDestroy(go, all);
                foreach (Component c in all)
                    if (c is Behaviour b && b.enabled && awoken.Contains(c) && c.gameObject.activeInHierarchy) SendMessage(c, "OnDisable");
                foreach (Component c in all)
                    if (awoken.Contains(c)) SendMessage(c, "OnDestroy");
                Transform parent = go.transform.parent;
                if (parent != null) parent.children.Remove(go.transform);
                foreach (Component c in all) Forget(c);
                MarkDestroyed(go);
            }
            else if (obj is Component c && !(c is Transform))
            {
                if (c is Behaviour b && b.enabled && awoken.Contains(c) && c.gameObject.activeInHierarchy) SendMessage(c, "OnDisable");
                if (awoken.Contains(c)) SendMessage(c, "OnDestroy");
                c.gameObject.components.Remove(c);
                Forget(c);
            }
            else obj.destroyed = true;
        }

        static void CollectForDestroy(GameObject go, List<Component> all)
        {
            all.AddRange(go.components);
            foreach (Transform child in go.transform) CollectForDestroy(child.gameObject, all);
        }

        static void MarkDestroyed(GameObject go)
        {
            foreach (Transform child in go.transform) MarkDestroyed(child.gameObject);
            go.destroyed = true;
            gameObjects.Remove(go);
        }

        static void Forget(Component c)
        {
            c.destroyed = true;
            awoken.Remove(c);
            started.Remove(c);
            if (c is MonoBehaviour mb)
            {
                behaviours.Remove(mb);
                invokes.RemoveAll(i => i.target == mb);
                coroutines.RemoveAll(s => s.owner == mb);
            }
        }

        // ---- invoke and coroutines ----
        internal static void AddInvoke(MonoBehaviour target, string method, float time, float repeat)
        {
            invokes.Add(new InvokeEntry { target = target, method = method, due = Time.time + time, repeat = repeat });
        }
        internal static void CancelInvoke(MonoBehaviour target, string method)
        {
            invokes.RemoveAll(i => i.target == target && (method == null || i.method == method));
        }
        internal static bool IsInvoking(MonoBehaviour target, string method)
        {
            return invokes.Exists(i => i.target == target && i.method == method);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            CoroutineState s = new CoroutineState { owner = owner, handle = new Coroutine() };
            s.stack.Push(routine);
            coroutines.Add(s);
            Step(s); // runs at once up to its first yield, as in the engine
            return s.handle;
        }

        static bool Waiting(CoroutineState s)
        {
            object w = s.waitingOn;
            if (w == null) return false;
            if (w is WaitForSeconds) return Time.time < s.waitUntil;
            if (w is WaitForSecondsRealtime) return Time.realtimeSinceStartup < s.waitUntil;
            if (w is Coroutine c) return !c.done;
            if (w is CustomYieldInstruction cy) return cy.keepWaiting;
            if (w is AsyncOperation op) return !op.isDone;
            // Any other yield, such as null, WaitForEndOfFrame or WaitForFixedUpdate, resumes the
            // coroutine at the next frame's coroutine step. In Unity, WaitForEndOfFrame resumes
            // later in the same frame and WaitForFixedUpdate resumes after the next fixed step.
            return false;
        }

        static void Step(CoroutineState s)
        {
            if (Waiting(s)) return;
            s.waitingOn = null;
            while (s.stack.Count > 0)
            {
                IEnumerator top = s.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); more = false; s.stack.Clear(); break; }
                if (!more) { s.stack.Pop(); continue; }
                object y = top.Current;
                if (y is IEnumerator nested) { s.stack.Push(nested); continue; }
                s.waitingOn = y;
                if (y is WaitForSeconds ws) s.waitUntil = Time.time + ws.seconds;
                if (y is WaitForSecondsRealtime wr) s.waitUntil = Time.realtimeSinceStartup + wr.waitTime;
                return;
            }
            s.handle.done = true;
            coroutines.Remove(s);
        }

        // ---- the frame ----
        public static void RunFrames(int count) { for (int i = 0; i < count; i++) RunFrame(); }

        public static void RunFrame()
        {
            Time.Advance();

            List<Action> sceneEvents = new List<Action>(pendingSceneEvents);
            pendingSceneEvents.Clear();
            foreach (Action a in sceneEvents)
            {
                try { a(); }
                catch (Exception e) { Debug.LogException(e); } // logged, and the frame goes on, as in the engine
            }

            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (Live(mb) && started.Add(mb)) SendMessage(mb, "Start");
            // FixedUpdate runs exactly once per frame here, on the same 1/60 s step. In Unity it
            // runs on its own fixed timestep, so a frame may call it zero, one or several times.
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (Live(mb) && started.Contains(mb)) SendMessage(mb, "FixedUpdate");
            Rigidbody.StepGravity();
            Physics.StepTriggers();
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (Live(mb) && started.Contains(mb)) SendMessage(mb, "Update");

            foreach (InvokeEntry i in invokes.ToArray())
            {
                if (i.due > Time.time || !invokes.Contains(i) || i.target.destroyed) continue;
                if (i.repeat >= 0f) i.due += Math.Max(i.repeat, FrameSeconds); else invokes.Remove(i);
                MethodInfo m = FindMethod(i.target.GetType(), i.method);
                if (m == null) { Debug.LogError("Trying to Invoke method: " + i.target.GetType().Name + "." + i.method + " couldn't be called."); continue; }
                try { m.Invoke(i.target, null); }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            }
            foreach (CoroutineState s in coroutines.ToArray())
                if (coroutines.Contains(s) && !s.owner.destroyed && s.owner.gameObject.activeInHierarchy) Step(s);

            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (Live(mb) && started.Contains(mb)) SendMessage(mb, "LateUpdate");

            foreach (KeyValuePair<Object, float> d in pendingDestroys.ToArray())
            {
                if (d.Value > Time.time) continue;
                pendingDestroys.Remove(d);
                if (!d.Key.destroyed) DestroyNow(d.Key);
            }
        }

        static bool Live(MonoBehaviour mb) { return !mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy; }

        internal static void QueueSceneEvent(Action a) { pendingSceneEvents.Add(a); }

        // Sends OnApplicationQuit to every live behaviour, as the engine does when the player quits.
        public static void Quit()
        {
            foreach (MonoBehaviour mb in behaviours.ToArray()) if (!mb.destroyed) SendMessage(mb, "OnApplicationQuit");
        }

        // A clean engine: no objects, no pending events, time at zero, prefs empty and kept under dataPath.
        public static void Reset(string dataPath)
        {
            foreach (GameObject go in gameObjects.ToArray())
                if (!go.destroyed && go.transform.parent == null) DestroyNow(go);
            gameObjects.Clear(); behaviours.Clear(); awoken.Clear(); started.Clear();
            pendingDestroys.Clear(); pendingSceneEvents.Clear(); invokes.Clear(); coroutines.Clear();
            Physics.ClearTriggers();
            SceneManagement.SceneManager.Reset();
            Time.Reset();
            Input.Reset();
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
            Application.persistentDataPath = dataPath;
            PlayerPrefs.Reload();
        }

        // ---- instantiate ----
        internal static Object Instantiate(Object original)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                Object copy = (Object)CloneShallow(original);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject root = CopyTree(source, map);
            root.name = source.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map)
                if (pair.Key is Component c && !(c is Transform)) CopyFields(c, (Component)pair.Value, map);
            root.transform.localPosition = source.transform.position;
            root.transform.localRotation = source.transform.rotation;
            if (root.activeInHierarchy) ActivationChanged(root, true);
            return map[original];
        }

        static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(source.name);
            copy.tag = source.tag; copy.layer = source.layer;
            copy.SetActive(source.activeSelf);
            map[source] = copy;
            foreach (Component c in source.components)
            {
                if (c.destroyed) continue;
                Component cc;
                if (c is Transform t)
                {
                    if (t is RectTransform) { cc = copy.AddComponent<RectTransform>(); CopyFields(t, cc, map); }
                    else cc = copy.transform;
                    cc.transform.localPosition = t.localPosition; cc.transform.localRotation = t.localRotation; cc.transform.localScale = t.localScale;
                }
                else
                {
                    cc = (Component)Activator.CreateInstance(c.GetType(), true);
                    cc.gameObjectRef = copy;
                    copy.components.Add(cc);
                    if (cc is MonoBehaviour mb) behaviours.Add(mb);
                }
                map[c] = cc;
            }
            foreach (Transform child in source.transform)
            {
                GameObject cg = CopyTree(child.gameObject, map);
                cg.transform.parentRef = copy.transform;
                copy.transform.children.Add(cg.transform);
            }
            return copy;
        }

        static readonly HashSet<string> engineFields = new HashSet<string> { "gameObjectRef", "destroyed", "objectName", "instanceId", "parentRef", "children", "localPos", "localRot", "localScl" };

        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != null && t != typeof(Object); t = t.BaseType)
            {
                // Every instance field is copied here, private non-serialized ones included,
                // except the engine's own fields and readonly ones. Unity's Instantiate carries
                // over only serialized fields and leaves the others at their initial values.
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (engineFields.Contains(f.Name) || f.IsInitOnly) continue;
                    f.SetValue(to, CopyValue(f.GetValue(from), map));
                }
            }
            if (from is Behaviour fb) ((Behaviour)to).SetEnabledSilently(fb.enabled);
        }

        static object CopyValue(object v, Dictionary<Object, Object> map, int depth = 0)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out Object m) ? m : o;
            if (v is Array arr)
            {
                Array copy = (Array)arr.Clone();
                for (int i = 0; i < copy.Length; i++) copy.SetValue(CopyValue(arr.GetValue(i), map, depth), i);
                return copy;
            }
            Type type = v.GetType();
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)Activator.CreateInstance(type);
                foreach (object e in (IList)v) list.Add(CopyValue(e, map, depth));
                return list;
            }
            if (type.IsClass && type.IsSerializable && !(v is string) && !(v is Delegate))
            {
                // a serialized class is copied field by field, its references into the hierarchy
                // pointing to the copies; as the engine's serializer, no deeper than 10 levels
                object c = CloneShallow(v);
                if (depth < 10)
                    foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                        if (!f.IsInitOnly) f.SetValue(c, CopyValue(f.GetValue(v), map, depth + 1));
                return c;
            }
            return v;
        }

        static object CloneShallow(object v)
        {
            return typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(v, null);
        }
    }
}
