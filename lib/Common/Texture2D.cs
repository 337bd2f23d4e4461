namespace Common
{
	/// <summary>
	/// A texture in the platform's graphics memory; the platform derives from it to hold its own
	/// texture object.
	/// </summary>
	public class Texture2D
	{
		public int Width;
		public int Height;

		public Texture2D(int width, int height)
		{
			Width = width;
			Height = height;
		}
	}

	/// <summary>
	/// A texture that can be drawn into (GraphicsDevice.SetRenderTarget), made by
	/// FrameworkImpl.CreateRenderTarget2D.
	/// </summary>
	public class RenderTarget2D : Texture2D
	{
		public GraphicsDevice GraphicsDevice;

		public RenderTarget2D(GraphicsDevice graphicsDevice, int width, int height)
			: base(width, height)
		{
			GraphicsDevice = graphicsDevice;
		}
	}
}
