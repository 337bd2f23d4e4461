/*
 * Runs a particle type whose aux code selects one of several rising, falling or drifting sprites.
 * Init seeds sprite index, spin and velocity per aux. Update advances rotation by rDir and applies
 * per-aux gravity, damping or removal. Draw sets a per-aux tint, brightness and stretch, makes one
 * shared draw call and then calls base.Draw. Aux 1 splits further on p.particleType: type 5 gives
 * a jittering streak instead of a tumbling sprite.
 */
using ProjectMage.hit;
using ProjectMage.sfx;
using Common;
using ProjectMage.character;
using ProjectMage.texturesheet;
namespace ProjectMage.particles.particles.magic
{
	public class MagicDebuff : BaseParticle
	{
		/// <summary>
		/// Unlike the other magic particles, this one keeps the caller's flags as the sprite index
		/// unless an aux case replaces it. Frame starts at 1 unless the case sets it.
		/// </summary>
		public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int aux, int owner)
		{
			p.loc = loc;
			p.traj = traj;
			p.size = size;
			p.rotation = rotation;
			p.flags = flags;
			p.aux = aux;
			p.owner = owner;
			p.frame = 1;
			switch (p.aux)
			{
				case 1:
				{
					p.flags = hv.GetRandomIntIncl(23, 26);
					p.rotation = hv.GetRandomFloat(-1f, 2f);
					// Spin opposes the initial tilt, so the sprite swings back past upright as it
					// rises.
					p.rDir = -p.rotation * 1.8f;
					p.traj.Y = -hv.GetRandomFloat(0f, 200f);
					p.frame = hv.GetRandomFloat(0.95f, 1f);
					if ((p.owner > -1) && CharMgr.character[p.owner].exists)
					{
						// A living owner passes a quarter of its horizontal velocity, so the
						// particle drifts with the character.
						p.traj.X = CharMgr.character[p.owner].traj.X * 0.25f;
					}
					if (p.particleType == 5)
					{
						p.traj = hv.GetRandomVec2(-1f, 1f, -1f, 1f) * new Vector2(20f, 20f);
						p.rotation = Trig.GetAngle(new Vector2(), p.traj);
						p.rDir = 0f;
						p.size *= 2f;
					}
					else
					{
						// Non-type-5 particles replace the 23–26 sprite picked above with one from
						// 150–153.
						p.flags = hv.GetRandomIntIncl(150, 153);
					}
					break;
				}
				case 3:
				{
					p.flags = hv.GetRandomIntIncl(46, 48);
					p.frame = 0.1f;
					p.rotation = hv.GetRandomFloat(0f, 6.2831855f);
					break;
				}
				case 4:
				case 8:
				{
					p.flags = hv.GetRandomIntIncl(9, 16);
					p.rotation = hv.GetRandomFloat(-3.1415927f, 3.1415927f);
					// With rDir = -rotation, Update's rotation += rDir * frameTime brings the
					// angle to zero once accumulated frameTime reaches 1. Aux 14 and 24 reuse this
					// spin with downward or either-way Y launches.
					p.rDir = p.rotation * -1f;
					p.traj.Y = -hv.GetRandomFloat(100f, 200f);
					break;
				}
				case 14:
				{
					p.flags = hv.GetRandomIntIncl(9, 16);
					p.rotation = hv.GetRandomFloat(-3.1415927f, 3.1415927f);
					p.rDir = p.rotation * -1f;
					p.traj.Y = hv.GetRandomFloat(100f, 200f);
					break;
				}
				case 24:
				{
					p.flags = hv.GetRandomIntIncl(9, 16);
					p.rotation = hv.GetRandomFloat(-3.1415927f, 3.1415927f);
					p.rDir = p.rotation * -1f;
					p.traj.Y = hv.GetRandomFloat(-100f, 100f);
					break;
				}
				case 17:
				{
					break;
				}
			}
			base.Init(p, loc, traj, size, rotation, flags, aux, owner);
			return;
		}
		
		/// <summary>
		/// Maps the element to a list number: 4 for 4, 5, 8 and 14, 7 for 24, and 5 for everything
		/// else, including 1.
		/// </summary>
		public override int GetList(int elem)
		{
			switch (elem)
			{
				case 1:
				{
					return 5;
				}
				case 4:
				case 5:
				case 8:
				case 14:
				{
					return 4;
				}
				case 24:
				{
					return 7;
				}
				default:
				{
					return 5;
				}
			}
		}
		
		public override void Update(Particle p, float frameTime)
		{
			float oldFrame = p.frame;
			base.Update(p, frameTime);
			// Rotation advances for every aux, before the exists check.
			p.rotation += (p.rDir * frameTime);
			if (p.exists)
			{
				switch (p.aux)
				{
					case 1:
					{
						p.traj.Y -= (frameTime * 600f);
						// The cutoff is redrawn from 0.5–0.6 on every update, so the exact frame
						// at which an aux-1 particle disappears varies.
						if (p.frame < hv.GetRandomFloat(0.5f, 0.6f))
						{
							p.exists = false;
						}
						// Type-5 particles get a kick at each 1/20 step of frame and are re-aimed
						// along their new velocity, which keeps the streak pointing where it
						// moves.
						if ((p.particleType == 5) && (((int) (oldFrame * 20f)) != ((int) (p.frame * 20f))))
						{
							p.traj += (hv.GetRandomVec2(-1f, 1f, -1f, 1f) * new Vector2(40f, 40f));
							p.traj.Y -= (frameTime * 600f);
							p.rotation = Trig.GetAngle(new Vector2(), p.traj);
						}
						break;
					}
					case 3:
					{
						// Aux 3 re-picks its sprite on every update, so it flickers between 46 and
						// 48.
						p.flags = hv.GetRandomIntIncl(46, 48);
						break;
					}
					case 14:
					{
						if (((int) (oldFrame * 10f)) != ((int) (p.frame * 10f)))
						{
							p.traj *= 0.7f;
						}
						break;
					}
					case 24:
					{
						if (((int) (oldFrame * 10f)) != ((int) (p.frame * 10f)))
						{
							p.traj *= 0.7f;
						}
						break;
					}
				}
			}
			return;
		}
		
		/// <summary>
		/// The final draw scales only by sizeMap and depth, not by p.size. Aux 17 is the exception:
		/// it draws once with p.size, marks itself gone and returns before base.Draw.
		/// </summary>
		public override void Draw(Particle p, float brite)
		{
			float sizeMapX = 1f;
			float sizeMapY = 1f;
			Vector2 sLoc = ScrollManager.GetScreenLoc(p.loc, 0);
			float sCurrDepth = ScrollManager.cannedDepth[0];
			float rot = p.rotation;
			float glowRed = 1f;
			float glowGreen = 1f;
			float glowBlue = 1f;
			float glowLum = 1f;
			switch (p.aux)
			{
				case 17:
				{
					Textures.tex[ParticleManager.spritesTexIdx].Draw(sLoc, p.flags, new Vector2(sizeMapX, sizeMapY) * sCurrDepth * p.size, rot, 0f, 0f, glowBlue, glowLum, 0.65005f);
					p.exists = false;
					return;
				}
				case 1:
				{
					sizeMapX = 0.35f;
					sizeMapY = 0.25f;
					// Fades in above frame 0.9. For example, frame 0.95 gives 0.6175 * 0.5 ≈ 0.31.
					// Green and blue fall with frame, so the colour shifts toward red.
					glowLum = p.frame * 0.65f;
					if (p.frame > 0.9f)
					{
						glowLum *= ((1f - p.frame) * 10f);
					}
					glowGreen *= p.frame;
					glowBlue *= p.frame;
					if (p.particleType == 5)
					{
						sizeMapY *= 0.1f;
						// The type-5 streak is thin and widens as frame falls: 0.35 * (1 - frame)
						// * 2.
						sizeMapX *= ((1f - p.frame) * 2f);
						glowLum *= 2f;
					}
					else
					{
						if (p.frame < 0.8f)
						{
							// Below frame 0.8 the sprite stretches vertically. For example, frame
							// 0.7 gives 0.25 * (1 + 1) = 0.5.
							sizeMapY *= (1f + ((0.8f - p.frame) * 10f));
						}
						glowLum *= 1.5f;
					}
					break;
				}
				case 3:
				{
					glowRed = 1f;
					glowGreen = 0.9f;
					glowBlue = 0.5f;
					sizeMapX = 0.2f;
					sizeMapY = 0.3f;
					break;
				}
				case 4:
				{
					glowRed = 0f;
					glowGreen = 0.7f * p.frame;
					glowBlue = 0.2f * p.frame;
					sizeMapX = 0.6f;
					sizeMapY = 0.6f;
					// Aux 4, 8, 14 and 24 share this shape. Height grows below frame 0.5, and
					// brightness fades in above 0.8, so frame 0.9 gives 0.45 * 0.5 = 0.225 here.
					if (p.frame < 0.5f)
					{
						sizeMapY += (0.5f - p.frame);
					}
					glowLum = p.frame * 0.5f;
					if (p.frame > 0.8f)
					{
						glowLum *= ((1f - p.frame) * 5f);
					}
					break;
				}
				case 8:
				{
					glowGreen = 0.5f;
					glowRed = 0.5f + (0.1f * p.frame);
					glowBlue = 0.5f + (0.1f * p.frame);
					sizeMapX = 0.6f;
					sizeMapY = 0.6f;
					if (p.frame < 0.5f)
					{
						sizeMapY += (0.5f - p.frame);
					}
					glowLum = p.frame * 0.5f;
					if (p.frame > 0.8f)
					{
						glowLum *= ((1f - p.frame) * 5f);
					}
					break;
				}
				case 14:
				{
					glowRed = 0.8f;
					glowGreen = 0.8f;
					glowBlue = 0.85f;
					sizeMapX = 0.6f;
					sizeMapY = 0.6f;
					if (p.frame < 0.5f)
					{
						sizeMapY += (0.5f - p.frame);
					}
					glowLum = p.frame * 0.35f;
					if (p.frame > 0.8f)
					{
						glowLum *= ((1f - p.frame) * 5f);
					}
					break;
				}
				case 24:
				{
					glowRed = 0f;
					glowGreen = 1f;
					glowBlue = 1f;
					sizeMapX = 0.6f;
					sizeMapY = 0.6f;
					if (p.frame < 0.5f)
					{
						sizeMapY += (0.5f - p.frame);
					}
					glowLum = p.frame * 0.35f;
					if (p.frame > 0.8f)
					{
						glowLum *= ((1f - p.frame) * 5f);
					}
					break;
				}
			}
			Textures.tex[ParticleManager.spritesTexIdx].Draw(sLoc, p.flags, new Vector2(sizeMapX, sizeMapY) * sCurrDepth, rot, glowRed, glowGreen, glowBlue, glowLum, 0.65005f);
			base.Draw(p, brite);
			return;
		}
		
	}
}
