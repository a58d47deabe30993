using UnityEngine;

/// <summary>
/// Points won on a stage count toward the next skin; each m_skinCost points unlock one.
/// </summary>
public class SkinUnlockSys : MonoBehaviour {
    private static SkinUnlockSys _instance;
    public static SkinUnlockSys Instance {
        get { return _instance; }
    }

    void Awake() {
        _instance = this;
    }

    public int m_skinCost = 100;

    int m_levelScores;

    public void LevelScores(int scores) {
        m_levelScores += scores;
    }

    public void GameOver() {
        m_levelScores = 0;
    }

    public void LevelCompleted(int level) {
        int points = Stats.Instance.GetParamInt("skin_points", 0) + m_levelScores;
        m_levelScores = 0;

        for(; points >= m_skinCost; points -= m_skinCost)
            Stats.Instance.skin++;

        Stats.Instance.SetParam("skin_points", points);
    }
}
