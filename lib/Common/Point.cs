/*
 * An integer 2D point with component-wise addition and value equality; GetHashCode combines the
 * same two fields that == compares.
 */
using System;

namespace Common
{
	/// <summary>
	/// An integer 2D point with XNA/MonoGame semantics.
	/// </summary>
	public struct Point : IEquatable<Point>
	{
		public int X;
		public int Y;

		public Point(int x, int y)
		{
			X = x;
			Y = y;
		}

		public static Point operator +(Point a, Point b)
		{
			return new Point(a.X + b.X, a.Y + b.Y);
		}

		public static bool operator ==(Point a, Point b)
		{
			return a.X == b.X && a.Y == b.Y;
		}

		public static bool operator !=(Point a, Point b)
		{
			return !(a == b);
		}

		public bool Equals(Point other)
		{
			return this == other;
		}

		public override bool Equals(object obj)
		{
			return obj is Point p && this == p;
		}

		public override int GetHashCode()
		{
			return HashCode.Combine(X, Y);
		}

		public override string ToString()
		{
			// For example, new Point(3, -4) prints as {X:3 Y:-4}.
			return "{X:" + X + " Y:" + Y + "}";
		}
	}
}
