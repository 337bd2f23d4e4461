namespace Common
{
	/// <summary>
	/// An RGBA colour of four bytes with XNA/MonoGame semantics: the float constructors take
	/// 0..1 and clamp to 0..255 (truncating), the int constructors clamp to 0..255.
	/// </summary>
	public struct Color
	{
		public byte R;
		public byte G;
		public byte B;
		public byte A;

		public static Color White
		{
			get { return new Color(255, 255, 255, 255); }
		}

		public static Color Black
		{
			get { return new Color(0, 0, 0, 255); }
		}

		public Color(int r, int g, int b, int a)
		{
			R = ClampByte(r);
			G = ClampByte(g);
			B = ClampByte(b);
			A = ClampByte(a);
		}

		public Color(float r, float g, float b)
			: this(r, g, b, 1f)
		{
		}

		public Color(float r, float g, float b, float a)
		{
			R = ClampByte(r * 255f);
			G = ClampByte(g * 255f);
			B = ClampByte(b * 255f);
			A = ClampByte(a * 255f);
		}

		private static byte ClampByte(int v)
		{
			return (byte)(v < 0 ? 0 : (v > 255 ? 255 : v));
		}

		private static byte ClampByte(float v)
		{
			return (byte)(v < 0f ? 0f : (v > 255f ? 255f : v));
		}

		public override string ToString()
		{
			return "{R:" + R + " G:" + G + " B:" + B + " A:" + A + "}";
		}
	}
}
