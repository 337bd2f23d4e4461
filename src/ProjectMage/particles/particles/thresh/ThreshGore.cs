/*
 * Thresh-sheet spray sprite like the blood variant, with aux choosing between directional blast
 * streaks and randomly rotated drips, and a thicker blast style. Init sets rotation, offset and a
 * random size by aux. Update applies gravity, spin, stepped drag and at most one chance of a map
 * blood mark. Draw derives scale and alpha from the remaining frame, and the red and green
 * channels from rotation.
 */
using System;

using Common;
using LootHero.loot;
using ProjectMage.character;
using ProjectMage.texturesheet;

namespace ProjectMage.particles.particles.thresh
{
    public class ThreshGore : BaseParticle
    {
        public const int AUX_MAGE_BLAST_THIN = 0;
        public const int AUX_MAGE_BLAST_THICK = 1;
        public const int AUX_DRIPS = 2;
        public const int AUX_MAGE_HEART_BLAST = 3;

        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int aux, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.aux = aux;
            // For all four aux styles the size argument is replaced by a random 0.5 to 1.
            switch (p.aux)
            {
                case AUX_MAGE_BLAST_THIN:
                case AUX_MAGE_BLAST_THICK:
                case AUX_MAGE_HEART_BLAST:
                    // Blast styles point along the starting trajectory and start 0.01 frame-units
                    // along it. Drips get a random angle and no offset.
                    p.rotation = Trig.GetAngle(p.traj, new Vector2());
                    p.loc += p.traj * .01f;
                    p.size = hv.GetRandomFloat(0.5f, 1f);
                    break;
                case AUX_DRIPS:
                    p.rotation = hv.GetRandomFloat(0, (float)(Math.PI * 2));
                    p.size = hv.GetRandomFloat(.5f, 1f);
                    break;
            }
            p.flags = hv.GetRandomIntIncl(0, 3);

            p.aux = aux;
            p.owner = owner;

            // Lifetime between 0.3 and 0.5.
            p.frame = hv.GetRandomFloat(.3f, .5f);

            p.rDir = hv.GetRandomFloat(-.5f, .5f);

            base.Init(p, loc, traj, size, rotation, flags, aux, owner);
        }

        public override void Update(Particle p, float frameTime)
        {
            float oldFrame = p.frame;
            // Gravity adds 1000 to downward speed per unit of frame.
            p.traj.Y += frameTime * 1000;
            p.rotation += p.rDir * frameTime;
            base.Update(p, frameTime);
            // Drag of 0.7 is applied once per 1/30 crossing of frame, after the base step has
            // moved the particle.
            if ((int)(p.frame * 30) != (int)(oldFrame * 30))
            {
                p.traj *= .7f;
            }
            // Only the step where frame crosses 0.2 can leave blood, with a 50% chance, so at most
            // one attempt is made.
            if (oldFrame > .2f && p.frame <= .2f && hv.CoinToss(.5f))
            {
                ParticleManager.mapBloodMgr.TryAddBlood(p.loc);
            }
        }

        public override void Draw(Particle p, float brite)
        {
            // Half of (sin rotation, cos rotation), shifted by 0.5 into the red and green channels
            // with blue 0.
            Vector2 offSet = new Vector2((float)Math.Cos(Math.PI / 2 - p.rotation), (float)Math.Sin(Math.PI / 2 - p.rotation)) * .5f;

            float scaleX = 1;
            float scaleY = 1;

            scaleX += 1 + p.frame * 2;

            // Only the thick blast doubles sprite height. Width shrinks from 3 to 2 as frame runs
            // out, while baseScale grows from 0.5 to 2.
            switch (p.aux)
            {
                case AUX_MAGE_BLAST_THICK:
                    scaleY = 2;
                    break;
            }
            float baseScale = .5f;
            
            baseScale += (.5f - p.frame) * 3f;

            // Alpha rises from 1 - 2*frame to 1 over the life, remapped in four bands: up to 0.25
            // maps to 0 to 0.1, then 0.1 to 0.3, then 0.3 to 0.5, then 0.5 to 1. Example: frame
            // 0.3 gives 0.4, which maps to 0.18.
            float alpha = 1 - p.frame * 2;
            if (alpha > .75f)
            {
                alpha = (alpha - .75f) / .25f * .5f + .5f;
            }
            else if (alpha > .5f)
            {
                alpha = (alpha - .5f) / .25f * .2f + .3f;
            }
            else if (alpha > .25f)
            {
                alpha = (alpha - .25f) / .25f * .2f + .1f;
            }
            else
            {
                alpha = alpha / .25f * .1f;
            }

            ProjectMage.texturesheet.Textures.tex[ParticleManager.threshTexIdx].Draw(
                ScrollManager.GetScreenLoc(p.loc),
                p.flags,
                new Vector2(scaleX, scaleY) * ScrollManager.cannedDepth[0] * p.size * baseScale,
                p.rotation,
                offSet.X + .5f, offSet.Y + .5f,
                0,
                alpha,
                0.65005004f);
            base.Draw(p, brite);
        }

    }
}
