// Stand-in for the Unity player loop: the host-facing Engine class (frames, life cycle messages, coroutines,
// Destroy, Instantiate cloning, scene loading, screen dump) and UnityEngine.SceneManagement.SceneManager.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class Engine
    {
        public const float FrameTime = 1f / 60f;
        const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        const double Eps = 1e-6;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> comps = new List<Component>();
        internal static readonly Dictionary<string, List<Object>> resources = new Dictionary<string, List<Object>>();
        internal static double now;
        internal static string sceneName = "";
        static readonly List<Coroutine> routines = new List<Coroutine>();
        static readonly List<Component> pending = new List<Component>();
        static readonly List<Object> doomed = new List<Object>();
        static readonly List<Action> later = new List<Action>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly Dictionary<(Type, string, bool), MethodInfo> methods = new Dictionary<(Type, string, bool), MethodInfo>();
        static readonly MethodInfo memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
        static string sceneToLoad;
        static int depth, fixedSteps;
        static bool nextTap, nextBack;

        public static List<string> Transcript { get; } = new List<string>();
        public static bool QuitRequested { get; internal set; }
        public static int ScenesLoaded { get; private set; }
        public static IEnumerable<GameObject> AllGameObjects => objects.ToArray();

        public static void Print(string line)
        {
            Console.WriteLine(line);
            Transcript.Add(line);
        }

        public static void NewWorld(int seed = 1, bool restart = false)
        {
            objects.ForEach(g => g.destroyed = true);
            comps.ForEach(c => c.destroyed = true);
            objects.Clear();
            comps.Clear();
            routines.Clear();
            pending.Clear();
            doomed.Clear();
            later.Clear();
            resources.Clear();
            sceneToLoad = null;
            sceneName = "";
            depth = fixedSteps = Time.frameCount = 0;
            now = 0;
            Time.deltaTime = FrameTime;
            nextTap = nextBack = Input.tap = Input.back = QuitRequested = false;
            Physics2D.touching.Clear();
            Random.InitState(seed);
            Transcript.Clear();
            PlayerPrefs.Reset(restart);
            Tapdaq.AdManager.Reset();
            UnitySocial.Service.Reset();
        }

        public static void RegisterScene(string name, Action build) => scenes[name] = build;

        public static void RegisterResource(string path, Object asset)
        {
            if (!resources.TryGetValue(path, out List<Object> list))
            {
                resources[path] = list = new List<Object>();
            }
            list.Add(asset);
        }

        public static void Build(Action build)
        {
            depth++;
            try
            {
                build();
            }
            finally
            {
                EndBuild();
            }
        }

        static void EndBuild()
        {
            if (--depth > 0)
            {
                return;
            }
            while (pending.Count > 0)
            {
                Component c = pending[0];
                pending.RemoveAt(0);
                c.pending = false;
                Refresh(c);
            }
        }

        public static void Later(Action action) => later.Add(action);
        public static void Tap() => nextTap = true;
        public static void Back() => nextBack = true;

        public static void Run(float seconds)
        {
            double end = now + seconds - Eps;
            while (now < end && !QuitRequested)
            {
                Frame();
            }
        }

        public static void Frame()
        {
            Action[] actions = later.ToArray();
            later.Clear();
            foreach (Action a in actions)
            {
                try
                {
                    a();
                }
                catch (Exception e)
                {
                    LogException(e);
                }
            }
            Time.frameCount++;
            // Each frame advances time by exactly 1/60 second, taken from the frame count, unlike
            // Unity's measured, varying frame times.
            now = Time.frameCount / 60.0;
            while ((fixedSteps + 1) * 0.02 <= now + Eps)
            {
                ++fixedSteps;
                Time.deltaTime = Time.fixedDeltaTime;
                StartPending();
                ForEach("FixedUpdate");
                Physics2D.Step();
                Resume(true);
            }
            Time.deltaTime = FrameTime;
            Input.tap = nextTap;
            Input.back = nextBack;
            nextTap = nextBack = false;
            StartPending();
            ForEach("Update");
            Resume(false);
            ForEach("LateUpdate");
            EndOfFrame();
            Input.tap = Input.back = false;
        }

        static void EndOfFrame()
        {
            var due = doomed.ToList();
            doomed.Clear();
            due.ForEach(DestroyNow);
            if (sceneToLoad != null)
            {
                string scene = sceneToLoad;
                sceneToLoad = null;
                foreach (GameObject g in objects.Where(g => g.transform.parentT is null && !g.keep).ToList())
                {
                    DestroyNow(g);
                }
                sceneName = scene;
                ScenesLoaded++;
                Build(scenes[scene]);
            }
        }

        internal static void LoadScene(string name)
        {
            if (scenes.ContainsKey(name))
            {
                sceneToLoad = name;
            }
            else
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
            }
        }

        public static void ApplicationPause(bool paused)
        {
            foreach (Component c in comps.ToArray())
            {
                if (c.Alive)
                {
                    Call(c, "OnApplicationPause", paused, true);
                }
            }
        }

        // ---- life cycle ----

        internal static void Attach(GameObject g, Component c)
        {
            c.go = g;
            g.comps.Add(c);
            comps.Add(c);
            if (depth > 0)
            {
                c.pending = true;
                pending.Add(c);
            }
            else
            {
                Refresh(c);
            }
        }

        // Brings a component's Awake/OnEnable/OnDisable state in line with its object and enabled flag.
        internal static void Refresh(Component c)
        {
            if (!c.Alive || (depth > 0 && c.pending))
            {
                return;
            }
            bool on = c.go.activeInHierarchy;
            if (on && !c.awoken)
            {
                c.awoken = true;
                Call(c, "Awake");
                on = c.Alive && c.go.activeInHierarchy;
            }
            bool want = on && (c is not Behaviour b || b.enabled);
            if (want && !c.live)
            {
                c.live = true;
                Call(c, "OnEnable");
            }
            else if (!want && c.live)
            {
                c.live = false;
                Call(c, "OnDisable");
            }
            if (!on)
            {
                StopCoroutines(c);
            }
        }

        internal static void RefreshTree(GameObject g)
        {
            foreach (GameObject x in Tree(g))
            {
                foreach (Component c in x.comps.ToArray())
                {
                    Refresh(c);
                }
            }
        }

        static void StartPending()
        {
            foreach (Component c in comps.ToArray())
            {
                if (c is MonoBehaviour && c.live && !c.started && c.Alive)
                {
                    c.started = true;
                    Call(c, "Start");
                }
            }
        }

        static void ForEach(string message)
        {
            foreach (Component c in comps.ToArray())
            {
                if (c is MonoBehaviour && c.live && c.started && c.Alive)
                {
                    Call(c, message);
                }
            }
        }

        // Message lookup: most-derived declaration on the runtime type, searched up to MonoBehaviour.
        static MethodInfo Method(Type type, string name, bool hasArg)
        {
            if (methods.TryGetValue((type, name, hasArg), out MethodInfo m))
            {
                return m;
            }
            for (Type t = type; m == null && typeof(MonoBehaviour).IsAssignableFrom(t) && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                m = t.GetMethods(Members).FirstOrDefault(x => x.Name == name && x.GetParameters().Length == (hasArg ? 1 : 0));
            }
            return methods[(type, name, hasArg)] = m;
        }

        static object Call(Component c, string name, object arg = null, bool hasArg = false)
        {
            MethodInfo m = Method(c.GetType(), name, hasArg);
            try
            {
                return m?.Invoke(c, hasArg ? new[] { arg } : null);
            }
            catch (TargetInvocationException e)
            {
                LogException(e.InnerException);
                return null;
            }
        }

        static void LogException(Exception e)
        {
            Print(e.GetType().Name + ": " + e.Message);
            Console.Error.WriteLine(e);
        }

        internal static void Send(GameObject g, string name, object arg)
        {
            if (g.activeInHierarchy)
            {
                foreach (Component c in g.comps.ToArray())
                {
                    Call(c, name, arg, arg != null);
                }
            }
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null)
            {
                return null;
            }
            if (!owner.Alive || !owner.go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner, routine = routine };
            routines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutines(Component owner)
        {
            foreach (Coroutine co in routines)
            {
                if (ReferenceEquals(co.owner, owner))
                {
                    co.done = true;
                }
            }
        }

        static void Step(Coroutine co)
        {
            bool more;
            try
            {
                more = co.routine.MoveNext();
            }
            catch (Exception e)
            {
                LogException(e);
                co.done = true;
                return;
            }
            if (!more)
            {
                co.done = true;
            }
            if (co.done)
            {
                return;
            }
            co.wait = co.routine.Current;
            co.frame = Time.frameCount;
            co.due = now + (co.wait is WaitForSeconds w ? w.seconds : 0);
        }

        static void Resume(bool fixedStep)
        {
            foreach (Coroutine co in routines.ToArray())
            {
                if (co.done)
                {
                    continue;
                }
                // Any yielded value other than WaitForSeconds or WaitForFixedUpdate, including a
                // Coroutine or an IEnumerator, waits just one frame here. Unity waits for a
                // yielded coroutine or enumerator to finish.
                bool ready = co.wait is WaitForFixedUpdate ? fixedStep : !fixedStep && Time.frameCount > co.frame && now + Eps >= co.due;
                if (ready)
                {
                    Step(co);
                }
            }
            routines.RemoveAll(co => co.done);
        }

        // ---- Destroy ----

        internal static void DestroyLater(Object obj)
        {
            if (obj is not null)
            {
                doomed.Add(obj);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.destroyed)
            {
                return;
            }
            if (obj is GameObject g)
            {
                List<GameObject> tree = Tree(g);
                Finish(tree.SelectMany(x => x.comps).ToList());
                tree.ForEach(x => x.destroyed = true);
                g.transform.parentT?.children.Remove(g.transform);
                objects.RemoveAll(x => x.destroyed);
            }
            else if (obj is Component c && c is not Transform)
            {
                Finish(new List<Component> { c });
                c.go.comps.Remove(c);
            }
        }

        static void Finish(List<Component> list)
        {
            foreach (Component c in list.Where(c => c.live))
            {
                c.live = false;
                Call(c, "OnDisable");
            }
            foreach (Component c in list)
            {
                StopCoroutines(c);
                if (c.awoken)
                {
                    Call(c, "OnDestroy");
                }
            }
            list.ForEach(c => c.destroyed = true);
            comps.RemoveAll(c => c.destroyed);
        }

        // ---- Instantiate ----

        internal static T Clone<T>(T original, Transform parent, Vector3 position, Quaternion rotation) where T : Object
        {
            GameObject src = original as GameObject;
            // Only a GameObject can be cloned here, and passing a component throws. Unity's
            // Instantiate clones the component's GameObject and returns the copied component.
            if (!src)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var sources = new List<Component>();
            // When Clone runs inside an outer Build, its components' Awake and OnEnable wait for
            // that build to end, while Unity runs them before Instantiate returns.
            depth++;
            try
            {
                GameObject root = CloneTree(src, map, sources);
                foreach (Component c in sources)
                {
                    CopyFields(c, (Component)map[c], map);
                }
                root.name = src.name + "(Clone)";
                Transform t = root.transform;
                if (parent is not null)
                {
                    t.SetParent(parent, false);
                }
                else
                {
                    t.position = position;
                    t.rotation = rotation;
                }
            }
            finally
            {
                EndBuild();
            }
            return (T)map[src];
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map, List<Component> sources)
        {
            var g = new GameObject(src.name, src.transform.GetType()) { tag = src.tag, active = src.active };
            Transform st = src.transform, t = g.transform;
            map[src] = g;
            map[st] = t;
            t.localPosition = st.localPosition;
            t.localRotation = st.localRotation;
            t.localScale = st.localScale;
            foreach (Component c in src.comps.Where(c => c is not Transform))
            {
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                Attach(g, copy);
                map[c] = copy;
                sources.Add(c);
            }
            foreach (Transform child in st.children.ToArray())
            {
                CloneTree(child.gameObject, map, sources).transform.SetParent(t, false);
            }
            return g;
        }

        static IEnumerable<FieldInfo> Fields(Type type)
        {
            for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(Members))
                {
                    if (!f.IsDefined(typeof(NonSerializedAttribute), false) && !typeof(Delegate).IsAssignableFrom(f.FieldType))
                    {
                        yield return f;
                    }
                }
            }
        }

        // Game types: public and [SerializeField] fields; engine stand-in types: all but bookkeeping ([NonSerialized]).
        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            Assembly stubs = typeof(Engine).Assembly;
            foreach (FieldInfo f in Fields(from.GetType()))
            {
                bool stub = f.DeclaringType.Assembly == stubs;
                if (stub || (!f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField)))))
                {
                    f.SetValue(to, Copy(f.GetValue(from), map, stub));
                }
            }
        }

        // Objects in the cloned tree are remapped; lists are new; other class values of
        // engine stand-in types (UnityEvents) are copied one level deep, those of game types are shared.
        static object Copy(object v, Dictionary<Object, Object> map, bool deep)
        {
            switch (v)
            {
                case null:
                case string _:
                case Delegate _:
                    return v;
                case Object o:
                    return map.TryGetValue(o, out Object r) ? r : o;
                case IList l when v.GetType().IsGenericType:
                    var nl = (IList)Activator.CreateInstance(v.GetType());
                    foreach (object e in l)
                    {
                        nl.Add(Copy(e, map, false));
                    }
                    return nl;
            }
            // Class values declared in game types arrive with deep false and are shared by
            // original and clone, while Unity gives a clone its own copy of each serialized plain
            // class field.
            if (!deep || v.GetType().IsValueType)
            {
                return v;
            }
            object c = memberwiseClone.Invoke(v, null);
            foreach (FieldInfo f in Fields(v.GetType()))
            {
                f.SetValue(c, Copy(f.GetValue(c), map, false));
            }
            return c;
        }

        // ---- queries ----

        internal static List<GameObject> Tree(GameObject g)
        {
            var list = new List<GameObject> { g };
            for (int i = 0; i < list.Count; i++)
            {
                list.InsertRange(i + 1, list[i].transform.children.Select(t => t.gameObject));
            }
            return list;
        }

        internal static string PathOf(GameObject g) =>
            g.transform.parentT is null ? g.name : PathOf(g.transform.parentT.gameObject) + "/" + g.name;

        public static string ScreenDump()
        {
            var lines = new List<string>();
            foreach (GameObject root in objects.Where(g => g.transform.parentT is null).ToList())
            {
                foreach (GameObject g in Tree(root).Where(g => g.activeInHierarchy))
                {
                    var parts = new List<(int rank, string text)>();
                    foreach (Component c in g.comps)
                    {
                        if (c is Behaviour b && !b.enabled || c is Renderer r && !r.enabled)
                        {
                            continue;
                        }
                        switch (c)
                        {
                            case Text t: parts.Add((0, Quote(t.text))); break;
                            case TMPro.TextMeshProUGUI t: parts.Add((0, Quote(t.text))); break;
                            case InputField f: parts.Add((0, Quote(f.text))); break;
                            case Image i: parts.Add((1, "sprite=" + (i.sprite ? i.sprite.name : "none") + (i.color == Color.white ? "" : " color=" + i.color))); break;
                            case SpriteRenderer s: parts.Add((1, "sprite=" + (s.sprite ? s.sprite.name : "none"))); break;
                            case Button _: parts.Add((2, "[button]")); break;
                        }
                    }
                    if (parts.Count > 0)
                    {
                        lines.Add(PathOf(g) + ": " + string.Join(" ", parts.OrderBy(p => p.rank).Select(p => p.text)));
                    }
                }
            }
            return string.Join("\n", lines);
        }

        static string Quote(string s) => "text=\"" + (s ?? "").Replace("\n", "\\n") + "\"";
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        public static void LoadScene(string sceneName) => Engine.LoadScene(sceneName);
        public static Scene GetActiveScene() => new Scene { name = Engine.sceneName };
    }
}
