/*
 * Map prop effects: portal glows for doors and arenas, and the pieces and dust thrown out when a
 * breakable prop is smashed. PortalGlow runs on a frame clock that falls at 0.6 per unit of
 * frameTime, stays hidden above 1 and fades in and out around 0.5; door glows also spawn a small
 * white dot particle once as they pass 0.9. Smashbit is a physics piece with gravity, ground hits
 * through CharCols.TestCol, bouncing, friction and an impact sound picked by aux, drawn from the
 * smash manager's texture. SmashDust is a tan puff whose vertical speed is damped in its second
 * half.
 */
using Common;
using ProjectMage.texturesheet;
using ProjectMage.gamestate;
using ProjectMage.sfx;
using ProjectMage.character;
using ProjectMage.player;


namespace ProjectMage.particles.particles.map
{
    /// <summary>
    /// Aux picks the door glow, one of two arena tints, or the white dot that door glows emit.
    /// </summary>
    public class PortalGlow : BaseParticle
    {
        public const int AUX_DOOR = 0;
        public const int AUX_ARENA = 1;
        public const int AUX_ARENA_GRAY = 2;
        public const int AUX_DOOR_WHITE_DOT = 3;


        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int aux, int owner)
        {
            // The size argument is replaced by a random 0.6 to 1 for every role except the white
            // dot, which keeps the caller's size.
            p.frame = hv.GetRandomFloat(1f, 1.3f);
            p.loc = loc;
            p.traj = traj;
            p.size = hv.GetRandomFloat(.6f,1f);
            p.rotation = rotation;
            p.flags = hv.GetRandomIntIncl(9, 16);
            p.aux = aux;
            p.owner = owner;
            p.rDir = hv.GetRandomFloat(-.1f, .1f);

            if (p.aux == AUX_ARENA || p.aux == AUX_ARENA_GRAY)
            {
                // Arena glows spin in proportion to horizontal speed: a traj.X of 50 gives 0.1
                // radians per unit of frameTime.
                p.rDir = p.traj.X * .002f;
            }
            if (p.aux == AUX_DOOR_WHITE_DOT)
            {
                // The dot lives 0.2 and uses its own image range of 120 to 123.
                p.frame = .2f;
                p.size = size;
                p.flags = hv.GetRandomIntIncl(120,123);
            }
            base.Init(p, loc, traj, size, rotation, flags, aux, owner);
        }

        public override void Update(Particle p, float frameTime)
        {
            p.rotation += p.rDir * frameTime;
            p.loc += p.traj * frameTime;
            // Every role ages at 0.6 per unit of frameTime. A glow starting at 1.3 lasts about
            // 2.17 and is hidden for its first 0.5.
            float decFactor = .6f;
            switch (p.aux)
            {
                case AUX_DOOR:
                    decFactor = .6f;
                    break;
            }



            float oldFrame = p.frame;
            p.frame -= frameTime * decFactor;
            // Door glows emit one white dot as frame crosses 0.9, and the sign of rotation picks
            // the side. Offset x is 0 to 100 and velocity x is 10 to 80, both flipped to negative
            // when rotation is 0 or less. The y offset and y velocity stay within ±10.
            if (p.aux == AUX_DOOR && oldFrame > .9f && p.frame <= .9f)
            {
                ParticleManager.AddAdditiveParticle(40, p.loc + new Vector2( p.rotation > 0f ? 1f:-1f ,1)* hv.GetRandomVec2(0f, 100f, -10f, 10f), hv.GetRandomVec2(10f, 80f, -10f, 10f)*new Vector2( p.rotation > 0f ? 1:-1,1), hv.GetRandomFloat(.2f, .25f), 0f, p.flags, AUX_DOOR_WHITE_DOT, p.owner);
            }

            if (p.frame <= 0f)
            {
                p.exists = false;
            }
        }



        public override void Draw(Particle p, float brite)
        {

            // Nothing is drawn above frame 1, so the random start of 1 to 1.3 acts as a delay.
            if (p.frame > 1f)
            {
                return;
            }

            Vector2 bLoc = Common.ScrollManager.GetScreenLoc(p.loc, 0);
            float bScale = Common.ScrollManager.cannedDepth[0];
            // Triangle fade peaking at frame 0.5 with alpha 0.5 * 1.15 = 0.575.
            float alpha = p.frame;
            if (p.frame > .5f)
            {
                alpha = 1f- p.frame;
            }
            alpha *= 1.15f;
            float colorFactor = .9f;

            switch (p.aux)
            {
                case AUX_DOOR_WHITE_DOT:
                    // The dot has its own fade over 0.2. Alpha rises from 0 at frame 0.2 to 0.1 at
                    // frame 0.1, then falls with frame, and the factor of 10 makes its peak 1.
                    if (p.frame > .1f)
                    {
                        alpha = .2f - p.frame;
                    }
                    else
                    {
                        alpha = p.frame;
                    }
                    alpha *= 10f;
                    Textures.tex[ParticleManager.spritesTexIdx].Draw(bLoc, p.flags, new Vector2(p.size, p.size) * bScale, p.rotation, 1f, 1f, 1f, alpha);
                    break;
                case AUX_DOOR:
                    colorFactor = .4f;
                    // The door glow is two layers at the same spot. A black image 0 at 1.5 times
                    // the width sits under a 0.4 gray layer whose width grows from 2 to 2.5 times
                    // size as frame falls from 1 to 0.
                    Textures.tex[ParticleManager.spritesTexIdx].Draw(bLoc, 0, new Vector2(p.size * 1.5f, p.size) * bScale, p.rotation, 0f, 0f, 0f, alpha * 1f);
                    Textures.tex[ParticleManager.spritesTexIdx].Draw(bLoc, p.flags, new Vector2(p.size * (2f + (1f - p.frame) * .5f), p.size) * bScale, p.rotation, colorFactor, colorFactor, colorFactor, alpha * 1f);
                    break;
                case AUX_ARENA:
                    // Arena glows are wider, 3 to 3.5 times size, with alpha boosted 1.5 times.
                    // AUX_ARENA is tinted yellow and AUX_ARENA_GRAY has reduced red.
                    Textures.tex[ParticleManager.spritesTexIdx].Draw(bLoc, p.flags, new Vector2(p.size * (3f + (1f - p.frame) * .5f), p.size) * bScale, p.rotation, 1f, 1f, 0f, alpha * 1.5f);
                    break;
                case AUX_ARENA_GRAY:
                    Textures.tex[ParticleManager.spritesTexIdx].Draw(bLoc, p.flags, new Vector2(p.size * (3f + (1f - p.frame) * .5f), p.size) * bScale, p.rotation, .4f, 1f, 1f, alpha * 1.5f);
                    break;
            }
        }
    }





    /// <summary>
    /// Piece of a smashed prop. Aux picks its impact sound (0 wood, 1 pot, 2 rock), and flags is
    /// the image in the smash texture.
    /// </summary>
    public class Smashbit : BaseParticle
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
            p.frame = hv.GetRandomFloat(1f, 1.5f);
            p.rDir = hv.GetRandomFloat(-2f, 2f);

            // Two independent hv.CoinToss(.1f) checks: one doubles the speed and the other adds an
            // upward kick of 500. Each multiplies spin by 5, so when both apply the spin is 25
            // times larger.
            if (hv.CoinToss(.1f))
            {
                p.traj *= 2f;
                p.rDir *= 5f;
            }
            if (hv.CoinToss(.1f))
            {
                p.traj.Y -= 500f;
                p.rDir *= 5f;
            }
            // Pieces always start airborne.
            p.grounded = false;

            base.Init(p, loc, traj, size, rotation, flags, aux, owner);
        }
        public override void Update(Particle p, float frameTime)
        {
            float oldFrame = p.frame;
            base.Update(p, frameTime);

            // Physics runs only while the particle still exists after base.Update.
            if (p.exists)
            {
                if (!p.grounded)
                {
                    //gravity
                    p.traj.Y += frameTime * 1800f;
                    // While the piece is airborne, every contact plays the sound, so a bouncing
                    // piece sounds on each bounce.
                    if (character.CharCols.TestCol(p.loc, true))
                    {
                        switch(p.aux)
                        {
                            case 1:
                                //sound
                                Sound.PlaySnd(Sound.sfxIdx, "potbit", p.loc);
                                break;
                            case 0:
                                Sound.PlaySnd(Sound.sfxIdx, "woodbit", p.loc);
                                break;
                            case 2:
                                Sound.PlaySnd(Sound.sfxIdx, "rockbit", p.loc);
                                break;
                        }
                        
                        // Slow impacts, with traj.Y under 500, land and stop falling. Faster ones
                        // bounce with half the horizontal speed and the vertical speed reversed
                        // and halved, so 800 becomes -400. The new spin opposes the current
                        // rotation at 1 to 5 times its size, turning the piece back toward flat.
                        if (p.traj.Y < 500f)
                        {
                            p.grounded = true;
                            p.traj.Y = 0f;
                        }
                        else
                        {
                            p.rDir = -p.rotation * hv.GetRandomFloat(1f, 5f);
                            p.traj.X *= .5f;
                            p.traj.Y *= -.5f;
                        }
                    }
                }
                else
                {
                    //friction
                    if ((int)(oldFrame * 60) != (int)(p.frame * 60))
                    {
                        p.rotation *= .5f;
                        p.traj.X *= .9f;
                    }
                }

                p.rotation += p.rDir * frameTime;
                // Wraps rotation into the range -π to π, so the bounce spin built from -rotation
                // turns the piece the short way back to flat.
                if (p.rotation > MathHelper.Pi)
                {
                    p.rotation -= MathHelper.TwoPi;
                }
                if (p.rotation < -MathHelper.Pi)
                {
                    p.rotation += MathHelper.TwoPi;
                }
            }
        }
        public override void Draw(Particle p, float brite)
        {
            // Drawn only when the map has a smash manager whose texIdx is above -1. Otherwise
            // pieces still simulate but are never drawn.
            if (GameSessionMgr.gameSession.mapMgr.smashMgr != null && GameSessionMgr.gameSession.mapMgr.smashMgr.texIdx > -1)
            {
                float r = .9f;
                float g = .9f;
                float b = .9f;
                // frame * 4 only falls to 1 at frame 0.25, so the fade comes at the very end of
                // life.
                float alpha = p.frame * 4f;

                if (p.face == 1)
                {
                    Textures.tex[GameSessionMgr.gameSession.mapMgr.smashMgr.texIdx].DrawFlipped(Common.ScrollManager.GetScreenLoc(p.loc, 0), p.flags,
                            new Vector2(1f, 1f) * Common.ScrollManager.cannedDepth[0], p.rotation, r, g, b, alpha);
                }
                else
                {
                    Textures.tex[GameSessionMgr.gameSession.mapMgr.smashMgr.texIdx].Draw(Common.ScrollManager.GetScreenLoc(p.loc, 0), p.flags,
                            new Vector2(1f, 1f) * Common.ScrollManager.cannedDepth[0], p.rotation, r, g, b, alpha);
                }
            }
        }
    }


    public class SmashDust : BaseParticle
    {
        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int aux, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.rotation = rotation;
            // Dust uses the image range 9 to 12 and ignores the flags argument.
            p.flags = hv.GetRandomIntIncl(9, 12);
            p.owner = owner;
            p.frame = hv.GetRandomFloat(.4f, .8f);
            p.rDir = hv.GetRandomFloat(-2f, 2f);

            base.Init(p, loc, traj, size, rotation, flags, aux, owner);
        }
        public override void Update(Particle p, float frameTime)
        {
            TrimFrame(p, frameTime);
            // In the second half of life, when frame is under 0.5, vertical speed is pulled toward
            // the ±50 band at 1500 per unit of frameTime. For example, -300 with frameTime 0.1
            // becomes -150. Speeds already inside the band are left alone.
            if (p.frame < .5f)
            {
                if (p.traj.Y < -50f)
                {
                    p.traj.Y += frameTime * 1500f;
                }
                if (p.traj.Y > 50f)
                {
                    p.traj.Y -= frameTime * 1500f;
                }
            }
            p.rotation += p.rDir * frameTime;
            base.Update(p, frameTime);
        }
        public override void Draw(Particle p, float brite)
        {
            float r = .6f;
            float g = .5f;
            float b = .4f;
            float alpha = p.frame;
            // Alpha is frame capped at 0.35, so the puff only fades once frame drops below 0.35.
            if (alpha > .35f)
            {
                alpha = .35f;
            }
            // Size grows by (1 - frame) * 0.1 above p.size, reaching 0.1 extra at frame 0.
            Textures.tex[ParticleManager.spritesTexIdx].Draw(Common.ScrollManager.GetScreenLoc(p.loc, 0), p.flags,
                new Vector2(1f, 1f) * Common.ScrollManager.cannedDepth[0] *
                    (p.size + (1f - p.frame) * .1f), p.rotation, r, g, b, alpha);
            base.Draw(p, brite);
        }
    }
}
