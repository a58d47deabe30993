// Stand-in for the engine's math types: vectors, rotations, colours and its random numbers.
using N = System.Numerics;

namespace UnityEngine;

public struct Vector3
{
    public float x, y, z;

    public Vector3(float x, float y, float z) { (this.x, this.y, this.z) = (x, y, z); }

    public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
    public static Vector3 one { get { return new Vector3(1, 1, 1); } }
    public static Vector3 up { get { return new Vector3(0, 1, 0); } }
    public static Vector3 down { get { return new Vector3(0, -1, 0); } }
    public static Vector3 right { get { return new Vector3(1, 0, 0); } }
    public static Vector3 forward { get { return new Vector3(0, 0, 1); } }
    public static Vector3 back { get { return new Vector3(0, 0, -1); } }

    public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
    public static Vector3 operator -(Vector3 a, Vector3 b) { return a + -b; }
    public static Vector3 operator -(Vector3 a) { return a * -1; }
    public static Vector3 operator *(Vector3 a, float f) { return new Vector3(a.x * f, a.y * f, a.z * f); }
    public static Vector3 operator *(float f, Vector3 a) { return a * f; }
    public static Vector3 operator /(Vector3 a, float f) { return a * (1 / f); }

    public static float Dot(Vector3 a, Vector3 b) { return a.x * b.x + a.y * b.y + a.z * b.z; }
    public static Vector3 Scale(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }
    public static float Distance(Vector3 a, Vector3 b) { return (float)System.Math.Sqrt(Dot(a - b, a - b)); }
    public static Vector3 Lerp(Vector3 a, Vector3 b, float t) { return a + (b - a) * Mathf.Clamp01(t); }

    internal N.Vector3 N { get { return new N.Vector3(x, y, z); } }
    internal static Vector3 From(N.Vector3 v) { return new Vector3(v.X, v.Y, v.Z); }
}

/// <summary>
/// Rotations, worked by System.Numerics; Euler angles about z, then x, then y, as the engine does.
/// </summary>
public struct Quaternion
{
    N.Quaternion q;

    Quaternion(N.Quaternion q) { this.q = q; }

    public static Quaternion identity { get { return new Quaternion(N.Quaternion.Identity); } }

    public static Quaternion EulerAngles(float x, float y, float z) { return new Quaternion(N.Quaternion.CreateFromYawPitchRoll(y, x, z)); }
    public static Quaternion Euler(float x, float y, float z) { return EulerAngles(x * Mathf.PI / 180, y * Mathf.PI / 180, z * Mathf.PI / 180); }

    public Vector3 ToEuler()
    {
        return new Vector3((float)System.Math.Asin(Mathf.Clamp(2 * (q.W * q.X - q.Y * q.Z), -1, 1)),
            (float)System.Math.Atan2(2 * (q.X * q.Z + q.W * q.Y), 1 - 2 * (q.X * q.X + q.Y * q.Y)),
            (float)System.Math.Atan2(2 * (q.X * q.Y + q.W * q.Z), 1 - 2 * (q.X * q.X + q.Z * q.Z)));
    }

    public static Quaternion FromToRotation(Vector3 from, Vector3 to)
    {
        N.Vector3 a = N.Vector3.Normalize(from.N), b = N.Vector3.Normalize(to.N), axis = N.Vector3.Cross(a, b);
        float dot = Mathf.Clamp(N.Vector3.Dot(a, b), -1, 1);
        if (axis.Length() < 1e-6f)
            axis = N.Vector3.Cross(a, System.Math.Abs(a.Y) < 0.9f ? N.Vector3.UnitY : N.Vector3.UnitX);
        return new Quaternion(N.Quaternion.CreateFromAxisAngle(N.Vector3.Normalize(axis), (float)System.Math.Acos(dot)));
    }

    public static Quaternion Inverse(Quaternion r) { return new Quaternion(N.Quaternion.Inverse(r.q)); }
    public static Quaternion Slerp(Quaternion a, Quaternion b, float t) { return new Quaternion(N.Quaternion.Slerp(a.q, b.q, Mathf.Clamp01(t))); }
    public static Quaternion operator *(Quaternion a, Quaternion b) { return new Quaternion(a.q * b.q); }
    public static Vector3 operator *(Quaternion r, Vector3 v) { return Vector3.From(N.Vector3.Transform(v.N, r.q)); }
}

public struct Color
{
    public float r, g, b, a;

    public Color(float r, float g, float b, float a = 1f) { (this.r, this.g, this.b, this.a) = (r, g, b, a); }

    public static Color red { get { return new Color(1, 0, 0); } }
    public static Color white { get { return new Color(1, 1, 1); } }

    public static Color Lerp(Color c1, Color c2, float t)
    {
        t = Mathf.Clamp01(t);
        return new Color(c1.r + (c2.r - c1.r) * t, c1.g + (c2.g - c1.g) * t, c1.b + (c2.b - c1.b) * t, c1.a + (c2.a - c1.a) * t);
    }

    /// <summary>
    /// Colours match exactly here, channel by channel; Unity compares them with a small tolerance.
    /// </summary>
    public static bool operator ==(Color c1, Color c2) { return (c1.r, c1.g, c1.b, c1.a) == (c2.r, c2.g, c2.b, c2.a); }
    public static bool operator !=(Color c1, Color c2) { return !(c1 == c2); }
    public override bool Equals(object other) { return other is Color c && c == this; }
    public override int GetHashCode() { return (r, g, b, a).GetHashCode(); }
}

public static class Mathf
{
    public const float PI = (float)System.Math.PI;

    public static float Sin(float f) { return (float)System.Math.Sin(f); }
    public static float Cos(float f) { return (float)System.Math.Cos(f); }
    public static float Abs(float f) { return System.Math.Abs(f); }
    public static int Min(int a, int b) { return System.Math.Min(a, b); }
    public static float Min(float a, float b) { return System.Math.Min(a, b); }
    public static float Max(float a, float b) { return System.Math.Max(a, b); }
    /// <summary>
    /// System.Math.Clamp throws when min is above max, for example on an empty list's count - 1;
    /// Unity's Mathf.Clamp does not throw.
    /// </summary>
    public static int Clamp(int value, int min, int max) { return System.Math.Clamp(value, min, max); }
    public static float Clamp(float value, float min, float max) { return System.Math.Clamp(value, min, max); }
    public static float Clamp01(float value) { return Clamp(value, 0f, 1f); }
    public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp01(t); }
}

/// <summary>
/// One counter is the whole state, so a seed read and set back resumes the sequence; every run
/// starts from the same seed.
/// </summary>
public static class Random
{
    internal const int StartSeed = 12345;
    /// <summary>
    /// Unity seeds its generator differently on each run; here it is fixed.
    /// </summary>
    static uint s_state = StartSeed;

    public static int seed { get { return (int)s_state; } set { s_state = (uint)value; } }

    static float Next()
    {
        uint z = s_state += 0x9E3779B9;
        z = (z ^ (z >> 16)) * 0x85EBCA6B;
        z = (z ^ (z >> 13)) * 0xC2B2AE35;
        return ((z ^ (z >> 16)) >> 8) / 16777216f;
    }

    /// <summary>
    /// Next stays below 1, so max is never returned, while Unity's float Range can return max.
    /// </summary>
    public static float Range(float min, float max) { return min + Next() * (max - min); }
    public static float RandomRange(float min, float max) { return Range(min, max); }
    public static int Range(int min, int max) { return max <= min ? min : min + (int)(Next() * (max - min)); }
}
