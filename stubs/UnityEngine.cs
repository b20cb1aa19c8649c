// Stand-in for the Unity engine: loaded objects, components added to a GameObject,
// coroutines, and the frame loop (Engine.Frame) that the host drives.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public class Object
{
    internal static readonly List<Object> Loaded = new List<Object>();
    private readonly int id;

    public Object()
    {
        Loaded.Add(this);
        id = Loaded.Count;
    }

    public int GetInstanceID() => id;
}

public class ScriptableObject : Object { }

public class GameObject : Object
{
    // Creates the component and calls its Awake, as Unity does.
    public T AddComponent<T>() where T : MonoBehaviour, new()
    {
        T c = new T();
        typeof(T).GetMethod("Awake", BindingFlags.Instance | BindingFlags.NonPublic)?.Invoke(c, null);
        return c;
    }
}

public class MonoBehaviour : Object
{
    public void StartCoroutine(IEnumerator routine) => Engine.Resume(routine);
}

public class WaitForSeconds(float seconds)
{
    internal readonly float seconds = seconds;
}

public static class Resources
{
    public static T[] FindObjectsOfTypeAll<T>() where T : Object => Object.Loaded.OfType<T>().ToArray();
}

public static class Engine
{
    private static readonly Dictionary<IEnumerator, float> due = new Dictionary<IEnumerator, float>();
    private static float time;

    // Runs the routine up to its next yield and notes when it is due again.
    internal static void Resume(IEnumerator routine)
    {
        due.Remove(routine);
        if (routine.MoveNext())
            due[routine] = time + (routine.Current is WaitForSeconds w ? w.seconds : 0f);
    }

    // Advances game time by a frame and resumes the due coroutines; false once none is left.
    public static bool Frame(float deltaTime)
    {
        time += deltaTime;
        foreach (var routine in due.Where(r => r.Value <= time).Select(r => r.Key).ToList())
            Resume(routine);
        return due.Count > 0;
    }
}
