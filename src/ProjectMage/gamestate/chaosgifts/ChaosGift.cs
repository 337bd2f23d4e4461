/*
 * Models one chaos gift pickup. Init places it with a 15 s lifetime, which ChaosGiftMgr counts
 * down. Expire drops a bomb of the same gift type 12 units above the gift and clears exists. Draw
 * renders the consumables sprite at layer-0 depth, mirrored when face is 0.
 */
using Common;
using LootHero.loot;
using ProjectMage.character;
using ProjectMage.particles.particles.debris;
using ProjectMage.texturesheet;

namespace	ProjectMage.gamestate.chaosgifts
{
	public class ChaosGift
	{
		private	const int				IMG_GIFT		= 104;

		public	Vector2					loc;
		public	int						face;
		public	float					frame;
		public	bool					exists;
		
		public	ChaosGiftType			type;
		
		/// <summary>
		/// Lifetime in seconds, loaded into frame by Init.
		/// </summary>
		private	const float				FRAME_MAX		= 15f;


		public void Init( Vector2 loc, int face, ChaosGiftType type )
		{
			this.loc			= loc;
			this.face			= face;
			this.type			= type;
			this.frame			= ChaosGift.FRAME_MAX;
			this.exists			= true;
		}
		
		public void Expire()
		{
			// Clearing exists frees the slot for reuse by ChaosGiftMgr.AddGift.
			ChaosGiftBit.MakeBomb( this.loc + new Vector2( 0f, -12f ), this.type, -1 );
			this.exists			= false;
		}
		
		public void Draw()
		{
			int img = IMG_GIFT;
			
			Vector2 sLoc = ScrollManager.GetScreenLoc( this.loc, 0 );
			
			// Half of the layer-0 depth scale, so the gift matches other layer-0 sprites at half
			// size.
			float scale = ScrollManager.cannedDepth[0] * 0.5f;
			
			float alpha = 1f;
			
			if ( this.face == 0 ) {
				//	tex, img#, 
				//	loc, scale, rot 
				//	rgba 
				//	hue
				Textures.tex[ LootCatalog.consumablesTexIdx ].DrawFlipped(
					sLoc,
					img, new Vector2( 1f, 1f ) * scale,
					0f,
					1f, 1f, 1f, alpha );
			}
			else {
				//	tex, img#, 
				//	loc, scale, rot 
				//	rgba 
				//	hue
				Textures.tex[ LootCatalog.consumablesTexIdx ].Draw(
					sLoc,
					img, new Vector2( 1f, 1f ) * scale,
					0f,
					1f, 1f, 1f, alpha,
					0.65005004f );
			}
		}
	}
}
