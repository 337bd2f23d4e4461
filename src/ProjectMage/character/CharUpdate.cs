/*
 * Advances one character by one frame. Update scales its frame time in place for slow, stagger and
 * a buff, so every later step sees the reduced time while the script still gets realTime. It
 * counts down timers, refills rage, stamina and poise, and runs AI or NPC logic on the deciding
 * side. It then hands movement to CharUpdateState by state, keeps grab pairs in step, and runs
 * script, animation, collision and death updates in that order. Jump, parry, hit-swipe and grapple
 * entry points set the fields here, and grapple work goes to the shared updateState.grapple
 * helper.
 */
using Common;
using Bestiary.monsters;
using ProjectMage.gamestate;
using ProjectMage.Monsters;
using ProjectMage.particles;
using ProjectMage.player;
using ProjectMage.sfx;
using Cyrira.character.def;
using System;

namespace ProjectMage.character
{
	public class CharUpdate
	{
		/// <summary>
		/// While positive, Update counts this down by unscaled frame time and runs the rest of the
		/// frame at a tenth of its time.
		/// </summary>
		public float slowTime;

		private Character character;

		/// <summary>
		/// Created once per character in the constructor; holds the per-state movement code and the
		/// grapple helper used by the grapple methods below.
		/// </summary>
		private CharUpdateState updateState;

		/// <summary>
		/// Set to 0.25 when Jump leaves a platform or drops through the floor.
		/// </summary>
		public float dropFrame;

		public float noladderFrame;

		public Vector2 lastGroundedLoc;

		/// <summary>
		/// In this file it is refreshed only while state is 5; FallingTooFar measures the fall from
		/// it.
		/// </summary>
		public float lastGroundedY;

		/// <summary>
		/// Number of filled slots at the front of hitSwipeIdx; AddHitSwipe keeps it at 8 or below.
		/// </summary>
		public int hitSwipeCount;

		private const int MAX_HIT_SWIPES = 8;

		public int bludgeon;

		public bool burnedStamina;

		public int[] hitSwipeIdx;

		public int lastAttackIdx;

		public float airJuggleFrame;

		public bool airCombo;

		public Vector2 airJuggleVec;

		public bool hoverLock;

		public Vector2 swapDest;

		public float aimRotation;

		public float goalAimRotation;

		public bool aimLock;

		public bool aimDisable;

		/// <summary>
		/// Parry window; SetParry opens it at 0.15 and Update counts it down past zero.
		/// </summary>
		public float parryFrame;

		public float parryCooldown;

		/// <summary>
		/// While positive, Update runs the rest of the frame at 40% of its time.
		/// </summary>
		public float staggerFrame;

		public float bigBlockStunFrame;

		public bool canParry;

		public bool easyParry;

		public Vector2 grappleOrig;

		public Vector2 grapplePoint;

		public Vector2 grappleMid;

		public int grappleTargIdx;

		public float grappleFreezeFrame;

		public float grappleStunFrame;

		public int grappleThresh;

		/// <summary>
		/// SetGrapple starts this at 2; GetGrappleFrameFac reads it.
		/// </summary>
		public float grappleFrame;

		/// <summary>
		/// grappleMomentum is the side the last grapple swung toward: below 0 left, above 0 right.
		/// </summary>
		public const int GRAPPLEMOMENTUM_LEFT = -1;
		public const int GRAPPLEMOMENTUM_NONE = 0;
		public const int GRAPPLEMOMENTUM_RIGHT = 1;
		public int grappleMomentum;

		public float rangedCooldown;

		public bool useRangedCooldown;

		/// <summary>
		/// Eased toward a slope-dependent tilt by UpdateShadowRotation.
		/// </summary>
		public float shadowRotation;

		public CharUpdate(Character character)
		{
			this.character = character;
			updateState = new CharUpdateState(character);
			// Eight slots, matching the cap that AddHitSwipe enforces.
			hitSwipeIdx = new int[8];
		}

		public void CheckFalloff(MonsterDef mDef)
		{
			// Tests the character's current location.
			updateState.CheckFalloff(character.loc, mDef);
		}

		/// <summary>
		/// Opens a 0.15 s parry window with a 1 s cooldown and spawns a particle 70 units ahead on
		/// the facing side (right when face is 1) and 90 units up.
		/// </summary>
		public void SetParry()
		{
			parryFrame = 0.15f;
			parryCooldown = 1f;
			ParticleManager.AddAdditiveParticle(61, character.loc + new Vector2((character.face == 1) ? 70f : (-70f), -90f), default(Vector2), 1f, 0f, 0, 25, character.ID);
		}

		/// <summary>
		/// When the grapple helper reports the current spot unsafe, the character is moved back to
		/// the safe location it recorded.
		/// </summary>
		public void EndGrapple()
		{
			if (!updateState.grapple.isSafeLoc)
			{
				character.loc = updateState.grapple.safeLoc;
			}
		}

		/// <summary>
		/// Records a swipe index once. Duplicates are ignored, and once 8 distinct indices are
		/// stored any further ones are dropped without notice.
		/// </summary>
		public void AddHitSwipe(int idx)
		{
			if (hitSwipeCount >= 8)
			{
				return;
			}
			for (int i = 0; i < hitSwipeCount; i++)
			{
				if (hitSwipeIdx[i] == idx)
				{
					return;
				}
			}
			hitSwipeIdx[hitSwipeCount] = idx;
			hitSwipeCount++;
		}

		/// <summary>
		/// Slows grapple motion in one band: grappleFrame 1.3 gives 0.65, while 1.5 or 1.0 gives 1.
		/// </summary>
		public float GetGrappleFrameFac()
		{
			float upperFrame = 1.5f;
			float lowerFrame = 1.1f;
			if (grappleFrame >= lowerFrame && grappleFrame < upperFrame)
			{
				return 0.65f;
			}
			return 1f;
		}

		/// <summary>
		/// True only for a player character with charm 11 above zero whose current animation is one
		/// of the ladder, ledge or grapple names listed; non-players always get false.
		/// </summary>
		internal bool GetAcceleratedAnimation()
		{
			if (character.playerIdx > -1 && character.GetPlayer().equipment.GetCharmVal(11) > 0f)
			{
				switch (character.anim.animName)
				{
					case "ladderup":
					case "ladder":
					case "ladderdown":
					case "ladderupoff":
					case "ladderdownon":
					case "ladderupon":
					case "ladderdownoff":
					case "ledge":
					case "ledgeup":
					case "lledge":
					case "lledgeup":
					case "mledge":
					case "mledgeup":
					case "midledge":
					case "grapple":
						return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Eases in network location corrections and handles rage refill or decay.
		/// </summary>
		private void UpdateCharge(float frameTime)
		{
			// Applies half the remaining correction and keeps the other half for later. A delta of
			// 8 moves 4, then 2, then 1, until its length drops to 0.01 or less.
			if (character.networkLocDelta.Length() > 0.01f)
			{
				character.loc += character.networkLocDelta * 0.5f;
				character.networkLocDelta *= 0.5f;
			}
			if (character.rageRecharge > 0f)
			{
				// Non-player characters never count rageRecharge down here, so their timer stays
				// where it was set.
				if (character.playerIdx <= -1)
				{
					return;
				}
				Player player = PlayerMgr.player[character.playerIdx];
				character.rageRecharge -= frameTime;
				float maxRage = player.stats.GetMaxRage();
				if (character.rage < maxRage)
				{
					float rechargeRate = 0.5f;
					// Example: charm 7 at 2 and artifact 10 at 20 give (0.5 + 0.3) × 1.2 = 0.96
					// rage per second, clamped at max rage.
					rechargeRate += player.equipment.GetCharmVal(7) * 0.15f;
					rechargeRate *= 1f + player.equipment.GetArtifactVal(10) * 0.01f;
					character.rage += frameTime * rechargeRate;
					if (character.rage > maxRage)
					{
						character.rage = maxRage;
					}
				}
			}
			else
			{
				if (!(character.rage > 0f))
				{
					return;
				}
				// With the recharge timer spent, it keeps falling below zero; rage decays at 0.1
				// per second only after 20 more seconds without a new recharge.
				character.rageRecharge -= frameTime;
				if (character.rageRecharge < -20f)
				{
					character.rage -= frameTime * 0.1f;
					if (character.rage < 0f)
					{
						character.rage = 0f;
					}
				}
			}
		}

		/// <summary>
		/// Uses the same time for game logic and the script's real time.
		/// </summary>
		public void Update(float frameTime)
		{
			Update(frameTime, frameTime);
		}

		public void Update(float frameTime, float realTime)
		{
            // The timer counts down by unscaled time; on the frame it runs out it is clamped to 0
            // and that frame is not slowed.
            if (slowTime > 0f)
            {
                slowTime -= frameTime;
                if (slowTime < 0f)
                {
                    slowTime = 0f;
                }
                else
                {
                    frameTime *= 0.1f;
                }
            }
            // Cooldowns here use the slow-scaled time but run before stagger and buff scaling.
            if (rangedCooldown > 0f)
            {
                rangedCooldown -= frameTime;
            }
            if (parryFrame > 0f)
            {
                parryFrame -= frameTime;
            }
            if (parryCooldown > 0f)
            {
                parryCooldown -= frameTime;
            }
            if (staggerFrame > 0f)
            {
                staggerFrame -= frameTime;
                // Scaling stacks: slow and stagger together give 0.1 × 0.4 = 0.04 of the frame,
                // and buff 3 halves that again to 0.02.
                frameTime *= 0.4f;
            }
            if (character.bossSpawn > 0f)
            {
                character.bossSpawn -= frameTime;
                // When the spawn timer runs out, dying starts unless dyingFrame is already 1 or
                // more.
                if (character.bossSpawn <= 0f && character.dyingFrame < 1f)
                {
                    character.dyingFrame = 1f;
                }
            }
            character.buffs.Update(frameTime);
            character.vox.Update(frameTime);
            if (character.buffs.buff[3].ThresholdProc())
            {
                frameTime *= 0.5f;
            }
            // While buff 8 is triggering on the local player, the run directions, jump and roll,
            // and block and ranged inputs are swapped, and any queued key is dropped.
            if (character.buffs.buff[8].ThresholdProc() && character.IsLocalPlayer())
            {
                bool swapKey = character.keys.keyRightRun;
                character.keys.keyRightRun = character.keys.keyLeftRun;
                character.keys.keyLeftRun = swapKey;
                swapKey = character.keys.keyJump;
                character.keys.keyJump = character.keys.keyRoll;
                character.keys.keyRoll = swapKey;
                swapKey = character.keys.keyBlock;
                character.keys.keyBlock = character.keys.keyRanged;
                character.keys.keyRanged = swapKey;
                if (character.keys.queuedKey > -1)
                {
                    character.keys.queuedKey = -1;
                }
            }
            // Rage uses the fully scaled frame time.
            UpdateCharge(frameTime);
            if (airJuggleFrame > 0f)
            {
                airJuggleFrame -= frameTime;
            }
            if (character.etherealFrame > 0f)
            {
                character.etherealFrame -= frameTime;
            }
            if (character.warp.active)
            {
                character.warp.Update(frameTime);
            }
            if (character.zipline.active)
            {
                character.zipline.Update(frameTime);
            }
            if (character.reviveFrame > 0f)
            {
                float prevReviveFrame = character.reviveFrame;
                character.reviveFrame -= frameTime;
                // Revival fires only on the frame reviveFrame crosses below 1. It sets HP to a
                // quarter of max, or to full in area 0; in the colosseum it restores HP, MP,
                // stamina and, for players, rage. Neither full-restore rule applies while the
                // intro is active.
                if (prevReviveFrame >= 1f && character.reviveFrame < 1f)
                {
                    character.dyingFrame = 0f;
                    character.hp = character.stats.GetMaxHP() / 4f;
                    if (!IntroManager.active)
                    {
                        if (ColosseumMgr.IsActive)
                        {
                            character.hp = character.stats.GetMaxHP();
                            character.mp = character.stats.GetMaxMP();
                            character.stamina = character.stats.GetMaxStamina();
                            if (character.playerIdx >= 0)
                            {
                                character.rage = character.GetPlayer().stats.GetMaxRage();
                            }
                        }
                        else if (GameSessionMgr.gameSession.currentArea == 0)
                        {
                            character.hp = character.stats.GetMaxHP();
                        }
                    }
                    if (character.anim.animName == "die")
                    {
                        character.anim.SetAnim("diegetup", false, true);
                    }
                    else
                    {
                        character.anim.SetAnim("getup", false, true);
                    }
                    // The revived character is marked ethereal, and for the local player the
                    // session's obliterated state is cleared.
                    character.ethereal = true;
                    if (character.IsLocalPlayer())
                    {
                        GameSessionMgr.gameSession.obliteratedState = 0;
                        GameSessionMgr.gameSession.obliteratedFrame = 0f;
                    }
                }
            }
            UpdateShadowRotation(frameTime);
            MonsterDef monsterDef = MonsterCatalog.monsterDef[character.monsterIdx];
            GameMonster gameMonster = monsterDef.gameMonster;
            if (gameMonster.facingInvis)
            {
                UpdateFacingInvis(frameTime);
            }
            // Characters with mageIdx below -1 run AI on every machine; all others run it only on
            // the host. AI is skipped during map transitions.
            if (character.mageIdx < -1 || NetworkMgr.Instance.IsHost())
            {
                if (character.charAI.active && !NetworkMgr.Instance.TransitioningMaps)
                {
                    character.charAI.Update(frameTime);
                }
                else if (character.npcIdx > -1)
                {
                    // An NPC without active AI has its input cleared. If its dialog needs a shard
                    // and it is idle or running, it plays "crush" with the revive shard's
                    // alternate image.
                    character.keys.Clear();
                    if (Chronicler.dialog.DialogMgr.npcDialog[character.npcIdx].needsUseShard && gameMonster.GetIdleOrRunning(character))
                    {
                        int lootIdxOrNegative = LootHero.loot.LootCatalog.GetLootIdxOrNegative("revive_shard");
                        if (lootIdxOrNegative > -1)
                        {
                            character.anim.SetAnim("crush");
                            LootHero.loot.LootDef lootDef = LootHero.loot.LootCatalog.lootDef[lootIdxOrNegative];
                            character.draw.consumableIdx = lootDef.altImg;
                        }
                    }
                }
            }
            CharDef cDef = ProjectMage.character.def.CharDefMgr.charDefList[gameMonster.defIdx];
            UpdateStaminaAndPoise(monsterDef, frameTime);
            UpdateGrabs();
            // Position before this frame's movement; it is passed to the state updates and to the
            // collision check as the starting point.
            Vector2 location = character.loc;
            float maxFallSpeed = 500f;
            // Training dummies get zero horizontal speed and are put back to 1000 HP every frame.
            if (monsterDef.gameMonster.dummy)
            {
                character.traj.X = 0f;
                character.hp = 1000f;
            }
            // State 0 is grounded, 1 airborne, 2 hover, 3 leaping and 4 ladder. State 5 does no
            // movement here and only records its height as the last grounded height.
            switch (character.state)
            {
                case 0:
                    {
                        updateState.UpdateGroundedCharacter(location, frameTime, cDef, monsterDef);
                        break;
                    }
                case 1:
                    updateState.UpdateAirborneCharacter(location, frameTime, maxFallSpeed, cDef, monsterDef);
                    break;
                case 2:
                    updateState.UpdateHoverCharacter(location, frameTime, cDef, monsterDef);
                    break;
                case 3:
                    updateState.UpdateLeapingCharacter(frameTime);
                    break;
                case 4:
                    updateState.UpdateLadderCharacter(frameTime);
                    break;
                case 5:
                    lastGroundedY = character.loc.Y;
                    break;
            }
            // A grabbed character follows its anchor after moving. With a nonzero grabDist only
            // height is matched: the anchor's height if it is not grounded, otherwise the ground
            // found from 64 units above. With zero distance the full location is copied.
            if (character.grabAnchor > -1)
            {
                if (CharMgr.character[character.grabAnchor].grabLockImAnchor)
                {
                    if (character.grabDist != 0f)
                    {
                        if (CharMgr.character[character.grabAnchor].state != 0)
                        {
                            character.loc.Y = CharMgr.character[character.grabAnchor].loc.Y;
                        }
                        else
                        {
                            character.loc.Y = CharCols.GetGround(character.loc + new Vector2(0f, -64f));
                        }
                    }
                    else
                    {
                        character.loc = CharMgr.character[character.grabAnchor].loc;
                    }
                    // The anchor's state is copied, but leaping (3) becomes airborne (1).
                    character.state = CharMgr.character[character.grabAnchor].state;
                    if (character.state == 3)
                    {
                        character.state = 1;
                    }
                }
                if (character.grabFlip)
                {
                    character.face = CharMgr.character[character.grabAnchor].face;
                }
            }
            // As the anchor, this character pushes its location (at zero distance) and state to
            // its satellite, with the same leap-to-airborne rule.
            if (character.grabSatellite > -1 && character.grabLockImAnchor)
            {
                if (character.grabDist == 0f)
                {
                    CharMgr.character[character.grabSatellite].loc = character.loc;
                }
                CharMgr.character[character.grabSatellite].state = character.state;
                if (CharMgr.character[character.grabSatellite].state == 3)
                {
                    CharMgr.character[character.grabSatellite].state = 1;
                }
            }
            // Only the script receives unscaled real time; animation, collision and death use the
            // scaled frame time.
            character.script.Update(frameTime, realTime);
            character.updateAnim.Update(frameTime, cDef, monsterDef);
            CharCols.CheckCharCols(character, location, frameTime);
            character.anim.Update(frameTime);
            if (!NetworkMgr.Instance.TransitioningMaps)
            {
                character.death.Update(frameTime, monsterDef);
            }
		}

		/// <summary>
		/// Raises draw.invis while the main or co-op player faces this character and lowers it
		/// otherwise; dying sets it to 0.
		/// </summary>
		private void UpdateFacingInvis(float frameTime)
		{
			if (character.dyingFrame > 0f)
			{
				character.draw.invis = 0f;
				return;
			}
			bool facedByPlayer = false;
			PlayerMgr.IsLocalOrRemoteCoopMode();
			for (int i = 0; i < 2; i++)
			{
				Player player = ((i == 0) ? PlayerMgr.GetMainPlayer() : PlayerMgr.GetLocalOrRemoteCoopPlayer());
				Character character = player.GetCharacter();
				// A player to the left facing 1, or to the right facing 0, counts as facing this
				// character.
				if (character.loc.X < this.character.loc.X && character.face == 1)
				{
					facedByPlayer = true;
					break;
				}
				if (character.loc.X > this.character.loc.X && character.face == 0)
				{
					facedByPlayer = true;
					break;
				}
			}
			// Fades quickly near both ends and slowly in the middle: going from 0 takes 0.0625 s
			// to reach 0.25, 1 s more to reach 0.75, then 0.0625 s to reach 1.
			float fadeSpeed = ((this.character.draw.invis < 0.25f || this.character.draw.invis > 0.75f) ? 4f : 0.5f);
			if (facedByPlayer)
			{
				this.character.draw.invis += frameTime * fadeSpeed;
				if (this.character.draw.invis > 1f)
				{
					this.character.draw.invis = 1f;
				}
				return;
			}
			this.character.draw.invis -= frameTime * fadeSpeed;
			if (this.character.draw.invis < 0f)
			{
				this.character.draw.invis = 0f;
			}
		}

		/// <summary>
		/// Checks that both ends of each grab link still point at each other and breaks any link
		/// that does not.
		/// </summary>
		private void UpdateGrabs()
		{
			if (character.grabAnchor > -1)
			{
				Character character = CharMgr.character[this.character.grabAnchor];
				// The anchor link is dropped on both sides when the anchor no longer names this
				// character as its satellite, except for a type 6 anchor while the intro is
				// active.
				if (character.grabSatellite != this.character.ID && (MonsterCatalog.monsterDef[character.monsterIdx].type != 6 || !IntroManager.active))
				{
					character.grabSatellite = -1;
					this.character.grabAnchor = -1;
				}
			}
			// A held target is released if it no longer points back, or if it is leaping, warping
			// or dying.
			if (this.character.grabbingExe > -1 && (CharMgr.character[this.character.grabbingExe].grabbedByExe != this.character.ID || CharMgr.character[this.character.grabbingExe].leap.active || CharMgr.character[this.character.grabbingExe].warp.active || CharMgr.character[this.character.grabbingExe].dyingFrame > 0f))
			{
				CharMgr.character[this.character.grabbingExe].grabbedByExe = -1;
				this.character.grabbingExe = -1;
			}
			if (this.character.grabbedByExe <= -1)
			{
				return;
			}
			if (CharMgr.character[this.character.grabbedByExe].grabbingExe != this.character.ID)
			{
				this.character.grabbedByExe = -1;
			}
			// Every frame this character starts with a grabber set, including the frame the link
			// is found broken, its attack, strong, special and jump inputs are cleared.
			this.character.keys.keyAttack = false;
			this.character.keys.keyStrong = false;
			this.character.keys.keySpecial = false;
			this.character.keys.keyJump = false;
		}

		/// <summary>
		/// Tilts the shadow by ±0.35 on collision types 3/7 and 2/6 and returns it to 0 elsewhere.
		/// </summary>
		private void UpdateShadowRotation(float frameTime)
		{
			float goalRotation = 0f;
			switch (CharCols.GetCol(character.loc))
			{
				case 3:
				case 7:
					goalRotation = 0.35f;
					break;
				case 2:
				case 6:
					goalRotation = -0.35f;
					break;
			}
			// Eases toward the goal by min(15·dt, 1). At 1/60 s that is 0.25, so from 0 the first
			// step is 0.0875; frames of 1/15 s or longer snap straight to the goal.
			shadowRotation += (goalRotation - shadowRotation) * global::System.Math.Min(frameTime * 15f, 1f);
		}

		private void UpdateStaminaAndPoise(MonsterDef mDef, float frameTime)
		{
			GameMonster gameMonster = mDef.gameMonster;
			float maxStamina = gameMonster.GetMaxStamina(character);
			float maxPoise = gameMonster.GetMaxPoise(character);
			float regainFactor = 1f;
			// The monster decides whether stamina regains this frame and may change regainFactor.
			if (gameMonster.GetStaminaRegain(character, ref regainFactor))
			{
				if (character.staminaBurst < 1f)
				{
					// The burst builds at 10 per second; while it is below 1, regain is four times
					// faster.
					character.staminaBurst += frameTime * 10f;
					regainFactor *= 4f;
				}
				if (character.stamina < maxStamina)
				{
					// Stamina is raised to no less than -4 × max before regen, which limits how
					// deep a deficit can get.
					if (character.stamina < maxStamina * -4f)
					{
						character.stamina = maxStamina * -4f;
					}
					float regainRate = 35f;
					// A factor of zero or less leaves the base 35 per second unchanged.
					if (regainFactor > 0f)
					{
						regainRate *= regainFactor;
					}
					if (character.playerIdx > -1)
					{
						Player player = PlayerMgr.player[character.playerIdx];
						regainRate += player.equipment.GetCharmVal(12) * 10f;
						regainRate += player.equipment.GetCharmVal(15) * 2f;
						regainRate *= 1f + player.equipment.GetArtifactVal(17) * 0.01f;
						// Lighter equipment adds up to 5 per second. Example: factor 1, no charms
						// or artifact and weight class 0.6 give 35 + 0.4 × 5 = 37 per second.
						float lightness = 1f - player.equipment.GetWeightClass();
						if (lightness < 0f)
						{
							lightness = 0f;
						}
						regainRate += lightness * 5f;
						if (character.buffs.buff[23].duration > 0f)
						{
							regainRate += 30f;
						}
					}
					character.stamina += regainRate * frameTime;
					if (character.stamina > maxStamina)
					{
						character.stamina = maxStamina;
					}
				}
			}
			else if (character.playerIdx > -1 && character.staminaBurst > 0f)
			{
				// When regain is off, a player's burst drains at 1 per second down to 0.
				character.staminaBurst -= frameTime;
				if (character.staminaBurst < 0f)
				{
					character.staminaBurst = 0f;
				}
			}
			// Poise refills at 1 per second, raised by artifact 24 for players, and is always
			// clamped to the current max, including when the max has dropped.
			if (character.poise < maxPoise)
			{
				float poiseRate = 1f;
				if (character.playerIdx > -1)
				{
					Player player2 = character.GetPlayer();
					poiseRate *= 1f + player2.equipment.GetArtifactVal(24) * 0.01f;
				}
				character.poise += poiseRate * frameTime;
				if (character.poise > maxPoise)
				{
					character.poise = maxPoise;
				}
			}
			else if (character.poise > maxPoise)
			{
				character.poise = maxPoise;
			}
		}

		/// <summary>
		/// Jumps set negative Y speed, so a larger Y is lower. This returns true for an airborne
		/// player more than 300 units below the last grounded height; non-players and grounded
		/// characters always get false.
		/// </summary>
		internal bool FallingTooFar()
		{
			if (character.playerIdx < 0 || character.state == 0)
			{
				return false;
			}
			return character.loc.Y > lastGroundedY + 300f;
		}

		internal void SetJump(int p)
		{
			// Ignored only for an airborne player during wallJumpFrame, so a wall jump's vertical
			// speed is kept.
			if (character.state != 1 || character.playerIdx <= -1 || !(character.anim.wallJumpFrame > 0f))
			{
				character.state = 1;
				character.traj.Y = -p;
			}
		}

		/// <summary>
		/// Launches upward at 950. Holding a run key sets horizontal speed to run speed, at least
		/// 380, in that direction; otherwise horizontal speed is left as it was.
		/// </summary>
		internal void Jump()
		{
			GameMonster gameMonster = MonsterCatalog.monsterDef[character.monsterIdx].gameMonster;
			float runSpeed = gameMonster.GetRunSpeed();
			if (runSpeed < 380f)
			{
				runSpeed = 380f;
			}
			character.traj.Y = -950f;
			if (character.keys.keyRightRun || character.keys.keyLeftRun)
			{
				character.traj.X = (character.keys.keyRightRun ? 1f : (-1f)) * runSpeed;
			}
			character.state = 1;
			// Leaving a platform gives a 0.25 drop window.
			if (character.platform > -1)
			{
				character.platform = -1;
				dropFrame = 0.25f;
			}
			// A drop-through cancels the launch: speed is zeroed and the drop window set, with its
			// own sound.
			if (JumpDrop())
			{
				character.traj.Y = 0f;
				character.traj.X = 0f;
				dropFrame = 0.25f;
				Sound.PlaySnd(Sound.sfxIdx, "jumpdrop", character.loc);
				gameMonster.PlayStep(character.loc, character);
				character.anim.SetAnim("fly");
			}
			else
			{
				Sound.PlaySnd(Sound.sfxIdx, "jump", character.loc);
				gameMonster.PlayStep(character.loc, character);
				character.anim.SetAnim("fly");
			}
		}

		/// <summary>
		/// Only with down held. It probes collision 8 units to each side and 4 units below, and
		/// succeeds for the listed codes unless an active arena's rect does not contain the point
		/// 48 units below.
		/// </summary>
		private bool JumpDrop()
		{
			if (character.keys.keyDown)
			{
				int leftCol = CharCols.GetCol(character.loc + new Vector2(-8f, 4f));
				int rightCol = CharCols.GetCol(character.loc + new Vector2(8f, 4f));
				if ((leftCol == 6 || leftCol == 7 || leftCol == 5 || leftCol == 0 || (leftCol >= 100 && leftCol < 1100) || (leftCol >= 90 && leftCol <= 97)) && (rightCol == 6 || rightCol == 7 || rightCol == 5 || rightCol == 0) || (rightCol >= 100 && rightCol < 1100) || (rightCol >= 90 && rightCol <= 97))
				{
					if (GameSessionMgr.gameSession.mapMgr.arenas.active > -1 && !GameSessionMgr.gameSession.mapMgr.arenas.arena[GameSessionMgr.gameSession.mapMgr.arenas.active].IsInRect(character.loc + new Vector2(0f, 48f)))
					{
						return false;
					}
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Starts a grapple toward point: velocity is cleared, the character goes airborne, and the
		/// origin and a midpoint 40 units below are stored.
		/// </summary>
		internal void SetGrapple(Vector2 point)
		{
			character.traj = default(Vector2);
			character.state = 1;
			grapplePoint = point;
			grappleOrig = character.loc;
			grappleMid = character.loc + new Vector2(0f, 40f);
			grappleTargIdx = -1;
			// If the midpoint is inside collision, it steps back toward the character in tenths
			// and takes the first free probe; if none is free it keeps the first spot.
			if (CharCols.TestCol(grappleMid))
			{
				for (int i = 1; i <= 10; i++)
				{
					Vector2 probe = grappleMid + (character.loc - grappleMid) * ((float)i / 10f);
					if (!CharCols.TestCol(probe))
					{
						grappleMid = probe;
						break;
					}
				}
			}
			// The frame counter starts at 2 before the helper begins, and GetGrappleFrameFac
			// depends on it.
			grappleFrame = 2f;
			updateState.grapple.StartGrapple();
		}

		public void AdjustGrappleHookRealLoc(ref Vector2 location, ref float rotation)
		{
			updateState.grapple.AdjustGrappleHookRealLoc(ref location, ref rotation);
		}

		public void DrawGrappleSpline(Vector2 dest)
		{
			// Recomputes the spline from the current location to dest, using the character's
			// facing.
			updateState.grapple.UpdateSpline(character.face, character.loc, dest, true);
		}
	}
}
