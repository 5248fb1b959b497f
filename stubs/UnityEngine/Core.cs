// Stands in for the Unity engine: objects and components, Instantiate, the frame loop and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine;

public class Object
{
    public string name;
    internal bool destroyed;
    public static bool operator ==(Object a, Object b) => ReferenceEquals(a, b) || (a is null || a.destroyed) && (b is null || b.destroyed);
    public static bool operator !=(Object a, Object b) => !(a == b);
    public override string ToString() => name;

    public static void Destroy(Object o)
    {
        // Destroys at once and calls neither OnDisable nor OnDestroy, while Unity delays
        // destruction to the end of the frame and calls both.
        o.destroyed = true;
        if (o is Component c)
        {
            c.gameObject.components.Remove(c);
            Engine.Stop(r => r.owner == c);
        }
    }

    public static T[] FindObjectsOfType<T>() where T : Object =>
        Engine.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();

    // A copy with its children and components; references inside the original point inside the copy.
    public static GameObject Instantiate(GameObject original, Transform parent)
    {
        var inside = new HashSet<object>(ReferenceEqualityComparer.Instance);
        foreach (var g in original.Tree())
        {
            inside.Add(g);
            inside.UnionWith(g.components);
        }
        // The copy keeps the original's name, while Unity's Instantiate appends "(Clone)".
        var copy = (GameObject)Copy(original, new Dictionary<object, object>(ReferenceEqualityComparer.Instance), inside);
        foreach (var g in copy.Tree())
        {
            g.scene = SceneManager.active;
            Engine.objects.Add(g);
        }
        copy.transform.Attach(parent);
        Engine.Wake(Engine.Behaviours(copy));
        return copy;
    }

    static object Copy(object o, Dictionary<object, object> memo, HashSet<object> inside)
    {
        if (o is null or string or MemberInfo || o.GetType().IsPrimitive || o.GetType().IsEnum || o is Object && !inside.Contains(o))
        {
            return o;
        }
        if (memo.TryGetValue(o, out var done))
        {
            return done;
        }
        if (o is Delegate d)
        {
            return memo[o] = d.Target == null ? d : Delegate.CreateDelegate(d.GetType(), Copy(d.Target, memo, inside), d.Method);
        }
        if (o is Array a)
        {
            var b = (Array)a.Clone();
            memo[o] = b;
            for (int i = 0; i < a.Length; i++)
            {
                b.SetValue(Copy(a.GetValue(i), memo, inside), i);
            }
            return b;
        }
        var n = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(o, null);
        memo[o] = n;
        for (var t = o.GetType(); t != null; t = t.BaseType)
        {
            foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                f.SetValue(n, Copy(f.GetValue(o), memo, inside));
            }
        }
        return n;
    }
}

public class GameObject : Object
{
    public string tag = "Untagged";
    public bool activeSelf { get; private set; } = true;
    internal int scene = SceneManager.active;
    internal List<Component> components = new List<Component>();

    public GameObject(string name)
    {
        this.name = name;
        components.Add(new Transform { gameObject = this });
        if (scene >= 0)
        {
            Engine.objects.Add(this);
        }
    }

    public Transform transform => (Transform)components[0];
    public bool activeInHierarchy => activeSelf && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
    public bool CompareTag(string t) => tag == t;
    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
    internal IEnumerable<GameObject> Tree() => transform.children.SelectMany(c => c.gameObject.Tree()).Prepend(this);

    public T AddComponent<T>() where T : Component, new()
    {
        var c = new T { gameObject = this };
        Engine.Serialize(c);
        components.Add(c);
        Engine.Wake(new[] { c }.OfType<MonoBehaviour>());
        return c;
    }

    public void SetActive(bool value)
    {
        if (activeSelf == value)
        {
            return;
        }
        var was = Engine.Behaviours(this).Where(b => b.isActiveAndEnabled && b.awoken).ToList();
        activeSelf = value;
        if (value)
        {
            Engine.Wake(Engine.Behaviours(this));
            return;
        }
        foreach (var b in was)
        {
            Engine.Call(b, "OnDisable");
        }
        var all = Engine.Behaviours(this).ToList();
        Engine.Stop(r => all.Contains(r.owner));
    }

    // Calls the method on every script of this object, as Unity's messages do.
    public void SendMessage(string method, object value = null)
    {
        // A message no script handles is silently dropped, while Unity's SendMessage with its
        // default options logs an error.
        foreach (var b in components.OfType<MonoBehaviour>().ToList())
        {
            if (activeInHierarchy)
            {
                Engine.Call(b, method, value == null ? null : new[] { value });
            }
        }
    }
}

public class Component : Object
{
    public GameObject gameObject;
    public Transform transform => gameObject.transform;
    public string tag => gameObject.tag;
    public bool CompareTag(string t) => gameObject.tag == t;
    public T GetComponent<T>() => gameObject.GetComponent<T>();
    public T GetComponentInChildren<T>() => gameObject.Tree().Select(g => g.GetComponent<T>()).FirstOrDefault(c => c != null);
    public T GetComponentInParent<T>() => transform.parent == null || GetComponent<T>() != null ? GetComponent<T>() : transform.parent.GetComponentInParent<T>();
}

public class MonoBehaviour : Component
{
    bool on = true;
    internal bool awoken, started;

    public bool enabled
    {
        get => on;
        set
        {
            bool live = isActiveAndEnabled && awoken;
            on = value;
            if (live != (isActiveAndEnabled && awoken))
            {
                Engine.Call(this, value ? "OnEnable" : "OnDisable");
            }
        }
    }
    public bool isActiveAndEnabled => on && !destroyed && gameObject.activeInHierarchy;

    public void StartCoroutine(IEnumerator routine)
    {
        var r = new Engine.Routine { owner = this, it = routine };
        Engine.routines.Add(r);
        Engine.Run(r);
    }
    public void StopAllCoroutines() => Engine.Stop(r => r.owner == this);
}

public class WaitForSeconds
{
    internal float seconds;
    public WaitForSeconds(float seconds) { this.seconds = seconds; }
}

public static class Time
{
    public static float deltaTime, time, timeScale = 1;
}

public static class Application
{
    public static bool isPlaying = true;
    public static void Quit() => isPlaying = false;
}

public static class Debug
{
    public static void Log(object message) => Console.Error.WriteLine(message);
}

public class SerializeField : Attribute { }
public class HideInInspector : Attribute { }
public class RangeAttribute : Attribute
{
    /// <summary>
    /// Ignores min and max, which Unity's RangeAttribute keeps for the inspector.
    /// </summary>
    public RangeAttribute(float min, float max) { }
}

// The player loop: what Unity runs each frame, called one step at a time by the start and the tests.
public static class Engine
{
    internal class Routine
    {
        public MonoBehaviour owner;
        public IEnumerator it;
        public float wake;
        public int frame;
        public bool dead;
    }
    internal static List<GameObject> objects = new List<GameObject>();
    internal static List<Routine> routines = new List<Routine>();
    static int frame;

    public static void Reset()
    {
        Unload();
        SceneManager.active = -1;
        SceneManager.scenes.Clear();
        Time.time = 0;
        Time.timeScale = 1;
        Input.Reset();
        Gizmos.lines.Clear();
        Application.isPlaying = true;
    }

    public static void Step(float seconds)
    {
        frame++;
        Input.NewFrame();
        Time.deltaTime = seconds * Time.timeScale;
        Time.time += Time.deltaTime;
        foreach (var b in Live().Where(b => !b.started))
        {
            b.started = true;
            Call(b, "Start");
        }
        if (Time.timeScale > 0)
        {
            // FixedUpdate runs once per step here, while Unity runs it on its own fixed timestep,
            // which can mean zero or several times per frame.
            foreach (var b in Live().Where(b => b.started))
            {
                Call(b, "FixedUpdate");
            }
            Physics2D.Simulate(Time.deltaTime);
        }
        foreach (var b in Live().Where(b => b.started))
        {
            Call(b, "Update");
        }
        foreach (var r in routines.ToArray())
        {
            if (!r.dead && r.frame < frame && Time.time >= r.wake)
            {
                Run(r);
            }
        }
        routines.RemoveAll(r => r.dead);
    }

    static IEnumerable<MonoBehaviour> Live() => objects.ToArray().SelectMany(g => g.components.OfType<MonoBehaviour>().ToArray()).Where(b => b.isActiveAndEnabled);
    internal static IEnumerable<MonoBehaviour> Behaviours(GameObject g) => g.Tree().SelectMany(x => x.components.OfType<MonoBehaviour>());

    internal static void Call(MonoBehaviour b, string method, params object[] args) =>
        b.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(b, BindingFlags.DoNotWrapExceptions, null, args, null);

    internal static void Run(Routine r)
    {
        r.dead |= !r.it.MoveNext();
        r.frame = frame;
        r.wake = r.it.Current is WaitForSeconds w ? Time.time + w.seconds : 0;
    }

    internal static void Stop(Func<Routine, bool> which)
    {
        foreach (var r in routines.Where(which))
        {
            r.dead = true;
        }
    }

    internal static void Wake(IEnumerable<MonoBehaviour> behaviours)
    {
        foreach (var b in behaviours.ToList())
        {
            if (b.gameObject.scene >= 0 && !SceneManager.loading && b.gameObject.activeInHierarchy && !b.destroyed)
            {
                if (!b.awoken)
                {
                    b.awoken = true;
                    Call(b, "Awake");
                }
                if (b.enabled)
                {
                    Call(b, "OnEnable");
                }
            }
        }
    }

    internal static void Unload()
    {
        foreach (var g in objects)
        {
            g.destroyed = true;
            g.components.ForEach(c => c.destroyed = true);
        }
        objects.Clear();
        Stop(r => true);
        Physics2D.touching.Clear();
    }

    // As Unity's serializer leaves them: public and [SerializeField] strings, lists and serializable classes are never null.
    internal static void Serialize(object o)
    {
        foreach (var f in o.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
        {
            var t = f.FieldType;
            if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && f.GetValue(o) == null && t.IsClass && (t.Attributes & TypeAttributes.Serializable) != 0 && !t.IsSubclassOf(typeof(Object)))
            {
                var v = t == typeof(string) ? "" : Activator.CreateInstance(t);
                Serialize(v);
                f.SetValue(o, v);
            }
        }
    }
}
