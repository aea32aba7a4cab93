// Stand-in for the engine's core (UnityEngine): objects, components, scene objects and the frame
// loop. No renderer: time is simulated and advanced by Loop.Tick in 0.1 s frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine.UI;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        /// <summary>
        /// Unlike Unity, where a destroyed object also tests false, this stub tests false only for
        /// a null reference.
        /// </summary>
        public static implicit operator bool(Object o)
        {
            return !ReferenceEquals(o, null);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public Transform transform { get { return gameObject.transform; } }

        public T GetComponent<T>() where T : Component, new()
        {
            return gameObject.GetComponent<T>();
        }

        public T GetComponentInChildren<T>() where T : Component, new()
        {
            return gameObject.GetComponentInChildren<T>();
        }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// A plain field in this stub: setting it calls no OnEnable or OnDisable, unlike Unity.
        /// </summary>
        public bool enabled = true;
    }

    public class Transform : Component
    {
        public Vector3 localScale = new Vector3(1f, 1f, 1f);
        public List<Transform> children = new List<Transform>();
    }

    public class RectTransform : Transform
    {
        public Vector2 pivot = new Vector2(0.5f, 0.5f);
    }

    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal string name;
        internal IEnumerator routine;
        internal bool stopped;
        internal long frame;
        internal double resumeAt;
        internal Func<bool> until;
    }

    public class GameObject : Object
    {
        // Engine types that a scene file would fill in for each public field a component declares.
        static readonly Type[] sceneFilled = { typeof(Text), typeof(RawImage), typeof(Image), typeof(Button), typeof(Animation),
            typeof(AudioSource), typeof(GameObject), typeof(RectTransform), typeof(ScrollRect), typeof(Texture2D) };

        readonly List<Component> components = new List<Component>();
        bool active = true;
        public Transform transform;

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            // Unlike Unity, where only UI objects carry a RectTransform, this stub gives every
            // object one.
            transform = new RectTransform();
            Attach(transform);
        }

        public bool activeSelf { get { return active; } }

        public void SetActive(bool value)
        {
            if (active == value)
            {
                return;
            }
            active = value;
            // Only this object's own behaviours are woken or disabled; unlike Unity, its
            // children's behaviours are left as they are.
            foreach (var behaviour in components.OfType<MonoBehaviour>().ToArray())
            {
                if (value)
                {
                    Loop.Wake(behaviour, true);
                }
                else
                {
                    Loop.Disable(behaviour);
                }
            }
        }

        public T AddComponent<T>() where T : Component, new()
        {
            return (T)AddComponent(typeof(T));
        }

        Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type);
            Attach(component);
            // Unlike Unity, where these references come from the scene file, this stub fills each
            // empty public engine-typed field with a new child object, or with a 1 by 1 texture
            // for a Texture2D field.
            foreach (var field in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                if (field.GetValue(component) == null && sceneFilled.Contains(field.FieldType))
                {
                    field.SetValue(component, SceneObject(field.Name, field.FieldType));
                }
            }
            if (component is MonoBehaviour behaviour)
            {
                Loop.Register(behaviour);
            }
            return component;
        }

        object SceneObject(string objectName, Type type)
        {
            if (type == typeof(Texture2D))
            {
                return new Texture2D(1, 1) { name = objectName };
            }
            var child = new GameObject(objectName);
            transform.children.Add(child.transform);
            if (type == typeof(GameObject))
            {
                return child;
            }
            return type == typeof(RectTransform) ? child.transform : child.AddComponent(type);
        }

        void Attach(Component component)
        {
            component.gameObject = this;
            component.name = name;
            components.Add(component);
        }

        public T GetComponent<T>() where T : Component, new()
        {
            // Unlike Unity, which returns null when no component of that type is attached, this
            // stub adds a new one and returns it.
            return components.OfType<T>().FirstOrDefault() ?? AddComponent<T>();
        }

        public T GetComponentInChildren<T>() where T : Component, new()
        {
            // Unlike Unity, which returns null when nothing is found, this stub adds the component
            // to this object itself.
            return Find<T>() ?? AddComponent<T>();
        }

        T Find<T>() where T : Component
        {
            return components.OfType<T>().FirstOrDefault()
                ?? transform.children.Select(child => child.gameObject.Find<T>()).FirstOrDefault(found => found != null);
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool scheduled = true, awoken, started, live;

        public Coroutine StartCoroutine(string methodName)
        {
            return Loop.StartCoroutine(this, methodName, null);
        }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            return Loop.StartCoroutine(this, methodName, value);
        }

        public void StopCoroutine(string methodName)
        {
            Loop.StopCoroutine(this, methodName);
        }

        public void Invoke(string methodName, float time)
        {
            Loop.Invoke(this, methodName, time);
        }
    }

    /// <summary>
    /// The engine's player loop: simulated time in 0.1 s frames. Each frame wakes the components
    /// added since the last one (Awake, OnEnable, then Start), runs what was queued for it (room
    /// events, callbacks), Update, then the coroutines and invokes that are due.
    /// </summary>
    public static class Loop
    {
        public const float frameTime = 0.1f;
        public static long frame;
        public static double now, levelLoad;
        public static bool quit;

        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<MonoBehaviour> pending = new List<MonoBehaviour>();
        static readonly List<Coroutine> routines = new List<Coroutine>();
        static readonly List<(MonoBehaviour owner, string name, double due)> invokes = new List<(MonoBehaviour, string, double)>();
        static List<Action> nextFrame = new List<Action>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

        public static void Tick(float seconds)
        {
            int frames = (int)Math.Round(seconds / frameTime);
            for (int i = 0; i < frames && !quit; i++)
            {
                Frame();
            }
        }

        public static void Frame()
        {
            frame++;
            now = frame / 10.0;
            var batch = pending.ToArray();
            pending.Clear();
            foreach (var behaviour in batch)
            {
                behaviour.scheduled = false;
            }
            foreach (var behaviour in batch)
            {
                Wake(behaviour, false);
            }
            foreach (var behaviour in batch)
            {
                Begin(behaviour);
            }
            var actions = nextFrame;
            nextFrame = new List<Action>();
            actions.ForEach(action => action());
            foreach (var behaviour in behaviours.ToArray())
            {
                if (behaviour.live && behaviour.started)
                {
                    Call(behaviour, "Update", null);
                }
            }
            foreach (var routine in routines.ToArray())
            {
                if (!routine.stopped && frame >= routine.frame && now >= routine.resumeAt - 1e-6 && (routine.until == null || routine.until()))
                {
                    Step(routine);
                }
            }
            foreach (var invoke in invokes.ToArray())
            {
                if (now >= invoke.due - 1e-6)
                {
                    invokes.Remove(invoke);
                    Call(invoke.owner, invoke.name, null);
                }
            }
        }

        /// <summary>Runs an action at the start of the next frame, as a server's round trip does.</summary>
        public static void NextFrame(Action action)
        {
            nextFrame.Add(action);
        }

        /// <summary>The scene's components of type T that are awake and enabled.</summary>
        public static IEnumerable<T> Live<T>()
        {
            return behaviours.Where(behaviour => behaviour.live).OfType<T>().ToArray();
        }

        /// <summary>Drops every object, as a new test or a scene load does: OnDisable, then OnDestroy.</summary>
        public static void Reset()
        {
            DestroyAll();
            frame = 0;
            now = levelLoad = 0;
            quit = false;
            nextFrame.Clear();
        }

        internal static void DestroyAll()
        {
            var all = behaviours.ToArray();
            behaviours.Clear();
            pending.Clear();
            routines.Clear();
            invokes.Clear();
            foreach (var behaviour in all)
            {
                Disable(behaviour);
            }
            foreach (var behaviour in all.Where(behaviour => behaviour.awoken))
            {
                Call(behaviour, "OnDestroy", null);
            }
        }

        internal static void Register(MonoBehaviour behaviour)
        {
            behaviours.Add(behaviour);
            pending.Add(behaviour);
        }

        internal static void Wake(MonoBehaviour behaviour, bool begin)
        {
            if (behaviour.scheduled || !behaviour.gameObject.activeSelf)
            {
                return;
            }
            if (!behaviour.awoken)
            {
                behaviour.awoken = true;
                Call(behaviour, "Awake", null);
            }
            if (!behaviour.live && behaviour.enabled)
            {
                behaviour.live = true;
                Call(behaviour, "OnEnable", null);
            }
            if (begin)
            {
                Begin(behaviour);
            }
        }

        static void Begin(MonoBehaviour behaviour)
        {
            if (behaviour.live && !behaviour.started)
            {
                behaviour.started = true;
                Call(behaviour, "Start", null);
            }
        }

        internal static void Disable(MonoBehaviour behaviour)
        {
            if (behaviour.live)
            {
                behaviour.live = false;
                Call(behaviour, "OnDisable", null);
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, string name, object value)
        {
            var routine = new Coroutine { owner = owner, name = name, routine = (IEnumerator)Call(owner, name, value) };
            routines.Add(routine);
            Step(routine);
            return routine;
        }

        internal static void StopCoroutine(MonoBehaviour owner, string name)
        {
            foreach (var routine in routines.Where(routine => routine.owner == owner && routine.name == name))
            {
                routine.stopped = true;
            }
            routines.RemoveAll(routine => routine.stopped);
        }

        internal static void Invoke(MonoBehaviour owner, string name, float time)
        {
            invokes.Add((owner, name, now + time));
        }

        static void Step(Coroutine routine)
        {
            if (!routine.routine.MoveNext() || routine.stopped)
            {
                routines.Remove(routine);
                return;
            }
            object yielded = routine.routine.Current;
            routine.frame = frame + 1;
            routine.resumeAt = yielded is WaitForSeconds wait ? now + wait.seconds : 0;
            routine.until = (yielded as WaitUntil)?.predicate;
        }

        /// <summary>Calls a method found by name, private or of a base class, as the engine does.</summary>
        static object Call(MonoBehaviour target, string name, object value)
        {
            int count = value == null ? 0 : 1;
            var key = (target.GetType(), name, count);
            if (!methods.TryGetValue(key, out var method))
            {
                for (var type = target.GetType(); type != null && method == null; type = type.BaseType)
                {
                    method = type.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == count);
                }
                methods[key] = method;
            }
            if (method == null)
            {
                return null;
            }
            try
            {
                return method.Invoke(target, count == 0 ? null : new[] { value });
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }
    }
}
