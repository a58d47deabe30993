/*
 * Build asks RoadParts for the level's figure prefab and hands it to the road builder. It keeps
 * the brick count the builder returns, so NumBricks is only valid after Build. The other members
 * give out the platform's points and floor, or play its effects.
 */
using UnityEngine;

/// <summary>
/// One platform of a stage: its tower, the points the gun and the next platform use, and its floor.
/// </summary>
public class Platform : MonoBehaviour {
    public RoadBuilder m_road;
    public Transform m_gunPoint;
    public Transform m_nextPoint;
    public Transform m_towerPoint;
    public MeshRenderer m_floor;
    public ParticleSystem m_finishParts;

    public Platform NextPlatform { get; set; }
    public RoadBuilder Road { get { return m_road; } }
    public int NumBricks { get; private set; }

    public void Build(int level, Skin skin, GameObject finishPref) {
        GameObject figure = GetComponent<RoadParts>().GetPart(level);
        NumBricks = m_road.Build(level, skin, figure, finishPref);
    }

    public Transform GetGunPoint() {
        return m_gunPoint;
    }

    public Transform GetNextPoint() {
        return m_nextPoint;
    }

    public Transform GetTowerPoint() {
        return m_towerPoint;
    }

    public void SetColor(Color c) {
        m_floor.material.SetColor("_Color", c);
    }

    public void FinishFX() {
        GameObject finish = m_road.GetFinishObj();
        // The road may have no finish object, or one without particles; then nothing plays.
        ParticleSystem parts = finish ? finish.GetComponent<ParticleSystem>() : null;
        if(parts)
            parts.Play();
    }

    public void FinishParts() {
        m_finishParts.Play();
    }
}
