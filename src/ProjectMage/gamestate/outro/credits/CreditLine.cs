/*
 * Represents one entry of the scrolling credits at a fixed line index. Draw turns the shared
 * scroll time into a vertical offset from screen centre, fades the entry inside the edge bands,
 * picks colour and size by style, draws a divider for divider styles and then any text.
 */
using System.Text;
using Common;
using Seltenix;
using Seltenix.UIFormat;
using ProjectMage;
using ProjectMage.hud;

namespace	ProjectMage.gamestate.outro.credits
{
	public class CreditLine
	{
		public	const int		STYLE_HEADER_1		= 0;
		public	const int		STYLE_HEADER_2		= 1;
		public	const int		STYLE_HEADER_3		= 2;
		public	const int		STYLE_PARAGRAPH		= 3;

		public	const int		STYLE_DIVIDER_1		= 4;
		public	const int		STYLE_DIVIDER_2		= 5;
		
		public	StringBuilder str;
		public	int				style;
		public	int				line;

		public CreditLine( string str, int style, int line ) {
			this.str = str != null ? new StringBuilder( str ) : null;
			this.style = style;
			this.line = line;
		}
		
		public const float		PACE		= 50f;
		public const float		LINE_HEIGHT	= 48f;
		
		public void Draw( float creditsFrame, float alpha )
		{
			float offset = 0f;
			float y = this.line * LINE_HEIGHT + offset - creditsFrame * PACE;
			
			// Converts those units to the real viewport height.
			float scaleY = Game1.Instance.GraphicsDevice.Viewport.Height / 1080f;
			
			float dist = 350f;
			float fadeDist = PACE;
			
			// Drawn only within 350 units of centre; fadeDist equals PACE, so each fade band is 50
			// units wide.
			if ( y > -dist && y < dist )
			{
				//	fade text
				float r = 1f;
				float g = 1f;
				float b = 1f;
				
				float a = 1f;
				
				float textScale = 1f;


				if ( y > -dist && y < -dist + fadeDist ) {
					// The top band rises from 0 at -350 to 1 at -300; for example, y -320 gives
					// (-350 + 320) / -50 = 0.6. The bottom band mirrors it.
					a = ( -dist - y ) / -fadeDist;
				}
				else if ( y < dist && y > dist - fadeDist ) {
					a = ( dist - y ) / fadeDist;
				}
				
				a *= alpha;


				Vector2 sLoc = new Vector2( Game1.Instance.GraphicsDevice.Viewport.Width, Game1.Instance.GraphicsDevice.Viewport.Height ) / 2f + new Vector2( 0f, y * scaleY );
				
				
				switch ( style )
				{
					case STYLE_HEADER_1:
						r = 1f;
						g = 1f;
						b = 1f;
						
						textScale = .75f;
						break;
					
					case STYLE_HEADER_2:
						r = 0.8f;
						g = 0.7f;
						b = 0.6f;
						
						textScale = .7f;
						break;
					
					case STYLE_HEADER_3:
						r = 0.7f;
						g = 0.6f;
						b = 0.5f;
						
						textScale = .65f;
						break;


					case STYLE_PARAGRAPH:
						textScale = .6f;
						break;
					
					
					// Dividers use their own faint colours at a tenth of the fade alpha and are
					// drawn 8 units above the line position.
					case STYLE_DIVIDER_1:
						UIRender.DrawDivider(
							sLoc + new Vector2( 0f, -8f) * scaleY, scaleY * 1.25f,
							.8f, .7f, .6f, a * 0.1f,
							1,
							UIRender.interfaceTex );
							
						break;
					
					case STYLE_DIVIDER_2:
						UIRender.DrawDivider(
							sLoc + new Vector2( 0f, -8f) * scaleY, scaleY,
							.5f, .5f, .5f, a * 0.1f,
							1,
							UIRender.interfaceTex );
							
						break;
				}
				
				// Divider entries from Credits carry no string, so they skip this.
				if ( str != null ) {
					Seltenix.hud.Text.DrawText(
						this.str,
						sLoc, new Color( r, g, b, a ), textScale * scaleY, 1 );
				}
			}
		}
	}
}
