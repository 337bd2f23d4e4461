/*
 * Defines one short melee hit segment. It draws as a thin stretched sprite, counts as a melee hit
 * that ignores ethereal frames, can cause parry staggers and is not reflected. When it hits, its
 * flags choose the sounds, spatter and blood effects. Its aux holds an index into particle list 4,
 * and the parent found there supplies the facing, owner, type and motion used for spatter
 * direction and for an echo particle.
 */
using Bestiary.monsters;
using Common;
using ProjectMage.character;
using ProjectMage.config;
using ProjectMage.hit;
using ProjectMage.sfx;
using ProjectMage.texturesheet;
namespace ProjectMage.particles.particles.hit
{
    public class ArcBit : BaseParticle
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
            // The segment starts with frame 0.1, so it lives only briefly. Draw also passes this
            // frame value into the sprite call.
            p.frame = 0.1f;
            base.Init(p, loc, traj, size, rotation, flags, aux, owner);
        }

        public override void Update(Particle p, float frameTime)
        {
            base.Update(p, frameTime);
        }

        internal override bool IgnoreEtherealFrame(Particle p)
        {
            return true;
        }

        public override bool CanParryStagger(Particle p)
        {
            return true;
        }

        public override void Draw(Particle p, float brite)
        {
            // Sprite 0 is scaled to size*0.01 wide and 0.1 tall. For example, size 50 gives a
            // width scale of 0.5. It is turned by the segment's own rotation.
            Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc, 0), 0, ScrollManager.cannedDepth[0] * new Vector2(p.size * 0.01f, 0.1f), p.rotation, 1f, 1f, 1f, p.frame, 0.65005f);
            base.Draw(p, brite);
        }

        public override bool IsAffectedByParticleReflect(Particle p)
        {
            return false;
        }

        public override int UseOwnerStats(Particle p)
        {
            return 32;
        }

        public override bool IsMeleeHitTest()
        {
            return true;
        }

        public override int GetBigHit(Particle p)
        {
            // Maps flags to a big-hit level: flags 5 or 8 give 1, flags 3 or 28 give 2, flags 4
            // gives 3, and any other value gives 0.
            switch (p.flags)
            {
                case 5:
                case 8:
                    return 1;
                case 3:
                case 28:
                    return 2;
                case 4:
                    return 3;
            }
            return 0;
        }

        internal override void MakeGore(Particle p, Character targ, HitGore hitGore, int block)
        {
            // Dummy targets always get the sounds and the spatter, whatever the block value or
            // flags. The method then returns before the flags switch.
            if (targ != null && MonsterCatalog.monsterDef[targ.monsterIdx].gameMonster.dummy)
            {
                // A bludgeon value of 2 or 3 adds a crush sound and 1 adds a crunch sound. The
                // slash sound plays in every case.
                int bludgeon = GetBludgeon(p);
                if (bludgeon == 2 || bludgeon == 3)
                {
                    Sound.PlaySnd(Sound.sfxIdx, "crush", p.loc);
                }

                if (bludgeon == 1)
                {
                    Sound.PlaySnd(Sound.sfxIdx, "crunch", p.loc);
                }

                Sound.PlaySnd(Sound.sfxIdx, "slash", p.loc);
                // The parent index is used only when it falls inside list 4, so an aux of -1 skips
                // the spatter.
                if (p.aux > -1 && p.aux < ParticleManager.particleList[4].particle.Length)
                {
                    Particle particle = ParticleManager.particleList[4].particle[p.aux];
                    // The spatter velocity takes X from 0.8 to 1.4 and Y from -1.5 to -0.5. X is
                    // negated when the parent's aux is nonzero, so a parent with aux 1 throws the
                    // spatter toward negative X.
                    hitGore.MakeSpatter(p.loc, hv.GetRandomVec2(0.8f, 1.4f, -1.5f, -0.5f) * new Vector2(particle.aux == 0 ? 1f : (-1f), 1f), particle.owner, targ);
                }

                return;
            }

            // For targets that are not dummies, only flags 1 to 5 produce any effect.
            switch (p.flags)
            {
                case 1:
                case 2:
                case 3:
                case 4:
                case 5:
                    // A blocked hit produces sparks only, with no sounds, spatter or blood.
                    if (block > 0)
                    {
                        hitGore.MakeSparks(p, targ, block);
                        break;
                    }

                    int bludgeon2 = GetBludgeon(p);
                    if (bludgeon2 == 2 || bludgeon2 == 3)
                    {
                        Sound.PlaySnd(Sound.sfxIdx, "crush", p.loc);
                    }

                    if (bludgeon2 == 1)
                    {
                        Sound.PlaySnd(Sound.sfxIdx, "crunch", p.loc);
                    }

                    Sound.PlaySnd(Sound.sfxIdx, "slash", p.loc);
                    if (p.aux <= -1 || p.aux >= ParticleManager.particleList[4].particle.Length)
                    {
                        break;
                    }

                    Particle particle2 = ParticleManager.particleList[4].particle[p.aux];
                    // Only a parent of type 3 leads to spatter, the echo particle and the blood
                    // handling.
                    if (particle2.type == 3)
                    {
                        hitGore.MakeSpatter(p.loc, hv.GetRandomVec2(0.8f, 1.4f, -1.5f, -0.5f) * new Vector2(particle2.aux == 0 ? 1f : (-1f), 1f), particle2.owner, targ);
                        // Echo of the parent, a type 7 particle in the normal list, that keeps the
                        // parent's current frame so it starts at the same point in its sweep.
                        int particle3 = ParticleManager.AddNormalParticle(7, particle2.loc, particle2.traj, particle2.size, particle2.rotation, particle2.flags, particle2.aux, particle2.owner);
                        // A negative index means no echo was added. A valid index refers to the
                        // FORE_NORMAL list, which is why that list is used below.
                        if (particle3 > -1)
                        {
                            ParticleManager.particleList[ParticleManager.FORE_NORMAL].particle[particle3].frame = particle2.frame;
                        }

                        bool flag = false;
                        // Blood particles need blood enabled in config and a target that is not a
                        // player. They then need a 10% coin toss, a target with hp at or below 0,
                        // or a target in the "jlift" animation.
                        if (ConfigMgr.blood && targ.playerIdx < 0)
                        {
                            if (hv.CoinToss(0.1f) || targ.hp <= 0f || targ.anim.animName == "jlift")
                            {
                                // Flags 4 throws two type-117 particles from the target's X at the
                                // hit's height. Their velocity is mostly upward: X from -800 to
                                // 800 and Y from -2500 to -1500.
                                if (p.flags == 4)
                                {
                                    for (int i = 0; i < 2; i++)
                                    {
                                        ParticleManager.AddThreshParticle(117, new Vector2(targ.loc.X, p.loc.Y), hv.GetRandomVec2(-800f, 800f, -2500f, -1500f), 0f, 0f, -1, 0, particle2.owner);
                                    }

                                    flag = true;
                                }
                                else if (p.flags == 5)
                                {
                                    for (int i = 0; i < 2; i++)
                                    {
                                        // Flags 5 throws the particles sideways, against the
                                        // parent's facing. With parent aux 0 the base X is -1000,
                                        // and random spread is added on top.
                                        ParticleManager.AddThreshParticle(117, new Vector2(targ.loc.X, p.loc.Y), new Vector2(particle2.aux == 0 ? 1f : (-1f), 0f) * -1000f + hv.GetRandomVec2(-1000f, 1000f, -1000f, -100f), 0f, 0f, -1, 0, particle2.owner);
                                    }

                                    flag = true;
                                }
                            }
                        }

                        // The death spatter runs whenever no type-117 particles were thrown,
                        // including the case where blood is disabled.
                        if (!flag)
                        {
                            hitGore.MakeDeathSpatter(targ, p);
                        }
                    }

                    break;
            }
        }
    }
}
