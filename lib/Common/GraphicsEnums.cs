namespace Common
{
	/// <summary>
	/// Render target pixel formats, numbered as MonoGame/XNA numbers them. The config and the
	/// video menu name the two choices twice: Null (hdrrendertargets=0) is the plain Color format
	/// and HDR is HdrBlendable.
	/// </summary>
	public enum SurfaceFormat
	{
		Color = 0,
		HdrBlendable = 19,
		Null = Color,
		HDR = HdrBlendable
	}

	public enum DepthFormat
	{
		None = 0,
		Depth16 = 1
	}

	public enum RenderTargetUsage
	{
		DiscardContents = 0,
		PreserveContents = 1
	}

	[System.Flags]
	public enum SpriteEffects
	{
		None = 0,
		FlipHorizontally = 1,
		FlipVertically = 2
	}

	/// <summary>
	/// How a sprite batch blends, one per SpriteTools.Begin call: Alpha is straight
	/// (non-premultiplied) alpha, PMAlpha premultiplied alpha, Additive adds the colour weighted
	/// by alpha, Subtractive takes it away, Opaque replaces.
	/// </summary>
	public enum SpriteBlend
	{
		Alpha,
		PMAlpha,
		Additive,
		Subtractive,
		Opaque
	}
}
