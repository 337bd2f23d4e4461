/*
 * Keeps every particle in ten ParticleList buffers, indexed by the list constants below, and
 * routes all adding, updating and drawing through them. Init has to run first: it builds the
 * lists, looks up the "sprites" and "thresh" texture indices, allocates the fore-index buffer, the
 * affecting circles and the map blood manager, and calls HitManager.Init. Each UpdateParticles
 * call steps the circles and map blood before any list. The Add methods pick a list and pass
 * everything else through unchanged. Draw renders one list, and DrawHoverFore redraws a chosen
 * subset of three foreground lists through foreParticleIdx.
 */
#region

using System;
using Common;
using ProjectMage.hit;
using ProjectMage.particles.particles.pac;
using ProjectMage.particles.particles.map.mapblood;
using ProjectMage.texturesheet;
using SalmonMaps.director;
using Textures = ProjectMage.texturesheet.Textures;

#endregion

namespace ProjectMage.particles {
    public class ParticleManager {
        /// <summary>
        /// Indices into particleList, 0 through 9. Init builds each list with its own index. The
        /// Add and Draw methods do no range check, so a value outside 0..TOTAL_LISTS-1 throws on
        /// the array access.
        /// </summary>
        public const int BACK_SUB = 0;
        public const int BACK_NORMAL = 1;
        public const int BACK_ADD = 2;
        public const int FORE_SUB = 3;
        public const int FORE_NORMAL = 4;
        public const int FORE_ADD = 5;
        public const int BACK_REFRACT = 6;
        public const int FORE_REFRACT = 7;
        public const int SMASH_BITS = 8;
        public const int THRESH = 9;
        /// <summary>
        /// Must stay one above the highest list index, since Init sizes particleList with it and
        /// UpdateParticles loops up to it.
        /// </summary>
        public const int TOTAL_LISTS = 10;
        /// <summary>
        /// The lists a character's marker particles go to: the head list is drawn in front of the
        /// characters, the foot list behind them.
        /// </summary>
        public const int PARTICLE_HEAD = FORE_NORMAL;
        public const int PARTICLE_FOOT = BACK_NORMAL;
        /// <summary>
        /// Cells of the sprites sheet that LogoDraw shades behind the title: a glow and three runes.
        /// </summary>
        public const int liveOutlineIndex = Sprites.SPRITE_GLOW;
        public static readonly int[] glyph = { Sprites.SPRITE_GLYPH_1, Sprites.SPRITE_GLYPH_2, Sprites.SPRITE_GLYPH_3 };

        /// <summary>
        /// MagicRanged's shot kinds (its aux), numbered as its own cases and MagicRangedTrail's
        /// read them.
        /// </summary>
        public enum magicRangedAux {
            fire = 1, golden_shot = 3, lightning = 4, daemon_sword = 5, spark = 6, daemon_missile = 8, light = 10,
            holy_veteran = 12, dragon_wind = 13, blizzard = 14, holy_light = 17, dark_spiral = 18, fire_bomb = 19,
            sonic = 20, dark_singredient = 21, ghoul = 22, transspatial = 23, spit = 24, red_orb = 26,
            blue_dragon_fire_ranged = 27, holy = 30, laser_bomb_ranged = 36
        }
        /// <summary>
        /// DrawHoverFore reads these positions as three back-to-back ranges: [0,
        /// foreParticleAlphaMax) index FORE_NORMAL, [foreParticleAlphaMax, foreParticleSubMax)
        /// index FORE_SUB, and [foreParticleSubMax, foreParticleAddMax) index FORE_ADD. With maxima
        /// 2, 5 and 6 it draws two normal, three subtractive and one additive particle. A range
        /// whose end is not above its start is skipped. foreParticleAddMax may not pass
        /// TOTAL_FORE_PARTICLES (192), the buffer's length.
        /// </summary>
        public static int[] foreParticleIdx;
        public static int foreParticleAlphaMax;
        public static int foreParticleSubMax;
        public static int foreParticleAddMax;
        public static int curForeParticleIdx;
        public const int TOTAL_FORE_PARTICLES = 192;
        public static ParticleList[] particleList;
        public static ParticleAffectingCircles particleAffectingCircles;
        public static MapBloodMgr mapBloodMgr;
        public static int spritesTexIdx;
        public static int threshTexIdx;

        /// <summary>
        /// Every other member reads particleList, which stays null until this runs. A second call
        /// replaces all ten lists and the other holders, so particles added before it are no longer
        /// reached by any update or draw here.
        /// </summary>
        public static void Init() {
            particleList = new ParticleList[TOTAL_LISTS];
            for (var c = 0; c < particleList.Length; c++) {
                particleList[c] = new ParticleList(c);
            }
            spritesTexIdx = Textures.GetTextureIdx("sprites");
            threshTexIdx = Textures.GetTextureIdx("thresh");
            foreParticleIdx = new int[TOTAL_FORE_PARTICLES];
            particleAffectingCircles = new ParticleAffectingCircles();
            mapBloodMgr = new MapBloodMgr();
            HitManager.Init();
        }

        /// <summary>
        /// Generic add on any list; the named Add methods below make the same call with the list
        /// fixed. The result is whatever that list's AddParticle returns.
        /// </summary>
        public static int AddParticle(int list, int type, Vector2 loc, Vector2 traj, float size, float rotation, int flags,
                                      int aux, int owner) {
            return particleList[list].AddParticle(type, loc, traj, size, rotation, flags, aux, owner);
        }

        public static int AddHiPriParticle(int list, int type, Vector2 loc, Vector2 traj, float size, float rotation, int flags,
                                      int aux, int owner) {
            return particleList[list].AddHiPriParticle(type, loc, traj, size, rotation, flags, aux, owner);
        }

        public static int AddSmashParticle(int type, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int aux,
                                           int owner) {
            return particleList[SMASH_BITS].AddParticle(type, loc, traj, size, rotation, flags, aux, owner);
        }

        /// <summary>
        /// Each non-empty range of foreParticleIdx gets its own batch, in the order alpha
        /// (FORE_NORMAL), subtractive (FORE_SUB), additive (FORE_ADD). An empty range begins no
        /// batch.
        /// </summary>
        public static void DrawHoverFore() {
            if (foreParticleAlphaMax > 0) {
                SpriteTools.BeginAlpha();
                for (var c = 0; c < foreParticleAlphaMax; c++) {
                    particleList[FORE_NORMAL].particle[foreParticleIdx[c]].Draw();
                }
                SpriteTools.End();
            }

            if (foreParticleSubMax > foreParticleAlphaMax) {
                SpriteTools.BeginSubtractive();
                for (var c = foreParticleAlphaMax; c < foreParticleSubMax; c++) {
                    particleList[FORE_SUB].particle[foreParticleIdx[c]].Draw();
                }
                SpriteTools.End();
            }

            if (foreParticleAddMax > foreParticleSubMax) {
                SpriteTools.BeginAdditive();
                for (var c = foreParticleSubMax; c < foreParticleAddMax; c++) {
                    particleList[FORE_ADD].particle[foreParticleIdx[c]].Draw();
                }
                SpriteTools.End();
            }
            // Clearing all counters makes the index set last for one call only: a second call
            // without refilling draws nothing.
            foreParticleAddMax = foreParticleSubMax = foreParticleAlphaMax = curForeParticleIdx = 0;
        }

        /// <summary>
        /// This and the Add methods below each forward to AddParticle on one fixed list. Refract
        /// goes to FORE_REFRACT and back refract to BACK_REFRACT. Normal, additive and subtractive
        /// go to the FORE_ lists, the Back ones to the BACK_ lists, and thresh to THRESH.
        /// </summary>
        public static int AddRefractParticle(int type, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int aux,
                                             int owner) {
            return particleList[FORE_REFRACT].AddParticle(type, loc, traj, size, rotation, flags, aux, owner);
        }

        public static int AddBackRefractParticle(int type, Vector2 loc, Vector2 traj, float size, float rotation, int flags,
                                                 int aux, int owner) {
            return particleList[BACK_REFRACT].AddParticle(type, loc, traj, size, rotation, flags, aux, owner);
        }

        public static int AddNormalParticle(int type, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int aux,
                                            int owner) {
            return particleList[FORE_NORMAL].AddParticle(type, loc, traj, size, rotation, flags, aux, owner);
        }

        public static int AddAdditiveParticle(int type, Vector2 loc, Vector2 traj, float size, float rotation, int flags,
                                              int aux, int owner) {
            return particleList[FORE_ADD].AddParticle(type, loc, traj, size, rotation, flags, aux, owner);
        }

        public static int AddThreshParticle(int type, Vector2 loc, Vector2 traj, float size, float rotation, int flags,
                                              int aux, int owner) {
            return particleList[THRESH].AddParticle(type, loc, traj, size, rotation, flags, aux, owner);
        }

        public static int AddSubtractiveParticle(int type, Vector2 loc, Vector2 traj, float size, float rotation, int flags,
                                                 int aux, int owner) {
            return particleList[FORE_SUB].AddParticle(type, loc, traj, size, rotation, flags, aux, owner);
        }

        public static int AddBackNormalParticle(int type, Vector2 loc, Vector2 traj, float size, float rotation, int flags,
                                                int aux, int owner) {
            return particleList[BACK_NORMAL].AddParticle(type, loc, traj, size, rotation, flags, aux, owner);
        }

        public static int AddBackAdditiveParticle(int type, Vector2 loc, Vector2 traj, float size, float rotation, int flags,
                                                  int aux, int owner) {
            return particleList[BACK_ADD].AddParticle(type, loc, traj, size, rotation, flags, aux, owner);
        }

        public static int AddBackSubtractiveParticle(int type, Vector2 loc, Vector2 traj, float size, float rotation,
                                                     int flags, int aux, int owner) {
            return particleList[BACK_SUB].AddParticle(type, loc, traj, size, rotation, flags, aux, owner);
        }

        /// <summary>
        /// Circles and map blood update before the lists, so every list moves its particles against
        /// this frame's circles. The lists then run in index order, 0 to 9.
        /// </summary>
        public static void UpdateParticles(float frameTime) {
            particleAffectingCircles.Update(frameTime);
            mapBloodMgr.Update(frameTime);
            for (var c = 0; c < TOTAL_LISTS; c++) {
                particleList[c].UpdateParticles(frameTime, particleAffectingCircles);
            }
        }

        /// <summary>
        /// Builds a velocity of length 32 from a facing and an angle in radians. Face 0 gives
        /// (32·cos r, −32·sin r), so r = 0 points to +x and r = π/2 to −y. Any other face negates
        /// both parts, so face 1 with r = 0 gives (−32, 0).
        /// </summary>
        public static Vector2 GetTrajFromFaceRot(int face, float rotation) {
            if (face == 0) {
                return new Vector2((float) Math.Cos(rotation) * 32, (float) Math.Sin(rotation) * -32);
            }
            return new Vector2((float) Math.Cos(rotation) * -32, (float) Math.Sin(rotation) * 32);
        }

        /// <summary>
        /// Only the THRESH list gets threshEffect, and only when it has at least one particle, so
        /// an empty thresh list sets no parameters and opens no batch. Other lists draw through
        /// their own Draw with nothing set here.
        /// </summary>
        internal static void Draw(int type) {
            if (type == THRESH) {
                if (particleList[type].totalParticles > 0) {
                    RefractDraw.threshEffect.Parameters["r"].SetValue(0.15f);
                    RefractDraw.threshEffect.Parameters["g"].SetValue(0f);
                    RefractDraw.threshEffect.Parameters["b"].SetValue(0f);
                    // The f suffix makes this float division, 3/1024f = 0.0029296875; written as
                    // 3/1024 it would be integer 0.
                    RefractDraw.threshEffect.Parameters["offFac"].SetValue( 3/1024f);
                    RefractDraw.threshEffect.Parameters["rBrite"].SetValue( 3f);
                    RefractDraw.threshEffect.Parameters["gBrite"].SetValue( 1f);
                    RefractDraw.threshEffect.Parameters["bBrite"].SetValue( 1f);
                    SpriteTools.BeginAlpha(RefractDraw.threshEffect);
                    particleList[type].Draw();
                    SpriteTools.End();
                }
            } else {
                particleList[type].Draw();
            }
        }

        /// <summary>
        /// Maps a fore list to the back list of the same blend: FORE_ADD to BACK_ADD (2),
        /// FORE_NORMAL to BACK_NORMAL (1), FORE_SUB to BACK_SUB (0). FORE_REFRACT returns itself.
        /// Every other value, back lists included, returns BACK_NORMAL, so GetBackList(BACK_ADD) is
        /// 1.
        /// </summary>
        internal static int GetBackList(int list) {
            switch (list) {
                case FORE_ADD:
                    return BACK_ADD;
                case FORE_NORMAL:
                    return BACK_NORMAL;
                case FORE_SUB:
                    return BACK_SUB;
                case FORE_REFRACT:
                    return FORE_REFRACT;
            }
            return BACK_NORMAL;
        }

        /// <summary>
        /// Scans every slot of FORE_NORMAL's particle array, not only the first totalParticles. For
        /// each existing particle of type 3 owned by owner it sets frame to -1. exists is left as
        /// it is, and no other list is searched.
        /// </summary>
        internal static void RemoveCharHits(int owner) {
            for (var c = 0; c < particleList[FORE_NORMAL].particle.Length; c++) {
                var p = particleList[FORE_NORMAL].particle[c];
                if (p.exists && p.owner == owner && p.type == 3) {
                    p.frame = -1;
                }
            }
        }

        /// <summary>
        /// Visits lists 0 through 5 (BACK_SUB to FORE_ADD) and stops before BACK_REFRACT, so
        /// refract, smash and thresh particles are never removed here. In each list only the first
        /// totalParticles slots are checked. A particle owned by ID is dropped only when its
        /// catalog entry's DestroyAfterOwnerDeath returns true for it.
        /// </summary>
        internal static void RemoveCharacterParticles(int ID) {
            for (var c = 0; c < BACK_REFRACT; c++) {
                for (var d = 0; d < particleList[c].totalParticles; d++) {
                    if (particleList[c].particle[d].exists && particleList[c].particle[d].owner == ID) {
                        var part = particleList[c].particle[d];
                        if (ParticleCatalog.particle[part.type].DestroyAfterOwnerDeath(part)) {
                            part.exists = false;
                        }
                    }
                }
            }
        }

    }
}
