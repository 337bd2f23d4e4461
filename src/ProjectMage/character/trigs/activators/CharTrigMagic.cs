/*
 * Turns animation trigger ids into magic effects: particles, sounds, screen quakes, stamina drain,
 * debuffs and minion spawns. TryTrigs switches on the trigger id and returns false only when no
 * case matches. Most cases pick an element, either from the local player's weapon or from
 * mDef.gameMonster.GetElem(c), and use it to choose a particle list through GetList. Many spawning
 * cases run only for the local player or for a non-player character on the host, and then repeat
 * the spawn through NetworkEvents.OnAddParticle. The stream case writes its new particle's index
 * to c.trigs.lastFlame and links each new flame to the lastFlame argument.
 */
using System;
using ProjectMage.particles;
using LootHero.loot;
using Common;
using ProjectMage.character.def;
using Bestiary;
using Bestiary.monsters;
using Cyrira;
using ProjectMage.sfx;
using ProjectMage.player;
using ProjectMage.director;
using ProjectMage.character.buffs;
using LootHero.loot.types;

namespace ProjectMage.character.trigs.activators
{
	/// <summary>
	/// Activator for magic triggers; besides the inherited members it holds only two private
	/// trigger and particle constants and a static random source.
	/// </summary>
	public class CharTrigMagic : CharTrigActivator
	{
		/// <summary>
		/// Every matched case returns true even when its gating conditions skip all work, so a true
		/// result means the trigger was recognised, not that anything was spawned.
		/// </summary>
		public override bool TryTrigs(int trig, Vector2 location,
										float rotation, int face, Vector2 straj,
										Character c, Cyrira.character.def.Part part,
										bool continuous, MonsterDef mDef,
										Vector2 scaling, bool flip, int lastFlame)
		{
			switch(trig)
			{
				// Only the local player reads the equipped weapon and broadcasts the particle. A
				// non-player character (playerIdx < 0) spawns a local-only copy, and a remote
				// player spawns nothing here.
				case Triggers.TRIGGER_RUNIC_ATTACK:
					if (c.IsLocalPlayer())
					{
						Player player = PlayerMgr.player[c.playerIdx];
						LootDef weapon = player.equipment.GetLoot(player.equipment.GetWeaponSlotIdx());
						if (weapon != null)
						{
							int elem = LootWeapon.GetElem(weapon);
							// The particle appears 90 units above the character's location, with
							// zero velocity and scale 1.
							ParticleManager.AddParticle( ParticleCatalog.particle[ParticleCatalog.RUNIC_ATTACK].GetList(elem), ParticleCatalog.RUNIC_ATTACK, c.loc + new Vector2( 0, -90), new Vector2(), 1f, 0f, 0, elem, c.ID);
							NetworkEvents.OnAddParticle(ParticleCatalog.particle[ParticleCatalog.RUNIC_ATTACK].GetList(elem), ParticleCatalog.RUNIC_ATTACK, c.loc + new Vector2( 0, -90), new Vector2(), 1f, 0f, 0, elem, c.ID);
						}
					}
					else
					{
						if (c.playerIdx < 0)
						{
							int elem = mDef.gameMonster.GetElem(c);
							// Monster elements are offset by 100 in both the list lookup and the
							// aux value, which keeps them apart from weapon element values.
							ParticleManager.AddParticle( ParticleCatalog.particle[ParticleCatalog.RUNIC_ATTACK].GetList(100 + elem), ParticleCatalog.RUNIC_ATTACK, c.loc + new Vector2( 0, -90), new Vector2(), 1f, 0f, 0, 100 + elem, c.ID);
						}
					}
				break;
				case Triggers.TRIGGER_MAGIC_FLASH:
					// Same ownership split as the runic attack, with a stamina cost and a quake
					// added for the local player.
					if (c.IsLocalPlayer())
					{
						Player player = PlayerMgr.player[c.playerIdx];
						LootDef weapon = player.equipment.GetLoot(player.equipment.GetWeaponSlotIdx());
						if (weapon != null)
						{
							// The base cost of 12 is reduced by the artifact value read with key
							// 3, taken as a percentage, and then scaled by the weapon's burn
							// adjustment. With an artifact value of 25 and an adjustment of 1.2,
							// the cost is 12 * 0.75 * 1.2 = 10.8.
							float burnedStamina = 12;
							
							burnedStamina *= 1 - ( player.equipment.GetArtifactVal( 3) * 0.01f);
							burnedStamina *= player.equipment.GetWeaponStaminaBurnAdjust();
							c.stamina -= burnedStamina;
							// Flags the drain on the character's update state as well as lowering
							// stamina.
							c.update.burnedStamina = true;
							
							int elem = LootWeapon.GetElem(weapon);
							ParticleManager.AddParticle( ParticleCatalog.particle[ParticleCatalog.MAGIC_FLASH].GetList(elem), ParticleCatalog.MAGIC_FLASH, c.loc + new Vector2( 0, -90), new Vector2(), 1f, 0f, 0, elem, c.ID);
							NetworkEvents.OnAddParticle(ParticleCatalog.particle[ParticleCatalog.MAGIC_FLASH].GetList(elem), ParticleCatalog.MAGIC_FLASH, c.loc + new Vector2( 0, -90), new Vector2(), 1f, 0f, 0, elem, c.ID);
							QuakeManager.SetQuake(0.5f, c.loc + new Vector2( 0, 10));
						}
					}
					else
					{
						if (c.playerIdx < 0)
						{
							int elem = mDef.gameMonster.GetElem(c);
							ParticleManager.AddParticle( ParticleCatalog.particle[ParticleCatalog.MAGIC_FLASH].GetList(100 + elem), ParticleCatalog.MAGIC_FLASH, c.loc + new Vector2( 0, -90), new Vector2(), 1f, 0f, 0, 100 + elem, c.ID);
						}
					}
				break;
				case Triggers.TRIGGER_START_BREATH:
					// Runs for any player index, local or remote, but only while an item is being
					// used (useItemIdx > -1).
					if (c.playerIdx > -1)
					{
						Player player = PlayerMgr.player[c.playerIdx];
						int useIdx = player.equipment.useItemIdx;
						if (useIdx > -1)
						{
							PlayerItem useItem = player.equipment.invItem[useIdx];
							LootDef ld = LootCatalog.lootDef[ useItem.lootIdx];
							// Each breath flag on the item plays its own sound, so an item with
							// several breath flags plays several sounds at once.
							foreach( int f in ld.flags)
							{
								switch(f)
								{
									case LootConsumable.FLAG_BREATH_AERO:
										Sound.PlaySnd( Sound.sfxIdx, "windblast", location, false, -1);
									break;
									case LootConsumable.FLAG_BREATH_DRACO:
										Sound.PlaySnd( Sound.sfxIdx, "firebreath", location, false, -1);
									break;
									case LootConsumable.FLAG_BREATH_KINETO:
										Sound.PlaySnd( Sound.sfxIdx, "forceblast", location, false, -1);
									break;
									case LootConsumable.FLAG_BREATH_NECRO:
										Sound.PlaySnd( Sound.sfxIdx, "skullshort", location, false, -1);
									break;
									case LootConsumable.FLAG_BREATH_TERRA:
										Sound.PlaySnd( Sound.sfxIdx, "fungusmine", location, false, -1);
									break;
								}
							}
						}
					}
				break;
				case Triggers.TRIGGER_BREATH:
					// Fires only on continuous calls, using the same used-item lookup as the
					// start-breath case.
					if (continuous && c.playerIdx > -1)
					{
						Player player = PlayerMgr.player[c.playerIdx];
						int useIdx = player.equipment.useItemIdx;
						if (useIdx > -1)
						{
							PlayerItem useItem = player.equipment.invItem[useIdx];
							LootDef ld = LootCatalog.lootDef[ useItem.lootIdx];
							// Starts at 13, so an item with no breath flag still produces a
							// breath. When several breath flags are present, the last one in
							// ld.flags decides the element.
							int elem = 13;
							foreach( int f in ld.flags)
							{
								switch(f)
								{
									case LootConsumable.FLAG_BREATH_AERO:
										elem = 13;
									break;
									case LootConsumable.FLAG_BREATH_DRACO:
										elem = 11;
									break;
									case LootConsumable.FLAG_BREATH_KINETO:
										elem = 15;
									break;
									case LootConsumable.FLAG_BREATH_NECRO:
										elem = 19;
									break;
									case LootConsumable.FLAG_BREATH_TERRA:
										elem = 5;
									break;
								}
							}
							// The main breath moves along straj * 50. The spit particle adds a
							// random offset of up to ±300 on each axis.
							ParticleManager.AddParticle( ParticleCatalog.particle[ParticleCatalog.BREATH].GetList(elem ), ParticleCatalog.BREATH, location, straj * 50, 1f, rotation, 0, elem, c.ID);
							ParticleManager.AddParticle( ParticleCatalog.particle[ParticleCatalog.BREATH_SPIT].GetList(elem ), ParticleCatalog.BREATH_SPIT, location, straj * 50 + Rand.GetRandomVec2( -1, 1, -1, 1) * 300, 1f, rotation, 0, elem, c.ID);
							QuakeManager.SetQuake(0.5f,location);
							BlastMgr.SetBlast(location, 0.01f, 1);
						}
					}
				break;
				case Triggers.TRIGGER_MAGIC_BUILD:
				case Triggers.TRIGGER_MAGIC_BUILD_2:
				case Triggers.TRIGGER_MAGIC_BUILD_NONCONTINUOUS:
					// The non-continuous variant runs only on non-continuous calls, and the two
					// build variants run only on continuous ones. The single & evaluates both
					// boolean sides, which gives the same result as &&.
					bool okToDo = false;
					if (trig == Triggers.TRIGGER_MAGIC_BUILD_NONCONTINUOUS && !continuous)
					{
						okToDo = true;
					}
					if ( (trig == Triggers.TRIGGER_MAGIC_BUILD || trig == Triggers.TRIGGER_MAGIC_BUILD_2) & continuous)
					{
						okToDo = true;
					}
					if (okToDo)
					{
						int elem = mDef.gameMonster.GetElem(c);
						int lst = ParticleCatalog.particle[ParticleCatalog.MAGIC_BUILD].GetList(elem);
						int cur = -1;
						// While aiming, the given location is replaced by the part's draw position
						// relative to the character.
						if (c.draw.aiming)
						{
							location = c.loc + part.drawLoc;
						}
						// Finds this character's existing build particle. BUILD matches aux below
						// PIN_AWAKE, BUILD_2 matches aux at or above it, and the non-continuous
						// variant matches either. If several match, the last index wins.
						for (int i = 0; i < ParticleManager.particleList[ lst].totalParticles; i++)
						{
							Particle p = ParticleManager.particleList[ lst].particle[i];
							if (p.exists && p.type == ParticleCatalog.MAGIC_BUILD && p.owner == c.ID)
							{
								if ( (trig == Triggers.TRIGGER_MAGIC_BUILD && p.aux < ParticleCatalog.PIN_AWAKE) || (trig == Triggers.TRIGGER_MAGIC_BUILD_2 && p.aux >= ParticleCatalog.PIN_AWAKE) || trig == Triggers.TRIGGER_MAGIC_BUILD_NONCONTINUOUS)
								{
									cur = i;
								}
							}
						}
						if (cur > -1)
						{
							// Reuses the found particle instead of adding another. Its traj stores
							// the offset from the character and its size is scaling.X + scaling.Y.
							ParticleManager.particleList[ lst].particle[ cur].loc = location;
							ParticleManager.particleList[ lst].particle[ cur].traj = location - c.loc;
							ParticleManager.particleList[ lst].particle[ cur].size = scaling.X + scaling.Y;
							// Frame grows by 0.1 per call and stops once it reaches 0.5, which
							// takes about five calls from zero.
							if (ParticleManager.particleList[ lst].particle[ cur].frame < 0.5f)
							{
								ParticleManager.particleList[ lst].particle[ cur].frame += 0.1f;
							}
						}
						else
						{
							// A new BUILD_2 particle gets PIN_AWAKE added to its aux, which is how
							// the scan above tells the two build stages apart.
							ParticleManager.particleList[ lst].AddParticle( ParticleCatalog.MAGIC_BUILD, location, new Vector2(), scaling.X + scaling.Y, 0f, 0, elem + ( (trig == Triggers.TRIGGER_MAGIC_BUILD_2) ? ParticleCatalog.PIN_AWAKE:0), c.ID);
						}
					}
				break;
				case Triggers.TRIGGER_AURA_FARM:
					// Non-player characters spawn on the host, and players spawn on their own
					// machine. The network event lets other peers show the same particles.
					if ( (!c.IsPlayer() && NetworkMgr.Instance.IsHost()) || (c.IsLocalPlayer()))
					{
						int elem = mDef.gameMonster.GetElem(c);
						int lst = ParticleCatalog.particle[ParticleCatalog.MAGIC_BUILD].GetList(elem);
						// Six bits are spawned. Each is placed along straj at a random fraction sz
						// in [0,1) times 1.8, with Y negated, and gets a random spread scaled by
						// scaling.Y.
						for (int i = 0; i < 6; i++)
						{
							float sz = Rand.GetRandomFloat(0,1);
							ParticleManager.particleList[ lst].AddParticle(ParticleCatalog.AURA_BIT, location + straj * sz * 1.8f * new Vector2( 1, -1), straj * sz * 25 * new Vector2( 1, -1) + Rand.GetRandomVec2(-scaling.Y, scaling.Y, -scaling.Y, scaling.Y) * 100, scaling.Y, 0f,0, elem, c.ID);
							NetworkEvents.OnAddParticle(lst, ParticleCatalog.AURA_BIT, location + straj * sz * 1.8f * new Vector2( 1, -1), straj * sz * 25 * new Vector2( 1, -1) + Rand.GetRandomVec2(-scaling.Y, scaling.Y, -scaling.Y, scaling.Y) * 100, scaling.Y, 0f,0, elem, c.ID);
						}
					}
				break;
				case Triggers.TRIGGER_BUFF_BEAM:
					// Every continuous call removes this character's existing beam in the list and
					// adds a fresh one, so each character has at most one beam there. The beam is
					// rotated by π when the character faces 1.
					if (continuous)
					{
						int elem = mDef.gameMonster.GetElem(c);
						int lst = ParticleCatalog.particle[ParticleCatalog.BUFF_BEAM].GetList(elem);
						for (int i = 0; i < ParticleManager.particleList[ lst].totalParticles; i++)
						{
							if (ParticleManager.particleList[ lst].particle[i].exists && ParticleManager.particleList[ lst].particle[i].owner == c.ID && ParticleManager.particleList[ lst].particle[i].type == ParticleCatalog.BUFF_BEAM)
							{
								ParticleManager.particleList[ lst].particle[i].exists = false;
							}
						}
						ParticleManager.particleList[ lst].AddParticle( ParticleCatalog.BUFF_BEAM, location, new Vector2( 0,0), 0f, ( (c.face == 1)?(float)Math.PI:0) + rotation, 0, elem, c.ID);
					}
				break;
				case Triggers.TRIGGER_MAGIC_ATK_LASER:
					// Needs an active AI with a target. The target receives the debuff on every
					// continuous call: confused by default, cursed when the element is 41.
					if (continuous && c.charAI.active && c.charAI.targetIdx > -1)
					{
						int elem = mDef.gameMonster.GetElem(c);
						int debuff = CharBuffs.DEBUFF_CONFUSED;
						if (elem == 41)
						{
							debuff = CharBuffs.DEBUFF_CURSED;
						}
						CharMgr.character[c.charAI.targetIdx].buffs.SetBuff(debuff, 1f, 0.5f);

						int lst = ParticleCatalog.particle[ParticleCatalog.BUFF_BEAM].GetList(elem);
						if (c.draw.aiming)
						{
							location = c.loc + part.drawLoc;
						}
						float cnt = 0;
						bool notFirst = false;
						// Removes this character's previous laser particles and carries the size
						// of the last one into cnt, so the new particle keeps the old size.
						// notFirst records whether a laser already existed.
						for (int i = 0; i < ParticleManager.particleList[ lst].totalParticles; i++)
						{
							if (ParticleManager.particleList[ lst].particle[i].exists && ParticleManager.particleList[ lst].particle[i].owner == c.ID && ParticleManager.particleList[ lst].particle[i].type == ParticleCatalog.MAGIC_LASER)
							{
								cnt = ParticleManager.particleList[ lst].particle[i].size;
								ParticleManager.particleList[ lst].particle[i].exists = false;
								notFirst = true;
							}
						}
						// The first frame plays the opening sound. Later frames play the loop at
						// most once per 0.3-second timer window.
						if (!notFirst)
						{
							Sound.PlaySnd( Sound.sfxIdx, "basslaser", location, false, -1);
						} else
						{
							if (Sound.CanPlayTimerSnd( Sound.TIMER_BASS_LASER))
							{
								Sound.PlaySnd( Sound.sfxIdx, "bassloop", location, false, -1);
								Sound.SetTimer( Sound.TIMER_BASS_LASER, 0.3f);
							}
						}
						
						// The target index goes in the argument slot where the other cases pass 0.
						ParticleManager.particleList[ lst].AddParticle( ParticleCatalog.MAGIC_LASER, location, new Vector2( 0,0), cnt, 0f, c.charAI.targetIdx, elem, c.ID);
					}
				break;
				
				case Triggers.TRIGGER_MAGIC_ATK_STREAM:
				case Triggers.TRIGGER_MAGIC_STREAM_NONCONTINUOUS:
					int elemFire = mDef.gameMonster.GetElem(c);
					// && binds tighter than ||, so ATK_STREAM runs only on continuous calls and
					// STREAM_NONCONTINUOUS only on non-continuous ones.
					if (continuous && trig == Triggers.TRIGGER_MAGIC_ATK_STREAM || (!continuous && trig == Triggers.TRIGGER_MAGIC_STREAM_NONCONTINUOUS))
					{
						int lst = ParticleCatalog.particle[ParticleCatalog.MAGIC_STREAM].GetList(elemFire);
						// Element 27 adds extra effects. dist is one hundredth of straj's length,
						// so a length of 300 gives 3. Each of three passes adds an aura bit and a
						// smoke puff, the smoke at rotation ±0.5 rad (plus π when face is 1),
						// offset 32 units with Y negated.
						if (elemFire == 27)
						{
							float dist = straj.Length() * 0.01f;
							QuakeManager.SetQuake(1f,location);
							for (int i = 0; i < 3; i++)
							{
								ParticleManager.AddAdditiveParticle( ParticleCatalog.AURA_BIT, location + straj * dist * new Vector2(1, -1), straj * Rand.GetRandomFloat(1,50) * new Vector2( 1, -1), dist * 2, rotation, 0, 27, c.ID);
								float ang = rotation + Rand.GetRandomFloat(-0.5f, 0.5f);
								if (face == 1)
								{
									ang += (float)Math.PI;
								}
								Vector2 off = new Vector2( (float)Math.Cos(ang), (float)Math.Sin(ang)) * 32 * new Vector2( 1, -1);
								ParticleManager.AddAdditiveParticle( ParticleCatalog.SMOKE, location + off * dist, off * Rand.GetRandomFloat(25,50) * new Vector2( 1, -1), dist, ang, 0, 27, c.ID);
							}
							// Jitters the stream direction by up to ±20 per axis before the main
							// particle is spawned.
							straj += Rand.GetRandomVec2(-20,20,-20,20);
						}
						float sz = scaling.X + scaling.Y;
						// Velocity is straj * 25 with Y negated, plus a random spread of ±sz*100
						// per axis, where sz = scaling.X + scaling.Y. The add returns the slot
						// index, or -1 if the particle was not added.
						int n = ParticleManager.particleList[ lst].AddParticle( ParticleCatalog.MAGIC_STREAM, location, straj * 25 * new Vector2( 1, -1) + Rand.GetRandomVec2(-sz, sz, -sz, sz) * 100, 0f, 0f, 0, elemFire, c.ID);
						if (n > -1)
						{
							// The new flame's face stores the previous flame's index only if that
							// slot still holds this character's stream particle, which chains
							// successive flames together. lastFlame is then updated whenever a
							// particle was added.
							if (lastFlame > -1)
							{
								Particle ll = ParticleManager.particleList[ lst].particle[ lastFlame];
								if (ll.exists && ll.owner == c.ID && ll.type == ParticleCatalog.MAGIC_STREAM)
								{
									ParticleManager.particleList[ lst].particle[ n].face = lastFlame;
								}
							}
							c.trigs.lastFlame = n;
						}
					}
				break;
				case Triggers.TRIGGER_MAGIC_ATK_BLAST:
					if ( (!c.IsPlayer() && NetworkMgr.Instance.IsHost()) || (c.IsLocalPlayer()))
					{
						int elem = mDef.gameMonster.GetElem(c);
						int lst = ParticleCatalog.particle[ParticleCatalog.MAGIC_BLAST_FARM].GetList(elem);
						// Straj is passed with Y negated as the velocity, as in the bolt and
						// seeker cases below.
						ParticleManager.particleList[ lst].AddParticle( ParticleCatalog.MAGIC_BLAST_FARM, location, straj * new Vector2( 1, -1), 0f,0f, 0, elem, c.ID);
						NetworkEvents.OnAddParticle( lst, ParticleCatalog.MAGIC_BLAST_FARM, location, straj * new Vector2( 1, -1), 0f,0f, 0, elem, c.ID);
					}
				break;
				case TRIG_BOLT_SHOT:
					if ( (!c.IsPlayer() && NetworkMgr.Instance.IsHost()) || (c.IsLocalPlayer()))
					{
						int elem = mDef.gameMonster.GetElem(c);
						int lst = ParticleCatalog.particle[PARTICLE_BOLT_SHOT].GetList(elem);
						// Uses this class's own trigger and particle constants rather than catalog
						// values.
						ParticleManager.particleList[ lst].AddParticle( PARTICLE_BOLT_SHOT, location, straj * new Vector2( 1, -1), 0f,0f, 0, elem, c.ID);
						NetworkEvents.OnAddParticle( lst, PARTICLE_BOLT_SHOT, location, straj * new Vector2( 1, -1), 0f,0f, 0, elem, c.ID);
					}
				break;
				case Triggers.TRIGGER_MAGIC_ATK_SEEKER:
					if ( (!c.IsPlayer() && NetworkMgr.Instance.IsHost()) || (c.IsLocalPlayer()))
					{
						int elem = mDef.gameMonster.GetElem(c);
						int lst = ParticleCatalog.particle[ParticleCatalog.MAGIC_SEEKER_FARM].GetList(elem);
						// The initial rotation is the angle of the Y-negated straj taken from the
						// origin.
						ParticleManager.particleList[ lst].AddParticle( ParticleCatalog.MAGIC_SEEKER_FARM, location, straj * new Vector2( 1, -1), 0f, Trig.GetAngle(straj * new Vector2( 1, -1), new Vector2()), 0, elem, c.ID);
						NetworkEvents.OnAddParticle( lst, ParticleCatalog.MAGIC_SEEKER_FARM, location, straj * new Vector2( 1, -1), 0f, Trig.GetAngle(straj * new Vector2( 1, -1), new Vector2()), 0, elem, c.ID);
					}
				break;
				case Triggers.TRIGGER_SWAPPER:
					// Spawns locally with no ownership gate and no network event, and passes -1
					// where other cases pass 0.
					ParticleManager.AddParticle( ParticleCatalog.particle[ParticleCatalog.SWAPPER].GetList(mDef.gameMonster.GetElem(c)), ParticleCatalog.SWAPPER, location, new Vector2(), 1f, 0f, -1, mDef.gameMonster.GetElem(c), c.ID);
				break;
				case Triggers.TRIGGER_SWAP_DEST:
					// Only records the destination on the character's update state; nothing is
					// spawned.
					c.update.swapDest = location;
				break;
				case Triggers.TRIGGER_MAGIC_ATK_AREA:
					if ( (!c.IsPlayer() && NetworkMgr.Instance.IsHost()) || (c.IsLocalPlayer()))
					{
						int elem = mDef.gameMonster.GetElem(c);
						int lst = ParticleCatalog.particle[ParticleCatalog.MAGIC_AREA_FARM].GetList(elem);
						// Area particles go to the back list, except for element 26, which stays
						// in the front list.
						int backLst = ParticleManager.GetBackList(lst);
						if (elem == 26)
						{
							backLst = lst;
						}
						ParticleManager.particleList[ backLst].AddParticle( ParticleCatalog.MAGIC_AREA_FARM, location, new Vector2(), scaling.Y, 0f, 0, elem, c.ID);
						NetworkEvents.OnAddParticle( backLst, ParticleCatalog.MAGIC_AREA_FARM, location, new Vector2(), scaling.Y, 0f, 0, elem, c.ID);
					}
				break;
				case Triggers.TRIGGER_MAGIC_ATK_METEORS:
					if ( (!c.IsPlayer() && NetworkMgr.Instance.IsHost()) || (c.IsLocalPlayer()))
					{
						int elem = mDef.gameMonster.GetElem(c);
						int lst = ParticleCatalog.particle[ParticleCatalog.MAGIC_METEOR_FARM].GetList(elem);
						int backLst = ParticleManager.GetBackList(lst);
						// Meteors ask the particle definition whether this element must stay in
						// the front list, instead of checking a fixed element.
						if (ParticleCatalog.particle[ParticleCatalog.MAGIC_METEOR_FARM].NeverOverrideWithBackList(elem))
						{
							backLst = lst;
						}
						ParticleManager.particleList[ backLst].AddParticle( ParticleCatalog.MAGIC_METEOR_FARM, location, new Vector2(), scaling.Y, 0f, 0, elem, c.ID);
						NetworkEvents.OnAddParticle( backLst, ParticleCatalog.MAGIC_METEOR_FARM, location, new Vector2(), scaling.Y, 0f, 0, elem, c.ID);
					}
				break;
				case Triggers.TRIGGER_MAGIC_ATK_BOMBS:
					if ( (!c.IsPlayer() && NetworkMgr.Instance.IsHost()) || (c.IsLocalPlayer()))
					{
						int elem = mDef.gameMonster.GetElem(c);
						// Bombs always go to the back list.
						int lst = ParticleManager.GetBackList(ParticleCatalog.particle[ParticleCatalog.MAGIC_BOMB_FARM].GetList(elem));
						ParticleManager.particleList[ lst].AddParticle( ParticleCatalog.MAGIC_BOMB_FARM, location, new Vector2(), scaling.Y, 0f, 0, elem, c.ID);
						NetworkEvents.OnAddParticle( lst, ParticleCatalog.MAGIC_BOMB_FARM, location, new Vector2(), scaling.Y, 0f, 0, elem, c.ID);
					}
				break;
				case Triggers.TRIGGER_MAGIC_ATK_COLUMN:
					if ( (!c.IsPlayer() && NetworkMgr.Instance.IsHost()) || (c.IsLocalPlayer()))
					{
						int elem = mDef.gameMonster.GetElem(c);
						int lst = ParticleCatalog.particle[ParticleCatalog.MAGIC_COLUMN_FARM].GetList(elem);
						ParticleManager.GetBackList(lst);
						// The column keeps straj unflipped as its velocity and is added to lst.
						ParticleManager.particleList[ lst].AddParticle( ParticleCatalog.MAGIC_COLUMN_FARM, location, straj, scaling.Y, 0f, 0, elem, c.ID);
						NetworkEvents.OnAddParticle( lst, ParticleCatalog.MAGIC_COLUMN_FARM, location, straj, scaling.Y, 0f, 0, elem, c.ID);
					}
				break;
				case Triggers.TRIGGER_SPECIAL_SUMMON:
					// Only the host spawns minions. The spawn point starts at the AI target if
					// there is one, otherwise at the caster.
					if (NetworkMgr.Instance.IsHost())
					{
						Vector2 p = c.loc;
						if (c.charAI.active && c.charAI.targetIdx > -1)
						{
							p = CharMgr.character[ c.charAI.targetIdx].loc;
						}
						// The random offset is ±100 horizontally and 400–500 units up. Y is then
						// snapped to the ground. If a collision test 16 units above that ground
						// hits, the spawn falls back to the caster's location.
						p += Rand.GetRandomVec2( -100, 100, -500, -400);
						p.Y = CharCols.GetGround(p);
						if (CharCols.TestCol( p + new Vector2( 0, -16f), false, 0f))
						{
							p = c.loc;
						}
						string minion = null;
						int elem = mDef.gameMonster.GetElem(c);
						// Only element 25 maps to a minion, so other elements reach this case and
						// spawn nothing.
						if (elem == 25)
						{
							minion = "doll";
						}
						if (minion != null)
						{
							// A successful add (n > -1) sets bossSpawn to 15, plays the drop-in
							// animation, and announces the spawn to peers.
							int n = CharMgr.AddCharacter(p, c.face, minion);
							if (n > -1)
							{
								CharMgr.character[n].bossSpawn = 15f;
								if (elem == 25)
								{
									CharMgr.character[n].anim.SetAnim("dropin", false, true);
								}
								NetworkEvents.OnCharacterSpawn(n, false, 0f);
							}
						}
					}
				break;
				case Triggers.TRIGGER_RUNIC_BUILD:
					if ( (!c.IsPlayer() && NetworkMgr.Instance.IsHost()) || (c.IsLocalPlayer()))
					{
						int elem = mDef.gameMonster.GetElem(c);
						// Uses the build particle in the back list, marked by adding ELEM_BURST to
						// its aux.
						int lst = ParticleManager.GetBackList(ParticleCatalog.particle[ParticleCatalog.MAGIC_BUILD].GetList(elem));
						ParticleManager.particleList[ lst].AddParticle( ParticleCatalog.MAGIC_BUILD, location, new Vector2(), scaling.Y, 0f, 0, elem + ParticleCatalog.ELEM_BURST, c.ID);
						NetworkEvents.OnAddParticle( lst, ParticleCatalog.MAGIC_BUILD, location, new Vector2(), scaling.Y, 0f, 0, elem + ParticleCatalog.ELEM_BURST, c.ID);
					}
				break;
				default:
					// Unmatched trigger ids return false.
					return false;
			}
			return true;
		}
		private const int TRIG_BOLT_SHOT = 92;
		private const int PARTICLE_BOLT_SHOT = 100;
		/// <summary>
		/// A single random source shared by all instances of this class.
		/// </summary>
		static Common.Rand Rand = new Rand();
	}
}
