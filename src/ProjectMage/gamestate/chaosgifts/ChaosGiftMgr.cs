/*
 * Keeps a fixed pool of 16 gifts and reuses slots by their exists flag. Only the host counts
 * lifetimes down and expires gifts, sending the expire event first. Pickup detection runs on the
 * host or in remote co-op. CharPickupGift moves the character onto the gift and plays a
 * type-specific animation.
 */
using Common;
using ProjectMage.character;

namespace	ProjectMage.gamestate.chaosgifts
{
	public class ChaosGiftMgr
	{
		public	const int		TOTAL_GIFTS		= 16;
				
		public	ChaosGift[]		chaosGift;

		private	Rand			Rand;

		public ChaosGiftMgr()
		{
			this.Rand = new Rand();
			
			this.chaosGift	= new ChaosGift[ChaosGiftMgr.TOTAL_GIFTS];

			for ( int i = 0; i < this.chaosGift.Length; i++ ) {
				this.chaosGift[i] = new ChaosGift();
			}
		}
		
		/// <summary>
		/// With a negative index, the first free slot is filled and announced to the network; if
		/// all 16 are in use the gift is dropped. An explicit index overwrites that slot even if it
		/// is in use, sends no event, and is ignored when it is past the end.
		/// </summary>
		public void AddGift( Vector2 loc, int face, ChaosGiftType type, int index = -1 )
		{
			if ( index < 0 ) {
				for ( int i = 0; i < this.chaosGift.Length; i++ ) {
					if ( this.chaosGift[i].exists == false ) {
						this.chaosGift[i].Init( loc, face, type );
						NetworkEvents.OnAddChaosGift( this.chaosGift[i], i );
						
						return;
					}
				}
			}
			else {
				if ( index < this.chaosGift.Length ) {
					this.chaosGift[index].Init( loc, face, type );
					
				}
			}
		}
		
		public void Update( float frameTime )
		{
			// Each existing gift loses frameTime; once it reaches 0 the expire event goes out
			// before the local Expire spawns the bomb.
			if ( NetworkMgr.Instance.IsHost() ) {
				for ( int i = 0; i < this.chaosGift.Length; i++ ) {
					if ( this.chaosGift[i].exists ) {
						this.chaosGift[i].frame -= frameTime;
						
						if ( this.chaosGift[i].frame <= 0f ) {
							NetworkEvents.OnExpireChaosGift( this.chaosGift[i], i );
							this.chaosGift[i].Expire();
						}
					}
				}
			}
		}
		
		public void Draw()
		{
			if ( this.chaosGift == null ) {
				return;
			}
			
			for ( int i = 0; i < this.chaosGift.Length; i++ ) {
				if ( this.chaosGift[i].exists ) {
					this.chaosGift[i].Draw();
				}
			}
		}

		/// <summary>
		/// Probes a point 32 units ahead in the facing direction and returns the first gift whose
		/// 128-wide square (exclusive bounds) contains it, or -1. For example, a character at x 100
		/// facing 1 probes 132, which is inside a gift at x 180 because 132 &gt; 116.
		/// </summary>
		internal int GetGiftPickup( Character c )
		{
			if ( NetworkMgr.Instance.IsHost() || NetworkMgr.Instance.IsRemoteCoopMode() ) {
				float size = 64f;
				
				Vector2 charLoc = c.loc;
				
				if ( c.face == 1 ) {
					charLoc.X += 32f;
				}
				else {
					charLoc.X -= 32f;
				}
				
				for ( int i = 0; i < this.chaosGift.Length; i++ ) {
					if (
						this.chaosGift[i].exists &&
						charLoc.X > this.chaosGift[i].loc.X - size && charLoc.X < this.chaosGift[i].loc.X + size &&
						charLoc.Y > this.chaosGift[i].loc.Y - size && charLoc.Y < this.chaosGift[i].loc.Y + size ) {
							return i;
					}
				}
			}
			
			return -1;
		}

		internal void CharPickupGift( Character c, int index )
		{
			if ( index < this.chaosGift.Length ) {
				// The character is placed 16 units above the gift and then snapped to the ground
				// below that point.
				c.loc = this.chaosGift[index].loc;
				c.loc.Y -= 16f;
				c.loc.Y = CharCols.GetGround( c.loc );
				
				switch ( this.chaosGift[index].type )
				{
					case ChaosGiftType.Good:
						c.anim.SetAnim( "dropprize", false, true );
						c.ignoreNetworkUpdatesUntilIdle = true;
						break;
					
					case ChaosGiftType.Evil:
						c.anim.SetAnim( "dropkill", false, true );
						c.ignoreNetworkUpdatesUntilIdle = true;
						break;
				}

				// The gift is removed without Expire, so no bomb is spawned for a pickup.
				this.chaosGift[index].exists = false;
			}
		}

		internal void ExpireGift( int index )
		{
			if ( index < this.chaosGift.Length ) {
				this.chaosGift[index].Expire();
			}
		}
	}
}
