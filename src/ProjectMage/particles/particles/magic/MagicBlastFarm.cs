/*
 * Drives the magic blast effects, with each behavior picked by the particle's aux id in every
 * override. Init sets a per-effect countdown in p.frame and sets facing, size and velocity,
 * sometimes placing the particle relative to its owner or the owner's target, then calls
 * base.Init. Each Update moves by traj, subtracts frameTime from frame and runs a per-aux helper
 * that plays sounds, spawns child particles and probes for hits. A probe moves p.loc to a point,
 * calls HitManager.CheckHit and puts p.loc back. A particle is removed once frame reaches zero or
 * a helper clears p.exists. PopulateHVals, the poise, big-hit and proc getters give each effect
 * its damage profile, and Draw renders the effects that are not left to their spawned children.
 */
namespace ProjectMage.particles.particles.magic;

using System;
using Bestiary.monsters;
using Common;
using ProjectMage.particles;

/// <summary>
/// All per-effect behavior branches on p.aux, so a new effect id needs matching cases in Init,
/// Update, Draw and, if it deals damage, PopulateHVals and GetList.
/// </summary>
public class MagicBlastFarm : BaseParticle {
	public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int aux, int owner) {
		p.loc = loc;
		p.traj = traj;
		p.size = size;
		p.rotation = rotation;
		p.flags = flags;
		p.aux = aux;
		// frame is a countdown in seconds, since Update subtracts frameTime from it; 1 is the
		// lifetime for any aux whose case below does not set it.
		p.frame = 1;
		p.owner = owner;
		// The hv generator is re-seeded from the integer sum of the spawn coordinates on every
		// Init, so two spawns at the same point draw the same random sequence.
		hv = new Rand((int)loc.X + (int)loc.Y);
		#region switch: Particle aux number
		switch (p.aux) {
			// For these ids face is a burst counter, not a direction: Update decrements it on each
			// 1/30-second tick and removes the particle at zero, so five bursts fire.
			case 34:
			case 36:
				p.frame = 1;
				p.face = 5;
				break;
			case 32:
				p.frame = 0.5f;
				break;
			case 31:
				// Facing comes from the sign of the incoming velocity before that velocity is
				// zeroed, so the effect stays where it spawned for 2 seconds.
				if (p.traj.X < 0) {
					p.face = 0;
				} else {
					p.face = 1;
				}
				p.frame = 2;
				p.traj = new Vector2();
				break;
			case 21:
				p.frame = 1;
				p.size = 1;
				// With no owner the caller's traj and rotation are kept unchanged.
				if (p.owner > -1) {
					if (character.CharMgr.character[p.owner].face == 0) {
						// left
						p.traj = new Vector2(-2000, 0);
						// Rotation 0 for a left-moving wraith is paired with the pi that
						// UpdateDark adds, which centres its hit fan on the direction of travel.
						p.rotation = 0;
					} else {
						// right
						p.traj = new Vector2(2000, 0);
						p.rotation = 3.1415927f;
					}
				}
				break;
			case 44:
				p.frame = 1;
				p.size = 1;
				// Keeps the caller's direction but fixes the speed at 2000. The extra pi is undone
				// by the pi UpdateTraitor adds when it aims its probe fan.
				p.traj.Normalize();
				p.traj *= 2000;
				p.rotation = Trig.GetAngle(p.traj, new Vector2()) + 3.1415927f;
				break;
			case 15:
				// The sound plays at spawn, and the particle lives 2 seconds.
				sfx.Sound.PlaySnd(sfx.Sound.sfxIdx, "forcebuild", p.loc, false, -1);
				p.frame = 2;
				p.size = 1;
				break;
			case 6:
				p.size = 1;
				p.frame = 3;
				// Mage-flagged owners get the void 1200 ahead and others 600 ahead, both 500
				// above. For example, an owner at (1000, 800) facing right gives (2200, 300) for a
				// mage.
				if (p.owner > -1) {
					if (MonsterCatalog.monsterDef[character.CharMgr.character[p.owner].monsterIdx].gameMonster.mage) {
						p.loc = character.CharMgr.character[p.owner].loc + new Vector2(0, -500) +
							new Vector2(character.CharMgr.character[p.owner].face == 1 ? 1200 : -1200, 0);
					} else {
						p.loc = character.CharMgr.character[p.owner].loc + new Vector2(0, -500) +
							new Vector2(character.CharMgr.character[p.owner].face == 1 ? 600 : -600, 0);
					}
					p.traj = new Vector2();
					if (character.CharMgr.character[p.owner].face == 0) {
						// left
						p.rotation = 0.3f;
					} else {
						// This value is pi minus 0.3, the mirror of the 0.3 tilt used for a
						// left-facing owner.
						p.rotation = 2.8415928f;
					}  // right
				}
				// The sound plays whether or not an owner was found, at the possibly relocated
				// p.loc.
				sfx.Sound.PlaySnd(sfx.Sound.sfxIdx, "timevoid", p.loc, false, -1);
				break;
			case 12:
				p.frame = 1;
				break;
			case 16:
				p.flags = 134;
				p.frame = 2;
				p.rotation = 0;
				p.size = 1;
				if (p.owner > -1 && character.CharMgr.character[p.owner].exists) {
					p.face = character.CharMgr.character[p.owner].face;
					p.rotation = 3.1415927f;
					// A result of -1 is treated as no target. In that case an active AI owner's
					// current target is used instead.
					int target = FindNearestTarget(p);
					if (target == -1 && character.CharMgr.character[p.owner].charAI.active && character.CharMgr.character[p.owner].charAI.targetIdx > -1) {
						target = character.CharMgr.character[p.owner].charAI.targetIdx;
					}
					if (target > -1) {
						character.Character targChar = character.CharMgr.character[target];
						p.loc = targChar.loc;
						float shadowHeight = MonsterCatalog.monsterDef[targChar.monsterIdx].shadowHeight;
						// The spawn is jittered by up to 100 horizontally and raised by between a
						// quarter of and the full shadowHeight of the target.
						p.loc += hv.GetRandomVec2(-100, 100, -shadowHeight, shadowHeight * -0.25f);
						// For player owners only, face is recomputed so the blast points toward
						// the target: a spawn to the right of the target gets face 0.
						if (character.CharMgr.character[p.owner].playerIdx > -1) {
							if (p.loc.X > targChar.loc.X) {
								p.face = 0;
							} else {
								p.face = 1;
							}
						}
					}
				}
				break;
			case 5:
				// A short 0.25-second spike whose speed is forced to 1200 along the sign of the
				// given X; a zero X goes right.
				p.frame = 0.25f;
				if (p.traj.X < 0) {
					p.traj = new Vector2(-1200, 0);
				} else {
					p.traj = new Vector2(1200, 0);
				}
				break;
			case 14:
				p.size = 1;
				p.flags = 0;
				p.frame = 10;
				// A random spin rate in radians per second, applied in UpdateIce over a 10-second
				// life.
				p.rDir = hv.GetRandomFloat(-1, 1);
				sfx.Sound.PlaySnd(sfx.Sound.sfxIdx, "ice4", p.loc, false, -1);
				break;
			case 4:
				p.rotation = Trig.GetAngle(p.traj, new Vector2());
				break;
			case 3:
			case 33:
				p.size = 1;
				// Only the horizontal sign of the input survives, and a zero X becomes +360.
				p.traj = new Vector2((p.traj.X < 0) ? -360 : +360, 0);
				p.frame = 2;
				p.flags = 0;
				p.rotation = hv.GetRandomFloat(0, 6.2831855f);
				p.rDir = hv.GetRandomFloat(-2, 2);
				break;
			case 2:
				p.frame = 5;
				p.size = 1;
				// A face of -1 marks that UpdateWater has not yet picked a target, which it then
				// looks up lazily and caches in face.
				p.face = -1;
				break;
			case 13:
				p.frame = 1;
				break;
			case 7:
				p.frame = 4;
				if (p.owner > -1 && character.CharMgr.character[p.owner].exists) {
					int target = FindNearestTarget(p, true);
					if (target > -1) {
						// The sparks appear at the midpoint between owner and target, then 300 to
						// 400 higher.
						p.loc = (character.CharMgr.character[target].loc + character.CharMgr.character[p.owner].loc) / 2;
						p.loc.Y += hv.GetRandomFloat(-300, -400);
					}
				}
				break;
			case 18:
				p.frame = 4;
				break;
			case 8:
				sfx.Sound.PlaySnd(sfx.Sound.sfxIdx, "fungusbuild", p.loc, false, -1);
				p.frame = 3;
				if (p.owner > -1 && character.CharMgr.character[p.owner].exists &&
					character.CharMgr.character[p.owner].charAI.active && character.CharMgr.character[p.owner].charAI.targetIdx > -1) {
					character.Character targ = character.CharMgr.character[character.CharMgr.character[p.owner].charAI.targetIdx];
					// This is the point four fifths of the way from owner to target. For example,
					// owner X 0 and target X 1000 give X 800, and the height is then set 300 above
					// the target.
					p.loc = (character.CharMgr.character[p.owner].loc + targ.loc * 4) / 5;
					p.loc.Y = targ.loc.Y - 300;
				}
				// The slow upward drift and other settings apply even when no AI target was found
				// and the spawn point was kept.
				p.traj = new Vector2(0, -10);
				p.flags = 93;
				p.size = 1;
				break;
			case 9:
			case 11:
			case 25:
				p.frame = 5;
				// Only the heading of the incoming velocity is kept. UpdateMechHag rebuilds traj
				// from rotation every frame, so the initial speed has no effect.
				p.rotation = Trig.GetAngle(p.traj, new Vector2());
				p.traj = new Vector2();
				p.size = 0.5f;
				break;
			case 17:
				p.frame = 10;
				p.size = 1;
				// The spin direction follows the travel direction: leftward knives spin negative.
				p.traj = new Vector2((p.traj.X < 0) ? -160 : +160, 0);
				p.flags = 0;
				if (p.traj.X < 0) {
					p.rDir = -1;
				} else {
					p.rDir = +1;
				}
				break;
			case 20:
				p.frame = 2;
				// Scales whatever velocity the caller gave by 14, so the caller decides direction
				// and base speed.
				p.traj *= 14;
				p.rotation = Trig.GetAngle(p.traj, new Vector2());
				p.size = 1;
				sfx.Sound.PlaySnd(sfx.Sound.sfxIdx, "mindblast", p.loc, false, -1);
				break;
			case 26:
				p.frame = 1.5f;
				p.traj = new Vector2();
				if (p.owner > -1 && character.CharMgr.character[p.owner].exists) {
					// traj is reused as the offset from the owner; Update case 26 keeps the
					// particle at owner.loc plus this offset. With no owner the offset stays zero.
					p.traj = p.loc - character.CharMgr.character[p.owner].loc;
				}
				break;
			case 28:
				p.frame = 1;
				// Only the horizontal speed is normalised to 1200; the vertical component is kept.
				if (p.traj.X > 0) {
					p.traj.X = 1200;
				} else {
					p.traj.X = -1200;
				}
				break;
		}
		#endregion
		// base.Init receives the original arguments, not the values adjusted above.
		base.Init(p, loc, traj, size, rotation, flags, aux, owner);
	}

	/// <summary>
	/// Fixed poise values for the listed effects; every other id defers to the base.
	/// </summary>
	public override float GetPoiseAtk(Particle p) {
		#region switch: Particle aux number
		switch (p.aux) {
			case 21:  // dark wraith
				return 12;
			case 44:  // child of traitor
				return 16;
			case 16:  // divine blast
				return 14;
			case 20:  // mind blast
				return 12;
			case 9:  // mech hag 1
			case 11:  // mech hag 2 fire
			case 25:  // mech hag 2 flesh
				return 20;
		}
		#endregion
		return base.GetPoiseAtk(p);
	}

	#region Gore

	/// <summary>
	/// Divine blast adds crush and slash sounds, a stab and a death spatter; base gore then runs
	/// for every id.
	/// </summary>
	internal override void MakeGore(Particle p, character.Character targ, ProjectMage.hit.HitGore hitGore, int block) {
		#region switch: Particle aux number
		switch (p.aux) {
			case 16:  // divine blast
				sfx.Sound.PlaySnd(sfx.Sound.sfxIdx, "crush", p.loc, false, -1);
				sfx.Sound.PlaySnd(sfx.Sound.sfxIdx, "slash", p.loc, false, -1);
				hitGore.MakeStab(p.loc, p.traj, p.owner, targ);
				hitGore.MakeDeathSpatter(targ, p);
				break;
		}
		#endregion
		base.MakeGore(p, targ, hitGore, block);
	}
	#endregion

	#region HitVals

	/// <summary>
	/// Every effect of this class requests hit values, whatever its aux.
	/// </summary>
	public override bool NeedsHVals(Particle p) {
		return true;
	}

	/// <summary>
	/// Fills hVals from the owner. Monster owners of type 1 use GetMonsterAttackPower and other
	/// non-player owners keep a power of 1; both then write only the slots chosen by aux. Player
	/// owners take their weapon's values, scaled per aux, and return early. Slots not written keep
	/// whatever the array held, and with no living owner the array is left untouched.
	/// </summary>
	public override void PopulateHVals(float[] hVals, Particle p) {
		if (p.owner > -1 && character.CharMgr.character[p.owner].exists) {
			character.Character owner = character.CharMgr.character[p.owner];
			MonsterDef monsterDef = MonsterCatalog.monsterDef[owner.monsterIdx];
			float attackPower = 1;
			if (monsterDef.type == 1) {
				attackPower = GetMonsterAttackPower(owner, monsterDef);
			} else if (owner.playerIdx > -1) {
				player.Player player = owner.GetPlayer();
				// The player's equipment writes the whole array from the current weapon slot. The
				// aux-specific scale below then multiplies every slot.
				player.equipment.PopulateHVals(hVals, player.equipment.GetWeaponSlotIdx(), true, true);
				float strengthMod = 1;
				#region switch: Particle aux number
				switch (p.aux) {
					case 15:  // force
						strengthMod = 2;
						break;
					case 6:  // time
						strengthMod = 0.8f;
						break;
					case 12:  // holy books
						strengthMod = 0.35f;
						break;
					case 5:  // earth
						strengthMod = 0.8f;
						break;
				}
				#endregion
				// For example, a force explosion with a weapon slot worth 50 yields 100, and holy
				// books at 0.35 yield 17.5.
				for (int i = 0; i < hVals.Length; i++) {
					hVals[i] *= strengthMod;
				}
				return;
			}
			#region switch: Particle aux number
			switch (p.aux) {
				case 16:  // divine blast
					// For monster owners each aux spreads its attack power over specific slots.
					// Mind blast with a power of 40 puts 20 into slots 3 and 4.
					hVals[4] = attackPower * 1;
					break;
				case 2:  // water
					hVals[2] = attackPower * 0.5f;
					hVals[5] = attackPower * 0.5f;
					break;
				case 9:  // mech hag 1
					hVals[3] = attackPower * 0.85f;
					hVals[0] = attackPower * 0.85f;
					break;
				case 21:  // dark wraith
					hVals[5] = attackPower * 1;
					break;
				case 20:  // mind blast
					hVals[3] = attackPower * 0.5f;
					hVals[4] = attackPower * 0.5f;
					break;
				case 44:  // child of traitor
					hVals[1] = attackPower * 0.5f;
					hVals[4] = attackPower * 0.5f;
					break;
				default:
					hVals[0] = attackPower;
					break;
			}
			#endregion
		}
	}

	/// <summary>
	/// Big-hit level per effect: divine blast is 2 and the listed others are 1; unlisted ids use
	/// the base.
	/// </summary>
	public override int GetBigHit(Particle p) {
		#region switch: Particle aux number
		switch (p.aux) {
			case 9:  // mech hag 1
				return 1;
			case 16:  // divine blast
				return 2;
			case 2:  // water
			case 20:  // mind blast
			case 21:  // dark wraith
			case 44:  // child of traitor
				return 1;
		}
		#endregion
		return base.GetBigHit(p);
	}

	/// <summary>
	/// Mind blast is the only override: damage type 4 always procs. GetDamageProcFac and
	/// GetDamageProcBuildVal below give it 0.1 and 10, so changes to one of these three should be
	/// matched in the others.
	/// </summary>
	public override bool IsDamageProc(Particle p, int damageType) {
		#region switch: Particle aux number
		switch (p.aux) {
			case 20:  // mind blast
				if (damageType == 4)
					return true;
				break;
		}
		#endregion
		return base.IsDamageProc(p, damageType);
	}

	public override float GetDamageProcFac(Particle p, int damageType) {
		#region switch: Particle aux number
		switch (p.aux) {
			case 20:  // mind blast
				if (damageType == 4)
					return 0.1f;
				break;
		}
		#endregion
		return base.GetDamageProcFac(p, damageType);
	}

	public override float GetDamageProcBuildVal(Particle p, int damageType) {
		#region switch: Particle aux number
		switch (p.aux) {
			case 20:  // mind blast
				if (damageType == 4)
					return 10;
				break;
		}
		#endregion
		return base.GetDamageProcBuildVal(p, damageType);
	}

	#endregion

	#region Update

	public override void Update(Particle p, float frameTime) {
		// priorFade keeps the countdown before this frame's subtraction. Tests of the form
		// (int)(frame*N) != (int)(priorFade*N) fire once whenever the countdown crosses a 1/N
		// boundary, about N times per second: with N 30, 0.70 to 0.68 gives 21 versus 20 and
		// fires.
		float priorFade = p.frame;
		p.loc += p.traj * frameTime;
		p.frame -= frameTime;
		// On expiry only the flame explosion does extra work; every other id is simply removed.
		if (p.frame <= 0) {
			#region switch: Particle aux number
			switch (p.aux) {
				case 26:  // flame explosion
					director.BlastMgr.SetBlast(p.loc, 1, 1);
					director.QuakeManager.SetQuake(1, p.loc);
					sfx.Sound.PlaySnd(sfx.Sound.sfxIdx, "blast2", p.loc, false, -1);
					// The list comes from particle type 24's own mapping for this aux and is used
					// for both the type 24 and type 74 spawns.
					int list = ParticleCatalog.particle[24].GetList(p.aux);
					Vector2 pushVal = new Vector2();
					if (p.owner > -1 && character.CharMgr.character[p.owner].exists) {
						// Face 0 gives -1 and face 1 gives +1, so the burst is pushed toward the
						// owner's facing.
						pushVal.X = character.CharMgr.character[p.owner].face - 0.5f;
						pushVal.X *= 2;
					}
					ParticleManager.AddParticle(list, 24, p.loc, new Vector2(), 1, 0, -1, p.aux, p.owner);
					float rayTraj = 1800;
					// 32 evenly spaced directions. Each gets a jittered spark at a random 500 to
					// 1500 plus 4000 times the push, and a ray at 1800 plus 2500 times the push
					// with random flags between 9 and 16.
					for (int i = 0; i < 32; i++) {
						float angle = i / 32f * 6.2831855f + hv.GetRandomFloat(-0.1f, 0.1f);
						ParticleManager.AddParticle(list, 74, p.loc,
							new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle)) * hv.GetRandomFloat(500, 1500) + (pushVal * 4000),
							1, angle + 3.1415927f, p.flags, p.aux, p.owner);
						angle = i / 32f * 6.2831855f;
						ParticleManager.AddParticle(list, 24, p.loc,
							new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle)) * rayTraj + (pushVal * 2500),
							1, angle + 3.1415927f, hv.GetRandomIntIncl(9, 16), p.aux, p.owner);
					}
					break;
			}
			#endregion
			p.exists = false;
		} else {
			#region switch: Particle aux number
			switch (p.aux) {
				case 34:  // Damaran coin flip-- rapid-fire orbs
				case 36:  // Elsinity hunger-- rapid-fire orbs
					// Each 1/30-second tick uses up one of the five bursts counted in face and
					// spawns two pairs of orbs, jittered up to 250 wide and 90 high.
					if ((int)(p.frame * 30) != (int)(priorFade * 30)) {
						p.face -= 1;
						sfx.Sound.PlaySnd(sfx.Sound.sfxIdx, "timesword", p.loc, false, -1);
						for (int i = 0; i < 2; i++) {
							ParticleManager.AddNormalParticle(24,
								p.loc + hv.GetRandomVec2(-250, 250, -90, 90), p.traj,
								0, 0, p.flags, p.aux, p.owner);
							int newPartI = ParticleManager.AddNormalParticle(74,
								p.loc + hv.GetRandomVec2(-250, 250, -90, 90), p.traj,
								0, 0, p.flags, p.aux, p.owner);
							if (newPartI > -1) {
								// The returned index is read from list 4, the list this code uses
								// with AddNormalParticle throughout.
								ParticleManager.particleList[4].particle[newPartI].face = 1;
							}
						}
					}
					if (p.face <= 0) {
						p.exists = false;
					}
					break;
				case 32:  // owl
					UpdateOwl(p, frameTime, priorFade);
					break;
				case 31:  // messiah
					UpdateMessiah(p, frameTime, priorFade);
					break;
				case 21:  // dark wraith
					UpdateDark(p, frameTime, priorFade);
					break;
				case 44:  // child of traitor
					UpdateTraitor(p, frameTime, priorFade);
					break;
				case 15:  // force explosion
					UpdateForce(p, frameTime, priorFade);
					break;
				case 6:  // time void
					UpdateTime(p, frameTime, priorFade);
					break;
				case 10:  // mech hag 3
					UpdateDemon(p, frameTime, priorFade);
					break;
				case 12:  // holy books
					UpdateBooks(p, frameTime, priorFade);
					break;
				case 28:  // time blades
					// A one-frame emitter: sixteen scattered blades are spawned and the parent is
					// removed in the same update.
					for (int i = 0; i < 16; i++) {
						ParticleManager.AddRefractParticle(31, p.loc,
							p.traj + hv.GetRandomVec2(-1, 1, -1, 1) * 500, 0, p.rotation, p.flags, p.aux, p.owner);
					}
					p.exists = false;
					break;
				case 26:  // flame explosion
					if (p.owner > -1 && character.CharMgr.character[p.owner].exists) {
						string animName = character.CharMgr.character[p.owner].anim.animName;
						// If the owner is hit, subdued or dying the effect is cancelled, though
						// its position is still updated this frame.
						if (animName == "hit" || animName == "subdued" || animName == "die") {
							p.exists = false;
						}
						// The explosion stays attached to the owner at the offset stored in traj
						// by Init.
						p.loc = character.CharMgr.character[p.owner].loc + p.traj;
					}
					break;
				case 20:  // mind blast
					UpdateMind(p, frameTime, priorFade);
					break;
				case 17:  // spectral twin star knives
					UpdateLight(p, frameTime, priorFade);
					break;
				case 8:  // fungus horror
					UpdateFungus(p, frameTime, priorFade);
					break;
				case 18:  // blood 3 shadows
					UpdateBlood(p, frameTime, priorFade);
					break;
				case 16:  // divine blast
					UpdateDivine(p, frameTime, priorFade);
					break;
				case 7:  // dying sparks
					// Sparks appear only while between 3 and 1 seconds remain, twice per second.
					if (p.frame < 3 && p.frame > 1) {
						if ((int)(p.frame * 2) != (int)(priorFade * 2)) {
							ParticleManager.AddNormalParticle(31,
								p.loc + hv.GetRandomVec2(-50, 50, -50, 50), hv.GetRandomVec2(-100, 100, -100, 100),
								0, 0, p.flags, p.aux, p.owner);
						}
					}
					break;
				case 19:  // blood 2 geyser
					// Aims at the AI owner's target when there is one, otherwise at the particle's
					// own spot.
					Vector2 target = p.loc;
					if (p.owner > -1 && character.CharMgr.character[p.owner].exists &&
						character.CharMgr.character[p.owner].charAI.active && character.CharMgr.character[p.owner].charAI.targetIdx > -1) {
						target = character.CharMgr.character[character.CharMgr.character[p.owner].charAI.targetIdx].loc;
					}
					for (int i = 0; i < 2; i++) {
						// (i - 0.5) * 1200 puts the two geysers 600 either side of the target,
						// snapped to the ground. Their direction (i - 0.5) * -1 is +0.5 for the
						// left one and -0.5 for the right, so both point inward. The flags
						// argument carries i.
						Vector2 loc = target + new Vector2((i - 0.5f) * 1200, -200);
						loc.Y = character.CharCols.GetGround(loc);
						int newPartI = ParticleManager.AddNormalParticle(31,
							loc, new Vector2((i - 0.5f) * -1, 0), 0, 0, i, p.aux, p.owner);
						if (newPartI > -1) {
							// Both geysers inherit the parent's full hit values because the parent
							// is removed in this same update.
							ParticleManager.particleList[4].particle[newPartI].AdoptHVals(p, 1);
						}
					}
					p.exists = false;
					break;
				case 13:  // air burst
					// The sound fires once when the countdown crosses 0.75. Gusts and small quakes
					// follow every tenth of a second until 0.25 remains.
					if (priorFade > 0.75f && p.frame <= 0.75f) {
						sfx.Sound.PlaySnd(sfx.Sound.sfxIdx, "windblast", p.loc, false, -1);
					}
					if (p.frame < 0.75f && p.frame > 0.25f) {
						if ((int)(priorFade * 10) != (int)(p.frame * 10)) {
							director.QuakeManager.SetQuake(0.5f, p.loc);
							ParticleManager.AddParticle(ParticleCatalog.particle[31].GetList(p.aux), 31,
								p.loc + hv.GetRandomVec2(-1, 1, -1, 1) * new Vector2(100, 200),
								new Vector2((p.traj.X < 0 ? -1 : 1) * 1000, hv.GetRandomFloat(300, 900)), 0, 0, p.flags, p.aux, p.owner);
						}
					}
					break;
				case 5:  // falling spike
					UpdateEarth(p, frameTime, priorFade);
					break;
				case 2:  // water geyser
					UpdateWater(p, frameTime, priorFade);
					break;
				case 3:  // spinning orb
				case 33:  // churn orb
					UpdateLit(p, frameTime, priorFade);
					break;
				case 4:  // time projectile
					// Hands off to a single type 34 additive particle carrying the same velocity
					// and angle, then removes itself.
					ParticleManager.AddAdditiveParticle(34, p.loc, p.traj, 0, p.rotation, 0, p.aux, p.owner);
					p.exists = false;
					break;
				case 14:  // floating ice shards
					UpdateIce(p, frameTime, priorFade);
					break;
				case 9:  // mech hag 1
				case 11:  // mech hag 2 fire
				case 25:  // mech hag 2 flesh
					UpdateMechHag(p, frameTime, priorFade);
					break;
			}
			#endregion
		}
		// UpdateMind advances frame on its own, so its countdown can reach zero here even though
		// the check above passed.
		if (p.frame <= 0) {
			p.exists = false;
		}
	}

	private void UpdateLit(Particle p, float frameTime, float priorFade) {
		// The orb spins by rDir. Every tenth of a second the angle and spin rate are re-rolled,
		// which makes it flicker.
		p.rotation += p.rDir * frameTime;
		if ((int)(priorFade * 10) != (int)(p.frame * 10)) {
			p.rotation = hv.GetRandomFloat(0, 6.2831855f);
			p.rDir = hv.GetRandomFloat(-2, 2);
		}
		// One burst when 0.1 seconds remain: three sparks, or five for the churn orb.
		if (priorFade > 0.1f && p.frame <= 0.1f) {
			sfx.Sound.PlaySnd(sfx.Sound.sfxIdx, "zexplode", p.loc, false, -1);
			int loops = 3;
			if (p.aux == 33)
				loops = 5;
			for (int i = 0; i < loops; i++) {
				ParticleManager.AddAdditiveParticle(31,
					p.loc, new Vector2(), 0, hv.GetRandomFloat(0, 6.2831855f), p.flags, p.aux, p.owner);
			}
		}
	}

	private void UpdateOwl(Particle p, float frameTime, float priorFade) {
		// Together with the move in Update, the owl travels at four times its traj.
		p.loc += p.traj * frameTime * 3;
		if ((int)(priorFade * 30) != (int)(p.frame * 30)) {
			// The trail is emitted 30 times a second. Its size follows the owl's remaining life,
			// jittered by 0.1, so later puffs are smaller.
			ParticleManager.AddAdditiveParticle(31,
				p.loc + hv.GetRandomVec2(-50, 50, -50, 50), p.traj * hv.GetRandomFloat(5, 60),
				p.frame + hv.GetRandomFloat(-0.1f, 0.1f), p.rotation, 0, p.aux, p.owner);
		}
	}

	private void UpdateMessiah(Particle p, float frameTime, float priorFade) {
		if ((int)(p.frame * 20) != (int)(priorFade * 20)) {
			// Children appear only in the first 0.7 seconds of the 2-second life, 20 per second.
			// Each stores the parent's ID in face.
			if (p.frame > 1.3f) {
				int newPartI = ParticleManager.AddNormalParticle(31,
					p.loc, new Vector2(), 1, hv.GetRandomFloat(0, 6.2831855f), p.flags, p.aux, p.owner);
				if (newPartI > -1) {
					ParticleManager.particleList[4].particle[newPartI].face = p.ID;
				}
			}
		}
		DespawnIfOwnerStaggered(p);
	}

	private void UpdateDark(Particle p, float frameTime, float priorFade) {
		if ((int)(priorFade * 25) != (int)(p.frame * 25)) {
			// The refraction trail is spawned 25 times a second and moves at up to a tenth of the
			// wraith's speed.
			ParticleManager.AddRefractParticle(32, p.loc,
				p.traj * hv.GetRandomFloat(0, 0.1f), p.size, p.rotation, p.flags, p.aux, p.owner);
		}
		// Sixty times a second a fan of 21 probes checks for hits at radius 410. Spread evenly
		// from -1 to +1 radian around rotation plus pi, it points along the direction of travel.
		if ((int)(priorFade * 60) != (int)(p.frame * 60)) {
			int collideRange = 10;
			int range = 410;
			for (int i = -collideRange; i <= collideRange; i++) {
				Vector2 loc = p.loc;
				float lineAngle = p.rotation + 3.1415927f + i / (float)collideRange;
				Vector2 targLoc = p.loc +
					new Vector2((float)Math.Cos(lineAngle), (float)Math.Sin(lineAngle)) * range;
				// The hit test reads p.loc, so the particle is moved to each probe point and then
				// restored.
				p.loc = targLoc;
				ProjectMage.hit.HitManager.CheckHit(p);
				p.loc = loc;
			}
		}
	}

	private void UpdateTraitor(Particle p, float frameTime, float priorFade) {
		if ((int)(priorFade * 25) != (int)(p.frame * 25)) {
			ParticleManager.AddAdditiveParticle(32, p.loc,
				p.traj * hv.GetRandomFloat(0, 0.1f), p.size, p.rotation, p.flags, p.aux, p.owner);
		}
		if ((int)(priorFade * 60) != (int)(p.frame * 60)) {
			int collideRange = 16;
			int range = 410;
			// Integer halving gives i from -8 to 8: 17 probes 0.1 radian apart, covering plus or
			// minus 0.8 radian at radius 410.
			for (int i = -collideRange / 2; i <= collideRange / 2; i++) {
				Vector2 loc = p.loc;
				float lineAngle = p.rotation + 3.1415927f + i / 10f;
				Vector2 targLoc = p.loc +
					new Vector2((float)Math.Cos(lineAngle), (float)Math.Sin(lineAngle)) * range;
				p.loc = targLoc;
				ProjectMage.hit.HitManager.CheckHit(p);
				p.loc = loc;
			}
		}
	}

	private void UpdateForce(Particle p, float frameTime, float priorFade) {
		// During the first 0.75 seconds of the 2-second life, 15 children per second are spawned
		// at a size equal to the remaining time. Each is tagged with the parent's ID and carries
		// 60 percent of its hit values.
		if (p.frame > 1.25f) {
			if ((int)(p.frame * 15) != (int)(priorFade * 15)) {
				int newPartI = ParticleManager.AddNormalParticle(31,
					p.loc, p.traj, p.frame, 0, p.flags, p.aux, p.owner);
				if (newPartI > -1) {
					ParticleManager.particleList[4].particle[newPartI].face = p.ID;
					ParticleManager.particleList[4].particle[newPartI].AdoptHVals(p, 0.6f);
				}
			}
		}
		// The blast, quake and sound fire once, when the countdown crosses 0.99.
		if (priorFade > 0.99f && p.frame <= 0.99f) {
			sfx.Sound.PlaySnd(sfx.Sound.sfxIdx, "forceexplode", p.loc, false, -1);
			director.QuakeManager.SetQuake(1, p.loc);
			director.BlastMgr.SetBlast(p.loc, 1, 1);
		}
	}

	private void UpdateTime(Particle p, float frameTime, float priorFade) {
		// The void sound repeats at each whole-second crossing while more than half a second
		// remains.
		if ((int)(p.frame) != (int)(priorFade) && p.frame > 0.5f) {
			sfx.Sound.PlaySnd(sfx.Sound.sfxIdx, "timevoid", p.loc, false, -1);
		}
		if (p.frame > 0.5f && p.frame < 2) {
			if ((int)(priorFade * 5) != (int)(p.frame * 5)) {
				sfx.Sound.PlaySnd(sfx.Sound.sfxIdx, "timesword", p.loc, false, -1);
				// banner is the unit vector of the rotation and (banner.Y, -banner.X) is
				// perpendicular to it, so blades scatter up to 80 to either side of the void's
				// axis.
				Vector2 banner = new Vector2((float)Math.Cos(p.rotation), (float)Math.Sin(p.rotation));
				int newPartI = ParticleManager.AddRefractParticle(31,
					p.loc + new Vector2(banner.Y, -banner.X) * hv.GetRandomFloat(-80, 80),
					new Vector2(), 1, p.rotation + hv.GetRandomFloat(-0.5f, 0.5f), p.flags, p.aux, p.owner);
				if (newPartI > -1) {
					ParticleManager.particleList[7].particle[newPartI].AdoptHVals(p, 1);
				}
			}
		}
	}

	private void UpdateLight(Particle p, float frameTime, float priorFade) {
		p.rotation += p.rDir * frameTime;
		// Active between 9 and 1 seconds remaining of the 10-second life; sounds play twice a
		// second.
		if (p.frame < 9 && p.frame > 1) {
			if ((int)(p.frame * 2) != (int)(priorFade * 2)) {
				sfx.Sound.PlaySnd(sfx.Sound.sfxIdx, "holylaser", p.loc, false, -1);
				sfx.Sound.PlaySnd(sfx.Sound.sfxIdx, "bassloop", p.loc, false, -1);
			}
			if ((int)(p.frame * 60) != (int)(priorFade * 60)) {
				for (int i = 0; i < 3; i++) {
					// The three knives sit 120 degrees apart at radius 200 and turn with rotation,
					// matching the positions Draw uses. Type 31 spawns at 60 per second and type
					// 32 at 30.
					float angle = p.rotation + (i / 3f) * 6.2831855f;
					Vector2 loc = p.loc + new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle)) * 200;
					ParticleManager.AddAdditiveParticle(31, loc, new Vector2(),
						0, 0, p.flags, p.aux, p.owner);
					if ((int)(p.frame * 30) != (int)(priorFade * 30)) {
						ParticleManager.AddAdditiveParticle(32, loc, new Vector2(),
							0, 0, p.flags, p.aux, p.owner);
					}
				}
			}
		}
	}

	private void UpdateBooks(Particle p, float frameTime, float priorFade) {
		// Books spawn 30 times a second while more than 0.7 seconds remain.
		if (p.frame > 0.7f && (int)(p.frame * 30) != (int)(priorFade * 30)) {
			float fac = 1;
			Vector2 loc = p.loc;
			if (p.owner > -1) {
				if (character.CharMgr.character[p.owner].playerIdx > -1) {
					// Player owners get half the spread. Books land 500 to 700 behind the owner's
					// facing (250 to 350 for players) and 100 to 1000 above the owner's feet.
					fac = 0.5f;
				}
				loc.Y = character.CharMgr.character[p.owner].loc.Y;
				if (character.CharMgr.character[p.owner].face == 1) {
					// right
					loc.X -= hv.GetRandomFloat(500, 700) * fac;
				} else {
					// left
					loc.X += hv.GetRandomFloat(500, 700) * fac;
				}
			}
			loc.Y -= hv.GetRandomFloat(100, 1000) * fac;
			int newPartI = ParticleManager.AddNormalParticle(27,
				loc, new Vector2(), 0,
				(p.traj.X > 0 ? 0 : 3.1415927f) + hv.GetRandomFloat(-0.1f, 0.1f), p.flags, p.aux, p.owner);
			if (newPartI > -1) {
				ParticleManager.particleList[4].particle[newPartI].AdoptHVals(p, 1);
			}
		}
	}

	private void UpdateDemon(Particle p, float frameTime, float priorFade) {
		// The same pattern as UpdateBooks but tighter: 100 to 400 behind the owner, using the
		// additive list 5 for the hit-value handoff.
		if (p.frame > 0.8f && (int)(p.frame * 30) != (int)(priorFade * 30)) {
			Vector2 loc = p.loc;
			if (p.owner > -1) {
				loc.Y = character.CharMgr.character[p.owner].loc.Y;
				if (character.CharMgr.character[p.owner].face == 1) {
					// right
					loc.X -= hv.GetRandomFloat(100, 400);
				} else {
					// left
					loc.X += hv.GetRandomFloat(100, 400);
				}
			}
			loc.Y -= hv.GetRandomFloat(300, 30);
			sfx.Sound.PlaySnd(sfx.Sound.sfxIdx, "spritehit", p.loc, false, -1);
			int newPartI = ParticleManager.AddAdditiveParticle(31,
				loc, new Vector2(), 0,
				(p.traj.X > 0 ? 0 : 3.1415927f) + hv.GetRandomFloat(-0.1f, 0.1f), p.flags, p.aux, p.owner);
			if (newPartI > -1) {
				ParticleManager.particleList[5].particle[newPartI].AdoptHVals(p, 1);
			}
		}
	}

	private void UpdateMind(Particle p, float frameTime, float priorFade) {
		// The heading is fixed once per call, so the probes do not turn during the substeps.
		Vector2 dir = new Vector2((float)Math.Cos(p.rotation), (float)Math.Sin(p.rotation));
		// Runs five substeps per frame. The first uses the move and countdown Update already
		// applied, and each later one moves and ages the blast by another frameTime, so mind blast
		// ages and travels five times as fast and its 2-second countdown lasts about 0.4 seconds.
		for (int i = 0; i < 5; i++) {
			// Size grows by frameTime on each substep, and probe distances grow with it.
			p.size += frameTime * 1;
			if (i > 0) {
				priorFade = p.frame;
				p.loc += p.traj * frameTime;
				p.frame -= frameTime;
			}
			if ((int)(p.frame * 20) != (int)(priorFade * 20)) {
				ParticleManager.AddRefractParticle(31,
					p.loc, p.traj * 0.1f, p.size, p.rotation, p.flags, p.aux, p.owner);
			}
			if ((int)(p.frame * 30) != (int)(priorFade * 30)) {
				const int collideSteps = 3;
				float fac = 1;
				// While more than 1.5 seconds remain, fac ramps from 0 to 1. For example, at 1.75
				// remaining fac is 0.5, which pulls each probe's X halfway back toward the owner.
				if (p.frame > 1.5f) {
					fac = (2 - p.frame) * 2;
				}
				for (int k = -collideSteps; k < (collideSteps + 1); k++) {
					// Seven probes from k = -3 to 3 lie 170 times size ahead along the heading and
					// are spaced 32 times size sideways.
					Vector2 targLoc = p.loc + dir * 170 * p.size + k * new Vector2(-dir.Y, dir.X) * p.size * 32;
					if (p.owner > -1 && character.CharMgr.character[p.owner].exists) {
						targLoc.X = character.CharMgr.character[p.owner].loc.X + (targLoc.X - character.CharMgr.character[p.owner].loc.X) * fac;
					}
					Vector2 loc = p.loc;
					p.loc = targLoc;
					ProjectMage.hit.HitManager.CheckHit(p);
					p.loc = loc;
				}
			}
		}
	}

	private void UpdateFungus(Particle p, float frameTime, float priorFade) {
		if (priorFade > 2 && p.frame <= 2) {
			sfx.Sound.PlaySnd(sfx.Sound.sfxIdx, "fungusswell", p.loc, false, -1);
		}
		if ((int)(p.frame * 30) != (int)(priorFade * 30)) {
			float size = 0;
			// The puff spread grows to 0.75 in the first quarter second, then by 0.2 per second,
			// ending near 1.3 at zero. Draw uses the same curve, so the two must stay in step.
			if (p.frame > 2.75f) {
				size = (3 - p.frame) * 3;
			} else {
				size = 0.75f + (2.75f - p.frame) * 0.2f;
			}
			ParticleManager.AddNormalParticle(32,
				p.loc + hv.GetRandomVec2(-48, 48, -48, 48) * size, new Vector2(),
				0, 0, p.flags, p.aux, p.owner);
		}
		// The detonation fires on the first update below 0.1 seconds and removes the particle, so
		// it happens only once.
		if (p.frame < 0.1f) {
			sfx.Sound.PlaySnd(sfx.Sound.sfxIdx, "boom", p.loc, false, -1);
			sfx.Sound.PlaySnd(sfx.Sound.sfxIdx, "fungusbomb", p.loc, false, -1);
			director.BlastMgr.SetBlast(p.loc, 1, 1);
			for (int i = 0; i < 4; i++) {
				ParticleManager.AddNormalParticle(71,
					p.loc, hv.GetRandomVec2(-100, 100, -500, -200) +
					new Vector2((i - 1.5f) * 600, 0), 0, 0, p.flags, p.aux, p.owner);
			}
			for (int i = 0; i < 24; i++) {
				float angle = hv.GetRandomFloat(0, 6.2831855f);
				ParticleManager.AddNormalParticle(73,
					p.loc, new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle)) * hv.GetRandomFloat(500, 1500),
					1, 0, p.flags, p.aux, p.owner);
			}
			p.exists = false;
		}
	}

	private void UpdateBlood(Particle p, float frameTime, float priorFade) {
		// frame*0.8 crosses a whole number at 3.75, 2.5 and 1.25 seconds remaining, so a 4-second
		// particle drops three shadows.
		if ((int)(p.frame * 0.8f) != (int)(priorFade * 0.8f)) {
			if (p.owner > -1 && character.CharMgr.character[p.owner].exists) {
				// AI owners drop shadows on their current target; other owners use the nearest
				// target found.
				if (character.CharMgr.character[p.owner].charAI.active) {
					if (character.CharMgr.character[p.owner].charAI.targetIdx > -1) {
						character.Character targ = character.CharMgr.character[character.CharMgr.character[p.owner].charAI.targetIdx];
						ParticleManager.AddNormalParticle(88,
							targ.loc + hv.GetRandomVec2(-200, 200, -800, -300), hv.GetRandomVec2(-2, 2, +1, +2),
							0, 0, p.flags, p.aux, p.owner);
					}
				} else {
					int target = FindNearestTarget(p);
					if (target > -1) {
						character.Character targ = character.CharMgr.character[target];
						ParticleManager.AddNormalParticle(88,
							targ.loc + hv.GetRandomVec2(-200, 200, -800, -300), hv.GetRandomVec2(-2, 2, +1, +2),
							0, 0, p.flags, p.aux, p.owner);
					}
				}
			}
		}
	}

	private void UpdateDivine(Particle p, float frameTime, float priorFade) {
		if (priorFade > 1.15f && p.frame <= 1.15f) {
			sfx.Sound.PlaySnd(sfx.Sound.sfxIdx, "swish", p.loc, false, -1);
			sfx.Sound.PlaySnd(sfx.Sound.sfxIdx, "holybolt", p.loc, false, -1);
		}
		if ((int)(priorFade * 30) != (int)(p.frame * 30)) {
			float rand = hv.GetRandomFloat(-1, 1);
			ParticleManager.AddAdditiveParticle(90,
				p.loc + new Vector2((float)Math.Cos(p.rotation), (float)Math.Sin(p.rotation)) * rand * 100 + hv.GetRandomVec2(-50, 50, -50, 50),
				new Vector2(), 0.1f, 0, p.flags, p.aux, p.owner);
		}
		// Three phases: a raised wind-up above 1.2 seconds, a fast swing from 1.2 to 1, then a
		// recovery. target is the angle the blade eases toward.
		float target = 0;
		if (p.frame > 1.2f) {
			target = 2.5f;
			p.traj.X = (p.face == 0 ? -50 : +50);
		} else if (p.frame > 1) {
			target = -4;
			p.traj.X = (p.face == 0 ? -300 : +300);
		} else {
			target = -2;
			p.traj.X = 10;
			p.traj.Y = -30;
		}
		target += hv.GetRandomFloat(-0.25f, 0.25f);
		if (p.face == 1) {
			// For face 1 the angle is mirrored about the vertical with pi minus target.
			target = 3.1415927f - target;
		}
		float add = target - p.rotation;
		// Rotation closes about four times its gap to the target per second, so it eases in rather
		// than snapping.
		p.rotation += add * frameTime * 4;
		// Hits are checked only during the swing window, while the previous countdown is between
		// 0.95 and 1.25, 60 times a second. The probe sits 85 units back along the rotation.
		if (priorFade < 1.25f && priorFade > 0.95f) {
			if ((int)(priorFade * 60) != (int)(p.frame * 60)) {
				Vector2 targPos = p.loc + new Vector2((float)Math.Cos(p.rotation), (float)Math.Sin(p.rotation)) * -85;
				ParticleManager.AddAdditiveParticle(90, targPos,
					new Vector2(), 1, 0, p.flags, p.aux, p.owner);
				Vector2 loc = p.loc;
				p.loc = targPos;
				ProjectMage.hit.HitManager.CheckHit(p);
				p.loc = loc;
			}
		}
	}

	private void UpdateEarth(Particle p, float frameTime, float priorFade) {
		// A second horizontal move, so the spike runs at twice its horizontal speed and not at all
		// vertically.
		p.loc.X += p.traj.X * frameTime;
		// When 0.15 seconds remain, the spike snaps to 100 behind its direction of travel from an
		// AI target and 100 above it.
		if (priorFade > 0.15f && p.frame <= 0.15f && p.owner > -1 && character.CharMgr.character[p.owner].exists) {
			character.Character owner = character.CharMgr.character[p.owner];
			if (owner.charAI.active && owner.charAI.targetIdx > -1) {
				character.Character targ = character.CharMgr.character[owner.charAI.targetIdx];
				p.loc = targ.loc + new Vector2(100 * (p.traj.X > 0 ? -1 : 1), -100);
			}
		}
		// The test point is raised 32 before the collision test. If that point collides the spike
		// is removed; otherwise it is put back on the ground.
		p.loc.Y -= 32;
		if (character.CharCols.TestCol(p.loc, true, 0)) {
			p.exists = false;
			return;
		} else {
			p.loc.Y = character.CharCols.GetGround(p.loc);
			if ((int)(p.frame * 30) != (int)(priorFade * 30)) {
				Vector2 incendLoc = p.loc + hv.GetRandomVec2(-30, 30, 0, 0);
				incendLoc.Y = character.CharCols.GetGround(incendLoc);
				if (hv.CoinToss(0.5f)) {
					sfx.Sound.PlaySnd(sfx.Sound.sfxIdx, "bomb", p.loc, false, -1);
				} else {
					sfx.Sound.PlaySnd(sfx.Sound.sfxIdx, "thud", p.loc, false, -1);
				}
				// Spikes spawned later lean further, since 0.25 minus the remaining time grows.
				// The lean is mirrored for leftward travel, and the flags argument carries the
				// direction as 0 or 1.
				float angle = 0.25f - p.frame;
				int newPartI = ParticleManager.AddNormalParticle(31,
					incendLoc, new Vector2(0, 0), 1.5f,
					(p.traj.X > 0 ? angle : -angle) * 1, p.traj.X < 0 ? 0 : 1, p.aux, p.owner);
				if (newPartI > -1) {
					ParticleManager.particleList[4].particle[newPartI].AdoptHVals(p, 1);
				}
			}
		}
	}

	private void UpdateWater(Particle p, float frameTime, float priorFade) {
		bool burst = false;
		if (p.owner > -1 && character.CharMgr.character[p.owner].exists) {
			Vector2 targ = new Vector2();
			character.Character owner = character.CharMgr.character[p.owner];
			if (owner.charAI.active && owner.charAI.targetIdx > -1) {
				character.Character target = character.CharMgr.character[owner.charAI.targetIdx];
				// Steering happens only during the first 0.6 of each second's fractional part.
				// Otherwise the desired velocity stays zero and the orb slows, giving a pulsing
				// chase.
				if (p.frame - (int)p.frame < 0.6f) {
					targ = target.loc - new Vector2(0, 40) - p.loc;
					targ.Normalize();
					targ *= 1000;
				}
				// LengthSquared below 10000 means within 100 units of a point 40 above the
				// target's feet.
				if ((target.loc - new Vector2(0, 40) - p.loc).LengthSquared() < 10000) {
					burst = true;
				}
			} else {
				if (p.frame - (int)p.frame < 0.6f) {
					// The nearest target is looked up once and cached in face. It is not refreshed
					// after that, even if it dies.
					if (p.face < 0) {
						p.face = FindNearestTarget(p);
					}
					int target = p.face;
					if (target > -1) {
						character.Character targChar = character.CharMgr.character[target];
						MonsterDef monster = MonsterCatalog.monsterDef[targChar.monsterIdx];
						Vector2 targetLoc = targChar.loc - new Vector2(0, monster.shadowHeight * 0.5f);
						targ = targetLoc - p.loc;
						targ.Normalize();
						targ *= 1000;
						if ((targetLoc - p.loc).LengthSquared() < 10000) {
							burst = true;
						}
					} else {
						// With no target the orb wanders toward a random velocity of up to 600 per
						// axis.
						targ = hv.GetRandomVec2(-1, 1, -1, 1) * 600;
					}
				}
			}
			// Velocity eases toward the desired one at a rate of 5 per second.
			p.traj += (targ - p.traj) * frameTime * 5;
		}
		// Bursts on reaching the target, on a collision, or in the last 0.1 seconds.
		if (burst || p.frame < 0.1f || character.CharCols.TestCol(p.loc, false, 0)) {
			director.BlastMgr.SetBlast(p.loc, 1, 0.5f);
			sfx.Sound.PlaySnd(sfx.Sound.sfxIdx, "splash", p.loc, false, -1);
			for (int i = 0; i < 24; i++) {
				float angle = hv.GetRandomFloat(0, 6.2831855f);
				Vector2 pushVal = new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle)) * hv.GetRandomFloat(1000, 1500);
				// The 24 droplets alternate between list 5 and list 7, and the size argument
				// alternates between 0 and 2. Each starts 7 percent of the way along its push.
				int newPartI = ParticleManager.AddParticle(i % 2 == 0 ? 5 : 7, 32,
					p.loc + pushVal * 0.07f, pushVal,
					i % 2 == 0 ? 0 : 2, angle, 0, p.aux, p.owner);
				if (newPartI > -1) {
					ParticleManager.particleList[i % 2 == 0 ? 5 : 7].particle[newPartI].AdoptHVals(p, 1);
				}
			}
			p.exists = false;
		}
	}

	private void UpdateMechHag(Particle p, float frameTime, float priorFade) {
		float accel = 500;
		// From the 5-second start, speed ramps from 500 and reaches the 2500 cap after 0.4
		// seconds: at 4.6 remaining, 500 + 0.4 * 5000 = 2500.
		accel += (5 - p.frame) * 5000;
		if (accel > 2500) {
			accel = 2500;
		}
		// Velocity is rebuilt from rotation every frame, so the missile flies straight along its
		// launch heading.
		p.traj = new Vector2((float)Math.Cos(p.rotation), (float)Math.Sin(p.rotation)) * accel;
		#region switch: Particle aux number
		switch (p.aux) {
			case 11:  // fire
				if ((int)(p.frame * 30) != (int)(priorFade * 30)) {
					ParticleManager.AddNormalParticle(32,
						p.loc + new Vector2((float)Math.Cos(p.rotation), (float)Math.Sin(p.rotation)) * -40,
						p.traj * 0.1f, 1, p.rotation, p.flags, p.aux, p.owner);
				}
				break;
			default:
				if ((int)(p.frame * 60) != (int)(priorFade * 60)) {
					ParticleManager.AddNormalParticle(32,
						p.loc + new Vector2((float)Math.Cos(p.rotation), (float)Math.Sin(p.rotation)) * -40,
						p.traj * 0.1f, 1, p.rotation, p.flags, p.aux, p.owner);
				}
				break;
		}
		#endregion
		// The collision test runs first, so on a wall hit CheckHit is skipped that frame.
		if (character.CharCols.TestCol(p.loc, false, 0) || ProjectMage.hit.HitManager.CheckHit(p)) {
			director.BlastMgr.SetBlast(p.loc, 1, 0.5f);
			sfx.Sound.PlaySnd(sfx.Sound.sfxIdx, "incendiary", p.loc, false, -1);
			// The explosion is moved back by one frame's motion so the effects start in open space
			// rather than inside the wall or target.
			p.loc -= p.traj * frameTime;
			for (int i = 0; i < 20; i++) {
				float angle = i / (16f) * 6.2831855f;
				ParticleManager.AddAdditiveParticle(24, p.loc, new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle)) * 1000,
					0, angle, p.flags, p.aux, p.owner);
			}
			for (int i = 0; i < 16; i++) {
				float angle = hv.GetRandomFloat(0, 6.2831855f);
				ParticleManager.AddNormalParticle(31,
					p.loc, new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle)) * hv.GetRandomFloat(500, 3000),
					0, angle, p.flags, p.aux, p.owner);
				angle = hv.GetRandomFloat(0, 6.2831855f);
				ParticleManager.AddBackNormalParticle(31,
					p.loc, new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle)) * hv.GetRandomFloat(500, 3000),
					0, angle, p.flags, p.aux, p.owner);
				angle = hv.GetRandomFloat(0, 6.2831855f);
				int list = ParticleCatalog.particle[14].GetList(p.aux);
				ParticleManager.particleList[list].AddParticle(14,
					p.loc, new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle)) * hv.GetRandomFloat(500, 3500),
					1, 0, 0, p.aux, p.owner);
			}
			p.exists = false;
		}
	}

	private void UpdateIce(Particle p, float frameTime, float priorFade) {
		p.rotation += p.rDir * frameTime;
		if ((int)(priorFade * 12) != (int)(p.frame * 12)) {
			ParticleManager.AddAdditiveParticle(32, p.loc, new Vector2(),
				hv.GetRandomFloat(0.5f, 1), 0, 0, p.aux, p.owner);
		}
		// After the first second, shards fall at 1700 with a random sideways drift of up to 300,
		// three times a second, each carrying a quarter of the parent's hit values.
		if (p.frame < 9) {
			if ((int)(priorFade * 3) != (int)(p.frame * 3)) {
				Vector2 pushVal = hv.GetRandomVec2(-300, 300, 1700, 1700);
				int newPartI = ParticleManager.AddAdditiveParticle(31, p.loc, pushVal,
					0, Trig.GetAngle(pushVal, new Vector2()), 0, p.aux, p.owner);
				if (newPartI > -1) {
					ParticleManager.particleList[5].particle[newPartI].AdoptHVals(p, 0.25f);
				}
				sfx.Sound.PlaySnd(sfx.Sound.sfxIdx, "ice2", p.loc, false, -1);
			}
			character.Character owner = character.CharMgr.character[p.owner];
			if (owner.charAI.active && owner.charAI.targetIdx > -1) {
				// The horizontal gap to the target is clamped to plus or minus 250 and used as the
				// desired horizontal speed, approached at 15 per second.
				float accel = (character.CharMgr.character[owner.charAI.targetIdx].loc.X - p.loc.X);
				if (accel > 250) {
					accel = 250;
				}
				if (accel < -250) {
					accel = -250;
				}
				p.traj.X += (accel - p.traj.X) * 15 * frameTime;
			} else if (owner.playerIdx > -1) {
				int target = FindNearestTarget(p);
				if (target > -1) {
					float accel = (character.CharMgr.character[target].loc.X - p.loc.X);
					if (accel > 250) {
						accel = 250;
					}
					if (accel < -250) {
						accel = -250;
					}
					p.traj.X += (accel - p.traj.X) * 15 * frameTime;
				}
			}
		}
		// Vertical speed from spawn lasts only the first two seconds, after which the shards
		// hover.
		if (p.frame < 8) {
			p.traj.Y = 0;
		}
	}
	#endregion

	public override void Draw(Particle p, float brite) {
		// Sizes are scaled by depth layer 0, and loc is converted to screen space.
		float size = ScrollManager.cannedDepth[0] * p.size;
		Vector2 loc = ScrollManager.GetScreenLoc(p.loc, 0);
		float widthFac = 1;
		float heightFac = 1;
		float alpha = 1;
		float red = 1;
		float green = 1;
		float blue = 1;
		float angle = p.rotation;
		float glowRed = 0;
		float glowDepth = 0;
		#region switch: Particle aux number
		switch (p.aux) {
			// Unlisted ids draw nothing from here and rely on their spawned children for visuals.
			default:
				return;
			case 31:
				if (p.frame > 0.5f) {
					// Fades in from 2 to 0.5 seconds remaining, reaching full at 0.5, then fades
					// out to zero, at half strength overall.
					alpha = (2 - p.frame) / 1.5f;
				} else {
					alpha = p.frame / 0.5f;
				}
				red = 1;
				green = 0.75f;
				blue = 0.5f;
				alpha *= 0.5f;
				widthFac *= 2;
				heightFac *= 2;
				break;
			case 21:  // dark wraith
				// p.flags is the sprite cell for the final Draw call, so cases assign their image
				// through it. The change persists on the particle.
				p.flags = 94;
				size *= 2.75f;
				// A 1-second life fades in over the first tenth and out over the last tenth.
				if (p.frame > 0.9f) {
					alpha = (1 - p.frame) * 10;
				}
				if (p.frame < 0.1f) {
					alpha = (p.frame) * 10;
				}
				break;
			case 44:  // child of traitor
				p.flags = 94;
				size *= 2.5f;
				if (p.frame > 0.9f) {
					alpha = (1 - p.frame) * 10;
				}
				if (p.frame < 0.1f) {
					alpha = (p.frame) * 10;
				}
				red = 0.5f;
				green = 0.8f;
				blue = 1;
				break;
			case 11:  // mech hag 2 fire
				p.flags = 0;
				// An extra sprite stretched to 10 by 0.5 at half alpha adds a streak, and glowRed
				// makes a glow at the end.
				texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(loc, p.flags, new Vector2(10, 0.5f) * size, 0,
					red, green, blue, alpha * 0.5f, 0.65005004f);
				glowRed = 1;
				glowDepth = 1;
				break;
			case 15:  // force explosion
				if (p.frame > 0.6f) {
					for (int i = 0; i < 4; i++) {
						float fac = 1;
						// Layers fade in between 2 and 1.5 seconds remaining and out between 0.8
						// and 0.6. Each spins at its own rate.
						if (p.frame > 1.5f) {
							fac = (2 - p.frame) * 2;
						}
						if (p.frame < 0.8f) {
							fac = (p.frame - 0.6f) * 5;
						}
						texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(loc,
							9 + i % 8,
							ScrollManager.cannedDepth[0] * new Vector2(1, 1) * size * 3,
							p.rotation + p.frame * (1 + i * 0.7f), 0.5f, 0.6f, 0.7f, fac * 0.1f, 0.65005004f);
					}
				}
				return;
			case 6:  // time void
				// The size is forced to 1 while drawing, which also changes the value Update sees.
				p.size = 1;
				float alphaFactor = 1;
				if (p.frame > 2.75f) {
					alphaFactor = (3 - p.frame) * 4;
				} else if (p.frame < 0.25f) {
					alphaFactor = (p.frame) * 4;
				}
				for (int i = 0; i < 4; i++) {
					// priorFade is reused here as each ring's phase. Rings are offset by a quarter
					// cycle, shrink as phase grows, and have alpha peaking at phase 0.5. For
					// example, frame 2.3 and i 1 give phase 0.55, scale 0.45 * 7 and alpha 1.8.
					float priorFade = (i) / 4f;
					priorFade += p.frame;
					priorFade -= (int)priorFade;
					texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(loc,
						9 + i % 8,
						new Vector2(widthFac * 0.5f, heightFac) * size * (1 - priorFade) * 7,
						p.rotation, 0.5f, green, blue, ((priorFade > 0.5f ? 1 - priorFade : priorFade) * 4) * alphaFactor, 0.65005004f);
				}
				// The sprite 38 banner shows from 2.5 to 0.25 seconds remaining, with half-second
				// fades at each end.
				if (p.frame < 2.5f && p.frame > 0.25f) {
					alpha = 1;
					if (p.frame > 2) {
						alpha = (2.5f - p.frame) * 2;
					} else if (p.frame < 0.75f) {
						alpha = (p.frame - 0.25f) * 2;
					}
					texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(loc,
						38,
						new Vector2(widthFac * 2, heightFac * 0.3f),
						p.rotation, 0, green, blue, alpha, 0.65005004f);
				}
				return;
			case 26:  // flame explosion
				float mainBright = 1;
				if (p.frame > 1) {
					mainBright = (1.5f - p.frame) * 2;
				}
				for (int i = 0; i < 20; i++) {
					// Each flame has its own looping phase, which sets both its distance out (up
					// to 300) and a fade at each end of the cycle.
					float priorFade = i * 0.1f + p.frame;
					priorFade -= (int)priorFade;
					alpha = 1;
					if (priorFade > 0.8f) {
						alpha = (1 - priorFade) * 5;
					}
					if (priorFade < 0.2f) {
						alpha = (priorFade) * 5;
					}
					// The angle maps i * 2 onto a half circle between pi/2 and 3pi/2, the
					// negative-X side. For example, i 3 gives about 4.57 radians. It is turned by
					// pi when the owner faces 1.
					angle = i * 2;
					angle /= 6.2831855f;
					angle -= (int)angle;
					angle /= 2;
					angle += 0.25f;
					angle *= 6.2831855f;
					if (p.owner > -1 && character.CharMgr.character[p.owner].exists && character.CharMgr.character[p.owner].face == 1) {
						angle += 3.1415927f;
					}
					int imgI = 9 + i % 8;
					texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc + new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle)) * priorFade * 300, 0), imgI,
						ScrollManager.cannedDepth[0] * new Vector2(3, 1), angle,
						0.68f, 0.68f, 0.68f, alpha * mainBright * 1, 0.65005004f);
				}
				return;
			case 20:  // mind blast
				return;
			case 17:  // spectral twin star knives
				// Fades in over the first second and out over the last.
				if (p.frame > 9) {
					alpha = 10 - p.frame;
				}
				if (p.frame < 1) {
					alpha = p.frame;
				}
				for (int i = 0; i < 3; i++) {
					angle = p.rotation + (i / 3f) * 6.2831855f;
					Vector2 particleLoc = p.loc + new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle)) * 200;
					Vector2 iLoc = ScrollManager.GetScreenLoc(particleLoc, 0);
					// Four overlapping tinted copies, three of them with one colour channel
					// halved, counter-rotate with the remaining time.
					for (int j = 0; j < 4; j++) {
						float iAlpha = 1;
						blue = iAlpha;
						green = iAlpha;
						red = iAlpha;
						if (j == 0) {
							red = 0.5f;
						}
						if (j == 1) {
							green = 0.5f;
						}
						if (j == 2) {
							blue = 0.5f;
						}
						texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(iLoc,
							i == 3 ? 0 : 9 + i,
							new Vector2(1, 1) * size,
							(j - 0.5f) * p.frame * p.rDir, red, green, blue, alpha, 0.65005004f);
					}
					// Draw spawns a refraction particle per knife on each call, sized by the same
					// fade curve doubled.
					ParticleManager.AddBackRefractParticle(39,
						particleLoc, new Vector2(),
						(p.frame > 9 ? 10 - p.frame : p.frame > 1 ? 1 : p.frame) * 2, 0,
						0, p.aux, p.owner);
				}
				p.flags = 0;
				// Falls through to the shared draw as a faint quarter-alpha halo at five times
				// scale.
				alpha *= 0.25f;
				widthFac = 5;
				heightFac = 5;
				break;
			case 9:  // mech hag 1
				p.flags = 146;
				angle += 3.1415927f;
				break;
			case 25:  // mech hag 2 flesh
				// The sprite cycles every twentieth of a second through cells 103, 104, 105, 105.
				switch ((int)(p.frame * 20) % 4) {
					default: p.flags = 103; break;
					case 1: p.flags = 104; break;
					case 2: p.flags = 105; break;
					case 3: p.flags = 105; break;
				}
				size *= 1.5f;
				red = 0.1f;
				green = 1;
				blue = 0.1f;
				// Rightward missiles use the flipped sprite and return. Others are rotated by pi
				// in the shared draw.
				if (p.traj.X > 0) {
					texturesheet.Textures.tex[ParticleManager.spritesTexIdx].DrawFlipped(ScrollManager.GetScreenLoc(p.loc, 0), p.flags,
						size * new Vector2(widthFac, heightFac), angle, red, green, blue, alpha);
					return;
				} else {
					angle += 3.1415927f;
				}  // flip horizontal
				break;
			case 8:  // fungus horror
				float fungusSize = 0;
				if (p.frame > 2.75f) {
					fungusSize = (3 - p.frame) * 3;
				} else {
					fungusSize = 0.75f + (2.75f - p.frame) * 0.2f;
				}
				// The size jitters 1 percent, and rotation is overwritten with a tremble that
				// grows in the last second before the burst.
				fungusSize *= hv.GetRandomFloat(0.99f, 1.01f);
				p.rotation = hv.GetRandomFloat(-0.01f, 0.01f);
				if (p.frame < 1) {
					fungusSize += hv.GetRandomFloat(0, 0.1f);
					p.rotation = hv.GetRandomFloat(-0.1f, 0.1f);
				}
				green = 0.9f;
				blue = 0.8f;
				size *= fungusSize;
				break;
			case 16:  // divine blast
				green *= 0.9f;
				blue *= 0.5f;
				// Fades in between 2 and 1.5 seconds remaining and out below 1 second.
				if (p.frame > 1.5f) {
					alpha *= (2 - p.frame) * 2;
				}
				if (p.frame < 1) {
					alpha *= p.frame;
				}
				// Shakes by up to 10 during the same strike window UpdateDivine uses for its hit
				// probe.
				if (p.frame > 0.95f && p.frame <= 1.25f) {
					loc = ScrollManager.GetScreenLoc(p.loc + hv.GetRandomVec2(-1, 1, -1, 1) * 10, 0);
				}
				break;
			case 7:  // dying sparks
				// A 4-second life fades in over the first second and out over the last, drawn
				// black.
				if (p.frame > 3) {
					alpha = 4 - p.frame;
				}
				if (p.frame < 1) {
					alpha = p.frame;
				}
				red = 0;
				green = 0;
				blue = 0;
				for (int i = 0; i < 2; i++) {
					texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(loc, 107 + i,
						hv.GetRandomVec2(1, 2, 1, 2), hv.GetRandomFloat(0, 6.2831855f),
						red, green, blue, alpha, 0.65005004f);
				}
				for (int i = 0; i < 3; i++) {
					texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(loc, 63 + i, new Vector2(widthFac, heightFac) * 2,
						p.frame * (i * 0.5f + 2),
						red, green, blue, alpha * 0.5f, 0.65005004f);
				}
				break;
			case 13:  // air burst
				// A 1-second life with quarter-second fades at each end. Four layers
				// counter-rotate at 12 radians per second of countdown.
				if (p.frame > 0.75f) {
					alpha = (1 - p.frame) * 4;
				}
				if (p.frame < 0.25f) {
					alpha = (p.frame) * 4;
				}
				for (int i = 0; i < 4; i++) {
					texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(loc, 9 + i,
						new Vector2(1, 1) * (2.5f + i * 0.5f),
						(i - 1.5f) * p.frame * 12,
						0.8f, 0.8f, 0.8f, alpha * 0.5f, 0.65005004f);
				}
				break;
			case 5:  // falling spike
			case 10:  // mech hag 3
			case 18:  // blood 3 shadows
			case 19:  // blood 2 geyser
			case 32:  // owl
				return;
			case 2:  // water geyser
				// Grows in over the first 0.2 seconds: (5 - frame) * 5 goes from 0 at 5 to 1 at
				// 4.8.
				if (p.frame > 4.8f) {
					size *= (5 - p.frame) * 5;
				}
				red = 0.5f;
				green = 0.5f;
				blue = 0.5f;
				widthFac = (float)Math.Cos(p.frame * 6) * 0.05f + 0.95f;
				heightFac = (float)Math.Sin(p.frame * 6) * 0.05f + 0.95f;
				widthFac *= hv.GetRandomFloat(0.99f, 1.01f);
				heightFac *= hv.GetRandomFloat(0.99f, 1.01f);
				alpha = 0.8f;
				p.flags = 66;
				// A refraction particle is added on every draw call, sized by the remaining time.
				ParticleManager.AddRefractParticle(31, p.loc,
					new Vector2(), p.frame, 0,
					0, p.aux, p.owner);
				break;
			case 3:  // spinning orb
			case 33:  // churn orb
				red = 1;
				green = 1;
				blue = 0.25f;
				if (p.aux == 33) {
					red = 0.5f;
					green = 0.6f;
					blue = 1;
				}
				// The core shrinks to nothing over the last 0.1 seconds.
				texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(loc, hv.GetRandomIntIncl(46, 48),
					new Vector2(widthFac, 0.5f) * size * (p.frame < 0.1f ? p.frame * 10 : 1), p.rotation,
					red, green, blue, alpha, 0.65005004f);
				float glowFac = 1;
				// The glow swells from 1 to 2 between 0.15 and 0.1 seconds remaining, then shrinks
				// to zero. Both formulas give 2 at 0.1, so there is no jump.
				if (p.frame >= 0.1f && p.frame < 0.15f) {
					glowFac += (0.15f - p.frame) * 20;
				}
				if (p.frame < 0.1f) {
					glowFac = p.frame * 20;
				}
				size *= glowFac;
				texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(loc, hv.GetRandomIntIncl(43, 45),
					new Vector2(widthFac, heightFac) * size, hv.GetRandomFloat(0, 6.2831855f),
					red, green, blue, alpha, 0.65005004f);
				break;
			case 14:  // floating ice shards
				for (int i = 0; i < 4; i++) {
					widthFac = (float)Math.Cos(i * 2 + p.frame * 4) * 0.05f + 0.8f;
					// Height grows from 0 to 1 over the first half second. Width shrinks over the
					// last half second.
					if (p.frame > 9.5f) {
						heightFac = (10 - p.frame) * 2;
					}
					if (p.frame < 0.5f) {
						widthFac *= p.frame / 0.5f;
					}
					texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(loc,
						40 + i % 3,
						new Vector2(widthFac, heightFac) * size,
						i == 0 ? p.rotation : p.frame * (i - 0.5f) + i,
						1, 1, 1, alpha, 0.65005004f);
				}
				break;
			case 4:  // time projectile
			case 12:  // holy books
			case 22:  // miss
			case 23:  // pulsejet show thruster
			case 24:  // magic flame explosion
			case 27:  // miss duplicate
			case 28:  // time scimitars
			case 29:  // miss second
			case 30:  // maelstrom channel
			case 34:  // damaran coin flip
			case 35:  // maelstrom affixed
			case 36:  // Elsinity hunger
			case 37:  // moons child
			case 38:
			case 39:  // maelstrom erupt
			case 40:  // damaran hysteria
			case 41:  // miss rain
			case 42:  // miss first
			case 43:
				return;
		}
		#endregion
		// Only the mech hag fire sets glowRed, so only it adds a glow.
		if (glowRed > 0) {
			gamestate.GameSessionMgr.gameSession.mapMgr.glowMgr.Add(0, loc,
				glowRed, glowRed, glowRed, ScrollManager.cannedDepth[0] * glowDepth, 0);
		}
		texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(loc, p.flags, new Vector2(widthFac, heightFac) * size, angle,
			red, green, blue, alpha, 0.65005004f);
	}

	/// <summary>
	/// Picks which particle list an aux is stored in: 7 for the listed refraction-style effects, 4
	/// for the second group and 5 for all others, including unlisted ids.
	/// </summary>
	public override int GetList(int elem) {
		switch (elem) {
			case 6:  // time void
			case 20:  // mind blast
			case 21:  // dark wraith
				return 7;
			case 5:  // falling spike
			case 7:  // dying sparks
			case 8:  // fungus horror
			case 9:  // mech hag 1
			case 13:  // air burst
			case 15:  // force explosion
			case 19:  // blood 2 geyser
			case 26:  // flame explosion
				return 4;
		}
		return 5;
	}

}
