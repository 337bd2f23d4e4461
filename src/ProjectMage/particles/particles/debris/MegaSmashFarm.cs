using System;
using Common;

using ProjectMage.hit;
using ProjectMage.character;

using ProjectMage.sfx;

namespace ProjectMage.particles.particles.debris
{
	/// <summary>
	/// Shockwave that crawls along the ground, dropping trail and smoke particles and stopping when
	/// it hits a wall.
	/// </summary>
	public class MegaSmashFarm : BaseParticle
	{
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
			p.flags = hv.GetRandomInt(1, 5);
			p.aux = aux;
			p.owner = owner;

			// The size argument also sets the lifetime, so bigger waves travel farther.
			p.frame = p.size;

			base.Init(p, loc, traj, size, rotation, flags, aux, owner);
		}

		/// <summary>Updates the specified particle.</summary>
		/// <param name="p">The particle</param>
		/// <param name="frameTime">Seconds elapsed since the last frame.</param>
		public override void Update(Particle p, float frameTime)
		{
			// Two sub-steps per frame double both the travel speed and the spawn rate.
			for (int i = 0; i < 2; ++i)
			{
				float frame = p.frame;

				p.loc.X += p.traj.X * frameTime;
				// The wave is lifted 32 units before the collision test, so only a step higher
				// than that stops it, and it is then snapped back down to the ground.
				p.loc.Y -= 32;

				if (CharCols.TestCol(p.loc, true))
				{
					p.exists = false;
					return;
				}

				p.loc.Y = CharCols.GetGround(p.loc);

				base.Update(p, frameTime);

				if ((int)(p.frame * 30) != (int)(frame * 30))
				{
					// Particle type 37 is the trail class; GetList on its catalog entry picks the
					// list from aux.
					ParticleManager.AddParticle(
						ParticleCatalog.particle[37].GetList(p.aux),
						37,
						p.loc, new Vector2(), 0, 0, p.flags, p.aux, p.owner);

					ParticleManager.AddNormalParticle(
						12,
						p.loc + new Vector2(0, -50), hv.GetRandomVec2(-10, -10, -1000, -500),
						1.5f, (float)Math.PI / 2, p.flags, p.aux, p.owner);

					ParticleManager.AddBackNormalParticle(
						12,
						p.loc + new Vector2(0, -50), hv.GetRandomVec2(-10, -10, -1000, 0),
						1.5f, (float)Math.PI / 2, p.flags, p.aux, p.owner);
				}

				// At each 0.1 step of frame, aux 31 plays a sound.
				if ((int)(p.frame * 10) != (int)(frame * 10))
				{
					switch (p.aux)
					{
						case 31:
							Sound.PlaySnd(Sound.sfxIdx, "treebombbit", p.loc); break;
					}
				}
			}
		}

		/// <summary>Draws the specified particle.</summary>
		/// <param name="p">The particle.</param>
		/// <param name="brite">Brightness of the particle based on ambient lighting.</param>
		public override void Draw(Particle p, float brite)
		{
			base.Draw(p, brite);
		}

	#endregion
	}
}
