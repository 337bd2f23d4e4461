/*
 * Turns one character's key state into movement, facing and animation changes once per frame, and
 * separately applies the effects of a used consumable item. Update smooths the aim angle, checks a
 * minion's leash, and scales run speed for players. It then handles run, walk, sprint, hover and
 * land by hand and calls the grounded, airborne, ranged, throw, airborne-throw and shield handlers
 * in that fixed order. A later handler therefore sees any animation an earlier one set in the same
 * frame. A queued key is consumed by writing -1 to queuedKey once it has been acted on. UseItem
 * reads the selected inventory item and runs one switch case for each of its loot flags.
 */
using System;
using System.Linq;
using Bestiary.monsters;
using Common;
using LootHero.loot;
using Cyrira.character.def;
using ProjectMage.character;
using ProjectMage.particles;
using ProjectMage.Monsters;
using ProjectMage.gamestate;
using ProjectMage.gamestate.mage;
using ProjectMage.player;
using ProjectMage.player.menu.levels;
using LootHero.loot.types;
using ProjectMage.hud;
using Chronicler.missions;
using ProjectMage.hit;
using Steamworks;
using ProjectMage.config;
using ProjectMage.character.ai;
using ProjectMage.character.buffs;

namespace ProjectMage.character
{
	/// <summary>
	/// Wraps a single Character and works by mutating that character's keys, anim, traj, face,
	/// stamina, draw and update fields. Apart from the shared static Rand, it keeps no state of its
	/// own.
	/// </summary>
	public class CharUpdateAnim
	{
		public const bool UP_TO_STRONG = false;

		/// <summary>
		/// Compared against inputProfile.rangedMode alongside InputProfile.RANGED_DEFAULT and
		/// RANGED_TOGGLE. In this mode a shot or throw fires when keyRanged or keyHoldItem is let
		/// go, instead of on an attack press.
		/// </summary>
		private const int RANGED_RELEASE = 2;
		/// <summary>
		/// Matched in UseItem's flag switch next to FLAG_STAB_RAGE; an item with this flag grants 2
		/// rage and skips the HP cost that the stab rage flag takes.
		/// </summary>
		private const int ITEMFLAG_DOUBLE_RAGE = 67;

		/// <summary>
		/// Set once in the constructor; every method reads and writes this one character.
		/// </summary>
		private Character character;

		public CharUpdateAnim(Character character)
		{
			this.character = character;
		}

		/// <summary>
		/// Uses lookVec.Y when it points further than keyMove.Y in keyMove's own direction, or when
		/// keyMove.Y is zero and lookVec.Y is not; otherwise it uses keyMove.Y. For example,
		/// keyMove 0.3 with look 0.8 gives 0.8, and keyMove 0.3 with look -0.5 gives 0.3. The sign
		/// is flipped when facing left (face 0), so the same stick input mirrors with facing: a
		/// value of 0.8 becomes -0.8.
		/// </summary>
		private float GetAimGoal()
		{
			if ((character.keys.keyMove.Y >= 0 && character.keys.lookVec.Y > character.keys.keyMove.Y)
				|| (character.keys.keyMove.Y <= 0 && character.keys.lookVec.Y < character.keys.keyMove.Y))

			{
				if (character.face == 0)
					return -character.keys.lookVec.Y;
				else
					return character.keys.lookVec.Y;
			}
			else
			{
				if (character.face == 0)
					return -character.keys.keyMove.Y;
				else
					return character.keys.keyMove.Y;
			}
		}

		/// <summary>
		/// Updates the animation and AI state for this character based on input commands.
		/// </summary>
		public void Update(float frameTime, CharDef charDef, MonsterDef mDef)
		{
			// Trap monsters run the tripwire check first; it can switch the animation to "fire"
			// before the rest of the update reads animName.
			if (mDef.type == Bestiary.monsters.types.MonsterCategory.TYPE_TRAP)
				UpdateTrap(mDef);

			GameMonster gameMonster = mDef.gameMonster;

			if (character.draw.aiming)
			{
				// aimDisable is set when leaving ranged or throw stances, so the aim eases back to
				// level instead of tracking input.
				if (character.update.aimDisable)
					character.update.goalAimRotation = 0;
				else
					character.update.goalAimRotation = GetAimGoal();

				// Closes a fraction frameTime*10 of the remaining gap each frame. For example, aim
				// 0, goal 1 and frameTime 0.02 give 0.2 after one frame and 0.36 after two.
				character.update.aimRotation += (character.update.goalAimRotation - character.update.aimRotation) * frameTime * 10;

				// The drawn angle is copied only when the physics draw flag is set, or, for shadow
				// monsters, when pUpdatePhysicsDraw is set; otherwise the drawn pose keeps its
				// previous angle.
				if (character.draw.updatePhysicsDraw || (mDef.gameMonster.shadow && character.draw.pUpdatePhysicsDraw))
					character.draw.aimRot = character.update.aimRotation;

				//Turret Hacks
				if (NetworkMgr.Instance.IsHost() && !CharMgr.GetVis(character, false))
					character.draw.aimRot = character.update.aimRotation;
			}

			//Check Leash
			if (character.minionParentIdx > -1 && gameMonster.beamBuff && character.dyingFrame <= 0)
			{
				// A leashed minion with beamBuff starts dying when its parent has no mage index,
				// no longer exists, has no HP, is dying, or is playing "subdued". Because the
				// check requires dyingFrame <= 0, dyingFrame is set to 1 only once.
				Character parent = CharMgr.character[character.minionParentIdx];
				if (parent.mageIdx < 0 || !parent.exists || parent.hp <= 0 || parent.dyingFrame > 0 || parent.anim.animName == "subdued")
					character.dyingFrame = 1;
			}

			// The base speed comes from the monster definition; players then get stamina and
			// weight multipliers, and the same value feeds every traj.X write below.
			float runSpeed = gameMonster.GetRunSpeed();

			if (character.playerIdx > -1)
			{
				// An exhausted player runs at 65% of speed; this stacks with the weight multiplier
				// below.
				if (character.stamina <= 0)
					runSpeed *= 0.65f;

				// Counts down the window that walljump opens with 0.5; the value may end slightly
				// below zero.
				if (character.anim.wallJumpFrame > 0)
					character.anim.wallJumpFrame -=frameTime;

				// Weight class above 1 cuts speed to 20%. Otherwise the factor is 0.9 + (1 - w) *
				// 0.2, so w 0 gives 1.1, w 0.5 gives 1.0 and w 1 gives 0.9. With w 0.5 and no
				// stamina the total is 0.65.
				float weightClass = character.GetPlayer().equipment.GetWeightClass();
				if (weightClass > 1)
					runSpeed *= 0.2f;
				else
					runSpeed *= 0.9f + (1 - weightClass) * 0.2f;

				// Any attack, strong or roll press pushes the faction hint timer back to a random
				// 3 to 5 seconds.
				if (character.keys.keyAttack || character.keys.keyStrong || character.keys.keyRoll)
					character.GetPlayer().faction.hintFrame = Rand.GetRandomFloat(3f, 5f);
			}

			if (character.canAccelerate && character.keys.keyUse)
			{
				// Both grab partners get the same 0.45 accelerate window, so a linked pair speeds
				// up together.
				character.accelerateFrame = 0.45f;
				if (character.grabSatellite > -1)
					CharMgr.character[character.grabSatellite].accelerateFrame = character.accelerateFrame;
				if (character.grabAnchor > -1)
					CharMgr.character[character.grabAnchor].accelerateFrame = character.accelerateFrame;
			}

			// Read once here; the sprint block below may force it true so that grounded input is
			// handled in the same frame the sprint ends.
			bool idleOrRunning = gameMonster.GetIdleOrRunning(character);

			if (idleOrRunning)
			{
				if (character.keys.keyLeftRun || character.keys.keyRightRun || 
					character.keys.keyLeftBackup || character.keys.keyRightBackup)
				{
					// Right is applied before left, so holding both sides leaves face at 0 (left).
					if (character.keys.keyRightRun || character.keys.keyRightBackup)
						character.face = 1;
					if (character.keys.keyLeftRun || character.keys.keyLeftBackup)
						character.face = 0;
					if (character.keys.keyLeftBackup || character.keys.keyRightBackup)
					{
						// The start animation is set only on entry, so a held key does not restart
						// it every frame.
						if (!gameMonster.GetBackingUp(character))
						{
							character.anim.SetAnim("backupstart", false, true);
						}
						// Backing up faces the key's side but moves the other way. With runSpeed
						// 200 and keyRightBackup, face becomes 1 and traj.X becomes -200.
						character.traj.X = runSpeed * (character.keys.keyRightBackup ? -1 : 1);
					}
					else
					{
						if (!gameMonster.GetRunning(character))
						{
							gameMonster.SetAnimRunStart(character);
						}
						// Running moves toward the key's side: keyRightRun gives +runSpeed,
						// keyLeftRun gives -runSpeed.
						character.traj.X = runSpeed * (character.keys.keyRightRun ? 1 : -1);
					}
				}
				else
				{
					// With no direction key held, an active run or backup is ended; the walk
					// states are left alone so walking handles its own exit.
					if (character.anim.animName != "walk" &&
						character.anim.animName != "walkstart" &&
						character.anim.animName != "walkend")
					{
						if (gameMonster.GetBackingUp(character))
						{
							character.anim.SetAnim("backupend", false, true);
						}
						else if (gameMonster.GetRunning(character))
						{
							// Holding walk toward the current facing turns a run into a walk
							// through "runwalk" instead of stopping.
							if ((character.face == 0 && character.keys.keyLeftWalk) ||
								(character.face == 1 && character.keys.keyRightWalk))
								character.anim.SetAnim("runwalk", false, true);
							else
								gameMonster.SetAnimRunEnd(character);
						}
					}
				}

				// Any idle or running frame breaks grab links on both sides. The partner's
				// back-reference is cleared before this character's own index is reset, because
				// the index is needed to find the partner.
				if (character.grabSatellite > -1)
				{
					CharMgr.character[character.grabSatellite].grabAnchor = -1;
					character.grabSatellite = -1;
				}
				if (character.grabAnchor > -1)
				{
					CharMgr.character[character.grabAnchor].grabSatellite = -1;
					character.grabAnchor = -1;
				}

				// Hazeburnt NPCs decay only while idle or running here. One with no npcIdx
				// collapses at once.
				if (mDef.type == Bestiary.monsters.types.MonsterCategory.TYPE_NPC && mDef.flags.Contains(Bestiary.monsters.types.MonsterNPC.FLAG_HAZEBURNT))
				{
					if (character.npcIdx < 0)
					{
						character.anim.SetAnim("collapse", false, true);
					}
					else if (NetworkMgr.Instance.IsHost())
					{
						// In local co-op, a conversation with either player counts as talking; the
						// HP drain only runs on the host.
						bool active = PlayerMgr.GetMainPlayer().dialog.IsTalkingToCharIdx(character.ID);
						if (PlayerMgr.IsLocalCoopMode())
							active = active || PlayerMgr.GetLocalCoopPlayer().dialog.IsTalkingToCharIdx(character.ID);
						if (!active)
						{
							// Drains 5 HP per second while nobody talks to the NPC. From 20 HP it
							// reaches 10 after 2 seconds and collapses on the next frame below 10.
							character.hp -= frameTime*5;
							if (character.hp < 10)
								character.anim.SetAnim("collapse", false, true);
						}
					}
				}
			}

			if (character.anim.animName == "walk")
			{
				// Walking moves at 22% of run speed in the facing direction; runSpeed 200 gives
				// 44.
				character.traj.X = runSpeed * (character.face == 1 ? 1 : -1) * 0.22f;
				if ((character.face == 0 && !character.keys.keyLeftWalk) ||
					(character.face == 1 && !character.keys.keyRightWalk))
				{
					// Releasing the walk key while the run key is held in the facing direction
					// blends into "walkrun"; otherwise the walk ends.
					if ((character.face == 0 && character.keys.keyLeftRun) ||
						(character.face == 1 && character.keys.keyRightRun))
						character.anim.SetAnim("walkrun", false, true);
					else
						character.anim.SetAnim("walkend", false, true);
				}
			}
			if (character.anim.animName == "sprint")
			{
				// Sprint moves at 1.5 times runSpeed. Non-players drain 10 stamina per second.
				float walkSpeedScale = 1.5f;
				float staminaDrain = 10f;
				if (character.playerIdx > -1)
				{
					float weightClass = character.GetPlayer().equipment.GetWeightClass();

					// Players drain nothing in area 0 outside the intro and outside PvP. Otherwise
					// they drain 7.5 + 5 * weightClass per second, so w 0.5 drains 10.
					if (!IntroManager.active &&  GameSessionMgr.gameSession.currentArea == 0 && !GameSessionMgr.gameSession.pvpMode)
						staminaDrain = 0;
					else
						staminaDrain = 7.5f + weightClass*5f;
				}
				character.traj.X = runSpeed * (character.face == 1 ? 1 : -1) * walkSpeedScale;
				if ((character.face == 0 && !character.keys.keyLeftRun) ||
					(character.face == 1 && !character.keys.keyRightRun))
				{
					character.anim.SetAnim("sprintend", false, true);

					// Forcing idleOrRunning lets ProcessGroundedInput act on jump or attack keys
					// in the same frame the sprint ends.
					idleOrRunning = true;
				}
				else if (character.stamina <= 0)
				{
					character.anim.SetAnim("sprintrun", false, true);

					idleOrRunning = true;
				}
				
				//Sprint stamina usage
				
				character.stamina -= frameTime * staminaDrain;
			}

			// Hover input is handled unless an active AI is running the hover-flyby job, which
			// steers the character itself.
			if (!character.charAI.active || character.charAI.job.job != CharAIJob.JOB_HOVER_FLYBY)
			{
				if (character.anim.animName == "hover")
				{
					if ((character.keys.keyAttack || character.keys.keyStrong || character.keys.keySpecial) &&
						character.charAI.targetIdx > -1)
					{
						// An attacking hoverer is turned toward its AI target by forcing the run
						// keys; at equal X neither key changes.
						Character targ = CharMgr.character[character.charAI.targetIdx];
						if (targ.loc.X > character.loc.X)
						{
							character.keys.keyLeftRun = false;
							character.keys.keyRightRun = true;
						}
						if (targ.loc.X < character.loc.X)
						{
							character.keys.keyRightRun = false;
							character.keys.keyLeftRun = true;
						}
					}
					
					if (character.keys.keyRightRun)
						character.face = 1;
					if (character.keys.keyLeftRun)
						character.face = 0;
					// Priority is attack, then strong, then special, then reach attack. A queued
					// attack or strong key is consumed so it does not fire again next frame.
					if (character.keys.keyAttack || character.keys.queuedKey == InputProfile.KEY_ATTACK)
					{
						character.keys.queuedKey = -1;
						gameMonster.SetAnimAttack(character);

						if (character.charAI.active)
						{
							character.charAI.job.Attack();
						}
					}
					else if (character.keys.keyStrong || character.keys.queuedKey == InputProfile.KEY_STRONG)
					{
						character.keys.queuedKey = -1;
						gameMonster.SetAnimStrong(character);

						if (character.charAI.active)
						{
							character.charAI.job.Strong();
						}

					}
					else if (character.keys.keySpecial)
					{
						character.anim.SetAnim(gameMonster.GetAnimSpecial(), false, true);
						if (character.charAI.active)
						{
							character.charAI.job.Special();
						}
					}
					else if (character.keys.keyReachAtk)
					{
						gameMonster.SetAnimReachAtk(character);
					}
				}
			}

			if (character.anim.animName == "land")
			{
				// Landing with a run key held skips the plain landing and goes straight into a
				// run, after setting facing (left wins).
				if (character.keys.keyLeftRun || character.keys.keyRightRun)
				{
					if (character.keys.keyRightRun)
						character.face = 1;
					if (character.keys.keyLeftRun)
						character.face = 0;

					character.anim.SetAnim("landrunstart", false, true);
				}
			}

			if (character.playerIdx > -1)
			{
				// hitStunFrame measures how long a player has stayed in "hit" and resets as soon
				// as the animation changes.
				if (character.anim.animName == "hit")
				{
					character.script.hitStunFrame += frameTime;
				}
				else
				{
					character.script.hitStunFrame = 0f;
				}
				// juggleFrame likewise accumulates time spent in "jlift" or "bounce".
				if (character.anim.animName == "jlift" || character.anim.animName == "bounce")
				{
					character.script.juggleFrame += frameTime;
				}
				else
				{
					character.script.juggleFrame = 0f;
				}
				// Counts down only while positive and may end slightly below zero.
				if (character.script.blockAbsFrame > 0)
					character.script.blockAbsFrame -= frameTime;
			}
			// GROUNDED STATES
			ProcessGroundedInput(gameMonster, runSpeed, idleOrRunning, frameTime);
			// AIRBORNE STATES
			ProcessAirborneInput(gameMonster, frameTime);
			
			// Ranged, throw and airborne-throw input runs for non-players and for local players;
			// remote players skip it. Shield input below runs for all characters.
			if (character.playerIdx < 0 || PlayerMgr.player[character.playerIdx].isLocal)
			{
				// RANGED
				ProcessRangedInput(gameMonster, runSpeed);
				// THROW
				ProcessThrowInput(gameMonster, runSpeed);
				// FTHROW
				if (character.state == Character.STATE_AIRBORNE)
				{
					ProcessFThrowInput(gameMonster);
				}
			}

			// BLOCK!

			ProcessShieldInput(gameMonster, runSpeed);

		}

		/// <summary>
		/// A tripwire trap sitting in "trap" fires when any other grounded active character is
		/// inside a 16-unit box around it. The bounds are strict: a trap at (100,200) triggers on a
		/// target at (110,190) but not at (116,200). The first match sets "fire" and returns.
		/// </summary>
		private void UpdateTrap(MonsterDef mDef)
		{
			if (character.anim.animName == "trap" && mDef.flags.Contains(Bestiary.monsters.types.MonsterTrap.FLAG_TRIPWIRE))
			{
				for (int i = 0; i < CharMgr.activeChars.total; i++)
				{
					int charIdx = CharMgr.activeChars.list[i];
					if (charIdx != character.ID)
					{
						Character targ = CharMgr.character[charIdx];
						if (targ.state == Character.STATE_GROUNDED)
						{
							float rangeX = 16;
							float rangeYU = 16;
							float rangeYD = 16;
							if (targ.loc.X > character.loc.X - rangeX &&
								targ.loc.X < character.loc.X + rangeX &&
								targ.loc.Y > character.loc.Y - rangeYU &&
								targ.loc.Y < character.loc.Y + rangeYD)
							{
								character.anim.SetAnim("fire", false, true);
								return;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Handles ground actions while idle, running or sprinting. Players with a conduit weapon
		/// return at once, which also skips walking, jumping, rolling and the ladder check below.
		/// </summary>
		private void ProcessGroundedInput(GameMonster gameMonster, float runSpeed, bool idleOrRunning, float frameTime)
		{
			// Set only when the player's ranged mode is RANGED_TOGGLE; it makes the ranged branch
			// below read keyRangedTap instead of the held keyRanged.
			bool localCoopInput = false;
			if (character.playerIdx > -1)
			{
				Player player = character.GetPlayer();
				if (player.inputProfile.rangedMode == InputProfile.RANGED_TOGGLE)
				{
					localCoopInput = true;
				}
				PlayerItem pi = player.equipment.GetEquippedPlayerItem(player.equipment.GetWeaponSlotIdx());
				if (pi != null && LootCatalog.lootDef[pi.lootIdx].subType == LootDef.SUBTYPE_AC_CONDUIT) // Conduits don't attack.
				{
					return;
				}
			}

			// && binds tighter than ||: the block runs when idleOrRunning is true, or for a player
			// whose animation is "land", "sprint" or "sprintstart".
			if (idleOrRunning || character.playerIdx > -1 && (character.anim.animName == "land" || character.anim.animName == "sprint" || character.anim.animName == "sprintstart"))
			{
				// Sprint keys are cleared once a sprint starts, so they act as a single press. An
				// overburdened player shrugs instead and the keys stay set.
				if ((character.keys.keyLeftSprint || character.keys.keyRightSprint))
				{
					if (character.anim.animName != "sprint" && character.anim.animName != "sprintstart")
					{
						bool sprintOK = true;
						if (character.playerIdx > -1 && character.GetPlayer().equipment.GetOverburdened())
						{
							character.anim.SetAnim("hshrug", false, true);
							sprintOK = false;
						}
						if (sprintOK)
						{
							character.anim.SetAnim("sprintstart", false, true);
							character.keys.keyLeftSprint = false;
							character.keys.keyRightSprint = false;
						}
					}
				}
				// Walk handling sits outside the else-if chain below, so a jump or attack in the
				// same frame replaces the "walkstart" set here. Left wins over right.
				if (character.keys.keyLeftWalk || character.keys.keyRightWalk)
				{
					if (character.keys.keyLeftWalk)
					{
						character.face = 0;
					}
					else if (character.keys.keyRightWalk)
					{
						character.face = 1;
					}

					if (character.anim.animName != "walk" && character.anim.animName != "runwalk")
						character.anim.SetAnim("walkstart", false, true);
				}
				// The jump is first in the chain. A queued jump is consumed even when an
				// overburdened player shrugs instead of jumping.
				if (character.keys.keyJump || character.keys.queuedKey == InputProfile.KEY_JUMP)
				{
					character.keys.queuedKey = -1;
					bool jumpOK = true;
					if (character.playerIdx > -1 && character.GetPlayer().equipment.GetOverburdened())
					{
						character.anim.SetAnim("hshrug", false, true);
						jumpOK = false;
					}
					if (jumpOK)
					{
						character.update.Jump();
						character.anim.SetAnim("fly", false, true);
					}
				}
				else if (character.keys.keySwitchWeapon)
				{
					if (character.playerIdx > -1)
					{
						Player player = character.GetPlayer();

						// A conduit weapon blocks the slot toggle; an empty weapon slot still
						// allows it.
						bool allowSwitch = false;
						PlayerItem pi = player.equipment.GetEquippedPlayerItem(player.equipment.GetWeaponSlotIdx());
						if (pi == null || LootCatalog.lootDef[pi.lootIdx].subType != LootDef.SUBTYPE_AC_CONDUIT) // Conduits keep the same slot.
						{
							allowSwitch = true;
						}
						if (allowSwitch)
						{
							player.equipment.ToggleWeaponSlot(character);
							// Starts a 0.15 loadout-change timer. The equip animation plays only
							// on the ground, so the slot still changes in other states.
							player.equipment.loadoutChangeFrame = 0.15f;

							if (character.state == Character.STATE_GROUNDED)
								character.anim.SetAnim("equip", false, true);
						}
					}
				}
				else if (character.keys.keyDpadUp || character.keys.keyDpadDown || character.keys.keyGesture3)
				{
					// The taunt slot starts at up; down overrides it and gesture 3 overrides both.
					// The taunt animation name comes from the equipped item's loot field.
					int slot = PlayerEquipment.SLOT_TAUNT_UP;
					if (character.keys.keyDpadDown)
						slot = PlayerEquipment.SLOT_TAUNT_DN;
					if (character.keys.keyGesture3)
						slot = PlayerEquipment.SLOT_TAUNT_3;
					if (character.playerIdx > -1)
					{
						Player player = character.GetPlayer();
						if (player.equipment.equippedItem[slot] > -1)
						{
							PlayerItem pi = player.equipment.invItem[player.equipment.equippedItem[slot]];
							LootDef lDef = LootCatalog.lootDef[pi.lootIdx];
							character.anim.SetAnim(lDef.lootField[LootDef.LOOT_FIELD_TAUNTANIM].strData, false, true);
						}
					}
				}
				else if ((character.keys.keyRoll || character.keys.queuedKey == InputProfile.KEY_DODGE) && character.stamina > 0)
				{
					character.keys.queuedKey = -1;
					float staminaCost = 15;
					float weightClass = 0;
					if (character.playerIdx > -1)
					{
						Player player = character.GetPlayer();

						staminaCost -= player.equipment.GetCharmVal(PlayerEquipment.WARPSTEP) * 2;
						weightClass = player.equipment.GetWeightClass();
						// The stamina cost uses the same area rule as the sprint drain, so area 0
						// outside the intro and PvP charges nothing.
						if (IntroManager.active || GameSessionMgr.gameSession.currentArea != 0 || GameSessionMgr.gameSession.pvpMode)
							character.stamina -= staminaCost;

						character.buffs.CharAttack(true);

						// Weight picks the roll: w up to 0.25 gives lroll, up to 0.5 roll, up to
						// 0.75 mroll, and up to 1 froll. For example w 0.6 gives mroll. Above 1
						// the player shrugs, but the stamina has already been taken.
						if (weightClass <= 0.25f)
							character.anim.SetAnim("lroll", false, true);
						else if (weightClass <= 0.50f)
							character.anim.SetAnim("roll", false, true);
						else if (weightClass <= 0.75f)
							character.anim.SetAnim("mroll", false, true);
						else if (weightClass <= 1.00f)
							character.anim.SetAnim("froll", false, true);
						else
							character.anim.SetAnim("hshrug", false, true);
					}
					else
					{
						// Non-players dodge instead of rolling and pay no stamina.
						if (character.charAI.active)
						{
							character.charAI.job.Dodge();
						}

						character.anim.SetAnim("dodge", false, true);
					}
				}
				else if (character.keys.keyAttack || character.keys.queuedKey == InputProfile.KEY_ATTACK)
				{
					character.keys.queuedKey = -1;
					// From a sprint, both attack and strong turn into the sprint attack.
					if (character.anim.animName == "sprint" || character.anim.animName == "sprintstart")
					{
						gameMonster.SetSprintAttack(character);
					}
					else
					{
						gameMonster.SetAnimAttack(character);
					}

					if (character.charAI.active)
					{
						character.charAI.job.Attack();
					}
				}
				else if (character.keys.keyStrong || character.keys.queuedKey == InputProfile.KEY_STRONG)
				{
					character.keys.queuedKey = -1;

					if (character.anim.animName == "sprint" || character.anim.animName == "sprintstart")
					{
						gameMonster.SetSprintAttack(character);
					}
					else
					{
						gameMonster.SetAnimStrong(character);
					}

					if (character.charAI.active)
					{
						character.charAI.job.Strong();
					}
				}
				else if (character.keys.keySpecial)
				{
					character.anim.SetAnim(gameMonster.GetAnimSpecial(), false, true);
					if (character.charAI.active)
					{
						character.charAI.job.Special();
					}
				}
				else if (character.keys.keyReachAtk)
				{
					gameMonster.SetAnimReachAtk(character);
				}
				else if (character.keys.keyBlock && character.stamina > 0)
				{
					gameMonster.SetAnimBlockIn(character);
				}
				else if ((!localCoopInput && character.keys.keyRanged) || 
						  (localCoopInput && character.keys.keyRangedTap))
				{
					// Starts grounded ranged aiming, provided the ammo and ranged-weapon checks in
					// TryRanged pass.
					TryRanged(false, gameMonster);
				}
				else if (character.keys.keyItem || character.keys.keyHoldItem || character.keys.queuedKey == InputProfile.KEY_USE_ITEM)
				{
					//Use healing item
					if (character.playerIdx > -1)
						PlayerMgr.player[character.playerIdx].equipment.UseItem(character, false, false);
					// The queued use-item key is cleared even for non-players, who use nothing
					// here.
					character.keys.queuedKey = -1;
				}
				else if (character.keys.keySummon)
				{
					character.anim.SetAnim("summon", false, true);
				}
				else if (character.keys.keyWarp)
				{
					character.anim.SetAnim("warpout", false, true);
				}
				else if (character.keys.keyLeap)
				{
					if (character.mageIdx > -1)
					{
						// A mage tries "warpattack". If animName did not become warpattack after
						// the call, it falls back to "warpout".
						character.anim.SetAnim("warpattack", false, true);
						if (character.anim.animName != "warpattack")
							character.anim.SetAnim("warpout", false, true);
					}
					else if (character.leap.leapReady && NetworkMgr.Instance.IsHost())
					{
						// Non-mage leaps start only on the host, which resets the AI's leap warp
						// and broadcasts the origin, destination and speed.
						character.leap.StartLeap();
						character.charAI.leapWarp.Reset();
						NetworkEvents.OnCharacterLeap(character.ID, character.leap.leapOrig, character.leap.leapDest, character.leap.origSpeed);
					}
				}
				else if (character.keys.resupplyFrame > 0.25f && !character.IsRemotePlayer() && character.playerIdx > -1)
				{
					// Holding resupply past 0.25 plays the animation only when nothing can be
					// replenished; otherwise the hold timer is set to -1. The replenish screen is
					// activated with the type in both cases.
					int replenishType = character.GetPlayer().equipment.CanReplenishConsumables();
					LevelReplenish levelReplenish = (LevelReplenish)character.GetPlayer().menu.GetLevelByScreen(LevelReplenish.instanceScreenId);
					if (replenishType == LevelReplenish.REPLENISH_NONE)
					{
						character.anim.SetAnim("resupply", false, true);
					}
					else
					{
						character.keys.resupplyFrame = -1;
					}
					levelReplenish.Activate(replenishType);
				}

				// The ladder check runs every frame in this block, after any action chosen above.
				character.ladder.CheckLadderOn(frameTime);
			}
		}

		private void ProcessAirborneInput(GameMonster gameMonster, float frameTime)
		{
			// Runs while idle-flying, or during an air combo while traj.Y is above -100.
			if (gameMonster.GetIdleFlying(character) || (character.update.airCombo && character.traj.Y > -100))
			{
				if (character.update.airCombo && character.traj.Y > -100)
				{
					// During an air combo the script's lastKey is turned back into a held key:
					// values 1 to 3 press attack and 4 to 6 press strong. Other values press
					// nothing.
					switch (character.script.lastKey)
					{
						case 1:
						case 2:
						case 3:
							character.keys.keyAttack = true;
							break;
						case 4:
						case 5:
						case 6:
							character.keys.keyStrong = true;
							break;
					}
				}
				// Grapple momentum is dropped as soon as the player steers or attacks in the air.
				if (character.update.grappleMomentum != 0)
				{
					if (character.keys.keyRightRun || character.keys.keyLeftRun || character.keys.keyAttack || character.keys.queuedKey == InputProfile.KEY_ATTACK || character.keys.keyStrong)
					{
						character.update.grappleMomentum = 0;
					}
				}
				if (character.keys.keyRightRun)
					character.face = 1;
				if (character.keys.keyLeftRun)
					character.face = 0;
				if (character.keys.keyAttack || character.keys.queuedKey == InputProfile.KEY_ATTACK)
				{
					character.keys.queuedKey = -1;
					gameMonster.SetAnimFatk(character);
				}
				else if (character.keys.keyStrong || character.keys.queuedKey == InputProfile.KEY_STRONG)
				{
					character.keys.queuedKey = -1;
					gameMonster.SetAnimFstrong(character);
				}
				if (character.playerIdx > -1)
				{
					// In the air the roll key is used to try a grapple point, and only while not
					// dying.
					if (character.keys.keyRoll && character.dyingFrame <= 0)
					{
						CheckPlayerGrapple();
					}
					if (character.keys.keyBlock)
					{
						// With the canopy ability unlocked, holding block in "fly" opens the
						// chute.
						if (PlayerEquipment.IsAbilityUnlocked(PlayerEquipment.ABILITY_CANOPY))
						{
							if (character.anim.animName == "fly")
							{
								character.anim.SetAnim("chute", false, true);
							}
							// Over a chute-lift collision cell, horizontal speed is clamped to
							// ±300 and upward speed grows by 10000 per second up to -1200. At
							// frameTime 0.02 that is -200 per frame, reaching the cap in 6 frames.
							// lastGroundedY is reset to the current height while lifting.
							int col = CharCols.GetCol(character.loc);
							if (col == 23 || col == 89) // 23: Chute Lift; 89: Chute Lift (Alt)
							{
								if (character.traj.X > 300)
									character.traj.X = 300;
								if (character.traj.X < -300)
									character.traj.X = -300;
								character.anim.SetAnim("chutecatch", false, true);
								character.traj.Y -= 10000f*frameTime;
								if (character.traj.Y < -1200)
									character.traj.Y = -1200;
								character.update.lastGroundedY = character.loc.Y;
							}
							else if (character.anim.animName == "chutecatch")
							{
								// Leaving the lift cell while still in "chutecatch" drops to
								// "chuteloss".
								character.anim.SetAnim("chuteloss", false, true);
							}
						}
					}
					else if (character.keys.keyItem || character.keys.keyHoldItem)
					{
						// The airborne item use passes true as the last argument, where grounded
						// use passes false.
						PlayerMgr.player[character.playerIdx].equipment.UseItem(character, false, true);
					}
				}
			}
			else if (character.playerIdx > -1 && character.state == Character.STATE_AIRBORNE)
			{
				// An airborne player in a roll, lift or bounce can still grapple, even though that
				// is not the idle-flying state.
				if (character.anim.animName == "lroll" || character.anim.animName == "mroll" || character.anim.animName == "roll" || character.anim.animName == "froll" || character.anim.animName == "jlift" || character.anim.animName == "bounce")
				{
					if (character.keys.keyRoll && character.dyingFrame <= 0)
					{
						CheckPlayerGrapple();
					}
				}
			}

			//Wall Slide
			if (character.anim.animName == "wall")
			{
				// A wall jump flips facing and launches away from the wall. traj.X = (face - 0.5)
				// * 1200 gives +600 for face 1 and -600 for face 0, with -900 vertical speed.
				// Players also get the 0.5 wall-jump window.
				if (character.keys.keyJump || character.keys.queuedKey == InputProfile.KEY_JUMP)
				{
					character.keys.queuedKey = -1;
					if (character.playerIdx > -1)
						character.anim.wallJumpFrame = 0.5f;
					character.anim.SetAnim("walljump", false, true);
					character.face = 1 - character.face;
					character.traj.X = (character.face - 0.5f) * 1200;
					character.traj.Y = -900f;
				}
			}

		}

		/// <summary>
		/// GetGrapple fills in the grapple point and a target index. With a target, the grapple
		/// attack runs locally only on the host but is broadcast either way; without a target, the
		/// plain grapple runs locally and is broadcast.
		/// </summary>
		private void CheckPlayerGrapple()
		{
			if (character.playerIdx > -1)
			{
				Vector2 grapple;
				grapple = new Vector2();
				int targIdx = -1;
				if (GameSessionMgr.gameSession.mapMgr.entityMgr.grapples.GetGrapple(character, ref grapple, ref targIdx))
				{
					if (targIdx > -1)
					{
						if (NetworkMgr.Instance.IsHost()) StartGrappleAtk(grapple, targIdx);
						NetworkEvents.OnPlayerGrappleAttack(character.GetPlayer(), grapple, targIdx);
					}
					else
					{
						StartGrapple(grapple);
						NetworkEvents.OnPlayerGrapple(character.GetPlayer(), grapple);
					}
				}
			}
		}

		/// <summary>
		/// Sets the grapple animation and hands the point to the update object, which owns the
		/// grapple motion.
		/// </summary>
		public void StartGrapple(Vector2 grapple)
		{
			character.anim.SetAnim("grapple", false, true);
			character.update.SetGrapple(grapple);
		}

		public void StartGrappleAtk(Vector2 grapple, int targIdx)
		{
			character.anim.SetAnim("grappleatk", false, true);
			// The grappling character is made ethereal for the attack.
			character.ethereal = true;

			//Pose Dagger
			PlayerPrompts.SetDagger(character, character.GetPlayer());
			// SetDagger's chosen consumable index is moved into daggerIdx, and consumableIdx is
			// then set to 1000.
			character.draw.daggerIdx = character.draw.consumableIdx;
			character.draw.consumableIdx = 1000;

			character.update.SetGrapple(grapple);
			character.update.grappleTargIdx = targIdx;
			Character targ = CharMgr.character[targIdx];
			// Freezes the target for 1 and clears its grapple stun timer.
			targ.update.grappleFreezeFrame = 1f;
			targ.update.grappleStunFrame = 0;
		}

		/// <summary>
		/// Turns queued magic keys into held key flags (B to use, X to attack, Y to strong) so that
		/// SetAnimBlockAtk sees them. The caller clears queuedKey afterwards.
		/// </summary>
		private void ConvertQueueToRunicAttack()
		{
			if (character.keys.queuedKey == InputProfile.SPECIAL_KEY_MAGIC_B)
				character.keys.keyUse = true;
			if (character.keys.queuedKey == InputProfile.SPECIAL_KEY_MAGIC_X)
				character.keys.keyAttack = true;
			if (character.keys.queuedKey == InputProfile.SPECIAL_KEY_MAGIC_Y)
				character.keys.keyStrong = true;
		}

		private void ProcessShieldInput(GameMonster gameMonster, float runSpeed)
		{
			// From block idle: releasing block ends the block, and any attack or magic input makes
			// a block attack.
			if (gameMonster.IsBlockIdle(character))
			{
				if (!character.keys.keyBlock)
				{
					gameMonster.SetAnimBlockOut(character);
				}
				else
				{
					if (character.keys.keyAttack || character.keys.keyStrong ||
						 character.keys.queuedKey == InputProfile.KEY_ATTACK ||
						 character.keys.queuedKey == InputProfile.KEY_STRONG ||
						 character.keys.keyUse ||
						 character.keys.queuedKey == InputProfile.SPECIAL_KEY_MAGIC_B ||
						character.keys.queuedKey == InputProfile.SPECIAL_KEY_MAGIC_X ||
						character.keys.queuedKey == InputProfile.SPECIAL_KEY_MAGIC_Y)
					{
						ConvertQueueToRunicAttack();
						character.keys.queuedKey = -1;
						gameMonster.SetAnimBlockAtk(character);
					}
					else if ((character.keys.keyRightRun && character.face == 1) ||
							 (character.keys.keyLeftRun && character.face == 0))
					{
						// Moving toward the facing side advances and moving away retreats, both at
						// 40% of runSpeed. With runSpeed 200 that is ±80. The sign follows the key
						// pressed, not the facing.
						gameMonster.SetAnimBlockAdv(character);
						character.traj.X = runSpeed * (character.keys.keyRightRun ? 1 : -1) * 0.4f;

					}
					else if ((character.keys.keyRightRun && character.face == 0) ||
							 (character.keys.keyLeftRun && character.face == 1))
					{
						gameMonster.SetAnimBlockRet(character);
						character.traj.X = runSpeed * (character.keys.keyRightRun ? 1 : -1) * 0.4f;
					}
					else if (!gameMonster.IsAnimBlock(character))
					{
						gameMonster.SetAnimBlock(character);
					}
				}
			}
			else if (gameMonster.IsBlockIdleOrIn(character))
			{
				if (character.keys.keyAttack || character.keys.queuedKey == InputProfile.KEY_ATTACK || 
					character.keys.keyStrong ||
				    character.keys.keyUse ||
					character.keys.queuedKey == InputProfile.SPECIAL_KEY_MAGIC_B ||
					character.keys.queuedKey == InputProfile.SPECIAL_KEY_MAGIC_X ||
					character.keys.queuedKey == InputProfile.SPECIAL_KEY_MAGIC_Y)
				{
					ConvertQueueToRunicAttack();
					character.keys.queuedKey = -1;
					gameMonster.SetAnimBlockAtk(character);
				}
			}
		}

		private void ProcessRangedInput(GameMonster gameMonster, float runSpeed)
		{
			// Non-players keep mode 0 and never match RANGED_RELEASE, so they fire on an attack
			// press.
			int rangedMode = 0;
			if (character.playerIdx > -1)
			{
				rangedMode = PlayerMgr.player[character.playerIdx].inputProfile.rangedMode;
			}

			if (gameMonster.IsRangedIn(character))
			{
				//Ranged In State
				if (((rangedMode != RANGED_RELEASE && (character.keys.keyAttack || character.keys.queuedKey == InputProfile.KEY_ATTACK || character.keys.queuedKey == InputProfile.SPECIAL_KEY_RANGED))) 
					|| (character.keys.keyItem || (rangedMode == RANGED_RELEASE && !character.keys.keyRanged)))
				{
					character.keys.queuedKey = -1;
					FireRanged(gameMonster, false);
				}
			}
			// Checked separately from the in-state above, so both can act in one frame if the
			// first call leaves the character ranged idle.
			if (gameMonster.IsRangedIdle(character))
			{
				//Ranged Idle State
				if ((rangedMode == InputProfile.RANGED_DEFAULT && !character.keys.keyRanged) || 
					(rangedMode == InputProfile.RANGED_TOGGLE && character.keys.keyRangedTap))
				{
					gameMonster.SetAnimRangedOut(character);
					character.draw.rangedDraw = true;
					character.update.aimDisable = true;
				}
				else if ((rangedMode != RANGED_RELEASE && (character.keys.keyAttack || character.keys.queuedKey == InputProfile.KEY_ATTACK || character.keys.queuedKey == InputProfile.SPECIAL_KEY_RANGED)) ||
					(rangedMode == RANGED_RELEASE && !character.keys.keyRanged) || 
					character.keys.keyItem)
				{
					character.keys.queuedKey = -1;
					FireRanged(gameMonster, false);
				}
				else if ((character.keys.keyRightRun && character.face == 1) ||
						  (character.keys.keyLeftRun && character.face == 0))
				{
					gameMonster.SetAnimRangedAdv(character);
					character.draw.rangedDraw = true;
					// Aimed stepping uses 40% of runSpeed, signed by the key pressed.
					character.traj.X = runSpeed * (character.keys.keyRightRun ? 1 : -1) * 0.4f;
				}
				else if ((character.keys.keyRightRun && character.face == 0) ||
						  (character.keys.keyLeftRun && character.face == 1))
				{
					gameMonster.SetAnimRangedRet(character);
					character.draw.rangedDraw = true;
					character.traj.X = runSpeed * (character.keys.keyRightRun ? 1 : -1) * 0.4f;
				}
				else if (!gameMonster.IsAnimRanged(character))
				{
					gameMonster.SetAnimRanged(character);
					character.draw.rangedDraw = true;
				}
			}

			if (character.state == Character.STATE_AIRBORNE)
			{
				if (gameMonster.IsFRangedIn(character))
				{
					//Ranged In State
					if (((rangedMode != RANGED_RELEASE && (character.keys.keyAttack || character.keys.queuedKey == InputProfile.KEY_ATTACK || character.keys.queuedKey == InputProfile.SPECIAL_KEY_RANGED)))
						|| character.keys.keyItem || (rangedMode == RANGED_RELEASE && !character.keys.keyRanged))
					{
						character.keys.queuedKey = -1;
						FireRanged(gameMonster, true);
					}
				}
				if (gameMonster.IsFRangedIdle(character))
				{
					//Ranged Idle State
					if ((rangedMode == InputProfile.RANGED_DEFAULT && !character.keys.keyRanged) ||
						(rangedMode == InputProfile.RANGED_TOGGLE && character.keys.keyRangedTap))
					{
						gameMonster.SetAnimFRangedOut(character);
						character.draw.rangedDraw = true;
						character.update.aimDisable = true;
					}
					else if ((rangedMode != RANGED_RELEASE && (character.keys.keyAttack || character.keys.queuedKey == InputProfile.KEY_ATTACK)) ||
						(rangedMode == RANGED_RELEASE && !character.keys.keyRanged) || character.keys.keyItem)
					{
						character.keys.queuedKey = -1;
						FireRanged(gameMonster, true);
					}
				}
				// Mirrors the idle-flying test in ProcessAirborneInput. Here the ranged key starts
				// airborne aiming; toggle mode needs a tap, other modes the held key.
				if (gameMonster.GetIdleFlying(character) || (character.update.airCombo && character.traj.Y > -100))
				{
					if ((rangedMode != InputProfile.RANGED_TOGGLE && character.keys.keyRanged) ||
						(rangedMode == InputProfile.RANGED_TOGGLE && character.keys.keyRangedTap))
					{
						TryRanged(true, gameMonster);
					}
				}
			}
		}

		/// <summary>
		/// Local players need a ranged ammo stack with a count above zero. Any player also needs a
		/// ranged weapon equipped. Non-players always pass.
		/// </summary>
		private void TryRanged(bool airborne, GameMonster gameMonster)
		{
			bool canRanged = true;
			if (character.IsLocalPlayer())
			{
				canRanged = false;
				Player p = PlayerMgr.player[character.playerIdx];
				if (p.equipment.equippedItem[PlayerEquipment.SLOT_AMMO] > -1 &&
					p.equipment.invItem[p.equipment.equippedItem[PlayerEquipment.SLOT_AMMO]].count > 0)
					 canRanged = true;
			}

			if (character.playerIdx > -1 && PlayerMgr.player[character.playerIdx].equipment.equippedItem[PlayerEquipment.SLOT_WEAPON_RNG] < 0)
				canRanged = false;

			if (canRanged)
			{
				if (airborne)
					gameMonster.SetAnimFRangedIn(character);
				else
					gameMonster.SetAnimRangedIn(character);
				character.draw.rangedDraw = true;

				//Not Turret
				character.update.aimRotation = 0;
				character.update.goalAimRotation = 0;
				character.draw.aimRot = 0;
			}
		}

		/// <summary>
		/// Every branch that acts returns immediately, so only one throw transition happens per
		/// frame.
		/// </summary>
		private void ProcessThrowInput(GameMonster gameMonster, float runSpeed)
		{
			int rangedMode = InputProfile.RANGED_DEFAULT;
			if (character.playerIdx > -1)
			{
				rangedMode = PlayerMgr.player[character.playerIdx].inputProfile.rangedMode;
			}

			if (gameMonster.IsThrowIn(character))
			{
				//Throw In State
				if ((rangedMode == RANGED_RELEASE && !character.keys.keyHoldItem) ||
					(rangedMode != RANGED_RELEASE && (character.keys.keyAttack || character.keys.queuedKey == InputProfile.KEY_ATTACK)))
				{
					character.keys.queuedKey = -1;
					FireItem(gameMonster);
					return;
				}
			}
			else if (gameMonster.IsThrowIdle(character))
			{
				//Throw Idle State
				if ((rangedMode == InputProfile.RANGED_TOGGLE && character.keys.keyItem) ||
					(rangedMode == InputProfile.RANGED_DEFAULT && !character.keys.keyHoldItem))
				{
					gameMonster.SetAnimThrowOut(character);
					character.update.aimDisable = true;
					return;
				}
				else if ((rangedMode == RANGED_RELEASE && !character.keys.keyHoldItem) ||
							 (rangedMode != RANGED_RELEASE && (character.keys.keyAttack || character.keys.queuedKey == InputProfile.KEY_ATTACK)))
				{
					character.keys.queuedKey = -1;
					FireItem(gameMonster);
					return;
				}
				else if ((character.keys.keyRightRun && character.face == 1) ||
						  (character.keys.keyLeftRun && character.face == 0))
				{
					gameMonster.SetAnimThrowAdv(character);
					character.traj.X = runSpeed * (character.keys.keyRightRun ? 1 : -1) * 0.4f;
					return;
				}
				else if ((character.keys.keyRightRun && character.face == 0) ||
						  (character.keys.keyLeftRun && character.face == 1))
				{
					gameMonster.SetAnimThrowRet(character);
					character.traj.X = runSpeed * (character.keys.keyRightRun ? 1 : -1) * 0.4f;
					return;
				}
				else if (!gameMonster.IsAnimThrow(character))
				{
					gameMonster.SetAnimThrow(character);
				}
			}
		}

		/// <summary>
		/// Airborne counterpart of ProcessThrowInput, called only while airborne. It has no advance
		/// or retreat steps.
		/// </summary>
		private void ProcessFThrowInput(GameMonster gameMonster)
		{
			int rangedMode = InputProfile.RANGED_DEFAULT;
			if (character.playerIdx > -1)
			{
				rangedMode = PlayerMgr.player[character.playerIdx].inputProfile.rangedMode;
			}

			if (gameMonster.IsFThrowIn(character))
			{
				//Throw In State
				if ((rangedMode == RANGED_RELEASE && !character.keys.keyHoldItem) ||
					(rangedMode != RANGED_RELEASE && (character.keys.keyAttack || character.keys.queuedKey == InputProfile.KEY_ATTACK)))
				{
					character.keys.queuedKey = -1;
					FireItem(gameMonster, true);
					return;
				}
			}
			else if (gameMonster.IsFThrowIdle(character))
			{
				//Throw Idle State
				if ((rangedMode == InputProfile.RANGED_TOGGLE && character.keys.keyItem) ||
					(rangedMode == InputProfile.RANGED_DEFAULT && !character.keys.keyHoldItem))
				{
					gameMonster.SetAnimFThrowOut(character);
					character.update.aimDisable = true;
					return;
				}
				else if ((rangedMode == RANGED_RELEASE && !character.keys.keyHoldItem) ||
							 (rangedMode != RANGED_RELEASE && (character.keys.keyAttack || character.keys.queuedKey == InputProfile.KEY_ATTACK)))
				{
					character.keys.queuedKey = -1;
					FireItem(gameMonster, true);
					return;
				}
				else if (!gameMonster.IsAnimFThrow(character))
				{
					gameMonster.SetAnimFThrow(character);
				}
			}
		}

		private void FireRanged(GameMonster gameMonster, bool airborne)
		{
			// While a ranged cooldown is in use and still running, the shot is dropped; the key
			// was already cleared by the caller.
			if (character.update.useRangedCooldown && character.update.rangedCooldown > 0)
			{
				return;
			}

			// Marks a recent attack for 0.25. The aim is then snapped straight to its goal without
			// smoothing, so the shot leaves at the current input angle.
			character.keys.recentAttackFrame = 0.25f;

			character.update.goalAimRotation = GetAimGoal();
			character.update.aimRotation = character.update.goalAimRotation;
			character.draw.aimRot = character.update.aimRotation;

			if (airborne)
			{
				gameMonster.SetAnimFRangedAtk(character);
			}
			else
			{
				gameMonster.SetAnimRangedAtk(character);
			}
			character.draw.rangedDraw = true;
		}

		private void FireItem(GameMonster gameMonster, bool airborne = false)
		{
				// Same aim snapping as FireRanged, but with no cooldown gate.
				character.keys.recentAttackFrame = 0.25f;

				character.update.goalAimRotation = GetAimGoal();
				character.update.aimRotation = character.update.goalAimRotation;
				character.draw.aimRot = character.update.aimRotation;

			if (airborne)
			{
				gameMonster.SetAnimFThrowAtk(character);
			}
			else
			{
				gameMonster.SetAnimThrowAtk(character);
			}
			character.draw.rangedDraw = true;
		}

		public void UseItem()
		{
			if (character.playerIdx > -1)
			{
				Player player = PlayerMgr.player[character.playerIdx];

				// The selected use slot is overridden by the revive choice when the choice screen
				// holds one. Indexes outside the inventory do nothing.
				int useItemIdx = player.equipment.useItemIdx;

				LevelChoice levelCharChoice = (LevelChoice)player.menu.GetLevelByScreen(LevelChoice.instanceScreenId);
				if (levelCharChoice.reviveIdx > -1)
				{
					useItemIdx = levelCharChoice.reviveIdx;
				}

				if (useItemIdx > -1 && useItemIdx < player.equipment.invItem.Count)
				{
					PlayerItem pi = player.equipment.invItem[useItemIdx];

					LootDef lDef = LootCatalog.lootDef[pi.lootIdx];

					if (lDef.type == LootDef.TYPE__USE)
					{
						if (lDef.lootField[LootDef.LOOT_FIELD_PULSE].bData)
						{
							// Pulse-cost items make local players pay from the equipped pulse
							// stack and return if it holds too little. For other characters
							// pulseOk stays true and nothing is charged.
							int pulseCost = lDef.lootField[LootDef.LOOT_FIELD_PULSE_COST].iData;
							bool pulseOk = true;
							if (character.IsLocalPlayer())
							{
								// A tar item that is refused returns before its pulse cost is paid.
								if (lDef.HasFlag(LootConsumable.FLAG_TAR_CLOTH))
								{
									if (!player.equipment.CanApplyTarBuff())
										return;
								}
								pulseOk = false;
								if (player.equipment.equippedItem[PlayerEquipment.SLOT_PULSE] > -1 &&
									player.equipment.invItem[player.equipment.equippedItem[PlayerEquipment.SLOT_PULSE]].count >= pulseCost)
								{
									pulseOk = true;
									player.equipment.RemoveItem(player.equipment.equippedItem[PlayerEquipment.SLOT_PULSE], pulseCost);
								}
							}
							if (!pulseOk)
								return;
						}
					}

					// Each flag on the item is handled in list order. An item with several flags
					// runs several cases, and each case that calls RemoveItem takes one more from
					// the stack.
					for (int k = 0; k < lDef.flags.Count; ++k)
					{
						int flag = lDef.flags[k];
						switch (flag)
						{
							case LootConsumable.FLAG_CHAMELEON:
								character.buffs.chameleonImg = GameSessionMgr.gameSession.mapMgr.smashMgr.GetImg(Rand);
								// The chameleon image is picked once here and sent in the network
								// event, so peers show the same image.
								character.buffs.SetBuff(CharBuffs.BUFF_CHAMELEON, 1, 10);
								player.equipment.RemoveItem(useItemIdx, 1);
								NetworkEvents.OnSetBuff(character.ID, CharBuffs.BUFF_CHAMELEON, 1, 10, 0f, character.buffs.chameleonImg, 0f);
								break;
							case LootConsumable.FLAG_HEALTH:
								// Heals half of max HP through the healing buff; 200 max HP gives
								// 100.
								float health = character.stats.GetMaxHP()*0.5f;
								character.buffs.SetBuff(CharBuffs.BUFF_HEALING, health, 5, 0);
								player.equipment.RemoveItem(useItemIdx, 1);
								NetworkEvents.OnSetBuff(character.ID, CharBuffs.BUFF_HEALING, health, 5, 0f, -1, 0f);
								break;
							case LootConsumable.FLAG_BLIND:
								int abilityIdx = player.equipment.GetItemIdx("truedevour", false);
								if (abilityIdx > -1)
								{
									// The whole truedevour stack is removed, then the item itself,
									// and the ability items are refreshed.
									player.equipment.RemoveItem(abilityIdx, player.equipment.invItem[abilityIdx].count);
								}
								player.equipment.RemoveItem(useItemIdx, 1);
								player.equipment.UpdateAbilityItems(true);
								break;
							case LootConsumable.FLAG_SIGHT:
								player.AddItem("truedevour", 1, true);
								player.equipment.RemoveItem(useItemIdx, 1);
								player.equipment.UpdateAbilityItems(true);
								break;
							case LootConsumable.FLAG_FOCUS:
								// Half of max MP, averaged toward 10 when above 10, then
								// multiplied by 1 + 0.25 per PULSEBOOST charm point. Max MP 40
								// gives 20, then 15, and a charm value of 2 gives 22.5.
								float mana = character.stats.GetMaxMP()*0.5f;
								if (mana > 10)
								{
									mana = (10+mana)/2f;
								}
								float pulseBoost = 1 + player.equipment.GetCharmVal(PlayerEquipment.PULSEBOOST)*0.25f;
								mana *= pulseBoost;
								character.buffs.SetBuff(CharBuffs.BUFF_MP, mana, 5, 0);
								player.equipment.RemoveItem(useItemIdx, 1);
								NetworkEvents.OnSetBuff(character.ID, CharBuffs.BUFF_MP, mana, 5, 0f, -1, 0f);
								break;
							case LootConsumable.FLAG_SHOW_MAGE_LOCS:
								GameSessionMgr.gameSession.roamingMageHintFrame = 2;
								// Sets a hint timer of 1 to 2 on each existing mage and shakes the
								// main player's camera once per mage.
								for (int i = 0; i < GameSessionMgr.gameSession.mageMgr.mage.Length; ++i)
								{
									Mage mage = GameSessionMgr.gameSession.mageMgr.mage[i];
									if (mage.exists)
									{
										mage.megaHintFrame = Rand.GetRandomFloat(1f, 2f);
										PlayerMgr.GetMainPlayer().camMgr.quake.SetQuake(1, PlayerMgr.GetMainPlayer().GetCharacter().loc);
									}
								}
								break;
							case LootConsumable.FLAG_PORTAL_STONE:
								// The portal only works in an active mission outside area 0 and
								// the intro, with no invaders, allies or co-op. Otherwise the case
								// does nothing and the item is kept.
								if (GameSessionMgr.gameSession.activeMission > -1 && GameSessionMgr.gameSession.currentArea != 0 &&
									!IntroManager.active && !NetworkMgr.Instance.HasInvaders() && !NetworkMgr.Instance.HasDawnlightAlly() && !PlayerMgr.IsLocalOrRemoteCoopMode())
								{
									GameSessionMgr.gameSession.StartTransition(GameSessionMgr.gameSession.activeMission, GameSession.GameStateAction.None);

									Mission mission = MissionCatalog.mission[GameSessionMgr.gameSession.activeMission];
									if (mission.GetMissionType() == 0)
									{
										string prefix = ">" + mission.name;
										// f holds the starting count. After a removal j is stepped
										// back so the next flag is not skipped, and the j < Count
										// test stops reads past the shrinking list. For a list of
										// three flags where the first matches, j goes 0, back to
										// -1, then 0 again on the new first entry.
										for (int f = player.flags.flags.Count, j = 0; j < f; j++)
										{
											if (j < player.flags.flags.Count && player.flags.flags[j].StartsWith(prefix))
											{
												GameConsole.WriteLine("Removing flag: " + player.flags.flags[j], true);
												player.flags.flags.RemoveAt(j);
												--j;
											}
										}
									}

									player.equipment.RemoveItem(useItemIdx, 1);
								}
								break;
							case LootConsumable.FLAG_TINY_HEAL:
								// Heals a tenth of max HP; 200 max HP gives 20.
								float syHealth = character.stats.GetMaxHP()*0.1f;
								character.buffs.SetBuff(CharBuffs.BUFF_HEALING, syHealth, 5, 0);
								player.equipment.RemoveItem(useItemIdx, 1);
								NetworkEvents.OnSetBuff(character.ID, CharBuffs.BUFF_HEALING, syHealth, 5, 0f, -1, 0f);
								break;
							case LootConsumable.FLAG_ANTITOXIN:
								character.buffs.SoftenBuff(1, 30);
								character.buffs.SoftenBuff(CharBuffs.DEBUFF_BLEEDING, 30);
								player.equipment.RemoveItem(useItemIdx, 1);
								break;
							case LootConsumable.FLAG_ANTIVENOM:
								character.buffs.SoftenBuff(CharBuffs.DEBUFF_BLEEDING, 5);
								player.equipment.RemoveItem(useItemIdx, 1);
								break;
							case LootConsumable.FLAG_PVP_EGG:
								GameSessionMgr.gameSession.pvpMode = true;
								NetworkEvents.OnPlayerDuel(true);
								player.equipment.RemoveItem(useItemIdx, 1);
								break;
							case LootConsumable.FLAG_RESTORE_REVIVE:
								player.stats.hazeburnt = false;
								// Clears hazeburnt and heals a quarter of GetMaxHP(true), then
								// reports the restore to peers.
								float revHealth = player.stats.GetMaxHP(true)*0.25f;
								character.buffs.SetBuff(CharBuffs.BUFF_HEALING, revHealth, 1, 0);
								NetworkEvents.OnSetBuff(character.ID, CharBuffs.BUFF_HEALING, revHealth, 1, 0f, -1, 0f);
								player.equipment.RemoveItem(useItemIdx, 1);
								NetworkEvents.OnPlayerReviveRestored(player);
								break;
							case LootConsumable.FLAG_SALT_1:
							case LootConsumable.FLAG_SALT_2:
							case LootConsumable.FLAG_SALT_3:
							case LootConsumable.FLAG_SALT_4:
							case LootConsumable.FLAG_SALT_5:
							case LootConsumable.FLAG_SALT_6:
							case LootConsumable.FLAG_SALT_7:
							case LootConsumable.FLAG_SALT_8:
								// flag is read again from the list with the same value. The inner
								// switch picks the XP gain, from 100 for SALT_1 up to 12000 for
								// SALT_8.
								flag = lDef.flags[k];
								switch (flag)
								{
									case (LootConsumable.FLAG_SALT_1):
										player.stats.xp += 100;
										break;
									case (LootConsumable.FLAG_SALT_2):
										player.stats.xp += 250;
										break;
									case (LootConsumable.FLAG_SALT_3):
										player.stats.xp += 500;
										break;
									case (LootConsumable.FLAG_SALT_4):
										player.stats.xp += 1000;
										break;
									case (LootConsumable.FLAG_SALT_5):
										player.stats.xp += 2500;
										break;
									case (LootConsumable.FLAG_SALT_6):
										player.stats.xp += 5000;
										break;
									case (LootConsumable.FLAG_SALT_7):
										player.stats.xp += 8000;
										break;
									case (LootConsumable.FLAG_SALT_8):
										player.stats.xp += 12000;
										break;
								}
								player.equipment.RemoveItem(useItemIdx, 1);
								break;
							case LootConsumable.FLAG_SILVER_100:
							case LootConsumable.FLAG_SILVER_500:
							case LootConsumable.FLAG_SILVER_1000:
								// Adds 100, 500 or 1000 silver by flag and uses up one item.
								flag = lDef.flags[k];
								switch (flag)
								{
									case (LootConsumable.FLAG_SILVER_100):
										player.stats.silver += 100;
										break;
									case (LootConsumable.FLAG_SILVER_500):
										player.stats.silver += 500;
										break;
									case (LootConsumable.FLAG_SILVER_1000):
										player.stats.silver += 1000;
										break;
								}
								player.equipment.RemoveItem(useItemIdx, 1);
								break;
							case LootConsumable.FLAG_CANCEL_QP_SEARCH:
								// This case and the lobby cases below call no RemoveItem on
								// success, apart from the blueheart, chaos and shroud invasions.
								GameConsole.WriteLine("Cancel QP Search.", true);
								PlayerMgr.TryCancelQP(character);
								break;
							case LootConsumable.FLAG_RESET_QP_TIMER:
								GameConsole.WriteLine("Reset QP Cooldown.", true);
								// Only a host or a remote co-op player sends the cooldown reset;
								// anyone else shrugs.
								if (NetworkMgr.Instance.IsHost() || NetworkMgr.Instance.IsRemoteCoopMode())
								{
									NetworkEvents.OnResetMatchMakingCooldowns();
								}
								else
								{
									character.anim.SetAnim("shrug", false, true);
								}
								break;
							case LootConsumable.FLAG_HOST_COOP:
								GameConsole.WriteLine("Host dawnlight.", true);
								if (!NetworkMgr.Instance.RequestAid())
								{
									character.anim.SetAnim("shrug", false, true);
								}
								break;
							case LootConsumable.FLAG_HOST_INVASION:
								GameConsole.WriteLine("Host invasion.", true);
								if (!NetworkMgr.Instance.RequestInvader())
								{
									character.anim.SetAnim("shrug", false, true);
								}
								break;
							case LootConsumable.FLAG_JOIN_COOP:
								GameConsole.WriteLine("Join coop.", true);
								if (!NetworkMgr.Instance.FindLobby(PlayerFactions.Dawnlight, "", true))
								{
									character.anim.SetAnim("shrug", false, true);
								}
								break;
							case LootConsumable.FLAG_BLUEHEART_INVASION:
								GameConsole.WriteLine("Blueheart invasion.", true);
								if (NetworkMgr.Instance.FindLobby(PlayerFactions.BlueHeart, "", true))
								{
									player.equipment.RemoveItem(useItemIdx, 1);
								}
								else
								{
									character.anim.SetAnim("shrug", false, true);
								}
								break;
							case LootConsumable.FLAG_SHERIFF_CANDLE:
								GameConsole.WriteLine("Sheriff coop.", true);
								if (!NetworkMgr.Instance.FindLobby(PlayerFactions.Sheriff, "", true))
								{
									character.anim.SetAnim("shrug", false, true);
								}
								break;
							case LootConsumable.FLAG_OATH_CANDLE:
								GameConsole.WriteLine("Oath coop.", true);
								if (!NetworkMgr.Instance.FindLobby(PlayerFactions.Oathbound, "", true))
								{
									character.anim.SetAnim("shrug", false, true);
								}
								break;
							case LootConsumable.FLAG_CHAOS_INVASION:
								GameConsole.WriteLine("Chaos invasion.", true);
								// On a successful lobby search, existing chaos-call particles are
								// cleared from the head list (foot 0) and the foot list (foot 1).
								// A single new one is then added 50 above the character and the
								// item is used up.
								if (NetworkMgr.Instance.FindLobby(PlayerFactions.ChaosEater, "", true))
								{
									for (int foot = 0; foot < 2; foot++)
									{
										for (int i = (foot == 0 ? ParticleManager.PARTICLE_HEAD : ParticleManager.PARTICLE_FOOT), j = 0; j < ParticleManager.particleList[i].totalParticles; j++)
										{
											if (ParticleManager.particleList[i].particle[j].exists &&
												 ParticleManager.particleList[i].particle[j].type == Particle.TYPE_CHAOS_CALL)
											{
												ParticleManager.particleList[i].particle[j].exists = false;
											}
										}
									}
									ParticleManager.AddParticle(1, Particle.TYPE_CHAOS_CALL, character.loc + new Vector2(0, -50),
										 new Vector2(), 0f, 0f, 0, 3, character.ID);
									player.equipment.RemoveItem(useItemIdx, 1);
								}
								else
								{
									character.anim.SetAnim("shrug", false, true);
								}
								break;
							case LootConsumable.FLAG_SHROUD_INVASION:
								GameConsole.WriteLine("Shroud invasion.", true);
								if (NetworkMgr.Instance.FindLobby(PlayerFactions.Shroud, "", true))
								{
									player.equipment.RemoveItem(useItemIdx, 1);
								}
								else
								{
									character.anim.SetAnim("shrug", false, true);
								}
								break;
							case LootConsumable.FLAG_INC_HEAL:
								// Heals 25 * (1 + 0.25 * soft-capped INFRA); INFRA 4 gives 50.
								// This case removes no item.
								float heal = 1+0.25f*player.stats.GetSoftCappedStat(PlayerStats.STAT_INFRA, true);
								heal *= 25f;
								character.buffs.SetBuff(CharBuffs.BUFF_HEALING, heal, 10, 0);
								NetworkEvents.OnSetBuff(character.ID, CharBuffs.BUFF_HEALING, heal, 10, 0f, -1, 0f);
								break;
							case LootConsumable.FLAG_EDIBLE:
								// Heals a quarter of the monster's max HP; a character without a
								// monster index gets nothing.
								if (character.monsterIdx > -1)
								{
									MonsterDef mDef = MonsterCatalog.monsterDef[character.monsterIdx];
									float maxHP = mDef.gameMonster.GetMaxHP(character);
									float health2 = maxHP*0.25f;
									character.buffs.SetBuff(CharBuffs.BUFF_HEALING, health2, 5, 0);
									NetworkEvents.OnSetBuff(character.ID, CharBuffs.BUFF_HEALING, health2, 5, 0f, -1, 0f);
								}
								break;
							case LootConsumable.FLAG_INC_BLESS:
								character.buffs.SetBuff(CharBuffs.BUFF_BLESS, 1, 25, 0);
								NetworkEvents.OnSetBuff(character.ID, CharBuffs.BUFF_BLESS, 1, 25, 0f, -1, 0f);
								break;
							case LootConsumable.FLAG_INC_FOCUS:
								if (character.monsterIdx > -1)
								{
									MonsterDef mDef = MonsterCatalog.monsterDef[character.monsterIdx];
									float mpMax = mDef.gameMonster.GetMaxMP(character);
									// A quarter of the monster's max MP, capped at 3; max MP 8
									// gives 2, and max MP 20 gives 3.
									float mpHeal = mpMax*0.25f;
									if (mpHeal > 3)
									{
										mpHeal = 3;
									}
									character.buffs.SetBuff(CharBuffs.BUFF_MP, mpHeal, 5, 0);
									NetworkEvents.OnSetBuff(character.ID, CharBuffs.BUFF_MP, mpHeal, 5, 0f, -1, 0f);
								}
								break;
							case LootConsumable.FLAG_INCENSE:
								character.buffs.SetBuff(CharBuffs.BUFF_INVINCIBLE, 1, 8, 0);
								NetworkEvents.OnSetBuff(character.ID, CharBuffs.BUFF_INVINCIBLE, 1, 8, 0f, -1, 0f);
								break;
							case LootConsumable.FLAG_HAWTHORN_INCENSE:
								character.buffs.SetBuff(CharBuffs.BUFF_HEART, 1, 8, 0);
								NetworkEvents.OnSetBuff(character.ID, CharBuffs.BUFF_HEART, 1, 8, 0f, -1, 0f);
								break;
							case LootConsumable.FLAG_ETCHED_BONES:
								character.buffs.SetBuff(CharBuffs.BUFF_VAMPIRE, 1, 8, 0);
								NetworkEvents.OnSetBuff(character.ID, CharBuffs.BUFF_VAMPIRE, 1, 8, 0f, -1, 0f);
								break;
							case LootConsumable.FLAG_INC_STAMINA:
								character.buffs.SetBuff(CharBuffs.BUFF_STAMINA, 1, 8, 0);
								NetworkEvents.OnSetBuff(character.ID, CharBuffs.BUFF_STAMINA, 1, 8, 0f, -1, 0f);
								break;
							case LootConsumable.FLAG_CENSER:
								character.buffs.SetBuff(CharBuffs.BUFF_BLESS, 1, 8, 0);
								NetworkEvents.OnSetBuff(character.ID, CharBuffs.BUFF_BLESS, 1, 8, 0f, -1, 0f);
								break;
							case LootConsumable.FLAG_STAB_BLADE: {
								// Self-damage is the larger of 7.5% of max HP and 3 seconds of
								// poison, where poison is 20 + 0.2 * INFRA spread over 4.5
								// seconds. INFRA 10 gives 22, then 4.89 per second, then 14.67;
								// with 100 max HP, 7.5 loses to 14.67. The player also gains an MP
								// buff of 3.
								float poisonPow = 20+0.2f*player.stats.GetSoftCappedStat(PlayerStats.STAT_INFRA, true);
								float duration = 4.5f;
								float powSec = poisonPow/duration;
								MonsterDef mDef = MonsterCatalog.monsterDef[character.monsterIdx];
								float poisonMin = 3.0f;
								float poisonMinHit = poisonMin*powSec;
								float poisonMax = mDef.gameMonster.GetMaxHP(character)*0.075f;
								if (poisonMax < poisonMinHit)
									poisonMax = poisonMinHit;
								character.hp -= poisonMax;
								character.buffs.SetBuff(CharBuffs.BUFF_MP, poisonMin, 5);
								NetworkEvents.OnSetBuff(character.ID, CharBuffs.BUFF_MP, poisonMin, 5, 0f, -1, 0f);
								// A hit that drops HP to zero kills ordinary monsters, but leaves
								// mage or devourable monsters at 1 HP.
								if (character.hp <= 0 && character.dyingFrame <= 0)
								{
									if (!(mDef.gameMonster.mage || mDef.gameMonster.devourable))
										HitManager.DoDeath(character, null, false, character.ID, true, false);
									else
										character.hp = 1;
								}
							} break;
							case LootConsumable.FLAG_STAB_FOCUS: {
								// Needs a monster and a player, an equipped pulse stack, and room
								// below its maximum. It then adds one pulse for 7.5% of max HP,
								// with the same death rule as the stab blade.
								if (character.monsterIdx <= -1 || character.playerIdx <= -1) break;
								PlayerEquipment pe = player.equipment;
								if (player.equipment.equippedItem[PlayerEquipment.SLOT_PULSE] <= -1) break;
								PlayerItem pulseItem = pe.invItem[player.equipment.equippedItem[PlayerEquipment.SLOT_PULSE]];
								int maxPulse = pe.GetConsumableMax(pulseItem);
								if (pulseItem.count >= maxPulse) break;
								pulseItem.count += 1;
								MonsterDef mDef = MonsterCatalog.monsterDef[character.monsterIdx];
								character.hp -= mDef.gameMonster.GetMaxHP(character)*0.075f;
								if (character.hp <= 0 && character.dyingFrame <= 0)
								{
									if (!(mDef.gameMonster.mage || mDef.gameMonster.devourable))
										HitManager.DoDeath(character, null, false, character.ID, true, false);
									else
										character.hp = 1;
								}
							} break;
							case ITEMFLAG_DOUBLE_RAGE:
							case LootConsumable.FLAG_STAB_RAGE:
								if (character.monsterIdx > -1)
								{
									// Double rage gives 2 with no HP cost. Stab rage gives 1 for
									// 5% of max HP, with the same death rule.
									float rageGain = 1;
									if (lDef.flags[k] == ITEMFLAG_DOUBLE_RAGE)
									{
										rageGain = 2;
									}
									else
									{
										MonsterDef mDef = MonsterCatalog.monsterDef[character.monsterIdx];
										character.hp -= mDef.gameMonster.GetMaxHP(character)*0.05f;
										if (character.hp <= 0 && character.dyingFrame <= 0)
										{
											if (!(mDef.gameMonster.mage || mDef.gameMonster.devourable))
												HitManager.DoDeath(character, null, false, character.ID, true, false);
											else
												character.hp = 1;
										}
									}
									float maxRage0 = player.stats.GetMaxRage();
									// A negative recharge is raised to zero before adding. Rage is
									// capped at the player's maximum, so 9 rage with a maximum of
									// 10 and a gain of 2 gives 10.
									if (character.rageRecharge < 0)
										character.rageRecharge = 0;
									character.rageRecharge += rageGain;
									character.rage += rageGain;
									if (character.rage > maxRage0)
										character.rage = maxRage0;
								}
								break;

						}
					}
				}
			}
		}

		/// <summary>
		/// Static, so one generator is shared by every instance. It feeds the hint timers and the
		/// chameleon image pick.
		/// </summary>
		private static Rand Rand = new Rand(); //Non-deterministic prng shorthand
	}
}
