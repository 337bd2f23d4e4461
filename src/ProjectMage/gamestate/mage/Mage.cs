/*
 * Runs one summoning mage enemy through spawn, repeated summon/retreat/battle/flee cycles and a
 * final stand. Activate binds the instance to a character, builds its minion name lists from the
 * monster catalog and resets pools and cycle counters. Update then runs every frame: it advances
 * timers, heartbeat sounds and particles, handles arena regeneration, wall and retreat timers,
 * and, on the host only, ambush timers, the timed summon burst and the damage-triggered flee.
 * Phase changes go through SetPhase, which also arms or clears the retreat timer. Warp chooses
 * where the bound character goes for the current phase, and NextCycle advances the cycle and
 * clamps HP. All other state is read through the static CharMgr, MonsterCatalog, GameSessionMgr
 * and mission catalog tables.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Common;
using Microsoft.Xna.Framework.Graphics;
using ProjectMage.render;
using Seltenix;
using Seltenix.hud;
using ProjectMage.sfx;
using Bestiary.monsters;
using Chronicler.missions;
using ProjectMage.gamestate;
using ProjectMage.player;
using ProjectMage.gamestate.mage;
using ProjectMage.character;

namespace ProjectMage.gamestate.mage
{
    /// <summary>
    /// Each instance fills one manager slot and is reused: Activate re-initialises it for every new
    /// character, and exists marks whether the slot is live (false from the constructor and from
    /// Kill).
    /// </summary>
    public class Mage
    {
        MageMgr mageMgr;
        MageRuneSet runeSet;
        MageParticles mageParticles;
        /// <summary>
        /// Static, so every mage draws from one shared random sequence.
        /// </summary>
        private static Rand Rand = new Rand();

        /// <summary>
        /// Kill compares this against each mission target's targetMageIdx, so it must equal the
        /// manager slot this mage was built for.
        /// </summary>
        private int ID;                 //  Our ID as idx in the mageMgr.mage array.  Not used in networking.
        /// <summary>
        /// Kill, TestDraw and SetPhase check for a negative value, but Update, NextCycle,
        /// SummonNext and SetPath index CharMgr.character with it directly, so they are only to be
        /// called after Activate.
        /// </summary>
        public int charIdx;                 //  The character index of our realized entity
        public bool exists;                 //  True if we have a character, false otherwise
        public bool hasHeart;               //  True if we even have a heart
        public float megaHintFrame;         //  -1.0f to 1.0f, used to provide "hint" about mega monster type

        /// <summary>
        /// Activate clears this flag. When it is set, SummonNext can replace a summon with
        /// "heartseeker", and a boss in its active arena periodically enters
        /// MAGE_PHASE_BOSS_SUMMON.
        /// </summary>
        public bool heartSeeker;            //  This guy spawns Heart Seekers
        /// <summary>
        /// Same handling as heartSeeker, but SummonNext spawns "eyeseeker" instead.
        /// </summary>
        public bool eyeSeeker;              //  This guy spawns Eye Seekers

        public List<string> minion;         //  Our minions
        public List<string> eliteMinion;    //  Our elite minions, they count for more cycle damage
        public List<string> specialMinion;  //  Our special minions, just less common minions, counts same as minion_

        /// <summary>
        /// Remaining summons per type, indexed by the POOL_ constants; Activate refills it and
        /// SummonNext decrements it once per summon.
        /// </summary>
        public int[] pool;                  //  1) Minion Pool 2) Special Pool 3) Elite Pool
        public int[] poolMax;

        /// <summary>
        /// The order matters: when the chosen pool is empty, SummonNext falls through by
        /// incrementing the index, so minion goes to special and special goes to elite, never
        /// backwards.
        /// </summary>
        public const int POOL_MINION    = 0;
        public const int POOL_SPECIAL   = 1;
        public const int POOL_ELITE     = 2;
        public const int TOTAL_POOLS    = 3;

        /// <summary>
        /// Normally written only through SetPhase. Update assigns MAGE_PHASE_BOSS_SUMMON directly,
        /// which leaves retreatFrame unchanged.
        /// </summary>
        public int phase;

        /// <summary>
        /// Update captures the value before advancing it and passes both values to
        /// UpdateHintEffects. Activate resets it to zero.
        /// </summary>
        private float frame;    //  The basic frame counter.  10.0f frames until summon.
        /// <summary>
        /// Wraps by subtracting 1, so it stays in (0, 1]; for example 0.95 + 0.1 becomes 0.05. The
        /// pre-wrap value goes to the particle update so a wrap can be detected.
        /// </summary>
        public float drawFrame; //  The V shift frame.  1.0f frames to move in the V shift.

        /// <summary>
        /// Summon sets this to 1.5 and Update counts it down. Each time summonFrame * 1.5 crosses
        /// an integer, Update calls SummonNext. While it is above 1.0, SummonNext may pick from the
        /// special and elite pools.
        /// </summary>
        public float summonFrame;       //  Once we're in battle, the delay before we summon new ones.
        /// <summary>
        /// Only advances for a seeker boss in its active arena. Once it passes 20 it is pushed back
        /// by a random amount, and a boss summon starts only if none of this mage's beam buffers
        /// remain.
        /// </summary>
        float specialSummonFrame;       //  Special summon frame, beam buffers

        //  Our summoning event phases
        public const int MAGE_PHASE_WAITING                 = 0;
        /// <summary>
        /// Transitions made in this class: Summon moves WAITING or SUMMON to SUMMON_RETREAT (or
        /// straight to BATTLE once cycleDamage has reached its maximum). An expired retreat timer
        /// returns to BATTLE. BATTLE with no minions left goes to SUMMON_2, which Summon moves on
        /// to SUMMON_2_RETREAT or BATTLE_2. Exceeding cycleMaxDamage goes to FLEE, and NextCycle
        /// returns to WAITING.
        /// </summary>
        public const int MAGE_PHASE_SUMMON                  = 1;
        public const int MAGE_PHASE_SUMMON_RETREAT          = 2;
        public const int MAGE_PHASE_BATTLE                  = 3;
        public const int MAGE_PHASE_SUMMON_2                = 4;
        public const int MAGE_PHASE_SUMMON_2_RETREAT        = 5;
        public const int MAGE_PHASE_BATTLE_2                = 6;
        public const int MAGE_PHASE_FLEE                    = 7;

        /// <summary>
        /// Update's ambush timers enter the two _WARP phases. Summon moves AMBUSH_SUMMON to
        /// AMBUSH_SUMMON_FLEE. AMBUSH_RAGE ends in AMBUSH_RAGE_FLEE once ambushRageActiveFrame runs
        /// out.
        /// </summary>
        public const int MAGE_PHASE_AMBUSH_SUMMON_WARP      = 8;
        public const int MAGE_PHASE_AMBUSH_SUMMON           = 9;
        public const int MAGE_PHASE_AMBUSH_SUMMON_FLEE      = 10;
        public const int MAGE_PHASE_AMBUSH_RAGE_WARP        = 11;
        public const int MAGE_PHASE_AMBUSH_RAGE             = 12;
        public const int MAGE_PHASE_AMBUSH_RAGE_FLEE        = 13;

        /// <summary>
        /// Update's seeker timer sets this directly, and Summon then moves it to BATTLE.
        /// </summary>
        public const int MAGE_PHASE_BOSS_SUMMON             = 14;  //  Type of summon that happens when a trigger condition is met, in place of regular battle

        /// <summary>
        /// SetPhase sets 5–10 for the two retreat phases and 0 for any other phase. Update cuts it
        /// to 0 early once the mage has no living minions and is not playing its "summon"
        /// animation.
        /// </summary>
        public float retreatFrame;              //  The delay before retreat.  Doesn't continue forever.
        /// <summary>
        /// Re-rolled into [-10, 0] by Warp, and by the host Update while waiting, summoning or
        /// fleeing. The 20.0 test in UpdatePursuit is therefore reached after 20 to 30 time units
        /// of other phases.
        /// </summary>
        public float pursueWarpTimer;           //  How long they've been doing the same thing before forced to try a warp

        /// <summary>
        /// Index into mageMgr.mageZones. Warp clamps it to Count - 1 and passes it to
        /// FindClosestZoneOfN as the current zone.
        /// </summary>
        public int mageCurrentZone;
        /// <summary>
        /// Checked against mission.target.Count before every use, so -1 or a stale value simply
        /// disables the mission-specific behaviour.
        /// </summary>
        public int missionTargetIdx;
        public int challengeAdjust;

        public bool missionInvisible;   //  Is this guy visible in the summoning world?  False during mission.
        public bool optional;           //  True if this guy isn't needed for the mission, False if he's just a regular summon
        public bool aggressive;

        /// <summary>
        /// Compared with cycleMaxDamage by Update (flee) and Summon (retreat or battle). Activate,
        /// NextCycle and the wall-warp adjustment in Update are the only writers shown here.
        /// </summary>
        public float cycleDamage;    //  The amount of damage dealt this cycle.
        /// <summary>
        /// Activate sets this to max HP / 4. SetPath replaces it with max HP / totalCycles for
        /// custom paths.
        /// </summary>
        public float cycleMaxDamage; //  The max amount of damage you can deal this cycle before the mage gets pushed back
        public float skippedDamage;  //  Damage that was... skipped... because of cheats

        /// <summary>
        /// Incremented only when the wall timer forces a retreat. It is reset only by Activate and
        /// NextCycle, so every forced warp after the fourth in a cycle repeats the adjustment.
        /// </summary>
        public int cycleWarps;       //  The amount of warps we've done this cycle.  Func moves us to max dmg after 4 warps.

        /// <summary>
        /// UpdatePursuit compares this against a share of monsterHP to decide whether a forced flee
        /// steps the cycle back.
        /// </summary>
        public float totalDamage;
        /// <summary>
        /// Refreshed from GetMaxHP at the start of every Update.
        /// </summary>
        public float monsterHP;
        /// <summary>
        /// Runs from 0 up to totalCycles. Once cycle &gt;= totalCycles, the damage-triggered flee
        /// stops, UpdatePursuit leaps and holds HP at 10% or more, and NextCycle may hand the
        /// character to an arena.
        /// </summary>
        public int cycle;
        /// <summary>
        /// Activate sets this to 4, or SetPath sets it to the number of path nodes minus one.
        /// </summary>
        public int totalCycles;

        /// <summary>
        /// Phase in [0, 1) that advances faster as HP drops; each wrap plays one beat sound.
        /// </summary>
        float heartbeat;

        /// <summary>
        /// DrawRunes clears this after every call, so it has to be set again before each draw for
        /// the runes to keep showing.
        /// </summary>
        public bool canDrawRunes;
        public float nonMissionVisFrame;
        /// <summary>
        /// Activate turns this off. Only the host's Update reads it.
        /// </summary>
        public bool ambushSummon;       //  Activate Ambush Summon type mages now.
        public bool ambushRage;         //  Activate Ambush Rage type mages now.

        /// <summary>
        /// Counted down by the host only while the phase is MAGE_PHASE_AMBUSH_RAGE; once it goes
        /// below zero the mage switches to the rage flee.
        /// </summary>
        public float ambushRageActiveFrame;     //  Timer for when we're in Ambush Rage

        /// <summary>
        /// Host countdowns to the next ambush warp; each is re-rolled to 100–500 when it fires.
        /// </summary>
        public float ambushSummonFrame;
        public float ambushRageFrame;

        /// <summary>
        /// Set by SetPath. It makes Warp follow the target's path nodes instead of searching mage
        /// zones.
        /// </summary>
        public bool hasCustomPath;
        /// <summary>
        /// Update clears this on every frame with positive frameTime, so whatever sets it must keep
        /// setting it each frame while the mage is blocked.
        /// </summary>
        public bool hittingWall;        //  "Shouldn't" be called if we call Warp, but we'll see
        /// <summary>
        /// Grows while hittingWall is set. Otherwise it decays toward 0 only when no retreat is
        /// running, and SetPhase zeroes it on entering a retreat. Crossing 1.0 forces a retreat
        /// from battle.
        /// </summary>
        public float hittingWallFrame;  //  The total frames we've been hitting the wall

        public int GetPhase()
        {
            return phase;
        }

        /// <summary>
        /// Allocates the lists and arrays once per slot so Activate can reuse them. i becomes the
        /// slot ID.
        /// </summary>
        public Mage(int i, MageMgr mageMgr)
        {
            this.mageMgr = mageMgr;
            pool = new int[TOTAL_POOLS];
            poolMax = new int[TOTAL_POOLS];
            minion = new List<string>();
            eliteMinion = new List<string>();
            specialMinion = new List<string>();
            runeSet = new MageRuneSet(this);
            mageParticles = new MageParticles(this);

            ID = i;
            exists = false;
        }

        /// <summary>
        /// One-shot: draws only if canDrawRunes was set since the last call, then clears the flag.
        /// </summary>
        internal void DrawRunes()
        {
            if (canDrawRunes)
            {
                runeSet.Draw();
            }
            canDrawRunes = false;
        }

        /// <summary>
        /// Marks every active-mission target bound to this slot as fully killed, and for missions
        /// whose type is 0 also clears the matching world flag on the players. If this mage's
        /// character took damage from the local player, Kill then records the kill in each local
        /// player's bestiary. Finally the slot is released.
        /// </summary>
        internal void Kill()
        {
            GameSession session = GameSessionMgr.gameSession;
            session.bigGameMessage.Add(1, -1);

            //  This mage was killed, mark end of mission
            if (session.activeMission > -1 && session.activeMission < Chronicler.missions.MissionCatalog.mission.Count)
            {
                Chronicler.missions.Mission mission = (Chronicler.missions.Mission)Chronicler.missions.MissionCatalog.mission[session.activeMission];
                for (int i = 0; i < mission.target.Count; i++)
                {
                    Chronicler.missions.MissionTarget target = (Chronicler.missions.MissionTarget)mission.target[i];
                    if (target.targetMageIdx == ID)
                    {
                        // Setting the kill count equal to the required count completes the target
                        // in one step, however many kills it asks for.
                        target.targetKillCount = target.targetCount;
                        int t = mission.GetMissionType();
                        if (t == 0)
                        {
                            PlayerMgr.SetPlayersFlags(mageMgr.GetWorldTargetFlag(mission, i), 0, false);
                        }
                    }
                }
            }

            if (charIdx > -1)
            {
                Character c = CharMgr.character[charIdx];

                if (c.localPlayerHit)   //  We personally damaged this mage, so we personally count the kills
                {
                    PlayerMgr.GetMainPlayer().bestiary.AddKill(c);
                    // In local co-op the second local player gets the same bestiary credit.
                    if (PlayerMgr.IsLocalCoopMode())
                    {
                        PlayerMgr.GetLocalCoopPlayer().bestiary.AddKill(c);
                    }
                }
            }

            exists = false;
        }

        /// <summary>
        /// Writes input keys onto the mage's character rather than moving it directly. Before the
        /// final cycle, once pursueWarpTimer passes 20 it either leaps (50%) or flees. A forced
        /// flee with little damage done steps the cycle back: with monsterHP 1000 on cycle 1 of 4
        /// the limit is 1000 * 0.25 * 2 = 500, so totalDamage 400 drops cycle to 0.
        /// </summary>
        public void UpdatePursuit(Character character, MonsterDef mageDef)
        {
            //  Test warp away pursuit
            if (cycle < totalCycles && phase != MAGE_PHASE_AMBUSH_RAGE)
            {
                if (pursueWarpTimer > 20.0f)
                {
                    if (Rand.CoinToss(0.5f))
                    {
                        character.keys.keyLeap = true;
                    } else {
                        SetPhase(MAGE_PHASE_FLEE);
                        if (totalDamage <= (monsterHP * ((float)cycle / (float)totalCycles) * 2.0f))
                        {
                            cycle--;
                        }
                    }
                }
            }
            else if (cycle >= totalCycles || phase == MAGE_PHASE_AMBUSH_RAGE)
            {
                // Final stand or ambush rage: a non-boss leaps whenever the timer is positive, and
                // its HP is kept at 10% of max or more. With max HP 800, a character at 50 HP is
                // raised to 80.
                if (pursueWarpTimer > 0.0f && !character.boss)
                {
                    character.keys.keyLeap = true;

                    if (character.hp < (mageDef.gameMonster.GetMaxHP(character) * 0.1f))
                    {
                        character.hp = mageDef.gameMonster.GetMaxHP(character) * 0.1f;
                    }
                }
            }

            // In every warp-out phase the warp key is held and all attack keys are released, so
            // the character only warps.
            if ((phase == MAGE_PHASE_FLEE) || (phase == MAGE_PHASE_AMBUSH_SUMMON_WARP)
                || (phase == MAGE_PHASE_AMBUSH_RAGE_WARP) || phase == MAGE_PHASE_SUMMON_RETREAT
                || phase == MAGE_PHASE_SUMMON_2_RETREAT)
            {
                character.keys.keyWarp = true;
                character.keys.keyAttack = false;
                character.keys.keyStrong = false;
                character.keys.keySpecial = false;
            }

        }

        /// <summary>
        /// The per-frame step, run by every peer. Timers, arena regeneration, wall and retreat
        /// handling, heartbeat sounds and particles run everywhere. Ambush timers, the summon burst
        /// and the damage flee run on the host only. The character is looked up without a bounds
        /// check, so Activate must have run first.
        /// </summary>
        public void Update(float frameTime)
        {
            // Kept so UpdateHintEffects can see the interval this frame covered.
            float frameStart = frame;
            frame += frameTime;
            float oldDrawFrame = drawFrame;
            drawFrame += frameTime;
            if (drawFrame > 1.0f)
            {
                drawFrame -= 1.0f;
            }

            runeSet.Update(frameTime, heartbeat);

            Character character = CharMgr.character[charIdx];
            MonsterDef mageDef = MonsterCatalog.monsterDef[character.monsterIdx];
            monsterHP = mageDef.gameMonster.GetMaxHP(character);

            bool specialArenaUpdate = false;

            // One limit is used on both axes: the hint only applies within a 2000 × 2000 box
            // around the scroll position.
            Vector2 toScr = character.loc - ScrollManager.scroll;
            float yLimit = 1000.0f;
            if ((toScr.X > -yLimit) && (toScr.X < yLimit) && (toScr.Y > -yLimit) && (toScr.Y < yLimit))
            {
                //  Only do the hint stuff if we're "close"
                if (cycle > (totalCycles / 2))
                {
                    GameSessionMgr.gameSession.mageMgr.activeMagicHaze = mageDef.gameMonster.GetElem(character);
                }
            }

            //  Arena replaces main loop until further notice
            if (character.boss)
            {
                // For a boss inside an arena, the arena logic takes over: the wall and retreat
                // handling below is skipped for it.
                int i = GameSessionMgr.gameSession.mapMgr.arenas.GetArenaIdx(character);		//  Returns arena ID if this character's in one
                if (i > -1)
                {
                    specialArenaUpdate = true;
                    //  So we're not active, let him slowly recover health
                    if (GameSessionMgr.gameSession.mapMgr.arenas.active != i)
                    {
                        character.hp += monsterHP * 0.005f * frameTime;
                        if (character.hp > monsterHP * 0.45f)
                        {
                            character.hp = monsterHP * 0.45f;
                        }
                    }
                    else
                    {
                        GameSessionMgr.gameSession.mageMgr.activeMagicHaze = mageDef.gameMonster.GetElem(character);

                        //  Special summons ala beam buffers
                        if (eyeSeeker || heartSeeker)
                        {
                            specialSummonFrame += frameTime;
                            if (specialSummonFrame > 20.0f)
                            {
                                // Example: at 20.1 with buffers still out, subtracting 3 leaves
                                // 17.1, so the check repeats about 3 units later. Without buffers,
                                // subtracting 20–30 gives the next boss summon a full wait.
                                if (AreBeamBuffers())      //  Still have beam buffers out, try again a little later
                                {
                                    specialSummonFrame -= Rand.GetRandomFloat(1.0f, 5.0f);
                                }
                                else
                                {
                                    specialSummonFrame -= Rand.GetRandomFloat(20.0f, 30.0f);
                                    phase = MAGE_PHASE_BOSS_SUMMON;
                                }
                            }
                        }
                    }
                }
            }

            //  Kill our cheating asses, off to the End with thee
            if ((cycle >= totalCycles) && phase == MAGE_PHASE_BATTLE_2
                && NetworkMgr.Instance.IsHost() && !character.boss && !missionInvisible)
            {
                Vector2 cycleLoc = GetPathNode(cycle);
                if (GameSessionMgr.gameSession.mapMgr.arenas.GetInArenaBounds(cycleLoc) > -1)
                {
                    cycle--;	//  Ta-da!
                }
            }

            if (hittingWall && !specialArenaUpdate)
            {
                hittingWallFrame += frameTime;
                // After one time unit against a wall, a battle phase is replaced by its retreat
                // phase. SetPhase clears hittingWallFrame on that retreat, so the next forced warp
                // needs another full unit.
                if (hittingWallFrame > 1.0f)
                {
                    bool warp = false;
                    switch (phase)
                    {
                        case MAGE_PHASE_BATTLE:
                            SetPhase(MAGE_PHASE_SUMMON_RETREAT);
                            warp = true;
                            break;
                        case MAGE_PHASE_BATTLE_2:
                            SetPhase(MAGE_PHASE_SUMMON_2_RETREAT);
                            warp = true;
                            break;
                    }
                    if (warp)
                    {
                        //  Also do the cycle warp count cheating checks
                        cycleWarps++;
                        // Example: cycleMaxDamage 250 and cycleDamage 100 on the fourth forced
                        // warp adds 150 to skippedDamage and sets cycleDamage to 251.
                        if (cycleWarps >= 4)
                        {
                            if (cycle < totalCycles)
                            {
                                if (cycleDamage <= cycleMaxDamage)
                                {
                                    skippedDamage += cycleMaxDamage - cycleDamage;
                                    cycleDamage = cycleMaxDamage + 1.0f;    //  Give it 1 hp more than needed, so that next update will make the mage summon normally.
                                    //  This way, we won't screw ourselves up by doing a specific phase when a normal event is what's supposed to happen ;D
                                }
                            }
                            else
                            {
                                //  If they've passed total cycles, slam em into flee...
                                SetPhase(MAGE_PHASE_FLEE);
                            }
                        }
                    }
                }
                // Paused frames (frameTime 0) keep the flag, so a wall contact is not lost while
                // time is stopped.
                if (frameTime > 0.0f)
                {
                    hittingWall = false;
                }
            }
            else if (retreatFrame <= 0.0f)
            {
                hittingWallFrame -= frameTime;
                if (hittingWallFrame < 0.0f)
                {
                    hittingWallFrame = 0.0f;
                }
            }

            //  Retreat logic
            if (retreatFrame > 0.0f)
            {
                bool activeMinions = false;
                // Only minions that exist, belong to this mage and are not dying count.
                for (int i = 0; i < CharMgr.activeChars.total; i++)
                {
                    Character c = CharMgr.character[CharMgr.activeChars.list[i]];
                    if (c.exists && c.minionParentIdx == character.ID && c.dyingFrame <= 0.0f)
                    {
                        activeMinions = true;
                        break;
                    }
                }
                if (!activeMinions && character.anim.animName != "summon")
                {
                    retreatFrame = 0.0f;
                }

                retreatFrame -= frameTime;
                // Only the two retreat phases move on when the timer expires. In any other phase
                // the timer just stops.
                if (retreatFrame <= 0.0f)
                {
                    switch (phase)
                    {
                        case MAGE_PHASE_SUMMON_RETREAT:
                            SetPhase(MAGE_PHASE_BATTLE);
                            break;
                        case MAGE_PHASE_SUMMON_2_RETREAT:
                            SetPhase(MAGE_PHASE_BATTLE_2);
                            break;
                    }
                }
            }

            //  If the mage is injured, he frantically pulses.
            float hbSpeed = 1.0f;		//  Heartbeat %
            float hMaxHp = mageDef.gameMonster.GetMaxHP(character);
            if (character.hp < (hMaxHp / 2.0f))
            {
                hbSpeed += 1.0f - (character.hp / (hMaxHp / 2.0f));
            }
            if (character.anim.animName == "subdued")
            {
                hbSpeed = 2.25f;
            }
            if (character.anim.animName == "subduepain")
            {
                hbSpeed = 2.75f;
            }
            if (character.anim.animName == "subduedie")
            {
                hbSpeed = 3.5f;
            }
            // A wrap (old value greater than new) plays the main beat once per cycle, and crossing
            // 0.32 plays the second sound. Low-HP variants start below 35% and 30% of max HP
            // respectively.
            float hbOldHbeat = heartbeat;
            heartbeat += frameTime * hbSpeed;
            if (heartbeat > 1.0f)
            {
                heartbeat -= 1.0f;
            }
            if (hasHeart)
            {
                if (hbOldHbeat > heartbeat)
                {
                    if (character.hp > (hMaxHp * 0.35f))
                    {
                        Sound.PlaySnd(Sound.sfxIdx, "hbeat", character.loc, false, -1);
                    }
                    else
                    {
                        Sound.PlaySnd(Sound.sfxIdx, "hlbeat", character.loc, false, -1);
                    }
                }
                if ((hbOldHbeat < 0.32f) && (heartbeat >= 0.32f))
                {
                    if (character.hp > (hMaxHp * 0.3f))
                    {
                        Sound.PlaySnd(Sound.sfxIdx, "hbwub", character.loc, false, -1);
                    }
                    else
                    {
                        Sound.PlaySnd(Sound.sfxIdx, "hlbwub", character.loc, false, -1);
                    }
                }
            }

            mageParticles.UpdateBaseParticles(oldDrawFrame, drawFrame, character, mageDef); 
            mageParticles.UpdateHintEffects(character, mageDef, frame, frameStart, frameTime);

            //  If the host is up, the host kicks off the spawn loop and "pursues us"?!
            if (NetworkMgr.Instance.IsHost())
            {
                //  Ambush Summon update
                if (ambushSummon)
                {
                    ambushSummonFrame -= frameTime;
                    // Also held back in the final cycle and while gameSession.missionState is 3.
                    // The countdown keeps running, so the ambush fires on the first frame those
                    // conditions clear.
                    if (ambushSummonFrame <= 0.0f && cycle < totalCycles && GameSessionMgr.gameSession.missionState != 3)
                    {
                        SetPhase(MAGE_PHASE_AMBUSH_SUMMON_WARP);
                        ambushSummonFrame = Rand.GetRandomFloat(100.0f, 500.0f);  //  Between 100 and 500 seconds
                    }
                }
                if (ambushRage)
                {
                    ambushRageFrame -= frameTime;
                    if (ambushRageFrame <= 0.0f && cycle < totalCycles && GameSessionMgr.gameSession.missionState != 3)
                    {
                        SetPhase(MAGE_PHASE_AMBUSH_RAGE_WARP);
                        ambushRageFrame = Rand.GetRandomFloat(100.0f, 500.0f);
                    }
                    // Only counted while the rage phase is actually active; the countdown start
                    // value is set elsewhere.
                    if (phase == MAGE_PHASE_AMBUSH_RAGE)
                    {
                        ambushRageActiveFrame -= frameTime;
                        if (ambushRageActiveFrame < 0.0f)
                        {
                            SetPhase(MAGE_PHASE_AMBUSH_RAGE_FLEE);
                        }
                    }
                }

                //  Test summon code for warping summons
                if (phase == MAGE_PHASE_WAITING || phase == MAGE_PHASE_SUMMON || phase == MAGE_PHASE_FLEE)
                {
                    pursueWarpTimer = Rand.GetRandomFloat(-10.0f, 0.0f);
                }
                else
                {
                    pursueWarpTimer += frameTime;
                }

                //  Summoning code for summons loop
                if (phase == Mage.MAGE_PHASE_BATTLE)
                {
                    // Only once the summon burst has finished are character slots 7 to 314 counted
                    // for minions of this mage; dying minions still count here. With none left,
                    // the second summon round starts.
                    if (summonFrame <= 0.0f)
                    {
                        int numActiveMinions = 0;
                        for (int j = 7; j < 315; j++)
                        {
                            if (CharMgr.character[j].exists && CharMgr.character[j].minionParentIdx == character.ID)  //  Belongs to this mage
                            {
                                ++numActiveMinions;
                            }
                        }

                        if (numActiveMinions <= 0)
                        {
                            //  Then summon them another round ;D
                            SetPhase(Mage.MAGE_PHASE_SUMMON_2);
                        }
                    }
                }

                //  Summon "heartbeat", one summon per 1/1.5 of a second
                if (summonFrame > 0.0f)
                {
                    // Trace from Summon's 1.5: the step starts at int(2.25) = 2 and falls to 1
                    // when summonFrame drops below 1.333 (SummonNext fires with summonFrame still
                    // above 1, so special or elite is possible), then to 0 below 0.667 (minions
                    // only). That makes at most two calls per burst. A special or elite summon
                    // zeroes summonFrame and ends the burst early.
                    float oldSummonFrame = summonFrame;
                    summonFrame -= frameTime;
                    float oldStep = oldSummonFrame * 1.5f;
                    if ((int)oldStep != (int)(summonFrame * 1.5f) && NetworkMgr.Instance.IsHost())
                    {
                        //  Do summon thing - does random amount of delay
                        SummonNext(Rand.GetRandomFloat(0.0f, 0.2f));
                    }
                }

                //  When a mage's cycle damage reaches max, warp-kill all his summons
                if ((cycle < totalCycles) && phase != MAGE_PHASE_AMBUSH_RAGE && phase != MAGE_PHASE_FLEE && (cycleDamage > cycleMaxDamage))
                {
                    for (int i = 0; i < CharMgr.character.Length; i++)
                    {
                        if (CharMgr.character[i].exists && CharMgr.character[i].minionParentIdx == character.ID)
                        {
                            CharMgr.character[i].removeIfNotVis = true;
                        }
                    }
                    SetPhase(MAGE_PHASE_FLEE);
                }
            }
        }

        /// <summary>
        /// Must run after Activate, which resets hasCustomPath and totalCycles. Example: 5 path
        /// nodes give 4 cycles, and with 1000 HP each cycle allows 250 damage before the flee.
        /// </summary>
        internal void SetPath(Chronicler.missions.MissionTarget target)
        {
            if (target.HasCustomPath())
            {
                this.hasCustomPath = true;
                totalCycles = target.GetPathNodes() - 1;
                Character c = CharMgr.character[this.charIdx];
                float hp = MonsterCatalog.monsterDef[c.monsterIdx].gameMonster.GetMaxHP(c);
                cycleMaxDamage = hp / totalCycles;
            }
        }

        /// <summary>
        /// Indexes above totalCycles are clamped to it, so Warp's cycle + 1 on the final cycle
        /// reads the last node. Without an active mission, a valid target or that node, it returns
        /// (-1, -1).
        /// </summary>
        internal Vector2 GetPathNode(int i)
        {
            if (i > totalCycles)
            {
                i = totalCycles;
            }
            if (i <= totalCycles)
            {
                if (GameSessionMgr.gameSession.activeMission > -1 && GameSessionMgr.gameSession.activeMission < Chronicler.missions.MissionCatalog.mission.Count)
                {
                    Chronicler.missions.Mission mission = Chronicler.missions.MissionCatalog.mission[GameSessionMgr.gameSession.activeMission];
                    if (missionTargetIdx > -1 && missionTargetIdx < mission.target.Count)
                    {
                        Chronicler.missions.MissionTarget target = mission.target[missionTargetIdx];
                        if (target.customPath.Count > i)
                        {
                            return target.customPath[i];
                        }
                    }
                }
            }
            return new Vector2(-1.0f, -1.0f);
        }

        /// <summary>
        /// Resets every per-spawn field so a reused slot starts clean, then lists this mage's
        /// summons: every summon-type definition whose string in field 44 equals the mage's name.
        /// </summary>
        public void Activate(int charIdx)
        {
            this.charIdx = charIdx;
            Character character = CharMgr.character[this.charIdx];
            MonsterDef mageDef = MonsterCatalog.monsterDef[character.monsterIdx];
            this.optional = false;
            this.missionInvisible = false;
            this.aggressive = false;
            this.ambushSummon = false;  //  Off by default
            this.ambushRage = false;    //  Off by default
            this.hasCustomPath = false;
            this.eyeSeeker = false;
            this.heartSeeker = false;

            this.hittingWall = false;       //  Wow phat difference between these two vars
            this.hittingWallFrame = 0.0f;

            this.ambushRageActiveFrame = 0.0f;

            SetPhase(MAGE_PHASE_WAITING);
            summonFrame = 0.0f;

            minion.Clear();
            eliteMinion.Clear();
            specialMinion.Clear();

            for (int i = 0; i < MonsterCatalog.monsterDef.Count; i++)
            {
                MonsterDef summon = MonsterCatalog.monsterDef[i];
                if (summon.type == Bestiary.monsters.MonsterType.summon && summon.monsterField[44].strData == mageDef.name)
                {
                    // The elite flag is checked first, so a definition flagged both elite and
                    // special is listed only as elite.
                    if (summon.flags.Contains(Bestiary.monsters.MonsterDefFlag.elite))
                    {
                        this.eliteMinion.Add(summon.name);
                    }
                    else if (summon.flags.Contains(Bestiary.monsters.MonsterDefFlag.special))
                    {
                        this.specialMinion.Add(summon.name);
                    }
                    else
                    {
                        this.minion.Add(summon.name);
                    }
                }
            }

            //  BALANCE: Pools for trash minions, special minions, and elite minions
            pool[POOL_MINION] = 20;
            pool[POOL_SPECIAL] = 8;
            pool[POOL_ELITE] = 4;

            // Records the starting counts; nothing in this class reads poolMax afterwards.
            for (int i = 0; i < TOTAL_POOLS; i++)
            {
                poolMax[i] = pool[i];
            }

            float maxHp = mageDef.gameMonster.GetMaxHP(character);
            // Example: 1000 max HP allows 250 damage per cycle across the 4 default cycles.
            cycleMaxDamage = maxHp / (float)4;                    //  BALANCE
            cycleDamage = 0.0f;
            skippedDamage = 0.0f;
            frame = 0.0f;
            exists = true;
            hasHeart = true;
            cycle = 0;
            totalCycles = 4;
            cycleWarps = 0;
            totalDamage = 0.0f;
            monsterHP = maxHp;

            // A hazewraith element mage skips all cycles and starts as a boss in its final battle
            // phase.
            if (mageDef.gameMonster.GetElem(character) == ProjectMage.particles.particles.magic.Magic.ELEM_HAZEWRAITH)
            {
                cycle = totalCycles;
                SetPhase(MAGE_PHASE_BATTLE_2);
                character.boss = true;
            }

            runeSet.inFrame = 0.0f;
        }

        /// <summary>
        /// Moves to the next cycle: resets the AI job, returns to WAITING, caps poise, clears the
        /// per-cycle counters and raises HP to at least half of max. On reaching the final cycle
        /// the host then lowers HP to half (gauntlet) or a quarter (otherwise). Max 1000 at 300 HP
        /// is raised to 500, then cut to 250 outside a gauntlet.
        /// </summary>
        internal void NextCycle()
        {
            Character character = (Character)CharMgr.character[this.charIdx];
            character.charAI.job.InitJob(0);
            SetPhase(MAGE_PHASE_WAITING);      //  Wait for further instructions

            MonsterDef mageDef = MonsterCatalog.monsterDef[character.monsterIdx];
            float maxPoise = mageDef.gameMonster.GetMaxPoise(character);
            if (character.poise > maxPoise)
            {
                character.poise = maxPoise;
            }

            cycleDamage = 0.0f;

            cycleWarps = 0;

            ++cycle;

            float maxHP = mageDef.gameMonster.GetMaxHP(character);
            if (character.hp < (maxHP / 2.0f))
            {
                character.hp = maxHP / 2.0f;
            }

            if (cycle >= totalCycles && NetworkMgr.Instance.IsHost())
            {
                bool tiny = false;
                if (ProjectMage.gamestate.arenastate.GauntletMgr.IsActive)
                {
                    tiny = true;
                }
                if (tiny)
                {
                    if (character.hp >= (maxHP / 2.0f))
                    {
                        character.hp = maxHP / 2.0f;
                    }
                }
                else
                {
                    if (character.hp >= (maxHP / 4.0f))
                    {
                        character.hp = maxHP / 4.0f;
                    }
                }

                // If an arena accepts the character it becomes a boss, and peers are told through
                // a network event.
                int arenaIdx = GameSessionMgr.gameSession.mapMgr.arenas.GetAddCharToArenaIdx(character);
                //  Trigger arena spawn if this guy belongs to one
                if (arenaIdx > -1)
                {
                    character.boss = true;
                    NetworkEvents.OnAddCharToArena(character.ID, arenaIdx);
                }
            }
        }

        //  Returns true if we have any beam buffers roiling about our scrotum
        private bool AreBeamBuffers()
        {
            Character character = CharMgr.character[this.charIdx];

            for (int i = 0; i < CharMgr.activeChars.total; i++)
            {
                int idx = CharMgr.activeChars.list[i];
                Character c = CharMgr.character[idx];
                if (c.minionParentIdx == character.ID && MonsterCatalog.monsterDef[c.monsterIdx].gameMonster.beamBuff)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Picks the pool, then a random name from the matching list, then spawns it. Only the
        /// first beat of a burst (summonFrame &gt; 1) can roll special (45%, cycle 1 on) or elite
        /// (45%, cycle 2 on). The elite roll comes second, so it wins when both pass.
        /// </summary>
        public void SummonNext(float delay)
        {
            bool specialSummon = summonFrame > 1.0f;    //  Do a special summon, this is a subsequent summon

            Character character = (Character)CharMgr.character[this.charIdx];

            int poolIdx = 0;

            if (specialSummon)
            {
                //  No Specials until cycle 1, no Elites until cycle 2
                if (cycle > 0 && Rand.CoinToss(0.45f) && pool[POOL_SPECIAL] > 0)
                {
                    poolIdx = POOL_SPECIAL;
                }
                if (cycle > 1 && Rand.CoinToss(0.45f) && pool[POOL_ELITE] > 0)
                {
                    poolIdx = POOL_ELITE;
                }
            }

            bool summonOk = false;
            // Walks upward from the chosen pool to the first one with stock; if all three are
            // empty, summonOk stays false and nothing spawns.
            for (int tCount = 0; tCount < TOTAL_POOLS; tCount++)
            {
                if (pool[poolIdx] <= 0)
                {
                    poolIdx++;
                }
                else
                {
                    summonOk = true;
                    break;
                }
            }

            //  Do the summon
            if (summonOk && poolIdx < pool.Length)
            {
                pool[(poolIdx < pool.Length ? poolIdx : 0)]--;
                if (poolIdx >= pool.Length)
                {
                    poolIdx = 0;
                }

                string summon = null;
                if (poolIdx == POOL_MINION && minion.Count > 0)
                {
                    summon = minion.ElementAt<string>(Rand.GetRandomInt(0, minion.Count));
                }
                if (poolIdx == POOL_SPECIAL && specialMinion.Count > 0)
                {
                    summon = specialMinion.ElementAt<string>(Rand.GetRandomInt(0, specialMinion.Count));
                }
                if (poolIdx == POOL_ELITE && eliteMinion.Count > 0)
                {
                    summon = eliteMinion.ElementAt<string>(Rand.GetRandomInt(0, eliteMinion.Count));
                }

                // On a 15% roll, or always in the final cycle, a seeker replaces the chosen name
                // unless one of this mage's beam buffers is still out. It is treated as elite so
                // it ends the burst. The pool charged above is still the one originally picked.
                if (heartSeeker)
                {
                    if (Rand.CoinToss(0.15f) || cycle >= totalCycles)
                    {
                        if (!AreBeamBuffers())
                        {
                            summon = "heartseeker";
                            poolIdx = POOL_ELITE;
                        }
                    }
                }
                if (eyeSeeker)
                {
                    if (Rand.CoinToss(0.15f) || cycle >= totalCycles)
                    {
                        if (!AreBeamBuffers())
                        {
                            summon = "eyeseeker";
                            poolIdx = POOL_ELITE;
                        }
                    }
                }

                if (summon != null)
                {
                    // A negative index means the spawn failed, and then nothing else happens.
                    int summonIdx = CharMgr.AddCharacter(character.loc, character.face, summon);

                    if (summonIdx > -1)
                    {
                        Character summoned = CharMgr.character[summonIdx];
                        summoned.minionParentIdx = character.ID;		//  So we can evaluate them by minions next round
                        summoned.upTier = character.upTier;

                        summoned.hp = MonsterCatalog.monsterDef[summoned.monsterIdx].gameMonster.GetMaxHP(summoned);

                        // A mage with a target places the minion on the target instead of beside
                        // itself.
                        if (character.charAI.targetIdx > -1)
                        {
                            Character targ = CharMgr.character[character.charAI.targetIdx];
                            summoned.loc = targ.loc;
                        }
                        // The random 0–0.2 delay from Update staggers the warp-in, and the same
                        // delay is sent with the spawn event so peers match it.
                        summoned.warp.SetWarpIn(2.0f, summoned.loc, delay, 2, false);
                        summoned.anim.SetAnim("warpin", false, true);
                        summoned.upTier = character.upTier;

                        Sound.PlaySnd(Sound.sfxIdx, "summoned", summoned.loc, false, -1);
                        NetworkEvents.OnCharacterSpawn(summonIdx, true, delay);
                        // Ends the burst after any special or elite summon, so Update fires no
                        // further SummonNext calls for it.
                        if (poolIdx == POOL_SPECIAL || poolIdx == POOL_ELITE)
                        {
                            summonFrame = 0.0f;
                        }
                    }
                }
            }
        }

        internal void TestDraw()
        {
            //  So, I can test my mages for phase stuff :>
            if (charIdx > -1)
            {
                Vector2 loc = ScrollManager.GetScreenLoc(CharMgr.character[charIdx].loc + new Vector2(0f, -100f), 0);
                Text.DrawText(new StringBuilder(PhaseToString()), loc, Common.Color.White, 0.65f, 1);
                Text.DrawText(new StringBuilder(cycleDamage.ToString() + "/" + cycleMaxDamage.ToString()), loc + new Vector2(0f, 30f), Common.Color.White, 0.65f, 1);
                Text.DrawText(new StringBuilder("Cycle " + cycle.ToString() + "/" + totalCycles.ToString()), loc + new Vector2(0f, 60f), Common.Color.White, 0.65f, 1);
            }
        }

        /// <summary>
        /// Refuses FLEE while the character's warp is active. Entering either retreat phase starts
        /// AI job 4, rolls a 5–10 retreat timer and clears the wall timer. Every other phase zeroes
        /// retreatFrame, so leaving a retreat cancels its countdown.
        /// </summary>
        internal void SetPhase(int newPhase)
        {
            //  Avoid dumb cases by checking for woo-making phase change before flee
            if (charIdx > -1)
            {
                Character character = CharMgr.character[charIdx];
                if (newPhase == MAGE_PHASE_FLEE && character.warp.active)
                {
                    return;
                }
            }
            if (newPhase == MAGE_PHASE_SUMMON_RETREAT || newPhase == MAGE_PHASE_SUMMON_2_RETREAT)
            {
                if (charIdx > -1)
                {
                    CharMgr.character[charIdx].charAI.job.InitJob(4);
                }
                retreatFrame = Rand.GetRandomFloat(5.0f, 10.0f);
                hittingWallFrame = 0.0f;
            }
            else
            {
                retreatFrame = 0.0f;
            }

            phase = newPhase;
        }

        /// <summary>
        /// Label only for TestDraw. MAGE_PHASE_AMBUSH_SUMMON and MAGE_PHASE_SUMMON both show
        /// "Summon".
        /// </summary>
        private string PhaseToString()
        {
            switch (phase)
            {
                case MAGE_PHASE_AMBUSH_RAGE:
                    return "Ambush Rage";
                case MAGE_PHASE_AMBUSH_RAGE_FLEE:
                    return "Ambush Rage Flee";
                case MAGE_PHASE_AMBUSH_RAGE_WARP:
                    return "Ambush Rage Warp";
                case MAGE_PHASE_AMBUSH_SUMMON:
                    return "Summon";
                case MAGE_PHASE_AMBUSH_SUMMON_FLEE:
                    return "Summon Flee";
                case MAGE_PHASE_AMBUSH_SUMMON_WARP:
                    return "Summon Warp";
                case MAGE_PHASE_BATTLE:
                    return "Battle";
                case MAGE_PHASE_BATTLE_2:
                    return "Battle 2";
                case MAGE_PHASE_FLEE:
                    return "Flee";
                case MAGE_PHASE_BOSS_SUMMON:
                    return "Boss Summon";
                case MAGE_PHASE_SUMMON:
                    return "Summon";
                case MAGE_PHASE_SUMMON_2:
                    return "Summon 2";
                case MAGE_PHASE_SUMMON_2_RETREAT:
                    return "Summon 2 Retreat";
                case MAGE_PHASE_SUMMON_RETREAT:
                    return "Summon Retreat";
                case MAGE_PHASE_WAITING:
                    return "Waiting";
                default:
                    return "Unknown Phase";
            }
        }

        /// <summary>
        /// Starts a 1.5-unit summon burst and then picks the phase. Example with cycleMaxDamage
        /// 250: cycleDamage 100 retreats, while 250 or more goes straight into battle. Any phase
        /// without a case (ambush warps, retreats, battles) is forced to BATTLE.
        /// </summary>
        internal void Summon()
        {
            summonFrame = 1.5f;     //  HARD CONSTANT: Waits 1.5 seconds after initial summon
            switch (phase)
            {
                //  Addl. special cases for starting in Battle, say in a Boss Summon type situation
                case MAGE_PHASE_BOSS_SUMMON:
                    SetPhase(MAGE_PHASE_BATTLE);
                    break;
                case MAGE_PHASE_WAITING:
                case MAGE_PHASE_SUMMON:
                    if (cycleDamage < cycleMaxDamage)
                    {
                        SetPhase(MAGE_PHASE_SUMMON_RETREAT);
                    }
                    else
                    {
                        SetPhase(MAGE_PHASE_BATTLE);
                    }
                    break;
                case MAGE_PHASE_SUMMON_2:
                    if (cycleDamage < cycleMaxDamage)
                    {
                        SetPhase(MAGE_PHASE_SUMMON_2_RETREAT);
                    }
                    else
                    {
                        SetPhase(MAGE_PHASE_BATTLE_2);
                    }
                    break;
                case MAGE_PHASE_AMBUSH_SUMMON:
                    SetPhase(MAGE_PHASE_AMBUSH_SUMMON_FLEE);
                    break;
                case MAGE_PHASE_FLEE:
                    //  Case if somehow a summon call gets in while we're fleeing... don't do anything
                    //  This prevents players in LIVE play from abusing self-summoned mobs to make a mage never summon
                    break;
                default:
                    SetPhase(MAGE_PHASE_BATTLE);
                    break;
            }
        }

        /// <summary>
        /// Finds a retreat spot by walking away from the screen center along the ground. The flag
        /// is true when the character is on the right half of the screen, and the walk then steps
        /// toward +X. The distance is 600–1000 units, which is 9 to 15 tiles of 64. It stops at the
        /// last good tile before a drop of more than 64 or a collision, and returns the current
        /// location if that already collides.
        /// </summary>
        internal Vector2 GetRetreatWarpVec(Character c, MonsterDef mDef)
        {
            bool leftSide = ScrollManager.GetScreenLoc(c.loc, 0).X > ScrollManager.screenSize.X / 2f;

            int xTiles = (int)(Rand.GetRandomFloat(600f, 1000f) / 64f);

            //  Default warp dest is right where he is
            Vector2 warpDest = c.loc;
            Vector2 tryDest = c.loc;

            //  If we're hitting the ground, branch out, otherwise return current location ;U
            if (CharCols.CheckLargeCollision(warpDest, c, mDef, leftSide, !leftSide))
            {
                return warpDest;
            }

            for (int i = 0; i < xTiles; i++)
            {
                warpDest = tryDest;
                tryDest.X += 64f * (leftSide ? 1f : -1f);		//  Go in the left or right dir at the edge of the screen
                // The ground probe starts 32 above the candidate so a small step up is found
                // instead of passing under it.
                tryDest.Y = CharCols.GetGround(tryDest + new Vector2(0f, -32f));		//  Find ground at new spot, so we don't leap into the void

                //  If we're on another plane, too large of a chasm, or hitting something, stop
                if (((tryDest.Y > (warpDest.Y + 64.0f)) || (CharCols.CheckLargeCollision(tryDest, c, mDef, leftSide, !leftSide))))
                {
                    return warpDest;
                }
            }

            return tryDest;
        }

        /// <summary>
        /// Prefers a wretch-type definition whose field 1 string equals the mage's name. Otherwise
        /// it uses the active mission target's altMonster when that is set, and otherwise "wretch".
        /// </summary>
        public string GetWretchMonsterName(MonsterDef mageDef)
        {
            //  Hard Code: Don't have time to write file support for wretch mods :U
            for (int i = 0; i < MonsterCatalog.monsterDef.Count; i++)
            {
                MonsterDef mWretch = MonsterCatalog.monsterDef[i];
                if (mWretch.type == MonsterType.wretch && mWretch.monsterField[1].strData == mageDef.name)
                {
                    return mWretch.name;
                }
            }

            if (GameSessionMgr.gameSession.activeMission > -1 && GameSessionMgr.gameSession.activeMission < Chronicler.missions.MissionCatalog.mission.Count)
            {
                Chronicler.missions.Mission mission = Chronicler.missions.MissionCatalog.mission[GameSessionMgr.gameSession.activeMission];
                if (missionTargetIdx > -1 && missionTargetIdx < mission.target.Count)
                {
                    if (mission.target[missionTargetIdx].altMonster == "")
                    {
                        return "wretch";
                    }
                    else
                    {
                        return mission.target[missionTargetIdx].altMonster;
                    }
                }
            }

            return "wretch";
        }

        /// <summary>
        /// Sets c.warp.warpDest for the current phase and re-rolls pursueWarpTimer. Ambush warps go
        /// next to a random player, and retreats use GetRetreatWarpVec with a new target. Fleeing
        /// follows the custom path or a mission-driven zone search. Other phases leave the
        /// destination unchanged.
        /// </summary>
        internal void Warp(Character c, MonsterDef mDef)
        {
            pursueWarpTimer = Rand.GetRandomFloat(-10.0f, 0.0f);
            if (phase == Mage.MAGE_PHASE_AMBUSH_SUMMON_WARP || phase == Mage.MAGE_PHASE_AMBUSH_RAGE_WARP)
            {
                int targetIdx = PlayerMgr.GetRandomActivePlayerCharacterTarg(c.boss);
                if (targetIdx > -1)
                {
                    c.warp.warpDest = c.warp.GetWarpVec(CharMgr.character[targetIdx].loc, 1);
                    c.charAI.targetIdx = targetIdx;
                }
            }
            else if (phase == Mage.MAGE_PHASE_SUMMON_RETREAT || phase == Mage.MAGE_PHASE_SUMMON_2_RETREAT)
            {
                c.warp.warpDest = GetRetreatWarpVec(c, mDef);
                c.charAI.targetIdx = PlayerMgr.GetRandomActivePlayerCharacterTarg(c.boss);
            }
            else if (phase == Mage.MAGE_PHASE_FLEE || phase == Mage.MAGE_PHASE_AMBUSH_SUMMON_FLEE || phase == Mage.MAGE_PHASE_AMBUSH_RAGE_FLEE)
            {
                int zoneActualDest = -1;
                Vector2 customPath = c.loc;

                //  Adjust warp target for mission spawns
                if (GameSessionMgr.gameSession.activeMission > -1 && GameSessionMgr.gameSession.activeMission < Chronicler.missions.MissionCatalog.mission.Count)
                {
                    Chronicler.missions.Mission mission = Chronicler.missions.MissionCatalog.mission[GameSessionMgr.gameSession.activeMission];

                    //  Indep. zones override the mission zones
                    if (hasCustomPath)
                    {
                        customPath = GetPathNode(cycle + 1);

                        if (missionTargetIdx > -1 && missionTargetIdx < mission.target.Count)
                        {
                            Chronicler.missions.MissionTarget target = mission.target[missionTargetIdx];
                            int missionType = (mission.GetMissionType());

                            // For the flee-slide lair flags, when the next node lies inside an
                            // arena (for mission type 0 only a boss arena), the nodes are walked
                            // back from totalCycles - 1 and the first one outside every arena is
                            // used. If every node is inside, node 0 is the result.
                            if ((missionType == 0 || missionType == 3)
                                && (target.targetFlags.Contains(TargetFlag.srSpawnTerFleeSlideLair) || target.targetFlags.Contains(TargetFlag.srSpawnAirFleeSlideLair)))
                            {
                                int arenaIdx = GameSessionMgr.gameSession.mapMgr.arenas.GetInArenaBounds(customPath);
                                if (arenaIdx > -1 && arenaIdx < GameSessionMgr.gameSession.mapMgr.arenas.arena.Count)
                                {
                                    bool inBossZone = true;
                                    if (missionType == 0 && !GameSessionMgr.gameSession.mapMgr.arenas.arena[arenaIdx].HasBoss())
                                    {
                                        inBossZone = false;
                                    }
                                    if (inBossZone && hasCustomPath)
                                    {
                                        for (int i = totalCycles - 1; i >= 0; i--)
                                        {
                                            customPath = GetPathNode(i);
                                            if (GameSessionMgr.gameSession.mapMgr.arenas.GetInArenaBounds(customPath) == -1)
                                            {
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // Snaps the chosen node onto the ground below it.
                        customPath.Y = CharCols.GetGround(customPath);
                    }
                    else
                    {
                        // Converts map units to world size at 64 × 48 per unit, so the flag
                        // adjustments act as fractions of the map.
                        Vector2 mapSize = new Vector2((float)GameSessionMgr.gameSession.mapMgr.map.xUnits * 64, (float)GameSessionMgr.gameSession.mapMgr.map.yUnits * 48);
                        Vector2 spawnAdjust = new Vector2();
                        Vector2 lairAdjust = new Vector2();

                        //  Test mission targ for safety issues here
                        if (missionTargetIdx > -1 && missionTargetIdx < mission.target.Count)
                        {
                            // Every target flag is folded in order, and each call receives the
                            // previous result.
                            foreach (int flag in mission.target[missionTargetIdx].targetFlags)
                            {
                                spawnAdjust = mageMgr.GetSpawnAdjustFromFlag(flag, spawnAdjust);
                                lairAdjust = mageMgr.GetLairAdjustFromFlag(flag, lairAdjust);

                            }
                        }

                        // Example: cycle 1 of 4 gives progress 0.5, so the aim lies halfway
                        // between the spawn and lair adjustments. On the last step progress caps
                        // at 1, and the zone argument drops from 2 to 1.
                        float progress = (float)(cycle + 1) / (float)totalCycles;
                        if (progress > 1.0f)
                        {
                            progress = 1.0f;
                        }

                        Vector2 actualAdjust = spawnAdjust + (lairAdjust - spawnAdjust) * progress;

                        int zoneDiff = 2;
                        if (progress >= 1.0f)
                        {
                            zoneDiff = 1;
                        }

                        zoneActualDest = mageMgr.FindClosestZoneOfN(mapSize * actualAdjust, zoneDiff, mageCurrentZone);
                    }
                }

                // Without a mission result, the search falls back to the current location with an
                // argument of 3.
                if (zoneActualDest < 0 && !hasCustomPath)
                {
                    zoneActualDest = mageMgr.FindClosestZoneOfN(c.loc, 3, mageCurrentZone);
                }

                if (hasCustomPath)
                {
                    c.warp.warpDest = customPath;
                }
                else if (zoneActualDest > -1)
                {
                    mageCurrentZone = zoneActualDest;
                    // Clamped so a zone list that changed size cannot be indexed past its end.
                    if (mageCurrentZone >= mageMgr.mageZones.Count)
                    {
                        mageCurrentZone = mageMgr.mageZones.Count - 1;
                    }
                    if (mageCurrentZone > -1 && mageCurrentZone < mageMgr.mageZones.Count)
                    {
                        c.warp.warpDest = mageMgr.mageZones[mageCurrentZone];
                    }
                }
                // Every flee warp also sets poise to 1000.
                c.poise = 1000f;
            }
        }

        /// <summary>
        /// The rune set maps the raw heartbeat phase to the alpha it uses for drawing.
        /// </summary>
        internal float GetHeartbeat()
        {
            return runeSet.GetHeartbeatAlpha(heartbeat);
        }
    }
}
