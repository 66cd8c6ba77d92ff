// Stand-in for the Unity engine's object model and player loop (UnityEngine): game objects,
// components, the MonoBehaviour lifecycle called by name, frames, time and coroutines. Engine is
// the part that Unity's player does itself; the host and the tests drive it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Stands in for Unity's player loop and object model, driven by the host and the tests. Frame
    /// advances the clock, gives newly live behaviours Start, then calls Update, then steps
    /// coroutines. Lifecycle messages are found by name and argument count through reflection and
    /// cached per type.
    /// </summary>
    public static class Engine
    {
        public const float FrameTime = 1f / 60;
        internal static List<GameObject> world = new List<GameObject>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        internal static bool loaded;
        static Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

        /// <summary>Empties the world and the stand-ins' state before a scene is built.</summary>
        public static void Reset()
        {
            world.Clear();
            coroutines.Clear();
            loaded = false;
            Time.Reset();
            Input.pressed.Clear();
            SimpleGesture.Clear();
            Advertisements.Advertisement.isShowing = false;
            Social.Active = null;
        }

        /// <summary>The scene is built: Awake on every active object.</summary>
        public static void Load()
        {
            loaded = true;
            foreach (var b in Live())
                Call(b, "Awake");
        }

        /// <summary>One frame: due Starts, then Updates, then coroutines.</summary>
        public static void Frame()
        {
            Time.Advance();
            foreach (var b in Live().Where(b => !b.started))
            {
                b.started = true;
                Call(b, "Start");
            }
            foreach (var b in Live().Where(b => b.started))
                Call(b, "Update");
            foreach (var c in coroutines.ToArray())
                if (!c.stopped && c.Due())
                    c.Step();
            Input.pressed.Clear();
        }

        /// <summary>The app went to the background (true) or came back (false).</summary>
        public static void Pause(bool paused)
        {
            foreach (var b in Live())
                Call(b, "OnApplicationPause", paused);
        }

        static MonoBehaviour[] Live()
        {
            return world.ToArray().Where(g => g.activeInHierarchy)
                .SelectMany(g => g.components.OfType<MonoBehaviour>().Where(b => b.enabled).ToArray()).ToArray();
        }

        /// <summary>Calls a method by name, private too, as Unity calls its messages.</summary>
        internal static void Call(object target, string name, params object[] args)
        {
            var key = (target.GetType(), name, args.Length);
            if (!methods.TryGetValue(key, out MethodInfo m))
                methods[key] = m = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args.Length);
            try
            {
                m?.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
            }
        }

        internal static Coroutine Run(IEnumerator routine, MonoBehaviour owner)
        {
            var c = new Coroutine { routine = routine, owner = owner };
            coroutines.Add(c);
            c.Step();
            return c;
        }

        internal static void StopInactive()
        {
            foreach (var c in coroutines)
                c.stopped |= c.owner != null && !c.owner.gameObject.activeInHierarchy;
            coroutines.RemoveAll(c => c.stopped);
        }
    }

    public static class Time
    {
        internal static double scaled, real;
        internal static int frame;
        public static float timeScale = 1;
        public static float deltaTime { get; private set; }
        public static float time => (float)scaled;

        internal static void Reset()
        {
            scaled = real = frame = 0;
            timeScale = 1;
            deltaTime = 0;
        }

        internal static void Advance()
        {
            frame++;
            deltaTime = Engine.FrameTime * timeScale;
            scaled += deltaTime;
            real += Engine.FrameTime;
        }
    }

    public class Object
    {
        public string name { get; set; }

        /// <summary>
        /// Only null counts as false here, unlike Unity, where an object that has been destroyed
        /// also tests false.
        /// </summary>
        public static implicit operator bool(Object o)
        {
            return !ReferenceEquals(o, null);
        }

        /// <summary>Copies the object with its components and their field values; Awake runs at once.</summary>
        public static GameObject Instantiate(GameObject original)
        {
            // Only this object's own components are copied, unlike Unity, which also copies the
            // child objects under it.
            var copy = new GameObject(original.name);
            copy.activeSelf = original.activeSelf;
            copy.transform.position = original.transform.position;
            copy.transform.rotation = original.transform.rotation;
            copy.transform.localScale = original.transform.localScale;
            foreach (var c in original.components.Where(c => !(c is Transform)))
            {
                var clone = (Component)c.MemberwiseClone();
                clone.gameObject = copy;
                copy.components.Add(clone);
            }
            // Awake runs here even when the copy is inactive, unlike Unity, which waits until the
            // object first becomes active.
            foreach (var b in copy.components.OfType<MonoBehaviour>())
                Engine.Call(b, "Awake");
            return copy;
        }
    }

    public class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        public Transform transform { get; }
        public bool activeSelf { get; internal set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.world.Add(this);
        }

        public void SetActive(bool value)
        {
            activeSelf = value;
            if (!value)
                Engine.StopInactive();
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T { gameObject = this };
            components.Add(c);
            if (Engine.loaded)
                Engine.Call(c, "Awake");
            return c;
        }

        public void SendMessage(string methodName)
        {
            foreach (var c in components.ToArray())
                Engine.Call(c, methodName);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
                if (t.GetComponent<T>() is T found)
                    return found;
            return default;
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Engine.Run(routine, this);
        }

        public void StopCoroutine(Coroutine routine)
        {
            routine.stopped = true;
            Engine.coroutines.Remove(routine);
        }

        public void Invoke(string methodName, float time)
        {
            StartCoroutine(InvokeAfter(methodName, time));
        }

        IEnumerator InvokeAfter(string methodName, float time)
        {
            yield return new WaitForSeconds(time);
            Engine.Call(this, methodName);
        }
    }

    /// <summary>Position relative to the parent follows the parent's position only; rotation and
    /// scale are the object's own.</summary>
    public class Transform : Component
    {
        public Transform parent { get; private set; }
        public Vector3 localPosition { get; set; }
        public Quaternion rotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;
        public Vector3 eulerAngles => rotation.eulerAngles;

        public Vector3 position
        {
            get { return parent == null ? localPosition : parent.position + localPosition; }
            set { localPosition = parent == null ? value : value - parent.position; }
        }

        public void SetParent(Transform p)
        {
            var keep = position;
            parent = p;
            position = keep;
        }

        public void Translate(Vector3 translation)
        {
            position += rotation * translation;
        }
    }

    public class Coroutine
    {
        internal IEnumerator routine;
        internal MonoBehaviour owner;
        internal bool stopped, realtime;
        internal double resumeAt;
        internal int frame;

        internal bool Due()
        {
            return Time.frame > frame && (realtime ? Time.real : Time.scaled) >= resumeAt - 1e-6;
        }

        internal void Step()
        {
            if (!routine.MoveNext())
            {
                stopped = true;
                Engine.coroutines.Remove(this);
                return;
            }
            var wait = routine.Current as YieldInstruction;
            frame = Time.frame;
            realtime = wait != null && wait.realtime;
            resumeAt = (realtime ? Time.real : Time.scaled) + (wait?.seconds ?? 0);
        }
    }

    public class YieldInstruction
    {
        internal float seconds;
        internal bool realtime;
    }

    /// <summary>
    /// This waits until the coroutine step of the next frame, unlike Unity, which resumes at the
    /// end of the current frame.
    /// </summary>
    public class WaitForEndOfFrame : YieldInstruction { }

    public class WaitForSeconds : YieldInstruction
    {
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class WaitForSecondsRealtime : YieldInstruction
    {
        public WaitForSecondsRealtime(float time) { seconds = time; realtime = true; }
    }

    public static class Resources
    {
        /// <summary>Every component of the type in the world, inactive objects included.</summary>
        public static T[] FindObjectsOfTypeAll<T>() where T : Object
        {
            return Engine.world.SelectMany(g => g.components.OfType<T>()).ToArray();
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class Header : Attribute
    {
        public Header(string header) { }
    }
}
