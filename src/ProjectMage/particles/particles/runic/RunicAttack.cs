/*
 * Runs a runic weapon attack when its particle is created: it charges the attacking character,
 * starts a cooldown, spawns the attack's follow-up effects, and then draws itself as a tinted
 * sprite that fades out. Init is the entry point. It reads the character's charged loot definition
 * and works out the cost, then dispatches on a loot field to one of the Make helpers. Each helper
 * picks particles or buffs by the particle's aux value. Nearly every particle or buff applied
 * locally is paired with a NetworkEvents call carrying the same arguments, so other peers
 * reproduce it. The helper effects are only spawned on the machine that controls the character.
 */
using System;
using System.Linq;
using ProjectMage.sfx;
using ProjectMage.texturesheet;
using ProjectMage.character;
using ProjectMage.player;
using LootHero.loot;
using Common;
using NetworkingCommon;

namespace ProjectMage.particles.particles.runic
{
	/// <summary>
	/// Particle behaviour for a runic attack; all per-instance state lives in the Particle passed
	/// to each method, so one instance serves every such particle.
	/// </summary>
	public class RunicAttack : BaseParticle
	{
		/// <summary>
		/// Copies the spawn arguments onto the particle before base.Init, so the base sees fully
		/// set fields. The cost, buff and effect work that follows only runs when the owner index
		/// points at a character that exists.
		/// </summary>
		public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int aux, int owner)
		{
			Sound.PlaySnd(Sound.sfxIdx, "rune_atk", loc, false, -1);
			p.loc = loc;
			p.traj = traj;
			p.size = size;
			p.rotation = rotation;
			p.flags = flags;
			p.aux = aux;
			p.owner = owner;
			// Draw reads frame as its fade and grow value, so 0.25 here gives full alpha (0.25 × 4
			// = 1) and scale 1 on the first draw.
			p.frame = 0.25f;
			base.Init(p, loc, traj, size, rotation, flags, aux, owner);

			if (p.owner > -1 && CharMgr.character[p.owner].exists)
			{
				// The owning character: the cost comes out of its rage and mp, and the Make
				// helpers take their positions and facing from it.
				Character c = CharMgr.character[p.owner];

				// These start as false and zero and are only changed by GetRunicAttackCost. A
				// character with no player, or one whose GetPlayer returns null, therefore pays
				// nothing and gets no cooldown, even though cost holds the loot's base value.
				bool consumeRage = false;
				bool consumeMp = false;
				float cd = 0.0f;

				// A charge loot index outside the catalog skips the cost and effects, but the
				// burst after this block still spawns.
				if (c.chargeLootIdx > -1 && c.chargeLootIdx < LootCatalog.lootDef.Count)
				{
					LootDef ld = LootCatalog.lootDef[c.chargeLootIdx];
					// Field 0 holds the base cost as a float and field 1, read in the switch
					// below, holds the effect kind as an int.
					float cost = ld.lootField[0].fData;
					
					if (c.playerIdx > -1)
					{
						Player pl = c.GetPlayer();
						// For players the equipped weapon's loot and the charge step replace the
						// base cost. The same call sets through ref which resources to drain and
						// the cooldown length.
						if (pl != null)
							cost = pl.equipment.GetRunicAttackCost(pl.equipment.GetLoot(pl.equipment.GetWeaponSlotIdx()), 
								ld, c.chargeIdx, ref consumeRage, ref consumeMp, ref cd);
					}
					// Both flags can be set, and then the same cost is taken from rage and from
					// mp. No floor is applied here, so the values can go below zero.
					if (consumeRage)
						c.rage -= cost;
					if (consumeMp)
						c.mp -= cost;

					// A cooldown is only stored for a positive cd, keyed by the weapon's loot and
					// the charged loot index.
					if (c.playerIdx > -1 && cd > 0.0f)
					{
						Player pl = c.GetPlayer();
						if (pl != null)
							pl.equipment.SetRunicCooldown(pl.equipment.GetLoot(pl.equipment.GetWeaponSlotIdx()), c.chargeLootIdx, cd);
					}

					// True on the local player's own machine, or on the host for characters that
					// are not remote players, such as ones the host simulates. Checking this
					// before spawning effects and broadcasting them means one peer creates each
					// effect once rather than every peer doing it.
					bool reqLocal = (c.IsLocalPlayer() || (NetworkMgr.Instance.IsHost() && !c.IsRemotePlayer()));

					// Chooses the effect family from loot field 1. A value with no case here
					// spawns no family effect, though the cost and cooldown above were already
					// applied.
					switch (ld.lootField[1].iData)
					{
						case 0:
							if (reqLocal)
							{
								// Kinds 0 and 1 differ only in the buff set first, 5 here and 7
								// below. Both then share the particles from MakeBuff.
								c.buffs.SetBuff(5, 1, 15, 0);
								NetworkEvents.OnSetBuff(c.ID, 5, 1, 15, 0, -1, 0);
								MakeBuff(p, c);
							}
							break;
						case 2:
							if (reqLocal)
								MakeCure(p, c);
							break;
						case 6:
							if (reqLocal)
								MakeAntidote(p, c);
							break;
						case 10:
							if (reqLocal)
								MakeBless(p, c);
							break;
						case 1:
							if (reqLocal)
							{
								c.buffs.SetBuff(7, 1, 15, 0);
								NetworkEvents.OnSetBuff(c.ID, 7, 1, 15, 0, -1, 0);
								MakeBuff(p, c);
							}
							break;
						case 12:
							if (reqLocal)
								MakeSeekers(p, c);
							break;
						case 11:
							if (reqLocal)
								MakeOrbs(p, c);
							break;
						case 8:
							if (reqLocal)
								MakeExplosion(p, c);
							break;
						case 9:
							if (reqLocal)
								MakeColumns(p, c);
							break;
						case 5:
							if (reqLocal)
								MakeTurret(p, c);
							break;
						case 4:
							if (reqLocal)
								MakeOrbits(p, c);
							break;
						case 3:
							if (reqLocal)
								MakeWaves(p, c);
							break;
					}
				}

				// Particle 119 and the 8-piece burst are spawned and broadcast whenever the owner
				// exists, without the reqLocal check used for the family effects.
				ParticleManager.AddParticle(ParticleCatalog.particle[119].GetList(p.aux), 
					119, p.loc, new Vector2(), 0, 0, 0, p.aux, p.owner);
				NetworkEvents.OnAddParticle(ParticleCatalog.particle[119].GetList(p.aux), 
					119, p.loc, new Vector2(), 0, 0, 0, p.aux, p.owner);

				// Eight particles scatter at random angles. Each starts 70 × sz away from the
				// centre and moves outward at 1200 × sz. For example sz = 0.5 starts it 35 units
				// out moving at 600.
				for (int i = 0; i < 8; ++i)
				{
					// One random angle and size per piece is used for both the local spawn and the
					// broadcast. This keeps the peer's copy matching, since drawing new random
					// values would not.
					float ang = hv.GetRandomFloat(0.0f, (float)Math.PI * 2.0f);
					float sz = hv.GetRandomFloat(0.5f, 1.0f);

					ParticleManager.AddParticle(ParticleCatalog.particle[49].GetList(p.aux),
						49, p.loc + new Vector2((float)Math.Cos(ang), (float)Math.Sin(ang)) * 70.0f * sz,
						new Vector2((float)Math.Cos(ang), (float)Math.Sin(ang)) * 1200.0f * sz, 0.1f, ang, 0, p.aux, p.owner);
					NetworkEvents.OnAddParticle(ParticleCatalog.particle[49].GetList(p.aux),
						49, p.loc + new Vector2((float)Math.Cos(ang), (float)Math.Sin(ang)) * 70.0f * sz,
						new Vector2((float)Math.Cos(ang), (float)Math.Sin(ang)) * 1200.0f * sz, 0.1f, ang, 0, p.aux, p.owner);
				}
			}
		}

		/// <summary>
		/// Spawns the visual for the buff kinds, chosen by the rune's aux. Each case picks a
		/// catalog particle and the aux handed to it. Unknown aux values spawn nothing.
		/// </summary>
		void MakeBuff(Particle p, Character c)
		{
			switch (p.aux)
			{
				case 37:
					// (c.face - 0.5f) is -0.5 for face 0 and +0.5 for face 1, which flips offsets
					// and velocities to the facing side: × 10 gives ±5. The × 0 term leaves the
					// spawn directly 40 above p.loc.
					ParticleManager.AddParticle(ParticleCatalog.particle[30].GetList(36), 
						30, p.loc + new Vector2((c.face - 0.5f) * 0, -40), new Vector2((c.face - 0.5f) * 10, 0), 0, 0, p.flags, 
						36, p.owner);
					NetworkEvents.OnAddParticle(ParticleCatalog.particle[30].GetList(36), 
						30, p.loc + new Vector2((c.face - 0.5f) * 0, -40), new Vector2((c.face - 0.5f) * 10, 0), 0, 0, p.flags, 
						36, p.owner);
					break;
				case 39:
					ParticleManager.AddParticle(ParticleCatalog.particle[30].GetList(34), 
						30, p.loc + new Vector2((c.face - 0.5f) * 0, -40), new Vector2((c.face - 0.5f) * 10, 0), 0, 0, p.flags, 
						34, p.owner);
					NetworkEvents.OnAddParticle(ParticleCatalog.particle[30].GetList(34), 
						30, p.loc + new Vector2((c.face - 0.5f) * 0, -40), new Vector2((c.face - 0.5f) * 10, 0), 0, 0, p.flags, 
						34, p.owner);
					break;
				case 11:
					ParticleManager.AddParticle(ParticleCatalog.particle[100].GetList(12), 
						100, p.loc + new Vector2((c.face - 0.5f) * 0, -40), new Vector2((c.face - 0.5f) * 10, 0), 0, 0, p.flags, 
						12, p.owner);
					NetworkEvents.OnAddParticle(ParticleCatalog.particle[100].GetList(12), 
						100, p.loc + new Vector2((c.face - 0.5f) * 0, -40), new Vector2((c.face - 0.5f) * 10, 0), 0, 0, p.flags, 
						12, p.owner);
					break;
				case 10:
					// The rotation -π/2 + (face - 0.5) × 2 tilts the particle by one radian toward
					// the facing side: about -2.57 for face 0 and -0.57 for face 1.
					ParticleManager.AddParticle(ParticleCatalog.particle[114].GetList(11), 
						114, p.loc + new Vector2((c.face - 0.5f) * 60, -20), new Vector2((c.face - 0.5f) * 10, 0), 0, -(float)Math.PI / 2.0f + (c.face - 0.5f) * 2.0f, p.flags, 
						11, p.owner);
					NetworkEvents.OnAddParticle(ParticleCatalog.particle[114].GetList(11), 
						114, p.loc + new Vector2((c.face - 0.5f) * 60, -20), new Vector2((c.face - 0.5f) * 10, 0), 0, -(float)Math.PI / 2.0f + (c.face - 0.5f) * 2.0f, p.flags, 
						11, p.owner);
					break;
				case 6:
					// Face 0 sends it at -100 with rotation π and other faces at +100 with
					// rotation 0, so sprite and motion point the same way.
					ParticleManager.AddParticle(ParticleCatalog.particle[110].GetList(7),
						110, c.loc + new Vector2(0, -50), new Vector2(c.face == 0 ? -100 : 100, 0), 0.1f, c.face == 0 ? (float)Math.PI : 0.0f,
						0, 7, p.owner);
					NetworkEvents.OnAddParticle(ParticleCatalog.particle[110].GetList(7), 
						110, c.loc + new Vector2(0, -50), new Vector2(c.face == 0 ? -100 : 100, 0), 0.1f, c.face == 0 ? (float)Math.PI : 0.0f,
						0, 7, p.owner);
					break;
				case 14:
					ParticleManager.AddParticle(ParticleCatalog.particle[33].GetList(15), 
						33, c.loc + new Vector2(0, -50), new Vector2(100, 0), 0.1f, 0,
						0, 15, p.owner);
					NetworkEvents.OnAddParticle(ParticleCatalog.particle[33].GetList(15), 
						33, c.loc + new Vector2(0, -50), new Vector2(100, 0), 0.1f, 0,
						0, 15, p.owner);
					break;
				case 12:
					ParticleManager.AddParticle(ParticleCatalog.particle[88].GetList(13),
						88, c.loc + new Vector2(0, -50), new Vector2(100, 0), 0.1f, 0,
						0, 13, p.owner);
					NetworkEvents.OnAddParticle(ParticleCatalog.particle[88].GetList(13),
						88, c.loc + new Vector2(0, -50), new Vector2(100, 0), 0.1f, 0,
						0, 13, p.owner);
					break;
				case 2:
					// The same additive particle is added three times with identical arguments,
					// and each is broadcast separately so peers also get three.
					for (int i = 0; i < 3; ++i)
					{
						// The additive and normal helpers take no list argument. The matching
						// broadcast passes 5 next to AddAdditiveParticle and 4 next to
						// AddNormalParticle; this pairing is kept throughout the file.
						ParticleManager.AddAdditiveParticle(34, p.loc, new Vector2(1, 0), 0, c.face == 0 ? (float)Math.PI : 0.0f, 0, 3, p.owner);
						NetworkEvents.OnAddParticle(5, 34, p.loc, new Vector2(1, 0), 0, c.face == 0 ? (float)Math.PI : 0.0f, 0, 3, p.owner);
					}
					break;
				case 41:
					for (int i = 0; i < 3; ++i)
					{
						ParticleManager.AddAdditiveParticle(34, p.loc, new Vector2(1, 0), 0, c.face == 0 ? (float)Math.PI : 0.0f, 0, 22, p.owner);
						NetworkEvents.OnAddParticle(5, 34, p.loc, new Vector2(1, 0), 0, c.face == 0 ? (float)Math.PI : 0.0f, 0, 22, p.owner);
					}
					break;
				case 5:
					ParticleManager.AddAdditiveParticle(33, p.loc, new Vector2(1, 0), 0, c.face == 0 ? (float)Math.PI : 0.0f, 0, 6, p.owner);
					NetworkEvents.OnAddParticle(5, 33, p.loc, new Vector2(1, 0), 0, c.face == 0 ? (float)Math.PI : 0.0f, 0, 6, p.owner);
					break;
				case 18:
					ParticleManager.AddNormalParticle(110, p.loc, new Vector2(1, 0), 0, c.face == 0 ? (float)Math.PI : 0.0f, 0, 19, p.owner);
					NetworkEvents.OnAddParticle(4, 110, p.loc, new Vector2(1, 0), 0, c.face == 0 ? (float)Math.PI : 0.0f, 0, 19, p.owner);
					break;

				default:
					break;
			}
		}

		/// <summary>
		/// Healing runes. Aux 17 puts a regeneration buff on allied players. Every other aux heals
		/// only the caster through buff 0.
		/// </summary>
		void MakeCure(Particle p, Character c)
		{
			switch (p.aux)
			{
				case 17:
					// Starts at 1 so a character with no player still gets a base rate. After the
					// × 25 below that gives 25.
					float restoreRate = 1;
					if (c.playerIdx > -1)
						restoreRate = 1 + 0.25f * c.GetPlayer().stats.GetSoftCappedStat(5, true);
					restoreRate *= 25;

					if (c.playerIdx > -1)
					{
						Player player = c.GetPlayer();
						// Buff 19 is applied to the character of each active non-hostile player,
						// which includes the caster.
						foreach (Player p1 in PlayerMgr.player)
							if (p1.active && p1.charIdx > -1 && !PlayerFaction.GetHostileOneWay(p1.faction.GetFaction(), player.faction.GetFaction()))
							{
								Character c1 = p1.GetCharacter();
								// Each target gets the same rate, worked out once from the
								// caster's stat, for 30 with a last argument of 0.
								c1.buffs.SetBuff(19, restoreRate, 30, 0);
								NetworkEvents.OnSetBuff(c1.ID, 19, restoreRate, 30, 0, -1, 0);
							}
					}
					break;
				default:
					// Non-players heal by a flat 1. Players heal 20 plus a fifth of soft-capped
					// stat 6, so a stat of 50 gives 30.
					float restoreHp = 1;
					if (c.playerIdx > -1)
						restoreHp = 20 + 0.2f * c.GetPlayer().stats.GetSoftCappedStat(6, true);
					c.buffs.SetBuff(0, restoreHp, 5, 0);
					NetworkEvents.OnSetBuff(c.ID, 0, restoreHp, 5, 0, -1, 0);
					break;
			}
		}

		/// <summary>
		/// Aux 15 heals nearby players. Every other aux weakens buffs 1 and 10 on the caster.
		/// </summary>
		void MakeAntidote(Particle p, Character c)
		{
			switch (p.aux)
			{
				case 15:
					float restoreRate = 1;
					if (c.playerIdx > -1)
						restoreRate = 20 + 0.2f * c.GetPlayer().stats.GetSoftCappedStat(6, true);

					if (c.playerIdx > -1)
					{
						Player player = c.GetPlayer();
						foreach (Player p1 in PlayerMgr.player)
							if (p1.active && p1.charIdx > -1)
							{
								Character c1 = p1.GetCharacter();
								// A player qualifies if they are local or their faction is not
								// hostile one-way toward the caster's, and they are also within
								// 1000 units of the caster. The caster always passes the distance
								// test at 0.
								if ((p1.isLocal || !PlayerFaction.GetHostileOneWay(p1.faction.GetFaction(), player.faction.GetFaction())) && 
									Vector2.Distance(c.loc, c1.loc) <= 1000.0f)
								{
									c1.buffs.SetBuff(0, restoreRate, 5, 0);
									NetworkEvents.OnSetBuff(c1.ID, 0, restoreRate, 5, 0, -1, 0);
								}
							}
					}
					break;

				default:
					// Players get 60 + 0.2 × soft-capped stat 5, then a quarter of that. For
					// example a stat of 40 gives 68 / 4 = 17. A non-player gets 1 / 4 = 0.25.
					float restoreAilment = 1;
					if (c.playerIdx > -1)
						restoreAilment = 60 + 0.2f * c.GetPlayer().stats.GetSoftCappedStat(5, true);

					restoreAilment /= 4;
					// SoftenBuff is applied only to the caster and has no NetworkEvents call here.
					c.buffs.SoftenBuff(1, restoreAilment);
					c.buffs.SoftenBuff(10, restoreAilment);
					break;
			}
		}

		/// <summary>
		/// Aux 4 and the default both set buff 16 for 10 with 25 × (1 + 0.25 × stat), so a stat of
		/// 2 gives 37.5. Aux 4 reads stat 6 and the default reads stat 5. Aux 6 spawns a particle
		/// instead.
		/// </summary>
		void MakeBless(Particle p, Character c)
		{
			switch (p.aux)
			{
				case 4:
					float blessRate = 1;
					if (c.playerIdx > -1)
						blessRate = 1 + 0.25f * c.GetPlayer().stats.GetSoftCappedStat(6, true);
					blessRate *= 25;
					c.buffs.SetBuff(16, blessRate, 10, 0);
					NetworkEvents.OnSetBuff(c.ID, 16, blessRate, 10, 0, -1, 0);
					break;
				case 6:
					// The list comes from catalog particle 23's GetList for aux 6, while the new
					// particle is given aux 7.
					ParticleManager.AddParticle(ParticleCatalog.particle[23].GetList(p.aux),
						23, c.loc + new Vector2(0,-50), new Vector2(), 0, 0, 0, 7, p.owner);
					NetworkEvents.OnAddParticle(ParticleCatalog.particle[23].GetList(p.aux),
						23, c.loc + new Vector2(0, -50), new Vector2(), 0, 0, 0, 7, p.owner);
					break;
				default:
					float blessTime = 1;
					if (c.playerIdx > -1)
						blessTime = 1 + 0.25f * c.GetPlayer().stats.GetSoftCappedStat(5, true);
					blessTime *= 25;
					c.buffs.SetBuff(16, blessTime, 10, 0);
					NetworkEvents.OnSetBuff(c.ID, 16, blessTime, 10, 0, -1, 0);
					break;
			}
		}

		/// <summary>
		/// Spawns homing or spread projectiles near the caster. Named aux values map to one
		/// particle each. Any other aux fires a three-way fan.
		/// </summary>
		void MakeSeekers(Particle p, Character c)
		{
			switch (p.aux)
			{
				case 55:
					ParticleManager.AddParticle(ParticleCatalog.particle[110].GetList(45),
						110, c.loc + new Vector2(0,-80), new Vector2(), 0.1f, 0, 0, 45, p.owner);
					NetworkEvents.OnAddParticle(ParticleCatalog.particle[110].GetList(45),
						110, c.loc + new Vector2(0, -80), new Vector2(), 0.1f, 0, 0, 45, p.owner);
					break;
				case 20:
					ParticleManager.AddParticle(ParticleCatalog.particle[33].GetList(21),
						33, c.loc + new Vector2((c.face - 0.5f) * -5, -65), new Vector2((c.face - 0.5f) * 40, 0), 0.0f, 0,
						0, 21, p.owner);
					NetworkEvents.OnAddParticle(ParticleCatalog.particle[33].GetList(21),
						33, c.loc + new Vector2((c.face - 0.5f) * -5, -65), new Vector2((c.face - 0.5f) * 40, 0), 0.0f, 0,
						0, 21, p.owner);
					break;
				case 38:
					ParticleManager.AddParticle(ParticleCatalog.particle[33].GetList(39),
						33, c.loc + new Vector2((c.face - 0.5f) * -50, -60), new Vector2((c.face - 0.5f) * 40, 0), 0.0f, 0,
						0, 39, p.owner);
					NetworkEvents.OnAddParticle(ParticleCatalog.particle[33].GetList(39),
						33, c.loc + new Vector2((c.face - 0.5f) * -50, -60), new Vector2((c.face - 0.5f) * 40, 0), 0.0f, 0,
						0, 39, p.owner);
					break;
				case 42:
					ParticleManager.AddParticle(ParticleCatalog.particle[33].GetList(38),
						33, c.loc + new Vector2((c.face - 0.5f) * -200, -250), new Vector2(c.face - 0.5f, 0) * 80, 0.0f, 0,
						0, 38, p.owner);
					NetworkEvents.OnAddParticle(ParticleCatalog.particle[33].GetList(38),
						33, c.loc + new Vector2((c.face - 0.5f) * -200, -250), new Vector2(c.face - 0.5f, 0) * 80, 0.0f, 0,
						0, 38, p.owner);
					break;
				case 11:
					ParticleManager.AddParticle(ParticleCatalog.particle[30].GetList(12),
						30, c.loc + new Vector2((c.face - 0.5f) * 100, -90), new Vector2(c.face - 0.5f, 0) * 80, 0.1f, c.face * (float)Math.PI,
						0, 12, p.owner);
					NetworkEvents.OnAddParticle(ParticleCatalog.particle[30].GetList(12),
						30, c.loc + new Vector2((c.face - 0.5f) * 100, -90), new Vector2(c.face - 0.5f, 0) * 80, 0.1f, c.face * (float)Math.PI,
						0, 12, p.owner);
					break;
				case 1:
					ParticleManager.AddParticle(ParticleCatalog.particle[30].GetList(2),
						30, c.loc + new Vector2((c.face - 0.5f) * 100, -90), new Vector2(c.face - 0.5f, 0) * 80, 0.1f, c.face * (float)Math.PI,
						0, 2, p.owner);
					NetworkEvents.OnAddParticle(ParticleCatalog.particle[30].GetList(2),
						30, c.loc + new Vector2((c.face - 0.5f) * 100, -90), new Vector2(c.face - 0.5f, 0) * 80, 0.1f, c.face * (float)Math.PI,
						0, 2, p.owner);
					break;
				case 19:
					ParticleManager.AddParticle(ParticleCatalog.particle[30].GetList(20),
						30, c.loc + new Vector2((c.face - 0.5f) * -100, -50), new Vector2(c.face - 0.5f, 0) * 80, 0.1f, 0,
						0, 20, p.owner);
					NetworkEvents.OnAddParticle(ParticleCatalog.particle[30].GetList(20),
						30, c.loc + new Vector2((c.face - 0.5f) * -100, -50), new Vector2(c.face - 0.5f, 0) * 80, 0.1f, 0,
						0, 20, p.owner);
					break;

				default:
					// Only aux 7 adds the extra "flies" sound. It plays once, before the three
					// projectiles.
					if (p.aux == 7)
						Sound.PlaySnd(Sound.sfxIdx, "flies", p.loc, false, -1);

					// Fans three shots 0.6 radians apart around straight up (-π/2), tilted 0.75
					// toward the facing side. With face 1 the angles are about -1.42, -0.82 and
					// -0.22. With face 0 they are about -2.32, -1.72 and -1.12.
					for (int i = 0; i < 3; ++i)
					{
						float ang = (-(float)(Math.PI / 2) + (i - 1) * 0.6f + (c.face - 0.5f) * 1.5f);
						// The 80-unit direction is used both as the velocity and as the spawn
						// offset from a point 50 above the caster, so each shot starts 80 units
						// out along its path.
						Vector2 trajdir = new Vector2((float)Math.Cos(ang), (float)Math.Sin(ang)) * 80;

						switch (p.aux)
						{
							// Aux 2 and 3 map to their own particle types with aux raised by one.
							// Any other aux uses particle 67 with the aux unchanged.
							case 2:
								ParticleManager.AddParticle(ParticleCatalog.particle[31].GetList(3),
									31, c.loc + new Vector2(0, -50) + trajdir,
									trajdir, 0.1f, ang,
									0, 3, p.owner);
								NetworkEvents.OnAddParticle(ParticleCatalog.particle[31].GetList(3),
									31, c.loc + new Vector2(0, -50) + trajdir,
									trajdir, 0.1f, ang,
									0, 3, p.owner);
								break;
							case 3:
								// The list is taken for the original aux 3, while the particle
								// gets aux 4.
								ParticleManager.AddParticle(ParticleCatalog.particle[34].GetList(p.aux),
									34, c.loc + new Vector2(0, -50) + trajdir,
									trajdir, 0.1f, ang,
									0, 4, p.owner);
								NetworkEvents.OnAddParticle(ParticleCatalog.particle[34].GetList(p.aux),
									34, c.loc + new Vector2(0, -50) + trajdir,
									trajdir, 0.1f, ang,
									0, 4, p.owner);
								break;
							default:
								ParticleManager.AddParticle(ParticleCatalog.particle[67].GetList(p.aux),
									67, c.loc + new Vector2(0, -50) + trajdir,
									trajdir, 0.1f, ang,
									0, p.aux, p.owner);
								NetworkEvents.OnAddParticle(ParticleCatalog.particle[67].GetList(p.aux),
									67, c.loc + new Vector2(0, -50) + trajdir,
									trajdir, 0.1f, ang,
									0, p.aux, p.owner);
								break;
						}
					}
					break;

			}
		}

		/// <summary>
		/// Spawns orb projectiles from about chest height above the caster. Four aux values have
		/// their own particle. All others use particle 75 with the rune's aux.
		/// </summary>
		void MakeOrbs(Particle p, Character c)
		{
			switch (p.aux)
			{
				case 39:
					ParticleManager.AddParticle(ParticleCatalog.particle[33].GetList(34),
						33, c.loc + new Vector2((c.face - 0.5f) * -50, -60), new Vector2((c.face - 0.5f) * 40, 0), 0.0f, 0,
						0, 34, p.owner);
					NetworkEvents.OnAddParticle(ParticleCatalog.particle[33].GetList(34),
						33, c.loc + new Vector2((c.face - 0.5f) * -50, -60), new Vector2((c.face - 0.5f) * 40, 0), 0.0f, 0,
						0, 34, p.owner);
					break;
				case 14:
					ParticleManager.AddParticle(ParticleCatalog.particle[88].GetList(15),
						88, c.loc + new Vector2(0,-90), new Vector2((c.face - 0.5f) * 40, 0), 0.0f, 0,
						0, 15, p.owner);
					NetworkEvents.OnAddParticle(ParticleCatalog.particle[88].GetList(15),
						88, c.loc + new Vector2(0,-90), new Vector2((c.face - 0.5f) * 40, 0), 0.0f, 0,
						0, 15, p.owner);
					break;
				case 19:
					ParticleManager.AddParticle(ParticleCatalog.particle[26].GetList(20),
						26, c.loc + new Vector2(0,-90), new Vector2((c.face - 0.5f) * 40, 0), 0.0f, 0,
						0, 20, p.owner);
					NetworkEvents.OnAddParticle(ParticleCatalog.particle[26].GetList(20),
						26, c.loc + new Vector2(0,-90), new Vector2((c.face - 0.5f) * 40, 0), 0.0f, 0,
						0, 20, p.owner);
					break;
				case 17:
					ParticleManager.AddNormalParticle(27, c.loc + new Vector2(0,-90), new Vector2((c.face - 0.5f) * 40, 0), 0.0f, 0,
						0, 18, p.owner);
					NetworkEvents.OnAddParticle(4, 27, c.loc + new Vector2(0,-90), new Vector2((c.face - 0.5f) * 40, 0), 0.0f, 0,
						0, 18, p.owner);
					break;
				default:
					ParticleManager.AddParticle(ParticleCatalog.particle[75].GetList(p.aux),
						75, c.loc + new Vector2(0, -50),
						new Vector2(c.face - 0.5f, 0), 0,0, 0, p.aux, p.owner);
					NetworkEvents.OnAddParticle(ParticleCatalog.particle[75].GetList(p.aux),
						75, c.loc + new Vector2(0, -50),
						new Vector2(c.face - 0.5f, 0), 0,0, 0, p.aux, p.owner);
					break;
			}
		}

		/// <summary>
		/// Spawns burst effects placed ahead of, behind or above the caster depending on aux.
		/// Unlisted aux values spawn nothing.
		/// </summary>
		void MakeExplosion(Particle p, Character c)
		{
			switch (p.aux)
			{
				case 16:
					// A negative multiplier puts the spawn behind the caster: face 1 gives x - 50
					// and face 0 gives x + 50.
					ParticleManager.AddParticle(ParticleCatalog.particle[110].GetList(17), 
						110, p.loc + new Vector2((c.face - 0.5f) * -100, -20), new Vector2((c.face - 0.5f) * 10, 0), 0, -(float)Math.PI / 2.0f + (c.face - 0.5f) * 2.0f, p.flags, 
						17, p.owner);
					NetworkEvents.OnAddParticle(ParticleCatalog.particle[110].GetList(17), 
						110, p.loc + new Vector2((c.face - 0.5f) * -100, -20), new Vector2((c.face - 0.5f) * 10, 0), 0, -(float)Math.PI / 2.0f + (c.face - 0.5f) * 2.0f, p.flags, 
						17, p.owner);
					break;
				
				case 40:
					ParticleManager.AddParticle(ParticleCatalog.particle[88].GetList(35),
						88, c.loc + new Vector2((c.face - 0.5f) * 50, 0), new Vector2((c.face - 0.5f) * 10, 0), 0, -(float)Math.PI / 2.0f + (c.face - 0.5f) * 2.0f, p.flags,
						35, p.owner);
					NetworkEvents.OnAddParticle(ParticleCatalog.particle[88].GetList(35),
						88, c.loc + new Vector2((c.face - 0.5f) * 50, 0), new Vector2((c.face - 0.5f) * 10, 0), 0, -(float)Math.PI / 2.0f + (c.face - 0.5f) * 2.0f, p.flags,
						35, p.owner);
					break;
				case 38:
					ParticleManager.AddParticle(ParticleCatalog.particle[88].GetList(39),
						88, p.loc + new Vector2((c.face - 0.5f) * -100, -40), new Vector2((c.face - 0.5f) * 10, 0), 0, -(float)Math.PI / 2.0f + (c.face - 0.5f) * 2.0f, p.flags,
						39, p.owner);
					NetworkEvents.OnAddParticle(ParticleCatalog.particle[88].GetList(39),
						88, p.loc + new Vector2((c.face - 0.5f) * -100, -40), new Vector2((c.face - 0.5f) * 10, 0), 0, -(float)Math.PI / 2.0f + (c.face - 0.5f) * 2.0f, p.flags,
						39, p.owner);
					break;
				case 41:
					ParticleManager.AddParticle(ParticleCatalog.particle[88].GetList(37),
						88, p.loc + new Vector2((c.face - 0.5f) * 60, -20), new Vector2((c.face - 0.5f) * 10, 0), 0, -(float)Math.PI / 2.0f + (c.face - 0.5f) * 2.0f, p.flags,
						37, p.owner);
					NetworkEvents.OnAddParticle(ParticleCatalog.particle[88].GetList(37),
						88, p.loc + new Vector2((c.face - 0.5f) * 60, -20), new Vector2((c.face - 0.5f) * 10, 0), 0, -(float)Math.PI / 2.0f + (c.face - 0.5f) * 2.0f, p.flags,
						37, p.owner);
					break;
				case 37:
					ParticleManager.AddParticle(ParticleCatalog.particle[88].GetList(36),
						88, p.loc + new Vector2((c.face - 0.5f) * 60, -20), new Vector2((c.face - 0.5f) * 10, 0), 0, -(float)Math.PI / 2.0f + (c.face - 0.5f) * 2.0f, p.flags,
						36, p.owner);
					NetworkEvents.OnAddParticle(ParticleCatalog.particle[88].GetList(36),
						88, p.loc + new Vector2((c.face - 0.5f) * 60, -20), new Vector2((c.face - 0.5f) * 10, 0), 0, -(float)Math.PI / 2.0f + (c.face - 0.5f) * 2.0f, p.flags,
						36, p.owner);
					break;
				case 8:
					ParticleManager.AddParticle(ParticleCatalog.particle[114].GetList(9),
						114, p.loc + new Vector2((c.face - 0.5f) * 60, 20), new Vector2((c.face - 0.5f) * 10, 0), 0, -(float)Math.PI / 2.0f + (c.face - 0.5f) * 2.0f, p.flags,
						9, p.owner);
					NetworkEvents.OnAddParticle(ParticleCatalog.particle[114].GetList(9),
						114, p.loc + new Vector2((c.face - 0.5f) * 60, 20), new Vector2((c.face - 0.5f) * 10, 0), 0, -(float)Math.PI / 2.0f + (c.face - 0.5f) * 2.0f, p.flags,
						9, p.owner);
					break;
				case 39:
					ParticleManager.AddParticle(ParticleCatalog.particle[23].GetList(34),
						23, p.loc + new Vector2((c.face - 0.5f) * -250, -30), new Vector2((c.face - 0.5f) * 10, 0), 0, 0, p.flags,
						34, p.owner);
					NetworkEvents.OnAddParticle(ParticleCatalog.particle[23].GetList(34),
						23, p.loc + new Vector2((c.face - 0.5f) * -250, -30), new Vector2((c.face - 0.5f) * 10, 0), 0, 0, p.flags,
						34, p.owner);
					break;
				case 9:
					ParticleManager.AddParticle(ParticleCatalog.particle[23].GetList(10),
						23, p.loc + new Vector2((c.face - 0.5f) * 50, -300), new Vector2((c.face - 0.5f) * 10, 0), 0, 0, p.flags,
						10, p.owner);
					NetworkEvents.OnAddParticle(ParticleCatalog.particle[23].GetList(10),
						23, p.loc + new Vector2((c.face - 0.5f) * 50, -300), new Vector2((c.face - 0.5f) * 10, 0), 0, 0, p.flags,
						10, p.owner);
					break;
				case 18:
					ParticleManager.AddParticle(ParticleCatalog.particle[26].GetList(19),
						26, p.loc + new Vector2((c.face - 0.5f) * 500, -40), new Vector2((c.face - 0.5f) * 10, 0), 0, 0, p.flags,
						19, p.owner);
					NetworkEvents.OnAddParticle(ParticleCatalog.particle[26].GetList(19),
						26, p.loc + new Vector2((c.face - 0.5f) * 500, -40), new Vector2((c.face - 0.5f) * 10, 0), 0, 0, p.flags,
						19, p.owner);
					break;
				case 10:
					ParticleManager.AddParticle(ParticleCatalog.particle[100].GetList(11),
						100, p.loc + new Vector2((c.face - 0.5f) * 0, -40), new Vector2((c.face - 0.5f) * 10, 0), 0, 0, p.flags,
						11, p.owner);
					NetworkEvents.OnAddParticle(ParticleCatalog.particle[100].GetList(11),
						100, p.loc + new Vector2((c.face - 0.5f) * 0, -40), new Vector2((c.face - 0.5f) * 10, 0), 0, 0, p.flags,
						11, p.owner);
					break;
				case 14:
					ParticleManager.AddParticle(ParticleCatalog.particle[30].GetList(15),
						30, p.loc + new Vector2((c.face - 0.5f) * 140, -260), new Vector2((c.face - 0.5f) * 10, 0), 0, 0, p.flags,
						15, p.owner);
					NetworkEvents.OnAddParticle(ParticleCatalog.particle[30].GetList(15),
						30, p.loc + new Vector2((c.face - 0.5f) * 140, -260), new Vector2((c.face - 0.5f) * 10, 0), 0, 0, p.flags,
						15, p.owner);
					break;
				case 11:
					ParticleManager.AddNormalParticle(33, p.loc + new Vector2((c.face - 0.5f) * 140, -260), new Vector2((c.face - 0.5f) * 10, 0), 0, 0, p.flags,
						12, p.owner);
					NetworkEvents.OnAddParticle(4, 33, p.loc + new Vector2((c.face - 0.5f) * 140, -260), new Vector2((c.face - 0.5f) * 10, 0), 0, 0, p.flags,
						12, p.owner);
					break;
				case 28:
					ParticleManager.AddNormalParticle(26, p.loc + new Vector2((c.face - 0.5f) * 140, -60), new Vector2((c.face - 0.5f) * 10, 0), 0, 0, p.flags,
						24, p.owner);
					NetworkEvents.OnAddParticle(4, 26, p.loc + new Vector2((c.face - 0.5f) * 140, -60), new Vector2((c.face - 0.5f) * 10, 0), 0, 0, p.flags,
						24, p.owner);
					break;
				case 19:
					ParticleManager.AddParticle(ParticleCatalog.particle[23].GetList(20),
						23, p.loc, new Vector2((c.face - 0.5f) * 100, 0), 0, 0, p.flags,
						20, p.owner);
					NetworkEvents.OnAddParticle(ParticleCatalog.particle[23].GetList(20),
						23, p.loc, new Vector2((c.face - 0.5f) * 100, 0), 0, 0, p.flags,
						20, p.owner);
					break;
				case 5:
					// This case passes the list index 7 directly instead of asking the catalog's
					// GetList, and the broadcast sends the same 7.
					ParticleManager.AddParticle(7, 30, p.loc, new Vector2((c.face - 0.5f) * 500, 0), 0, 0, p.flags, 6, p.owner);
					NetworkEvents.OnAddParticle(7, 30, p.loc, new Vector2((c.face - 0.5f) * 500, 0), 0, 0, p.flags, 6, p.owner);
					break;
				case 3:
					ParticleManager.AddAdditiveParticle(23, p.loc, new Vector2((c.face - 0.5f) * 500, 0), 0, 0, p.flags, 4, p.owner);
					NetworkEvents.OnAddParticle(5, 23, p.loc, new Vector2((c.face - 0.5f) * 500, 0), 0, 0, p.flags, 4, p.owner);
					break;
				case 13:
					// Spawns 250 units toward the facing side and 490 up. The velocity is a unit
					// ±1 chosen by face > 0, so any positive face counts as facing +x.
					ParticleManager.AddAdditiveParticle(30, c.loc + new Vector2((c.face - 0.5f) * 500, -490), new Vector2((c.face > 0) ? 1 : -1,0), 0, 0, 0, 14, p.owner);
					NetworkEvents.OnAddParticle(5, 30, c.loc + new Vector2((c.face - 0.5f) * 500, -490), new Vector2((c.face > 0) ? 1 : -1,0), 0, 0, 0, 14, p.owner);
					break;
				case 4:
					ParticleManager.AddNormalParticle(88, c.loc + new Vector2((c.face - 0.5f) * 500, -190), new Vector2((c.face > 0) ? 1 : -1,0), 0, 0, 0, 5, p.owner);
					NetworkEvents.OnAddParticle(4, 88, c.loc + new Vector2((c.face - 0.5f) * 500, -190), new Vector2((c.face > 0) ? 1 : -1,0), 0, 0, 0, 5, p.owner);
					break;
				case 0:
					ParticleManager.AddAdditiveParticle(26, p.loc, new Vector2((c.face - 0.5f) * 100, 0), 0, 0, p.flags, 1, p.owner);
					NetworkEvents.OnAddParticle(5, 26, p.loc, new Vector2((c.face - 0.5f) * 100, 0), 0, 0, p.flags, 1, p.owner);
					break;
				case 15:
					// At ±900 horizontal and -90 vertical this is the fastest launch in the
					// method.
					ParticleManager.AddAdditiveParticle(23, p.loc, new Vector2((c.face - 0.5f) * 1800, -90), 0, 0, p.flags, 16, p.owner);
					NetworkEvents.OnAddParticle(5, 23, p.loc, new Vector2((c.face - 0.5f) * 1800, -90), 0, 0, p.flags, 16, p.owner);
					break;
				case 54:
					// The only case that also changes the caster: it starts the "zweistorm"
					// animation before the effect. The animation change is not in the broadcast.
					c.anim.SetAnim("zweistorm", false, true);
					ParticleManager.AddParticle(ParticleCatalog.particle[26].GetList(44),
						26, c.loc + new Vector2(0, -90), new Vector2((c.face - 0.5f), 0), 0, 0, 0,
						44, p.owner);
					NetworkEvents.OnAddParticle(ParticleCatalog.particle[26].GetList(44),
						26, c.loc + new Vector2(0, -90), new Vector2((c.face - 0.5f), 0), 0, 0, 0,
						44, p.owner);
					break;
				
				default:
					break;
			}
		}

		/// <summary>
		/// Spawns travelling waves. Named aux values get single particles. Any other aux sends a
		/// row of particle 50 along the ground from the caster's feet.
		/// </summary>
		void MakeWaves(Particle p, Character c)
		{
			switch (p.aux)
			{
				case 18:
					ParticleManager.AddParticle(ParticleCatalog.particle[30].GetList(19),
						30, c.loc, new Vector2(), 0.1f, 0,
						-1, 19, p.owner);
					NetworkEvents.OnAddParticle(ParticleCatalog.particle[30].GetList(19),
						30, c.loc, new Vector2(), 0.1f, 0,
						-1, 19, p.owner);
					break;
				case 0:
					ParticleManager.AddParticle(ParticleCatalog.particle[114].GetList(1),
						114, p.loc + new Vector2((c.face - 0.5f) * 120, -20), new Vector2((c.face - 0.5f) * 10, 0), 0, -(float)Math.PI / 2.0f + (c.face - 0.5f) * 2.0f, p.flags,
						1, p.owner);
					NetworkEvents.OnAddParticle(ParticleCatalog.particle[114].GetList(1),
						114, p.loc + new Vector2((c.face - 0.5f) * 120, -20), new Vector2((c.face - 0.5f) * 10, 0), 0, -(float)Math.PI / 2.0f + (c.face - 0.5f) * 2.0f, p.flags,
						1, p.owner);
					break;
				case 37:
					ParticleManager.AddParticle(ParticleCatalog.particle[114].GetList(36),
						114, p.loc + new Vector2((c.face - 0.5f) * 120, -20), new Vector2((c.face - 0.5f) * 10, 0), 0, -(float)Math.PI / 2.0f + (c.face - 0.5f) * 2.0f, p.flags,
						36, p.owner);
					NetworkEvents.OnAddParticle(ParticleCatalog.particle[114].GetList(36),
						114, p.loc + new Vector2((c.face - 0.5f) * 120, -20), new Vector2((c.face - 0.5f) * 10, 0), 0, -(float)Math.PI / 2.0f + (c.face - 0.5f) * 2.0f, p.flags,
						36, p.owner);
					break;

				case 20:
					ParticleManager.AddParticle(ParticleCatalog.particle[30].GetList(21),
						30, c.loc + new Vector2((c.face - 0.5f) * -600, -160), new Vector2((c.face - 0.5f) * 100, 0), 0, 0, 0,
						21, p.owner);
					NetworkEvents.OnAddParticle(ParticleCatalog.particle[30].GetList(21),
						30, c.loc + new Vector2((c.face - 0.5f) * -600, -160), new Vector2((c.face - 0.5f) * 100, 0), 0, 0, 0,
						21, p.owner);
					break;
				case 54:
					ParticleManager.AddParticle(ParticleCatalog.particle[30].GetList(44),
						30, c.loc + new Vector2((c.face - 0.5f) * -600, -160), new Vector2((c.face - 0.5f) * 100, 0), 0, 0, 0,
						44, p.owner);
					NetworkEvents.OnAddParticle(ParticleCatalog.particle[30].GetList(44),
						30, c.loc + new Vector2((c.face - 0.5f) * -600, -160), new Vector2((c.face - 0.5f) * 100, 0), 0, 0, 0,
						44, p.owner);
					break;
				case 16:
					// As in some other cases, the list is chosen for the rune's own aux (16) while
					// the particle gets 17.
					ParticleManager.AddParticle(ParticleCatalog.particle[30].GetList(p.aux),
						30, c.loc + new Vector2(0,-160), new Vector2((c.face - 0.5f) * 100, 0), 0, 0, 0,
						17, p.owner);
					NetworkEvents.OnAddParticle(ParticleCatalog.particle[30].GetList(p.aux),
						30, c.loc + new Vector2(0,-160), new Vector2((c.face - 0.5f) * 100, 0), 0, 0, 0,
						17, p.owner);
					break;
				case 6:
					ParticleManager.AddParticle(ParticleCatalog.particle[33].GetList(p.aux),
						33, c.loc + new Vector2(0,-80), new Vector2((c.face - 0.5f) * 100, 0), 0, c.face == 0 ? (float)Math.PI : 0, 0,
						7, p.owner);
					NetworkEvents.OnAddParticle(ParticleCatalog.particle[33].GetList(p.aux),
						33, c.loc + new Vector2(0,-80), new Vector2((c.face - 0.5f) * 100, 0), 0, c.face == 0 ? (float)Math.PI : 0, 0,
						7, p.owner);
					break;
					
				default:
					// [i0, i1) picks which speed steps to spawn. The default 0..4 gives four waves
					// at ±50, ±100, ±150 and ±200. Aux 1 and 4 give only the ±200 step, and aux 8
					// gives only ±250.
					int i0 = 0;
					int i1 = 4;
					switch (p.aux)
					{
						case 1:
						case 4:
							i0 = 3;
							i1 = 4;
							break;
						case 8:
							i0 = 4;
							i1 = 5;
							break;
					}
					for (int i = i0; i < i1; ++i)
					{
						ParticleManager.AddParticle(ParticleCatalog.particle[50].GetList(p.aux),
							50, c.loc,
							new Vector2((c.face - 0.5f) * ((i + 1) * 100.0f), 0), 0.1f, 0,
							0, p.aux, p.owner);
						NetworkEvents.OnAddParticle(ParticleCatalog.particle[50].GetList(p.aux),
							50, c.loc,
							new Vector2((c.face - 0.5f) * ((i + 1) * 100.0f), 0), 0.1f, 0,
							0, p.aux, p.owner);
					}
					break;
			}
		}

		/// <summary>
		/// Spawns column effects either at the caster or 800 units to the facing side. The default
		/// case spawns a pair moving both ways.
		/// </summary>
		void MakeColumns(Particle p, Character c)
		{
			switch (p.aux)
			{
				case 0:
					ParticleManager.AddParticle(ParticleCatalog.particle[23].GetList(1),
						23, c.loc, new Vector2(), 0.1f, 0,
						0, 1, p.owner);
					NetworkEvents.OnAddParticle(ParticleCatalog.particle[23].GetList(1),
						23, c.loc, new Vector2(), 0.1f, 0,
						0, 1, p.owner);
					break;
				case 6:
					// (c.face - 0.5f) × 800 places the column 400 units toward the facing side.
					ParticleManager.AddAdditiveParticle(88, c.loc + new Vector2((c.face - 0.5f) * 800, 0), 
						new Vector2((c.face > 0) ? 1 : -1,0), 0, 0, 0, 7, p.owner);
					NetworkEvents.OnAddParticle(5, 88, c.loc + new Vector2((c.face - 0.5f) * 800, 0), 
						new Vector2((c.face > 0) ? 1 : -1,0), 0, 0, 0, 7, p.owner);
					break;
				case 11:
					ParticleManager.AddAdditiveParticle(26, c.loc + new Vector2((c.face - 0.5f) * 800, 0), 
						new Vector2((c.face > 0) ? 1 : -1,0), 0, 0, 0, 12, p.owner);
					NetworkEvents.OnAddParticle(5, 26, c.loc + new Vector2((c.face - 0.5f) * 800, 0), 
						new Vector2((c.face > 0) ? 1 : -1,0), 0, 0, 0, 12, p.owner);
					break;
				case 14:
					ParticleManager.AddParticle(ParticleCatalog.particle[23].GetList(15),
						23, c.loc + new Vector2((c.face - 0.5f) * -100, -90), new Vector2((c.face > 0) ? 1 : -1,0), 0, 0, 0,
						15, p.owner);
					NetworkEvents.OnAddParticle(ParticleCatalog.particle[23].GetList(15),
						23, c.loc + new Vector2((c.face - 0.5f) * -100, -90), new Vector2((c.face > 0) ? 1 : -1,0), 0, 0, 0,
						15, p.owner);
					break;
				case 5:
					ParticleManager.AddAdditiveParticle(88, c.loc + new Vector2((c.face - 0.5f) * 100, -90), 
						new Vector2((c.face > 0) ? 1 : -1,0), 0, 0, 0, 6, p.owner);
					NetworkEvents.OnAddParticle(5, 88, c.loc + new Vector2((c.face - 0.5f) * 100, -90), 
						new Vector2((c.face > 0) ? 1 : -1,0), 0, 0, 0, 6, p.owner);
					break;
				case 4:
					ParticleManager.AddNormalParticle(30, c.loc + new Vector2((c.face - 0.5f) * -100, -90), 
						new Vector2((c.face > 0) ? 1 : -1,0), 0, 0, 0, 5, p.owner);
					NetworkEvents.OnAddParticle(4, 30, c.loc + new Vector2((c.face - 0.5f) * -100, -90), 
						new Vector2((c.face > 0) ? 1 : -1,0), 0, 0, 0, 5, p.owner);
					break;
				case 17:
					// The only subtractive particle in the file, broadcast with list 3. It has
					// zero velocity, so it stays where it spawns, 50 behind the caster and 90 up.
					ParticleManager.AddSubtractiveParticle(23, c.loc + new Vector2((c.face - 0.5f) * -100, -90), 
						new Vector2(0,0), 0, 0, 0, 18, p.owner);
					NetworkEvents.OnAddParticle(3, 23, c.loc + new Vector2((c.face - 0.5f) * -100, -90), 
						new Vector2(0,0), 0, 0, 0, 18, p.owner);
					break;
				case 7:
					ParticleManager.AddAdditiveParticle(23, c.loc + new Vector2((c.face - 0.5f) * -100, -90), 
						new Vector2(0,0), 0, 0, 0, 8, p.owner);
					NetworkEvents.OnAddParticle(5, 23, c.loc + new Vector2((c.face - 0.5f) * -100, -90), 
						new Vector2(0,0), 0, 0, 0, 8, p.owner);
					break;
				default:
					// i takes only the values -1 and 1, so two particles leave the caster at -100
					// and +100 regardless of facing. Both are given flags 1.
					for (int i = -1; i < 2; i += 2)
					{
						ParticleManager.AddParticle(ParticleCatalog.particle[50].GetList(p.aux),
							50, c.loc,
							new Vector2(i * 100.0f, 0), 0.1f, 0,
							1, p.aux, p.owner);
						NetworkEvents.OnAddParticle(ParticleCatalog.particle[50].GetList(p.aux),
							50, c.loc,
							new Vector2(i * 100.0f, 0), 0.1f, 0,
							1, p.aux, p.owner);
					}
					break;
			}
		}

		/// <summary>
		/// Spawns orbiting effects relative to the caster for four aux values. Others spawn
		/// nothing.
		/// </summary>
		void MakeOrbits(Particle p, Character c)
		{
			switch (p.aux)
			{
				case 1:
					// Starts 150 units behind the caster and 250 up, drifting forward at ±50.
					ParticleManager.AddParticle(ParticleCatalog.particle[23].GetList(2), 
						23, c.loc + new Vector2((c.face - 0.5f) * -300, -250), new Vector2((c.face - 0.5f) * 100, 0), 0, 0, p.flags, 
						2, p.owner);
					NetworkEvents.OnAddParticle(ParticleCatalog.particle[23].GetList(2), 
						23, c.loc + new Vector2((c.face - 0.5f) * -300, -250), new Vector2((c.face - 0.5f) * 100, 0), 0, 0, p.flags, 
						2, p.owner);
					break;
					
				case 42:
					ParticleManager.AddParticle(ParticleCatalog.particle[23].GetList(38),
						23, c.loc + new Vector2((c.face - 0.5f) * -300, -250), new Vector2((c.face - 0.5f) * 100, 0), 0, 0, p.flags, 
						38, p.owner);
					NetworkEvents.OnAddParticle(ParticleCatalog.particle[23].GetList(38),
						23, c.loc + new Vector2((c.face - 0.5f) * -300, -250), new Vector2((c.face - 0.5f) * 100, 0), 0, 0, p.flags, 
						38, p.owner);
					break;
				
				case 13:
					ParticleManager.AddNormalParticle(23, c.loc + new Vector2((c.face - 0.5f) * 200, -50), new Vector2((c.face - 0.5f) * 100, 0), 0, 0, p.flags,
						14, p.owner);
					NetworkEvents.OnAddParticle(4, 23, c.loc + new Vector2((c.face - 0.5f) * 200, -50), new Vector2((c.face - 0.5f) * 100, 0), 0, 0, p.flags,
						14, p.owner);
					break;
				case 14:
					ParticleManager.AddAdditiveParticle(26, c.loc + new Vector2((c.face - 0.5f) * -300, -5), new Vector2((c.face - 0.5f) * 100, 0), 0, 0, p.flags,
						15, p.owner);
					NetworkEvents.OnAddParticle(5, 26, c.loc + new Vector2((c.face - 0.5f) * -300, -5), new Vector2((c.face - 0.5f) * 100, 0), 0, 0, p.flags,
						15, p.owner);
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// Spawns turret effects offset from the rune's position. With no default case, an unlisted
		/// aux spawns nothing.
		/// </summary>
		void MakeTurret(Particle p, Character c)
		{
			switch (p.aux)
			{
				case 5:
					ParticleManager.AddParticle(ParticleCatalog.particle[26].GetList(6),
						26, p.loc + new Vector2((c.face - 0.5f) * 200, -250), new Vector2((c.face - 0.5f) * 100, 0), 0, 0, p.flags,
						6, p.owner);
					NetworkEvents.OnAddParticle(ParticleCatalog.particle[26].GetList(6),
						26, p.loc + new Vector2((c.face - 0.5f) * 200, -250), new Vector2((c.face - 0.5f) * 100, 0), 0, 0, p.flags,
						6, p.owner);
					break;
				case 9:
					ParticleManager.AddParticle(ParticleCatalog.particle[33].GetList(10),
						33, p.loc + new Vector2((c.face - 0.5f) * 200, -250), new Vector2((c.face - 0.5f) * 100, 0), 0, 0, p.flags,
						10, p.owner);
					NetworkEvents.OnAddParticle(ParticleCatalog.particle[33].GetList(10),
						33, p.loc + new Vector2((c.face - 0.5f) * 200, -250), new Vector2((c.face - 0.5f) * 100, 0), 0, 0, p.flags,
						10, p.owner);
					break;
				case 18:
					ParticleManager.AddNormalParticle(23, p.loc + new Vector2((c.face - 0.5f) * 200, -250), new Vector2((c.face - 0.5f) * 100, 0), 0, 0, p.flags,
						19, p.owner);
					NetworkEvents.OnAddParticle(4, 23, p.loc + new Vector2((c.face - 0.5f) * 200, -250), new Vector2((c.face - 0.5f) * 100, 0), 0, 0, p.flags,
						19, p.owner);
					break;
				case 12:
					// The +100 y offset puts this turret below p.loc, where the other cases sit
					// above it.
					ParticleManager.AddNormalParticle(26, p.loc + new Vector2((c.face - 0.5f) * 200, 100), new Vector2((c.face - 0.5f) * 100, 0), 0, 0, p.flags,
						13, p.owner);
					NetworkEvents.OnAddParticle(4, 26, p.loc + new Vector2((c.face - 0.5f) * 200, 100), new Vector2((c.face - 0.5f) * 100, 0), 0, 0, p.flags,
						13, p.owner);
					break;
				case 15:
					ParticleManager.AddNormalParticle(30, p.loc + new Vector2((c.face - 0.5f) * 600, 100), new Vector2((c.face - 0.5f) * 100, 0), 0, 0, p.flags,
						16, p.owner);
					NetworkEvents.OnAddParticle(4, 30, p.loc + new Vector2((c.face - 0.5f) * 600, 100), new Vector2((c.face - 0.5f) * 100, 0), 0, 0, p.flags,
						16, p.owner);
					break;
			}
		}
		
		 /// <summary>
		 /// Adds no behaviour beyond the base update. Any change to frame over time, which Draw
		 /// relies on, comes from the base.
		 /// </summary>
		 public override void Update(Particle p, float frameTime)
		{
			base.Update(p, frameTime);
		}

		 /// <summary>
		 /// Maps an aux value to a particle list index. Aux 3 and 20 go to list 0, aux 6, 8, 18 and
		 /// 28 go to list 4, and all others go to list 2.
		 /// </summary>
		 public override int GetList(int elem)
		{
			switch (elem)
			{
				case 3:
				case 20:
					return 0;
				case 6:
				case 8:
				case 18:
				case 28:
					return 4;
			}
			return 2;
		}

		/// <summary>
		/// Draws one sprite at the particle's screen position. It fades and grows as frame falls
		/// from its starting 0.25, with a tint chosen by aux.
		/// </summary>
		public override void Draw(Particle p, float brite)
		{
			float r = 1;
			float g = 1;
			float b = 1;

			float alpha = 1;
			// With Init's frame of 0.25, alpha starts at 1. At frame 0.125 it is 0.5, and it
			// reaches 0 at frame 0.
			alpha = p.frame * 4.0f;

			// The scale rises as frame drops: 1 at frame 0.25, 1.125 at 0.125, and 1.25 at 0.
			float sz = 1 + (0.25f - p.frame) * 1;

			// Aux values not listed keep the white (1, 1, 1) tint set above.
			switch (p.aux)
			{
				case 145:
					r = 1.0f;
					g = 1.0f;
					b = 0.4f;
					break;
				case 38:
					r = 0.4f;
					g = 0.4f;
					b = 1.0f;
					break;
				case 41:
					r = 1.0f;
					g = 0.1f;
					b = 0.1f;
					break;
				case 37:
					r = 1.0f;
					g = 0.8f;
					b = 0.6f;
					break;
				case 9:
					r = 1;
					g = 0.5f;
					b = 0.7f;
					break;
				case 6:
					r = 0.6f;
					g = 0.5f;
					b = 0.4f;
					break;
				case 8:
					r = 0.1f;
					g = 0.4f;
					b = 0.1f;
					break;
				case 28:
					r = 0.6f;
					g = 0.6f;
					b = 0.6f;
					break;
				case 17:
					r = 1;
					g = 0;
					b = 0;
					break;
				case 0:
					r = 1;
					g = 0.9f;
					b = 0.5f;
					break;
				case 13:
					r = 0.8f;
					g = 0.9f;
					b = 1;
					break;
				case 3:
					r = 1;
					g = 0.5f;
					b = 1;
					break;
				case 16:
					r = 1;
					g = 0.9f;
					b = 0.8f;
					break;
				case 20:
					r = 0.9f;
					g = 1;
					b = 0.9f;
					break;
				case 54:
					r = 0.5f;
					g = 0.8f;
					b = 1;
					break;
				case 10:
					r = 1;
					g = 0.1f;
					b = 0.1f;
					break;
				case 7:
					r = 0.6f;
					g = 0.4f;
					b = 0.6f;
					break;
				case 42:
					r = 0.5f;
					g = 0.4f;
					b = 0.5f;
					break;
				case 18:
					r = 0.6f;
					g = 0.4f;
					b = 0.6f;
					break;
			}
			// The sprite sheet index, scroll-depth scaling and fixed layer depth are shared with
			// the particle manager. The scale is sz times the first canned depth.
			Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc, 0), 0, new Vector2(1, 1) * sz * ScrollManager.cannedDepth[0], 
				0, r, g, b, alpha, 0.65005004f);
		}
	}
}
