// Stand-in for the game engine (Unity) that hosts the game: its objects, components and frame loop,
// only as far as the game's scripts call them. Nothing is drawn.
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine;

public class Object
{
    public string name;
    internal bool m_destroyed;

    // False for null and for destroyed objects, as the engine's own check.
    public static implicit operator bool(Object obj) { return !ReferenceEquals(obj, null) && !obj.m_destroyed; }

    public static GameObject Instantiate(GameObject original) { return Instantiate(original, null); }

    // A copy of the whole tree; fields that point into the original tree point into the copy.
    public static GameObject Instantiate(GameObject original, Transform parent, bool worldPositionStays = false)
    {
        var map = new Dictionary<Object, Object>();
        var copy = CopyTree(original, map);
        foreach (var pair in map)
        {
            if (pair.Key is Transform)
                continue;
            // Only public fields are copied. Unity also copies private fields marked
            // SerializeField, which are left at their defaults here.
            foreach (var field in pair.Key.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                object value = field.GetValue(pair.Key);
                field.SetValue(pair.Value, value is Object obj && map.TryGetValue(obj, out var inCopy) ? inCopy : value);
            }
        }
        // worldPositionStays is ignored, so local coordinates are always kept. Unity keeps the
        // world position when it is true.
        copy.transform.SetParent(parent, false);
        copy.AwakeTree();
        return copy;
    }

    static GameObject CopyTree(GameObject original, Dictionary<Object, Object> map)
    {
        var copy = new GameObject(original.name) { m_active = original.m_active };
        Transform from = original.transform, to = copy.transform;
        (to.localPosition, to.localRotation, to.localScale) = (from.localPosition, from.localRotation, from.localScale);
        map[original] = copy;
        map[from] = to;
        foreach (var comp in original.m_components)
            if (!(comp is Transform))
                map[comp] = copy.Attach((Component)System.Activator.CreateInstance(comp.GetType(), true));
        foreach (var child in from.m_children)
            CopyTree(child.gameObject, map).transform.SetParent(to, false);
        return copy;
    }

    /// <summary>
    /// Only GameObjects can be destroyed here, and a component makes this cast throw. Unity also
    /// removes a single component.
    /// </summary>
    public static void Destroy(Object obj, float t = 0f) { Engine.s_destroys.Add(((GameObject)obj, Time.time + t)); }
}

public class GameObject : Object
{
    internal bool m_active = true;
    internal List<Component> m_components = new List<Component>();

    public GameObject(string name)
    {
        this.name = name;
        Attach(new Transform());
    }

    public Transform transform { get { return (Transform)m_components[0]; } }
    public bool activeSelf { get { return m_active; } }
    public bool activeInHierarchy { get { return m_active && (transform.m_parent == null || transform.m_parent.gameObject.activeInHierarchy); } }

    internal Component Attach(Component comp)
    {
        comp.m_gameObject = this;
        m_components.Add(comp);
        Engine.s_all.Add(comp);
        return comp;
    }

    public T AddComponent<T>() where T : Component
    {
        var comp = (T)Attach((Component)System.Activator.CreateInstance(typeof(T), true));
        if (activeInHierarchy && comp is MonoBehaviour mb)
            mb.RunAwake();
        return comp;
    }

    public T GetComponent<T>() where T : class { return m_components.Find(c => c is T) as T; }

    public void SetActive(bool value)
    {
        m_active = value;
        AwakeTree();
    }

    // Awake runs once on each component that is active in hierarchy.
    internal void AwakeTree()
    {
        if (!activeInHierarchy)
            return;
        foreach (var comp in m_components.ToArray())
            (comp as MonoBehaviour)?.RunAwake();
        foreach (var child in transform.m_children.ToArray())
            child.gameObject.AwakeTree();
    }

    internal void DestroyTree()
    {
        m_destroyed = true;
        m_components.ForEach(c => c.m_destroyed = true);
        transform.m_children.ForEach(c => c.gameObject.DestroyTree());
    }
}

public class Component : Object
{
    internal GameObject m_gameObject;

    public GameObject gameObject { get { return m_gameObject; } }
    public Transform transform { get { return m_gameObject.transform; } }
    public T GetComponent<T>() where T : class { return m_gameObject.GetComponent<T>(); }
}

public class Transform : Component, IEnumerable
{
    internal Transform m_parent;
    internal List<Transform> m_children = new List<Transform>();

    public Vector3 localPosition;
    public Quaternion localRotation = Quaternion.identity;
    public Vector3 localScale = Vector3.one;

    public Transform parent { get { return m_parent; } }
    public int childCount { get { return m_children.Count; } }
    public Transform GetChild(int i) { return m_children[i]; }
    public IEnumerator GetEnumerator() { return m_children.ToArray().GetEnumerator(); }
    public Vector3 forward { get { return rotation * Vector3.forward; } }
    public void DetachChildren() { foreach (var child in m_children.ToArray()) child.SetParent(null); }

    Vector3 lossyScale { get { return m_parent == null ? localScale : Vector3.Scale(m_parent.lossyScale, localScale); } }

    public Vector3 position
    {
        get { return m_parent == null ? localPosition : m_parent.position + m_parent.rotation * Vector3.Scale(m_parent.lossyScale, localPosition); }
        set
        {
            if (m_parent == null) { localPosition = value; return; }
            Vector3 s = m_parent.lossyScale, p = Quaternion.Inverse(m_parent.rotation) * (value - m_parent.position);
            localPosition = new Vector3(s.x == 0 ? 0 : p.x / s.x, s.y == 0 ? 0 : p.y / s.y, s.z == 0 ? 0 : p.z / s.z);
        }
    }

    public Quaternion rotation
    {
        get { return m_parent == null ? localRotation : m_parent.rotation * localRotation; }
        set { localRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value; }
    }

    public void SetParent(Transform parent, bool worldPositionStays = true)
    {
        var (pos, rot) = (position, rotation);
        m_parent?.m_children.Remove(this);
        m_parent = parent;
        parent?.m_children.Add(this);
        if (worldPositionStays)
            (position, rotation) = (pos, rot);
    }
}

public class Behaviour : Component
{
}

public class MonoBehaviour : Behaviour
{
    static readonly Dictionary<(System.Type, string), MethodInfo> s_methods = new Dictionary<(System.Type, string), MethodInfo>();
    bool m_awoken;
    internal bool m_started;

    internal void RunAwake()
    {
        if (!m_awoken)
        {
            m_awoken = true;
            Call("Awake");
        }
    }

    internal bool Live { get { return m_awoken && !m_destroyed && gameObject.activeInHierarchy; } }

    // The engine's messages are found by name, private ones too.
    internal void Call(string method, params object[] args)
    {
        var key = (GetType(), method);
        if (!s_methods.TryGetValue(key, out var info))
            s_methods[key] = info = GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        info?.Invoke(this, info.GetParameters().Length == 0 ? null : args);
    }

    public void Invoke(string method, float delay) { Engine.s_invokes.Add((this, method, Time.time + delay)); }
}

/// <summary>
/// The host's frame loop: one Tick a frame; Clear drops every object for a fresh scene.
/// </summary>
public static class Engine
{
    internal static List<Component> s_all = new List<Component>();
    internal static List<(GameObject obj, float time)> s_destroys = new List<(GameObject, float)>();
    internal static List<(MonoBehaviour target, string method, float time)> s_invokes = new List<(MonoBehaviour, string, float)>();

    public static void Clear()
    {
        s_all.Clear();
        s_destroys.Clear();
        s_invokes.Clear();
        Physics.s_touching.Clear();
        Time.time = 0;
        Random.seed = Random.StartSeed;
    }

    static void Each(System.Action<MonoBehaviour> action)
    {
        foreach (var comp in s_all.ToArray())
            if (comp is MonoBehaviour mb && mb.Live)
                action(mb);
    }

    // Due within a hair of now, so sums of frame times do not miss their frame.
    static bool Due(float time) { return time <= Time.time + 1e-4f; }

    public static void Tick(float dt)
    {
        Time.time += dt;
        Time.deltaTime = dt;
        Each(mb => { if (!mb.m_started) { mb.m_started = true; mb.Call("Start"); } });
        Each(mb => mb.Call("FixedUpdate"));
        Physics.Step(dt);
        Each(mb => mb.Call("Update"));

        var invokes = s_invokes.FindAll(i => Due(i.time));
        s_invokes.RemoveAll(i => Due(i.time));
        foreach (var invoke in invokes)
            if (invoke.target)
                invoke.target.Call(invoke.method);

        var destroys = s_destroys.FindAll(d => Due(d.time));
        s_destroys.RemoveAll(d => Due(d.time));
        foreach (var destroy in destroys)
        {
            if (!destroy.obj)
                continue;
            destroy.obj.transform.SetParent(null, false);
            destroy.obj.DestroyTree();
        }
        if (destroys.Count > 0)
            s_all.RemoveAll(c => c.m_destroyed);
    }
}
