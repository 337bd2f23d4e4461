/*
 * Runs a character's warp as a countdown timer. SetWarp, SetWarpIn or SetWarpOut sets the
 * destination, the start value of warpFrame and the point at which the move happens. Update must
 * then be called every frame. It lowers warpFrame and emits particles, and when the timer crosses
 * warpPoint it moves the character to warpDest and advances a mage's phase. When the timer reaches
 * zero it ends the warp, and after a warp-out it removes the character. GetWarpAlpha derives a
 * fade value from the same timer, and DrawEffects and SetCharEffectParameters use that value to
 * draw the glow and feed the character shader. GetWarpVec picks a standable tile near a target.
 */
using System;
using Common;
using ProjectMage.gamestate;
using Cyrira.character.def;
using Cyrira.character;
using ProjectMage.particles;
using ProjectMage.texturesheet;
using ProjectMage.player;
using Bestiary.monsters;
using ProjectMage.gamestate.mage;
using ProjectMage.sfx;
using ProjectMage.particles.particles.debris;
using Cartographer.TextureSheet;

namespace ProjectMage.character
{
    public class CharWarp
    {
        /// <summary>
        /// Start position; only SetWarp sets it, and the mage particle direction is measured from
        /// it.
        /// </summary>
        public Vector2 warpOrig = new Vector2();
        public Vector2 warpDest = new Vector2();
        /// <summary>
        /// Full length of the timeline; GetWarpAlpha measures the part above warpPoint against it.
        /// </summary>
        public float warpDuration = 0f;
        /// <summary>
        /// While positive, Update counts this down instead of the warp timer and emits no
        /// particles.
        /// </summary>
        public float warpLockFrame = 0f;
        public float warpFrame = 0f;
        /// <summary>
        /// Timer value at which Update moves the character to warpDest.
        /// </summary>
        public float warpPoint = 0f;

        /// <summary>
        /// Accumulated time; the particle code emits whenever its scaled integer part changes.
        /// </summary>
        float effectFrame = 0f;
        float warpDelay = 0f;
        bool isWarpOut = false;

        public bool active = false;
        public Character c = null;

        /// <summary>
        /// GetWarpVec compares these with ==, so a combined value such as 3 gets neither the melee
        /// range nor the line-of-sight check.
        /// </summary>
        public const int WARP_FLAGS_NONE = 0;
        public const int WARP_FLAGS_MELEE = 1;
        public const int WARP_FLAGS_RANGED = 2;

        public CharWarp(Character c)
        {
            this.c = c;
        }

        /// <summary>
        /// Two-sided warp: the timer starts at duration and the move happens at half of it. Alpha
        /// therefore rises from 0 to 1 until the move and falls back to 0 by the end.
        /// </summary>
        public void SetWarp(float duration, Vector2 target, int warpFlags, bool exactLoc=false)
        {
            warpDelay = 0f;

            warpOrig = c.loc;
            if (exactLoc == false)
            {
                warpDest = GetWarpVec(target, warpFlags);
            }
            else
            {
                warpDest = target;
            }
            
            warpFrame = duration;
            warpDuration = duration;
            // Example: duration 1 gives warpPoint 0.5, and the character jumps when the timer
            // drops below 0.5.
            warpPoint = duration / 2f;

            effectFrame = 0f;
            isWarpOut = false;

            active = true;
        }

        /// <summary>
        /// Places the character at the destination at once. The timer starts exactly at warpPoint,
        /// with warpDuration set to twice that, so alpha starts at 1 and fades to 0. The first
        /// Update still sees the crossing and sets the location and mage phase again.
        /// </summary>
        public void SetWarpIn(float duration, Vector2 target, float delay, int warpFlags, bool exactLoc=false)
        {
            warpDelay = delay;

            if (exactLoc == false)
            {
                this.warpDest = GetWarpVec(target, warpFlags);
            }
            else
            { 
                warpDest = target;
            }

            // The warp-in sound plays only for players and only when no warp is already running.
            if ((c.IsPlayer()) && (!active))
            {
                Sound.PlaySnd(Sound.sfxIdx, "pwarpin", c.GetPlayer().camMgr.scroll, false, -1);
            }

            MonsterDef mDef = MonsterCatalog.monsterDef[c.monsterIdx];
            // Hovering monsters are lifted 32 units per step for a random count of steps, with a
            // collision test at head height (boxHeight above). On the first hit the lift is undone
            // by one step and stops. Example: 5 steps with a hit on the third gives a net lift of
            // 64.
            if (mDef.gameMonster.hover == true)
            {
                Vector2 newLoc = this.warpDest;
                int distance = Rand.GetRandomInt(3, 8);

                for (int i = 0; i < distance; i++)
                {
                    newLoc.Y -= 32f;

                    if (CharCols.TestCol(newLoc + new Vector2(0f, mDef.boxHeight * -1f), false, 0f))
                    {
                        newLoc.Y += 32f;
                        break;
                    }
                }

                this.warpDest = newLoc;
            }

            c.loc = this.warpDest;

            warpFrame = duration;
            warpDuration = duration * 2f;
            warpPoint = duration;

            effectFrame = 0f;

            isWarpOut = false;

            active = true;
        }

        /// <summary>
        /// Warps out in place: the destination is the current location, so the move at warpPoint
        /// changes nothing. isWarpOut inverts alpha to rise from 0 to 1, and Update clears exists
        /// when the timer runs out.
        /// </summary>
        public void SetWarpOut(float duration)
        {
            this.warpDest = c.loc;

            warpFrame = duration;
            warpDuration = duration * 2f;
            warpPoint = duration;

            effectFrame = 0f;

            isWarpOut = true;

            active = true;
        }

        private void UpdateWarpParticles(float frameTime)
        {
            float oldEffectFrame = effectFrame;
            effectFrame += frameTime;

            // Mage trail particles come only between 1.5 and 1.75 times warpPoint. With SetWarp
            // that is a timer between 0.75 and 0.875 of duration. Timelines from SetWarpIn and
            // SetWarpOut never reach this window.
            if ((c.mageIdx > -1) && (warpFrame > warpPoint*1.5f) && (warpFrame < warpPoint*1.75f))
            {
                // Throttles emission to each change of effectFrame's tenths. Example: going from
                // 0.28 to 0.31 changes 2 to 3, so one particle is emitted.
                if ((int)(oldEffectFrame * 10f) != (int)(effectFrame * 10f))
                {
                    MonsterDef mDef = MonsterCatalog.monsterDef[c.monsterIdx];

                    Vector2 dir = this.warpDest - this.warpOrig;
                    dir.Normalize();

                    int elem = mDef.gameMonster.GetElem(c);

                    int type = 14;
                    ParticleManager.AddParticle(ParticleCatalog.particle[type].GetList(elem), 58, c.loc + Rand.GetRandomVec2(mDef.boxWidth * -0.5f, mDef.boxWidth * 0.5f, mDef.boxHeight * -1f, mDef.boxHeight * -0.1f), dir, 1f, 0f, 0, elem, c.ID);
                }
            }

            float a = GetWarpAlpha();
            // Wisps appear in the upper half of the span above warpPoint or between half of
            // warpPoint and warpPoint, at most once per change of effectFrame's thirtieths.
            if (((warpFrame > (warpPoint + ((warpDuration - warpPoint) * 0.5f))) || ((warpFrame < warpPoint) && (warpFrame > warpPoint * 0.5f))) && ((int)(oldEffectFrame * 30f) != (int)(effectFrame * 30f)))
            {

                MonsterDef mDef = MonsterCatalog.monsterDef[c.monsterIdx];

                if (c.IsPlayer() == true)
                {
                    CreatePlayerWisps(mDef);
                }
                else
                {
                    int elem = GetWarpElem();

                    // State 0 puts the back glow at the feet; any other state raises it by half
                    // the shadow height and offsets the element value by 256.
                    if (c.state == 0)
                    {
                        ParticleManager.AddBackAdditiveParticle(20, c.loc, new Vector2(), mDef.shadowWidth * 0.1f, 0f, -1, elem, c.ID);
                    }
                    else
                    {
                        ParticleManager.AddBackAdditiveParticle(20, c.loc + new Vector2(0f, mDef.shadowHeight * -0.5f), new Vector2(), mDef.shadowWidth * 0.1f, 0f, -1, elem + 256, c.ID);
                    }

                    ParticleManager.AddBackAdditiveParticle(20, c.loc + Rand.GetRandomVec2(mDef.shadowWidth * -0.5f, mDef.shadowWidth * 0.5f, mDef.shadowHeight * -1f, mDef.shadowHeight * -0.1f), new Vector2(), mDef.shadowHeight * 0.2f, 0f, -1, elem + 128, c.ID);

                    ParticleManager.AddAdditiveParticle(20, c.loc + Rand.GetRandomVec2(mDef.shadowWidth * -0.5f, mDef.shadowWidth * 0.5f, mDef.shadowHeight * -1f, mDef.shadowHeight * -0.1f), new Vector2(), mDef.shadowHeight * 0.2f, 0f, -1, elem + 128, c.ID);

                    ParticleManager.AddRefractParticle(41, c.loc + Rand.GetRandomVec2(mDef.shadowWidth * -0.5f, mDef.shadowWidth * 0.5f, mDef.shadowHeight * -1f, mDef.shadowHeight * -0.1f), new Vector2(), mDef.shadowHeight * 0.002f + 0.2f, 0f, -1, ChaosWisp.AUX_WARP, c.ID);
                }
            }
        }

        /// <summary>
        /// Players get faction-colored wisps instead of element ones. Each call emits two rounds of
        /// particles at random spots in the shadow box.
        /// </summary>
        private void CreatePlayerWisps(MonsterDef mDef)
        {
            Player p = PlayerMgr.player[c.playerIdx];

            for (int i = 0; i < 2; i++)
            {
                //Add for 2 numbers to spawn particles with different properties.
                if (PlayerFaction.IsInvader(p.faction.GetFaction()) && ((i%2) != 0))
                {
                    ParticleManager.AddBackSubtractiveParticle(57, c.loc + Rand.GetRandomVec2(mDef.shadowWidth * -0.5f, mDef.shadowWidth * 0.5f, mDef.shadowHeight * -1f, mDef.shadowHeight * -0.1f), new Vector2(), 0.5f, 0f, 0, 0, c.ID);
                }
                else
                {
                    ParticleManager.AddBackAdditiveParticle(57, c.loc + Rand.GetRandomVec2(mDef.shadowWidth * -0.5f, mDef.shadowWidth * 0.5f, mDef.shadowHeight * -1f, mDef.shadowHeight * -0.1f), new Vector2(), 0.5f, 0f, 0, 0, c.ID);
                }

                // The first round offsets the faction value by 100 and also adds a refract
                // particle with an offset of 200.
                ParticleManager.AddAdditiveParticle(57, c.loc + Rand.GetRandomVec2(mDef.shadowWidth * -0.5f, mDef.shadowWidth * 0.5f, mDef.shadowHeight * -1f, mDef.shadowHeight * -0.1f), new Vector2(), 0.5f, 0f, 0, (int)p.faction.GetFaction() + (i == 0 ? 100 : 0), c.ID);
                if (i == 0)
                {
                    ParticleManager.AddBackRefractParticle(57, c.loc + Rand.GetRandomVec2(mDef.shadowWidth * -0.5f, mDef.shadowWidth * 0.5f, mDef.shadowHeight * -1f, mDef.shadowHeight * -0.1f), new Vector2(), 0.5f, 0f, 0, (int)p.faction.GetFaction() + 200, c.ID);
                }
            }
        }

        /// <summary>
        /// Advances the warp by one frame. It does not check active, so a finished timer keeps
        /// falling below zero, but the crossing cannot fire twice because the old value is then
        /// already below warpPoint.
        /// </summary>
        public void Update(float frameTime)
        {
            float oldWarpFrame = warpFrame;
            warpFrame -= frameTime;

            if (c.dyingFrame > 0f)
            {
                // While the character is dying, the timer runs at six times the normal speed in
                // total.
                warpFrame -= frameTime * 5f;
            }

            bool particlesGo = true;

            if (warpLockFrame > 0f)
            {
                warpLockFrame -= frameTime;

                // Restoring the old value freezes the timer, which also keeps the crossing below
                // from firing this frame.
                warpFrame = oldWarpFrame;
                particlesGo = false;
            }

            // A boss past its move point freezes, turns ethereal and holds its warpin animation at
            // key 1 or below until its own arena is the active one.
            if (c.boss == true)
            {
                int bossArea = GameSessionMgr.gameSession.mapMgr.arenas.GetArenaIdx(c);
                if (bossArea > -1)
                {
                    if ((GameSessionMgr.gameSession.mapMgr.arenas.active != bossArea) && (oldWarpFrame < warpPoint))
                    {
                        warpFrame = oldWarpFrame;
                        particlesGo = false;
                        c.ethereal = true;
                        if (c.anim.animName == "warpin")
                        {
                            if (c.anim.key > 1)
                            {
                                c.anim.key = 1;
                            }
                        }
                    }
                }
            }

            if (particlesGo == true)
            {
                // Particles are evaluated against the timer value before this frame's decrement,
                // then the new value is put back.
                float tempWarpFrame = warpFrame;
                warpFrame = oldWarpFrame;
                UpdateWarpParticles(frameTime);
                warpFrame = tempWarpFrame;
            }

            // Fires once, on the frame the timer drops below warpPoint.
            if ((oldWarpFrame >= warpPoint) && (warpFrame < warpPoint))
            {
                c.loc = warpDest;

                if (c.mageIdx > -1)
                {
                    Mage myMage = GameSessionMgr.gameSession.mageMgr.mage[c.mageIdx];

                    int mPhase = myMage.GetPhase();
                    // Phase transitions at the moment of the move: 7, 10 and 13 start the next
                    // cycle; 8 goes to 9, 11 to 12, 2 to 3 and 5 to 6. Going to 12 also arms
                    // ambushRageActiveFrame for a random 20 to 40.
                    if ((mPhase == 7) || (mPhase == 10) || (mPhase == 13))
                    {
                        myMage.NextCycle();
                    }
                    else if (mPhase == 8)
                    {
                        myMage.SetPhase(9);
                    }
                    else if (mPhase == 11)
                    {
                        myMage.SetPhase(12);
                        myMage.ambushRageActiveFrame = Rand.GetRandomFloat(20f, 40f);
                    }
                    else if (mPhase == 2)
                    {
                        myMage.SetPhase(3);
                    }
                    else if (mPhase == 5)
                    {
                        myMage.SetPhase(6);
                    }
                }
            }

            if (warpFrame <= 0f)
            {
                active = false;

                if (isWarpOut == true)
                {
                    c.exists = false;
                    isWarpOut = false;
                }
            }
        }

        /// <summary>
        /// Without an AI target the result is the ground below target. Otherwise it makes 10 tries
        /// at a random column within range of the target's 64-by-48 map cell. In each column it
        /// scans outward from the target's row for a solid cell whose upper neighbour is empty and
        /// on the target's layer.
        /// </summary>
        public Vector2 GetWarpVec(Vector2 target, int warpFlags)
        {
            MonsterDef mDef = MonsterCatalog.monsterDef[c.monsterIdx];

            Vector2 bestLoc = target;
            bestLoc.Y = CharCols.GetGround(bestLoc);

            // Layer is sampled 4 units above the target so it is read from the open space rather
            // than the ground.
            int layer = CharCols.GetLayer(target + new Vector2(0f, -4f));

            if ((c.charAI != null) && (c.charAI.targetIdx > -1))
            {

                // Example: target (300, 250) gives column 4 and row 5.
                int tX = (int)(target.X / 64f);
                int tY = (int)(target.Y / 48f);

                int range = 8;
                if (warpFlags == WARP_FLAGS_MELEE)
                {
                    range = 2;
                }

                for (int i = 0; i < 10; i++)
                {
                    int x = tX + Rand.GetRandomInt(-range, range);
                    // Column 0 and columns at or beyond xUnits are skipped.
                    if ((x > 0) && (x < GameSessionMgr.gameSession.mapMgr.map.xUnits))
                    {
                        for (int j = 0; j < 24; j++)
                        {
                            int y = tY;
                            if (j > 0)
                            {
                                // Rows alternate around tY: j = 1, 2, 3, 4 give tY+1, tY-1, tY+2,
                                // tY-2, so the 24 steps cover tY-11 to tY+12.
                                y = tY + (((j + 1) / 2) * ((j % 2 == 0) ? -1 : 1));
                            }

                            if ((y < GameSessionMgr.gameSession.mapMgr.map.yUnits) && (y > 0))
                            {
                                if ((GameSessionMgr.gameSession.mapMgr.map.col[x, y].col != 0) && (GameSessionMgr.gameSession.mapMgr.map.col[x, y - 1].col == 0) && (GameSessionMgr.gameSession.mapMgr.map.col[x, y - 1].layer == layer))
                                {
                                    // Candidate is the column's centre at the top of the empty
                                    // cell, then snapped to the ground.
                                    bestLoc = new Vector2(x * 64f + 32f, y * 48f - 48f);
                                    bestLoc.Y = CharCols.GetGround(bestLoc);

                                    bool blocked = false;

                                    if (mDef.gameMonster.giant == true)
                                    {
                                        if (CharCols.CheckLargeCollision(bestLoc, c, mDef, false, false) == true)
                                        {
                                            blocked = true;
                                        }
                                    }

                                    if (blocked == false)
                                    {
                                        // Ranged warps also need line of sight between points 16
                                        // units above the current and candidate positions; melee
                                        // and other flags accept the first unblocked tile.
                                        if (warpFlags == WARP_FLAGS_RANGED)
                                        {
                                            bool lineOfSight = c.charAI.CheckLineOfSight(c.loc + new Vector2(0f, -16f), bestLoc + new Vector2(0f, -16f));
                                            if (lineOfSight == true)
                                            {
                                                return bestLoc;
                                            }
                                        }
                                        else
                                        {
                                            return bestLoc;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // When every try fails, bestLoc holds the last candidate examined, even if it was
            // rejected, or the grounded target when no tile qualified.
            return bestLoc;
        }

        /// <summary>
        /// Above warpPoint alpha climbs from 0 at warpDuration to 1 at warpPoint; below it, it
        /// falls back to 0 at zero. Example for SetWarp with duration 1: timer 0.75 and 0.25 both
        /// give 0.5. A warp-out returns 1 minus this.
        /// </summary>
        internal float GetWarpAlpha()
        {
            float alpha = 0f;
            if (this.warpFrame > this.warpPoint)
            {
                alpha = (this.warpDuration - this.warpFrame) / (this.warpDuration - this.warpPoint);
            }
            else
            {
                alpha = this.warpFrame / this.warpPoint;
            }

            if (isWarpOut == false)
            {
                return alpha;
            }
            else
            {
                return 1f - alpha;
            }
        }

        /// <summary>
        /// Takes the element from the minion parent's monster when there is one with a monster.
        /// Otherwise it uses parentMonsterIdx when set, and otherwise the character's own monster.
        /// GetElem is always given the warping character.
        /// </summary>
        public int GetWarpElem()
        {
            ProjectMage.Monsters.GameMonster m = MonsterCatalog.monsterDef[c.monsterIdx].gameMonster;

            if (c.minionParentIdx > -1)
            {
                Character p = CharMgr.character[c.minionParentIdx];
                if (p.monsterIdx > -1)
                {
                    m = MonsterCatalog.monsterDef[p.monsterIdx].gameMonster;
                }
            }
            else if (c.parentMonsterIdx > -1)
            {
                m = MonsterCatalog.monsterDef[c.parentMonsterIdx].gameMonster;
            }

            return m.GetElem(c);
        }

        /// <summary>
        /// Players use their faction color. Other characters map their warp element through this
        /// table, and any element that is 0 or below or not listed gets white.
        /// </summary>
        internal Vector3 GetWarpColor()
        {
            if (c.IsPlayer() == true)
            {
                Player p = PlayerMgr.player[c.playerIdx];
                return PlayerFaction.GetFactionColor(p.faction.GetFaction());
            }

            int elem = this.GetWarpElem();
            if (elem > 0)
            {
                switch (elem)
                {
                    case 10:
                        return new Vector3(1f, 0.7f, 0.8f);

                    case 1:
                        return new Vector3(1f, 0.7f, 0.3f);

                    case 14:
                        return new Vector3(0.9f, 0.95f, 1f);

                    case 4:
                        return new Vector3(0.6f, 1f, 0.6f);

                    case 3:
                        return new Vector3(1f, 1f, 0.6f);

                    case 13:
                        return new Vector3(1f, 1f, 0.9f);

                    case 5:
                        return new Vector3(0.4f, 0.5f, 0.4f);

                    case 8:
                        return new Vector3(0.5f, 0.45f, 0.5f);

                    case 11:
                        return new Vector3(1f, 0f, 0.25f);

                    case 2:
                        return new Vector3(0.1f, 0.25f, 0.5f);

                    case 7:
                        return new Vector3(0.3f, 0.2f, 0.1f);

                    case 19:
                        return new Vector3(0.3f, 0.2f, 0.3f);

                    case 9:
                        return new Vector3(0.18f, 0.2f, 0.19f);

                    case 6:
                        return new Vector3(0.35f, 0.325f, 0.315f);

                    case 18:
                        return new Vector3(0.35f, 0.0f, 0.15f);

                    case 12:
                        return new Vector3(0.6f, 0.55f, 0.5f);
                }
            }

            return new Vector3(1f, 1f, 1f);
        }

        /// <summary>
        /// Ends the current sprite batch, draws sprite 0 of the particle sheet additively under the
        /// character, then restarts alpha blending. Color is multiplied by alpha, so the glow
        /// vanishes at alpha 0; h stretches only the vertical scale.
        /// </summary>
        internal void DrawEffects(MonsterDef mDef, float h)
        {
            SpriteTools.End();
            SpriteTools.BeginAdditive();

            Vector3 clr = GetWarpColor();

            float alpha = GetWarpAlpha();

            XTexture t = Textures.tex[ParticleManager.spritesTexIdx];
            t.Draw(ScrollManager.GetScreenLoc(c.loc, 0), 0, ScrollManager.cannedDepth[0] * mDef.boxWidth * (new Vector2(1f, h))* 0.008f, c.update.shadowRotation, clr.X * alpha, clr.Y * alpha, clr.Z * alpha, 1f, 0.65005004f);

            SpriteTools.End();
            SpriteTools.BeginAlpha();
        }

        internal void SetCharEffectParameters(Effect effect)
        {
            Vector3 cc = GetWarpColor();

            float r = cc.X;
            float g = cc.Y;
            float b = cc.Z;

            float alpha = GetWarpAlpha();

            // Tint adds five times any alpha above 0.3 and is capped at 1. Example: alpha 0.4
            // gives 0.4 + 0.5 = 0.9, and alpha 0.5 gives 1.5, which is capped to 1.
            float tint = alpha;
            if (alpha > 0.3f)
            {
                tint += ((alpha - 0.3f) * 5f);
            }

            if (tint > 1f)
            {
                tint = 1f;
            }

            // Three linear pieces map alpha to thresh without jumps: 0 to 0.15 becomes 0 to 0.3,
            // 0.15 to 0.6 becomes 0.3 to 0.5, and 0.6 to 1 becomes 0.5 to 1. Example: alpha 0.375
            // gives 0.3 + 0.5 * 0.2 = 0.4.
            float thresh = alpha;
            if (thresh < 0.15f)
            {
                thresh *= 2f;
            }
            else if (thresh < 0.6f)
            {
                thresh = 0.3f + (((thresh - 0.15f) / 0.45f) * 0.2f);
            }
            else
            {
                thresh = 0.5f + (((thresh - 0.6f) / 0.4f) * 0.5f);
            }

            //Slap new faction paint on 'em
            if (c.playerIdx > -1)
            {
                Player p = PlayerMgr.player[c.playerIdx];
                if ((p.faction.useNetworkFaction == true) && (p.faction.GetFaction() != PlayerFactions.None))
                {
                    // Below alpha 0.25 the color moves toward the faction color darkened by 0.7,
                    // and tint moves toward 0.1. The blend factor is (0.25 - alpha) * 4, so alpha
                    // 0 blends fully and alpha 0.125 blends halfway.
                    if (alpha < 0.25f)
                    {
                        Vector3 imgClr = PlayerFaction.GetFactionColor(p.faction.GetFaction());

                        float paintOver = -0.7f;
                        imgClr.X += paintOver;
                        imgClr.Y += paintOver;
                        imgClr.Z += paintOver;

                        float paintTint = 0.1f;

                        float factor = (0.25f - alpha) * 4f;

                        r += (imgClr.X - r) * factor;
                        g += (imgClr.Y - g) * factor;
                        b += (imgClr.Z - b) * factor;

                        tint += (paintTint - tint) * factor;
                    }
                }
            }

            // While buff 18 lasts, the character's draw tint replaces color and tint, but thresh
            // is kept.
            if (c.buffs.buff[18].duration > 0f)
            {
                r = c.draw.tintR;
                g = c.draw.tintG;
                b = c.draw.tintB;

                tint = c.draw.tintVal;
            }

            effect.Parameters["r"].SetValue(r);
            effect.Parameters["g"].SetValue(g);
            effect.Parameters["b"].SetValue(b);
            // Shader alpha is fixed at 1; the fade is carried by tint and thresh instead.
            effect.Parameters["a"].SetValue(1f);
            effect.Parameters["tint"].SetValue(tint);
            effect.Parameters["thresh"].SetValue(thresh);

        }

        /// <summary>
        /// One static instance shared by every CharWarp.
        /// </summary>
        static Rand Rand = new Rand();
    }
}
