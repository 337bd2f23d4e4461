using System;
using Common;

using ProjectMage.hit;
using ProjectMage.character;

using ProjectMage.texturesheet;

namespace ProjectMage.particles.particles.debris
{
	/// <summary>
	/// Trail sprite that a smash leaves on the ground; aux 11 and 23 use red sprites 43 to 45 drawn
	/// four times larger.
	/// </summary>
	public class MegaSmashTrail : BaseParticle
	{
	#region Overridden Methods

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
			p.flags = 0;
			p.aux = aux;
			p.owner = owner;

			// The random start from 0.5 to 1 staggers trail lifetimes.
			p.frame = hv.GetRandomFloat(0.5f, 1);


			switch (p.aux)
			{
				case 11:
					p.flags = hv.GetRandomIntIncl(43, 45);
					break;
				case 23:
					p.flags = hv.GetRandomIntIncl(43, 45);
					break;
			}

			base.Init(p, loc, traj, size, rotation, flags, aux, owner);
		}

		/// <summary>Updates the specified particle.</summary>
		/// <param name="p">The particle</param>
		/// <param name="frameTime">Seconds elapsed since the last frame.</param>
		public override void Update(Particle p, float frameTime)
		{
			// Ten base updates per frame age the trail ten times faster, until aux 11 and 23 fall
			// below frame 0.5 and slow to one step.
			int numUpdates = 10;

			if (p.aux == 23 || p.aux == 11)
			{
				if (p.frame < 0.5f)
				{
					numUpdates = 1;
				}
			}

			for (int i = 0; i < numUpdates; ++i)
			{
				float frame = p.frame;

				base.Update(p, frameTime);

				if (p.aux == 23 || p.aux == 11)
				{
					// The rotation is re-rolled when frame crosses a multiple of 0.5, so at most
					// once or twice per life.
					if ((int)(frame * 2) != (int)(p.frame * 2))
					{
						p.rotation = hv.GetRandomFloat(0, (float)Math.PI * 2);
					}
				}

				// Stops the sub-steps once the particle is retired, so a dead particle is not
				// updated again.
				if (!p.exists) return;
			}

		}

		/// <summary>Draws the specified particle.</summary>
		/// <param name="p">The particle.</param>
		/// <param name="brite">Brightness of the particle based on ambient lighting.</param>
		public override void Draw(Particle p, float brite)
		{
			float frame = p.frame;

			// Size and alpha rise and then fall around frame 0.5: at 0.8 they use 0.2, at 0.3 they
			// use 0.3.
			if (p.frame > 0.5f)
			{
				frame = 1 - p.frame;
			}

			float size = frame * 0.25f;

			int flags = 0;
			float r = 1;
			float g = 0.8f;
			float b = 0.5f;

			switch (p.aux)
			{
				case 11:
					// The sprite is re-rolled every draw, so it flickers between 43 and 45.
					flags = hv.GetRandomIntIncl(43, 45);
					r = 1;
					g = 0.1f;
					b = 0.1f;
					size *= 4;
					break;
				case 23:
					flags = hv.GetRandomIntIncl(43, 45);
					r = 1;
					g = 0.1f;
					b = 0.1f;
					size *= 4;
					break;
			}

			Textures.tex[ParticleManager.spritesTexIdx].Draw(
				ScrollManager.GetScreenLoc(p.loc),
				flags,
				new Vector2(1, 0.5f) * size * ScrollManager.cannedDepth[0],
				p.rotation,
				r,
				g,
				b,
				frame * 10,
				0.65005004f);

			base.Draw(p, brite);
		}

	#endregion
	}
}
