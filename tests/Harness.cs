using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game as the start does, on a fresh world and a fresh save folder, and drives it
/// through the engine stand-in's frame loop and touch screen.
/// </summary>
public static class Harness
{
    static Dictionary<FieldInfo, object> atLaunch;

    /// <summary>A fresh world: no objects, a new empty save folder, and the scripts' statics as at launch.</summary>
    public static void Fresh(int seed = 1)
    {
        var folder = Path.Combine(Path.GetTempPath(), "disc-game-tests", Guid.NewGuid().ToString());
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", folder);
        Engine.Reset();
        UnityEngine.Random.InitState(seed);
        if (atLaunch == null)
        {
            atLaunch = new Dictionary<FieldInfo, object>();
            foreach (var type in typeof(Program).Assembly.GetTypes().Where(t => !t.IsGenericTypeDefinition))
            {
                RuntimeHelpers.RunClassConstructor(type.TypeHandle);
                foreach (var field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Where(f => !f.IsLiteral && !f.IsInitOnly))
                    atLaunch[field] = Copy(field.GetValue(null));
            }
        }
        foreach (var launch in atLaunch) launch.Key.SetValue(null, Copy(launch.Value));
    }

    static object Copy(object value) => value is Array array ? array.Clone()
        : value is System.Collections.IList list ? Activator.CreateInstance(value.GetType(), list) : value;

    /// <summary>A fresh world started from the menu, as a first launch unless the test stored prefs after Fresh.</summary>
    public static void Start(int seed = 1)
    {
        Fresh(seed);
        Program.Boot();
    }

    public static void Wait(float seconds) => Engine.Run(seconds);

    public static void Touch(int finger, Vector3 screen)
    {
        Engine.Touch(finger, screen.x, screen.y);
        Engine.Frame();
    }

    public static void Lift(int finger)
    {
        Engine.Lift(finger);
        Engine.Frame();
    }

    public static void Tap(float x = 100, float y = 100)
    {
        Touch(0, new Vector3(x, y));
        Lift(0);
    }

    public static void Click(string method, int? argument = null)
    {
        Program.Click(method, argument);
        Engine.Frame();
    }

    /// <summary>Touches the disc, pulls the finger by the screen offset, and lifts it.</summary>
    public static void Pull(GameObject disc, Vector3 offset)
    {
        var at = ScreenOf(disc);
        Touch(0, at);
        Touch(0, at + offset);
        Lift(0);
    }

    public static Vector3 ScreenOf(GameObject go) => Camera.main.WorldToScreenPoint(go.transform.position);

    public static GameObject Find(string name) => Engine.Objects.FirstOrDefault(o => o.name == name);

    public static T Find<T>() where T : Component => Engine.Objects.Select(o => o.GetComponent<T>()).FirstOrDefault(c => c != null);

    public static string Scene => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;

    /// <summary>Runs frames until the condition holds, at most the given seconds of game time.</summary>
    public static bool WaitUntil(Func<bool> condition, float seconds)
    {
        for (int i = 0; i < seconds / Engine.FrameStep; i++)
        {
            if (condition()) return true;
            Engine.Frame();
        }
        return condition();
    }
}
