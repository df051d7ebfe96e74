// Stand-in for UnityEngine: the object model (Object, GameObject, Component, Behaviour).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Base of everything the engine owns. A destroyed object compares equal to null and converts
    /// to false, as game code expects.
    /// </summary>
    public class Object
    {
        static int nextId;
        int id = ++nextId;
        string objectName = "";
        internal bool destroyed;

        public virtual string name
        {
            get => objectName;
            set => objectName = value;
        }

        public int GetInstanceID() => id;

        public override string ToString() => name + " (" + GetType().FullName + ")";

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNull(a), bNull = IsNull(b);
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object o) => !IsNull(o);

        public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;

        public override int GetHashCode() => id;

        /// <summary>Copy of a plain asset (clip, sprite...): every field, fresh id.</summary>
        internal Object CloneAsset()
        {
            var copy = (Object)MemberwiseClone();
            copy.id = ++nextId;
            copy.destroyed = false;
            return copy;
        }

        // ---- static API --------------------------------------------------------------------

        public static Object Instantiate(Object original) => Scene.Clone(original, null, null);

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) =>
            Scene.Clone(original, position, rotation);

        /// <summary>Destroyed at the end of the frame, or once t seconds of scaled time have passed.</summary>
        public static void Destroy(Object obj, float t = 0f) => Scene.DestroyLater(obj, t);

        public static void DestroyImmediate(Object obj) => Scene.DestroyNow(obj);

        public static void DontDestroyOnLoad(Object target) => Scene.MarkDontDestroy(target);

        public static T FindObjectOfType<T>() where T : Object => (T)Scene.FindObjectOfType(typeof(T));

        public static Object FindObjectOfType(Type type) => Scene.FindObjectOfType(type);

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var found = Scene.FindObjectsOfType(typeof(T));
            var result = new T[found.Count];
            for (int i = 0; i < result.Length; i++) result[i] = (T)found[i];
            return result;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool selfActive = true;
        internal bool inScene;          // false for assets (prefabs) and for clones still being built
        internal bool dontDestroyOnLoad;
        readonly Transform tr;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, false)
        {
            if (!EngineLoop.AssetMode) Scene.AddHierarchy(this);
        }

        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (var t in components) AddComponent(t);
        }

        /// <summary>Creates the object without putting it in the scene.</summary>
        internal GameObject(string name, bool unused)
        {
            this.name = name;
            tr = new Transform { go = this };
            components.Add(tr);
        }

        public Transform transform => tr;
        public GameObject gameObject => this;
        /// <summary>
        /// Any string can be set as the tag in this stub, unlike Unity, which throws when the tag
        /// is not defined in the project's tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        /// <summary>
        /// Any int can be set as the layer in this stub, unlike Unity, which logs an error for a
        /// value outside 0 to 31. Physics2D and Physics test the layer with 1 &lt;&lt; layer, so a
        /// value of 32 or more shifts by its low five bits.
        /// </summary>
        public int layer { get; set; }

        public bool activeSelf => selfActive;

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = tr; !ReferenceEquals(t, null); t = t.parentTransform)
                    if (!t.go.selfActive) return false;
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (selfActive == value) return;
            selfActive = value;
            Scene.RefreshTree(this);
        }

        /// <summary>
        /// A plain string comparison in this stub. An undefined tag simply gives false, whereas
        /// Unity logs an error for it.
        /// </summary>
        public bool CompareTag(string tag) => this.tag == tag;

        // ---- components --------------------------------------------------------------------

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var needed in new[] { req.Type0, req.Type1, req.Type2 })
                    if (needed != null && GetComponent(needed) == null) AddComponent(needed);

            var c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            components.Add(c);
            if (inScene) Scene.AddComponent(c);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (var c in components)
                if (c is T t) return t;
            return default;
        }

        public Component GetComponent(Type type)
        {
            foreach (var c in components)
                if (type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (var c in components)
                if (c is T t) list.Add(t);
            return list.ToArray();
        }

        /// <summary>Depth first over this object and its children; only active ones unless asked.</summary>
        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            if (!includeInactive && !activeInHierarchy) return default;
            var own = GetComponent<T>();
            if (own != null) return own;
            foreach (var child in tr.children)
            {
                var found = child.go.GetComponentInChildren<T>(includeInactive);
                if (found != null) return found;
            }
            return default;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            CollectInChildren(list, includeInactive);
            return list.ToArray();
        }

        void CollectInChildren<T>(List<T> list, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return;
            foreach (var c in components)
                if (c is T t) list.Add(t);
            foreach (var child in tr.children) child.go.CollectInChildren(list, includeInactive);
        }

        // ---- messages ----------------------------------------------------------------------

        public void SendMessage(string methodName) =>
            Messaging.Send(this, methodName, null, SendMessageOptions.RequireReceiver);

        public void SendMessage(string methodName, object value) =>
            Messaging.Send(this, methodName, value, SendMessageOptions.RequireReceiver);

        public void SendMessage(string methodName, object value, SendMessageOptions options) =>
            Messaging.Send(this, methodName, value, options);

        public void SendMessage(string methodName, SendMessageOptions options) =>
            Messaging.Send(this, methodName, null, options);

        // ---- lookup ------------------------------------------------------------------------

        /// <summary>
        /// First active scene object with that name. A path "a/b" names an object b whose parent
        /// is a; a leading "/" anchors the path at a root object.
        /// </summary>
        public static GameObject Find(string name)
        {
            if (name == null) return null;
            bool rooted = name.StartsWith("/");
            string[] parts = name.Trim('/').Split('/');
            foreach (var go in Scene.objects)
            {
                if (go.destroyed || go.name != parts[parts.Length - 1] || !go.activeInHierarchy) continue;
                Transform t = go.tr;
                bool match = true;
                for (int i = parts.Length - 2; i >= 0 && match; i--)
                {
                    t = t.parentTransform;
                    match = !ReferenceEquals(t, null) && t.go.name == parts[i];
                }
                if (match && rooted && !ReferenceEquals(t.parentTransform, null)) match = false;
                if (match) return go;
            }
            return null;
        }
    }

    public class Component : Object
    {
        internal GameObject go;

        public GameObject gameObject => go;
        public Transform transform => go?.transform;

        public override string name
        {
            get => ReferenceEquals(go, null) ? base.name : go.name;
            set { if (ReferenceEquals(go, null)) base.name = value; else go.name = value; }
        }

        public string tag
        {
            get => go.tag;
            set => go.tag = value;
        }

        /// <summary>Old API shortcut for GetComponent&lt;AudioSource&gt;().</summary>
        public AudioSource audio => go.GetComponent<AudioSource>();

        public bool CompareTag(string tag) => go.CompareTag(tag);

        public T GetComponent<T>() => go.GetComponent<T>();
        public Component GetComponent(Type type) => go.GetComponent(type);
        public T[] GetComponents<T>() => go.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);

        public void SendMessage(string methodName) => go.SendMessage(methodName);
        public void SendMessage(string methodName, object value) => go.SendMessage(methodName, value);
        public void SendMessage(string methodName, object value, SendMessageOptions options) =>
            go.SendMessage(methodName, value, options);
        public void SendMessage(string methodName, SendMessageOptions options) => go.SendMessage(methodName, options);
    }

    /// <summary>A component that can be switched on and off.</summary>
    public class Behaviour : Component
    {
        internal bool enabledFlag = true;

        public bool enabled
        {
            get => enabledFlag;
            set
            {
                if (enabledFlag == value) return;
                enabledFlag = value;
                Scene.Refresh(this);
            }
        }
    }
}
