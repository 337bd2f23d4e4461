/*
 * Runs the visual and hit behaviour of many particle variants, with the variant chosen by p.aux.
 * Init seeds each particle's fields, and Update applies per-variant motion after base.Update has
 * run. Draw turns those fields into a tinted, scaled sprite, while PopulateHVals, GetPoiseAtk and
 * GetBigHit supply hit data for the hitting variants. No state lives in the class itself:
 * everything passes through the Particle's fields. p.flags doubles as the sprite index in Draw,
 * and p.frame is used as both a timer and the base alpha.
 */
using System;
using CommonMonoGame;
using Common;
using ProjectMage.character;
using ProjectMage.hit;
using ProjectMage.texturesheet;
namespace ProjectMage.particles.particles.magic
{
    public class MagicBombTrail : BaseParticle
    {
        /// <summary>
        /// Face values read from p.face when aux is 6; they choose the sprite index and starting
        /// rotation in Init, and the big ring gets its own Update and Draw path.
        /// </summary>
        public const int FACE_TIME_BIG_RING = 0, FACE_TIME_LEFT_COLUMN_BIT = 1, FACE_TIME_RIGHT_COLUMN_BIT = 2,
            FACE_TIME_FRONT_COLUMN_BIT = 3, FACE_TIME_BACK_COLUMN_BIT = 4;

        public override
            void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int aux, int owner)
        {
            // Every field is first copied from the arguments so that the aux cases below only need
            // to override what differs; auxes with no case keep these values and frame 1.
            p.loc = loc;
            p.traj = traj;
            p.flags = flags;
            p.aux = aux;
            p.size = size;
            p.rotation = rotation;
            p.owner = owner;
            p.frame = 1;
            switch (p.aux)
            {
                case 44:
                    // The incoming size becomes the starting frame, and size is then replaced, so
                    // callers pass this variant's lifetime through the size argument.
                    p.frame = p.size;
                    p.rDir = hv.GetRandomFloat(-0.3f, 0.3f);
                    // This tests the flags argument, not p.flags; a zero argument marks the
                    // variant with flags 31, which Update and Draw check to give it stronger
                    // damping and a tall, brighter shape.
                    if (flags == 0)
                    {
                        p.flags = 31;
                        p.rDir = hv.GetRandomFloat(-1f, 1f);
                    }
                    else
                        p.flags = hv.GetRandomIntIncl(9, 16);
                    p.size = hv.GetRandomFloat(0.5f, 1f);
                    break;
                case 23:
                    p.frame = 0.5f;
                    p.flags = hv.GetRandomIntIncl(150, 153);
                    p.rDir = hv.GetRandomFloat(-1f, 1f);
                    break;
                case 38:
                    p.frame = hv.GetRandomFloat(0.3f, 0.5f);
                    p.rDir = hv.GetRandomFloat(-1f, 1f);
                    p.size = hv.GetRandomFloat(0.7f, 1f);
                    p.flags = hv.GetRandomIntIncl(9, 16);
                    break;
                case 10:
                    p.frame = 0.15f;
                    p.size = hv.GetRandomFloat(0.5f, 1f);
                    break;
                case 19:
                    p.size = hv.GetRandomFloat(1f, 2);
                    p.flags = hv.GetRandomIntIncl(9, 16);
                    p.frame = 1;
                    p.rotation = hv.GetRandomFloat(0, 2 * (float)Math.PI);
                    p.rDir = hv.GetRandomFloat(-3, 3);
                    break;
                case 6:
                    // The flags argument carries the face here, and p.flags is then overwritten
                    // with the sprite index for that face.
                    p.face = p.flags;
                    p.rotation = 0f;
                    switch (p.face)
                    {
                        case MagicBombTrail.FACE_TIME_BIG_RING:
                            // The ring starts at frame 7.5 with no trajectory, so it stays in
                            // place; Draw splits its look at frame 5.
                            p.frame = 1.5f * 5;
                            p.flags = 203;
                            p.traj = new Vector2();
                            break;
                        case MagicBombTrail.FACE_TIME_LEFT_COLUMN_BIT:
                        case MagicBombTrail.FACE_TIME_RIGHT_COLUMN_BIT:
                            p.flags = 204;
                            p.frame = 0.5f;
                            p.traj = hv.GetRandomVec2(0, 0, -40, 40);
                            // Right and back bits share their sprite with left and front and are
                            // only turned a half turn.
                            if (p.face == MagicBombTrail.FACE_TIME_RIGHT_COLUMN_BIT)
                                p.rotation = (float)Math.PI;
                            break;
                        case MagicBombTrail.FACE_TIME_FRONT_COLUMN_BIT:
                        case MagicBombTrail.FACE_TIME_BACK_COLUMN_BIT:
                            p.flags = 205;
                            p.frame = 0.5f;
                            p.traj = hv.GetRandomVec2(0, 0, -40, 40);
                            if (p.face == MagicBombTrail.FACE_TIME_BACK_COLUMN_BIT)
                                p.rotation = (float)Math.PI;
                            break;
                    }
                    p.rDir = 0;
                    p.size = size;
                    break;
                case 18:
                    p.flags = hv.GetRandomIntIncl(9, 16);
                    p.size = hv.GetRandomFloat(1.25f, 1.75f);
                    p.rDir = hv.GetRandomFloat(-0.75f, 0.75f);
                    p.frame = 1;
                    p.face = 0;
                    break;
                case 34:
                case 36:
                    p.flags = hv.GetRandomIntIncl(9, 16);
                    p.size = hv.GetRandomFloat(1f, 1.25f);
                    p.rDir = hv.GetRandomFloat(-0.75f, 0.75f);
                    p.frame = 1;
                    p.face = 0;
                    break;
                case 17:
                    p.frame = 0.5f;
                    p.flags = 0;
                    break;
                case 20:
                    p.frame = hv.GetRandomFloat(0.5f, 1);
                    p.flags = hv.GetRandomIntIncl(94, 95);
                    p.size = 1;
                    break;
                case 26:
                    p.frame = hv.GetRandomFloat(0.5f, 1);
                    p.flags = hv.GetRandomIntIncl(9, 16);
                    p.size = 1;
                    break;
            }

            // base.Init gets the caller's original arguments, not the per-aux values just written
            // into p.
            base.Init(p, loc, traj, size, rotation, flags, aux, owner);
        }

        public override void Update(Particle p, float frameTime)
        {
            // The frame before base.Update is kept so the cases below can tell how far it moved
            // during this call.
            float hold = p.frame;
            base.Update(p, frameTime);
            // base.Update may clear exists; no variant logic runs on a removed particle.
            if (!p.exists)
                return;
            switch (p.aux)
            {
                case 6:
                    if (p.face == (int)FACE_TIME_BIG_RING)
                    {
                        // Only for a player-owned ring: when frame is inside (3.85, 4.85) it drops
                        // by one, so the ring skips that second, as MagicBombFarm's timer does.
                        if (p.owner > -1 && CharMgr.character[p.owner].playerIdx > -1 && p.frame > 3.85f && p.frame < 4.85f)
                            p.frame--;
                        break;
                    }
                    // Init sets rDir to 0 for aux 6, so this test reduces to frame - 0.5 < 5, the
                    // same value Draw calls elapsed.
                    if (p.rDir - (0.5f - p.frame) < 5f)
                    {
                        // The frame is rebuilt from hold, discarding whatever base.Update left in
                        // it, and loc is moved back by half of traj times frameTime.
                        p.frame = hold - (frameTime / 2f);
                        p.loc -= (p.traj * (frameTime / 2f));
                    }
                    break;
                case 10:
                    // The || short-circuits, so HitManager.CheckHit only runs when
                    // CharCols.TestCol reports nothing; either result removes the particle.
                    if (CharCols.TestCol(p.loc, false, 0f) || HitManager.CheckHit(p))
                        p.exists = false;
                    break;
                case 23:
                    // Damping only happens on calls where frame crosses a 1/30 step. For example,
                    // hold 0.50 gives 15 and frame 0.49 gives 14 (from 14.7), so traj shrinks
                    // once.
                    if ((int)((p.frame) * 30) != (int)((hold) * 30))
                        p.traj *= 0.9f;
                    p.rotation += p.rDir * frameTime;
                    break;
                case 20:
                    if ((int)((p.frame) * 30) != (int)((hold) * 30))
                        p.traj *= 0.65f;
                    // Size grows by twice the frame time on every call, whether or not a damping
                    // step fired.
                    p.size += frameTime * 2;
                    break;
                case 26:
                    if ((int)((p.frame) * 30) != (int)((hold) * 30))
                        p.traj *= 0.9f;
                    p.size += frameTime * 2;
                    break;
                case 18:
                    p.rotation += p.rDir * frameTime;
                    // Init sets face 0 for aux 18, which gives the 0.9 damping; any other face
                    // damps harder at 0.75.
                    if (p.face == 0)
                    {
                        if ((int)(p.frame * 30) != (int)(hold * 30))
                            p.traj *= 0.9f;
                    }
                    else
                    {
                        if ((int)(p.frame * 30) != (int)(hold * 30))
                            p.traj *= 0.75f;
                    }
                    // traj.Y falls by 200 per unit of frame time on every call, on top of the
                    // stepped damping.
                    p.traj.Y -= (frameTime * 200);
                    break;
                case 19:
                    p.rotation += p.rDir * frameTime;
                    p.traj.Y += frameTime * 300;
                    break;
                case 44:
                    if ((int)((p.frame) * 30) != (int)((hold) * 30))
                        p.traj *= 0.95f;
                    p.rotation += p.rDir * frameTime;
                    // On the same step, the flags-31 variant is damped a second time, so traj is
                    // scaled by 0.95 * 0.85 = 0.8075.
                    if (p.flags == 31 && (int)(p.frame * 30) != (int)(hold * 30))
                        p.traj *= 0.85f;
                    break;
                case 34:
                case 36:
                    p.rotation += p.rDir * frameTime;
                    if (p.face == 0)
                    {
                        if ((int)(p.frame * 30) != (int)(hold * 30))
                            p.traj *= 0.9f;
                    }
                    else
                    {
                        if ((int)(p.frame * 30) != (int)(hold * 30))
                            p.traj *= 0.75f;
                    }
                    p.traj.Y -= (frameTime * 200);
                    break;
                case 17:
                    // This variant steps on 1/60 boundaries, twice as often as the others; calls
                    // that cross no boundary skip both the damping and the hit test.
                    if ((int)((p.frame) * 60) == (int)((hold) * 60))
                        break;
                    p.traj *= 0.8f;
                    // Hits are only tested while frame is above 0.35, which is also where Draw
                    // forces full alpha.
                    if (p.frame > 0.35f)
                        HitManager.CheckHit(p);
                    break;
                case 38:
                    p.rotation += p.rDir * frameTime;
                    p.traj.Y += 100 * frameTime;
                    break;
            }
        }

        public override float GetPoiseAtk(Particle p)
        {
            // Only aux 10 and 17 override poise; every other variant uses the base value.
            switch (p.aux)
            {
                case 10:
                    return 19;
                case 17:
                    return 12;
            }
            return base.GetPoiseAtk(p);
        }

        public override int GetBigHit(Particle p)
        {
            switch (p.aux)
            {
                case 10:
                case 17:
                    return 4;
            }
            return base.GetBigHit(p);
        }

        public override bool NeedsHVals(Particle p)
        {
            // Always true, so PopulateHVals is consulted for every variant of this class.
            return true;
        }

        public override void PopulateHVals(float[] hVals, Particle p)
        {
            // With no valid or living owner, hVals is left exactly as it was passed in.
            if (p.owner > -1 && CharMgr.character[p.owner].exists)
            {
                character.Character ch = CharMgr.character[p.owner];
                Bestiary.monsters.MonsterDef mDef = Bestiary.monsters.MonsterCatalog.monsterDef[ch.monsterIdx];
                float mAtk = 1f;
                // A monster definition of type 1 takes the monster path even if the character also
                // has a player index, because the player check is an else-if.
                if (mDef.type == 1)
                    mAtk = GetMonsterAttackPower(ch, mDef);
                else if (ch.playerIdx > -1)
                {
                    player.Player pl = ch.GetPlayer();
                    // A player's values come from the weapon slot of their equipment, and every
                    // entry is then scaled. For example, aux 19 keeps 10% of each value, aux 7
                    // keeps 20%, and other auxes keep all of it.
                    pl.equipment.PopulateHVals(hVals, pl.equipment.GetWeaponSlotIdx(), true, true);
                    float mult = 1f;
                    switch (p.aux)
                    {
                        case 7:
                            mult = 0.2f;
                            break;
                        case 19:
                            mult = 0.1f;
                            break;
                    }
                    for (int i = 0; i < hVals.Length; i++)
                        hVals[i] *= mult;
                    // Returning here means the aux table below is only used for non-player owners.
                    return;
                }
                // Non-player, non-type-1 owners keep mAtk at 1. Each case writes only its listed
                // slots and leaves the others untouched: for example, mAtk 40 with aux 10 puts 34
                // into hVals[1] and hVals[5].
                switch (p.aux)
                {
                    case 17:
                        hVals[2] = mAtk * 0.5f;
                        hVals[4] = mAtk * 0.5f;
                        return;
                    case 10:
                        hVals[1] = mAtk * 0.85f;
                        hVals[5] = mAtk * 0.85f;
                        return;
                    case 6:
                        hVals[1] = mAtk * 0.5f;
                        hVals[0] = mAtk * 0.5f;
                        return;
                    case 20:
                        hVals[4] = mAtk * 0.5f;
                        hVals[3] = mAtk * 0.5f;
                        return;
                    case 26:
                        hVals[5] = mAtk;
                        return;
                }
                // Auxes with no case put the full attack value into slot 0.
                hVals[0] = mAtk;
            }
        }

        public override void Draw(Particle p, float brite)
        {
            // The scale grows with p.size on top of the first canned depth; aux 6 can enlarge it
            // further near the end of its elapsed range.
            float depth = ScrollManager.cannedDepth[0] * p.size;
            Vector2 loc = Common.ScrollManager.GetScreenLoc(p.loc, 0);
            float alpha = p.frame;
            float r = 1, g = 1, b = 1, hScale = 1, vScale = 1, rotation = p.rotation;
            int idx = p.flags;
            float glowSize = 0, glowDepth = 0;
            switch (p.aux)
            {
                case 6:
                    if (p.face == (int)FACE_TIME_BIG_RING)
                    {
                        float rot = p.frame;
                        // At frame 5 and below, rot drifts by 0.1 per unit of frame, and g and b
                        // ramp above 4.5. For example, at frame 5 g is 0.8 + 0.5*2*0.2 = 1.0 and b
                        // is 0.5 + 0.5*2*0.5 = 1.0.
                        if (p.frame <= 5)
                        {
                            alpha = 1;
                            rot = 5 - (0.5f - p.frame) * 0.1f;
                            r = 1;
                            g = 0.8f;
                            b = 0.5f;
                            if (p.frame > 4.5f)
                            {
                                g += (p.frame - 4.5f) * 2f * 0.2f;
                                b += (p.frame - 4.5f) * 2f * 0.5f;
                            }
                            if (p.frame < 0.5f)
                                alpha = p.frame * 2;
                        }
                        else
                        {
                            rot = p.frame;
                            // Above frame 5, alpha is (7.5 - frame)/1.5: 0 at frame 7.5 and 1 at
                            // frame 6.
                            alpha = (7.5f - p.frame) / 1.5f;
                        }
                        for (int i = 0; i < 4; i++)
                        {
                            // The four copies sit a quarter turn apart (0, π/2, π and 3π/2), all
                            // offset by rot.
                            float angle = (float)i / 4f * 2.0f * (float)Math.PI + rot;
                            texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(
                                loc,
                                idx,
                                depth * new Vector2(hScale, vScale),
                                angle,
                                r,
                                g,
                                b,
                                alpha,
                                0.65005004f);
                        }
                        return;
                    }
                    r = 1;
                    g = 0.8f;
                    b = 0.5f;
                    // This gives a triangle that peaks at frame 0.25. For example, frame 0.4 gives
                    // (0.5 - 0.4)*4 = 0.4, and frame 0.1 gives 0.4.
                    alpha = (p.frame > 0.25f ? 0.5f - p.frame : p.frame) * 4f;
                    float elapsed = p.rDir - (0.5f - p.frame);
                    if (elapsed > 5)
                    {
                        g = 1;
                        b = 1;
                        // Past elapsed 5 the sprite turns white and alpha is scaled by (7 -
                        // elapsed)/4, which reaches 0 at elapsed 7.
                        alpha *= (7 - elapsed) * 0.5f * 0.5f;
                        break;
                    }
                    if (elapsed > 4.5f)
                    {
                        g += (elapsed - 4.5f) * 2 * 0.2f;
                        b += (elapsed - 4.5f) * 2 * 0.5f;
                        alpha += (elapsed - 4.5f) * 2 * 2;
                        if (elapsed > 4.8f)
                        {
                            depth *= (elapsed - 4.8f) * 0.1f + 1f;
                            // Above elapsed 4.8 the sprite grows and its screen position is offset
                            // each draw by hv.GetRandomVec2(-1, 1, -1, 1), scaled by (elapsed -
                            // 4.8)*20 + 1.
                            loc = ScrollManager.GetScreenLoc(p.loc + hv.GetRandomVec2(-1, 1, -1, 1) * ((elapsed - 4.8f) * 20 + 1f), 0);
                        }
                    }
                    break;
                case 19:
                    // The parity of the sprite index picks one of two tints.
                    if (idx % 2 == 0)
                    {
                        r = 0.6f;
                        g = 0.4f;
                        b = 0.6f;
                    }
                    else
                    {
                        r = 0.4f;
                        g = 0.6f;
                        b = 0.4f;
                    }
                    if (p.frame > 0.8f)
                        alpha = (1 - p.frame) * 5;
                    alpha *= 0.3f;
                    break;
                case 23:
                    r = 1;
                    g = 0.5f;
                    b = 0.5f;
                    alpha = p.frame * 3;
                    break;
                case 38:
                    r = 0.6f;
                    g = 0.5f;
                    b = 0.6f;
                    break;
                case 20:
                    b = 0;
                    break;
                case 17:
                    vScale = 0.1f;
                    // The height grows from 0 up to 0.1 over frames 0 to 0.25, while the width is
                    // 0.1 plus the frame.
                    if (p.frame < 0.25f)
                        vScale *= p.frame / 0.25f;
                    hScale = 0.1f + p.frame;
                    if (p.frame > 0.35f)
                        alpha = 1;
                    break;
                case 18:
                    // Face 1 drops green and blue, and any other face drops red; both are squashed
                    // to 0.4 height and fade the same way above frame 0.8.
                    if (p.face == 1)
                    {
                        g = 0;
                        b = 0f;
                        vScale = 0.4f;
                        if (p.frame > 0.8f)
                            alpha *= (1 - p.frame) * 5;
                        break;
                    }
                    vScale = 0.4f;
                    r = 0f;
                    if (p.frame > 0.8f)
                        alpha *= (1 - p.frame) * 5;
                    break;
                case 34:
                    r = 0.8f;
                    g = 1f;
                    b = 0.9f;
                    hScale = 2f;
                    break;
                case 36:
                    r = 1f;
                    g = 0.8f;
                    b = 0.6f;
                    hScale = 2f;
                    break;
                case 44:
                    r = 0.6f;
                    g = 0.8f;
                    b = 1;
                    hScale = 2;
                    vScale = 0.6f;
                    // Alpha is a triangle that peaks at 0.5 when frame is 0.5, then scaled by 1.2.
                    // The flags-31 variant instead uses frame*2 and a 3x height.
                    if (p.frame > 0.5f)
                        alpha = 1 - p.frame;
                    else
                        alpha = p.frame;
                    alpha *= 1.2f;
                    if (p.flags == 31)
                    {
                        alpha = p.frame * 2;
                        vScale = 3.0f;
                        r = 0.6f;
                    }
                    break;
                case 10:
                    r = 1;
                    g = 0.9f;
                    b = 0.9f;
                    // The sprite index is fixed here instead of using p.flags. alpha = frame*10
                    // exceeds 1 above frame 0.1, so at Init's frame of 0.15 it is 1.5.
                    idx = 193;
                    alpha = p.frame * 10;
                    break;
            }
            if (glowSize > 0)
                ProjectMage.gamestate.GameSessionMgr.gameSession.mapMgr.glowMgr.Add(
                    0, loc, glowSize, glowSize, glowSize, ScrollManager.cannedDepth[0] * glowDepth, 0);
            // The single-sprite path for every variant except the ring, drawn at the same layer
            // value as the ring's copies.
            texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(loc, idx,  depth * new Vector2(hScale, vScale), rotation, r, g, b, alpha, 0.65005004f);
        }
    }
}
