/*
 * Drives the trail particles left by ranged magic, with p.aux choosing one of many looks. For each
 * aux, Init picks a sprite range into p.flags, a starting frame, a size and a spin rate. For some
 * values it also picks a sub-variant in p.face or an offset start. Update then applies that aux's
 * spin and its drag, which fires when p.frame crosses a fixed step. Draw turns the same aux into a
 * tint, an X and Y scale and, for some values, extra overlay draws. GetList returns a number per
 * aux value and defers to base otherwise.
 */
using System;

using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;

using System.Xml.Serialization;

using Steamworks;

using Common;

namespace ProjectMage.particles.particles.magic
{
	public class MagicRangedTrail : BaseParticle
	{
		public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int aux, int owner )
		{
			p.loc = loc;
			p.traj = traj;
			p.size = size;
			p.rotation = rotation;
			p.flags = flags;
			p.aux = aux;
			p.owner = owner;
			// Default frame for aux values that have no case; those also keep the caller's flags
			// as their sprite.
			p.frame = 1;

			switch( p.aux )
			{
                case 27:
					p.frame = 0.5f;
					p.size = hv.GetRandomFloat( 0.4f, 0.5f );
    					p.flags = hv.GetRandomIntIncl( 9, 16 );
					p.rDir = hv.GetRandomFloat( -0.3f, 0.3f );

					// Half of the aux 27 bits switch to sprite 193 and spin twice as fast; Draw
					// treats sprite 193 separately.
					if( hv.CoinToss( 0.5f ) )
					{
						p.flags = 193;
						p.rDir *= 2.0f;
					}

					break;

                case 14:
					p.frame = 0.5f;
					p.size = hv.GetRandomFloat( 0.4f, 0.5f );
    					p.flags = hv.GetRandomIntIncl( 9, 16 );
					p.rDir = hv.GetRandomFloat( -0.3f, 0.3f );

					// Half of the aux 14 bits switch to sprites 40–42 (0x28–0x2a) with ten times
					// the spin, and Draw shrinks these.
					if( hv.CoinToss( 0.5f ) )
					{
						p.flags = hv.GetRandomIntIncl( 0x28, 0x2a );
						p.rDir *= 10;
					}

					break;

                case 36:
					p.flags = hv.GetRandomIntIncl( 150, 153 );
					p.frame = hv.GetRandomFloat( 0.5f, 0.7f );
					p.rDir = hv.GetRandomFloat( -1.0f, 1.0f );
					p.size = hv.GetRandomFloat( 0.7f, 0.8f );
					break;

                case 10:
					p.frame = 0.5f;
					p.size = hv.GetRandomFloat( 0.4f, 0.5f );
    					p.flags = hv.GetRandomIntIncl( 9, 16 );
					p.rDir = hv.GetRandomFloat( -0.3f, 0.3f );
					break;

                case 12:
					p.flags = hv.GetRandomIntIncl( 154, 171 );
					p.frame = hv.GetRandomFloat( 0.5f, 0.7f );
					p.rDir = hv.GetRandomFloat( -1.0f, 1.0f );
					p.size = hv.GetRandomFloat( 0.7f, 0.8f );
					break;

                case 30:
					p.flags = hv.GetRandomIntIncl( 154, 171 );
					p.frame = hv.GetRandomFloat( 0.5f, 0.7f );
					p.rDir = hv.GetRandomFloat( -1.0f, 1.0f );
					p.size = hv.GetRandomFloat( 0.7f, 0.8f );
					break;

				case 1:
					p.flags = hv.GetRandomIntIncl( 23, 26 );
					p.frame = hv.GetRandomFloat( 0.5f, 0.7f );
					p.rDir = hv.GetRandomFloat( -1.0f, 1.0f );

					// With size zero or below, aux 1 becomes a spark from sprites 150–153 at half
					// frame. Otherwise it starts up to 20 units off loc on each axis.
					if( p.size <= 0 )
					{
						p.frame *= 0.5f;
						p.flags = hv.GetRandomIntIncl( 150, 153 );
					}
					else
					{
						p.loc += hv.GetRandomVec2( -1.0f, 1.0f, -1.0f, 1.0f ) * 20.0f;
					}

					break;

				case 23:
					p.flags = hv.GetRandomIntIncl( 43, 45 );
					p.frame = hv.GetRandomFloat( 0.6f, 0.65f );
					p.rDir = hv.GetRandomFloat( -1.0f, 1.0f );

					// With size zero or below, aux 23 becomes a half-frame piece from sprites
					// 49–51, moved 6% of its velocity ahead. Otherwise it is jittered like aux 1.
					if( p.size <= 0 )
					{
						p.frame *= 0.5f;
						p.flags = hv.GetRandomIntIncl( 49, 51 );
						p.loc += p.traj * 0.06f;
					}
					else
					{
						p.loc += hv.GetRandomVec2( -1.0f, 1.0f, -1.0f, 1.0f ) * 20.0f;
					}

					break;

                case 3:
					p.flags = hv.GetRandomIntIncl( 9, 16 );
					p.frame = hv.GetRandomFloat( 0.3f, 0.5f );
					break;

				case 6:
					p.flags = hv.GetRandomIntIncl( 9, 16 );
					p.frame = hv.GetRandomFloat( 0.3f, 0.5f );
					break;

				case 5:
					p.flags = hv.GetRandomIntIncl( 9, 16 );
					p.frame = hv.GetRandomFloat( 0.3f, 0.5f );
					break;

                case 19:
					p.flags = hv.GetRandomIntIncl( 9, 16 );
					p.frame = hv.GetRandomFloat( 0.3f, 0.5f );
					// Face comes from GetRandomInt(0, 2). Draw gives face 0 one tint and every
					// other value the other tint.
					p.face = hv.GetRandomInt( 0, 2 );
					p.rDir = hv.GetRandomFloat( -1.0f, 1.0f );
					break;

                case 18:
					p.flags = hv.GetRandomIntIncl( 34, 36 );
					p.rDir = hv.GetRandomFloat( -1.0f, 1.0f ) * 0.5f;
					p.frame = hv.GetRandomFloat( 0.3f, 0.5f );
					break;

                case 20:
					p.frame = hv.GetRandomFloat( 0.4f, 0.6f );
					p.flags = hv.GetRandomIntIncl( 94, 95 );
					p.rDir = hv.GetRandomFloat( -0.5f, 0.5f );
					break;

                case 21:
					p.flags = hv.GetRandomIntIncl( 9, 16 );
					p.frame = hv.GetRandomFloat( 0.3f, 0.5f );
					p.rDir = hv.GetRandomFloat( -1.0f, 1.0f );
					p.face = 0;
					break;

				case 26:
					p.flags = hv.GetRandomIntIncl( 9, 16 );
					p.frame = hv.GetRandomFloat( 0.3f, 0.5f );
					p.rDir = hv.GetRandomFloat( -1.0f, 1.0f );
					p.face = 0;
					break;

                case 17:
					p.flags = hv.GetRandomIntIncl( 9, 16 );
					p.frame = hv.GetRandomFloat( 0.3f, 0.5f );
					p.rDir = hv.GetRandomFloat( -1.0f, 1.0f );
					p.face = 0;
					break;
			}

			base.Init( p, loc, traj, size, rotation, flags, aux, owner );
		}


		public override void Update( Particle p, float frameTime )
		{
			float oldFrame = p.frame;

			base.Update( p, frameTime );

			switch( p.aux )
			{
				case 1:

					// Aux 1 turns only once frame is below 0.3. It halves its speed each time
					// frame crosses a 1/10 step, a coarser step than the 1/30 used by most cases.
					if( p.aux == 1 )
					{
						if( p.frame < 0.3f )
						{
							p.rotation += p.rDir * frameTime;
						}
					}

					if( (int)(oldFrame * 10) != (int)(p.frame * 10) )
					{
						p.traj *= 0.5f;
					}

					break;

                    case 14:

					if( (int)(oldFrame * 30) != (int)(p.frame * 30) )
					{
						p.traj *= 0.5f;
					}

					p.rotation += p.rDir * frameTime;

					break;

                    case 27:

					if( (int)(oldFrame * 30) != (int)(p.frame * 30) )
					{
						p.traj *= 0.6f;
					}

					p.rotation += p.rDir * frameTime;

					break;

                    case 6:

					if( (int)(oldFrame * 30) != (int)(p.frame * 30) )
					{
						p.traj *= 0.8f;
					}

					break;

				case 10:

					if( (int)(oldFrame * 30) != (int)(p.frame * 30) )
					{
						p.traj *= 0.8f;
					}

					break;

                    case 36:

					if( (int)(oldFrame * 30) != (int)(p.frame * 30) )
					{
						p.traj *= 0.8f;
					}

					break;

				case 12:

					if( (int)(oldFrame * 30) != (int)(p.frame * 30) )
					{
						p.traj *= 0.8f;
					}

					break;

                    case 30:

					if( (int)(oldFrame * 30) != (int)(p.frame * 30) )
					{
						p.traj *= 0.8f;
					}

					break;

                    case 20:

					p.rotation += p.rDir * frameTime;
					break;

				case 23:

					// Only zero-size aux 23 pieces slow down, halving at each 1/20 step of frame,
					// with a 20% chance per step of snapping to a random heading.
					if( (p.size <= 0) && (int)(oldFrame * 20.0f) != (int)(p.frame * 20.0f) )
					{
						p.traj *= 0.5f;

						if( hv.CoinToss( 0.2f ) )
						{
							p.rotation = hv.GetRandomFloat( 0, 6.28318548f );
						}
					}
					break;

				case 18:
				case 19:
                    case 26:

					p.rotation += p.rDir * frameTime;
					break;

                    case 21:

					p.rotation += p.rDir * frameTime;

					// Face 0, the value Init gives, spins without drag. Faces 1 and 2 also keep
					// 80% of their speed per 1/30 step.
					if( p.face == 1 || p.face == 2 )
					{
						if( (int)(p.frame * 30.0f) != (int)(oldFrame * 30.0f) )
						{
							p.traj *= 0.8f;
						}
					}

					break;
			}
		}

		/// <summary>
		/// Maps the aux values used above to 7, 5 or 4; any other value goes to base.GetList.
		/// </summary>
		public override int GetList(int elem)
		{
			switch( elem )
			{
				case 20:

					return 7;

				case 1:
				case 3:
				case 6:
				case 12:
				case 14:
				case 18:
				case 23:
				case 27:
				case 30:
				case 36:

					return 5;

				case 5:
                    case 19:
				case 26:

					return 4;

                    case 21:

					return 7;
			}

			return base.GetList( elem );
		}

		public override void Draw( Particle p, float brite )
		{
			// Odd names: oldFrame carries the rotation, oldX/oldY/oldZ the red/green/blue tint,
			// spin and oldSizeMod2 the X and Y scale, oldSz the overall scale, and oldFrame2 the
			// frame value passed to Draw.
			float oldFrame = p.rotation;
			float oldX = 1.0f;
			float oldY = 1.0f;
			float oldZ = 1.0f;
			float oldSz = 1.0f;
			float oldFrame2 = p.frame;
			float spin = 1.0f;
			float oldSizeMod2 = 1.0f;

			switch( p.aux )
			{
					case 27:

					oldX = 0.8f;
					oldY = 0.9f;
					oldZ = 1.0f;
					oldFrame2 = p.frame * 2;
					spin = 0.85f;
					oldSizeMod2 = 0.6f;

					// Sprite 193 bits scale their width by 2 × frame and draw with a fixed 1.0
					// instead of a frame-based value.
					if( p.flags == 193 )
					{
						spin *= p.frame * 2;
						oldFrame2 = 1.0f;
					}

					break;

					case 36:

					oldX = 1.0f;
					oldY = 0.9f;
					oldZ = 0.5f;
					oldFrame2 = p.frame * 2;
					spin = 1.5f;
					oldSizeMod2 = 0.5f;

					break;

					case 17:

					oldX = hv.GetRandomFloat( 0.9f, 1.0f );
					oldY = hv.GetRandomFloat( 0.9f, 1.0f );
					oldZ = hv.GetRandomFloat( 0.9f, 1.0f );

					oldSizeMod2 = 0.5f;

					// Aux 17 gets a new tint on each draw, each channel 0.9–1.0, and its frame
					// value is capped at 0.3.
					if( oldFrame2 > 0.3f )
					{
						oldFrame2 = 0.3f;
					}

					break;

					case 10:

					oldX = 1.0f;
					oldY = 0.5f;
					oldZ = 0.5f;
					oldFrame2 = p.frame;
					spin = 1.0f;
					oldSizeMod2 = 0.5f;

					break;

					case 14:

					oldX = 0.9f;
					oldY = 0.9f;
					oldZ = 1.0f;
					oldFrame2 = p.frame;
					spin = 1.0f;
					oldSizeMod2 = 0.5f;

					switch( p.flags )
					{
						case 40:
						case 41:
						case 42:

							spin = 0.25f;
							oldSizeMod2 = 0.25f;
							oldFrame2 = p.frame * 2;
							break;
					}

					break;

					case 6:

					oldX = 1.0f;
					oldY = 0.8f;
					oldZ = 0.5f;
					oldSizeMod2 = 0.5f;
					oldFrame2 *= 2;
					break;

					case 12:
					case 30:

					oldX = 0.8f;
					oldY = 0.9f;
					oldZ = 1.0f;
					oldFrame2 = p.frame * 2;
					// Aux 12 and 30 draw twice. The first draw is an overlay using sprite flags %
					// 4 + 150 (for example, 154 becomes 152), tinted (0.4, 0.5, 1), with frame ×
					// 4, width 1 + (1 - frame) × 0.8, and scaled by p.size. The normal draw
					// follows below.
					oldSz = p.size;

					ProjectMage.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw( ScrollManager.GetScreenLoc( p.loc ), p.flags % 4 + 150, oldSz * new Vector2( spin + (1.0f - p.frame) * 0.8f, oldSizeMod2 * 0.3f ) * ScrollManager.cannedDepth[ 0 ], oldFrame, 0.4f, 0.5f, 1.0f, oldFrame2 * 2, ProjectMage.world.WorldMap.overParticlesDepth );

					break;

					case 20:

					// Aux 20 draws once, turned half a circle, tinted (0.5, 1, 0) at size p.size.
					// It then returns before the common draw and before base.Draw.
					ProjectMage.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw( ScrollManager.GetScreenLoc( p.loc ), p.flags, ScrollManager.cannedDepth[ 0 ] * new Vector2( 1.0f, 1.0f ) * p.size, p.rotation + (float)Math.PI, 0.5f, 1.0f, 0.0f, p.frame * 4, ProjectMage.world.WorldMap.overParticlesDepth );

					return;

					case 26:

					oldX = 0.7f;
					oldY = 0.7f;
					oldZ = 0.7f;
					oldSizeMod2 = 0.3f;
					oldFrame2 *= 2;
					break;

					case 18:

					oldX = 1.0f;
					oldY = 0.4f;
					oldZ = 0.4f;
					oldSizeMod2 = 0.3f;
					oldFrame2 *= 2;
					break;

					case 23:

					oldX = 1.0f;
					oldY = 0.5f;
					oldZ = 0.5f;

					spin = 1.0f;
					oldSizeMod2 = 0.25f;

					if( p.frame > 0.6f )
					{
						// Above frame 0.6 the width falls linearly to zero at 0.65; frame 0.62
						// gives 1 - 0.4 = 0.6.
						spin -= (p.frame - 0.6f) / (0.65f - 0.6f);
					}

					oldFrame2 *= 4;

					if( p.size > 0 )
					{
						if( p.frame > 0.3f )
						{
							oldSizeMod2 -= (p.frame - 0.3f) * 0.5f;
						}
					}
					else
					{
						spin = 0.25f;
						oldSz *= 2;

						// Zero-size aux 23 picks a new sprite from 43–45 on every draw, at double
						// scale and a narrow 0.25 width.
						p.flags = hv.GetRandomIntIncl( 43, 45 );
					}

					// Extra dark red (0.5, 0, 0) layer using sprite 0, drawn before the common
					// draw.
					ProjectMage.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw( ScrollManager.GetScreenLoc( p.loc ), 0, oldSz * new Vector2( spin, oldSizeMod2 ) * ScrollManager.cannedDepth[ 0 ], oldFrame, 0.5f, 0.0f, 0.0f, oldFrame2, ProjectMage.world.WorldMap.overParticlesDepth );

					break;

					case 1:

					spin = 0.25f;
					oldSizeMod2 = 0.25f;

					// Width rises from 0.25 to 1.25 as frame goes from 0.2 to 0.3; frame 0.25
					// gives 0.75.
					if( p.frame > 0.3f )
					{
						spin += 1.0f;
					}
					else if( p.frame > 0.2f )
					{
						spin += (p.frame - 0.2f) / (0.3f - 0.2f);
					}

					oldFrame2 *= 2;

					if( p.size > 0 )
					{
						if( p.frame > 0.3f )
						{
							// Sized aux 1 thins above frame 0.3 and is drawn at double scale; for
							// example, frame 0.5 gives a height of 0.25 - 0.1 = 0.15.
							oldSizeMod2 -= (p.frame - 0.3f) * 0.5f;
						}

						oldSz *= 2;
					}
					else
					{
						// Zero-size aux 1 draws at four times the scale, with frame value × 4 in
						// all and width 0.5 - frame.
						oldSz *= 4;
						oldFrame2 *= 2;

						spin = (0.5f - p.frame);
					}

					break;

					case 5:

					oldX = 0.6f;
					oldY = 0.5f;
					oldZ = 0.4f;

					break;

					case 3:

					oldX = 1.0f;
					oldY = 1.0f;
					oldZ = 0.3f;
					oldFrame2 = p.frame * 2;
					// Height shrinks linearly with frame: 0.3 gives 0.2, and it reaches zero at
					// 0.5.
					oldSizeMod2 = 0.5f - p.frame;
					spin = 0.8f;

					break;

					case 19:

					if( p.face == 0 )
					{
						oldX = 0.9f;
						oldY = 0.3f;
						oldZ = 0.9f;
					}
					else
					{
						oldX = 0.3f;
						oldY = 0.9f;
						oldZ = 0.3f;
					}

					oldFrame2 = p.frame * 3;
					// Height is 0.8 - frame, with frame value × 3. Face 0 is tinted (0.9, 0.3,
					// 0.9) and every other face (0.3, 0.9, 0.3).
					oldSizeMod2 = 0.8f - p.frame;
					spin = 0.6f;

					break;

					case 21:

					// Face 1 is magenta and face 2 cyan, both at double scale. Face 0 is also cyan
					// at double scale but uses width 0.6 and height 0.8 - frame.
					if( p.face == 1 )
					{
						oldX = 1.0f;
						oldZ = 1.0f;
						oldY = 0.0f;

						oldSz *= 2;

						oldFrame2 = p.frame * 3;
					}
					else if( p.face == 2 )
					{
						oldX = 0.0f;
						oldZ = 1.0f;
						oldY = 1.0f;

						oldSz *= 2;

						oldFrame2 = p.frame * 3;
					}
					else
					{
						oldFrame2 = p.frame * 3;
						oldSizeMod2 = 0.8f - p.frame;
						oldSz *= 2;
						spin = 0.6f;
						oldX = 0.0f;
						oldY = 1.0f;
						oldZ = 1.0f;
					}

					break;
			}

			// Common draw for every aux except 20. Size is oldSz × (spin, oldSizeMod2), so p.size
			// affects it only for aux 12 and 30.
			ProjectMage.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw( ScrollManager.GetScreenLoc( p.loc ), p.flags, oldSz * new Vector2( spin, oldSizeMod2 ) * ScrollManager.cannedDepth[ 0 ], oldFrame, oldX, oldY, oldZ, oldFrame2, ProjectMage.world.WorldMap.overParticlesDepth );

			base.Draw( p, brite );
		}
	}
}
