using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One ring of the tower; its parts are its first m_numParts children.
/// </summary>
public class Figure : MonoBehaviour {
    public int m_numParts = 8;
    public Figure m_nextFigure;

    private static readonly List<int> s_noWalls = new List<int>(new int[10]);
    private List<Transform> m_walls = new List<Transform>();

    public void SetMask(List<int> mask, Color color, Color wallColor) {
        m_walls.Clear();
        for(int i = 0; i < m_numParts; i++) {
            Transform part = transform.GetChild(i);
            if(mask[i] == 1)
                m_walls.Add(part);
            part.GetComponent<MeshRenderer>().material.SetColor("_Color", mask[i] == 1 ? wallColor : color);
        }
    }

    public void SetColors(Color color) {
        SetMask(s_noWalls, color, color);
    }

    public bool IsWall(Transform part) {
        return m_walls.Contains(part);
    }

    /// <summary>
    /// The parts fly off and leave the figure, so an empty figure stays in the tower.
    /// </summary>
    public void Crash() {
        JewelBig.Boom(gameObject, 6f, 4f);
        foreach(Transform part in transform)
            part.SetParent(null);
    }
}
