/*
 * Base behaviour for particles: the object picked by a particle's type holds no per-particle data
 * apart from the shared random generator, and every method reads and writes the Particle it is
 * given. The default lifecycle has Init set exists and, for player-owned particles, fill the hit
 * values, then Update move the particle along traj and count frame down to zero. Hit and draw code
 * call the many virtual getters, and subclasses override the ones they need. Shared helpers deal
 * area damage on a timed tick, pick the nearest hostile monster and steer a particle toward a
 * target.
 */
using System;
using System.Linq;

using Common;
using LootHero.loot;
using ProjectMage.character;
using ProjectMage.player;

namespace ProjectMage.particles.particles
{
    public class BaseParticle
    {
        /// <summary>
        /// Random generator used by subclasses to vary lifetime, sprite cell, size and spin in Init
        /// and Update.
        /// </summary>
        protected Rand hv = new Rand();

        /// <summary>
        /// Subclasses set p.owner (and the particle's type) before calling this, because the code
        /// below reads p.owner and p.type rather than the owner argument. The other arguments are
        /// not used here.
        /// </summary>
        public virtual void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int aux, int owner)
        {
            p.exists = true;

            // hasHVals stays false unless the owner is a live player character, so monster-owned
            // and ownerless particles never carry hit values.
            p.hasHVals = false;
            //Get hVals from player item
            if (p.owner > -1 && CharMgr.character[p.owner].exists && CharMgr.character[p.owner].playerIdx > -1)
            {
                // Asks the behaviour registered for this particle's type, not this instance, which
                // equipment slot to copy from; -1 means no copy.
                int slotIdx = ParticleCatalog.particle[p.type].UseOwnerStats(p);
                if (slotIdx > -1)
                {
                    Character c = CharMgr.character[p.owner];
                    if (c.playerIdx > -1)
                    {
                        Player player = PlayerMgr.player[c.playerIdx];
                        //Copy equipment to particle for thread safety
                        if (slotIdx == 4 || slotIdx == 32)
                        {
                            // Slot indices 4 and 32 are replaced by the owner's currently selected
                            // weapon slot.
                            slotIdx = player.equipment.GetWeaponSlotIdx();
                        }
                        player.equipment.PopulateHVals(p.hVals, slotIdx, false, true);
                        p.hasHVals = true;
                    }
                }
                else if (NeedsHVals(p))//populate here
                {
                    // Zeroing first means any entry that PopulateHVals does not write reads as 0
                    // instead of a value left over from the particle's previous use.
                    for (int i = 0; i < p.hVals.Length; i++)
                    {
                        p.hVals[i] = 0;
                    }
                    PopulateHVals(p.hVals, p);
                    p.hasHVals = true;
                }
            }
        }

        /// <summary>
        /// Ages a particle faster when its particle list is crowded. Above 100 live particles one
        /// extra frameTime is taken off, and above 200 two are, so with Update's own decrement
        /// lifetime drains at 2x or 3x speed. Example: with 150 live, frame 0.5 and frameTime 0.1,
        /// the particle ends the step at 0.3.
        /// </summary>
        public void TrimFrame(Particle p, float frameTime)
        {
            if (ParticleManager.particleList[p.particleType].totalParticles > 100)
            {
                p.frame -= frameTime;
            }

            if (ParticleManager.particleList[p.particleType].totalParticles > 200)
            {
                p.frame -= frameTime;
            }
        }

        /// <summary>
        /// Default motion is a straight line with no gravity or drag. The particle dies on the step
        /// where frame reaches zero or below.
        /// </summary>
        public virtual void Update(Particle p, float frameTime)
        {
            p.loc += p.traj * frameTime;

            p.frame -= frameTime;
            if (p.frame <= 0)
            {
                p.exists = false;
            }
        }

        public virtual bool NeverOverrideWithBackList(int aux)
        {
            return false;
        }

        public virtual void Draw(Particle p, float brite)
        {

        }

        public virtual bool SetHitFaceFromTraj(Particle p)
        {
            return false;
        }

        /// <summary>
        /// Convenience overload that draws with no sprite flipping.
        /// </summary>
        public virtual void DrawFromTexture(Vector3 loc, int idx, Vector2 scale, float rotation, float r, float g, float b, float a)
        {
            DrawFromTexture(loc, idx, scale, rotation, r, g, b, a, SpriteEffects.None);
        }

        public virtual float GetBossDamageAdjuster(Particle p)
        {
            return 1;
        }

        public virtual bool CanParryStagger(Particle p)
        {
            return false;
        }

        /// <summary>
        /// Kills the particle while its owner plays one of the four listed animations. Ownerless
        /// particles are left alone.
        /// </summary>
        public void DespawnIfOwnerStaggered(Particle p)
        {
            if (p.owner > -1)
            {
                Character c = CharMgr.character[p.owner];
                string animName = c.anim.animName;
                if (animName == "hit" || animName == "subdued" || animName == "subduepain" || animName == "subduedie")
                {
                    p.exists = false;
                }
            }
        }

        /// <summary>
        /// Returns only 0-3.  Currently looks at owner's equipped weapon.  Can be overwritten by class for static values
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        public virtual int GetBludgeon(Particle p)
        {
            // Only subclasses whose IsMeleeHitTest returns true get a non-zero result. A positive
            // bludgeon value on the owner's update wins outright. Otherwise a player owner's
            // equipped weapon is checked for loot flags 23, 24 and 25, giving 1, 2 and 3, and the
            // first match in that order is used. Any other case returns 0.
            if (IsMeleeHitTest() && p.owner > -1 && CharMgr.character[p.owner].exists)
            {
                Character c = CharMgr.character[p.owner];
                if (c.update.bludgeon > 0)
                {
                    return c.update.bludgeon;
                }
                if (c.playerIdx > -1)
                {
                    Player pl = PlayerMgr.player[c.playerIdx];
                    PlayerItem pi = pl.equipment.GetEquippedPlayerItem(pl.equipment.GetWeaponSlotIdx());
                    if (pi != null)
                    {
                        LootHero.loot.LootDef e = LootCatalog.lootDef[pi.lootIdx];
                        if (e.flags.Contains(23))
                        {
                            return 1;
                        }
                        if (e.flags.Contains(24))
                        {
                            return 2;
                        }
                        if (e.flags.Contains(25))
                        {
                            return 3;
                        }
                    }
                }
            }
            return 0;
        }

        internal virtual bool IgnoreEtherealFrame(Particle p)
        {
            return false;
        }

        /// <summary>
        /// pFrame and frame are the particle's frame values before and after this step. Ownerless
        /// particles deal no damage.
        /// </summary>
        public void DealDOT(Particle p, float pFrame, float frame, float freq, float radius)
        {
            if (p.owner < 0)
            {
                return;
            }

            // A tick happens when frame * freq crosses an integer boundary. For example, with freq
            // 4, pFrame 0.52 gives 2 and frame 0.48 gives 1, so damage is dealt, which is about
            // freq ticks per second whatever the step length.
            if ((int)(pFrame * freq) != (int)(frame * freq))//Tick
            {
                float radiusSquared = radius * radius;
                Character owner = CharMgr.character[p.owner];
                for (int i = 0; i < CharMgr.activeChars.total; i++)
                {
                    Character c = CharMgr.character[CharMgr.activeChars.list[i]];
                    // Only monsters are hit, so player characters are never damaged by this
                    // helper.
                    if (c.monsterIdx < 0)
                    {
                        continue;
                    }

                    Bestiary.monsters.MonsterDef mDef = Bestiary.monsters.MonsterCatalog.monsterDef[c.monsterIdx];
                    if (mDef.type == 4)
                    {
                        continue;
                    }

                    // Distance is tested from both the monster's base point and a point boxHeight
                    // above it, so a tall monster is hit if either end is in range. Squared
                    // distances avoid a square root.
                    float distSquared = (c.loc - p.loc).LengthSquared();
                    float distSquared2 = (c.loc + new Common.Vector2(0, -mDef.boxHeight) - p.loc).LengthSquared();
                    if (c.charAI.GetHostile(owner))
                    {
                        if (distSquared < radiusSquared || distSquared2 < radiusSquared)
                        {
                            //deal hit
                            ProjectMage.hit.HitManager.CalculateAndDealDamage(p, owner, c, 0, true);
                        }
                    }
                }
            }
        }

        public virtual bool IsAffectedByParticleAffectingCircles(Particle p)
        {
            return true;
        }

        public virtual bool IsBigHitTrajFromBlastTraj(Particle p)
        {
            return false;
        }

        public virtual bool IsAffectedByParticleReflect(Particle p)
        {
            return true;
        }

        public virtual void DrawFromTexture(Vector3 loc, int idx, Vector2 scale, float rotation, float r, float g, float b, float a, SpriteEffects se)
        {
            // Looks up the sprite cell on the shared particle sheet.
            Cartographer.TextureSheet.XSprite xs = ProjectMage.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].GetCell(idx);
            // A NaN rotation would break the draw, so it is replaced with 0.
            if (float.IsNaN(rotation))
            {
                rotation = 0;
            }
            // The cell origin is turned from sheet coordinates into cell-relative ones by
            // subtracting the source rectangle's top-left, and the scale follows the first canned
            // depth.
            SpriteTools.sprite.Draw(ProjectMage.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].GetTexture(),
                        ScrollManager.GetScreenLoc(loc),
                        xs.srcRect,
                        new Color(r, g, b, a),
                        rotation,
                        xs.origin - new Vector2(xs.srcRect.X, xs.srcRect.Y),
                        scale * ScrollManager.cannedDepth[0],
                        se);
        }

        /// <summary>
        /// Default -1 tells Init not to copy owner equipment values.
        /// </summary>
        public virtual int UseOwnerStats(Particle p)
        {
            return -1;
        }

        public virtual float GetDebuffBuild(Particle p)
        {
            return 5;
        }

        public virtual float GetPoiseAtk(Particle p)
        {
            return 10;
        }

        public virtual bool DestroyAfterOwnerDeath(Particle p)
        {
            return false;
        }

        public virtual float GetHitEtherealFrame(Particle p)
        {
            return 0.2f;
        }

        public virtual bool IsProc(Particle p)
        {
            return false;
        }

        public virtual float GetProcFac(Particle p)
        {
            return 0;
        }

        public virtual bool GetAltProc(Particle p)
        {
            return false;
        }

        public virtual float GetDamageProcFac(Particle p, int damageType)
        {
            return 0;
        }

        public virtual float GetDamageProcBuildVal(Particle p, int damageType)
        {
            return 1;
        }

        public virtual bool IsDamageProc(Particle p, int damageType)
        {
            return false;
        }

        public virtual bool IsDamageAltProc(Particle p, int damageType)
        {
            return false;
        }

        public virtual void PopulateHVals(float[] hVals, Particle p)
        {
            
        }

        public virtual bool NeedsHVals(Particle p)
        {
            return false;
        }

        /// <summary>
        /// Monster type 1 uses game field 1 scaled by the mission tier adjuster, doubled while buff
        /// 21 is active. Type 4 uses field 0 scaled the same way, and any other type gets 5.
        /// Example: field 10, adjuster 1.5 and buff active gives 30. c may be null, in which case
        /// the buff check is skipped.
        /// </summary>
        public float GetMonsterAttackPower(Character c, Bestiary.monsters.MonsterDef mDef)
        {
            if (mDef.type == 1)
            {
                float power = mDef.gameMonster.GetFieldFloat(1);
                power *= gamestate.GameSessionMgr.gameSession.missionTierAdjustor.GetAttackAdjust(c);
                if (c != null && c.buffs.buff[21].duration>0)
                {
                    power *= 2;
                }
                return power;
            }
            else if (mDef.type == 4)
            {
                return mDef.gameMonster.GetFieldFloat(0) * gamestate.GameSessionMgr.gameSession.missionTierAdjustor.GetAttackAdjust(c);
            }
            return 5;
        }

        public virtual bool IsMeleeHitTest()
        {
            return false;
        }

        public virtual int GetBigHit(Particle p)
        {
            return 0;
        }

        public virtual int GetList(int elem)
        {
            return 4;
        }

        internal virtual void MakeGore(Particle p, Character targ, ProjectMage.hit.HitGore hitGore, int block)
        {
            // By default a blocked hit only makes sparks, and an unblocked one makes nothing.
            if (block > 0)
            {
                hitGore.MakeSparks(p, targ, block);
                return;
            }
        }

        internal virtual int GetRangedArrayMin(int elem)
        {
            return 0;
        }

        internal virtual int GetRangedArrayMax(int elem)
        {
            return 1;
        }

        internal virtual float GetRangedArraySpread(int elem)
        {
            return 0;
        }

        internal int FindNearestTarget(Particle p)
        {
            return FindNearestTarget(p, false);
        }

        /// <summary>
        /// Returns the character index of the closest hostile, living monster, or -1 if there is
        /// none or the particle has no owner. Type 4 monsters and tree ghosts are skipped. While an
        /// arena is active only monsters inside its rectangle count.
        /// </summary>
        internal int FindNearestTarget(Particle p, bool fromParticle)
        {
            if (p.owner < 0)
            {
                return -1;
            }
            Character owner = CharMgr.character[p.owner];
            int idx = -1;
            float minDist = 0;

            int arenaIdx = -1;
            Vector2 vTopLeft = new Vector2();
            Vector2 vBotRight = new Vector2();
            if (gamestate.GameSessionMgr.gameSession.mapMgr.arenas.active > -1)
            {
                arenaIdx = gamestate.GameSessionMgr.gameSession.mapMgr.arenas.active;
                ProjectMage.map.arena.MapArena arena = gamestate.GameSessionMgr.gameSession.mapMgr.arenas.arena[arenaIdx];
                vTopLeft = new Vector2(arena.rect.Left, arena.rect.Top);
                vBotRight = new Vector2(arena.rect.Right, arena.rect.Bottom);
            }

            for (int i = 0; i < CharMgr.character.Length; i++)
            {
                Character monster = CharMgr.character[i];
                if (monster.monsterIdx > -1)//Monster Don't check player corpses
                {
                    Bestiary.monsters.MonsterDef mDef = Bestiary.monsters.MonsterCatalog.monsterDef[monster.monsterIdx];
                    if (!monster.exists || monster.hp <= 0 || mDef.type == 4 || mDef.gameMonster.treeGhost || !monster.charAI.GetHostile(owner))
                    {//not a living host of booty or another seeker
                        continue;
                    }
                    
                    if (arenaIdx > -1 && (monster.loc.X < vTopLeft.X || monster.loc.Y < vTopLeft.Y || monster.loc.X > vBotRight.X || monster.loc.Y > vBotRight.Y))
                    {//target not in our current arena
                        continue;
                    }
                    
                    // With fromParticle false, only monsters on the side the owner faces (face 1
                    // needs greater X, face 0 smaller X) count, and distance is measured from the
                    // owner. With fromParticle true any direction counts, and distance is measured
                    // from the particle.
                    if (fromParticle || (owner.face == 1 && monster.loc.X > owner.loc.X //it's in are right orientation
                        || owner.face == 0 && monster.loc.X < owner.loc.X))
                    {
                        float dist;
                        if (fromParticle)
                        {
                            dist = (p.loc - monster.loc).LengthSquared();
                        }
                        else
                        {
                            dist = (owner.loc - monster.loc).LengthSquared();
                        }
                        // Squared limit of 5,000,000 means targets farther than about 2236 units
                        // are ignored.
                        if (dist < 5000f * 1000)//we dont need to actually do sqrt since we just need min
                        {
                            if (idx == -1 || dist < minDist)
                            {
                                idx = i;
                                minDist = dist;
                            }
                        }
                    }
                }
            }
            return idx;
        }

        /// <summary>
        /// Turns p.rotation toward the target and returns the clamped angle error in radians, or 0
        /// if the target no longer exists or is not a monster.
        /// </summary>
        internal float HomeOnTarget(Particle p, Character target, float frameTime, float rotationSpeed)
        {
            if (!target.exists || target.monsterIdx < 0)
            {
                return 0;
            }
            Bestiary.monsters.MonsterDef mDef = Bestiary.monsters.MonsterCatalog.monsterDef[target.monsterIdx];
            // Aims at mid-body: half the shadow height above the base point, plus 100 more for
            // masked monsters, relative to the particle.
            Vector2 targetCore = target.loc + new Vector2(0, mDef.shadowHeight * -.5f) - p.loc;
            if (mDef.gameMonster.maskIdx > -1)//the target has a mask
            {
                targetCore.Y -= 100;
            }
            float diff = Trig.GetAngle(targetCore, new Vector2()) - p.rotation;
            while (diff > (float)Math.PI)
            {
                diff -= (float)(Math.PI * 2);//get it into plus or minus pi range
            }
            while (diff < -(float)Math.PI)
            {
                diff += (float)(Math.PI * 2);//get it into plus or minus pi range
            }
            // The error is clamped to plus or minus 1 radian, so turn speed grows with the error
            // only up to that cap. Example: an error of 2.5 rad becomes 1, and with frameTime
            // 0.016 and rotationSpeed 5 the particle turns 0.08 rad.
            if (diff > 1)
            {
                diff = 1;
            }
            if (diff < -1)
            {
                diff = -1;
            }
            p.rotation += diff * frameTime * rotationSpeed;
            return diff;//angle off
        }
    }
}
