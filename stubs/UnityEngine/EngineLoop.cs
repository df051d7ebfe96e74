// Stand-in for UnityEngine: the frame loop, scene loading, lifecycle calls, coroutines, Instantiate, Destroy and Find.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>What the host drives: scenes, frames and a clean slate between runs.</summary>
    public static class EngineLoop
    {
        /// <summary>Simulated seconds per frame (unscaled).</summary>
        public static float FrameTime = 1f / 60f;

        /// <summary>Scene name -> builder that creates the scene's objects.</summary>
        public static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();

        /// <summary>
        /// While true, new GameObjects (with their children and components) are assets: no
        /// lifecycle, not in the scene, not found by Find/FindObjectOfType. Instantiate clones
        /// them into the scene.
        /// </summary>
        public static bool AssetMode;

        /// <summary>Loads a scene at once (what Application.LoadLevel does at the end of a frame).</summary>
        public static void LoadScene(string name) => Scene.Load(name);

        /// <summary>One frame.</summary>
        public static void Step() => Scene.Step();

        /// <summary>Steps for that many unscaled simulated seconds.</summary>
        public static void Run(float seconds)
        {
            int frames = (int)Math.Ceiling(seconds / FrameTime - 1e-4);
            for (int i = 0; i < frames; i++) Step();
        }

        /// <summary>Steps until the condition holds (checked before each step) or time runs out.</summary>
        public static bool RunUntil(Func<bool> condition, float maxSeconds)
        {
            double elapsed = 0;
            while (!condition())
            {
                if (elapsed >= maxSeconds - 1e-6) return condition();
                Step();
                elapsed += FrameTime;
            }
            return true;
        }

        /// <summary>
        /// Destroys every scene object (DontDestroyOnLoad ones too) and clears pending loads,
        /// Resources, PlayerPrefs, input, time and coroutines. Scenes are kept.
        /// </summary>
        public static void Reset() => Scene.Reset();
    }

    internal static class Scene
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Collider2D> colliders2D = new List<Collider2D>();
        internal static readonly List<Collider> colliders3D = new List<Collider>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(Object target, double due)> pendingDestroys = new List<(Object, double)>();
        static readonly List<Component> deferredAwake = new List<Component>();
        static bool building;
        static string pendingLevel;

        // ---- frame -------------------------------------------------------------------------

        internal static void Step()
        {
            Time.BeginFrame(EngineLoop.FrameTime);
            Input.BeginFrame();

            for (int i = 0; i < behaviours.Count; i++)
            {
                var b = behaviours[i];
                if (b.destroyed || b.startCalled || !b.enabledState) continue;
                b.startCalled = true;
                var start = Lifecycle.Of(b).Start;
                if (start != null && Call(start, b) is IEnumerator routine) StartCoroutine(b, routine, "Start");
            }

            RunPhase(l => l.Update);
            ResumeCoroutines();
            // 2D physics is stepped once per frame, after Update and the coroutines, unlike Unity,
            // which runs physics on its fixed timestep before Update.
            Physics2D.StepCollisions();
            Physics2D.StepTriggers();
            EndOfFrame();
        }

        static void RunPhase(Func<Lifecycle, MethodInfo> pick)
        {
            int count = behaviours.Count;
            for (int i = 0; i < count; i++)
            {
                var b = behaviours[i];
                if (b.destroyed || !b.enabledState || !b.startCalled) continue;
                var method = pick(Lifecycle.Of(b));
                if (method != null) Call(method, b);
            }
        }

        static void EndOfFrame()
        {
            for (int i = 0; i < pendingDestroys.Count; i++)
            {
                var (target, due) = pendingDestroys[i];
                if (due > Time.timeD + 1e-6) continue;
                pendingDestroys.RemoveAt(i--);
                DestroyNow(target);
            }
            Compact();
            if (pendingLevel != null)
            {
                string level = pendingLevel;
                pendingLevel = null;
                Load(level);
            }
        }

        static void Compact()
        {
            objects.RemoveAll(o => o.destroyed);
            behaviours.RemoveAll(b => b.destroyed);
            colliders2D.RemoveAll(c => c.destroyed);
            colliders3D.RemoveAll(c => c.destroyed);
            coroutines.RemoveAll(c => c.done);
            pendingDestroys.RemoveAll(p => p.target.destroyed);
        }

        // ---- scenes ------------------------------------------------------------------------

        internal static void RequestLoad(string name) => pendingLevel = name;

        internal static void Load(string name)
        {
            if (!EngineLoop.Scenes.TryGetValue(name, out Action builder))
            {
                Debug.LogError("Level '" + name + "' couldn't be loaded because it is not in the scene table");
                return;
            }
            foreach (var go in objects.ToArray())
                if (!go.destroyed && go.transform.parentTransform == null && !go.dontDestroyOnLoad) DestroyNow(go);
            Compact();

            Application.loadedLevelName = name;
            Time.levelD = 0;
            building = true;
            try
            {
                builder();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            finally
            {
                building = false;
            }
            // Every object of the scene exists now; wake them in the order they were added.
            var waiting = deferredAwake.ToArray();
            deferredAwake.Clear();
            foreach (var c in waiting) Refresh(c);
        }

        internal static void Reset()
        {
            foreach (var go in objects.ToArray())
                if (!go.destroyed && go.transform.parentTransform == null) DestroyNow(go);
            objects.Clear();
            behaviours.Clear();
            colliders2D.Clear();
            colliders3D.Clear();
            coroutines.Clear();
            pendingDestroys.Clear();
            deferredAwake.Clear();
            building = false;
            pendingLevel = null;
            EngineLoop.AssetMode = false;
            Application.loadedLevelName = "";
            Resources.Clear();
            PlayerPrefs.DeleteAll();
            Input.Reset();
            Time.Reset();
            Physics2D.ResetContacts();
        }

        // ---- registration and lifecycle ----------------------------------------------------

        /// <summary>Puts an object and its descendants into the scene, then wakes the active ones.</summary>
        internal static void AddHierarchy(GameObject root)
        {
            var all = new List<GameObject>();
            Collect(root, all);
            foreach (var go in all)
            {
                go.inScene = true;
                objects.Add(go);
                foreach (var c in go.components) Register(c);
            }
            foreach (var go in all)
                foreach (var c in go.components.ToArray()) Wake(c);
        }

        internal static void AddComponent(Component c)
        {
            Register(c);
            Wake(c);
        }

        static void Register(Component c)
        {
            if (c is MonoBehaviour mb) behaviours.Add(mb);
            else if (c is Collider2D c2) colliders2D.Add(c2);
            else if (c is Collider c3) colliders3D.Add(c3);
        }

        static void Wake(Component c)
        {
            if (!(c is MonoBehaviour)) return;
            if (building) deferredAwake.Add(c);
            else Refresh(c);
        }

        internal static void Collect(GameObject root, List<GameObject> into)
        {
            into.Add(root);
            foreach (var child in root.transform.children) Collect(child.gameObject, into);
        }

        internal static void RefreshTree(GameObject root)
        {
            var all = new List<GameObject>();
            Collect(root, all);
            foreach (var go in all)
                foreach (var c in go.components.ToArray()) Refresh(c);
        }

        /// <summary>
        /// Brings a script in line with its object's state: Awake on first activation; deactivation
        /// stops its coroutines.
        /// </summary>
        internal static void Refresh(Component c)
        {
            if (!(c is MonoBehaviour mb) || mb.destroyed || !mb.go.inScene || building) return;
            var life = Lifecycle.Of(mb);
            if (!mb.go.activeInHierarchy)
            {
                StopCoroutines(mb, co => true);
                mb.enabledState = false;
                return;
            }
            if (!mb.awakeCalled)
            {
                mb.awakeCalled = true;
                if (life.Awake != null) Call(life.Awake, mb);
                if (mb.destroyed || !mb.go.activeInHierarchy) return;
            }
            mb.enabledState = mb.enabled;
        }

        /// <summary>Calls a lifecycle method; its exception is logged.</summary>
        static object Call(MethodInfo method, object target)
        {
            try
            {
                return method.Invoke(target, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
        }

        sealed class Lifecycle
        {
            static readonly Dictionary<Type, Lifecycle> cache = new Dictionary<Type, Lifecycle>();
            /// <summary>
            /// Only Awake, Start and Update are looked up, so the loop never calls OnEnable,
            /// OnDisable, OnDestroy, LateUpdate or FixedUpdate, all of which Unity does call on
            /// scripts that declare them.
            /// </summary>
            internal MethodInfo Awake, Start, Update;

            internal static Lifecycle Of(MonoBehaviour b)
            {
                Type type = b.GetType();
                if (cache.TryGetValue(type, out var found)) return found;
                found = new Lifecycle
                {
                    Awake = Find(type, "Awake"), Start = Find(type, "Start"), Update = Find(type, "Update"),
                };
                cache[type] = found;
                return found;
            }

            static MethodInfo Find(Type type, string name)
            {
                const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    var m = t.GetMethod(name, flags, null, Type.EmptyTypes, null);
                    if (m != null) return m;
                }
                return null;
            }
        }

        // ---- coroutines --------------------------------------------------------------------

        /// <summary>Runs the routine up to its first yield at once, then once per frame as it waits.</summary>
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null)
            {
                Debug.LogError("StartCoroutine: the routine is null");
                return null;
            }
            if (owner.destroyed || !owner.go.inScene || !owner.go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine(owner, routine, methodName);
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> which)
        {
            foreach (var co in coroutines)
                if (!co.done && ReferenceEquals(co.owner, owner) && which(co)) co.done = true;
        }

        static void Advance(Coroutine co)
        {
            bool more;
            try
            {
                more = co.routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                co.done = true;
                return;
            }
            co.lastStepFrame = Time.frameCount;
            if (co.done) return;             // stopped while it ran
            if (!more)
            {
                co.done = true;
                return;
            }
            object yielded = co.routine.Current;
            co.waitFor = yielded;
            if (yielded is WaitForSeconds wait) co.resumeAt = Time.timeD + wait.seconds;
            else if (yielded is IEnumerator nested) co.waitFor = StartCoroutine(co.owner, nested, null);
        }

        static void ResumeCoroutines()
        {
            int count = coroutines.Count;
            for (int i = 0; i < count; i++)
            {
                var co = coroutines[i];
                if (co.done || co.lastStepFrame == Time.frameCount) continue;
                if (co.owner.destroyed || !co.owner.go.activeInHierarchy)
                {
                    co.done = true;
                    continue;
                }
                // Any yielded value not matched below, WaitForEndOfFrame and WaitForFixedUpdate
                // included, resumes on the next frame, whereas Unity resumes those later in the
                // same frame.
                bool ready = co.waitFor switch
                {
                    WaitForSeconds _ => Time.timeD + 1e-6 >= co.resumeAt,
                    Coroutine nested => nested.done,
                    WWW www => www.isDone,
                    _ => true,
                };
                if (ready) Advance(co);
            }
            coroutines.RemoveAll(c => c.done);
        }

        // ---- destroy -----------------------------------------------------------------------

        internal static void DestroyLater(Object target, float delay)
        {
            if (ReferenceEquals(target, null) || target.destroyed) return;
            pendingDestroys.Add((target, Time.timeD + delay));
        }

        internal static void DestroyNow(Object target)
        {
            if (ReferenceEquals(target, null) || target.destroyed) return;
            switch (target)
            {
                case GameObject go:
                    var all = new List<GameObject>();
                    Collect(go, all);
                    foreach (var g in all)
                        foreach (var c in g.components.ToArray()) TearDown(c);
                    go.transform.parentTransform?.children.Remove(go.transform);
                    go.transform.parentTransform = null;
                    foreach (var g in all)
                    {
                        g.destroyed = true;
                        foreach (var c in g.components) c.destroyed = true;
                    }
                    break;
                case Transform t:
                    Debug.LogError("Can't destroy the Transform of '" + t.name + "'; destroy the GameObject instead.");
                    break;
                case Component c:
                    TearDown(c);
                    c.go.components.Remove(c);
                    c.destroyed = true;
                    break;
                default:
                    target.destroyed = true;
                    break;
            }
        }

        static void TearDown(Component c)
        {
            if (!(c is MonoBehaviour mb)) return;
            StopCoroutines(mb, co => true);
            mb.enabledState = false;
        }

        internal static void MarkDontDestroy(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go == null) return;
            // Marks the topmost ancestor, so calling it on a child carries the whole hierarchy
            // across loads; Unity applies DontDestroyOnLoad only to root objects and warns for
            // others.
            go.transform.root.gameObject.dontDestroyOnLoad = true;
        }

        // ---- find --------------------------------------------------------------------------

        internal static Object FindObjectOfType(Type type)
        {
            foreach (var go in objects)
            {
                if (go.destroyed || !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) return go;
                foreach (var c in go.components)
                    if (type.IsInstanceOfType(c)) return c;
            }
            return null;
        }

        internal static List<Object> FindObjectsOfType(Type type)
        {
            var list = new List<Object>();
            foreach (var go in objects)
            {
                if (go.destroyed || !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) list.Add(go);
                foreach (var c in go.components)
                    if (type.IsInstanceOfType(c)) list.Add(c);
            }
            return list;
        }

        // ---- instantiate -------------------------------------------------------------------

        /// <summary>
        /// Clones a GameObject hierarchy (or a component's object): every component with all its
        /// instance fields; references into the cloned hierarchy point at the clone.
        /// </summary>
        internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
        {
            if (ReferenceEquals(original, null) || original.destroyed)
                throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                Object copy = original.CloneAsset();
                copy.name = original.name + "(Clone)";
                return copy;
            }

            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject root = CloneTree(source, map);
            root.name = source.name + "(Clone)";
            foreach (var pair in map)
                if (pair.Key is Component from && !(from is Transform))
                    CopyFields(from, (Component)pair.Value, map);

            if (position.HasValue) root.transform.localPosition = position.Value;
            if (rotation.HasValue) root.transform.localRotation = rotation.Value;
            if (!EngineLoop.AssetMode) AddHierarchy(root);
            return map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name, false)
            {
                tag = source.tag,
                layer = source.layer,
                selfActive = source.selfActive,
            };
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.transform.CopyLocalFrom(source.transform);
            foreach (var c in source.components)
            {
                if (c is Transform) continue;
                var cc = (Component)Activator.CreateInstance(c.GetType(), true);
                cc.go = copy;
                copy.components.Add(cc);
                map[c] = cc;
            }
            foreach (var child in source.transform.children)
                CloneTree(child.gameObject, map).transform.AttachRaw(copy.transform);
            return copy;
        }

        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            if (from is Behaviour b) ((Behaviour)to).enabledFlag = b.enabledFlag;
            Type type = from.GetType();
            if (!fieldCache.TryGetValue(type, out var fields))
            {
                var list = new List<FieldInfo>();
                const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                for (Type t = type; t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                    list.AddRange(t.GetFields(flags));
                fields = list.ToArray();
                fieldCache[type] = fields;
            }
            // Every instance field is copied, private and non-serialized ones too, and lists, sets
            // and dictionaries are copied as well; Unity's Instantiate copies only serialized
            // fields, so other fields in a Unity clone keep their initial values.
            foreach (var f in fields) f.SetValue(to, Remap(f.GetValue(from), map));
        }

        /// <summary>
        /// A reference into the cloned hierarchy becomes the clone's; lists, arrays, sets and
        /// dictionaries are copied (their elements remapped) so the clone owns its own.
        /// </summary>
        static object Remap(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object o:
                    return map.TryGetValue(o, out var clone) ? clone : o;
                case Array array:
                    var arrayCopy = (Array)array.Clone();
                    if (array.Rank == 1 && !array.GetType().GetElementType().IsValueType)
                        for (int i = 0; i < arrayCopy.Length; i++) arrayCopy.SetValue(Remap(arrayCopy.GetValue(i), map), i);
                    return arrayCopy;
            }
            Type type = value.GetType();
            if (!type.IsGenericType) return value;
            Type generic = type.GetGenericTypeDefinition();
            if (generic == typeof(List<>))
            {
                var listCopy = (IList)Activator.CreateInstance(type);
                foreach (var item in (IList)value) listCopy.Add(Remap(item, map));
                return listCopy;
            }
            if (generic == typeof(HashSet<>))
                return Activator.CreateInstance(type, value);
            if (generic == typeof(Dictionary<,>))
            {
                Type source = typeof(IDictionary<,>).MakeGenericType(type.GetGenericArguments());
                return type.GetConstructor(new[] { source }).Invoke(new[] { value });
            }
            return value;
        }
    }
}
