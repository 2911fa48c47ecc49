// Stand-in for the Unity engine: the vectors, rotations and numbers that the scripts use.
using N = System.Numerics;

namespace UnityEngine;

public struct Vector3
{
    public float x, y, z;

    public Vector3(float x, float y, float z)
    {
        this.x = x;
        this.y = y;
        this.z = z;
    }

    /// <summary>
    /// Any index other than 0 or 1 gives z here, whereas Unity's indexer throws for indices outside
    /// 0 to 2.
    /// </summary>
    internal float this[int index] => index == 0 ? x : index == 1 ? y : z;

    public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
    public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
    public static Vector3 operator /(Vector3 a, float d) => a * (1 / d);
    public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Mathf.Clamp(t, 0, 1);
    public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
}

public struct Quaternion
{
    N.Quaternion value;

    Quaternion(N.Quaternion value) => this.value = value;

    public static Quaternion identity => new Quaternion(N.Quaternion.Identity);

    // Degrees, turned about z, then x, then y.
    public static Quaternion Euler(float x, float y, float z) =>
        new Quaternion(N.Quaternion.CreateFromYawPitchRoll(y * MathF.PI / 180, x * MathF.PI / 180, z * MathF.PI / 180));

    public static Quaternion Inverse(Quaternion rotation) => new Quaternion(N.Quaternion.Inverse(rotation.value));
    public static Quaternion Lerp(Quaternion a, Quaternion b, float t) => new Quaternion(N.Quaternion.Lerp(a.value, b.value, Mathf.Clamp(t, 0, 1)));
    public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(a.value * b.value);

    public static Vector3 operator *(Quaternion rotation, Vector3 point)
    {
        N.Vector3 turned = N.Vector3.Transform(new N.Vector3(point.x, point.y, point.z), rotation.value);
        return new Vector3(turned.X, turned.Y, turned.Z);
    }
}

public static class Mathf
{
    public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
}

public static class Random
{
    static readonly System.Random random = new System.Random();

    public static int Range(int min, int max) => random.Next(min, max);
}
