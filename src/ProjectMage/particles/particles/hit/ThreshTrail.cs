/*
 * Builds a ribbon behind a thrown lead particle out of trail beads linked by particle index. The
 * lead (aux 0) runs two base updates per call and falls under heavy gravity. While its frame stays
 * above 1, it spawns a bead at each 1/30 step and links it to the previous bead; touching
 * collision sets its frame to 1, which ends spawning. Each bead (aux 1) draws one stretched
 * segment from itself to its link target, but only while that target still points back at it.
 * Links are stored in flags and face of slots in particleList[9].
 */
using System;

using Common;
using ProjectMage.player;
using ProjectMage.character;
using ProjectMage.texturesheet;
using ProjectMage.sfx;

namespace ProjectMage.particles.particles.hit
{
    public class ThreshTrail : BaseParticle
    {
        public const int AUX_LEAD = 0, AUX_TRAIL = 1;

        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int aux, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.rotation = rotation;
            p.frame = hv.GetRandomFloat(1.1f, 1.5f);
            // In this class, flags holds the index of the next link and face the newest or
            // previous bead; -1 means none.
            p.flags = -1;
            p.aux = aux;
            p.face = -1;

            if (p.aux == AUX_TRAIL)
            {
                p.frame = 0.6f;
                // Each bead plays the spatter sound when it is created.
                Sound.PlaySnd(Sound.sfxIdx, "spatter", p.loc, false, -1);
            }

            base.Init(p, loc, traj, size, rotation, flags, aux, owner);
        }
        public override void Update(Particle p, float frameTime)
        {
            float oldFrame = p.frame;

            int updates = 1;
            if (p.aux == AUX_LEAD)
            {
                // The lead gets two base updates per call; the loop stops early once the particle
                // no longer exists.
                updates = 2;
            }
            for (int f = 0; f < updates; f++)
            {
                base.Update(p, frameTime);
                if (p.exists)
                {

                    if (p.frame > 1 && p.aux == AUX_LEAD && (int)(p.frame * 30) != (int)(oldFrame * 30))
                    {
                        float distFromFinalDest = 0;
                        if (p.frame < 1.2f)
                        {
                            // Beads take on part of the lead's motion only late in its flight. The
                            // factor is 0 while frame is 1.2 or more, then (1.2 − frame)·5, e.g.
                            // 0.5 at 1.1, capped at 0.8 from frame 1.04 down. Scatter of up to 200
                            // per axis is added.
                            distFromFinalDest = (1.2f - p.frame) * 5;
                        }
                        if (distFromFinalDest > 0.8f)
                        {
                            distFromFinalDest = 0.8f;
                        }
                        int success = ParticleManager.AddThreshParticle(117, p.loc,
                            p.traj * distFromFinalDest + hv.GetRandomVec2(-200, 200, -200, 200),
                            0, 0, 0, 1, p.owner);
                        if (success > -1)
                        {
                            // This links the chain. The previous newest bead now points forward to
                            // the new one, and the new bead stores the previous one in face. The
                            // new bead points at the lead through flags, and the lead's face
                            // records the new bead.
                            if (p.face > -1)
                            {
                                ParticleManager.particleList[9].particle[p.face].flags = success;
                                ParticleManager.particleList[9].particle[success].face = p.face;
                            }
                            p.face = success;
                            ParticleManager.particleList[9].particle[success].flags = p.ID;
                        }
                    }
                    if (p.aux == AUX_LEAD)
                    {
                        p.traj.Y += frameTime * 2200;
                        if ((int)(p.frame * 10) != (int)(oldFrame * 10))
                        {
                            p.traj *= 0.9f;
                        }
                        // Touching collision sets frame to 1, which ends the frame > 1 spawning
                        // test.
                        if (p.frame > 1 && CharCols.TestCol(p.loc, false, 0))
                        {
                            p.frame = 1;
                        }
                    }
                    else
                    {
                        p.traj.Y += frameTime * 500;
                        if ((int)(p.frame * 10) != (int)(oldFrame * 10))
                        {
                            p.traj *= 0.8f;
                        }
                    }
                }
                else
                {
                    break;
                }
            }
        }
        public override void Draw(Particle p, float brite)
        {
            switch (p.aux)
            {
                case AUX_LEAD:
                    break;
                case AUX_TRAIL:
                    if (p.flags > -1)
                    {
                        Particle leader = ParticleManager.particleList[9].particle[p.flags];
                        // The segment is drawn only if the link target still names this bead in
                        // its face, so a relinked slot breaks the ribbon instead of drawing to the
                        // wrong place.
                        if (leader.face == p.ID && leader.frame > 0.1f)
                        {


                            // Despite the names, leaderScreenLoc holds this bead's position and
                            // trailScreenLoc holds the link target's.
                            Vector2 leaderScreenLoc = ScrollManager.GetScreenLoc(p.loc);
                            Vector2 trailScreenLoc = ScrollManager.GetScreenLoc(leader.loc);
                            float depth = ScrollManager.cannedDepth[0];


                            p.rotation = Trig.GetAngle(trailScreenLoc, leaderScreenLoc);
                            // The red and green arguments below carry the segment direction,
                            // mapped from −1..1 into 0..1.
                            Vector2 center = new Vector2((float)Math.Cos((float)Math.PI * 0.5f - p.rotation), (float)Math.Sin((float)Math.PI * 0.5f - p.rotation)) * 0.5f;
                            // Beads start at frame 0.6, so alpha begins near 0.28 and rises toward
                            // 1 as frame drops.
                            float a = 1 - p.frame * 1.2f;

                            if (leader.aux == AUX_LEAD && leader.frame < 1.1f)
                            {
                                // When a bead links straight to the lead and the lead's frame is
                                // below 1.1, alpha falls by 10 per unit: a lead frame of 1.05
                                // takes 0.5 off.
                                a -= (1.1f - leader.frame) * 10;
                            }
                            if (a > 0)
                            {
                                //fragmentation
                                if (a > 0.75f)
                                {
                                    // Alpha is remapped into bands. 0.75–1 maps to 0.5–1, 0.5–0.75
                                    // to 0.3–0.5, 0.25–0.5 to 0.1–0.3, and 0–0.25 to 0–0.1; for
                                    // example, 0.875 becomes 0.75.
                                    a = (a - 0.75f) / 0.25f * (0.5f - 0.0f) + 0.5f;
                                }
                                else if (a > 0.5f)
                                {
                                    a = (a - 0.5f) / 0.25f * (0.3f - 0.1f) + 0.3f;
                                }
                                else if (a > 0.25f)
                                {
                                    a = (a - 0.25f) / 0.25f * (0.3f - 0.1f) + 0.1f;
                                }
                                else
                                {
                                    a = a / 0.25f * (0.1f - 0.0f) + 0.0f;
                                }
                                float distBetweenBeadAndLeader = Trig.GetDist(leaderScreenLoc, trailScreenLoc);

                                // Segments shorter than 105.6 screen units times depth get thinner
                                // in proportion: 88 units at depth 1 gives 0.5 and a thickness
                                // factor of 0.833.
                                float size = distBetweenBeadAndLeader / 176 / depth;
                                if (size < 0.6f)
                                {
                                    depth *= size / 0.6f;
                                }
                                // The sprite cycles over 10–12 by bead ID, and the width follows
                                // the segment length.
                                Textures.tex[ParticleManager.threshTexIdx].Draw(leaderScreenLoc, p.ID % 3 + 10, new Vector2(distBetweenBeadAndLeader * 0.006f, depth * 0.5f), p.rotation, center.X + 0.5f, center.Y + 0.5f, 0f, a);
                            }
                        }
                    }
                    break;
            }
        }
    }
}
