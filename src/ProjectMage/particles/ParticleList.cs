using System;
using Common;
using ProjectMage.particles.particles;
using ProjectMage.particles.particles.pac;

namespace ProjectMage.particles
{
	/// <summary>
	/// A fixed pool of particles for one draw layer of ParticleManager. totalParticles is one past
	/// the highest live slot, so loops over the list can stop there.
	/// </summary>
	public class ParticleList
	{
		public const int MAX_PARTICLES = 1024;

		public Particle[] particle;
		public int totalParticles;

		public ParticleList(int listIdx)
		{
			particle = new Particle[MAX_PARTICLES];
			for (int i = 0; i < particle.Length; i++)
			{
				particle[i] = new Particle(i, listIdx);
			}
		}

		/// <summary>
		/// Takes the first free slot and returns its index, or -1 when the list is full.
		/// </summary>
		public int AddParticle(int type, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int aux, int owner)
		{
			for (int i = 0; i < particle.Length; i++)
			{
				if (!particle[i].exists)
				{
					return AddAt(i, type, loc, traj, size, rotation, flags, aux, owner);
				}
			}
			return -1;
		}

		/// <summary>
		/// Like AddParticle, but a full list gives up the particle nearest the end of its life.
		/// </summary>
		public int AddHiPriParticle(int type, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int aux, int owner)
		{
			int idx = AddParticle(type, loc, traj, size, rotation, flags, aux, owner);
			if (idx > -1)
			{
				return idx;
			}
			idx = 0;
			for (int i = 1; i < particle.Length; i++)
			{
				if (particle[i].frame < particle[idx].frame)
				{
					idx = i;
				}
			}
			return AddAt(idx, type, loc, traj, size, rotation, flags, aux, owner);
		}

		private int AddAt(int idx, int type, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int aux, int owner)
		{
			particle[idx].Init(type, loc, traj, size, rotation, flags, aux, owner);
			if (idx + 1 > totalParticles)
			{
				totalParticles = idx + 1;
			}
			return idx;
		}

		/// <summary>
		/// Inside an affecting circle a particle runs at a fifth of the time step (slow), stands
		/// still (stop), turns back out of the circle (reflect) or dies (kill).
		/// </summary>
		public void UpdateParticles(float frameTime, ParticleAffectingCircles circles)
		{
			for (int i = 0; i < totalParticles; i++)
			{
				Particle p = particle[i];
				if (!p.exists)
				{
					continue;
				}
				float time = frameTime;
				BaseParticle def = ParticleCatalog.particle[p.type];
				if (circles.totalCircles > 0 && def.IsAffectedByParticleAffectingCircles(p))
				{
					switch (circles.CheckWithin(p.loc, p.owner))
					{
						case ParticleAffectingCircle.EFFECT_SLOW:
							time *= 0.2f;
							break;
						case ParticleAffectingCircle.EFFECT_STOP:
							time = 0;
							break;
						case ParticleAffectingCircle.EFFECT_REFLECT:
							Vector2 away = p.loc - circles.GetWithinVec(p.loc, p.owner);
							if (def.IsAffectedByParticleReflect(p) && away.X * p.traj.X + away.Y * p.traj.Y < 0)
							{
								p.traj = -p.traj;
								p.rotation += (float)Math.PI;
							}
							break;
						case ParticleAffectingCircle.EFFECT_KILL:
							p.exists = false;
							continue;
					}
				}
				p.Update(time);
			}
			while (totalParticles > 0 && !particle[totalParticles - 1].exists)
			{
				totalParticles--;
			}
		}

		public void Draw()
		{
			for (int i = 0; i < totalParticles; i++)
			{
				if (particle[i].exists)
				{
					particle[i].Draw();
				}
			}
		}
	}
}
