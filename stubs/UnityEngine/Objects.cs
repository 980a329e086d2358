// Stand-in for the engine's object model (UnityEngine.Object, GameObject, Component, Transform,
// Behaviour, MonoBehaviour) and its coroutine yield instructions. No parenting: local equals world.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        string objectName;
        internal bool destroyed;

        public virtual string name { get => destroyed ? throw Missing(this) : objectName; set => objectName = value; }

        /// <summary>As in the engine, reading a destroyed object's name or transform throws.</summary>
        internal static MissingReferenceException Missing(Object o) =>
            new MissingReferenceException("The object of type '" + o.GetType().Name + "' has been destroyed but you are still trying to access it.");

        /// <summary>As in the engine, a destroyed object compares equal to null.</summary>
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => o != null;
        public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;
        public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        public override string ToString() => name;

        public static void Destroy(Object obj) => Engine.Destroy(obj, 0);
        public static void Destroy(Object obj, float t) => Engine.Destroy(obj, t);

        /// <summary>Keeps the object (or the component's object) through scene loads.</summary>
        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null) go.keepOnLoad = true;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool keepOnLoad;
        bool active = true;

        readonly Transform ownTransform;

        /// <summary>
        /// Any string can be assigned here, while the engine throws when the tag is not defined in
        /// the project.
        /// </summary>
        public string tag = "Untagged";
        public Transform transform => destroyed ? throw Missing(this) : ownTransform;

        public GameObject() : this("New Game Object") { }

        /// <summary>With typeof(RectTransform) among the types, the object's transform is a RectTransform.</summary>
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            ownTransform = components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            ownTransform.gameObject = this;
            this.components.Add(ownTransform);
            Engine.Register(this);
            foreach (var type in components.Where(t => t != typeof(RectTransform)))
                AddComponent(type);
        }

        public GameObject gameObject => this;
        public bool activeSelf => active;
        public bool activeInHierarchy => active && !destroyed;

        public void SetActive(bool value)
        {
            active = value;
            if (value)
                foreach (var c in components.ToArray()) Engine.Awaken(c);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            components.Add(c);
            Engine.Added(c);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (var c in components)
                if (!c.destroyed && c is T found) return found;
            return default;
        }

        public T[] GetComponents<T>() => components.Where(c => !c.destroyed).OfType<T>().ToArray();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        /// <summary>
        /// While its GameObject is alive, a destroyed component's name and transform are read here
        /// without error, whereas the engine throws MissingReferenceException for them.
        /// </summary>
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Transform : Component
    {
        public Vector3 position;
        public Quaternion rotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Vector3 localPosition { get => position; set => position = value; }

        /// <summary>Moves along the object's own axes.</summary>
        public void Translate(Vector3 translation) => position += rotation * translation;

        public Vector3 TransformPoint(Vector3 p) => position + rotation * new Vector3(p.x * localScale.x, p.y * localScale.y, p.z * localScale.z);

        internal Vector3 InverseTransformPoint(Vector3 p)
        {
            var local = Quaternion.Inverse(rotation) * (p - position);
            return new Vector3(local.x / localScale.x, local.y / localScale.y, local.z / localScale.z);
        }
    }

    public class RectTransform : Transform { }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;
        internal Action awake, start, update;
        internal Action<Collision> collisionEnter;

        /// <summary>
        /// Starts even on an inactive GameObject, whereas the engine logs an error and starts no
        /// coroutine there.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
        public void StopCoroutine(Coroutine routine) => routine.done = true;

        public static void print(object message) => Debug.Log(message);
    }

    public class MissingReferenceException : Exception
    {
        public MissingReferenceException(string message) : base(message) { }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    /// <summary>Resumes in the next frame, one step a frame.</summary>
    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal long resumeFrame;
        internal double resumeTime;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; this.routine = routine; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public readonly string header;
        public HeaderAttribute(string header) { this.header = header; }
    }
}
