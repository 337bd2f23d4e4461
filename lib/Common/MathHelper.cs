namespace Common
{
	/// <summary>
	/// Angle constants with XNA/MonoGame names (PI is the game's own spelling of Pi).
	/// </summary>
	public static class MathHelper
	{
		public const float Pi = (float)System.Math.PI;
		public const float PI = Pi;
		public const float TwoPi = Pi * 2f;
		public const float PiOver2 = Pi / 2f;
		public const float PiOver4 = Pi / 4f;
	}
}
