/*
 * Drives a queue of timed animations on one object, a frame at a time. EffectProc.Update takes the
 * head of its list plus every effect chained to it by the parallel flag, and steps each with the
 * frame's delta. Effect.Step calls Begin once, then Apply with a 0..1 progress. Subclasses blend
 * position, rotation, scale or Graphic alpha. Finished effects leave the list, which lets later
 * ones start.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A timed step of an EffectProc; the base effect is a plain delay. A parallel effect runs together
/// with the one after it.
/// </summary>
public class Effect
{
    /// <summary>
    /// Duration in seconds; zero or less gives progress 1 on the first step.
    /// </summary>
    public float m_time;
    /// <summary>
    /// When set, the next effect in the list runs in the same frames as this one.
    /// </summary>
    public bool m_parallel;

    /// <summary>
    /// Assigned on the first Step, so Begin and Apply can use it but the constructor cannot.
    /// </summary>
    protected GameObject m_obj;
    float m_elapsed;
    bool m_started;

    public Effect(float time, bool parallel = false) {
        m_time = time;
        m_parallel = parallel;
    }

    /// <summary>
    /// Advances the effect; true once it is done.
    /// </summary>
    public bool Step(GameObject obj, float dt) {
        if(!m_started) {
            m_started = true;
            m_obj = obj;
            Begin();
        }
        m_elapsed += dt;
        // Example: time 0.5 and elapsed 0.2 give progress 0.4.
        float t = m_time > 0 ? Mathf.Clamp01(m_elapsed / m_time) : 1;
        Apply(t);
        // The last Apply always gets exactly 1, so the object ends on the target value.
        return t >= 1;
    }

    protected virtual void Begin() {
    }

    protected virtual void Apply(float t) {
    }
}

public class FxMoveTo : Effect
{
    Vector3 m_from;
    Vector3 m_to;
    bool m_local;

    public FxMoveTo(Vector3 to, bool local, float time) : base(time) {
        m_to = to;
        m_local = local;
    }

    protected override void Begin() {
        // The start is read when the effect begins, so moves queued before it are already applied.
        m_from = m_local ? m_obj.transform.localPosition : m_obj.transform.position;
    }

    protected override void Apply(float t) {
        if(m_local)
            m_obj.transform.localPosition = Vector3.Lerp(m_from, m_to, t);
        else
            m_obj.transform.position = Vector3.Lerp(m_from, m_to, t);
    }
}

public class FxRotateQ : Effect
{
    Quaternion m_from;
    Quaternion m_to;

    public FxRotateQ(Quaternion from, Quaternion to, float time, bool parallel) : base(time, parallel) {
        m_from = from;
        m_to = to;
    }

    protected override void Apply(float t) {
        m_obj.transform.localRotation = Quaternion.Slerp(m_from, m_to, t);
    }
}

public class FxScale : Effect
{
    protected Vector3 m_from;
    Vector3 m_to;

    public FxScale(Vector3 from, Vector3 to, float time, bool parallel = false) : base(time, parallel) {
        m_from = from;
        m_to = to;
    }

    public FxScale(float from, float to, float time) : this(Vector3.one * from, Vector3.one * to, time) {
    }

    protected override void Apply(float t) {
        m_obj.transform.localScale = Vector3.Lerp(m_from, m_to, t);
    }
}

/// <summary>
/// Scales from wherever the object is when the effect starts.
/// </summary>
public class FxScaleTo : FxScale
{
    /// <summary>
    /// Begin overwrites this zero start with the scale the object has at that moment.
    /// </summary>
    public FxScaleTo(Vector3 to, float time, bool parallel) : base(Vector3.zero, to, time, parallel) {
    }

    protected override void Begin() {
        m_from = m_obj.transform.localScale;
    }
}

/// <summary>
/// Fades the alpha of the object's Graphic.
/// </summary>
public class FxOpacity : Effect
{
    float m_from;
    float m_to;

    public FxOpacity(float from, float to, float time, bool parallel = false) : base(time, parallel) {
        m_from = from;
        m_to = to;
    }

    protected override void Apply(float t) {
        // The object must carry a Graphic; it is looked up again each frame.
        Graphic graphic = m_obj.GetComponent<Graphic>();
        Color c = graphic.color;
        c.a = Mathf.Lerp(m_from, m_to, t);
        graphic.color = c;
    }
}

/// <summary>
/// Runs its effects in order, each parallel one together with the one after it.
/// </summary>
public class EffectProc : MonoBehaviour {
    private List<Effect> m_effects = new List<Effect>();

    public void AddEffect(Effect effect) {
        m_effects.Add(effect);
    }

    public bool HasEffects() {
        return m_effects.Count > 0;
    }

    public void ClearEffects() {
        m_effects.Clear();
    }

    void Update() {
        // Example: A and B parallel, then C, then D: count grows to 3, so A, B and C run together.
        int count = 1;
        while(count < m_effects.Count && m_effects[count - 1].m_parallel)
            count++;

        // The loop walks a copy so that removing finished effects does not break it; Min gives an
        // empty range when the list is empty.
        var running = m_effects.GetRange(0, Mathf.Min(count, m_effects.Count));
        foreach(Effect effect in running) {
            // Each finished effect is removed, and the next frame rebuilds the group from the new
            // head.
            if(effect.Step(gameObject, Time.deltaTime))
                m_effects.Remove(effect);
        }
    }
}
