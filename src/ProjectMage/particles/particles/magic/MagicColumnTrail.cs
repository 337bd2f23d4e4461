/*
 * Runs one particle type whose behaviour is chosen entirely by p.aux. Init seeds sprite, size,
 * spin, speed and frame per aux. Update runs base.Update first and then applies per-aux gravity,
 * damping, spin and hit checks. Draw renders each aux with its own scale and tint. The hit-related
 * overrides mostly single out aux 11, 43, 15 and 37 and pass other codes to BaseParticle. Because
 * every switch keys on p.aux and reads fields Init set, a new aux usually needs matching cases in
 * Init, Update and Draw.
 */
using ProjectMage.hit;
using ProjectMage.sfx;
using Common;
using ProjectMage.character;
using ProjectMage.gamestate;
using Bestiary.monsters;
using ProjectMage.texturesheet;
using ProjectMage.player;
namespace ProjectMage.particles.particles.magic
{
	public class MagicColumnTrail : BaseParticle
	{
		/// <summary>
		/// Copies the arguments into p and then overrides fields per aux; frame is what Update's
		/// step tests and Draw's brightness read, so the value set here shapes both timing and
		/// fade. Aux codes with no case keep frame 1 and the passed-in size and rotation. base.Init
		/// still receives the original arguments, not the adjusted fields.
		/// </summary>
		public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int aux, int owner)
		{
			p.loc = loc;
			p.traj = traj;
			p.size = size;
			p.rotation = rotation;
			p.aux = aux;
			p.frame = 1;
			p.owner = owner;
			switch (p.aux)
			{
				case 12:
				{
					p.flags = hv.GetRandomIntIncl(34, 36);
					break;
				}
				case 17:
				{
					p.rDir = hv.GetRandomFloat(-1f, 1f);
					p.flags = hv.GetRandomIntIncl(120, 123);
					p.size = hv.GetRandomFloat(1f, 2f);
					p.rotation = hv.GetRandomFloat(0f, 6.2831855f);
					p.frame = hv.GetRandomFloat(0.3f, 0.5f);
					break;
				}
				case 35:
				{
					p.frame = hv.GetRandomFloat(0.4f, 0.6f);
					p.flags = hv.GetRandomIntIncl(9, 16);
					p.rDir = hv.GetRandomFloat(-1f, 1f);
					p.size = hv.GetRandomFloat(0.5f, 1f);
					// Aux 35 and 39 set up the same way except for this launch boost: 5 times the
					// passed velocity here, 3 times for aux 39.
					p.traj *= 5f;
					break;
				}
				case 39:
				{
					p.frame = hv.GetRandomFloat(0.4f, 0.6f);
					p.flags = hv.GetRandomIntIncl(9, 16);
					p.rDir = hv.GetRandomFloat(-1f, 1f);
					p.size = hv.GetRandomFloat(0.5f, 1f);
					p.traj *= 3f;
					break;
				}
				case 37:
				{
					p.frame = hv.GetRandomFloat(0.1f, 0.3f);
					p.flags = hv.GetRandomIntIncl(9, 16);
					// face = 1 arms the single hit check Update makes for aux 37 on its first
					// surviving update.
					p.face = 1;
					break;
				}
				case 1:
				{
					p.flags = hv.GetRandomIntIncl(150, 153);
					p.rDir = hv.GetRandomFloat(-1f, 1f);
					p.frame = 0.4f;
					break;
				}
				case 33:
				{
					p.frame = hv.GetRandomFloat(0.25f, 0.35f);
					p.rDir = hv.GetRandomFloat(-2f, 2f);
					p.flags = hv.GetRandomIntIncl(43, 45);
					break;
				}
				// Aux 11 and 43 share setup and hit logic and differ only in the tint Draw gives
				// them.
				case 11:
				case 43:
				{
					p.frame = 0.35f;
					break;
				}
				case 15:
				{
					p.flags = hv.GetRandomIntIncl(195, 198);
					p.frame = 0.2f;
					break;
				}
				case 6:
				{
					p.frame = 0.5f;
					p.size = hv.GetRandomFloat(0.3f, 0.8f);
					p.loc += hv.GetRandomVec2(-3f, 3f, 0f, 0f);
					break;
				}
				case 16:
				{
					p.frame = hv.GetRandomFloat(0.2f, 1f);
					break;
				}
				case 18:
				{
					p.frame = 0.5f;
					p.flags = hv.GetRandomIntIncl(120, 123);
					p.rDir = hv.GetRandomFloat(-1f, 1f);
					p.size = hv.GetRandomFloat(0f, 2f);
					p.traj += hv.GetRandomVec2(-10f, 10f, -10f, 10f);
					break;
				}
				case 7:
				{
					p.frame = 0.3f;
					p.flags = hv.GetRandomIntIncl(31, 33);
					p.traj = hv.GetRandomVec2(-30f, 30f, 0f, 0f);
					p.size = hv.GetRandomFloat(0.2f, 0.4f);
					break;
				}
				case 27:
				{
					p.frame = 0.5f;
					p.rDir = hv.GetRandomFloat(-1f, 1f);
					p.flags = hv.GetRandomIntIncl(34, 36);
					break;
				}
			}
			base.Init(p, loc, traj, size, rotation, flags, aux, owner);
			return;
		}
		
		/// <summary>
		/// Saves frame before base.Update so the step tests can see when frame crosses a boundary.
		/// For example, int(frame*30) going from 0.41*30 = 12 to 0.39*30 = 11 fires that step once,
		/// however many updates it took. Per-aux logic is skipped once base.Update has cleared
		/// exists.
		/// </summary>
		public override void Update(Particle p, float frameTime)
		{
			float oldFrame = p.frame;
			base.Update(p, frameTime);
			if (p.exists)
			{
				switch (p.aux)
				{
					case 1:
					{
						p.rotation += (p.rDir * frameTime);
						break;
					}
					case 11:
					case 43:
					{
						// The hit check runs while frame is above 0.05, from the spear's launch; the
						// first hit it scores removes it, and the last 0.05 only fades.
						if ((p.frame > 0.05f) && HitManager.CheckHit(p))
						{
							p.exists = false;
						}
						break;
					}
					case 15:
					{
						// Unlike 11 and 43, aux 15 has no frame cutoff: it checks on every update
						// and is removed on its first hit.
						if (HitManager.CheckHit(p))
						{
							p.exists = false;
						}
						break;
					}
					case 7:
					{
						// Only vertical velocity changes here, growing by 500 per unit of
						// frameTime with no damping.
						p.traj.Y += (frameTime * 500f);
						break;
					}
					case 16:
					{
						// Each 1/10 step of frame adds a velocity kick scaled by 10, while Y keeps
						// drifting at 100 per unit of frameTime. The 1/30 damping by 0.7 starts
						// only once frame is below 0.5.
						if (((int) (p.frame * 10f)) != ((int) (oldFrame * 10f)))
						{
							p.traj += (hv.GetRandomVec2(-1f, 1f, -1f, 1f) * 10f);
						}
						p.traj.Y -= (100f * frameTime);
						if ((p.frame < 0.5f) && (((int) (p.frame * 30f)) != ((int) (oldFrame * 30f))))
						{
							p.traj *= 0.7f;
						}
						break;
					}
					case 12:
					{
						// After the 1/30 damping, rotation is re-aimed from the velocity, so the
						// stretched sprite Draw uses for aux 12 follows its path.
						p.traj.Y += (1000f * frameTime);
						if (((int) (p.frame * 30f)) != ((int) (oldFrame * 30f)))
						{
							p.traj *= 0.8f;
							p.rotation = Trig.GetAngle(p.traj, new Vector2());
						}
						break;
					}
					case 17:
					{
						// Aux 17, 33, 35, 39 and 27 share this pattern: steady Y change, scaling
						// at each 1/30 step, then spin. Only the Y rate (300 or 1600) and the
						// factor (0.9 or 0.7) differ.
						p.traj.Y -= (frameTime * 300f);
						if (((int) (p.frame * 30f)) != ((int) (oldFrame * 30f)))
						{
							p.traj *= 0.9f;
						}
						p.rotation += (p.rDir * frameTime);
						break;
					}
					case 18:
					{
						p.rotation += (p.rDir * frameTime);
						if (((int) (oldFrame * 10f)) != ((int) (p.frame * 10f)))
						{
							p.traj += hv.GetRandomVec2(-50f, 50f, -50f, 50f);
						}
						break;
					}
					case 33:
					{
						p.traj.Y -= (frameTime * 1600f);
						if (((int) (p.frame * 30f)) != ((int) (oldFrame * 30f)))
						{
							p.traj *= 0.9f;
						}
						p.rotation += (p.rDir * frameTime);
						break;
					}
					case 35:
					{
						p.traj.Y -= (frameTime * 300f);
						if (((int) (p.frame * 30f)) != ((int) (oldFrame * 30f)))
						{
							p.traj *= 0.7f;
						}
						p.rotation += (p.rDir * frameTime);
						break;
					}
					case 39:
					{
						p.traj.Y -= (frameTime * 300f);
						if (((int) (p.frame * 30f)) != ((int) (oldFrame * 30f)))
						{
							p.traj *= 0.7f;
						}
						p.rotation += (p.rDir * frameTime);
						break;
					}
					case 37:
					{
						// Velocity halves on each 1/60 step, so this particle stops quickly.
						if (((int) (oldFrame * 60f)) != ((int) (p.frame * 60f)))
						{
							p.traj *= 0.5f;
						}
						// Clearing face after the first check makes each aux-37 particle test for
						// a hit once. The result is ignored and the particle is not removed.
						if (p.face == 1)
						{
							HitManager.CheckHit(p);
							p.face = 0;
						}
						break;
					}
					case 27:
					{
						p.traj.Y -= (frameTime * 1600f);
						if (((int) (p.frame * 30f)) != ((int) (oldFrame * 30f)))
						{
							p.traj *= 0.9f;
						}
						p.rotation += (p.rDir * frameTime);
						break;
					}
				}
			}
			return;
		}
		
		/// <summary>
		/// Gives fixed poise-attack values for the hitting aux codes (14 for 11/43, 16 for 15, 19
		/// for 37); all others use the base value.
		/// </summary>
		public override float GetPoiseAtk(Particle p)
		{
			switch (p.aux)
			{
				case 11:
				case 43:
				{
					return 14f;
				}
				case 15:
				{
					return 16f;
				}
				case 37:
				{
					return 19f;
				}
				default:
				{
					return base.GetPoiseAtk(p);
				}
			}
		}
		
		/// <summary>
		/// Only aux 15 answers true; every other code defers to the base.
		/// </summary>
		public override bool IsBigHitTrajFromBlastTraj(Particle p)
		{
			int num = p.aux;
			if (num == 15)
			{
				return true;
			}
			return base.IsBigHitTrajFromBlastTraj(p);
		}
		
		/// <summary>
		/// Aux 11 and 43 always return 3. Aux 15 derives the result from its velocity instead.
		/// </summary>
		public override int GetBigHit(Particle p)
		{
			switch (p.aux)
			{
				case 11:
				case 43:
				{
					return 3;
				}
				case 15:
				{
					// The larger absolute component decides. For example, (-300, 100) gives 1,
					// (50, -200) gives 3 and (50, 200) gives 2. An exact tie counts as vertical.
					float horzMag = (p.traj.X < 0f) ? -p.traj.X : p.traj.X;
					float vertMag = (p.traj.Y < 0f) ? -p.traj.Y : p.traj.Y;
					if (horzMag > vertMag)
					{
						return 1;
					}
					else
					{
						return (p.traj.Y < 0f) ? 3 : 2;
					}
				}
			}
			return base.GetBigHit(p);
		}
		
		/// <summary>
		/// Every aux reports that it needs hit values, so PopulateHVals is what decides which
		/// entries get filled.
		/// </summary>
		public override bool NeedsHVals(Particle p)
		{
			return true;
		}
		
		/// <summary>
		/// Writes nothing unless the owner index is at least 0 and that character exists. Player
		/// owners fill hVals from their equipment and return early. Any other owner gets a monster
		/// power, left at 1 unless the monster type is 1 or 4, and the aux switch below writes into
		/// it.
		/// </summary>
		public override void PopulateHVals(float[] hVals, Particle p)
		{
			if ((p.owner > -1) && CharMgr.character[p.owner].exists)
			{
				Character attacker = CharMgr.character[p.owner];
				MonsterDef md = MonsterCatalog.monsterDef[attacker.monsterIdx];
				float monsterPower = 1f;
				if ((md.type == 1) || (md.type == 4))
				{
					monsterPower = base.GetMonsterAttackPower(attacker, md);
				}
				else if (attacker.playerIdx > -1)
				{
					Player player = attacker.GetPlayer();
					switch (p.aux)
					{
						// Aux 14 reads equipment slot 6 with its first flag false. Every other aux
						// reads the current weapon slot.
						case 14:
						{
							player.equipment.PopulateHVals(hVals, 6, false, true);
							break;
						}
						default:
						{
							player.equipment.PopulateHVals(hVals, player.equipment.GetWeaponSlotIdx(), true, true);
							break;
						}
					}
					// Only aux 37 scales player values, by 1.2 across the whole array, so an entry
					// of 10 becomes 12.
					float magicScale = 1f;
					switch (p.aux)
					{
						case 37:
						{
							magicScale = 1.2f;
							break;
						}
					}
					for (int i = 0; i < hVals.Length; i++)
					{
						hVals[i] *= magicScale;
					}
					// Returning here keeps player owners out of the monster-power switch below.
					return;
				}
				// Only the listed entries are written, and the rest keep whatever the caller put
				// in. For example, monsterPower 2 with aux 11 sets hVals[1] = 1 and hVals[3] = 1.
				switch (p.aux)
				{
					case 11:
					{
						hVals[1] = monsterPower * 0.5f;
						hVals[3] = monsterPower * 0.5f;
						break;
					}
					case 43:
					{
						hVals[1] = monsterPower * 0.5f;
						hVals[4] = monsterPower * 0.5f;
						break;
					}
					case 15:
					{
						hVals[4] = monsterPower * 0.5f;
						hVals[0] = monsterPower * 0.5f;
						break;
					}
					default:
					{
						hVals[0] = monsterPower;
						break;
					}
				}
			}
			return;
		}
		
		/// <summary>
		/// Aux 15 and 37 get their own reaction. A blocked hit makes sparks and returns without the
		/// base gore. An unblocked hit plays two sounds and a spatter, then still runs
		/// base.MakeGore. Every other aux goes straight to the base.
		/// </summary>
		internal override void MakeGore(Particle p, Character targ, HitGore hitGore, int block)
		{
			int num = p.aux;
			if ((num == 15) || (num == 37))
			{
				if (block > 0)
				{
					hitGore.MakeSparks(p, targ, block);
					return;
				}
				else
				{
					Sound.PlaySnd(Sound.sfxIdx, "crush", p.loc, false, -1);
					Sound.PlaySnd(Sound.sfxIdx, "slash", p.loc, false, -1);
					hitGore.MakeSpatter(p.loc, hv.GetRandomVec2(-1f, 1f, -1.5f, -1f), p.owner, targ);
				}
			}
			base.MakeGore(p, targ, hitGore, block);
			return;
		}
		
		/// <summary>
		/// Each aux draws its sprite at layer-0 screen position scaled by cannedDepth[0]. Aux 37
		/// and 16 make two draw calls, and aux codes without a case draw nothing.
		/// </summary>
		public override void Draw(Particle p, float brite)
		{
			Vector2 sLoc = ScrollManager.GetScreenLoc(p.loc, 0);
			float sCurrDepth = ScrollManager.cannedDepth[0];
			float glowRed = 0f;
			float glowLum = 0f;
			switch (p.aux)
			{
				case 12:
				{
					// Aux 12 and 17 stretch the sprite 3:1 along the rotation that Update aims or
					// spins. Aux 17 also shrinks the sprite with frame and uses frame*10 as
					// brightness.
					Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc, 0), p.flags, new Vector2(3f, 1f) * sCurrDepth * p.size, p.rotation, 1f, 0.9f, 0.8f, p.frame * 1f, 0.65005f);
					break;
				}
				case 17:
				{
					Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc, 0), p.flags, new Vector2(3f, 1f) * sCurrDepth * p.size * p.frame, p.rotation, 1f, 1f, 1f, p.frame * 10f, 0.65005f);
					break;
				}
				case 35:
				{
					// Size grows as frame falls, (2 - frame) times the base. Aux 35 draws tall and
					// grey, and aux 39 draws wide and blue.
					Textures.tex[ParticleManager.spritesTexIdx].Draw(sLoc, p.flags, ((2f - p.frame) * sCurrDepth * p.size) * new Vector2(0.5f, 1f), p.rotation, 0.7f, 0.7f, 0.7f, p.frame * 3f, 0.65005f);
					break;
				}
				case 39:
				{
					Textures.tex[ParticleManager.spritesTexIdx].Draw(sLoc, p.flags, ((2f - p.frame) * sCurrDepth * p.size) * new Vector2(1f, 0.5f), p.rotation, 0.4f, 0.4f, 1f, p.frame * 3f, 0.65005f);
					break;
				}
				case 37:
				{
					// The first of two draws is jittered by up to 5 units around the location and
					// uses a fixed sprite. The second uses p.flags at the true location, and both
					// share the same red tint.
					Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc + hv.GetRandomVec2(-1f, 1f, -1f, 1f) * 5f, 0), 193, (new Vector2(0.35f, 0.35f) * sCurrDepth) * p.size, p.rotation, 1f, 0.2f, 0.2f, p.frame * 2f, 0.65005f);
					Textures.tex[ParticleManager.spritesTexIdx].Draw(sLoc, p.flags, (new Vector2(0.35f, 0.35f) * sCurrDepth) * p.size, p.rotation, 1f, 0.2f, 0.2f, p.frame * 2f, 0.65005f);
					break;
				}
				case 1:
				{
					// Frame starts at 0.4 for aux 1, so brightness rises and then falls. For
					// example, frame 0.3 gives (0.4 - 0.3) * 5 = 0.5, and the peak is 1.0 at frame
					// 0.2.
					float frame = p.frame;
					if (p.frame > 0.2f)
					{
						frame = 0.4f - p.frame;
					}
					Textures.tex[ParticleManager.spritesTexIdx].Draw(sLoc, p.flags, (sCurrDepth * new Vector2(1f, 1f)) * p.size, p.rotation, 1f, 0.8f, 0.6f, frame * 5f, 0.65005f);
					break;
				}
				case 33:
				{
					// The sprite index is re-picked from 46–48 on every draw instead of using
					// p.flags.
					Textures.tex[ParticleManager.spritesTexIdx].Draw(sLoc, hv.GetRandomIntIncl(46, 48), (sCurrDepth * new Vector2(1f, 1f)) * p.size, p.rotation, 0.5f, 0.6f, 1f, p.frame * 10f, 0.65005f);
					break;
				}
				case 11:
				{
					// Aux 11 and 43 draw the same unrotated thin sprite and differ only in the
					// green channel.
					Textures.tex[ParticleManager.spritesTexIdx].Draw(sLoc, 0, (sCurrDepth * new Vector2(0.1f, 1f)) * 0.5f, 0f, 1f, 0.1f, 0.1f, p.frame * 10f, 0.65005f);
					break;
				}
				case 43:
				{
					Textures.tex[ParticleManager.spritesTexIdx].Draw(sLoc, 0, (sCurrDepth * new Vector2(0.1f, 1f)) * 0.5f, 0f, 1f, 1f, 0.1f, p.frame * 10f, 0.65005f);
					break;
				}
				case 15:
				{
					Textures.tex[ParticleManager.spritesTexIdx].Draw(sLoc, p.flags, (sCurrDepth * new Vector2(1f, 1f)) * 0.5f, p.rotation + hv.GetRandomFloat(-0.1f, 0.1f), 1f, 1f, 1f, p.frame, 0.65005f);
					break;
				}
				case 6:
				{
					// Frame starts at 0.5, so brightness peaks at 0.25 when frame is 0.25. Height
					// also grows by (0.5 - frame).
					Textures.tex[ParticleManager.spritesTexIdx].Draw(sLoc, 77, ((sCurrDepth * 1f) * new Vector2(1f, 1f + (0.5f - p.frame))), p.rotation, p.size, 1f, 1f, (p.frame > 0.25f) ? (0.5f - p.frame) : p.frame, 0.65005f);
					break;
				}
				case 27:
				{
					// The extra factor fades aux 27 in over its first 0.1 of frame. For example,
					// frame 0.45 gives 0.45 * 0.5 = 0.225, and at 0.4 both branches give 0.4.
					float lum = p.frame;
					if (p.frame > 0.4f)
					{
						lum = lum * ((0.5f - p.frame) * 10f);
					}
					Textures.tex[ParticleManager.spritesTexIdx].Draw(sLoc, p.flags, (((sCurrDepth * p.size) * new Vector2(1f, 1f)) * (1f + (1f - (p.frame * 0.1f)))) * 0.02f, p.rotation, 0.5f, 0.6f, 1f, lum, 0.65005f);
					break;
				}
				case 7:
				{
					// Width follows frame and height follows 0.45 - frame. At the initial frame of
					// 0.3, the size is (0.06, 0.3) times depth.
					Textures.tex[ParticleManager.spritesTexIdx].Draw(sLoc, p.flags, sCurrDepth * new Vector2(p.frame, ((0.45f - p.frame) * 10f)) * 0.2f, 0f, 0.2f, 0.15f, 0.1f, p.frame * 20f, 0.65005f);
					break;
				}
				case 16:
				{
					// Two copies of the same sprite are drawn, the second turned a quarter turn,
					// each with its own width between 0.5 and 0.6.
					for (int i = 0; i < 2; i++)
					{
						Textures.tex[ParticleManager.spritesTexIdx].Draw(sLoc, 133, (sCurrDepth * p.size) * new Vector2(hv.GetRandomFloat(0.5f, 0.6f), 2f), 1.5707964f * i, 1f, 1f, 1f, p.frame, 0.65005f);
					}
					break;
				}
				case 18:
				{
					// Size is (0.5 - frame), so an aux-18 particle starts at zero size from its
					// initial frame of 0.5.
					Textures.tex[ParticleManager.spritesTexIdx].Draw(sLoc, p.flags, (((0.5f - p.frame) * sCurrDepth) * p.size) * new Vector2(1f, 1f), p.rotation, 1f, 0f, 0f, p.frame * 3f, 0.65005f);
					break;
				}
			}
			if (glowLum > 0f)
			{
				GameSessionMgr.gameSession.mapMgr.glowMgr.Add(0, sLoc, glowLum, glowLum, glowLum, ScrollManager.cannedDepth[0] * glowRed, 0);
			}
			return;
		}
		
	}
}
