/*
 * Drives pickup, door, checkpoint, restore, tarcloth and parry effects selected by aux. Init sets
 * shared defaults (frame 0.5, a random cell, spin and a small size) and then overrides them per
 * kind. Update runs the base update and the spin, then per-kind damping, drift or growth, and
 * checkpoint bits spawn eye particles. Draw derives an animation value and a fat/tall/size scale,
 * applies per-kind shading, then the owner override and then the arena override, and finishes with
 * one sprite draw. The parry flash and power-up make extra draws, and the tarcloth colour travels
 * from the flags argument into p.face.
 */
using Common;
using ProjectMage.gamestate;
using ProjectMage.texturesheet;

namespace ProjectMage.particles.particles.debris
{
    public class XPWisp : BaseParticle
    {
        public const int
            AUX_BASIC = 0,
            AUX_REFRACT = 1,
            AUX_GLOW_RAY = 2,
            AUX_PICKUP_GLOW = 3,
            AUX_MAGE_DOOR = 4,
            AUX_POWER_UP = 5,
            AUX_POWER_GLINT = 6,
            AUX_RESTORE=7,
            AUX_RESTORE_REFRACT= 8,
            AUX_CHECKPOINT = 9,
            AUX_CHECKPOINT_BIT = 10,
            AUX_CHECKPOINT_EYE = 11,
            AUX_LIL_CHECKPOINT = 12,
            AUX_LIL_CHECKPOINT_BIT = 13,
            AUX_LIL_CHECKPOINT_GLOW = 14,
            AUX_FIRE_DOOR = 15,
            AUX_SKY_DOOR = 16,
            AUX_TARCLOTH_GLOW = 17,
            AUX_TARCLOTH_BIT = 18,
            AUX_ARENA_CHECKPOINT = 19,
            AUX_ARENA_CHECKPOINT_BIT = 20,
            AUX_ARENA_CHECKPOINT_EYE = 21,
            AUX_LIL_ARENA_CHECKPOINT = 22,
            AUX_LIL_ARENA_CHECKPOINT_BIT = 23,
            AUX_LIL_ARENA_CHECKPOINT_GLOW = 24,
            AUX_PARRY_FLASH = 25,
            AUX_PARRY_FLASH_BITS = 26,
            AUX_CHECKPOINT_FLAME = 27;
        public const int CONSUMABLE_FIRE_KEY = 193, CONSUMABLE_SKY_KEY = 194;
        /// <summary>
        /// Tarcloth colours, passed in flags and kept in face.
        /// </summary>
        public const int COLOR_BLUE = 0, COLOR_FIRE_CHECKPOINT = 1, COLOR_MONO_GREEN = 2, COLOR_PARASITE = 3, COLOR_BONE_WHITE = 4;



        /// <summary>
        /// The defaults apply to every kind, including kinds with no case below such as basic,
        /// refract and glow ray; this method does not set rotation for those kinds. base.Init still
        /// receives the caller's original arguments.
        /// </summary>
        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size,
                                   float rotation, int flags, int aux, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.frame = 0.5f;
            p.flags = hv.GetRandomInt(9, 16);
            p.rDir = hv.GetRandomFloat(-1.0f, 1.0f);
            p.size = hv.GetRandomFloat(0.3f, 0.4f);
            p.aux = aux;
            p.owner = owner;
            switch (p.aux)
            {
                case AUX_CHECKPOINT_FLAME:
                    p.frame = hv.GetRandomFloat(0.35f, 0.50f);
                    p.rotation = hv.GetRandomFloat(-1.0f, 1.0f);
                    p.size = hv.GetRandomFloat(0.5f, 0.7f);
                    // The flame starts at frame 0.35–0.5 with a random tilt of up to ±1. Update
                    // lowers its vertical speed by 5 per 1/30 step.
                    p.flags = hv.GetRandomIntIncl(150, 153);
                    p.rDir = hv.GetRandomFloat(-1.0f, 1.0f);
                    break;
                case AUX_PARRY_FLASH:
                    p.frame = 0.15f;
                    break;
                case AUX_CHECKPOINT:
                case AUX_ARENA_CHECKPOINT:
                    p.flags =hv.GetRandomIntIncl(9, 16);
                    // Checkpoint rays point along the trajectory and start at frame 1.0–1.2.
                    p.rotation = Trig.GetAngle(traj, Vector2.Zero);
                    p.frame = hv.GetRandomFloat(1.0f, 1.2f);
                    p.size = hv.GetRandomFloat(0.9f, 1.0f);
                    break;
                case AUX_CHECKPOINT_BIT:
                case AUX_ARENA_CHECKPOINT_BIT:
                    p.flags = 0;
                    p.rotation = Trig.GetAngle(traj, Vector2.Zero);
                    p.frame = hv.GetRandomFloat(0.5f, 0.6f);
                    break;
                case AUX_CHECKPOINT_EYE:
                case AUX_ARENA_CHECKPOINT_EYE:
                    // The eye starts at frame 3. Its 0.5–2.5 size is not the drawn size, since
                    // Draw fixes that at 0.5; instead Draw uses it as the frame at which the eye
                    // blinks.
                    p.flags = hv.GetRandomIntIncl(139, 141);
                    p.rotation = hv.GetRandomFloat(-1.0f, 1.0f)*0.6f;
                    p.frame = 3.0f;
                    p.size =hv.GetRandomFloat(0.5f,2.5f);
                    break;
                case AUX_MAGE_DOOR:
                case AUX_PICKUP_GLOW:
                    p.frame = hv.GetRandomFloat(0.7f, 1.2f);
                    p.rDir = hv.GetRandomFloat(-2.0f, 2.0f);
                    p.size = hv.GetRandomFloat(0.7f,1f);
                    break;
                case AUX_FIRE_DOOR:
                    p.flags = hv.GetRandomIntIncl(150, 153);
                    p.frame = hv.GetRandomFloat(0.7f, 1.2f);
                    p.rDir = hv.GetRandomFloat(-2.0f, 2.0f);
                    p.size = hv.GetRandomFloat(0.7f, 1f);
                    p.rotation = Trig.GetAngle(traj, Vector2.Zero);
                        break;
                case AUX_SKY_DOOR:
                    p.flags = hv.GetRandomInt(9, 16);
                    p.frame = hv.GetRandomFloat(0.7f, 1.2f);
                    p.rDir = hv.GetRandomFloat(-2.0f, 2.0f);
                    p.size = hv.GetRandomFloat(0.7f,1f);
                    break;
                case AUX_POWER_UP:
                    p.flags = hv.GetRandomInt(9, 16);
                    p.rDir = hv.GetRandomFloat(-100f,100f);
                    p.size = hv.GetRandomFloat(0.1f,0.2f);
                    p.frame = hv.GetRandomFloat(1.0f, 1.5f);
                    p.rotation = hv.GetRandomFloat(0, MathHelper.TwoPi);
                    break;
                case AUX_POWER_GLINT:
                    p.frame = 1;
                    p.rotation = 0;
                    p.size = 1;
                    p.flags = 0; 
                    p.rDir = 0;
                    break;
                case AUX_RESTORE:
                case AUX_RESTORE_REFRACT:
                    p.size = hv.GetRandomFloat(1.0f, 1.5f);
                    p.frame = hv.GetRandomFloat(0.6f, 0.8f);
                    break;
                case AUX_LIL_CHECKPOINT:
                case AUX_LIL_ARENA_CHECKPOINT:
                    // Little checkpoint kinds take the caller's rotation. The core starts at frame
                    // 0.5, where Draw's (0.5 − frame)·3 scale is zero.
                    p.flags =  hv.GetRandomIntIncl(94, 95);
                    p.rotation = rotation;
                    p.frame = 0.5f;
                    p.size = 1.0f;
                    break;
                case AUX_LIL_CHECKPOINT_BIT:
                case AUX_LIL_ARENA_CHECKPOINT_BIT:
                    p.flags = hv.GetRandomIntIncl(120,123);
                    p.rotation = rotation;
                    p.frame = 0.5f;
                    p.size = 2.0f;
                    break;
                case AUX_LIL_CHECKPOINT_GLOW:
                case AUX_LIL_ARENA_CHECKPOINT_GLOW:
                    p.flags = 0;
                    p.size = 1.0f;
                    p.frame = 1f;
                    p.rotation = 0.0f;
                    break;
                case AUX_TARCLOTH_BIT:
                    p.flags =  hv.GetRandomIntIncl(120, 123);
                    p.size = hv.GetRandomFloat(0.25f, 0.5f);
                    p.frame = hv.GetRandomFloat(0.5f, 1.0f);
                    p.rotation = rotation;
                    p.face = flags; // color
                    break;
                case AUX_TARCLOTH_GLOW:
                    p.flags = hv.GetRandomInt(9, 16);
                    // A flags value equal to AUX_LIL_ARENA_CHECKPOINT_GLOW (24) switches the glow
                    // to cells 150–153.
                    if(flags == AUX_LIL_ARENA_CHECKPOINT_GLOW)
                        p.flags = hv.GetRandomInt(150, 153);
                    p.size = 1.0f;
                    p.frame = hv.GetRandomFloat(0.25f, 0.45f);
                    p.rotation = rotation;
                    p.face = flags; // color
                    p.rDir = hv.GetRandomFloat(-2.0f, 2.0f);
                    break;
            }

            base.Init(p, loc, traj, size, rotation, flags, aux, owner);

        }

        public override void Update(Particle p, float frameTime)
        {
            // Spin is applied only while the particle still exists. The per-kind effects use the
            // oldFrame comparison to act once per 1/30 step of frame.
            var oldFrame = p.frame;
            base.Update(p, frameTime);
            if (!p.exists)
                return;
            p.rotation += p.rDir * frameTime;
            switch (p.aux)
            {
                case AUX_CHECKPOINT_FLAME:
                    // Each 1/30 step of frame subtracts 5 from the vertical speed. Spin is applied
                    // a second time, so flames turn at 2 × rDir.
                    if ((int)(oldFrame * 30) != (int)(p.frame * 30)) p.traj.Y -= 5f;
                    p.rotation += p.rDir * frameTime;
                    break;
                case AUX_TARCLOTH_GLOW:
                    // Tarcloth glows and bits keep 75% of their speed per 1/30 step.
                    if ((int)(oldFrame * 30) != (int)(p.frame * 30))
                        p.traj *= 0.75f;
                    break;
                case AUX_TARCLOTH_BIT:
                    if ((int)(oldFrame * 30) != (int)(p.frame * 30))
                        p.traj *= 0.75f;
                    break;
                case AUX_LIL_CHECKPOINT_BIT:
                    // Only the non-arena little bit is damped; the arena bit has no case here and
                    // keeps its speed.
                    if ((int)(oldFrame * 30) != (int)(p.frame * 30))
                        p.traj *= 0.85f;
                    break;
                case AUX_CHECKPOINT:
                case AUX_ARENA_CHECKPOINT:
                    if ((int)(oldFrame * 30) != (int)(p.frame * 30))
                        p.traj *= 0.85f;
                    break;
                case AUX_CHECKPOINT_BIT:
                case AUX_ARENA_CHECKPOINT_BIT:
                    // Checkpoint bits keep 60% of their speed per 1/30 step.
                    if ((int)(oldFrame * 30) != (int)(p.frame * 30))
                        p.traj *= 0.6f;
                    // need particles to fill
                    if (p.frame < 0.25f)
                    {
                        // The integer part of frame×5 changes only where frame crosses a multiple
                        // of 0.2, so below 0.25 a spawn happens on a step across 0.2 (or below
                        // −0.2). Each spawn is an additive type 61 particle placed from a
                        // GetRandomVec2 offset in -1..1 per axis scaled by 100, with this
                        // trajectory scaled by 0–3 and the eye code that matches arena or plain.
                        if ((int)(oldFrame * 5) != (int)(p.frame * 5))
                            ParticleManager.AddAdditiveParticle(61, p.loc + hv.GetRandomVec2(-1f, 1f, -1f, 1f) * 100,
                                                                p.traj *
                                                                hv.GetRandomFloat(0.0f, 3.0f), 1f, 0,
                                                                p.flags, 
                                                                p.aux == AUX_ARENA_CHECKPOINT_BIT?
                                                                AUX_ARENA_CHECKPOINT_EYE:AUX_CHECKPOINT_EYE,
                                                                p.owner);
                    }
                    break;
                case AUX_CHECKPOINT_EYE:
                case AUX_ARENA_CHECKPOINT_EYE:
                    if ((int)(oldFrame * 30) != (int)(p.frame * 30))
                    {
                        // Eye drift decays by 5% and its spin by 10% per 1/30 step.
                        p.traj *= 0.95f;
                        p.rDir *= 0.9f;
                    }
                    break;
                case AUX_PICKUP_GLOW:
                case AUX_FIRE_DOOR:
                case AUX_SKY_DOOR:
                case AUX_MAGE_DOOR:
                    if ((int)(oldFrame * 30) != (int)(p.frame * 30))
                        p.traj *= 0.5f;
                    // Door and pickup glows halve their speed per 1/30 step and gain 900 units per
                    // second of acceleration toward negative Y.
                    p.traj.Y -= frameTime * 900f;
                    break;
                case AUX_POWER_UP:
                    // Spin decays to 80% per step while size grows by |rDir|·frameTime·0.1. For
                    // example, rDir 50 over a 0.016 step adds 0.08, so growth slows as the spin
                    // dies.
                    if ((int)(oldFrame * 30) != (int)(p.frame * 30)) p.rDir *= 0.8f;
                    p.size += (p.rDir > 0 ? p.rDir : -p.rDir)*frameTime*0.1f;
                    break;
                case AUX_RESTORE:
                case AUX_RESTORE_REFRACT:
                    // Restore kinds keep 55% of their speed per 1/30 step.
                    if ((int)(oldFrame * 30) != (int)(p.frame * 30))
                        p.traj *= 0.55f;
                    break;
            }

        }


        public override void Draw(Particle p, float brite)
        {
            var frame = p.frame;
            // Mirrors frame around 0.25 as the default, so 0.4 gives 0.1 and the default start of
            // 0.5 gives 0. Most kinds then replace this value using p.frame.
            if (frame > 0.25f)
                frame = 0.5f - frame;

            float fuzz = 0.5f;
            float purp = 0.6f;
            float deep = 1;
            float fat = 1;
            float tall = 1;
            float size=p.size;
            switch(p.aux)
            {
                case AUX_PARRY_FLASH:
                    frame *= 10;
                    // Draws a cross from two bars, 1 × 0.2 and 0.2 × 1, scaled by p.frame and
                    // turned by p.frame·10, with cell 0 and a frame value of 1. It then returns,
                    // so the owner override, the arena override and the final draw are skipped.
                    Textures.tex[ParticleManager.spritesTexIdx].
                             Draw(ScrollManager.GetScreenLoc(p.loc), 0, ScrollManager.cannedDepth[0]*new Vector2(1,0.2f)*p.frame,
                                  p.frame*10, fuzz,purp*0.95f,deep*0.95f, 1, 0.65005004f);
                    Textures.tex[ParticleManager.spritesTexIdx].
                             Draw(ScrollManager.GetScreenLoc(p.loc), 0, ScrollManager.cannedDepth[0]*new Vector2(0.2f,1)*p.frame,
                                  p.frame*10, fuzz,purp*0.95f,deep*0.95f, 1, 0.65005004f);
                    return;
                case AUX_TARCLOTH_GLOW:
                case AUX_TARCLOTH_BIT:
                    // The colour code in p.face picks the shading. An unlisted code keeps the
                    // defaults of 0.5, 0.6 and 1.
                    switch (p.face)
                    {
                        case COLOR_BLUE:
                            fuzz = 1.0f;
                            purp = .8f;
                            deep = 0.3f;
                            break;
                            case COLOR_FIRE_CHECKPOINT:
                            fuzz = 0.8f;
                            purp = 0.9f;
                            deep = 1.0f;
                            break;
                        case COLOR_MONO_GREEN:
                            fuzz = 0.3f;
                            purp = 1.0f;
                            deep = 0.3f;
                            fat = 1.5f;
                            break;
                        case COLOR_PARASITE:
                            fuzz = 1.0f;
                            purp = 1.0f;
                            deep = 0.3f;
                            if(p.aux==AUX_TARCLOTH_GLOW)
                            {
                                // The parasite glow picks a new cell from 49–51 on every draw,
                                // changing p.flags itself, and halves the width.
                                p.flags = hv.GetRandomInt(49, 51);
                                fat = 0.5f;
                            }
                            break;
                        case COLOR_BONE_WHITE:
                            if (p.aux == AUX_TARCLOTH_BIT)
                            {
                                fuzz = 1.0f;
                                purp = 0.1f;
                                deep = 1.0f;
                            }
                            else
                            {
                                fuzz = 0.25f;
                                purp = 0.5f;
                                deep = 0.25f;
                            }
                            break;
                    }
                     // Both tarcloth kinds use five times the raw frame, so 0.3 gives 1.5.
                     frame = p.frame*5;
                    
                    break;
                case AUX_LIL_CHECKPOINT_GLOW:
                case AUX_LIL_ARENA_CHECKPOINT_GLOW:
                    // Fades in and out around 0.9: p.frame 1 gives 0, 0.95 gives 0.5, 0.9 gives 1
                    // from both branches, and 0.45 gives 0.5. The value is then halved, and size
                    // grows by (1 − frame)·2.
                    if (p.frame > 0.9f)
                        frame = (1 - p.frame)*10;
                    else
                        frame = p.frame/0.9f;
                    size += (1 - p.frame)*2;
                    frame *=0.5f;
                    break;
                case AUX_LIL_CHECKPOINT:    
                case AUX_LIL_ARENA_CHECKPOINT:
                      frame = p.frame*1;
                      deep = 1;
                      fuzz =0;
                      purp = 1f;
                      // Width and height are (0.5 − frame)·3, which is 0 at the starting 0.5 and
                      // 0.6 at frame 0.3. Above 0.5 they turn negative.
                      fat =  (0.5f-p.frame)*3;
                      tall = (0.5f-p.frame)*3;
                    break;
                case AUX_LIL_CHECKPOINT_BIT:
                case AUX_LIL_ARENA_CHECKPOINT_BIT:
                    tall = 0.1f;
                    // A flat bar 0.1 high whose width is 0.1 + frame.
                    fat =0.1f + p.frame;
                    deep = .1f;
                    purp = 1;
                    fuzz =0;
                    frame = p.frame*2;
                    break;
                case AUX_CHECKPOINT:
                case AUX_ARENA_CHECKPOINT:
                    // The checkpoint frame ends up as p.frame × 5, so 1.1 gives 5.5.
                    frame = p.frame*0.5f;
                    frame *= 10f;
                    break;
                case AUX_CHECKPOINT_BIT:
                case AUX_ARENA_CHECKPOINT_BIT:
                    frame *=10f;
                    // Bar length follows speed: a trajectory of length 500 gives a width of 0.5,
                    // so the bits shorten as Update damps them.
                    fat = p.traj.Length()*0.001f;
                    tall = 0.1f;
                    frame =p.frame*2;
                    break;
                case AUX_CHECKPOINT_EYE:
                case AUX_ARENA_CHECKPOINT_EYE:
                    frame = p.frame;
                    size = 0.5f;
                    // Above 2.5 the value is (3 − frame)·2, which gives 0 at 3, 0.5 at 2.75 and 1
                    // at 2.5.
                    if(p.frame > 2.5f)
                        frame = (3 - p.frame)*2;
                    // Blink window between p.size and p.size + 0.2, where height scales by ten
                    // times the distance from the midpoint. With size 1.0, frame 1.05 gives 0.5,
                    // frame 1.1 closes the eye to 0, and frame 1.19 reopens it to 0.9.
                    if(p.frame< (p.size + 0.2f) && p.frame> p.size)
                    {
                        if(p.frame>(p.size+0.1f))
                            tall*=(p.frame - (p.size+0.1f))*10f;
                        else
                         tall*=((p.size+0.1f) - p.frame)*10f;
                    }
                    break;
                case AUX_RESTORE:
                    frame = p.frame*2;
                    // Width grows above frame 0.5, so 0.8 gives a fat of 1.6.
                    if(p.frame>0.5f)
                        fat+=(p.frame-0.5f)*2;
                    break;
                case AUX_RESTORE_REFRACT:
                    fuzz = 0.1f;
                    purp = 0.1f;
                    deep = 1f;
                    frame = p.frame*2;
                    if (p.frame > 0.5f)
                        fat += (p.frame - 0.5f) * 2;
                    break;
                case AUX_REFRACT:
                    fuzz = 0.5f;
                    purp = 1.0f;
                    deep = 0.25f;
                    frame *= 3;
                    break;
                case AUX_GLOW_RAY:
                    // The glow ray resets p.rotation and p.flags on each draw and uses a thin 0.1
                    // width.
                    p.rotation = 0;
                    p.flags = 0;
                    fat = 0.1f;
                    frame *= 2;
                    break;
                case AUX_PICKUP_GLOW:
                case AUX_MAGE_DOOR:
                    frame = p.frame;
                    break;
            }

            // Particles owned by index 1 − mainPlayerIdx get the muted shading below. Refract,
            // power-up and the restore kinds keep their own shading.
            if (p.owner == 1 - GameSessionMgr.gameSession.mainPlayerIdx)
            {
                switch(p.aux)
                {
                    case AUX_REFRACT:
                    case AUX_POWER_UP:
                    case AUX_RESTORE_REFRACT:
                    case AUX_RESTORE:
                        break;
                    default:
                        fuzz = .7f;
                        purp = 0.5f;
                        deep = 0.3f;
                        break;
                }
            }
            // Runs after the owner check, so arena kinds draw with 1, 1 and 0.4 whatever the
            // owner.
            switch (p.aux)
            {
                case AUX_ARENA_CHECKPOINT:
                case AUX_ARENA_CHECKPOINT_EYE:
                case AUX_ARENA_CHECKPOINT_BIT:
                case AUX_LIL_ARENA_CHECKPOINT:
                case AUX_LIL_ARENA_CHECKPOINT_BIT:
                case AUX_LIL_ARENA_CHECKPOINT_GLOW:
                    fuzz = 1;
                    purp = 1;
                    deep = 0.4f;
                    break;
            }

            // The local flags is passed to GetScreenLoc, not to the sprite. It stays 0 for every
            // kind except the eyes.
            int flags = 0;
            switch (p.aux)
            {
                case AUX_CHECKPOINT_FLAME:
                    purp = 0.4f;
                    deep = 1f;
                    fuzz = 0.3f;
                    // The flame uses twelve times the raw frame, so 0.4 gives 4.8.
                    frame = p.frame*12;
                    break;
                case AUX_ARENA_CHECKPOINT_EYE:
                case AUX_CHECKPOINT_EYE:
                    // Derives a value of 1–4 from rotation. For example, rotation 0.25 gives
                    // (int)102.5 = 102, and 102 % 4 = 2, so flags is 3. A rotation below −10 gives
                    // a negative remainder that no case matches, which leaves flags at 0.
                    int haveABreak = (int)((p.rotation+10)*10) % 4;
                    switch(haveABreak)
                    {
                        case 0:
                            flags = 1;
                            break;
                        case 1:
                            flags = 2;
                            break;
                        case 2:
                            flags =3;
                            break;
                        case 3:
                            flags = 4;
                            break;
                    }
                    break;
                case AUX_MAGE_DOOR:
                    deep = 0.2f;
                    fuzz = 0.2f;
                    purp = 1;
                    break;
                case AUX_FIRE_DOOR:
                    frame = p.frame*2;
                    fuzz = 1f;
                    deep = 0.6f;
                    purp = 0.8f;
                    break;
                case AUX_SKY_DOOR:
                    fuzz = 0.7f;
                    deep = 1.0f;
                    purp = 0.8f;
                    frame = p.frame*1;
                    break;
                case AUX_POWER_UP:
                    frame = p.frame;
                    purp = 0.3f;
                    deep = 1;
                    fuzz = 0.2f;
                    // An underlay is drawn first at the current scale, with half the purp, a
                    // quarter of the depth and frame × 0.35. The main draw then doubles width and
                    // height and halves frame.
                    Textures.tex[ParticleManager.spritesTexIdx].
                        Draw(ScrollManager.GetScreenLoc(p.loc), 0,
                        ScrollManager.cannedDepth[0]*
                        new Vector2(fat, tall)*p.size ,p.rotation, fuzz,purp*0.5f,deep*0.25f,
                        frame*0.35f, 0.65005004f);
                    fat*=2;
                    tall*=2;
                    frame*=.5f;
                    break;
                case AUX_POWER_GLINT:
                    fuzz = 0.4f;
                    purp = 0.5f;
                    deep = 1f;
                    fat = 2+(1-p.frame);
                    tall =0.3f;
                    // Ramps up to 1 at frame 0.8 and back to 0 at frame 1, so 0.4 gives 0.5 and
                    // 0.9 gives 0.5. The width is 2 + (1 − frame).
                    if (p.frame > 0.8f)
                        frame = (1 - p.frame) * 5;
                    else
                        frame = p.frame / 0.8f;
                    break;
            }

            // The final draw uses cell p.flags and a scale of cannedDepth[0] × (fat, tall) × size,
            // where size is p.size unless a case changed the local copy.
            Textures.tex[ParticleManager.spritesTexIdx].
                    Draw(ScrollManager.GetScreenLoc(p.loc, flags), p.flags,
                         ScrollManager.cannedDepth[0] * new Vector2(fat, tall)*
                         size, p.rotation,
                         fuzz, purp, deep,frame,
                         0.65005004f);

        }
    }
}
