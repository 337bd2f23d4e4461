/*
 * Animates small spinning smoke puffs in two variants, breath and censer smoke, chosen by p.aux.
 * Init sets the sprite, spin and starting frame, Update spins and slows the puffs, and Draw fades
 * them by p.frame.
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
	public class CharParticle : BaseParticle
	{
		public const int AUX_BREATH = 0;
		public const int AUX_CENSER_SMOKE = 1;

		public override void Init( Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int aux, int owner )
		{
			p.loc = loc;
			p.traj = traj;
			p.size = size;
			p.rotation = rotation;
			p.aux = aux;

			// Breath starts at 1.0–1.1, and Draw shows nothing while frame is 1 or more. Censer
			// smoke overrides this with 0.5.
			p.frame = hv.GetRandomFloat( 1.0f, 1.1f );

			switch( p.aux )
			{
				case AUX_BREATH:
					p.flags = hv.GetRandomIntIncl( 9, 16 );
					p.rDir = hv.GetRandomFloat( -2, 2 );
					break;

				case AUX_CENSER_SMOKE:
					p.flags = hv.GetRandomIntIncl( 9, 16 );
					p.rDir = hv.GetRandomFloat( -2, 2 );
					p.frame = 0.5f;
					break;
			}

			p.owner = owner;

			base.Init( p, loc, traj, size, rotation, flags, aux, owner );
		}


		public override void Update( Particle p, float frameTime )
		{
			float oldframe = p.frame;

			base.Update( p, frameTime );

			p.rotation += p.rDir * frameTime;

			if( !p.exists )
			{
				return;
			}

			// Each time p.frame crosses a 1/30 step, the particle keeps 95% of its speed.
			if( (int)(p.frame * 30) != (int)(oldframe * 30) )
			{
				p.traj *= 0.95f;
			}
		}


		public override void Draw( Particle p, float brite )
		{
			float frame = p.frame;

			if( p.frame > 0.5f )
			{
				// Above 0.5, breath is drawn with 1 - frame; for example, frame 0.9 draws with
				// 0.1.
				frame = 1 - p.frame;
			}

			Vector2 trueSz = ScrollManager.cannedDepth[0] * new Vector2( 1.0f, 1.0f );

			if( p.frame >= 1 )
			{
				return;
			}
	
			float r = 1;
			float g = 1;
			float b = 1;

			switch( p.aux )
			{
				case AUX_BREATH:
					break;

				case AUX_CENSER_SMOKE:

					frame = p.frame;

					// Censer smoke ramps down above 0.4: frame 0.45 gives 0.45 × 0.5 = 0.225, then
					// × 1.3 = 0.2925.
					if( p.frame > 0.4f )
					{
						frame *= (0.5f - p.frame) * 10;
					}

					r = 0.7f;
					g = 0.75f;
					b = 0.8f;

					frame *= 1.3f;

					break;

			}

			ProjectMage.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw( ScrollManager.GetScreenLoc( p.loc ), p.flags, trueSz, p.rotation, r, g, b, frame, ProjectMage.world.WorldMap.overParticlesDepth );
		}
	}
}
