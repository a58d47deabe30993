/*
 * Holds per-level road and car parameters. Awake replaces the inspector list with the "levels"
 * text resource when that resource exists and is non-empty; ToJSON writes the list back to that
 * asset file. LevelsJSON wraps the list because JsonUtility cannot read a bare top-level list.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Level
{
    public List<int> listParts;
    public List<int> listFinishParts;
    public int numCars = 6;
    public int numSegments = 3;
    public float carSpeed = 2;
    public float minCarDistance = 2;
    public float maxCarDistance = 5;
}

[System.Serializable]
public class LevelsJSON
{
    public List<Level> levels;
}

public class RoadConfig : MonoBehaviour
{
    public List<Level> m_levels;

    void Awake()
    {
        LoadJSON();
    }

    /// <summary>
    /// Returns null for any index outside the list.
    /// </summary>
    public Level GetLevel(int i)
    {
        if (i >= 0 && i < m_levels.Count)
        {
            return m_levels[Mathf.Clamp(i, 0, m_levels.Count)];
        }
        return null;
    }

    void LoadJSON()
    {
        var ta = Resources.Load<TextAsset>("levels");
        var str = ta != null ? ta.text : "";
        if (!string.IsNullOrEmpty(str))
        {
            var loaded = JsonUtility.FromJson<LevelsJSON>(str);
            m_levels = loaded.levels;
        }
    }

    void ToJSON()
    {
        var lvl = new LevelsJSON()
        {
            levels = m_levels
        };
        var json = JsonUtility.ToJson(lvl, true);
        System.IO.File.WriteAllText("Assets/Resources/levels.json", json);
    }
}
