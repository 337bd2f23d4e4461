/*
 * Runs a character's death sequence one frame at a time, using character.dyingFrame as a clock
 * that Update advances by frameTime times a slowdown multiplier once it is above zero. Each frame
 * Update may pick a death animation and emit particles. One-time events fire when the clock
 * crosses set marks, found by comparing the value before this frame's step with the value after
 * it. The hasLoot, hasHaze and glowingDeath flags are one-shot: they are cleared once acted on.
 * DropLoot, helped by AddFrontloadedDrops and AddBestiaryDrop, spawns the drops, GiveXp pays kill
 * XP at cleanup, and DrawGlowDeath renders the glow effect from the same clock.
 */
using System;
using Common;
using Bestiary.monsters;
using ProjectMage.director;
using ProjectMage.texturesheet;
using ProjectMage.gamestate;
using ProjectMage.gamestate.arenastate;
using ProjectMage.gamestate.mage;
using ProjectMage.particles;
using ProjectMage.player;
using ProjectMage.hud;
using ProjectMage.sfx;
using LootHero.loot;

namespace ProjectMage.character
{
	/// <summary>
	/// One instance per Character. It holds the per-death one-shot flags that Update reads and
	/// clears.
	/// </summary>
	public class CharDeath
	{
		/// <summary>
		/// Static, so every CharDeath instance draws from one shared generator.
		/// </summary>
		static Rand Rand = new Rand();

		Character character;
		/// <summary>
		/// When true, Update calls DropLoot on a frame where the main player's faction is hostile
		/// to this character. DropLoot clears the flag at its end, so loot drops once. An invader
		/// main player clears it without any drop.
		/// </summary>
		public bool hasLoot;
		/// <summary>
		/// Read once dyingFrame passes 2.5 while state is 0. It is cleared on every peer, but only
		/// the host spawns the haze pile.
		/// </summary>
		public bool hasHaze;
		/// <summary>
		/// Fires the burst effect once dyingFrame passes 1.5, then is cleared.
		/// </summary>
		public bool glowingDeath;
		/// <summary>
		/// Gates the drop-rate and probability console output in DropLoot.
		/// </summary>
		bool verbose = false;

		public CharDeath(Character c)
		{
			character = c;
		}

		/// <summary>
		/// Does nothing while dyingFrame is zero or below, so the caller starts the death by making
		/// it positive.
		/// </summary>
		public void Update(float frameTime, MonsterDef mDef)
		{
			if (character.dyingFrame > 0)
			{
				// check for certain anims we don't want to set.
				switch (character.anim.animName)
				{
					// Animations already in this list are left alone, so a death or landing
					// animation that is playing is not restarted every frame.
					case "die":
					case "hoverdie":
					case "hitland":
					case "bounce":
					case "downed":
					case "downed_a":
					case "introdie":
						break;

					default:
						// only set death animations unless we're warping with warpDieAnimOverride
						if (!(character.warp.active && character.warpDieAnimOverride))
						{
							// anim and state
							switch (character.state)
							{
								// State 4 is changed to 1 and plays jlift. States 1 and 3 keep
								// their state. A state outside 0 to 4 gets no animation change.
								case 4:
									character.state = 1;
									character.anim.SetAnim("jlift");
									break;

								case 1:
								case 3:
									character.anim.SetAnim("jlift");
									break;

								// Only the ground (0) and hover (2) deaths make the character
								// ethereal.
								case 0:
									character.anim.SetAnim("die");
									character.ethereal = true;
									break;

								case 2:
									character.anim.SetAnim("hoverdie");
									character.ethereal = true;
									break;
							}
						}
						break;
				}

				// info for explosions
				float partFreq = 30f;
				float partFreqMult = 1f;
				float partRadius1 = 3f;
				float partRadius2 = 2f;
				float partRadius3 = 0.1f;
				float partRadius4 = 0.1f;
				if (mDef.gameMonster.mage)
				{
					// For mages the early phase doubles partFreq but halves the clock speed, so
					// the particle rate per second stays about the same while the phase lasts
					// twice as long.
					if (character.dyingFrame < 3f)
					{
						partFreq = 60f;
						partFreqMult = 0.5f;
					}

					partRadius1 = 4f;
					partRadius2 = 3.5f;
					partRadius3 = 0.35f;
					partRadius4 = 0.1f;
				}

				// previous dying frame
				float spd = character.dyingFrame;
				// The warp slowdown and the type 6 / flag 5 slowdown each divide the rate by 10,
				// and together they give 0.01. With frameTime 0.016 and both active, dyingFrame
				// grows by 0.00016 per frame.
				if (character.warp.active)
				{
					partFreqMult *= 0.1f;
				}
				if ((mDef.type == 6) && mDef.flags.Contains(5))
				{
					partFreqMult *= 0.1f;
				}

				// update dyingFrame
				character.dyingFrame += frameTime * partFreqMult;

				// remove character particles at the end
				if ((spd < 1.15f) && (character.dyingFrame >= 1.15f))
				{
					ParticleManager.RemoveCharacterParticles(character.ID);
				}

				// refract particles
				if (mDef.gameMonster.mage && ((int)(spd * 30f) != (int)(character.dyingFrame * 30f)) && (character.dyingFrame < 2.5f))
				{
					ParticleManager.AddRefractParticle(41, character.loc + Rand.GetRandomVec2(mDef.shadowWidth * -0.5f, mDef.shadowWidth * 0.5f, mDef.shadowHeight * -1f, mDef.shadowHeight * -0.1f), new Vector2(), mDef.boxHeight * 0.001f, 0, -1, 5, character.ID);
				}

				// only run these from main player faction or player in generic faction
				if (PlayerMgr.GetMainPlayer().faction.GetIsHostileToMonsters(character.IsMageOrBoss()))
				{
					// drop loot
					if (hasLoot)
					{
						if (!PlayerMgr.GetMainPlayer().faction.IsInvader())
						{
							DropLoot(mDef);
						}
						else
						{
							hasLoot = false;
						}
					}

					// drop haze
					if (hasHaze && (character.dyingFrame > 2.5f) && (character.state == 0))
					{
						hasHaze = false;

						if (NetworkMgr.Instance.IsHost())
						{
							GameSessionMgr.gameSession.hazeburntMgr.SpawnHazepile(character.loc, character.face);
						}
					}
				}

				// glowing death for special case monsters like shadow ghost
				if (glowingDeath && (character.dyingFrame > 1.5f))
				{
					// parameters
					float width = (mDef.shadowHeight > mDef.shadowWidth) ? mDef.shadowHeight : mDef.shadowWidth;
					width *= 0.01f;
					Vector2 screenLoc = character.loc + new Vector2(0, mDef.shadowHeight * -0.5f);

					// glow at each pose rect center
					for (int i = 0; i < character.rects.pRectCount; i++)
					{
						Vector2 rectCenter = new Vector2(character.rects.rect[i].Center.X, character.rects.rect[i].Center.Y);
						ParticleManager.AddRefractParticle(94, rectCenter, (rectCenter - screenLoc) * 10f, width * 0.4f, Trig.GetAngle(screenLoc, rectCenter), -1, 0, character.ID);
					}

					// quake
					QuakeManager.SetQuake(1f, screenLoc);

					// blast
					BlastMgr.SetBlast(screenLoc, 2f, 2f);

					// sound
					Sound.PlaySnd(Sound.sfxIdx, "bossblast", screenLoc);

					// focus
					Player player = PlayerMgr.GetMainPlayer();
					player.camMgr.SetFocus(screenLoc, -10f, 1f);

					// zoom lines
					player.camMgr.ZoomBump(-2f);

					// clear flag
					glowingDeath = false;
				}

				// respawn end mage as wretch
				if ((spd <= 2f) && (character.dyingFrame > 2f) && (character.mageIdx > -1) && NetworkMgr.Instance.IsHost())
				{
					Mage mage = GameSessionMgr.gameSession.mageMgr.mage[character.mageIdx];
					int charIdx = CharMgr.AddCharacter(character.draw.drawChest + new Vector2(0, 60f), character.face, mage.GetWretchMonsterName(mDef));
					// A negative index means no character was added, so setup and the network
					// event are skipped.
					if (charIdx > -1)
					{
						CharMgr.character[charIdx].state = 1;
						CharMgr.character[charIdx].anim.SetAnim("fly");
						// reset last grounded location
						CharMgr.character[charIdx].update.lastGroundedLoc = CharMgr.character[charIdx].loc;
						CharMgr.character[charIdx].update.lastGroundedY = CharMgr.character[charIdx].loc.Y;

						// Sent after the state and animation are set.
						NetworkEvents.OnCharacterAdd(CharMgr.character[charIdx]);
					}
				}

				// other stuff to do for players
				if (character.IsPlayer())
				{
					Player player = character.GetPlayer();

					// player xp
					if ((spd < 2f) && (character.dyingFrame >= 2f))
					{
						bool gauntletActive = GauntletMgr.IsActive;

						// No XP changes in pvp, colosseum, intro or gauntlet.
						if (!GameSessionMgr.gameSession.pvpMode && !ColosseumMgr.IsActive && !IntroManager.active && !gauntletActive)
						{
							// remote player died: hostile local players gain xp
							if (!player.isLocal)
							{
								bool foundLocalMainPlayer = false;
								float minusDroppedXP = 0;

								for (int i = 0; i < PlayerMgr.player.Length; i++)
								{
									Player localPlayer = PlayerMgr.player[i];

									// Only active local players who are not dying themselves and
									// whose faction is hostile to the dead player's faction get a
									// reward.
									if (localPlayer.active && localPlayer.isLocal && (localPlayer.GetCharacter().dyingFrame <= 0) && PlayerFaction.GetHostile(localPlayer.faction.GetFaction(), player.faction.GetFaction()))
									{
										int level = localPlayer.stats.level;
										// The tier index is level / 2 / 4 in integer division.
										// Level 17 gives 8, then 2.
										int baseXp = (int)(500 * (1f + PlayerStats.GetXPTierAdjust(level / 2 / 4)));

										foundLocalMainPlayer = true;
										long needed = baseXp;

										// artifact
										double multa = 1f + (localPlayer.equipment.GetArtifactVal(30) * 0.01f);
										needed = (long)(needed * multa);

										// calculate lost xp
										minusDroppedXP = baseXp * 0.75f;

										// A living player gains the XP directly. A dead one only
										// banks it as droppedXP, and only on the host or in remote
										// coop.
										if (localPlayer.GetCharacter().hp > 0)
										{
											localPlayer.stats.xp += needed;
											Telemetry.Instance.OnXpGain(localPlayer, (int)needed);
										}
										else if (NetworkMgr.Instance.IsHost() || NetworkMgr.Instance.IsRemoteCoopMode())
										{
											localPlayer.stats.droppedXP += needed;
											Telemetry.Instance.OnXpGain(localPlayer, (int)needed);
										}
									}
								}

								// create minus xp pile
								if (foundLocalMainPlayer && (minusDroppedXP > 0))
								{
									// The upper bound is exclusive, giving 1 to 3 piles. Each pile
									// is its share times 0.25 to 0.5, so the total is 25 to 50% of
									// minusDroppedXP. For example, 375 split 3 ways gives 125
									// each, then 31.25 to 62.5.
									int pileCount = Rand.GetRandomInt(1, 4);
									for (int i = 0; i < pileCount; i++)
									{
										float subPileSize = minusDroppedXP / pileCount;
										subPileSize *= Rand.GetRandomFloat(0.25f, 0.5f);

										ParticleManager.AddBackAdditiveParticle(42, character.loc + new Vector2(0, Math.Min(400, mDef.boxHeight) * -0.5f) + Rand.GetRandomVec2(mDef.shadowWidth * -0.2f, mDef.shadowWidth * 0.2f, mDef.shadowHeight * -0.7f, mDef.shadowHeight * -0.3f), Rand.GetRandomVec2(-150, 150f, -500, 0), subPileSize, 0, 0, 0, character.ID);
									}
								}

							} // local player loses silver and drops an xp pile
							else
							{
								// the xp penalty only applies for the main, generic, player faction 
								if (player.faction.DropXpOnDeath())
								{
									// Silver lost is 50% reduced by artifact 31 percent. A value
									// of 20 gives 0.4, so 1000 silver loses 400.
									double minusMult = 0.5;
									double revengeMult = 1 - (player.equipment.GetArtifactVal(31) * 0.01f);
									minusMult *= revengeMult;
									player.stats.silver -= (long)(player.stats.silver * minusMult);
									player.stats.CreateXPPile(character);
								}
							}
						}
					}

					// all dead
					bool allDead = GameState.state == 1 && !ColosseumMgr.IsActive;
					if (allDead)
					{
						bool hostDead = NetworkMgr.Instance.IsHost();
						if (!hostDead || NetworkMgr.Instance.TransitioningMaps || character.IsRemotePlayer())
						{
							allDead = false;
						}
						else if (PlayerMgr.IsLocalOrRemoteCoopMode())
						{
							allDead = false;
							Player mainPlayer = PlayerMgr.GetMainPlayer();
							Player coopPlayer = PlayerMgr.GetLocalOrRemoteCoopPlayer();
							Character mainChar = mainPlayer.GetCharacter();
							Character coopChar = coopPlayer.GetCharacter();
							if ((mainChar != null) && (coopChar != null) && (mainChar.dyingFrame > 0) && (coopChar.dyingFrame > 0))
							{
								if (mainChar.reviveFrame <= 0)
								{
									if (coopChar.reviveFrame <= 0)
									{
										allDead = true;
									}
								}
							}
						}

						if (allDead)
						{
							// Skipped when obliteratedState is already 2. The haze argument is -5
							// when a player landed the last hit, otherwise 0.
							if (GameSessionMgr.gameSession.obliteratedState != 2)
							{
								// was last hit by player
								bool lastHitByPlayer = (character.lastHitBy >= 0) && CharMgr.character[character.lastHitBy].IsPlayer();

								// obliterate
								float haze = lastHitByPlayer ? -5 : 0;
								GameSessionMgr.gameSession.Obliterate(haze);
							}
						}
					}

					// end pvp duel when the local player dies
					if (GameSessionMgr.gameSession.pvpMode && player.isLocal && (character.dyingFrame > 2f))
					{
						if (character.reviveFrame <= 0)
						{
							GameSessionMgr.gameSession.pvpMode = false;
							NetworkEvents.OnPlayerDuel(false);

							character.reviveFrame = 2f;
							NetworkEvents.OnPlayerRevived(character.GetPlayer().ID, true);
							return;
						}
					}
				}
				else
				{
					// these monsters should get "popped" quickly
					if (character.boss && (mDef.type == 1) && (mDef.gameMonster.monsterElem == 31) && (character.dyingFrame > 3f))
					{
						character.dyingFrame = float.MaxValue;
					}

					// monster particles
					if ((character.dyingFrame < 4.0f) && ((int)(spd * partFreq) != (int)(character.dyingFrame * partFreq)))
					{
						if (character.dyingFrame < partRadius1)
						{
							character.rects.MakeParticles(1, 4, 5, new Vector2(), partRadius4);
						}
						if (character.dyingFrame < partRadius2)
						{
							character.rects.MakeParticles(1, 1, 5, new Vector2(), partRadius3);
						}
					}

					// character cleanup
					float cleenupDur = 4;
					if (mDef.gameMonster.longDeath)
					{
						cleenupDur = 10;
					}
					if (character.dyingFrame > cleenupDur)
					{
						// xp only given for monsters
						if (mDef.type == 1)
						{
							GiveXp(character, mDef);
						}

						character.exists = false;

						// only applies for flags with drops
						if ((character.flag != null) && NetworkMgr.Instance.IsHost())
						{
							PlayerMgr.SetPlayersFlags(character.flag, 0, false);
						}

						// kill mage or count mission target kills
						if (NetworkMgr.Instance.IsHost())
						{
							if (mDef.gameMonster.mage)
							{
								GameSessionMgr.gameSession.mageMgr.KillMage(character);
							}
							else
							{
								GameSession gameSession = GameSessionMgr.gameSession;
								// The mission index is bounds-checked. Every target whose name
								// equals the monster's name is incremented, so duplicate target
								// entries each count.
								if ((gameSession.activeMission > -1) && (gameSession.activeMission < Chronicler.missions.MissionCatalog.mission.Count))
								{
									foreach (Chronicler.missions.MissionTarget target in Chronicler.missions.MissionCatalog.mission[gameSession.activeMission].target)
									{
										if (target.target == mDef.name)
										{
											target.targetKillCount++;
										}
									}
								}
							}
						}

						// revive downed local players on mage or boss kill in coop mode
						if (PlayerMgr.IsLocalOrRemoteCoopMode())
						{
							if (mDef.gameMonster.mage || character.boss)
							{
								// Checks the first two player slots. Each local dying player is
								// marked hazeburnt, given reviveFrame 2, announced, and has XP
								// recovered.
								for (int i = 0; i < 2; i++)
								{
									Player player = PlayerMgr.player[i];

									if (player.isLocal && (player.GetCharacter().dyingFrame > 0))
									{
										player.stats.hazeburnt = true;
										player.GetCharacter().reviveFrame = 2f;
										NetworkEvents.OnPlayerRevived(player.ID, false);
										player.stats.RecoverXP();
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Static kill reward, skipped in gauntlet. The base value is monsterField[62], the same
		/// field DropLoot uses as silver, scaled by the mission tier adjustor. Unlike the
		/// remote-player path, a player with a revive pending also counts as alive. For example,
		/// 100 base with a 1.5 adjust gives 150, and artifact 30 at 10 gives 165.
		/// </summary>
		public static void GiveXp(Character character, MonsterDef mDef)
		{
			if (GauntletMgr.IsActive)
			{
				return;
			}

			// monster's own value
			int myXP = mDef.monsterField[62].iData;

			// tier adjustor
			myXP = (int)(myXP * GameSessionMgr.gameSession.missionTierAdjustor.GetXPAdjust(character));

			// local faction enemies gets xp
			for (int i = 0; i < PlayerMgr.player.Length; i++)
			{
				Player player = PlayerMgr.player[i];

				if (player.active && player.isLocal && player.faction.GetIsHostileToMonsters(character.boss))
				{
					long need = myXP;

					// artifact
					double mult = 1f + (player.equipment.GetArtifactVal(30) * 0.01f);
					need = (long)(need * mult);

					if ((player.GetCharacter().hp > 0) || (player.GetCharacter().reviveFrame > 0))
					{
						player.stats.xp += need;
						Telemetry.Instance.OnXpGain(player, (int)need);
					}
					else if (NetworkMgr.Instance.IsHost() || NetworkMgr.Instance.IsRemoteCoopMode())
					{
						player.stats.droppedXP += need;
						Telemetry.Instance.OnXpGain(player, (int)need);
					}
				}
			}
		}

		/// <summary>
		/// find starts at 1. A player who landed the last hit adds item find percent plus charm 6
		/// times 0.2. Item find 50 with charm value 1 gives 1.7.
		/// </summary>
		public void DropLoot(MonsterDef mDef)
		{
			// decide all drops
			float find = 1;
			if (character.lastHitBy > -1)
			{
				Character lastHitBy = CharMgr.character[character.lastHitBy];
				if (lastHitBy.playerIdx > -1)
				{
					Player player = lastHitBy.GetPlayer();
					find += player.equipment.GetItemFind(true) * 0.01f;
					find += player.equipment.GetCharmVal(6) * 0.2f;
				}
			}
			if (verbose)
			{
				GameConsole.WriteLine("Drop rate: " + find, true);
			}

			// no silver orbs in gauntlet
			bool noDropItems = false;

			// gauntlet
			bool reducedDrops = false;
			// Mission type 6 cuts find to 30%, removes silver orbs and removes the artifact drop.
			// A mage at least 4 tiers above the gauntlet start tier gets the artifact back.
			if (GameSessionMgr.gameSession.activeMission > -1)
			{
				if (Chronicler.missions.MissionCatalog.mission[GameSessionMgr.gameSession.activeMission].GetMissionType() == 6)
				{
					find *= 0.3f;
					noDropItems = true;
					reducedDrops = true;
				}

				if (mDef.gameMonster.mage)
				{
					if (character.upTier >= (GameSessionMgr.gameSession.gauntletMgr.startTier + 4))
					{
						reducedDrops = false;
					}
				}
			}

			// drop silver
			if (mDef.type == 1)
			{
				// max silver orb count
				int maxOrbCount = Rand.GetRandomInt(0, 3);
				if (character.boss || (character.mageIdx > -1))
				{
					maxOrbCount = Rand.GetRandomInt(3, 6); // 3, 4, or 5
				}

				// get find mult
				float findMult = 1f;
				// findMult gets charm 13 times 0.5. Charms 30 and 31 also give the killer buff 0
				// and buff 15, sized at 5% of the dead character's max HP or MP times the charm
				// value.
				if ((character.lastHitBy > -1) && (CharMgr.character[character.lastHitBy].playerIdx > -1))
				{
					Player player = CharMgr.character[character.lastHitBy].GetPlayer();
					findMult += player.equipment.GetCharmVal(13) * 0.5f;

					// eager edge
					float healVal = player.equipment.GetCharmVal(30);
					if (healVal > 0)
					{
						CharMgr.character[character.lastHitBy].buffs.SetBuff(0, character.stats.GetMaxHP() * 0.05f * healVal, 5f, 0f);
					}

					// ardent aura
					float regenVal = player.equipment.GetCharmVal(31);
					if (regenVal > 0)
					{
						CharMgr.character[character.lastHitBy].buffs.SetBuff(15, character.stats.GetMaxMP() * 0.05f * regenVal, 5f, 0f);
					}
				}

				if ((maxOrbCount > 0) && !noDropItems)
				{
					float silver = mDef.monsterField[62].iData;
					for (int i = 0; i < maxOrbCount; i++)
					{
						// Total silver is split evenly, then each orb gets 50 to 100% of its share
						// times findMult. For example, 90 over 3 orbs gives 15 to 30 each before
						// findMult.
						float orbSilver = silver / maxOrbCount;
						orbSilver *= Rand.GetRandomFloat(0.5f, 1f);
						orbSilver *= findMult;
						ParticleManager.AddBackAdditiveParticle(42, character.loc + new Vector2(0, Math.Min(400, mDef.boxHeight) * -0.5f) + Rand.GetRandomVec2(mDef.shadowWidth * -0.2f, mDef.shadowWidth * 0.2f, mDef.shadowHeight * -0.7f, mDef.shadowHeight * -0.3f), Rand.GetRandomVec2(-150, 150f, -500, 0), orbSilver, 0, 0, 0, character.ID);
					}
				}

				// directed drops
				for (int i = 0; i < 5; i++)
				{
					int nameField = 45;
					int probField = 46;
					int quantityField = 47;

					switch (i)
					{
						case 0:
							nameField = 45;
							probField = 46;
							quantityField = 47;
							break;

						case 1:
							nameField = 48;
							probField = 49;
							quantityField = 50;
							break;

						case 2:
							nameField = 51;
							probField = 52;
							quantityField = 53;
							break;

						case 3:
							nameField = 54;
							probField = 55;
							quantityField = 56;
							break;

						case 4:
							nameField = 57;
							probField = 58;
							quantityField = 59;
							break;
					}

					// A slot with an empty name is unused.
					if (mDef.monsterField[nameField].strData != "")
					{
						// The probability is a percent scaled by find. 20 with find 1.7 gives 34,
						// rolled as 0.34 per unit of quantity.
						float probablity = mDef.monsterField[probField].fData * find;
						if (verbose)
						{
							GameConsole.WriteLine("Probability: " + probablity, true);
						}

						int quantity = mDef.monsterField[quantityField].iData;
						int fromCatalogIdx = LootCatalog.GetLootIdxOrNegative(mDef.monsterField[nameField].strData);
						if (fromCatalogIdx > -1)
						{
							// In split mode each success is adjusted on its own, so units can
							// become different items, and each becomes its own pickup with its own
							// bestiary entry.
							if (GameSessionMgr.gameSession.missionTierAdjustor.NeedsSplitUpgradeItemDrops(fromCatalogIdx))
							{
								for (int j = 0; j < quantity; j++)
								{
									if (Rand.CoinToss(probablity / 100))
									{
										int itemIdx = GameSessionMgr.gameSession.missionTierAdjustor.AdjustUpgradeItem(fromCatalogIdx, character, false, false, true);
										GameSessionMgr.gameSession.mapMgr.pickups.AddPickup(character.loc + new Vector2(0, Math.Min(400, mDef.boxHeight) * -0.5f) + Rand.GetRandomVec2(mDef.shadowWidth * -0.2f, mDef.shadowWidth * 0.2f, mDef.shadowHeight * -0.7f, mDef.shadowHeight * -0.3f), itemIdx, 1, 0);

										AddBestiaryDrop(i);
									}
								}
							}
							else
							{
								// Otherwise successes are counted, the item is adjusted once, and
								// one stacked pickup is made with one bestiary entry.
								int successes = 0;
								for (int j = 0; j < quantity; j++)
								{
									if (Rand.CoinToss(probablity / 100))
									{
										successes++;
									}
								}

								fromCatalogIdx = GameSessionMgr.gameSession.missionTierAdjustor.AdjustUpgradeItem(fromCatalogIdx, character, false, false, true);
								if (successes > 0)
								{
									GameSessionMgr.gameSession.mapMgr.pickups.AddPickup(character.loc + new Vector2(0, Math.Min(400, mDef.boxHeight) * -0.5f) + Rand.GetRandomVec2(mDef.shadowWidth * -0.2f, mDef.shadowWidth * 0.2f, mDef.shadowHeight * -0.7f, mDef.shadowHeight * -0.3f), fromCatalogIdx, successes, 0);

									AddBestiaryDrop(i);
								}
							}
						}
					}
				}

				// frontloaded arrowheads
				if (character.lastHitBy > -1)
				{
					Character lastHitBy = CharMgr.character[character.lastHitBy];
					if (lastHitBy.playerIdx > -1)
					{
						Player player = lastHitBy.GetPlayer();
						AddFrontloadedDrops(player, mDef, "arrowhead", true);

						// frontloaded herbs
						if (!IntroManager.active)
						{
							AddFrontloadedDrops(player, mDef, "valley_herb", false);
						}
					}
				}

				// frontloaded shards
				if ((character.minionParentIdx > -1) && (character.lastHitBy > -1))
				{
					Character lastHitBy = CharMgr.character[character.lastHitBy];
					if (lastHitBy.playerIdx > -1)
					{
						int shards = lastHitBy.GetPlayer().equipment.GetItemCount("revive_shard", true);
						shards -= 5;
						if (shards < 0)
						{
							shards = 0;
						}
						// Only minions can drop shards. The chance is 3 / (6 * max(held - 5, 0) +
						// 9), so holding 5 or fewer gives 1/3 and holding 7 gives 3/21 = 1/7.
						float prob = 3f / ((shards * 6f) + 9f);
						if (Rand.CoinToss(prob))
						{
							GameSessionMgr.gameSession.mapMgr.pickups.AddPickup(character.loc + new Vector2(0, Math.Min(400, mDef.boxHeight) * -0.5f) + Rand.GetRandomVec2(mDef.shadowWidth * -0.2f, mDef.shadowWidth * 0.2f, mDef.shadowHeight * -0.7f, mDef.shadowHeight * -0.3f), "revive_shard", 1, 0);
						}
					}
				}

				// no legendaries in gauntlet mode
				if (!reducedDrops)
				{
					if (mDef.gameMonster.mage || character.boss)
					{
						// random artifact
						int tier = GameSessionMgr.gameSession.missionTierAdjustor.GetTargTier(character);

						// add artifact
						GameSessionMgr.gameSession.mapMgr.pickups.AddPickup(character.loc + new Vector2(0, Math.Min(400, mDef.boxHeight) * -0.5f) + Rand.GetRandomVec2(mDef.shadowWidth * -0.2f, mDef.shadowWidth * 0.2f, mDef.shadowHeight * -0.7f, mDef.shadowHeight * -0.3f), LootCatalog.GetRandomArtifact(), 1, tier);
					}
				}
			}

			// drop item(s) from catalog
			if (character.drops != null)
			{
				// Flagged drops are host only and go straight into the inventory rather than
				// becoming pickups. The first player slot is used, or two in coop.
				if (character.flag != null)
				{
					if (NetworkMgr.Instance.IsHost())
					{
						// drop all the possible items in, but only one player without the flag set gets to pick up each loot item
						// everyone else got flag set first gets silver drop
						int maxPlayer = PlayerMgr.IsLocalOrRemoteCoopMode() ? 2 : 1;
						for (int i = 0; i < maxPlayer; i++)
						{
							Player player = PlayerMgr.player[i];

							// only receive loot in the normal game, and only if flag not already set
							if (player.flags.IsCurrentNG() && !player.flags.HasFlag(character.flag))
							{
								for (int j = 0; j < character.drops.Count; j++)
								{
									int drop = LootCatalog.GetLootIdx(character.drops[j]);
									if (player.isLocal)
									{
										player.AddItem(drop, 1);
									}
									else
									{
										player.AddItem(drop, 1, 1, true);
									}
								}

								// update the flag
								player.flags.SetFlag(character.flag);
							}
							else // not normal game or flag was already set
							{
								// receive silver instead (local player only)
								int drop = LootCatalog.GetLootIdx("silver_10");
								if (player.isLocal)
								{
									player.AddItem(drop, 1);
								}
							}
						}

						// send flag loot drops out on the network
						for (int i = 0; i < character.drops.Count; i++)
						{
							if (i < NetworkEvents.flagSetItems.Length)
							{
								NetworkEvents.flagSetItems[i] = LootCatalog.GetLootIdx(character.drops[i]);
							}
							else
							{
								GameConsole.WriteLine("Error: NetworkEvents.flagSetItems too small to fit all dropped items!", true);
							}
						}
						NetworkEvents.OnFlagSet(character.flag, true, character.drops.Count, LootCatalog.GetLootIdx("silver_10"));
					}
				}
				else
				{
					// Unflagged drops each become a ground pickup by name.
					foreach (string item in character.drops)
					{
						GameSessionMgr.gameSession.mapMgr.pickups.AddPickup(character.loc + new Vector2(0, Math.Min(400, mDef.boxHeight) * -0.5f) + Rand.GetRandomVec2(mDef.shadowWidth * -0.2f, mDef.shadowWidth * 0.2f, mDef.shadowHeight * -0.7f, mDef.shadowHeight * -0.3f), item, 1, 0);
					}
				}
			}

			// reset flag
			hasLoot = false;
		}

		/// <summary>
		/// Held count minus 5, clamped to at least 1, with a chance of 1 / count. Holding 6 or
		/// fewer is certain, 8 gives 1/3, 14 gives 1/9, and 15 or more drops nothing.
		/// </summary>
		void AddFrontloadedDrops(Player p, MonsterDef mDef, string drop, bool carried)
		{
			// front load drops: certain while holding few, rarer as the held count grows
			int count = p.equipment.GetItemCount(drop, carried);
			count -= 5;
			if (count < 1)
			{
				count = 1;
			}
			if (count > 9)
			{
				return;
			}

			float prob = 1f / count;
			if (Rand.CoinToss(prob))
			{
				GameSessionMgr.gameSession.mapMgr.pickups.AddPickup(character.loc + new Vector2(0, Math.Min(400, mDef.boxHeight) * -0.5f) + Rand.GetRandomVec2(mDef.shadowWidth * -0.2f, mDef.shadowWidth * 0.2f, mDef.shadowHeight * -0.7f, mDef.shadowHeight * -0.3f), drop, 1, 0);
			}
		}

		/// <summary>
		/// Records drop slot i in the main player's bestiary, and in the local coop player's
		/// bestiary too.
		/// </summary>
		void AddBestiaryDrop(int i)
		{
			// add bestiary drop
			PlayerMgr.GetMainPlayer().bestiary.AddDrop(character, i);

			// local coop mode gets it too
			if (PlayerMgr.IsLocalCoopMode())
			{
				PlayerMgr.GetLocalCoopPlayer().bestiary.AddDrop(character, i);
			}
		}

		/// <summary>
		/// Looks up the MonsterDef by monsterIdx. Each call jitters the center point by up to
		/// width, and reapplies camera focus and a blast whose strength grows as dyingFrame * 0.25.
		/// </summary>
		public void DrawGlowDeath()
		{
			float depth = ScrollManager.cannedDepth[0];

			// parameters
			MonsterDef mDef = MonsterCatalog.monsterDef[character.monsterIdx];
			float width = (mDef.shadowHeight > mDef.shadowWidth) ? mDef.shadowHeight : mDef.shadowWidth;
			width *= 0.01f;
			Vector2 screenLoc = ScrollManager.GetScreenLoc(character.loc + new Vector2(0, mDef.shadowHeight * -0.5f) + Rand.GetRandomVec2(-1, 1, -1, 1) * width, 0);

			// focus with blast
			PlayerMgr.GetMainPlayer().camMgr.SetFocus(character.loc + new Vector2(0, mDef.shadowHeight * -0.5f), -10f, 1f);
			BlastMgr.SetBlast(character.loc + new Vector2(0, mDef.shadowHeight * -0.5f), character.dyingFrame * 0.25f, 2f);

			// glow at each pose rect center
			for (int i = 0; i < character.rects.pRectCount; i++)
			{
				// Three glows per pose rect. Each start time is the fractional part of i *
				// 3.190523 + j * 9.34193, divided by 8, plus 1, so it lies between 1 and 1.125.
				// For i = 1 and j = 0 that gives 0.190523 / 8 + 1 ≈ 1.024.
				for (int j = 0; j < 3; j++)
				{
					float time = i * 3.190523f + j * 9.34193f;
					time -= (int)time;
					time /= 8f;
					time += 1f;

					float speed = 15f;
					if (character.dyingFrame > time)
					{
						// speed / fade calculation
						float fade = character.dyingFrame - time;
						fade *= speed;
						float burst = fade;
						if (fade > 1f)
						{
							fade = 1f;
						}

						// screen loc
						Vector2 offset = new Vector2();
						switch (j)
						{
							case 0:
								offset.X = -6f;
								offset.Y = -38f;
								break;

							case 1:
								offset.X = 40f;
								offset.Y = 21f;
								break;

							case 2:
								offset.X = -34f;
								offset.Y = 35f;
								break;
						}
						// Offsets are in 128ths of the rect size. (40, 21) on a 64 by 64 rect
						// gives (20, 10.5).
						offset /= 128;
						Vector2 touchPoint = ScrollManager.GetScreenLoc(new Vector2(character.rects.rect[i].Center.X, character.rects.rect[i].Center.Y) + (offset * new Vector2(character.rects.rect[i].Width, character.rects.rect[i].Height)), 0);

						// rotation
						float rot = Trig.GetAngle(touchPoint, screenLoc);
						// Flips alternate with the parity of i + j.
						float xFlip = (((i + j) % 2) == 0) ? 1f : 0f;
						float yFlip = (((i + j) % 2) == 1) ? 1f : 0f;

						// draw
						Textures.tex[ParticleManager.spritesTexIdx].Draw(touchPoint, 49 + ((i + j) % 3), new Vector2(2, 2) * depth * 0.04f * width * (1f + (burst * 0.1f)), rot, xFlip, 1f, yFlip, fade * 0.25f);
						Textures.tex[ParticleManager.spritesTexIdx].Draw(touchPoint, 38, new Vector2((touchPoint - screenLoc).Length() * 1.5f, width) * depth * 0.02f * (1f + (burst * 0.1f)), rot, xFlip, 1f, yFlip, fade);
					}
				}
			}
		}
	}
}
