// Stand-in for the engine's services that the game calls: time, rendering settings, materials,
// particles, audio, resources, JSON, saved preferences and remote settings. Nothing is drawn or heard.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine;

public static class Time
{
    public static float time;
    public static float deltaTime;
}

public static class Application
{
    public static int targetFrameRate;
}

public static class RenderSettings
{
    public static Color fogColor;
}

public static class Debug
{
    public static void Log(object message) { System.Console.WriteLine(message); }
}

public class Camera : Behaviour
{
    public static Camera main
    {
        // The first active camera is returned here, unlike Unity, which returns the camera tagged
        // MainCamera.
        get { return (Camera)Engine.s_all.Find(c => c is Camera && !c.m_destroyed && c.gameObject.activeInHierarchy); }
    }
}

public class Material : Object
{
    Dictionary<string, Color> m_colors = new Dictionary<string, Color>();

    public void SetColor(string name, Color color) { m_colors[name] = color; }
    public Color GetColor(string name) { Color c; return m_colors.TryGetValue(name, out c) ? c : Color.white; }
}

public class MeshRenderer : Component
{
    Material m_material;

    public Material material { get { return m_material ?? (m_material = new Material()); } }
}

public class ParticleSystem : Component
{
    public bool isPlaying { get; private set; }

    public void Play() { isPlaying = true; }
}

public class AudioClip : Object
{
}

public class AudioSource : Behaviour
{
    public float pitch = 1f;
    public bool mute;

    public void PlayOneShot(AudioClip clip) { }
}

public class TextAsset : Object
{
    public string text;
}

public static class Resources
{
    public static T Load<T>(string path) where T : Object
    {
        string file = Path.Combine("Assets", "Resources", path + ".json");
        if (typeof(T) != typeof(TextAsset) || !File.Exists(file))
            return null;
        return new TextAsset { name = path, text = File.ReadAllText(file) } as T;
    }
}

public static class JsonUtility
{
    public static T FromJson<T>(string json)
    {
        return JsonSerializer.Deserialize<T>(json, new JsonSerializerOptions { IncludeFields = true });
    }

    public static string ToJson(object obj, bool prettyPrint)
    {
        return JsonSerializer.Serialize(obj, obj.GetType(), new JsonSerializerOptions { IncludeFields = true, WriteIndented = prettyPrint });
    }
}

/// <summary>
/// Saved values, kept in a file in the current folder so that they outlive the program.
/// </summary>
public static class PlayerPrefs
{
    const string FileName = "PlayerPrefs.txt";
    static Dictionary<string, int> s_values;

    static Dictionary<string, int> Values
    {
        get
        {
            if (s_values == null)
            {
                s_values = new Dictionary<string, int>();
                if (File.Exists(FileName))
                    foreach (var line in File.ReadAllLines(FileName))
                        s_values[line.Substring(0, line.IndexOf('='))] = int.Parse(line.Substring(line.IndexOf('=') + 1));
            }
            return s_values;
        }
    }

    public static int GetInt(string key, int defaultValue) { int v; return Values.TryGetValue(key, out v) ? v : defaultValue; }

    public static void SetInt(string key, int value)
    {
        Values[key] = value;
        // The file is written on every change, unlike Unity, which writes on PlayerPrefs.Save or
        // on quit.
        Save();
    }

    public static void DeleteAll()
    {
        Values.Clear();
        Save();
    }

    static void Save()
    {
        var lines = new List<string>();
        foreach (var pair in s_values)
            lines.Add(pair.Key + "=" + pair.Value);
        File.WriteAllLines(FileName, lines);
    }
}

/// <summary>
/// The remote config service: it holds no remote values here and answers the default.
/// </summary>
public static class RemoteSettings
{
    public static int GetInt(string key, int defaultValue) { return defaultValue; }
}

public enum FontStyle { Normal, Bold }
