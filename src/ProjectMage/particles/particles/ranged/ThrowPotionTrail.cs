/*
 * Draws short-lived trail puffs for potion effects. At spawn, poison or fire picks a random
 * sprite, faces the launch velocity and gets a random life of 0.3 to 0.5. Each time frame crosses
 * a tenth after base.Update, velocity is cut in a step. Brightness is three times frame, so a puff
 * fades as frame falls. Any other aux keeps frame 1, no spin and sprite 0 at size 1.
 */
using Common;
using config = ProjectMage.config;

namespace ProjectMage.particles.particles.ranged
{
    public class ThrowPotionTrail : BaseParticle
    {
        public override void Init(Particle p, Common.Vector2 loc, Common.Vector2 traj, float size, float rotation, int flags, int aux, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.rotation = rotation;
            p.flags = flags;
            p.aux = aux;
            p.owner = owner;

            p.frame = 1f;
            p.rDir = 0f;
            switch (p.aux)
            {
                case ThrowPotion.AUX_POISON:
                    p.rotation = Common.Trig.GetAngle(p.traj, default(Common.Vector2));
                    p.frame = hv.GetRandomFloat(0.3f, 0.5f);
                    // Poison puffs use sprites 9 to 16 inclusive.
                    p.flags = hv.GetRandomIntIncl(9, 16);
                    break;

                case ThrowPotion.AUX_FIRE:
                    p.rotation = Common.Trig.GetAngle(p.traj, default(Common.Vector2));
                    // Fire puffs get a random spin from -1 to 1 per second, sprites 23 to 26, and
                    // double the passed size, which Draw uses directly.
                    p.rDir = hv.GetRandomFloat(-1f, 1f);
                    p.frame = hv.GetRandomFloat(0.3f, 0.5f);
                    p.flags = hv.GetRandomIntIncl(23, 26);
                    p.size *= 2f;
                    break;
            }
            base.Init(p, loc, traj, size, rotation, flags, aux, owner);
        }

        public override void Update(Particle p, float frameTime)
        {
            float frame = p.frame;
            base.Update(p, frameTime);
            p.rotation += p.rDir * frameTime;
            switch (p.aux)
            {
                case ThrowPotion.AUX_POISON:
                    {
                        // The comparison uses frame from before base.Update. For example, going
                        // from 0.41 to 0.39 crosses 0.4, which halves poison velocity.
                        if ((int)(frame * 10f) != (int)(p.frame * 10f))
                        {
                            p.traj *= 0.5f;
                            return;
                        }
                        break;
                    }
                case ThrowPotion.AUX_FIRE:
                    {
                        if ((int)(frame * 10f) != (int)(p.frame * 10f))
                        {
                            // Fire puffs brake harder, keeping a quarter of their velocity at each
                            // tenth crossing.
                            p.traj *= 0.25f;
                        }
                        break;
                    }
            }
        }

        public override void Draw(Particle p, float brite)
        {
            float rotation = p.rotation;
            float size = 1f;
            float bri = 1f;
            int id = 0;
            float alp = 1f;
            float red = 1f;
            float gre = 1f;
            float yScale = 1f;

            switch (p.aux)
            {
                case ThrowPotion.AUX_POISON:
                    {
                        id = p.flags;
                        alp = 0.15f;
                        red = 0.6f;
                        gre = 0.3f;
                        yScale = 0.5f;
                        size = 2f;
                        // Brightness tracks remaining life: frame 0.5 gives 1.5 and frame 0.1
                        // gives 0.3. Poison is also squashed to half height.
                        bri = p.frame * 3f;
                        break;
                    }
                case ThrowPotion.AUX_FIRE:
                    {
                        id = p.flags;
                        alp = 1f;
                        red = 1f;
                        gre = 1f;
                        // Fire puffs are flattened to a quarter height, drawing as thin streaks
                        // along their rotation.
                        yScale = 0.25f;
                        size = p.size;
                        bri = p.frame * 3f;
                        break;
                    }
            }
            
            texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(Common.ScrollManager.GetScreenLoc(p.loc, 0), id, size * new Common.Vector2(1f, yScale) * Common.ScrollManager.cannedDepth[0], rotation, alp, red, gre, bri, 0.65005004f);
        }
    }
}
