/*
 * Handles the short-lived pieces that lobbed spells leave behind, chosen by p.aux. They include
 * falling shards, a lingering cloud that deals damage over time, and fast bolts that test for hits
 * several times per frame. Init sets the life and look for each subtype, and Update applies
 * gravity, damage over time, or stepped movement. The property overrides feed the hit system.
 * PopulateHVals takes damage from the owner's monster attack power or from the owning player's
 * equipment, depending on who threw it. Draw either uses one shared sprite call or returns early
 * with its own multi-sprite drawing.
 */
using Common;
using ProjectMage.character;
using ProjectMage.hit;
using ProjectMage.player;
using ProjectMage.texturesheet;

namespace ProjectMage.particles.particles.ranged {
    public class MagicLobbedBit : BaseParticle {

        //	╔════════════════════════════════════════════════════════════════════════════╗
        //	║ Placeholder catch-all general particle used for SEVERAL spell effects.     ║
        //	║ p.aux: The subtype of the magic-lobbed that this particle spawns out of.   ║
        //	╚════════════════════════════════════════════════════════════════════════════╝

        //	═══════════════════════════════> LIFECYCLE <════════════════════════════════

        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int aux, int owner) {
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.rotation = rotation;
            p.flags = flags;
            p.aux = aux;
            p.owner = owner;
            p.frame = 1f;
            switch (p.aux) {
                case 4:
                    p.frame = 0.5f;
                    // A random image index from 17 to 20 inclusive, which Draw reads back from
                    // flags.
                    p.flags = hv.GetRandomIntIncl(17, 20);
                    p.size = hv.GetRandomFloat(0.25f, 1f);
                    break;
                case 8:
                    // The cloud lives from 3 down, and Update and Draw key their phases off this
                    // value.
                    p.frame = 3f;
                    break;
                case 9:
                case 11:
                case 25:
                    p.frame = 0.5f;
                    // Bolts get a short life of 0.5 and a rotation taken from their trajectory.
                    p.rotation = Trig.GetAngle(traj, new Vector2(0f, 0));
                    break;
            }
            base.Init(p, loc, traj, size, rotation, flags, aux, owner);
        }

        //	═════════════════════════════════> UPDATE <═════════════════════════════════

        public override void Update(Particle p, float frameTime) {
            Vector2 pLoc = p.loc;
            float pFrame = p.frame;
            base.Update(p, frameTime);
            if (p.exists) {
                switch (p.aux) {
                    case 4:
                        // Shards fall with a gentle gravity of 400 units/s².
                        p.traj.Y += frameTime * 400f;
                        break;
                    case 8:
                        if (p.frame < 2.5f && p.frame > 0.5f) {
                            // Damage over time only applies while frame is between 0.5 and 2.5.
                            // The previous and current frame are passed so the damage covers the
                            // interval just elapsed.
                            ParticleCatalog.particle[p.type].DealDOT(p, pFrame, p.frame, 10f, 300f);
                        }
                        break;
                    case 9:
                    case 11:
                    case 25:
                        UpdateMechHag(p, pLoc, frameTime, pFrame);
                        break;
                }
            }
        }

        /// <summary>
        /// Gives a bolt three movement steps per frame: the one in Update plus two more here. A
        /// collision test runs after each step. When a test clears p.exists, the loop stops after
        /// the following base step, or at the end.
        /// </summary>
        private void UpdateMechHag(Particle p, Vector2 pLoc, float frameTime, float pFrame) {
            for (int i = 0; i < 3; i++) {
                if (HitManager.CheckHit(p) || CharCols.TestCol(p.loc, false, 0f)) {
                    p.exists = false;
                }
                if (i < 2) {
                    base.Update(p, frameTime);
                    if (p.exists == false) {
                        break;
                    }
                }
            }
        }

        //	═══════════════════════════════> PROPERTIES <═══════════════════════════════

        public override bool IsProc(Particle p) {
            switch (p.aux) {
                case 8: return true;
            }
            return base.IsProc(p);
        }

        public override float GetProcFac(Particle p) {
            switch (p.aux) {
                case 8: return 1f;
            }
            return base.GetProcFac(p);
        }

        public override bool GetAltProc(Particle p) {
            switch (p.aux) {
                case 8: return true;
            }
            return base.GetAltProc(p);
        }

        public override float GetDebuffBuild(Particle p) {
            switch (p.aux) {
                case 8:
                    if (p.owner > -1 && CharMgr.character[p.owner].exists) {
                        Character tempChar = CharMgr.character[p.owner];
                        // Owners whose monster type is 4 build debuff at 1 instead of 0.4.
                        if (Bestiary.monsters.MonsterCatalog.monsterDef[tempChar.monsterIdx].type == 4) {
                            return 1f;
                        }
                    }
                    return 0.4f;
            }
            return base.GetDebuffBuild(p);
        }

        public override bool NeedsHVals(Particle p) {
            return true;
        }

        /// <summary>
        /// Sets nothing unless the owner slot is valid and the character exists.
        /// </summary>
        public override void PopulateHVals(float[] hVals, Particle p) {
            if (p.owner > -1 && CharMgr.character[p.owner].exists) {
                Character tempChar = CharMgr.character[p.owner];
                Bestiary.monsters.MonsterDef monsterDef = Bestiary.monsters.MonsterCatalog.
                    monsterDef[tempChar.monsterIdx];
                // Owners of any other monster type that are not players keep stat = 1 for the
                // split below.
                float stat = 1f;
                if (monsterDef.type == 1 || monsterDef.type == 4) {
                    stat = GetMonsterAttackPower(tempChar, monsterDef);
                } else if (tempChar.playerIdx > -1) {
                    Player player = tempChar.GetPlayer();
                    switch (p.aux) {
                        case 8:
                            // Reads slot 6, concentrates the values into index 3, and keeps 5%.
                            player.equipment.PopulateHVals(hVals, 6, false, true);
                            monsterDef.gameMonster.ConcentratePopulatedHVals(hVals, 3);
                            hVals[3] *= 0.05f;
                            return;
                        default:
                            player.equipment.PopulateHVals(hVals,
                        player.equipment.GetWeaponSlotIdx(), true, true); return;
                    }
                }
                // Splits the stat by subtype. For example, aux 9 with stat 20 sets hVals[0] = 17
                // and hVals[3] = 17.
                switch (p.aux) {
                    case 8: hVals[3] = stat * 0.05f; break;
                    case 9: hVals[0] = stat * 0.85f; hVals[3] = stat * 0.85f; break;
                    case 20: hVals[4] = stat * 0.5f; hVals[3] = stat * 0.5f; break;
                    case 25: hVals[5] = stat * 0.5f; hVals[3] = stat * 0.5f; break;
                    case 26: hVals[5] = stat; break;
                    case 4: hVals[3] = stat; break;
                    case 11: hVals[1] = stat * 0.5f; hVals[3] = stat * 0.5f; break;
                    default: hVals[0] = stat; break;
                }
            }
        }

        /// <summary>
        /// Player-owned bits return 6, except aux 8, which returns -1. Other owners use the base
        /// rule.
        /// </summary>
        public override int UseOwnerStats(Particle p) {
            // Base it off of owner player's stats when appropiate
            if (p.owner > -1 && CharMgr.character[p.owner].playerIdx > -1) {
                switch (p.aux) {
                    case 8: return -1;
                    default: return 6;
                }
            }
            return base.UseOwnerStats(p);
        }

        public override int GetBigHit(Particle p) {
            switch (p.aux) {
                case 9:
                case 11:
                case 20:
                case 25:
                case 26:
                    return 4;
                default: return base.GetBigHit(p);
            }
        }

        public override float GetPoiseAtk(Particle p) {
            switch (p.aux) {
                case 9:
                case 11:
                case 25:
                    return 12f;
                default: return base.GetPoiseAtk(p);
            }
        }

        //	═══════════════════════════════════> DRAW <═══════════════════════════════════

        public override void Draw(Particle p, float brite) {
            float rotation = p.rotation;
            float fac = 1f;
            int imgIdx = 0;
            float tranR = 1f;
            float tranG = 1f;
            float tranB = 1f;
            float tranA = 1f;
            float vecX = 1f;
            float vecY = 1f;
            switch (p.aux) {
                case 9:
                case 25:
                    // Drawn with random jitter in bright green, with alpha frame × 50 (25 at the
                    // start value of 0.5). Returns before base.Draw.
                    Textures.tex[ParticleManager.spritesTexIdx].
                        Draw(ScrollManager.GetScreenLoc(p.loc, 0), 0,
                        hv.GetRandomVec2(1f, 0.9f, 0.1f, 0.2f) * 0.45f,
                        p.rotation, 0f, 1f, 0f, p.frame * 50f, 0.65005004f);
                    return;
                case 4:
                    tranR = 0.1f;
                    tranG = 1f;
                    tranB = 0.4f;
                    fac = p.size;
                    imgIdx = p.flags;
                    // Alpha starts at 1.5 from frame 0.5 and fades as frame drops. The image index
                    // is the one picked in Init.
                    tranA = p.frame * 3f;
                    vecY = 0.5f;
                    break;
                case 8: {
                        imgIdx = 9;
                        tranR = 0.6f;
                        tranG = 0.5f;
                        tranB = 0.6f;
                        // The cloud pops in over its first 0.1 of life. For example, frame 2.95
                        // gives a scale of 0.5, and 2.9 reaches the full 1.
                        if (p.frame > 2.9f) {
                            vecX = (3f - p.frame) * 10f;
                            vecY = vecX;
                        }
                        // Alpha fades out over the last unit of life, then is halved in every
                        // phase.
                        if (p.frame < 1f) {
                            tranA = p.frame;
                        }
                        fac = 3f;
                        tranA *= 0.5f;
                        // Four layered images, 9 to 12. Each turns at frame × (-0.35, -0.15, 0.05,
                        // 0.25), so the layers rotate against each other.
                        for (int i = 0; i < 4; ++i) {
                            Textures.tex[ParticleManager.spritesTexIdx].Draw(
                                ScrollManager.GetScreenLoc(p.loc, 0), imgIdx + i,
                                fac * new Vector2(vecX, vecY) * ScrollManager.cannedDepth[0],
                                p.frame * (i * 0.2f - 0.35f),
                                tranR,
                                tranG,
                                tranB,
                                tranA,
                                0.65005004f
                            );
                        } return; }
            }
            // Reached only by subtypes that do not return above, such as aux 4 and aux 11.
            Textures.tex[ParticleManager.spritesTexIdx].Draw(
                ScrollManager.GetScreenLoc(p.loc, 0), imgIdx,
                fac * new Vector2(vecX, vecY) * ScrollManager.cannedDepth[0],
                rotation,
                tranR,
                tranG,
                tranB,
                tranA,
                0.65005004f);
            base.Draw(p, brite);
        }

    }
}
