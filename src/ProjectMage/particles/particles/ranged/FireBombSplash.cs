/*
 * Animates short-lived splash, smoke and glow sprites. Init picks a sprite index range, a starting
 * frame, a size and a spin for each aux kind named by the constants. Update spins the sprite,
 * calls base.Update, then drifts or damps its velocity per kind, and Draw turns frame into the
 * per-kind Draw factors. Aux values with no case, such as 2 and 6, keep frame 3, the passed flags
 * and size, and a random spin of -5..5.
 */
namespace ProjectMage.particles.particles.ranged;

public class FireBombSplash : BaseParticle
{
	public const int AUX_INVERT = 0;

	public const int AUX_HEAT = 1;

	public const int AUX_FLAME = 2;

	public const int AUX_EXPLOSION = 3;

	public const int AUX_SMOKE = 4;

	public const int AUX_POISON_DOTS = 5;

	public const int AUX_POISON_SPLASH = 6;

	public const int AUX_DIVINE = 7;

	public const int AUX_ARCANE = 8;

	public const int AUX_BLAST = 9;

	public override void Init(Particle p, Common.Vector2 loc, Common.Vector2 traj, float size, float rotation, int flags, int aux, int owner)
	{
		p.loc = loc;
		p.traj = traj;
		p.size = size;
		p.rotation = rotation;
		p.flags = flags;
		p.aux = aux;
		p.owner = owner;
		p.frame = 3f;
		// rDir is the rate Update adds to rotation per second of frameTime, e.g. 4 at a frameTime
		// of 0.5 turns rotation by 2.
		p.rDir = hv.GetRandomFloat(-5f, 5f);
		switch (p.aux)
		{
		case 0:
			p.flags = hv.GetRandomIntIncl(57, 59);
			p.frame = hv.GetRandomFloat(0.4f, 0.5f);
			p.size = hv.GetRandomFloat(0.75f, 1f);
			break;
		case 9:
			p.flags = hv.GetRandomIntIncl(49, 51);
			p.frame = hv.GetRandomFloat(0.4f, 0.5f);
			p.size = hv.GetRandomFloat(0.75f, 1f);
			break;
		case 1:
			p.flags = hv.GetRandomIntIncl(34, 36);
			p.frame = hv.GetRandomFloat(0.2f, 0.3f);
			p.size = hv.GetRandomFloat(0.25f, 0.5f);
			p.rDir = hv.GetRandomFloat(-10f, 10f);
			break;
		case 3:
			p.flags = hv.GetRandomIntIncl(57, 59);
			p.frame = hv.GetRandomFloat(0.4f, 0.5f);
			p.size = hv.GetRandomFloat(0.75f, 1f);
			break;
		case 4:
			p.flags = hv.GetRandomIntIncl(9, 16);
			p.frame = 1f;
			p.size = hv.GetRandomFloat(1.5f, 2f);
			p.rDir = hv.GetRandomFloat(-1f, 2f);
			break;
		case 5:
			p.flags = hv.GetRandomIntIncl(120, 123);
			p.frame = hv.GetRandomFloat(0.4f, 0.5f);
			p.size = hv.GetRandomFloat(0.5f, 0.75f);
			break;
		case 7:
			p.flags = hv.GetRandomIntIncl(9, 16);
			p.frame = 1f;
			p.size = hv.GetRandomFloat(1f, 1.5f);
			p.rDir = hv.GetRandomFloat(-1f, 2f);
			break;
		case 8:
			p.flags = hv.GetRandomIntIncl(49, 51);
			p.frame = 1f;
			p.size = hv.GetRandomFloat(0.4f, 0.5f);
			p.rDir = hv.GetRandomFloat(-1f, 2f);
			break;
		}
		base.Init(p, loc, traj, size, rotation, flags, aux, owner);
	}

	public override void Update(Particle p, float frameTime)
	{
		// frame is kept from before base.Update so that the (int)(frame × 10) tests fire once per
		// 1/10 step of frame, e.g. 0.31 to 0.29 gives 3 and then 2.
		float frame = p.frame;
		p.rotation += p.rDir * frameTime;
		base.Update(p, frameTime);
		if (!p.exists)
		{
			return;
		}
		switch (p.aux)
		{
		case 3:
			if ((int)(frame * 10f) != (int)(p.frame * 10f))
			{
				p.traj *= 0.55f;
			}
			break;
		case 9:
			// Below frame 0.3, the blast kind loses an extra frameTime of frame on each update, on
			// top of any change base.Update makes.
			if (p.frame < 0.3f)
			{
				p.frame -= frameTime;
			}
			if ((int)(frame * 10f) != (int)(p.frame * 10f))
			{
				p.traj *= 0.55f;
			}
			break;
		case 0:
			// Kinds 0, 4, 5, 7 and 8 decrease traj.Y by 400 per second, and the heat kind by 1000.
			// This is the opposite sign to the +2400 that FireBombBit adds.
			p.traj.Y -= frameTime * 400f;
			if ((int)(frame * 10f) != (int)(p.frame * 10f))
			{
				p.traj *= 0.55f;
			}
			break;
		case 1:
			p.traj.Y -= frameTime * 1000f;
			break;
		case 4:
			p.traj.Y -= frameTime * 400f;
			if ((int)(frame * 10f) != (int)(p.frame * 10f))
			{
				p.traj *= 0.75f;
			}
			break;
		case 7:
			p.traj.Y -= frameTime * 400f;
			if ((int)(frame * 10f) != (int)(p.frame * 10f))
			{
				p.traj *= 0.65f;
			}
			break;
		case 8:
			p.traj.Y -= frameTime * 400f;
			if ((int)(frame * 10f) != (int)(p.frame * 10f))
			{
				p.traj *= 0.65f;
			}
			break;
		case 5:
			p.traj.Y -= frameTime * 400f;
			if ((int)(frame * 15f) != (int)(p.frame * 15f))
			{
				// Instead of being damped, the poison-dot kind gets a random nudge scaled by 50 at
				// each 1/15 step.
				p.traj += hv.GetRandomVec2(-1f, 1f, -1f, 1f) * 50f;
			}
			break;
		}
	}

	public override void Draw(Particle p, float brite)
	{
		int num = p.flags;
		float depth = Common.ScrollManager.cannedDepth[0];
		float rotation = p.rotation;
		float num2 = p.frame;
		float num3 = 1f;
		float num4 = 1f;
		float num5 = 1f;
		float num6 = 1f;
		float num7 = 1f;
		switch (p.aux)
		{
		case 3:
			num2 = p.frame * 3f;
			num6 = 1f + p.frame * 2f;
			break;
		case 9:
			num2 = p.frame * 3f;
			num6 = 1f + p.frame * 2f;
			break;
		case 0:
			num2 *= 2f;
			break;
		case 1:
			num3 = 0.3f;
			num5 = 0f;
			num2 *= 5f;
			// Heat adds a fresh random offset to the drawn rotation on every Draw without changing
			// p.rotation.
			rotation += hv.GetRandomFloat(-1f, 1f);
			break;
		case 4:
			num3 = 1f;
			num4 = 1f;
			num5 = 1f;
			num2 = p.frame * 0.3f;
			break;
		case 7:
			num3 = 1f;
			num4 = 0f;
			num5 = 1f;
			num2 = p.frame * 1f;
			// For kinds 7 and 8 above frame 0.8, num2 becomes frame × (1 - frame) × 5, e.g. 0.45
			// at frame 0.9 and 0 at frame 1.
			if (p.frame > 0.8f)
			{
				num2 *= (1f - p.frame) * 5f;
			}
			break;
		case 8:
			num3 = 1f;
			num4 = 0f;
			num5 = 1f;
			num2 = p.frame * 1f;
			if (p.frame > 0.8f)
			{
				num2 *= (1f - p.frame) * 5f;
			}
			break;
		case 5:
			num3 = 0f;
			num4 = 1f;
			num5 = 1f;
			num2 = p.frame * 2f;
			// The poison-dot kind grows depth from 0 over frame 0..0.1, is not drawn at all above
			// 0.4, and shrinks depth between 0.3 and 0.4, e.g. frame 0.35 halves it.
			if (p.frame < 0.1f)
			{
				depth *= p.frame * 10f;
			}
			if (p.frame > 0.4f)
			{
				return;
			}
			if (p.frame > 0.3f)
			{
				depth *= (0.4f - p.frame) * 10f;
			}
			break;
		}
		// depth multiplies the whole Vector2, so the ramps above change drawn size together with
		// p.size and (num6, num7).
		ProjectMage.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(Common.ScrollManager.GetScreenLoc(p.loc, 0), num, new Common.Vector2(num6, num7) * depth * p.size, rotation, num3, num4, num5, num2, 0.65005004f);
	}
}
