/*
 * Drives one burning fragment of a thrown bomb. Init rolls a sprite index, frame and size for the
 * variant chosen by aux. Update applies gravity, ground contact, sub-stepped base updates, hit
 * checks and child spawning, and Draw renders the fragment, with grounded variants drawn as two
 * pulsing layers. Plain aux 1 and 3 are their own variants, while any aux of 64 or more picks a
 * variant by aux % 64, so 65 and 129 both act as variant 1. CheckHit runs only while face is 0,
 * and some variants reset face to 0 on a timer. PopulateHVals, GetPoiseAtk and GetDebuffBuild read
 * the same aux to give per-variant combat values.
 */
namespace ProjectMage.particles.particles.ranged;

public class FireBombBit : BaseParticle
{
	public const int FACE_ACTIVE = 0;

	public const int FACE_INACTIVE = 1;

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
		// rDir takes the sign of the horizontal launch speed, so a traj.X of exactly 0 gives -12.
		p.rDir = 12f * ((p.traj.X > 0f) ? 1f : (-1f));
		p.grounded = false;
		p.face = 0;
		// Only aux exactly 1 or 3 matches here, and both are below 64, so this switch and the next
		// block never set values for the same particle.
		switch (p.aux)
		{
		case 1:
			p.flags = hv.GetRandomIntIncl(150, 153);
			// Rotation follows the launch direction, measured from the origin to traj.
			p.rotation = Common.Trig.GetAngle(default(Common.Vector2), traj);
			p.frame = hv.GetRandomFloat(0.9f, 1f);
			break;
		case 3:
			p.flags = hv.GetRandomIntIncl(1, 4);
			p.rotation = Common.Trig.GetAngle(default(Common.Vector2), traj);
			p.frame = hv.GetRandomFloat(0.8f, 1f);
			p.size = hv.GetRandomFloat(0f, 1f);
			break;
		}
		// Adding any multiple of 64 to a variant number selects the same case, e.g. 64 + 5 = 69
		// and 69 % 64 = 5.
		if (p.aux >= 64)
		{
			switch (p.aux % 64)
			{
			case 5:
				p.flags = hv.GetRandomIntIncl(9, 16);
				p.rotation = Common.Trig.GetAngle(default(Common.Vector2), traj);
				p.frame = hv.GetRandomFloat(0.4f, 0.6f);
				p.size = hv.GetRandomFloat(0.9f, 1f);
				break;
			case 1:
				p.flags = hv.GetRandomIntIncl(23, 26);
				p.rotation = Common.Trig.GetAngle(default(Common.Vector2), traj);
				p.frame = hv.GetRandomFloat(1.9f, 2f);
				break;
			case 4:
				p.flags = hv.GetRandomIntIncl(9, 16);
				p.rotation = Common.Trig.GetAngle(default(Common.Vector2), traj);
				p.frame = hv.GetRandomFloat(2.4f, 2.5f);
				break;
			case 2:
				p.flags = hv.GetRandomIntIncl(23, 26);
				p.rotation = Common.Trig.GetAngle(default(Common.Vector2), traj);
				p.frame = hv.GetRandomFloat(0.4f, 0.6f);
				p.size = hv.GetRandomFloat(0.9f, 1f);
				break;
			case 3:
				p.flags = hv.GetRandomIntIncl(9, 16);
				p.rotation = Common.Trig.GetAngle(default(Common.Vector2), traj);
				p.frame = hv.GetRandomFloat(3.9f, 4f);
				break;
			case 6:
				p.flags = hv.GetRandomIntIncl(9, 16);
				p.rotation = Common.Trig.GetAngle(default(Common.Vector2), traj);
				p.frame = hv.GetRandomFloat(0.4f, 0.6f);
				p.size = hv.GetRandomFloat(0.9f, 1f);
				break;
			}
		}
		base.Init(p, loc, traj, size, rotation, flags, aux, owner);
	}

	public override void Update(Particle p, float frameTime)
	{
		// num is the number of base.Update sub-steps this call runs: 3 for aux 1, 2 for aux 3
		// while frame is above 0.25, otherwise 1. Each sub-step passes the full frameTime.
		int num = 1;
		int num2 = p.aux;
		if (num2 == 1)
		{
			num = 3;
		}
		else if (num2 == 3 && p.frame > 0.25f)
		{
			num = 2;
		}
		if (p.aux >= 64)
		{
			// This block runs once per call, outside the sub-step loop. Variants 1, 3 and 4 fall
			// until they touch ground, and variants 2, 5 and 6 only grow.
			switch (p.aux % 64)
			{
			case 1:
				if (!p.grounded)
				{
					// Gravity adds 2400 per second to traj.Y, so at a frameTime of 1/60 it adds 40
					// per call.
					p.traj.Y += frameTime * 2400f;
					// Collision is tested at the current loc. On contact the particle is grounded
					// and loses its vertical speed, and nothing in this class clears grounded
					// again except Init.
					if (ProjectMage.character.CharCols.TestCol(p.loc, true, 0f))
					{
						p.grounded = true;
						p.traj.Y = 0f;
					}
				}
				break;
			case 3:
				if (!p.grounded)
				{
					p.traj.Y += frameTime * 2400f;
					if (ProjectMage.character.CharCols.TestCol(p.loc, true, 0f))
					{
						// Variants 3 and 4 also subtract one frame's vertical travel from loc.Y
						// before zeroing traj.Y, e.g. traj.Y 600 at frameTime 1/60 moves loc.Y by
						// 10. Variant 1 keeps its loc.
						p.loc.Y -= p.traj.Y * frameTime;
						p.grounded = true;
						p.traj.Y = 0f;
					}
				}
				break;
			case 4:
				if (!p.grounded)
				{
					p.traj.Y += frameTime * 2400f;
					if (ProjectMage.character.CharCols.TestCol(p.loc, true, 0f))
					{
						p.loc.Y -= p.traj.Y * frameTime;
						p.grounded = true;
						p.traj.Y = 0f;
					}
				}
				break;
			case 2:
				// Variants 2, 5 and 6 add one unit of size per second of frameTime.
				p.size += frameTime;
				break;
			case 5:
				p.size += frameTime;
				break;
			case 6:
				p.size += frameTime;
				break;
			}
		}
		for (int i = 0; i < num; i++)
		{
			// frame is saved before base.Update so that each test below can detect frame crossing
			// a step boundary. (int)(frame * k) changes when frame passes a multiple of 1/k, e.g.
			// 0.51 to 0.49 with k = 30 gives 15 and then 14.
			float frame = p.frame;
			base.Update(p, frameTime);
			// Sub-stepping stops once p.exists is false, so no spawning or hit test runs after
			// that.
			if (!p.exists)
			{
				break;
			}
			if (p.aux >= 64)
			{
				switch (p.aux % 64)
				{
				case 1:
					// Grounded fragments lose 20% of their horizontal speed at each 1/30 step.
					if (p.grounded && (int)(p.frame * 30f) != (int)(frame * 30f))
					{
						p.traj.X *= 0.8f;
					}
					// Resetting face from 1 to 0 at each 1/5 step re-enables the CheckHit test at
					// the end of the loop. These variants can therefore register a hit again every
					// 0.2 of frame.
					if (p.face == 1 && (int)(p.frame * 5f) != (int)(frame * 5f))
					{
						p.face = 0;
					}
					// Spawns a child at loc at each 1/15 step. The child carries this particle's
					// aux and owner.
					if ((int)(p.frame * 15f) != (int)(frame * 15f))
					{
						ParticleManager.AddParticle(hv.CoinToss(0.5f) ? 5 : 2, 54, p.loc, hv.GetRandomVec2(-10f, 10f, -500f, -100f), 0f, p.rotation, 0, p.aux, p.owner);
					}
					if ((int)(p.frame * 7f) != (int)(frame * 7f))
					{
						ParticleManager.AddParticle(7, 93, p.loc + hv.GetRandomVec2(-10f, 10f, -50f, 0f), hv.GetRandomVec2(-10f, 10f, -500f, -100f), 0f, p.rotation, 0, 1, p.owner);
					}
					break;
				case 3:
					if (p.grounded && (int)(p.frame * 30f) != (int)(frame * 30f))
					{
						p.traj.X *= 0.8f;
					}
					if (p.face == 1 && (int)(p.frame * 5f) != (int)(frame * 5f))
					{
						p.face = 0;
					}
					if ((int)(p.frame * 15f) != (int)(frame * 15f))
					{
						ParticleManager.AddParticle(hv.CoinToss(0.5f) ? 4 : 4, 54, p.loc, hv.GetRandomVec2(-10f, 10f, -10f, 10f), 0f, p.rotation, 0, p.aux, p.owner);
					}
					break;
				case 4:
					if (p.grounded && (int)(p.frame * 30f) != (int)(frame * 30f))
					{
						p.traj.X *= 0.8f;
					}
					if (p.face == 1 && (int)(p.frame * 5f) != (int)(frame * 5f))
					{
						p.face = 0;
					}
					if ((int)(p.frame * 15f) != (int)(frame * 15f))
					{
						// Variant 4 offsets its child by a random vector only while grounded; in
						// the air the child starts exactly at loc.
						ParticleManager.AddParticle(hv.CoinToss(0.5f) ? 4 : 1, 54, p.loc + (p.grounded ? hv.GetRandomVec2(-10f, 10f, -100f, 0f) : default(Common.Vector2)), hv.GetRandomVec2(-10f, 10f, -10f, 10f), 0f, p.rotation, 0, p.aux, p.owner);
					}
					break;
				case 2:
					if ((int)(p.frame * 30f) != (int)(frame * 30f))
					{
						// Variants 2, 5 and 6 lose 30% of their whole velocity at each 1/30 step.
						p.traj *= 0.7f;
					}
					if ((int)(p.frame * 3f) != (int)(frame * 3f))
					{
						ParticleManager.AddAdditiveParticle(54, p.loc, p.traj, p.size, p.rotation, p.flags, p.aux, p.owner);
						// The second child is added only while traj.Y is negative, and it takes
						// aux 4 rather than this particle's aux.
						if (p.traj.Y < 0f)
						{
							ParticleManager.AddSubtractiveParticle(93, p.loc, p.traj, p.size, p.rotation, p.flags, 4, p.owner);
						}
					}
					break;
				case 5:
					if ((int)(p.frame * 30f) != (int)(frame * 30f))
					{
						p.traj *= 0.7f;
					}
					// Spawning needs traj.X strictly between -500 and 500, so a fast launch spawns
					// nothing until the 0.7 decay slows it. For example, 1000 falls to 700 and
					// then to 490 after two 1/30 steps.
					if ((int)(p.frame * 3f) != (int)(frame * 3f) && p.traj.X > -500f && p.traj.X < 500f)
					{
						ParticleManager.AddAdditiveParticle(54, p.loc, p.traj, p.size, p.rotation, p.flags, p.aux, p.owner);
						ParticleManager.AddNormalParticle(93, p.loc + hv.GetRandomVec2(-100f, 100f, -100f, 100f), p.traj, p.size, p.rotation, p.flags, 7, p.owner);
					}
					break;
				case 6:
					if ((int)(p.frame * 30f) != (int)(frame * 30f))
					{
						p.traj *= 0.7f;
					}
					if ((int)(p.frame * 3f) != (int)(frame * 3f) && p.traj.X > -500f && p.traj.X < 500f)
					{
						ParticleManager.AddAdditiveParticle(54, p.loc, p.traj, p.size, p.rotation, p.flags, p.aux, p.owner);
						ParticleManager.AddAdditiveParticle(93, p.loc + hv.GetRandomVec2(-100f, 100f, -100f, 100f), p.traj, p.size, p.rotation, p.flags, 8, p.owner);
					}
					break;
				}
			}
			// Plain aux 1 and 3 damp their velocity at each 1/10 step of frame.
			switch (p.aux)
			{
			case 1:
				if ((int)(frame * 10f) != (int)(p.frame * 10f))
				{
					p.traj *= 0.85f;
					// The i == 0 test limits spawning to the first sub-step, so aux 1 spawns at
					// most one child per call despite its three sub-steps. Nothing spawns once
					// frame is 0.2 or less.
					if (p.frame > 0.2f && i == 0)
					{
						ParticleManager.AddParticle(hv.CoinToss(0.5f) ? 5 : 2, 54, p.loc + hv.GetRandomVec2(-1f, 1f, -1f, 1f) * 200f + p.traj * hv.GetRandomFloat(0f, 0.1f), p.traj * hv.GetRandomFloat(0f, 3f), 0f, p.rotation, 0, p.aux, p.owner);
					}
				}
				break;
			case 3:
				if ((int)(frame * 10f) != (int)(p.frame * 10f))
				{
					// Below frame 0.5, aux 3 halves its velocity per step instead of keeping 85%.
					if (p.frame < 0.5f)
					{
						p.traj *= 0.5f;
					}
					else
					{
						p.traj *= 0.85f;
					}
					if (p.frame > 0.2f && i == 0)
					{
						ParticleManager.AddParticle(hv.CoinToss(0.5f) ? 3 : 0, 54, p.loc + hv.GetRandomVec2(-1f, 1f, -1f, 1f) * 200f + p.traj * hv.GetRandomFloat(0f, 0.06f), p.traj * hv.GetRandomFloat(0f, 3f), 0f, p.rotation, 0, p.aux, p.owner);
					}
				}
				break;
			}
			// A hit can register only while face is 0 and frame is above 0.2. After a hit, face
			// stays 1 until one of the timer resets above returns it to 0.
			if (p.face == 0 && p.frame > 0.2f && ProjectMage.hit.HitManager.CheckHit(p))
			{
				p.face = 1;
			}
		}
	}

	public override float GetDebuffBuild(Particle p)
	{
		// Only plain aux 3 gives 21; every other aux takes the base value.
		if (p.aux == 3)
		{
			return 21f;
		}
		return base.GetDebuffBuild(p);
	}

	public override float GetPoiseAtk(Particle p)
	{
		// Variants 1 and 3 at aux 64 or above give 1; every other aux, including plain 1 and 3,
		// gives 20.
		if (p.aux >= 64 && (p.aux % 64 == 1 || p.aux % 64 == 3))
		{
			return 1f;
		}
		return 20f;
	}

	public override float GetProcFac(Particle p)
	{
		return 1f;
	}

	public override float GetHitEtherealFrame(Particle p)
	{
		return 0.7f;
	}

	public override bool NeedsHVals(Particle p)
	{
		return true;
	}

	/// <summary>
	/// Writes one slot of hVals per variant and leaves the other slots as they are. Plain aux 1 and
	/// 3 write a fixed 50, while aux 64 and above scales a base of 10 or 50 by an owner multiplier.
	/// </summary>
	public override void PopulateHVals(float[] hVals, Particle p)
	{
		switch (p.aux)
		{
		case 1:
			hVals[1] = 50f;
			break;
		case 3:
			hVals[3] = 50f;
			break;
		}
		if (p.aux >= 64)
		{
			// num is the owner multiplier. It stays 1 when owner is below 0 or the owning
			// character does not exist.
			float num = 1f;
			if (p.owner > -1 && ProjectMage.character.CharMgr.character[p.owner].exists)
			{
				ProjectMage.character.Character character = ProjectMage.character.CharMgr.character[p.owner];
				if (character.playerIdx > -1)
				{
					// For a player owner, the multiplier is (1 + soft-capped stat × 0.02) × (1 +
					// artifact value × 0.01) × 0.5. For example, a stat of 10 and an artifact
					// value of 20 give 1.2 × 1.2 × 0.5 = 0.72, so variant 1 writes hVals[1] = 7.2.
					num *= 1f + (float)(character.GetPlayer().stats.GetSoftCappedStat(5, 40, true) * 0.02f);
					ProjectMage.player.Player player = character.GetPlayer();
					float num2 = 1f + player.equipment.GetArtifactVal(33) * 0.01f;
					num *= num2;
					num *= 0.5f;
				}
				else
				{
					// For a monster owner, the multiplier is 1 + field value × 0.1, with no
					// halving, so a field value of 5 gives 1.5.
					Bestiary.monsters.MonsterDef obj = Bestiary.monsters.MonsterCatalog.monsterDef[character.monsterIdx];
					float num2 = 1f + obj.gameMonster.GetFieldFloat(1) * 0.1f;
					num *= num2;
				}
			}
			switch (p.aux % 64)
			{
			case 1:
				hVals[1] = 10f * num;
				break;
			case 3:
				hVals[3] = 10f * num;
				break;
			case 2:
				hVals[0] = 50f * num;
				break;
			case 4:
				hVals[2] = 10f * num;
				break;
			case 5:
				hVals[4] = 50f * num;
				break;
			case 6:
				hVals[5] = 50f * num;
				break;
			}
		}
	}

	public override bool IsProc(Particle p)
	{
		if (p.aux > 64)
		{
			int num = p.aux % 64;
			if (num == 1 || num == 3 || num == 4)
			{
				return true;
			}
			return false;
		}
		return true;
	}

	public override void Draw(Particle p, float brite)
	{
		// rotation is captured before the grounded branches set p.rotation to 0. The draws in this
		// call therefore use the old angle, and the zero shows from the next Draw on.
		float rotation = p.rotation;
		// num and (num3, num4) together form the Vector2 passed to Draw. num8 is the sprite index,
		// and num5, num6, num7 and num2 are the other per-variant Draw factors.
		float num = 0.5f;
		float num2 = 1f;
		float num3 = 1f;
		float num4 = 1f;
		float num5 = 1f;
		float num6 = 1f;
		float num7 = 1f;
		int num8 = p.flags;
		switch (p.aux)
		{
		case 1:
			// For aux 1, num is 0.75 plus 1.5 per unit of frame below 1, giving 1.5 at frame 0.5.
			// Below 0.5 it is then scaled linearly, so at frame 0.25 it is 1.875 × 0.5 = 0.9375.
			num *= 1.5f;
			num += (1f - p.frame) * 1.5f;
			num2 = p.frame * 4f;
			if (p.frame > 0.5f)
			{
				// num3 stretches once frame is above 0.5 and reaches 3 at frame 1.
				num3 += (p.frame - 0.5f) * 4f;
			}
			if (p.frame < 0.5f)
			{
				num *= p.frame / 0.5f;
			}
			break;
		case 3:
			num5 = 0.2f;
			num7 = 0.2f;
			num6 = 0.25f + p.size;
			num *= 1.95f;
			num += (1f - p.frame) * 1.5f;
			num2 = p.frame * 1.5f;
			if (p.frame > 0.5f)
			{
				num3 += (p.frame - 0.5f) * 4f;
			}
			if (p.frame < 0.75f)
			{
				num *= 1.75f - p.frame;
			}
			break;
		}
		if (p.aux >= 64)
		{
			switch (p.aux % 64)
			{
			case 2:
				num5 = p.frame * 3f;
				num6 = p.frame * 3f;
				num7 = p.frame * 3f;
				num2 = p.frame * 2.5f;
				num = p.size * 2f;
				break;
			case 5:
				num5 = 1f;
				num6 = 1f;
				num7 = 0.7f;
				num2 = p.frame * 4f;
				num = p.size;
				break;
			case 6:
				num5 = 0.7f;
				num6 = 1f;
				num7 = 0.7f;
				num2 = p.frame * 4f;
				num = p.size;
				break;
			case 4:
				// Grounded variants draw two layers half a cycle apart: one here and one through
				// the final Draw call. num9 is the fractional part of (10 - frame) × 2, so it
				// repeats every 0.5 of frame. For example, frame 0.8 gives 18.4, so num9 is 0.4,
				// num3 0.8, num4 0.4 and num2 1.2, which is capped to 0.5.
				if (p.grounded)
				{
					p.rotation = 0f;
					num5 = 0.6f;
					num6 = 0.6f;
					num7 = 0.7f;
					float num9 = 10f - p.frame;
					// num10 scales the eighth Draw argument from 0 at frame 0 up to full strength
					// at frame 0.2 and above.
					float num10 = p.frame * 5f;
					if (num10 > 1f)
					{
						num10 = 1f;
					}
					num9 *= 2f;
					num9 -= (int)num9;
					num3 = num9 * 2f;
					num4 = num9 * 1f;
					num2 = (1f - num9) * 2f;
					ProjectMage.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(Common.ScrollManager.GetScreenLoc(p.loc, 0), num8, num * new Common.Vector2(num3, num4) * Common.ScrollManager.cannedDepth[0], rotation, num5, num6, num7, ((num2 > 0.5f) ? 0.5f : num2) * num10, 0.65005004f);
					// Adding 0.5 and taking the fraction again shifts the second layer by half a
					// cycle. For example, 0.4 becomes 0.9, which gives num3 1.8 and num2 0.2.
					num9 += 0.5f;
					num9 -= (int)num9;
					num3 = num9 * 2f;
					num4 = num9 * 1f;
					num2 = (1f - num9) * 2f;
					// The second layer's sprite index is remapped inside 9..16, e.g. 9 becomes 14
					// and 12 becomes 9, so it stays within the range Init rolled.
					num8 += 4;
					num8 %= 8;
					num8 += 9;
					if (num2 > 0.5f)
					{
						num2 = 0.5f;
					}
					num2 *= num10;
				}
				else
				{
					num5 = 0.6f;
					num6 = 0.6f;
					num7 = 0.7f;
				}
				break;
			case 1:
				if (p.grounded)
				{
					num *= 2f;
					p.rotation = 0f;
					num5 = 1f;
					num6 = 1f;
					num7 = 1f;
					float num9 = 10f - p.frame;
					float num10 = p.frame * 5f;
					if (num10 > 1f)
					{
						num10 = 1f;
					}
					num9 *= 2f;
					num9 -= (int)num9;
					num3 = num9 * 2f;
					num4 = num9 * 1f;
					num2 = (1f - num9) * 2f;
					ProjectMage.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(Common.ScrollManager.GetScreenLoc(p.loc, 0), num8, num * new Common.Vector2(num3, num4) * Common.ScrollManager.cannedDepth[0], rotation, num5, num6, num7, ((num2 > 0.5f) ? 0.5f : num2) * num10, 0.65005004f);
					num9 += 0.5f;
					num9 -= (int)num9;
					num3 = num9 * 2f;
					num4 = num9 * 1f;
					num2 = (1f - num9) * 2f;
					// Variant 1 remaps the second index inside 23..26, e.g. 23 becomes 24 and 26
					// becomes 23.
					num8 += 2;
					num8 %= 4;
					num8 += 23;
					if (num2 > 0.5f)
					{
						num2 = 0.5f;
					}
					num2 *= num10;
				}
				else
				{
					num6 = 0.1f;
					num5 = 0.1f;
					num7 = 0.1f;
				}
				break;
			case 3:
				if (p.grounded)
				{
					p.rotation = 0f;
					// Variant 3 has no num10 ramp and no 0.5 cap, so both of its layers use num2
					// as computed.
					num5 = 0f;
					num6 = 0.4f;
					num7 = 0f;
					float num9 = 10f - p.frame;
					num9 *= 2f;
					num9 -= (int)num9;
					num3 = num9 * 2f;
					num4 = num9 * 1.3f;
					num2 = (1f - num9) * 2f;
					ProjectMage.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(Common.ScrollManager.GetScreenLoc(p.loc, 0), num8, num * new Common.Vector2(num3, num4) * Common.ScrollManager.cannedDepth[0], rotation, num5, num6, num7, num2, 0.65005004f);
					num9 += 0.5f;
					num9 -= (int)num9;
					num3 = num9 * 2f;
					num4 = num9 * 1.3f;
					num2 = (1f - num9) * 2f;
					// 16 - num8 + 9 mirrors the index inside 9..16, e.g. 9 becomes 16 and 12
					// becomes 13.
					num8 = 16 - num8;
					num8 += 9;
				}
				else
				{
					num6 = 0.7f;
					num5 = 0f;
					num7 = 0f;
				}
				break;
			}
		}
		// This is the only draw for airborne and non-grounded variants, and the second layer for
		// grounded variants 1, 3 and 4.
		ProjectMage.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(Common.ScrollManager.GetScreenLoc(p.loc, 0), num8, num * new Common.Vector2(num3, num4) * Common.ScrollManager.cannedDepth[0], rotation, num5, num6, num7, num2, 0.65005004f);
	}
}
