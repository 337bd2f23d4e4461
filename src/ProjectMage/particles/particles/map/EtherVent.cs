/*
 * Sprite particle that stays hidden and still for a random delay, then drifts and fades over its
 * last half second, in one of four draw styles chosen by aux. Init picks a start frame between 0.5
 * and 0.9, so the delay is 0 to 0.4. Update handles motion and death itself without calling the
 * base Update. Draw skips the delay phase and fades alpha up and then down across the visible
 * phase.
 */
using Bestiary.monsters;
using Common;
using LootHero.loot;
using ProjectMage.character;
using ProjectMage.texturesheet;

namespace ProjectMage.particles.particles.map
{
    public class EtherVent : BaseParticle
    {
        public const int AUX_ADDITIVE = 0;
        public const int AUX_REFRACT = 1;
        public const int AUX_WISP = 2;
        public const int AUX_LINE = 3;

        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int aux, int owner)
        {

            // Everything above 0.5 is the hidden delay, and the visible phase always lasts 0.5.
            p.frame = hv.GetRandomFloat(.5f, .9f);
            
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.rotation = rotation;
            p.aux = aux;
            p.owner = owner;
            p.grounded = false;
            // flags is used as the sprite cell index, chosen from 9 to 16 inclusive. The line
            // style overrides it with cell 0.
            p.flags = hv.GetRandomIntIncl(9, 16);

            p.rDir = 0;


            if (p.aux == AUX_LINE)
            {
                p.flags = 0;
                p.loc.Y += 200;
            }
            if (p.aux == AUX_WISP)
            {
                // Wisps spin at up to 3 rad per unit of frame in either direction and start with
                // three times the vertical speed.
                p.rDir = hv.GetRandomFloat(-3f, 3);
                p.traj.Y *= 3;
            }
            // Base Init runs last so it reads the owner set above and marks the particle as
            // existing.
            base.Init(p, loc, traj, size, rotation, flags, aux, owner);
        }

        public override void Update(Particle p, float frameTime)
        {
            float oldFrame = p.frame;

            p.frame -= frameTime;
            if (p.frame <= .5f)
            {

                p.loc += p.traj * frameTime;
                // Drag is applied once each time frame * 30 crosses an integer, about 30 times per
                // unit of frame. Wisps keep 0.7 of their speed each time, additive and refract
                // styles keep 0.9, and lines move at constant speed.
                switch (p.aux)
                {
                    case AUX_WISP:
                        if ((int)(p.frame * 30) != (int)(oldFrame * 30))
                        {
                            p.traj *= .7f;
                        }
                        p.rotation += p.rDir * frameTime;
                        break;
                    case AUX_LINE:
                        break;
                    default:

                        if ((int)(p.frame * 30) != (int)(oldFrame * 30))
                        {
                            p.traj *= .9f;
                        }
                        break;
                }
            }
            if (p.frame <= 0)
            {
                p.exists = false;
            }
        }

        public override void Draw(Particle p, float brite)
        {
            if (p.frame > .5f)
            {
                return;
            }
            Vector2 loc = ScrollManager.GetScreenLoc(p.loc);
            float depth = ScrollManager.cannedDepth[0];
            float scale = .5f;

            float r = .6f;
            float g = .6f;
            float b = .6f;

            float alpha = 1f;

            // Alpha rises from 0 at frame 0.5 to a peak of 0.25 at frame 0.25, then falls back to
            // 0.
            if (p.frame > .25f)
            {
                alpha = .5f - p.frame;
            }
            else
            {
                alpha = p.frame;
            }

            float xScale = 1;
            float yScale = 1;

            switch (p.aux)
            {
                case AUX_REFRACT:
                    g = 1;
                    r = .45f;
                    b = .5f;
                    alpha *= 4;
                    yScale = 5;
                    break;
                case AUX_ADDITIVE:
                    r = 1;
                    b = 1;
                    alpha *= 1.2f;
                    yScale = 5;
                    break;
                case AUX_LINE:
                    r = 1;
                    g = 1;
                    b = 1;
                    // Lines are drawn only while the base alpha is above 0.1, that is frame
                    // between 0.1 and 0.4. Example: at frame 0.25, alpha 0.25 becomes 0.15 and
                    // then 0.3.
                    alpha -= .1f;
                    if (alpha <= 0)
                    {
                        return;
                    }
                    alpha *= 2;

                    yScale = 3;
                    xScale = .1f;
                    break;
                case AUX_WISP:

                    r = 1;
                    // Green falls with the remaining frame, from 1 at the start of the visible
                    // phase to 0 at death.
                    g = p.frame * 2;
                    b = 1;
                    alpha *= 1;
                    yScale = 1.5f;
                    xScale = 1.5f;
                    break;
            }
            Textures.tex[ParticleManager.spritesTexIdx].Draw(
                loc,
                p.flags,
                new Vector2(xScale, yScale) * depth * scale,
                0,
                r, g, b,
                alpha,
                0.65005004f);
        }
    }
}
