/*
 * Runs one frame of movement for a Character in each of its movement states: airborne, ladder,
 * leap, hover and grounded. Every method reads and writes the shared Character through field c,
 * including traj, loc, keys, anim and the update timers. The airborne and grounded paths move
 * through c.movement.Move and then shape traj with gravity, steering or friction. The grounded
 * path ends in CheckFalloff, which can switch the character to STATE_AIRBORNE or undo the step by
 * writing pLoc back into loc. The hover path skips Move and adds hoverTraj straight into loc.
 */
using System;
using Common;
using ProjectMage.gamestate;
using ProjectMage.map;
using ProjectMage.hud;
using ProjectMage.Monsters;
using Cyrira.character.def;
using Bestiary.monsters;
using Bestiary.monsters.types;
using ProjectMage.player;
using ProjectMage.character.buffs;

namespace ProjectMage.character
{
    public class CharUpdateState
    {
        /// <summary>
        /// Character that every method here reads and changes; it is set once, in the constructor.
        /// </summary>
        public Character c;
        /// <summary>
        /// Grapple helper bound to the same character. UpdateAirborneCharacter hands motion over to
        /// it while grappleFrame is positive.
        /// </summary>
        public CharGrapple grapple;

        public CharUpdateState(Character character)
        {
            c = character;

            grapple = new CharGrapple(character);
        }

        public void Update(float frameTime, CharDef charDef, MonsterDef monsterDef)
        {
        }

        /// <summary>
        /// Advances an airborne character by one frame: it ticks timers, applies the juggle pull or
        /// the grapple, moves by traj, then adds gravity and adjusts horizontal speed by animation.
        /// Gravity is added after Move, so this frame's move uses the trajectory from the start of
        /// the frame.
        /// </summary>
        public void UpdateAirborneCharacter(Vector2 pLoc, float frameTime, float speed, CharDef charDef, MonsterDef monsterDef)
        {
            GameMonster gm = monsterDef.gameMonster;

            // These countdowns are only decremented while the value is positive, so they can end
            // slightly below zero.
            if (c.update.dropFrame > 0)
                c.update.dropFrame -= frameTime;

            if (c.update.noladderFrame > 0)
                c.update.noladderFrame -= frameTime;

            if (c.update.airJuggleFrame > 0)
            {
                // The pull target sits 100 units beside airJuggleVec: face 1 gives (1 - 0.5) *
                // -200 = -100, and face 0 gives +100. Setting traj to ten times the gap closes it
                // quickly; for example, a 50-unit gap gives a traj of 500 per second.
                Vector2 destLoc = c.update.airJuggleVec + new Vector2((c.face - 0.5f) * -200f, 0);
                c.traj = (destLoc - c.loc) * 10f;
            }

            // An airborne character stands on no platform, so the index is cleared every frame.
            c.platform = -1;

            if (c.update.grappleFrame > 0)
            {
                grapple.UpdateGrapple(frameTime);
            }
            else if (c.floating && (c.playerIdx <= -1 || c.anim.wallJumpFrame <= 0))
            {
                // A floating character's downward and horizontal speeds are capped at 10, and
                // upward speed (negative Y) is not limited. For players the cap only applies once
                // wallJumpFrame has run out.
                if (c.traj.Y > 10f)
                    c.traj.Y = 10f;

                if (c.traj.X > 10f)
                    c.traj.X = 10f;

                if (c.traj.X < -10f)
                    c.traj.X = -10f;
            }

            if (c.update.grappleFrame <= 0 && c.playerIdx > -1 && c.GetPlayer().isLocal)
            {
                Vector2 grappleLoc = new Vector2();
                int idx = -1;

                GameSessionMgr.gameSession.mapMgr.entityMgr.grapples.GetGrapple(c, ref grappleLoc, ref idx);
            }

            // During the ladderupon animation, traj does not move the character at all this frame.
            if (c.anim.animName != "ladderupon")
                c.movement.Move(pLoc, c.traj * frameTime);

            // Gravity adds 2500 per second to the downward speed, which is 40 per frame at a
            // frameTime of 0.016. It takes effect in the next frame's Move.
            c.traj.Y += frameTime * 2500;

            if (c.leap.active)
            {
                c.leap.Update(frameTime);
            }

            // Animation decides how horizontal speed is handled: the listed animations keep traj.X
            // unchanged, bounce decays it, and all others steer it.
            switch (c.anim.animName)
            {
                case "jhit":
                case "jmid":
                case "jfall":
                case "jlift":
                case "jspin":
                case "dart":
                case "spinatk":
                case "blockflyabs":
                case "gibcap":
                case "gibbed":
                case "jstagger":
                case "leap":
                case "lledge":
                case "ledge":
                case "ledgeup":
                case "wall":
                case "walljump":
                case "riderpitch":
                case "boundpitch":
                    break;
                case "bounce":
                    // Bounce eases traj.X toward zero at 800 per second from either side, clamped
                    // so it never crosses zero.
                    if (c.traj.X > 0)
                    {
                        c.traj.X -= frameTime * 800f;
                        if (c.traj.X < 0)
                        {
                            c.traj.X = 0;
                        }
                    }

                    if (c.traj.X < 0)
                    {
                        c.traj.X += frameTime * 800f;
                        if (c.traj.X > 0)
                        {
                            c.traj.X = 0;
                        }
                    }
                    break;
                default:
                    {
                        // The target speed is halved when GetIdleFlying is false. Steering moves
                        // traj.X toward -sped or +sped at 1500 per second and stops at that value.
                        // A speed already past the target is left alone (for example -800 with
                        // sped 400), so existing momentum is kept. Left input or a negative
                        // grappleMomentum wins over right.
                        float sped = speed;

                        // Flying characters experience drag
                        if (!gm.GetIdleFlying(c))
                            sped *= 0.5f;

                        // Ping-pong the traj.x toward the run speed
                        if (c.keys.keyLeftRun || c.update.grappleMomentum < 0)
                        {
                            if (c.traj.X > -sped)
                            {
                                c.traj.X -= frameTime * 1500f;
                                if (c.traj.X < -sped)
                                {
                                    c.traj.X = -sped;
                                }
                            }
                        }
                        else if (c.keys.keyRightRun || c.update.grappleMomentum > 0)
                        {
                            if (c.traj.X < sped)
                            {
                                c.traj.X += frameTime * 1500f;
                                if (c.traj.X > sped)
                                {
                                    c.traj.X = sped;
                                }
                            }
                        }
                        else if (monsterDef.type == 0)
                        {
                            if (c.traj.X > 0)
                            {
                                c.traj.X -= frameTime * 1500f;
                                if (c.traj.X < 0)
                                {
                                    c.traj.X = 0;
                                }
                            }

                            if (c.traj.X < 0)
                            {
                                c.traj.X += frameTime * 1500f;
                                if (c.traj.X > 0)
                                {
                                    c.traj.X = 0;
                                }
                            }
                        }

                        break;
                    }
            }
        }

        internal void UpdateLadderCharacter(float frameTime)
        {
            // Ladder height counts as grounded height, so lastGroundedY follows the character
            // before the ladder helper moves it.
            c.update.lastGroundedY = c.loc.Y;

            c.ladder.Update(frameTime);
        }

        internal void UpdateLeapingCharacter(float frameTime)
        {
            c.leap.Update(frameTime);
        }

        /// <summary>
        /// Moves a hovering character by easing hoverTraj toward a target chosen by its AI job,
        /// then adding hoverTraj * frameTime to loc without going through Move. Facing is read from
        /// the previous frame's hoverTraj, before hoverTraj is recomputed.
        /// </summary>
        internal void UpdateHoverCharacter(Vector2 pLoc, float frameTime, CharDef charDef, MonsterDef mDef)
        {
            GameMonster gm = mDef.gameMonster;

            // When maskIdx is set, the easing below starts from zero each frame instead of from
            // the previous velocity.
            if (gm.maskIdx > -1)
                c.hoverTraj = new Vector2();

            if (c.anim.animName == "hoverdie")
            {
                // A dying hover character sinks at a fixed 50 units per second in +Y, the same
                // direction gravity pushes traj.
                c.hoverTraj = new Vector2(0, 50);
            }
            else
            {
                if (!(c.charAI.active && c.charAI.job.job == ai.CharAIJob.JOB_HOVER_FLYBY) && c.anim.animName == "hover")
                {
                    if (c.hoverTraj.X > 0) c.face = 1;
                    if (c.hoverTraj.X < 0) c.face = 0;
                }

                // Warping -- set hover loc to current loc
                if (c.warp.active)
                {
                    // Setting the target to loc makes the distance zero, so the slow-down branch
                    // below gives no movement and the character holds its position while warping.
                    c.hoverTarg = c.loc;
                }

                // Accelerate terminal hover toward point
                Vector2 dist = c.hoverTarg - c.loc;
                float distMag = dist.Length();

                if (c.charAI.active && c.charAI.job.job == ai.CharAIJob.JOB_HOVER_FLYBY)
                {
                    // jobProg counts up as jobFrame counts down from 8. For face 1, locLeft is
                    // 3000 units left of hoverTarg and 700 up, and locRight is 3000 units right;
                    // face 0 mirrors this. The flyby heads to locLeft while jobProg is below 2,
                    // sweeps to locRight until 6, then returns to hoverTarg. For example, jobFrame
                    // 3 gives jobProg 5, so the target is locRight.
                    float jobProg = 8f - c.charAI.job.jobFrame;
                    float prepTime = 2;
                    float aimTime = 6;

                    float jobAmplitude = 6000;
                    float jobHeight = 700;
                    Vector2 locLeft = c.hoverTarg + new Vector2((c.face - 0.5f) * -jobAmplitude, -jobHeight);
                    Vector2 locRight = c.hoverTarg + new Vector2((c.face - 0.5f) * jobAmplitude, -jobHeight);

                    if (jobProg < prepTime)
                    {
                        dist = locLeft - c.loc;
                        distMag = dist.Length();
                    }
                    else if (jobProg < aimTime)
                    {
                        dist = locRight - c.loc;
                        distMag = dist.Length();
                    }
                    else
                    {
                        dist = c.hoverTarg - c.loc;
                        distMag = dist.Length();
                    }
                }
                else if (c.charAI.active && c.boss && gm.hover && GameSessionMgr.gameSession.mapMgr.arenas.active > -1)
                {
                    // The arena limits apply only if this character's ID is in the active arena's
                    // boss list. loc is then clamped to the arena rect, inset by 10 units.
                    ProjectMage.map.arena.MapArena arena = GameSessionMgr.gameSession.mapMgr.arenas.arena[GameSessionMgr.gameSession.mapMgr.arenas.active];
                    if (arena.boss != null && arena.boss.Count > 0)
                    {
                        foreach (int bIdx in arena.boss)
                        {
                            if (bIdx == c.ID)
                            {
                                float padding = 10;

                                if (c.loc.X < arena.rect.X + padding)
                                    c.loc.X = arena.rect.X + padding;

                                if (c.loc.X > arena.rect.Right - padding)
                                    c.loc.X = arena.rect.Right - padding;

                                if (c.loc.Y < arena.rect.Y + padding)
                                    c.loc.Y = arena.rect.Y + padding;

                                if (c.loc.Y > arena.rect.Bottom - padding)
                                    c.loc.Y = arena.rect.Bottom - padding;

                                // During the top special job the boss faces the arena centre: face
                                // 0 when it is right of centre, otherwise face 1.
                                if (c.charAI.job.job == ai.CharAIJob.JOB_HOVER_TOP_SPECIAL)
                                {
                                    if (c.loc.X > arena.rect.Center.X)
                                        c.face = 0;
                                    else
                                        c.face = 1;
                                }
                                else if (c.charAI.job.job == ai.CharAIJob.JOB_HOVER_SIDE_STRONG && c.charAI.job.jobFrame > 1 && c.charAI.targetIdx > -1)
                                {
                                    // The side-strong job places hoverTarg attackRangeMax away
                                    // from the target, on the side toward the arena centre, and
                                    // turns the boss to face the target. This stops once jobFrame
                                    // drops to 1 or below.
                                    Character t = CharMgr.character[c.charAI.targetIdx];
                                    if (t.loc.X < arena.rect.Center.X)
                                        c.hoverTarg.X = t.loc.X + c.charAI.job.attackRangeMax;
                                    else
                                        c.hoverTarg.X = t.loc.X - c.charAI.job.attackRangeMax;

                                    if (t.loc.X > c.loc.X)
                                        c.face = 1;
                                    else
                                        c.face = 0;
                                }
                            }
                        }
                    }
                }

                // dist becomes a velocity of magnitude hoverSpeed toward the chosen target, while
                // distMag keeps the true distance for the slow-down test.
                dist.Normalize();
                dist *= gm.hoverSpeed;

                // Close to target -- slow down hover.
                float slowRad = gm.hoverSpeed * 0.5f;
                // Inside half of hoverSpeed, the velocity is set directly and scales linearly with
                // distance. For example, hoverSpeed 400 gives a slowRad of 200, and at distMag 50
                // the speed is 400 * 50 / 200 = 100.
                if (distMag < slowRad)
                {
                    dist *= (distMag / slowRad);
                    c.hoverTraj = dist;
                }
                else
                {
                    // Farther out, hoverTraj closes hoverAccel * frameTime of the gap each frame;
                    // for example, 2 * 0.016 gives 3.2 percent. The run keys are set to match the
                    // horizontal direction.
                    c.hoverTraj += (dist - c.hoverTraj) * gm.hoverAccel * frameTime;

                    if (c.hoverTraj.X > 0) c.keys.keyRightRun = true;
                    if (c.hoverTraj.X < 0) c.keys.keyLeftRun = true;
                }

                // These checks reset NaN components, such as can come from normalizing a
                // zero-length dist when the character sits exactly on its target, so that NaN does
                // not reach loc.
                if (float.IsNaN(c.hoverTraj.X)) c.hoverTraj.X = 0;
                if (float.IsNaN(c.hoverTraj.Y)) c.hoverTraj.Y = 0;
            }

            // This position update runs in every branch, including hoverdie.
            c.loc += c.hoverTraj * frameTime;
        }

        /// <summary>
        /// Runs one grounded frame. It records the ground position and returns early for switches
        /// and maskArms monsters. It turns down or up input on collision codes 8, 9, 1 and 5 into
        /// run keys, moves horizontally and applies friction, then CheckFalloff decides whether the
        /// character stays grounded.
        /// </summary>
        public void UpdateGroundedCharacter(Vector2 pLoc, float frameTime, CharDef charDef, MonsterDef monsterDef)
        {
            c.update.lastGroundedLoc = c.loc;
            c.update.lastGroundedY = c.loc.Y;

            if (c.playerIdx > -1)
                c.GetPlayer().stats.lastXPGroundVec = c.loc;

            // Switch monsters keep their recorded ground position but skip all movement and input
            // handling.
            if (monsterDef.type == MonsterCategory.TYPE_SWITCH)
                return;

            if(monsterDef.gameMonster.maskArms)
            {
                // A maskArms monster is pinned: facing is set to 0, its run keys are cleared, and
                // it is not moved.
                c.face = 0;

                c.keys.keyLeftRun = false;
                c.keys.keyRightRun = false;

                return;
            }
            
            // Set when down input near a code 1 or 5 cell forces a run toward a neighbouring 9 or
            // 8 cell. After the move, this flag nudges the character 2 units onto that cell.
            bool pushed = false;

            // Periodically check for special conditions
            if ((int)(GameSessionMgr.gameSession.mapMgr.map.delta * 15f) != (int)(GameSessionMgr.gameSession.mapMgr.map.pDelta * 15f)
                && CharCols.GetCol(c.loc + new Vector2(0, -12)) == 15)
            {
                // This runs only on frames where delta * 15 crosses a whole number (for example,
                // pDelta 0.06 and delta 0.07 give 0 and 1), and only when collision code 15 lies
                // 12 units above loc.
                c.buffs.SetBuff(CharBuffs.DEBUFF_POISONED, GameSessionMgr.gameSession.missionTierAdjustor.GetAttackAdjust(null), 60f, 0.5f);
            }

            int col;

            if (c.keys.keyDown)
            {
                // Down input becomes a forced run on codes 8 and 9, based on whether Y sits
                // exactly on the 48-unit grid. On code 8, off-grid runs left and on-grid runs
                // right; code 9 mirrors this. A forced run never overrides a key already held in
                // the opposite direction.
                col = CharCols.GetCol(c.loc);
                switch (col)
                {
                    case 8:
                        if ((c.loc.Y % 48) != 0)
                        {
                            if (!c.keys.keyRightRun && !c.keys.keyRightWalk)
                            {
                                c.keys.keyLeftRun = true;
                            }
                        }
                        else if ((c.loc.Y % 48) == 0 && (c.loc.Y - (int)c.loc.Y) == 0)
                        {
                            if (!c.keys.keyLeftRun && !c.keys.keyLeftWalk)
                            {
                                c.keys.keyRightRun = true;
                            }
                        }

                        break;
                    case 9:
                        if ((c.loc.Y % 48) != 0)
                        {
                            if (!c.keys.keyLeftRun && !c.keys.keyLeftWalk)
                            {
                                c.keys.keyRightRun = true;
                            }
                        }
                        else if ((c.loc.Y % 48) == 0 && (c.loc.Y - (int)c.loc.Y) == 0)
                        {
                            if (!c.keys.keyRightRun && !c.keys.keyRightWalk)
                            {
                                c.keys.keyLeftRun = true;
                            }
                        }
                        break;
                    case 1:
                    case 5:
                        // On codes 1 and 5, the cells 64 units to each side and 4 below are
                        // probed. The right probe runs first, and once it sets keyRightRun the
                        // left probe cannot fire, so right wins when both match.
                        col = CharCols.GetCol(c.loc + new Vector2(64, 4));
                        if (col == 9 && !c.keys.keyLeftRun && !c.keys.keyLeftWalk)
                        {
                            c.keys.keyRightRun = true;
                            pushed = true;
                        }
                        col = CharCols.GetCol(c.loc + new Vector2(-64, 4));
                        if (col == 8 && !c.keys.keyRightRun && !c.keys.keyRightWalk)
                        {
                            c.keys.keyLeftRun = true;
                            pushed = true;
                        }
                        break;
                    case 6:
                    case 7:
                        break;
                }
                // A forced run clears the walk key for the same direction, so only the run flag
                // stays set.
                if (c.keys.keyRightRun) c.keys.keyRightWalk = false;
                if (c.keys.keyLeftRun) c.keys.keyLeftWalk = false;
            }

            if (c.keys.keyParry)
            {
                if (monsterDef.gameMonster.GetIdleOrRunning(c) ||
                    monsterDef.gameMonster.IsAnimBlockAbs(c) ||
                    (c.playerIdx > -1 &&
                    (c.anim.animName == "land" ||
                     c.anim.animName == "sprint" ||
                     c.anim.animName == "sprintstart")))
                {
                    // A parry starts only from idle, running or blocking, or for players from the
                    // land or sprint animations. It also requires parryCooldown to have reached
                    // zero.
                    if (c.update.parryCooldown <= 0)
                        c.update.SetParry();
                }
            }

            // Leap towards pickups
            if (c.playerIdx > -1)
            {
                Player player = c.GetPlayer();

                bool leapTarget = false;
                Vector2 enticeLoc = new Vector2();
                if(player.pickupChaosGifxIdx > -1)
                {
                    leapTarget = true;
                    enticeLoc = GameSessionMgr.gameSession.chaosGiftMgr.chaosGift[player.pickupChaosGifxIdx].loc;
                }
                if (player.pickupMessageIdx > -1)
                {
                    leapTarget = true;
                    enticeLoc = GameSessionMgr.gameSession.messagePostMgr.messagePost[player.pickupMessageIdx].loc;
                }
                if (leapTarget)
                {
                    // Setting traj.X to the horizontal gap would cover it in one second; for
                    // example, 120 units away gives a traj.X of 120. When both indices are set,
                    // the message post overrides the chaos gift.
                    c.traj.X = enticeLoc.X - c.loc.X;
                }
            }

            // Ground characters fall off -- dropping the fly value
            c.floating = false;

            // Only horizontal motion is applied on the ground; vertical placement comes from
            // CheckFalloff.
            c.movement.Move(pLoc, new Vector2(c.traj.X * frameTime, 0));

            // Ground characters experience friction
            if (c.anim.friction)
                ApplyFriction(frameTime);

            if (pushed)
            {
                // After a forced run, landing on code 8 shifts the character 2 left and 2 down,
                // and code 9 shifts it 2 right and 2 down.
                col = CharCols.GetCol(c.loc);
                switch (col)
                {
                    case 8:
                        c.loc.X -= 2;
                        c.loc.Y += 2;
                        break;
                    case 9:
                        c.loc.X += 2;
                        c.loc.Y += 2;
                        break;
                }
            }

            // Test if off block
            CheckFalloff(pLoc, monsterDef);

            // If held up, run upwards
            if (c.keys.keyUp)
            {
                // Up input mirrors the down handling. On code 8 off the 48-unit grid the character
                // runs right, and on 9 it runs left. On 1 or 5, the cells 8 units above loc and 64
                // to each side are probed for codes 6 and 7.
                col = CharCols.GetCol(c.loc);
                switch (col)
                {
                    case 8:
                        if (((c.loc.Y - (int)(c.loc.Y / 48) * 48) != 0) && !c.keys.keyLeftRun)
                        {
                            c.keys.keyRightRun = true;
                        }
                        break;
                    case 9:
                        if (!c.keys.keyRightRun)
                        {
                            c.keys.keyLeftRun = true;
                        }
                        break;
                    case 1:
                    case 5:
                        col = CharCols.GetCol(c.loc + new Vector2(0, -8));
                        switch (col)
                        {
                            case 6:
                                if (!c.keys.keyRightRun && !c.keys.keyRightWalk)
                                {
                                    c.keys.keyLeftRun = true;
                                }
                                break;
                            case 7:
                                if (!c.keys.keyLeftRun && !c.keys.keyLeftWalk)
                                {
                                    c.keys.keyRightRun = true;
                                }
                                break;
                        }
                        col = CharCols.GetCol(c.loc + new Vector2(64, -8));
                        if (col == 6 && !c.keys.keyLeftRun && !c.keys.keyLeftWalk)
                        {
                            c.keys.keyRightRun = true;
                        }
                        col = CharCols.GetCol(c.loc + new Vector2(-64, -8));
                        if (col == 7 && !c.keys.keyRightRun && !c.keys.keyRightWalk)
                        {
                            c.keys.keyLeftRun = true;
                        }
                        break;
                    case 6:
                    case 7:
                        break;
                }
                if (c.keys.keyRightRun) c.keys.keyRightWalk = false;
                if (c.keys.keyLeftRun) c.keys.keyLeftWalk = false;
            }

            // Codes 100 to 1099 mark rotWood entities at index code - 100, so 105 is rotWood[5].
            // The creak plays only when standingFrame has reached zero or below. Each grounded
            // frame resets it to 0.925, so standing still does not replay the sound.
            int testLoc = CharCols.GetCol(c.loc + new Vector2(0, 4));
            if(testLoc >= 100 && testLoc < 1100)
            {
                if (GameSessionMgr.gameSession.mapMgr.entityMgr.rotWood[testLoc - 100].standingFrame <= 0)
                    ProjectMage.sfx.Sound.PlaySnd(ProjectMage.sfx.Sound.sfxIdx, "woodcreak", c.loc, false, -1);
                GameSessionMgr.gameSession.mapMgr.entityMgr.rotWood[testLoc - 100].standingFrame = 0.925f;
            }
        }

        /// <summary>
        /// Checks after a grounded move whether the character still has footing. Some ground codes
        /// snap Y to the ledge height; otherwise it probes below on both sides to find an edge.
        /// Over an edge, moving or rolling characters become airborne, and others are put back at
        /// pLoc.
        /// </summary>
        public void CheckFalloff(Vector2 pLoc, MonsterDef monsterDef)
        {
            GameMonster gm = monsterDef.gameMonster;
            int groundTest = CharCols.GetGroundCol(c);
            
            float wallStandDist = 30;

            switch (groundTest)
            {
                // Codes 2, 3, 6, 7, 8 and 9 snap Y onto the surface height from GetLedgeY and skip
                // the edge checks.
                case 2:
                case 3:
                case 6:
                case 7:
                    c.loc.Y = CharCols.GetLedgeY(pLoc, c.loc);
                    return;
                case 8:
                case 9:
                    c.loc.Y = CharCols.GetLedgeY(pLoc, c.loc);
                    return;
                default:
                    // Ground is probed 30 units below loc and 20 units to each side. The character
                    // counts as over an edge only when both probes find nothing.
                    bool noLeft = !CharCols.TestCol(c.loc + new Vector2(-20, wallStandDist), true);
                    bool noRight = !CharCols.TestCol(c.loc + new Vector2(20, wallStandDist), true);

                    if (noLeft && noRight)
                    {
                        if (gm.GetRunning(c) ||
                            c.anim.animName == "hit" ||
                            c.anim.animName == "lroll" ||
                            c.anim.animName == "roll" ||
                            c.anim.animName == "froll" ||
                            c.anim.animName == "mroll" ||
                            c.anim.animName == "sprint" ||
                            c.anim.animName == "sprintrun" ||
                            c.anim.animName == "stagger" ||
                            CharCols.GetCol(c.loc + new Vector2(0, wallStandDist)) == 21)
                        {
                            // Leaving the ground gives a small upward traj.Y of -10. Rolls keep
                            // their animation but cap horizontal speed at 500, hit switches to
                            // fhit, and any other animation switches to fly.
                            c.state = Character.STATE_AIRBORNE;
                            c.traj.Y = -10;

                            switch (c.anim.animName)
                            {
                                case "lroll":
                                case "roll":
                                case "mroll":
                                case "froll":
                                    if (c.traj.X > 500)
                                        c.traj.X = 500;
                                    if (c.traj.X < -500)
                                        c.traj.X = -500;
                                    break;
                                case "hit":
                                    c.anim.SetAnim("fhit", false);
                                    break;
                                default:
                                    c.anim.SetAnim("fly", false);
                                    break;
                            }

                            // A nonzero horizontal speed is raised to at least 200 in its own
                            // direction, so 50 becomes 200 and -150 becomes -200. Zero stays zero.
                            if (c.traj.X < 0 && c.traj.X > -200)
                                c.traj.X = -200;
                            if (c.traj.X > 0 && c.traj.X < 200)
                                c.traj.X = 200;
                        }
                        else
                        {
                            // Characters in any other animation are put back at pLoc, which
                            // cancels this frame's step off the edge.
                            c.loc = pLoc;
                        }
                    }

                    // Get close to block once landing
                    if (c.state == Character.STATE_GROUNDED)
                    {
                        // Wider probes at ±30 catch an edge on one side. For characters not
                        // running, rolling, staggering or sprinting, traj.X is pushed at least 100
                        // away from the empty side, and X is clamped near the solid block.
                        noLeft = !CharCols.TestCol(c.loc + new Vector2(-30, wallStandDist), true);
                        noRight = !CharCols.TestCol(c.loc + new Vector2(30, wallStandDist), true);
                        if (noLeft || noRight)
                        {
                            if (
                                    !gm.GetRunning(c)
                                 && c.anim.animName != "stagger"
                                 && c.anim.animName != "lroll"
                                 && c.anim.animName != "roll"
                                 && c.anim.animName != "mroll"
                                 && c.anim.animName != "froll"
                                 && c.anim.animName != "sprint"
                                )
                            {
                                if (noLeft)
                                {
                                    if (c.traj.X < 100)
                                    {
                                        c.traj.X = 100;
                                    }

                                    if(CharCols.TestCol(c.loc + new Vector2(30, wallStandDist), true))
                                    {
                                        // minLoc is the start of the 64-wide cell holding X + 30,
                                        // plus 20. For example, X = 100 gives (int)(130 / 64) * 64
                                        // + 20 = 148, so loc.X rises to 148.
                                        float minLoc = ((int)((c.loc.X + 30) / 64) * 64) + 20;
                                        if (c.loc.X < minLoc)
                                            c.loc.X = minLoc;
                                    }
                                }
                                // Recomputed because loc.X may have just been moved.
                                noRight = !CharCols.TestCol(c.loc + new Vector2(30, wallStandDist), true);
                                if (noRight)
                                {
                                    if (c.traj.X > -100)
                                    {
                                        c.traj.X = -100;
                                    }

                                    if (CharCols.TestCol(c.loc + new Vector2(-30, wallStandDist), true))
                                    {
                                        // Here minLoc caps X at one cell past the cell holding X -
                                        // 30, minus 20. For example, X = 200 gives ((int)(170 /
                                        // 64) + 1) * 64 - 20 = 172.
                                        float minLoc = (((int)((c.loc.X - 30) / 64) + 1) * 64) - 20;
                                        if (c.loc.X > minLoc)
                                            c.loc.X = minLoc;
                                    }
                                }
                            }
                        }
                    }

                    break;
            }

            
        }

        /// <summary>
        /// Reduces horizontal speed toward zero at 2000 per second without crossing zero. For
        /// example, a traj.X of 30 at frameTime 0.016 drops by 32 and is clamped to 0.
        /// </summary>
        public void ApplyFriction(float frameTime)
        {
            float friction = 2000f;
            // Ground characters experience friction
            if (c.traj.X > 0)
            {
                c.traj.X -= frameTime * friction;
                if (c.traj.X < 0)
                {
                    c.traj.X = 0;
                }
            }
            if (c.traj.X < 0)
            {
                c.traj.X += frameTime * friction;
                if (c.traj.X > 0)
                {
                    c.traj.X = 0;
                }
            }
        }
    }
}
