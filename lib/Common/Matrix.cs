/*
 * A 4x4 matrix for row vectors, so a point is transformed as v * M and the translation sits in M41
 * to M43. Because products apply left to right, world * view * projection first places an object,
 * then moves it into camera space, then projects it. The view and projection builders follow the
 * right-handed convention, with the camera looking down -Z.
 */
using System;

namespace Common
{
	/// <summary>
	/// A 4x4 row-major matrix with XNA/MonoGame conventions (row vectors, v * M; right-handed
	/// look-at and projections).
	/// </summary>
	public struct Matrix
	{
		public float M11, M12, M13, M14;
		public float M21, M22, M23, M24;
		public float M31, M32, M33, M34;
		public float M41, M42, M43, M44;

		public static Matrix Identity
		{
			get
			{
				// new Matrix() has all sixteen fields at zero, so only the diagonal has to be set.
				Matrix m = new Matrix();
				m.M11 = 1f;
				m.M22 = 1f;
				m.M33 = 1f;
				m.M44 = 1f;
				return m;
			}
		}

		public static Matrix CreateLookAt(Vector3 cameraPosition, Vector3 cameraTarget, Vector3 cameraUpVector)
		{
			// Camera space's +Z points from the target back to the camera, so the camera looks
			// down -Z.
			Vector3 z = Vector3.Normalize(cameraPosition - cameraTarget);
			// The up vector must not be parallel to the view direction, or this cross product is
			// zero.
			Vector3 x = Vector3.Normalize(Vector3.Cross(cameraUpVector, z));
			Vector3 y = Vector3.Cross(z, x);
			Matrix m = Identity;
			m.M11 = x.X;
			m.M12 = y.X;
			m.M13 = z.X;
			m.M21 = x.Y;
			m.M22 = y.Y;
			m.M23 = z.Y;
			m.M31 = x.Z;
			m.M32 = y.Z;
			m.M33 = z.Z;
			// The negative dot products move the camera to the origin; a camera at (0,0,10)
			// looking at the origin with +Y up gives axes X, Y, Z and M43 = -10.
			m.M41 = -Vector3.Dot(x, cameraPosition);
			m.M42 = -Vector3.Dot(y, cameraPosition);
			m.M43 = -Vector3.Dot(z, cameraPosition);
			return m;
		}

		public static Matrix CreatePerspectiveFieldOfView(float fieldOfView, float aspectRatio, float nearPlaneDistance, float farPlaneDistance)
		{
			// The cotangent of half the field of view; a field of view of PiOver2 gives tan(Pi/4)
			// = 1, so yScale = 1.
			float yScale = 1f / (float)Math.Tan(fieldOfView * 0.5f);
			Matrix m = new Matrix();
			m.M11 = yScale / aspectRatio;
			m.M22 = yScale;
			// With M34 = -1, w becomes -z, so after the divide a point at z = -near gets depth 0
			// and one at z = -far gets depth 1.
			m.M33 = farPlaneDistance / (nearPlaneDistance - farPlaneDistance);
			m.M34 = -1f;
			m.M43 = nearPlaneDistance * farPlaneDistance / (nearPlaneDistance - farPlaneDistance);
			return m;
		}

		public static Matrix CreateOrthographic(float width, float height, float zNearPlane, float zFarPlane)
		{
			Matrix m = Identity;
			// Maps x from -width/2..width/2 and y from -height/2..height/2 onto -1..1, and z =
			// -near..-far onto depth 0..1.
			m.M11 = 2f / width;
			m.M22 = 2f / height;
			m.M33 = 1f / (zNearPlane - zFarPlane);
			m.M43 = zNearPlane / (zNearPlane - zFarPlane);
			return m;
		}

		public static Matrix operator *(Matrix a, Matrix b)
		{
			// Left unassigned at first, which compiles because all sixteen fields are assigned
			// below before the return.
			Matrix m;
			m.M11 = a.M11 * b.M11 + a.M12 * b.M21 + a.M13 * b.M31 + a.M14 * b.M41;
			m.M12 = a.M11 * b.M12 + a.M12 * b.M22 + a.M13 * b.M32 + a.M14 * b.M42;
			m.M13 = a.M11 * b.M13 + a.M12 * b.M23 + a.M13 * b.M33 + a.M14 * b.M43;
			m.M14 = a.M11 * b.M14 + a.M12 * b.M24 + a.M13 * b.M34 + a.M14 * b.M44;
			m.M21 = a.M21 * b.M11 + a.M22 * b.M21 + a.M23 * b.M31 + a.M24 * b.M41;
			m.M22 = a.M21 * b.M12 + a.M22 * b.M22 + a.M23 * b.M32 + a.M24 * b.M42;
			m.M23 = a.M21 * b.M13 + a.M22 * b.M23 + a.M23 * b.M33 + a.M24 * b.M43;
			m.M24 = a.M21 * b.M14 + a.M22 * b.M24 + a.M23 * b.M34 + a.M24 * b.M44;
			m.M31 = a.M31 * b.M11 + a.M32 * b.M21 + a.M33 * b.M31 + a.M34 * b.M41;
			m.M32 = a.M31 * b.M12 + a.M32 * b.M22 + a.M33 * b.M32 + a.M34 * b.M42;
			m.M33 = a.M31 * b.M13 + a.M32 * b.M23 + a.M33 * b.M33 + a.M34 * b.M43;
			m.M34 = a.M31 * b.M14 + a.M32 * b.M24 + a.M33 * b.M34 + a.M34 * b.M44;
			m.M41 = a.M41 * b.M11 + a.M42 * b.M21 + a.M43 * b.M31 + a.M44 * b.M41;
			m.M42 = a.M41 * b.M12 + a.M42 * b.M22 + a.M43 * b.M32 + a.M44 * b.M42;
			m.M43 = a.M41 * b.M13 + a.M42 * b.M23 + a.M43 * b.M33 + a.M44 * b.M43;
			m.M44 = a.M41 * b.M14 + a.M42 * b.M24 + a.M43 * b.M34 + a.M44 * b.M44;
			return m;
		}
	}
}
