/*
 * Draws hint and status effects, each chosen by the exact aux value: burn, freeze, sparkle, glow,
 * fizzle, warp, fairy and others. Init picks a texture cell into flags and a spin rate into rDir;
 * for some kinds it also sets a drift, a size, and a starting frame of 1, or 2 for kinds whose
 * fade runs over 0 to 2. Update spins the particle by rDir and, for some kinds, pulls or jitters
 * its trajectory. Draw turns frame into an alpha and a size per kind and issues one or more
 * texture draws. GetList assigns each kind to a particle list.
 */
using Common;
using Microsoft.Xna.Framework.Graphics;
using ProjectMage.texturesheet;
using Steamworks;
using MathHelper = Microsoft.Xna.Framework.MathHelper;

namespace ProjectMage.particles.particles.magic
{
    public class MageHint : BaseParticle
    {
        /// <summary>
        /// aux code for the warp effect. Init also uses it as the bound for the relic's random face
        /// value.
        /// </summary>
        public const int AUX_WARP = 100;

        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int aux, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.rotation = rotation;
            p.flags = flags;
            p.aux = aux;
            p.frame = 1;

            // Kinds 16 and 22 to 31 leave the caller's values untouched. The other kinds replace
            // flags and usually rDir, which Update adds to the rotation each tick.
            switch(p.aux)
            {
                case 15: //burn
                    p.flags = hv.GetRandomIntIncl(40, 42);
                    // The drift comes from hv.GetRandomVec2(-1, 1, -1, 1) scaled by 50, the same
                    // way for several kinds below.
                    p.traj = hv.GetRandomVec2(-1, 1, -1, 1) * 50;
                    p.rotation = hv.GetRandomFloat(0, MathHelper.Pi * 2);
                    p.rDir = hv.GetRandomFloat(-1, 1);
                    break;

                case 32: //red burn
                    p.flags = hv.GetRandomIntIncl(9, 16);
                    p.traj = hv.GetRandomVec2(-1, 1, -1, 1) * 50;
                    p.rotation = hv.GetRandomFloat(0, MathHelper.Pi * 2);
                    p.rDir = hv.GetRandomFloat(-1, 1);
                    break;

                case 11: //freeze
                    // Freeze gets no drift from Init; instead, Update applies a steady pull to its
                    // Y velocity.
                    p.flags = hv.GetRandomIntIncl(150, 153);
                    p.rDir = hv.GetRandomFloat(-1, 1);
                    break;

                case 6: //sparkle
                    p.flags = hv.GetRandomIntIncl(9, 16);
                    // rDir 0 keeps the sparkle from spinning in Update.
                    p.rDir = 0;
                    break;

                case 10: //shiny
                    p.flags = hv.GetRandomIntIncl(9, 16);
                    p.flags = 52;
                    p.traj = hv.GetRandomVec2(-1, 1, -1, 1) * 50;
                    p.rotation = hv.GetRandomFloat(0, MathHelper.Pi * 2);
                    p.rDir = hv.GetRandomFloat(-1, 1);
                    break;

                case 12: // relic appear
                    // Draw reads face as face % 18 and face % 8 to choose the relic's two cells.
                    p.face = hv.GetRandomInt(0, AUX_WARP);
                    p.rDir = 0;
                    break;

                case 18: //poison
                    p.flags = hv.GetRandomIntIncl(9, 16);
                    p.traj = hv.GetRandomVec2(-1, 1, -1, 1) * 50;
                    p.rDir = hv.GetRandomFloat(-1, 1);
                    break;

                case 20: //holy
                    p.flags = hv.GetRandomIntIncl(9, 16);
                    p.traj = hv.GetRandomVec2(-1, 1, -1, 1) * 50;
                    p.rDir = hv.GetRandomFloat(-1, 1);
                    break;

                case 8: //flesh
                    p.flags = hv.GetRandomIntIncl(9, 16);
                    p.traj = hv.GetRandomVec2(-1, 1, -1, 1) * 50;
                    p.rDir = hv.GetRandomFloat(-1, 1);
                    break;

                case 9: //mech
                    p.flags = hv.GetRandomIntIncl(9, 16);
                    p.traj = hv.GetRandomVec2(-1, 1, -1, 1) * 50;
                    p.rDir = hv.GetRandomFloat(-1, 1);
                    break;

                case AUX_WARP:
                    p.flags = hv.GetRandomIntIncl(27, 30);
                    p.traj = hv.GetRandomVec2(-1, 1, -1, 1) * 50;
                    p.rDir = hv.GetRandomFloat(-1, 1);
                    break;

                // A glow starts as cell 90 or 91 with frame 1. When hv.CoinToss(0.3f) is true it
                // becomes cell 92 with frame 2, which Draw renders magenta, fades over 0 to 2 and
                // draws smaller.
                case 2: //glow
                    p.flags = hv.GetRandomIntIncl(90, 91);
                    p.rDir = hv.GetRandomFloat(-0.5f, 0.5f);
                    p.size = hv.GetRandomFloat(0.15f, 0.25f);

                    if(hv.CoinToss(0.3f))
                    {
                        p.flags = 92;
                        p.frame = 2;
                    }
                    break;

                case 1: //fizzle
                    p.flags = hv.GetRandomIntIncl(27, 30);
                    p.traj = hv.GetRandomVec2(-1, 1, -1, 1) * 50;
                    p.rDir = hv.GetRandomFloat(-1, 1);
                    break;

                case 3:
                    // Kind 3 has two forms. flags 0 is a still dot; the other form is a spinning,
                    // drifting cell. Draw tells them apart by testing flags == 0.
                    if(hv.CoinToss(0.8f))
                    {
                        p.flags = 0;
                    }
                    else
                    {
                        p.flags = hv.GetRandomIntIncl(49, 51);
                        p.traj = hv.GetRandomVec2(-1, 1, -1, 1) * 50;
                        p.rDir = hv.GetRandomFloat(-1, 1);
                        p.rotation = hv.GetRandomFloat(0, MathHelper.Pi * 2);
                    }
                    break;

                case 14: //ice
                    p.flags = hv.GetRandomIntIncl(9, 16);
                    p.rDir = hv.GetRandomFloat(-1, 1);
                    break;

                case 21: //dark
                    p.flags = hv.GetRandomIntIncl(9, 16);
                    p.rDir = hv.GetRandomFloat(-1, 1);
                    break;

                case 4: //poison cloud
                    p.flags = hv.GetRandomIntIncl(9, 16);
                    p.size = hv.GetRandomFloat(1, 2);
                    p.rDir = hv.GetRandomFloat(-1, 1);
                    // Kinds that set frame 2 have Draw fold frame over 0 to 2 (a frame above 1
                    // becomes 2 - frame), so they fade in and then out.
                    p.frame = 2;
                    break;

                case 5: //fairy
                    p.flags = hv.GetRandomIntIncl(1, 4);
                    p.size = hv.GetRandomFloat(1, 2);
                    p.rDir = hv.GetRandomFloat(-1, 1);
                    p.frame = 2;

                    // Cells 5 to 8 mark the stretched fairy form, which Draw turns upside down and
                    // elongates.
                    if(hv.CoinToss(0.2f))
                    {
                        p.flags = hv.GetRandomIntIncl(5, 8);
                    }
                    break;

                case 13: //air
                    p.flags = hv.GetRandomIntIncl(9, 16);
                    p.rDir = hv.GetRandomFloat(-1, 1) * 20;
                    p.size = hv.GetRandomFloat(1, 2);
                    p.frame = 2;
                    break;

                case 17: //fetch!
                    // Draw looks for cells 139 to 141 and draws them at 0.4 scale. The other form
                    // is drawn as cell 0 at 0.2 scale and keeps rDir 0, so it does not spin.
                    if(hv.CoinToss(0.5f))
                    {
                        p.flags = 139 + hv.GetRandomInt(0, 3);
                        p.size = hv.GetRandomFloat(1.8f, 2);
                        p.rDir = hv.GetRandomFloat(-1, 1);
                    }
                    else
                    {
                        p.flags = hv.GetRandomIntIncl(9, 16);
                        p.size = hv.GetRandomFloat(0.01f, 1);
                        p.rDir = 0;
                    }

                    p.frame = 2;
                    break;

                case 19: //blood
                    p.flags = hv.GetRandomIntIncl(9, 16);
                    p.rDir = hv.GetRandomFloat(-1, 1) * 2;
                    p.size = hv.GetRandomFloat(1, 2);
                    p.frame = 2;
                    break;

                case 7: //bells
                    p.flags = hv.GetRandomIntIncl(120, 123);
                    p.rDir = hv.GetRandomFloat(-1, 1) * 2;
                    p.size = hv.GetRandomFloat(0.1f, 0.2f);
                    p.frame = 2;
                    break;

                case 16: //dash burst
                    break;

                case 22: //rectify
                    break;

                case 23: //double
                    break;

                case 24: //cromlitz
                    break;

                case 25: //haz
                    break;

                case 26: //dodge
                    break;

                case 27: //farm2-1 boss dialog
                    break;

                case 28: //book
                    break;

                case 29: //oathblind
                    break;

                case 30: //cookie
                    break;

                case 31: //squid
                    break;
            }

            base.Init(p, loc, traj, size, rotation, flags, aux, owner);
        }

        /// <summary>
        /// Maps an aux kind to a particle list index. Any kind not listed, including warp (100),
        /// burn (15) and freeze (11), goes to list 5.
        /// </summary>
        public override int GetList(int elem)
        {
            switch(elem)
            {
                case 18:
                    return 3;

                case 2:
                    return 7;

                case 1:
                case 32:
                    return 5;

                case 4:
                case 5:
                case 8:
                case 9:
                case 19:
                    return 4;

                case 7:
                case 21:
                    return 3;
            }

            return 5;
        }

        public override void Update(Particle p, float frameTime)
        {
            // oldFrame lets the jitter branches below fire once each time frame crosses a multiple
            // of 0.1.
            float oldFrame = p.frame;

            base.Update(p, frameTime);

            // Spin is applied before the exists check, so a particle that base.Update has just
            // removed still gets its rotation advanced.
            p.rotation += p.rDir * frameTime;

            if(!p.exists)
            {
                return;
            }

            // Kinds 3, 6, 8, 9, 10 and 17, and any kind not listed, keep their trajectory
            // unchanged here.
            switch(p.aux)
            {
                case 3:
                case 6:
                case 8:
                case 9:
                case 10:
                case 17:
                    break;

                case 11:
                    // Freeze's Y velocity drops by 100 per unit of frameTime.
                    p.traj.Y -= frameTime * 100;
                    break;

                case 7:
                    // Bells, warp and fizzle each get a random kick added at each tenth of frame:
                    // 50 for bells and fizzle, 20 for warp. This makes the path wander in steps.
                    if((int)(oldFrame * 10) != (int)(p.frame * 10))
                    {
                        p.traj += hv.GetRandomVec2(-1, 1, -1, 1) * 50;
                    }
                    break;

                case 100:
                    if((int)(oldFrame * 10) != (int)(p.frame * 10))
                    {
                        p.traj += hv.GetRandomVec2(-1, 1, -1, 1) * 20;
                    }
                    break;

                case 2:
                    if(p.flags == 66 &&(int)(oldFrame * 10) != (int)(p.frame * 10))
                    {
                        p.traj += hv.GetRandomVec2(-1, 1, -1, 1) * 50;
                    }
                    break;

                case 1:
                    if((int)(oldFrame * 10) != (int)(p.frame * 10))
                    {
                        p.traj += hv.GetRandomVec2(-1, 1, -1, 1) * 50;
                    }
                    break;

                case 4:
                    // The poison cloud's Y velocity falls by 200 per unit of frameTime, while
                    // fairies gain 140, so the two drift in opposite Y directions.
                    p.traj.Y -= 200f * frameTime;
                    break;

                case 5:
                    p.traj.Y += 140f * frameTime;
                    break;
            }
        }

        public override void Draw(Particle p, float brite)
        {
            Vector2 loc = ScrollManager.GetScreenLoc(p.loc);
            // frame is reused as the alpha handed to the texture draw. By default, alpha equals
            // p.frame and size is (1 - frame) * p.size; for example, frame 0.25 gives 0.75 *
            // p.size and frame 1 gives 0.
            float frame = p.frame;
            float size = (1 - p.frame) * p.size;
            float red = 1;
            float green = 1;
            float blue = 1;
            float wide = 1;
            float high = 1;
            float rotation = p.rotation;

            switch(p.aux)
            {
                case 15: //burn
                    // Burn's size barely changes: frame 1 gives 0.9 * p.size. Above frame 0.75,
                    // alpha becomes frame * (1 - frame) * 4; for example, 0.8 gives 0.64 and 1
                    // gives 0.
                    size = (1 - p.frame * 0.1f) * p.size;

                    if(p.frame > 0.75f)
                    {
                        frame *= (1 - p.frame) * 4;
                    }

                    red = 1;
                    green = 0.8f;
                    blue = 1;
                    // Burn's alpha is scaled by 1.5. Once it exceeds 0.9, the drawn angle jitters
                    // on the local copy only, so p.rotation stays as it was.
                    frame *= 1.5f;
                    wide = 0.3f;
                    high = 0.2f;

                    if(frame > 0.9f)
                    {
                        rotation += hv.GetRandomFloat(-0.1f, 0.1f);
                    }
                    break;

                case 32: //red burn
                    red = 0.7f;
                    green = 0.5f;
                    blue = 0.2f;
                    break;

                case 11:
                    green = 0;
                    blue = 0;
                    frame *= 2;
                    break;

                case 6: //flying sparkle
                    size = p.size;
                    red = 1;
                    green = 0.8f;
                    blue = 0.4f;
                    // Writing p.rotation here only affects later draws, because the local rotation
                    // was copied above. With rDir 0 from Init, it then stays at 1.
                    p.rotation = 1;
                    // Alpha is a tent shape peaking at 0.25 when frame is 0.5.
                    frame = (p.frame > 0.5f ? 1 - p.frame : p.frame) * 0.5f;
                    wide = 3;
                    high = 0.5f;

                    // The screen position depends on the cell number. Cells 9, 12 and 15 use
                    // GetScreenLoc with 4; cells 10, 14 and 16 use it with 3; cells 11 and 13 keep
                    // the default.
                    if((p.flags % 3) == 0)
                    {
                        loc = ScrollManager.GetScreenLoc(p.loc, 4);
                    }
                    else if((p.flags % 2) == 0)
                    {
                        loc = ScrollManager.GetScreenLoc(p.loc, 3);
                    }

                    break;

                case 17: //fetch!
                    // Alpha is frame folded over 0 to 2. This kind draws itself and returns,
                    // skipping both the common draw and base.Draw.
                    frame = p.frame > 1 ? 2 - p.frame : p.frame;
                    size = p.size;

                    if((p.flags >= 139) && (p.flags <= 141))
                    {
                        Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc), p.flags, new Vector2(wide, high) * size * 0.4f * ScrollManager.cannedDepth[0], p.rotation, red, green, blue, frame, 0.65005f);
                    }
                    else
                    {
                        Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc), 0, new Vector2(wide, high) * size * 0.2f * ScrollManager.cannedDepth[0], p.rotation, red, green, blue, frame, 0.65005f);
                    }

                    return;

                case 12: // relic appear
                    // Relic draws two cells. The first is 9 + face % 8 here, with a tent alpha;
                    // then, after the break, the common draw uses cell 154 + face % 18 with alpha
                    // frame. For face 37 those are cells 14 and 155.
                    p.flags = 154 + (p.face % 18);
                    // At frame 1 this gives 0.72 * p.size, and at frame 0 it gives 0.8 * p.size.
                    size = (10 - p.frame) * p.size * 0.08f;
                    Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc), 9 + (p.face % 8), new Vector2(wide, high) * size * ScrollManager.cannedDepth[0], p.rotation, red, green, blue, (p.frame > 0.5f ? 1 - p.frame : p.frame), 0.65005f);
                    break;

                case 7:
                    // Bells get a new random stretch on every draw, so their shape flickers.
                    wide = hv.GetRandomFloat(1, 2);
                    high = hv.GetRandomFloat(1, 2);
                    break;

                case 18: //poison
                    red = 0;
                    break;

                case 8:
                    red = 0.6f;
                    green = 0.5f;
                    blue = 0.6f;
                    break;

                case 9:
                    red = 0.1f;
                    green = 0.5f;
                    blue = 0.1f;
                    frame *= 2;
                    break;

                case 10:
                    red = 1;
                    green = 0.8f;
                    blue = 0.8f;
                    // Shiny gives 0.36 * p.size at frame 1 and 0.4 * p.size at frame 0.
                    size = (10 - p.frame) * p.size * 0.04f;
                    break;

                case 20:
                    // Holy draws two layers, both tinted (1, 0.3, 1) with alpha frame: cell 172 at
                    // half scale turning at -2 * frame, and the particle's own cell turning at
                    // frame. The scale multiplies size, which already contains p.size, by p.size
                    // again. It returns without the common draw.
                    Vector2 sLoc = ScrollManager.GetScreenLoc(p.loc);

                    for(int i = 0; i < 2; i++)
                    {
                        Textures.tex[ParticleManager.spritesTexIdx].Draw(sLoc, i == 0 ? 172 : p.flags, (size * p.size * (i == 0 ? 0.5f : 1)) * new Vector2(1, 1) * ScrollManager.cannedDepth[0], i == 0 ? -p.frame * 2 : p.frame, 1, 0.3f, 1, p.frame, 0.65005f);
                    }

                    return;

                case 16: //dash burst
                    // Dash draws cell 133 twice, at 0 and at a quarter turn, making a cross. The
                    // arm width is re-picked between 0.5 and 0.6 on every draw, and it returns
                    // without the common draw.
                    size *= 0.4f;
                    Vector2 wLoc = ScrollManager.GetScreenLoc(p.loc);

                    for(int i = 0; i < 2; i++)
                    {
                        Textures.tex[ParticleManager.spritesTexIdx].Draw(wLoc, 133, size * p.size * new Vector2(hv.GetRandomFloat(0.5f, 0.6f), 2f) * ScrollManager.cannedDepth[0], MathHelper.PiOver2 * i, 1, 1, 1, p.frame, 0.65005f);
                    }

                    return;

                case 13: //air
                    if(p.frame > 1)
                    {
                        frame = 2 - p.frame;
                    }

                    // Air uses the 0-to-2 fold, scaled to a peak alpha of 0.2.
                    frame *= 0.2f;
                    break;

                case 19: //blood
                    if(p.frame > 1)
                    {
                        frame = 2 - p.frame;
                    }

                    frame *= 0.75f;
                    size = p.size * 0.5f;

                    // Even cells draw as (0.5, 1, 0.5) and odd cells as (1, 0.5, 1).
                    if(p.flags % 2 == 0)
                    {
                        red = 0.5f;
                        blue = 0.5f;
                    }
                    else
                    {
                        green = 0.5f;
                    }
                    break;

                case 2:
                    // Glow is blue, with size p.size plus up to 0.1. Its alpha is a tent over 0 to
                    // 1, doubled, so it peaks at 1 when frame is 0.5.
                    red = 0;
                    green = 0;
                    blue = 1;
                    size = (1-p.frame) * 0.1f + p.size;
                    frame = p.frame;

                    if(p.frame > 0.5f)
                    {
                        frame = 1 - p.frame;
                    }
                    frame *= 2;

                    // Cell 92, which starts at frame 2, switches to magenta with a 0-to-2 fold at
                    // 0.4 and 1.5 times the size. Other cells are drawn four times larger.
                    if(p.flags == 92)
                    {
                        red = 1;
                        frame = p.frame;
                        if(p.frame > 1)
                        {
                            frame = 2 - p.frame;
                        }
                        frame *= 0.4f;
                        size *= 1.5f;
                    }
                    else
                    {
                        size *= 4;
                    }
                    break;

                case 100:
                    // Below frame 0.5, warp's size shrinks linearly; for example, frame 0.25
                    // halves it.
                    if(p.frame < 0.5f)
                    {
                        size *= p.frame / 0.5f;
                    }

                    size *= 0.35f;
                    frame *= 2;
                    green = 0;
                    blue = 0;
                    break;

                case 3:
                    // Dot form: a fixed small size with a tent alpha, then drawn as cell 0 by the
                    // common draw.
                    if(p.flags == 0)
                    {
                        size = p.size * 0.15f;

                        if(p.frame > 0.5f)
                        {
                            frame = 1 - p.frame;
                        }

                        break;
                    }

                    // The cell form blinks. It is skipped when the tenth of frame is a multiple of
                    // 3; for example, frame 0.35 (tenth 3) is hidden and 0.45 (tenth 4) is drawn.
                    if((int)(p.frame * 10) % 3 == 0)
                    {
                        return;
                    }

                    red = 1;
                    green = 1;
                    blue = 0.8f;
                    size = p.size;
                    frame *= 10;
                    // The cell is re-picked from 46 to 48 on every draw, replacing the one Init
                    // chose, so the sprite flickers.
                    p.flags = hv.GetRandomIntIncl(46, 48);

                    size *= 0.2f;
                    if(p.frame > 0.5f)
                    {
                        high = 1 - p.frame + 0.5f;
                    }
                    else
                    {
                        high = p.frame + 0.5f;
                    }

                    // A yellowish cell-0 dot at 0.04 * p.size is drawn first, and then the common
                    // draw adds the cell itself at 0.2 * p.size.
                    Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc), 0, new Vector2(1, 1) * size * 0.2f * ScrollManager.cannedDepth[0], p.rotation, 1, 1, 0.2f, frame, 0.65005f);
                    break;

                case 1:
                    if(p.frame < 0.5f)
                    {
                        size *= p.frame / 0.5f;
                    }

                    // Fizzle shrinks the same way as warp, but ends at half size with doubled
                    // alpha.
                    size *= 0.5f;
                    frame *= 2;
                    break;

                case 4:
                    red = 0.3f;
                    green = 1;
                    blue = 0.4f;
                    // The poison cloud's size varies by only 10%. Its alpha is folded over 0 to 2
                    // and then quartered, so it is at most 0.25.
                    size = p.size * ((1 - p.frame) * 0.1f + 1);
                    if(p.frame > 1)
                    {
                        frame = 2 - p.frame;
                    }
                    else
                    {
                        frame = p.frame;
                    }
                    frame *= 0.25f;
                    break;

                case 5:
                    red = 1;
                    green = 0.8f;
                    blue = 0.4f;
                    // Fairy sizes run from 1.2 * p.size at frame 0 to 1.1 * p.size at frame 1.
                    size = p.size * ((2 - p.frame) * 0.1f + 1);
                    if(p.frame > 1)
                    {
                        frame = 2 - p.frame;
                    }
                    else
                    {
                        frame = p.frame;
                    }
                    frame *= 0.5f;

                    // Stretched fairies are turned to Pi, stored on the particle, and drawn tall
                    // and thin; at frame 1, high is 2 and wide is 0.5.
                    if(p.flags >= 5 && p.flags <= 8)
                    {
                        p.rotation = MathHelper.Pi;
                        high = (2 - p.frame) * 2;
                        wide = p.frame * 0.5f;
                    }

                    break;

                case 14: //ice
                    break;

                case 21: //dark
                    break;

                case 22: //rectify
                    break;

                case 23:
                    break;

                case 24: //cromlitz
                    break;

                case 25: //haz
                    break;

                case 26: //wardh
                    break;

                case 27: //farm2-1 boss dialog
                    break;

                case 28: //book
                    break;

                case 29: //oathblind
                    break;

                case 30: //cookie
                    break;

                case 31: //squid
                    break;
            }

            // Common draw for every kind that breaks out of the switch. Kinds without a case use
            // the defaults set at the top.
            Textures.tex[ParticleManager.spritesTexIdx].Draw(loc, p.flags, new Vector2(wide, high) * size * ScrollManager.cannedDepth[0], rotation, red, green, blue, frame, 0.65005f);

            base.Draw(p, brite);
        }
    }
}
