/*
 * Runs a family of short-lived magic effect particles, each of whose motion, hit timing and look
 * is chosen by its aux code. Init sets per-aux random flags, a starting frame value, spin and
 * size. Update moves the particle by its trajectory, counts frame down as a lifetime in seconds
 * and removes the particle at zero, then applies aux-specific physics, spawns follow-up particles
 * and asks HitManager to test hits in fixed frame windows. PopulateHVals, MakeGore, GetBludgeon,
 * GetBigHit and GetPoiseAtk supply per-aux damage values and hit properties. Draw turns the
 * remaining frame into fades and scales and renders from the shared sprite texture, passing
 * p.flags to that texture's Draw call.
 */
using System;
using System.Linq;
using Bestiary.monsters;
using Common;
using ProjectMage.character;
using ProjectMage.gamestate;
using ProjectMage.hit;
using ProjectMage.player;
using ProjectMage.sfx;
using ProjectMage.texturesheet;

namespace ProjectMage.particles.particles.magic
{
    public class MagicAreaTrail : BaseParticle
    {
        /// <summary>
        /// Sets the common fields first and then lets the switch on aux override frame, flags,
        /// size, rotation and rDir; an aux with no case keeps frame 1, rDir 0 and whatever flags
        /// the particle already held, because p.flags is only assigned inside the cases and the
        /// flags argument is not copied here.
        /// </summary>
        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int aux, int owner)
        {
            // initialize
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.rotation = rotation;
            p.aux = aux;
            // Frame is the remaining lifetime that Update subtracts frameTime from, so 1 means
            // about one second of life unless a case below shortens it.
            p.frame = 1;
            p.rDir = 0;
            p.owner = owner;

            // switch on type of particle and init based on type
            switch (p.aux)
            {
                case 11: // elemental aura
                    // Flags is the value the final Draw call receives after the screen location,
                    // so each random pick here varies which sprite cell the particle is drawn
                    // with.
                    p.flags = hv.GetRandomIntIncl(150, 153);
                    p.frame = 0.5f;
                    p.rDir = hv.GetRandomFloat(-1, 1);
                    break;

                // The 0.5 start matters to Update, which deals damage only while frame stays above
                // 0.35, giving about 0.15 s of hit checks.
                case 21: // geoInvulMode holder
                    p.frame = 0.5f;
                    p.flags = 222;
                    p.size = 0.5f;
                    break;
                case 23: // geoMagicBarrage2 orb
                    p.frame = 0.5f;
                    // The angle is taken from the origin toward traj, so the orb's rotation
                    // follows its direction of travel; Update recomputes it every step as gravity
                    // bends the path.
                    p.rotation = Trig.GetAngle(new Vector2(), p.traj);
                    p.size = 1;
                    break;

                case 15: // Electric Shock Hazard aura
                    p.frame = hv.GetRandomFloat(0.5f, 0.7f);
                    p.rDir = hv.GetRandomFloat(-1, 1);
                    p.flags = hv.GetRandomIntIncl(40, 42);
                    break;
                case 6: // Lightning Ball (guard attack)
                    p.frame = hv.GetRandomFloat(0.9f, 1f);
                    p.flags = hv.GetRandomIntIncl(9, 16);
                    p.size = 1;
                    break;
                case 10: // Lightning Ball 2
                    p.frame = hv.GetRandomFloat(0.9f, 1f);
                    p.flags = hv.GetRandomIntIncl(9, 16);
                    p.size = 1;
                    break;
                case 31: // sludgeGuard projection
                    p.size = hv.GetRandomFloat(0.5f, 1f);
                    p.rDir = hv.GetRandomFloat(-2, 2);
                    p.flags = hv.GetRandomIntIncl(181, 186);
                    p.frame = hv.GetRandomFloat(0.4f, 0.7f);
                    // Grounded starts false so that Update runs exactly one hit check on the first
                    // update and then sets it true.
                    p.grounded = false;
                    break;
                case 5: // thunderAdd
                    p.flags = hv.GetRandomInt(1, 4);
                    p.size = hv.GetRandomFloat(1.5f, 2);
                    p.rotation = hv.GetRandomFloat(0, Trig.TWOPI);
                    p.rDir = hv.GetRandomFloat(-1, 1);
                    p.frame = 0.5f;
                    break;
                case 1: // Healing Sparkle
                    p.flags = hv.GetRandomIntIncl(150, 153);
                    p.rDir = hv.GetRandomFloat(-1, 1);
                    // Starting rotation is the negative of the spin rate, so a particle spinning
                    // at 0.6 rad/s starts at -0.6 rad.
                    p.rotation = -p.rDir;
                    p.frame = hv.GetRandomFloat(0.5f, 1f);
                    break;
                case 14: // death sparkle
                    p.flags = hv.GetRandomInt(9, 16);
                    p.rDir = hv.GetRandomFloat(-1, 1);
                    p.rotation = -p.rDir;
                    p.frame = hv.GetRandomFloat(0.5f, 1f);
                    break;
                case 4: // venom explosion
                    p.flags = hv.GetRandomInt(9, 16);
                    p.frame = 1;
                    p.size = 1;
                    p.rDir = hv.GetRandomFloat(-1, 1);
                    break;
                case 3: // fireGuardHit
                case 22: // hellFireGuardHit
                case 33: // Iron Rose Fire Hit
                    // These three auras share one lifetime of 1 and differ only in colour, which
                    // Draw picks by testing aux again.
                    p.flags = hv.GetRandomInt(46, 48);
                    break;
                case 9: // banditConjuverArrow
                    p.flags = hv.GetRandomIntIncl(1, 3);
                    p.frame = (float)0.5f;
                    // The argument order is reversed compared with the orb case, so this angle
                    // points from traj back toward the origin.
                    p.rotation = Trig.GetAngle(p.traj, new Vector2());
                    break;
                case 2: // fireballExplode
                    p.frame = 0.8f;
                    p.flags = hv.GetRandomInt(63, 65);
                    p.rotation = Trig.GetAngle(p.traj, new Vector2());
                    // Face acts as a one-shot hit flag: Update keeps checking hits while it is 1
                    // and clears it to 0 once a hit lands.
                    p.face = 1;
                    break;
                case 24: // vineDeSap hit
                    p.flags = hv.GetRandomInt(9, 16);
                    p.frame = (float)0.3f;
                    p.size = 1f;
                    p.rDir = hv.GetRandomFloat(-1, 1);
                    break;
                case 18: // Fencer's Influence hit
                    p.flags = hv.GetRandomInt(49, 51);
                    // Half of these hits switch from the first flags range to the 9..16 range,
                    // which Draw later detects to tint them differently.
                    if (hv.CoinToss(0.5f))
                    {
                        p.flags = hv.GetRandomInt(9, 16);
                    }
                    p.frame = (float)0.3f;
                    p.size = 1f;
                    p.rDir = hv.GetRandomFloat(-1, 1);
                    // A particleType of 5 overrides both earlier flag picks and halves the size;
                    // Draw also colours this type solid red.
                    if (p.particleType == 5)
                    {
                        p.flags = hv.GetRandomInt(120, 123);
                        p.size = 0.5f;
                    }
                    break;
                case 17: // triStarENergy
                    p.frame = 0.5f;
                    p.size = hv.GetRandomFloat(0.5f, 1f);
                    p.flags = hv.GetRandomInt(9, 16);
                    p.rDir = hv.GetRandomFloat(-1, 1);
                    break;
                case 20: // slingSap explode
                    p.frame = 1;
                    break;
            }


            // The per-aux values above are written to p before base.Init runs with the caller's
            // original arguments.
            base.Init(p, loc, traj, size, rotation, flags, aux, owner);
        }

        /// <summary>
        /// Movement and lifetime are applied before the aux switch, and a particle whose frame
        /// reaches zero returns early so it never runs a hit check on its final step.
        /// </summary>
        public override void Update(Particle p, float frameTime)
        {
            // The frame value before this step is kept so cases can detect ticks and threshold
            // crossings; the test (int)(frame*30) changing fires about 30 times per second, e.g.
            // 0.501 to 0.498 goes from 15 to 14 and counts as one tick.
            float frameBefore = p.frame;

            p.loc = p.loc + p.traj * frameTime;

            p.frame -= frameTime;

            if (p.frame <= 0.0f)
            {
                p.exists = false;
                return;
            }

            switch (p.aux)
            {
                case 11: // Elemental Ring
                    p.rotation = p.rotation + p.rDir * frameTime;
                    break;

                case 21: // geoInvulMode aura
                    // Hit checks run on 30 Hz ticks only, not every update, so damage timing does
                    // not depend on the frame rate.
                    if (p.frame > 0.35f)
                    {
                        // bigger half: do the damage
                        if ((int)(p.frame * 30) != (int)(frameBefore * 30))
                        {
                            HitManager.CheckHit(p);
                        }
                    }
                    // Testing that the previous frame was above 0.35 and the current one is not
                    // makes this fire once, on the single update that crosses the boundary.
                    if (frameBefore > 0.35f && p.frame <= 0.35f)
                    {
                        // just passed boundary: kill traj
                        p.traj = new Vector2();
                    }
                    break;

                case 23: // heliosPhaeton comet
                    // check for impact
                    if (character.CharCols.TestCol(p.loc, true))
                    {
                        p.exists = false;
                        break;
                    }

                    // acceleration
                    p.traj.Y += 1200 * frameTime; // simulated gravity pull; meteors are heavy
                    p.rotation = Trig.GetAngle(new Vector2(), p.traj); // no drift

                    // trails!
                    if ((int)(frameBefore * 30) != (int)(p.frame * 30))
                    {
                        // Each 30 Hz tick spawns a trail particle with a small random drift of up
                        // to 10 units per axis that inherits this comet's rotation, flags, aux and
                        // owner.
                        ParticleManager.AddParticle(2, 56, p.loc, hv.GetRandomVec2(-1f, 1f, -1f, 1f) * 10, hv.GetRandomFloat(0.9f, 1.1f), p.rotation, p.flags, p.aux, p.owner);
                    }
                    break;

                case 15: // Electric Shock Hazard aura
                    p.rotation = p.rotation + p.rDir * frameTime;
                    if ((int)(p.frame * 30) != (int)(frameBefore * 30))
                    {
                        p.traj *= 0.9f;
                    }
                    break;

                case 10: // Lightning Ball 2                    
                    // With an Init frame between 0.9 and 1, the ball tests hits on every update
                    // for its first 0.2 to 0.3 s, then stops hitting and halves its speed on each
                    // 30 Hz tick.
                    if (p.frame > 0.7f)
                    {
                        HitManager.CheckHit(p);
                    }
                    else
                    {
                        if ((int)(p.frame * 30) != (int)(frameBefore * 30))
                        {
                            p.traj *= 0.5f;
                        }
                    }
                    break;

                case 31: // stoneGuard
                    p.rotation = p.rotation + p.rDir * frameTime;
                    if ((int)(frameBefore * 30) != (int)(p.frame * 30))
                    {
                        // Drag is applied per 30 Hz tick, but the 2000 units/s² downward pull
                        // below is applied every update scaled by frameTime.
                        p.traj *= 0.95f;
                    }
                    p.traj.Y += frameTime * 2000;

                    if (!p.grounded)
                    {
                        // crush 'em!
                        HitManager.CheckHit(p);
                        p.grounded = true;
                    }
                    break;

                case 20: // slingSap
                    // Init sets frame to 1, so this window opens 0.45 s after spawn and lasts 0.15
                    // s, and the 60 Hz tick gives about nine hit checks.
                    if (p.frame > 0.4f && p.frame < 0.55f)
                    {
                        if ((int)(p.frame * 60) != (int)(frameBefore * 60))
                        {
                            HitManager.CheckHit(p);
                        }
                    }
                    break;

                case 5: // thunderAdd
                case 24: // vineDeSap hit
                    // Both auras fall at 1500 units/s² while spinning at their Init rDir rate.
                    p.traj.Y += frameTime * 1500;
                    // rotated spin anyway
                    p.rotation = p.rotation + p.rDir * frameTime;
                    break;

                case 2: // fireballExplode
                    p.traj.Y += frameTime * 2000;
                    // Init gives frame 0.8, so the fireball can hit only during its first 0.3 s,
                    // and at most once because a successful CheckHit clears face.
                    if (p.frame > 0.5f && p.face == 1)
                    {
                        if (HitManager.CheckHit(p))
                        {
                            p.face = 0;
                        }
                    }
                    break;
                case 9: // banditConjurorArrow
                    // The arrow checks hits on every update for all but its last 0.1 s, while aura
                    // spawning and drag run only on 10 Hz ticks.
                    if (p.frame > 0.1f)
                    {
                        HitManager.CheckHit(p);

                        if ((int)(frameBefore * 10) != (int)(p.frame * 10))
                        {
                            // add aura
                            if (hv.CoinToss(0.1f))
                            {
                                // The list that receives the aura is looked up for this aux
                                // through the catalog entry, and the same list is then indexed in
                                // ParticleManager.
                                int auraIdx = ParticleCatalog.particle[14].GetList(p.aux);
                                ParticleManager.particleList[auraIdx].AddParticle(14, p.loc, p.traj, 1, 0, 0, p.aux, p.owner);
                            }
                            p.traj *= 0.9f; // wind resistance
                        }
                    }
                    break;
                case 4: // venom explosion
                    // plug explode sound
                    if (frameBefore > 0.7f && p.frame <= 0.7f)
                    {
                        Sound.PlaySnd(Sound.sfxIdx, "venom2", p.loc);
                    }

                    // last-moment spawn venom circles
                    if (frameBefore > 0.8f && p.frame <= 0.8f)
                    {
                        for (int i = 0; i < 3; i++)
                        {
                            // Each circle is placed 100 units out at a random angle and rotated by
                            // angle plus π, so it faces back toward the explosion centre.
                            float angle = hv.GetRandomFloat(0f, Trig.TWOPI);
                            ParticleManager.AddAdditiveParticle(27, p.loc + new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle)) * 100, new Vector2(), 0f, angle + Trig.PI, 0, p.aux, p.owner);
                        }
                    }
                    break;
                case 1: // Healing Sparkle
                    // The sparkle rises at 300 units/s², and the extra term below doubles that to
                    // 600 in the final 0.3 s of its life.
                    p.traj.Y -= frameTime * 300;
                    p.rotation = p.rotation + p.rDir * frameTime;
                    if (p.frame < 0.3f)
                    {
                        p.traj.Y -= frameTime * 300;
                    }
                    break;

                case 14: // Death Sparkle
                    p.traj.Y += frameTime * 300;
                    // Death sparkles fall at 300 units/s² and drift left at 100 units/s² for the
                    // whole of their life.
                    p.traj.X -= frameTime * 100;
                    break;

                case 18: // Fencer's Influence hit
                    // spin
                    p.rotation = p.rotation + p.rDir * frameTime;
                    break;

                case 17: // triStarEnergy
                         // spin
                    p.rotation = p.rotation + p.rDir * frameTime;
                    // This moves loc directly, so the rise of 300 units per second is added on top
                    // of whatever traj carries.
                    p.loc.Y -= 300 * frameTime;
                    break;
            }
        }

        public override bool NeedsHVals(Particle p)
        { //-- do I need to generate HVals for the aux of this particle? called when created
            // Every aux handled here asks for hit values, even those with no case in
            // PopulateHVals.
            return true;
        }
        public override void PopulateHVals(float[] hVals, Particle p)
        {
            // If the owner index is -1 or that character no longer exists, hVals is left exactly
            // as passed in.
            if (p.owner > -1 && CharMgr.character[p.owner].exists)
            {
                Character character = CharMgr.character[p.owner];
                MonsterDef md = MonsterCatalog.monsterDef[character.monsterIdx];

                // the damage the ball does to the user
                float monsterAttack = GetMonsterAttackPower(character, md);

                // A player owner's values come from their weapon slot through equipment, then
                // every entry is scaled down: 0.5 by default and 0.25 for aux 2 and 9, so a weapon
                // value of 20 becomes 10 or 5.
                if (character.playerIdx > -1)
                {
                    Player cPlayer = character.GetPlayer();
                    // all hits power are from weapon and the magic stat
                    cPlayer.equipment.PopulateHVals(hVals, cPlayer.equipment.GetWeaponSlotIdx(), true, true);

                    // for player guard hits, halve damage
                    float mod = 0.5f;
                    switch (p.aux)
                    {
                        case 2: // normal fire ball
                            mod = 0.25f;
                            break;
                        case 9: // bandit guard
                            mod = 0.25f;
                            break;
                    }
                    for (int i = 0; i < hVals.Length; i++)
                    {
                        hVals[i] *= mod;
                    }
                    return;
                }

                // monster attacks
                switch (p.aux)
                {
                    case 21: // Elemental nuke: all elemental
                        hVals[5] = monsterAttack;
                        return;

                    case 10: // deathGuard energy
                        hVals[1] = monsterAttack * 0.5f; // magic
                        hVals[5] = monsterAttack * 0.5f; // arcane
                        break;
                    case 2: // Fire Ball (guard attack or unguarded major attack)                       
                        hVals[2] = monsterAttack * 0.25f; // fire
                        hVals[5] = monsterAttack * 0.25f; // arcane
                        break;
                    case 20: // slingSap explode
                        hVals[3] = monsterAttack * 0.25f; // Blunt                       
                        hVals[4] = monsterAttack * 0.25f;
                        break;
                    case 31: // large crush
                        hVals[4] = monsterAttack * 0.5f;
                        hVals[5] = monsterAttack * 0.5f;
                        break;
                }
                return;
            }
        }
        internal override void MakeGore(Particle p, Character targ, HitGore hitGore, int block)
        {
            // A blocked large crush makes sparks and returns without calling the base gore, while
            // an unblocked one adds two sounds and an extra stab aimed back along a quarter of the
            // trajectory before base gore runs.
            switch (p.aux)
            {
                case 31: // large crush
                    if (block > 0)
                    {
                        hitGore.MakeSparks(p, targ, block);
                        return;
                    }
                    else
                    {
                        Sound.PlaySnd(Sound.sfxIdx, "crush", p.loc);
                        Sound.PlaySnd(Sound.sfxIdx, "crunch", p.loc);
                        hitGore.MakeStab(p.loc, p.traj * -0.25f, p.owner, targ); // extra stab
                    }
                    break;
            }
            base.MakeGore(p, targ, hitGore, block);
        }
        public override int GetBludgeon(Particle p)
        {
            // Only aux 31 overrides the bludgeon level; every other aux uses the base value.
            switch (p.aux)
            {
                case 31: // stone guard
                    return 2;
            }
            return base.GetBludgeon(p);
        }
        public override int GetBigHit(Particle p)
        {
            // Fireball, elemental nuke and large crush share big-hit level 3; all others fall back
            // to the base.
            switch (p.aux)
            {
                case 2: // fireball
                case 21: // elemental nuke
                case 31: // large crush
                    return 3;
            }
            return base.GetBigHit(p);
        }
        public override float GetPoiseAtk(Particle p)
        {
            // Per-aux poise damage ranges from 6 to 16, and any aux not listed uses the base
            // value.
            switch (p.aux)
            {
                case 10: // deathGuard
                    return 16;
                case 31: // stoneGuard
                    return 12;
                case 20: // slingSap explode
                    return 6;
                case 2: // Fire Ball (guard attack or unguarded major attack)                       
                    return 12;
                case 9:
                    return 12;
            }
            return base.GetPoiseAtk(p);
        }
        public override void Draw(Particle p, float brite)
        {
            // used in most, but not all
            float depth = ScrollManager.cannedDepth[0] * p.size;

            Vector2 screenLoc = ScrollManager.GetScreenLoc(p.loc, 0);
            float alpha = 1f; // opacity
            float R = 1f; // red
            float G = 1f; // green
            float B = 1f; // blue
            float xSc = 1f; // default size - x
            float ySc = 1f; // default size - y
            float rotation = p.rotation;
            float glowR = 0; // glow effects
            float glowDepth = 0; // glow effects

            float rand; // for some temp stuff
            switch (p.aux)
            {
                case 11: // Elemental Ring
                    G = 1;
                    R = 0;
                    B = 0;
                    ySc = 0.5f;
                    xSc = 3f;
                    // The ring starts at frame 0.5, so its alpha begins at 0.375 and fades
                    // linearly to 0.
                    alpha = p.frame * 0.75f;
                    break;

                case 21: // geoInvulMode aura
                    // With Init frame 0.5 this alpha starts at 2.5 and does not fall below 1 until
                    // frame drops under 0.2.
                    alpha = p.frame * 5f;
                    break;

                case 23:
                    // Flags is overwritten during drawing, so the final Draw always receives 0 for
                    // this aux whatever Init chose.
                    p.flags = 0;
                    ySc = 0.5f;
                    G = 0.9f;
                    B = 0.8f;

                    R = 1;
                    G = 0.5f;
                    B = 0.5f;
                    break;

                case 9: // banditConjurer arrow                           
                    // The arrow stays hidden for its first 0.03 s, since Init starts it at 0.5,
                    // and then fades in between frame 0.47 and 0.42; at 0.45, alpha is 0.9 times
                    // (0.02×20)=0.4, giving 0.36.
                    if (p.frame > 0.47f)
                    {
                        return;
                    }
                    xSc = xSc * 2.5f;
                    ySc = ySc + (0.5f - p.frame) * 1.5f;
                    alpha = p.frame * 2;
                    if (alpha > 1f) alpha = 1f;
                    if (p.frame > 0.42f)
                    {
                        alpha *= (0.47f - p.frame) * 20;
                    }
                    // The extra layer draws before the main sprite, using flags%3 so the 1..3
                    // flags from Init give 1, 2 and 0 offsets from 63.
                    Textures.tex[ParticleManager.spritesTexIdx].Draw(screenLoc, p.flags % 3 + 63, new Vector2(xSc * 0.5f, ySc * 0.75f), rotation, p.frame, 1, p.frame, alpha * 2, 0.65005004f);
                    R = p.frame * 0.1f;
                    G = p.frame * 0.2f;
                    B = p.frame * 0.1f;
                    break;

                case 15: // Electric Shock Hazard aura
                    R = 1;
                    G = 0.9f;
                    B = 1;
                    alpha = p.frame * 5f;
                    break;

                case 6: // Lightning Ball (guard attack)
                    R = 0;
                    ySc = 0.2f;
                    alpha = p.frame;
                    break;

                case 10: // Lightning Ball 2 (death guard)
                    R = 1;
                    G = 0.8f;
                    B = 0.8f;
                    alpha = p.frame;
                    // During the hitting phase an extra layer flashes with alpha (frame−0.7)×35,
                    // e.g. 0.7 at frame 0.72, fading to 0 as the ball stops dealing damage.
                    if (p.frame > 0.7f)
                    {
                        Textures.tex[ParticleManager.spritesTexIdx].Draw(screenLoc, 193, new Vector2(xSc, ySc) * depth,
                            rotation, R, G, B, (p.frame - 0.7f) * 35, 0.65005004f);
                    }
                    break;

                case 31: // sludgeGuard
                    alpha = p.frame * 2f;
                    break;

                case 20: // slinSap explode
                    // Flags is re-rolled on every draw, so the sprite cell flickers among the
                    // three choices each frame.
                    p.flags = hv.GetRandomIntIncl(43, 45);
                    B = 0f;

                    // Alpha rises from 0 at frame 1 to 0.5 at frame 0.5, holds at 1 during the
                    // 0.4–0.5 hit window, then falls from 0.4 to 0.
                    if (p.frame > 0.5f)
                    {
                        alpha = 1 - p.frame;
                    }
                    else if (p.frame > 0.4f)
                    {
                        alpha = 1;
                    }
                    else
                    {
                        alpha = p.frame;
                    }

                    depth = ScrollManager.cannedDepth[0];

                    // Size is used as width here, so a size of 200 gives xSc 1, and the height is
                    // fixed at a quarter.
                    xSc = p.size * 0.005f;
                    ySc = 0.25f;
                    rotation = rotation + hv.GetRandomFloat(-0.2f, 0.2f); // jitter

                    break;

                case 24: // vineDeSap                    
                    R = 0.5f;
                    G = 0.5f;
                    B = 0.5f;
                    alpha = p.frame * 2;
                    ySc = 0.25f;
                    break;

                case 5: // thunderAdd
                    R = 0.6f;
                    G = 0.5f;
                    B = 0.4f;
                    alpha = p.frame * 2;
                    break;

                case 2: // Fireball
                    // Above frame 0.72 the width grows from 0.2 at the Init frame of 0.8 to 1.0 at
                    // 0.72; below 0.7 it widens further by 0.7 minus frame.
                    if (p.frame > 0.72f)
                    {
                        xSc = (0.82f - p.frame) * 10; // becomes more solid as it dies
                    }
                    if (p.particleType == 7) // projectile
                    {
                        R = 0;
                        G = 1;
                        B = 0.25f;
                        ySc = 0.5f + (1 - p.frame) * 0.5f;
                    }
                    else // aura
                    {
                        // As frame falls from 0.8 to 0, red rises from 0.2 to 0.5 and green from
                        // 0.3 to 0.5.
                        R = 0.2f + ((0.8f - p.frame) / 0.8f) * 0.3f; // maxes out at 0.5
                        G = 0.3f + ((0.8f - p.frame) / 0.8f) * 0.2f; // maxes out at 0.5
                        B = 0.5f;
                        ySc = 0.5f + (1 - p.frame) * 0.5f;
                    }
                    if (p.frame < 0.7f)
                    {
                        xSc = xSc + (0.7f - p.frame);
                    }
                    if (p.frame < 0.5f)
                    {
                        alpha = p.frame * 2;
                    }
                    break;
                case 4: // venom
                    // Venom draws its three layers itself and returns, so the shared final draw
                    // never runs for it; alpha grows as frame falls, and in the last 0.1 s it is
                    // scaled toward 0 while the layers jitter by up to 20 units, e.g. frame 0.05
                    // gives 0.95×0.5=0.475.
                    alpha = 1 - p.frame;
                    rand = 0f;
                    if (p.frame < 0.1f)
                    {
                        alpha = alpha * (p.frame / 0.1f);
                        rand = 20;
                    }
                    Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc + hv.GetRandomVec2(-1f, 1f, -1f, 1f) * rand, 0), 57, new Vector2(xSc, ySc) * depth * (1.2f + p.frame * 0.1f), p.rotation + p.frame, 0, 1, 0, alpha, 0.65005004f);
                    Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc + hv.GetRandomVec2(-1f, 1f, -1f, 1f) * rand, 0), 58, new Vector2(xSc, ySc) * depth * (1.2f - p.frame * 0.1f), p.rotation + p.frame * 2f, 0, 1, 0, alpha, 0.65005004f);
                    Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc + hv.GetRandomVec2(-1f, 1f, -1f, 1f) * rand, 0), 0, new Vector2(xSc, ySc) * depth, p.rotation, 0, 0, 0, alpha * 2, 0.65005004f);
                    return;
                case 1: // Healing Sparkle
                    alpha = p.frame * 5;
                    if (p.frame < 0.3f)
                    {
                        ySc += hv.GetRandomFloat(1f, 2f);
                    }
                    // Alpha is frame×5, so the sparkle stops drawing once frame drops below 0.1,
                    // though it keeps updating until frame reaches 0.
                    if (alpha < 0.5f)
                    {
                        return;
                    }
                    break;

                case 14: // Death Sparkle
                    alpha = p.frame;
                    break;

                case 18: // FencersInfluence hit 
                    // Starting from Init frame 0.3, the fade-in factor (0.3−frame)×20 takes alpha
                    // from 0 at 0.3 to 0.375 at 0.25, where the plain frame×1.5 curve takes over.
                    alpha = p.frame * 1.5f; ;
                    if (p.frame > 0.25f)
                    {
                        alpha *= (0.3f - p.frame) * 20;
                    }
                    B = 1;
                    G = 1;
                    // skill magic are white
                    if (p.flags >= 9 && p.flags <= 16)
                    {
                        R = 0.1f;
                    }
                    // vengeful rune blow = blud? red
                    if (p.particleType == 5)
                    {
                        R = 1;
                        G = 0;
                        B = 0;
                    }
                    break;
                case 3: // fireGuardHit/hellFireGuardHit
                case 22:
                case 33:
                    R = 1;
                    G = 1;
                    B = 0.25f;
                    if (p.aux == 22)
                    {
                        G = 0.4f;
                        B = 0.4f;
                    }
                    else if (p.aux == 33)
                    {
                        G = 0.6f;
                        R = 0.5f;
                        B = 1f;
                    }

                    // Frame starts at 1 for these auras, so alpha is 1.1 at spawn, drops to 0.09
                    // by frame 0.9, and then fades slowly as frame×0.1.
                    alpha = p.frame * 0.1f;
                    if (p.frame > 0.9f)
                    {
                        alpha = alpha + (p.frame - 0.9f) * 10;
                    }

                    // Scales are re-rolled on every draw, which makes the aura pulse slightly from
                    // frame to frame.
                    ySc = hv.GetRandomFloat(1.7f, 1.8f);
                    xSc = hv.GetRandomFloat(1.7f, 1.8f);
                    if (p.frame > 0.8f)
                    {
                        // white flash at head
                        Textures.tex[ParticleManager.spritesTexIdx].Draw(screenLoc, 0, new Vector2(xSc * 4, ySc) * depth, rotation, R, G, B, (p.frame - 0.8f) * 2, 0.65005004f);
                    }
                    break;

                case 17: // triStarEnergy
                    G = 0.75f;
                    // Init's random rDir tints each particle; rDir 1 gives R 1 and B 0.5, and rDir
                    // −1 gives the reverse.
                    R = 0.75f + p.rDir * 0.25f;
                    B = 0.75f - p.rDir * 0.25f;
                    ySc = 0.25f;
                    alpha = p.frame * 2;
                    break;
            }
            // glow
            if (glowR > 0)
            {
                GameSessionMgr.gameSession.mapMgr.glowMgr.Add(0, screenLoc, glowR, glowR, glowR, ScrollManager.cannedDepth[0] * glowDepth);
            }
            // do the final draw
            Textures.tex[ParticleManager.spritesTexIdx].Draw(screenLoc, p.flags, new Vector2(xSc, ySc) * depth, rotation, R, G, B, alpha, 0.65005004f);
        }
    }
}
