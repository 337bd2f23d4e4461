namespace Common
{
	/// <summary>
	/// Loads the game's assets by name relative to the content folder, without extension
	/// ("gfx/logos", "fx/post", "sfx/music/menu"), as Texture2D, Effect, SoundEffect or Song.
	/// </summary>
	public abstract class ContentManager
	{
		public abstract T Load<T>(string assetName);
	}
}
