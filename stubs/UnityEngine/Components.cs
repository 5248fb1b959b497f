// Stands in for the Unity engine: transforms, 2D physics, camera, input, audio and the other plain components,
// each keeping what the scripts set on it so that a run can read it back.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine;

public class Transform : Component
{
    public Vector3 localPosition, localScale = new Vector3(1, 1, 1);
    public Quaternion localRotation = Quaternion.identity;
    Transform parentTransform;
    internal List<Transform> children = new List<Transform>();

    // Set, it keeps the world position and rotation, as Unity does.
    public Transform parent
    {
        get => parentTransform;
        set
        {
            var p = position;
            var r = rotation;
            Attach(value);
            position = p;
            rotation = r;
        }
    }
    internal void Attach(Transform p)
    {
        parentTransform?.children.Remove(this);
        parentTransform = p;
        p?.children.Add(this);
    }

    public Vector3 position
    {
        get => parent == null ? localPosition : parent.position + parent.rotation * Vector3.Scale(parent.lossyScale, localPosition);
        set
        {
            var d = parent == null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position);
            var s = parent == null ? new Vector3(1, 1, 1) : parent.lossyScale;
            localPosition = new Vector3(d.x / s.x, d.y / s.y, d.z / s.z);
        }
    }
    public Quaternion rotation
    {
        get => parent == null ? localRotation : parent.rotation * localRotation;
        set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
    }
    public Vector3 lossyScale => parent == null ? localScale : Vector3.Scale(parent.lossyScale, localScale);
    public Vector3 up => rotation * Vector3.up;
    // Read back as a turn about z: the only axis a 2D game turns about.
    public Vector3 eulerAngles
    {
        get => new Vector3(0, 0, (Mathf.Atan2(rotation.z, rotation.w) * 2 * Mathf.Rad2Deg + 360) % 360);
        set => rotation = Quaternion.Euler(value.x, value.y, value.z);
    }
}

public class Rigidbody2D : Component
{
    public Vector2 velocity;
    /// <summary>
    /// Sets the rotation at once; Unity's Rigidbody2D.MoveRotation applies it during the next
    /// physics step.
    /// </summary>
    public void MoveRotation(float angle) => transform.rotation = Quaternion.Euler(0, 0, angle);
}

public class Collider2D : Component
{
    public float radius = 0.5f;
    public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();
    internal float worldRadius => radius * MathF.Max(MathF.Abs(transform.lossyScale.x), MathF.Abs(transform.lossyScale.y));
}

public class CircleCollider2D : Collider2D { }

public static class Physics2D
{
    internal static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();
    static float Distance(Component a, Vector2 b) => Vector3.Distance((Vector2)a.transform.position, b);

    public static Collider2D[] OverlapCircleAll(Vector2 point, float radius) => Object.FindObjectsOfType<Collider2D>().Where(c => Distance(c, point) < radius + c.worldRadius).ToArray();

    // Moves the bodies by their velocity, then sends trigger messages for the pairs that began or stopped overlapping.
    internal static void Simulate(float seconds)
    {
        // Bodies here move only by velocity, with no gravity and no collisions, and every
        // overlapping pair gets trigger messages. Unity pulls a dynamic Rigidbody2D down by
        // default and sends trigger messages only when a collider is a trigger.
        foreach (var rb in Object.FindObjectsOfType<Rigidbody2D>())
        {
            rb.transform.position += (Vector3)(rb.velocity * seconds);
        }
        var cols = Object.FindObjectsOfType<Collider2D>();
        var now = new HashSet<(Collider2D, Collider2D)>();
        for (int i = 0; i < cols.Length; i++)
        {
            for (int j = i + 1; j < cols.Length; j++)
            {
                Collider2D a = cols[i], b = cols[j];
                if ((a.attachedRigidbody != null || b.attachedRigidbody != null) && a.attachedRigidbody != b.attachedRigidbody && Distance(a, b.transform.position) < a.worldRadius + b.worldRadius)
                {
                    now.Add((a, b));
                }
            }
        }
        foreach (var p in now.Except(touching).ToList())
        {
            Touch(p, "OnTriggerEnter2D");
        }
        foreach (var p in touching.Except(now).ToList())
        {
            Touch(p, "OnTriggerExit2D");
        }
        touching = now;
    }

    static void Touch((Collider2D a, Collider2D b) p, string message)
    {
        foreach (var (c, other) in new[] { (p.a, p.b), (p.b, p.a) })
        {
            c.gameObject.SendMessage(message, other);
            if (c.attachedRigidbody != null && c.attachedRigidbody.gameObject != c.gameObject)
            {
                c.attachedRigidbody.gameObject.SendMessage(message, other);
            }
        }
    }
}

// Orthographic, looking down z.
public class Camera : Component
{
    public float orthographicSize = 5;
    /// <summary>
    /// Fixed at 800 by 600, where Unity reports the actual size of the screen or render target.
    /// </summary>
    public int pixelWidth = 800, pixelHeight = 600;
    float width => 2 * orthographicSize * pixelWidth / pixelHeight;

    public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.CompareTag("MainCamera"));

    public Vector3 WorldToViewportPoint(Vector3 p)
    {
        var d = p - transform.position;
        return new Vector3(d.x / width + 0.5f, d.y / (2 * orthographicSize) + 0.5f, d.z);
    }
    public Vector3 ScreenToWorldPoint(Vector3 s) =>
        transform.position + new Vector3((s.x / pixelWidth - 0.5f) * width, (s.y / pixelHeight - 0.5f) * 2 * orthographicSize, s.z);
}

public enum KeyCode { None, E, Escape, LeftShift }

// Keys (KeyCode), named buttons and axes (string) and mouse buttons (int), set by the start or a test.
public static class Input
{
    static Dictionary<object, float> set = new Dictionary<object, float>(), now = new Dictionary<object, float>(), was = now;
    public static Vector3 mousePosition;

    public static void Set(object control, float value) => set[control] = value;
    // Each frame reads the state set before it; the frame before is what was.
    internal static void NewFrame()
    {
        was = now;
        now = new Dictionary<object, float>(set);
    }
    internal static void Reset()
    {
        set = new Dictionary<object, float>();
        now = was = new Dictionary<object, float>();
        mousePosition = Vector3.zero;
    }

    static bool Held(object c) => now.GetValueOrDefault(c) != 0;
    static bool Down(object c) => Held(c) && was.GetValueOrDefault(c) == 0;
    static bool Up(object c) => !Held(c) && was.GetValueOrDefault(c) != 0;

    public static bool GetKey(KeyCode k) => Held(k);
    public static bool GetKeyDown(KeyCode k) => Down(k);
    public static bool GetKeyUp(KeyCode k) => Up(k);
    public static bool GetButton(string name) => Held(name);
    public static bool GetButtonDown(string name) => Down(name);
    public static bool GetButtonUp(string name) => Up(name);
    public static bool GetMouseButton(int button) => Held(button);
    public static bool GetMouseButtonDown(int button) => Down(button);
    public static bool GetMouseButtonUp(int button) => Up(button);
    /// <summary>
    /// A name that was never set reads 0 here, while Unity throws an ArgumentException for an axis
    /// not set up in the Input Manager.
    /// </summary>
    public static float GetAxisRaw(string name) => now.GetValueOrDefault(name);
}

public class Sprite : Object { }
public class AudioClip : Object { }

public class SpriteRenderer : Component
{
    public Sprite sprite;
}

public class Animator : Component
{
    public List<string> triggers = new List<string>();
    public void SetTrigger(string name) => triggers.Add(name);
}

public class AudioSource : Component
{
    public float volume = 1, pitch = 1;
    public List<AudioClip> played = new List<AudioClip>();
    public void PlayOneShot(AudioClip clip) => played.Add(clip);
}

public class ParticleSystem : Component
{
    float startRotationZ;
    public MainModule main => new MainModule { system = this };

    public struct MainModule
    {
        internal ParticleSystem system;
        public float startRotationZ { get => system.startRotationZ; set => system.startRotationZ = value; }
    }
}

public static class Gizmos
{
    public static List<(Vector3, Vector3)> lines = new List<(Vector3, Vector3)>();
    public static void DrawLine(Vector3 from, Vector3 to) => lines.Add((from, to));
}
