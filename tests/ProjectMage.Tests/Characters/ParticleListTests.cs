using System;
using Common;
using ProjectMage.particles;
using ProjectMage.particles.particles;
using ProjectMage.particles.particles.pac;
using Xunit;

namespace ProjectMage.Tests.Characters
{
	/// <summary>
	/// The particle pool of one draw layer: slots, priority adds and the zones that slow or kill.
	/// </summary>
	public class ParticleListTests : IDisposable
	{
		/// <summary>
		/// A particle kind that lives for size seconds, and notes the type and owner the particle
		/// already holds when its Init runs.
		/// </summary>
		private class Probe : BaseParticle
		{
			public int seenType = -1;
			public int seenOwner = -1;

			public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int aux, int owner)
			{
				seenType = p.type;
				seenOwner = p.owner;
				p.exists = true;
				p.loc = loc;
				p.traj = traj;
				p.frame = size;
			}
		}

		private const int PROBE = 1;
		private readonly BaseParticle[] savedCatalog = ParticleCatalog.particle;
		private readonly Probe probe = new Probe();
		private readonly ParticleList list = new ParticleList(0);

		public ParticleListTests()
		{
			ParticleCatalog.particle = new BaseParticle[] { new BaseParticle(), probe };
		}

		public void Dispose()
		{
			ParticleCatalog.particle = savedCatalog;
		}

		private int Add(Vector2 loc, Vector2 traj, float life)
		{
			return list.AddParticle(PROBE, loc, traj, life, 0f, 0, 0, -1);
		}

		[Fact]
		public void AddParticleTakesTheFirstFreeSlotUntilTheListIsFull()
		{
			for (int i = 0; i < 3; i++)
			{
				list.AddParticle(0, Vector2.Zero, Vector2.Zero, 10f, 0f, 0, 0, -1);
			}
			list.particle[1].exists = false;

			Assert.Equal(1, list.AddParticle(PROBE, Vector2.Zero, Vector2.Zero, 10f, 0f, 0, 0, 5));
			Assert.Equal(PROBE, probe.seenType);
			Assert.Equal(5, probe.seenOwner);
			Assert.Equal(3, list.totalParticles);

			while (Add(Vector2.Zero, Vector2.Zero, 10f) > -1)
			{
			}
			Assert.Equal(ParticleList.MAX_PARTICLES, list.totalParticles);
		}

		[Fact]
		public void AddHiPriParticleOnAFullListReplacesTheParticleNearestItsEnd()
		{
			for (int i = 0; i < ParticleList.MAX_PARTICLES; i++)
			{
				Add(Vector2.Zero, Vector2.Zero, 10f + i);
			}
			list.particle[700].frame = 1f;

			Assert.Equal(700, list.AddHiPriParticle(PROBE, Vector2.Zero, Vector2.Zero, 50f, 0f, 0, 0, -1));
			Assert.Equal(50f, list.particle[700].frame);
		}

		[Fact]
		public void UpdateParticlesSlowsAndKillsInZonesAndShrinksTheLiveCount()
		{
			ParticleAffectingCircles circles = new ParticleAffectingCircles();
			circles.AddCircle(new Vector2(1000f, 0f), ParticleAffectingCircle.EFFECT_SLOW, 50f, -1, 5f);
			circles.AddCircle(Vector2.Zero, ParticleAffectingCircle.EFFECT_KILL, 50f, -1, 5f);
			Add(new Vector2(1000f, 0f), new Vector2(10f, 0f), 10f);
			Add(new Vector2(500f, 0f), new Vector2(10f, 0f), 0.5f);
			Add(Vector2.Zero, new Vector2(10f, 0f), 10f);

			list.UpdateParticles(1f, circles);

			// A fifth of the step in the slowing zone; the last two slots are gone.
			Assert.Equal(1002f, list.particle[0].loc.X, 3);
			Assert.False(list.particle[2].exists);
			Assert.Equal(1, list.totalParticles);
		}
	}
}
