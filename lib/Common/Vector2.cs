/*
 * A two-component float vector used by value: arithmetic returns new vectors, and only Normalize
 * changes the instance it is called on. Comparison and hashing use the exact X and Y values, so
 * equal vectors hash alike.
 */
using System;

namespace Common
{
	/// <summary>
	/// A 2D vector with XNA/MonoGame semantics (fields X, Y; component-wise operators).
	/// </summary>
	public struct Vector2 : IEquatable<Vector2>
	{
		public float X;
		public float Y;

		public static readonly Vector2 Zero = new Vector2(0f, 0f);

		public Vector2(float x, float y)
		{
			X = x;
			Y = y;
		}

		public float Length()
		{
			return (float)Math.Sqrt(X * X + Y * Y);
		}

		public float LengthSquared()
		{
			return X * X + Y * Y;
		}

		/// <summary>
		/// Scales by the reciprocal of the length so the result has length 1, e.g. (3, 4) becomes
		/// (0.6, 0.8); a zero vector gives NaN components.
		/// </summary>
		public void Normalize()
		{
			float f = 1f / (float)Math.Sqrt(X * X + Y * Y);
			X *= f;
			Y *= f;
		}

		public static float Distance(Vector2 a, Vector2 b)
		{
			float dx = a.X - b.X;
			float dy = a.Y - b.Y;
			return (float)Math.Sqrt(dx * dx + dy * dy);
		}

		public static Vector2 operator +(Vector2 a, Vector2 b)
		{
			return new Vector2(a.X + b.X, a.Y + b.Y);
		}

		public static Vector2 operator -(Vector2 a, Vector2 b)
		{
			return new Vector2(a.X - b.X, a.Y - b.Y);
		}

		public static Vector2 operator -(Vector2 a)
		{
			return new Vector2(-a.X, -a.Y);
		}

		/// <summary>
		/// Component-wise, not a dot product: (2, 3) * (4, 5) is (8, 15).
		/// </summary>
		public static Vector2 operator *(Vector2 a, Vector2 b)
		{
			return new Vector2(a.X * b.X, a.Y * b.Y);
		}

		public static Vector2 operator *(Vector2 a, float s)
		{
			return new Vector2(a.X * s, a.Y * s);
		}

		public static Vector2 operator *(float s, Vector2 a)
		{
			return new Vector2(a.X * s, a.Y * s);
		}

		public static Vector2 operator /(Vector2 a, Vector2 b)
		{
			return new Vector2(a.X / b.X, a.Y / b.Y);
		}

		/// <summary>
		/// Multiplies by 1/s, so an s of zero gives infinite or NaN components.
		/// </summary>
		public static Vector2 operator /(Vector2 a, float s)
		{
			float f = 1f / s;
			return new Vector2(a.X * f, a.Y * f);
		}

		/// <summary>
		/// Exact float comparison with no tolerance; a NaN component makes a vector unequal to
		/// itself.
		/// </summary>
		public static bool operator ==(Vector2 a, Vector2 b)
		{
			return a.X == b.X && a.Y == b.Y;
		}

		public static bool operator !=(Vector2 a, Vector2 b)
		{
			return !(a == b);
		}

		public bool Equals(Vector2 other)
		{
			return this == other;
		}

		public override bool Equals(object obj)
		{
			return obj is Vector2 v && this == v;
		}

		public override int GetHashCode()
		{
			return HashCode.Combine(X, Y);
		}

		public override string ToString()
		{
			return "{X:" + X + " Y:" + Y + "}";
		}
	}
}
