/*
 * A three-component float vector with value-returning arithmetic plus the Dot and Cross products;
 * unlike Vector2 it defines no equality or hashing of its own.
 */
using System;

namespace Common
{
	/// <summary>
	/// A 3D vector with XNA/MonoGame semantics.
	/// </summary>
	public struct Vector3
	{
		public float X;
		public float Y;
		public float Z;

		public static readonly Vector3 Up = new Vector3(0f, 1f, 0f);

		public Vector3(float x, float y, float z)
		{
			X = x;
			Y = y;
			Z = z;
		}

		public float Length()
		{
			return (float)Math.Sqrt(X * X + Y * Y + Z * Z);
		}

		/// <summary>
		/// Divides through Length, so a zero vector gives NaN components.
		/// </summary>
		public static Vector3 Normalize(Vector3 v)
		{
			float f = 1f / v.Length();
			return new Vector3(v.X * f, v.Y * f, v.Z * f);
		}

		/// <summary>
		/// The result is perpendicular to both inputs: crossing (1, 0, 0) with (0, 1, 0) gives (0,
		/// 0, 1), and swapping the inputs negates the result.
		/// </summary>
		public static Vector3 Cross(Vector3 a, Vector3 b)
		{
			return new Vector3(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);
		}

		public static float Dot(Vector3 a, Vector3 b)
		{
			return a.X * b.X + a.Y * b.Y + a.Z * b.Z;
		}

		public static Vector3 operator +(Vector3 a, Vector3 b)
		{
			return new Vector3(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
		}

		public static Vector3 operator -(Vector3 a, Vector3 b)
		{
			return new Vector3(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
		}

		public static Vector3 operator *(Vector3 a, float s)
		{
			return new Vector3(a.X * s, a.Y * s, a.Z * s);
		}

		public static Vector3 operator /(Vector3 a, float s)
		{
			float f = 1f / s;
			return new Vector3(a.X * f, a.Y * f, a.Z * f);
		}

		public override string ToString()
		{
			return "{X:" + X + " Y:" + Y + " Z:" + Z + "}";
		}
	}
}
