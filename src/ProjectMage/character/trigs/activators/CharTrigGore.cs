/*
 * Turns numbered animation trigger codes into combat effects and visual effects: particle bursts,
 * screen blasts, camera quakes and zooms, and for some codes direct changes to grabbed or grappled
 * characters. TryTrigs returns false for any code it has no case for and true for every handled
 * code, even when that case's conditions leave it doing nothing. Codes 53, 54 and 100 share one
 * path. It finds a target from the grab or grapple index, deals damage through a throwaway
 * particle, then branches per code to stagger, launch and release, or break a grapple. Codes 21
 * and 24 act on the character at c.grabAnchor, and 24 kills it and, for mage monsters, credits
 * kills and XP. ApplyRiposteCharms runs after codes 54 and 100 for player characters and grants
 * buffs and rage scaled by equipped charm values.
 */
using System;
using Common;
using Microsoft.Xna.Framework.Graphics;
using ProjectMage.character;
using ProjectMage.particles;
using ProjectMage.hit;
using Cyrira.character.def;
using ProjectMage.director;
using ProjectMage.player;
using ProjectMage.sfx;
using ProjectMage.gamestate;
using ProjectMage.config;

namespace ProjectMage.character.trigs.activators
{
	public class CharTrigGore : CharTrigActivator
	{
		/// <summary>
		/// A single random source shared by every instance; all spread angles, speeds and scales
		/// below are drawn from it.
		/// </summary>
		static Rand Rand = new Rand();

		/// <summary>
		/// The continuous flag gates the per-frame emitters in cases 55, 22 and 25, so a
		/// non-continuous call to those codes emits nothing yet still returns true.
		/// </summary>
		public override bool TryTrigs(int trig, Vector2 location, float rotation, int face, Vector2 straj, Character c, Part part, bool continuous, Bestiary.monsters.MonsterDef mDef, Vector2 scaling, bool flip, int lastFlame)
		{
			switch(trig)
			{
			case 55:
				if(continuous)
				{
					ParticleManager.AddNormalParticle(78, location, new Vector2(), 1f, 0f, 0, 2, c.ID);
					ParticleManager.AddNormalParticle(78, location, new Vector2(), 1f, 0f, 0, 3, c.ID);
				}
				break;
			case 53:
			case 54:
			case 100:
				// Codes 53 and 54 take the target from the executor grab index, and code 100
				// replaces it with the grapple target. An index of -1 skips the whole block, but
				// the method still returns true.
				int cIdx = c.grabbingExe;
				if(trig == 100)
					cIdx = c.update.grappleTargIdx;
				if(cIdx > -1)
				{
					Character target = CharMgr.character[cIdx];

					// particles
					int pIdx = ParticleManager.AddNormalParticle(2, location, straj, 1f, rotation, 6, 0, c.ID);
					if(pIdx > -1)
					{
						// This particle exists only to drive MakeGore against the target with
						// hitGore and no blocking. It is marked as gone right away, so it never
						// outlives this call.
						Particle p = ParticleManager.particleList[4].particle[pIdx];
						ParticleCatalog.particle[p.type].MakeGore(p, target, HitManager.hitGore, HitManager.BLOCK_NONE);
						p.exists = false;
					}

					// Ten sprays fan out within ±0.5 radians of rotation. With rotation 0 and ang
					// 0.3, the direction is about (0.955, 0.296), and a speed of 800 gives about
					// (764, 236). The normal and refract particles roll separate speeds, so they
					// spread apart. Code 54 passes 6 and 7 as the final style argument where the
					// other codes pass 0 and 1.
					for(int i = 0; i < 10; i++)
					{
						float ang = rotation + Rand.GetRandomFloat(-0.5f, 0.5f);
						ParticleManager.AddNormalParticle(78, location, new Vector2((float)Math.Cos(ang), (float)Math.Sin(ang))*Rand.GetRandomFloat(100f, 1500f), 1f, ang, 0, trig == 54 ? 6 : 0, c.ID);
					    ParticleManager.AddRefractParticle(78, location, new Vector2((float)Math.Cos(ang), (float)Math.Sin(ang))*Rand.GetRandomFloat(100f, 1500f), 1f, ang, 0, trig == 54 ? 7 : 1, c.ID);
					}

					BlastMgr.SetBlast(location, 0.25f, 0.5f);

					if(c.playerIdx > -1)
					{
						Player cp = c.GetPlayer();
						cp.camMgr.ZoomBump(1.5f);
						if(trig != 100 && (cp.isLocal || target.IsLocalPlayer()))
							cp.camMgr.SetFocus(location, -12f, 1f);

						// dmgFac is set before the damage call below. A charm 34 value of 0 gives
						// 1, and a value of 2 gives 2. For non-player attackers it is left as it
						// was.
						c.dmgFac = 1f + cp.equipment.GetCharmVal(34) * 0.5f;

					}

					// hurt target
					Vector2 targLoc = target.draw.drawCenter;
					// For code 100 the hit point is the trigger location shifted by -70 on Y, not
					// the target's draw center.
					if(trig == 100)
						targLoc = location + new Vector2(0f, -70f);

					// A zero-scale additive particle acts as the hit source for
					// CalculateAndDealDamage and is then removed. If it cannot be created (-1), no
					// damage is dealt, but the per-code branch below still runs.
					int pidx2 = ParticleManager.AddAdditiveParticle(2, targLoc, new Vector2(), 0f, 0f, 0, 0, c.ID);
					if(pidx2 > -1)
					{
						HitManager.CalculateAndDealDamage(ParticleManager.particleList[5].particle[pidx2],
						                                  c,
						                                  target, HitManager.BLOCK_NONE);
						ParticleManager.particleList[5].particle[pidx2].exists = false;

						// Targets with a mageIdx never drop below 3 hp from this hit; for example,
						// hp 1.2 becomes 3.
						if(target.mageIdx > -1 && target.hp < 3f)
							target.hp = 3f;
					}

					switch(trig)
					{
					case 53:
						target.anim.SetAnim("hit", true, true);
						target.update.staggerFrame = 1f;
						break;
					// Code 54 launches the target and fully releases the grab: it clears the
					// stagger, refills stamina, resolves death, knocks the target back, then
					// unlinks both characters.
					case 54:

						target.update.staggerFrame = 0f;

						// Stamina is set to 75% of the monster definition's maximum, so a maximum
						// of 40 gives 30.
						target.stamina = Bestiary.monsters.MonsterCatalog.monsterDef[target.monsterIdx].gameMonster.GetMaxStamina(target) * 0.75f;

						if(target.hp <= 0f)
						{	
							HitManager.DoDeath(target, c, false, -1, true, false);
						}

						// Knockback follows the attacker's facing: face 1 gives +1600, and any
						// other face gives -1600.
						target.traj.X = (c.face == 1 ? 1f : -1f)*1600f;

						// Tries "jlift", then "jhit", and only uses one that exists. Falling back
						// to "hit" keeps the target grounded with no upward velocity.
						bool lift = true;
						if (target.anim.CheckAnim("jlift") > -1)
							target.anim.SetAnim("jlift", false, true);
						else if (target.anim.CheckAnim("jhit") > -1)
							target.anim.SetAnim("jhit", false, true);
						else
						{
							target.anim.SetAnim("hit", true, true);
							lift = false;
						}

						if (lift)
						{
							target.state = Character.STATE_AIRBORNE;
							target.traj.Y = -300f;
						}

						// All three links are cleared so that neither character keeps a grab or
						// grapple reference to the other after the launch.
						target.grabbedByExe = -1; // force break grab
						c.grabbingExe = -1;
						c.update.grappleTargIdx = -1;
						
						// player camera stuff
						if(c.playerIdx > -1)
						{
							Player cp = c.GetPlayer();
							// Camera effects need the attacker or the target to be a local player;
							// the charms below apply either way.
							if(cp.isLocal || target.IsLocalPlayer())
							{
								cp.camMgr.ZoomBump(1f);
								cp.camMgr.quake.SetQuake(1f, location);
								cp.camMgr.SetFocus(location, -12f, 0.1f);	
							}

							ApplyRiposteCharms(c, cp);
						}

						//particles
						if(ConfigMgr.blood)
						for(int i = 0; i < 3; i++)
							ParticleManager.AddThreshParticle(117, location, straj*70f + Rand.GetRandomVec2(-1000, 1000f, -1600f, 0f), 0, 0, -1, 0, c.ID);

						break;
					// Code 100 slows both characters by 0.5, clears the grapple timers and target
					// index, and pushes the two apart.
					case 100:

						// grapple stuff~ just break it

						target.update.slowTime = 0.5f;
						c.update.slowTime = 0.5f;

						target.update.grappleStunFrame = 0f;
						target.update.grappleFreezeFrame = 0f;
						c.update.grappleTargIdx = -1;
						c.update.grappleFrame = 0f;
						
						c.update.grappleMomentum = 0;
						// The attacker's X uses face 0 for +300, while the target push below uses
						// face 1 for +600. The signs are always opposite, so the two characters
						// separate: face 1 gives -300 and +600.
						c.traj = new Vector2((c.face == 0 ? 1f : -1f)*300f, -300f);

						target.anim.SetAnim("hit", true, true);
						target.update.staggerFrame = 1f;

						target.traj.X = (c.face == 1 ? 1f : -1f)*600f;

						// EndGrapple runs only on the host and only for a local player attacker;
						// elsewhere only the fields reset above change.
						if(NetworkMgr.Instance.IsHost() && c.playerIdx > -1 && c.GetPlayer().isLocal)
							c.update.EndGrapple();

						//particles
						if(ConfigMgr.blood)
						for(int i = 0; i < 3; i++)
							ParticleManager.AddThreshParticle(117, location, straj*70f + Rand.GetRandomVec2(-1000, 1000f, -1600f, 0f), 0, 0, -1, 0, c.ID);

						if(c.playerIdx > -1)
						{
							Player cp = c.GetPlayer();
							
							ApplyRiposteCharms(c, cp);
						}
						
						break;
					default:
						break;
					}
				}
				break;
			case 38:

				// The spatter uses the trajectory reversed and cut to a tenth, so straj (100, 50)
				// becomes (-10, -5).
				HitManager.MakeSpatter(location, straj*-.1f, c.ID, c);

				break;

			case 22:

				if(continuous)
				{
					// Two subtractive particles per continuous call: one with random drift up to
					// 20 per axis, and one offset up to 10 horizontally, drifting downward or
					// level.
					ParticleManager.AddSubtractiveParticle(16, location, Rand.GetRandomVec2(-1, 1, -1, 1)*20, Rand.GetRandomFloat(0.5f, 1f), 0f, 0, 4, c.ID);
					ParticleManager.AddSubtractiveParticle(16, location + Rand.GetRandomVec2(-10f, 10f, -1f, 1f), Rand.GetRandomVec2(-10f, 10f, 0f, 10f),
					                                       Rand.GetRandomFloat(0.5f, 0.7f), 0f, 0, 0, c.ID);
				}

				break;
			case 25:

				if(continuous)
				{
					ParticleManager.AddSubtractiveParticle(16, location + Rand.GetRandomVec2(-5f, 5f, -1f, 1f), Rand.GetRandomVec2(-10f, 10f, 0f, 10f),
					                                       Rand.GetRandomFloat(0.5f, 0.7f), 0f, 0, 10, c.ID);

					//quake
					if(c.playerIdx > -1)
					{
						// The quake goes to the main player's camera, not the triggering player's,
						// when the gauntlet phase is nonzero or the triggering player is local.
						if(GameSessionMgr.gameSession.gauntletMgr.phase != 0 || c.GetPlayer().isLocal)
						{
							Player localPlayer = PlayerMgr.GetMainPlayer();
							localPlayer.camMgr.quake.SetQuake(.3f, location);
							localPlayer.camMgr.SetFocus(location, -10f, 1);
						}
					}
				}

				break;
			case 21:
				
				BlastMgr.SetBlast(location, 1f, 1f);

				if(c.playerIdx > -1)
				{
					Player p = PlayerMgr.GetMainPlayer();
					
					p.camMgr.ZoomBump(2f);
					p.camMgr.quake.SetQuake(1f, location);
				}

				// The anchor plays "subduepain" and records c as its satellite. grabDist is read
				// before SetAnim and written back after it, so the distance is restored whatever
				// SetAnim does.
				if(c.grabAnchor > -1)
				{
					Character a = CharMgr.character[c.grabAnchor];

					float dist = a.grabDist;
					a.anim.SetAnim("subduepain", false, true);
					a.grabSatellite = c.ID;
					a.grabDist = dist;
					a.update.slowTime = 0;
					

					// Each of the ten passes re-rolls angle and power (1–2), giving speeds of
					// 50–100, 200–400 and 400–800. The blood particle is added only when
					// ConfigMgr.blood is on.
					for(int i = 0; i < 10; i++)
					{
						float ang = Rand.GetRandomFloat(0f, Trig.TWOPI);
						float power = Rand.GetRandomFloat(1f, 2f);

						ParticleManager.AddSubtractiveParticle(16, location, new Vector2((float)Math.Cos(ang), (float)Math.Sin(ang))*power*50f,
						                                       Rand.GetRandomFloat(1.5f, 2f), 0f, 0, 4, c.ID);
						ParticleManager.AddSubtractiveParticle(16, location, new Vector2((float)Math.Cos(ang), (float)Math.Sin(ang))*power*200f,
						                                       Rand.GetRandomFloat(.125f, .25f), 0f, 0, 5, c.ID);

						ang = Rand.GetRandomFloat(0f, Trig.TWOPI);
						power = Rand.GetRandomFloat(1f, 2f);

						ParticleManager.AddSubtractiveParticle(16, location, new Vector2((float)Math.Cos(ang), (float)Math.Sin(ang))*power*400f,
						                                       Rand.GetRandomFloat(.5f, .75f), 0f, 0, 9, c.ID);

						ang = Rand.GetRandomFloat(0f, Trig.TWOPI);
						power = Rand.GetRandomFloat(1f, 2f);

						ParticleManager.AddAdditiveParticle(6, location, new Vector2((float)Math.Cos(ang), (float)Math.Sin(ang))*power*400f,
						                                       Rand.GetRandomFloat(.5f, .75f), 0f, -1, 2, c.ID);

						if(ConfigMgr.blood)
						{
							ang = Rand.GetRandomFloat(0f, Trig.TWOPI);
							power = Rand.GetRandomFloat(1f, 2f);

							ParticleManager.AddThreshParticle(103, location, new Vector2((float)Math.Cos(ang), (float)Math.Sin(ang))*power*400f,
						                                       Rand.GetRandomFloat(.5f, .75f), 0f, -1, 0, c.ID);
						}
					}
				}
				else
				{
					// With no anchor, the character just plays "land".
					c.anim.SetAnim("land", false, true);
				}
				break;
			case 23:

				BlastMgr.SetBlast(location, 1f, 1f);

				if(c.playerIdx > -1)
				{
					// Unlike case 21, the camera effects go to the triggering player's own entry
					// rather than the main player.
					Player p = PlayerMgr.player[c.playerIdx];
					
					p.camMgr.ZoomBump(2f);
					p.camMgr.quake.SetQuake(1f, location);
				}

				// HeartCrush runs on every code 23 trigger, whether or not c is a player.
				GameSessionMgr.gameSession.mageMgr.HeartCrush();

				for(int i = 0; i < 10; i++)
				{
					float ang = Rand.GetRandomFloat(0f, Trig.TWOPI);
					float power = Rand.GetRandomFloat(0.1f, 2f);
					
					ParticleManager.AddSubtractiveParticle(16, location, new Vector2((float)Math.Cos(ang), (float)Math.Sin(ang))*power*400f,
					                                       Rand.GetRandomFloat(.35f, .5f), 0f, 0, 2, c.ID);

					ang = Rand.GetRandomFloat(0f, Trig.TWOPI);
					power = Rand.GetRandomFloat(0.1f, 2f);
				    ParticleManager.AddBackRefractParticle(16, location, new Vector2((float)Math.Cos(ang), (float)Math.Sin(ang))*power*400f,
					                                       Rand.GetRandomFloat(.35f, .5f), 0f, 0, 5, c.ID);

					// When blood is off, this angle and power feed the additive particle at the
					// next step. When blood is on, they feed the blood particle, and a fresh pair
					// is rolled for the additive one.
					ang = Rand.GetRandomFloat(0f, Trig.TWOPI);
					power = Rand.GetRandomFloat(0.1f, 2f);

					if(ConfigMgr.blood)
					{
						ParticleManager.AddThreshParticle(103, location, new Vector2((float)Math.Cos(ang), (float)Math.Sin(ang))*power*800f,
					                                       Rand.GetRandomFloat(.35f, .5f), 0f, 0, 3, c.ID);

						ang = Rand.GetRandomFloat(0f, Trig.TWOPI);
						power = Rand.GetRandomFloat(0.1f, 2f);
					}

					ParticleManager.AddAdditiveParticle(6, location, new Vector2((float)Math.Cos(ang), (float)Math.Sin(ang))*power*400f,
					                                       Rand.GetRandomFloat(.5f, .75f), 0f, -1, 2, c.ID);
					
					ang = Rand.GetRandomFloat(0f, Trig.TWOPI);
					power = Rand.GetRandomFloat(0.1f, 2f);
					
					// The back-refract and refract particles share one angle and power, so the
					// pair travels together.
					ParticleManager.AddBackRefractParticle(16, location, new Vector2((float)Math.Cos(ang), (float)Math.Sin(ang))*power*400f, 0.5f, 0f, 0, 6, c.ID);
					ParticleManager.AddRefractParticle(16, location, new Vector2((float)Math.Cos(ang), (float)Math.Sin(ang))*power*400f, 0.5f, 0f, 0, 11, c.ID);

					ang = Rand.GetRandomFloat(0f, Trig.TWOPI);
					// Power ranges of 0–4 and 0–3 allow near-stationary particles among the fast
					// ones.
					power = Rand.GetRandomFloat(0f, 4f);
					ParticleManager.AddBackSubtractiveParticle(16, location, new Vector2((float)Math.Cos(ang), (float)Math.Sin(ang))*power*400f,
					                                       Rand.GetRandomFloat(1f, 1.2f), 0f, 0, 8, c.ID);
					
					ang = Rand.GetRandomFloat(0f, Trig.TWOPI);
					power = Rand.GetRandomFloat(0f, 3f);
					ParticleManager.AddSubtractiveParticle(16, location, new Vector2((float)Math.Cos(ang), (float)Math.Sin(ang))*power*400f,
					                                       Rand.GetRandomFloat(1f, 1.2f), 0f, 0, 8, c.ID);
				}
				break;
			case 24:

				BlastMgr.SetBlast(location, 1f, 1f);

				if(c.playerIdx > -1)
				{
					Player p = PlayerMgr.player[c.playerIdx];
					
					p.camMgr.ZoomBump(2f);
					p.camMgr.quake.SetQuake(1f, location);
				}
				
				for(int i = 0; i < 12; i++)
				{
					// straj is flipped on Y by multiplying with (1, -1) and scaled by 10–30, then
					// jittered up to 250 per axis. For example, straj (2, 1) at scale 20 gives
					// (40, -20) before jitter.
					Vector2 dir = straj*Rand.GetRandomFloat(10f, 30f)*new Vector2(1, -1) + Rand.GetRandomVec2(-1, 1, -1, 1)*250f;
					
					ParticleManager.AddSubtractiveParticle(16, location, dir, Rand.GetRandomFloat(.5f, .75f), 0f, 0, 1, c.ID);
					dir = straj*Rand.GetRandomFloat(0, 50f)*new Vector2(1, -1) + Rand.GetRandomVec2(-1, 1, -1, 1)*450f;
					
					ParticleManager.AddAdditiveParticle(6, location, dir, Rand.GetRandomFloat(.5f, .75f), 0f, -1, 2, c.ID);

					dir = straj*Rand.GetRandomFloat(10f, 30f)*new Vector2(1, -1) + Rand.GetRandomVec2(-1, 1, -1, 1)*250f;
					
					ParticleManager.AddSubtractiveParticle(16, location, dir, Rand.GetRandomFloat(.5f, .75f), 0f, 0, 5, c.ID);

					if(ConfigMgr.blood)
					{
						dir = straj*Rand.GetRandomFloat(10f, 30f)*new Vector2(1, -1) + Rand.GetRandomVec2(-1, 1, -1, 1)*250f;
						ParticleManager.AddThreshParticle(103, location, dir * 1.5f, Rand.GetRandomFloat(.5f, .75f), 0f, 0, 1, c.ID);
					}

				}

				// Both sides of the anchor link are cleared before the death bomb, the hp zeroing
				// and the "subduedie" animation.
				if(c.grabAnchor > -1)
				{
					Character target = CharMgr.character[c.grabAnchor];
					target.grabSatellite = -1;
					c.grabAnchor = -1;
					
					HitManager.MakeDeathBomb(target);
					
					Sound.PlaySnd(Sound.sfxIdx, "bigsand", target.loc);
					target.hp = 0;
					target.anim.SetAnim("subduedie", false, true);
					
					Bestiary.monsters.MonsterDef targetDef = Bestiary.monsters.MonsterCatalog.monsterDef[target.monsterIdx];
					// Kill credit and XP apply only to mage monsters. The main player always gets
					// the kill, and the local co-op partner gets it too.
					if(targetDef.gameMonster.mage)
					{
						
						PlayerMgr.GetMainPlayer().bestiary.AddKill(target);

						if (PlayerMgr.IsLocalCoopMode())
						{
							PlayerMgr.GetLocalCoopPlayer().bestiary.AddKill(target);
						}

						// if anybody was dying, they don't get the benefit of death
						if (PlayerMgr.IsLocalOrRemoteCoopMode())
						{
							// Only player slots 0 and 1 are checked. Any local player still dying
							// is marked hazeburnt, given reviveFrame 2, announced as revived, and
							// has XP recovered.
							for (int i = 0; i < 2; i++)
							{
								Player p = PlayerMgr.player[i];
								if(p.isLocal && p.GetCharacter().dyingFrame > 0)
								{
									p.stats.hazeburnt = true;
									p.GetCharacter().reviveFrame = 2f;
									NetworkEvents.OnPlayerRevived(p.ID, false);
									p.stats.RecoverXP();
								}
							}
						}

						CharDeath.GiveXp(target, targetDef);
						
					}
					
					// dyingFrame is set for every anchor target, but the network death event and
					// telemetry are sent only from the host.
					target.dyingFrame = 1f;
					
					if(NetworkMgr.Instance.IsHost())
					{
						NetworkEvents.OnCharacterDeath(CharMgr.character[target.ID], c, false);
						Telemetry.Instance.OnCharacterDeath(target, c, false);
					}

					ProjectMage.hud.GameConsole.WriteLine("Mage slain " + target.ID);
				}

				break;

			case 105:
				BlastMgr.SetBlast(location, 1f, .25f);

				QuakeManager.SetQuake(.15f, location);

				Sound.PlaySnd(Sound.sfxIdx, "chaosbase", location);
				Sound.PlaySnd(Sound.sfxIdx, "chaosbad", location);

				for(int i = 0; i < 12; i++)
				{
					Vector2 dir = Rand.GetRandomVec2(-3000, 1000, -3000, 1000);
					// Each particle's rotation is derived from its own direction through
					// Trig.GetAngle.
					float ang = Common.Trig.GetAngle(dir, new Vector2());
					
					ParticleManager.AddRefractParticle(41, location, dir, Rand.GetRandomFloat(.35f, .5f), ang, -1, 16, c.ID);
				}

				break;
			case 106:
				BlastMgr.SetBlast(location, 1f, .5f);

			    QuakeManager.SetQuake(.5f, location);

				Sound.PlaySnd(Sound.sfxIdx, "chaosbase", location);
				Sound.PlaySnd(Sound.sfxIdx, "chaosbad", location);

				Sound.PlaySnd(Sound.sfxIdx, "bossblast", location);

				// Code 106 is a larger version of 105: a stronger quake, an extra "bossblast"
				// sound, and two batches of 24 particles, the second with wider random range and
				// larger scale.
				for(int i = 0; i < 24; i++)
				{
					Vector2 dir = Rand.GetRandomVec2(3000, -1000, 3000, -1000);
					float ang = Common.Trig.GetAngle(dir, new Vector2());

					ParticleManager.AddRefractParticle(41, location, dir, Rand.GetRandomFloat(.35f, .65f), ang, -1, 16, c.ID);
				}

				for(int i = 0; i < 24; i++)
				{
					Vector2 dir = Rand.GetRandomVec2(5000, -1000, 5000, -1000);
					float ang = Common.Trig.GetAngle(dir, new Vector2());

					ParticleManager.AddRefractParticle(41, location, dir, Rand.GetRandomFloat(.65f, .95f), ang, -1, 17, c.ID);
				}

				break;
			// Unhandled codes return false; every handled case breaks to the shared return true.
			default:
				return false;
			}

			return true;
		}

		/// <summary>
		/// Charm 43 grants buff 0 at half of max HP times its value, and charm 42 grants buff 15 at
		/// half of max MP times its value, both with duration 5. Charm 46 adds a quarter of max
		/// rage times its value, capped at the maximum: max 100 with value 2 adds 50, so 70 becomes
		/// 100.
		/// </summary>
		private void ApplyRiposteCharms(Character c, Player p)
		{
			float revengeHealVal = p.equipment.GetCharmVal(46);
			float revengeBuffVal = p.equipment.GetCharmVal(43);
			float revengeSpecBuffVal = p.equipment.GetCharmVal(42);
			
			if(revengeBuffVal > 0)
			{
				c.buffs.SetBuff(0, p.stats.GetMaxHP(true) * 0.5f * revengeBuffVal, 5f, 0f);
			}
			if(revengeSpecBuffVal > 0)
			{
				c.buffs.SetBuff(15, p.stats.GetMaxMP(true) * 0.5f * revengeSpecBuffVal, 5f, 0f);
			}
			if(revengeHealVal > 0)
			{
				float rage = p.stats.GetMaxRage();
			    c.rage += rage * .25f * revengeHealVal;
				if(c.rage > rage)
					c.rage = rage;
			}

		}
	}
}
