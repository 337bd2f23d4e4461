/*
 * Implements the fire and debris fragments a firebomb throws out, with behavior selected by aux.
 * The plain values 1 and 3 are handled directly, and values at or above Firebomb.AUX_ALCHEMY_MOD
 * pick an alchemy variant by aux modulo that constant. Init sets defaults, then overrides cell,
 * frame, spin, size or motion per variant. Update runs the base step and then applies per-variant
 * forces, mostly fired when frame crosses a fixed fraction. Draw turns the same variant and
 * p.size, p.frame and p.grounded into scale, tint and frame, drawing two sprites for variant 5 and
 * one otherwise.
 */
using System;
using Common;
using ProjectMage;
using ProjectMage.hit;
using ProjectMage.character;
using LootHero.loot;


namespace ProjectMage.particles.particles.ranged
{
    public class FireBombDebris : BaseParticle
    {
        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int aux, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.rotation = rotation;
            p.flags = flags;
            p.aux = aux;
            p.owner = owner;
            p.frame = 1;
            // Default spin of 12 per unit time, signed by horizontal direction so rightward and
            // leftward debris spin opposite ways; an X of zero counts as leftward.
            p.rDir = 12f * (p.traj.X > 0 ? 1f : -1f);

            // Only aux 1 and 3 get overrides here; since both are below AUX_ALCHEMY_MOD, they
            // never also enter the alchemy switch below.
            switch (p.aux)
            {
                case 1:
                    p.flags = hv.GetRandomIntIncl(23, 26);
                    p.frame = hv.GetRandomFloat(0.95f, 1f);
                    p.rDir = 0;
                    break;

                case 3:
                    p.flags = hv.GetRandomIntIncl(9, 16);
                    p.frame = hv.GetRandomFloat(0.45f, 0.5f);
                    p.rDir = 0;
                    p.rotation = 0;
                    break;
            }

            //alchemy debris
            if (p.aux >= Firebomb.AUX_ALCHEMY_MOD)
            {
                // The remainder picks the variant, so aux 65 (64 + 1) is variant 1; plain aux
                // values never reach this switch.
                switch (p.aux % Firebomb.AUX_ALCHEMY_MOD)
                {
                    case 4:
                        p.flags = hv.GetRandomIntIncl(9, 16);
                        p.rDir = hv.GetRandomFloat(-2f, 2f);
                        p.frame = 0.5f;
                        // Starts at zero size because Update grows size after landing and Draw
                        // turns it into a squash, so the puddle begins unstretched.
                        p.size = 0f;
                        break;

                    case 1:
                        p.flags = hv.GetRandomIntIncl(135, 138);
                        // A quarter of variant-1 pieces take cells 27–30 and face their
                        // trajectory; Update and Draw test that cell range to treat them as
                        // streaks, while the rest keep cells 135–138 and size 1.5.
                        if(hv.CoinToss(0.25f)) {
                            p.flags = hv.GetRandomIntIncl(27, 30);
                            p.rotation = Trig.GetAngle(p.traj, new Vector2());
                        } else {
                            p.size = 1.5f;
                        }
                        p.frame = hv.GetRandomFloat(0.35f, 0.5f);
                        p.rDir = hv.GetRandomFloat(-1f, 1f);
                        break;

                    case 2:
                        p.flags = hv.GetRandomIntIncl(27, 30);
                        p.frame = hv.GetRandomFloat(0.9f, 2f);
                        // Keeps only a fifth of the launch speed and scatters the start point by
                        // up to 50 units per axis.
                        p.traj *= 0.2f;
                        p.loc += hv.GetRandomVec2(-1, 1, -1, 1) * 50;
                        break;

                    case 3:
                        p.flags = hv.GetRandomIntIncl(9, 16);
                        p.rDir = hv.GetRandomFloat(-2f, 2f);
                        p.frame = hv.GetRandomFloat(0.35f, 0.5f);
                        p.size = hv.GetRandomFloat(0.5f, 1f);
                        break;

                    case 5:
                        p.flags = 133;
                        p.rDir = 0;
                        p.frame = 1;
                        p.size = hv.GetRandomFloat(0.05f, 0.4f);
                        p.rotation = 0;
                        break;

                    case 6:
                        p.flags = hv.GetRandomIntIncl(120, 123);
                        p.rDir = 0;
                        p.frame = 1;
                        p.size = hv.GetRandomFloat(0.05f, 0.4f);
                        p.rotation = 0;
                        break;
                }
            }

            base.Init(p, loc, traj, size, rotation, flags, aux, owner);
        }

        public override void Update(Particle p, float frameTime)
        {

            // Aux 1 runs the whole update twice per frame, so base.Update and its forces apply two
            // times with the same frameTime.
            int double_incendiary = 1;

            switch (p.aux)
            {
                case 1:
                    double_incendiary = 2;
                    break;
            }

            for (int attribuute_i = 0; attribuute_i < double_incendiary; attribuute_i++)
            {

                // Captured per pass, so each crossing test below compares frame before and after
                // this pass's base.Update.
                float oldFrame = p.frame;

                base.Update(p, frameTime);

                //normal projectile behavior
                if (p.exists)
                {

                    switch (p.aux)
                    {
                        case 1:
                            // Fires when frame*10 crosses an integer, i.e. at each 0.1 step of
                            // frame: adds a random kick of up to 120 per axis and a small lift
                            // against gravity, then re-aims the sprite along the new trajectory.
                            if ((int)(oldFrame * 10f) != (int)(p.frame * 10f))
                            {
                                p.traj += hv.GetRandomVec2(-1, 1, -1, 1) * new Vector2(120, 120);
                                p.traj.Y -= frameTime * 600f;
                                p.rotation = Trig.GetAngle(new Vector2(), p.traj);
                            }
                            break;

                        case 3:
                            if ((int)(oldFrame * 10f) != (int)(p.frame * 10f))
                            {
                                // Halves speed at every 0.1 step of frame, while the 1600 gravity
                                // below applies on every pass.
                                p.traj *= 0.5f;
                            }
                            p.traj.Y += frameTime * 1600f;
                            break;
                    }

                    //alchemy debris
                    if (p.aux >= Firebomb.AUX_ALCHEMY_MOD)
                    {
                        switch (p.aux % Firebomb.AUX_ALCHEMY_MOD)
                        {
                            case 4:
                                // Falls under gravity and spins until CharCols.TestCol reports a
                                // hit at its location; after that it stays grounded and gets a
                                // purely horizontal slide of up to 500 either way.
                                if (!p.grounded)
                                {
                                    p.traj.Y += frameTime * 1200;
                                    p.rotation += p.rDir * frameTime;

                                    if (ProjectMage.character.CharCols.TestCol(p.loc, true, 0f))
                                    {
                                        p.grounded = true;
                                        p.traj = hv.GetRandomVec2(-500, 500, 0, 0);
                                    }
                                }
                                else
                                {
                                    // Once grounded, size grows with time, which Draw reads as a
                                    // spreading squash, and the spin decays by 20% at each 1/30
                                    // step of frame.
                                    p.size += frameTime;
                                    if ((int)(oldFrame * 30f) != (int)(p.frame * 30f))
                                    {
                                        p.rotation *= 0.8f;
                                    }
                                }
                                break;

                            case 1:
                                // Cells 27–30 mark the streak subtype from Init: at each 1/7 step
                                // of frame it gets a random kick biased upward (Y from -500 to
                                // 200) and re-aims.
                                if (p.flags >= 27
                                    && p.flags <= 30)
                                {
                                    if ((int)(oldFrame * 7f) != (int)(p.frame * 7f))
                                    {
                                        p.traj += hv.GetRandomVec2(-500, 500, -500, 200);
                                        p.rotation = Trig.GetAngle(p.traj, new Vector2());
                                    }
                                }
                                else
                                {
                                    // The other variant-1 pieces drift up against gravity at 300
                                    // and only re-aim at each 1/7 step.
                                    p.traj.Y -= frameTime * 300f;

                                    if ((int)(oldFrame * 7f) != (int)(p.frame * 7f))
                                    {
                                        p.rotation = Trig.GetAngle(p.traj, new Vector2());
                                    }
                                }
                                break;

                            case 3:
                                // Rises at 1200 and spins; at each 1/3 step of frame there is a
                                // 10% chance to emit additive particle 93 with aux 5 within 40
                                // units above it.
                                p.traj.Y -= frameTime * 1200f;
                                p.rotation += p.rDir * frameTime;
                                if (((int)(oldFrame * 3f) != (int)(p.frame * 3f)) && hv.CoinToss(0.1f))
                                {
                                    ParticleManager.AddAdditiveParticle(93, p.loc + hv.GetRandomVec2(-40, 40, -40, 0),
                                        hv.GetRandomVec2(-10, 10, -10, 0), 1f, 0f, p.flags,
                                        5, p.owner);
                                }
                                break;

                            case 2:
                                if ((int)(oldFrame * 15f) != (int)(p.frame * 15f))
                                {
                                    // Adds a random drift of up to 50 per axis at each 1/15 step.
                                    p.traj += hv.GetRandomVec2(-1, 1, -1, 1) * 50;
                                }
                                break;

                            case 5:
                                if ((int)(oldFrame * 15f) != (int)(p.frame * 15f))
                                {
                                    // Cases 5 and 6 both slow by 20% at each 1/15 step; from speed
                                    // 1000, three steps leave 512.
                                    p.traj *= 0.8f;
                                }
                                break;

                            case 6:
                                if ((int)(oldFrame * 15f) != (int)(p.frame * 15f))
                                {
                                    p.traj *= 0.8f;
                                }
                                break;
                        }
                    }
                }
            }
        }

        public override void Draw(Particle p, float brite)
        {
            float rot = p.rotation;
            // The defaults give an untinted sprite at full scale and frame 1; the variant switches
            // below overwrite only what they need, and the single draw at the end uses the result.
            float sizeScale = 1f;

            float scaleX = 1f, scaleY = 1f;
            float r = 1, g = 1, b = 1;
            float frame = 1f;

            var screenPos = ScrollManager.GetScreenLoc(p.loc);
            var depthSize = ScrollManager.cannedDepth[0];
            int flags = p.flags;

            switch (p.aux)
            {
                case 1:
                    scaleX = 0.55f;
                    scaleY = 0.45f;
                    // A thin horizontal flash. scaleY ends at 0.045 and scaleX widens as frame
                    // falls, and frame is faded near the start: p.frame 0.95 gives 0.6175 × 0.5 ×
                    // 2 = 0.6175. Green and blue drop with p.frame, so the flash reddens over
                    // time.
                    frame = p.frame * 0.65f;
                    if (p.frame > 0.9f)
                    {
                        frame *= (1f - p.frame) * 10;
                    }
                    g *= p.frame;
                    b *= p.frame;
                    scaleY *= 0.1f;
                    scaleX *= (1f - p.frame) * 1f;
                    frame *= 2f;
                    sizeScale *= 2;
                    break;

                case 3:
                    // Magenta tint. For p.frame 0.45, frame is 0.45 × 0.25 = 0.1125 and scaleY is
                    // (0.3 + 0.05) × 4 = 1.4, so the sprite stretches vertically as frame falls.
                    r = 1f;
                    b = 1f;
                    g = 0;
                    frame = p.frame;
                    if (p.frame > 0.3f)
                    {
                        frame *= (0.5f - p.frame) * 5f;
                    }
                    sizeScale = 0.6f;
                    scaleY = (0.75f - p.frame) * 4f;
                    if (p.frame < 0.5f)
                    {
                        scaleY += (0.5f - p.frame) * 4f;
                    }
                    break;
            }

            if (p.aux >= Firebomb.AUX_ALCHEMY_MOD)
            {
                switch (p.aux % Firebomb.AUX_ALCHEMY_MOD)
                {
                    case 4:
                        // Only grounded pieces squash: size 0.25 gives scaleX 1.5 and scaleY 0.75.
                        if (p.grounded)
                        {
                            scaleX = 1f + p.size * 2f;
                            scaleY = 1f - p.size;
                        }

                        r = 0.6f;
                        g = 0.6f;
                        b = 0.7f;
                        frame = p.frame;
                        // Frame from Init starts near 0.5 and is faded toward zero while above
                        // 0.4, e.g. 0.45 gives 0.45 × 0.5 = 0.225.
                        if (p.frame > 0.4f)
                        {
                            frame *= (0.5f - p.frame) * 10f;
                        }
                        break;

                    case 5:

                        // Size flickers by a fresh random factor on each draw and fades over the
                        // first 0.1 of frame.
                        sizeScale = p.size * hv.GetRandomFloat(0.8f, 1f);
                        if (p.frame > 0.9f)
                        {
                            sizeScale *= (1f - p.frame) * 10f;
                        }
                        frame = p.frame * 5f;

                        // Draws an extra copy turned a quarter turn (0.5π); the shared draw after
                        // the switch adds the unrotated one, giving a cross of two sprites.
                        ProjectMage.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(screenPos, flags,
                            new Vector2(scaleX, scaleY) * (sizeScale * depthSize),
                            rot + (float)(0.5f * Math.PI), r, g, b, frame, 0.65005004f);

                        break;

                    case 6:

                        sizeScale = p.size * hv.GetRandomFloat(0.8f, 1f);
                        if (p.frame > 0.9f)
                        {
                            sizeScale *= (1f - p.frame) * 10f;
                        }
                        frame = p.frame * 5f;
                        // Same sizing as case 5, but a single sprite with green removed.
                        g = 0f;

                        break;

                    case 1:
                        if (p.flags >= 27
                            && p.flags <= 30)
                        {
                            // Streak pieces draw 1.5 wide and 0.25 tall at 45% size.
                            sizeScale *= 0.45f;
                            scaleX = 1.5f;
                            scaleY = 0.25f;
                            frame = p.frame * 10f;
                        }
                        else
                        {
                            sizeScale *= 0.45f;
                            frame = p.frame * 4f;
                            if (p.frame < 0.35f)
                            {
                                // Below frame 0.35 the puff widens and flattens, e.g. 0.3 gives
                                // scaleX 1.75 and scaleY 0.85; rotation also jitters by up to 0.2
                                // on each draw.
                                scaleX += (0.45f - p.frame) * 5f;
                                scaleY -= (0.45f - p.frame) * 1f;
                            }
                            rot += hv.GetRandomFloat(-0.2f, 0.2f);
                        }
                        break;

                    case 2:
                        sizeScale = 0.2f;
                        frame = p.frame * 10f;
                        break;

                    case 3:
                        r = 0.1f;
                        b = 0.1f;
                        // Green varies with the cell chosen in Init: cells 9–16 modulo 6 give 0.1
                        // to 0.6, e.g. cell 14 gives 0.3.
                        g = 0.1f + (p.flags % 6) * 0.1f;
                        frame = p.frame;
                        if (frame > 0.3f)
                        {
                            frame = 0.3f;
                        }
                        scaleY += 0.5f - p.frame;
                        sizeScale = p.size;
                        break;
                }

            }

            ProjectMage.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(screenPos, flags,
                new Vector2(scaleX, scaleY) * (sizeScale * depthSize),
                rot, r, g, b, frame, 0.65005004f);
        }
    }
}
