/*
 * Flies a thrown potion that falls under gravity while spinning, and bursts when CheckHit reports
 * a hit or the point collides with the level. aux selects the burst contents and the sprite:
 * AUX_POISON or AUX_FIRE. On bursting it spawns particles of types 83 and 84 and plays "firepot",
 * whichever aux is set.
 */
using System;

namespace ProjectMage.particles.particles.ranged
{
    public class ThrowPotion : BaseParticle
    {
        public const int AUX_POISON = 0;
        public const int AUX_FIRE = 1;

        public override void Init(Particle p, Common.Vector2 loc, Common.Vector2 traj, float size, float rotation, int flags, int aux, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.rotation = rotation;
            p.flags = flags;
            p.aux = aux;
            p.owner = owner;

            p.frame = 3f;
            // Spin is 12 units per second in the direction of horizontal travel.
            p.rDir = 12f * (p.traj.X > 0f ? 1f : -1f);
            base.Init(p, loc, traj, size, rotation, flags, aux, owner);
        }

        public override void Update(Particle p, float frameTime)
        {
            // The position is saved before base.Update moves the potion, so burst particles appear
            // where it was at the start of this step.
            Common.Vector2 loc = p.loc;
            base.Update(p, frameTime);
            // If base.Update ended the particle, no hit test or burst happens.
            if (!p.exists)
                return;

            if (ProjectMage.hit.HitManager.CheckHit(p) || character.CharCols.TestCol(p.loc, false, 0f))
            {
                switch (p.aux)
                {
                    case AUX_POISON:
                        {
                            // Poison makes one stationary type-83 particle in list 4, plus 13
                            // type-84 particles in random directions at speeds from 500 to 1500
                            // that carry p.flags.
                            ParticleManager.AddParticle(4, 83, loc, new Common.Vector2(), 1f, 0f, 0, p.aux, p.owner);
                            for (int i = 0; i < 13; i++)
                            {
                                float rads = hv.GetRandomFloat(0f, 6.2831855f);
                                ParticleManager.AddNormalParticle(84, loc, new Common.Vector2((float)Math.Cos((double)rads), (float)Math.Sin((double)rads)) * hv.GetRandomFloat(500f, 1500f), 0f, 0f, p.flags, p.aux, p.owner);
                            }
                            break;
                        }
                    case 1:
                        {
                            for (int j = 0; j < 3; j++)
                            {
                                // Fire makes three rising type-83 particles (X from -100 to 100, Y
                                // from -1000 to -500) and 13 radial type-84 particles, all added
                                // with AddAdditiveParticle. Other aux values spawn nothing but
                                // still remove the potion.
                                ParticleManager.AddAdditiveParticle(83, loc, hv.GetRandomVec2(-100f, 100f, -1000f, -500f), 1f, 0f, 0, p.aux, p.owner);
                            }
                            for (int k = 0; k < 13; k++)
                            {
                                float rads2 = hv.GetRandomFloat(0f, 6.2831855f);
                                ParticleManager.AddAdditiveParticle(84, loc, new Common.Vector2((float)Math.Cos((double)rads2), (float)Math.Sin((double)rads2)) * hv.GetRandomFloat(500f, 1500f), 1f, 0f, p.flags, p.aux, p.owner);
                            }
                            break;
                        }
                }
                p.exists = false;
                sfx.Sound.PlaySnd(sfx.Sound.sfxIdx, "firepot", p.loc, false, -1);
            }
            else
            {
                // Gravity adds 2000 units per second to Y velocity while the potion is airborne.
                p.traj.Y += 2000f * frameTime;
                p.rotation += p.rDir * frameTime;
            }
        }

        public override void Draw(Particle p, float brite)
        {
            float rotation = p.rotation;
            float size = 0.5f;
            float bri = 1f;
            int id = 117;
            // Sprite 118 is used for aux 1; any other aux draws sprite 117.
            if (p.aux == 1)
            {
                id = 118;
            }
            texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(Common.ScrollManager.GetScreenLoc(p.loc, 0), id, size * new Common.Vector2(1f, 1f) * Common.ScrollManager.cannedDepth[0], rotation, 1f, 1f, 1f, bri, 0.65005004f);
        }
    }
}
