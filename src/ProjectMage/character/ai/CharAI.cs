/*
 * Runs one character's AI each frame through three alert states (inactive, suspicious and
 * alerted). It keeps a target index into CharMgr.character and hands per-state behavior to a
 * CharAIJob, while CharAILeapWarp handles leaps and warps. Update clears the character's keys,
 * then counts alertFrame down and searches through FindNearestTarg. That search filters candidates
 * by existence, death or warp, leash distance, line of sight, arena bounds, open dialogs and the
 * symmetric GetHostile test. GetHostileOneWay decides hostility from player slots, factions, PvP
 * and gauntlet flags, and both sides' monster category and traits.
 */
using System;
using System.Linq;

using Common;
using ProjectMage.player;
using ProjectMage.gamestate;
using ProjectMage.gamestate.arenastate;
using Bestiary.monsters;
using Bestiary.monsters.types;
using ProjectMage.Monsters;
using ProjectMage.map.arena;

namespace ProjectMage.character.ai
{
    public class CharAI
    {
        /// <summary>
        /// Static, so every CharAI instance draws from this one Rand object.
        /// </summary>
        private static Rand Rand = new Rand();

        /// <summary>
        /// Index into CharMgr.character of the current target, or -1 for none; Update resets it to
        /// -1 when it points past the array or at a slot that no longer exists.
        /// </summary>
        public int targetIdx;
        public Character character;
        public CharAIJob job;
        public CharAILeapWarp leapWarp;

        public const int ALERT_STATE_INACTIVE = 0;
        public const int ALERT_STATE_SUSPICIOUS = 1;
        public const int ALERT_STATE_ALERTED = 2;
        
        /// <summary>
        /// Countdown for the current alert state, decreased by frameTime in Update; while inactive
        /// it times the next search, while suspicious or alerted it times how long that state
        /// lasts.
        /// </summary>
        public float alertFrame = 0;
        public int alertState = ALERT_STATE_INACTIVE;

        public bool active = false;
        /// <summary>
        /// When set, FindNearestTarg shrinks the leash range from 1000 to 500 units.
        /// </summary>
        public bool distracted = false;   
        public CharAI(Character character)
        {
            this.character = character;
            this.job = new CharAIJob(this);
            // CharAILeapWarp keeps this back-reference and reads character and targetIdx through
            // it.
            this.leapWarp = new CharAILeapWarp(this);
        }
        public float aggroSwitchFrame = 0;
        public float backupTurnFrame;
        public void Update(float frameTime)
        {

            // && binds tighter than ||, so this means an index past the end, or a non-negative
            // index whose slot no longer exists; a -1 target passes through untouched.
            if (targetIdx >= CharMgr.character.Length || targetIdx >= 0 && !CharMgr.character[targetIdx].exists)
            {
                targetIdx = -1;
            }

            if (aggroSwitchFrame > 0f) {
                aggroSwitchFrame -= frameTime;
            }

            // Keys are cleared every frame so no input from the previous frame carries over;
            // during the boss splash the method returns right after, leaving the character with no
            // input at all.
            character.keys.Clear();
            if ( GameSessionMgr.gameSession.bossSplash.active ) {
                return;

            }
            // A tree ghost in job 6 is put back into the alerted state on any frame it is found
            // outside it, so the suspicious demotion below never lasts while that job runs.
            if ( MonsterCatalog.monsterDef[this.character.monsterIdx].gameMonster.treeGhost && this.job.job == 6 && this.alertState != ALERT_STATE_ALERTED ) {
                this.alertState = ALERT_STATE_ALERTED;
                this.alertFrame = 10;
            }
            switch (alertState)
            {
                case ALERT_STATE_INACTIVE:
                    

                    // An inactive boss only wakes when its arena reports it as the active boss;
                    // otherwise alertFrame is held at 1, so while frameTime stays under 1 the
                    // countdown below never goes negative and FindNewTarget is not called.
                    if (character.boss) {
                        if (GameSessionMgr.gameSession.mapMgr.arenas.IsActiveBoss(character)) {
                            // Searches with line of sight first; if nothing is visible the boss
                            // falls back to the main player's character so the fight starts with a
                            // target.
                            this.targetIdx = FindNearestTarg(true);
					        if (this.targetIdx < 0) this.targetIdx = PlayerMgr.GetMainPlayer().GetCharacter().ID;
					
                            alertState = ALERT_STATE_ALERTED;                            
					        alertFrame = Rand.GetRandomFloat(10,20);							
                            job.InitJob(3);
                        } else {
                            alertFrame = 1;
                        }
                        
                    }
                    
                    // A mage character past its waiting stage takes a random active player
                    // character as target and goes alerted; the boss flag is passed into that
                    // choice.
                    if (character.mageIdx > -1 && GameSessionMgr.gameSession.mageMgr.IsMageBeyondWaiting(character)) {
                        this.targetIdx = PlayerMgr.GetRandomActivePlayerCharacterTarg(character.boss);
                        if (targetIdx > -1) {
                            alertState = ALERT_STATE_ALERTED;
					        alertFrame = Rand.GetRandomFloat(10,20);							
                            job.InitJob(3);
                        }
                    }
                    

                    // When this countdown drops below zero it is re-armed with a random 1 to 2 and
                    // a full target search runs, so an idle character looks around roughly every
                    // one to two time units.
                    this.alertFrame -= frameTime;
                    if (alertFrame < 0)
                    {
                        alertFrame = Rand.GetRandomFloat(1, 2);
                        FindNewTarget();
                    }
                break;

                case ALERT_STATE_SUSPICIOUS:				
			        job.Update(frameTime);
			
			        // Searching only when the whole-number part of alertFrame changes limits the
			        // line-of-sight scan to about once per unit of time; 3.2 to 2.9 searches, 2.9
			        // to 2.4 does not. The cast truncates toward zero, so 0.4 and -0.3 both give 0
			        // and that step does not search.
			        float frame2 = alertFrame;
			        alertFrame -= frameTime;
			        if (((int)(frame2)) != ((int)(alertFrame)))	{
				        targetIdx = FindNearestTarg(true);
				        if (targetIdx > -1) {
						    alertState = ALERT_STATE_ALERTED;
                            alertFrame = Rand.GetRandomFloat(10,20);							
                            // Sets the job and its timer directly instead of through InitJob,
                            // unlike the other transitions into the alerted state.
                            job.job = CharAIJob.JOB_ATTACK;
                            job.jobFrame = Rand.GetRandomFloat(5,10);
					
				        }
			        }
			
			        // Suspicion that runs out without finding anything drops the character back to
			        // inactive with a fresh 1 to 2 wait.
			        if (alertFrame < 0) {
				        alertState = ALERT_STATE_INACTIVE;
				        alertFrame = Rand.GetRandomFloat(1,2);				
			        }

                break;
                case ALERT_STATE_ALERTED:
                    job.Update(frameTime);
                    // An alerted boss has alertFrame pinned to 5 every frame, so it never leaves
                    // this state while frameTime stays below 5. If it lost its target while
                    // active, it first tries a visible target, then a random active player.
                    if (character.boss) {
                        if (GameSessionMgr.gameSession.mapMgr.arenas.IsActiveBoss(character) && targetIdx < 0) {
                            this.targetIdx = FindNearestTarg(true);
					        if (this.targetIdx < 0) this.targetIdx = PlayerMgr.GetRandomActivePlayerCharacterTarg(character.boss);
					        // A target gained mid-attack restarts the attack job timer with a
					        // random 5 to 10.
					        if (targetIdx >= 0 && job.job == CharAIJob.JOB_ATTACK) {
						        job.jobFrame = Rand.GetRandomFloat(5f,10f);
					        }
                        }

                        alertFrame = 5;
                    }

                    // Mages past waiting are pinned the same way and reacquire through
                    // FindNearestTarg(false), which ignores walls.
                    if (character.mageIdx > -1 && GameSessionMgr.gameSession.mageMgr.IsMageBeyondWaiting(character)) {
                        this.alertFrame = 5f;
                        if (targetIdx < 0) {
                            this.targetIdx = FindNearestTarg(false);
					        if (targetIdx < 0) this.targetIdx = PlayerMgr.GetRandomActivePlayerCharacterTarg(character.boss);
                            if (targetIdx >= 0 && job.job == CharAIJob.JOB_ATTACK) {
                                job.jobFrame = Rand.GetRandomFloat(5f,10f);
                            }
                        }
                    }

                    alertFrame -= frameTime;
                    // When the alert runs out, player-controlled characters search again instead
                    // of calming down; others become suspicious for 10 to 20, with job 1 or 2
                    // picked by a coin toss.
                    if (alertFrame < 0)
                    {
                        if ( character.IsPlayer() ) {                            
                            FindNewTarget();
                        } else {
                            alertState = ALERT_STATE_SUSPICIOUS;
                            alertFrame = Rand.GetRandomFloat(10,20);
                            this.job.job = Rand.CoinToss(0.5f) ? 1 : 2;
                        }
                    }
                break;
            }

        }

        /// <summary>
        /// Retargets after an alert countdown expires. A hostile target in sight makes the
        /// character alerted and restarts the attack job. Otherwise only a player-controlled
        /// character falls back to a non-hostile character from the first seven slots.
        /// </summary>
        private void FindNewTarget()
        {

            if ( MonsterCatalog.monsterDef[this.character.monsterIdx].gameMonster.treeGhost ) {
                if ( this.job.job == 6 ) { //Ghosts with trees will hide instead of finding new.
                    return;
                }
            }
            this.targetIdx = FindNearestTarg(true);
            if (targetIdx > -1)
            {
                this.alertState = ALERT_STATE_ALERTED;
                this.alertFrame = Rand.GetRandomFloat(10,20);
                this.job.InitJob(CharAIJob.JOB_ATTACK);
            } else if (character.IsPlayer()) {

                // Only slots 0 to 6 are checked and the loop does not stop at a match, so the last
                // existing non-hostile character in that range wins, with a 1 alert timer and job
                // 5.
                for(int i=0;i<7;i++) {

                    Character c = CharMgr.character[i];

                    if (c.exists) {
                        if (c != this.character) {
                            if (!this.GetHostile(c)) {
                                this.targetIdx = i;
                                alertState = ALERT_STATE_ALERTED;
                                this.alertFrame = 1;
                                job.InitJob(5);


                            }

                        }


                    }


                }

            }
        }

        /// <summary>
        /// Returns the CharMgr.character index of the nearest valid target by squared distance, or
        /// -1. On equal distances the lower index is kept, since only a strictly smaller distance
        /// replaces the pick. With lineOfSight false, walls are ignored but every other filter
        /// still applies.
        /// </summary>
        public int FindNearestTarg(bool lineOfSight)
        {
            //Carefull not to snipe targets from arena to normal areas.
            int affectedArena = GameSessionMgr.gameSession.mapMgr.arenas.GetInArenaBounds(this.character.loc);
            // A character standing in an arena that is not the active one is treated as outside
            // any arena, so the arena filters below see -1.
            if ( affectedArena > -1 ) {
                if ( GameSessionMgr.gameSession.mapMgr.arenas.active != affectedArena ) {
                    affectedArena = -1;
                }
            }
            int nearestIdx = -1;
            float nearestDistance = 0;

            MonsterDef monsterDef = MonsterCatalog.monsterDef[this.character.monsterIdx];
            // Beam-buffed characters invert the search: they pick non-hostile monsters without
            // beamBuff rather than hostile targets (see the GetHostile(targ) != beam test).
            bool beam = monsterDef.gameMonster.beamBuff;
            // A set script goto in slot 18 limits targets to player-controlled characters and
            // turns on the rising-leap priority below.
            bool dontChaseNonCoop = character.script.gotos[18] > -1;
            //With refraction wraith mechanics, we only want to target players.
            if (monsterDef.gameMonster.refractWraith) {
                // The value returned here is a PlayerMgr.player slot index, not a character index.
                // Each later BlueHeart player replaces the pick on a coin toss, so with three
                // candidates the odds are 1/4, 1/4 and 1/2 from first to last.
                int targetOut = -1;
                for (int i = 0; i < 7; i ++ ) {
                    if (PlayerMgr.player[i].active && PlayerMgr.player[i].faction.GetFaction() == PlayerFactions.BlueHeart) {
                        if (targetOut == -1) {
                            targetOut = i;
                        } else {
                            if (Rand.CoinToss(0.5f)) {
                                targetOut = i;
                            }
                        }
                    }
                }
                return targetOut;
            } else if ( beam && character.minionParentIdx > -1 ) {
                // A beam-buffed minion targets its parent without scanning.
                return character.minionParentIdx;
            }
            
            for (int i = 0; i < CharMgr.character.Length; i++)
            {
                if (i != this.character.ID)
                {
                    Character targ = CharMgr.character[i];

                    if (targ.exists)
                    {

                        // Each filter below only clears testTrue, so later checks still run after
                        // a candidate has been rejected.
                        bool testTrue = true;

                        MonsterDef targMonster = MonsterCatalog.monsterDef[targ.monsterIdx];

                        //NPCs are never targeted.
                        if (targMonster.type == MonsterCategory.TYPE_TRAP)
                        {
                            testTrue = false;
                        }
                        if (beam) {
                            if (targMonster.type != MonsterCategory.TYPE_MONSTER) {
                                testTrue = false;
                            } else {
                                if ( targMonster.gameMonster.beamBuff ) {
                                    testTrue = false;
                                }
                            }
                        }

                        //Never target things that are dead or warping.
                        if (targ.dyingFrame > 0 || targ.warp.active)
                        {

                            testTrue = false;
                        }


                        // Squared distance is compared against the squared leash to avoid a square
                        // root; a leash of 1000 means a limit of 1,000,000.
                        float distance = (this.character.loc - targ.loc).LengthSquared();

                        float leashRange = 1000;

                        //Leap ai.
                        //Prioritize the target it's leaping to.
                        if (this.character.state == Character.STATE_AIRBORNE)
                        {
                            if (this.character.traj.Y < 0)
                            {

                                // While rising with slot 18 set, real distance is replaced.
                                // Targets up to 500 to either side and up to 1000 below get
                                // leashRange² - 1, just inside the leash, and all others get
                                // leashRange² + 1, just outside. This uses the 1000 leash before
                                // the distracted check, so a distracted character then compares
                                // 999,999 against 250,000 and rejects every candidate.
                                if ( this.character.script.gotos[18] > -1 ) {
                                    //While rising, prioritize people underneath.
                                    if (targ.loc.X > this.character.loc.X - 500 && targ.loc.X < this.character.loc.X + 500 && targ.loc.Y > this.character.loc.Y && targ.loc.Y < this.character.loc.Y + 1000) {
                                        distance = (leashRange*leashRange) - 1;
                                    } else {
                                        distance = (leashRange*leashRange) + 1;
                                    }
                                }

                            }
                        }
                        if (distracted)
                        {
                            leashRange = 500f;
                        }

                        if (dontChaseNonCoop && targ.playerIdx < 0 ) {
                            testTrue = false;
                        }
                        //Distance to target must be under distance.
                        if (distance < leashRange * leashRange && testTrue)
                        {

                            bool lineOfSightFound = true;
                            if ( lineOfSight ) {
                                // Two rays are tried, from -0.8 and -0.1 of this character's box
                                // height above its location, both ending -0.8 of the target's box
                                // height above the target; either one being clear counts as sight.
                                bool testCenter = this.CheckLineOfSight(this.character.loc + new Vector2(0, monsterDef.boxHeight * -0.8f), targ.loc + new Vector2(0, targMonster.boxHeight * -0.8f));
                                bool testChest = this.CheckLineOfSight(this.character.loc + new Vector2(0, monsterDef.boxHeight * -0.1f), targ.loc + new Vector2(0, targMonster.boxHeight * -0.8f));

                                if(!testCenter && !testChest) {
                                    lineOfSightFound = false;
                                }
                            }


                            //If it's in an affected arena.

                            if (lineOfSightFound && affectedArena > -1 ) {
                                // Inside the active arena, only targets in that same arena
                                // qualify.
                                if ( GameSessionMgr.gameSession.mapMgr.arenas.GetInArenaBounds(targ.loc) != affectedArena) {
                                    lineOfSightFound = false;
                                }
                            }
                            if (lineOfSightFound && targ.playerIdx > -1)
                            {
                                Player player = targ.GetPlayer();
                                if (player != null)
                                {
                                    // Players with an open dialog are skipped.
                                    if (player.dialog.active)
                                    {
                                        lineOfSightFound = false;
                                    }
                                }
                            }
                            // Outside the active arena, targets whose arena index is above the
                            // active one are skipped; indices at or below it pass this check.
                            if (lineOfSightFound && affectedArena == -1 ) {
                                if ( GameSessionMgr.gameSession.mapMgr.arenas.active > -1 ) {
                                    if ( GameSessionMgr.gameSession.mapMgr.arenas.GetInArenaBounds(targ.loc) > GameSessionMgr.gameSession.mapMgr.arenas.active ) {
                                        lineOfSightFound = false;
                                    }
                                }
                            }
                            // Ordinary characters keep hostile candidates and beam-buffed ones
                            // keep non-hostile ones.
                            if ( lineOfSightFound && GetHostile(targ) != beam ) {  

                                if ( nearestIdx == -1 || distance < nearestDistance ) {                                    
                                    nearestIdx = i;
                                    nearestDistance = distance;
                                }

                            }
                        }
                    }
                }

            }
            return nearestIdx;
        }

        /// <summary>
        /// Returns false across collision layers. Otherwise it samples points about every 30 units
        /// along the segment, the count set by the larger of the X and Y spans, and fails only when
        /// a solid point follows at least one free one. Solid samples at the start, as when the
        /// owner point is inside geometry, are ignored. A 300-unit gap samples t = 0, 0.1 up to
        /// 0.9, never the end point; gaps under 30 sample nothing and return true.
        /// </summary>
        public bool CheckLineOfSight(Vector2 owner, Vector2 targ)
        {


            if (CharCols.GetLayer(owner) != CharCols.GetLayer(targ))
            {
                return false;
            }

            Vector2 vec = targ - owner;
            float units = targ.X - owner.X;
            if (units < 0) units = -units;
            float test = targ.Y - owner.Y;
            if (test < 0) test = -test;
            if (test > units) units = test;

            int iUnits = (int)(units / 30);
            int frontTest = 0;
           
            for (int i = 0; i < iUnits; i++)
            {
                bool k = CharCols.TestCol(owner + vec * (float)((float)i / (float)iUnits), false, 0);
                if (k){
                    if (frontTest != 0 ) {
                        return false;
                    }
                } else {
                    frontTest ++;
                }


            }

            return true;
        }

        /// <summary>
        /// Puts the AI into a fresh inactive state with a 1 to 2 wait before its first search, and
        /// resets the leap timer and the job.
        /// </summary>
        internal void Activate()
        {
            leapWarp.Reset();
            active = true;
            alertState = ALERT_STATE_INACTIVE;
            alertFrame = Rand.GetRandomFloat(1, 2);
            job.Init();
        }

        /// <summary>
        /// Hostility is symmetric: either side being hostile to the other is enough, even when the
        /// other side's own rule says no.
        /// </summary>
        public bool GetHostile(Character other)
        {
            return GetHostileOneWay(character, other) || GetHostileOneWay(other,character);
        }

        /// <summary>
        /// Decides whether me treats other as hostile; catalog indices out of range give false. Two
        /// player characters are hostile in PvP when on different slots, or when their factions say
        /// so. After that the answer depends on me's monster category and then other's; every
        /// pairing not listed ends in false.
        /// </summary>
        private static bool GetHostileOneWay( Character me, Character other )
        {

            //Oh boy.

            if (me.monsterIdx < 0 || me.monsterIdx >= MonsterCatalog.monsterDef.Count || other.monsterIdx < 0 || other.monsterIdx >= MonsterCatalog.monsterDef.Count ) {
                return false;
            }

            if ( me.playerIdx > -1 && other.playerIdx > -1 ) {
                if (GameSessionMgr.gameSession.pvpMode && me.playerIdx != other.playerIdx) {
                    return true;
                }
                if (PlayerFaction.GetHostileOneWay(PlayerMgr.player[me.playerIdx].faction.GetFaction(), PlayerMgr.player[other.playerIdx].faction.GetFaction() )) {
                    return true;
                }
            }
            bool isGauntlet = GauntletMgr.IsActive;
            MonsterDef meDef = MonsterCatalog.monsterDef[me.monsterIdx];
            GameMonster meGameMonster = meDef.gameMonster;

            MonsterDef otherDef = MonsterCatalog.monsterDef[other.monsterIdx];
            GameMonster otherGameMonster = otherDef.gameMonster;


            switch ( meDef.type ) {
                case MonsterCategory.TYPE_CRITTER:
                    //Animals that fly away treat players as hostile.
                    if(meGameMonster.fliesAway && other.playerIdx > -1) {
                        return true;
                    }
                
                break;
                case MonsterCategory.TYPE_TRAP:
                    // Traps attack player NPCs, and attack monsters unless friendlyToMonsters is
                    // set; other NPCs, critters and traps fall through to false.
                    switch ( otherDef.type  ) {
                        case MonsterCategory.TYPE_NPC:
                            if ( other.IsPlayer() ) {
                                return true;
                            } else {
                                return false;
                            }
                        case MonsterCategory.TYPE_MONSTER:
                            if ( meGameMonster.friendlyToMonsters ) {
                                return false;
                            }
                            return true;
                        case MonsterCategory.TYPE_CRITTER:
                        break;
                        case MonsterCategory.TYPE_TRAP:
                        break;
                    } 
                break;
                case MonsterCategory.TYPE_NPC:
                    switch ( otherDef.type ) {
                        case MonsterCategory.TYPE_MONSTER:
                                
                            // BlueHeart players never treat refraction wraiths as hostile. Other
                            // players are hostile to a monster only when their faction says so for
                            // that monster's boss flag and the faction is not Shadow.
                            if ( otherGameMonster.refractWraith && me.IsPlayer() && me.GetPlayer().faction.GetFaction() == PlayerFactions.BlueHeart) {
                                return false;
                            }
                            if (me.IsPlayer() && me.GetPlayer().faction.GetIsHostileToMonsters(other.boss)  && me.GetPlayer().faction.GetFaction() != PlayerFactions.Shadow) {
                                return true;
                            }
                            return false;
                    }
                break;
                case MonsterCategory.TYPE_MONSTER:
                    switch (otherDef.type){
                        case MonsterCategory.TYPE_NPC:									
                            if ( other.IsPlayer()) {

                                if ( meGameMonster.refractWraith ) { //Refract wraiths are neutral to BH wizards, hostile to anyone else.
                                    PlayerFactions otherFaction = other.GetPlayer().faction.GetFaction();
                                    if ( otherFaction == PlayerFactions.BlueHeart ) {
                                        return false;
                                    }
                                    return true;
                                }
                                // Non-wraith monsters follow the player faction's hostility toward
                                // monsters, passing this monster's own boss flag; non-player NPCs
                                // break out to false.
                                return PlayerMgr.player[other.playerIdx].faction.GetIsHostileToMonsters(me.boss);
                            }
                        break;
                        case MonsterCategory.TYPE_MONSTER:
                            // In a gauntlet, fighting among minions and mages is switched off, but
                            // haze-burnt monsters are still attacked by minions.
                            if (meGameMonster.minion) {
                                if (otherGameMonster.minion) {
                                    //Minions chase minions if they are not under the same parent,
                                    if (isGauntlet) return false;

                                    if (me.minionParentIdx == other.minionParentIdx) {
                                        return false;
                                    } else {
                                        return true;
                                    }
                                } else if (otherGameMonster.mage) {
                                    if (isGauntlet) return false;
                                    //Mages are always attacked by their minions.
                                    if (me.minionParentIdx == other.ID) {
                                        return false;
                                    } 
                                    return true;
                                } else if (otherGameMonster.hazeBurnt) {
                                    return true;
                                }                            
                            } else if ( meGameMonster.mage ) {
                                // A mage is hostile to every other monster except its own minions,
                                // beam-buffed monsters, and other mages or minions during a
                                // gauntlet.
                                if (otherGameMonster.minion) {
                                    if (isGauntlet) return false;
                                    //Mages dont attack their own minions.
                                    if (other.minionParentIdx == me.ID) {
                                        return false;
                                    }
                                    return true;
                                } else if ( otherGameMonster.beamBuff ) {
                                    return false;          
                                } else if ( otherGameMonster.mage ) {
                                    if ( isGauntlet ) return false;
                                }
                                return true;
                            } else if ( meGameMonster.mob ) {
                                // Undead mobs attack any non-undead monster without beamBuff,
                                // while undead against undead falls through to false. Non-undead
                                // mobs attack only haze-burnt, minion and mage monsters.
                                if ( meGameMonster.undead ) {
                                    if (otherGameMonster.beamBuff) {
                                        //Undead dont aggro mages with beam buff.
                                        return false;
                                    }
                                    if (!otherGameMonster.undead) {
                                        //Undead always aggro non-undead.
                                        return true;                            
                                    }

                                } else {
                                    //Mobs don't attack other mobs.
                                    if (otherGameMonster.mob) {
                                        return false;
                                    }
                                    if (otherGameMonster.hazeBurnt) {
                                        return true;
                                    }
                                    if (otherGameMonster.minion) {
                                        return true;
                                    }
                                    if (otherGameMonster.mage) {
                                        return true;
                                    }                                
                                }
                            }
                        break;                                    
                    }
                break;
                default:
                break;
            }

            return false;
        }
    }
}
