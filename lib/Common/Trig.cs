using System;

namespace Common
{
	/// <summary>
	/// Angle helpers. Angles are in radians measured like Math.Atan2 (0 along +X, growing toward
	/// +Y), so (cos a, sin a) points the way GetAngle returned.
	/// </summary>
	public static class Trig
	{
		public const float PI = (float)Math.PI;
		public const float TWOPI = (float)(Math.PI * 2.0);
		public const float twoPI = TWOPI;
		public const float halfPI = (float)(Math.PI * 0.5);

		/// <summary>
		/// The angle of the vector v.
		/// </summary>
		public static float GetAngle(Vector2 v)
		{
			return (float)Math.Atan2(v.Y, v.X);
		}

		/// <summary>
		/// The angle of the direction from 'from' to 'to', e.g. GetAngle(target, loc) aims loc
		/// at target.
		/// </summary>
		public static float GetAngle(Vector2 to, Vector2 from)
		{
			return (float)Math.Atan2(to.Y - from.Y, to.X - from.X);
		}

		public static float GetDist(Vector2 a, Vector2 b)
		{
			return Vector2.Distance(a, b);
		}
	}
}
