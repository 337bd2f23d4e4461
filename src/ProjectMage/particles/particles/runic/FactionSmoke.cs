/*
 * Draws a smoke particle tinted by a faction colour. Aux picks one of three behaviours: below 100
 * it is plain smoke, from 100 it is a wisp, and from 200 it is a warp. Init sets up the sprite and
 * spin, and gives wisps and warps a new trajectory. Update applies spin and, for plain smoke,
 * vertical drag. Draw works out colour, stretch and fade from aux and frame.
 */
using Common;

using ProjectMage.sfx;
using ProjectMage.texturesheet;

namespace ProjectMage.particles.particles.runic
{
    public class FactionSmoke : BaseParticle
    {
        /// <summary>
        /// Aux values from here upward select the wisp branch. Draw gets the faction index back as
        /// aux % AUX_MOD_WISP.
        /// </summary>
        public const int AUX_MOD_WISP = 100;
        public const int AUX_WARP = 200;

        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int aux, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.rotation = rotation;
            // p.flags is overwritten here and Draw uses it as the sprite index, so the caller's
            // flags only reaches base.Init.
            p.flags = hv.GetRandomIntIncl(9, 16);
            p.owner = owner;
            p.frame = .5f;
            p.aux = aux;
            // Warp must be tested before wisp, because any aux of 200 or more also passes the test
            // against 100.
            if (p.aux >= AUX_WARP)
            {
                p.frame = 1;
                p.traj = hv.GetRandomVec2(-10, 10, -100, -10);
            }
            else if (p.aux >= AUX_MOD_WISP)
            {
                p.frame = 1;
                p.traj = hv.GetRandomVec2(-10, 10, -100, -10);
            }
            p.rDir = hv.GetRandomFloat(-2, 2);
            base.Init(p, loc, traj, size, rotation, flags, aux, owner);
        }

        public override void Update(Particle p, float frameTime)
        {
            TrimFrame(p, frameTime);
            if (p.aux >= AUX_WARP)
            {
                p.rotation += p.rDir * frameTime;
            }
            else if (p.aux >= AUX_MOD_WISP)
            {
                p.rotation = 0;
            }
            else
            {
                if (p.frame < .5f)
                {
                    // Plain smoke only: once frame is under .5, vertical speed beyond ±50 is
                    // pulled back at 1500 per second. For example, traj.Y of -80 with a frameTime
                    // of .01 becomes -65.
                    if (p.traj.Y < -50)
                    {
                        p.traj.Y += frameTime * 1500;
                    }
                    if (p.traj.Y > 50)
                    {
                        p.traj.Y -= frameTime * 1500;
                    }
                }
                p.rotation += p.rDir * frameTime;

            }
            base.Update(p, frameTime);
        }

        public override void Draw(Particle p, float brite)
        {
            // The faction index is aux modulo 100, so aux 3, 103 and 203 all map to faction 3. The
            // warp branch then replaces this colour with (0, 1, 1).
            Vector3 rgb = ProjectMage.player.PlayerFaction.GetFactionColor((ProjectMage.player.PlayerFactions)(p.aux % AUX_MOD_WISP));
            float maxFrame = .5f;
            float alpha = p.frame * 2;
            float x = 1;
            float y = 1;
            float size = p.size + (1-p.frame)*.1f;
            if (p.aux >= AUX_WARP)
            {
                rgb = new Vector3(0, 1, 1);
                maxFrame = 1;
            }
            else if (p.aux >= AUX_MOD_WISP)
            {
                x *= .5f;
                y += (1 - p.frame) * 3f;
                maxFrame = 1;
            }

            // Within .1 of maxFrame, alpha is scaled so that it reaches zero at maxFrame. For
            // example, a wisp at frame .95 gets alpha 1.9 * .5 = .95.
            if (p.frame > maxFrame-.1f)
            {
                alpha *= (maxFrame - p.frame) * 10;
            }
            // Only warps keep full alpha. Smoke and wisps are drawn at a fifth of it.
            if (p.aux < AUX_WARP)
            {
                alpha *= .2f;
            }
            Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc), 
			                                                 p.flags, new Vector2(x, y) * ScrollManager.cannedDepth[0] * size, p.rotation, 
			                                                 rgb.X, rgb.Y, rgb.Z, 
                alpha, 0.65005f);
            base.Draw(p, brite);
        }
    }
}
