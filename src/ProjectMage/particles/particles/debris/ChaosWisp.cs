/*
 * Drives a family of particle looks selected by the aux code. Init picks, per kind, a sprite cell
 * into p.flags, a spin rate, a size and a starting frame. Update runs the base update and then
 * adds per-kind motion such as damping, steady acceleration along Y or random kicks. Draw turns
 * the current frame and size into a scale, a rotation and three shading values, then makes one
 * draw from the shared particle sprite sheet. The three methods share state only through the
 * Particle fields, and p.aux chooses the branch in each. An aux code outside 0–17 gets no per-kind
 * setup, motion or styling.
 */
using Common;
using ProjectMage.gamestate;
using ProjectMage.texturesheet;

namespace ProjectMage.particles.particles.debris
{
    public class ChaosWisp : BaseParticle
    {
        /// <summary>
        /// Kind codes stored in p.aux, which Init, Update and Draw each switch on. A new kind needs
        /// a case in each method where it should differ from the defaults. The two _ALT pairs share
        /// their Init case but split in Draw.
        /// </summary>
        public const int
            AUX_NORMAL = 0,
            AUX_GLOW = 1,
            AUX_REFRACT = 2,
            AUX_SMOKE = 3,
            AUX_WARP = 4,
            AUX_DEAD_DRIP = 5,
            AUX_HAZEWRAITH = 6,
            AUX_HAZEEYE = 7,
            AUX_MEGA_HINT = 8,
            AUX_MEGA_HINT_ALT = 9,
            AUX_DIRECTIONAL_HINT = 10,
            AUX_DIRECTIONAL_HINT_ALT = 11,
            AUX_MAGE_CLUE = 12,
            AUX_MAGE_CLUE_MOTE = 13,
            AUX_MAGE_CLUE_LINE = 14,
            AUX_UMBRAEYE = 15,
            AUX_MESSIAH_GRAPPLEHIT = 16,
            AUX_MESSIAH_GRAPPLE_WISP = 17;



        /// <summary>
        /// Copies position, trajectory, size, rotation and aux from the arguments, then lets the
        /// kind overwrite flags, rDir, size and frame, and sometimes rotation or the vertical
        /// speed. The caller's flags argument is never copied into p.flags here.
        /// </summary>
        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size,
                                   float rotation, int flags, int aux, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.rotation = rotation;
            p.aux = aux;
            // Default starting frame of 1.0–1.1 for kinds that do not set their own. Draw skips
            // every kind except the grapple wisp while frame is at or above 1.
            p.frame = hv.GetRandomFloat(1.0f, 1.1f);
            switch (p.aux)
            {
                case AUX_MESSIAH_GRAPPLEHIT:
                    // p.flags is the sprite cell index later passed to the sheet's Draw, and each
                    // kind picks one at random from its own range.
                    p.flags = hv.GetRandomIntIncl(113, 115);
                    p.rDir = hv.GetRandomFloat(-0.1f, 0.1f);
                    p.size = size;
                    p.frame = hv.GetRandomFloat(0.4f, 0.45f);
                    break;
                    
                case AUX_MESSIAH_GRAPPLE_WISP:
                    p.flags = hv.GetRandomIntIncl(9, 16);
                    p.rDir = hv.GetRandomFloat(-0.1f, 0.1f);
                    p.size = size;
                    // Frame starts at 1–1.5, the range Draw uses to stretch hi. Draw exempts this
                    // kind from its frame cutoff.
                    p.frame = hv.GetRandomFloat(1f, 1.5f);
                    break;
                case AUX_HAZEEYE:
                    p.flags = hv.GetRandomIntIncl(9, 16);
                    p.rDir = hv.GetRandomFloat(-1f, 1f);
                    p.size = size;
                    p.frame = 0.5f;
                    break;
                case AUX_UMBRAEYE:
                    p.flags = hv.GetRandomIntIncl(9, 16);
                    p.rDir = hv.GetRandomFloat(-1f, 1f);
                    p.size = size;
                    p.frame = 0.25f;
                    break;
                case AUX_HAZEWRAITH:
                    p.flags = hv.GetRandomIntIncl(9, 16);
                    p.rDir = hv.GetRandomFloat(-1f, 1f);
                    p.size = size;
                    p.frame = 0.5f;
                    break;
                case AUX_NORMAL:
                    p.flags = hv.GetRandomIntIncl(9, 16);
                    // No spin, and the random 1–1.2 size replaces the caller's size. Update adds
                    // an acceleration of 200 units per second toward negative Y.
                    p.rDir = 0;
                    p.size = hv.GetRandomFloat(1f, 1.2f);
                    break;
                case AUX_GLOW:
                    p.flags = 0;
                    // Glow uses cell 0, a spin of up to ±2 per unit of frameTime and a small
                    // 0.2–0.3 size.
                    p.rDir = hv.GetRandomFloat(-2.0f, 2.0f);
                    p.size = hv.GetRandomFloat(0.2f, 0.3f);
                    break;
                case AUX_REFRACT:
                    p.flags = hv.GetRandomIntIncl(9, 16);
                    p.rDir = 0;
                    p.size = hv.GetRandomFloat(2f, 2.2f);
                    break;
                case AUX_SMOKE:
                    p.flags = hv.GetRandomIntIncl(1, 4);
                    // A value in -1..1 doubled, giving a spin of up to ±2. Update adds rDir a
                    // second time, so smoke turns at twice this rate.
                    p.rDir = hv.GetRandomFloat(-1f, 1f) * 2f;
                    p.size = hv.GetRandomFloat(1f, 1.2f);
                    break;
                case AUX_WARP:
                    // Warp keeps the caller's size and the default 1.0–1.1 frame. Only the cell
                    // and the spin change.
                    p.flags = hv.GetRandomIntIncl(57, 59);
                    p.rDir = hv.GetRandomFloat(-1f, 1f) * 1f;
                    break;
                case AUX_DEAD_DRIP:
                    p.flags = hv.GetRandomIntIncl(1, 4);
                    p.rDir = 0;
                    break;
                case AUX_MEGA_HINT:
                case  AUX_MEGA_HINT_ALT:
                    p.flags = hv.GetRandomIntIncl(9, 16);
                    p.frame = hv.GetRandomFloat(0.9f, 1f);
                    // Points the sprite along the trajectory using the angle Trig.GetAngle gives
                    // for traj against the origin. The caller's rotation argument is replaced.
                    p.rotation = Trig.GetAngle(p.traj, Vector2.Zero);
                    p.rDir = hv.GetRandomFloat(-0.5f, 0.5f);
                    break;
                case AUX_DIRECTIONAL_HINT:
                case AUX_DIRECTIONAL_HINT_ALT:
                    p.flags = hv.GetRandomIntIncl(9, 16);
                    p.frame = hv.GetRandomFloat(1f, 1.5f);
                    p.rotation = Trig.GetAngle(p.traj, Vector2.Zero);
                    p.rDir = hv.GetRandomFloat(-0.15f, 0.15f);
                    break;
                case AUX_MAGE_CLUE:
                    p.flags = hv.GetRandomIntIncl(9, 16);
                    p.frame = hv.GetRandomFloat(1f, 1f);
                    p.rotation = Trig.GetAngle(p.traj, Vector2.Zero);
                    p.rDir = hv.GetRandomFloat(-1f, 1f);
                    // Replaces the vertical speed with a random value between 0 and -50 and keeps
                    // the caller's horizontal speed. The mote and line kinds below do the same
                    // with their own ranges.
                    p.traj.Y = hv.GetRandomFloat(0.0f, -50f);
                    p.size = hv.GetRandomFloat(0.01f, 1f);
                    break;
                case AUX_MAGE_CLUE_MOTE:
                    p.flags = 0;
                    p.frame = hv.GetRandomFloat(1f, 1f);
                    p.rotation = Trig.GetAngle(p.traj, Vector2.Zero);
                    p.rDir = hv.GetRandomFloat(-1f, 1f);
                    p.traj.Y = hv.GetRandomFloat(0.0f, -50f);
                    p.size = hv.GetRandomFloat(0.01f,0.1f);
                    break;
                case AUX_MAGE_CLUE_LINE:
                    p.flags = 0;
                    p.frame = 1f;
                    p.rotation = 0f;
                    p.rDir = 0;
                    // No rotation or spin, a thin 0.01–0.05 size and a vertical speed between 0
                    // and -100.
                    p.traj.Y = hv.GetRandomFloat(0f, -100f);
                    p.size = hv.GetRandomFloat(0.01f, 0.05f);
                    break;
            }
            // Owner is set before base.Init, which receives the caller's original arguments rather
            // than the per-kind values chosen above.
            p.owner = owner;
            base.Init(p, loc, traj, size, rotation, flags, aux, owner);

        }

        /// <summary>
        /// Remembers frame, runs the base update, then applies spin and per-kind motion. Comparing
        /// oldFrame with the new frame lets effects fire once per fixed step of frame instead of
        /// once per call.
        /// </summary>
        public override void Update(Particle p, float frameTime)
        {
            var oldFrame = p.frame;
            base.Update(p, frameTime);
            // Spin is applied before the exists check, so a particle the base update has just
            // removed still gets this rotation change.
            p.rotation += p.rDir * frameTime;
            // Stops here once the base update has marked the particle as gone, so no per-kind
            // motion runs on it.
            if (!p.exists)
                return;
            switch (p.aux)
            {

                case AUX_MESSIAH_GRAPPLE_WISP:
                    // Fires when the integer part of frame×30 changes, that is, each time frame
                    // crosses a multiple of 1/30. For example, oldFrame 0.45 gives 13 and a new
                    // frame of 0.43 gives 12, so the speed drops to 70%. Damping therefore follows
                    // frame progress, not the number of calls.
                    if ((int)(p.frame * 30) != (int)(oldFrame * 30))
                        p.traj *= 0.7f;
                    break;
                case AUX_MESSIAH_GRAPPLEHIT:
                    if ((int)(p.frame * 30) != (int)(oldFrame * 30))
                            p.traj *= 0.7f;
                    break;
                case AUX_MAGE_CLUE_MOTE:
                    // Same test at 1/10 steps. Each crossing adds a GetRandomVec2 vector with
                    // -1..1 ranges scaled by 10, which makes the mote's drift jitter.
                    if ((int)(oldFrame * 10) != (int)(p.frame * 10))
                         p.traj += hv.GetRandomVec2(-1f, 1f, -1f, 1f) * 10f;
                    
                    break;
                case AUX_NORMAL:
                    // Constant acceleration of 200 units per second toward negative Y, scaled by
                    // frameTime so it does not depend on the frame rate.
                    p.traj.Y -= frameTime * 200f;
                    break;
                case AUX_GLOW:
                    // Glow gets the same 1/10-step kick as the mote but scaled by 50, so it jumps
                    // around much harder.
                    if ((int)(oldFrame * 10) != (int)(p.frame * 10))
                        p.traj += hv.GetRandomVec2(-1f, 1f, -1f, 1f) * 50f;
                    break;
                case AUX_SMOKE:
                    // Second spin step on top of the one before the switch, so smoke turns at 2 ×
                    // rDir.
                    p.rotation += p.rDir * frameTime;
                    break;
                case AUX_WARP:
                    p.rotation += p.rDir * frameTime;
                    // Reads the shared game session. While the boss splash is active, frame is
                    // lowered by a further 10 per unit of frameTime on top of the base update.
                    if (GameSessionMgr.gameSession.bossSplash.active)
                        p.frame -= frameTime * 10f;
                    break;
                case AUX_DEAD_DRIP:
                    // Accelerates toward positive Y at 100 units per second.
                    p.traj.Y += frameTime * 100f;
                    break;
                case AUX_REFRACT:
                    // nothing to do
                    break;
                case AUX_HAZEWRAITH:
                    // nothing to do
                    break;
                case AUX_HAZEEYE:
                    // nothing to do
                    break;
                case AUX_MEGA_HINT:
                    // nothing to do
                    break;
                case AUX_MEGA_HINT_ALT:
                    // nothing to do
                    break;
                case AUX_DIRECTIONAL_HINT:
                    // nothing to do
                    break;
                case AUX_DIRECTIONAL_HINT_ALT:
                    // nothing to do
                    break;
                case AUX_MAGE_CLUE:
                    // nothing to do
                    break;
                case AUX_MAGE_CLUE_LINE:
                    // nothing to do
                    break;
                case AUX_UMBRAEYE:
                    // nothing to do
                    break;
            }
        }

        /// <summary>
        /// Builds a scale, the fuzz/purp/depth shading values and an animation value from frame,
        /// then makes one call to the particle sprite sheet.
        /// </summary>
        public override void Draw(Particle p, float brite)
        {
            var frame = p.frame;
            // Mirrors frame around 0.5, so the draw value rises to 0.5 and falls back: p.frame 0.8
            // gives 0.2, while 0.3 stays 0.3. Kinds that need the raw value read p.frame instead.
            if (p.frame > 0.5f)
                frame = 1 - p.frame;

            Vector2 screenLoc;
            float fuzz, purp, depth, wide, hi;

            // The base scale is the depth factor from ScrollManager.cannedDepth[0]. Per-kind code
            // multiplies into it, and wide and hi are applied last, at the draw call.
            Vector2 scale = ScrollManager.cannedDepth[0] * new Vector2(1.0f, 1.0f);
            // Other kinds return here while frame is 1 or more, which covers the default 1.0–1.1
            // start and the directional hints' 1–1.5 start.
            if(p.aux!=AUX_MESSIAH_GRAPPLE_WISP)
                if (p.frame >= 1.0f)
                    return;

            screenLoc = ScrollManager.GetScreenLoc(p.loc);
            fuzz = 0.0f;
            purp = 0.0f;
            depth = 1.0f;
            wide = 1.0f;
            hi = 1.0f;
            switch (p.aux)
            {
                case AUX_MESSIAH_GRAPPLE_WISP:
                    fuzz = 0.1f;
                    purp = 1;
                    depth = 1f;
                    frame = p.frame;
                    wide = p.size* 2;
                    hi = p.size;
                    // hi grows as frame drops below 1.5: frame 1.5 gives hi equal to size, and
                    // frame 1.0 gives size + 0.25. The width is twice the size, and the raw frame
                    // is passed on.
                    hi += (1.5f - p.frame) *0.5f;
                    break;
                case AUX_MESSIAH_GRAPPLEHIT:
                    fuzz = 0.75f;
                    purp = 1;
                    depth = 1f;
                    frame = p.frame;
                    wide = p.size;
                    hi = p.size;
                    break;
                case AUX_MAGE_CLUE_LINE:
                    fuzz = 0.2f;
                    purp = 0.3f;
                    depth = 1f;
                    scale *= p.size;
                    // Scale follows the particle size, and a hi of 10 stretches it into a tall
                    // streak. The mirrored frame is doubled, so its peak at p.frame 0.5 reaches 1.
                    hi = 10f;
                    frame = p.frame;
                    if (p.frame > 0.5f)
                        frame = 1 - p.frame;
                    frame *= 2;
                    break;
                case AUX_MAGE_CLUE:
                    fuzz = 0.45f;
                    purp = 1;
                    depth = 1f;
                    scale *= p.size;
                    frame = p.frame;
                    if (p.frame > 0.5f)
                        frame = 1 - p.frame;
                    break;
                case AUX_MAGE_CLUE_MOTE:
                    fuzz = 0.5f;
                    purp = 0.7f;
                    depth = 1f;
                    frame = p.frame;
                    if (p.frame > 0.5f)
                        frame = 1 - p.frame;
                    // Size is smallest at the mirrored peak: a mirrored frame of 0 gives a factor
                    // of 0.07, and the peak of 0.5 gives 0.02. The value passed on is four times
                    // the mirrored frame, peaking at 2.
                    scale *= (0.7f - frame)*0.1f;
                    frame *= 4;
                    break;
                case AUX_HAZEEYE:
                    fuzz = 1f;
                    purp = 0f;
                    depth = 1f;
                    frame = p.frame;
                    // Raw frame doubled, so the 0.5 set in Init draws as 1. The umbra eye below
                    // starts at 0.25 and multiplies by 4 to reach the same value.
                    frame = p.frame*2;
                    scale *= p.size;
                    break;
                case AUX_UMBRAEYE:
                    fuzz = 1f;
                    purp = 0f;
                    depth = 1f;
                    frame  = p.frame*4;
                    scale *= p.size;
                    break;
                case AUX_HAZEWRAITH:
                    fuzz = 1f;
                    purp = 0f;
                    depth = 0f;
                    frame =p.frame;
                    // Mirrors around 0.25 instead of 0.5, matching the 0.5 start from Init:
                    // p.frame 0.4 gives 0.1, and 0.15 after the 1.5 factor.
                    if (p.frame > 0.25f)  frame =0.5f-p.frame;
                    frame*=1.5f;
                    scale *= p.size*2;
                    break;
                case AUX_NORMAL:
                    // Stretch from the raw frame: X = 0.5 + frame/2 and Y = 1 + (1 − frame), both
                    // times size + (1 − frame)·0.1. At p.frame 0.5 and size 1 this is (0.75, 1.5)
                    // × 1.05.
                    scale *= new Vector2(0.5f + p.frame*0.5f, 1f + (1 - p.frame))*(p.size + (1 - p.frame)*0.1f);
                    frame *= 2;
                    break;
                case AUX_GLOW:
                    // Scale grows a little as frame drops, because (1 − frame)·0.1 is added to
                    // size; frame 0.5 adds 0.05.
                    scale *= p.size + (1 - p.frame)*0.1f;
                    break;
                case AUX_REFRACT:
                    // Same stretch as the normal kind, but drawn with depth 0 and purp 1.
                    scale *= new Vector2(0.5f + p.frame*0.5f, 1f + (1 - p.frame))*(p.size + (1 - p.frame)*0.1f);
                    frame *= 2;
                    depth = 0;
                    purp = 1;
                    break;
                case AUX_SMOKE:
                    scale *= p.size + (1 - p.frame)*0.1f;
                    fuzz = 1f;
                    purp = 0;
                    depth = 0;
                    frame *= 2;
                    break;
                case AUX_WARP:
                    scale *= p.size + (1 - p.frame)*0.1f;
                    fuzz = 1;
                    purp = 0;
                    depth = 0f;
                    frame *= 1.2f;
                    break;
                case AUX_DEAD_DRIP:
                    // Width stays at size while height grows by up to three times as frame goes
                    // from 1 to 0; p.frame 0.5 gives a height of size × 2.
                    scale *= new Vector2(p.size, p.size*(1f + (1 - p.frame)*2));
                    fuzz = 1;
                    purp = 0;
                    depth = 0f;
                    frame *= 2;
                    break;
                case AUX_MEGA_HINT:
                    fuzz = 1;
                    purp = 0;
                    depth = 0f;
                    frame *= 1.5f;
                    // Both mega hints triple the width. The plain one uses fuzz 1 and depth 0, and
                    // the alt one uses purp 1 and depth 1.
                    scale.X *= 3;
                    break;
                case AUX_MEGA_HINT_ALT:
                    fuzz = 0;
                    purp = 1;
                    depth = 1f;
                    frame *= 2;
                    scale.X *= 3;
                    break;
                case AUX_DIRECTIONAL_HINT:
                    fuzz = 1;
                    purp = 0.3f;
                    depth = 0f;
                    // Wide, flat shape of 2 by 0.75 for both directional hints. Only the shading
                    // and the frame factor differ between them.
                    scale *= new Vector2(2, 0.75f);
                    frame *= 0.9f;
                    break;
                case AUX_DIRECTIONAL_HINT_ALT:
                    fuzz = 0;
                    purp = 0.3f;
                    depth = 1f;
                    scale *= new Vector2(2, 0.75f);
                    frame *= 1.25f;
                    break;
            }


            // Single draw from the sheet at ParticleManager.spritesTexIdx, using cell p.flags, the
            // scale times (wide, hi), the current rotation, the three shading values and the
            // computed frame. wide and hi stay 1 except for the grapple kinds and the clue line's
            // hi.
            Textures.tex[ParticleManager.spritesTexIdx].
                Draw(screenLoc, p.flags, scale * new Vector2(wide, hi),p.rotation, fuzz, purp, depth,
                     frame,0.65005004f);


        }

    }
}
