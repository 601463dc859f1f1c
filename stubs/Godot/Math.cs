// Stand-in for Godot's C# API: the math types that the game uses.
using System;

namespace Godot;

public struct Vector2 : IEquatable<Vector2>
{
	public float X;
	public float Y;

	public Vector2(float x, float y) { X = x; Y = y; }

	public static readonly Vector2 Zero = new(0, 0);
	public static readonly Vector2 One = new(1, 1);
	public static readonly Vector2 Up = new(0, -1);

	public float Length() => MathF.Sqrt(X * X + Y * Y);
	public float DistanceTo(Vector2 to) => (to - this).Length();
	public float Angle() => MathF.Atan2(Y, X);

	public Vector2 Normalized()
	{
		float length = Length();
		return length == 0 ? Zero : new Vector2(X / length, Y / length);
	}

	public Vector2 Rotated(float angle)
	{
		float sin = MathF.Sin(angle), cos = MathF.Cos(angle);
		return new Vector2(X * cos - Y * sin, X * sin + Y * cos);
	}

	public static Vector2 operator +(Vector2 a, Vector2 b) => new(a.X + b.X, a.Y + b.Y);
	public static Vector2 operator -(Vector2 a, Vector2 b) => new(a.X - b.X, a.Y - b.Y);
	public static Vector2 operator *(Vector2 v, float s) => new(v.X * s, v.Y * s);
	public static Vector2 operator *(float s, Vector2 v) => v * s;
	public static bool operator ==(Vector2 a, Vector2 b) => a.Equals(b);
	public static bool operator !=(Vector2 a, Vector2 b) => !a.Equals(b);

	public bool Equals(Vector2 other) => X == other.X && Y == other.Y;
	public override bool Equals(object obj) => obj is Vector2 other && Equals(other);
	public override int GetHashCode() => HashCode.Combine(X, Y);
	/// <summary>
	/// Rounds to at most two decimals, where Godot's Vector2 prints its components unrounded.
	/// </summary>
	public override string ToString() => $"({X:0.##}, {Y:0.##})";
}

/// <summary>
/// As record structs these print like "Vector2I { X = 1, Y = 2 }", not as "(1, 2)" the way Godot's
/// types do.
/// </summary>
public record struct Vector2I(int X, int Y);

public record struct Vector3(float X, float Y, float Z);

public struct Color
{
	public float R, G, B, A;

	public Color(float r, float g, float b, float a = 1) { R = r; G = g; B = b; A = a; }
	public Color(Color c, float a) : this(c.R, c.G, c.B, a) { }

	public override string ToString() => $"({R}, {G}, {B}, {A})";
}

public readonly struct Rid { }

public static class Mathf
{
	public const float Pi = MathF.PI;
}

public enum Error
{
	Ok = 0,
	ParseError = 43,
}
