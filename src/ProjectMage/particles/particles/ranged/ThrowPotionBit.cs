/*
 * Runs the fragments of a potion burst, with behavior keyed by aux. Poison fragments stay where
 * they spawned, deal damage over time across their 3-unit lifetime and draw as a layered cloud.
 * Fire fragments live 5 units and fly along traj. They home in on the owner AI's target with a
 * strength that rises and falls over their life, drop trail particles, and end in a spray when
 * they hit or collide. Hit values come from the owner, through either monster attack power or the
 * player's weapon slot.
 */
using System;
using character = ProjectMage.character;
using monsters = Bestiary.monsters;
using Trig = Common.Trig;
using player = ProjectMage.player;
using config = ProjectMage.config;

namespace ProjectMage.particles.particles.ranged
{
    public class ThrowPotionBit : BaseParticle
    {
        public override void Init(Particle p, Common.Vector2 loc, Common.Vector2 traj, float size, float rotation, int flags, int aux, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.rotation = rotation;
            p.flags = flags;
            p.aux = aux;
            p.owner = owner;

            p.frame = 3f;
            switch (p.aux)
            {
                case ThrowPotion.AUX_POISON:
                    p.rDir = 12f * (p.traj.X > 0f ? 1f : -1f);
                    // Random value from 9 to 16 inclusive stored in flags.
                    p.flags = hv.GetRandomIntIncl(9, 16);
                    break;

                case 1:
                    // Fire fragments point along their launch velocity and do not spin. Flags
                    // picks sprite 40, 41 or 42, which Draw uses.
                    p.rotation = Trig.GetAngle(p.traj, default(Common.Vector2));
                    p.rDir = 0f;
                    p.frame = 5f;
                    p.flags = hv.GetRandomIntIncl(40, 42);
                    break;
            }
            base.Init(p, loc, traj, size, rotation, flags, aux, owner);
        }

        public override void Update(Particle p, float frameTime)
        {
            // The pre-step frame is kept so DealDOT and the trail timer can compare old and new
            // frame values.
            float frame = p.frame;
            p.frame -= frameTime;
            if (p.frame <= 0f)
            {
                p.exists = false;
                return;
            }
            switch (p.aux)
            {
                case ThrowPotion.AUX_POISON:
                    // Poison never moves its loc here; the fragment only ticks damage and ends
                    // when frame reaches 0.
                    ParticleCatalog.particle[p.type].DealDOT(p, frame, p.frame, 10f, 300f);
                    return;

                case ThrowPotion.AUX_FIRE:
                    {
                        p.loc += p.traj * frameTime;

                        if (p.owner > -1 && character.CharMgr.character[p.owner].exists)
                        {
                            character.Character ownerChar = character.CharMgr.character[p.owner];
                            if (ownerChar.charAI.targetIdx > -1)
                            {
                                // Homing strength over the countdown from 5 is 0.5 until 4.5, then
                                // ramps to 5.5 by 4. It holds there until 3.5, falls to 1 by 3,
                                // and stays at 1. For example, frame 4.2 gives 0.5 + 0.3 × 10 =
                                // 3.5.
                                float homingMod = 0.5f;
                                if (p.frame < 3f)
                                {
                                    homingMod = 1f;
                                }
                                else if (p.frame < 3.5f)
                                {
                                    homingMod = 1f + (p.frame - 3f) * 9f;
                                }
                                else if (p.frame < 4f)
                                {
                                    homingMod = 5.5f;
                                }
                                else if (p.frame < 4.5f)
                                {
                                    homingMod = 0.5f + (4.5f - p.frame) * 10f;
                                }
                                // Homing needs an existing owner with an AI target index of 0 or
                                // more.
                                HomeOnTarget(p, character.CharMgr.character[ownerChar.charAI.targetIdx], frameTime, homingMod);
                                float totalDelta = p.traj.Length();
                                // Speed is kept, but the direction is rebuilt from p.rotation as
                                // it stands after HomeOnTarget.
                                p.traj = new Common.Vector2((float)Math.Cos((double)p.rotation), (float)Math.Sin((double)p.rotation)) * new Common.Vector2(1f, 1f) * totalDelta;
                            }
                        }

                        // One trail particle is added each time frame crosses a 1/30 boundary, so
                        // at most one per update.
                        if ((int)(frame * 30f) != (int)(p.frame * 30f))
                        {
                            ParticleManager.AddAdditiveParticle(84, p.loc, p.traj * 0.1f, 0.2f, p.rotation, p.flags, p.aux, p.owner);
                        }

                        if (ProjectMage.hit.HitManager.CheckHit(p) || character.CharCols.TestCol(p.loc, false, 0f))
                        {
                            // Sixteen sparks spray backward at 0.1 to 0.3 of the current velocity,
                            // because the random factor is negative.
                            for (int i = 0; i < 16; i++)
                            {
                                ParticleManager.AddAdditiveParticle(84, p.loc, p.traj * hv.GetRandomFloat(-0.1f, -0.3f), 0.2f, p.rotation, p.flags, p.aux, p.owner);
                            }
                            p.exists = false;
                            return;
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// Fire fragments deal poise damage of 8; poison defers to the base.
        /// </summary>
        public override float GetPoiseAtk(Particle p)
        {
            switch(p.aux)
            {
                case ThrowPotion.AUX_FIRE:
                    return 8f;
            }

            return base.GetPoiseAtk(p);
        }

        /// <summary>
        /// Poison counts as a proc with factor 1 and debuff build 0.6; fire uses the base values.
        /// </summary>
        public override bool IsProc(Particle p)
        {
            switch(p.aux)
            {
                case ThrowPotion.AUX_POISON:
                    return true;
            }
            return base.IsProc(p);
        }

        public override float GetProcFac(Particle p)
        {
            switch (p.aux)
            {
                case ThrowPotion.AUX_POISON:
                    return 1f;
            }
            return base.GetProcFac(p);            
        }

        public override float GetDebuffBuild(Particle p)
        {
            switch (p.aux)
            {
                case ThrowPotion.AUX_POISON:
                    return 0.6f;
            }
            return base.GetDebuffBuild(p);
        }

        public override bool NeedsHVals(Particle p)
        {
            return true;
        }

        public override bool DestroyAfterOwnerDeath(Particle p)
        {
            switch(p.aux)
            {
                case ThrowPotion.AUX_FIRE:
                    return true;
            }
            return base.DestroyAfterOwnerDeath(p);
        }

        /// <summary>
        /// hVals is left untouched when the owner is missing or gone. Monster owners (type 1) scale
        /// by their attack power. Player owners copy their weapon slot's values and return before
        /// the aux switch.
        /// </summary>
        public override void PopulateHVals(float[] hVals, Particle p)
        {
            if (p.owner > -1 && character.CharMgr.character[p.owner].exists)
            {
                character.Character ownerChar = character.CharMgr.character[p.owner];
                monsters.MonsterDef md = monsters.MonsterCatalog.monsterDef[ownerChar.monsterIdx];
                float attackMod = 1f;
                if (md.type == 1 /*monster*/)
                {
                    attackMod = GetMonsterAttackPower(ownerChar, md);
                }
                else if (ownerChar.playerIdx > -1)
                {
                    player.Player ownerPlayer = ownerChar.GetPlayer();
                    ownerPlayer.equipment.PopulateHVals(hVals, ownerPlayer.equipment.GetWeaponSlotIdx(), true, true);
                    return;
                }
                // Poison writes 0.05 of attackMod to index 3, so attack power 2 gives 0.1. Fire
                // writes attackMod to index 1, and other aux values write it to index 0.
                switch(p.aux)
                {
                    case ThrowPotion.AUX_POISON:
                        hVals[3] = attackMod * 0.05f;
                        return;

                    case ThrowPotion.AUX_FIRE:
                        hVals[1] = attackMod;
                        return;
                }
                hVals[0] = attackMod;
            }
        }

        public override void Draw(Particle p, float brite)
        {
            float rotation = p.rotation;
            float size = 0.5f;
            float bri = 1f;
            int id = p.flags;
            float alp = 1f;
            float red = 1f;
            float gre = 1f;
            float xscale = 1f;
            float yscale = 1f;

            switch(p.aux)
            {
                case ThrowPotion.AUX_POISON:
                    {
                        id = 9;
                        alp = 0.15f;
                        red = 0.6f;
                        gre = 0.3f;
                        // The cloud grows from scale 0 to 1 during the first 0.1 of life (frame
                        // 2.95 gives 0.5) and fades in brightness over its last unit.
                        if(p.frame > 2.9f)
                        {
                            xscale = (3f - p.frame) * 10f;
                            yscale = xscale;
                        }
                        if (p.frame < 1f)
                        {
                            bri = p.frame;
                        }
                        size = 3f;
                        bri *= 0.5f;
                        // Four sprites, 9 to 12, are layered with spin rates of -0.35, -0.15, 0.05
                        // and 0.25 times frame. The shared draw below then adds sprite 9 at
                        // p.rotation.
                        for (int i = 0; i < 4; i++)
                        {
                            texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(Common.ScrollManager.GetScreenLoc(p.loc, 0), id + i, size * new Common.Vector2(xscale, yscale) * Common.ScrollManager.cannedDepth[0], p.frame * (i * 0.2f - 0.35f), alp, red, gre, bri, 0.65005004f);
                        }
                        break;
                    }
                case 1:
                    break;
            }
            // Fire reaches this with the defaults: sprite p.flags, size 0.5 and full color.
            texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(Common.ScrollManager.GetScreenLoc(p.loc, 0), id, size * new Common.Vector2(xscale, yscale) * Common.ScrollManager.cannedDepth[0], rotation, alp, red, gre, bri, 0.65005004f);
        }
    }
}
