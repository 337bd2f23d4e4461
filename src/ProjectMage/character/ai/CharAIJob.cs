/*
 * Steers one character each frame by turning its current job (pacing, attacking, retreating,
 * following, possessing, flying away, or one of the hover passes) into key presses on the
 * character, and by running the cooldown, shield and dodge timers behind those choices. Init must
 * run first, because it copies the reach and cooldown values from the monster catalog that Update
 * and InitJob read. InitJob switches jobs and picks hover targets. Update ticks every timer and
 * runs the branch for the current job, which often calls InitJob again so that jobs chain into one
 * another. Attack, Strong, Special and Dodge restart their timers from outside, and the private
 * helpers write movement and action keys or test the collision grid for ledges. Much of the state
 * sits in shared managers: CharMgr for characters, the game session's map, arena and mage
 * managers, and the owning CharAI's target index and alert timers.
 */
using Common;

namespace ProjectMage.character.ai
{
    /// <summary>
    /// Other characters' jobs are read through their owner as charAI.job.job, for example by
    /// UpdateGimmickBoss when it looks for a possessing ghost.
    /// </summary>
    public class CharAIJob
    {
        /// <summary>
        /// The owner supplies the character being steered, the current target index, the alert
        /// timers, the backup turn timer and the leap/warp helper.
        /// </summary>
        CharAI charAI;

        /// <summary>
        /// These job ids are stored in job, and both InitJob and Update switch on them.
        /// MageCooldownCheck also compares JOB_BEAM_BUFF's value against a mage phase number.
        /// </summary>
        public const int JOB_INACTIVE = 0;
        public const int JOB_PACE_LEFT = 1;
        public const int JOB_PACE_RIGHT = 2;
        public const int JOB_ATTACK = 3;
        public const int JOB_RETREAT = 4;
        public const int JOB_FOLLOW = 5;
        public const int JOB_POSSESS = 6;
        public const int JOB_HOVER_FLYBY = 7;
        public const int JOB_HOVER_SIDE_STRONG = 8;
        public const int JOB_HOVER_TOP_SPECIAL = 9;
        public const int JOB_HOVER_ATTACK_ONLY = 10;
        public const int JOB_FLIES_AWAY = 11;
        public const int JOB_BEAM_BUFF = 12;

        /// <summary>
        /// Jobs by the names the arena code tests them with: the flyby sweeps beyond the arena.
        /// </summary>
        public static class Types
        {
            public const int SpellBlaster = JOB_HOVER_FLYBY;
        }

        // ATTACK
        public int job;
        /// <summary>
        /// Seconds left in the current job, counted down by Update. JOB_FLIES_AWAY instead starts
        /// at 0 and counts up, and its flight path is derived from the elapsed time.
        /// </summary>
        public float jobFrame;
        /// <summary>
        /// Horizontal min/max distances and the vertical tolerance, in pixels, within which a
        /// normal attack may start. The strong and special groups below work the same way. Init
        /// fills all of them.
        /// </summary>
        public float attackRangeMin;
        public float attackRangeMax;
        public float attackRangeVert;
        /// <summary>
        /// A cooldown of 0 or less means the move is ready. Update subtracts frame time only while
        /// it is positive, so it settles just below zero.
        /// </summary>
        public float attackCooldown;
        public float attackCooldownMax;
        float strongRangeMin;
        float strongRangeMax;
        float strongRangeVert;
        public float strongCooldown;
        public float strongCooldownMax;
        float specialRangeMin;
        float specialRangeMax;
        float specialRangeVert;
        public float specialCooldown;
        public float specialCooldownMax;
        /// <summary>
        /// Shield state. While shieldTime is positive the character holds block, and when it runs
        /// out shieldCooldown restarts at shieldCooldownMax. A shieldCooldownMax of 0 turns
        /// blocking off entirely.
        /// </summary>
        float shieldTime;
        float shieldTimeMax;
        float shieldCooldown;
        float shieldCooldownMax;
        /// <summary>
        /// Fraction of max stamina, rolled between 0.1 and 0.5 when a block starts. Once stamina
        /// drops below it, the block is dropped early.
        /// </summary>
        float shieldDownThresh;
        /// <summary>
        /// Counts down without stopping. A dodge is allowed anywhere from 0 down to minus the
        /// monster's dodge window, and after that the cooldown is re-rolled.
        /// </summary>
        float dodgeCooldown;
        /// <summary>
        /// Scratch buffer, one slot per option. GetRandomAttackOption refills it on each call, so
        /// its contents only have meaning during that call.
        /// </summary>
        int[] attackOption;
        const int OPT_ATTACK = 0;
        const int OPT_STRONG = 1;
        const int OPT_SPECIAL = 2;
        /// <summary>
        /// While positive, the cooling-down branch keeps stepping away from the target. Monsters
        /// that can back up have it refilled to 1 every frame there.
        /// </summary>
        float backupFrame = 0;
        /// <summary>
        /// Seconds since the last attack or reach attack. After 4 s inside an active arena, a reach
        /// attack becomes allowed.
        /// </summary>
        float timeSinceAtk = 0;

        /// <summary>
        /// Last computed aim angle. It is re-applied to keyMove.Y while the aim is locked or the
        /// target is gone, so the aim holds steady instead of snapping.
        /// </summary>
        public bool hasPAim;
        float pAim;

        // Hover
        public const float HOVER_JOB_DURATION = 8f;
        /// <summary>
        /// Timeline of a flyby in seconds since it began: the "flyby" animation starts at 2,
        /// "hover" returns at 6, and the character lands at 8.
        /// </summary>
        public const float HOVER_FLYBY_START = 2f;
        public const float HOVER_FLYBY_END = 6f;

        /// <summary>
        /// Only sizes the option buffer. Ranges and cooldowns stay at 0 until Init is called.
        /// </summary>
        public CharAIJob(CharAI charAI)
        {
            this.charAI = charAI;
            attackOption = new int[3];
        }//====================================================

        /// <summary>
        /// Restarts the attack cooldown, but only if the monster has one (a max of 0 leaves it
        /// ready). MageCooldownCheck then runs afterwards so its minimum can only lengthen the
        /// cooldown.
        /// </summary>
        internal void Attack()
        {
            if (attackCooldownMax > 0f)
            {
                attackCooldown = attackCooldownMax;
            }
            MageCooldownCheck();
        }

        /// <summary>
        /// Rolls the next dodge delay at 50–100% of the monster's dodge cooldown. For example, a
        /// base of 4 s gives between 2 and 4 s.
        /// </summary>
        internal void Dodge()
        {
            Character c = charAI.character;
            ProjectMage.Monsters.GameMonster gm = Bestiary.monsters.MonsterCatalog.monsterDef[c.monsterIdx].gameMonster;
            dodgeCooldown = Rand.GetRandomFloat(0.5f, 1f) * gm.GetDodgeCooldown();
        }

        /// <summary>
        /// Same pattern as Attack, applied to the strong move's cooldown.
        /// </summary>
        internal void Strong()
        {
            if (strongCooldownMax > 0f)
            {
                strongCooldown = strongCooldownMax;
            }
            MageCooldownCheck();
        }

        internal void Special()
        {
            if (specialCooldownMax > 0f)
            {
                specialCooldown = specialCooldownMax;
            }
            MageCooldownCheck();
        }

        /// <summary>
        /// For mage characters, raises all three attack cooldowns to a minimum that shrinks as the
        /// mage moves through its cycles. The cooldowns are never lowered here, so callers set
        /// their own values first.
        /// </summary>
        internal void MageCooldownCheck()
        {
            Character c = charAI.character;
            if (Bestiary.monsters.MonsterCatalog.monsterDef[c.monsterIdx].gameMonster.mage)
            {
                ProjectMage.gamestate.mage.MageMgr mageMgr = ProjectMage.gamestate.GameSessionMgr.gameSession.mageMgr;
                // Guards the mage array index. A character without a mage slot (-1) or one out of
                // range is left untouched.
                if (c.mageIdx > -1 && c.mageIdx < mageMgr.mage.Length)
                {
                    ProjectMage.gamestate.mage.Mage m = mageMgr.mage[c.mageIdx];
                    // The floor is skipped once every cycle is done, or while the mage's phase
                    // number equals the value of JOB_BEAM_BUFF.
                    if (m.cycle < m.totalCycles &&
                        m.GetPhase() != JOB_BEAM_BUFF
                        )
                    {
                        // Worked example with totalCycles 5: cycle 0 gives lo 0 and a floor of 5
                        // s, while cycle 4 gives lo 1 and a floor of (1 − 0.65) × 5 = 1.75 s.
                        float lo = (float)(m.cycle) / (float)(m.totalCycles - 1);
                        float lessen = (1f - lo * 0.65f) * 5f;
                        if (attackCooldown < lessen)
                        {
                            attackCooldown = lessen;
                        }
                        if (strongCooldown < lessen)
                        {
                            strongCooldown = lessen;
                        }
                        if (specialCooldown < lessen)
                        {
                            specialCooldown = lessen;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Switches to jobIdx and sets up its timer and hover target. It is called from outside and
        /// also from Update whenever a job ends or a hovering attacker reaches its spot.
        /// </summary>
        internal void InitJob(int jobIdx)
        {
            Character c = charAI.character;
            ProjectMage.Monsters.GameMonster gm = Bestiary.monsters.MonsterCatalog.monsterDef[c.monsterIdx].gameMonster;
            // While the character's mage still has retreat time left, a retreating mage keeps
            // retreating and every request to change job is ignored.
            if (job == JOB_RETREAT &&
                c.mageIdx > -1 &&
                ProjectMage.gamestate.GameSessionMgr.gameSession.mageMgr.mage[c.mageIdx].retreatFrame > 0f
                )
            {
                // Don't let the mage change job.
                return;
            }
            job = jobIdx;
            // Default job length of 5–10 s, and a fresh job resets the time since the last attack.
            jobFrame = Rand.GetRandomFloat(5f, 10f);
            timeSinceAtk = 0f;
            if (jobIdx == JOB_ATTACK)
            {
                // Monsters that fly away never start attacking. They switch to JOB_FLIES_AWAY with
                // a timer at 0 that Update counts upward.
                if (gm.fliesAway)
                {
                    job = JOB_FLIES_AWAY;
                    jobFrame = 0f;
                    return;
                }
            }
            switch (job)
            {
                // A possessing ghost gets 10–11 s. Update wanders it near the heart until 5 s
                // remain and then sends it in.
                case JOB_POSSESS:
                    jobFrame = Rand.GetRandomFloat(10f, 11f);
                    break;
                // The flyby aims at a ground point under the target, or under the character itself
                // if it has no target, and keeps the alert timer at 5 s or more.
                case JOB_HOVER_FLYBY:
                    c.state = Character.STATE_HOVER;
                    jobFrame = HOVER_JOB_DURATION;
                    c.hoverTarg = c.loc;
                    if (charAI.targetIdx > -1)
                    {
                        Character targ = CharMgr.character[charAI.targetIdx];
                        c.hoverTarg = targ.loc;
                    }
                    // Lifting the point 100 px before asking for the ground means the ground
                    // search starts above a target standing on it.
                    c.hoverTarg.Y -= 100f;
                    c.hoverTarg.Y = CharCols.GetGround(c.hoverTarg);
                    if (c.charAI.alertFrame < 5f) c.charAI.alertFrame = 5f;
                    break;
                case JOB_ATTACK:
                    {
                        // Only hovering monsters without a mask and with a target get a new hover
                        // point here. Every other attacker keeps its old hoverTarg.
                        if (gm.maskIdx > -1 || !gm.hover || charAI.targetIdx <= -1)
                        {
                            break;
                        }
                        float rangeMax = 0f;
                        float rangeVert = 0f;
                        // Uses the largest horizontal reach and the largest vertical tolerance of
                        // the three moves, so the random point lies within reach of at least one
                        // move.
                        if (attackRangeMax > rangeMax)
                        {
                            rangeMax = attackRangeMax;
                        }
                        if (strongRangeMax > rangeMax)
                        {
                            rangeMax = strongRangeMax;
                        }
                        if (specialRangeMax > rangeMax)
                        {
                            rangeMax = specialRangeMax;
                        }
                        if (attackRangeVert > rangeVert)
                        {
                            rangeVert = attackRangeVert;
                        }
                        if (strongRangeVert > rangeVert)
                        {
                            rangeVert = strongRangeVert;
                        }
                        if (specialRangeVert > rangeVert)
                        {
                            rangeVert = specialRangeVert;
                        }
                        Character targ = CharMgr.character[charAI.targetIdx];
                        // The point lands anywhere within ±rangeMax sideways of the target and up
                        // to rangeVert above it (negative Y is up).
                        c.hoverTarg = targ.loc + Rand.GetRandomVec2(-rangeMax, rangeMax, -rangeVert, 0f);
                        // If in an arena...
                        if (ProjectMage.gamestate.GameSessionMgr.gameSession.mapMgr.arenas.active > -1)
                        {
                            // If is boss...
                            ProjectMage.map.arena.MapArena arena =
                                ProjectMage.gamestate.GameSessionMgr.gameSession.mapMgr.arenas.arena[ProjectMage.gamestate.GameSessionMgr.gameSession.mapMgr.arenas.active];
                            // The arena lists boss characters by ID. Only a boss of the active
                            // arena overrides the random point with one of the three arena-wide
                            // jobs below.
                            if (arena.boss != null && arena.boss.Count > 0)
                            {
                                foreach (int charSrvIdx in arena.boss)
                                {
                                    if (charSrvIdx == c.ID) // IsBoss
                                    {
                                        // Picks by readiness: special first, then strong,
                                        // otherwise plain attacks. The top and side jobs get 10 s
                                        // to get into position and fire.
                                        if (specialCooldown <= 0f)
                                        {
                                            // Mage special
                                            job = JOB_HOVER_TOP_SPECIAL;
                                            jobFrame = 10f;
                                            // Within 300 px of the arena's center and 60–100% of
                                            // the special's vertical reach above its floor. With
                                            // specialRangeVert 500, that means 300–500 px up.
                                            c.hoverTarg.X = arena.rect.Center.X + Rand.GetRandomFloat(-300f, 300f);
                                            c.hoverTarg.Y = arena.rect.Bottom - Rand.GetRandomFloat(specialRangeVert * 0.6f, specialRangeVert);
                                        }
                                        else if (strongCooldown <= 0f)
                                        {
                                            // Mage strong
                                            job = JOB_HOVER_SIDE_STRONG;
                                            jobFrame = 10f;

                                            // Picks a wall at random and hovers 310–400 px inside
                                            // it.
                                            if (Rand.CoinToss(0.5f))
                                            {
                                                c.hoverTarg.X = arena.rect.Left + Rand.GetRandomFloat(310f, 400f);
                                            }
                                            else
                                            {
                                                c.hoverTarg.X = arena.rect.Right - Rand.GetRandomFloat(310f, 400f);
                                            }
                                            c.hoverTarg.Y = arena.rect.Bottom - Rand.GetRandomFloat(strongRangeVert * 0.6f, strongRangeVert);
                                        }
                                        else
                                        {
                                            // Mage attack
                                            job = JOB_HOVER_ATTACK_ONLY;
                                            // Level with the target's X, up to attackRangeVert
                                            // above it, and exactly attackRangeMax away. A boss in
                                            // the left half of the arena hovers to the target's
                                            // right; otherwise it hovers to the left.
                                            c.hoverTarg = targ.loc + Rand.GetRandomVec2(0f, 0f, -attackRangeVert, 0f);
                                            if (c.loc.X < arena.rect.Center.X)
                                            {
                                                c.hoverTarg.X = targ.loc.X + attackRangeMax;
                                            }
                                            else
                                            {
                                                c.hoverTarg.X = targ.loc.X - attackRangeMax;
                                            }
                                        }
                                        // Keeps the point at least 200 px inside every arena edge.
                                        // For example, an arena spanning X 0–1000 limits X to the
                                        // range 200–800.
                                        float pad = 200f;
                                        if (c.hoverTarg.X < arena.rect.X + pad)
                                        {
                                            c.hoverTarg.X = arena.rect.X + pad;
                                        }
                                        if (c.hoverTarg.X > arena.rect.Right - pad)
                                        {
                                            c.hoverTarg.X = arena.rect.Right - pad;
                                        }
                                        if (c.hoverTarg.Y < arena.rect.Y + pad)
                                        {
                                            c.hoverTarg.Y = arena.rect.Y + pad;
                                        }
                                        if (c.hoverTarg.Y > arena.rect.Bottom - pad)
                                        {
                                            c.hoverTarg.Y = arena.rect.Bottom - pad;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    break;
            }
        }//========================================

        /// <summary>
        /// Throttles backing up for the character this machine controls. Pressing the backup key
        /// away from the facing side counts as backing; the first such frame goes through and opens
        /// a 0.5–1 s window during which both backup keys are cleared.
        /// </summary>
        private void SmoothBackup(Character c)
        {
            if (NetworkMgr.Instance.InControlOfCharacter(c))
            {
                bool isBackingUp = false;
                // Facing right with keyLeftBackup set, or facing left with keyRightBackup set,
                // counts as backing up. The other pairings are left as they are.
                if (c.face == Character.FACE_RIGHT)
                {
                    if (c.keys.keyLeftBackup)
                    {
                        isBackingUp = true;
                    }
                }
                else
                {
                    if (c.keys.keyRightBackup)
                    {
                        isBackingUp = true;
                    }
                }
                if (isBackingUp)
                {
                    // Inside the window the backup is cancelled for this frame. Update counts
                    // backupTurnFrame down.
                    if (c.charAI.backupTurnFrame > 0f)
                    {
                        c.keys.keyLeftBackup = false;
                        c.keys.keyRightBackup = false;
                        return;
                    }
                    else
                    {
                        // No window is open, so this frame's backup stays and a new window starts.
                        c.charAI.backupTurnFrame = Rand.GetRandomFloat(0.5f, 1f);
                        return;
                    }
                }
            }
        }//===========================

        // Could be authority, could be client-side solo
        public void Update(float frameTime)
        {
            // Runs every frame: it ticks timers, handles shield, dodge, retargeting and aiming,
            // lets the host run the tree boss logic, then runs the branch for the current job,
            // which writes keys and may switch jobs through InitJob.
            Character c = charAI.character;
            Bestiary.monsters.MonsterDef monsterDef = Bestiary.monsters.MonsterCatalog.monsterDef[c.monsterIdx];
            ProjectMage.Monsters.GameMonster gameMonster = monsterDef.gameMonster;

            float prevJobFrame = jobFrame;
            // Flying away measures elapsed time; every other job counts its time down.
            if (job == JOB_FLIES_AWAY)
            {
                jobFrame += frameTime;
            }
            else
            {
                jobFrame -= frameTime;
            }
            if (backupFrame > 0f)
            {
                backupFrame -= frameTime;
            }
            if (charAI.backupTurnFrame > 0)
            {
                charAI.backupTurnFrame -= frameTime;
            }
            // Each cooldown only counts down while positive, so ready moves stay just at or below
            // zero.
            if (attackCooldown > 0)
            {
                attackCooldown -= frameTime;
            }
            if (strongCooldown > 0)
            {
                strongCooldown -= frameTime;
            }
            if (specialCooldown > 0)
            {
                specialCooldown -= frameTime;
            }
            // Counts up every frame. DoAttack and DoReachAtk reset it, and so does losing the
            // target while in the attack branch.
            timeSinceAtk += frameTime;
            // Block
            if (shieldTime > 0f)
            {
                // Running out of stamina breaks the block and refunds a quarter of max stamina.
                if (c.stamina <= 0f)
                {
                    shieldTime = 0f;
                    c.stamina = gameMonster.GetMaxStamina(c) * 0.25f;
                }
                shieldTime -= frameTime;
                // The shield cooldown starts on the same frame the block ends, whether the block
                // timed out or was broken.
                if (shieldTime <= 0f)
                {
                    shieldCooldown = shieldCooldownMax;
                }
            }
            if (shieldCooldown > 0f)
            {
                shieldCooldown -= frameTime;
            }
            // Dodge
            if (gameMonster.canDodge)
            {
                // Example with cooldown 4 and window 0.5: the value drops from 2–4 s down to −0.5,
                // and then a new 2–4 s is rolled. A dodge is allowed between 0 and −0.5.
                dodgeCooldown -= frameTime;
                if (dodgeCooldown < gameMonster.GetDodgeWindow() * -1f)
                {
                    dodgeCooldown = gameMonster.GetDodgeCooldown() * Rand.GetRandomFloat(0.5f, 1f);
                }
            }

            // Index check before reading CharMgr.character, which is indexed here only below 320.
            if (charAI.targetIdx > -1 && charAI.targetIdx < 320)
            {
                // A target that is dying is replaced by the nearest target. If none is found, the
                // negative alert timer drops the character out of alert.
                if (CharMgr.character[charAI.targetIdx].dyingFrame > 0f)
                {
                    // The target died...
                    charAI.targetIdx = charAI.FindNearestTarg(true);
                    if (charAI.targetIdx < 0)
                    {
                        charAI.alertFrame = -1f;
                    }
                }
            }

            // While the aiming pose is up, keyMove.Y carries the aim angle instead of vertical
            // movement.
            if (c.draw.aiming)
            {
                if (charAI.targetIdx > -1 && charAI.targetIdx < 320)
                {
                    // With the aim locked, the previously computed angle is replayed so the aim
                    // does not follow the target.
                    if (c.update.aimLock)
                    {
                        c.keys.keyMove.Y = pAim;
                    }
                    else
                    {
                        Character targ = CharMgr.character[charAI.targetIdx];
                        Bestiary.monsters.MonsterDef targDef = Bestiary.monsters.MonsterCatalog.monsterDef[targ.monsterIdx];
                        // Aims from the middle of this character's box to the middle of the
                        // target's box, each lifted by half its box height.
                        Vector2 aimLoc = (targ.loc + new Vector2(0f, targDef.boxHeight * -0.5f)) - (c.loc + new Vector2(0f, monsterDef.boxHeight * -0.5f));
                        float ang = Trig.GetAngle(aimLoc, new Vector2());
                        // Mirrors the angle when facing left, so the same value means the same
                        // lift either way.
                        if (c.face == Character.FACE_LEFT)
                        {
                            ang = 3.1415927f - ang;
                        }
                        // Wraps the angle into −π..π. For example, ang −3 facing left becomes π +
                        // 3 ≈ 6.14, and subtracting 2π gives −0.14.
                        while (ang > 3.1415927f)
                        {
                            ang -= 6.2831855f;
                        }
                        while (ang < -3.1415927f)
                        {
                            ang += 6.2831855f;
                        }

                        if (gameMonster.aim360)
                        {
                            pAim = ang;
                            hasPAim = true;
                        }
                        else
                        {
                            // Monsters that cannot aim all around are limited to ±1 radian, about
                            // 57°, from straight ahead.
                            if (ang > 1f)
                            {
                                ang = 1f;
                            }
                            if (ang < -1f)
                            {
                                ang = -1f;
                            }
                            pAim = ang;
                            hasPAim = true;
                        }

                        c.keys.keyMove.Y = ang;
                    }
                }
                else
                {
                    // With no valid target, the last stored angle is held.
                    if (hasPAim)
                    {
                        c.keys.keyMove.Y = pAim;
                    }
                }
            }

            // Tree ghosts and hearts run their spawn and possess logic only on the host. The
            // character added there is announced through NetworkEvents.
            if (gameMonster.treeGhost || gameMonster.treeHeart)
            {
                if (NetworkMgr.Instance.IsHost())
                {
                    UpdateGimmickBoss(c, monsterDef, gameMonster, prevJobFrame);
                }
            }

            // Mask arm characters stop after the shared timers and aiming and run no job logic.
            if (gameMonster.maskArms)
            {
                return;
            }
            switch (job)
            {
                // Keeps the character alerted and steers its hover target up and away from its
                // current spot along a path derived from elapsed time.
                case JOB_FLIES_AWAY:
                    {
                        if (c.charAI.alertFrame < 1f)
                        {
                            c.charAI.alertFrame = 1f;
                        }
                        Vector2 targ;
                        targ = new Vector2();
                        // Example at jobFrame 1.85 s: the hover target sits 175 px above and 500
                        // px ahead in the facing direction. The rise is capped at 500 px, which is
                        // reached at about 5.1 s.
                        if (jobFrame > 0.1f)
                        {
                            targ.Y -= ((jobFrame - 0.1f) * 100f);
                        }
                        if (targ.Y < -500f)
                        {
                            targ.Y = -500f;
                        }
                        if (jobFrame > 0.85f)
                        {
                            targ.X += ((jobFrame - 0.85f) * 500f) * (c.face == Character.FACE_LEFT ? -1f : 1f);
                        }
                        c.hoverTarg = c.loc + targ;
                        // Overrides hover acceleration and speed on the monster's GameMonster for
                        // a fast exit.
                        gameMonster.hoverAccel = 1f;
                        gameMonster.hoverSpeed = 700f;
                        // Once the character leaves the map horizontally (map width is xUnits
                        // tiles of 64 px), it is removed by marking it as no longer existing.
                        if (c.loc.X < 0 || c.loc.X > (float)ProjectMage.gamestate.GameSessionMgr.gameSession.mapMgr.map.xUnits * 64f)
                        {
                            // Remove!
                            c.exists = false;
                        }
                    }
                    break;
                // An inactive character is held out of alert every frame and does nothing else.
                case JOB_INACTIVE:
                    charAI.alertState = 0;
                    charAI.alertFrame = 1f;
                    return;
                case JOB_PACE_LEFT:
                case JOB_PACE_RIGHT:
                    // Runs in the job's direction until CheckEnd reports a ledge or wall; then the
                    // timer drops to 1 s so the walk ends soon. It presses down at random half the
                    // time.
                    if (jobFrame > 1f)
                    {
                        if (CheckEnd(job == JOB_PACE_RIGHT ? Character.FACE_RIGHT : Character.FACE_LEFT))
                        {
                            jobFrame = 1f;
                        }
                        else
                        {
                            if (job == JOB_PACE_RIGHT)
                            {
                                c.keys.keyRightRun = true;
                            }
                            else
                            {
                                c.keys.keyLeftRun = true;
                            }
                            if (Rand.CoinToss(0.5f))
                            {
                                c.keys.keyDown = true;
                            }
                        }
                    }
                    // When the timer runs out, the walk turns around for a new 3–10 s. Returning
                    // here skips the rest of this frame.
                    if (jobFrame < 0f)
                    {
                        job = job == JOB_PACE_RIGHT ? JOB_PACE_LEFT : JOB_PACE_RIGHT;
                        jobFrame = Rand.GetRandomFloat(3f, 10f);
                        return;
                    }
                    break;
                case JOB_RETREAT:
                    // Backs away from the target (equal X picks no side) and throttles it with
                    // SmoothBackup. A ledge behind ends the retreat on this frame.
                    if (charAI.targetIdx > -1 && charAI.targetIdx < 320)
                    {
                        Character targ = CharMgr.character[charAI.targetIdx];
                        if (targ.loc.X > c.loc.X)
                        {
                            c.keys.keyRightBackup = true;
                        }
                        else if (targ.loc.X < c.loc.X)
                        {
                            c.keys.keyLeftBackup = true;
                        }
                        SmoothBackup(c);
                        // keyRightBackup is set when the target is to the right, and the edge
                        // check then looks left, so the key names the side kept facing while the
                        // character steps the other way.
                        if (CheckEnd(c.keys.keyRightBackup ? Character.FACE_LEFT : Character.FACE_RIGHT))
                        {
                            jobFrame = -1f;
                        }
                    }
                    // For a mage, the retreat lasts exactly as long as the mage's retreatFrame,
                    // because the timer is held at 1 s or more. Backing stops while the mage has
                    // been hitting a wall for more than 0.1 s.
                    if (c.mageIdx > -1)
                    {
                        if (ProjectMage.gamestate.GameSessionMgr.gameSession.mageMgr.mage[c.mageIdx].retreatFrame > 0f)
                        {
                            if (ProjectMage.gamestate.GameSessionMgr.gameSession.mageMgr.mage[c.mageIdx].hittingWallFrame > 0.1f)
                            {
                                c.keys.keyRightBackup = false;
                                c.keys.keyLeftBackup = false;
                            }
                            if (jobFrame < 1f)
                            {
                                jobFrame = 1f;
                            }
                        }
                        else
                        {
                            jobFrame = -1f;
                        }
                    }
                    // A finished retreat goes straight back to attacking.
                    if (jobFrame < 0f)
                    {
                        InitJob(JOB_ATTACK);
                        return;
                    }
                    break;
                case JOB_ATTACK:
                case JOB_HOVER_ATTACK_ONLY:
                    // Shared by ground attackers and the hover-attack-only boss job. It decides
                    // between blocking, dodging, attacking, backing off and closing in.
                    if (charAI.targetIdx > -1 && charAI.targetIdx < 320)
                    {
                        Character targ = CharMgr.character[charAI.targetIdx];
                        // Absolute distances on each axis, so left and right are treated the same.
                        Vector2 diff = targ.loc - c.loc;
                        if (diff.X < 0f) { diff.X = -diff.X; }
                        if (diff.Y < 0f) { diff.Y = -diff.Y; }

                        var shouldAttack = (diff.X <= attackRangeMax && diff.Y > -attackRangeVert && diff.Y < attackRangeVert) && (attackCooldown <= 0f);
                        var shouldStrong = (diff.X <= strongRangeMax && diff.Y > -strongRangeVert && diff.Y < strongRangeVert) && (strongCooldown <= 0f);
                        var shouldSpecial = (diff.X <= specialRangeMax && diff.Y > -specialRangeVert && diff.Y < specialRangeVert) && (specialCooldown <= 0f);
                        // A reach attack becomes allowed after more than 4 s without an attack,
                        // but only while some arena is active.
                        var shouldReach = (timeSinceAtk > 4f) && (ProjectMage.gamestate.GameSessionMgr.gameSession.mapMgr.arenas.active > -1);
                        // The hover-attack-only job keeps just the normal attack, because strong
                        // and special come from the arena's top and side jobs.
                        if (job == JOB_HOVER_ATTACK_ONLY)
                        {
                            shouldStrong = false;
                            shouldSpecial = false;
                        }

                        bool retreat = false;
                        // A target closer than a move's minimum cancels that move and sets
                        // retreat, which MoveCloser later turns into backing away.
                        if (shouldAttack && diff.X < attackRangeMin)
                        {
                            shouldAttack = false;
                            retreat = true;
                        }
                        if (shouldStrong && diff.X < strongRangeMin)
                        {
                            shouldStrong = false;
                            retreat = true;
                        }
                        if (shouldSpecial && diff.X < specialRangeMin)
                        {
                            shouldSpecial = false;
                            retreat = true;
                        }

                        // With nothing ready to use, a running shield cooldown is cut to −1 so
                        // that blocking becomes available straight away.
                        if (!shouldAttack && !shouldSpecial && !shouldStrong)
                        {
                            if (shieldCooldownMax > 0f)
                            {
                                if (shieldCooldown > 0f)
                                {
                                    shieldCooldown = -1f;
                                }
                            }
                        }

                        // Arena rule: if the target's feet (4 px up) are inside the active arena
                        // but this character's feet are outside, every attack is cancelled.
                        if (ProjectMage.gamestate.GameSessionMgr.gameSession.mapMgr.arenas.active > -1 && (shouldStrong || shouldAttack || shouldSpecial))
                        {
                            // If target in an arena...
                            ProjectMage.map.arena.MapArena arena =
                                ProjectMage.gamestate.GameSessionMgr.gameSession.mapMgr.arenas.arena[ProjectMage.gamestate.GameSessionMgr.gameSession.mapMgr.arenas.active];
                            if (arena.IsInRect(targ.loc + new Vector2(0f, -4f)))
                            {
                                // If source is outside of arena...
                                if (!arena.IsInRect(c.loc + new Vector2(0f, -4f)))
                                {
                                    // Don't attack!
                                    shouldAttack = false;
                                    shouldStrong = false;
                                    shouldSpecial = false;
                                }
                            }
                        }

                        // Block!
                        if (shieldCooldownMax > 0f)
                        {
                            // Starts a block only if the shield is off cooldown and not already
                            // up, stamina is above 60% of max, and the target is attacking or has
                            // just attacked. The block lasts 50–100% of shieldTimeMax.
                            if (shieldCooldown <= 0f)
                            {
                                if (shieldTime <= 0f)
                                {
                                    if (c.stamina > gameMonster.GetMaxStamina(c) * 0.6f)
                                    {
                                        if (targ.keys.keyAttack || targ.keys.keyStrong || targ.keys.recentAttackFrame > 0f)
                                        {
                                            shieldTime = shieldTimeMax * Rand.GetRandomFloat(0.5f, 1f);
                                            shieldDownThresh = Rand.GetRandomFloat( 0.1f, 0.5f );
                                        }
                                    }
                                }
                            }
                        }
                        // Dodge!
                        if (gameMonster.canDodge)
                        {
                            // A ready dodge that sees the target attacking rolls instead of
                            // attacking, but only for the character this machine controls.
                            if (dodgeCooldown <= 0f)
                            {
                                if (targ.keys.keyAttack || targ.keys.keyStrong || targ.keys.recentAttackFrame > 0f)
                                {
                                    if (NetworkMgr.Instance.InControlOfCharacter(c))
                                    {
                                        c.keys.keyRoll = true;
                                        shouldAttack = false;
                                        shouldStrong = false;
                                        shouldSpecial = false;
                                    }
                                }
                            }
                        }

                        // A block already up is dropped once stamina falls below the threshold
                        // rolled when it started. For example, a max of 100 with a threshold of
                        // 0.3 drops it below 30.
                        if (shieldTime > 0f)
                        {
                            if (c.stamina < gameMonster.GetMaxStamina(c) * shieldDownThresh)
                            {
                                shieldTime = 0f;
                            }
                        }

                        // Think about what we're doing...
                        if (shieldTime > 0f)
                        {
                            // Blocking takes priority over every other choice below.
                            if (NetworkMgr.Instance.InControlOfCharacter(c))
                            {
                                // Block
                                DoBlock(c, targ);
                            }
                        }
                        else if ((shouldAttack || shouldStrong || shouldSpecial) && NetworkMgr.Instance.InControlOfCharacter(c))
                        {
                            // We have an attack...
                            // Should possess?
                            if (!targ.warp.active && c.IsPlayer() && targ.IsMage() &&
                                targ.canConsume && Vector2.Distance(c.loc, targ.loc) < 400f
                                )
                            {
                                // A player character next to a consumable mage target that is not
                                // warping (under 400 px away) gets the prompt to use that mage
                                // instead of attacking it. Otherwise DoAttack picks one of the
                                // allowed moves.
                                ProjectMage.player.PlayerPrompts.UseCharacter(c.GetPlayer(), targ);
                            }
                            else
                            {
                                // Attack!
                                DoAttack(c, targ, shouldAttack, shouldStrong, shouldSpecial);
                            }
                        }
                        else if (attackCooldown > 0f && strongCooldown > 0f && specialCooldown > 0f)
                        {
                            // Cooling down...
                            float minDist = 100f;
                            // All three moves are cooling down, so the character keeps some
                            // distance: 100 px, plus half of any shadow width above 50. A shadow
                            // width of 90 gives 120 px.
                            if (monsterDef.shadowWidth > 50)
                            {
                                minDist += (float)(monsterDef.shadowWidth - 50) / 2f;
                            }

                            // For monsters that can back up, backupFrame is refilled every frame,
                            // so they keep backing away for as long as they are cooling down.
                            if (gameMonster.canBackup)
                            {
                                backupFrame = 1f;
                            }
                            if (backupFrame > 0f)
                            {
                                // Backs away only while inside minDist on either side and not at a
                                // ledge behind. SmoothBackup then throttles the key.
                                if ((c.loc.X > targ.loc.X) && (c.loc.X < targ.loc.X + minDist) && !CheckEnd(Character.FACE_RIGHT))
                                {
                                    c.keys.keyLeftBackup = true;
                                }
                                if ((c.loc.X < targ.loc.X) && (c.loc.X > targ.loc.X - minDist) && !CheckEnd(Character.FACE_LEFT))
                                {
                                    c.keys.keyRightBackup = true;
                                }
                                SmoothBackup(c);
                            }
                        }
                        else if (diff.Y > attackRangeVert && diff.Y > strongRangeVert && diff.Y > specialRangeVert)
                        {
                            // Nothing to hit...
                        }
                        else
                        {
                            // If the target is not out of vertical reach of all three moves, the
                            // character closes in, or backs off when retreat is set. After 4 s
                            // idle in an arena it also fires a reach attack.
                            MoveCloser(c, monsterDef, targ, retreat);
                            if (shouldReach)
                            {
                                if (NetworkMgr.Instance.InControlOfCharacter(c))
                                {
                                    DoReachAtk(c, targ);
                                }
                            }
                        }
                        // On the host, a mage's pursuit logic also runs every frame while it has a
                        // target.
                        if (c.IsMage() && NetworkMgr.Instance.IsHost())
                        {
                            c.AsMage().UpdatePursuit(c, monsterDef);
                        }

                        if (c.state == Character.STATE_HOVER)
                        {
                            if (!c.update.hoverLock)
                            {
                                Vector2 d = c.loc - c.hoverTarg;
                                // Within 20 px of its hover point (400 = 20²), a hovering attacker
                                // re-runs InitJob. That picks a fresh point and timer, so it keeps
                                // repositioning.
                                if (d.LengthSquared() < 400f)
                                {
                                    // Think about attacking when in position!
                                    InitJob(JOB_ATTACK);
                                }
                            }
                        }
                        else if ((gameMonster.canLeap || gameMonster.canWarp) && NetworkMgr.Instance.IsHost() || c.IsLocalPlayer())
                        {
                            // Runs the leap/warp helper for leaping or warping monsters on the
                            // host, and for a local player character regardless of those
                            // abilities.
                            charAI.leapWarp.Update(frameTime, monsterDef);
                        }
                    }
                    else
                    {
                        // Without a valid target the idle timer is held at 0, so no reach attack
                        // builds up.
                        timeSinceAtk = 0f;
                    }

                    // Out of alert mode?
                    if (jobFrame < 0f)
                    {
                        // Think about finding someone else to hit...
                        charAI.targetIdx = charAI.FindNearestTarg(true);
                        // When the attack job times out, the nearest target is looked up again. If
                        // none is found the character drops out of alert, but the job itself is
                        // not reset.
                        if (charAI.targetIdx < 0)
                        {
                            charAI.alertFrame = -1f;
                            return;
                        }
                    }
                    break;
                case JOB_FOLLOW:
                    if (charAI.targetIdx > -1 && charAI.targetIdx < 320)
                    {
                        Character targ = CharMgr.character[charAI.targetIdx];
                        // A follower more than 1500 px behind is moved straight onto its target.
                        // Closer than that, it walks and leaps there.
                        if (Vector2.Distance(c.loc, targ.loc) > 1500f)
                        {
                            c.loc = targ.loc;
                        }
                        else
                        {
                            MoveCloser(c, monsterDef, targ, false);
                            charAI.leapWarp.Update(frameTime, monsterDef);
                        }
                    }
                    break;
                case JOB_POSSESS:

                    // Searches all active characters for the tree heart. A heart that has left its
                    // "heart" and "hearthit" animations ends possession and sends the ghost back
                    // to attacking.
                    for (int i = 0; i < CharMgr.activeChars.total; i++)
                    {
                        int charSrvIdx = CharMgr.activeChars.list[i];
                        Character hC = CharMgr.character[charSrvIdx];
                        if (Bestiary.monsters.MonsterCatalog.monsterDef[hC.monsterIdx].gameMonster.treeHeart)
                        {
                            if (hC.anim.animName != "heart" && hC.anim.animName != "hearthit")
                            {
                                // No longer heart state!
                                InitJob(JOB_ATTACK);
                            }
                            else if (jobFrame > 5f)
                            {
                                // While more than 5 s remain, a new random spot near the heart is
                                // picked each time jobFrame crosses an even second. For example,
                                // going from 8.01 to 7.99 changes (int)(jobFrame × 0.5) from 4 to
                                // 3.
                                if (((int)(prevJobFrame * 0.5f)) != ((int)(jobFrame * 0.5f)))
                                {
                                    c.hoverTarg = hC.loc + Rand.GetRandomVec2(-800f, 800f, -400f, 0f);
                                }
                            }
                            else
                            {
                                // In the last 5 s the ghost heads for the heart itself and starts
                                // "possess" once it is within 10 px (100 = 10²) while still in
                                // "hover".
                                c.hoverTarg = hC.loc;
                                // Close enough?
                                if ((c.loc - hC.loc).LengthSquared() < 100f && c.anim.animName == "hover")
                                {
                                    c.anim.SetAnim("possess", false, true);
                                }
                            }
                        }
                    }
                    break;
                case JOB_HOVER_FLYBY:
                    if (c.charAI.alertFrame < 5f) c.charAI.alertFrame = 5f;
                    // Time since the flyby began, before and after this frame. Each animation
                    // switch fires once, on the frame that crosses its mark.
                    float fromStart = HOVER_JOB_DURATION - prevJobFrame;
                    float toStart = HOVER_JOB_DURATION - jobFrame;
                    if (fromStart < HOVER_FLYBY_START && toStart >= HOVER_FLYBY_START)
                    {
                        c.anim.SetAnim("flyby", false, true);
                    }
                    // At 6 s the character faces its hover target for the approach.
                    if (fromStart < HOVER_FLYBY_END && toStart >= HOVER_FLYBY_END)
                    {
                        c.anim.SetAnim("hover", false, true);
                        if (c.loc.X < c.hoverTarg.X)
                        {
                            c.face = Character.FACE_RIGHT;
                        }
                        else
                        {
                            c.face = Character.FACE_LEFT;
                        }
                    }
                    // At the end it snaps down to ground searched from 100 px above, lands, and
                    // re-runs InitJob with attack.
                    if (jobFrame <= 0f)
                    {
                        c.loc.Y = CharCols.GetGround(c.loc + new Vector2(0f, -100f));
                        c.state = Character.STATE_GROUNDED;
                        c.anim.SetAnim("hoverland", false, true);
                        // Think about attacking when in position!
                        InitJob(JOB_ATTACK);
                    }
                    break;
                case JOB_HOVER_TOP_SPECIAL:
                    // if in position!
                    if (specialCooldown <= 0f)
                    {
                        // Fires the special only when ready and within 100 px of the hover point
                        // on both axes. It then restarts the cooldown and leaves at most 2 s
                        // before the job ends.
                        Vector2 d = c.hoverTarg - c.loc;
                        if (d.X < 0f) { d.X = -d.X; }
                        if (d.Y < 0f) { d.Y = -d.Y; }
                        if (d.X < 100 && d.Y < 100)
                        {
                            // BOOOOM!
                            c.keys.keySpecial = true;
                            specialCooldown = specialCooldownMax;
                            if (jobFrame > 2f)
                            {
                                jobFrame = 2f;
                            }
                        }
                    }
                    // The top-special job ends after its 10 s even if it never fired.
                    if (jobFrame < 0f)
                    {
                        // Think about attacking when in position!
                        InitJob(JOB_ATTACK);
                        return;
                    }
                    break;
                case JOB_HOVER_SIDE_STRONG:
                    // if in position!
                    if (strongCooldown <= 0f)
                    {
                        // Same in-position check as the top special, pressing the strong key from
                        // the side spot.
                        Vector2 d = c.hoverTarg - c.loc;
                        if (d.X < 0f) { d.X = -d.X; }
                        if (d.Y < 0f) { d.Y = -d.Y; }
                        if (d.X < 100 && d.Y < 100)
                        {
                            // BOOOOM!
                            c.keys.keyStrong = true;
                            strongCooldown = strongCooldownMax;
                            if (jobFrame > 2f)
                            {
                                jobFrame = 2f;
                            }
                        }
                    }
                    if (jobFrame < 0f)
                    {
                        // Think about attacking when in position!
                        InitJob(JOB_ATTACK);
                        return;
                    }
                    break;
            }
        }//==================================

        /// <summary>
        /// Runs for tree ghosts and the tree heart, host only. It tops up ghosts to match the
        /// heart's stage, kills ghosts once the heart is gone, and makes sure some ghost is
        /// possessing.
        /// </summary>
        private void UpdateGimmickBoss(Character c, Bestiary.monsters.MonsterDef monsterDef, ProjectMage.Monsters.GameMonster gameMonster, float prevJobFrame)
        {
            // Acts only when the integer part of jobFrame changes, which is about once a second
            // for as long as the job timer keeps running.
            if ((int)prevJobFrame != (int)jobFrame)
            {
                // Second passed...
                if (gameMonster.treeHeart || gameMonster.treeGhost)
                {
                    // Counts existing ghosts and keeps the first three indices. If several hearts
                    // exist, the last one found is used.
                    int ghostCount = 0;

                    // Count number of ghosts around...
                    int ghostIdx0 = -1;
                    int ghostIdx1 = -1;
                    int ghostIdx2 = -1;

                    int heartIdx = -1;
                    for (int i = 0; i < CharMgr.activeChars.total; i++)
                    {
                        int charSrvIdx = CharMgr.activeChars.list[i];
                        Character hC = CharMgr.character[charSrvIdx];
                        if (hC.exists)
                        {
                            Bestiary.monsters.MonsterDef hDef = Bestiary.monsters.MonsterCatalog.monsterDef[hC.monsterIdx];
                            if (hDef.gameMonster.treeGhost)
                            {
                                ghostCount++;
                                if (ghostCount == 1)
                                {
                                    ghostIdx0 = charSrvIdx;
                                }
                                else if (ghostCount == 2)
                                {
                                    ghostIdx1 = charSrvIdx;
                                }
                                else if (ghostCount == 3)
                                {
                                    ghostIdx2 = charSrvIdx;
                                }
                            }
                            else if (hDef.gameMonster.treeHeart)
                            {
                                heartIdx = charSrvIdx;
                            }
                        }
                    }
                    bool heartExists = false;
                    if (heartIdx > -1)
                    {
                        // Heart exists...
                        heartExists = true;
                        Character hC = CharMgr.character[heartIdx];
                        Bestiary.monsters.MonsterDef hDef = Bestiary.monsters.MonsterCatalog.monsterDef[hC.monsterIdx];
                        // Get heart stage!
                        int heartStage = 1;
                        // The stage rises as HP falls below field 25 and then field 26 of the
                        // heart, each read as a percentage of max HP. For example, field 25
                        // holding 50 with 400 max HP gives stage 2 below 200 HP.
                        if (hC.hp < hDef.gameMonster.GetFieldFloat(25) / 100f * hC.stats.GetMaxHP())
                        {
                            heartStage = 2;
                        }
                        if (hC.hp < hDef.gameMonster.GetFieldFloat(26) / 100f * hC.stats.GetMaxHP())
                        {
                            heartStage = 3;
                        }
                        // A dead or dying heart counts as gone. Stage 0 then blocks all spawning.
                        if (hC.hp <= 0f || hC.dyingFrame > 0f)
                        {
                            heartExists = false;
                            heartStage = 0;
                        }
                        // Spawns one ghost per pass while there are fewer ghosts than the stage,
                        // unless the heart is playing "activate". The new ghost appears within
                        // ±800 px sideways and up to 400 px above the heart.
                        if (ghostCount < heartStage)
                        {
                            if (hC.anim.animName != "activate")
                            {
                                // Not enough ghosts, spawn one!
                                int newIdx = CharMgr.AddCharacter(CharMgr.character[heartIdx].loc + Rand.GetRandomVec2(-800f, 800f, -400f, 0f), Rand.GetRandomInt(0, 2), "treeghost");
                                // A negative index means no ghost was added, so nothing is
                                // announced.
                                if (newIdx > -1)
                                {
                                    NetworkEvents.OnCharacterAdd(CharMgr.character[newIdx]);
                                }
                            }
                        }
                    }
                    if (monsterDef.gameMonster.treeGhost)
                    {
                        if (!heartExists)
                        {
                            // Once the heart is gone, each ghost records one global kill, guarded
                            // by dyingFrame, and keeps playing its dying animation.
                            if (c.dyingFrame < 1f)
                            {
                                ProjectMage.player.PlayerBestiary.AddGlobalKill(c);
                                c.dyingFrame = 1f;
                            }
                            c.anim.SetAnim("hoverdie", false, true);
                        }
                    }
                    // Only the first three ghosts are checked. If none of them is possessing and
                    // this caller is a ghost, it starts possessing itself.
                    if (ghostIdx0 > -1 || ghostIdx1 > -1 || ghostIdx2 > -1)
                    {
                        if (ghostIdx0 > -1 && CharMgr.character[ghostIdx0].charAI.job.job == JOB_POSSESS)
                        {
                            // We found one to possess!
                        }
                        else if (ghostIdx1 > -1 && CharMgr.character[ghostIdx1].charAI.job.job == JOB_POSSESS)
                        {
                            // We found one to possess!
                        }
                        else if (ghostIdx2 > -1 && CharMgr.character[ghostIdx2].charAI.job.job == JOB_POSSESS)
                        {
                            // We found one to possess!
                        }
                        else
                        {
                            if (gameMonster.treeGhost)
                            {
                                // Need possess target!
                                if (job != JOB_POSSESS)
                                {
                                    // Let's look for one!
                                    InitJob(JOB_POSSESS);
                                }
                            }
                        }
                    }
                }
            }
        }//==============================

        /// <summary>
        /// Writes movement keys toward the target. When tooClose is set it backs away instead: with
        /// backup keys if the monster can back up, otherwise by running away.
        /// </summary>
        private void MoveCloser(Character c, Bestiary.monsters.MonsterDef monsterDef, Character targ, bool tooClose)
        {
            // Dead zone in pixels: 32 plus half of any shadow width above 50. A shadow width of 70
            // gives 42.
            float diff = 32f;
            if (monsterDef.shadowWidth > 50)
            {
                diff += (float)(monsterDef.shadowWidth - 50) / 2f;
            }

            // Backing away is skipped when a ledge lies on the side being moved toward.
            if (tooClose)
            {
                if (c.loc.X > targ.loc.X)
                {
                    if (!CheckEnd(Character.FACE_RIGHT))
                    {
                        if (monsterDef.gameMonster.canBackup)
                        {
                            c.keys.keyLeftBackup = true;
                            SmoothBackup(c);
                        }
                        else
                        {
                            c.keys.keyRightRun = true;
                        }
                    }
                }
                else
                {
                    if (!CheckEnd(Character.FACE_LEFT))
                    {
                        if (monsterDef.gameMonster.canBackup)
                        {
                            c.keys.keyRightBackup = true;
                            SmoothBackup(c);
                        }
                        else
                        {
                            c.keys.keyLeftRun = true;
                        }
                    }
                }
            }
            else
            {
                // Vertical keys only fire outside the dead zone, and a smaller Y is higher up.
                if (c.loc.Y > targ.loc.Y + diff)
                {
                    c.keys.keyUp = true;
                }
                else if (c.loc.Y < targ.loc.Y - diff)
                {
                    c.keys.keyDown = true;
                }
                if (c.loc.X > targ.loc.X + diff)
                {
                    // The ledge check is skipped when the character's state value is 1.
                    if (!CheckEnd(Character.FACE_LEFT) || c.state == 1)
                    {
                        c.keys.keyLeftRun = true;
                    }
                }
                else if (c.loc.X < targ.loc.X - diff)
                {
                    if (!CheckEnd(Character.FACE_RIGHT) || c.state == 1)
                    {
                        c.keys.keyRightRun = true;
                    }
                }
            }
        }

        /// <summary>
        /// First turns toward the target by running at it, then holds block and keeps spacing while
        /// a shield animation is playing.
        /// </summary>
        private void DoBlock(Character c, Character targ)
        {
            if (c.loc.X > targ.loc.X && c.face == Character.FACE_RIGHT)
            {
                c.keys.keyLeftRun = true;
            }
            else if (c.loc.X < targ.loc.X && c.face == Character.FACE_LEFT)
            {
                c.keys.keyRightRun = true;
            }
            else
            {
                // Spacing only applies during the listed shield animations, so the character does
                // not drift before the shield is up.
                c.keys.keyBlock = true;
                string an = c.anim.animName;
                if (
                    an == "gshieldin" || an == "shield" || an == "shieldin" ||
                    an == "shieldadv" || an == "shieldret" || an == "shieldblock"
                    )
                {
                    // Beyond attackRangeMax it advances. Inside 90% of it, it steps away. Between
                    // 90% and 100% it holds position.
                    if (c.loc.X > targ.loc.X + attackRangeMax)
                    {
                        c.keys.keyLeftRun = true;
                    }
                    else if (c.loc.X < targ.loc.X - attackRangeMax)
                    {
                        c.keys.keyRightRun = true;
                    }
                    else if (c.loc.X > (targ.loc.X - (attackRangeMax * 0.9f)) && c.loc.X < (targ.loc.X + (attackRangeMax * 0.9f)))
                    {
                        if (c.loc.X > targ.loc.X)
                        {
                            c.keys.keyRightRun = true;
                        }
                        else
                        {
                            c.keys.keyLeftRun = true;
                        }
                    }
                    // Never runs off a ledge while shielding.
                    if (c.keys.keyRightRun && CheckEnd(Character.FACE_RIGHT))
                    {
                        c.keys.keyRightRun = false;
                    }
                    if (c.keys.keyLeftRun && CheckEnd(Character.FACE_LEFT))
                    {
                        c.keys.keyLeftRun = false;
                    }
                    // While in "shieldblock", it counter-attacks once the script's gotos entry 1
                    // is set (above −1).
                    if (c.anim.animName == "shieldblock" && c.script.gotos[1] > -1)
                    {
                        c.keys.keyAttack = true;
                    }
                }
            }
        }

        /// <summary>
        /// Fires the reach attack and runs at the target. Resetting the idle timer spaces out the
        /// next reach attack by at least 4 s.
        /// </summary>
        private void DoReachAtk(Character c, Character targ)
        {
            c.keys.keyReachAtk = true;
            timeSinceAtk = 0f;
            if (c.loc.X > targ.loc.X)
            {
                c.keys.keyLeftRun = true;
            }
            else
            {
                c.keys.keyRightRun = true;
            }
        }

        /// <summary>
        /// Presses one of the allowed attacks, picked at random, and runs at the target. Resetting
        /// leapWarp makes a leap or warp start over after an attack. The caller passes at least one
        /// allowed move.
        /// </summary>
        private void DoAttack(Character c, Character targ, bool canAttack, bool canStrong, bool canSpecial)
        {
            timeSinceAtk = 0f;
            // Attack!
            if (NetworkMgr.Instance.InControlOfCharacter(c))
            {
                switch (GetRandomAttackOption(canAttack, canStrong, canSpecial))
                {
                    case OPT_ATTACK:
                        c.keys.keyAttack = true;
                        charAI.leapWarp.Reset();
                        break;
                    case OPT_STRONG:
                        c.keys.keyStrong = true;
                        charAI.leapWarp.Reset();
                        break;
                    case OPT_SPECIAL:
                        c.keys.keySpecial = true;
                        charAI.leapWarp.Reset();
                        break;
                }
                if (c.loc.X > targ.loc.X)
                {
                    c.keys.keyLeftRun = true;
                }
                else
                {
                    c.keys.keyRightRun = true;
                }
            }

            // Casts spells...
            if (c.IsMage() && NetworkMgr.Instance.IsHost())
            {
                // For a mage on the host, the phase can replace the attack. Some phases summon or
                // warp and clear the attack keys. A boss in phases 0, 1, 4 or 9 moves to phase 6
                // instead. Other phases keep the attack.
                ProjectMage.gamestate.mage.Mage mage = ProjectMage.gamestate.GameSessionMgr.gameSession.mageMgr.mage[c.mageIdx];
                // Delay warping...
                mage.pursueWarpTimer = Rand.GetRandomFloat(-10f, 0f);
                switch (mage.GetPhase())
                {
                    case 0:
                    case 1:
                    case 4:
                    case 9:
                        if (c.boss)
                        {
                            mage.SetPhase(6);
                        }
                        else
                        {
                            c.keys.keySummon = true;
                            c.keys.keyAttack = false;
                            c.keys.keyStrong = false;
                            c.keys.keySpecial = false;
                        }
                        break;
                    case 14:
                        c.keys.keySummon = true;
                        c.keys.keyAttack = false;
                        c.keys.keyStrong = false;
                        c.keys.keySpecial = false;
                        break;
                    case 2:
                    case 5:
                    case 7:
                    case 8:
                    case 10:
                    case 11:
                    case 13:
                        c.keys.keyWarp = true;
                        c.keys.keyAttack = false;
                        c.keys.keyStrong = false;
                        c.keys.keySpecial = false;
                        break;
                }
            }
        }

        /// <summary>
        /// Packs the allowed options into the buffer and returns one at random. For example, strong
        /// and special allowed gives [STRONG, SPECIAL] with optNum 2.
        /// </summary>
        private int GetRandomAttackOption(bool canAttack, bool canStrong, bool canSpecial)
        {
            int optNum = 0;
            if (canAttack)
            {
                attackOption[optNum] = OPT_ATTACK;
                optNum++;
            }
            if (canStrong)
            {
                attackOption[optNum] = OPT_STRONG;
                optNum++;
            }
            if (canSpecial)
            {
                attackOption[optNum] = OPT_SPECIAL;
                optNum++;
            }
            // With no option allowed, the result would come from stale buffer contents, so callers
            // only reach this with at least one allowed.
            return attackOption[Rand.GetRandomInt(0, optNum)];
        }//=================

        /// <summary>
        /// Returns true when the character should not walk further in the given direction: no
        /// walkable tile ahead, or a type-1 cell two rows above the tile ahead. Cells are 64×48 px.
        /// </summary>
        public bool CheckEnd(int face)
        {
            Character c = charAI.character;

            // Check to see if there is a ledge where the character is trying to walk...
            int c_x = (int)(c.loc.X / 64f);
            // Pixel position to tile. For example, loc (130, 100) gives tile (2, 2).
            int c_y = (int)(c.loc.Y / 48f);
            bool canWalkTo = false;
            bool checkAbove = false;
            // Bounds keep the one-tile look ahead and below inside the map (the look two above
            // counts as open above the top row); outside them canWalkTo stays false, so the
            // result is true (treated as an edge).
            if (c_x > 0 &&
                c_x < ProjectMage.gamestate.GameSessionMgr.gameSession.mapMgr.map.xUnits - 1 &&
                c_y > 1 &&
                c_y < ProjectMage.gamestate.GameSessionMgr.gameSession.mapMgr.map.yUnits - 1)
            {
                int curType = ProjectMage.gamestate.GameSessionMgr.gameSession.mapMgr.map.col[c_x, c_y].col;
                // An empty cell (0) under the character's tile-row means it stands at the top of
                // the tile below, so that tile's type is used.
                if (curType == 0)
                {
                    curType = ProjectMage.gamestate.GameSessionMgr.gameSession.mapMgr.map.col[c_x, c_y + 1].col;
                }
                // Find the ahead tile... (also get the one two tiles down/up, which allows for some jumping situations)
                int ahead_x = c_x;
                int ahead_y = c_y;
                int checkType;
                int tmp;
                // Facing right, cell types 2 and 6 under the character move the checked tile up a
                // row; facing left, types 3 and 7 do the same.
                if (face == Character.FACE_RIGHT)
                {
                    if (curType == 2 ||
                        curType == 6)
                    {
                        ahead_y--;
                    }
                    ahead_x++;
                    checkType = ProjectMage.gamestate.GameSessionMgr.gameSession.mapMgr.map.col[ahead_x, ahead_y].col;
                    switch (checkType)
                    {
                        // An empty tile ahead is walkable only if the tile under it has one of the
                        // listed types, which differ by direction.
                        case 0:
                            tmp = ProjectMage.gamestate.GameSessionMgr.gameSession.mapMgr.map.col[ahead_x, ahead_y + 1].col;
                            switch (tmp)
                            {
                                case 1:
                                case 3:
                                case 5:
                                case 7:
                                case 8:
                                case 9:
                                    canWalkTo = true;
                                    break;
                            }
                            break;
                        case 2:
                        case 6:
                            // A type 2 or 6 tile ahead only counts as walkable when the check was
                            // already moved up a row.
                            if (ahead_y < c_y)
                            {
                                // Trying to go up...
                                canWalkTo = true;
                            }
                            break;
                        case 1:
                        case 3:
                        case 5:
                        case 7:
                        case 8:
                            canWalkTo = true;
                            break;
                    }
                    // Check higher location for plate...
                    tmp = ahead_y < 2 ? 0 : ProjectMage.gamestate.GameSessionMgr.gameSession.mapMgr.map.col[ahead_x, ahead_y - 2].col;
                    // A type-1 cell two rows above the tile ahead makes the result true even when
                    // the tile ahead is walkable.
                    if (tmp == 1)
                    {
                        checkAbove = true;
                    }
                }
                else
                {
                    // Mirror of the right-facing checks, with the types for the left side.
                    if (curType == 3 ||
                        curType == 7)
                    {
                        ahead_y--;
                    }
                    ahead_x--;
                    checkType = ProjectMage.gamestate.GameSessionMgr.gameSession.mapMgr.map.col[ahead_x, ahead_y].col;
                    switch (checkType)
                    {
                        case 0:
                            tmp = ProjectMage.gamestate.GameSessionMgr.gameSession.mapMgr.map.col[ahead_x, ahead_y + 1].col;
                            switch (tmp)
                            {
                                case 1:
                                case 2:
                                case 5:
                                case 6:
                                case 8:
                                case 9:
                                    canWalkTo = true;
                                    break;
                            }
                            break;
                        case 3:
                        case 7:
                            if (ahead_y < c_y)
                            {
                                // Trying to go up...
                                canWalkTo = true;
                            }
                            break;
                        case 1:
                        case 2:
                        case 5:
                        case 6:
                        case 9:
                            canWalkTo = true;
                            break;
                    }
                    // Check higher location for plate...
                    tmp = ahead_y < 2 ? 0 : ProjectMage.gamestate.GameSessionMgr.gameSession.mapMgr.map.col[ahead_x, ahead_y - 2].col;
                    if (tmp == 1)
                    {
                        checkAbove = true;
                    }
                }
            }
            // Should we fall off?
            if (!checkAbove &&
                Bestiary.monsters.MonsterCatalog.monsterDef[c.monsterIdx].gameMonster.canFallOff &&
                charAI.targetIdx > -1 &&
                CharMgr.character[charAI.targetIdx].loc.Y > (c.loc.Y + 100f)
                )
            {
                // A monster that can fall off, with a target more than 100 px below, gets false
                // here (checkAbove is false), so it keeps walking even off a ledge.
                return checkAbove;
            }
            // True when there is no walkable tile ahead or a type-1 cell sits above it.
            return !canWalkTo | checkAbove;
        }//=====================

        /// <summary>
        /// One random generator shared by every job instance. It is named Rand, so the calls above
        /// go through this field.
        /// </summary>
        static Rand Rand = new Rand();

        /// <summary>
        /// Copies the reach, cooldown and shield values from the catalog entry and starts with
        /// every move and the shield ready. Call it before Update.
        /// </summary>
        internal void Init()
        {
            // Find character...
            Character c = charAI.character;
            ProjectMage.Monsters.GameMonster gameMonster = Bestiary.monsters.MonsterCatalog.monsterDef[c.monsterIdx].gameMonster;
            attackRangeMin = gameMonster.GetAttackRangeMin();
            attackRangeMax = gameMonster.GetAttackRangeMax();
            attackRangeVert = gameMonster.GetAttackRangeVert();
            attackCooldownMax = gameMonster.GetAttackCooldown();
            strongRangeMin = gameMonster.GetStrongRangeMin();
            strongRangeMax = gameMonster.GetStrongRangeMax();
            strongRangeVert = gameMonster.GetStrongRangeVert();
            strongCooldownMax = gameMonster.GetStrongCooldown();
            specialRangeMin = gameMonster.GetSpecialRangeMin();
            specialRangeMax = gameMonster.GetSpecialRangeMax();
            specialRangeVert = gameMonster.GetSpecialRangeVert();
            specialCooldownMax = gameMonster.GetSpecialCooldown();
            attackCooldown = 0f;
            strongCooldown = 0f;
            specialCooldown = 0f;
            shieldCooldownMax = gameMonster.GetShieldCooldown();
            shieldTimeMax = gameMonster.GetShieldTime();
            shieldCooldown = 0f;
            shieldTime = 0f;

            // Hovering monsters start with a hover target at their own spot and zero trajectory,
            // so they hold still until a job moves them.
            if (gameMonster.hover)
            {
                c.hoverTarg = c.loc;
                c.hoverTraj = new Vector2();
            }
        }//=======================================
    }
}
