using Common;
using ProjectMage.hit;

namespace ProjectMage.particles
{
	/// <summary>
	/// One pooled particle. A ParticleList owns a fixed array of these and reuses a slot once
	/// exists is false; the BaseParticle in ParticleCatalog.particle[type] gives it behaviour.
	/// </summary>
	public class Particle
	{
		/// <summary>
		/// Slot of this particle in its list's array, and the index of that list in
		/// ParticleManager.particleList. Both are fixed when the list is built.
		/// </summary>
		public int ID;
		public int particleType;

		public int type;
		public bool exists;
		public Vector2 loc;
		public Vector2 traj;
		public float size;
		public float rotation;
		public int flags;
		public int aux;
		public int owner;
		public float frame;
		public int face;
		public float rDir;
		public bool grounded;

		public float[] hVals = new float[HitManager.TOTAL_HVALS];
		public bool hasHVals;

		/// <summary>
		/// Sprite cell of a coin on the sprites sheet.
		/// </summary>
		public const int SPRITE_COIN = Sprites.SPRITE_SILVER;
		/// <summary>
		/// Kind of the marker a chaos invasion call leaves over the caller: the red faction hint.
		/// </summary>
		public const int TYPE_CHAOS_CALL = ParticleCatalog.FACTION_HINT;

		public Particle(int ID, int particleType)
		{
			this.ID = ID;
			this.particleType = particleType;
		}

		/// <summary>
		/// Type and owner are set before the kind's Init runs, since BaseParticle.Init reads both
		/// from the particle.
		/// </summary>
		public void Init(int type, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int aux, int owner)
		{
			this.type = type;
			this.owner = owner;
			ParticleCatalog.particle[type].Init(this, loc, traj, size, rotation, flags, aux, owner);
		}

		public void Update(float frameTime)
		{
			ParticleCatalog.particle[type].Update(this, frameTime);
		}

		public void Draw()
		{
			ParticleCatalog.particle[type].Draw(this, 1f);
		}

		/// <summary>
		/// Takes the parent's damage values, scaled by fac, so a spawned piece hits for a share of
		/// what its parent would.
		/// </summary>
		public void AdoptHVals(Particle parent, float fac = 1f)
		{
			for (int i = 0; i < hVals.Length; i++)
			{
				hVals[i] = parent.hVals[i] * fac;
			}
			hasHVals = parent.hasHVals;
		}
	}
}
