// Stand-in for the Unity engine (UnityEngine), which can't run here: objects, components, the
// lifecycle calls, the frame step and the main thread's SynchronizationContext that Unity gives.
// Not Unity's code: no renderer, no scenes, no layout.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; }
        internal bool destroyed;
        /// <summary>
        /// A destroyed object converts to false here, but == null stays false for it, unlike Unity,
        /// whose overloaded == reports destroyed objects as null.
        /// </summary>
        public static implicit operator bool(Object o) => o is not null && !o.destroyed;

        /// <summary>
        /// Takes effect at once, calls no OnDisable or OnDestroy and leaves child objects alive,
        /// whereas Unity destroys at the end of the frame, calls those methods and destroys the
        /// children too.
        /// </summary>
        public static void Destroy(Object o)
        {
            o.destroyed = true;
            if (o is GameObject go)
            {
                go.destroySource.Cancel();
                foreach (var c in go.components) c.destroyed = true;
            }
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new();
        internal readonly CancellationTokenSource destroySource = new();
        public Transform transform { get; }

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            components.Add(transform);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            Host.Install();
            var c = new T { gameObject = this };
            components.Add(c);
            if (c is Behaviour b)
            {
                Host.Call(b, "Awake");
                Host.Call(b, "OnEnable");
                Host.behaviours.Add(b);
            }
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
                if (t.GetComponent<T>() is { } found) return found;
            return default;
        }

        // Every object here is active, so includeInactive changes nothing.
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var found = new List<T>();
            void Walk(Transform t)
            {
                found.AddRange(t.gameObject.components.OfType<T>());
                foreach (var child in t.children) Walk(child);
            }
            Walk(transform);
            return found.ToArray();
        }
    }

    public class Transform : Component
    {
        private Transform _parent;
        internal readonly List<Transform> children = new();

        public Transform parent
        {
            get => _parent;
            set
            {
                _parent?.children.Remove(this);
                _parent = value;
                value?.children.Add(this);
            }
        }
    }

    public class Behaviour : Component
    {
        private bool _enabled = true;

        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                Host.Call(this, value ? "OnEnable" : "OnDisable");
            }
        }

        internal bool started;
    }

    public class MonoBehaviour : Behaviour { }

    public class ScriptableObject : Object { }

    /// <summary>
    /// The host's part: what Unity's player loop and inspector do for the components.
    /// </summary>
    public static class Host
    {
        internal static readonly List<Behaviour> behaviours = new();
        private static readonly ConcurrentQueue<(SendOrPostCallback, object)> posted = new();
        private static readonly MainThreadContext context = new();
        private static int mainThread;

        internal static bool IsMainThread => Environment.CurrentManagedThreadId == mainThread;

        /// <summary>Makes the calling thread the main thread, with Unity's SynchronizationContext.</summary>
        internal static void Install()
        {
            mainThread = Environment.CurrentManagedThreadId;
            SynchronizationContext.SetSynchronizationContext(context);
        }

        /// <summary>Forgets every component and posted call, for a new scene.</summary>
        public static void Reset()
        {
            behaviours.Clear();
            posted.Clear();
            Install();
        }

        internal static void Post(Action action) => posted.Enqueue((_ => action(), null));

        /// <summary>Runs frames: what was posted before, then Start once, Update and LateUpdate.</summary>
        public static void Step(int frames = 1)
        {
            Install();
            for (var frame = 0; frame < frames; frame++)
            {
                for (var n = posted.Count; n > 0 && posted.TryDequeue(out var call); n--)
                {
                    try { call.Item1(call.Item2); }
                    catch (Exception e) { Debug.LogException(e); }
                }
                behaviours.RemoveAll(b => !b);
                var live = behaviours.Where(b => b.enabled).ToArray();
                foreach (var b in live.Where(b => !b.started))
                {
                    b.started = true;
                    Call(b, "Start");
                }
                foreach (var b in live) Call(b, "Update");
                foreach (var b in live) Call(b, "LateUpdate");
            }
        }

        internal static void Call(object target, string method)
        {
            for (var type = target.GetType(); type != null; type = type.BaseType)
            {
                var m = type.GetMethod(method, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
                if (m == null) continue;
                try { m.Invoke(target, null); }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
                return;
            }
        }

        /// <summary>The inspector's part: sets a serialized field by name, base classes included.</summary>
        public static T SetField<T>(this T target, string field, object value)
        {
            for (var type = target.GetType(); type != null; type = type.BaseType)
            {
                var f = type.GetField(field, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (f == null) continue;
                f.SetValue(target, value);
                return target;
            }
            throw new MissingFieldException(target.GetType().Name, field);
        }

        /// <summary>Moves the pointer, in screen coordinates with y up; without a mouse Mouse.current is null.</summary>
        public static void SetPointer(Vector2 screenPosition, bool overUI, bool mouse = true)
        {
            Mouse.current = mouse ? new Mouse { position = { value = screenPosition } } : null;
            Input.mousePosition = screenPosition;
            EventSystem.current = new EventSystem { pointerOverGameObject = overUI };
        }

        private sealed class MainThreadContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => posted.Enqueue((d, state));
            public override SynchronizationContext CreateCopy() => this;
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogException(Exception exception) => Console.WriteLine("Exception: " + exception);
    }

    public static class Screen
    {
        /// <summary>
        /// Settable here, while Unity's Screen.height is read-only and reports the window's height.
        /// </summary>
        public static int height { get; set; }
    }

    public static class Input
    {
        public static Vector3 mousePosition { get; internal set; }
    }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static implicit operator Vector3(Vector2 v) => new(v.x, v.y, 0);
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static implicit operator Vector2(Vector3 v) => new(v.x, v.y);
    }

    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
        public bool Contains(Vector2 p) => p.x >= x && p.x < x + width && p.y >= y && p.y < y + height;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeReference : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }
}

namespace UnityEngine.Events
{
    // Stand-in for Unity's UnityEvent: listeners in the order added.
    public class UnityEvent
    {
        private Action listeners;
        public void AddListener(Action call) => listeners += call;
        public void Invoke() => listeners?.Invoke();
    }

    public class UnityEvent<T>
    {
        private Action<T> listeners;
        public void AddListener(Action<T> call) => listeners += call;
        public void Invoke(T arg) => listeners?.Invoke(arg);
    }
}
