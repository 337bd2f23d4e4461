/*
 * Draws one static outro backdrop sprite, placed and scaled through OutroDraw's depth projection.
 * OutroManager.backgroundBrite scales the RGB with alpha kept at 1, so the sprite darkens toward
 * black rather than turning transparent, and it is skipped at zero or below.
 */
using Common;
using Cartographer.TextureSheet;

namespace	ProjectMage.gamestate.outro
{
	public class OutroScene
	{
		public	Vector2			loc;
		public	bool			flip;
		public	float			depth;
		public	int				img;
		public	float			scale;
		
		private	OutroDraw		draw;
		
		public OutroScene( Vector2 loc, bool flip, float depth, int img, float scale, OutroDraw draw )
		{
			this.loc	= loc;
			this.flip	= flip;
			this.depth	= depth;
			this.img	= img;
			this.scale	= scale;
			this.draw	= draw;
		}
		
		public void Draw( XTexture xTex )
		{
			float	a = 1f;
			
			a *= OutroManager.backgroundBrite;
			
			if ( a <= 0f ) {
				return;
			}
			
			float size = this.draw.GetSize( this.depth );

			// The flipped path calls DrawFlipped, which is given no hue argument.
			if ( flip ) {
				//	tex, img#, 
				//	loc, scale, rot 
				//	rgba 
				//	hue
				xTex.DrawFlipped(
					draw.GetScreenLoc( this.loc, this.depth, size ),
					img, size * new Vector2( 1f, 1f ) * this.scale,
					0f,
					a, a, a, 1f);
			}
			else {
				//	tex, img#, 
				//	loc, scale, rot 
				//	rgba 
				//	hue
				xTex.Draw(
					draw.GetScreenLoc( this.loc, this.depth, size ),
					img, size * new Vector2( 1f, 1f ) * this.scale,
					0f,
					a, a, a, 1f,
					0.65005004f );
			}
		}
	}
}
