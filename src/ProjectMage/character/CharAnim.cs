using System.Collections.Generic;
using Bestiary.monsters;
using Common;
using ProjectMage.Monsters;
using ProjectMage.character.def;
using ProjectMage.gamestate;
using ProjectMage.player;
using Cyrira.character.def;

namespace ProjectMage.character
{
	public class CharAnim
	{
		public Character character;

		/// <summary>
		/// Animation names compared with animName and passed to SetAnim.
		/// </summary>
		public const string ANIM_JUMP = "jump";
		public const string ANIM_DBLJUMP = "dbljump";
		public const string ANIM_FLY = "fly";
		public const string ANIM_DFLY = "dfly";
		public const string ANIM_HFLY = "hfly";
		public const string ANIM_DART = "dart";
		public const string ANIM_WALL = "wall";
		public const string ANIM_LAND = "land";
		public const string ANIM_LANDRUN = "landrun";
		public const string ANIM_LANDHURT = "landhurt";
		public const string ANIM_LANDBIGHURT = "landbighurt";
		public const string ANIM_HITLAND = "hitland";
		public const string ANIM_BOUNCE = "bounce";
		public const string ANIM_JHIT = "jhit";
		public const string ANIM_JMID = "jmid";
		public const string ANIM_JFALL = "jfall";
		public const string ANIM_JLIFT = "jlift";
		public const string ANIM_FGRAB = "fgrab";
		public const string ANIM_FSTRONG = "fstrong";
		public const string ANIM_FSTRONGLAND = "fstrongland";
		public const string ANIM_FSTRONG2 = "fstrong2";
		public const string ANIM_FSTRONGLAND2 = "fstrongland2";
		public const string ANIM_RIDERPITCH = "riderpitch";
		public const string ANIM_PITCHLAND = "pitchland";
		public const string ANIM_BOUNDPITCH = "boundpitch";
		public const string ANIM_BOUNDPITCHLAND = "boundpitchland";
		public const string ANIM_FULLRESTOCK = "fullrestock";

		public int anim;
		public int key;
		public byte sequence;
		public const byte pastSequencesSize = 5;
		public Dictionary<byte, KeyValuePair<int, int>> pastSequences;
		public float frame;

		public string animName;
		public bool friction;
		public bool canComboTurn;
		public bool canRoll;
		public bool canInteract;
		public bool npcNoTurn;
		public float wallJumpFrame;
		public bool ignoreAttackTimingAdjust;

		/// <summary>
		/// flag to indicate that the frame has progressed in such a way as to require updating
		/// the physics drawing
		/// </summary>
		public bool updateAnimPhysicsDraw;

		/// <summary>
		/// !!!!!!!!!!!!IMPORTANT NOTE!!!!!!!!!!!!!!
		/// Do not set any of the following anim fields in the animation keyframes if the monster is about
		/// to do an attack. They will be reset to default to start the anim in ResetFields
		/// If you need these fields set at the start of an attack anim, create these fields inside the
		/// AI that is responsible for calling it because those fields will not be reset to default.
		/// In fact BAD THINGS will happen if you set these fields in the anims that get set before the anim starts.
		/// </summary>
		/// <param name="character"></param>
		public CharAnim(Character character)
		{
			this.character = character;

			pastSequences = new Dictionary<byte, KeyValuePair<int, int>>();
		}

		public void Update(float frameTime)
		{
			var monsterDefMgr = MonsterCatalog.monsterDef[character.monsterIdx].gameMonster;
			int defIdx = monsterDefMgr.defIdx;

			var charDef = CharDefMgr.charDefList[defIdx];
			var anim = charDef.animation[this.anim];
			var keyFrame = anim.keyFrame[key];
			
			character.draw.Update(frameTime);

			character.draw.DrawUpdate(new Vector2(), frameTime);

			// Get animation fraction before updating
			float animStep = frame / keyFrame.duration;

			// Quantise fractional part of the animation step if frame speed is not free
			if (!GameState.animSpeedFree)
			{
				// Rounds the fraction down to whole frames: frame 2.7 of duration 4 gives 2/4 =
				// 0.5.
				animStep = (int)(animStep * keyFrame.duration) / (float)keyFrame.duration;

				// HACK! For ultra fast anims
				if (keyFrame.duration > 8)
				{
					// For durations above 8, steps are halved in count: duration 10 snaps to
					// fifths, so frame 3.9 gives 0.2.
					animStep = (int)(animStep * (keyFrame.duration / 2.0f)) / (keyFrame.duration / 2.0f);
				}
			}

			// Speed up idle when pumped
			if (character.buffs.buff[buffs.CharBuffs.BUFF_STAMINA].duration > 0.0f && character.playerIdx > -1)
			{
				if (character.GetPlayer().equipment.anim.IsIdle(character) ||
					character.anim.animName == "idle")
				{
					// Holding key and frame at 0 with zero frameTime freezes idle at its first key
					// while the Pumped buff is active.
					this.key = 0;
					this.frame = 0.0f;
					frameTime = 0.0f;
				}
			}

			float lastFrame = frame;
			// Each rule below overwrites or scales this value, so their order matters: the stun
			// and freeze rules replace earlier values, while accelerate and the artifact, weapon
			// and charm factors multiply whatever came before.
			float frameAdvance = 30.0f * frameTime;  // 1 frame is actually 1/30s

			if (character.playerIdx > -1 &&
				character.stamina < 0 &&
				character.grabSatellite < 0 &&
				character.grabAnchor < 0)
			{
				// Exhausted players who are not grabbing play at 25/30 speed.
				frameAdvance = 25.0f * frameTime;
			}

			if (character.update.bigBlockStunFrame > 0.0f)
			{
				character.update.bigBlockStunFrame -= frameTime;
				frameAdvance = 15.0f * frameTime;
			}

			if (character.canConsume)
			{
				frameAdvance = 15.0f * frameTime;
			}

			if (character.update.grappleStunFrame > 0.0f)
			{
				character.update.grappleStunFrame -= frameTime;

				// lerping animations can move forward even during stun
				if (keyFrame.lerp) frameAdvance = 5.0f * frameTime;
			}

			if (character.update.grappleFreezeFrame > 0.0f)
			{
				character.update.grappleFreezeFrame -= frameTime;
				// Freeze wins over stun and stamina because it runs after them, though later
				// multipliers and the grapple override can still bring back some speed.
				frameAdvance = 0.0f * frameTime;
			}

			if (character.accelerateFrame > 0.0f)
			{
				character.accelerateFrame -= frameTime;
				frameAdvance *= 1.75f;
			}

			if (character.update.grappleFrame > 0.0f)
			{
				// An active grapple replaces all earlier speed changes, including freeze and
				// accelerate.
				frameAdvance = 30.0f * character.update.GetGrappleFrameFac() * frameTime;  // 1 frame is actually 1/30s
			}

			if (character.update.GetAcceleratedAnimation())
			{
				frameAdvance *= 1.3f;
			}
			
			if (character.update.grappleFrame > 1.5f)
			{
				// Speed up grapple frame depending on the distance between the grappled objects.
				// If this speeds up or slows down the anim, you might need to adjust the frametime multiplier
				// HACK! why 1.5 and not 1.0?? What history contains that?
				var vec = character.update.grappleOrig - character.update.grapplePoint;
				float dist = vec.Length();
				const float divider = 600.0f;
				if (dist <= divider)
				{
					// Short grapple distances slow the anim down the most: at distance 300,
					// advance is divided by 0.5, doubling it; under 60 the factor is held at 0.1,
					// so at most ten times.
					float slowdownFac = dist / divider;
					const float slowdownMin = 0.1f;
					if (slowdownFac < slowdownMin)
						slowdownFac = slowdownMin;

					frameAdvance /= slowdownFac;
				}
			}

			if (character.playerIdx > -1)
			{
				Player player = character.GetPlayer();
				if (!ignoreAttackTimingAdjust)
				{
					if (player.equipment.anim.IsAttacking(character))
					{
						// An artifact value of 20 makes attacks 20% faster before the weapon
						// adjustment is applied.
						frameAdvance *= 1.0f + player.equipment.GetArtifactVal(1) * 0.01f;
						frameAdvance *= player.equipment.GetWeaponSpeedAdjust();
					}
				}

				if (character.keys.resupplyFrame > 0.25f)
				{
					// if line in the "resupply" animation, which is where you pick up
					// the item and then use it
					if (this.animName == "resupply")
					{
						// A charm value of 1 gives 1.5 times speed on the resupply animation.
						float chargeFmCharmVal = 1.0f + player.equipment.GetCharmVal(44) * 0.5f;
						frameAdvance *= chargeFmCharmVal;
					}
				}
				else
				{
					if (this.animName == "potion")
					{
						float chargeFmCharmVal = 1.0f + player.equipment.GetCharmVal(50) * 0.5f;
						frameAdvance *= chargeFmCharmVal;
					}
				}
			}

			this.frame += frameAdvance;

			// trigs
			float oldDelta = character.trigs.trigDelta;

			// 2 pixels per frame is built into the trig motion system
			character.trigs.trigDelta += frameTime;
			// Wraps trigDelta at 20π so the trig phase stays bounded.
			if (character.trigs.trigDelta > 62.831856f)
				character.trigs.trigDelta -= 62.831856f;

			// Get our anim fraction after updating the frame time.
			float newAnimStep = frame / keyFrame.duration;
			// Quantise fractional part of the animation step
			newAnimStep = (int)(newAnimStep * keyFrame.duration) / (float)keyFrame.duration;
			if (keyFrame.duration > 8)
			{
				newAnimStep = (int)(newAnimStep * (keyFrame.duration / 2.0f)) / (keyFrame.duration / 2.0f);
			}
			// Only a change of quantised step sets the flag; small advances within the same step
			// do not.
			if (newAnimStep != animStep)
			{
				// Has the frame changed enough to require our animations to be updated? If so
				// set this flag
				updateAnimPhysicsDraw = true;
			}

			// Key rollover runs the outgoing key's script before advancing, and at most one key
			// advances per tick, so a large frameAdvance carries the remainder into the next key.
			if (this.frame > keyFrame.duration)
			{
				// next frame
				this.frame -= keyFrame.duration;

				// store the current monster idx
				int monsterIdx = character.monsterIdx;

				// do this key frame script
				if (key != 0)
				{
					character.script.DoScript(keyFrame);
				}

				// if for some reason they jumped to a new index, don't do anything
				// example: blockbreak might start the next anim (backup) when we want it to stop (run)
				if (character.monsterIdx != monsterIdx)
				{
					return;
				}

				// Re-read the animation because the script may have called SetAnim, changing
				// this.anim to a different list of keyframes.
				anim = charDef.animation[this.anim];

				character.trigs.UpdateTrigs(
					character.loc, 1.0f, character.face, keyFrame, keyFrame.frameRef, character, character.ID,
					oldDelta, frameTime);

				// increase our frame pointer
				key++;
				
				// check to see if we are at the end of the animation
				if (key >= anim.keyFrame.Count)
				{
					// EndAnim leaves key at 0, or at the last index when dying, so the index below
					// is always within range.
					EndAnim();
				}

				// set our current frame pointer to the new key frame
				keyFrame = anim.keyFrame[key];

				// Caps leftover frame after a huge step: with frame at 600 and duration 4, it
				// becomes 4 rather than carrying 596 frames into the new key.
				if (this.frame > 500.0f)
				{
					this.frame = keyFrame.duration;
				}
			}
			else if ((int)lastFrame != (int)this.frame)
			{
				// Find the frame we're lerping to
				int nextFrameRef = -1;
				if (keyFrame.lerp)
				{
					// A lerping key blends toward the next key's frame, wrapping to key 0 after
					// the last.
					nextFrameRef = character.anim.key + 1;
					if (nextFrameRef >= anim.keyFrame.Count)
					{
						nextFrameRef = 0;
					}

					nextFrameRef = charDef.animation[character.anim.anim].keyFrame[nextFrameRef].frameRef;
				}
				else
				{
					nextFrameRef = charDef.animation[character.anim.anim].keyFrame[character.anim.key].frameRef;
				}

				character.trigs.UpdateTrigs(
					character.loc, 1.0f, character.face, keyFrame, keyFrame.frameRef, character,
					character.ID, true, nextFrameRef, lastFrame / keyFrame.duration, oldDelta, frameTime);
			}
			
			// A negative frameRef marks a key that sends playback back to key 0 at the end of the
			// tick.
			if (keyFrame.frameRef < 0)
			{
				key = 0;
			}
		}

		/// For the beginning of an anim this gets called from script.DoScript, but cause it always does a DoScript
		/// on key 0, it would DoScript twice, which, gahhhd
		public void DoScriptsAndTriggers()
		{
			// A negative key means no valid key, so nothing is run.
			if (key < 0)
			{
				return;
			}

			var monsterDefMgr = MonsterCatalog.monsterDef[character.monsterIdx].gameMonster;
			int defIdx = monsterDefMgr.defIdx;

			var charDef = CharDefMgr.charDefList[defIdx];
			var anim = charDef.animation[this.anim];
			var keyFrame = anim.keyFrame[key];

			// do this key frame script
			if (key != 0)
			{
				character.script.DoScript(keyFrame);
			}

			character.trigs.UpdateTrigs(
			character.loc, 1.0f, character.face, keyFrame, keyFrame.frameRef, character, character.ID,
				character.trigs.trigDelta, 0);
		}

		private void EndAnim()
		{
			// Dying characters hold the last key instead of looping or switching anims.
			if (character.dyingFrame > 0.0f)
			{
				this.key--; // if we enter a dying frame, stop at the last frame of the animation
				return;
			}

			var monsterDefMgr = MonsterCatalog.monsterDef[character.monsterIdx].gameMonster;
			
			if (monsterDefMgr.IsAnimRunStart(character))
			{
				monsterDefMgr.SetAnimRun(character);
			}
			else if (monsterDefMgr.IsAnimRunEnd(character) ||
				this.animName == "backupend")
			{
				monsterDefMgr.SetAnimIdle(character);
			}
			else if (this.animName == "backupstart")
			{
				this.SetAnim("backup");
			}

			// Setting key to 0 after SetAnimRun, SetAnimIdle or SetAnim("backup") is harmless,
			// since those start at key 0 too.
			this.key = 0;
		}

		internal void SetAnimNameFromIdx(int idx)
		{
			if (this.character.monsterIdx > -1 && this.character.monsterIdx < MonsterCatalog.monsterDef.Count)
			{
				MonsterDef md = MonsterCatalog.monsterDef[this.character.monsterIdx];
				if (md.gameMonster.defIdx > -1 && md.gameMonster.defIdx < CharDefMgr.charDefList.Length)
				{
					CharDef cd = CharDefMgr.charDefList[md.gameMonster.defIdx];
					if (idx > -1 && idx < cd.animation.Count)
					{
						this.SetAnim(cd.animation[idx].name, true);
					}
				}
			}
		}

		internal void SetAnim(string newAnim, bool overRide = false, bool resetFields = true)
		{
			if (this.character.ignoreNetworkUpdatesUntilIdle)
			{
				if (newAnim == "idle")
				{
					this.character.ignoreNetworkUpdatesUntilIdle = false;
				}
			}

			// Asking for the current animation again does nothing unless overRide is set, so
			// looping in place needs overRide.
			if (newAnim == this.animName && !overRide)
			{
				return;
			}

			var monsterDefMgr = MonsterCatalog.monsterDef[character.monsterIdx].gameMonster;
			int defIdx = monsterDefMgr.defIdx;

			CharDef charDef = CharDefMgr.charDefList[defIdx];

			// The loop does not stop at the first match, so if names repeat, the last matching
			// animation is the one kept and each match runs its key 0 script.
			for (int i = 0; i < charDef.animation.Count; i++)
			{
				if (charDef.animation[i].name == newAnim)
				{
					this.anim = i;

					this.key = 0;
					this.frame = 0;
					this.animName = newAnim;

					TickSequenceCount();

					if (resetFields)
					{
						ResetFields();
					}

					// Key 0's script runs only here, after fields are reset, so that script can
					// set flags that stay in force for the animation.
					this.character.script.DoScript(charDef.animation[i].keyFrame[this.key]);
				}
			}
		}

		public float GetAnimDuration()
		{
			var monsterDefMgr = MonsterCatalog.monsterDef[character.monsterIdx].gameMonster;
			int defIdx = monsterDefMgr.defIdx;

			Cyrira.character.def.Animation anim = CharDefMgr.charDefList[defIdx].animation[this.anim];
			float duration = 0;
			for (int i = 0; i < anim.keyFrame.Count; i++)
			{
				// Keyframe durations are in 1/30 s frames; a sum of 60 frames gives 2 seconds.
				duration += anim.keyFrame[i].duration / 30.0f;
			}
			return duration;
		}

		public float GetKeyDuration()
		{
			var monsterDefMgr = MonsterCatalog.monsterDef[character.monsterIdx].gameMonster;
			int defIdx = monsterDefMgr.defIdx;

			return CharDefMgr.charDefList[defIdx].animation[anim].keyFrame[key].duration;
		}

		// here's the function to set anim flags to their defaults. This gets called when a new anim gets played, to overwrite any flags
		// set in the old animation. This is how all the weird flags you set in the anims you edit with the StateMachineEditor mysteriously go away.  if you need the
		// anim flags set in your anim to stick around, don't use AnimName as a key, use anim as a key instead
		public void ResetFields()
		{
			character.draw.consumableIdx = -1;
			character.draw.daggerIdx = -1;
			character.draw.hideAttachedWeap = false;
			character.draw.hideHelm = false;

			ignoreAttackTimingAdjust = false;
			friction = true;
			character.floating = false;
			character.ethereal = false;
			character.chargeVal = 0.0f;
			character.noFiendlyCol = false;
			character.update.grappleStunFrame = 0.0f;

			if (character.invispawnInFrame > 1.0f)
			{
				// finish invispawning when we idle
				character.invispawnInFrame = 1.0f;
			}

			if (character.playerIdx > -1)
			{
				// kind of a hack to let you turn while attacking so long as you don't
				// have a target
				this.canComboTurn = true;

				Player player = character.GetPlayer();

				player.pickupMessageIdx = -1;
				player.pickupChaosGifxIdx = -1;

				if (character.state == 2)
				{
					character.state = 1;
					character.traj = new Vector2();
				}
				
			}
			else
			{
				canComboTurn = false;
			}

			character.foreGrab = false;

			character.poiseAtkFac = 1.0f;
			character.dmgFac = 1.0f;
			character.staminaFac = 1.0f;

			character.update.staggerFrame = 0.0f;
			character.update.grappleFrame = 0.0f;
			character.update.bigBlockStunFrame = 0;

			character.update.hoverLock = false;
			character.charAI.distracted = false;
			character.altProc = false;
			character.procFac = 0.0f;
			character.update.airCombo = false;
			character.update.hitSwipeCount = 0;
			character.update.bludgeon = 0;
			character.update.burnedStamina = false;
			character.update.aimDisable = false;
			character.update.canParry = false;
			character.update.easyParry = false;
			character.draw.smoothLerp = false;

			// Remote player puppets keep their aiming flags.
			if (character.playerIdx < 0 || PlayerMgr.player[character.playerIdx].isLocal)
			{
				// Keep aiming logic if we are a remote puppet
				character.draw.aiming = false;
				character.draw.rangedDraw = false;
			}

			character.update.aimLock = false;

			canRoll = false;
			canInteract = false;
			npcNoTurn = false;
			character.script.blockAbsFrame = 0.0f;
			character.script.rollGotoFrame = false;
			character.script.scriptElem = 0;
			character.script.ClearGotos();
			character.canConsume = false;
			character.grabDist = 0.0f;
			character.canAccelerate = false;
			character.accelerateFrame = 0.0f;
			character.grabFlip = false;
		}

		internal void Gotoframe(int i)
		{
			ResetFields();
			// ResetFields already clears gotos; the second call only repeats that.
			character.script.ClearGotos();
			this.key = i;
			this.frame = 0;
			this.TickSequenceCount();
		}

		internal void GotoframeNoReset(int i)
		{
			this.key = i;
			this.frame = 0;
			this.TickSequenceCount();
		}

		internal void TickSequenceCount()
		{
			sequence++;
			// sequence wraps at 255 as a byte, and the key cast in the same way means about five
			// recent entries are kept across the wrap.
			pastSequences[sequence] = new KeyValuePair<int, int>(anim, key);
			if (pastSequences.ContainsKey((byte)(sequence - pastSequencesSize)))
			{
				pastSequences.Remove((byte)(sequence - pastSequencesSize));
			}
		}

		internal int CheckAnim(string newAnim)
		{
			var monsterDefMgr = MonsterCatalog.monsterDef[character.monsterIdx].gameMonster;
			int defIdx = monsterDefMgr.defIdx;

			CharDef charDef = CharDefMgr.charDefList[defIdx];

			for (int i = 0; i < charDef.animation.Count; i++)
			{
				if (charDef.animation[i].name == newAnim)
				{
					return i;
				}
			}
			return -1;
		}
	}
}
