/*
 * Runs footprint and water-splash particles, with the aux value choosing one of four kinds: a
 * footstep puff, a splash, splash waves or splash drips. Init picks the sprite index (stored in
 * flags), starting frame and spin for that kind, and plays the splash sound. Update changes
 * vertical speed for some kinds, spins the particle and then hands off to the base update. Draw
 * uses the same aux value to pick the tint, scale and alpha cap, and for waves maps the random
 * flags value to a sprite, stretch and mirroring.
 */
using System;
using Common;

using ProjectMage.texturesheet;
using ProjectMage.sfx;

namespace ProjectMage.particles.particles.debris
{
	public class FootStep : BaseParticle
	{
	#region Constants

		public const int AUX_STEP = 0;
		public const int AUX_SPLASH = 1;
		public const int AUX_SPLASH_WAVES = 2;
		public const int AUX_SPLASH_DRIPS = 3;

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
			// The default is a small random spin with a random sprite; the splash kinds below
			// replace these values.
			p.flags = hv.GetRandomInt(5, 9);
			p.owner = owner;
			p.frame = hv.GetRandomFloat(0.4f, 0.8f);
			p.aux = aux;
			p.rDir = hv.GetRandomFloat(-1, 1) * 0.1f;

			switch (p.aux)
			{
				case AUX_SPLASH:
					// Splashes smaller than 0.45 use the lighter sound.
					if (p.size < 0.45f)
						Sound.PlaySnd(Sound.sfxIdx, "splish2", p.loc);
					else
						Sound.PlaySnd(Sound.sfxIdx, "splish", p.loc);
					p.flags = hv.GetRandomInt(57, 59);
					p.frame = 0.4f;
					p.rDir = 0;
					break;
				case AUX_SPLASH_DRIPS:
					p.frame = 0.3f;
					p.flags = hv.GetRandomInt(113, 115);
					p.rDir = hv.GetRandomFloat(-3, 3);
					// On a coin toss the drip is turned half a turn, so it can point either way.
					if (hv.CoinToss(0.5f)) { p.rotation += (float)Math.PI; }
					break;
				case AUX_SPLASH_WAVES:
					p.rDir = 0;
					p.frame = hv.GetRandomFloat(0.15f, 0.2f);
					// Draw maps flags 0 to 5 to a wave sprite, its stretch and its rotation.
					p.flags = hv.GetRandomInt(0, 6);
					break;
			}

			base.Init(p, loc, traj, size, rotation, flags, aux, owner);
		}


		/// <summary>Updates the specified particle.</summary>
		/// <param name="p">The particle</param>
		/// <param name="frameTime">Seconds elapsed since the last frame.</param>
		public override void Update(Particle p, float frameTime)
		{
			// TrimFrame runs before the kind-specific motion.
			TrimFrame(p, frameTime);

			switch (p.aux)
			{
				case AUX_STEP:
					// Once frame falls below 0.5, any vertical speed beyond ±50 is pulled toward
					// zero at 1500 per second. Speeds inside that band are left alone.
					if (p.frame < 0.5f)
					{
						if (p.traj.Y < -50)
						{
							p.traj.Y += frameTime * 1500;
						}

						if (p.traj.Y > 50)
						{
							p.traj.Y -= frameTime * 1500;
						}
					}

					break;
				case AUX_SPLASH_DRIPS:
					// Drips fall under a constant pull of 2800 per second squared.
					p.traj.Y += 140 * 20 * frameTime;
					break;
			}
			

			p.rotation += p.rDir * frameTime;

			base.Update(p, frameTime);
		}

		/// <summary>Draws the specified particle.</summary>
		/// <param name="p">The particle.</param>
		/// <param name="brite">Brightness of the particle based on ambient lighting.</param>
		public override void Draw(Particle p, float brite)
		{
			// Alpha is twice the frame value, capped at 0.5. For example, frame 0.2 gives 0.4, and
			// frame 0.3 gives 0.6, which is then cut to 0.5.
			float alphaCap = p.frame * 2;
			if (alphaCap > 0.5f) { alphaCap = 0.5f; }


			float a = 1, b = 0.9f, c = 0.8f;
			switch (p.aux)
			{
				case AUX_STEP:
					Textures.tex[ParticleManager.spritesTexIdx].Draw(
						ScrollManager.GetScreenLoc(p.loc),
						p.flags,
						new Vector2(1, 1) *
						ScrollManager.cannedDepth[0] * (p.size + (1 - p.frame) * 0.1f),
						p.rotation, a, b, c, alphaCap,
						0.65005004f);
					break;
				case AUX_SPLASH:
					if (alphaCap > 0.3f) { alphaCap = 0.3f; }
					Textures.tex[ParticleManager.spritesTexIdx].Draw(
						ScrollManager.GetScreenLoc(p.loc),
						p.flags,
						new Vector2(2, 1) *
						ScrollManager.cannedDepth[0] * (p.size + (0.4f - p.frame) * 0.8f),
						p.rotation, 0.8f, 0.9f, 1, alphaCap * 0.2f,
						0.65005004f);
					break;
				case AUX_SPLASH_DRIPS:
					if (alphaCap > 0.2f) { alphaCap = 0.2f; }
					Textures.tex[ParticleManager.spritesTexIdx].Draw(
						ScrollManager.GetScreenLoc(p.loc),
						p.flags,
						new Vector2(1, 1.5f) *
						ScrollManager.cannedDepth[0] * (p.size),
						p.rotation, 0.8f, 0.9f, 1, alphaCap * 0.65f,
						0.65005004f);
					break;
				case AUX_SPLASH_WAVES:
					if (alphaCap > 0.5f) { alphaCap = 0.5f; }
					int texIdx = 0;
					float x = 1, y = 1;
					bool mirror = false;
					float wRot = 0;
					switch (p.flags)
					{
						case 0: texIdx = 97; y = 0.5f; break;
						case 1: texIdx = 97; y = 0.5f; mirror = true; break;
						case 2: texIdx = 96; y = 0.5f; break;
						case 3: texIdx = 96; y = 0.5f; mirror = true; break;
						case 4: texIdx = 94; wRot = (float)-(Math.PI / 2); x = 0.5f; break;
						case 5: texIdx = 95; wRot = (float)-(Math.PI / 2); x = 0.5f; break;
					}

					// The wave scale is (0.4 − frame) × 5. A starting frame of 0.2 gives 1.0, and
					// 0.15 gives 1.25.
					x *= (0.4f - p.frame) * 5;
					y *= (0.4f - p.frame) * 5;

					if (mirror)
					{
						Textures.tex[ParticleManager.spritesTexIdx].Draw(
							ScrollManager.GetScreenLoc(p.loc),
							texIdx,
							new Vector2(x, y) *
							ScrollManager.cannedDepth[0] * (p.size), wRot, 0.8f, 0.9f, 1,
							alphaCap * 0.55f, 0.65005004f);
					}
					else
					{
						Textures.tex[ParticleManager.spritesTexIdx].Draw(
							ScrollManager.GetScreenLoc(p.loc),
							texIdx,
							new Vector2(x, y) *
							ScrollManager.cannedDepth[0] * (p.size), wRot, 0.8f, 0.9f, 1,
							alphaCap * 0.55f, 0.65005004f);
					}
					break;
			}
		}

	#endregion

	#region Class Variables

		private int splishIdx = -1;

	#endregion
	}
}
