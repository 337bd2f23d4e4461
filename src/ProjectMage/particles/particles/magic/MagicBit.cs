/*
 * Short-lived magic debris particles whose look and motion depend on the element stored in aux.
 * Init picks a sprite index into flags, a starting frame and a spin rate for each element, and for
 * the fire, air, poison and light kinds turns the incoming trajectory into a heading in rotation
 * and zeroes traj. Update spins the particle, runs base.Update, and then, while the particle still
 * exists, rebuilds or damps traj from that heading or from a per-element pull on Y. Draw picks
 * scale, tint and alpha for each element before base.Draw. GetList sends elementless bits to the
 * normal list and all others to the additive one.
 */
using System;

using ProjectMage.gamestate;
using ProjectMage.character;
using ProjectMage.player;
using ProjectMage.texturesheet;

using Common;

namespace ProjectMage.particles.particles.magic
{
    public class MagicBit : BaseParticle
    {
        /// <summary>
        /// frame and rDir get defaults first, so an element without a case keeps a full frame and
        /// no spin; each case then overrides the sprite (flags), frame and spin.
        /// </summary>
        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int aux, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.rotation = rotation;
            p.aux = aux;
            p.frame = 1f;
            p.rDir = 0f;

            switch (p.aux)
            {
                case Magic.ELEM_DAWNLIGHT:
                    p.frame = 1f;
                    break;
                case Magic.ELEM_WATER:
                    p.flags = Sprites.SPRITE_WATER_BLOB_1;
                    p.frame = hv.GetRandomFloat(0.9f, 1f);
                    p.rDir = hv.GetRandomFloat(-3f, 3f);
                    break;
                case Magic.ELEM_ICE:
                    p.flags = hv.GetRandomIntIncl(Sprites.SPRITE_ICE_1, Sprites.SPRITE_ICE_3);
                    p.frame = hv.GetRandomFloat(0.9f, 1f);
                    p.rDir = hv.GetRandomFloat(-3f, 3f);
                    break;
                case Magic.ELEM_FIRE:
                case Magic.ELEM_RED_FIRE:
                    p.flags = hv.GetRandomInt(Sprites.SPRITE_FLAME_1, Sprites.SPRITE_SPARK_1);
                    p.frame = hv.GetRandomFloat(0.1f, 0.5f);
                    p.rDir = hv.GetRandomFloat(-1f, 1f)*1f;
                    // The heading is taken from the launch trajectory before traj is zeroed.
                    // Update rebuilds traj from this angle, so only the direction of the launch
                    // survives, not its speed.
                    p.rotation = Trig.GetAngle(p.traj, new Vector2());
                    p.traj = new Vector2();
                    // size is rerolled from 0 to 2 and doubles as speed, because Update moves the
                    // bit at size*900 along its heading: a roll of 1.5 gives 1350, and 0 leaves it
                    // in place.
                    p.size = hv.GetRandomFloat(0, 2f);
                    break;
                case Magic.ELEM_AIR:
                case Magic.ELEM_POISON:
                    p.flags = hv.GetRandomInt(Sprites.SPRITE_BOULDER_BIT_1, Sprites.SPRITE_BOULDER_BIT_4);
                    p.frame = hv.GetRandomFloat(0.1f, 0.5f);
                    p.rDir = hv.GetRandomFloat(-1f, 1f)*5f;
                    p.rotation = Trig.GetAngle(p.traj, new Vector2());
                    p.traj = new Vector2();
                    p.size = hv.GetRandomFloat(0, 2f);
                    break;
                case Magic.ELEM_LIGHT:
                    p.flags = hv.GetRandomInt(Sprites.SPRITE_BOULDER_BIT_1, Sprites.SPRITE_BOULDER_BIT_4);
                    p.frame = 0.5f; // default to keep constant size
                    p.rDir = hv.GetRandomFloat(-1f, 1f) * 5f;
                    p.rotation = Trig.GetAngle(p.traj, new Vector2());
                    p.traj = new Vector2();
                    // Light keeps the caller's size, so the spawner sets its speed. The jump push
                    // added below is the whole traj only until Update's first 1/30 step re-aims
                    // it.
                    p.size = size;

                    // push beam forward if you're jumping
                    if (owner > -1 && CharMgr.character[owner].state == 2) // jumping
                        p.traj += CharMgr.character[owner].hoverTraj;
                    break;
                default:
                    break;
            }
            p.owner = owner;

            base.Init(p, loc, traj, size, rotation, flags, aux, owner);
        }

        public override void Update(Particle p, float frameTime)
        {
            // lastFrame lets the checks after base.Update see frame crossing a step:
            // (int)(frame*30) changes once per 1/30, e.g. 0.534 gives 16 and 0.532 gives 15.
            float lastFrame = p.frame;

            p.rotation += p.rDir * frameTime;

            

            base.Update(p, frameTime);

            // The element behaviour below is skipped once base.Update has removed the particle.
            if (p.exists)
            {
                switch (p.aux)
                {

                    case Magic.ELEM_DRAGON:
                    case Magic.ELEM_DAWNLIGHT:
                        break;
                    case Magic.ELEM_WATER:
                        // The 20% damping is tied to 1/30 steps of frame rather than to each call,
                        // so it does not depend on how often Update runs.
                        if ((int)(p.frame * 30f) != (int)(lastFrame * 30f))
                        {
                            p.traj *= 0.8f;
                        }
                        // Water is pulled toward -Y, opposite to the +Y pull that ice gets below.
                        p.traj.Y -= 800f * frameTime;
                        
                            break;
                    case Magic.ELEM_ICE:
                        if ((int)(p.frame * 30f) != (int)(lastFrame * 30f))
                        {
                            p.traj *= 0.8f;
                        }
                        p.traj.Y += 1800f * frameTime;
                       
                        break;
                    case Magic.ELEM_FIRE:
                    case Magic.ELEM_RED_FIRE:
                        // traj is rebuilt on every call from heading and size, so the rDir spin
                        // bends the path into a curve at constant speed.
                        p.traj = new Vector2((float)Math.Cos(p.rotation), (float)Math.Sin(p.rotation)) * p.size * 900f;
                        break;
                    case Magic.ELEM_AIR:
                    case Magic.ELEM_POISON:
                        p.traj = new Vector2((float)Math.Cos(p.rotation), (float)Math.Sin(p.rotation)) * p.size * 900f;
                        break;
                    case Magic.ELEM_LIGHT:
                        // Light rerolls its spin at each 1/10 step but re-aims traj only at each
                        // 1/30 step, so it moves in short straight segments between turns.
                        if ((int)(p.frame * 10f) != (int)(lastFrame * 10f))
                        {
                            p.rDir = hv.GetRandomFloat(-1f, 1f) * 5f;
                        }
                        if ((int)(p.frame * 30f) != (int)(lastFrame * 30f))
                        {
                            p.traj = new Vector2((float)Math.Cos(p.rotation), (float)Math.Sin(p.rotation)) * p.size * 900f;
                        }

                        break;
                    default:
                        break;
                }


            }
        }

        public override void Draw(Particle p, float brite)
        {
            // The screen position and the depth scale of layer 0 are shared by every element case
            // below.
            Vector2 location = ScrollManager.GetScreenLoc(p.loc, 0);
            float cannedDepth = ScrollManager.cannedDepth[0];
            switch (p.aux)
            {
                case Magic.ELEM_DAWNLIGHT:
                    Textures.tex[ParticleManager.spritesTexIdx]
                                   .Draw( location, Sprites.SPRITE_HALF_GLOW,
                                   new Vector2(1f, 1f) * cannedDepth * 1f, p.rotation, 1f, 1f, 1f, p.frame*15f, 0.65005f);
                    break;
                case Magic.ELEM_WATER:
                    Textures.tex[ParticleManager.spritesTexIdx]
                                   .Draw(location, (int)p.flags,
                                   new Vector2(1f, 1f) * cannedDepth * p.size, p.rotation, 1f, 0.6f, 0.6f, p.frame * 15f, 0.65005f);
                    break;
                case Magic.ELEM_FIRE:
                case Magic.ELEM_RED_FIRE:
                    Textures.tex[ParticleManager.spritesTexIdx]
                                   .Draw(location, (int)p.flags,
                                   new Vector2(1f, 0.1f) * cannedDepth * 1f, p.rotation, 1f, 1f, 1f, p.frame*15f, 0.65005f);

                    break;
                case Magic.ELEM_ICE:
                    Textures.tex[ParticleManager.spritesTexIdx]
                                   .Draw(location, (int)p.flags,
                                   new Vector2(1f, 0.1f) * cannedDepth * 1.25f, p.rotation, 1f, 1f, 1f, p.frame*2f, 0.65005f);
                    break;
                case Magic.ELEM_LIGHT:
                    // alpha is frame*15 capped at 1, then cut near frame 0.5: at 0.5 it is 0, at
                    // 0.45 it is 0.5, at 0.4 it is 1. Below about 0.067 the cap no longer applies
                    // and it falls with frame.
                    float alpha = p.frame * 15f;
                    if (alpha > 1)
                        alpha = 1;
                    if (p.frame > 0.4f)
                        alpha *= (0.5f - p.frame)*10f;

                    Textures.tex[ParticleManager.spritesTexIdx]
                                   .Draw(location, (int)p.flags,
                                   new Vector2(1f, 0.1f) * cannedDepth * 2 * p.size, p.rotation, 0.5f, 0.6f, 1f, alpha, 0.65005f);

                    break;
                case Magic.ELEM_AIR:
                case Magic.ELEM_POISON:
                    // Air and poison fade as frame*15 but never exceed half opacity.
                    float fade = p.frame * 15f;
                    if (fade > 0.5f)
                        fade = 0.5f;
                    Textures.tex[ParticleManager.spritesTexIdx]
                                   .Draw(location, (int)p.flags,
                                   new Vector2(0.4f, 0.1f)*cannedDepth*4, p.rotation, 0.1f, 1f, 0.1f, fade, 0.65005f);
                    break;
                default:
                    break;
            }

            // base.Draw runs after every case, and is the only drawing for elements without a case
            // here, such as ELEM_NONE.
            base.Draw(p, brite);


        }

        /// <summary>
        /// Elementless bits go to the normal list. MagicStream's wave step scans that list for its
        /// bits, so the two must stay in step.
        /// </summary>
        public override int GetList(int elem)
        {
            switch (elem)
            {

                case Magic.ELEM_NONE:
                    return ParticleManager.FORE_NORMAL;

                default:
                    break;
            }

            return ParticleManager.FORE_ADD;
        }


    }
}
