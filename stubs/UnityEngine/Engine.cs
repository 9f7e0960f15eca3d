// Stand-in for the Unity player loop (Unity is not on this machine): object registry, messages, frames, coroutines, scenes, prefab cloning.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine.Host
{
    public static class Engine
    {
        // ---- host API ----
        public static float FrameStep = 1f / 30f;
        public static float AnimationStateLength = 0.5f;
        public static string DataPath = FindDataPath();
        public static bool QuitRequested;
        public static Action<Component> Configure;
        /// An optional hook that builds the Resources prefab of that name as the host knows it (true when it did).
        public static Func<GameObject, bool> BuildPrefab;
        /// Fields (declaring type, name) that scenes and prefabs leave empty, for code to set at run time: never filled.
        public static readonly HashSet<(Type, string)> LeftEmpty = new HashSet<(Type, string)>();

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        static readonly List<MonoBehaviour> startQueue = new List<MonoBehaviour>();
        static readonly List<Object> destroyQueue = new List<Object>();
        static readonly List<string> sceneNames = new List<string>();
        static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
        static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        static List<MonoBehaviour> deferredAwake, built; // non-null while a scene is being built
        static bool quitSent;
        static readonly HashSet<Component> madeByFill = new HashSet<Component>();
        internal static string activeScene = "";
        internal static string pendingScene;
        static readonly System.Collections.Concurrent.ConcurrentQueue<Action> posted = new System.Collections.Concurrent.ConcurrentQueue<Action>();

        // ---- clock (read by Time) ----
        internal static float time, unscaledTime, realtime, deltaTime, unscaledDeltaTime, timeScale = 1f;
        internal static int frameCount;

        internal class InvokeEntry { public MonoBehaviour owner; public string method; public float due, repeat; }

        public static void RegisterScene(string name, Action build)
        {
            if (!sceneNames.Contains(name)) sceneNames.Add(name);
            sceneBuilders[name] = build;
        }

        internal static int SceneIndex(string name) { return sceneNames.IndexOf(name); }
        internal static string SceneName(int index) { return index >= 0 && index < sceneNames.Count ? sceneNames[index] : null; }
        internal static int SceneCount { get { return sceneNames.Count; } }

        /// Unloads the current scene (all objects but DontDestroyOnLoad ones), builds the named one, wakes its objects.
        public static void LoadScene(string name)
        {
            if (name == null || !sceneBuilders.ContainsKey(name))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
                return;
            }
            var survivors = new List<MonoBehaviour>();
            foreach (GameObject root in objects.Where(g => g.transform.parent == null).ToList())
            {
                if (root.dontDestroyOnLoad) survivors.AddRange(root.GetComponentsInChildren<MonoBehaviour>(true));
                else DestroyNow(root);
            }
            activeScene = name;
            deferredAwake = new List<MonoBehaviour>();
            built = new List<MonoBehaviour>();
            try { sceneBuilders[name](); }
            catch (Exception e) { Debug.LogException(e); }
            // Now that every root exists, fill the roots' references (a manager field then finds the real manager) and let the host configure them.
            foreach (MonoBehaviour mb in built.Where(m => !m.destroyed).ToList())
            {
                FillReferences(mb, 0);
                try { Configure?.Invoke(mb); } catch (Exception e) { Debug.LogException(e); }
            }
            List<MonoBehaviour> wake = deferredAwake;
            deferredAwake = built = null;
            foreach (MonoBehaviour mb in wake)
                if (!mb.destroyed && mb.go.activeInHierarchy) Activate(mb);
            int index = SceneIndex(name);
            foreach (MonoBehaviour mb in survivors)
                if (!mb.destroyed && mb.go.activeInHierarchy) Call(mb, "OnLevelWasLoaded", index);
        }

        /// One frame: posted actions, Start for new components, FixedUpdate, Update, Invoke timers, coroutines, animators, LateUpdate,
        /// end-of-frame coroutines, then destruction and a pending scene load.
        public static void Frame()
        {
            // Each frame moves the clocks by exactly FrameStep (scaled by timeScale for time and
            // deltaTime), whatever the wall clock does. Unity instead measures each frame, so its
            // frame times vary.
            frameCount++;
            unscaledDeltaTime = FrameStep;
            deltaTime = FrameStep * timeScale;
            time += deltaTime;
            unscaledTime += FrameStep;
            // realtime also advances by the fixed step here. Unity's real-time clock reads elapsed
            // wall time.
            realtime += FrameStep;

            while (posted.TryDequeue(out Action action))
                try { action(); } catch (Exception e) { Debug.LogException(e); }
            RunStarts();
            List<MonoBehaviour> live = Behaviours().Where(m => m.started).ToList();
            // FixedUpdate runs exactly once per frame in this loop. Unity runs it zero or more
            // times per frame to keep pace with its fixed timestep.
            foreach (MonoBehaviour m in live) if (m.isActiveAndEnabled) Call(m, "FixedUpdate");
            foreach (MonoBehaviour m in live) if (m.isActiveAndEnabled) Call(m, "Update");
            RunInvokes();
            RunCoroutines(false);
            // An animator set to AnimatePhysics is ticked here with the frame's deltaTime, like
            // Normal. Unity steps such an animator with the physics update instead.
            foreach (Animator a in objects.ToList().SelectMany(g => g.components.OfType<Animator>()).ToList())
                if (a.isActiveAndEnabled) a.Tick(a.updateMode == AnimatorUpdateMode.UnscaledTime ? unscaledDeltaTime : deltaTime);
            foreach (MonoBehaviour m in live) if (m.isActiveAndEnabled) Call(m, "LateUpdate");
            RunCoroutines(true);
            while (destroyQueue.Count > 0)
            {
                Object o = destroyQueue[0];
                destroyQueue.RemoveAt(0);
                Destroy(o, true);
            }
            if (pendingScene != null)
            {
                string s = pendingScene;
                pendingScene = null;
                LoadScene(s);
            }
        }

        /// Runs an action at the start of the next frame, on the frame loop's thread (for stand-ins called back from other threads).
        public static void Post(Action action) { posted.Enqueue(action); }

        public static void Run(float seconds)
        {
            for (float t = 0f; t < seconds - 1e-4f && !QuitRequested; t += FrameStep) Frame();
        }

        /// Sends OnApplicationQuit and saves PlayerPrefs (once), sets QuitRequested; Application.Quit calls it.
        public static void Quit()
        {
            if (!quitSent)
            {
                quitSent = true;
                foreach (MonoBehaviour m in Behaviours().ToList()) Call(m, "OnApplicationQuit");
                PlayerPrefs.SaveIfUsed();
            }
            // Unity's player exits after Application.Quit. Here the process keeps running:
            // QuitRequested only ends Run's loop, so a caller that calls Frame itself must check
            // it.
            QuitRequested = true;
        }

        public static IEnumerable<GameObject> AllObjects() { return objects.ToList(); }

        /// For tests: destroys every object (DontDestroyOnLoad ones too) and clears scenes, clock and pending work.
        public static void Reset()
        {
            foreach (GameObject root in objects.Where(g => g.transform.parent == null).ToList()) DestroyNow(root);
            objects.Clear(); coroutines.Clear(); invokes.Clear(); startQueue.Clear(); destroyQueue.Clear();
            sceneNames.Clear(); sceneBuilders.Clear(); assets.Clear(); madeByFill.Clear();
            deferredAwake = built = null; pendingScene = null; activeScene = ""; Configure = null; BuildPrefab = null;
            QuitRequested = quitSent = false;
            time = unscaledTime = realtime = deltaTime = unscaledDeltaTime = 0f;
            timeScale = 1f; frameCount = 0; FrameStep = 1f / 30f; AnimationStateLength = 0.5f;
            posted.Clear();
            PlayerPrefs.Forget();
        }

        static string FindDataPath()
        {
            string next = Path.Combine(AppContext.BaseDirectory, "data");
            if (Directory.Exists(next)) return next;
            for (DirectoryInfo d = new DirectoryInfo(Directory.GetCurrentDirectory()); d != null; d = d.Parent)
                if (Directory.Exists(Path.Combine(d.FullName, "data"))) return Path.Combine(d.FullName, "data");
            return next;
        }

        // ---- registry and component life cycle ----
        internal static void Register(GameObject go) { objects.Add(go); }

        static IEnumerable<MonoBehaviour> Behaviours()
        {
            return objects.ToList().SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
        }

        internal static IEnumerable<Object> FindObjects(Type type)
        {
            foreach (GameObject go in objects.ToList())
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) yield return go;
                foreach (Component c in go.components) if (type.IsInstanceOfType(c)) yield return c;
            }
        }

        internal static List<Transform> RootTransforms() { return objects.Where(g => g.transform.parent == null).Select(g => g.transform).ToList(); }
        internal static string PathOf(GameObject go) { return go.transform.parent == null ? go.name : PathOf(go.transform.parent.gameObject) + "/" + go.name; }
        internal static Transform TransformOf(Object o) { return o is GameObject g ? g.transform : (o as Component)?.transform; }

        internal static void DontDestroyOnLoad(Object target)
        {
            Transform t = TransformOf(target);
            if (t == null) return;
            if (t.parent == null) t.gameObject.dontDestroyOnLoad = true;
            else Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
        }

        /// AddComponent as the game and the scene builders call it; it wakes if its object is active. Components added by
        /// a scene builder wake after the builder, once their references are filled and the host's Configure hook has run.
        internal static Component AddComponent(GameObject go, Type type)
        {
            if (type == typeof(Transform) || type == typeof(RectTransform)) return go.transform;
            foreach (RequireComponent r in type.GetCustomAttributes<RequireComponent>(true))
                foreach (Type req in new[] { r.m_Type0, r.m_Type1, r.m_Type2 })
                    if (req != null && go.GetComponent(req) == null) AddComponent(go, req);
            Component c = NewComponent(go, type);
            if (built != null && c is MonoBehaviour mb) built.Add(mb);
            if (go.activeInHierarchy) Activate(c);
            return c;
        }

        static Component NewComponent(GameObject go, Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes<RequireComponent>(true))
                foreach (Type req in new[] { r.m_Type0, r.m_Type1, r.m_Type2 })
                    if (req != null && go.GetComponent(req) == null) NewComponent(go, req);
            Component c = (Component)Activator.CreateInstance(type, true);
            c.go = go;
            go.components.Add(c);
            return c;
        }

        /// Awake (first time), then OnEnable if enabled; Start is queued for the next frame.
        static void Activate(Component c)
        {
            if (!(c is MonoBehaviour mb) || mb.destroyed) return;
            if (deferredAwake != null) { if (!deferredAwake.Contains(mb)) deferredAwake.Add(mb); return; }
            if (!mb.awoken)
            {
                mb.awoken = true;
                startQueue.Add(mb);
                Call(mb, "Awake");
                if (mb.destroyed || !mb.go.activeInHierarchy) return;
            }
            if (mb.enabled && !mb.enableSent)
            {
                mb.enableSent = true;
                Call(mb, "OnEnable");
            }
        }

        static void Deactivate(Component c)
        {
            if (c is MonoBehaviour mb && mb.enableSent)
            {
                mb.enableSent = false;
                Call(mb, "OnDisable");
            }
        }

        internal static void ActiveChanged(GameObject go, bool nowActive, bool destroying = false)
        {
            foreach (Component c in go.components.ToList())
            {
                if (!destroying && go.activeInHierarchy != nowActive) return;
                if (nowActive) Activate(c);
                else { Deactivate(c); if (c is MonoBehaviour mb) StopCoroutines(mb, x => true); }
            }
            foreach (Transform child in go.transform.children.ToList())
                if (child.gameObject.activeSelf) ActiveChanged(child.gameObject, nowActive, destroying);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b.go == null || !b.go.activeInHierarchy) return;
            if (b.enabled) Activate(b); else Deactivate(b);
        }

        static void RunStarts()
        {
            for (int pass = 0; pass < 100; pass++)
            {
                startQueue.RemoveAll(m => m.destroyed || m.started);
                List<MonoBehaviour> ready = startQueue.Where(m => m.isActiveAndEnabled).ToList();
                if (ready.Count == 0) return;
                foreach (MonoBehaviour m in ready)
                {
                    if (m.destroyed || m.started || !m.isActiveAndEnabled) continue;
                    m.started = true;
                    if (Call(m, "Start") is IEnumerator e) StartCoroutine(m, e);
                }
            }
        }

        // ---- destruction ----
        internal static void Destroy(Object obj, bool immediate)
        {
            if (obj == null) return;
            if (!immediate) { if (!destroyQueue.Contains(obj)) destroyQueue.Add(obj); return; }
            if (obj is GameObject go) DestroyNow(go);
            else if (obj is Transform) Debug.LogError("Can't destroy Transform component of " + obj.name);
            else if (obj is Component c)
            {
                Deactivate(c);
                if (c is MonoBehaviour mb && mb.awoken) Call(mb, "OnDestroy");
                Forget(c);
                c.go.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        static void DestroyNow(GameObject go)
        {
            if (go.destroyed) return;
            if (go.activeInHierarchy) ActiveChanged(go, false, true);
            foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToList())
                if (mb.awoken && !mb.destroyed) Call(mb, "OnDestroy");
            foreach (Transform child in go.transform.children.ToList()) DestroyNow(child.gameObject);
            go.destroyed = true;
            foreach (Component c in go.components) Forget(c);
            if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
            objects.Remove(go);
        }

        static void Forget(Component c)
        {
            c.destroyed = true;
            madeByFill.Remove(c);
            if (c is MonoBehaviour mb)
            {
                StopCoroutines(mb, x => true);
                invokes.RemoveAll(i => i.owner == mb);
            }
        }

        // ---- messages by name ----
        static MethodInfo FindMethod(Type type, string name, int args)
        {
            if (methods.TryGetValue((type, name, args), out MethodInfo found)) return found;
            for (Type t = type; t != null && t.Assembly != typeof(Engine).Assembly; t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == args);
                if (found != null) break;
            }
            return methods[(type, name, args)] = found;
        }

        /// Calls a method by name with no argument (or with `arg` where it takes one); exceptions are logged like Unity does.
        internal static object Call(object target, string name, object arg = null, bool withArg = false)
        {
            Type t = target.GetType();
            MethodInfo m = arg != null || withArg ? FindMethod(t, name, 1) ?? FindMethod(t, name, 0) : FindMethod(t, name, 0) ?? FindMethod(t, name, 1);
            if (m == null) return null;
            object[] args = null;
            if (m.GetParameters().Length == 1)
            {
                Type pt = m.GetParameters()[0].ParameterType;
                args = new[] { arg ?? (pt.IsValueType ? Activator.CreateInstance(pt) : null) };
            }
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (ArgumentException e) { Debug.LogException(e); }
            return null;
        }

        internal static object CallByName(MonoBehaviour mb, string name, object arg, bool withArg)
        {
            if (FindMethod(mb.GetType(), name, 0) == null && FindMethod(mb.GetType(), name, 1) == null)
                Debug.LogError("Method " + name + " not found on " + mb.GetType().Name);
            return Call(mb, name, arg, withArg);
        }

        internal static bool SendWithArg(MonoBehaviour mb, string name, object arg)
        {
            if (FindMethod(mb.GetType(), name, 0) == null && FindMethod(mb.GetType(), name, 1) == null) return false;
            Call(mb, name, arg, arg != null);
            return true;
        }

        // ---- Invoke timers ----
        internal static void AddInvoke(MonoBehaviour owner, string method, float delay, float repeat)
        {
            invokes.Add(new InvokeEntry { owner = owner, method = method, due = time + delay, repeat = repeat });
        }

        static void RunInvokes()
        {
            foreach (InvokeEntry i in invokes.ToList())
            {
                if (!invokes.Contains(i) || i.due > time + 1e-5f) continue;
                if (i.repeat > 0f) i.due += i.repeat; else invokes.Remove(i);
                if (!i.owner.destroyed) CallByName(i.owner, i.method, null, false);
            }
        }

        // ---- coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName = null)
        {
            if (routine == null) return null;
            if (owner.go == null || !owner.go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner, routine = routine, methodName = methodName };
            co.stack.Push(routine);
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (Coroutine c in coroutines.Where(c => c.owner == owner && which(c)).ToList()) { c.done = true; coroutines.Remove(c); }
        }

        /// Runs the coroutine up to its next yield and records what it waits for.
        static void Advance(Coroutine co)
        {
            co.lastFrame = frameCount;
            co.waitingFor = null;
            while (!co.done)
            {
                IEnumerator top = co.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); moved = false; co.stack.Clear(); }
                if (co.done) return;
                if (!moved)
                {
                    if (co.stack.Count > 0) co.stack.Pop();
                    if (co.stack.Count == 0) { co.done = true; coroutines.Remove(co); }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested) { co.stack.Push(nested); continue; }
                co.waitingFor = y;
                if (y is WaitForSeconds w) co.wakeTime = time + w.seconds;
                return;
            }
        }

        static bool Ready(Coroutine co, bool endOfFrame)
        {
            object w = co.waitingFor;
            if (w is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame || co.lastFrame == frameCount) return false;
            if (w is WaitForSeconds) return time + 1e-5f >= co.wakeTime;
            if (w is Coroutine other) return other.done;
            PropertyInfo isDone = w?.GetType().GetProperty("isDone", typeof(bool));
            if (isDone != null) return (bool)isDone.GetValue(w);
            return true;
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in coroutines.ToList())
                if (!co.done && !co.owner.destroyed && Ready(co, endOfFrame)) Advance(co);
        }

        // ---- Instantiate ----
        internal static Object Clone(Object original, Transform parent, Vector3? position = null, Quaternion? rotation = null)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null) return original.ShallowCopy();

            var map = new Dictionary<Object, Object>();
            GameObject copy = CloneTree(source, null, map);
            copy.name = source.name + "(Clone)";
            copy.activeFlag = false;
            foreach (KeyValuePair<Object, Object> p in map.ToList())
                if (p.Key is Component from) { CopyFields(from, (Component)p.Value, map); ((Component)p.Value).AfterClone(from); }
            // Unity's Instantiate only copies what the original holds. Here a clone's serialized
            // references that are still null are then filled as for a scene component, so a clone
            // can gain made-up children, placeholders and links to scene managers that the
            // original lacked.
            foreach (MonoBehaviour mb in map.Values.OfType<MonoBehaviour>().ToList()) FillReferences(mb, 0);
            if (parent != null) copy.transform.SetParent(parent, false);
            if (position.HasValue) copy.transform.position = position.Value;
            if (rotation.HasValue) copy.transform.rotation = rotation.Value;
            copy.activeFlag = source.activeSelf;
            if (copy.activeInHierarchy) ActiveChanged(copy, true);
            return map[original];
        }

        static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name) { tag = source.tag, layer = source.layer };
            go.activeFlag = source.activeFlag;
            map[source] = go;
            map[source.transform] = go.transform;
            if (parent != null) { go.transform.parentRef = parent; parent.children.Add(go.transform); }
            foreach (Component c in source.components)
                if (!(c is Transform)) map[c] = NewComponent(go, c.GetType());
            foreach (Transform child in source.transform.children) CloneTree(child.gameObject, go.transform, map);
            return go;
        }

        static bool IsSerialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsNotSerialized || f.IsLiteral || typeof(Delegate).IsAssignableFrom(f.FieldType)) return false;
            if (f.DeclaringType.Assembly == typeof(Engine).Assembly) return true; // the stand-ins' own state (Text.text, enabled...)
            return !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField), true));
        }

        static IEnumerable<FieldInfo> Fields(Type type)
        {
            for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (IsSerialized(f)) yield return f;
        }

        /// Copies serialized field values as Unity does: references into the cloned hierarchy point at the clones, others are kept;
        /// arrays, lists and [Serializable] classes and structs are new copies, their fields copied the same way (10 levels deep).
        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in Fields(from.GetType())) f.SetValue(to, Copy(f.GetValue(from), map, 0));
        }

        static object Copy(object v, Dictionary<Object, Object> map, int depth)
        {
            if (v is Object o) return map.TryGetValue(o, out Object m) ? m : v;
            if (v is Array a)
            {
                Array n = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) n.SetValue(Copy(a.GetValue(i), map, depth), i);
                return n;
            }
            if (v is IList l && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>))
            {
                IList n = (IList)Activator.CreateInstance(v.GetType());
                foreach (object e in l) n.Add(Copy(e, map, depth));
                return n;
            }
            Type t = v?.GetType();
            // A .NET type other than an array or List<> is returned as the same instance (a public
            // Dictionary field, for one), so the original and the clone share it. Unity does not
            // serialize such fields, and there a clone gets whatever its own field initializer
            // makes.
            if (t == null || depth >= 10 || !t.IsSerializable || t.IsPrimitive || t.IsEnum || t.Namespace?.StartsWith("System") == true) return v;   // .NET's own types: not Unity's to copy
            object copy = t.IsValueType ? v : t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
            foreach (FieldInfo f in Fields(t)) f.SetValue(copy, Copy(f.GetValue(v), map, depth + 1));
            return copy;
        }

        // ---- serialized references a scene or prefab would have set ----

        /// Fills the null serialized fields (public or [SerializeField]) of a game component the way the editor would have:
        ///  - a Component type: a new child GameObject named after the field holding that component, itself filled (up to depth 3),
        ///    except that a game MonoBehaviour type with an instance already in the scene gets that instance;
        ///  - a GameObject: a blank child named after the field;
        ///  - a ScriptableObject type: the asset from DataPath (`<field>.json`, else `<Type>.json`; a blank instance if none);
        ///  - other engine objects (Sprite, Texture, AudioClip, Material, Font, RuntimeAnimatorController...): a blank placeholder;
        ///  - arrays and List<> fields: empty; strings: ""; a [Serializable] class of the game: a new one (Unity never leaves serialized ones null).
        /// Abstract and interface types and [HideInInspector] fields (set by code at run time) are left null.
        ///  - the fields of a nested [Serializable] struct or class of the game, the same way.
        static void FillReferences(MonoBehaviour owner, int depth) { FillFields(owner, owner, Fields(owner.GetType()), depth); }

        static void FillFields(MonoBehaviour owner, object target, IEnumerable<FieldInfo> fields, int depth)
        {
            foreach (FieldInfo f in fields)
            {
                // Unity never creates objects for unassigned references: an object field the scene
                // left empty is null at run time. Every object set here stands in for a link or
                // asset the scene would have held, so code that tests such a field for null finds
                // it set in this stub.
                if (f.DeclaringType.Assembly == typeof(Engine).Assembly || f.IsDefined(typeof(HideInInspector), true) || LeftEmpty.Contains((f.DeclaringType, f.Name))) continue;
                Type t = f.FieldType;
                if (f.GetValue(target) is Array sized && typeof(Component).IsAssignableFrom(t.GetElementType()))
                {
                    FillElements(owner, sized, t.GetElementType(), depth);
                    continue;
                }
                object nested = f.GetValue(target);
                if (nested == null && depth < 3 && t.IsClass && t.IsSerializable && !typeof(Object).IsAssignableFrom(t) && !t.IsArray && !t.IsGenericType && t.Assembly != typeof(object).Assembly && t.Assembly != typeof(Engine).Assembly && t.GetConstructor(Type.EmptyTypes) != null)
                    f.SetValue(target, nested = Activator.CreateInstance(t));   // Unity never leaves a serialized [Serializable] class null
                if (nested != null && depth < 3 && !(nested is Object) && t.IsSerializable && !t.IsPrimitive && !t.IsEnum && !t.IsArray && !t.IsGenericType && t.Assembly != typeof(object).Assembly && t.Assembly != typeof(Engine).Assembly)
                {
                    FillFields(owner, nested, t.GetFields(BindingFlags.Instance | BindingFlags.Public).Where(IsSerialized), depth + 1);
                    if (t.IsValueType) f.SetValue(target, nested);
                    continue;
                }
                if (nested != null || (target != owner && typeof(MonoBehaviour).IsAssignableFrom(t) && t.Assembly != typeof(Engine).Assembly)) continue;   // a nested game component is set by code
                object value = null;
                if (t == typeof(string)) value = "";
                else if (t.IsArray) value = Array.CreateInstance(t.GetElementType(), 0);
                else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) value = Activator.CreateInstance(t);
                else if (t.IsAbstract || t.IsInterface || !typeof(Object).IsAssignableFrom(t)) continue;
                else if (typeof(ScriptableObject).IsAssignableFrom(t)) value = LoadAsset(t, f.Name);
                else if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t))
                {
                    Component existing = SceneInstance(t);
                    if (existing != null) { f.SetValue(target, existing); continue; }
                    if (depth >= 3) continue;
                    var child = new GameObject(f.Name);
                    child.transform.SetParent(owner.transform, false);
                    if (t == typeof(GameObject)) value = child;
                    else if (typeof(Transform).IsAssignableFrom(t)) value = child.transform;
                    else
                    {
                        Component c = NewComponent(child, t);
                        if (c is UI.Button) NewComponent(child, typeof(UI.Image));   // the editor's UI Button comes with its Image
                        madeByFill.Add(c);
                        if (c is MonoBehaviour mb) FillReferences(mb, depth + 1);
                        if (child.activeInHierarchy) Activate(c);
                        value = c;
                    }
                }
                else value = Placeholder(t, f.Name);
                f.SetValue(target, value);
            }
        }

        /// An array of components made with its size in code (`new MenuHolder[8]`): the scene's instances of that type fill
        /// its empty slots, as the editor would have linked them; a concrete type with none in the scene gets a new child per slot.
        static void FillElements(MonoBehaviour owner, Array array, Type t, int depth)
        {
            var present = objects.SelectMany(g => g.components)
                .Where(c => t.IsInstanceOfType(c) && !c.destroyed && !madeByFill.Contains(c) && Array.IndexOf(array, c) < 0).ToList();
            for (int i = 0; i < array.Length; i++)
            {
                if (array.GetValue(i) != null) continue;
                if (present.Count > 0) { array.SetValue(present[0], i); present.RemoveAt(0); continue; }
                if (t.IsAbstract || typeof(Transform).IsAssignableFrom(t) || depth >= 3 || !typeof(MonoBehaviour).IsAssignableFrom(t)) continue;
                var child = new GameObject(t.Name + i);
                child.transform.SetParent(owner.transform, false);
                Component c = NewComponent(child, t);
                madeByFill.Add(c);
                FillReferences((MonoBehaviour)c, depth + 1);
                if (child.activeInHierarchy) Activate(c);
                array.SetValue(c, i);
            }
        }

        /// A game MonoBehaviour type already present in the scene (a manager) is referenced rather than made again,
        /// so a made-up copy never takes over a singleton; instances made by filling are not reused.
        static Component SceneInstance(Type t)
        {
            if (!typeof(MonoBehaviour).IsAssignableFrom(t) || t.Assembly == typeof(Engine).Assembly) return null;
            return objects.SelectMany(g => g.components).FirstOrDefault(c => c.GetType() == t && !c.destroyed && !madeByFill.Contains(c));
        }

        /// A prefab asset: a GameObject outside the scene; it and its children never wake, update or get found,
        /// and Instantiate makes live copies of it (with its activeSelf). For tests and hosts that build prefabs in code.
        public static GameObject CreatePrefab(string name)
        {
            var go = new GameObject(name) { isAsset = true };
            objects.Remove(go);
            return go;
        }

        /// Resources.Load<GameObject>: a blank prefab, one per path, built by the host's hook if it knows it; else, where the
        /// path's last part names a game MonoBehaviour type, the prefab holds that component.
        internal static GameObject PrefabAsset(string path)
        {
            string key = "prefab:" + path;
            if (assets.TryGetValue(key, out Object cached) && cached != null) return (GameObject)cached;
            // Unity's Resources.Load returns null for a path with no asset. Here any path yields a
            // prefab, blank when neither the hook nor a game type of that name builds it. The same
            // prefab is returned again for the same path.
            GameObject go = CreatePrefab(path.Substring(path.LastIndexOf('/') + 1));
            Type type = AppDomain.CurrentDomain.GetAssemblies().Where(a => a != typeof(Engine).Assembly).Select(a => a.GetType(go.name)).FirstOrDefault(t => t != null && typeof(MonoBehaviour).IsAssignableFrom(t) && !t.IsAbstract);
            if (BuildPrefab?.Invoke(go) != true && type != null) NewComponent(go, type);
            assets[key] = go;
            return go;
        }

        internal static Object Placeholder(Type type, string name)
        {
            Object o;
            try { o = (Object)Activator.CreateInstance(type, true); }
            catch (MissingMethodException) { o = (Object)RuntimeHelpers.GetUninitializedObject(type); }
            o.name = name;
            return o;
        }

        internal static ScriptableObject CreateScriptableObject(Type type, string json)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = type.Name;
            if (json != null) JsonConvert.PopulateObject(json, so, JsonSettings);
            Call(so, "Awake");
            Call(so, "OnEnable");
            return so;
        }

        /// The ScriptableObject asset for a field: data/<name>.json, else data/<Type>.json, else a blank instance; one instance per file.
        internal static ScriptableObject LoadAsset(Type type, string name)
        {
            foreach (string file in new[] { name, type.Name })
            {
                string path = file == null ? null : Path.Combine(DataPath, file + ".json");
                if (path == null || !File.Exists(path)) continue;
                if (assets.TryGetValue(path, out Object cached) && cached != null && type.IsInstanceOfType(cached)) return (ScriptableObject)cached;
                try
                {
                    ScriptableObject so = CreateScriptableObject(type, File.ReadAllText(path));
                    so.name = file;
                    assets[path] = so;
                    return so;
                }
                catch (Exception e) { Debug.LogException(e); }
            }
            string key = "blank:" + type.FullName;
            // With no data file, every field of that type shares this one blank instance. Unity
            // would leave such an unassigned asset field null.
            if (!assets.TryGetValue(key, out Object blank) || blank == null) assets[key] = blank = CreateScriptableObject(type, null);
            return (ScriptableObject)blank;
        }

        static readonly JsonSerializerSettings JsonSettings = new JsonSerializerSettings
        {
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            ContractResolver = new AssetResolver(),
            Converters = { new AssetReferenceConverter() },
            Error = (s, e) => { Debug.LogWarning("data: " + e.ErrorContext.Error.Message); e.ErrorContext.Handled = true; },
        };

        /// Public fields and properties plus non-public [SerializeField] fields.
        class AssetResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                List<MemberInfo> members = base.GetSerializableMembers(objectType);
                for (Type t = objectType; t != null && t != typeof(object); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.NonPublic))
                        if (f.IsDefined(typeof(SerializeField), true) && !members.Contains(f)) members.Add(f);
                return members;
            }
            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty p = base.CreateProperty(member, memberSerialization);
                if (member is FieldInfo f && f.IsDefined(typeof(SerializeField), true)) p.Readable = p.Writable = true;
                return p;
            }
        }

        /// In data files an engine object is written as its name: a ScriptableObject name loads that asset, art gets a placeholder.
        class AssetReferenceConverter : JsonConverter
        {
            public override bool CanConvert(Type t)
            {
                return typeof(Object).IsAssignableFrom(t) && !typeof(Component).IsAssignableFrom(t) && t != typeof(GameObject) && !t.IsAbstract;
            }
            public override object ReadJson(JsonReader reader, Type t, object existing, JsonSerializer serializer)
            {
                if (reader.TokenType == JsonToken.Null) return null;
                if (typeof(ScriptableObject).IsAssignableFrom(t))
                {
                    if (reader.TokenType == JsonToken.String) return LoadAsset(t, (string)reader.Value);
                    ScriptableObject so = CreateScriptableObject(t, null);
                    serializer.Populate(reader, so);
                    return so;
                }
                string name = reader.TokenType == JsonToken.String ? (string)reader.Value : t.Name;
                if (reader.TokenType != JsonToken.String) reader.Skip();
                return Placeholder(t, name);
            }
            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) { writer.WriteValue(((Object)value).name); }
        }
    }
}
