// Stand-in for UnityEngine: MonoBehaviour, coroutines, SendMessage and the script attributes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Base of game scripts. The engine calls their private Awake, Start and Update methods,
    /// found by reflection.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        internal bool awakeCalled, startCalled, enabledState;

        public Coroutine StartCoroutine(IEnumerator routine) => Scene.StartCoroutine(this, routine, null);

        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);

        /// <summary>Starts the named method (0 or 1 parameter); StopCoroutine(name) can stop it.</summary>
        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo method = Messaging.Pick(GetType(), methodName, value);
            if (method == null || !typeof(IEnumerator).IsAssignableFrom(method.ReturnType))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            if (!Messaging.TryInvoke(method, this, value, out object result)) return null;
            return Scene.StartCoroutine(this, (IEnumerator)result, methodName);
        }

        public void StopCoroutine(string methodName) =>
            Scene.StopCoroutines(this, c => c.methodName == methodName);


        public static void print(object message) => Debug.Log(message);
    }

    public class YieldInstruction { }

    /// <summary>Handle of a running coroutine; yield it to wait until it finishes.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal readonly string methodName;
        internal object waitFor;
        internal double resumeAt;
        internal int lastStepFrame = -1;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            this.owner = owner;
            this.routine = routine;
            this.methodName = methodName;
        }
    }

    /// <summary>Waits the given seconds of scaled time.</summary>
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public enum SendMessageOptions
    {
        RequireReceiver = 0,
        DontRequireReceiver = 1,
    }

    /// <summary>Finds and calls script methods by name (SendMessage, coroutines by name).</summary>
    internal static class Messaging
    {
        static readonly Dictionary<(Type, string), MethodInfo[]> cache = new Dictionary<(Type, string), MethodInfo[]>();

        /// <summary>Instance methods of that name with 0 or 1 parameter, most derived first.</summary>
        static MethodInfo[] Methods(Type type, string name)
        {
            if (cache.TryGetValue((type, name), out var found)) return found;
            var list = new List<MethodInfo>();
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var m in t.GetMethods(flags))
                    if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition) list.Add(m);
            found = list.ToArray();
            cache[(type, name)] = found;
            return found;
        }

        /// <summary>
        /// The method a message with this value goes to: with a value, a one-parameter method that
        /// accepts it, else a parameterless one; without, a parameterless one, else one with a
        /// parameter (which then gets null or the default).
        /// </summary>
        internal static MethodInfo Pick(Type type, string name, object value)
        {
            MethodInfo none = null, one = null, accepting = null;
            foreach (var m in Methods(type, name))
            {
                var ps = m.GetParameters();
                if (ps.Length == 0) none ??= m;
                else
                {
                    one ??= m;
                    if (value != null && accepting == null && ps[0].ParameterType.IsInstanceOfType(value)) accepting = m;
                }
            }
            if (value != null) return accepting ?? none ?? one;
            return none ?? one;
        }

        /// <summary>Calls the method; an exception it throws is logged, not passed on.</summary>
        internal static bool TryInvoke(MethodInfo method, object target, object value, out object result)
        {
            result = null;
            object[] args = null;
            var ps = method.GetParameters();
            if (ps.Length == 1)
            {
                if (!TryConvert(value, ps[0].ParameterType, out object arg))
                {
                    Debug.LogError("Failed to call function " + method.Name + " of class " + target.GetType().Name +
                                   ": the argument " + value + " does not fit " + ps[0].ParameterType.Name);
                    return false;
                }
                args = new[] { arg };
            }
            try
            {
                result = method.Invoke(target, args);
                return true;
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return false;
            }
        }

        static bool TryConvert(object value, Type type, out object converted)
        {
            converted = value;
            if (value == null)
            {
                converted = type.IsValueType ? Activator.CreateInstance(type) : null;
                return true;
            }
            if (type.IsInstanceOfType(value)) return true;
            try
            {
                converted = Convert.ChangeType(value, type);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Calls the named method on every script of the object (inactive objects get nothing).
        /// A method returning IEnumerator is started as a coroutine. Returns whether any received.
        /// </summary>
        internal static bool Send(GameObject go, string name, object value, SendMessageOptions options)
        {
            bool received = false;
            if (!go.destroyed && go.activeInHierarchy)
            {
                foreach (var c in go.components.ToArray())
                {
                    if (!(c is MonoBehaviour mb) || mb.destroyed) continue;
                    MethodInfo method = Pick(mb.GetType(), name, value);
                    if (method == null) continue;
                    received = true;
                    if (TryInvoke(method, mb, value, out object result) && result is IEnumerator routine)
                        Scene.StartCoroutine(mb, routine, name);
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + name + " has no receiver! (object " + go.name + ")");
            return received;
        }
    }

    // ---- attributes (markers; the stand-in reads only RequireComponent) ------------------------

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName) { }
        public AddComponentMenu(string menuName, int order) { }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public readonly Type Type0, Type1, Type2;
        public RequireComponent(Type type) { Type0 = type; }
        public RequireComponent(Type type, Type type2) { Type0 = type; Type1 = type2; }
        public RequireComponent(Type type, Type type2, Type type3) { Type0 = type; Type1 = type2; Type2 = type3; }
    }
}
