using System.Collections.Generic;
using UnityEngine;

public class PlatformCountMan : MonoBehaviour {
    public List<int> m_counts = new List<int>();

    /// <summary>
    /// Stage 1 takes the first count; stages past the end of the list keep the last.
    /// </summary>
    public int GetCountPlatforms(int stage) {
        return m_counts[Mathf.Clamp(stage - 1, 0, m_counts.Count - 1)];
    }
}
