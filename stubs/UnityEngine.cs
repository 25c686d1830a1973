// Stand-in for the Unity engine and the phone: the members that src/ and UniRx call. Engine runs
// the scene load, the lifecycle (Awake, OnEnable, OnDisable, Start), the frames and the taps.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using DG.Tweening;
using UniRx;
using UnityEngine.UI;

namespace UnityEngine;

/// <summary>
/// Nothing is simulated beyond what these members do: bodies never move on their own, and sounds
/// and cameras only flip a playing flag. Each Engine.frame advances Time.time first, then runs
/// pending Start calls, the update stream, the tweens, the scheduled actions and last the
/// late-update stream.
/// </summary>
public struct Vector2
{
    public float x, y;
    public Vector2(float x, float y) { this.x = x; this.y = y; }
    public static Vector2 up => new(0, 1);
    public static Vector2 down => new(0, -1);
    public static Vector2 right => new(1, 0);
    public static Vector2 operator +(Vector2 a, Vector2 b) => new(a.x + b.x, a.y + b.y);
    public static Vector2 operator -(Vector2 a, Vector2 b) => new(a.x - b.x, a.y - b.y);
    public static Vector2 operator *(Vector2 a, float d) => new(a.x * d, a.y * d);
    public static implicit operator Vector2(Vector3 v) => new(v.x, v.y);
    public static implicit operator Vector3(Vector2 v) => new(v.x, v.y, 0);
    public override string ToString() => $"({x:0.##}, {y:0.##})";
}

public struct Vector3
{
    public float x, y, z;
    public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
    public static Vector3 zero => new(0, 0, 0);
    public static Vector3 one => new(1, 1, 1);
    public static Vector3 back => new(0, 0, -1);
    public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => new(a.x - b.x, a.y - b.y, a.z - b.z);
    public static Vector3 operator *(Vector3 a, float d) => new(a.x * d, a.y * d, a.z * d);
}

public struct Vector4
{
    public float x, y, z, w;
    public Vector4(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
}

public struct Quaternion
{
    public float x, y, z, w;
    public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
    public static Quaternion identity => new(0, 0, 0, 1);
    // The game turns only in the screen's plane: about z, in degrees.
    public static Quaternion Euler(Vector3 e) => new(0, 0, (float)Math.Sin(e.z * Math.PI / 360), (float)Math.Cos(e.z * Math.PI / 360));
}

public struct Color
{
    public float r, g, b, a;
    public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
    public static Color white => new(1, 1, 1, 1);
    public static Color gray => new(0.5f, 0.5f, 0.5f, 1);
    public static Color Lerp(Color a, Color b, float t)
    {
        t = Mathf.Clamp(t, 0, 1);
        return new(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
    }
}

public struct Color32 { public byte r, g, b, a; }

public struct Rect
{
    public float x, y, width, height;
    public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    public bool Contains(Vector2 p) => p.x >= x && p.x < x + width && p.y >= y && p.y < y + height;
}

public struct Bounds { public Vector3 center, extents; }

public class AnimationCurve { }

public static class Mathf
{
    public static float Clamp(float value, float min, float max) => Math.Min(Math.Max(value, min), max);
    public static int FloorToInt(float f) => (int)Math.Floor(f);
}

public static class Random
{
    static readonly System.Random random = new();
    public static float value => (float)random.NextDouble();
    public static int Range(int min, int max) => random.Next(min, max);
    public static float Range(float min, float max) => min + value * (max - min);
}

public static class Debug
{
    public static void LogError(object message) => Console.Error.WriteLine(message);
    public static void LogException(Exception e) => Console.Error.WriteLine(e);
}

public enum SystemLanguage { English, Russian }

public static class Application
{
    /// <summary>
    /// Any UI language other than Russian reports English, where Unity reports that language.
    /// </summary>
    public static SystemLanguage systemLanguage =>
        CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "ru" ? SystemLanguage.Russian : SystemLanguage.English;
    // The phone's app folder: here the folder the program starts in.
    public static string persistentDataPath = Environment.CurrentDirectory;
}

public static class SleepTimeout { public const int NeverSleep = -1, SystemSetting = -2; }
public static class Screen { public static int sleepTimeout = SleepTimeout.SystemSetting; }
public static class Time { public static float time, deltaTime; }

public static class PlayerPrefs
{
    /// <summary>
    /// Values are kept in memory only, so they last until the program ends or DeleteAll is called,
    /// where Unity writes them to storage.
    /// </summary>
    static readonly Dictionary<string, int> prefs = new();
    public static void SetInt(string key, int value) => prefs[key] = value;
    public static int GetInt(string key, int defaultValue = 0) => prefs.TryGetValue(key, out var v) ? v : defaultValue;
    public static bool HasKey(string key) => prefs.ContainsKey(key);
    public static void DeleteAll() => prefs.Clear();
}

// The phone's accelerometer, in g.
public static class Input { public static Vector3 acceleration; }
public static class Physics2D { public static Vector2 gravity = new(0, -9.81f); }

public enum ForceMode2D { Impulse }

public class UnityException(string message) : Exception(message) { }

public class HeaderAttribute(string header) : Attribute { }
public class SerializeField : Attribute { }
[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
public class RequireComponent(Type type) : Attribute { }
public class ContextMenu(string itemName) : Attribute { public string menuItem = itemName; }

public interface ICanvasRaycastFilter { bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera); }

public class Object
{
    internal bool destroyed;
    public virtual string name { get; set; }

    // As in Unity, a destroyed object equals null.
    public override bool Equals(object other) => other == null ? destroyed : ReferenceEquals(this, other);

    /// <summary>
    /// Destroys at once, where Unity waits for the end of the frame. Because == is not overloaded,
    /// only Equals(null) sees a destroyed object as null, and OnDestroy is never sent.
    /// </summary>
    public static void Destroy(Object obj) => obj.destroy();
    internal virtual void destroy() => destroyed = true;

    /// <summary>
    /// Only GameObjects can be copied here, where Unity also copies a component's object. The copy
    /// keeps the name without Unity's (Clone) suffix.
    /// </summary>
    public static T Instantiate<T>(T original) where T : Object => (T)(Object)(original as GameObject).instantiate(null);

    public static T[] FindObjectsOfType<T>() where T : Object =>
        GameObject.all.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().ToArray();
}

public class GameObject : Object
{
    internal static readonly List<GameObject> all = new();
    internal readonly List<Component> components = new();
    public bool activeSelf { get; private set; } = true;
    public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
    public Transform transform => (Transform)components[0];

    /// <summary>
    /// Every object starts with a RectTransform, where Unity gives a plain Transform.
    /// </summary>
    public GameObject(string name) { this.name = name; all.Add(this); AddComponent<RectTransform>(); }

    public T AddComponent<T>() where T : Component, new()
    {
        var c = new T { gameObject = this };
        components.Add(c);
        if (activeInHierarchy && !Engine.loading) c.enable();
        return c;
    }

    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

    public void SetActive(bool value)
    {
        var was = activeInHierarchy;
        activeSelf = value;
        if (was != activeInHierarchy && !Engine.loading) changed(value);
    }

    void changed(bool on)
    {
        foreach (var c in components.ToList()) if (on) c.enable(); else c.disable();
        foreach (var t in transform.children.ToList()) if (t.gameObject.activeSelf) t.gameObject.changed(on);
    }

    internal GameObject instantiate(Transform parent)
    {
        var g = new GameObject(name) { activeSelf = activeSelf };
        g.components.Clear();
        foreach (var c in components)
        {
            var copy = c.copy();
            copy.gameObject = g;
            g.components.Add(copy);
        }
        g.transform.SetParent(parent);
        foreach (var t in transform.children) t.gameObject.instantiate(g.transform);
        if (parent == null && g.activeInHierarchy) g.changed(true);
        return g;
    }

    internal override void destroy()
    {
        SetActive(false);
        foreach (var t in transform.children.ToList()) t.gameObject.destroy();
        transform.SetParent(null);
        foreach (var c in components) c.destroyed = true;
        all.Remove(this);
        destroyed = true;
    }
}

public class Component : Object
{
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;
    public override string name { get => gameObject.name; set => gameObject.name = value; }
    public T GetComponent<T>() => gameObject.GetComponent<T>();
    public T[] GetComponents<T>() => gameObject.components.OfType<T>().ToArray();
    internal virtual void enable() { }
    internal virtual void disable() { }
    internal virtual Component copy() => (Component)MemberwiseClone();

    internal override void destroy()
    {
        if (gameObject.activeInHierarchy) disable();
        gameObject.components.Remove(this);
        base.destroy();
    }
}

public class Behaviour : Component { }

public class MonoBehaviour : Behaviour
{
    bool awoken, started;

    internal override void enable()
    {
        if (!awoken) send("Awake");
        awoken = true;
        send("OnEnable");
        if (!started) Engine.starting.Add(this);
    }

    internal override void disable() { if (awoken) send("OnDisable"); }

    internal void start()
    {
        if (started || destroyed || !gameObject.activeInHierarchy) return;
        started = true;
        send("Start");
    }

    // The engine finds the message methods, private ones too, and logs what they throw.
    void send(string message)
    {
        try
        {
            GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, null);
        }
        catch (TargetInvocationException e)
        {
            Debug.LogException(e.InnerException);
        }
    }
}

public class Transform : Component
{
    internal List<Transform> children = new();
    public Transform parent { get; private set; }
    public Vector3 localPosition;
    public Vector3 localScale = Vector3.one;
    public Quaternion rotation = Quaternion.identity;

    public Vector3 position
    {
        // A position adds up the parents' positions only and ignores their rotation and scale,
        // which Unity applies.
        get => parent == null ? localPosition : parent.position + localPosition;
        set => localPosition = parent == null ? value : value - parent.position;
    }

    public void SetParent(Transform newParent)
    {
        var world = position;
        parent?.children.Remove(this);
        parent = newParent;
        parent?.children.Add(this);
        position = world;
    }

    internal override Component copy()
    {
        var t = (Transform)base.copy();
        t.children = new();
        t.parent = null;
        return t;
    }
}

// The canvas is drawn over the screen: positions are screen pixels.
public class RectTransform : Transform
{
    public Vector2 pivot = new(0.5f, 0.5f), sizeDelta = new(100, 100);
    public Vector2 offsetMin;
    /// <summary>
    /// The rect comes from sizeDelta and pivot alone, and anchoredPosition is just localPosition.
    /// Anchors do not exist, and offsetMin changes nothing else, unlike Unity.
    /// </summary>
    public Rect rect => new(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y);

    public Vector2 anchoredPosition { get => localPosition; set => localPosition = value; }
}

public static class RectTransformUtility
{
    public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
    {
        // Ignores the camera, rotation and scale, and always returns true.
        localPoint = screenPoint - (Vector2)rect.position;
        return true;
    }
}

public class Camera : Behaviour { }

public class Rigidbody2D : Component
{
    public Vector2 velocity;
    public float angularVelocity;
    // Mass 1; src/ gives impulses only.
    public void AddForce(Vector2 force, ForceMode2D mode) => velocity += force;
    public void AddTorque(float torque, ForceMode2D mode) => angularVelocity += torque;
}

public class AudioClip : Object { public AudioClip(string name) { this.name = name; } }

public class AudioSource : Behaviour
{
    public AudioClip clip;
    public bool isPlaying { get; private set; }
    /// <summary>
    /// A sound plays until Pause or Stop is called and never ends by itself, as a clip does in
    /// Unity.
    /// </summary>
    public void Play() => isPlaying = true;
    public void Pause() => isPlaying = false;
    public void Stop() => isPlaying = false;
}

public class Texture : Object { }

public class Texture2D : Texture
{
    public readonly int width, height;
    public readonly Color[] pixels;
    // Set by the texture's import settings ('Read/Write Enabled').
    public bool isReadable = true;

    public Texture2D(int width, int height) { this.width = width; this.height = height; pixels = Enumerable.Repeat(Color.white, width * height).ToArray(); }

    public Color GetPixel(int x, int y)
    {
        if (!isReadable) throw new UnityException("Texture '" + name + "' is not readable");
        // Coordinates outside the texture are always clamped, where Unity follows the texture's
        // wrap mode.
        return pixels[Math.Clamp(y, 0, height - 1) * width + Math.Clamp(x, 0, width - 1)];
    }
}

public class Sprite : Object
{
    public Texture2D texture;
    public Rect textureRect;
    public Vector4 border;
}

public struct WebCamDevice { public string name; public bool isFrontFacing; }

public class WebCamTexture : Texture
{
    // The phone's cameras.
    public static WebCamDevice[] devices = { new WebCamDevice { name = "back" }, new WebCamDevice { name = "front", isFrontFacing = true } };
    public readonly string deviceName;
    public bool isPlaying { get; private set; }
    public WebCamTexture(string deviceName) { this.deviceName = deviceName; }
    public void Play() => isPlaying = true;
    public void Pause() => isPlaying = false;
    public void Stop() => isPlaying = false;
}

public static class Engine
{
    internal static readonly Subject<long> update = new(), lateUpdate = new();
    internal static readonly List<MonoBehaviour> starting = new();
    internal static bool loading;
    static long frameCount;

    // Replaces the scene: build makes the new scene's objects, which then awake and enable.
    public static void load(Action build)
    {
        foreach (var g in GameObject.all.Where(g => g.transform.parent == null).ToList()) Object.Destroy(g);
        Scheduler.DefaultSchedulers.TimeBasedOperations = new MainThreadScheduler();
        MainThreadScheduler.queue.Clear();
        Tweener.running.Clear();
        starting.Clear();
        loading = true;
        build();
        loading = false;
        foreach (var c in GameObject.all.Where(g => g.activeInHierarchy).SelectMany(g => g.components).ToList()) c.enable();
    }

    public static void frame(float deltaTime)
    {
        Time.deltaTime = deltaTime;
        Time.time += deltaTime;
        frameCount++;
        var begin = starting.ToList();
        starting.Clear();
        begin.ForEach(b => b.start());
        update.OnNext(frameCount);
        Tweener.update(deltaTime);
        MainThreadScheduler.run();
        lateUpdate.OnNext(frameCount);
    }

    // The topmost active button under the point whose raycast filters all accept it takes the tap.
    public static void tap(Vector2 point)
    {
        var hit = Object.FindObjectsOfType<Button>().LastOrDefault(b =>
        {
            var r = (RectTransform)b.transform;
            return RectTransformUtility.ScreenPointToLocalPointInRectangle(r, point, null, out var local) && r.rect.Contains(local)
                && b.GetComponents<ICanvasRaycastFilter>().All(f => f.IsRaycastLocationValid(point, null));
        });
        if (hit != null && hit.interactable) hit.onClick.Invoke();
    }
}
