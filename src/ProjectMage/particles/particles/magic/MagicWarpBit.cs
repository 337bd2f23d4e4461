/*
 * Animates short-lived warp sparks. Init picks a sub-texture range and a scale for each element
 * from aux. Update moves and speeds up the spark in fixed sub-steps, and while the owning
 * character's warp is active it damps sparks that pass beyond the warp destination. Draw tints the
 * sprite with the owner's warp color. flags is reused as the sub-texture index handed to the draw
 * call, and frame is the remaining life, counting down from 1. A spark whose owner index is
 * negative or whose owner no longer exists keeps moving but is not drawn.
 */
using Common;

using Bestiary.monsters;

using ProjectMage.character;
using ProjectMage.hit;
using ProjectMage.texturesheet;

namespace ProjectMage.particles.particles.magic
{
    public class MagicWarpBit : BaseParticle
    {
        /// <summary>
        /// The size argument is not used for the spark's own scale: p.size is set from aux below,
        /// and the incoming flags value is replaced by a random sub-texture index.
        /// </summary>
        public override void Init(Particle p, Vector2 loc, Vector2 traj,
            float size, float rotation, int flags, int aux, int owner)
        {
            p.frame = 1;
            p.traj = traj;
            p.loc = loc;
            p.aux = aux;
            p.flags = flags;
            p.owner = owner;

            p.size = 1;
            // Points the sprite along its starting trajectory; rDir is zeroed so this code adds no
            // spin.
            p.rotation = Trig.GetAngle(p.traj, Vector2.Zero);

            p.rDir = 0.0f;
            // Each element draws its sub-texture index from an inclusive range; aux values not
            // listed, including 2, fall through to the default range at quarter scale.
            switch (p.aux)
            {
                case Magic.ELEM_CHAOS:
                    p.flags = hv.GetRandomIntIncl(27, 30);
                    p.size = 0.65f;
                    break;

                case Magic.ELEM_TIME:
                    p.flags = hv.GetRandomIntIncl(9, 16);
                    p.size = 0.5f;
                    break;

                case Magic.ELEM_FIRE:
                    p.flags = hv.GetRandomIntIncl(23, 26);
                    p.size = 0.5f;
                    break;

                case 3:
                    p.flags = hv.GetRandomIntIncl(43, 45);
                    p.size = 0.25f;
                    break;

                case 2:
                default:
                    p.flags = hv.GetRandomIntIncl(9, 16);
                    p.size = 0.25f;
                    break;


            }
            base.Init(p, loc, traj, size, rotation, flags, aux, owner);
        }

        public override void Update(Particle p, float frameTime)
        {
            // Two sub-steps per call, so life drains at twice frameTime: a spark spawned with
            // frame 1 is gone once the summed frameTime passes 0.5.
            for (int i = 0; i < 2; ++i)
            {
                float prevFrame = p.frame;
                p.frame -= frameTime;
                p.loc += p.traj * frameTime;
                if (p.frame < 0.0f)
                {
                    p.exists = false;
                }
                else
                {
                    p.rotation += p.rDir * frameTime;
                    // True about 30 times per unit of frame: going from 0.51 to 0.49 maps 15 to
                    // 14, so the speed change and boundary check run at a fixed rate rather than
                    // on every sub-step.
                    if ((int)(p.frame * 30.0f) != (int)(prevFrame * 30.0f))
                    {
                        switch (p.aux)
                        {
                            case Magic.ELEM_TIME:
                                p.traj *= 1.05f;
                                break;
                            case 3:
                                p.flags = hv.GetRandomIntIncl(43, 45);
                                // There is a 5% chance per step to stop the spark dead; the 1.05
                                // that follows then leaves it at zero.
                                if (hv.CoinToss(0.05f))
                                {
                                    p.traj *= 0;
                                }
                                p.traj *= 1.05f;
                                break;
                            default:
                                p.traj *= 1.1f;
                                break;

                        }
                        // Runs on every step after the speed change, so a spark already past the
                        // boundary is slowed by a factor of 8 again on each step.
                        if (p.owner > -1 && CharMgr.character[p.owner].exists)
                        {
                            Character ch = CharMgr.character[p.owner];
                            MonsterDef md = MonsterCatalog.monsterDef[ch.monsterIdx];
                            // locked in to warp point boundary.
                            if (ch.warp.active)
                            {
                                if (p.traj.X > 0.0f)
                                {
                                    // The boundary is one eighth of the monster's shadow width
                                    // past the destination; for example, warpDest.X 500 and
                                    // shadowWidth 80 give 510.
                                    if (p.loc.X > ch.warp.warpDest.X + md.shadowWidth * 0.125f)
                                    {
                                        p.traj *= 0.125f;
                                    }
                                }
                                if (p.traj.X < 0.0f)
                                {
                                    if (p.loc.X < ch.warp.warpDest.X - md.shadowWidth * 0.125f)
                                    {
                                        p.traj *= 0.125f;
                                    }
                                }
                            }
                        }

                    }
                }
            }
        }

        public override void Draw(Particle p, float brite)
        {
            if (p.owner > -1 && CharMgr.character[p.owner].exists)
            {
                Vector3 col = CharMgr.character[p.owner].warp.GetWarpColor();
                float a = p.frame;

                // Fades in over the first fifth of life: at frame 0.9 alpha is 0.9 × 0.1 × 5 =
                // 0.45, and at 0.8 it reaches 0.8, matching the plain a = frame used afterward.
                if (p.frame > 0.8f)
                {
                    a *= (1.0f - a) * 5.0f;
                }
                float width = 4;
                float height = 1;
                // The base quad is 4 by 1 before scaling by size and depth; Fire and Chaos grow
                // wider and flatter as frame falls.
                switch (p.aux)
                {
                    case Magic.ELEM_FIRE:
                        width += 1.0f - p.frame;
                        height *= p.frame;
                        break;

                    case 3:
                        a *= 5.0f;
                        width *= 0.5f;
                        break;

                    case Magic.ELEM_CHAOS:
                        width += 1.0f - p.frame;
                        height *= (p.frame * 0.25f + 0.75f);
                        // Chaos ignores the warp color and always draws pure red.
                        col = new Vector3(1.0f, 0.0f, 0.0f);
                        break;
                    default:
                        break;

                }
                Textures.tex[ParticleManager.spritesTexIdx].Draw(
                        ScrollManager.GetScreenLoc(p.loc),
                        p.flags, ScrollManager.cannedDepth[0] * new Vector2(width, height) * p.size,
                        p.rotation, col.X, col.Y, col.Z, a, 0.65005f);
            }
        }
    }
}
