/*
 * Defines one particle kind whose look and motion are chosen by the integer in p.aux, so every
 * override is a switch on that value. Init stores the spawn arguments in the particle and then
 * gives each aux case its own sprite index (kept in p.flags), starting frame, size, spin and
 * velocity. Update applies per-case acceleration, spin and damping before handing off to the base
 * update. Draw turns frame into alpha, tint and stretch for each case and draws one sprite from
 * the shared sheet, with p.flags as the cell index. PopulateHVals, GetPoiseAtk and GetBigHit
 * supply the hit values, and only aux 2 (the case that checks for hits in Update) gets special
 * ones.
 */
using System;
using Common;
using ProjectMage.character;
using ProjectMage.gamestate;
using ProjectMage.particles;
using ProjectMage.texturesheet;
using ProjectMage.hit;
using Bestiary.monsters;
using ProjectMage.player;

namespace ProjectMage.particles.particles.magic
{
    /// <summary>
    /// Holds no state of its own; everything a particle needs lives on the Particle instance, so
    /// one MagicBlastTrail can serve many particles.
    /// </summary>
    public class MagicBlastTrail : BaseParticle
    {
        /// <summary>
        /// Randomised fields come from hv, so two particles spawned with the same arguments still
        /// differ in sprite, spin and life. aux values without a case (1 among them) keep the frame
        /// of 1 and rDir of 0 set above, and p.flags is never written from the flags argument here.
        /// </summary>
        public override void Init( Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int aux, int owner )
        {
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.rotation = rotation;
            p.aux = aux;

            // Defaults that any aux case may override below; frame is what Draw scales alpha and
            // stretch by.
            p.frame = 1;
            p.rDir = 0;

            p.owner = owner;

            switch (p.aux)
            {
                case 18:
                    // p.flags doubles as the sprite cell index: Draw passes it straight to the
                    // texture sheet's Draw call.
                    p.flags = hv.GetRandomIntIncl( 9, 16 );
                    p.frame = hv.GetRandomFloat( 0.1f, 0.3f );
                    break;
                case 32:
                    p.frame = hv.GetRandomFloat( 0.2f, 0.3f );
                    p.rDir = hv.GetRandomFloat( -5, 5 );
                    p.flags = hv.GetRandomIntIncl( 85, 87 );
                    break;
                case 31:
                    p.frame = hv.GetRandomFloat( 0.4f, 0.6f );
                    p.rDir = hv.GetRandomFloat( -1, 1 );
                    p.flags = hv.GetRandomIntIncl( 181, 186 );
                    break;
                case 21:
                    p.frame = hv.GetRandomFloat( 0.2f, 0.3f );
                    p.flags = hv.GetRandomIntIncl( 94, 95 );
                    break;
                case 44:
                    p.frame = hv.GetRandomFloat( 0.2f, 0.3f );
                    p.flags = hv.GetRandomIntIncl( 94, 95 );
                    p.rDir = hv.GetRandomFloat( -1, 1 );
                    break;
                case 15:
                    p.flags = hv.GetRandomIntIncl( 199, 202 );
                    p.rDir = hv.GetRandomFloat( -1, 1 );
                    p.frame = hv.GetRandomFloat( 0.5f, 0.7f );
                    break;
                case 10:
                    p.frame = 0.5f;
                    p.size = hv.GetRandomFloat( 0.4f, 0.5f );
                    p.flags = hv.GetRandomIntIncl(9, 16);
                    p.rDir = hv.GetRandomFloat( -.3f, .3f );
                    break;
                case 12:
                    p.frame = 0.5f;
                    p.size = hv.GetRandomFloat( 0.4f, 0.5f );
                    p.flags = hv.GetRandomIntIncl(9, 16);
                    p.rDir = hv.GetRandomFloat( -1, 1 );
                    break;
                case 8:
                    p.frame = 0.5f;
                    p.flags = hv.GetRandomIntIncl(9, 16);
                    p.rotation = 0;
                    p.size = hv.GetRandomFloat(0.3f, 0.5f);
                    break;
                case 5:
                    p.flags = hv.GetRandomIntIncl(1, 4);
                    p.frame = hv.GetRandomFloat(0.1f, 0.3f);
                    break;
                case 14:
                    p.flags = hv.GetRandomIntIncl(9, 16);
                    p.rDir = hv.GetRandomFloat( -1, 1 );
                    // 6.2831855 is a full turn in radians, so the starting angle is uniform over
                    // the circle.
                    p.rotation = hv.GetRandomFloat(0, 6.2831855f);
                    p.frame = hv.GetRandomFloat(0.5f, 1.0f);
                    break;
                case 3:
                case 22:
                case 33:
                    p.frame = 0.25f;
                    p.size = 0.5f;
                    p.flags = hv.GetRandomIntIncl( 43, 45 );
                    break;
                case 2:
                    p.flags = hv.GetRandomIntIncl( 61, 62 );
                    // Points the sprite along its own velocity; face = 1 marks the hit check in
                    // Update as still pending.
                    p.rotation = Common.Trig.GetAngle(p.traj, new Vector2(0,0));
                    p.frame = hv.GetRandomFloat( 0.1f, 0.2f );
                    p.face = 1;
                    break;
                case 13:
                    p.frame = 0.5f;
                    break;
                case 19:
                    p.flags = hv.GetRandomIntIncl( 9, 16 );
                    p.frame = hv.GetRandomFloat( 0.5f, 0.6f );
                    p.rotation = 0;
                    p.rDir = hv.GetRandomFloat( -1, 1 );
                    p.size = 1;
                    // Replaces the spawn velocity entirely: X is drawn from -200..200 and Y only
                    // from -10..10, so these drift mostly sideways.
                    p.traj = hv.GetRandomVec2( -200, 200, -10, 10 );
                    break;
                case 7:
                    p.flags = hv.GetRandomIntIncl(63, 64);
                    p.frame = hv.GetRandomFloat(0.5f, 0.6f);
                    p.rotation = 0;
                    p.rDir = hv.GetRandomFloat( -1, 1 );
                    p.size = 1;
                    break;
                case 9:
                case 25:
                    p.flags = hv.GetRandomIntIncl( 63, 65 );
                    p.frame = 0.5f;
                    p.rotation = rotation;
                    p.rDir = hv.GetRandomFloat( -1, 1 );
                    p.size = 0.5f;
                    // Adds up to ±20 on each axis to the given velocity, so a burst of these
                    // spreads slightly.
                    p.traj += hv.GetRandomVec2( -1, 1, -1, 1 ) * 20;
                    break;
                    
                case 11:
                    p.flags = hv.GetRandomIntIncl(1, 4);
                    p.frame = 1.0f;
                    p.rotation = rotation;
                    p.rDir = hv.GetRandomFloat(-1, 1);
                    p.size = hv.GetRandomFloat(1, 1.5f);
                    p.traj += hv.GetRandomVec2(-1, 1, -1, 1) * 20;
                    break;
                
                case 17:
                    p.frame = 0.5f;
                    // Ignores the spawn velocity and location: velocity is redrawn with Y in
                    // -50..0, and the position is scattered up to 40 units on each axis.
                    p.traj = hv.GetRandomVec2( -10, 10, -50, 0 );
                    p.size = 0.1f;
                    p.flags = hv.GetRandomInt( 9, 16 );
                    p.rDir = hv.GetRandomFloat( -1, 1 );
                    p.loc += hv.GetRandomVec2( -40, 40, -40, 40 );
                    break;
                case 28:
                    p.frame = 0.3f;
                    p.flags = hv.GetRandomIntIncl(9, 16);
                    p.size = hv.GetRandomFloat(0.5f, 0.6f);
                    p.rDir = hv.GetRandomFloat( -1, 1 );
                    break;
                case 43:
                    p.frame = 0.3f;
                    p.flags = hv.GetRandomIntIncl(9, 16);
                    p.size = hv.GetRandomFloat(0.5f, 0.6f);
                    p.rDir = hv.GetRandomFloat( -1, 1 );
                    break;
            }

            // base.Init receives the original arguments, not the values the switch wrote into p.
            base.Init(p, loc, traj, size, rotation, flags, aux, owner);
        }

        /// <summary>
        /// Only aux 2 returns a fixed poise attack of 7; every other case defers to the base value.
        /// </summary>
        public override float GetPoiseAtk( Particle p )
        {
            switch ( p.aux )
            {
                case 2:
                    return 7;
            }
            return base.GetPoiseAtk(p);
        }

        /// <summary>
        /// Velocities change by rate × frameTime, so the motion is frame-rate independent; for
        /// example 300 × 0.016 ≈ 4.8 is taken from traj.Y each step for cases 19 and 7.
        /// </summary>
        public override void Update( Particle p, float frameTime )
        {
            switch (p.aux)
            {
                case 32:
                    p.rotation += p.rDir * frameTime;
                    // Fires only when frame × 30 crosses an integer between this step and frame −
                    // frameTime, so damping runs at most about once per 1/30 of frame. With frame
                    // 0.40 and frameTime 0.02, 12 differs from (int)11.4 = 11, and traj is cut to
                    // 70%.
                    if ((int)(p.frame * 30) != (int)((p.frame - frameTime) * 30))
                    {
                        p.traj *= 0.7f;
                    }
                    break;
                case 31:
                    p.rotation += p.rDir * frameTime;
                    if ((int)(p.frame * 30) != (int)((p.frame - frameTime) * 30))
                    {
                        p.traj *= 0.9f;
                    }
                    break;
                case 15:
                    {
                        p.rotation += p.rDir * frameTime;
                        if ((int)(p.frame * 30) != (int)((p.frame - frameTime) * 30))
                        {
                            p.traj *= 0.9f;
                        }
                    }
                    break;
                case 10:
                    p.traj.Y -= frameTime * 50; 
                    p.rotation += p.rDir * frameTime;
                    break;
                case 12:
                    p.traj.Y += frameTime * 200;
                    p.rotation += p.rDir * frameTime;
                    break;
                case 28:
                case 43:
                    p.traj.Y -= frameTime * 200;
                    p.rotation += p.rDir * frameTime;
                    break;
                case 19:
                case 7:
                    p.traj.Y -= frameTime * 300;
                    p.rotation += p.rDir * frameTime;
                    break;
                case 8:
                    p.traj.Y += frameTime * 1000;
                    break;
                case 5:
                    p.traj.Y += frameTime * 600;
                    break;
                case 1:
                    p.traj.Y -= frameTime * 300;
                    p.rotation += p.rDir * frameTime;
                    // Below frame 0.3 a second 300 per second is subtracted, so the rate doubles
                    // to 600.
                    if (p.frame < 0.3f)
                    {
                        p.traj.Y -= frameTime * 300;
                    }
                    break;
                case 14:
                    p.traj.Y += frameTime * 500;
                    p.traj.X -= frameTime * 100;
                    break;
                case 2:
                    // face works as a one-shot latch: once HitManager.CheckHit reports a hit it is
                    // cleared, so the particle can register at most one hit however long it lives.
                    if (p.face == 1)
                    {
                        if ( HitManager.CheckHit(p) )
                        {
                            p.face = 0;
                        }
                    }
                    break;
                case 9:
                case 11:
                case 25:
                    p.traj.Y -= frameTime * 300;
                    p.rotation += p.rDir * frameTime;
                    break;
                    
                case 17:
                    p.traj.Y -= frameTime * 300;
                    p.rotation += p.rDir * frameTime;
                    break;
                case 44:
                    p.rotation += p.rDir * frameTime;
                    break;
            }

            // The base update runs after the per-case changes, so it sees this step's adjusted
            // traj and rotation.
            base.Update(p, frameTime);
        }

        /// <summary>
        /// Returns true for every aux, so PopulateHVals is always consulted.
        /// </summary>
        public override bool NeedsHVals( Particle p )
        {
            return true;
        }

        /// <summary>
        /// Writes nothing when owner is below 0 or the owning character no longer exists, so hVals
        /// keeps whatever the caller put there.
        /// </summary>
        public override void PopulateHVals( float[] hVals, Particle p )
        {
            // The exists check guards the CharMgr.character lookup on the next line; p.owner must
            // be a valid index whenever it is 0 or more.
            if ( p.owner > -1 && CharMgr.character[p.owner].exists)
            {
                Character c = CharMgr.character[p.owner];
                MonsterDef md = MonsterCatalog.monsterDef[c.monsterIdx];

                float powerMultiplier = 1;
                // Monsters of type 1 scale the particle's power by their attack power; any other
                // non-player owner keeps a multiplier of 1.
                if ( md.type == 1) {
                    powerMultiplier = GetMonsterAttackPower(c, md);
                }
                else if ( c.playerIdx > -1)
                {
                    Player p2 = c.GetPlayer();
                    // A player-owned particle takes its hit values from the current weapon slot of
                    // the player's equipment and returns at once, skipping the aux switch.
                    p2.equipment.PopulateHVals( hVals, p2.equipment.GetWeaponSlotIdx(), true, true );
                    return;
                }
                switch (p.aux)
                {
                    case 2:
                        // aux 2 splits the power evenly across two hit-value slots, 2 and 5; with
                        // a multiplier of 4 each gets 2. Every other aux puts the whole multiplier
                        // in slot 0.
                        hVals[2] = powerMultiplier * 0.5f;
                        hVals[5] = powerMultiplier * 0.5f;
                        return;
                    default:
                        hVals[0] = powerMultiplier;
                        return;
                }
            }
        }

        /// <summary>
        /// As with poise, only aux 2 is marked a big hit (1); the rest use the base answer.
        /// </summary>
        public override int GetBigHit( Particle p )
        {
            switch ( p.aux )
            {
                case 2:
                    return 1;
            }
            return base.GetBigHit(p);
        }

        /// <summary>
        /// f is the depth scale times the particle size, and sloc is the world position converted
        /// to the screen. Each case sets tint (r, g, b), alpha a and stretch (scaleX, scaleY), then
        /// the shared call at the end draws p.flags.
        /// </summary>
        public override void Draw( Particle p, float brite )
        {
            float f = ScrollManager.cannedDepth[0] * p.size;
            Vector2 sloc = ScrollManager.GetScreenLoc(p.loc);
            float r = 1, g = 1, b = 1, a = 1;
            float scaleX = 1, scaleY = 1;
            float glow = 0, xGlow = 0;
            switch (p.aux)
            {
                case 18:
                    scaleY = 0.25f;
                    g = 0;
                    b = 0;
                    a = p.frame * 5;
                    // Alpha rises with frame but is capped at 0.5, so it stays half-transparent at
                    // most.
                    if (a > 0.5) a = 0.5f;
                    break;
                case 32:
                    a = p.frame * 10;
                    scaleY = p.frame * 3;
                    break;
                case 31:
                    // Draws an extra underlay first at 1.5× scale in grey with half the main alpha
                    // and opposite spin. Its cell is 9 + flags % 8; flags 181 gives 9 + 5 = 14.
                    Textures.tex[ParticleManager.spritesTexIdx].Draw(sloc, 9 + (p.flags % 8), new Vector2(scaleX, scaleY) * f * 1.5f, -p.rotation, 0.7f, 0.7f, 0.7f, p.frame * 0.5f, 0.65005004f);
                    a = p.frame * 2;
                    break;
                case 21:
                    f *= 2.75f;
                    r = 0;
                    a = p.frame * 5;
                    break;
                case 44:
                    f *= 2.5f;
                    r = 0.1f;
                    g = 0.3f;
                    b = 1;
                    a = p.frame * 4.5f;
                    break;
                case 15:
                    // The scale is jittered by ±10% on every draw, not once at spawn, so the
                    // sprite shimmers. Below frame 0.25 both axes shrink linearly toward zero.
                    scaleX *= hv.GetRandomFloat( 0.9f, 1.1f );
                    scaleY *= hv.GetRandomFloat( 0.9f, 1.1f );
                    if ( p.frame < 0.25f ) {
                        scaleX *= p.frame * 4;
                        scaleY *= p.frame * 4;
                    }
                    break;
                case 10:
                    r = 1; g = 0.5f; b = 0.5f;
                    a = p.frame * 15;
                    scaleX = 2.0f; scaleY = 0.2f;
                    break;
                case 12:
                    r = 0.7f; g = 0.65f; b = 0.6f;
                    a = p.frame * 1;
                    scaleX = 3.0f; 
                    break;
                case 28:
                    r = 1;
                    g = 1;
                    a = p.frame * 5;
                    break;
                case 43:
                    r = 1;
                    g = 1;
                    a = p.frame * 5;
                    break;
                case 17:
                    a = p.frame * 2;
                    break;
                case 9:
                case 25:
                    // appear can exceed 1: at the spawn frame of 0.5 it is (0.5 − 0.25) × 5 =
                    // 1.25, and it reaches 0 at frame 0.25.
                    float appear = (p.frame - 0.25f) * 5;
                    r = appear * 0.5f;
                    g = appear;
                    b = appear * 0.5f;
                    a = p.frame * 2;
                    scaleX = 2.0f;
                    // Horizontal stretch is 2 until frame passes 0.425, then (0.525 − frame) × 20;
                    // at 0.5 this gives 0.5. The vertical formula 0.5 + (0.5 − frame) × 2 is also
                    // 0.5 at frame 0.5.
                    if ( p.frame > 0.425f ) {
                        scaleX = (0.525f - p.frame) * 20;
                    }
                    if ( p.frame > 0.25f) {
                        scaleY = 0.5f + (0.5f - p.frame) * 2;
                    }
                    break;
                case 11:
                    // Starting from frame 1.0, appear2 is (1.0 − 0.5) × 2.5 = 1.25 and falls to 0
                    // at frame 0.5.
                    float appear2 = (p.frame - 0.5f) * 2.5f;
                    r = appear2;
                    g = appear2 * 0.5f;
                    b = appear2 * 0.5f;
                    a = p.frame * 2;
                    scaleX = 2.0f;
                    // Above frame 0.9 scaleX is 1 + (1 − frame) × 10, for example 1.5 at frame
                    // 0.95. scaleY simplifies to 1.9 − frame, which is 0.9 at frame 1.
                    if (p.frame > 0.9f)
                    {
                        scaleX = 1 + (1.0f - p.frame) * 10;
                    }
                    scaleY = (0.5f - (p.frame / 2.0f))*2 + 0.9f;
                    break;
                case 8:
                    r = 0.6f; g = 0.5f; b = 0.6f;
                    scaleY += 0.5f - p.frame;
                    a = p.frame * 3;
                    break;
                case 7:
                    r = 0; g = 0; b = 0;
                    a = p.frame * 0.15f;
                    // The sprite cell is forced back to 63 on every draw, overriding the 63–64
                    // pick made in Init.
                    p.flags = 63;
                    break;
                case 19:
                    if ( p.flags % 2 == 0) {
                        r = 1;
                        g = 0.9f;
                        b = 1;
                    }
                    else
                    {
                        r = 0.9f;
                        g = 1;
                        b = 0.9f;
                    }
                    a = p.frame * 2;
                    if (p.frame > 0.8f) {
                        a = (1 - p.frame) * 5;
                    }
                    a *= 1f;
                    scaleY = 0.5f;
                    break;
                case 13:
                    // The size picks one of 8 octants: (int)(size × 40) % 8. Even octants use cell
                    // 96 and odd ones cell 94, and a coin toss may add 1 on each draw. The
                    // rotation steps in quarter turns (octant / 2 × π/2). Octants 0, 1, 4 and 5
                    // halve the height, and the others halve the width.
                    int octant = (int)(p.size * 40);
                    int tPtr = 94;
                    float rotation = 0;
                    float magX = 1, magY = 1;
                    octant %= 8;
                    if (octant % 2 == 0)
                    {
                        tPtr = 96;
                    }
                    // Integer division pairs the octants: with size 0.1 the octant is 4, the cell
                    // is 96, the added rotation is 2 × π/2 = π, and magY is 0.5.
                    rotation = (octant / 2) * (float)(Math.PI / 2);
                    switch (octant)
                    {
                        case 0:
                        case 1:
                        case 4:
                        case 5:
                            magY = 0.5f;
                            break;
                        default:
                            magX = 0.5f;
                            break;
                    }
                    if (hv.CoinToss(0.5f))
                    {
                        tPtr++;
                    }
                    Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc), tPtr, ScrollManager.cannedDepth[0] * new Vector2(magX, magY) * 0.65f * (1 + (0.5f - p.frame) * 0.2f), p.rotation + rotation, 0.8f, 0.8f, 0.8f, p.frame, 0.65005004f);
                    // This case draws itself and returns early, so the shared draw call below
                    // never runs for it.
                    return;
                case 5:
                    r = 0.6f; g = 0.50f; b = 0.40f;
                    a = p.frame * 5;
                    break;
                case 2:
                    scaleX = 1 + p.frame * 10;
                    a = p.frame * 10;
                    // f is reset to ignore p.size, so only the tint depends on size: above 1 it is
                    // yellow-green (r 0.2, g 1, b 0), otherwise near-grey.
                    f = ScrollManager.cannedDepth[0] * 0.7f;
                    if (p.size > 1)
                    {
                        r = 0.2f;
                        b = 0;
                    }
                    else {
                        r = 0.28f;
                        g = 0.29f;
                        b = 0.30f;
                    }
                    break;
                case 3:
                    r = 1;
                    g = 1;
                    b = 0.25f;
                    scaleY = p.frame * 4;
                    // Cases 3, 22 and 33 re-pick a cell from 43–45 on every draw, so the sprite
                    // flickers between frames. They differ only in tint.
                    p.flags = hv.GetRandomIntIncl(43, 45);
                    break;
                case 22:
                    r = 1;
                    g = 0.5f;
                    b = 0.5f;
                    scaleY = p.frame * 4;
                    p.flags = hv.GetRandomIntIncl(43, 45);
                    break;
                case 33:
                    r = 0.5f;
                    g = 0.6f;
                    b = 1;
                    scaleY = p.frame * 4;
                    p.flags = hv.GetRandomIntIncl(43, 45);
                    break;
                case 1:
                    a = p.frame * 5;
                    if (p.frame < 0.3f)
                    {
                        // Below frame 0.3 the height gets a fresh random boost of 1–2 on each
                        // draw.
                        scaleY += hv.GetRandomFloat(1f, 2f);
                    }
                    // With a = frame × 5, the particle is skipped entirely once frame falls below
                    // 0.1 instead of fading out.
                    if (a < 0.5f)
                    {
                        return;
                    }
                    break;
                case 14:
                    a = p.frame;
                    break;
            }
            if ( glow > 0)
            {
                GameSessionMgr.gameSession.mapMgr.glowMgr.Add(0, sloc, glow, glow, glow, ScrollManager.cannedDepth[0] * xGlow);
            }
            // Draw
            Textures.tex[ParticleManager.spritesTexIdx].Draw(sloc, p.flags, new Vector2(scaleX, scaleY) * f, p.rotation, r, g, b, a, 0.65005004f);
        }
    }
}
