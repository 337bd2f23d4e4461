namespace Common
{
	/// <summary>
	/// A font as the platform loads it. The game draws its text from its own glyph atlases
	/// (Seltenix.hud.Text), so a SpriteFont is only declared there, never loaded.
	/// </summary>
	public class SpriteFont
	{
	}
}
