/*
 * Runs a particle type for short-lived glowing bits. Init picks sprite, spin, frame and size per
 * aux, and any aux not listed takes the default branch. Update scales velocity by a per-aux factor
 * at each 1/30 step of frame and adds spin, gravity or growth. Draw turns frame into brightness
 * with a per-aux tint and stretch.
 */
using ProjectMage.hit;
using ProjectMage.sfx;
using Common;
using ProjectMage.character;
using Bestiary.monsters;
using ProjectMage.texturesheet;
namespace ProjectMage.particles.particles.magic
{
	public class MagicNovaTrail : BaseParticle
	{
		/// <summary>
		/// The default branch catches every aux without its own case, forcing size 1 and a starting
		/// frame between 0.5 and 1. Aux 13 is the same but with tripled velocity.
		/// </summary>
		public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int aux, int owner)
		{
			p.loc = loc;
			p.traj = traj;
			p.flags = flags;
			p.aux = aux;
			p.size = size;
			p.rotation = rotation;
			p.owner = owner;
			p.frame = 1;
			switch (p.aux)
			{
				case 18:
				{
					p.frame = 0.5f;
					p.flags = hv.GetRandomIntIncl(120, 123);
					p.size = size;
					break;
				}
				case 1:
				{
					p.flags = hv.GetRandomIntIncl(150, 153);
					p.frame = 0.2f;
					p.rDir = hv.GetRandomFloat(-1f, 1f);
					break;
				}
				case 11:
				{
					p.flags = hv.GetRandomIntIncl(31, 33);
					p.rDir = hv.GetRandomFloat(-0.5f, 0.5f);
					p.frame = hv.GetRandomFloat(0.75f, 1f);
					break;
				}
				case 10:
				{
					p.flags = hv.GetRandomIntIncl(9, 16);
					p.rDir = hv.GetRandomFloat(-0.5f, 0.5f);
					p.frame = hv.GetRandomFloat(0.75f, 1f);
					break;
				}
				case 22:
				case 33:
				{
					p.flags = hv.GetRandomIntIncl(43, 45);
					p.size = 1f;
					p.frame = hv.GetRandomFloat(0.5f, 1f);
					break;
				}
				case 13:
				{
					p.frame = hv.GetRandomFloat(0.5f, 1f);
					p.flags = hv.GetRandomIntIncl(9, 16);
					p.size = 1f;
					p.traj *= 3f;
					break;
				}
				default:
				{
					p.frame = hv.GetRandomFloat(0.5f, 1f);
					p.flags = hv.GetRandomIntIncl(9, 16);
					p.size = 1f;
					break;
				}
			}
			base.Init(p, loc, traj, size, rotation, flags, aux, owner);
			return;
		}
		
		public override void Update(Particle p, float frameTime)
		{
			// Frame is saved before base.Update so that a change in int(frame*30) marks each 1/30
			// step for damping.
			float oldFrame = p.frame;
			base.Update(p, frameTime);
			if (p.exists)
			{
				switch (p.aux)
				{
					case 18:
					{
						if (((int) (p.frame * 30f)) != ((int) (oldFrame * 30f)))
						{
							p.traj *= 0.8f;
						}
						break;
					}
					case 1:
					{
						p.rotation += (p.rDir * frameTime);
						// Aux 1 has no damping. It spins and changes Y velocity by 900 per unit of
						// frameTime.
						p.traj.Y -= (frameTime * 900f);
						break;
					}
					case 11:
					{
						if (((int) (p.frame * 30f)) != ((int) (oldFrame * 30f)))
						{
							p.traj *= 0.85f;
						}
						break;
					}
					case 10:
					{
						if (((int) (p.frame * 30f)) != ((int) (oldFrame * 30f)))
						{
							p.traj *= 0.7f;
						}
						p.rotation += (p.rDir * frameTime);
						break;
					}
					case 22:
					case 33:
					{
						if (((int) (p.frame * 30f)) != ((int) (oldFrame * 30f)))
						{
							p.traj *= 0.8f;
							// At each step, the 22/33 branch may also snap to a new random angle
							// if a CoinToss(0.1f) check passes.
							if (hv.CoinToss(0.1f))
							{
								p.rotation = hv.GetRandomFloat(0f, 6.2831855f);
							}
						}
						break;
					}
					default:
					{
						if (((int) (p.frame * 30f)) != ((int) (oldFrame * 30f)))
						{
							p.traj *= 0.65f;
						}
						// Default particles keep growing by 2 per unit of frameTime while they
						// slow.
						p.size += (frameTime * 2f);
						break;
					}
				}
			}
			return;
		}
		
		public override int GetList(int elem)
		{
			return 5;
		}
		
		/// <summary>
		/// Brightness defaults to frame, and scale is depth times p.size. The local flags copy is
		/// taken before the switch, so the sprite re-pick for aux 22 and 33 only shows up on the
		/// next draw.
		/// </summary>
		public override void Draw(Particle p, float brite)
		{
			float scale = ScrollManager.cannedDepth[0] * p.size;
			Vector2 sLoc = ScrollManager.GetScreenLoc(p.loc, 0);
			float glowLum = p.frame;
			float lumR = 1f;
			float lumG = 1f;
			float lumB = 1f;
			float sizeX = 1f;
			float sizeY = 1f;
			int flags = p.flags;
			switch (p.aux)
			{
				case 18:
				{
					lumR = 1f;
					lumG = 0f;
					lumB = 0f;
					// Width is 1 + 1 + frame*3, so the initial frame of 0.5 gives 3.5 against a
					// height of 1.
					sizeX += 1f + (p.frame * 3f);
					sizeY = 1f;
					glowLum = p.frame * 3f;
					break;
				}
				case 1:
				{
					lumR = 1f;
					lumG = 0.8f;
					lumB = 0.6f;
					// Frame starts at 0.2, so brightness rises to 0.6 at frame 0.1 and then falls.
					// For example, frame 0.15 gives (0.2 - 0.15) * 6 = 0.3.
					if (p.frame > 0.1f)
					{
						glowLum = (0.2f - p.frame) * 6f;
					}
					else
					{
						glowLum = p.frame * 6f;
					}
					break;
				}
				case 11:
				{
					lumR = 1f;
					lumG = 0.5f;
					lumB = 0.5f;
					glowLum = p.frame * 1.9f;
					sizeX = 1.2f;
					sizeY = 1.2f;
					break;
				}
				case 10:
				{
					lumR = 1f;
					lumG = 0.8f;
					lumB = 0.8f;
					glowLum = p.frame * 1.9f;
					break;
				}
				case 22:
				{
					lumR = 1f;
					lumG = 0.5f;
					lumB = 0.5f;
					p.flags = hv.GetRandomIntIncl(43, 45);
					sizeX = 0.5f;
					sizeY = 0.5f;
					// The tenfold boost keeps these half-size sparks bright. For example, frame
					// 0.08 gives brightness 0.8.
					glowLum *= 10f;
					break;
				}
				case 33:
				{
					lumR = 0.5f;
					lumG = 0.6f;
					lumB = 1f;
					p.flags = hv.GetRandomIntIncl(43, 45);
					sizeX = 0.5f;
					sizeY = 0.5f;
					glowLum *= 10f;
					break;
				}
				default:
				{
					lumR = 1f;
					lumG = 1f;
					lumB = 1f;
					break;
				}
			}
			Textures.tex[ParticleManager.spritesTexIdx].Draw(sLoc, flags, (scale * new Vector2(sizeX, sizeY)), p.rotation, lumR, lumG, lumB, glowLum, 0.65005f);
			return;
		}
		
	}
}
