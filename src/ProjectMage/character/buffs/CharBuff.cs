/*
 * Tracks one buff or debuff on a character (its stored power, its remaining time and, for
 * threshold buffs, a build-up meter), and the integer ID picks its behaviour in each switch.
 * SetBuff applies an incoming dose: it refills an empty buff or merges into a running one, and
 * adds build-up that can cross the threshold and trigger a burst of effects. Update runs each
 * frame. A threshold buff first has to build past its limit, and its build decays while it waits.
 * After that the timer counts down, power is paid out in fifth-of-a-second slices as healing, mana
 * or damage, and particles are spawned on fixed timer crossings. The private particle helpers are
 * visual only, and a single static Rand is shared by all instances.
 */
using System;
using ProjectMage.player;
using ProjectMage.gamestate;
using ProjectMage.particles;
using ProjectMage.sfx;
using Common;

namespace ProjectMage.character.buffs
{
    /// <summary>
    /// One instance holds the state of one buff slot on a character, and the ID field picks the
    /// case it takes in the switches below.
    /// </summary>
    public class CharBuff
    {
        /// <summary>
        /// Selects the case in GetBarColor, SetBuff, MakeProcParticles, GetBuildThresh and Update;
        /// an ID that none of them list gets only the generic timer and power handling.
        /// </summary>
        public int ID;
        /// <summary>
        /// Total amount Update pays out over the buff's life; when the buff is reapplied, the part
        /// not yet paid is carried into the new power.
        /// </summary>
        public float power; //first two stats (usually quantity and strength) should always be sufficient so that an uninitialized buff can be used for a one time procedural effect
        /// <summary>
        /// Running total already paid out by Update and reset to 0 on each SetBuff, so power -
        /// powerUsed is what the final frame pays.
        /// </summary>
        public float powerUsed; //third stat should always be the amount of damage done (used to determine forecast)
        /// <summary>
        /// Remaining time, reduced by frameTime in Update; a value of 0 or below marks the buff as
        /// empty, which SetBuff treats as a fresh application.
        /// </summary>
        public float duration;
        /// <summary>
        /// Longest duration applied since the buff was last empty; it divides power to get the
        /// per-tick amount and divides duration for the bar fraction.
        /// </summary>
        public float maxDuration;

        /// <summary>
        /// Raised by addBuild in SetBuff and lowered by half of frameTime per Update while below
        /// buildThresh; going negative clears duration.
        /// </summary>
        public float build; //for buffs with threshholds, this is the buff buildup
        /// <summary>
        /// Recomputed on every Update from the character's current defense, so it follows stat
        /// changes while the buff is active.
        /// </summary>
        public float buildThresh; //threshhold proc
        /// <summary>
        /// Only read in this class, never assigned; when true the buff must build past buildThresh
        /// before its timer runs.
        /// </summary>
        public bool threshhold; //flags that this buff goes into threshhold mode

        /// <summary>
        /// Static, so every CharBuff draws from one shared generator for particle angles, speeds,
        /// positions and coin tosses.
        /// </summary>
        private static Rand Rand = new Rand();
        private bool verbose = false; //turn on to log buff changes to the game console

        public CharBuff(int ID)
        {
            this.ID = ID;
        }

        /// <summary>
        /// Returns a 0 to 1 fill: build progress until the threshold is reached, then the fraction
        /// of time left. For example, build 4 of 10 gives 0.4, and after the proc 3 of 6 seconds
        /// left gives 0.5. Non-threshold buffs return 0.
        /// </summary>
        public float GetBar() //for buffs with a threshhold, get the progress on the buffbar
        {
            if (threshhold)
            {
                if (build < buildThresh)
                {
                    return build / buildThresh;
                }
                else
                {
                    return duration / maxDuration;
                }
            }

            return 0;
        }

        /// <summary>
        /// Mirrors GetBar's two phases: a half-transparent white while building, then a solid
        /// colour per ID with red as the fallback. Non-threshold buffs get fully transparent black.
        /// </summary>
        public Common.Vector4 GetBarColor()
        {
            if (threshhold)
            {
                if (build < buildThresh)
                {
                    return new Common.Vector4(1, 1, 1, 0.5f);
                }
                else
                {
                    switch (ID)
                    {
                        case 13: return new Common.Vector4(0.5f, 0.5f, 0.5f, 1); //Scourge
                        case 10: return new Common.Vector4(0.6f, 0.5f, 0.6f, 1); //Soulbond
                        case 1: return new Common.Vector4(0.0f, 1.0f, 0.0f, 1); //Corrosion
                        case 3: return new Common.Vector4(0.2f, 0.3f, 1.0f, 1); //Chill
                        case 12: return new Common.Vector4(1.0f, 1.0f, 0.0f, 1); //Zap
                        case 8: return new Common.Vector4(1.0f, 0.0f, 1.0f, 1); //Disperse
                        case 9: return new Common.Vector4(1.0f, 0.0f, 0.0f, 1); //Burn
                        default: return new Common.Vector4(1, 0, 0, 1);
                    }
                }
            }

            return new Common.Vector4(0, 0, 0, 0);
        }

        /// <summary>
        /// True only for a threshold buff whose build has reached the limit and whose timer still
        /// has time left, that is, the active phase after a proc.
        /// </summary>
        public bool ThresholdProc()
        {
            if (threshhold && build >= buildThresh && duration > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Applies one dose. IDs 24 to 28 fire a burst on every call, the stored values are then
        /// refilled or merged, and for threshold buffs addBuild is added and checked for a
        /// threshold crossing. addBuild is ignored for non-threshold buffs.
        /// </summary>
        public void SetBuff(float power, float duration, Character c, float addBuild) //sets buff and all other variable according to input params
        {
            // Captured before the refill below can reset build to 0, so the crossing check
            // compares the new build against the value before this call.
            float prevBuild = build;

            if (verbose)
            {
                ProjectMage.hud.GameConsole.WriteLine("Set: " + power.ToString() + "/" + duration.ToString(), true);
            }

            // The burst for these IDs runs before the empty or merge logic and whatever the buff's
            // current state, so reapplying an active buff still plays it.
            switch (ID)
            {
                case 24:
                case 25:
                case 26:
                case 27:
                case 28:
                    {
                        // The burst point sits 60 units above the character's location and is used
                        // for every sound, the blast and all particles below.
                        Vector2 proc = c.loc+new Vector2(0,-60);

                        sfx.Sound.PlaySnd(sfx.Sound.sfxIdx, "blast", proc);
                        switch (ID)
                        {
                            case 24:
                                sfx.Sound.PlaySnd(sfx.Sound.sfxIdx, "firebase", proc);
                                break;
                            case 25:
                                sfx.Sound.PlaySnd(sfx.Sound.sfxIdx, "ice3small", proc);
                                break;
                            case 26:
                                sfx.Sound.PlaySnd(sfx.Sound.sfxIdx, "venom1", proc);
                                break;
                            case 27:
                                sfx.Sound.PlaySnd(sfx.Sound.sfxIdx, "zexlight", proc);
                                break;
                            case 28:
                                sfx.Sound.PlaySnd(sfx.Sound.sfxIdx, "chaoscandles", proc);
                                break;
                        }

                        director.BlastMgr.SetBlast(proc, 0.1f, 0.5f);

                        // Each of the 24 passes adds two particles, 48 in all, each with its own
                        // random angle and a speed of 1000 to 2000 along that angle.
                        for (int i = 0; i < 24; i++)
                        {
                            float dir = Rand.GetRandomFloat(0f, (float)Math.PI * 2f);
                            int effType = 5;

                            // effType defaults to 5, is 4 for IDs 25 and 26, and is 3 for ID 28;
                            // ID 28 switches back to 5 for the second particle of each pair.
                            switch (ID)
                            {
                                case 25:
                                case 26:
                                    effType = 4;
                                    break;
                                case 28:
                                    effType = 3;
                                    break;
                            }

                            ParticleManager.AddParticle(effType, 61, proc, new Vector2((float)Math.Cos((double)dir), (float)Math.Sin((double)dir)) * Rand.GetRandomFloat(1000f, 2000f), 1f, dir, ID, 17, c.ID);
                            dir = Rand.GetRandomFloat(0f, (float)Math.PI * 2f);

                            if (ID == 28)
                            {
                                effType = 5;
                            }

                            ParticleManager.AddParticle(effType, 61, proc, new Vector2((float)Math.Cos((double)dir), (float)Math.Sin((double)dir)) * Rand.GetRandomFloat(1000f, 2000f), 1f, dir, ID, 18, c.ID);
                        }

                        break;
                    }
            }

            // Fresh application: incoming values replace the old ones outright, and a threshold
            // buff restarts its meter at 0 with a newly computed limit.
            if (this.duration <= 0) //base case of empty buff
            {
                this.power = power;
                this.powerUsed = 0;
                this.duration = duration;
                this.maxDuration = duration;

                if (threshhold)
                {
                    this.build = 0;
                    this.buildThresh = GetBuildThresh(c);
                }
            }
            else //general case for a buff already existing
            {
                // Merge: for example, existing power 10 with 4 used plus incoming 5 gives power 11
                // and powerUsed 0. Both timers keep the longer of old and new, so maxDuration can
                // exceed duration after a merge.
                float unusedPower = this.power - this.powerUsed; //the previous power remaining

                this.power = power + unusedPower; //add remaining power together with incoming power
                this.powerUsed = 0;

                if(duration > this.maxDuration) //and update the max duration to longest of the two durations
                {
                    this.maxDuration = duration;
                }

                if (duration > this.duration) //and set the time to the longest of the two durations
                {
                    this.duration = duration;
                }
            }


            // The proc fires only on the call that moves build from below the threshold to or
            // above it. With threshold 10, build 8 plus 3 reaches 11 and fires, and the next call
            // starts at 11 and does not fire again.
            if (threshhold)
            {
                this.build += addBuild;
                if (prevBuild < this.buildThresh && this.build >= this.buildThresh)
                {
                    MakeProcParticles(c);
                }
            }
        }

        /// <summary>
        /// Threshold-crossing effects: ID 12 only plays a sound; IDs 1, 8, 10 and 13 set a blast
        /// and spawn 32 particles at mid-body height, and ID 13 adds two sounds. Other IDs do
        /// nothing here.
        /// </summary>
        private void MakeProcParticles(Character c)
        {
            Bestiary.monsters.MonsterDef monsterDef = Bestiary.monsters.MonsterCatalog.monsterDef[c.monsterIdx];

            switch (ID)
            {
                case 12: 
                    sfx.Sound.PlaySnd(sfx.Sound.sfxIdx, "zexlight", c.loc + new Vector2(0, -50)); return;

                case 1:
                case 8:
                case 10:
                case 13:
                    {
                        if (ID == 13)
                        {
                            sfx.Sound.PlaySnd(sfx.Sound.sfxIdx, "chaosblast2", c.loc + new Vector2(0, -50));
                            sfx.Sound.PlaySnd(sfx.Sound.sfxIdx, "lskullshort", c.loc + new Vector2(0, -50));
                        }
                        // Mid-body height is half the monster definition's shadowHeight above the
                        // character's location, the same point the particles below use.
                        director.BlastMgr.SetBlast(c.loc + new Vector2(0, monsterDef.shadowHeight / -2f), 0.5f, 0.5f);
                        
                        for (int i = 0; i < 32; i++)
                        {
                            // The particle list comes from particle catalog entry 113, keyed by
                            // this buff's ID, and the buff ID is passed as the particle's aux.
                            ParticleManager.AddParticle(ParticleCatalog.particle[113].GetList(ID), 113, c.loc + new Vector2(0, monsterDef.shadowHeight / -2f), new Vector2(), 0f, 0f, 0, ID, c.ID);
                        }

                        break;
                    }
            }
        }

        /// <summary>
        /// Threshold is base + defense × coefficient, with the defense index picked per ID. A
        /// monster with defense 40 gets 10 + 40 × 0.25 = 20, and a player with defense 40 gets 15 +
        /// 40 × 0.025 = 16. IDs not listed keep 10.
        /// </summary>
        private float GetBuildThresh(Character c) //gets build for a character (float)
        {
            float buildThresh = 10; //formula: 10 + (some main stat value * some coefficient)
            Bestiary.monsters.MonsterDef monsterDef = Bestiary.monsters.MonsterCatalog.monsterDef[c.monsterIdx];
            float coefficient = 0.25f;
            float baseBuild = 10f;
            
            // playerIdx above -1 marks a player character, which gets a higher base and a
            // coefficient ten times smaller, so defense moves the threshold far less.
            if (c.playerIdx > -1)
            {
                coefficient = 0.025f;
                baseBuild = 15f;
            }
            
            switch (ID)
            {
                case 1:
                case 10:
                    buildThresh = baseBuild + monsterDef.gameMonster.GetDefense(3, c) * coefficient; 
                    break;
                case 3:
                    buildThresh = baseBuild + monsterDef.gameMonster.GetDefense(2, c) * coefficient;
                    break;
                case 8:
                    buildThresh = baseBuild + monsterDef.gameMonster.GetDefense(5, c) * coefficient;
                    break;
                case 12:
                    buildThresh = baseBuild + monsterDef.gameMonster.GetDefense(4, c) * coefficient;
                    break;
                case 9:
                    buildThresh = baseBuild + monsterDef.gameMonster.GetDefense(0, c) * coefficient;
                    break;
                case 13:
                    buildThresh = baseBuild + monsterDef.gameMonster.GetDefense(5, c) * coefficient;
                    break;
                // A threshold of 0 means any build of 0 or more already counts as reached, so ID
                // 14 skips the build phase.
                case 14:
                    buildThresh = 0;
                    break;

            }

            return buildThresh;
        }

        /// <summary>
        /// Per-frame step: the threshold gate, the timer countdown and payout amount, timed
        /// visuals, then the effects of the payout. Returning early at the gate skips everything
        /// after it.
        /// </summary>
        public void Update(Character c, float frameTime) //the big kahuna
        {
            if (threshhold)
            {
                // Only in game state 1 and only for the local player: if the player's menu has a
                // debuff entry for this ID, it is activated when inactive. The entry is cast to
                // LevelDebuff without a type check.
                if (GameState.state == 1 && c.IsLocalPlayer())
                {
                    player.menu.LevelBase levelBase = ProjectMage.player.PlayerMgr.player[c.playerIdx].menu.GetDebuffLevelByDebuff(this.ID); //auto show buff charms on screen
                    if (levelBase != null)
                    {
                        player.menu.levels.LevelDebuff levelDebuff = (player.menu.levels.LevelDebuff)levelBase;
                        if (!levelDebuff.IsActive())
                        {
                            levelDebuff.Activate();
                        }
                    }
                }

                buildThresh = GetBuildThresh(c); //reassign buildup threshhold

                // While below threshold the timer is frozen and build drains at 0.5 per unit of
                // frameTime. For example, build 2 drains to zero after 4 units, and once it goes
                // negative duration is set to 0, emptying the buff for the next SetBuff.
                if (build < buildThresh) //bypass movement-dependent buffs if not met
                {
                    build -= frameTime * 0.5f;
                    if (build < 0)
                    {
                        duration = 0;
                    }
                    return;
                }
            }

            // Payout has two cases. The frame that takes the timer to zero pays whatever power is
            // unpaid. Otherwise a tick of power / maxDuration / 5 is paid each time the timer
            // crosses a 0.2 boundary. With power 10 and maxDuration 2, ten crossings each pay 1
            // and the last frame pays what remains, 0 here.
            float prevduration = duration;
            duration -= frameTime;

            float damage = 0;
            if (prevduration > 0 && duration <= 0) //damage in last frame
            {
                damage = power - powerUsed;
            }
            else if ((int)(prevduration * 5) != (int)(duration * 5))
            {
                damage = power / maxDuration / 5;
            }

            // Once ID 20's timer falls between 1 and 2 it is set back to 2 on each frame, so it
            // holds there unless one step drops it below 1 or other code changes duration.
            if (ID == 20 && duration > 1 && duration < 2) //jam timer on 2 second intervals
            {
                duration = 2;
            }

            #region particles - doesn't affect gameplay in any fashion
            // Visual effects are tied to the timer crossing thirtieths of a second rather than to
            // frames, and only run when CharMgr.GetVis reports the character visible.
            if ((int)(prevduration * 30) != (int)(duration * 30))
            {
                if (CharMgr.GetVis(c, false))
                {
                    switch (ID) 
                    {
                        case 22:
                            {
                                UpdateBuffShell(c);
                                break;
                            }
                        case 21:
                            {
                                UpdateBuffHeart(c);
                                break;
                            }
                        case 0:
                        case 15:
                        case 16:
                        case 19:
                        case 23:
                            MakeBuffParticles(c, 69, ID);
                            break;
                        case 2: MakeElemParticles(c, 1); break;
                        case 4:
                        case 12: MakeElemParticles(c, 3); break;
                        case 3:
                        case 11: MakeElemParticles(c, 14); break;
                        case 1: MakeElemParticles(c, 4); break;
                        case 10: MakeElemParticles(c, 8); break;
                        case 13: MakeElemParticles(c, 24); break;
                        case 6:
                            // ID 6 skips its haze or burn particles while this character's buff
                            // slot 20 has time left.
                            if (c.buffs.buff[20].duration <= 0)
                            {
                                MakeHazeBurnParticles(c);
                            }
                            break;
                        case 18: MakeHazeBurnParticles(c); break;
                        case 17: MakeInvisParticles(c); break;
                        case 20:
                            {
                                // ID 20's particles appear only in its first and last second.
                                if (duration < 1 || duration > maxDuration - 1)
                                {
                                     c.rects.MakeElemParticles(7, 45, new Vector2(), 0.6f, 1); //reveal visuals
                                }
                                break;
                            }
                    }
                }
            }

            // A second, slower cadence: on each whole-second crossing, ID 6 plays a sound, but
            // only for type 5 monsters whose flags contain 1.
            if ((int)(prevduration * 1) != (int)(duration * 1) && CharMgr.GetVis(c, false))
            {
                switch (ID) //some buffs produce an extra effect every whole second
                {
                    case 6:
                        Bestiary.monsters.MonsterDef monDef = Bestiary.monsters.MonsterCatalog.monsterDef[c.monsterIdx];
                        if (monDef.type == 5 && monDef.flags.Contains(1))
                        {
                            sfx.Sound.PlaySnd(sfx.Sound.sfxIdx, "hint", c.loc);
                        }
                        break; 
                }
            }

            #endregion

            // Payout is recorded in powerUsed before the per-ID effect, so IDs with no case here
            // still use up their power without effect.
            if (damage > 0) //effects that "do something"
            {
                float powerUsedBefore = powerUsed;
                powerUsed += damage;

                switch (ID) //computations on damage
                {
                    // Heal over time, applied only by the local owner or by the host for
                    // non-remote characters, skipped for dying or dead characters, and capped at
                    // max HP. Returning skips the damage numbers below.
                    case 0:
                        {
                            if (c.IsLocalPlayer() ||
                                (NetworkMgr.Instance.IsHost() && !c.IsRemotePlayer()))
                            {
                                if (c.dyingFrame <= 0 && c.hp > 0)
                                {
                                    c.hp += damage;
                                    if (c.hp > c.stats.GetMaxHP())
                                    {
                                        c.hp = c.stats.GetMaxHP();
                                    }
                                }
                            }
                        }
                        return;
                    // Same pattern for mana, capped at max MP; unlike the heal it has no alive
                    // check.
                    case 15:
                        {
                            if (c.IsLocalPlayer() ||
                                (NetworkMgr.Instance.IsHost() && !c.IsRemotePlayer()))
                            {
                                c.mp += damage;
                                if (c.mp > c.stats.GetMaxMP())
                                {
                                    c.mp = c.stats.GetMaxMP();
                                }
                            }
                        }
                        return;
                    case 1:
                    case 2:
                    case 3:
                    case 4:
                    case 10:
                    case 11:
                    case 12:
                    case 13:
                        {
                            //damage effect, only dealt by the local player or the host

                            if (c.IsLocalPlayer() ||
                                (NetworkMgr.Instance.IsHost() && !c.IsRemotePlayer()))
                            {
                                // The tick is scaled by the damage multiplier before DealDamage.
                                float totalDamage = damage * player.PlayerMgr.GetDamageMultiplier(c); 
                                hit.HitManager.DealDamage(c, totalDamage);

                                if (verbose)
                                {
                                    hud.GameConsole.WriteLine("Damage taken: " + totalDamage, true);
                                }

                                // Death from buff damage goes through DoDeath only for ordinary
                                // monsters. Characters marked mage, dieTierBig or devourable are
                                // set back to 3 HP instead, so this damage cannot finish them.
                                if (c.hp <= 0 && c.dyingFrame <= 0)
                                {
                                    Bestiary.monsters.MonsterDef monsterDef = Bestiary.monsters.MonsterCatalog.monsterDef[c.monsterIdx];
                                    if (!monsterDef.gameMonster.mage && !monsterDef.gameMonster.dieTierBig && !monsterDef.gameMonster.devourable) //mages are exempt from this kinda junk
                                    {
                                        hit.HitManager.DoDeath(c, null, false, ID, true, false);
                                    }
                                    else
                                    {
                                        c.hp = 3;
                                    }
                                }
                            }
                        }
                        // The break lets the damage-number code below run on every machine,
                        // including ones that skipped the damage itself.
                        break;
                    default:
                        return;
                }

                // Per-ID variant for the damage number; IDs 3 and 4 keep -1.
                int particleType = -1;
                switch (ID)
                {
                    case 1: particleType = 8; break;
                    case 10: particleType = 12; break;
                    case 11: particleType = 4; break;
                    case 13: particleType = 32; break;
                    case 2: particleType = 2; break;
                    case 12: particleType = 18; break;
                }

                // Ticks below 1 show a number only when the integer part of powerUsed changes, and
                // it shows as 1; for example, ticks of 0.3 show when powerUsed goes from 0.9 to
                // 1.2. Larger ticks fold in this character's earlier numbers still showing past
                // frame 0.2, rewinding each to 0.2 and adding its size.
                float shownDamage = damage;
                if (shownDamage < 1) //force a particle in the case of crazy small damage
                {
                    if ((int)powerUsedBefore != (int)powerUsed)
                    {
                        shownDamage = 1; //forces small damages into the 1 damage case below so that a particle is always made
                    }
                }
                else
                {
                    for (int i = 0; i < ParticleManager.particleList[5].totalParticles; i++)
                    {
                        Particle part = ParticleManager.particleList[5].particle[i];

                        if (part.type == 10 && part.owner == c.ID && part.frame > 0.2f && part.aux == 1)
                        {
                            part.frame = 0.2f;
                            shownDamage += part.size;
                        }
                    }
                }

                if (shownDamage >= 1) //produce particles based on damage done
                {
                    float charmY = c.rects.topVal.Y; //avoid placement overlap with head elem charms
                    Bestiary.monsters.MonsterDef monstdef = Bestiary.monsters.MonsterCatalog.monsterDef[c.monsterIdx];
                    float heightBottom = c.loc.Y - (float)monstdef.shadowHeight * 1f;
                    if (heightBottom > charmY)
                    {
                        charmY = heightBottom;
                    }

                    // The number is placed at the character's X and shadowHeight above its
                    // location. Its aux of 1 is what the merge loop above looks for when folding
                    // later ticks into a new number.
                    ParticleManager.AddAdditiveParticle(10, new Vector2(c.loc.X, heightBottom), new Vector2(), shownDamage, 0.0f, particleType, 1, c.ID);
                }
            }
        }

        /// <summary>
        /// Keeps one front refract particle (list 7, aux 0) and one back particle (list 6, aux 1)
        /// per character. Found particles have their frame rewound to 0.5 instead of being
        /// duplicated, and a new one is spawned only when none is found.
        /// </summary>
        private void UpdateBuffShell(Character c) //updates a Buff Shell
        {
            bool spawnFront = false;
            for (int i = 0; i < ParticleManager.particleList[7].totalParticles; i++) //Renew front buffer
            {
                Particle p = ParticleManager.particleList[7].particle[i];

                if (p.exists && p.type == 116 && p.owner == c.ID && p.aux == 0)
                {
                    p.frame = 0.5f;
                    spawnFront = true;
                }
            }

            if (!spawnFront)
            {
                ParticleManager.AddRefractParticle(116, c.loc, new Vector2(), 0, 0, 0, 0, c.ID);
            }

            bool spawnBack = false;
            for (int i = 0; i < ParticleManager.particleList[6].totalParticles; i++)
            {
                Particle p = ParticleManager.particleList[6].particle[i];

                if (p.exists && p.type == 116 && p.owner == c.ID && p.aux == 1)
                {
                    p.frame = 0.5f;
                    spawnBack = true;
                }
            }

            if (!spawnBack)
            {
                ParticleManager.AddBackRefractParticle(116, c.loc, new Vector2(), 0, 0, 0, 1, c.ID);
            }
        }

        /// <summary>
        /// Same renewal as UpdateBuffShell for one back particle in list 1 with aux 2, followed by
        /// energy particles scaled by shadowHeight / 150, so a shadowHeight of 150 gives scale 1.
        /// </summary>
        private void UpdateBuffHeart(Character c) //updates a Buff Heart
        {
            bool spawnFront = false;
            for (int i = 0; i < ParticleManager.particleList[1].totalParticles; i++) //Renew back buffer
            {
                Particle p = ParticleManager.particleList[1].particle[i];

                if (p.exists && p.type == 116 && p.owner == c.ID && p.aux == 2)
                {
                    p.frame = 0.5f;
                    spawnFront = true;
                }
            }

            if (!spawnFront)
            {
                ParticleManager.AddBackNormalParticle(116, c.loc, new Vector2(), 0, 0, 0, 2, c.ID);
            }

            c.rects.MakeElemParticles(4, 69, new Vector2(), Bestiary.monsters.MonsterCatalog.monsterDef[c.monsterIdx].shadowHeight / 150f, 21); //plain old energy buff particles
        }

        /// <summary>
        /// Spawns the same element's particles twice, once into the back list paired with catalog
        /// entry 39's list and once into that list itself, so they show both behind and in front of
        /// the character.
        /// </summary>
        private void MakeElemParticles(Character c, int elem) //makes elemental particles which match their charm
        {
            c.rects.MakeElemParticles(ParticleManager.GetBackList(ParticleCatalog.particle[39].GetList(elem)), 39, new Vector2(), 0, elem);
            c.rects.MakeElemParticles(ParticleCatalog.particle[39].GetList(elem), 39, new Vector2(), 0, elem);
        }

        /// <summary>
        /// Same back and front pairing as MakeElemParticles, with a drift of half the character's
        /// horizontal trajectory so the particles trail its movement.
        /// </summary>
        private void MakeBuffParticles(Character c, int particleType, int aux)
        {
            c.rects.MakeElemParticles(ParticleManager.GetBackList(ParticleCatalog.particle[particleType].GetList(aux)), particleType, new Vector2(c.traj.X * 0.5f, 0), 0, aux);
            c.rects.MakeElemParticles(ParticleCatalog.particle[particleType].GetList(aux), particleType, new Vector2(c.traj.X * 0.5f, 0), 0, aux);
        }

        private void MakeInvisParticles(Character c) //special case for scourge invis
        {
            // The aux passed is a random integer from Rand.GetRandomInt(0, 2) multiplied by 2.
            c.rects.MakeElemParticles(7, 41, new Vector2(), 0.2f, Rand.GetRandomInt(0,2) * 2);
        }

        /// <summary>
        /// Picks one branch by checking, in this order: monster type 3, refractWraith, monster type
        /// 5 with flag 1 or 2, player or NPC, mage, and otherwise a generic spray. Bestiary
        /// characters get nothing.
        /// </summary>
        private void MakeHazeBurnParticles(Character c) //makes Haze particles OR Burn particles
        {
            Bestiary.monsters.MonsterDef monstDef = Bestiary.monsters.MonsterCatalog.monsterDef[c.monsterIdx];

            if (c.bestiaryChar)
            {
                return;
            }

            if (monstDef.type == 3)
            {
                // Type 1 is chosen once named mage kills reach the definition's first monster
                // field value.
                int type = 0;
                if (monstDef.monsterField[0].iData <= player.PlayerMgr.GetNamedMageKills())
                {
                    type = 1;
                }
                for (int i = 0; i < 2; i++)
                {
                    // Particles are offset horizontally by (face - 0.5) × shadowWidth × -0.5 and
                    // scattered within a quarter width and the full height. The second one gets
                    // aux 1.
                    ParticleManager.AddAdditiveParticle(76, c.loc + new Vector2((c.face - 0.5f) * monstDef.shadowWidth * -0.5f, 0) + Rand.GetRandomVec2(monstDef.shadowWidth * -0.25f, monstDef.shadowWidth * 0.25f, monstDef.shadowHeight * -1f, 0), new Vector2((float)(c.face - 0.5f), 0), 1, 0, type, i == 0 ? 0 : 1, -1);
                }
            }
            else if (monstDef.gameMonster.refractWraith)
            {
                Vector2 tip = c.loc - ScrollManager.scroll;
                // The loop sound plays only when the character is within 1000 units of the scroll
                // position (squared length below 1,000,000), and timer slot 6 limits it to once
                // per 0.5.
                if (tip.LengthSquared() < 1000000)
                {
                    if (sfx.Sound.CanPlayTimerSnd(6) && !c.bestiaryChar) //Custom sound cooldown for this buff
                    {
                        sfx.Sound.PlaySnd(sfx.Sound.sfxIdx, "chaosloop", c.loc + new Vector2(0, -50));
                        sfx.Sound.SetTimer(6, 0.5f);
                    }
                }
                
                for (int i = 0; i < 4; i++) //four particles per visual frame 
                {
                    Vector2 pLoc = c.loc + Rand.GetRandomVec2(-monstDef.shadowWidth * 0.4f, monstDef.shadowWidth * 0.4f, monstDef.shadowHeight * -0.8f, 0);
                    // Particle scale grows with body size: for example, width 200 plus height 450
                    // gives 1, and each particle is spawned at half that.
                    float pSize = ((float)monstDef.shadowWidth + (float)monstDef.shadowHeight) / 650.0f;

                    switch (i)
                    {
                        case 0: ParticleManager.AddRefractParticle(45, pLoc, c.hoverTraj * 0.5f, pSize * 0.5f, 0, 0, 1, c.ID); break;
                        case 1: ParticleManager.AddRefractParticle(45, pLoc, c.hoverTraj * 0.5f, pSize * 0.5f, 0, 0, 4, c.ID); break;
                        case 2: ParticleManager.AddRefractParticle(41, pLoc, c.hoverTraj * 0.5f, pSize * 0.5f, 0, 0, 6, c.ID); break;
                        case 3: ParticleManager.AddRefractParticle(41, pLoc, c.hoverTraj * 0.5f, pSize * 0.5f, 0, 0, 6, c.ID); break;
                    }
                }
            }
            else if (monstDef.type == 5 && c.flag != null && (monstDef.flags.Contains(1) || monstDef.flags.Contains(2)))
            {
                if (monstDef.flags.Contains(1))
                {
                    ParticleManager.AddRefractParticle(41, c.loc + Rand.GetRandomVec2((float)-monstDef.shadowWidth, (float)monstDef.shadowWidth, monstDef.shadowHeight * -0.5f, 0), new Vector2(), 1f, 0f, 0, 12, c.ID);
                    // The additive particle's aux is picked by coin toss between 13 and 14.
                    ParticleManager.AddAdditiveParticle(41, c.loc + Rand.GetRandomVec2((float)-monstDef.shadowWidth * 1f, (float)monstDef.shadowWidth * 1f, monstDef.shadowHeight * -1f, 0), new Vector2(), 1f, 0f, 0, Rand.CoinToss(0.5f) ? 13 : 14, c.ID);

                }
                else
                {
                    int elem = monstDef.gameMonster.GetElem(c);
                    if (elem > 0)
                    {
                        int particleList = ParticleCatalog.particle[25].GetList(elem);
                        Vector2 loc = new Vector2();

                        // A coin toss sends half the particles to the back list in the upper half
                        // of the body and the rest to the front list in the lower half.
                        if (Rand.CoinToss(0.5f))
                        {
                            particleList = ParticleManager.GetBackList(particleList);
                            loc = Rand.GetRandomVec2(-monstDef.shadowWidth * 0.5f, monstDef.shadowWidth * 0.5f, monstDef.shadowHeight * -1f, monstDef.shadowHeight * -0.5f);
                        }
                        else
                        {
                            loc = Rand.GetRandomVec2(-monstDef.shadowWidth * 0.5f, monstDef.shadowWidth * 0.5f, monstDef.shadowHeight * -0.5f, 0);
                        }

                        float size = 1;

                        switch (elem)
                        {
                            case 3: size = 0.7f; break;
                            case 4: size = 0.25f; break;
                            case 5: size = 0.5f; break;
                            case 19: size = 0.65f; break;
                            case 17: size = 0.4f; break;
                            case 12: size = 0.6f; break;
                            case 15: size = 0.6f; break;
                        }

                        // The element's size factor is applied twice: in the spawn size and then
                        // again on the spawned particle. AddParticle returning -1 skips the second
                        // scaling.
                        int guy = ParticleManager.AddParticle(particleList, 25, c.loc + loc, new Vector2(), Rand.GetRandomFloat(0.5f, 1) * size, 0, 0, elem, c.ID);

                        if (guy > -1)
                        {
                            ParticleManager.particleList[particleList].particle[guy].size *= size;
                        }


                        ParticleManager.AddRefractParticle(41, c.loc + Rand.GetRandomVec2((float)-monstDef.shadowWidth, (float)monstDef.shadowWidth, monstDef.shadowHeight * -0.5f, 0), new Vector2(), 1f, 0f, 0, 12, c.ID);

                    }
                }
            }
            else if (c.playerIdx > -1 || c.npcIdx > -1)
            {
                // Players and NPCs need at least one rect. Each of the four particles picks a
                // random rect, skips it if it has zero width, and is placed inside the rect inset
                // 20% from every edge. The first two go to list 3 and the last two to list 0.
                if (c.rects.rectCount < 1)
                {
                    return;
                }
                for (int i = 0; i < 4; i++)
                {
                    int index = Rand.GetRandomInt(0, c.rects.rectCount);
                    int bg = i < 2 ? 3 : 0;
                    if (c.rects.rect[index].Width > 0)
                    {
                        ParticleManager.AddParticle(bg, 45, Rand.GetRandomVec2(c.rects.rect[index].X + c.rects.rect[index].Width * 0.2f, c.rects.rect[index].Right - c.rects.rect[index].Width * 0.2f, c.rects.rect[index].Top + c.rects.rect[index].Height * 0.2f, c.rects.rect[index].Bottom - c.rects.rect[index].Height * 0.2f), new Vector2(), 0.2f, 0f, -1, 5, c.ID);
                    }
                }
            }
            else if (c.mageIdx > -1)
            {
                for (int i = 0; i < 2; i++)
                {
                    // Mages get two rounds of aux 1 and aux 4 particles, with a drift of three
                    // quarters of their horizontal trajectory.
                    c.rects.MakeElemParticles(6, 45, new Vector2(c.traj.X * 0.75f, 0), 0.35f, 1); //makes particles twice for mages because they are so sparse
                    c.rects.MakeElemParticles(6, 45, new Vector2(c.traj.X * 0.75f, 0), 0.35f, 4);
                }
            }
            else
            {
                c.rects.MakeElemParticles(7, 45, new Vector2(c.traj.X * 0.75f, 0), 0.2f, 1);
                c.rects.MakeElemParticles(7, 45, new Vector2(c.traj.X * 0.75f, 0), 0.2f, 4);
            }
        }

        /// <summary>
        /// Applies buff 14 through the character's buff container with power 1 and no build, then
        /// sends the same values plus maxDuration through NetworkEvents.OnSetBuff. GetBuildThresh
        /// gives ID 14 a threshold of 0.
        /// </summary>
        public static void ApplyCenserDebuff(Character character, float duration, float maxDuration = 0)
        {
            character.buffs.SetBuff(14, 1.0f, duration, 0f);
            NetworkEvents.OnSetBuff(character.ID, 14, 1.0f, duration, 0, -1, maxDuration);
        }
    }
}
