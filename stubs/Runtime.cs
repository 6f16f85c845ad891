// Stand-in for the Unity engine's player loop: the frame loop with lifecycle calls (Awake,
// OnEnable, Start, Update, OnGUI, OnDisable, OnDestroy, OnApplicationPause/Quit), coroutines,
// Invoke, end-of-frame destroys, Instantiate, scene loading from layout files, input delivery,
// plus the calls the console player and the tests use to drive it.
//
// A frame (Step): time advances by 1/Application.targetFrameRate (0.02 s by default); Start for
// behaviours not started yet; Update; due Invokes; coroutine steps; the Tick event and due Later
// actions; OnGUI; WaitForEndOfFrame coroutines; pending destroys; then scene switches.
// Exceptions thrown by game code in any of these are caught and added to Exceptions, as Unity
// logs them and carries on.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Stubs
{
    public static class Runtime
    {
        // ------------------------------------------------------------------ host API

        /// <summary>Raised once a frame after Updates, Invokes and coroutine steps, before
        /// end-of-frame destroys and scene switches. Subscribers survive Reset.</summary>
        public static event Action Tick;

        /// <summary>Raised at the end of Reset, so other stand-ins can drop their own state.</summary>
        public static event Action Resetting;

        /// <summary>Runs action during the Tick processing of the frame `frames` (at least 1) from now.</summary>
        public static void Later(int frames, Action action)
        {
            later.Add(new LaterCall { frame = Frame + Math.Max(1, frames), action = action });
        }

        /// <summary>The Assets folder: Resources/ and Scenes/ are read from it.</summary>
        public static string AssetsRoot { get; } = Path.Combine(AppContext.BaseDirectory, "Assets");

        /// <summary>Application.persistentDataPath, where PlayerPrefs.txt and screenshots go.</summary>
        public static string PersistentDataPath
        {
            get { return dataPath; }
            set
            {
                dataPath = value;
                PlayerPrefs.Unload();
            }
        }

        static string dataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Game");

        /// <summary>Exceptions thrown by game code, in order.</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();

        /// <summary>Addresses passed to Application.OpenURL.</summary>
        public static readonly List<string> OpenedUrls = new List<string>();

        /// <summary>The number of the current (or last) frame.</summary>
        public static int Frame { get; private set; }

        /// <summary>The name of the scene last loaded.</summary>
        public static string SceneName { get; private set; }

        /// <summary>The root objects: DontDestroyOnLoad ones first, then the scene's, in file order.</summary>
        public static IReadOnlyList<GameObject> Roots { get { return roots; } }

        /// <summary>Seeds UnityEngine.Random.</summary>
        public static void Seed(int seed)
        {
            random = new System.Random(seed);
        }

        /// <summary>
        /// Destroys every object (DontDestroyOnLoad ones too) without calling into them, drops
        /// coroutines, Invokes, Later actions and pending loads, sets time and frame to 0, and
        /// makes PlayerPrefs and Resources read their files again. Tick subscribers stay.
        /// </summary>
        public static void Reset()
        {
            foreach (var r in roots) MarkDestroyed(r);
            roots.Clear();
            behaviours.Clear();
            snapshot = null;
            coroutines.Clear();
            invokes.Clear();
            later.Clear();
            pendingDestroys.Clear();
            asyncLoads.Clear();
            pendingScene = null;
            Frame = 0;
            time = 0;
            inFrame = false;
            Application.frameRate = -1;
            mouseDownNext = mouseDownNow = false;
            keysNext.Clear();
            keysNow.Clear();
            PlayerPrefs.Unload();
            Resources.ClearCache();
            Exceptions.Clear();
            OpenedUrls.Clear();
            SceneName = null;
            HasQuit = false;
            var handler = Resetting;
            if (handler != null) Guard(handler);
        }

        /// <summary>Builds Assets/Scenes/name.layout now, dropping the objects not kept by DontDestroyOnLoad.</summary>
        public static void LoadScene(string name)
        {
            SwitchScene(name);
        }

        /// <summary>Runs one frame.</summary>
        public static void Step()
        {
            Frame++;
            time += StepSeconds;
            inFrame = true;
            mouseDownNow = mouseDownNext;
            mouseDownNext = false;
            keysNow.Clear();
            keysNow.UnionWith(keysNext);
            keysNext.Clear();
            try
            {
                // Start, before each behaviour's first Update; repeated for behaviours that
                // another Start activates.
                for (int pass = 0; pass < 10; pass++)
                {
                    bool any = false;
                    foreach (var mb in Snapshot())
                    {
                        if (mb.destroyed || mb.started || !mb.awoken || !mb.enabled || !mb.go.activeInHierarchy) continue;
                        mb.started = true;
                        any = true;
                        Call(mb, "Start");
                    }
                    if (!any) break;
                }
                // Update is the only per-frame message sent here. Unity also sends FixedUpdate and
                // LateUpdate, which this loop never calls.
                foreach (var mb in Snapshot())
                {
                    var update = FindMethod(mb.GetType(), "Update", 0);
                    if (update != null && !mb.destroyed && mb.started && mb.enabled && mb.go.activeInHierarchy) CallMethod(mb, update, Array.Empty<object>());
                }
                RunInvokes();
                RunCoroutines(false);
                var tick = Tick;
                if (tick != null)
                {
                    foreach (Action d in tick.GetInvocationList()) Guard(d);
                }
                RunLater();
                // OnGUI is called once a frame here, while Unity calls it at least twice a frame,
                // once for layout and once for repaint, plus once for each input event.
                foreach (var mb in Snapshot())
                {
                    var onGui = FindMethod(mb.GetType(), "OnGUI", 0);
                    if (onGui != null && !mb.destroyed && mb.started && mb.enabled && mb.go.activeInHierarchy) CallMethod(mb, onGui, Array.Empty<object>());
                }
                RunCoroutines(true);
                RunDestroys();
                RunSceneLoads();
            }
            finally
            {
                inFrame = false;
                mouseDownNow = false;
                keysNow.Clear();
            }
        }

        /// <summary>Runs frames until `seconds` of game time have passed; returns how many.</summary>
        public static int Run(double seconds)
        {
            double end = time + seconds - 1e-6;
            int frames = 0;
            while (time < end)
            {
                Step();
                frames++;
            }
            return frames;
        }

        /// <summary>An object by its path from a root ("Canvas/operatePanel/bottomBar"); inactive ones
        /// too. A segment "name[N]" is the N-th (from 0) object of that name, a plain name the first.</summary>
        public static GameObject Find(string path)
        {
            if (string.IsNullOrEmpty(path)) return null;
            GameObject go = null;
            foreach (var part in path.Split('/', StringSplitOptions.RemoveEmptyEntries))
            {
                string name = part;
                int n = 0, open = part.LastIndexOf('[');
                if (open > 0 && part.EndsWith("]") && int.TryParse(part.Substring(open + 1, part.Length - open - 2), out n)) name = part.Substring(0, open);
                var level = go == null ? roots : go.transform.children.ConvertAll(c => c.go);
                go = level.FindAll(g => !g.destroyed && g.name == name).ElementAtOrDefault(n);
                if (go == null) return null;
            }
            return go;
        }

        /// <summary>Mouse button 0 goes down during the next frame.</summary>
        public static void MouseDown()
        {
            mouseDownNext = true;
        }

        /// <summary>Input.GetKey(key) is true during the next frame.</summary>
        public static void KeyDown(KeyCode key)
        {
            keysNext.Add(key);
        }

        /// <summary>Calls the object's Button.onClick, as a tap does. Returns null when it did,
        /// else why not.</summary>
        public static string Click(GameObject go)
        {
            var b = go.GetComponent<Button>();
            if (b == null) return "it has no Button";
            if (!go.activeInHierarchy) return "it is not active";
            if (!b.enabled) return "its Button is disabled";
            if (!b.interactable) return "its Button is not interactable";
            b.onClick.Invoke();
            return null;
        }

        /// <summary>Calls OnPointerDown on the object's handlers (EventTrigger entries included);
        /// returns how many handlers, or -1 when the object is not active.</summary>
        public static int PointerDown(GameObject go)
        {
            return Pointer<IPointerDownHandler>(go, h => h.OnPointerDown(new PointerEventData()));
        }

        /// <summary>As PointerDown, for OnPointerUp.</summary>
        public static int PointerUp(GameObject go)
        {
            return Pointer<IPointerUpHandler>(go, h => h.OnPointerUp(new PointerEventData()));
        }

        static int Pointer<T>(GameObject go, Action<T> call) where T : class
        {
            if (!go.activeInHierarchy) return -1;
            int n = 0;
            foreach (var c in go.components.ToArray())
            {
                if (c.destroyed || !(c is T h) || (c is Behaviour bh && !bh.enabled)) continue;
                n++;
                Guard(() => call(h));
            }
            return n;
        }

        /// <summary>Sends OnApplicationPause(paused) to every behaviour on an active object.</summary>
        public static void SendPause(bool paused)
        {
            foreach (var mb in Snapshot())
            {
                if (!mb.destroyed && mb.awoken && mb.go.activeInHierarchy) Call(mb, "OnApplicationPause", paused);
            }
        }

        /// <summary>True once the application has quit (the host's quit or Application.Quit).</summary>
        public static bool HasQuit { get; private set; }

        /// <summary>Sends OnApplicationQuit to every behaviour on an active object, once; the
        /// session is over.</summary>
        public static void Quit()
        {
            if (HasQuit) return;
            HasQuit = true;
            // Only OnApplicationQuit is sent here. On quitting, Unity goes on to call OnDisable
            // and OnDestroy on every object, and nothing here does that.
            foreach (var mb in Snapshot())
            {
                if (!mb.destroyed && mb.awoken && mb.go.activeInHierarchy) Call(mb, "OnApplicationQuit");
            }
        }

        // ------------------------------------------------------------------ state

        sealed class LaterCall
        {
            public int frame;
            public Action action;
        }

        sealed class InvokeCall
        {
            public MonoBehaviour mb;
            public string method;
            public double due, rate;
        }

        const double Epsilon = 1e-4;

        internal static System.Random random = new System.Random();
        internal static double time;
        internal static bool mouseDownNow, mouseDownNext;
        internal static readonly HashSet<KeyCode> keysNow = new HashSet<KeyCode>(), keysNext = new HashSet<KeyCode>();
        static bool inFrame;
        static readonly List<GameObject> roots = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static MonoBehaviour[] snapshot;
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<InvokeCall> invokes = new List<InvokeCall>();
        static readonly List<LaterCall> later = new List<LaterCall>();
        static readonly List<KeyValuePair<Object, double>> pendingDestroys = new List<KeyValuePair<Object, double>>();
        static readonly List<AsyncOperation> asyncLoads = new List<AsyncOperation>();
        static string pendingScene;
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        static readonly Dictionary<Type, bool> framed = new Dictionary<Type, bool>();

        internal static double StepSeconds
        {
            // Each frame advances time by a fixed step here: 1/frameRate, or 0.02 s when no frame
            // rate is set. Unity measures the real time each frame took instead.
            get { return Application.frameRate > 0 ? 1.0 / Application.frameRate : 0.02; }
        }

        static MonoBehaviour[] Snapshot()
        {
            if (snapshot == null) snapshot = behaviours.ToArray();
            return snapshot;
        }

        // Lists of engine objects are searched by reference: a destroyed Object equals null and
        // every other destroyed one.
        static int IndexOfRef<T>(List<T> list, T item) where T : class
        {
            for (int i = 0; i < list.Count; i++)
            {
                if (ReferenceEquals(list[i], item)) return i;
            }
            return -1;
        }

        static bool RemoveRef<T>(List<T> list, T item) where T : class
        {
            int i = IndexOfRef(list, item);
            if (i >= 0) list.RemoveAt(i);
            return i >= 0;
        }

        internal static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Exceptions.Add(e);
            }
        }

        // ------------------------------------------------------------------ lifecycle

        /// <summary>A parameterless (or one-parameter) instance method by name, any visibility,
        /// declared on the behaviour's own type or a base.</summary>
        static MethodInfo FindMethod(Type type, string name, int parameters)
        {
            MethodInfo m;
            var key = (type, name, parameters);
            if (methods.TryGetValue(key, out m)) return m;
            for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (var candidate in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (candidate.Name == name && candidate.GetParameters().Length == parameters && !candidate.ContainsGenericParameters)
                    {
                        m = candidate;
                        break;
                    }
                }
                if (m != null) break;
            }
            methods[key] = m;
            return m;
        }

        static void Call(MonoBehaviour mb, string name, params object[] args)
        {
            var m = FindMethod(mb.GetType(), name, args.Length);
            if (m != null) CallMethod(mb, m, args);
        }

        static void CallMethod(MonoBehaviour mb, MethodInfo m, object[] args)
        {
            try
            {
                var r = m.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, args, null);
                // Any called message that returns an IEnumerator becomes a coroutine here, Update
                // and Invoke targets included. Unity runs Start as a coroutine this way but
                // reports an error for an Update written as one.
                if (r is IEnumerator e) StartCoroutine(mb, e);
            }
            catch (Exception e)
            {
                Exceptions.Add(e);
            }
        }

        internal static Component CreateComponent(GameObject go, Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = go;
            go.components.Add(c);
            return c;
        }

        internal static Component AddComponent(GameObject go, Type type)
        {
            var c = CreateComponent(go, type);
            if (go.inScene && c is MonoBehaviour mb)
            {
                Register(mb);
                if (go.activeInHierarchy) AwakeAndEnable(mb);
            }
            return c;
        }

        /// <summary>Only behaviours with a per-frame or application message are kept in the
        /// frame loop's list (UI stand-ins have none).</summary>
        static void Register(MonoBehaviour mb)
        {
            bool listed;
            var type = mb.GetType();
            if (!framed.TryGetValue(type, out listed))
            {
                listed = false;
                foreach (var name in new[] { "Start", "Update", "OnGUI", "OnApplicationQuit" }) listed |= FindMethod(type, name, 0) != null;
                listed |= FindMethod(type, "OnApplicationPause", 1) != null;
                framed[type] = listed;
            }
            if (!listed) return;
            behaviours.Add(mb);
            snapshot = null;
        }

        static void AwakeAndEnable(MonoBehaviour mb)
        {
            if (!mb.awoken)
            {
                mb.awoken = true;
                Call(mb, "Awake");
            }
            if (!mb.destroyed && mb.enabled && !mb.enableCalled && mb.go.activeInHierarchy)
            {
                mb.enableCalled = true;
                Call(mb, "OnEnable");
            }
        }

        /// <summary>Awake and OnEnable for an object that has just become active in the
        /// hierarchy, then for its active children, parents first.</summary>
        static void Activate(GameObject go)
        {
            foreach (var c in go.components.ToArray())
            {
                if (!go.activeInHierarchy) return;
                if (c is MonoBehaviour mb && !mb.destroyed) AwakeAndEnable(mb);
            }
            foreach (var child in go.transform.children.ToArray())
            {
                if (!go.activeInHierarchy) return;
                if (child.go.activeInHierarchy) Activate(child.go);
            }
        }

        /// <summary>OnDisable for an object (and its children) that has just stopped being
        /// active in the hierarchy; its coroutines stop.</summary>
        static void Deactivate(GameObject go)
        {
            foreach (var c in go.components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || mb.destroyed) continue;
                StopAllCoroutines(mb);
                if (mb.enableCalled)
                {
                    mb.enableCalled = false;
                    Call(mb, "OnDisable");
                }
            }
            foreach (var child in go.transform.children.ToArray())
            {
                if (child.go.activeSelfValue) Deactivate(child.go);
            }
        }

        internal static void SetActive(GameObject go, bool value)
        {
            if (go.activeSelfValue == value) return;
            bool was = go.activeInHierarchy;
            go.activeSelfValue = value;
            bool now = go.activeInHierarchy;
            if (!was && now) Activate(go);
            else if (was && !now) Deactivate(go);
        }

        internal static void EnabledChanged(MonoBehaviour mb)
        {
            if (mb.destroyed || !mb.go.inScene || !mb.go.activeInHierarchy || !mb.awoken) return;
            if (mb.enabled && !mb.enableCalled)
            {
                mb.enableCalled = true;
                Call(mb, "OnEnable");
            }
            else if (!mb.enabled && mb.enableCalled)
            {
                mb.enableCalled = false;
                Call(mb, "OnDisable");
            }
        }

        /// <summary>Marks the object and its children as part of the running scene and
        /// registers their behaviours.</summary>
        static void AttachToScene(GameObject go)
        {
            go.inScene = true;
            foreach (var c in go.components)
            {
                if (c is MonoBehaviour mb) Register(mb);
            }
            foreach (var child in go.transform.children) AttachToScene(child.go);
        }

        // ------------------------------------------------------------------ coroutines

        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine)
        {
            var c = new Coroutine { owner = mb, routine = routine };
            if (mb.destroyed || !mb.go.activeInHierarchy)
            {
                Exceptions.Add(new InvalidOperationException("Coroutine couldn't be started because the game object '" + mb.go.name + "' is inactive!"));
                c.done = true;
                return c;
            }
            coroutines.Add(c);
            Advance(c);
            return c;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour mb, string methodName, object value)
        {
            var m = FindMethod(mb.GetType(), methodName, 1);
            if (m == null)
            {
                Exceptions.Add(new MissingMethodException(mb.GetType().Name, methodName));
                return new Coroutine { done = true };
            }
            var routine = m.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, new[] { value }, null) as IEnumerator;
            return StartCoroutine(mb, routine);
        }

        internal static void StopAllCoroutines(MonoBehaviour mb)
        {
            foreach (var c in coroutines)
            {
                if (ReferenceEquals(c.owner, mb)) c.done = true;
            }
        }

        /// <summary>Runs the coroutine to its next yield and notes what it waits for.</summary>
        static void Advance(Coroutine c)
        {
            bool more;
            try
            {
                more = c.routine.MoveNext();
            }
            catch (Exception e)
            {
                Exceptions.Add(e);
                more = false;
            }
            if (!more || c.done)
            {
                c.done = true;
                return;
            }
            var y = c.routine.Current;
            c.waitFrame = Frame;
            if (y is WaitForSeconds w) c.waitUntil = time + w.seconds;
            else if (y is WaitForEndOfFrame && !inFrame) c.waitFrame = Frame + 1;
            c.waitFor = y;
        }

        static bool Ready(Coroutine c, bool endOfFrame)
        {
            var y = c.waitFor;
            if (y is WaitForEndOfFrame) return endOfFrame && Frame >= c.waitFrame;
            if (endOfFrame) return false;
            if (y is WaitForSeconds) return Frame > c.waitFrame && time >= c.waitUntil - Epsilon;
            if (y is WWW www)
            {
                www.WaitDone();
                return Frame > c.waitFrame;
            }
            // Any other yielded value, including a started Coroutine or an AsyncOperation, waits
            // only one frame here. Unity waits until the yielded coroutine or load has finished.
            return Frame > c.waitFrame;
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var c in coroutines.ToArray())
            {
                if (!c.done && Ready(c, endOfFrame)) Advance(c);
            }
            coroutines.RemoveAll(c => c.done);
        }

        // ------------------------------------------------------------------ Invoke and Later

        internal static void Invoke(MonoBehaviour mb, string method, float delay, float rate)
        {
            invokes.Add(new InvokeCall { mb = mb, method = method, due = time + delay, rate = rate });
        }

        internal static void CancelInvoke(MonoBehaviour mb, string method)
        {
            invokes.RemoveAll(i => ReferenceEquals(i.mb, mb) && i.method == method);
        }

        /// <summary>Due Invokes are called, on an inactive object too, as in Unity; only CancelInvoke
        /// or destroying the behaviour ends them.</summary>
        static void RunInvokes()
        {
            foreach (var call in invokes.ToArray())
            {
                if (!invokes.Contains(call)) continue;
                if (call.mb.destroyed)
                {
                    invokes.Remove(call);
                    continue;
                }
                if (time < call.due - Epsilon) continue;
                if (call.rate < 0) invokes.Remove(call);
                else
                {
                    call.due += call.rate;
                    if (call.due < time) call.due = time + call.rate;
                }
                var m = FindMethod(call.mb.GetType(), call.method, 0);
                if (m != null) CallMethod(call.mb, m, Array.Empty<object>());
                else Exceptions.Add(new MissingMethodException("Trying to Invoke method: " + call.mb.GetType().Name + "." + call.method + " couldn't be called."));
            }
        }

        static void RunLater()
        {
            foreach (var l in later.ToArray())
            {
                if (l.frame > Frame) continue;
                later.Remove(l);
                Guard(l.action);
            }
        }

        // ------------------------------------------------------------------ objects

        internal static void Destroy(Object obj, double delay)
        {
            if (obj == null) return;
            pendingDestroys.Add(new KeyValuePair<Object, double>(obj, time + delay));
        }

        static void RunDestroys()
        {
            foreach (var p in pendingDestroys.ToArray())
            {
                if (time < p.Value - Epsilon) continue;
                pendingDestroys.RemoveAll(q => ReferenceEquals(q.Key, p.Key) && q.Value == p.Value);
                DestroyNow(p.Key);
            }
        }

        static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                if (!go.inScene) return;
                if (go.activeInHierarchy) Deactivate(go);
                CallOnDestroy(go);
                var parent = go.transform.parentValue;
                if (parent != null) RemoveRef(parent.children, go.transform);
                else RemoveRef(roots, go);
                MarkDestroyed(go);
            }
            else if (obj is Component c)
            {
                if (!c.go.inScene) return;
                if (c is MonoBehaviour mb)
                {
                    StopAllCoroutines(mb);
                    if (mb.enableCalled)
                    {
                        mb.enableCalled = false;
                        Call(mb, "OnDisable");
                    }
                    if (mb.awoken) Call(mb, "OnDestroy");
                    RemoveRef(behaviours, mb);
                    snapshot = null;
                    invokes.RemoveAll(i => ReferenceEquals(i.mb, mb));
                }
                RemoveRef(c.go.components, c);
                c.destroyed = true;
            }
        }

        static void CallOnDestroy(GameObject go)
        {
            foreach (var c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed) Call(mb, "OnDestroy");
            }
            foreach (var child in go.transform.children.ToArray()) CallOnDestroy(child.go);
        }

        static void MarkDestroyed(GameObject go)
        {
            go.destroyed = true;
            foreach (var c in go.components)
            {
                c.destroyed = true;
                if (c is MonoBehaviour mb)
                {
                    StopAllCoroutines(mb);
                    if (RemoveRef(behaviours, mb)) snapshot = null;
                    invokes.RemoveAll(i => ReferenceEquals(i.mb, mb));
                }
            }
            foreach (var child in go.transform.children) MarkDestroyed(child.go);
        }

        /// <summary>
        /// Passing a Component throws an InvalidCastException here, while Unity keeps that
        /// component's GameObject alive across loads.
        /// </summary>
        internal static void DontDestroyOnLoad(Object target)
        {
            ((GameObject)target).dontDestroyOnLoad = true;
        }

        static IEnumerable<GameObject> AllObjects()
        {
            var stack = new Stack<GameObject>();
            for (int i = roots.Count - 1; i >= 0; i--) stack.Push(roots[i]);
            while (stack.Count > 0)
            {
                var go = stack.Pop();
                yield return go;
                var children = go.transform.children;
                for (int i = children.Count - 1; i >= 0; i--) stack.Push(children[i].go);
            }
        }

        internal static T FindObjectOfType<T>() where T : Object
        {
            foreach (var go in AllObjects())
            {
                if (!go.activeInHierarchy) continue;
                foreach (var c in go.components)
                {
                    if (!c.destroyed && c is T t) return t;
                }
            }
            return null;
        }

        internal static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (var go in AllObjects())
            {
                // A tag that is not defined gives null in this stub, unlike Unity, which throws
                // for an undefined tag.
                if (go.tag == tag && go.activeInHierarchy) return go;
            }
            return null;
        }

        internal static Camera MainCamera()
        {
            foreach (var go in AllObjects())
            {
                if (go.tag != "MainCamera" || !go.activeInHierarchy) continue;
                var cam = go.GetComponent<Camera>();
                if (cam != null && cam.enabled) return cam;
            }
            return null;
        }

        /// <summary>
        /// For a root transform, parentValue is null, so this and SetSiblingIndex throw a
        /// NullReferenceException here. Unity orders root objects among the scene's roots.
        /// </summary>
        internal static int GetSiblingIndex(Transform t)
        {
            return IndexOfRef(t.parentValue.children, t);
        }

        internal static void SetSiblingIndex(Transform t, int index)
        {
            var list = t.parentValue.children;
            RemoveRef(list, t);
            list.Insert(Math.Max(0, Math.Min(index, list.Count)), t);
        }

        // ------------------------------------------------------------------ Instantiate

        /// <summary>
        /// Clones the object's hierarchy with its components under parent, copying
        /// each component's serialized fields (public or [SerializeField]); references to objects
        /// inside the cloned hierarchy point to their clones. An active clone in the scene gets
        /// Awake and OnEnable at once. Returns the clone, or its counterpart of a component.
        /// </summary>
        internal static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.go;
            if (source == null) throw new ArgumentException("Cannot instantiate a " + original.GetType().Name);
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var clone = CloneTree(source, map);
            clone.name = source.name + "(Clone)";
            foreach (var pair in map)
            {
                if (pair.Key is Component from && !(from is Transform)) CopyFields(from, (Component)pair.Value, map);
            }
            // A null parent throws a NullReferenceException here, while Unity's Instantiate
            // accepts null and places the clone at the scene root.
            clone.transform.parentValue = parent;
            parent.children.Add(clone.transform);
            if (parent.go.inScene) AttachToScene(clone);
            if (clone.activeInHierarchy) Activate(clone);
            return (T)map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var clone = new GameObject(source.name);
            clone.activeSelfValue = source.activeSelfValue;
            clone.tag = source.tag;
            map[source] = clone;
            foreach (var c in source.components)
            {
                if (c.destroyed) continue;
                if (c is Transform t)
                {
                    var ct = clone.transform;
                    ct.localPosition = t.localPosition;
                    ct.localEulerAnglesValue = t.localEulerAnglesValue;
                    ct.localScaleValue = t.localScaleValue;
                    ((RectTransform)ct).sizeDelta = ((RectTransform)t).sizeDelta;
                    map[t] = ct;
                }
                else map[c] = CreateComponent(clone, c.GetType());
            }
            foreach (var child in source.transform.children)
            {
                var cc = CloneTree(child.go, map);
                cc.transform.parentValue = clone.transform;
                clone.transform.children.Add(cc.transform);
            }
            return clone;
        }

        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            for (var t = from.GetType(); t != typeof(Component); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!(f.IsPublic || f.IsDefined(typeof(SerializeField), false)) || !Copyable(f.FieldType)) continue;
                    f.SetValue(to, Remap(f.GetValue(from), map));
                }
            }
        }

        static bool Copyable(Type type)
        {
            if (type.IsValueType || type == typeof(string) || typeof(Object).IsAssignableFrom(type)) return true;
            if (type.IsArray) return Copyable(type.GetElementType());
            // Fields of other reference types, [Serializable] classes included, are not copied, so
            // the clone keeps whatever its constructor set. Unity copies serializable class fields
            // into the clone.
            return type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) && Copyable(type.GetGenericArguments()[0]);
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o)
            {
                Object mapped;
                return map.TryGetValue(o, out mapped) ? mapped : o;
            }
            if (value is Array array)
            {
                var copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(Remap(array.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (var item in list) copy.Add(Remap(item, map));
                return copy;
            }
            return value;
        }

        // ------------------------------------------------------------------ scenes

        internal static void RequestScene(string name)
        {
            pendingScene = name;
        }

        internal static AsyncOperation RequestSceneAsync(string name)
        {
            var op = new AsyncOperation { sceneName = name, requestFrame = Frame };
            asyncLoads.Add(op);
            return op;
        }

        static void RunSceneLoads()
        {
            if (pendingScene != null)
            {
                var name = pendingScene;
                pendingScene = null;
                SwitchScene(name);
            }
            foreach (var op in asyncLoads.ToArray())
            {
                if (op.progressValue < 0.9f)
                {
                    if (Frame > op.requestFrame)
                    {
                        op.progressValue = 0.9f;
                        op.readyFrame = Frame;
                    }
                }
                else if (op.allowSceneActivation && Frame > op.readyFrame)
                {
                    asyncLoads.Remove(op);
                    SwitchScene(op.sceneName);
                    op.progressValue = 1;
                }
            }
        }

        static void SwitchScene(string name)
        {
            List<GameObject> loaded;
            try
            {
                var file = Path.Combine(AssetsRoot, "Scenes", name + ".layout");
                if (!File.Exists(file)) throw new FileNotFoundException("Scene '" + name + "' couldn't be loaded: no " + name + ".layout");
                loaded = Layout.Load(file);
            }
            catch (Exception e)
            {
                Exceptions.Add(e);
                return;
            }
            foreach (var r in roots.ToArray())
            {
                if (!r.dontDestroyOnLoad) DestroyNow(r);
            }
            SceneName = name;
            foreach (var r in loaded)
            {
                roots.Add(r);
                AttachToScene(r);
            }
            foreach (var r in loaded)
            {
                if (r.activeInHierarchy) Activate(r);
            }
        }
    }
}
