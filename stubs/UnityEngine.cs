// Stand-in for the Unity engine, which is not here: only what src/ calls, plus the frame loop,
// scene list and key presses that the start (example/Program.cs) needs to play the engine's part.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

/// <summary>
/// Imitates the Unity parts the game calls: each GameObject joins Engine.scene when built, and
/// Engine.Frame first takes up any requested level, then runs Start, Update and coroutine steps on
/// enabled scripts of active objects.
/// </summary>
public class Object
{
    public string name;

    public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
    {
        // Only the name, position and rotation are carried over, so the copy has no other
        // component of the original, unlike Unity, which clones all components and children.
        var copy = new GameObject(original.name + "(Clone)");
        copy.transform.position = position;
        copy.transform.rotation = rotation;
        return copy;
    }
}

public class GameObject : Object
{
    public string tag = "Untagged";
    public bool activeSelf = true;
    public readonly List<Component> components = new();
    public readonly Transform transform;

    public GameObject(string name)
    {
        this.name = name;
        transform = AddComponent<Transform>();
        Engine.scene.Add(this);
    }

    public void SetActive(bool value) => activeSelf = value;

    public T AddComponent<T>() where T : Component, new()
    {
        var component = new T { gameObject = this };
        components.Add(component);
        return component;
    }

    public T GetComponent<T>() where T : Component => components.OfType<T>().FirstOrDefault();

    public static GameObject FindGameObjectWithTag(string tag) => Engine.scene.FirstOrDefault(g => g.activeSelf && g.tag == tag);
}

public class Component : Object
{
    public GameObject gameObject;
    public Transform transform => gameObject.transform;
    public AudioSource audio => GetComponent<AudioSource>();
    public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
}

public class Transform : Component
{
    public Vector3 position;
    public Quaternion rotation;
}

public record struct Vector3(float x, float y, float z)
{
    public override string ToString() => "(" + x + ", " + y + ", " + z + ")";
}

public record struct Quaternion(float x, float y, float z, float w);

public class Behaviour : Component
{
    public bool enabled = true;
}

public class MonoBehaviour : Behaviour
{
    internal bool started;
    readonly List<IEnumerator> routines = new();

    public void StartCoroutine(IEnumerator routine)
    {
        if (routine.MoveNext()) routines.Add(routine);
    }

    // A routine goes on once the game time of its WaitForSeconds has passed.
    internal void RunCoroutines()
    {
        // Only WaitForSeconds can be yielded here, and yielding null or any other object throws,
        // unlike Unity, where null waits one frame.
        foreach (var routine in routines.ToList())
            if ((((WaitForSeconds)routine.Current).seconds -= Time.deltaTime) <= 0 && !routine.MoveNext())
                routines.Remove(routine);
    }
}

public class WaitForSeconds
{
    public float seconds;
    public WaitForSeconds(float seconds) => this.seconds = seconds;
}

public class AudioClip : Object { }

public class AudioSource : Behaviour
{
    public void PlayOneShot(AudioClip clip)
    {
        if (enabled) Console.WriteLine("AudioSource.PlayOneShot(" + clip.name + ")");
    }
}

public static class Time
{
    public static float deltaTime;
    public static float timeScale = 1f;
}

public enum KeyCode { Escape }

public static class Input
{
    static readonly HashSet<KeyCode> pressed = new();
    public static void Press(KeyCode key) => pressed.Add(key);
    public static bool GetKeyDown(KeyCode key) => pressed.Contains(key);
    internal static void Release() => pressed.Clear();
}

public static class Mathf
{
    public static float Round(float f) => (float)Math.Round(f);
}

public static class PlayerPrefs
{
    /// <summary>
    /// Values live only in memory for this run, unlike Unity, which keeps them between runs.
    /// </summary>
    static readonly Dictionary<string, int> ints = new();

    public static int GetInt(string key) => ints.GetValueOrDefault(key);

    public static void SetInt(string key, int value)
    {
        ints[key] = value;
        Console.WriteLine("PlayerPrefs.SetInt(" + key + ", " + value + ")");
    }
}

public static class Resources
{
    // The art is not here: a blank prefab, outside the scene, named after the path.
    public static Object Load(string path)
    {
        var prefab = new GameObject(path);
        Engine.scene.Remove(prefab);
        return prefab;
    }
}

public static class Application
{
    public static string[] scenes;
    public static int loadedLevel;
    public static int? levelToLoad;
    public static bool quitting;
    public static string loadedLevelName => scenes[loadedLevel];
    public static void LoadLevel(int index) => levelToLoad = index;
    public static void LoadLevel(string name) => levelToLoad = Array.IndexOf(scenes, name);

    public static void Quit()
    {
        quitting = true;
        Console.WriteLine("Application.Quit()");
    }
}

// The engine's frame loop: Start once before the first Update, then Update, then coroutines.
public static class Engine
{
    public static readonly List<GameObject> scene = new();
    public static Action<int> Build;

    public static void Load(int level)
    {
        scene.Clear();
        Application.levelToLoad = null;
        Application.loadedLevel = level;
        Build(level);
    }

    // A load asked for in a frame or between frames is taken up before the next frame.
    public static void Frame(float seconds)
    {
        if (Application.levelToLoad is int level) Load(level);
        Time.deltaTime = seconds * Time.timeScale;
        var scripts = scene.Where(g => g.activeSelf).SelectMany(g => g.components)
            .OfType<MonoBehaviour>().Where(b => b.enabled).ToList();
        foreach (var script in scripts.Where(b => !b.started))
        {
            script.started = true;
            Send(script, "Start");
        }
        foreach (var script in scripts) Send(script, "Update");
        foreach (var script in scripts) script.RunCoroutines();
        Input.Release();
    }

    // Calls a script's method by name, as the engine and NGUI's buttons do; an error is written
    // and play goes on.
    public static void Send(MonoBehaviour script, string method)
    {
        try
        {
            script.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(script, null);
        }
        catch (TargetInvocationException e)
        {
            Console.WriteLine(e.InnerException.GetType().Name + ": " + e.InnerException.Message);
        }
    }
}
