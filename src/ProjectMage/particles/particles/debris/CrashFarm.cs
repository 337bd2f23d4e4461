using System;
using Common;

using ProjectMage.texturesheet;

namespace ProjectMage.particles.particles.debris
{
	/// <summary>
	/// Flame plume emitter; flags holds a CRASH_ value, not a sprite index, and picks plume
	/// strength and draw layer.
	/// </summary>
	public class CrashFarm : BaseParticle
	{
	#region Constants

		public const int CRASH_NORMAL = 0;
		public const int CRASH_BIG = 1;
		public const int CRASH_BIG_BACK = 2;
		public const int CRASH_LIL_BACK = 3;
		public const int CRASH_LIL_BACK_BACK = 4;

	#endregion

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
			p.flags = flags;
			p.aux = aux;
			p.owner = owner;

			// The lifetime of 0.4 must match the 0.4 in the trail formula, so the sideways push
			// starts at zero.
			p.frame = 0.4f;

			switch (p.flags)
			{
				case CRASH_NORMAL: 
					p.traj.X *= 0.8f; break;
				case CRASH_LIL_BACK:
				case CRASH_LIL_BACK_BACK:
					p.frame = 0.25f; 
					break;
			}

			base.Init(p, loc, traj, size, rotation, flags, aux, owner);
		}

		/// <summary>Updates the specified particle.</summary>
		/// <param name="p">The particle</param>
		/// <param name="frameTime">Seconds elapsed since the last frame.</param>
		public override void Update(Particle p, float frameTime)
		{
			// Four sub-steps per frame speed the emitter up fourfold.
			for (int i = 0; i < 4; ++i)
			{
				float frame = p.frame;

				base.Update(p, frameTime);

				if (p.exists)
				{
					if ((int)(frame * 30) != (int)(p.frame * 30))
					{
						float punch = 5;
						float speed = 2000;
						float brite = 1;

						switch (p.flags)
						{
							case CRASH_NORMAL: 
								punch = 3;
								speed = 1600;
								brite = 0.8f;
								break;
							case CRASH_BIG:
								punch = 5;
								speed = 2000;
								brite = 1;
								break;
							case CRASH_LIL_BACK:
							case CRASH_LIL_BACK_BACK:
								punch = 2;
								speed = 600;
								break;
						}

						// Worked example: at frame 0.2 with CRASH_BIG, trail.X is traj.X * 0.2 * 5
						// and trail.Y is -0.4 * 2000 = -800, before a random 0.6 to 1.5 scale.
						Vector2 trail = new Vector2(p.traj.X * (0.4f - p.frame) * punch,
													(p.frame + 0.2f) * -speed);
						trail *= hv.GetRandomFloat(0.6f, 1.5f);

						float gRot = 0;
						gRot = Trig.GetAngle(trail, new Vector2());

						for (int j = 0; j < 4; ++j)
						{
							// Four puffs spaced along the trail shrink by 0.15 each, from 1 down
							// to 0.55 before the brite scale.
							Vector2 locDelta = j / 25.0f * trail;
							float size = 1 - j * 0.15f;

							size *= brite;

							locDelta += hv.GetRandomVec2(-1f, 1f, -1, 1) * 40;

							// BACK variants send the puffs to the back layer, behind characters.
							if (p.flags == CRASH_BIG_BACK || p.flags == CRASH_LIL_BACK_BACK)
							{
								ParticleManager.AddBackNormalParticle(12, p.loc + locDelta,
									trail * 0.5f, size,
									gRot, 0, 0, p.owner);
							}
							else
							{
								ParticleManager.AddNormalParticle(12, p.loc + locDelta,
									trail * 0.5f, size,
									gRot, 0, 0, p.owner);
							}
						}
					}
				}
				else return;
			}
		}

	#endregion
	}
}
