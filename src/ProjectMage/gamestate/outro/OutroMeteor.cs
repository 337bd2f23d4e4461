/*
 * Models one meteor in the outro, positioned through OutroDraw's depth projection. The constructor
 * takes its start time from OutroManager.frame and picks a random heading. Update runs its own
 * clock; when that clock reaches crashFrame it launches 12 blast streaks and 12 smoke puffs from
 * the impact point. Draw shows the incoming meteor during the last half second before impact, then
 * smoke, streaks and a 0.1 s flash, and draws nothing from 3 s after impact.
 */
using System;
using Common;
using Cartographer.TextureSheet;

namespace	ProjectMage.gamestate.outro
{
	public class OutroMeteor
	{
		public	Vector2			loc;
		public	bool			flip;
		public	float			depth;
		public	int				img;
		public	float			scale;
		
		private	OutroDraw		draw;
		
		/// <summary>
		/// loc is an offset from the impact point in unscaled units, multiplied by size when drawn;
		/// brite drops by 1 per second and sets both lifetime and opacity.
		/// </summary>
		private	struct MeteorBit
		{
			public Vector2 loc;
			public Vector2 traj;
			public float rotation;
			public float brite;

			public MeteorBit( Vector2 loc, Vector2 traj, float rotation, float brite )
			{
				this.loc = loc;
				this.traj = traj;
				this.rotation = rotation;
				this.brite = brite;
			}
		}
		private	MeteorBit[]		blastBit;
		private	MeteorBit[]		smoke;
		private	float			rotation;
		
		private	float			crashFrame;
		private	float			frame;

		public OutroMeteor( Vector2 loc, float depth, float scale, OutroDraw draw, float crashFrame, Rand Rand )
		{
			this.loc		= loc;
			this.depth		= depth;
			this.scale		= scale;
			this.draw		= draw;
			
			this.frame		= OutroManager.frame;
			this.crashFrame	= crashFrame;
			
			this.blastBit	= new MeteorBit[12];
			this.smoke		= new MeteorBit[12];
			
			// A heading between -1.9 and -1.6 radians; the approach position lies along it from
			// the impact point.
			this.rotation	= -Rand.GetRandomFloat( 1.6f, 1.9f );
		}
		
		public void Update( float frameTime, Rand Rand )
		{
			float lastFrame = frame;
			
			frame += frameTime;
			
			// Fires once, on the update that first reaches crashFrame. Streaks get random upward
			// trajectories, with rotation matched to the direction of travel.
			if ( lastFrame < this.crashFrame && frame >= this.crashFrame ) {
				for ( int i = 0; i < this.blastBit.Length; i++ ) {
					this.blastBit[i].loc = new Vector2( 0f, 0f );
					this.blastBit[i].traj = Rand.GetRandomVec2( -8500f, 8500f, -15000f, -100f );
					this.blastBit[i].rotation = Trig.GetAngle( new Vector2( 0f, 0f ), this.blastBit[i].traj );
					this.blastBit[i].brite = Rand.GetRandomFloat( 0.3f, 0.6f );
				}
				
				for ( int i = 0; i < this.smoke.Length; i++ ) {
					this.smoke[i].loc = new Vector2( 0f, 0f );
					// Smoke starts brighter (2.9 to 4), so it outlives the streaks, and it can
					// rise up to three times as fast.
					this.smoke[i].traj = Rand.GetRandomVec2( -8500f, 8500f, -45000f, -100f );
					this.smoke[i].rotation = Rand.GetRandomFloat( 0f, 6.2831855f );
					this.smoke[i].brite = Rand.GetRandomFloat( 2.9f, 4f );
				}
			}
			
			if ( frame >= this.crashFrame ) {
				for ( int i = 0; i < this.blastBit.Length; i++ ) {
					this.blastBit[i].loc += this.blastBit[i].traj * frameTime;
					this.blastBit[i].brite -= frameTime;
					
					// Drag is applied once per 1/30 s boundary rather than once per call, so it
					// stays close to independent of frame rate. For example, frames 0.030 to 0.035
					// cross from tick 0 to tick 1; a larger step that spans several ticks still
					// applies it only once.
					if ( (int)( lastFrame * 30f ) != (int)( frame * 30f ) ) {
						this.blastBit[i].traj *= 0.9f;
					}
				}
				
				for ( int i = 0; i < this.smoke.Length; i++ ) {
					this.smoke[i].loc += this.smoke[i].traj * frameTime;
					this.smoke[i].brite -= frameTime;
					
					if ( (int)( lastFrame * 30f ) != (int)( frame * 30f ) ) {
						this.smoke[i].traj *= 0.75f;
					}
					
					// Adds 7000 per second of downward pull, so puffs arc back after their upward
					// burst.
					this.smoke[i].traj.Y -= frameTime * 7000f;
				}
			}
		}
		
		public void Draw( XTexture xTex )
		{
			// Visible only from 0.5 s before impact until 3 s after it.
			if ( this.frame < this.crashFrame - 0.5f ) {
				return;
			}
			
			if ( this.frame > this.crashFrame + 3f ) {
				return;
			}
			
			float size = this.draw.GetSize( this.depth );
			Vector2 sLoc = this.draw.GetScreenLoc( this.loc, this.depth, size );
			
			if ( this.frame < this.crashFrame ) {
				// The offset shrinks linearly to zero at crashFrame, so the meteor lands exactly
				// on sLoc. The second draw stretches sprite 38 to 10 by 0.4 along the heading as a
				// trail.
				Vector2	flyDir = new Vector2( (float)Math.Cos( rotation ), (float)Math.Sin( rotation ) );

				//	tex, img#, 
				//	loc, scale, rot 
				//	rgba 
				//	hue
				xTex.Draw(
					sLoc + flyDir * ( this.crashFrame - frame ) * 1800f * size * 50f,
					0, size * new Vector2( 1f, 1f ) * scale,
					rotation,
					1f, 1f, 1f, 1f,
					0.65005004f
					);
				
				//	tex, img#, 
				//	loc, scale, rot 
				//	rgba 
				//	hue
				xTex.Draw(
					sLoc + flyDir * ( this.crashFrame - frame ) * 1800f * size * 50f,
					38, size * new Vector2( 10f, 0.4f ) * scale,
					rotation,
					1f, 1f, 1f, 1f,
					0.65005004f
					);
			}
			
			if ( frame >= this.crashFrame ) {
				//	smoke
				for ( int i = 0; i < this.smoke.Length; i++ ) {
					if ( this.smoke[i].brite > 0f ) {
						// Puffs start warm white while brite is above 1 and settle to 0.15 grey;
						// alpha is brite times 2, capped at 0.7, so it stays at full strength
						// until brite falls to 0.35.
						float white = this.smoke[i].brite > 1f ? ( this.smoke[i].brite - 1f ) : 0f;
						float alpha = this.smoke[i].brite * 2f;
						
						if ( alpha > 0.7f ) {
							alpha = 0.7f;
						}
						
						//	tex, img#, 
						//	loc, scale, rot 
						//	rgba 
						//	hue
						xTex.Draw(
							sLoc + this.smoke[i].loc * size,
							1 + ( i % 4 ), size * new Vector2( 1f, 1f ) * scale * 2f,
							this.smoke[i].rotation + ( ( i % 4 ) - 1.5f ) * frame,
							0.15f + white * 0.8f, 0.15f + white * 0.6f, 0.15f + white * 0.4f, alpha,
							0.65005004f
							);
					}
				}
				
				//	burst
				for ( int i = 0; i < this.blastBit.Length; i++ ) {
					if ( this.blastBit[i].brite > 0f ) {
						// Streaks keep full length while brite is above 0.4 and shorten linearly
						// to 0.25 by 0.2; for example, brite 0.3 gives 0.625. Alpha is brite times
						// 8.
						float scaleX = 0.25f;
						
						if ( this.blastBit[i].brite > 0.4f ) {
							scaleX = 1f;
						}
						else if ( this.blastBit[i].brite > 0.2f ) {
							scaleX = 0.25f + ( ( this.blastBit[i].brite - 0.2f ) / 0.2f ) * 0.75f;
						}
						
						//	tex, img#, 
						//	loc, scale, rot 
						//	rgba 
						//	hue
						xTex.Draw(
							sLoc + this.blastBit[i].loc * size,
							0, size * new Vector2( scaleX, 0.25f ) * scale,
							this.blastBit[i].rotation,
							1f, 1f, 1f, this.blastBit[i].brite * 8f,
							0.65005004f
							);
					}
				}
			}
			
			// Flash alpha falls from 1 to 0 over the first 0.1 s after impact.
			if ( frame >= this.crashFrame && frame < this.crashFrame + 0.1f ) {
				//	tex, img#, 
				//	loc, scale, rot 
				//	rgba 
				//	hue
				xTex.Draw(
					sLoc,
					0, size * new Vector2( 1f, 0.5f ) * scale * 10f,
					0f,
					1f, 1f, 1f, ( this.crashFrame + 0.1f - frame ) * 10f,
					0.65005004f
					);
			}
		}
	}
}
