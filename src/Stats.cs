using UnityEngine;

/// <summary>
/// Saved progress: each value is read from and written to PlayerPrefs.
/// </summary>
public class Stats {
    private static Stats _instance;
    public static Stats Instance {
        get {
            if(_instance == null)
                _instance = new Stats();
            return _instance;
        }
    }

    public int stage {
        get { return PlayerPrefs.GetInt("stage", 1); }
        set { PlayerPrefs.SetInt("stage", value); }
    }

    public int level {
        get { return PlayerPrefs.GetInt("level", 1); }
        set { PlayerPrefs.SetInt("level", value); }
    }

    public int scores {
        get { return PlayerPrefs.GetInt("scores", 0); }
        set { PlayerPrefs.SetInt("scores", value); }
    }

    /// <summary>
    /// Keeps the larger of the saved best and the value given.
    /// </summary>
    public int bestScores {
        get { return PlayerPrefs.GetInt("best_scores", 0); }
        set {
            if(value > bestScores)
                PlayerPrefs.SetInt("best_scores", value);
        }
    }

    public int skin {
        get { return PlayerPrefs.GetInt("skin", 0); }
        set { PlayerPrefs.SetInt("skin", value); }
    }

    public bool muteVibro {
        get { return PlayerPrefs.GetInt("mute_vibro", 0) == 1; }
        set { PlayerPrefs.SetInt("mute_vibro", value ? 1 : 0); }
    }

    public bool muteSFX {
        get { return PlayerPrefs.GetInt("mute_sfx", 0) == 1; }
        set { PlayerPrefs.SetInt("mute_sfx", value ? 1 : 0); }
    }

    public int GetParamInt(string name, int def) {
        return PlayerPrefs.GetInt("param_" + name, def);
    }

    public void SetParam(string name, int value) {
        PlayerPrefs.SetInt("param_" + name, value);
    }

    public int GetRemoteInt(string name, int def) {
        return RemoteSettings.GetInt(name, def);
    }

    /// <summary>
    /// Days since the first day the game was played; the first call saves that day.
    /// </summary>
    public int DaysFromStart() {
        int today = (int)(System.DateTime.Now.Ticks / System.TimeSpan.TicksPerDay);
        if(PlayerPrefs.GetInt("first_day", 0) == 0)
            PlayerPrefs.SetInt("first_day", today);
        return today - PlayerPrefs.GetInt("first_day", today);
    }
}
