/*
 * Returns prefabs by index, clamped so out-of-range indices get the first or last entry.
 */
using System.Collections.Generic;
using UnityEngine;

public class RoadParts : MonoBehaviour
{
    public List<GameObject> m_listParts = new List<GameObject>();
    public List<GameObject> m_listFinishParts = new List<GameObject>();

    public GameObject GetPart(int i)
    {
        return m_listParts[Mathf.Clamp(i, 0, m_listParts.Count - 1)];
    }

    public GameObject GetFinishPart(int i)
    {
        return m_listFinishParts[Mathf.Clamp(i, 0, m_listFinishParts.Count - 1)];
    }
}
