/*
 * A single-hit jewel. The first Ball to enter its trigger scatters the core, plays the crash sound
 * and reports completion after 0.5 seconds. m_kill blocks any repeats and stops the spin.
 */
using UnityEngine;

public class JewelOne : MonoBehaviour {

    public GameObject m_core;
    bool m_kill;

    void OnTriggerEnter( Collider other ) {
        
        if (other.GetComponent<Ball>() != null && !m_kill )
        {
            m_kill = true;
            Invoke("onComplete", 0.5f); 
            JewelBig.Boom(m_core, 8f, 12f );

            SoundsMan.Play( "jewel_crash" );
        }
    }

    void onComplete() {
       Game.Instance.onTowerComplete();
    }

    // Update is called once per frame
    void FixedUpdate () {
        if (!m_kill )
            m_core.transform.rotation = Quaternion.EulerAngles(0, Time.time, 0);
	}
}
