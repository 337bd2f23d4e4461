using System;
using Common;

using ProjectMage.texturesheet;

namespace ProjectMage.particles.particles.debris
{
	/// <summary>
	/// A falling crash chunk with gravity and slowly fading sideways speed.
	/// </summary>
	public class CrashBit : BaseParticle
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
			// GetRandomInt(1, 5) picks the sprite; flags is only a sprite index here.
			p.flags = hv.GetRandomInt(1, 5);
			p.aux = aux;
			p.owner = owner;

			p.frame = hv.GetRandomFloat(0.3f, 0.5f);

			base.Init(p, loc, traj, size, rotation, flags, aux, owner);
		}

		/// <summary>Updates the specified particle.</summary>
		/// <param name="p">The particle</param>
		/// <param name="frameTime">Seconds elapsed since the last frame.</param>
		public override void Update(Particle p, float frameTime)
		{
			float frame = p.frame;

			// Gravity is added before the base update so it applies to this frame's move.
			p.traj.Y += frameTime * 1000;

			base.Update(p, frameTime);

			if ((int)(frame * 10) != (int)(p.frame * 10))
			{
				// Sideways speed drops by 5% at each 0.1 step of frame, so about three or four
				// times across a 0.3 to 0.5 life.
				p.traj.X *= 0.95f;
			}
		}

		/// <summary>Draws the specified particle.</summary>
		/// <param name="p">The particle.</param>
		/// <param name="brite">Brightness of the particle based on ambient lighting.</param>
		public override void Draw(Particle p, float brite)
		{
			// The chunk stretches as it lives: width 1 + frame * 2, from 1.8 at frame 0.4 down to
			// 1 at the end.
			float x = 1 + p.frame * 2;

			Textures.tex[ParticleManager.spritesTexIdx].Draw(
				ScrollManager.GetScreenLoc(p.loc),
				p.flags, new Vector2(x, 1) * ScrollManager.cannedDepth[0] *
				(p.size + (1 - p.frame) * 0.1f),
				p.rotation, 0.7f, 0.6f, 0.5f, p.frame * 1.5f,
				0.65005004f);

			base.Draw(p, brite);
		}

	#endregion
	}
}
