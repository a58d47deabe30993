using UnityEngine;

/// <summary>
/// Combo fire: kills fill the bar, which decays between kills; a full bar starts fire, which drains
/// it over m_fireTime seconds.
/// </summary>
public class FireBallProc : MonoBehaviour {
    public float m_killFill = 0.1f;
    public float m_decay = 0.3f;
    public float m_fireTime = 3f;

    float m_fill;
    bool m_fire;

    public void onKillBrick() {
        if(m_fire)
            return;

        m_fill += m_killFill;
        if(m_fill >= 1) {
            m_fill = 1;
            m_fire = true;
        }
    }

    void Update() {
        if(!m_fire) {
            m_fill = Mathf.Max(0, m_fill - m_decay * Time.deltaTime);
            return;
        }

        m_fill -= Time.deltaTime / m_fireTime;
        if(m_fill <= 0)
            Reset();
    }

    public float GetFill() {
        return m_fill;
    }

    public bool IsFire() {
        return m_fire;
    }

    public bool IsAccFire() {
        return !m_fire && m_fill > 0;
    }

    public void Reset() {
        m_fill = 0;
        m_fire = false;
    }
}
