// Plain stand-in for the Unity engine, which is not rebuilt here: only what the game's scripts,
// its start and its tests call. The frame loop, time, input and the console.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine;

// The host's side of the engine: the start and the tests build a scene, set input and run it
// frame by frame.
public static class Host
{
    public const float frameTime = 1.0f / 60.0f;
    internal static readonly List<GameObject> objects = new List<GameObject>();
    internal static readonly List<(GameObject target, double due)> destroys = new List<(GameObject target, double due)>();

    // Set by Application.Quit; the host's loop stops on it.
    public static bool quitRequested { get; internal set; }

    // Starts an empty scene at time 0.
    public static void Clear()
    {
        objects.Clear();
        destroys.Clear();
        Physics.clear();
        Input.keysDown.Clear();
        Input.axes.Clear();
        Time.now = 0;
        Time.timeScale = 1.0f;
        quitRequested = false;
    }

    // Keeps the object and its children out of the scene, as a prefab to clone.
    public static void MakePrefab(GameObject prefab)
    {
        prefab.removeFromScene(false);
    }

    // The keys go down on the next frame only.
    public static void PressKeys(IEnumerable<KeyCode> keys)
    {
        Input.keysDown.UnionWith(keys);
    }

    // The axis holds the value, clamped to -1..1, until it is set again.
    public static void SetAxis(string axisName, float value)
    {
        Input.axes[axisName] = Math.Clamp(value, -1.0f, 1.0f);
    }

    // One frame of the given step: Start where due, Update on every enabled behaviour of every
    // active object, the physics step, then the destroys that are due.
    public static void Frame(float step = frameTime)
    {
        Time.deltaTime = step * Time.timeScale;
        Time.now += Time.deltaTime;
        foreach (MonoBehaviour behaviour in behaviours())
        {
            if (behaviour.gameObject.activeInHierarchy && behaviour.enabled)
            {
                start(behaviour);
                behaviour.send("Update");
            }
        }
        // Objects cloned during Update start before their first contact.
        foreach (MonoBehaviour behaviour in behaviours())
        {
            start(behaviour);
        }
        Physics.step(Time.deltaTime);
        foreach (var due in destroys.Where(d => d.due <= Time.now).ToList())
        {
            destroys.Remove(due);
            due.target.removeFromScene(true);
        }
        Input.keysDown.Clear();
    }

    // Writes out the count of a repeated log line that is still open.
    public static void FlushLog()
    {
        Debug.flush();
    }

    internal static IEnumerable<GameObject> live()
    {
        return objects.Where(go => go.activeInHierarchy);
    }

    // The components of that type on the active objects of the scene.
    internal static IEnumerable<T> liveComponents<T>()
    {
        return live().SelectMany(go => go.components).OfType<T>();
    }

    private static List<MonoBehaviour> behaviours()
    {
        return liveComponents<MonoBehaviour>().Where(b => b.enabled).ToList();
    }

    private static void start(MonoBehaviour behaviour)
    {
        if (!behaviour.started)
        {
            behaviour.started = true;
            behaviour.send("Start");
        }
    }
}

public static class Time
{
    public static float timeScale = 1.0f;
    // Scaled seconds since the scene began.
    internal static double now;

    // The frame's step times timeScale.
    public static float deltaTime { get; internal set; }

    public static float fixedDeltaTime
    {
        get { return 0.02f; }
    }
}

public enum KeyCode
{
    None,
    Space,
    Escape,
    F
}

public static class Input
{
    internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
    internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

    public static bool GetKeyDown(KeyCode key)
    {
        return keysDown.Contains(key);
    }

    public static float GetAxis(string axisName)
    {
        return axes.GetValueOrDefault(axisName);
    }

    public static float GetAxisRaw(string axisName)
    {
        return axes.GetValueOrDefault(axisName);
    }
}

// The console. A line repeated straight after itself is counted, not written again, until
// another line comes or the host flushes it.
public static class Debug
{
    private static string last;
    private static int repeats;

    public static void Log(object message)
    {
        write(message.ToString());
    }

    internal static void write(string line)
    {
        if (line == last)
        {
            repeats++;
            return;
        }
        flush();
        Console.WriteLine(line);
        last = line;
    }

    internal static void flush()
    {
        if (repeats > 0)
        {
            Console.WriteLine("  (x" + (repeats + 1) + ")");
        }
        last = null;
        repeats = 0;
    }
}

public static class Application
{
    public static void Quit()
    {
        Host.quitRequested = true;
    }
}
