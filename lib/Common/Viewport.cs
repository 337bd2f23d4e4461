using System;

namespace Common
{
	/// <summary>
	/// The screen area drawn to, with XNA/MonoGame semantics (depth range 0..1).
	/// </summary>
	public struct Viewport
	{
		public int X;
		public int Y;
		public int Width;
		public int Height;
		public float MinDepth;
		public float MaxDepth;

		public Viewport(int x, int y, int width, int height)
		{
			X = x;
			Y = y;
			Width = width;
			Height = height;
			MinDepth = 0f;
			MaxDepth = 1f;
		}

		public float AspectRatio
		{
			get
			{
				if (Width != 0 && Height != 0)
				{
					return (float)Width / (float)Height;
				}
				return 0f;
			}
		}

		/// <summary>
		/// Projects a world point through world * view * projection to screen pixels (y down).
		/// </summary>
		public Vector3 Project(Vector3 source, Matrix projection, Matrix view, Matrix world)
		{
			Matrix m = world * view * projection;
			float x = source.X * m.M11 + source.Y * m.M21 + source.Z * m.M31 + m.M41;
			float y = source.X * m.M12 + source.Y * m.M22 + source.Z * m.M32 + m.M42;
			float z = source.X * m.M13 + source.Y * m.M23 + source.Z * m.M33 + m.M43;
			float w = source.X * m.M14 + source.Y * m.M24 + source.Z * m.M34 + m.M44;
			if (Math.Abs(w - 1f) > float.Epsilon)
			{
				x /= w;
				y /= w;
				z /= w;
			}
			return new Vector3((x + 1f) * 0.5f * Width + X, (-y + 1f) * 0.5f * Height + Y, z * (MaxDepth - MinDepth) + MinDepth);
		}
	}
}
