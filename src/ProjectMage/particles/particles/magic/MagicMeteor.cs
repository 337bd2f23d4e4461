/*
 * Runs several projectile and effect behaviours chosen by p.aux (1, 12, 17, 33, 35, 45), all in
 * one particle class. Update saves the location and frame, lets base.Update advance the particle,
 * then hands off to a per-aux routine. Those routines act when frame crosses a threshold, and
 * frame is treated as counting down. Some aux values repurpose fields: p.flags holds a sprite
 * index or, for aux 45, a target character index, and p.face acts as a one-shot flag for aux 17.
 * The proc, poise and big-hit queries and PopulateHVals supply combat values per aux. Draw renders
 * each aux with its own sprites and fades.
 */
#region using

using Common;
using ProjectMage.hit;
using ProjectMage.sfx;
using ProjectMage.texturesheet;

#endregion

namespace ProjectMage.particles.particles.magic
{
    public class MagicMeteor : BaseParticle
    {
        #region Public Methods

        /// <summary>
        /// Every field is set from the arguments first, and the switch then overrides what a given
        /// aux needs. Aux 45 starts at frame 2 so it has an aiming phase before launch. Aux 17 sets
        /// face = 1 to arm UpdateLight's single hit.
        /// </summary>
        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int aux,
            int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.flags = flags;
            p.aux = aux;
            p.size = size;
            p.rotation = rotation;
            p.owner = owner;
            p.frame = 1f;
            switch (p.aux)
            {
                case 45:
                    p.frame = 2f;
                    // For aux 45, p.flags stores the character index returned by
                    // FindNearestTarget. UpdateGold reads it as the homing target, and -1 skips
                    // homing.
                    p.flags = FindNearestTarget(p, true);
                    break;
                case 12:
                    p.flags = hv.GetRandomIntIncl(34, 36);
                    p.size = hv.GetRandomFloat(0.15f, 0.4f);
                    p.rotation = hv.GetRandomFloat(-1f, 1f);

                    break;
                case 33:
                    p.frame = 1f;
                    break;
                case 17:
                    p.frame = 0.25f;
                    p.face = 1;
                    p.flags = hv.GetRandomIntIncl(9, 16);
                    break;
                case 1:
                    p.size = 1f;
                    break;
                case 35:
                    p.frame = hv.GetRandomFloat(1.5f, 1.6f);
                    p.flags = hv.GetRandomIntIncl(154, 171);
                    p.rDir = hv.GetRandomFloat(-1f, 1f);
                    break;
            }

            base.Init(p, loc, traj, size, rotation, flags, aux, owner);
        }

        public override void Update(Particle p, float frameTime)
        {
            // loc and pFrame are captured before base.Update. The crossing tests below compare
            // against them, and the aux 1 impact sound plays at loc.
            Vector2 loc = p.loc;
            float pFrame = p.frame;
            base.Update(p, frameTime);
            // Once base.Update clears exists, none of the aux behaviour runs for that particle.
            if (!p.exists)
            {
                return;
            }

            switch (p.aux)
            {
                case 35:
                    p.rotation += p.rDir * frameTime;
                    // This fires on the single Update where frame passes down through 0.25. That
                    // gives one thud chance (40%), one hit check and one burst per particle.
                    if (pFrame > 0.25f &&
                        p.frame <= 0.25f)
                    {
                        if (hv.CoinToss(0.4f))
                            Sound.PlaySnd(Sound.sfxIdx, "thud", p.loc);

                        HitManager.CheckHit(p);
                        ParticleManager.AddRefractParticle(112, p.loc,
                            hv.GetRandomVec2(-1f, 1f, -1f, 1f) * 4000f, 0f, 0f, p.flags, p.aux,
                            p.owner);
                    }

                    break;
                case 45:
                    UpdateGold(p, frameTime, pFrame);
                    break;
                case 12:
                    UpdateBooks(p, frameTime, pFrame);
                    break;
                case 33:
                    UpdateSkyLit(p, frameTime, pFrame);
                    break;
                case 17:
                    UpdateLight(p, frameTime, pFrame);
                    break;
                case 1:
                    // Comparing whole thirtieths of frame spawns trail puffs about 30 times per
                    // unit of frame, whatever the frame rate. Example: pFrame 0.70 gives 21 and
                    // frame 0.68 gives 20, so a puff spawns.
                    if ((int)(p.frame * 30f) != (int)(pFrame * 30f))
                    {
                        ParticleManager.AddNormalParticle(
                            112,
                            p.loc,
                            hv.GetRandomVec2(-1f, 1f, -1f, 1f) * 50f,
                            hv.GetRandomFloat(1f, 1.2f),
                            p.rotation, p.flags, p.aux, p.owner);

                        if (hv.CoinToss(0.4f))
                        {
                            ParticleManager.AddAdditiveParticle(
                                102,
                                p.loc + hv.GetRandomVec2(-1f, 1f, -1f, 1f) * 30f,
                                p.traj * 0.25f + hv.GetRandomVec2(-1f, 1f, -1f, 1f) *
                                250f,
                                hv.GetRandomFloat(0.3f, 0.6f),
                                0f, p.flags, p.aux, p.owner);
                        }
                    }

                    // If the terrain test succeeds, the || skips CheckHit. Either result ends the
                    // meteor with a sound and five pairs of burst particles.
                    if (ProjectMage.character.CharCols.TestCol(p.loc, true) ||
                        HitManager.CheckHit(p))
                    {
                        Sound.PlaySnd(Sound.sfxIdx, "firebase", loc);
                        p.exists = false;

                        for (int i = 0;
                             i < 5;
                             i++)
                        {
                            ParticleManager.AddNormalParticle(
                                112,
                                p.loc,
                                hv.GetRandomVec2(-1f, 1f, -1f, 1f) * 150f,
                                hv.GetRandomFloat(1.5f, 1.8f),
                                p.rotation, p.flags, p.aux, p.owner);
                            ParticleManager.AddAdditiveParticle(
                                102,
                                p.loc,
                                hv.GetRandomVec2(-1f, 1f, -1f, 1f) * 850f,
                                hv.GetRandomFloat(1.5f, 1.8f),
                                p.rotation, p.flags, p.aux, p.owner);
                        }
                    }

                    break;
            }
        }

        /// <summary>
        /// Aux 45 has three phases as frame falls from 2. Above 1.5 it only homes. From 1.5 down to
        /// 1 it also moves opposite traj. At 1 it launches, then falls under added downward speed
        /// until it strikes terrain or a target.
        /// </summary>
        private void UpdateGold(Particle p, float frameTime, float pFrame)
        {
            // At launch the heading gets up to ±0.1 of random jitter. traj is replaced by that
            // unit direction times 2000, so earlier motion does not carry over.
            if (pFrame > 1f && p.frame <= 1f)
            {
                p.rotation += hv.GetRandomFloat(-0.1f, 0.1f);
                p.traj = new Vector2((float)System.Math.Cos(p.rotation), (float)System.Math.Sin(p.rotation)) *
                         new Vector2(2000f, 2000f);
                Sound.PlaySnd(Sound.sfxIdx, "magicdart", p.loc);
            }

            // Homing runs only before launch and at most once per thirtieth of frame. A target
            // index of -1 skips it.
            if (p.frame > 1f && (int)(pFrame * 30f) != (int)(p.frame * 30f))
            {
                int targetChar = p.flags;
                if (targetChar > -1)
                {
                    HomeOnTarget(p, ProjectMage.character.CharMgr.character[targetChar], frameTime, 5f);
                }
            }

            if (p.frame <= 1.5f)
            {
                if (p.frame > 1f)
                {
                    p.loc -= p.traj * frameTime;
                }
                else
                {
                    // Each second of falling adds 1200 to traj.Y. This runs in the same Update as
                    // the launch, so gravity applies from the first tick.
                    p.traj.Y += 1200f * frameTime;

                    if ((int)(p.frame * 30f) != (int)(pFrame * 30f))
                    {
                        ParticleManager.AddAdditiveParticle(
                            112,
                            p.loc,
                            p.traj * 0.001f,
                            1f,
                            Trig.GetAngle(new Vector2(), p.traj),
                            0, p.aux, p.owner);
                    }

                    // A hit on terrain (burrow true) or on a target ends the bolt with two sounds
                    // and 12 burst particles. The particles are thrown back along traj plus a
                    // random spread.
                    if (ProjectMage.character.CharCols.TestCol(p.loc, true) ||
                        HitManager.CheckHit(p))
                    {
                        Sound.PlaySnd(Sound.sfxIdx, "firebase", p.loc);
                        Sound.PlaySnd(Sound.sfxIdx, "blast", p.loc);

                        for (int i = 0;
                             i < 12;
                             i++)
                        {
                            ParticleManager.AddAdditiveParticle(
                                112,
                                p.loc,
                                p.traj * -0.1f +
                                hv.GetRandomVec2(
                                    -1000f,
                                    1000f,
                                    -1000f,
                                    1000f),
                                1f,
                                Trig.GetAngle(new Vector2(), p.traj),
                                1, p.aux, p.owner);
                        }

                        p.exists = false;
                    }
                }
            }
        }

        /// <summary>
        /// Aux 35 has the heaviest poise at 18. Aux 17 and 33 have 12, aux 1 has 8, and others use
        /// the base value.
        /// </summary>
        public override float GetPoiseAtk(Particle p)
        {
            switch (p.aux)
            {
                case 35:
                    return 18f;
                case 17:
                    return 12f;
                case 1:
                    return 8f;
                case 33:
                    return 12f;
                default:
                    return base.GetPoiseAtk(p);
            }
        }

        private void UpdateBooks(Particle p, float frameTime, float pFrame)
        {
            // Only rotates; aux 12 book sprites get their sprite, size and starting angle in Init.
            p.rotation += p.rDir * frameTime;
        }

        private void UpdateSkyLit(Particle p, float frameTime, float pFrame)
        {
            // The beam fires once, on the Update where frame drops below 0.1, and Draw's sprite 38
            // streak is drawn up to that point.
            if (p.frame < 0.1f && pFrame >= 0.1f)
            {
                for (int i = 0;
                     i < 20;
                     i++)
                {
                    // Samples fall at i/20 of 2000 units, so every 100 units from 0 to 1900. The
                    // first sample is p.loc itself, and the beam stops at the first solid sample.
                    Vector2 vector = new Vector2((float)System.Math.Cos(p.rotation), (float)System.Math.Sin(p.rotation));

                    Vector2 vector2 = p.loc + vector * (i / 20f) *
                                      2000f;
                    if (ProjectMage.character.CharCols.TestCol(vector2))
                    {
                        break;
                    }

                    Vector2 loc = p.loc;
                    ParticleManager.AddAdditiveParticle(
                        112,
                        vector2,
                        vector *
                        hv.GetRandomFloat(0f, 900f),
                        hv.GetRandomFloat(0f, 1f),
                        p.rotation, p.flags, p.aux, p.owner);
                    // CheckHit tests at p.loc, so p.loc is moved to the sample. After the test it is
                    // put back, so the next sample is measured from the start.
                    p.loc = vector2;

                    if (HitManager.CheckHit(p))
                    {
                        // The SmallPoof timer limits how often the hit sound plays. After a sound,
                        // the timer is set to 0.2 so hits close together do not stack sounds.
                        if (Sound.CanPlayTimerSnd((int)Sound.EffectTimers.SmallPoof))
                        {
                            Sound.PlaySnd(Sound.sfxIdx, "zelem", p.loc);
                            Sound.SetTimer((int)Sound.EffectTimers.SmallPoof, 0.2f);
                        }

                        p.exists = false;
                        p.loc = loc;
                    }
                    else
                    {
                        p.loc = loc;
                    }
                }
            }
        }

        /// <summary>
        /// Init sets face to 1, so the first Update does one hit check and maybe one spark, then
        /// sets face to 0. Later Updates do nothing here.
        /// </summary>
        private void UpdateLight(Particle p, float frameTime, float pFrame)
        {
            if (p.face > 0)
            {
                HitManager.CheckHit(p);
                if (hv.CoinToss(0.5f))
                {
                    ParticleManager.AddAdditiveParticle(
                        112,
                        p.loc + hv.GetRandomVec2(-10f, 10f, -100f, 100f) * p.frame,
                        p.traj,
                        1f, 0f, p.flags, p.aux, p.owner);
                }

                p.face = 0;
            }
        }

        /// <summary>
        /// Aux 1, 17 and 35 count as big hits; other aux values defer to the base class.
        /// </summary>
        public override int GetBigHit(Particle p)
        {
            switch (p.aux)
            {
                case 1:
                case 17:
                case 35:
                    return 1;
                default:
                    return base.GetBigHit(p);
            }
        }

        /// <summary>
        /// These proc factors line up with IsProc: the four aux values it accepts return 0.5 or 1.
        /// Every other aux returns 0 and is not a proc.
        /// </summary>
        public override float GetProcFac(Particle p)
        {
            switch (p.aux)
            {
                case 1:
                    return 0.5f;
                case 4:
                    return 1.0f;
                case 8:
                case 14:
                    return 0.5f;
                default:
                    return 0f;
            }
        }

        public override bool IsProc(Particle p)
        {
            switch (p.aux)
            {
                case 1:
                case 4:
                case 8:
                case 14:
                    return true;
                default:
                    return false;
            }
        }

        public override bool NeedsHVals(Particle p)
        {
            return true;
        }

        /// <summary>
        /// Unlike MagicLaser, only monster type 1 uses GetMonsterAttackPower here. Any other
        /// non-player owner keeps num = 1.
        /// </summary>
        public override void PopulateHVals(float[] hVals, Particle p)
        {
            if (p.owner > -1 && ProjectMage.character.CharMgr.character[p.owner].exists)
            {
                ProjectMage.character.Character character = ProjectMage.character.CharMgr.character[p.owner];
                Bestiary.monsters.MonsterDef thisMon = Bestiary.monsters.MonsterCatalog.monsterDef[character.monsterIdx];
                float num = 1f;
                if (thisMon.type == 1)
                {
                    num = GetMonsterAttackPower(character, thisMon);
                }
                else if (character.playerIdx > -1)
                {
                    ProjectMage.player.Player player = character.GetPlayer();
                    // Player values come from the weapon slot and are then scaled by num2 across
                    // the whole array. Example: a weapon value of 50 with aux 7 becomes 10, with
                    // aux 19 it becomes 5, and any other aux leaves it at 50.
                    player.equipment.PopulateHVals(hVals, player.equipment.GetWeaponSlotIdx(), true, true);
                    float num2 = 1.0f;
                    switch (p.aux)
                    {
                        case 7:
                            num2 = 0.20f;
                            break;
                        case 19:
                            num2 = 0.1f;
                            break;
                    }

                    for (int i = 0; i < hVals.Length; i++)
                    {
                        hVals[i] *= num2;
                    }

                    return;
                }

                // Aux 33 and 45 split num in half between two entries. Aux 1 puts all of it in
                // hVals[1], and any other aux puts it in hVals[0].
                switch (p.aux)
                {
                    case 33:
                        hVals[2] = num * 0.5f;
                        hVals[4] = num * 0.5f;
                        break;
                    case 45:
                        hVals[1] = num * 0.5f;
                        hVals[4] = num * 0.5f;
                        break;
                    case 1:
                        hVals[1] = num;
                        break;
                    default:
                        hVals[0] = num;
                        break;
                }
            }
        }

        /// <summary>
        /// Returns the same value, 5, for every elem; MagicSlashBit passes such a GetList result as
        /// AddParticle's first argument.
        /// </summary>
        public override int GetList(int elem)
        {
            return 5;
        }

        /// <summary>
        /// Any aux without a case here draws nothing.
        /// </summary>
        public override void Draw(Particle p, float brite)
        {
            switch (p.aux)
            {
                case 1:
                    ProjectMage.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(
                        ScrollManager.GetScreenLoc(p.loc),
                        0,
                        ScrollManager.cannedDepth[0] * new Vector2(2f, 1f) * 0.35f,
                        p.rotation, 1f, 0.8f, 0.6f, p.frame * 5f, 0.65005f);
                    break;
                case 12:
                {
                    Vector2 screenLoc = ScrollManager.GetScreenLoc(p.loc);
                    ProjectMage.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(
                        screenLoc, p.flags,
                        new Vector2(1f, 1f) * ScrollManager.cannedDepth[0] * p.size,
                        p.rotation, 1f, 0.9f, 0.8f,
                        p.frame * 3f, 0.65005f);
                    break;
                }
                case 17:
                {
                    Vector2 screenLoc = ScrollManager.GetScreenLoc(p.loc);
                    float num = ScrollManager.cannedDepth[0];
                    // Sprite 193 is stretched vertically by frame * 8. With frame starting at 0.25
                    // from Init, the height starts at 2 and shrinks as frame falls.
                    ProjectMage.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(
                        screenLoc, 193,
                        new Vector2(1f, p.frame * 8f) * num * p.size,
                        p.rotation, 1f, 0.8f, 1f,
                        p.frame * 2f, 0.65005f);
                    ProjectMage.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(
                        screenLoc, p.flags,
                        new Vector2(1.5f, 0.75f) * num * p.size,
                        p.rotation, 0.8f, 0.8f, 1f,
                        p.frame * 1f, 0.65005f);
                    break;
                }
                case 45:
                    // The random scale in 0.2–0.3 is picked anew on every draw, so the glow
                    // flickers. The extra tall sprite appears only while frame is above 1, before
                    // launch.
                    ProjectMage.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(
                        ScrollManager.GetScreenLoc(p.loc),
                        0,
                        new Vector2(1f, 1f) * ScrollManager.cannedDepth[0] * hv.GetRandomFloat(0.2f, 0.3f),
                        p.rotation, 1f, 1f, 0.4f, p.frame * 10f, 0.65005f);
                    if (p.frame > 1f)
                    {
                        ProjectMage.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(
                            ScrollManager.GetScreenLoc(p.loc),
                            0,
                            new Vector2(0.2f, 2f) * ScrollManager.cannedDepth[0] *
                            hv.GetRandomFloat(0.2f, 0.3f), p.rotation, 1f,
                            1f, 0.4f, p.frame * 10f, 0.65005f);
                    }

                    break;
                case 35:
                {
                    float num2 = 1f;
                    if (p.frame < 1.5f)
                    {
                        Vector2 screenLoc = ScrollManager.GetScreenLoc(p.loc);
                        float num3 = ScrollManager.cannedDepth[0];
                        // num2 rises from 0 to 1 as frame falls from 1.5 to 0. Example: frame 1.5
                        // gives 0 and frame 0.75 gives 0.5. Nothing is drawn at 1.5 or above.
                        num2 = (1.5f - p.frame) / 1.5f;
                        if (p.frame < 0.25f)
                        {
                            // Below 0.25, after the impact in Update, the sprite switches to 23 +
                            // flags % 4. Its scale (0.3 - frame) * 10 grows from 0.5 at frame 0.25
                            // to 3 at frame 0.
                            ProjectMage.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(screenLoc,
                                23 + p.flags % 4, new Vector2(1f, 1f) * (0.3f - p.frame) * 10f * num3, p.rotation, 1f,
                                1f, 1f, p.frame * 3f, 0.65005f);
                        }
                        else
                        {
                            ProjectMage.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(screenLoc,
                                p.flags, new Vector2(1f, 1f) * num3, 0f, 1f, 1f, 1f, num2,
                                0.65005f);
                            ProjectMage.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(screenLoc,
                                9 + p.flags % 8, new Vector2(1f, 1f) * num3 * 0.5f, p.rotation, 0.2f, 1f,
                                1f, num2, 0.65005f);
                        }
                    }

                    break;
                }
                case 33:
                {
                    Vector2 screenLoc = ScrollManager.GetScreenLoc(p.loc);
                    float num = ScrollManager.cannedDepth[0];
                    // The fade is 1 - frame. Below 0.1 it is multiplied by frame / 0.1 so it
                    // reaches 0 at the end. Example: frame 0.5 gives 0.5, 0.1 gives 0.9, and 0.05
                    // gives 0.95 * 0.5 = 0.475.
                    float num2 = 1f - p.frame;
                    if (p.frame < 0.1f)
                    {
                        num2 *= p.frame / 0.1f;
                    }

                    ProjectMage.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(screenLoc, 0,
                        new Vector2(1f, 1f) * num, p.rotation, 1f, 0.8f,
                        1f, num2, 0.65005f);
                    // The sprite 38 streak widens from 10 to 13 depth units as frame falls from 1
                    // to 0, while staying 0.1 tall.
                    ProjectMage.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(screenLoc, 38,
                        new Vector2(10f + (1f - p.frame) * 3f, 0.1f) * num, p.rotation, 1f,
                        0.8f, 1f, num2, 0.65005f);
                    break;
                }
            }
        }

        #endregion
    }
}
