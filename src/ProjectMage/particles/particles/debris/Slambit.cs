/*
 * Animates slam debris of two kinds picked by p.aux: dust puffs that drift and turn slowly, and
 * spikes aimed along their velocity that stretch over their life. Init sets sprite, size and
 * timing, Update spins and damps them, and Draw scales them.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;

using System.Xml.Serialization;

using Steamworks;

using Common;

namespace ProjectMage.particles.particles.debris
{
	public class Slambit : BaseParticle
	{
		public const int AUX_DUST = 0;
		public const int AUX_SPIKE = 1;

		public override void Init( Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int aux, int owner )
		{
			p.loc = loc;
			p.traj = traj;
			p.size = size;
			p.rotation = rotation;
			p.aux = aux;
			p.owner = owner;

			switch( p.aux )
			{
				case AUX_DUST:
					p.size = hv.GetRandomFloat( 1.2f, 1.3f );
					p.flags = hv.GetRandomIntIncl( 5, 8 );
					p.rDir = hv.GetRandomFloat( -1, 1 ) * 0.1f;
					p.rotation = hv.GetRandomFloat( -0.1f, 0.1f );
					p.frame = hv.GetRandomFloat( 0.4f, 0.8f );
					break;

				case AUX_SPIKE:
					p.size = 1.0f;
					p.flags = hv.GetRandomIntIncl( 120, 123 );
					p.rDir = 0;
					// Aligns the spike with its travel, so Draw's widening X axis stretches along
					// the motion.
					p.rotation = Trig.GetAngle( p.traj, new Vector2() );
					p.frame = hv.GetRandomFloat( 0.2f, 0.3f );
					break;

			}

			base.Init( p, loc, traj, size, rotation, flags, aux, owner );
		}


		public override void Update( Particle p, float frameTime )
		{
			// Rotation is advanced before base.Update, so it still changes on the update that
			// removes the particle.
			p.rotation += p.rDir * frameTime;

			float oldframe = p.frame;

			base.Update( p, frameTime );
			
			if( p.exists )
			{
				// Each 1/30 step that p.frame crosses keeps 70% of the speed.
				if( (int)(oldframe * 30) != (int)(p.frame * 30) )
				{
					p.traj *= 0.7f;
				}
			}
		}


		public override void Draw( Particle p, float brite )
		{
			float frame = p.frame * 2;

			// The doubled frame is capped at 0.5. Spikes then double it again, so they top out at
			// 1.0.
			if( frame > 0.5f )
			{
				frame = 0.5f;
			}

			float r = 1;
			float g = 0.9f;
			float b = 0.8f;
			float xSz = 1;
			float ySz = 1;

			switch( p.aux )
			{
				case AUX_DUST:
					break;

				case AUX_SPIKE:
					ySz = 0.2f;
					// Spike width grows with frame: 0.25 gives 0.2 + 0.75 = 0.95, against a fixed
					// height of 0.2.
					xSz = 0.2f + p.frame * 3;
					r = 1.0f;
					g = 1.0f;
					b = 1.0f;
					frame *= 2;
					break;

			}

			// The overall scale adds (1 - frame) × 0.1 to size; for example, frame 0.4 adds 0.06.
			ProjectMage.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw( ScrollManager.GetScreenLoc( p.loc ), p.flags, new Vector2( xSz, ySz ) * ScrollManager.cannedDepth[ 0 ] * (p.size + (1.0f - p.frame) * 0.1f), p.rotation, r, g, b, frame, ProjectMage.world.WorldMap.overParticlesDepth );

			base.Draw( p, brite );
		}
	}
}
