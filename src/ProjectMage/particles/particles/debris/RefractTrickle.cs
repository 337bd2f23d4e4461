/*
 * Draws falling streaks from sprites 63–65, tinted green for aux 0 and grey for aux 1, with
 * nothing done per update beyond base.Update.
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
	public class RefractTrickle : BaseParticle
	{
		public override void Init( Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int aux, int owner )
		{
			p.loc = loc;
			p.traj = traj;
			p.size = size;
			p.rotation = rotation;
			p.flags = hv.GetRandomIntIncl( 63, 65 );
			p.aux = aux;
			p.owner = owner;

			p.frame = 0.5f;

			// Vertical speed is forced to 1600 whatever the caller passed; only the X part of traj
			// is kept.
			p.traj.Y = 1600;

			base.Init( p, loc, traj, size, rotation, flags, aux, owner );
		}


		public override void Update( Particle p, float frameTime )
		{
			base.Update( p, frameTime );
		}


		public override void Draw( Particle p, float brite )
		{
			float r = 1;
			float g = 1;
			float b = 1;

			switch( p.aux )
			{
				case 0:
					r = 0;
					g = 1;
					b = 0.1f;
					break;

				case 1:
					r = 0.3f;
					g = 0.32f;
					b = 0.35f;
					break;
			}

			// The streak is five times taller than wide. For aux 1 the width also scales with
			// frame, so it is halved at the starting 0.5.
			Vector2 trueSz = new Vector2( p.size, p.size * 5 );

			if( p.aux == 1 )
			{
				trueSz.X *= p.frame;
			}

			Vector2 loc = ScrollManager.GetScreenLoc( p.loc );

			// The last argument gets a new random factor on each draw, so the streak flickers.
			ProjectMage.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw( loc, p.flags, trueSz * ScrollManager.cannedDepth[ 0 ], 0, r, g, b, p.frame * hv.GetRandomFloat( 2.5f, 3.0f ), ProjectMage.world.WorldMap.overParticlesDepth );
			
			base.Draw( p, brite );
		}
	}
}
