/*
 * Drives a staged flame effect in which the aux value picks one of five roles. A flame farm starts
 * at frame 1. When its frame first drops below 1, it bursts into 16 flame bits and 16 candle bits,
 * and after that it keeps emitting rising flames. Update records the frame before the base update,
 * so it can tell when the frame crosses a boundary, and it returns early once the base update has
 * removed the particle. Draw gives each role its own alpha ramp, tint and stretch, then draws the
 * sprite held in flags.
 */
using System;
using Common;

using ProjectMage.texturesheet;
using ProjectMage.sfx;

namespace ProjectMage.particles.particles.debris
{
	public class HazeRitual : BaseParticle
	{
	#region Constants

		public const int AUX_FLAME_FARM = 0;
		public const int AUX_FLAME_BIT = 1;
		public const int AUX_CANDLE_BIT = 2;
		public const int AUX_FLAME_RISE = 3;
		public const int AUX_CANDLE_HINT = 4;

	#endregion

	#region Overriden Methods

		/// <summary>Initializes the particle for use in the particle manager.</summary>
		/// <param name="p">Reference to the particle itself.</param>
		/// <param name="loc">Location of the particle.</param>
		/// <param name="traj">Trajectory of the particle.</param>
		/// <param name="size">Size of the particle.</param>
		/// <param name="rotation">Rotation of the particle.</param>
		/// <param name="flags">Flags to direct particle behavior.</param>
		/// <param name="aux">Auxiliary value.</param>
		/// <param name="owner">Owner of the particle.</param>
		public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int aux, int owner)
		{
			p.loc = loc;
			p.traj = traj;
			p.size = size;
			p.rotation = rotation;
			p.rDir = 0;
			p.aux = aux;

			switch (p.aux)
			{
				case AUX_FLAME_FARM:
					p.frame = 1;
					p.flags = 0;
					break;
				case AUX_FLAME_BIT:
					// Flame bits and rising flames both pick a sprite from 9 to 16 inclusive.
					// Rising flames are then fixed at size 0.5 with no rotation.
					p.flags = hv.GetRandomIntIncl(9, 16);
					p.rDir = hv.GetRandomFloat(-1, 1);
					p.frame = hv.GetRandomFloat(0.4f, 0.5f);
					p.traj.Y *= 0.5f;
					break;
				case AUX_FLAME_RISE:
					p.flags = hv.GetRandomIntIncl(9, 16);
					p.rDir = hv.GetRandomFloat(-1, 1);
					p.frame = hv.GetRandomFloat(0.4f, 0.5f);
					p.size = 0.5f;
					p.rotation = 0;
					break;
				case AUX_CANDLE_BIT:
					p.flags = 88;
					// Candle bits start at frame 10. Draw fades them in while frame is above 9.
					p.frame = 10;
					p.size = hv.GetRandomFloat(0.5f, 0.7f);
					p.traj.Y *= 0.5f;
					break;
				case AUX_CANDLE_HINT:
					p.frame = 2;
					p.size = hv.GetRandomFloat(0.4f, 0.7f);
					p.flags = 89;
					break;
			}

			base.Init(p, loc, traj, size, rotation, flags, aux, owner);
		}

		/// <summary>Updates the specified particle.</summary>
		/// <param name="p">The particle</param>
		/// <param name="frameTime">Seconds elapsed since the last frame.</param>
		public override void Update(Particle p, float frameTime)
		{
			// Spin is applied before the base update, so it still applies on the update in which
			// the particle is removed.
			p.rotation += p.rDir * frameTime;

			float oldFrame = p.frame;

			base.Update(p, frameTime);

			if (!p.exists) return;

			switch (p.aux)
			{
				case AUX_FLAME_FARM:
					// Because the farm starts at exactly 1, this burst happens on the single
					// update that carries the frame from 1 or more to below 1.
					if (oldFrame >= 1 && p.frame < 1)
					{
						for (int i = 0; i < 16; ++i)
						{
							float dir = hv.GetRandomFloat(0, (float)(Math.PI * 2));
							ParticleManager.AddAdditiveParticle(
								65,
								p.loc, new Vector2((float)Math.Cos(dir), (float)Math.Sin(dir)) * hv.GetRandomFloat(1500, 2000), 1, dir, -1, AUX_FLAME_BIT, p.owner);
						}

						for (int i = 0; i < 16; ++i )
						{
							float dir = hv.GetRandomFloat(0, (float)(Math.PI));
							float speed = hv.GetRandomFloat(5000, 6000);

							// Dir covers half a circle. Even-numbered bits are flipped to the
							// opposite half and sent to the back layer, and odd bits stay in
							// front, so the burst splits 8 and 8.
							if (i % 2 == 0)
							{
								dir += (float)Math.PI;
								ParticleManager.AddBackAdditiveParticle(
							        65,
							        p.loc, new Vector2((float)Math.Cos(dir), (float)Math.Sin(dir)) * speed, 1, 0, -1, AUX_CANDLE_BIT, p.owner);
							}
							else
							{
								ParticleManager.AddAdditiveParticle(
							        65,
							        p.loc, new Vector2((float)Math.Cos(dir), (float)Math.Sin(dir)) * speed, 1, 0, -1, AUX_CANDLE_BIT, p.owner);
							}
						}
					}

					// The farm emits one rising flame, 100 units up, each time frame × 30 crosses
					// an integer.
					if ((int)(p.frame * 30) != (int)(oldFrame * 30))
					{
						ParticleManager.AddAdditiveParticle(65,
							p.loc + new Vector2(0, -100), hv.GetRandomVec2(-5, 5, -1000, -500), 1, 0, 0, AUX_FLAME_RISE, p.owner);
					}
					break;
				case AUX_FLAME_BIT:
					if ((int)(p.frame * 30) != (int)(oldFrame * 30))
					{
						// At each 1/30 frame step the speed is halved. Between steps, flame bits
						// also get an upward pull of 500 per second.
						p.traj *= 0.5f;
					}

					p.traj.Y -= frameTime * 500;
					break;
				case AUX_CANDLE_BIT:
					if ((int)(p.frame * 30) != (int)(oldFrame * 30))
					{
						p.traj *= 0.5f;
					}
					break;
			}
		}

		/// <summary>Draws the specified particle.</summary>
		/// <param name="p">The particle.</param>
		/// <param name="brite">Brightness of the particle based on ambient lighting.</param>
		public override void Draw(Particle p, float brite)
		{
			float a = 1;
			float r = 1;
			float g = 1;
			float frame = p.frame;
			float x = 1;
			float y = 1;
			float size = 1;

			switch (p.aux)
			{
				case AUX_FLAME_FARM:
					frame = p.frame;
					if (p.frame > 0.9f)
					{
						// Above frame 0.9 the alpha is multiplied by (1 − frame) × 10, so it ramps
						// in. For example, frame 0.95 gives 0.95 × 0.5 × 0.25 ≈ 0.12, and frame
						// 0.9 gives 0.225, which matches the value just below 0.9.
						frame *= (1 - p.frame) * 10;
					}

					frame *= 0.25f;
					break;
				case AUX_FLAME_BIT:
					a = 0.5f;
					r = 0.6f;
					g = 1;
					if (p.frame > 0.3f)
					{
						// Above frame 0.3 the sprite widens. For example, frame 0.5 gives x = 1.6.
						x += (p.frame - 0.3f) * 3;
					}
					break;
				case AUX_FLAME_RISE:
					a = 0.5f;
					r = 0.6f;
					g = 1;
					y = 1;
					x = 0.25f;
					break;
				case AUX_CANDLE_BIT:
					if (p.frame > 9)
					{
						// For example, frame 9.5 gives an alpha of 9.5 × 0.5 = 4.75.
						frame *= (10 - p.frame);
					}

					a = 0.5f;
					r = 0.6f;
					g = 1;
					size = p.size;

					// Candle bits draw an extra sprite 89, nudged up to 2 units upward, with a
					// random height on each draw. Then the shared draw below adds the particle's
					// own sprite.
					Textures.tex[ParticleManager.spritesTexIdx].Draw(
						ScrollManager.GetScreenLoc(p.loc + hv.GetRandomVec2(0, 0, -2, 0)),
						89,
						new Vector2(x, hv.GetRandomFloat(0.8f, 1.2f)) * size * ScrollManager.cannedDepth[0],
						p.rotation, a, r, g, frame,
						0.65005004f);

					break;
				case AUX_CANDLE_HINT:
					frame = p.frame;
					if (p.frame > 1)
					{
						// This makes a rise-and-fall ramp. Frame 2 gives 0, frame 1.5 gives 0.5
						// and frame 1 gives 1, after which the value follows frame back down.
						frame = 2 - p.frame;
					}

					a = 0.5f;
					r = 0.6f;
					g = 1;
					y = hv.GetRandomFloat(0.8f, 1.2f);
					x = 0.8f;
					size *= p.size;
					break;
			}

			Textures.tex[ParticleManager.spritesTexIdx].Draw(
				ScrollManager.GetScreenLoc(p.loc),
				p.flags,
				new Vector2(x, y) * size * ScrollManager.cannedDepth[0],
				p.rotation, a, r, g, frame,
				0.65005004f);
		}

	#endregion
	}
}
