/*
 * Fires an instant beam from the particle's location along its rotation and draws it as a row of
 * segments; p.aux picks the variant (11, 17 or 43). Update walks the beam once in 32-unit steps.
 * It stops at the first sample where CharCols.TestCol reports a collision and calls
 * HitManager.CheckHit at each clear sample before that. It then sets p.grounded so later Updates
 * skip the walk, and spawns an impact effect. Draw repeats the same walk every frame, without hit
 * checks, to find where the beam ends. PopulateHVals fills hit values from the owner's monster
 * stats or player equipment.
 */
#region using

using System;
using Common;
using ProjectMage.character;
using ProjectMage.hit;

#endregion

namespace ProjectMage.particles.particles.magic
{
    public class MagicLaser : BaseParticle
    {
        #region Public Methods

        /// <summary>
        /// Only aux 11 and 43 set p.flags, frame and rDir here, and only they clear grounded.
        /// Update fires the beam only while grounded is false.
        /// </summary>
        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int aux,
            int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.rotation = rotation;
            p.aux = aux;
            p.frame = 1f;
            p.rDir = 0f;
            p.owner = owner;

            // Cases 11 and 43 start frame at 0.1, so Draw's frame-based value begins at 0.1 * 15 =
            // 1.5 for them.
            switch (p.aux)
            {
                case 11:
                    p.flags = 193;
                    p.frame = 0.1f;
                    p.rDir = hv.GetRandomFloat(-3f, 3f);

                    p.grounded = false;
                    break;
                case 43:
                    p.flags = 193;
                    p.frame = 0.1f;
                    p.rDir = hv.GetRandomFloat(-3f, 3f);

                    p.grounded = false;
                    break;
                case 17:
                    break;
            }

            base.Init(p, loc, traj, size, rotation, flags, aux, owner);
        }

        /// <summary>
        /// Each branch fires the beam on the first Update that finds grounded false, and then sets
        /// grounded to true. base.Update runs after the beam in every case.
        /// </summary>
        public override void Update(Particle p, float frameTime)
        {
            switch (p.aux)
            {
                case 17:
                {
                    if (!p.grounded)
                    {
                        int num = 0;
                        Vector2 vector = p.loc;
                        Vector2 vector2 = new Vector2(
                            (float)Math.Cos(p.rotation),
                            (float)Math.Sin(p.rotation));
                        // Up to 64 steps of 32 units give a 2048-unit reach. The walk starts one
                        // step ahead of p.loc, so the origin itself is never tested.
                        for (int i = 0; i < 64; i++)
                        {
                            num++;
                            vector += vector2 * 32f;

                            // Breaking here leaves vector on the first blocked sample. Clear
                            // samples before it have already been checked for hits.
                            if (ProjectMage.character.CharCols.TestCol(vector))
                            {
                                break;
                            }

                            // CheckHit reads the particle's own location. p.loc is moved to the
                            // sample for the test and then restored, so the next step still starts
                            // from the true origin.
                            Vector2 loc = p.loc;
                            p.loc = vector;
                            HitManager.CheckHit(p);
                            p.loc = loc;
                        }

                        // Setting grounded before the spawns means this beam is walked once,
                        // however long the particle lives.
                        p.grounded = true;
                        // This backs off half a step from the last sample. Example: with a wall
                        // 100 units away, samples fall at 32, 64, 96 and 128; the walk breaks at
                        // 128, so the effect spawns at 112. With no collision it spawns 16 units
                        // short of the full reach.
                        Vector2 loc2 = vector - vector2 * 16f;
                        for (int j = 0; j < 8; j++)
                        {
                            ParticleManager.AddAdditiveParticle(
                                90,
                                loc2,
                                hv.GetRandomVec2(-500f, 500f, -1000f, 0f),
                                0f, 0f, 0, p.aux, p.owner);
                        }
                    }

                    break;
                }
                case 11:
                case 43:
                {
                    if (!p.grounded)
                    {
                        int num = 0;
                        Vector2 vector = p.loc;
                        Vector2 vector2 = new Vector2(
                            (float)Math.Cos(p.rotation),
                            (float)Math.Sin(p.rotation));
                        // Aux 43 reaches 100 * 32 = 3200 units. Aux 11 reaches 32 * 32 = 1024.
                        // Draw uses the same counts.
                        int num2 = 32;
                        if (p.aux == 43)
                        {
                            num2 = 100;
                        }

                        // Only aux 43 passes burrow = true to TestCol, and Draw passes the same
                        // flag. This keeps the drawn beam and the hit samples ending at the same
                        // point.
                        bool burrow = false;
                        if (p.aux == 43)
                        {
                            burrow = true;
                        }

                        for (int i = 0; i < num2; i++)
                        {
                            num++;
                            vector += vector2 * 32f;

                            if (ProjectMage.character.CharCols.TestCol(vector, burrow))
                            {
                                break;
                            }

                            Vector2 loc = p.loc;
                            p.loc = vector;
                            HitManager.CheckHit(p);
                            p.loc = loc;
                        }

                        p.grounded = true;
                        // Unlike aux 17, these variants leave a single stationary particle 88 at
                        // the beam's end.
                        Vector2 loc2 = vector - vector2 * 16f;
                        ParticleManager.AddAdditiveParticle(
                            88,
                            loc2,
                            new Vector2(),
                            0f, 0f, 0, p.aux, p.owner);
                    }

                    break;
                }
            }

            base.Update(p, frameTime);
        }

        /// <summary>
        /// Aux 11 and 43 hit with 12 poise and aux 17 with 9. Any other aux defers to the base
        /// class.
        /// </summary>
        public override float GetPoiseAtk(Particle p)
        {
            switch (p.aux)
            {
                case 11:
                case 43:
                    return 12f;
                case 17:
                    return 9f;
                default:
                    return base.GetPoiseAtk(p);
            }
        }

        public override int GetBigHit(Particle p)
        {
            switch (p.aux)
            {
                case 11:
                case 43:
                case 17:
                    return 1;
                default:
                    return base.GetBigHit(p);
            }
        }

        public override bool NeedsHVals(Particle p)
        {
            return true;
        }

        /// <summary>
        /// Nothing is written when the owner is -1 or no longer exists, so hVals keeps whatever the
        /// caller passed in.
        /// </summary>
        public override void PopulateHVals(float[] hVals, Particle p)
        {
            if (p.owner > -1 && CharMgr.character[p.owner].exists)
            {
                Character character = CharMgr.character[p.owner];
                Bestiary.monsters.MonsterDef thisMon = Bestiary.monsters.MonsterCatalog.monsterDef[character.monsterIdx];
                float num = 1f;
                // Monster types 1 and 4 scale by GetMonsterAttackPower. Other non-player owners
                // keep num = 1.
                if (thisMon.type == 1 ||
                    thisMon.type == 4)
                {
                    num = GetMonsterAttackPower(character, thisMon);
                }
                else
                {
                    // A player owner takes its values straight from equipment and returns early,
                    // so the per-aux split below never applies to players. Aux 14 reads slot 6
                    // instead of the weapon slot.
                    if (character.playerIdx > -1)
                    {
                        ProjectMage.player.Player player = character.GetPlayer();
                        if (p.aux == 14)
                        {
                            player.equipment.PopulateHVals(hVals, 6, false, true);
                        }
                        else
                        {
                            player.equipment.PopulateHVals(hVals, player.equipment.GetWeaponSlotIdx(), true, true);
                        }

                        return;
                    }
                }

                // Each listed aux splits num evenly across two hVals entries. Example: num = 10
                // and aux 11 give hVals[1] = 5 and hVals[3] = 5. Any other aux puts all of num in
                // hVals[0].
                switch (p.aux)
                {
                    case 17:
                        hVals[4] = num * 0.5f;
                        hVals[2] = num * 0.5f;
                        break;
                    case 11:
                        hVals[1] = num * 0.5f;
                        hVals[3] = num * 0.5f;
                        break;
                    case 43:
                        hVals[1] = num * 0.5f;
                        hVals[4] = num * 0.5f;
                        break;
                    case 15:
                        hVals[4] = num * 0.5f;
                        hVals[0] = num * 0.5f;
                        break;
                    default:
                        hVals[0] = num;
                        break;
                }
            }
        }

        /// <summary>
        /// The end point is recomputed every frame from the current collision state; it is not
        /// stored by Update.
        /// </summary>
        public override void Draw(Particle p, float brite)
        {
            Vector2 screenLoc = ScrollManager.GetScreenLoc(p.loc);
            float num = ScrollManager.cannedDepth[0];
            int num2 = 0;
            Vector2 vector = p.loc;
            Vector2 vector2 = new Vector2((float)Math.Cos(p.rotation), (float)Math.Sin(p.rotation));
            float num3 = 1f, num4 = 1f, num5 = 1f;
            int num6 = 0;
            bool burrow = false;
            // The step limits here (64 for aux 17, 100 for aux 43, 32 otherwise) mirror Update's.
            int num7 = 32;
            if (p.aux == 17)
            {
                num7 = 64;
            }

            if (p.aux == 43)
            {
                num7 = 100;
                burrow = true;
            }

            // num2 counts samples up to and including the blocking one. It is at least 1, because
            // the count rises before the first test. That keeps the division in the segment loop
            // nonzero.
            for (int i = 0; i < num7; i++)
            {
                num2++;
                vector += vector2 * 32f;
                if (ProjectMage.character.CharCols.TestCol(vector, burrow))
                {
                    break;
                }
            }

            // Default fade value passed to Draw. Aux 17 replaces it below, and any aux without a
            // case keeps it and draws segments only.
            float num8 = p.frame * 15f;
            switch (p.aux)
            {
                case 17:
                    // For aux 17, num8 is zero at frame 0.8 and grows by 25 per unit of frame
                    // above that. Example: frame 1.0 gives 5 and 0.9 gives 2.5. Below 0.8 the
                    // value turns negative and nothing is drawn.
                    num8 = (p.frame - 0.8f) * 25f;
                    if (num8 < 0f)
                    {
                        return;
                    }

                    ProjectMage.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(screenLoc, 0,
                        new Vector2(1f, 1f) * num, p.rotation, num3, num4,
                        num5, num8, 0.65005f);
                    num3 = 1f;
                    num4 = 1f;
                    num5 = 1f;
                    num6 = hv.GetRandomIntIncl(9, 16);
                    break;
                case 11:
                    num3 = 1f;
                    num4 = 0.6f;
                    num5 = 0.6f;
                    ProjectMage.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(screenLoc, 0,
                        new Vector2(1f, 1f) * num, p.rotation, num3, num4,
                        num5, num8, 0.65005f);
                    break;
                case 43:
                    num3 = 1f;
                    num4 = 1f;
                    num5 = 0.6f;
                    ProjectMage.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(screenLoc, 0,
                        new Vector2(1f, 1f) * num, p.rotation, num3, num4,
                        num5, num8, 0.65005f);
                    break;
            }

            // Segments are spaced evenly from the origin toward the blocking sample, not the
            // backed-off impact point. Example: num2 = 4 puts them at 0, 0.25, 0.5 and 0.75 of the
            // way.
            for (int i = 0; i < num2; i++)
            {
                // Because i stops at num2 - 1, no segment is drawn on the blocking sample itself.
                Vector2 vector3 = p.loc + i / (float)num2 * (vector - p.loc);
                ProjectMage.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(
                    ScrollManager.GetScreenLoc(vector3),
                    num6,
                    new Vector2(1f, 0.1f) * num,
                    p.rotation, num3, num4, num5, num8, 0.65005f);
            }
        }

        #endregion
    }
}
