/*
 * A shot ball. Awake schedules its own destruction. OnTriggerEnter acts only on the first ring
 * part it meets: it leaves an ink dot there, then either bounces off a wall or breaks the ring.
 * While flying back from a wall, the ball ends in one of two ways. Entering the tank is a crash;
 * passing behind the gun is a near miss reported from Update.
 */
using UnityEngine;

/// <summary>
/// A shot ball: it breaks the ring it meets, or flies back from a wall toward the gun.
/// </summary>
public class Ball : MonoBehaviour {
    public GameObject m_prefInqDot;
    public float m_bounceAngle = 20f;
    public float m_lifeTime = 3f;
    public Vector3 m_vecShoot;

    Color m_color;
    bool m_fireMode;
    bool m_hit;
    bool m_back;

    /// <summary>
    /// m_lifeTime is read here, so changing it after the ball is created does not change when it
    /// goes.
    /// </summary>
    void Awake() {
        // A ball that meets nothing goes by itself.
        Destroy(gameObject, m_lifeTime);
    }

    public void SetFireMode(bool fireMode) {
        m_fireMode = fireMode;
    }

    public void SetColor(Color c) {
        m_color = c;
        GetComponent<MeshRenderer>().material.SetColor("_Color", c);
    }

    void Update() {
        // Behind the gun without meeting its tank.
        Gun gun = Game.Instance.m_gun;
        // A negative dot product of the offset from the gun with the shot direction means the ball
        // is behind the gun. For a shot along +z from z = 0, a ball at z = -0.5 gives a negative
        // value.
        if(m_back && Vector3.Dot(transform.position - gun.transform.position, m_vecShoot) < 0) {
            // Cleared so the outcome is reported only once while the destroyed object lives out
            // its frame.
            m_back = false;
            Game.Instance.onNearMiss();
            Destroy(gameObject);
        }
    }

    void OnTriggerEnter(Collider other) {
        if(m_back) {
            if(other.gameObject == Game.Instance.m_gun.m_tank) {
                m_back = false;
                Game.Instance.onCrash();
                Destroy(gameObject);
            }
            return;
        }

        Transform part = other.transform;
        // Anything whose parent carries no Figure, or that has no parent, is ignored.
        Figure figure = part.parent != null ? part.parent.GetComponent<Figure>() : null;
        if(m_hit || figure == null)
            return;
        // Set on the first part met, so a later part does not count twice.
        m_hit = true;

        // The dot is parented to the part, so it moves with it.
        GameObject dot = Instantiate(m_prefInqDot, part);
        dot.transform.position = transform.position;
        dot.GetComponent<InqDot>().Build(m_color);

        if(figure.IsWall(part) && !m_fireMode) {
            m_back = true;
            Rigidbody rb = GetComponent<Rigidbody>();
            // The velocity is reversed, then turned about y by a random angle within
            // ±m_bounceAngle (±20°).
            rb.velocity = Quaternion.Euler(0, Random.Range(-m_bounceAngle, m_bounceAngle), 0) * -rb.velocity;
        } else {
            figure.Crash();
            Game.Instance.onBrickCrash();
            Destroy(gameObject);
        }
    }
}
