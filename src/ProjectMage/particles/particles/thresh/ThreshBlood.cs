/*
 * Short-lived spray sprite from the thresh sheet that falls under gravity, slows in steps and
 * grows as it fades in. Init sets it up from the given trajectory, and Update adds gravity and
 * spin before the base motion and countdown. Around frame 0.2, Update may leave a blood mark on
 * the map. Draw turns the remaining frame into scale and alpha and turns the rotation into the red
 * and green colour channels.
 */
using System;

using Common;
using LootHero.loot;
using ProjectMage.character;
using ProjectMage.texturesheet;

namespace ProjectMage.particles.particles.thresh
{
    public class ThreshBlood : BaseParticle
    {
        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int aux, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.size = size;

            // Rotation comes from the starting trajectory, and the start point is moved 0.02
            // frame-units along that path.
            p.rotation = Trig.GetAngle(p.traj, new Vector2());
            p.loc += p.traj * .02f;

            // flags picks one of sprite cells 0 to 3 on the thresh sheet.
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
            // Drag of 0.7 is applied once each time frame * 30 crosses an integer, after the base
            // step has moved the particle.
            if ((int)(p.frame * 30) != (int)(oldFrame * 30))
            {
                p.traj *= .7f;
            }
            // Fires only on the step where frame passes 0.2, so a particle makes at most one blood
            // attempt, with a 50% chance.
            if (oldFrame > .2f && p.frame <= .2f && hv.CoinToss(.5f))
            {
                ParticleManager.mapBloodMgr.TryAddBlood(p.loc);
            }
        }

        public override void Draw(Particle p, float brite)
        {
            // Equal to half of (sin rotation, cos rotation). Plus 0.5 it becomes the red and green
            // channels in the 0 to 1 range, with blue 0. Example: rotation 0 gives red 0.5 and
            // green 1.
            Vector2 offSet = new Vector2((float)Math.Cos(Math.PI / 2 - p.rotation), (float)Math.Sin(Math.PI / 2 - p.rotation)) * .5f;

            float scaleX = 1;

            // Width factor shrinks from 3 at frame 0.5 to 2 at frame 0, while baseScale grows from
            // 0.5 to 2, so the sprite grows overall as it ages.
            scaleX += 1 + p.frame * 2;
            
            float baseScale = .5f;
            
            baseScale += (.5f - p.frame) * 3f;

            // Alpha starts at 0 to 0.4 and rises to 1 as frame runs out. It is then remapped
            // piecewise so it stays faint for most of the life and brightens at the end. Example:
            // frame 0.05 gives 0.9, which maps to 0.8.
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
                new Vector2(scaleX,1) * ScrollManager.cannedDepth[0] * p.size * baseScale,
                p.rotation,
                offSet.X + .5f, offSet.Y + .5f,
                0,
                alpha,
                0.65005004f);
            base.Draw(p, brite);
        }

    }
}
