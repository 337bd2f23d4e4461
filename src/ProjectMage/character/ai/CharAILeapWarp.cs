/*
 * Decides when a character leaps or warps. A position snapshot taken once per second detects a
 * character that is idle or running yet barely moving; after about a second of that it starts a
 * leap toward the AI's target or presses warp. A boss sharing the active arena with a second boss
 * can also time a pincer leap to the far side of its target. ArenaLeap later turns the stored
 * landing point into a jump trajectory, and CharAI.Activate clears the leap timer through Reset.
 */
using Bestiary.monsters;
using Common;
using ProjectMage.map.arena;
using ProjectMage.gamestate;

namespace ProjectMage.character.ai
{
    public class CharAILeapWarp
    {
        private CharAI charAI;
        private static Rand Rand = new Rand();
        /// <summary>
        /// Time spent nearly stationary while idle or running; reset whenever the character moves
        /// too far or is doing something else.
        /// </summary>
        private float timeSinceLeap;

        /// <summary>
        /// Accumulates to 1 second; each time it wraps, pVec captures the current location as the
        /// reference for the stuck test.
        /// </summary>
        private float vecUpdate;
        private Vector2 pVec;

        /// <summary>
        /// Countdown between pincer leaps; pincerTarg holds the landing point chosen by the last
        /// one, which ArenaLeap reads.
        /// </summary>
        private float pincerLeapFrame;
        private Vector2 pincerTarg;

        public CharAILeapWarp(CharAI charAI)
        {
            this.charAI = charAI;
        }

        public void Reset()
        {
            this.timeSinceLeap = 0f;
        }
        /// <summary>
        /// Acts only for the active boss of the active arena, when that arena has at least two
        /// bosses, the partner exists and is not leaping, and this boss has a target. The countdown
        /// runs only while the partner stands on the X axis between this boss and the target.
        /// </summary>
        public bool GetArenaNeedPincerLeap(float frameTIme, MonsterDef monsterDef)
        {
            bool success = false;
            Character boss1 = charAI.character;
            if (boss1.boss) {
                int activeArena = GameSessionMgr.gameSession.mapMgr.arenas.active;
                if ( activeArena > -1 && GameSessionMgr.gameSession.mapMgr.arenas.IsActiveBoss(charAI.character)) {

                    MapArena arena = GameSessionMgr.gameSession.mapMgr.arenas.arena[activeArena];
                    if (arena.boss.Count > 1) {
                        int boss2 = -1;
                        if (arena.boss[0] == charAI.character.ID) {
                            boss2 = arena.boss[1];
                        } else { 
                            boss2 = arena.boss[0];
                        }
                        if (boss2 > -1) {
                            Character c2 = CharMgr.character[boss2];
                            if (c2.exists && !c2.leap.active && boss1.charAI.targetIdx > -1) {
                                bool betweenBosses = false;
                                Character targ = CharMgr.character[boss1.charAI.targetIdx];
                                // Betweenness is judged by X alone, in either direction: with the
                                // boss at 0 and the target at 600, a partner at 300 counts, one at
                                // 700 or -100 does not.
                                if (targ.loc.X > boss1.loc.X) {
                                    if (c2.loc.X > boss1.loc.X) {
                                        if (c2.loc.X <  targ.loc.X) {
                                            betweenBosses = true;
                                        }
                                    }
                                } else {
                                    if (c2.loc.X < boss1.loc.X) {
                                        if (c2.loc.X > targ.loc.X) {
                                            betweenBosses = true;
                                        }
                                    }
                                }
                                if (betweenBosses) {
                                    pincerLeapFrame -= frameTIme;
                                    if (pincerLeapFrame <= 0f) {
                                        // The landing point keeps the boss's own Y and lies 1000
                                        // past the target on the far side, clamped 300 inside the
                                        // arena's edges; a target at 600 gives 1600, cut to 1200
                                        // if the right edge is 1500.
                                        Vector2 targLoc = boss1.loc;
                                        if (targ.loc.X > boss1.loc.X) {
                                            targLoc.X = targ.loc.X + 1000f;
                                        } else {
                                            targLoc.X = targ.loc.X - 1000f;
                                        }
                                        if (targLoc.X > arena.rect.Right - 300) {
                                            targLoc.X = arena.rect.Right - 300;
                                        }
                                        if (targLoc.X < arena.rect.Left + 300) {
                                            targLoc.X = arena.rect.Left + 300;
                                        }
                                        // The leap and the 5 to 6 reset happen only when the boss
                                        // is idle or running; otherwise the countdown stays at or
                                        // below zero and retries next frame.
                                        if (monsterDef.gameMonster.GetIdleOrRunning(charAI.character)) {
                                            charAI.character.anim.SetAnim("leap",false,true);
                                            this.pincerTarg = targLoc;
                                            pincerLeapFrame = Rand.GetRandomFloat(5f,6f);
                                        }
                                    }
                                }
                            }
                        }
                    }

                }
            }

            return success;
        }

        public void Update(float frameTime, MonsterDef monsterDef)
        {

            if (GetArenaNeedPincerLeap(frameTime,monsterDef)) {
                //Do nothing.
            } else {
                
            

                //Compare to previous vectors for 1 second.
                vecUpdate += frameTime;
                if (vecUpdate > 1f)
                {
                    // Subtracting 1 instead of zeroing keeps the snapshots on a steady one-second
                    // rhythm when frames overshoot.
                    vecUpdate -= 1f;
                    pVec = charAI.character.loc;
                }

                //Leap or warp only if the character is standing around.
                if (!monsterDef.gameMonster.GetIdleOrRunning(charAI.character))
                {
                    timeSinceLeap = 0f;
                    return;
                }

                //Only leap if character is standing around.
                if ((pVec - charAI.character.loc).LengthSquared() < 10000)
                {
                    //Accumulate time since leap, leap if it is greater than one.
                    timeSinceLeap += frameTime;
                    if (timeSinceLeap > 1)
                    {
                        // Subtracting a random 0 to 1 instead of resetting makes the next attempt
                        // come after a further 0 to 1 of stuck time rather than a full second.
                        timeSinceLeap -= Rand.GetRandomFloat(0, 1);

                        if (monsterDef.gameMonster.canLeap)
                        {
                            if ( monsterDef.gameMonster.GetIdleOrRunning(charAI.character) ) {
                                charAI.character.anim.SetAnim("leap", false, true);
                            }
                            // TryLeap is reached only when the animation did not end up as "leap"
                            // after the call above.
                            if (charAI.character.anim.animName != "leap")
                            {
                                TryLeap();
                            }
                        }
                        else if (monsterDef.gameMonster.canWarp)
                        {
                            charAI.character.keys.keyWarp = true;
                        }
                    }

                }
                else
                {
                    timeSinceLeap = 0f;
                }
            }

        }

        /// <summary>
        /// Requests a leap toward the current target only when it is at least 100 units away and no
        /// more than 1000 away on either axis. Player-controlled characters just press jump. Others
        /// press leap only when CreateArc accepts an arc to the warp point for the target's
        /// location, with 800 as its third argument.
        /// </summary>
        public void TryLeap()
        {
            Character owner = charAI.character;
            if (charAI.targetIdx > -1 && charAI.targetIdx < CharMgr.character.Length)
            {

                Character targ = CharMgr.character[charAI.targetIdx];

                Vector2 vec = targ.loc - owner.loc;

                if (vec.Length() < 100)
                {
                    //Do Nothing.
                }
                else if (vec.X > 1000 || vec.X < -1000 || vec.Y > 1000 || vec.Y < -1000)
                {
                    //Do Nothing.
                } else if ( owner.IsPlayer() ) {
                    owner.keys.keyJump = true;
                } else {

                    Vector2 warp = owner.warp.GetWarpVec(targ.loc, 1);
                    if (owner.leap.CreateArc(owner.loc, warp, 800))
                    {
                        owner.keys.keyLeap = true;
                    }
                }
            }
        }

        /// <summary>
        /// Launches the boss toward pincerTarg. It steps a jump at 60 steps per second, with upward
        /// speed 1600 and gravity 2500, until the simulated Y passes the landing Y. It then sets a
        /// horizontal speed that covers the X gap in that flight time. Landing at the starting
        /// height takes about 1.28 (0.64 up, 0.64 down), so a 1200 gap gives about 940 per unit.
        /// </summary>
        internal void ArenaLeap() {
            Character boss1 = charAI.character;
            if (boss1.boss) {
                int arenaIdx = GameSessionMgr.gameSession.mapMgr.arenas.active;
                if (arenaIdx > -1 && GameSessionMgr.gameSession.mapMgr.arenas.IsActiveBoss(charAI.character)) {
                    MapArena arena = GameSessionMgr.gameSession.mapMgr.arenas.arena[arenaIdx];
                    
                    Vector2 pos = boss1.loc;
                    float jumpPower = -1600;
                    Vector2 traj = new Vector2(0, jumpPower);
                    float elapsedTime = 1.0f/60.0f;
                    float frame = 0;
                    while ( pos.Y <= this.pincerTarg.Y ) {
                        traj.Y += 2500f * elapsedTime;
                        pos.Y += traj.Y * elapsedTime;
                        frame += elapsedTime;
                    }

                    traj = new Vector2((this.pincerTarg.X - boss1.loc.X) / frame, jumpPower); 
                    boss1.state = Character.STATE_AIRBORNE;
                    boss1.anim.SetAnim("jump", false, true);
                    boss1.traj = traj;
                }
            }
        }
    }
}
