using UnityEngine;

public class Flag : MonoBehaviour {

    public GameObject m_flag;
    
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {

        // Sway angle in radians, always within ±0.3: Sin is at most 1 and the Cos factor is at
        // most 0.3.
        float n = Mathf.Sin(Time.time) * Mathf.Abs(Mathf.Cos(Time.time *3f) * 0.3f);

        Vector3 forward = Camera.main.transform.forward;
        // Flattening keeps the flag turning only about the vertical axis.
        forward.y = 0;
        Quaternion qCam = Quaternion.FromToRotation(Vector3.right, forward);
        // Both calls work in radians, so PI / 2 adds a quarter turn.
        m_flag.transform.rotation = Quaternion.EulerAngles(0, qCam.ToEuler().y + Mathf.PI / 2 + n, 0);
	}
}
