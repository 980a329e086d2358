// Stand-in for the engine's player loop, Time and SceneManager: a headless world that moves only
// when the host (the start or a test) runs frames. Each frame: physics, Start, Update, coroutines,
// tweens, then destruction and a pending scene load.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>Fixed frame step in seconds (50 frames a second).</summary>
        public const float FrameStep = 0.02f;

        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(Object target, double time)> doomed = new List<(Object, double)>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        static string pendingScene;

        internal static long frame;
        internal static double Now => frame * (double)FrameStep;
        internal static string ActiveScene = "";

        /// <summary>Exceptions thrown by messages and coroutines; each was logged and ended only its own call.</summary>
        public static readonly List<Exception> Errors = new List<Exception>();

        public static IReadOnlyList<GameObject> Objects => objects;

        /// <summary>Registers the code that builds a scene when SceneManager.LoadScene asks for it.</summary>
        public static void RegisterScene(string name, Action build) => scenes[name] = build;

        /// <summary>Destroys every object, kept or not, and clears the clock, input, coroutines and tweens.</summary>
        public static void Reset()
        {
            foreach (var go in objects.ToArray()) DestroyNow(go);
            objects.Clear(); behaviours.Clear(); coroutines.Clear(); doomed.Clear(); Errors.Clear();
            pendingScene = null; ActiveScene = ""; frame = 0;
            Input.Clear();
            DG.Tweening.DOTween.Clear();
        }

        /// <summary>Loads a scene now, as the first scene of a start.</summary>
        public static void LoadFirstScene(string name)
        {
            SceneManager.LoadScene(name);
            LoadPendingScene();
        }

        public static void Touch(int finger, float x, float y) => Input.Place(finger, new Vector2(x, y));
        public static void Lift(int finger) => Input.Lift(finger);

        /// <summary>Runs frames for the given seconds of game time.</summary>
        public static void Run(float seconds)
        {
            long frames = (long)Math.Round(seconds / FrameStep);
            for (long i = 0; i < frames; i++) Frame();
        }

        public static void Frame()
        {
            frame++;
            Physics.Step(FrameStep);
            foreach (var b in behaviours.ToArray())
                if (!b.started && Runs(b)) { b.started = true; Call(b.start); }
            foreach (var b in behaviours.ToArray())
                if (b.started && Runs(b)) Call(b.update);
            foreach (var c in coroutines.ToArray())
                if (!c.done && frame >= c.resumeFrame && Now >= c.resumeTime - 1e-6) Step(c);
            coroutines.RemoveAll(c => c.done);
            DG.Tweening.DOTween.Tick(FrameStep);
            DestroyDue();
            LoadPendingScene();
            Input.EndFrame();
        }

        static bool Runs(MonoBehaviour b) => !b.destroyed && b.enabled && b.awoken && b.gameObject.activeInHierarchy;

        static void LoadPendingScene()
        {
            if (pendingScene == null) return;
            string name = pendingScene;
            pendingScene = null;
            foreach (var go in objects.Where(o => !o.keepOnLoad).ToArray()) DestroyNow(go);
            ActiveScene = name;
            scenes[name]();
            DestroyDue();
        }

        /// <summary>Destroys the objects whose Destroy delay has run out.</summary>
        static void DestroyDue()
        {
            foreach (var d in doomed.Where(d => d.time <= Now + 1e-6).ToArray())
            {
                doomed.Remove(d);
                DestroyNow(d.target);
            }
        }

        internal static void RequestScene(string name)
        {
            if (scenes.ContainsKey(name)) pendingScene = name;
            else Debug.Log("Scene '" + name + "' couldn't be loaded: no scene of that name was found.");
        }

        internal static void Register(GameObject go) => objects.Add(go);

        internal static void Added(Component c)
        {
            if (c is MonoBehaviour b)
            {
                // Only Awake, Start, Update and OnCollisionEnter are looked up, so FixedUpdate,
                // LateUpdate, OnEnable, OnDisable and OnDestroy never run here, though the engine
                // calls each of them.
                b.awake = Message<Action>(b, "Awake");
                b.start = Message<Action>(b, "Start");
                b.update = Message<Action>(b, "Update");
                // Only the form that takes a Collision is found, while the engine also calls an
                // OnCollisionEnter declared with no parameter.
                b.collisionEnter = Message<Action<Collision>>(b, "OnCollisionEnter", typeof(Collision));
                behaviours.Add(b);
            }
            Awaken(c);
        }

        /// <summary>Awake runs once, when the component is added to an active object or its object is activated.</summary>
        internal static void Awaken(Component c)
        {
            if (c is MonoBehaviour b && !b.awoken && !b.destroyed && b.gameObject.activeInHierarchy)
            {
                b.awoken = true;
                Call(b.awake);
            }
        }

        static T Message<T>(MonoBehaviour b, string name, params Type[] args) where T : Delegate
        {
            var type = b.GetType();
            if (!messages.TryGetValue((type, name), out var method))
            {
                for (var t = type; method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    method = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, args, null);
                messages[(type, name)] = method;
            }
            return method == null ? null : (T)Delegate.CreateDelegate(typeof(T), b, method);
        }

        internal static void Call(Action action)
        {
            if (action == null) return;
            try { action(); }
            catch (Exception e) { Fail(e); }
        }

        internal static void SendCollision(GameObject target, GameObject other)
        {
            var collision = new Collision(other);
            foreach (var b in target.components.OfType<MonoBehaviour>().ToArray())
                if (!b.destroyed && b.collisionEnter != null)
                {
                    try { b.collisionEnter(collision); }
                    catch (Exception e) { Fail(e); }
                }
        }

        static void Fail(Exception e)
        {
            Errors.Add(e);
            Debug.LogException(e);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine(owner, routine);
            coroutines.Add(c);
            Step(c);
            return c;
        }

        static void Step(Coroutine c)
        {
            // Here a coroutine ends only when its owner is destroyed, while the engine also stops
            // the coroutines of a behaviour whose GameObject is deactivated.
            if (c.owner.destroyed) { c.done = true; return; }
            try
            {
                if (!c.routine.MoveNext()) { c.done = true; return; }
            }
            catch (Exception e)
            {
                c.done = true;
                Fail(e);
                return;
            }
            c.resumeFrame = frame + 1;
            // Any yielded value other than WaitForSeconds resumes in the next frame, a Coroutine
            // included, whereas the engine waits for a yielded coroutine to finish.
            c.resumeTime = c.routine.Current is WaitForSeconds w ? Now + w.seconds : 0;
        }

        internal static void Destroy(Object obj, float delay)
        {
            if (obj is null) return;
            doomed.Add((obj, Now + Math.Max(0, delay)));
        }

        static void DestroyNow(Object obj)
        {
            if (obj is null || obj.destroyed) return;
            obj.destroyed = true;
            if (obj is GameObject go)
            {
                foreach (var c in go.components) c.destroyed = true;
                objects.Remove(go);
                behaviours.RemoveAll(b => b.gameObject == (object)go);
                coroutines.RemoveAll(c => c.owner.gameObject == (object)go);
            }
            else if (obj is Component comp)
            {
                comp.gameObject.components.Remove(comp);
                if (comp is MonoBehaviour b) { behaviours.Remove(b); coroutines.RemoveAll(c => c.owner == b); }
            }
        }
    }

    public static class Time
    {
        public static float time => (float)Engine.Now;
        /// <summary>
        /// Always the fixed step of 0.02 seconds, while the engine's deltaTime is the measured
        /// length of the last frame; Time.time likewise moves here only in whole fixed steps.
        /// </summary>
        public static float deltaTime => Engine.FrameStep;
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
        /// <summary>The scene is built at the end of the frame, after every object not kept on load is destroyed.</summary>
        public static void LoadScene(string sceneName) => Engine.RequestScene(sceneName);

        public static Scene GetActiveScene() => new Scene { name = Engine.ActiveScene };
    }
}
