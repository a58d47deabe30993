/*
 * Fires balls on a timer while shooting is switched on. Shoot toggles firing, and Update spawns a
 * ball each time the interval has elapsed. Each ball is tinted with the color from SetColorBall
 * and launched along the gun's forward direction at m_shootForce. SetFireMode chooses between the
 * normal and fire ball prefabs and shows the fire skin. Reset stops firing and destroys every ball
 * parented under m_balls, and ResetTank swaps in a fresh tank instance.
 */
using UnityEngine;

public class Gun : MonoBehaviour {

    public GameObject m_prefBall;
    public GameObject m_prefFireBall;
    public GameObject m_prefTank;
    
    public GameObject m_balls;
    public GameObject m_fireSkin;
    public GameObject m_tank;
    public ParticleSystem m_fireStartParts;

    public float m_shootForce;
    public float m_shootInterval = 0.1f;
    public float m_firstShootSleep = 0.06f;

    Color m_ballColor;
    bool m_shootOn;
    bool m_fireMode;
    float m_lastShoot;
    int m_shootCounter;
    
	// Use this for initialization
	void Start () {
        Reset();
	}

    public void Shoot(bool shootOn) {
        // Zeroing the counter makes the next ball count as the first shot, so it gets the extra
        // first-shot delay.
        m_shootCounter = 0;
        m_shootOn = shootOn;
    }
	
	// Update is called once per frame
	void Update () {
        float dif = Time.time - m_lastShoot;
        if (m_shootOn && dif> m_shootInterval) {
            if (m_shootCounter == 0) {
                // Pushing m_lastShoot into the future delays the second ball. With the defaults,
                // the first ball fires at t and the second at t+0.16 rather than t+0.1.
                m_lastShoot = Time.time + m_firstShootSleep;
            } else {
                m_lastShoot = Time.time;
            }
            BornBall();
        }
	}

    public void SetColorBall(Color c) {
        m_ballColor = c;
    }

    public void SetFireMode(bool fireMode) {
        m_fireMode = fireMode;
        m_fireSkin.SetActive(fireMode);

        if (fireMode) {
            SoundsMan.Play("fire_start");
            m_fireStartParts.gameObject.SetActive(true);
            m_fireStartParts.Play();
        }
    }

    public bool IsFireMode { get { return m_fireMode; } }

    void BornBall() {
        GameObject objBall = Instantiate(m_fireMode ? m_prefFireBall : m_prefBall, m_balls.transform, false);

        Ball b = objBall.GetComponent<Ball>();
        b.SetFireMode(m_fireMode);
        if (m_fireMode)
        {
            // The counter is even on every other ball, so the fire sound plays for half of the
            // shots.
            if (m_shootCounter % 2 == 0)
                SoundsMan.Play("fire_gun");
        }
        b.SetColor(m_ballColor);
        // The ball was spawned without keeping its world position, so this places it 0.6 units
        // ahead in m_balls' local space.
        objBall.transform.localPosition = Vector3.forward * 0.6f;

        Rigidbody rb = objBall.GetComponent<Rigidbody>();
        Vector3 v = transform.rotation * Vector3.forward;
        rb.velocity = v * m_shootForce;

        b.m_vecShoot = v;

        m_shootCounter++;
    }

    public void Reset() {
        m_shootOn = false;
        foreach (Transform tr in m_balls.transform) {
            Destroy(tr.gameObject);
        }
    }
    public void ResetTank()
    {
        if (m_tank)
            Destroy(m_tank);
        m_tank = Instantiate(m_prefTank, transform);
    }
}
