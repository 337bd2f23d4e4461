/*
 * A melee hit probe that lives for exactly one Update. On that update it may first spawn element
 * effect particles from the attacker's buffs and weapon element. It then calls
 * HitManager.CheckHit, and for some swing types also checks points back toward the attacker. After
 * that it marks itself gone. The overrides tell the hit system it is a melee test that can
 * parry-stagger, ignores ethereal frames and is not reflected. MakeGore and GetBigHit map the
 * swing type in p.flags to hit effects and a big-hit level.
 */
using Common;
using ProjectMage.character;
using ProjectMage.particles;
using ProjectMage.texturesheet;

namespace ProjectMage.particles.particles.hit
{
    public class Hit : BaseParticle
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
            p.frame = 1;
            base.Init(p, loc, traj, size, rotation, flags, aux, owner);
        }

        public override bool CanParryStagger(Particle p)
        {
            return true;
        }

        public override void Update(Particle p, float frameTime)
        {
            // Init sets frame to 1 and Update never changes it, so this block runs on the
            // particle's only update. It needs a live owner that is a player.
            if (p.frame == 1 && p.owner > -1 && CharMgr.character[p.owner].exists == true)
            {
                Character attacker = CharMgr.character[p.owner];
                if (attacker.playerIdx > -1)
                {
                    bool useElem = false;
                    if (attacker.buffs.buff[5].duration > 0)
                    {
                        // With buff 5 active, an effect particle 124 is added to list 4 and given
                        // the weapon element through MagicHit.SetParticleElem. An element of 5
                        // also sets useElem, so the block below adds a second particle.
                        int elem = attacker.GetPlayer().equipment.GetWeaponElem();
                        if (elem == 5)
                        {
                            useElem = true;
                        }
                        int newParticle = ParticleManager.AddHiPriParticle(4, 124, p.loc, p.traj, p.size, p.rotation, p.flags, p.aux, p.owner);
                        if (newParticle > -1)
                        {
                            particles.magic.MagicHit.SetParticleElem(attacker, ParticleManager.particleList[4].particle[newParticle], elem, p);
                        }
                    }

                    // These checks run in order and each one overwrites doIt. If several buffs are
                    // active, buff 27 wins, then 26, 28, 24 and 25.
                    int doIt = -1;
                    if (attacker.buffs.buff[25].duration > 0)
                    {
                        doIt = 13;
                    }
                    if (attacker.buffs.buff[24].duration > 0)
                    {
                        doIt = 0;
                    }
                    if (attacker.buffs.buff[28].duration > 0)
                    {
                        doIt = 20;
                    }                    
                    if (attacker.buffs.buff[26].duration > 0)
                    {
                        doIt = 3;
                    }
                    if (attacker.buffs.buff[27].duration > 0)
                    {
                        doIt = 2;
                    }

                    // The element comes from a buff override if there is one, and from the weapon
                    // otherwise. It is stored as face = elem + 1000 on the new list 4 particle.
                    // For example, buff 26 gives face 1003.
                    if (((attacker.buffs.buff[7].duration > 0) || useElem == true) ||
                        doIt > -1
                    )
                    {
                        int elem = attacker.GetPlayer().equipment.GetWeaponElem();
                        if (doIt > -1)
                        {
                            elem = doIt;
                        }

                        int newParticle = ParticleManager.AddHiPriParticle(4, 124, p.loc, p.traj, p.size, p.rotation, p.flags, p.aux, p.owner);
                        if (newParticle > -1)
                        {
                            ParticleManager.particleList[4].particle[newParticle].face = elem + 1000;
                        }
                    }
                }
            }

            // The first check is at the hit point itself.
            ProjectMage.hit.HitManager.CheckHit(p);

            if (p.owner > -1 && CharMgr.character[p.owner].exists == true)
            {
                Vector2 endLoc = p.loc;
                Character attacker = CharMgr.character[p.owner];
                if (attacker.playerIdx > -1)
                {
                    // For these swing types, two more checks run at the same height as the hit
                    // point. One is at the attacker's X and one is halfway to the hit point. With
                    // the attacker at X 100 and the hit at X 300, the checks are at 100, 200 and
                    // 300. p.loc is left at the halfway point.
                    switch (p.flags)
                    {
                        case 6:
                        case 7:
                        case 8:
                        case 28:
                        case 29:
                        case 101:
                        case 102:
                            for (int i = 0; i < 2; i++)
                            {
                                p.loc = new Vector2(attacker.loc.X + (endLoc.X - attacker.loc.X) * (i / 2.0f), endLoc.Y);
                                ProjectMage.hit.HitManager.CheckHit(p);
                            }
                            break;
                    }
                }
            }
            // One update only. The particle never runs again.
            p.exists = false;
        }

        public override int UseOwnerStats(Particle p)
        {
            return 32;
        }

        public override bool IsMeleeHitTest()
        {
            return true;
        }

        public override bool IsAffectedByParticleReflect(Particle p)
        {
            return false;
        }

        internal override bool IgnoreEtherealFrame(Particle p)
        {
            return true;
        }

        internal override void MakeGore(Particle p, Character targ, ProjectMage.hit.HitGore hitGore, int block)
        {
            // Gore and sounds are made only for the swing types above. Other flags produce nothing
            // here.
            switch (p.flags)
            {
                case 6:
                case 7:
                case 8:
                case 28:
                case 29:
                case 101:
                case 102:
                    if (block > 0)
                    {
                        hitGore.MakeSparks(p, targ, block);
                    }
                    else
                    {
                        // A bludgeon value of 2 or 3 adds "crush" and 1 adds "crunch". "slash"
                        // always plays after either.
                        int bludgeon = GetBludgeon(p);
                        if (bludgeon == 2 ||
                            bludgeon == 3)
                        {
                            sfx.Sound.PlaySnd(sfx.Sound.sfxIdx, "crush", p.loc, false, -1);
                        }
                        if (bludgeon == 1)
                        {
                            sfx.Sound.PlaySnd(sfx.Sound.sfxIdx, "crunch", p.loc, false, -1);
                        }
                        sfx.Sound.PlaySnd(sfx.Sound.sfxIdx, "slash", p.loc, false, -1);

                        // Multiplying X by +1 when traj.X is negative and -1 otherwise flips the
                        // spatter's X component, with opposite sign for the two swing directions.
                        hitGore.MakeSpatter(p.loc, hv.GetRandomVec2(0.8f, 1.4f, -1.5f, -0.5f) * new Vector2(p.traj.X < 0 ? 1 : -1, 1), p.owner, targ);

                        hitGore.MakeStab(p.loc, p.traj * 40, p.owner, targ);

                        bool makeGoreBits = false;
                        // The gore-bit burst needs blood enabled, a non-player target and swing
                        // flags 8. It then fires on a 0.1 coin toss, a target at or below 0 hp, or
                        // a target in the "jlift" animation.
                        if (ProjectMage.config.ConfigMgr.blood == true &&
                            targ.playerIdx < 0 && p.flags == 8)
                        {
                            if (hv.CoinToss(0.1f) || targ.hp <= 0 || targ.anim.animName == "jlift")
                            {
                                for (int i = 0; i < 2; i++)
                                {
                                    // Two pieces start at the target's X and the hit's Y. Each
                                    // flies 2000 in the swing's X direction plus an offset from
                                    // hv.GetRandomVec2(-800, 800, -1000, 0).
                                    ParticleManager.AddThreshParticle(117,
                                        new Vector2(targ.loc.X, p.loc.Y),
                                        new Vector2((p.traj.X > 0 ? 1 : -1) * 2000, 0) + hv.GetRandomVec2(-800, 800, -1000, 0),
                                        0, 0, -1, 0, p.owner
                                    );
                                }
                                makeGoreBits = true;
                            }
                        }
                        // The death spatter and the gore bits never both happen.
                        if (makeGoreBits == false)
                        {
                            hitGore.MakeDeathSpatter(targ, p);
                        }
                    }
                    break;
            }
        }

        public override int GetBigHit(Particle p)
        {
            // Maps swing flags to a big-hit level: 101 and 102 give 5, then 4 gives 3, 3 and 28
            // give 2, and 5, 8 and 29 give 1. Any other flags give 0.
            switch (p.flags)
            {
                case 101:
                case 102:
                    return 5;
                case 5:
                case 8:
                case 29:
                    return 1;
                case 3:
                case 28:
                    return 2;
                case 4:
                    return 3;
                default:
                    return 0;
            }
        }
    } // End Hit
}
