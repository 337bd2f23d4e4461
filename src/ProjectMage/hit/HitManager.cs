/*
 * Resolves every hit that a damaging particle lands on a character: it finds targets, decides
 * block and parry, computes and applies elemental damage and debuffs, and drives the hit, death
 * and knockback reactions. Init must run first, because CheckHit and every later step use the
 * static hitPoint, hitGore and hVals objects it creates. The usual path is CheckHit, then
 * ConnectHit per target, then TestBlock, ProcessBlock, CalculateAndDealDamage and ProcessHit, with
 * ProcessHit in turn calling BigHit or DoDeath. hVals is a single shared buffer for one hit's six
 * damage types. It is refilled and scaled inside CalculateAndDealDamage and read again by
 * ShowDamage. Many branches check whether the attacker or target is a local player or whether this
 * machine is the host, so that each effect is applied on one machine and announced to the others
 * through NetworkEvents.
 */
#region USING

using System;
using System.Linq;

using Common;
using Bestiary.monsters;
using Cyrira.character.def;
using ProjectMage.character;
using ProjectMage.character.def;
using ProjectMage.particles;
using ProjectMage.gamestate;
using ProjectMage.gamestate.mage;
using ProjectMage.player;
using ProjectMage.Monsters;
using ProjectMage.map.arena;
using ProjectMage.hud;
using ProjectMage.sfx;

#endregion

namespace ProjectMage.hit
{
	/// <summary>
	/// Static class-style holder; nothing here is per instance, so all callers share the same
	/// buffers and random generator.
	/// </summary>
	public class HitManager
	{
		/// <summary>
		/// Squared distance for the coarse range test in CheckHit, which compares against
		/// LengthSquared so no square root is needed; a target farther than about 2236 units is
		/// never tested against the particle's hit shape.
		/// </summary>
		private const int SQUARED_LIM = 5000000;

		/// <summary>
		/// Block results, ordered so that any value above BLOCK_NONE means the hit met a guard of
		/// some kind; ConnectHit relies on that with "block &gt; BLOCK_NONE".
		/// </summary>
		public const int BLOCK_NONE = 0;
		public const int BLOCK_BLOCK = 1;
		public const int BLOCK_BIG_BLOCK = 2;
		public const int BLOCK_MID_PARRY = 3;
		public const int BLOCK_PARRY = 4;
		public const int BLOCK_BREAK = 5;

		/// <summary>
		/// Indices into hVals, one per damage type; TOTAL_HVALS must match the count and the array
		/// size made in Init.
		/// </summary>
		public const int HVAL_PHYS = 0;
		public const int HVAL_FIRE = 1;
		public const int HVAL_COLD = 2;
		public const int HVAL_POISON = 3;
		public const int HVAL_LIGHT = 4;
		public const int HVAL_DARK = 5;

		public const int TOTAL_HVALS = 6;

		/// <summary>
		/// Performs the exact point-in-character test once a target passes the range and filtering
		/// checks in CheckHit.
		/// </summary>
		private static HitPoint hitPoint;
		public static HitGore hitGore;

		private static Rand Rand = new Rand();

		/// <summary>
		/// Scratch damage values for the hit currently being resolved, indexed by the HVAL_
		/// constants; overwritten on every CalculateAndDealDamage call.
		/// </summary>
		public static float[] hVals;

		/// <summary>
		/// Big-hit kinds returned by the particle catalog; BigHit maps each non-zero kind to a
		/// launch trajectory, and GetPoiseAtkVal doubles poise for BLAST through UPPER only.
		/// </summary>
		public const int BIG_HIT_NONE = 0;
		public const int BIG_HIT_BLAST = 1;
		public const int BIG_HIT_SLAM = 2;
		public const int BIG_HIT_UPPER = 3;
		public const int BIG_HIT_EXPLOSION = 4;
		public const int BIG_HIT_KNOCKBACK = 5;

		/// <summary>
		/// Multipliers on blocked poise that turn it into stamina loss in ProcessBlock: a plain
		/// block costs far more stamina than a parry.
		/// </summary>
		private const float BLOCKING_POISE_DMG_FAC = 2.0f;
		private const float MID_PARRY_POISE_DMG_FAC = 0.3f;
		private const float PARRY_POISE_DMG_FAC = 0.15f;

		/// <summary>
		/// Must be called before any hit is processed; it allocates the shared helpers and the
		/// hVals buffer.
		/// </summary>
		public static void Init()
		{
			hitPoint = new HitPoint();
			hitGore = new HitGore();
			hVals = new float[TOTAL_HVALS];
		}

		public static void MakeSpatter(Vector2 loc, Vector2 traj, int owner, Character targ)
		{
			hitGore.MakeSpatter(loc, traj, owner, targ);
		}

		/// <summary>
		/// Tests one particle against every active character and connects each qualifying hit;
		/// returns true if at least one character was hit. The smash manager gets the particle
		/// first, regardless of what characters it hits.
		/// </summary>
		public static bool CheckHit(Particle p)
		{
			bool col = false;

			GameSessionMgr.gameSession.mapMgr.smashMgr.CheckHit(p);

			// A negative owner index means the particle has no owning character; owner-based
			// filters below are then skipped and any target counts as hostile.
			Character owner = p.owner > -1 ? CharMgr.character[p.owner] : null;
			for (int j = 0; j < CharMgr.activeChars.total; j++) {
				int i = CharMgr.activeChars.list[j];
				Character targ = CharMgr.character[i];
				if (targ.exists) {

					// Cheap squared-distance cull before the costlier filtering and point test.
					if ((p.loc - targ.loc).LengthSquared() < SQUARED_LIM) {
						bool check = true;

						// Targets whose monster def has type 4 are never hit. ConnectHit also
						// skips aggro switching when the attacker's def has that type.
						if (MonsterCatalog.monsterDef[targ.monsterIdx].type == 4) {
							check = false;
						}

						if (check && owner != null) {
							// A melee swing records each character it has hit in
							// owner.update.hitSwipeIdx (see ConnectHit), so one swing hits a given
							// target once; other particles instead respect the target's
							// etherealFrame unless the particle type opts out.
							if (ParticleCatalog.particle[p.type].IsMeleeHitTest()) {
								for (int x = 0; x < owner.update.hitSwipeCount; x++) {
									if (owner.update.hitSwipeIdx[x] == i) {
										check = false;
									}
								}
							}
							else if (targ.etherealFrame > 0 && !ParticleCatalog.particle[p.type].IgnoreEtherealFrame(p)) {
								check = false;
							}

							if (owner.ID == i) {
								check = false;
							}
						}

						// A boss that belongs to an arena can only be hit while that arena is the
						// active one.
						if (targ.boss) {
							int arenaIdx = GameSessionMgr.gameSession.mapMgr.arenas.GetArenaIdx(targ);
							if (arenaIdx > -1) {
								if (GameSessionMgr.gameSession.mapMgr.arenas.active != arenaIdx) {
									check = false;
								}
							}
						}

						// Player targets are immune while warping, in dialog, with menu screen 53
						// open, or during an unlock message.
						if (targ.playerIdx > -1) {
							Player plr = targ.GetPlayer();
							if (plr != null) {
								if (targ.warp.warpFrame > 0 || plr.dialog.active || plr.menu.GetLevelByScreen(53).IsActive() ||
										GameSessionMgr.gameSession.bigGameMessage.messageState.messageType == BigGameMessage.MessageType.Unlock) {
									check = false;
								}

								// Limits how long a juggled player can keep being hit: the cut-off
								// starts at 0.75 and drops by 0.025 per point of armor poise,
								// floored at 0.25. Armor poise 10 gives 0.5; armor poise 20 or
								// more gives 0.25.
								if (targ.script.juggleFrame > 0) {
									float juggleFrameLim = 0.75f;
									juggleFrameLim -= plr.equipment.GetArmorPoise() * 0.025f;
									if (juggleFrameLim < 0.25f) {
										juggleFrameLim = 0.25f;
									}

									if (targ.script.juggleFrame > juggleFrameLim) {
										check = false;
									}
								}
							}
						}

						// Ethereal characters and anyone taking part in a grab, as grabber or
						// grabbed, cannot be hit.
						if (check && !targ.ethereal && targ.grabbedByExe < 0 && targ.grabbingExe < 0 && targ.grabAnchor < 0 && targ.grabSatellite < 0) {
							if (owner == null || owner.charAI.GetHostile(targ)) {
								if (hitPoint.CheckPoint(targ, p)) {
									bool postCheck = false;
									// postCheck is set only when ConnectHit turns the hit into a
									// grab; the loop then stops so the grab particle affects one
									// target.
									ConnectHit(owner, targ, p, i, ref postCheck);
									col = true;
									if (postCheck) {
										return col;
									}
								}
							}
						}
					}
				}
			}

			return col;
		}

		/// <summary>
		/// Turns the target toward the attacker unless buff 22 is active, the same buff that makes
		/// TestBlock report every hit as blocked.
		/// </summary>
		public static void FaceAttacker(Character owner, Character targ, Vector2 traj, Particle p)
		{
			if (targ.buffs.buff[22].duration > 0) {
				return;
			}

			targ.face = GetFaceAttackerFace(owner, targ, traj, p);
		}

		/// <summary>
		/// Picks the facing value (0 or 1) that points the target at the hit's source. Priority:
		/// the particle's trajectory when the particle type asks for it, else the opposite of the
		/// owner's facing, else the passed trajectory. A positive X trajectory gives 0.
		/// </summary>
		private static int GetFaceAttackerFace(Character owner, Character targ, Vector2 traj, Particle p)
		{
			if (p != null && ParticleCatalog.particle[p.type].SetHitFaceFromTraj(p)) {
				return p.traj.X > 0 ? 0 : 1;
			}
			else if (owner != null) {
				return 1 - owner.face;
			}
			else {
				return traj.X > 0 ? 0 : 1;
			}
		}

		/// <summary>
		/// Applies one confirmed hit to one target, in a fixed order: aggro, invulnerability
		/// window, grab attempt, block test and block effects, rage and camera for local attackers,
		/// damage, hit reaction, and last the unblocked gore. The grab flag is returned through
		/// grab so CheckHit can stop scanning.
		/// </summary>
		private static void ConnectHit(Character owner, Character targ, Particle p, int i, ref bool grab)
		{
			if (owner != null) {
				if (ParticleCatalog.particle[p.type].IsMeleeHitTest()) {
					// Registers the target for this swing so CheckHit will not hit it again with
					// the same melee attack.
					owner.update.AddHitSwipe(i);
				}

				// Makes an AI target switch its target to the attacker, at most once per
				// aggroSwitchFrame window (random 3 to 5). It also forces alert state 2 and moves
				// jobs 0, 1, 2 and 4 into job 3 for a random 5 to 9.
				if (targ.charAI.active && MonsterCatalog.monsterDef[owner.monsterIdx].type != 4 && targ.charAI.aggroSwitchFrame <= 0) {
					MonsterDef targDef = MonsterCatalog.monsterDef[targ.monsterIdx];
					if (!targDef.gameMonster.beamBuff) {
						targ.charAI.aggroSwitchFrame = Rand.GetRandomFloat(3, 5);
						targ.charAI.targetIdx = owner.ID;
						if (targ.charAI.alertState != 2) {
							targ.charAI.alertState = 2;
						}

						switch (targ.charAI.job.job) {
							case 0:
							case 1:
							case 2:
							case 4:
								targ.charAI.job.job = 3;
								targ.charAI.job.jobFrame = Rand.GetRandomFloat(5, 9);
								break;
						}
					}
				}
			}

			// The particle decides how long the target stays unhittable; CheckHit skips non-melee
			// hits while this is above zero.
			targ.etherealFrame = ParticleCatalog.particle[p.type].GetHitEtherealFrame(p);

			if (targ.buffs.buff[20].duration > 1) {
				targ.buffs.buff[20].duration = 1;
			}

			// Flag 37 marks a grab attempt; a successful grab deals no damage and skips block and
			// hit processing entirely.
			if (p.flags == 37 && CheckGrab(owner, targ)) {
				grab = true;
				return;
			}

			float poiseAtk = GetPoiseAtkVal(p);
			int block = TestBlock(p, owner, targ, ref poiseAtk);
			// Block side effects are processed on the attacker's machine: for monster or
			// owner-less hits and for local-player attackers, not for remote-player attackers.
			if (owner == null || owner.playerIdx < 0 || PlayerMgr.player[owner.playerIdx].isLocal) {
				ProcessBlock(owner, targ, poiseAtk, block, p);
			}

			// When either side is a remote player, the local machine only plays the shield sound;
			// facing and push-back come through the network. A local-player attacker whose hit was
			// blocked by a remote player reports that block.
			if (block > BLOCK_NONE) {
				bool parryDamage = owner != null && owner.playerIdx > -1 && PlayerMgr.player[owner.playerIdx].isLocal;
				bool ownerNetParry = owner != null && owner.playerIdx >= 0 && !PlayerMgr.player[owner.playerIdx].isLocal;
				bool targNetParry = targ.playerIdx >= 0 && !PlayerMgr.player[targ.playerIdx].isLocal;

				ParticleCatalog.particle[p.type].MakeGore(p, targ, hitGore, block);

				if (!ownerNetParry && !targNetParry) {
					FaceAttacker(owner, targ, p.traj, p);
					Block(owner, targ, p.traj, p.loc, block);
				}
				else {
					if (targNetParry && parryDamage) {
						NetworkEvents.OnCharacterBlockedPlayer(targ.ID, owner.playerIdx, p.loc, p.traj, poiseAtk, block);
					}

					bool isPlayer = targ.IsLocalPlayer();
					int deviceIdx = -1;
					if (isPlayer) {
						deviceIdx = targ.GetPlayer().inputProfile.gamepadIdx;
					}
					Sound.PlaySnd(Sound.sfxIdx, "shield", p.loc, isPlayer, deviceIdx);
				}
			}

			// A local player's landed hit records itself as the target's last hitter, which
			// DoDeath uses to choose the downed state. It also resets rage recharge to 1 plus
			// charm 8 and shakes that player's camera.
			if (owner != null && owner.playerIdx > -1 && PlayerMgr.player[owner.playerIdx].isLocal) {
				targ.lastHitBy = owner.ID;

				owner.rageRecharge = 1.0f;

				Player player = PlayerMgr.player[owner.playerIdx];
				owner.rageRecharge += player.equipment.GetCharmVal(8);

				player.camMgr.quake.SetQuake(0.2f, p.loc);
			}

			CalculateAndDealDamage(p, owner, targ, block);

			// Hit reactions run only where both the attacker side and the target side are local or
			// non-player.
			if (owner == null || owner.playerIdx < 0 || PlayerMgr.player[owner.playerIdx].isLocal) {
				if (targ.playerIdx < 0 || PlayerMgr.player[targ.playerIdx].isLocal) {
					ProcessHit(owner, targ, p, ParticleCatalog.particle[p.type].GetBigHit(p), poiseAtk, block);
				}
			}

			// Unblocked gore is made after damage and reactions; blocked gore was already made
			// above with the block value.
			if (block == BLOCK_NONE) {
				ParticleCatalog.particle[p.type].MakeGore(p, targ, hitGore, BLOCK_NONE);
			}
		}

		/// <summary>
		/// Overload for hits with no particle, such as network-driven ones; the passed trajectory
		/// stands in for the particle's.
		/// </summary>
		public static void ProcessHit(Character owner, Character targ, Vector2 traj, int bigHit, float poiseAtk, int block)
		{
			ProcessHit(owner, targ, null, traj, bigHit, poiseAtk, block);
		}

		public static void ProcessHit(Character owner, Character targ, Particle p, int bigHit, float poiseAtk, int block)
		{
			ProcessHit(owner, targ, p, p.traj, bigHit, poiseAtk, block);
		}

		/// <summary>
		/// Applies the physical reaction to a hit whose damage has already been dealt: rumble,
		/// poise loss and knockback, then death handling when hp is at or below zero, or a hit
		/// animation and big hit when poise breaks.
		/// </summary>
		public static void ProcessHit(Character owner, Character targ, Particle p, Vector2 traj, int bigHit, float poiseAtk, int block)
		{
			bool grappling = targ.update.grappleFrame > 0;

			GameMonster targGM = MonsterCatalog.monsterDef[targ.monsterIdx].gameMonster;


			if (targ.playerIdx > -1) {
				Player p1 = targ.GetPlayer();
				if (p1.isLocal) {
					float multVib = 1.0f;
					// Rumble strength for a local player target: unblocked 0.5 (1.0 on a big hit),
					// parry 0.4 (0.8 on a big hit), mid parry 0.7, any other block 1.0. It is then
					// scaled by 0.35, so a plain unblocked hit rumbles at 0.175.
					switch (block) {
						case BLOCK_NONE:
							if (bigHit == BIG_HIT_NONE) {
								multVib = 0.5f;
							}
							else {
								multVib = 1.0f;
							}
							break;
						case BLOCK_PARRY:
							if (bigHit == BIG_HIT_NONE) {
								multVib = 0.4f;
							}
							else {
								multVib = 0.8f;
							}
							break;
						case BLOCK_MID_PARRY:
							multVib = 0.7f;
							break;
					}

					p1.vibration.SetVibration(0.35f * multVib, targ.loc + new Vector2(0, -50));
				}
			}

			if (block == BLOCK_NONE) {
				// Poise reaching zero turns the target and pushes it 300 units away from the
				// attacker; otherwise the target only tilts by 0.2 radians away from the hit.
				targ.poise -= poiseAtk;
				if (targ.poise <= 0) {
					FaceAttacker(owner, targ, traj, p);

					float xTraj = 300;
					if (owner != null) {
						// The push starts from the attacker's facing and is flipped if it would
						// point back toward the attacker. A target at X 500 hit by an owner at X
						// 400 ends with +300 whichever way the owner faces.
						targ.traj.X = (owner.face == 1 ? 1 : -1) * xTraj;
						if ((targ.loc.X > owner.loc.X && targ.traj.X < 0) || (targ.loc.X < owner.loc.X && targ.traj.X > 0)) {
							targ.traj.X = -targ.traj.X;
						}
					}
					else {
						targ.traj.X = (traj.X > 0 ? 1 : -1) * xTraj;
					}

					// In state 2 the push is mirrored into hoverTraj as well.
					if (targ.state == 2) {
						targ.hoverTraj.X = targ.traj.X;
					}
				}
				else {
					targ.draw.hitRot = 0.2f;
					if (GetFaceAttackerFace(owner, targ, traj, p) == 1) {
						targ.draw.hitRot = -targ.draw.hitRot;
					}
				}

				targ.hitFrame = 1;
			}

			// A mimic still in its "chest" animation only plays "chesthit" and skips both death
			// and stagger handling.
			if (targGM.mimic && targ.anim.animName == "chest") {
				targ.anim.SetAnim("chesthit", true);
			}
			else if (targ.hp <= 0) {
				// Pending hits from this character are cleared so it cannot keep attacking once it
				// drops.
				ParticleManager.RemoveCharHits(targ.ID);

				targ.update.airJuggleFrame = 0;
				targGM.PlayVox(6, targ.loc, targ);

				// Monsters with a big death tier, and mages or devourable monsters, do not die
				// here. In state 0 they enter their special animation once, with slow time 0.25 on
				// both sides, and hp is reset to 10% of max; in other states hp is held at 1 until
				// they reach the ground state.
				if (targGM.dieTierBig) {
					if (targ.state == 0) {
						if (targ.anim.animName != "dietierbig") {
							targ.anim.SetAnim("dietierbig");
							owner.update.slowTime = targ.update.slowTime = 0.25f;
						}
						targ.hp = targGM.GetMaxHP(targ) * 0.1f;
					}
					else {
						targ.hp = 1;
					}
				}
				else if (targGM.mage || targGM.devourable) {

					if (targ.state == 0) {
						if (targ.anim.animName != "subdued") {
							targ.anim.SetAnim("subdued");
							owner.update.slowTime = targ.update.slowTime = 0.25f;

							if (GameSessionMgr.gameSession.currentArea == 1 && targ.boss && PlayerMgr.GetNamedMageKills() <= 0) {
								GameSessionMgr.gameSession.gameSessionTutorial.PushGameTutorial(10);
							}
						}
						targ.hp = targGM.GetMaxHP(targ) * 0.1f;
					}
					else {
						targ.hp = 1;
					}
				}
				else {
					// Ordinary deaths die here and can still be launched by the big hit.
					DoDeath(targ, owner);

					BigHit(p, traj, owner, targ, bigHit);
				}
			}
			else {
				if (block == BLOCK_NONE) {
					// A poise break refills poise to its maximum, so the next stagger needs a full
					// poise bar of damage again.
					if (targ.poise <= 0 && !targ.warp.active) {
						ParticleManager.RemoveCharHits(targ.ID);

						targ.poise = targGM.GetMaxPoise(targ);

						targGM.PlayVox(5, targ.loc, targ);

						// Characters that are "subdued" or whose AI runs job 7 keep their
						// animation through a poise break.
						if (targ.anim.animName != "subdued" && !(targ.charAI.active && targ.charAI.job.job == 7)) {

							if (targ.state == 2) {
								targ.anim.SetAnim("hoverhit");
							}

							// On the host, the tree heart picks its animation from hp in sixths.
							// At 40 of 100 hp the stage is 2; if that is below grappleThresh, the
							// threshold drops by one and "hitheart" plays, so each sixth triggers
							// once.
							if (targGM.treeHeart && NetworkMgr.Instance.IsHost()) {
								int heartStage = (int)((targ.hp / targGM.GetMaxHP(targ)) * 6f);
								if (targ.anim.animName == "heart") {
									targ.anim.SetAnim("hearthit");
								}
								else if (heartStage < targ.update.grappleThresh) {
									--targ.update.grappleThresh;
									targ.anim.SetAnim("hitheart");
								}
								else {
									targ.anim.SetAnim("hit");
								}
							}
							else {
								targ.anim.SetAnim("hit", true);
							}

							// Airborne states 1 and 5 use an air hit animation; state 5 is also
							// interrupted on its zipline.
							if (targ.state == 1 || targ.state == 5) {
								if (targ.state == 5) {
									targ.zipline.Interrupt();
								}

								// A grappling target is stopped. If it sits inside collision, it
								// is moved to the first of 16 evenly spaced points toward its
								// grapple point that is free, and stays put if none is.
								if (grappling) {
									targ.traj = new Vector2();
									if (CharCols.TestCol(targ.loc, false)) {
										for (int i = 0; i < 16; i++) {
											Vector2 p2 = targ.loc + (targ.update.grapplePoint - targ.loc) * ((float)i / 16f);
											if (!CharCols.TestCol(p2, false)) {
												targ.loc = p2;
												break;
											}
										}
									}
								}

								if (targ.anim.CheckAnim("fhit") > -1) {
									targ.anim.SetAnim("fhit", true);
								}
								else {
									targ.anim.SetAnim("jlift", true);
								}

								// A floating player's ground-free hit on a living airborne target
								// starts a shared 0.5 air-juggle window centred between them; a
								// grounded attacker cancels any window on both.
								if (owner != null && targ.hp > 0 && owner.playerIdx > -1 && owner.state == 1 && owner.floating && bigHit == BIG_HIT_NONE) {
									owner.update.airJuggleFrame = 0.5f;
									owner.update.airJuggleVec = (targ.loc + owner.loc) / 2;

									targ.update.airJuggleFrame = owner.update.airJuggleFrame;
									targ.update.airJuggleVec = owner.update.airJuggleVec;
								}

								if (owner != null && !owner.floating) {
									owner.update.airJuggleFrame = 0;
									targ.update.airJuggleFrame = 0;
								}
							}

							// State 4 is converted to airborne state 1 with zero velocity, and
							// noladderFrame is set for 0.25.
							if (targ.state == 4) {
								targ.anim.SetAnim("fhit", true);
								targ.update.noladderFrame = 0.25f;
								targ.state = 1;
								targ.traj = new Vector2();
							}

							BigHit(p, traj, owner, targ, bigHit);

							// On the host, grapple-capable monsters hit by a player trigger a
							// grapple stun when hp falls into a lower quarter than grappleThresh.
							// At 30 of 100 hp the stage is 1, so a threshold of 2 triggers it and
							// drops to 1.
							if (NetworkMgr.Instance.IsHost() && targGM.canGrappleAtk && owner.playerIdx > -1 && !targ.warp.active && ((int)((targ.hp / targGM.GetMaxHP(targ)) * 4f) < targ.update.grappleThresh)) {
								TriggerGrappleFrame(targ);
							}
						}
					}
					else if (targ.playerIdx > -1 && targGM.GetIdleOrRunning(targ)) {
						targ.anim.SetAnim("lhit");
					}
				}
			}
		}

		/// <summary>
		/// Plays the stun sounds, spends one grapple threshold step and sets a 3-unit stun; the
		/// network event lets other machines mirror it.
		/// </summary>
		public static void TriggerGrappleFrame(Character targ)
		{
			Sound.PlaySnd(Sound.sfxIdx, "thunder", targ.loc, false, -1);
			Sound.PlaySnd(Sound.sfxIdx, "blast", targ.loc, false, -1);
			--targ.update.grappleThresh;
			targ.update.grappleStunFrame = 3f;

			NetworkEvents.OnTriggerGrappleFrame(targ);
		}

		/// <summary>
		/// Puts a character into its dying state and reports the death. falling chooses fall
		/// animations, debuff is the damage-over-time source passed on to the log and telemetry,
		/// setAnim false leaves the animation alone, and forceDowned always uses "downed". An intro
		/// boss with an "introdie" animation is revived to 1 hp instead, and no death bomb or
		/// minion cleanup happens for it.
		/// </summary>
		public static void DoDeath(Character targ, Character killer, bool falling = false, int debuff = -1, bool setAnim = true, bool forceDowned = false)
		{
			// A non-mage boss kill slows time by 2.0 for the boss, every active local player and
			// every other boss of the active arena; the arena index and boss indices are
			// range-checked first.
			if (targ.boss && !targ.IsMage()) {
				Sound.PlaySnd(Sound.sfxIdx, "bosskill", targ.loc, false, -1);

				targ.update.slowTime = 2.0f;

				targ.death.glowingDeath = true;

				for (int i = 0; i < PlayerMgr.player.Length; i++) {
					if (PlayerMgr.player[i].active && PlayerMgr.player[i].isLocal) {
						PlayerMgr.player[i].GetCharacter().update.slowTime = 2.0f;
					}
				}

				if (GameSessionMgr.gameSession.mapMgr.arenas != null && GameSessionMgr.gameSession.mapMgr.arenas.active > -1
					&& GameSessionMgr.gameSession.mapMgr.arenas.active < GameSessionMgr.gameSession.mapMgr.arenas.arena.Count) {

					MapArena arena = GameSessionMgr.gameSession.mapMgr.arenas.arena[GameSessionMgr.gameSession.mapMgr.arenas.active];
					if (arena.boss != null) {
						for (int i = 0; i < arena.boss.Count; i++) {
							if (arena.boss[i] >= 0 && arena.boss[i] < CharMgr.character.Length) {
								Character b = CharMgr.character[arena.boss[i]];
								if (b.ID != targ.ID) {
									b.update.slowTime = 2.0f;
								}
							}
						}
					}
				}
			}

			bool downed = false;
			if (setAnim) {
				if (targ.state == 4) {
					targ.state = 1;
					targ.traj = new Vector2();
				}

				// Fall deaths try "jfall", then "jlift", then "die".
				if (falling) {
					if (targ.anim.CheckAnim("jfall") > -1) {
						targ.anim.SetAnim("jfall");
					}
					else if (targ.anim.CheckAnim("jlift") > -1) {
						targ.anim.SetAnim("jlift");
					}
					else {
						targ.anim.SetAnim("die");
					}
				}
				else {
					if (targ.state == 2) {
						targ.anim.SetAnim("hoverdie");
					}

					if (targ.state == 1 && targ.anim.CheckAnim("jlift") > -1) {
						targ.anim.SetAnim("jlift");
					}
					else {
						if (!ColosseumMgr.IsActive) {
							// A player goes "downed" rather than dead outside the colosseum when
							// forced to, or outside PvP when last hit by an active player
							// character and not already downed.
							if (forceDowned || (targ.playerIdx > -1 && !GameSessionMgr.gameSession.pvpMode && targ.anim.animName != "downed" &&
										targ.lastHitBy > -1 && CharMgr.character[targ.lastHitBy].IsPlayer() && CharMgr.character[targ.lastHitBy].GetPlayer().active)) {
								targ.anim.SetAnim("downed");

								downed = true;
							}
							else {
								targ.anim.SetAnim("die");
							}
						}
						else {
							targ.anim.SetAnim("die");
						}
					}
				}
			}

			Sound.PlaySnd(Sound.sfxIdx, "sand", targ.loc, false, -1);

			// Making the character ethereal stops CheckHit from hitting it again while it dies.
			targ.ethereal = true;
			targ.dyingFrame = 1;


			// A local player reports its own death; the host reports deaths of non-players.
			if (targ.IsLocalPlayer()) {
				NetworkEvents.OnPlayerDeath(PlayerMgr.player[targ.playerIdx], killer, falling, downed);
				if (killer != null && killer.playerIdx >= 0) {
					ColosseumMgr.OnPlayerKill(PlayerMgr.player[killer.playerIdx], PlayerMgr.player[targ.playerIdx]);
				}
			}
			else if (NetworkMgr.Instance.IsHost() && !targ.IsPlayer()) {
				NetworkEvents.OnCharacterDeath(targ, killer, falling);
			}

			Telemetry.Instance.OnCharacterDeath(targ, killer, falling, debuff);

			if (targ.IsPlayer()) {
				if (killer != null) {
					targ.GetPlayer().bestiary.AddDeath(killer);
				}

				GameConsole.WriteLine("Player death " + targ.ID + (killer != null ? " killer " + killer.ID : "") +
						(falling ? " falling " : "") + (debuff > -1 ? " DoT " + debuff : ""));
			}
			else {
				// Kill credit goes to the local players only if a local player hit this character;
				// localPlayerHit is set in CalculateAndDealDamage.
				if (targ.localPlayerHit) {
					PlayerMgr.GetMainPlayer().bestiary.AddKill(targ);
					if (PlayerMgr.IsLocalCoopMode()) {
						PlayerMgr.GetLocalCoopPlayer().bestiary.AddKill(targ);
					}
				}

				GameConsole.WriteLine("Char slain " + targ.ID);
			}

			if (IntroManager.active && targ.boss && targ.anim.CheckAnim("introdie") > -1) {
				IntroManager.GiveBossGifts();
				targ.anim.SetAnim("introdie");
				targ.death.glowingDeath = false;
				targ.dyingFrame = 0;
				targ.hp = 1;
				return;
			}
			else {
				MakeDeathBomb(targ);
			}

			// A boss death also marks its spawned non-boss monsters and tree ghosts as dying and
			// counts them as global kills, skipping any already dying.
			if (targ.boss) {
				for (int i = 0; i < CharMgr.activeChars.total; i++) {
					Character c = CharMgr.character[CharMgr.activeChars.list[i]];
					MonsterDef cDef = MonsterCatalog.monsterDef[c.monsterIdx];
					if (c.playerIdx < 0 && !c.boss && (c.bossSpawn > 0 || cDef.gameMonster.treeGhost)) {
						if (c.dyingFrame < 1) {
							PlayerBestiary.AddGlobalKill(c);
							c.dyingFrame = 1;
						}
					}
				}
			}
		}

		/// <summary>
		/// Tries to attach a player target to the owner as a grab; returns true only when the
		/// owner's character def has the grab animation for its current state. State 0 uses "grab";
		/// states 1 and 3 use "fgrab" and force the target into state 1. The two sides are linked
		/// through grabSatellite and grabAnchor, and CheckHit skips characters with either set.
		/// </summary>
		private static bool CheckGrab(Character owner, Character targ)
		{
			if (owner != null) {
				MonsterDef ownerDef = MonsterCatalog.monsterDef[owner.monsterIdx];
				CharDef grabChar = CharDefMgr.charDefList[ownerDef.gameMonster.defIdx];

				if (targ.playerIdx < 0) {
					return false;
				}

				if (owner.grabSatellite > -1) {
					return false;
				}

				switch (owner.state) {
					case 1:
					case 3:
						if (grabChar.GetHasAnimation("fgrab")) {
							owner.anim.SetAnim("fgrab");

							// A grabDist of 0 snaps the target onto the owner's position; the
							// target is turned to face the owner.
							if (owner.grabDist == 0) {
								targ.loc = owner.loc;
							}
							targ.face = 1 - owner.face;
							targ.state = 1;
							owner.grabSatellite = targ.ID;
							targ.grabAnchor = owner.ID;
							owner.grabLockImAnchor = true;

							owner.anim.SetAnim("fgrab", true);
							return true;
						}
						break;
					case 0:
						if (grabChar.GetHasAnimation("grab")) {
							owner.anim.SetAnim("grab");

							if (owner.grabDist == 0) {
								targ.loc = owner.loc;
							}
							targ.face = 1 - owner.face;
							targ.state = 0;
							owner.grabSatellite = targ.ID;
							targ.grabAnchor = owner.ID;
							owner.grabLockImAnchor = true;

							owner.anim.SetAnim("grab", true);
							return true;
						}
						break;
				}
			}

			return false;
		}

		/// <summary>
		/// Works out the total damage of one hit from the shared hVals buffer, applies element
		/// debuffs, and then either subtracts hp locally or sends a damage event. Steps run in
		/// order and each one scales hVals further, so moving a step changes the result. isDot
		/// keeps a local attacker's damage-over-time from being sent as a new network damage event.
		/// </summary>
		public static void CalculateAndDealDamage(Particle p, Character owner, Character targ, int block, bool isDot = false)
		{
			int bludgeon = ParticleCatalog.particle[p.type].GetBludgeon(p);
			float bludgeonSlowTime = HitGore.GetBludgeonSlowTime(bludgeon);

			// Unblocked hits freeze the attacker for the bludgeon slow time and extend the
			// target's slow time to at least that value.
			if (block == BLOCK_NONE) {
				if (owner != null) {
					owner.update.slowTime = bludgeonSlowTime;
				}
				if (bludgeonSlowTime > targ.update.slowTime) {
					targ.update.slowTime = bludgeonSlowTime;
				}
			}

			PopulateHVals(p);
			// A player's particle may carry its own damage values, which replace the first
			// p.hVals.Length entries.
			if (owner != null && owner.playerIdx > -1 && p.hasHVals) {
				for (int i = 0; i < p.hVals.Length; i++) {
					hVals[i] = p.hVals[i];
				}
			}

			if (owner != null && owner.playerIdx > -1) {
				switch (p.type) {
					case 2:
						switch (p.flags) {
							case 0:
							case 53:
							case 54:
							case 100:
								Player player = owner.GetPlayer();

								int count = 0;
								string ownerAnim = owner.anim.animName;
								// Riposte and grapple attacks by a player ignore weapon damage: a
								// total of level × 0.6 + 10 is split evenly across the damage
								// types already above zero. At level 20 that is 22; with two types
								// each gets 11. A grapple attack triples the total unless
								// grappleFrame is above 1.3, giving 66 and so 33 each.
								switch (ownerAnim) {
									case "riposte":
										for (int i = 0; i < hVals.Length; i++) {
											if (hVals[i] > 0) {
												count++;
											}
										}

										if (count > 0) {
											float newDamageTotal = player.stats.level * 0.6f + 10;

											for (int i = 0; i < hVals.Length; i++) {
												if (hVals[i] > 0) {
													hVals[i] = newDamageTotal / count;
												}
											}
										}
										break;
									case "grappleatk":
										for (int i = 0; i < hVals.Length; i++) {
											if (hVals[i] > 0) {
												count++;
											}
										}

										if (count > 0) {
											float newDamageTotal = player.stats.level * 0.6f + 10;

											if (owner != null && owner.update.grappleFrame > 1.3f) {
												newDamageTotal *= 1;
											}
											else {
												newDamageTotal *= 3;
											}

											for (int i = 0; i < hVals.Length; i++) {
												if (hVals[i] > 0) {
													hVals[i] = newDamageTotal / count;
												}
											}
										}
										break;
								}
								break;
						}
						break;
				}
			}

			// A mage's attacks deal double damage to ordinary monsters, meaning targets that are
			// not players, bosses or mages.
			if (owner != null && owner.mageIdx > -1 && targ.mageIdx < 0 && !targ.boss && targ.playerIdx < 0) {
				for (int i = 0; i < hVals.Length; i++) {
					hVals[i] *= 2;
				}
			}

			// Monster attacks on players grow with network allies: ×1.15 with one ally, ×1.2 with
			// two or more.
			if (owner != null && owner.playerIdx < 0 && targ.playerIdx > -1) {
				int allyCount = NetworkMgr.Instance.GetAllyCount();
				if (allyCount > 0) {
					float multiply = 1.15f;
					if (allyCount > 1) {
						multiply = 1.2f;
					}
					for (int i = 0; i < TOTAL_HVALS; i++) {
						hVals[i] *= multiply;
					}
				}
			}

			if (owner != null && owner.playerIdx > -1) {
				if (targ.boss || targ.mageIdx > -1) {
					float adjust = ParticleCatalog.particle[p.type].GetBossDamageAdjuster(p);
					if (adjust != 1) {
						for (int i = 0; i < TOTAL_HVALS; i++) {
							hVals[i] *= adjust;
						}
					}
				}
			}

			// Parries remove all damage (blockDamage 1); ordinary blocks and breaks remove the
			// share that the target's monster def gives.
			float blockDamage = 0;
			bool isParry = false;
			switch (block) {
				case BLOCK_PARRY:
				case BLOCK_MID_PARRY:
					blockDamage = 1;
					isParry = true;
					break;
				case BLOCK_BLOCK:
				case BLOCK_BIG_BLOCK:
				case BLOCK_BREAK:
					blockDamage = MonsterCatalog.monsterDef[targ.monsterIdx].gameMonster.GetBlockDamage(targ);
					break;
				default:
					break;
			}

			if (owner != null) {
				// The owner's damage factor scales melee only, and only when it is positive.
				if (owner.dmgFac > 0) {
					if (ParticleCatalog.particle[p.type].IsMeleeHitTest()) {
						for (int t = 0; t < hVals.Length; t++) {
							hVals[t] *= owner.dmgFac;
						}
					}
				}

				if (targ != null && owner.playerIdx > -1) {
					Player ownerP = owner.GetPlayer();
					
					MonsterDef targDef = MonsterCatalog.monsterDef[targ.monsterIdx];
					
					// Player artifacts add percentage bonuses by target kind, and the bonuses add
					// up. Artifact 6 at 10 and artifact 8 at 15 against an undead boss give ×1.25.
					float mult = 1;
					if (targDef.gameMonster.undead) {
						mult += ownerP.equipment.GetArtifactVal(6) * 0.01f;
					}

					if (targ.boss) {
						mult += ownerP.equipment.GetArtifactVal(8) * 0.01f;
					}

					if (targ.mageIdx > -1) {
						mult += ownerP.equipment.GetArtifactVal(4) * 0.01f;
					}

					if (targ.minionParentIdx > -1) {
						mult += ownerP.equipment.GetArtifactVal(5) * 0.01f;
					}

					if (targ.playerIdx > -1) {
						mult += ownerP.equipment.GetArtifactVal(12) * 0.01f;
					}

					if (targDef.gameMonster.mob) {
						mult += ownerP.equipment.GetArtifactVal(7) * 0.01f;
					}

					if (targDef.gameMonster.hazeBurnt) {
						mult += ownerP.equipment.GetArtifactVal(9) * 0.01f;
					}

					if (mult > 1) {
						for (int i = 0; i < TOTAL_HVALS; i++) {
							hVals[i] *= mult;
						}
					}
				}
			}

			float total = 0;

			bool isOwnerMe = owner != null ? owner.IsPlayer() : false;
			bool isOwnerLocal = isOwnerMe ? PlayerMgr.player[owner.playerIdx].isLocal : false;

			// dealDamage is true on exactly one machine per hit: a local-player attacker's own
			// machine, or for monster attacks the target player's machine or the host for
			// non-player targets. Debuffs are applied only there and then sent on.
			bool dealDamage = isOwnerLocal || (!isOwnerMe && (targ.IsLocalPlayer() || (NetworkMgr.Instance.IsHost() && !targ.IsPlayer())));

			float procFac = 0;
			bool altProc = false;
			if (owner != null) {
				if (owner.procFac > 0) {
					procFac = owner.procFac;
				}

				if (owner.altProc) {
					altProc = true;
				}

				// Owner-level proc settings come first, a ranged proc sets the factor to 1, and a
				// proc particle overrides both.
				if (GetRangedProc(p)) {
					procFac = 1.0f;
				}
			}

			if (ParticleCatalog.particle[p.type].IsProc(p)) {
				procFac = ParticleCatalog.particle[p.type].GetProcFac(p);
				altProc = ParticleCatalog.particle[p.type].GetAltProc(p);
			}

			float defFactor = 1;
			if (targ != null && targ.playerIdx > -1) {
				Player targP = targ.GetPlayer();
				// Player defence artifact 16 cuts incoming damage by its value in percent, so 20
				// leaves a factor of 0.8.
				defFactor *= 1 - targP.equipment.GetArtifactVal(16) * 0.01f;
			}

			for (int dmgType = 0; dmgType < TOTAL_HVALS; dmgType++) {
				float damage = GetAdjustedDamage(hVals[dmgType], dmgType, targ);
				damage *= defFactor;

				float totalPlusVamp = damage;
				float vampFac = 0;

				// Owner-stat type 32 attacks take ×1.5 from buff 5 and ×1.5 from buff 7, ×2.25
				// together; buff 7 also sets a 0.5 vampire factor. The first active buff among 24,
				// 25, 26, 28 and 27 also places a matching debuff worth half the damage.
				if (owner != null && ParticleCatalog.particle[p.type].UseOwnerStats(p) == 32) {
					if (owner.buffs.buff[5].duration > 0) {
						damage *= 1.5f;
						totalPlusVamp *= 1.5f;
					}

					if (owner.buffs.buff[7].duration > 0) {
						damage *= 1.5f;
						totalPlusVamp *= 1.5f;

						vampFac = 0.5f;
					}

					if (dealDamage) {
						if (owner.buffs.buff[24].duration > 0) {
							targ.buffs.SetBuff(2, damage * 0.5f, 3, 1);
							NetworkEvents.OnSetBuff(targ.ID, 2, damage * 0.5f, 3, 1);
						}
						else if (owner.buffs.buff[25].duration > 0) {
							targ.buffs.SetBuff(11, damage * 0.5f, 3, 1);
							NetworkEvents.OnSetBuff(targ.ID, 11, damage * 0.5f, 3, 1);
						}
						else if (owner.buffs.buff[26].duration > 0) {
							targ.buffs.SetBuff(1, damage * 0.5f, 3, 1);
							NetworkEvents.OnSetBuff(targ.ID, 1, damage * 0.5f, 3, 1);
						}
						else if (owner.buffs.buff[28].duration > 0) {
							targ.buffs.SetBuff(13, damage * 0.5f, 1, 0.25f);
							NetworkEvents.OnSetBuff(targ.ID, 13, damage * 0.5f, 1, 0.25f);
						}
						else if (owner.buffs.buff[27].duration > 0) {
							targ.buffs.SetBuff(12, damage * 0.5f, 0.4f, 1);
							NetworkEvents.OnSetBuff(targ.ID, 12, damage * 0.5f, 0.4f, 1);
						}
					}
				}

				float buffBuildVal = 1.0f;
				float buffFac = 0.0f;
				if (ParticleCatalog.particle[p.type].IsDamageProc(p, dmgType)) {
					bool buffAltProc = ParticleCatalog.particle[p.type].IsDamageAltProc(p, dmgType);
					buffBuildVal = ParticleCatalog.particle[p.type].GetDamageProcBuildVal(p, dmgType);
					buffFac = ParticleCatalog.particle[p.type].GetDamageProcFac(p, dmgType);

					// Light damage builds buff 8 unless it is already active with its build at
					// threshold. Player-on-player damage is halved first, and that halved value
					// stays in damage for the rest of this type's steps.
					if (dmgType == HVAL_LIGHT) {
						if (!(targ.buffs.buff[8].duration > 0 && targ.buffs.buff[8].build >= targ.buffs.buff[8].buildThresh)) {
							if (dealDamage && !isParry) {
								if (owner != null && owner.IsPlayer() && targ.IsPlayer()) {
									damage *= 0.5f;
								}

								targ.buffs.SetBuff(8, damage * buffFac, 20, buffBuildVal);
								NetworkEvents.OnSetBuff(targ.ID, 8, damage * buffFac, 20, buffBuildVal);
							}
						}
					}
				}

				// The proc share moves damage out of the direct hit into the debuff. A vampire
				// factor overrides it with v/(1+v), so 0.5 gives one third and leaves two thirds
				// as direct damage.
				if (procFac > 0 || vampFac > 0) {
					float fac = procFac;
					bool localAltProc = altProc;

					float totalFac = 1 - fac;

					if (vampFac > 0) {
						fac = (vampFac / (1 + vampFac));
						totalFac = 1 - fac;
					}

					// For player targets a parry removes the proc damage, and other blocks shrink
					// it by a quarter of blockDamage; only damage changes here, not totalPlusVamp.
					if (targ.IsPlayer()) {
						if (isParry) {
							damage = 0;
						}
						else {
							damage *= (1 - blockDamage / 4f);
						}
					}

					if (damage > 0 && !isParry) {
						float build = ParticleCatalog.particle[p.type].GetDebuffBuild(p);

						switch (dmgType) {
							// Physical damage places a debuff only on an alt proc and never
							// shrinks the direct damage.
							case HVAL_PHYS:
								if (dealDamage && localAltProc) {
									targ.buffs.SetBuff(9, damage * fac, 0.1f, build);
									NetworkEvents.OnSetBuff(targ.ID, 9, damage * fac,
											0.1f, build);
								}
								break;
							case HVAL_POISON:
								if (dealDamage) {
									if (localAltProc) {
										targ.buffs.SetBuff(10, damage * fac * 1.5f,
												15, build);
										NetworkEvents.OnSetBuff(targ.ID, 10, damage * fac * 1.5f,
												15, build);
									}
									else {
										targ.buffs.SetBuff(1, damage * fac * 1.5f,
												60, build);
										NetworkEvents.OnSetBuff(targ.ID, 1, damage * fac * 1.5f, 60, build);
									}
								}
								totalPlusVamp *= totalFac;
								break;
							case HVAL_COLD:
								if (dealDamage) {
									if (localAltProc) {
										targ.buffs.SetBuff(3, damage * fac * 0.1f,
												10, build);
										NetworkEvents.OnSetBuff(targ.ID, 3, damage * fac * 0.1f, 10, build);
									}
									else {
										targ.buffs.SetBuff(11, damage * fac,
												5, build);
										NetworkEvents.OnSetBuff(targ.ID, 11, damage * fac, 5, build);
									}
								}
								totalPlusVamp *= totalFac;
								break;
							// Fire example: 40 damage with a 0.25 proc places a debuff worth 40 ×
							// 0.25 × 1.25 = 12.5 and leaves 30 as direct damage.
							case HVAL_FIRE:
								if (dealDamage) {
									targ.buffs.SetBuff(2, damage * fac * 1.25f,
										3, build);
									NetworkEvents.OnSetBuff(targ.ID, 2, damage * fac * 1.25f, 3, build);
								}
								totalPlusVamp *= totalFac;
								break;
							// For dark, only the non-alt debuff takes its share out of the direct
							// damage.
							case HVAL_DARK:
								if (dealDamage) {
									if (localAltProc) {
										if (owner != null && owner.IsPlayer() && targ.IsPlayer()) {
											damage *= 0.5f;
										}
										targ.buffs.SetBuff(8, damage * fac,
												10, build);
										NetworkEvents.OnSetBuff(targ.ID, 8, damage * fac, 10, build);
									}
									else {
										targ.buffs.SetBuff(13, damage * fac,
												1, build);
										NetworkEvents.OnSetBuff(targ.ID, 13, damage * fac, 1, build);
										totalPlusVamp *= totalFac;
									}
								}
								break;
							case HVAL_LIGHT:
								if (dealDamage) {
									if (localAltProc) {
										targ.buffs.SetBuff(12, damage * fac,
												10, build);
										NetworkEvents.OnSetBuff(targ.ID, 12, damage * fac,
												10, build);
									}
									else {
										targ.buffs.SetBuff(4, damage * fac,
												1, build);
										NetworkEvents.OnSetBuff(targ.ID, 4, damage * fac,
												1, build);
									}
								}
								totalPlusVamp *= totalFac;
								break;
						}
					}
				}

				total += totalPlusVamp;
			}

			// Blocked damage is removed last, so a parry (blockDamage 1) brings the total to zero.
			total *= (1 - blockDamage);

			bool sendNetEvent = false;
			bool completelySendNetEvent = false;

			// The on-screen number uses the total before the player damage multiplier.
			float originalTotal = total;
			if (isOwnerLocal) {
				total *= PlayerMgr.GetDamageMultiplier(targ);
			}

			// sendNetEvent here means "apply the damage on this machine". A local player target
			// takes monster damage or any PvP damage. A local attacker's non-DoT hit is applied by
			// the host for non-players; otherwise it is sent as a damage-by-player event for the
			// other side to apply. The host also applies monster-on-monster damage.
			if (targ.IsLocalPlayer()) {
				if (!isOwnerMe) {
					sendNetEvent = true;
				}
				if (GameSessionMgr.gameSession.pvpMode) {
					sendNetEvent = true;
				}
			}
			else if (isOwnerLocal) {
				if (!isDot) {
					if (NetworkMgr.Instance.IsHost() && !targ.IsPlayer()) {
						sendNetEvent = true;
					}
					else {
						completelySendNetEvent = true;
						NetworkEvents.OnCharacterDamageByPlayer(targ, PlayerMgr.player[owner.playerIdx].ID, p.loc, p.traj, total,
								GetPoiseAtkVal(p), ParticleCatalog.particle[p.type].GetBigHit(p), bludgeon, block);
					}
				}
			}
			else if (NetworkMgr.Instance.IsHost() && !targ.IsPlayer() && !isOwnerMe) {
				sendNetEvent = true;
			}

			if (isOwnerLocal && !targ.IsPlayer()) {
				targ.localPlayerHit = true;
			}

			if (sendNetEvent) {
				DealDamage(targ, total);
			}

			// With buff 19 active, the attacker gets buff 0 at 5% of the final total.
			if (owner != null && owner.buffs.buff[19].duration > 0) {
				if (dealDamage) {
					owner.buffs.SetBuff(0, total * 0.05f, 5, 0);
					NetworkEvents.OnSetBuff(owner.ID, 0, total * 0.05f, 5, 0);
				}
			}

			if ((sendNetEvent || completelySendNetEvent) && originalTotal > 0) {
				ShowDamage(p.owner, p.loc, originalTotal);
			}
		}

		/// <summary>
		/// Subtracts hp and, for mages and for minions whose parent is a mage, hands the damage to
		/// DamageMage so mage cycles can cap it.
		/// </summary>
		public static void DealDamage(Character targ, float total)
		{
			GameMonster monDef = MonsterCatalog.monsterDef[targ.monsterIdx].gameMonster;

			float oldHp = targ.hp;

			targ.hp -= total;

			if (monDef.mage) {
				DamageMage(targ, total, oldHp, true);
			}
			else if (monDef.minion) {
				if (targ.minionParentIdx > -1) {
					Character mage = CharMgr.character[targ.minionParentIdx];
					if (MonsterCatalog.monsterDef[mage.monsterIdx].gameMonster.mage) {
						// For a minion, pHP is the mage's current hp and the mage's own hp is not
						// subtracted first. The cap rule therefore leaves the mage's hp as it is.
						DamageMage(mage, total, mage.hp, false);
					}
				}
			}
		}

		/// <summary>
		/// Packs the damage types still above zero in hVals into a bit mask (phys 1, fire 2, cold
		/// 4, poison 8, light 16, dark 32) and spawns the damage number. Phys plus fire gives 3. It
		/// reads whatever the last damage calculation left in hVals.
		/// </summary>
		public static void ShowDamage(int owner, Vector2 loc, float total)
		{
			int type = 0;
			if (hVals[HVAL_PHYS] > 0) {
				type += 1;
			}
			if (hVals[HVAL_FIRE] > 0) {
				type += 2;
			}
			if (hVals[HVAL_COLD] > 0) {
				type += 4;
			}
			if (hVals[HVAL_POISON] > 0) {
				type += 8;
			}
			if (hVals[HVAL_LIGHT] > 0) {
				type += 16;
			}
			if (hVals[HVAL_DARK] > 0) {
				type += 32;
			}

			ParticleManager.AddAdditiveParticle(10, loc, new Vector2(), total, 0, type, 0, owner);
		}

		/// <summary>
		/// Launches the target when the hit is a big hit and the target has a "jlift" animation.
		/// The launch direction follows the owner's facing and is flipped to the particle's
		/// trajectory for particles that ask for it; without an owner the trajectory sets it.
		/// </summary>
		private static void BigHit(Particle p, Vector2 traj, Character owner, Character targ, int bigHit)
		{
			if (bigHit > BIG_HIT_NONE && targ.anim.CheckAnim("jlift") > -1) {
				targ.update.airJuggleFrame = 0;

				float face = 1;
				if (owner != null) {
					face = owner.face == 1 ? 1 : -1;
					if (p != null && (ParticleCatalog.particle[p.type].IsBigHitTrajFromBlastTraj(p) || ParticleCatalog.particle[p.type].SetHitFaceFromTraj(p))) {
						if ((traj.X > 0 && face < 0) || (traj.X < 0 && face > 0)) {
							face = -face;
						}
					}
				}
				else {
					face = traj.X > 0 ? 1 : -1;
				}

				targ.state = 1;
				targ.anim.SetAnim("jlift");
				switch (bigHit) {
					case BIG_HIT_KNOCKBACK:
						targ.traj = new Vector2(face * 800, -1000);
						break;
					case BIG_HIT_BLAST:
						targ.traj = new Vector2(face * 1200, -800);
						break;
					case BIG_HIT_SLAM:
						targ.traj = new Vector2(face * 100, 2000);
						break;
					case BIG_HIT_UPPER:
						targ.traj = new Vector2(face * 100, -1100);
						break;
					// An explosion pushes 1000 units along the hit trajectory and 300 more upward
					// in Y: trajectory (3, 4) gives (600, 500). If either component is zero, the
					// trajectory is left as it was.
					case BIG_HIT_EXPLOSION:
						if (traj.X != 0 && traj.Y != 0) {
							Vector2 t2 = traj;
							t2.Normalize();
							targ.traj = t2 * 1000;
							targ.traj.Y -= 300;
						}
						break;
				}
			}
		}

		/// <summary>
		/// Feeds damage into the current mage cycle at ×1.5 until the cycles end or phase 12. Past
		/// the cycle cap, only 10% of this hit's hp loss stays: from pHP 500 down to 400 becomes
		/// 490. When pHP equals the current hp, as in the minion case, hp is only subject to the
		/// floor of 10. Direct hits in phases 2 and 5 also count down retreatFrame.
		/// </summary>
		private static void DamageMage(Character targ, float total, float pHP, bool direct)
		{
			MageMgr mm = GameSessionMgr.gameSession.mageMgr;
			if (targ.mageIdx > -1 && targ.mageIdx < mm.mage.Length) {
				Mage mage = mm.mage[targ.mageIdx];

				if (mage.cycle < mage.totalCycles && mage.GetPhase() != 12) {
					float cycDamageFac = 1.5f;
					mage.cycleDamage += total * cycDamageFac;
					mage.totalDamage += total * cycDamageFac;

					if (mage.cycleDamage > mage.cycleMaxDamage) {
						targ.hp = pHP + (targ.hp - pHP) * 0.1f;
					}

					if (direct) {
						if (mage.phase == 5 || mage.phase == 2) {
							mage.retreatFrame--;
						}
					}

					if (targ.hp < 10) {
						targ.hp = 10;
					}
				}
			}
		}

		/// <summary>
		/// Applies the blocker's reaction: block animation and a 300-unit push, 1000 with a stun
		/// frame for a big block, or a stagger of 3 for a guard break. The push follows the
		/// attacker's facing without the away-from-attacker flip used in ProcessHit.
		/// </summary>
		public static void Block(Character owner, Character targ, Vector2 traj, Vector2 loc, int block)
		{
			MonsterDef targDef = MonsterCatalog.monsterDef[targ.monsterIdx];
			targDef.gameMonster.SetAnimBlockAbs(targ);

			float xTraj = 300;

			if (block == BLOCK_BIG_BLOCK) {
				xTraj = 1000;
				targ.update.bigBlockStunFrame = 1;
			}
			else if (block == BLOCK_BREAK) {
				if (targ.anim.CheckAnim("stagger") > -1) {
					targ.anim.SetAnim("stagger");
				}
				else {
					targ.anim.SetAnim("hit");
				}

				targ.update.staggerFrame = 3f;
			}

			if (owner != null) {
				targ.traj.X = (owner.face == 1 ? 1 : -1) * xTraj;
			}
			else {
				targ.traj.X = (traj.X > 0 ? 1 : -1) * xTraj;
			}

			//	get player whose blocking
			bool isPlayer = targ.IsLocalPlayer();
			int deviceIdx = -1;
			if (isPlayer) {
				deviceIdx = targ.GetPlayer().inputProfile.gamepadIdx;
			}
			
			Sound.PlaySnd(Sound.sfxIdx, "shield", loc, isPlayer, deviceIdx);
		}

		/// <summary>
		/// Decides the block result. Grab particles (type 2, flag 37) cannot be blocked, buff 22
		/// blocks everything, and a parry window comes before guarding. A guard holds only while
		/// stamina covers poiseAtk × (1 − block stamina factor): poise 40 with factor 0.25 needs
		/// 30, so 25 stamina breaks the guard. Big-hit particles yield BLOCK_BIG_BLOCK instead of
		/// BLOCK_BLOCK.
		/// </summary>
		public static int TestBlock(Particle p, Character owner, Character targ, ref float poiseAtk)
		{
			MonsterDef targDef = MonsterCatalog.monsterDef[targ.monsterIdx];

			int preliminaryBlockResult = BLOCK_BLOCK;
			if (p != null) {
				if (ParticleCatalog.particle[p.type].GetBigHit(p) > BIG_HIT_NONE) {
					preliminaryBlockResult = BLOCK_BIG_BLOCK;
				}
				if (p.type == 2 && p.flags == 37) {
					return BLOCK_NONE;
				}
			}

			if (targ.buffs.buff[22].duration > 0) {
				return BLOCK_BLOCK;
			}

			int result = ParryCheck(p, owner, targ);
			if (result > -1) return result;

			if (targDef.gameMonster.IsBlockIdleOrIn(targ) || targDef.gameMonster.IsAnimBlockAbs(targ)) {
				float blockFac = targDef.gameMonster.GetBlockStamina(targ);

				float staminaLoss = poiseAtk * (1 - blockFac);
				if (targ.stamina >= staminaLoss) {
					return preliminaryBlockResult;
				}
				else {
					return BLOCK_BREAK;
				}

			}
			else {
				return BLOCK_NONE;
			}
		}

		/// <summary>
		/// Returns -1 when the target is not parrying. A melee big hit from an attacker with
		/// neither canParry nor easyParry gives only a mid parry; everything else gives a full
		/// parry. Either way parryCooldown is reset.
		/// </summary>
		private static int ParryCheck(Particle p, Character owner, Character targ)
		{
			if (targ.update.parryFrame > 0 && p != null) {
				if (ParticleCatalog.particle[p.type].IsMeleeHitTest()) {
					if (!owner.update.canParry && !owner.update.easyParry && ParticleCatalog.particle[p.type].GetBigHit(p) > BIG_HIT_NONE) {
						targ.update.parryCooldown = 0;
						return BLOCK_MID_PARRY;
					}
					else {
						targ.update.parryCooldown = 0;
						return BLOCK_PARRY;
					}
				}
				else {
					targ.update.parryCooldown = 0;
					return BLOCK_PARRY;
				}
			}
			else {
				return -1;
			}
		}

		/// <summary>
		/// Charges the block's stamina cost and applies parry counter-effects. Poise is first cut
		/// by the block stamina factor: 40 with 0.25 gives 30, which costs 60 stamina on a block or
		/// break, 9 on a mid parry and 4.5 on a parry.
		/// </summary>
		public static void ProcessBlock(Character owner, Character targ, float poiseAtk, int blockType, Particle particle = null)
		{
			float blockFac = MonsterCatalog.monsterDef[targ.monsterIdx].gameMonster.GetBlockStamina(targ);
			float originalPoise = poiseAtk;

			poiseAtk = poiseAtk * (1 - blockFac);

			switch (blockType) {
				case BLOCK_BREAK:
					targ.stamina -= poiseAtk * BLOCKING_POISE_DMG_FAC;
					break;
				case BLOCK_BLOCK:
				case BLOCK_BIG_BLOCK:
					targ.stamina -= poiseAtk * BLOCKING_POISE_DMG_FAC;
					break;
				// A mid parry also costs the attacker half the reduced poise and pushes it 100
				// units away.
				case BLOCK_MID_PARRY:
					targ.stamina -= poiseAtk * MID_PARRY_POISE_DMG_FAC;
					owner.poise -= poiseAtk * 0.5f;
					owner.traj.X += (owner.loc.X > targ.loc.X ? 1 : -1) * 100;
					if (targ.playerIdx > -1) {
						ApplyParryCharms(targ.GetPlayer(), targ);
					}
					break;
				case BLOCK_PARRY:
					targ.stamina -= poiseAtk * PARRY_POISE_DMG_FAC;

					// A staggerable full parry costs the attacker its original poise value, and
					// charm 32 adds more. If that leaves stamina below zero, or the attacker
					// allows easy parries, the attacker is staggered, pushed 400 units, loses its
					// pending hits, and the parrying target gets 0.5 of invulnerability.
					bool parryStagger = owner != null && (particle != null ? ParticleCatalog.particle[particle.type].CanParryStagger(particle) : true);
					if (parryStagger) {
						owner.stamina -= originalPoise;
					}

					if (targ.playerIdx > -1) {
						Player targP = targ.GetPlayer();
						ApplyParryCharms(targP, targ);

						float stanceMastery = targP.equipment.GetCharmVal(32);
						if (stanceMastery > 0 && owner != null) {
							owner.stamina -= poiseAtk * stanceMastery * 0.5f;
						}
					}

					if (parryStagger) {
						if (owner.stamina < 0 || owner.update.easyParry) {
							targ.etherealFrame = 0.5f;

							if (owner.anim.CheckAnim("stagger") > -1) {
								owner.anim.SetAnim("stagger");
							}
							else {
								owner.anim.SetAnim("hit");
							}
							owner.update.staggerFrame = 3f;

							owner.traj.X += (owner.loc.X > targ.loc.X ? 1 : -1) * 400;

							ParticleManager.RemoveCharHits(owner.ID);
						}
					}

					break;
			}
		}

		/// <summary>
		/// Parry charms give buff 0 and buff 15 at 2.5% of max HP and MP per charm point, and rage
		/// at 12.5% of max rage per point, capped at the max. Charm 2 with max rage 100 adds 25.
		/// </summary>
		private static void ApplyParryCharms(Player p, Character targ)
		{
			float healCharm = p.equipment.GetCharmVal(41);
			float mpCharm = p.equipment.GetCharmVal(40);
			float rageCharm = p.equipment.GetCharmVal(45);

			if (healCharm > 0) {
				targ.buffs.SetBuff(0, p.stats.GetMaxHP(true) * 0.025f * healCharm, 5, 0);			
			}

			if (mpCharm > 0) {
				targ.buffs.SetBuff(15, p.stats.GetMaxMP(true) * 0.025f * mpCharm, 5, 0);
			}

			if (rageCharm > 0) {
				float maxRage = p.stats.GetMaxRage();
				targ.rage += maxRage * 0.125f * rageCharm;
				if (targ.rage > maxRage) {
					targ.rage = maxRage;
				}
			}	
		}

		/// <summary>
		/// Player characters never leave a death bomb; everyone else spawns three MakeBomb calls.
		/// </summary>
		public static void MakeDeathBomb(Character targ)
		{
			if (targ.playerIdx > -1) {
				return;
			}

			targ.rects.MakeBomb(1, 6, 6, 6f, 0.008f, -1, 3);
			targ.rects.MakeBomb(1, 6, 6, 6f, 0.008f, -1, 0);
			targ.rects.MakeBomb(1, 5, 6, 6f, 0.008f, -1, 2);
		}

		/// <summary>
		/// True only for a living player owner whose particle uses owner-stat type 6 and whose
		/// equipment reports a ranged proc.
		/// </summary>
		private static bool GetRangedProc(Particle p)
		{
			if (p.owner > -1 && CharMgr.character[p.owner].exists) {
				if (ParticleCatalog.particle[p.type].UseOwnerStats(p) == 6) {
					Character owner = CharMgr.character[p.owner];
					if (owner.playerIdx > -1) {
						return PlayerMgr.player[owner.playerIdx].equipment.GetRangedProc();
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Fills hVals for one hit. Particles using owner stats get the player's weapon values
		/// (types 4 and 32 mean the current weapon slot) or the monster's values, and return
		/// without the later steps. Other particles start from zero, add the particle's own values
		/// and then a player owner's charm elements.
		/// </summary>
		private static void PopulateHVals(Particle p)
		{
			if (p.owner > -1 && CharMgr.character[p.owner].exists) {
				int type = ParticleCatalog.particle[p.type].UseOwnerStats(p);
				if (type > -1) {
					Character owner = CharMgr.character[p.owner];
					if (owner.playerIdx > -1) {
						Player player = PlayerMgr.player[owner.playerIdx];

						if (type == 4 || type == 32) {
							type = player.equipment.GetWeaponSlotIdx();
						}

						player.equipment.PopulateHVals(hVals, type, false, true);
					}
					else {
						MonsterCatalog.monsterDef[owner.monsterIdx].gameMonster.PopulateHVals(hVals, owner);
					}
					return;
				}
			}


			for (int i = 0; i < hVals.Length; i++) {
				hVals[i] = 0;
			}

			ParticleCatalog.particle[p.type].PopulateHVals(hVals, p);

			if (p.owner > -1 && CharMgr.character[p.owner].exists) {
				Character owner = CharMgr.character[p.owner];
				if (owner.playerIdx > -1) {
					PlayerMgr.player[owner.playerIdx].equipment.ApplyCharmElemToHVals(hVals);
				}
			}
		}

		/// <summary>
		/// Poise damage of a hit. Blast, slam and upper double it, and monster owners get the
		/// mission tier adjustment. Owner-stat particles then scale by poiseAtkFac and use weapon
		/// poise (particle poise for type 6) or the monster's poise attack. A blast from a monster
		/// with adjust 1.5, factor 1 and poise attack 20 gives 60.
		/// </summary>
		private static float GetPoiseAtkVal(Particle p)
		{
			int bigHit = ParticleCatalog.particle[p.type].GetBigHit(p);
			float facBigHit = 1;
			if (bigHit >= BIG_HIT_BLAST && bigHit <= BIG_HIT_UPPER) {
				facBigHit *= 2;
			}

			if (p.owner > -1 && CharMgr.character[p.owner].exists) {
				Character owner = CharMgr.character[p.owner];

				if (owner.playerIdx <= -1) {
					facBigHit *= GameSessionMgr.gameSession.missionTierAdjustor.GetPoiseAttackAdjust(owner);
				}

				int proptype = ParticleCatalog.particle[p.type].UseOwnerStats(p);
				if (proptype > -1) {
					facBigHit *= owner.poiseAtkFac;

					if (owner.playerIdx > -1) {
						Player player = PlayerMgr.player[owner.playerIdx];

						if (proptype == 6) {
							return facBigHit * ParticleCatalog.particle[p.type].GetPoiseAtk(p);
						}

						return player.equipment.GetMeleeAtkPoise() * facBigHit;
					}
					else {
						MonsterDef owndef = MonsterCatalog.monsterDef[owner.monsterIdx];

						return facBigHit * owndef.gameMonster.GetPoiseAttack();
					}
				}
			}

			return facBigHit * ParticleCatalog.particle[p.type].GetPoiseAtk(p);
		}

		/// <summary>
		/// Defence reduces damage by 100 / (100 + defence): 50 damage against 25 defence gives 40.
		/// Zero damage returns at once without reading the target's def.
		/// </summary>
		public static float GetAdjustedDamage(float damage, int type, Character target)
		{
			if (damage == 0) {
				return 0;
			}

			GameMonster ourDef = MonsterCatalog.monsterDef[target.monsterIdx].gameMonster;

			float dVal = 100.0f;
			damage *= dVal / (dVal + ourDef.GetDefense(type, target));

			return damage;
		}
	}
}
