// Stand-in for the engine's physics: bodies move by their velocity, with no gravity, and sphere
// colliders where at least one is a trigger report when they begin to touch.
using System.Collections.Generic;

namespace UnityEngine;

public enum RigidbodyConstraints { None }

public class Rigidbody : Component
{
    public Vector3 velocity;
    public Vector3 angularVelocity;
    public RigidbodyConstraints constraints;
}

public class Collider : Component
{
    public float radius = 0.5f;
    public bool isTrigger;
}

public static class Physics
{
    internal static HashSet<(Collider, Collider)> s_touching = new HashSet<(Collider, Collider)>();

    internal static void Step(float dt)
    {
        var live = Engine.s_all.FindAll(c => !c.m_destroyed && c.gameObject.activeInHierarchy);
        foreach (var comp in live)
            if (comp is Rigidbody rb && Vector3.Dot(rb.velocity, rb.velocity) > 0)
                rb.transform.position += rb.velocity * dt;

        var colliders = live.FindAll(c => c is Collider).ConvertAll(c => (col: (Collider)c, pos: c.transform.position,
            body: c.GetComponent<Rigidbody>() != null));
        var touching = new HashSet<(Collider, Collider)>();
        for (int i = 0; i < colliders.Count; i++)
            for (int j = i + 1; j < colliders.Count; j++)
            {
                var (a, b) = (colliders[i], colliders[j]);
                if ((a.col.isTrigger || b.col.isTrigger) && (a.body || b.body) && a.col.gameObject != b.col.gameObject
                    && Vector3.Distance(a.pos, b.pos) < a.col.radius + b.col.radius
                    && touching.Add((a.col, b.col)) && !s_touching.Contains((a.col, b.col)))
                {
                    Send(a.col, b.col);
                    Send(b.col, a.col);
                }
            }
        // Pairs still in contact carry over, so OnTriggerEnter fires once per contact. This stub
        // never sends OnTriggerStay or OnTriggerExit, which Unity does.
        s_touching = touching;
    }

    static void Send(Collider to, Collider other)
    {
        foreach (var comp in to.gameObject.m_components.ToArray())
            if (comp is MonoBehaviour mb && mb.Live)
                mb.Call("OnTriggerEnter", other);
    }
}
