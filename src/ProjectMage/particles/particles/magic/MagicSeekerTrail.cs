/*
 * Sets up, moves and draws a family of small trail particles whose behaviour is chosen by p.aux.
 * Init copies the spawn arguments onto the particle. Then, for each aux value it knows, it picks a
 * starting frame, a sprite cell (stored in flags), a spin rate rDir, and for some values a face or
 * size, before calling the base initialiser. Update lets the base class advance the particle first
 * and, if it still exists, adds per-aux spin, vertical acceleration and stepped drag. Draw turns
 * the same aux value into tint, stretch and a scaled frame, and renders one sprite from the shared
 * particle sheet at scroll layer 0.
 */
using Common;
using Microsoft.Xna.Framework.Graphics;
using ProjectMage.texturesheet;

namespace ProjectMage.particles.particles.magic
{
    /// <summary>
    /// Aux values act as recipes shared by the three methods. An aux missing from one method's
    /// switch just keeps that method's defaults there; for example, aux 7 gets only the base
    /// Update.
    /// </summary>
    public class MagicSeekerTrail : BaseParticle
    {
        /// <summary>
        /// Every argument is copied onto p before the switch, so each case can overwrite flags,
        /// size and frame with its own values.
        /// </summary>
        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int aux, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.flags = flags;
            p.aux = aux;
            p.size = size;
            p.rotation = rotation;
            p.owner = owner;

            // Starting frame for aux values with no case below. Each listed case replaces it with
            // a random or fixed value, mostly between 0.2 and 0.65.
            p.frame = 1.0f;

            // Most cases set flags to a random sprite cell from a small range and rDir to a random
            // spin rate. The cell ranges are 9–16 for most trails, 150–153 for aux 1, and 43–45
            // for aux 3, 22 and 33; the spread of rDir sets how fast Update turns the sprite.
            switch (p.aux)
            {
                case 44:
                    {
                        p.frame = hv.GetRandomFloat(0.3f, 0.5f);
                        p.flags = hv.GetRandomIntIncl(9, 16);
                        p.rDir = hv.GetRandomFloat(-1, 1);
                        break;
                    }

                case 1:
                    {
                        p.frame = hv.GetRandomFloat(0.3f, 0.5f);
                        p.flags = hv.GetRandomIntIncl(150, 153);
                        p.rDir = hv.GetRandomFloat(-1, 1);
                        break;
                    }
                case 39:
                    {
                        p.frame = hv.GetRandomFloat(0.3f, 0.5f);
                        p.flags = hv.GetRandomIntIncl(9, 16);
                        p.rDir = hv.GetRandomFloat(-1, 1);
                        break;
                    }
                case 38:
                    {
                        p.frame = hv.GetRandomFloat(0.3f, 0.5f);
                        p.flags = hv.GetRandomIntIncl(9, 16);
                        p.rDir = hv.GetRandomFloat(-1, 1);
                        break;
                    }
                case 34:
                    {
                        p.flags = hv.GetRandomIntIncl(9, 16);
                        p.rDir = hv.GetRandomFloat(-1, 1);
                        p.frame = hv.GetRandomFloat(0.2f, 0.3f);
                        break;
                    }
                case 9:
                    {
                        p.flags = hv.GetRandomIntIncl(9, 16);
                        p.rDir = hv.GetRandomFloat(-1, 1);
                        p.frame = hv.GetRandomFloat(0.2f, 0.3f);
                        break;
                    }
                case 21:
                    {
                        p.flags = hv.GetRandomIntIncl(9, 16);
                        p.frame = hv.GetRandomFloat(0.4f, 0.55f);
                        p.rDir = hv.GetRandomFloat(-1, 1);
                        break;
                    }
                case 12:
                    {
                        p.flags = hv.GetRandomIntIncl(9, 16);
                        p.frame = hv.GetRandomFloat(0.4f, 0.55f);
                        p.rDir = hv.GetRandomFloat(-2, 2);
                        break;
                    }
                case 4:
                    {
                        // Aux 4 sets no rDir, and Update has no aux 4 case, so it moves only as
                        // the base update moves it.
                        p.flags = hv.GetRandomIntIncl(9, 16);
                        p.frame = hv.GetRandomFloat(0.4f, 0.55f);
                        break;
                    }
                case 3:
                case 22:
                case 33:
                    {
                        // Aux 3, 22 and 33 share this setup and leave rDir alone. Update has no
                        // case for them, and in Draw they differ only in tint.
                        p.flags = hv.GetRandomIntIncl(43, 45);
                        p.frame = hv.GetRandomFloat(0.45f, 0.55f);
                        break;
                    }
                case 24:
                    {
                        p.flags = hv.GetRandomIntIncl(9, 16);
                        p.frame = hv.GetRandomFloat(0.4f, 0.55f);
                        p.rDir = hv.GetRandomFloat(-4, 4);
                        break;
                    }
                case 19:
                    {
                        p.flags = hv.GetRandomIntIncl(9, 16);
                        p.frame = hv.GetRandomFloat(0.4f, 0.55f);
                        p.rDir = hv.GetRandomFloat(-2, 2);
                        // face picks between the two tints in Draw: 0 gives the 0.9/0.3/0.9
                        // colour, any other value gives 0.3/0.9/0.3.
                        p.face = hv.GetRandomInt(0, 2);
                        break;
                    }
                case 25:
                    {
                        p.flags = hv.GetRandomIntIncl(9, 16);
                        p.frame = hv.GetRandomFloat(0.4f, 0.55f);
                        p.rDir = hv.GetRandomFloat(-2, 2);
                        break;
                    }
                case 5:
                    {
                        // Aux 5 uses cells 5–8 and a fast spin; Update also gives it the strongest
                        // Y acceleration.
                        p.flags = hv.GetRandomIntIncl(5, 8);
                        p.frame = hv.GetRandomFloat(0.3f, 0.35f);
                        p.rDir = hv.GetRandomFloat(-4, 4);
                        break;
                    }
                case 7:
                    {
                        // For aux 7, Draw rerolls rotation and stretch on every call, and Update
                        // has no aux 7 case.
                        p.flags = hv.GetRandomIntIncl(107, 108);
                        p.frame = hv.GetRandomFloat(0.6f, 0.65f);
                        p.rDir = hv.GetRandomFloat(-4, 4);
                        break;
                    }
                case 16:
                    {
                        // Aux 16 always uses cell 133 and barely spins. Draw derives its width
                        // from size × 0.0005, so a size of 1000 gives a width of 0.5 before depth
                        // scaling.
                        p.flags = 133;
                        p.frame = hv.GetRandomFloat(0.2f, 0.25f);
                        p.rDir = hv.GetRandomFloat(-0.05f, 0.05f);
                        break;
                    }
                case 27:
                    {
                        p.flags = hv.GetRandomIntIncl(9, 16);
                        // Fixed start at 0.4, which Draw's fade curve for aux 27 maps to a drawn
                        // frame of exactly zero.
                        p.frame = 0.4f;
                        p.rDir = hv.GetRandomFloat(-2, 2);
                        break;
                    }
                case 28:
                    {
                        p.frame = 0.3f;
                        p.flags = hv.GetRandomIntIncl(9, 16);
                        // Aux 28 and 43 replace the caller's size on the particle with 0.5–0.6;
                        // base.Init below still receives the original size argument.
                        p.size = hv.GetRandomFloat(0.5f, 0.6f);
                        p.rDir = hv.GetRandomFloat(-1f, 1f);
                        break;
                    }
                case 43:
                    {
                        p.frame = 0.3f;
                        p.flags = hv.GetRandomIntIncl(9, 16);
                        p.size = hv.GetRandomFloat(0.5f, 0.6f);
                        p.rDir = hv.GetRandomFloat(-1f, 1f);
                        break;
                    }
            }
            // Runs after the switch and gets the caller's original flags and size, not the values
            // the cases chose.
            base.Init(p, loc, traj, size, rotation, flags, aux, owner);
        }

        /// <summary>
        /// The base update runs first. Everything below is skipped once it has cleared p.exists, so
        /// a removed particle gets no further motion changes.
        /// </summary>
        public override void Update(Particle p, float frameTime)
        {
            // Frame before the base step. Comparing it with the new frame shows when frame crosses
            // a multiple of 1/30, so drag is applied in discrete steps rather than on every tick.
            float oldFrame = p.frame;

            base.Update(p, frameTime);

            if (!p.exists)
                return;

            switch (p.aux)
            {
                case 1:
                    {
                        // Constant Y acceleration of -100 per second; scaling by frameTime keeps
                        // it independent of tick length.
                        p.traj.Y -= 100 * frameTime;
                        p.rotation += p.rDir * frameTime;

                        // Drag fires only when the whole number of thirtieths changes. For
                        // example, old frame 0.35 gives 10 (10.5 truncated) and new frame 0.33
                        // gives 9, so traj drops to 70 percent. A step from 0.35 to 0.34 (10.2,
                        // still 10) leaves traj unchanged.
                        if ((int)(oldFrame * 30) == (int)(p.frame * 30))
                            break;
                        p.traj *= 0.7f;
                        break;
                    }
                case 39:
                    {
                        p.traj.Y -= 100 * frameTime;
                        p.rotation += p.rDir * frameTime;

                        if ((int)(oldFrame * 30) == (int)(p.frame * 30))
                            break;
                        p.traj *= 0.9f;
                        break;
                    }
                case 38:
                    {
                        p.rotation += p.rDir * frameTime;

                        if ((int)(oldFrame * 30) == (int)(p.frame * 30))
                            break;
                        p.traj *= 0.9f;
                        break;
                    }
                case 34:
                    {
                        p.rotation += p.rDir * frameTime;

                        if ((int)(oldFrame * 30) == (int)(p.frame * 30))
                            break;
                        p.traj *= 0.9f;
                        break;
                    }
                case 9:
                    {
                        p.rotation += p.rDir * frameTime;

                        if ((int)(oldFrame * 30) == (int)(p.frame * 30))
                            break;
                        p.traj *= 0.9f;
                        break;
                    }
                case 21:
                    {
                        p.rotation += p.rDir * frameTime;

                        if ((int)(oldFrame * 30) == (int)(p.frame * 30))
                            break;
                        p.traj *= 0.8f;
                        // Aux 21 also scales its spin by 0.8 at each step, so rotation slows
                        // geometrically along with its motion.
                        p.rDir *= 0.8f;
                        break;
                    }
                case 12:
                    {
                        p.rotation += p.rDir * frameTime;
                        // Same step test written the other way round: drag applies only when the
                        // thirtieth count changes.
                        if ((int)(oldFrame * 30) != (int)(p.frame * 30))
                            p.traj *= 0.8f;
                        break;
                    }
                case 25:
                    {
                        p.rotation += p.rDir * frameTime;

                        if ((int)(oldFrame * 30) == (int)(p.frame * 30))
                            break;
                        p.traj *= 0.7f;
                        break;
                    }
                case 5:
                    {
                        p.rotation += p.rDir * frameTime;
                        // Aux 5 gets +900 per second on Y with no drag, so its path curves far
                        // faster than any other trail.
                        p.traj.Y += 900 * frameTime;
                        break;
                    }
                case 16:
                    {
                        p.rotation += p.rDir * frameTime;

                        if ((int)(oldFrame * 30) == (int)(p.frame * 30))
                            break;
                        p.traj *= 0.9f;
                        break;
                    }
                case 27:
                    {
                        p.rotation += p.rDir * frameTime;

                        if ((int)(oldFrame * 30) != (int)(p.frame * 30))
                            p.traj *= 0.8f;

                        // Applied every tick, separate from the stepped drag above.
                        p.traj.Y -= frameTime * 300;

                        break;
                    }
                // Aux 24 and 19 share spin and a mild +100 per second Y acceleration, with no
                // drag.
                case 24:
                case 19:
                    {
                        p.rotation += p.rDir * frameTime;
                        p.traj.Y += 100 * frameTime;
                        break;
                    }
                // Aux 43 and 28 behave identically here: -200 per second on Y plus spin, without
                // drag.
                case 43:
                    {
                        p.traj.Y -= frameTime * 200;
                        p.rotation += p.rDir * frameTime;
                        break;
                    }

                case 28:
                    {
                        p.traj.Y -= frameTime * 200;
                        p.rotation += p.rDir * frameTime;
                        break;
                    }
            }
        }

        /// <summary>
        /// Maps an element value to a list number: 4 and 5 map to 4, and every other value,
        /// including negatives, maps to 5.
        /// </summary>
        public override int GetList(int elem)
        {
            switch (elem)
            {
                case 4:
                case 5:
                    return 4;

            }

            return 5;
        }

        /// <summary>
        /// Builds tint, stretch and a frame value from p.aux, then draws one sprite at p.loc. Aux
        /// values with no case draw with white tint, unit stretch and the raw p.frame.
        /// </summary>
        public override void Draw(Particle p, float brite)
        {

            // Defaults for any aux without a case, and for cases that set only some channels; aux
            // 21, for example, keeps green and blue at 1.0.
            float brite_R = 1.0f;
            float brite_G = 1.0f;
            float brite_B = 1.0f;
            // Working copy of p.frame. Cases scale it and the result goes to the sheet's Draw
            // after the colour channels, while p.frame itself is left unchanged.
            float frame = p.frame;
            float glowSize = 0.0f;
            float glowPower = 0.0f;

            // Per-axis stretch, multiplied by the layer depth at the end. Some cases derive it
            // from p.size or p.frame.
            float finalSizeX = 1.0f;
            float finalSizeY = 1.0f;

            Vector2 loc;
            float depth;

            switch (p.aux)
            {
                case 1:
                    {

                        brite_R = 1.0f;
                        brite_G = 0.9f;
                        brite_B = 0.8f;
                        frame *= 3;

                        // Aux 1 scales both axes by p.size; the 1.0/0.9/0.8 tint warms it
                        // slightly.
                        finalSizeX = finalSizeY = p.size;
                        break;
                    }

                case 39:
                    {
                        // Aux 39 and 38 are drawn as flat streaks, four times wider than tall.
                        finalSizeX = 1.0f;
                        finalSizeY = 0.25f;

                        brite_R = 0.4f;
                        brite_G = 0.4f;
                        brite_B = 1.0f;
                        break;
                    }
                case 38:
                    {
                        finalSizeX = 1.0f;
                        finalSizeY = 0.25f;

                        brite_R = 0.7f;
                        brite_G = 0.5f;
                        brite_B = 0.6f;
                        break;
                    }
                case 11:
                    {
                        // Aux 11 has no case in Init or Update, so only this tint and stretch set
                        // it apart.
                        finalSizeX = 1.5f;
                        finalSizeY = 0.5f;

                        brite_R = 1.0f;
                        brite_G = 0.1f;
                        brite_B = 0.1f;

                        break;
                    }
                case 9:
                    {
                        finalSizeX = 1.5f;
                        finalSizeY = 0.5f;

                        brite_R = 0.5f;
                        brite_G = 1.0f;
                        brite_B = 0.6f;

                        break;
                    }
                case 34:
                    {
                        finalSizeX = 1.5f;
                        finalSizeY = 0.5f;

                        brite_R = 0.8f;
                        brite_G = 1.0f;
                        brite_B = 0.9f;

                        break;
                    }
                case 21:
                    {
                        finalSizeX = 1.5f;
                        finalSizeY = 0.5f;

                        brite_R = 0.15f;
                        // Only red is lowered, giving a cyan tint, and the frame value is tripled.
                        frame *= 3;
                        break;
                    }
                case 28:
                    {
                        brite_R = 1.0f;
                        brite_G = 1.0f;
                        finalSizeX = 0.5f;
                        finalSizeY = 0.25f;


                        // The fixed 0.3 start from Init becomes 1.5 here.
                        frame = p.frame * 5;
                        break;
                    }
                case 43:
                    {
                        brite_R = 1.0f;
                        brite_G = 1.0f;
                        finalSizeX = 0.5f;
                        finalSizeY = 0.25f;


                        frame = p.frame * 5;
                        break;
                    }
                case 16:
                    {

                        // Width follows size while height is fixed at 0.5. Frame is multiplied by
                        // ten, so the 0.2–0.25 start from Init gives 2–2.5.
                        finalSizeX = p.size * 0.0005f;
                        frame *= 10;
                        finalSizeY = 0.5f;
                        break;
                    }

                case 7:
                    {
                        // Rerolls rotation over a full turn (2π) and both stretch factors on every
                        // draw, and writes the rotation back to p, so each frame shows a different
                        // shape; the tint is black.
                        p.rotation = hv.GetRandomFloat(0, 6.2831855f);
                        brite_R = brite_G = brite_B = 0.0f;
                        finalSizeX = hv.GetRandomFloat(0.25f, 1.0f);
                        finalSizeY = hv.GetRandomFloat(0.25f, 1.0f);
                        frame *= 2;
                        break;
                    }
                case 19:
                    {
                        if (p.face == 0)
                        {
                            brite_R = 0.9f;
                            brite_G = 0.3f;
                            brite_B = 0.9f;
                        }
                        else
                        {
                            brite_R = 0.3f;
                            brite_G = 0.9f;
                            brite_B = 0.3f;
                        }

                        frame = p.frame * 3;
                        // Height shrinks as p.frame grows and width grows with size. A frame of
                        // 0.5 and a size of 0.2 give 0.3 tall by 0.5 wide before depth scaling.
                        finalSizeY = 0.8f - p.frame;
                        finalSizeX = 0.3f + p.size;
                        break;
                    }

                case 5:
                    {
                        brite_R = 0.6f;
                        brite_G = 0.5f;
                        brite_B = 0.4f;
                        finalSizeX = 1.8f;
                        finalSizeY = 1.3f;
                        frame = p.frame * 2;
                        break;
                    }
                case 24:
                    {
                        brite_R = 0.6f;
                        brite_G = 0.6f;
                        brite_B = 0.6f;
                        finalSizeX = 0.8f;
                        frame = p.frame * 3;
                        break;
                    }
                case 25:
                    {
                        brite_R = 0.0f;
                        brite_G = 1.0f;
                        brite_B = 0.0f;
                        finalSizeX = 0.8f;
                        frame = p.frame * 3;
                        break;
                    }
                case 27:
                    {
                        brite_R = 0.6f;
                        brite_G = 0.7f;
                        brite_B = 1.0f;
                        // Stretch comes straight from size: a size of 10 gives 0.8 wide by 0.7
                        // tall.
                        finalSizeX = p.size * 0.08f;
                        finalSizeY = p.size * 0.07f;
                        frame = p.frame * 3;
                        // Fade curve: the tripled frame is capped at 1, and above a p.frame of 0.3
                        // it is multiplied by (0.4 - p.frame) × 10. The starting 0.4 yields 0, and
                        // 0.35 yields 1 × 0.5 = 0.5. At 0.3 the uncapped path gives 0.9, and the
                        // multiplier there would be 1, so the two branches meet.
                        if (frame > 1.0f)
                            frame = 1.0f;
                        if (p.frame > 0.3f)
                            frame *= (0.4f - p.frame) * 10;
                        break;
                    }
                case 4:
                    {
                        brite_R = 0.0f;
                        brite_G = 0.6f;
                        brite_B = 0.1f;
                        // Height is 0.1 + (0.5 - p.frame), so the 0.4–0.55 start from Init gives
                        // 0.2 down to 0.05, and height grows as p.frame falls.
                        finalSizeY = 0.1f + (0.5f - p.frame);
                        frame = p.frame * 3;
                        break;
                    }
                case 12:
                    {
                        brite_R = 0.9f;
                        brite_G = 0.85f;
                        brite_B = 0.8f;
                        // Same shape with a 0.5 base: a p.frame of 0.45 gives a height of 0.55.
                        finalSizeY = 0.5f + (0.5f - p.frame);
                        frame = p.frame * 1;
                        break;
                    }
                case 3:
                    {
                        brite_R = 1.0f;
                        brite_G = 1.0f;
                        brite_B = 0.5f;
                        finalSizeX = 0.6f;
                        // Height jitters by up to ten percent on every draw.
                        finalSizeY = 0.6f * hv.GetRandomFloat(0.9f, 1.1f);

                        // Frame stays small (0.1 × p.frame) until p.frame passes 0.4, then climbs
                        // steeply. A p.frame of 0.41 gives 0.041 + 0.2 = 0.241, and the 0.55
                        // maximum from Init gives 0.055 + 3.0 = 3.055.
                        frame = p.frame * 0.1f;
                        if (p.frame > 0.4f)
                            frame += (p.frame - 0.4f) * 20;
                        break;
                    }

                case 22:
                    {
                        brite_R = 1.0f;
                        brite_G = 0.5f;
                        brite_B = 0.5f;
                        finalSizeX = 0.6f;
                        finalSizeY = 0.6f * hv.GetRandomFloat(0.9f, 1.1f);
                        // Same jitter and frame curve as aux 3; only the tint differs.
                        frame = p.frame * 0.1f;
                        if (p.frame > 0.4f)
                            frame += (p.frame - 0.4f) * 20;
                        break;
                    }

                case 44:
                    {
                        // A thin streak five times wider than tall, with the frame value tripled.
                        finalSizeX = 1.0f;
                        finalSizeY = 0.2f;
                        brite_R = 0.5f;
                        brite_G = 0.7f;
                        brite_B = 1.0f;
                        frame *= 3;
                        break;
                    }

                case 33:
                    {
                        brite_R = 0.5f;
                        brite_G = 0.6f;
                        brite_B = 1.0f;
                        finalSizeX = 0.6f;
                        // Same curve as aux 3 and 22, with a blue tint.
                        finalSizeY = 0.6f * hv.GetRandomFloat(0.9f, 1.1f);

                        frame = p.frame * 0.1f;
                        if (p.frame > 0.4f)
                            frame += (p.frame - 0.4f) * 20;
                        break;
                    }
            }

            // Converts the world position to screen space for scroll layer 0. The depth of the
            // same layer scales the stretch vector below, so the sprite size follows that layer.
            loc = ScrollManager.GetScreenLoc(p.loc, 0);
            depth = ScrollManager.cannedDepth[0];


            if (glowSize > 0.0f)
            {
                ProjectMage.gamestate.GameSessionMgr.gameSession.mapMgr.glowMgr.Add(
                    0,
                    loc,
                    glowSize,
                    glowSize,
                    glowSize,
                    ScrollManager.cannedDepth[0] * glowPower,
                    0);
            }

            // Draws the cell held in p.flags from the shared particle sheet, using the stretch,
            // rotation, tint and frame value computed above.
            Textures.tex[ParticleManager.spritesTexIdx].Draw(
                loc,
                p.flags,
                depth * new Vector2(finalSizeX, finalSizeY),
                p.rotation,
                brite_R,
                brite_G,
                brite_B,
                frame,
                0.65005004f);
        }
    }
}
