/*
 * Drives trail sprites for a lobbed spell. Init sets frame, sprite index and rotation for aux
 * kinds 2, 8, 16 and 17. Update runs base.Update, spins by rDir and damps each kind's velocity at
 * its own frame step, and Draw sets the Draw factors per kind. For aux 2 the flags argument is
 * reused as face, which splits that kind into two looks that differ in Init, Update and Draw.
 */
using System;

namespace ProjectMage.particles.particles.ranged;

public class MagicLobbedTrail : BaseParticle
{
	private const int FACE_WATER_FORE = 0;

	private const int FACE_WATER_BACK = 1;

	public override void Init(Particle p, Common.Vector2 loc, Common.Vector2 traj, float size, float rotation, int flags, int aux, int owner)
	{
		p.loc = loc;
		p.traj = traj;
		p.size = size;
		p.rotation = rotation;
		p.flags = flags;
		p.aux = aux;
		p.owner = owner;
		p.frame = 1f;
		p.rDir = 0f;
		switch (p.aux)
		{
		case 2:
			p.face = flags;
			if (p.face == 0)
			{
				p.frame = hv.GetRandomFloat(0.3f, 0.5f);
				p.flags = hv.GetRandomIntIncl(113, 115);
			}
			else
			{
				p.frame = hv.GetRandomFloat(0.3f, 0.5f);
				p.flags = hv.GetRandomIntIncl(9, 16);
			}
			break;
		case 8:
			// Kinds 8 and 16 take GetAngle(traj, origin), the reverse argument order from
			// FireBombBit's GetAngle(origin, traj).
			p.rotation = Common.Trig.GetAngle(p.traj, default(Common.Vector2));
			p.frame = hv.GetRandomFloat(0.3f, 0.5f);
			p.flags = hv.GetRandomIntIncl(9, 16);
			break;
		case 16:
			p.rotation = Common.Trig.GetAngle(p.traj, default(Common.Vector2));
			p.frame = hv.GetRandomFloat(0.3f, 0.5f);
			p.flags = hv.GetRandomIntIncl(9, 16);
			break;
		case 17:
			p.frame = 0.5f;
			p.flags = 0;
			break;
		}
		base.Init(p, loc, traj, size, rotation, flags, aux, owner);
	}

	public override void Update(Particle p, float frameTime)
	{
		// frame is saved before base.Update for the step tests. Kind 8 halves its velocity at each
		// 1/10 of frame, kind 16 at each 1/30, and kind 17 loses 20% at each 1/60.
		float frame = p.frame;
		base.Update(p, frameTime);
		p.rotation += p.rDir * frameTime;
		switch (p.aux)
		{
		case 8:
			if ((int)(frame * 10f) != (int)(p.frame * 10f))
			{
				p.traj *= 0.5f;
			}
			break;
		case 16:
			if ((int)(frame * 30f) != (int)(p.frame * 30f))
			{
				p.traj *= 0.5f;
			}
			break;
		case 17:
			if ((int)(p.frame * 60f) != (int)(frame * 60f))
			{
				p.traj *= 0.8f;
			}
			break;
		case 2:
			if (p.face == 0)
			{
				if ((int)(frame * 10f) != (int)(p.frame * 10f))
				{
					p.traj *= 0.9f;
				}
				// Face 0 also gains 1500 per second on traj.Y, the same sign as FireBombBit's
				// gravity, on top of a 10% loss at each 1/10 step.
				p.traj.Y += 1500f * frameTime;
			}
			else if ((int)(frame * 10f) != (int)(p.frame * 10f))
			{
				p.traj *= 0.5f;
			}
			break;
		}
	}

	public override void Draw(Particle p, float brite)
	{
		float rotation = p.rotation;
		float num = 1f;
		float num2 = 1f;
		// num3 stays 0 unless a kind sets it, so aux 17 and any unlisted aux draw sprite index 0.
		int num3 = 0;
		float num4 = 1f;
		float num5 = 1f;
		float num6 = 1f;
		float num7 = 1f;
		float num8 = 1f;
		int aux = p.aux;
		switch (aux)
		{
		case 16:
			num2 = p.frame;
			for (int i = 0; i < 2; i++)
			{
				// Kind 16 first draws sprite 133 twice, at rotations 0 and π/2. Each copy gets a
				// fresh random scale of 0.25..0.35 per axis and frame × 4 as its eighth argument.
				ProjectMage.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(Common.ScrollManager.GetScreenLoc(p.loc, 0), 133, num * new Common.Vector2(num7, num8) * hv.GetRandomVec2(0.25f, 0.35f, 0.25f, 0.35f) * Common.ScrollManager.cannedDepth[0], (float)i * ((float)Math.PI / 2f), num4, num5, num6, num2 * 4f, 0.65005004f);
			}
			num4 = 1f;
			num5 = 0.9f;
			num6 = 0.8f;
			num3 = p.flags;
			num2 = p.frame * 2f;
			break;
		case 17:
			num8 = 0.1f;
			// Kind 17's num8 is 0.1, shrunk linearly below frame 0.25 (0.05 at frame 0.125), while
			// num7 is 0.1 + frame.
			if (p.frame < 0.25f)
			{
				num8 *= p.frame / 0.25f;
			}
			num7 = 0.1f + p.frame;
			if (p.frame > 0.35f)
			{
				num2 = 1f;
			}
			break;
		case 2:
			num3 = p.flags;
			if (p.face == 1)
			{
				num4 = 0f;
				num = 1.5f;
			}
			else
			{
				num = 1.25f;
				num4 = 0.1f;
				num6 = 0.5f;
			}
			num2 = p.frame * 2f;
			break;
		case 8:
			num3 = p.flags;
			num4 = 0.6f;
			num5 = 0.5f;
			num6 = 0.6f;
			num8 = 0.5f;
			num = 2f;
			num2 = p.frame * 3f;
			break;
		}
		ProjectMage.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(Common.ScrollManager.GetScreenLoc(p.loc, 0), num3, num * new Common.Vector2(num7, num8) * Common.ScrollManager.cannedDepth[0], rotation, num4, num5, num6, num2, 0.65005004f);
	}
}
