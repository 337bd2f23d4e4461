namespace Common
{
	/// <summary>
	/// The platform's graphics device: clears, switches render targets and binds textures to
	/// samplers.
	/// </summary>
	public abstract class GraphicsDevice
	{
		public abstract TextureCollection Textures { get; }

		public abstract Viewport Viewport { get; }

		public abstract void Clear(Color color);

		/// <summary>
		/// null draws to the back buffer again.
		/// </summary>
		public abstract void SetRenderTarget(RenderTarget2D renderTarget);
	}

	/// <summary>
	/// The textures bound to the device's samplers, by sampler index; null unbinds.
	/// </summary>
	public abstract class TextureCollection
	{
		public abstract Texture2D this[int index] { set; }
	}
}
