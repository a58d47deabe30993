/*
 * A jewel that loses one health point for each Ball entering its trigger, and spins while alive.
 * Hits before the last one play a brief scale pulse on the visual. The last hit scatters the core
 * and visual children with Boom and reports tower completion 0.5 seconds later.
 */
using UnityEngine;

public class JewelBig : MonoBehaviour {
    
    public int m_health = 10;
    public GameObject m_core;
    public GameObject m_visual;

    bool m_killed;

    // Use this for initialization
    void Start () {
		
	}
	
    void OnTriggerEnter( Collider other ) {

        // Requiring positive health stops hits from counting once the jewel is broken.
        if (other.GetComponent<Ball>() != null && m_health > 0 )
        {
            m_health--;

            if (m_health == 0)
            {
                Boom(m_core, 8f, .5f );
                Boom(m_visual, 20, 20);

               Invoke("onComplete", 0.5f);
                SoundsMan.Play("jewel_crash");
            }
            else
            {
                EffectProc ep = m_visual.GetComponent<EffectProc>();
                ep.AddEffect(new FxScale(1f, 1.2f, .06f));
                ep.AddEffect(new FxScale(1.2f, 1f, .03f));
                SoundsMan.Play("jewel_crash");
            }
        }
    }

    /// <summary>
    /// Unfreezes each child's rigidbody and gives it an upward speed between half and all of
    /// forceUp. It also gets a random push of up to forceSide along x and z, plus random spin, and
    /// is destroyed after 5 seconds.
    /// </summary>
    public static void Boom(GameObject root,float forceUp, float forceSide )  {
        foreach (Transform tr in root.transform)
        {
            Rigidbody rb = tr.GetComponent<Rigidbody>();
            Vector3 v = Vector3.up * Random.RandomRange(forceUp/2, forceUp);
            v += Vector3.right * Random.Range(-1f, 1f) * forceSide;
            v += Vector3.forward * Random.Range(-1f, 1f) * forceSide;
            rb.constraints = RigidbodyConstraints.None;
            rb.velocity = v;
            rb.angularVelocity = Vector3.up * Random.Range(-10f, 10f) + Vector3.back * Random.Range(-10f, 10f);
            Destroy(tr.gameObject, 5);
        }
    }


    void onComplete() {
        Game.Instance.onTowerComplete();
    }

    void FixedUpdate () {
        if ( m_health > 0 )
            m_visual.transform.rotation = Quaternion.EulerAngles(0, Time.time, 0);
	}
}
