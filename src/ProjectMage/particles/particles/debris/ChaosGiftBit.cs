/*
 * Spawns and animates the debris burst of a chaos gift. MakeBomb sets off a blast and a quake at
 * one point and queues 64 particles; Init, Update and Draw then set each particle's motion and
 * look from two codes. p.face holds one of the FACE_ values, which Init takes from its flags
 * argument; it picks the sprite range, the drag and the shape. p.aux holds an AUX_ value and picks
 * the tint. Init must run first, because Update and Draw read the face, spin and sprite index that
 * it stores.
 */
using System;

using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;

using System.Xml.Serialization;

using Steamworks;

using Common;

namespace ProjectMage.particles.particles.debris
{
	public class ChaosGiftBit : BaseParticle
	{
		/// <summary>
		/// Static, so MakeBomb and every instance share this one object.
		/// </summary>
		private static Rand Rand = new Rand();

		/// <summary>
		/// Tint codes read by Draw. Any other aux keeps Draw's default tint (0, 0, 1).
		/// </summary>
		public const int AUX_GOOD = 0;
		public const int AUX_EVIL = 1;
		public const int AUX_SURPRISE = 2;

		/// <summary>
		/// Behaviour codes kept in p.face; Init takes them from its flags argument.
		/// </summary>
		public const int FACE_CLOUD = 0;
		public const int FACE_BLAST = 1;
		public const int FACE_CONFETTI = 2;
		public const int FACE_LEECH = 3;

		/// <summary>
		/// Evil gifts get aux 1 (reddish tint) and every other type gets 0 (greenish), so MakeBomb
		/// never produces AUX_SURPRISE.
		/// </summary>
		public static void MakeBomb( Vector2 loc, ProjectMage.gamestate.chaosgifts.ChaosGiftType type, int owner )
		{
			ProjectMage.director.BlastMgr.SetBlast( loc, 0.1f, 0.4f );
			ProjectMage.director.QuakeManager.SetQuake( 1, loc );

			int aux = 0;

			if( type == ProjectMage.gamestate.chaosgifts.ChaosGiftType.Evil )
			{
				aux = 1;
			}

			// 32 rounds, each adding one cloud particle and one additive blast particle, 64 in
			// all, each with its own direction over a full turn (0 to 2π).
			for( int i=0; i < 32; i++ )
			{
				float angle = Rand.GetRandomFloat( 0, 6.28318548f );
				float speed = Rand.GetRandomFloat( 500, 3000 );

				ParticleManager.AddNormalParticle( 96, loc, new Vector2( (float)Math.Cos( angle ), (float)Math.Sin( angle ) ) * speed, 0, angle, FACE_CLOUD, aux, owner );

				angle = Rand.GetRandomFloat( 0, 6.28318548f );
				speed = Rand.GetRandomFloat( 500, 4500 );

				Vector2 traj = new Vector2( (float)Math.Cos( angle ), (float)Math.Sin( angle ) ) * speed;

				// Blast pieces start ahead of the centre by 2% of their velocity. For example,
				// speed 4000 puts one 80 units out, so the flash does not start from a single
				// point.
				ParticleManager.AddAdditiveParticle( 96, loc + traj * 0.02f, traj, 0, angle, FACE_BLAST, aux, owner );
			}
		}

		public override void Init( Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int aux, int owner )
		{
			p.loc = loc;
			p.traj = traj;
			p.size = size;
			p.rotation = rotation;
			p.aux = aux;
			// The caller's flags value becomes the face code, and p.flags is reused below as the
			// sprite index. Faces outside the four cases keep frame 1 and no spin.
			p.face = flags;
			p.frame = 1;
			p.rDir = 0;

			switch( p.face )
			{
				case FACE_BLAST:
					p.frame = Rand.GetRandomFloat( 0.5f, 0.6f );
					p.flags = Rand.GetRandomIntIncl( 31, 33 );
					// Points the streak along its velocity, so Draw's stretched X axis lines up
					// with the motion.
					p.rotation = Trig.GetAngle( traj, new Vector2() );
					break;

				case FACE_CLOUD:
					p.frame = Rand.GetRandomFloat( 0.7f, 1.2f );
					p.flags = Rand.GetRandomIntIncl( 9, 16 );
					p.rDir = Rand.GetRandomFloat( -1.0f, 1.0f );
					break;

				case FACE_CONFETTI:
					p.frame = Rand.GetRandomFloat( 0.5f, 0.7f );
					p.flags = Rand.GetRandomIntIncl( 9, 16 );
					p.rDir = Rand.GetRandomFloat( -1.0f, 1.0f );
					break;

				case FACE_LEECH:
					p.frame = Rand.GetRandomFloat( 0.5f, 0.7f );
					// Leech bits start at zero size; Update grows size by frameTime and Draw turns
					// it into height.
					p.size = 0;
					p.flags = Rand.GetRandomIntIncl( 9, 16 );
					p.rDir = Rand.GetRandomFloat( -1.0f, 1.0f );
					break;
			}

			base.Init( p, loc, traj, size, rotation, flags, aux, owner );
		}


		public override void Update( Particle p, float frameTime )
		{
			float oldframe = p.frame;

			base.Update( p, frameTime );

			// A particle that base.Update has removed gets no further changes.
			if( !p.exists )
			{
				return;
			}
			
			p.rotation += p.rDir * frameTime;

			switch( p.face )
			{
				case FACE_BLAST:

					// Drag is tied to steps of p.frame, not to seconds. Each time frame crosses a
					// multiple of 1/30, speed drops to 65%, so two crossings leave about 42%.
					if( (int)(p.frame * 30) != (int)(oldframe * 30) )
					{
						p.traj *= 0.65f;
					}

					break;

				case FACE_CLOUD:

					if( (int)(p.frame * 30) != (int)(oldframe * 30) )
					{
						p.traj *= 0.65f;
					}
					
					// Clouds also gain a steady 500 units/s² pull toward negative Y.
					p.traj.Y -= 500 * frameTime;
					
					break;

				case FACE_CONFETTI:

					if( (int)(p.frame * 30) != (int)(oldframe * 30) )
					{
						p.traj *= 0.65f;
					}

					break;

				case FACE_LEECH:

					if( (int)(p.frame * 30) != (int)(oldframe * 30) )
					{
						p.traj *= 0.65f;
					}
					
					// Size grows by 1 per second. Draw caps the resulting height at 0.4, which is
					// reached after 0.3 s.
					p.size += frameTime;

					break;
			}
		}


		public override void Draw( Particle p, float brite )
		{
			// Passed as the last Draw argument: doubled p.frame for blast and leech, plain p.frame
			// for cloud and confetti.
			float oldframe = p.frame * 2;

			Vector2 trueSz = ScrollManager.cannedDepth[ 0 ] * new Vector2( 1.0f, 1.0f );

			float red = 0;
			float green = 0;
			float blue = 1.0f;
			float xMult = 1.0f;
			float yMult = 1.0f;

			switch( p.aux )
			{
				case AUX_GOOD:
					red = 0.5f;
					green = 1;
					blue = 0.5f;
					break;

				case AUX_EVIL:
					red = 1;
					green = 0.5f;
					blue = 0.5f;
					break;

				case AUX_SURPRISE:
					red = 1;
					green = 1;
					blue = 0.35f;
					break;
			}
			
			switch( p.face )
			{
				// Leech replaces the aux tint with pale blue. Its height is 0.1 + size, capped at
				// 0.4.
				case FACE_LEECH:
					xMult = 0.4f;
					yMult = 0.1f + p.size;
					
					if( yMult > 0.4f )
					{
						yMult = 0.4f;
					}

					red = 0.8f;
					green = 0.9f;
					blue = 1.0f;
					
					break;

				case FACE_CLOUD:

					xMult = 1.25f;
					yMult = 1.2f;
					oldframe = p.frame;

					break;

				case FACE_BLAST:
					float mag = p.traj.Length();

					yMult = 0.1f;
					xMult = 0.05f;
					
					// Blast streaks lengthen with speed above 100. At 2100 units/s, xMult is 0.05
					// + 0.2 = 0.25.
					if( mag > 100 )
					{
						xMult += (mag - 100) * 0.0001f;
					}

					break;

				case FACE_CONFETTI:

					xMult = 0.25f;
					yMult = 0.25f;
					oldframe = p.frame;

					break;
			}

			ProjectMage.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw( ScrollManager.GetScreenLoc( p.loc ), p.flags, trueSz * new Vector2( xMult, yMult ), p.rotation, red, green, blue, oldframe, ProjectMage.world.WorldMap.overParticlesDepth );
		}
	}
}
