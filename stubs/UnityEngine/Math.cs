// Plain stand-in for the Unity engine, which is not rebuilt here: only what the game's scripts,
// its start and its tests call. Vectors, rotations (handed on to System.Numerics) and random numbers.
using System;
using System.Globalization;
using Numerics = System.Numerics;

namespace UnityEngine;

public struct Vector3
{
    public float x;
    public float y;
    public float z;

    public Vector3(float x, float y, float z)
    {
        this.x = x;
        this.y = y;
        this.z = z;
    }

    public static Vector3 zero
    {
        get { return new Vector3(0, 0, 0); }
    }

    public float magnitude
    {
        get { return MathF.Sqrt(x * x + y * y + z * z); }
    }

    public Vector3 normalized
    {
        get { return magnitude > 1e-5f ? this / magnitude : zero; }
    }

    // Multiplies this vector by another component by component.
    public void Scale(Vector3 scale)
    {
        x *= scale.x;
        y *= scale.y;
        z *= scale.z;
    }

    public static float Distance(Vector3 a, Vector3 b)
    {
        return (a - b).magnitude;
    }

    // Turns the direction and blends the length from a to b; t is clamped to 0..1.
    public static Vector3 Slerp(Vector3 a, Vector3 b, float t)
    {
        t = Math.Clamp(t, 0.0f, 1.0f);
        float lengthA = a.magnitude;
        float lengthB = b.magnitude;
        float angle = lengthA < 1e-5f || lengthB < 1e-5f ? 0.0f : MathF.Acos(Math.Clamp((a.x * b.x + a.y * b.y + a.z * b.z) / (lengthA * lengthB), -1.0f, 1.0f));
        if (MathF.Sin(angle) < 1e-5f)
        {
            return a + (b - a) * t;
        }
        Vector3 direction = (a / lengthA * MathF.Sin((1 - t) * angle) + b / lengthB * MathF.Sin(t * angle)) / MathF.Sin(angle);
        return direction * (lengthA + (lengthB - lengthA) * t);
    }

    public static Vector3 operator +(Vector3 a, Vector3 b)
    {
        return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
    }

    public static Vector3 operator -(Vector3 a, Vector3 b)
    {
        return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
    }

    public static Vector3 operator *(Vector3 a, float d)
    {
        return new Vector3(a.x * d, a.y * d, a.z * d);
    }

    public static Vector3 operator /(Vector3 a, float d)
    {
        return new Vector3(a.x / d, a.y / d, a.z / d);
    }

    // Equal within 1e-5, so a velocity slowed toward zero comes to count as stopped.
    public static bool operator ==(Vector3 a, Vector3 b)
    {
        return (a - b).magnitude < 1e-5f;
    }

    public static bool operator !=(Vector3 a, Vector3 b)
    {
        return !(a == b);
    }

    public override bool Equals(object other)
    {
        return other is Vector3 v && this == v;
    }

    public override int GetHashCode()
    {
        return HashCode.Combine(x, y, z);
    }

    public override string ToString()
    {
        return string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2})", x, y, z);
    }

    internal Numerics.Vector3 numerics
    {
        get { return new Numerics.Vector3(x, y, z); }
    }

    internal static Vector3 from(Numerics.Vector3 v)
    {
        return new Vector3(v.X, v.Y, v.Z);
    }
}

// A rotation: y up, z forward, angles in degrees, Euler angles applied z, then x, then y.
public struct Quaternion
{
    public float x;
    public float y;
    public float z;
    public float w;

    private const float degrees = 180.0f / MathF.PI;

    public Quaternion(float x, float y, float z, float w)
    {
        this.x = x;
        this.y = y;
        this.z = z;
        this.w = w;
    }

    public static Quaternion identity
    {
        get { return new Quaternion(0, 0, 0, 1); }
    }

    public static Quaternion Euler(float x, float y, float z)
    {
        return from(Numerics.Quaternion.CreateFromYawPitchRoll(y / degrees, x / degrees, z / degrees));
    }

    // The rotation that turns z forward onto the direction, keeping y up.
    public static Quaternion LookRotation(Vector3 forward)
    {
        float level = MathF.Sqrt(forward.x * forward.x + forward.z * forward.z);
        return Euler(MathF.Atan2(-forward.y, level) * degrees, MathF.Atan2(forward.x, forward.z) * degrees, 0);
    }

    public static Quaternion Slerp(Quaternion a, Quaternion b, float t)
    {
        return from(Numerics.Quaternion.Slerp(a.numerics, b.numerics, Math.Clamp(t, 0.0f, 1.0f)));
    }

    // Euler angles in degrees, each from 0 up to 360.
    public Vector3 eulerAngles
    {
        get
        {
            float pitch = MathF.Asin(Math.Clamp(2 * (w * x - y * z), -1.0f, 1.0f));
            float yaw = MathF.Atan2(2 * (x * z + w * y), 1 - 2 * (x * x + y * y));
            float roll = MathF.Atan2(2 * (x * y + w * z), 1 - 2 * (x * x + z * z));
            return new Vector3(wrap(pitch * degrees), wrap(yaw * degrees), wrap(roll * degrees));
        }
    }

    // First b, then a.
    public static Quaternion operator *(Quaternion a, Quaternion b)
    {
        return from(a.numerics * b.numerics);
    }

    public static Vector3 operator *(Quaternion rotation, Vector3 point)
    {
        return Vector3.from(Numerics.Vector3.Transform(point.numerics, rotation.numerics));
    }

    private static float wrap(float angle)
    {
        angle %= 360.0f;
        return angle < 0 ? angle + 360.0f : angle;
    }

    internal static Quaternion inverse(Quaternion rotation)
    {
        return from(Numerics.Quaternion.Inverse(rotation.numerics));
    }

    internal static Quaternion axisAngle(Vector3 axis, float radians)
    {
        return from(Numerics.Quaternion.CreateFromAxisAngle(axis.numerics, radians));
    }

    private Numerics.Quaternion numerics
    {
        get { return new Numerics.Quaternion(x, y, z, w); }
    }

    private static Quaternion from(Numerics.Quaternion q)
    {
        return new Quaternion(q.X, q.Y, q.Z, q.W);
    }
}

public static class Mathf
{
    public static float Abs(float f)
    {
        return Math.Abs(f);
    }

    // The shortest turn from current to target, from -180 up to 180 degrees.
    public static float DeltaAngle(float current, float target)
    {
        return ((target - current) % 360.0f + 540.0f) % 360.0f - 180.0f;
    }
}

public static class Random
{
    private static readonly System.Random generator = new System.Random();

    // A float from min up to, but not including, max.
    public static float Range(float min, float max)
    {
        float value = min + generator.NextSingle() * (max - min);
        return value < max ? value : min;
    }

    // An int from min up to, but not including, max.
    public static int Range(int min, int max)
    {
        return generator.Next(min, max);
    }
}

public struct Ray
{
    public Vector3 origin;
    public Vector3 direction;

    public Ray(Vector3 origin, Vector3 direction)
    {
        this.origin = origin;
        this.direction = direction.normalized;
    }
}
