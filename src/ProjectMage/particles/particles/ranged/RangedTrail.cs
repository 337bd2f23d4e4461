/*
 * Draws the short trail puffs left behind by ranged projectiles and lobbed bombs, with the look
 * chosen by p.aux. Init picks a random sprite index into p.face and a short life. Update drifts
 * the puffs, and Draw tints and stretches the chosen sprite as the life runs down.
 */
using Common;
using ProjectMage.texturesheet;

namespace ProjectMage.particles.particles.ranged {

    public class RangedTrail : BaseParticle {

        //	╔════════════════════════════════════════════════════════════════════════════╗
        //	║ Trail particle used for ranged projectiles and magic bombs                 ║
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
                case 10:
                    // A random sprite from 57 to 59 inclusive, stored in face and used as the
                    // image index in Draw.
                    p.face = hv.GetRandomIntIncl(57, 59);
                    p.rDir = hv.GetRandomFloat(-2f, 2f);
                    p.frame = 0.25f;
                    break;
                case 0:
                case 2:
                case 5:
                case 7:
                case 8:
                case 9:
                case 11:
                    // The smoke subtypes pick a random sprite from 9 upward, plus a random life of
                    // 0.3 to 0.5.
                    p.face = hv.GetRandomInt(9, 17);
                    p.frame = hv.GetRandomFloat(0.3f, 0.5f);
                    break;
            }
            base.Init(p, loc, traj, size, rotation, flags, aux, owner);
        }

        //	═════════════════════════════════> UPDATE <═════════════════════════════════

        public override void Update(Particle p, float frameTime) {
            float pFrame = p.frame;
            base.Update(p, frameTime);
            if (p.exists) {
                switch (p.aux) {
                    case 10:
                        p.rotation += p.rDir * frameTime;
                        // Each time frame crosses a 1/20 step, the drift drops to 70% of its
                        // speed.
                        if ((int)(pFrame * 20f) !=
                            (int)(p.frame * 20f)) {
                            p.traj *= 0.7f;
                            // Drop-off traj when pops happen
                        }
                        break;
                    case 0:
                    case 2:
                    case 5:
                    case 8:
                    case 9:
                    case 11:
                        // Pushes traj.Y by 100 units/s², slowly changing the drift of these puffs.
                        p.traj.Y += frameTime * 100f;
                        // Make them rise, like smoke
                        break;
                }
            }
        }

        //	═══════════════════════════════════> DRAW <═══════════════════════════════════

        public override void Draw(Particle p, float brite) {
            float rotation = p.rotation;
            float tranR = 1f;
            float tranG = 1f;
            float tranB = 1f;
            // By default, alpha follows the remaining life.
            float tranA = p.frame;
            float distH = 1f;
            float distV = 1f;
            float fac = 1f;
            switch (p.aux) {
                case 10:
                    tranR = 1f;
                    tranG = 1f;
                    tranB = 1f;
                    // Alpha starts at 2.5 from frame 0.25. The height shrinks with life, from 0.75
                    // toward 0.
                    tranA = p.frame * 10f;
                    distH = 1f;
                    distV = p.frame * 3f;
                    fac = p.size;
                    break;
                case 0:
                case 2:
                    tranR = 0.5f;
                    tranG = 0.4f;
                    tranB = 0.3f;
                    tranA = p.frame;
                    // Height grows as life drains. For example, frame 0.4 gives 0.1 and frame 0.1
                    // gives 0.4, so the puff stretches while it fades.
                    distV = 0.5f - p.frame;
                    distH = 0.8f;
                    break;
                case 11:
                    tranR = 1f;
                    tranG = 0.4f;
                    tranB = 1f;
                    tranA = p.frame;
                    distV = 0.5f - p.frame;
                    distH = 0.8f;
                    break;
                case 7:
                case 8:
                case 9:
                    tranR = 0.5f;
                    tranG = 0.4f;
                    tranB = 0.3f;
                    tranA = p.frame;
                    // Twice the base stretch at double width. For example, frame 0.3 gives a
                    // height of 0.4.
                    distV = (0.5f - p.frame) * 2f;
                    distH = 1.6f;
                    break;
                case 5:
                    tranR = 0.5f;
                    tranG = 0.4f;
                    tranB = 0.3f;
                    tranA = p.frame;
                    // Starts from 0.6 instead of 0.5, so these puffs have some height even at the
                    // top of the life range.
                    distV = 0.6f - p.frame;
                    distH = 1.6f;
                    break;
            }
            Textures.tex[ParticleManager.spritesTexIdx].Draw(
                ScrollManager.GetScreenLoc(p.loc, 0),
                p.face,
                fac * new Common.Vector2(distH, distV) * ScrollManager.cannedDepth[0],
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
