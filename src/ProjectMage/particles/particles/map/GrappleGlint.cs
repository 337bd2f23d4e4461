/*
 * Short spinning star-shaped glint: two thin crossed copies of sprite cell 0 plus a glow, living
 * one unit of frame. Init gives it a random starting angle and spin, and the base Update moves it
 * and ends it.
 */
using System;

using Common;
using LootHero.loot;
using ProjectMage.character;
using ProjectMage.texturesheet;

namespace ProjectMage.particles.particles.map
{
    public class GrappleGlint : BaseParticle
    {
        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int aux, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.size = 1;

            p.rotation = hv.GetRandomFloat(0, (float)Math.PI * 2);
            p.flags = 0;

            p.owner = owner;

            p.frame = 1;
            // Spin rate between 2 and 3 rad per unit of frame, always in the positive direction.
            p.rDir = hv.GetRandomFloat(2, 3);

            base.Init(p, loc, traj, size, rotation, flags, aux, owner);
        }

        public override void Update(Particle p, float frameTime)
        {
            p.rotation += p.rDir * frameTime;
            
            base.Update(p, frameTime);
        }

        public override void Draw(Particle p, float brite)
        {
            float r = 1;
            float g = 1;
            float b = 1;
            // Alpha rises from 0 at frame 1 to a peak of 0.5 at frame 0.5, then falls to 0 at
            // death.
            float alpha = p.frame;
            if (p.frame > .5f)
            {
                alpha = 1 - p.frame;
            }
            Vector2 loc = ScrollManager.GetScreenLoc(p.loc);
            // Adds a glow at the same screen point whose colour intensity follows alpha.
            gamestate.GameSessionMgr.gameSession.mapMgr.glowMgr.Add(0, loc, alpha, alpha, alpha, 2f * ScrollManager.cannedDepth[0]);
            // The sprite grows by up to 10% as the glint ages: at frame 0 the size factor is 1.1.
            Textures.tex[ParticleManager.spritesTexIdx].Draw(
                loc,
                p.flags,
                new Vector2(.5f, .1f) * ScrollManager.cannedDepth[0] * (p.size + (1 - p.frame) * .1f),
                p.rotation,
                r, g, b,
                alpha,
                0.65005004f);
            // Second copy is turned 90 degrees, so the two bars form a cross.
            Textures.tex[ParticleManager.spritesTexIdx].Draw(
                loc,
                p.flags,
                new Vector2(.5f, .1f) * ScrollManager.cannedDepth[0] * (p.size + (1 - p.frame) * .1f),
                p.rotation + (float)Math.PI / 2,
                r, g, b,
                alpha,
                0.65005004f);
            base.Draw(p, brite);
        }
    }
}
