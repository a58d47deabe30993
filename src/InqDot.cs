/*
 * A tinted decal dot that fades out over a random 15 to 25 second lifetime and destroys itself
 * just after. Build sets the color and rebuilds the decal, and Update lowers the alpha linearly.
 */
using UnityEngine;

public class InqDot : MonoBehaviour {

    float m_time;
    MeshRenderer mr;
    float m_lifeTime = 3;
    DecalSystem.Decal m_decal;
    Color m_color;


    private void Awake()
    {
        m_lifeTime = Random.Range(15f, 25f);
        mr = GetComponent<MeshRenderer>();
        Destroy(gameObject, m_lifeTime + 0.1f);
    }

    public void Build( Color c )
    {
        if (mr == null)
            mr = GetComponent<MeshRenderer>();
        mr.material.SetColor("_Color", c);
        m_color = c;
        m_decal = GetComponent<DecalSystem.Decal>();
        m_decal.BuildAndSetDirty();
    }

    void Update () {
        m_time += Time.deltaTime;
        // For example, 5 seconds into a 20 second life gives an alpha of 0.75.
        float n = 1 - Mathf.Clamp01(m_time / m_lifeTime); 
        Color c = m_color;
        c.a = n;
        mr.material.SetColor("_Color", c);
    }

}
