/*
 * Drives one particle behaviour, a short magic flash whose look and motion depend on the
 * particle's aux value. Init picks a sprite cell into flags, a starting frame, spin and facing for
 * each aux. Update runs the base step first and then reacts to how far frame moved: it damps
 * velocity whenever frame crosses a step, and some variants spawn follow-up particles through
 * ParticleManager. Draw turns frame into scale, alpha and tint and draws from the shared sprite
 * sheet. Aux values without a branch get no special handling here.
 */
using Microsoft.Xna.Framework.Input;
using Common;
using ProjectMage.character;

namespace ProjectMage.particles.particles.magic
{
    public class MagicFlash : BaseParticle
    {
        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int aux, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.rotation = rotation;
            p.aux = aux;
            // Defaults for variants without a case: full frame, so alpha starts at 1 in Draw, and
            // no spin.
            p.frame = 1.0f;
            p.rDir = 0.0f;

            // Most variants start frame at .4 or lower. Update and Draw compare frame against
            // thresholds near that value, such as .39 and .35, so changing a start value here
            // shifts when those effects fire.
            switch (p.aux)
            {
                case 15:
                    {
                        p.flags = hv.GetRandomInt(9, 16);
                        p.frame = .4f;
                        // Only this variant gets a random facing over a full turn. Update adds
                        // rDir * frameTime to rotation for this variant alone.
                        p.rotation = hv.GetRandomFloat(0, hv.PI * 2);
                        p.rDir = hv.GetRandomFloat(-1, 1);
                        p.traj *= 2;
                        // grounded is reused as a one-shot flag. Update spawns a single trail
                        // particle while it is false and then sets it true.
                        p.grounded = false;
                        break;
                    }
                case 37:
                    {
                        p.flags = hv.GetRandomInt(9, 16);
                        p.frame = .4f;
                        break;
                    }
                case 21:
                    {
                        p.flags = hv.GetRandomInt(9, 16);
                        p.frame = .4f;
                        break;
                    }
                case 1:
                case 36:
                    {
                        p.flags = hv.GetRandomIntIncl(23, 26);
                        p.frame = .4f;
                        // rDir is scaled to the range -10..10. Update does not apply it to
                        // rotation for this variant.
                        p.rDir = hv.GetRandomFloat(-1, 1) * 10;
                        break;
                    }
                case 30:
                    {
                        p.flags = hv.GetRandomIntIncl(150, 153);
                        p.frame = .4f;
                        p.rDir = hv.GetRandomFloat(-1, 1) * 10;
                        break;
                    }
                case 9:
                case 11:
                case 25:
                    {
                        p.flags = hv.GetRandomInt(9, 16);
                        p.frame = .4f;
                        p.rDir = hv.GetRandomFloat(-1, 1) * 10;
                        // The sprite is turned to face along the starting trajectory.
                        p.rotation = Trig.GetAngle(p.traj);
                        break;
                    }
                case 4:
                case 14:
                    {
                        p.flags = hv.GetRandomIntIncl(9, 16);
                        p.frame = .4f;
                        p.rotation = Trig.GetAngle(p.traj);
                        p.rDir = hv.GetRandomFloat(-1, 1) * 10;
                        break;
                    }
                case 3:
                case 22:
                case 33:
                    {
                        p.flags = hv.GetRandomIntIncl(43, 45);
                        // This variant starts lower, at .2, so with alpha = frame * 20 in Draw it
                        // begins at 4.
                        p.frame = .2f;
                        p.rotation = Trig.GetAngle(p.traj);
                        p.rDir = hv.GetRandomFloat(-1, 1) * 10;
                        break;
                    }
                case 16:
                    {
                        p.flags = 133;
                        // This is the only variant with a random starting frame. Update damps its
                        // speed only after frame falls below .5, so a start under .5 is slowed
                        // from the first step.
                        p.frame = hv.GetRandomFloat(.2f, 1);
                        break;
                    }
                case 27:
                    {
                        p.flags = hv.GetRandomIntIncl(34, 36);
                        p.frame = .5f;
                        // A negative owner means no character. The && stops before
                        // CharMgr.character is indexed, so -1 is never used as an index.
                        if (owner >= 0 && CharMgr.character[owner].state == 2)
                        {
                            // While the owner is in state 2, the owner's hoverTraj is added once
                            // at spawn, so the particle starts out carrying that character's
                            // drift.
                            p.traj += CharMgr.character[owner].hoverTraj;
                        }

                        break;
                    }
            }
            // The owner is stored after the switch so it is set for every aux, including values
            // with no case.
            p.owner = owner;
            base.Init(p, loc, traj, size, rotation, flags, aux, owner);
        }

        /// <summary>
        /// Maps an element number to a list number: 4 and 5 give 4, 21 gives 7, and all other
        /// values give 5. The listed cases return the same value as default.
        /// </summary>
        public override int GetList(int elem)
        {
            switch (elem)
            {
                case 1:
                case 3:
                case 9:
                case 11:
                case 22:
                case 25:
                case 33:
                    {
                        return 5;
                    }
                case 4:
                case 5:
                    {
                        return 4;
                    }
                case 21:
                    {
                        return 7;
                    }
                default:
                    {
                        return 5;
                    }

            }
        }

        public override void Update(Particle p, float frameTime)
        {
            // Frame and location are saved before base.Update so the checks below can see what the
            // base step changed. oldLoc is where follow-up particles are spawned.
            float oldFrame = p.frame;
            Vector2 oldLoc = p.loc;
            base.Update(p, frameTime);
            if (p.exists)
            {
                switch (p.aux)
                {
                    case 15:
                        {
                            // Velocity is halved each time frame crosses a multiple of 1/30. For
                            // example, frame .40 gives (int)12.0 = 12 and frame .39 gives
                            // (int)11.7 = 11, so the values differ and traj is halved.
                            if ((int)(oldFrame * 30) != (int)(p.frame * 30))
                            {
                                p.traj *= .5f;
                            }
                            p.rotation += p.rDir * frameTime;
                            if (!p.grounded)
                            {
                                // This runs once per particle, on the first update. It spawns one
                                // trail particle with equal odds of type 27 additive or type 32
                                // normal, carrying this particle's velocity, flags and aux.
                                if (hv.CoinToss(.5f))
                                {
                                    ParticleManager.AddAdditiveParticle(27,
                                        p.loc, p.traj * 1, hv.GetRandomFloat(1, 2), p.rotation, p.flags,
                                        p.aux, p.owner);
                                }
                                else
                                {
                                    ParticleManager.AddNormalParticle(32,
                                        p.loc, p.traj * 1, hv.GetRandomFloat(1, 2), p.rotation, p.flags,
                                        p.aux, p.owner);

                                }
                                p.grounded = true;
                            }
                            break;
                        }
                    case 37:
                        {
                            if ((int)(oldFrame * 30) != (int)(p.frame * 30))
                            {
                                p.traj *= .5f;
                            }
                            break;
                        }
                    case 21:
                        {
                            if ((int)(oldFrame * 30) != (int)(p.frame * 30))
                            {
                                p.traj *= .5f;
                            }
                            break;
                        }
                    case 1:
                    case 36:
                        {
                            // This only fires when frame falls through .39. Since Init starts
                            // frame at .4, that happens once, early in the particle's life. It
                            // spawns an additive type 15 particle at the previous location, moving
                            // at ten times the current velocity.
                            if (oldFrame >= .39f && p.frame < .39f)
                            {
                                ParticleManager.AddAdditiveParticle(15,
                                    oldLoc, p.traj * 10, 1, 0, 0, p.aux, p.owner);
                            }
                            // These variants damp on tenths rather than thirtieths. Going from .40
                            // to .39 changes (int)(frame*10) from 4 to 3, so speed halves at each
                            // 0.1 step.
                            if ((int)(oldFrame * 10) != (int)(p.frame * 10))
                            {
                                p.traj *= .5f;
                            }
                            break;
                        }
                    // Aux 11 shares Init and Draw handling with 9 and 25 but has no branch here,
                    // and neither does 30, so their speed is not damped in this method.
                    case 9:
                    case 25:
                        {
                            if (oldFrame >= .39f && p.frame < .39f)
                            {
                                ParticleManager.AddAdditiveParticle(15,
                                    oldLoc, p.traj * 10, 1, 0, 0, p.aux, p.owner);
                            }
                            if ((int)(oldFrame * 10) != (int)(p.frame * 10))
                            {
                                p.traj *= .5f;
                            }
                            break;
                        }
                    case 4:
                    case 14:
                        {
                            if ((int)(oldFrame * 10) != (int)(p.frame * 10))
                            {
                                p.traj *= .5f;
                            }
                            break;
                        }
                    case 16:
                        {
                            if (p.frame < .5f)
                            {
                                if ((int)(oldFrame * 10) != (int)(p.frame * 10))
                                {
                                    p.traj *= .5f;
                                }
                            }
                            break;
                        }
                    case 27:
                        {
                            if ((int)(p.frame * 30) != (int)(oldFrame * 30))
                            {
                                // A gentler decay of 0.8 per 1/30 step of frame.
                                p.traj *= .8f;
                            }
                            // While the particle overlaps collision at its location, frame loses
                            // an extra frameTime * 20. Draw uses frame for alpha and scale, so the
                            // particle fades within a fraction of a second instead of passing
                            // through.
                            if (CharCols.TestCol(p.loc, false))
                            {
                                p.frame -= frameTime * 20;
                            }
                            break;
                        }
                }
            }

        }

        public override void Draw(Particle p, float brite)
        {
            Vector2 drawLoc;
            // depth is used as a scale multiplier for the sprite size, taken from the same scroll
            // layer (0) that gives the screen position.
            float depth = ScrollManager.cannedDepth[0];
            // Alpha defaults to frame, so a variant with no case fades as frame falls.
            float alpha = p.frame;
            float width = 1;
            float height = 1;
            float r = 1;
            float g = 1;
            float b = 1;

            drawLoc = ScrollManager.GetScreenLoc(p.loc, 0);
            switch (p.aux)
            {
                case 15:
                    {
                        b = 1;
                        r = 1;
                        g = .8f;
                        width = 2;
                        height = 2;
                        // Uses sprite cell 40 + flags % 3. Its scale includes frame, so the sprite
                        // shrinks as it fades. The return skips both the shared draw and
                        // base.Draw.
                        texturesheet.Textures.tex[ParticleManager.spritesTexIdx]
                            .Draw(drawLoc, 40 + p.flags % 3, new Vector2(width, height) * depth * p.size * p.frame,
                                p.rotation, r, g, b, alpha, 0.65005004f);

                        return;
                    }
                case 37:
                    {
                        b = .1f;
                        r = 1;
                        g = .1f;
                        width = 2;
                        // With a start frame of .4 this gives alpha 2 at first. Alpha stays above
                        // 1 until frame drops below .2.
                        alpha = p.frame * 5;
                        break;
                    }
                case 21:
                    {
                        b = .1f;
                        r = 1;
                        g = .1f;
                        width = 2;
                        alpha = p.frame * 5;
                        break;
                    }
                case 27:
                    {
                        r = .5f;
                        g = .6f;
                        b = 1;
                        // Depth is offset here rather than multiplied, so the sprite grows as
                        // frame falls. At frame .3 the scale is raised by .2.
                        depth += .5f - p.frame;
                        break;
                    }
                case 16:
                    {
                        // This case draws a stretched sprite turned a quarter turn, with a random
                        // width chosen on every draw. It then breaks to the shared draw below, so
                        // it renders twice each frame.
                        depth *= 1.5f;
                        height *= 2;
                        width *= hv.GetRandomFloat(.35f, .6f);
                        texturesheet.Textures.tex[ParticleManager.spritesTexIdx]
                            .Draw(drawLoc, p.flags, new Vector2(width, height) * depth * p.size * .3f,
                                p.rotation + hv.PI / 2, r, g, b, alpha, 0.65005004f);

                        break;
                    }
                case 3:
                    {
                        r = 1;
                        g = 1;
                        b = .5f;
                        // The sprite cell and a depth jitter of 1..1.5 are rerolled on every draw,
                        // so the flash flickers. Setting p.flags here changes the particle itself,
                        // not just this draw.
                        p.flags = hv.GetRandomIntIncl(43, 45);
                        alpha = p.frame * 20;
                        depth *= hv.GetRandomFloat(1, 1.5f);
                        break;
                    }
                case 22:
                    {
                        r = 1;
                        g = .5f;
                        b = .5f;
                        p.flags = hv.GetRandomIntIncl(43, 45);
                        alpha = p.frame * 20;
                        depth *= hv.GetRandomFloat(1, 1.5f);
                        break;
                    }
                case 33:
                    {
                        r = .5f;
                        g = .6f;
                        b = 1;
                        p.flags = hv.GetRandomIntIncl(43, 45);
                        alpha = p.frame * 20;
                        depth *= hv.GetRandomFloat(1, 1.5f);
                        break;
                    }
                case 1:
                case 36:
                    {
                        if (p.frame > .35f)
                        {
                            // Grows in from nothing. At frame .40 the factor is 0, at .375 it is
                            // .5 and at .35 it is 1. Below .2 the second check shrinks it linearly
                            // back to 0. The two ranges never overlap.
                            depth *= (.4f - p.frame) * 20;
                        }
                        if (p.frame < .2f)
                        {
                            depth *= p.frame / .2f;
                        }

                        depth *= 2;
                        // Alpha is capped at .8, which applies while frame is at least .4.
                        alpha = p.frame * 2;
                        if (alpha > .8f)
                        {
                            alpha = .8f;
                        }
                        break;
                    }
                case 30:
                    {
                        if (p.frame > .35f)
                        {
                            depth *= (.4f - p.frame) * 20;
                        }
                        if (p.frame < .2f)
                        {
                            depth *= p.frame / .2f;
                        }

                        alpha = p.frame * 2;
                        if (alpha > .8f)
                        {
                            alpha = .8f;
                        }
                        r = .25f;
                        g = .5f;
                        b = 1;
                        // Doubling after the cap lets this variant reach alpha 1.6. Unlike aux 1
                        // and 36 its depth is not doubled.
                        alpha *= 2;
                        break;
                    }
                case 9:
                case 25:
                    {
                        r = .15f;
                        g = 1;
                        b = .15f;
                        if (p.frame > .35f)
                        {
                            depth *= (.4f - p.frame) * 20;
                        }
                        if (p.frame < .2f)
                        {
                            depth *= p.frame / .2f;
                        }

                        alpha = p.frame * 2;
                        // Same grow and shrink curve as aux 1 and 36, but the cap is .4, the scale
                        // is tripled and the height is halved, giving a flatter flash. Aux 11
                        // below differs only in its red tint.
                        if (alpha > .4f)
                        {
                            alpha = .4f;
                        }
                        depth *= 3;
                        height = .5f;
                        break;
                    }
                case 11:
                    {
                        r = 1;
                        g = .25f;
                        b = .25f;
                        if (p.frame > .35f)
                        {
                            depth *= (.4f - p.frame) * 20;
                        }
                        if (p.frame < .2f)
                        {
                            depth *= p.frame / .2f;
                        }

                        alpha = p.frame * 2;
                        if (alpha > .4f)
                        {
                            alpha = .4f;
                        }
                        depth *= 3;
                        height = .5f;
                        break;
                    }
                case 14:
                    {
                        alpha = p.frame * 3;
                        // Scale grows slightly as frame falls. From the .4 start it is 1 + .6 * .1
                        // = 1.06. With width 4 this gives a long streak along the rotation set in
                        // Init.
                        depth *= 1 + (1 - p.frame) * .1f;
                        width = 4;
                        break;
                    }
                case 4:
                    {
                        alpha = p.frame * 3;
                        depth *= 1 + (1 - p.frame) * .1f;
                        width = 4;
                        r = .5f;
                        g = 1;
                        b = .5f;
                        break;
                    }
            }
            // Shared draw for every variant except 15. The size is width by height times depth,
            // size and a fixed .3, and flags selects the sprite cell.
            texturesheet.Textures.tex[ParticleManager.spritesTexIdx]
             .Draw(drawLoc, p.flags, new Vector2(width, height) * depth * p.size * .3f, p.rotation,
                r, g, b, alpha, 0.65005004f);

            // base.Draw runs after this class's own drawing, except for aux 15, which returns
            // earlier.
            base.Draw(p, brite);
        }
    }
}
