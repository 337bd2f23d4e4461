/*
 * Runs a one-shot magic melee hit. After a short countdown, the first update that brings frame
 * below 1 plays an element sound, spawns an element visual and tests for hits, and then removes
 * the particle in that same update. SetParticleElem does the setup from outside: it stores the
 * element in face, pushes the particle ahead of its owner by a distance that depends on the
 * element, and lengthens the countdown by raising frame. For player owners with certain flags
 * values, extra hit tests are swept between the owner and the hit point. MakeGore and GetBigHit
 * then vary gore, sounds and hit tier by flags.
 */
using Cyrira;
using character = ProjectMage.character;
using config = ProjectMage.config;
using hit = ProjectMage.hit;
using sfx = ProjectMage.sfx;

namespace ProjectMage.particles.particles.magic
{
    public class MagicHit : BaseParticle
    {
        /// <summary>
        /// Frame starts at 1, so without SetParticleElem the hit resolves on the first Update. Face
        /// -1 means no element: no visual is spawned, but the hit test still runs because -1 is
        /// below 1000.
        /// </summary>
        public override void Init(Particle p, Common.Vector2 loc, Common.Vector2 traj, float size, float rotation, int flags, int aux, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.rotation = rotation;
            p.flags = flags;
            p.aux = aux;
            p.owner = owner;
            p.frame = 1f;
            p.face = -1;
            base.Init(p, loc, traj, size, rotation, flags, aux, owner);
        }

        /// <summary>
        /// Variable x is the horizontal push in front of the owner, and addedFrame extends the
        /// countdown. For example, elem 5 with an owner whose face is 1 moves loc.X by +300 and
        /// raises frame from 1 to 1.7. Elements 11, 13, 16, 17 and unlisted values keep the
        /// defaults of 100 and 0.01.
        /// </summary>
        public static void SetParticleElem(character.Character owner, Particle p, int elem, Particle parent)
        {
            p.face = elem;
            float x = 100f;
            float addedFrame = 0.01f;
            switch (elem)
            {
                case 10:
                    {
                        x = 120f;
                        addedFrame = 0.05f;
                        break;
                    }
                case 14:
                    {
                        x = 150f;
                        break;
                    }
                case 18:
                    {
                        x = 110f;
                        addedFrame = 0.02f;
                        break;
                    }
                case 15:
                    {
                        x = 250f;
                        break;
                    }
                case 12:
                    {
                        x = 200f;
                        break;
                    }
                case 5:
                    {
                        x = 300f;
                        addedFrame = 0.7f;
                        break;
                    }
                case 11:
                    break;
                case 13:
                    break;
                case 16:
                    break;
                case 17:
                    break;
            }
            // An owner face of 1 pushes toward +X, and any other face value pushes toward -X.
            p.loc.X += (float)((owner.face == 1) ? 1 : -1) * x;
            p.frame += addedFrame;
            p.AdoptHVals(parent, 1f);
        }

        public override bool CanParryStagger(Particle p)
        {
            return true;
        }

        /// <summary>
        /// Sounds are throttled per owner through vox.attackCooldown. While it is positive nothing
        /// plays; otherwise it is reset to 0.2 before playing. A particle with owner -1 skips the
        /// throttle.
        /// </summary>
        internal static void PlayElemSnd(Particle p)
        {
            if (p.owner > -1)
            {
                character.Character o = character.CharMgr.character[p.owner];
                if (o.vox.attackCooldown > 0f)
                {
                    return;
                }
                o.vox.attackCooldown = 0.2f;
            }
            // The sound is chosen from face modulo 1000, so 1014 plays the same sound as 14. Face
            // -1 gives -1 in C#, which falls through to "blast". Elements 6 and 10 share a sound.
            switch (p.face % 1000)
            {
                case 14:
                    {
                        sfx.Sound.PlaySnd(sfx.Sound.sfxIdx, "glassblast", p.loc, false, -1);
                        return;
                    }
                case 20:
                    {
                        sfx.Sound.PlaySnd(sfx.Sound.sfxIdx, "chaosblast", p.loc, false, -1);
                        return;
                    }
                case 6:
                case 10:
                    {
                        sfx.Sound.PlaySnd(sfx.Sound.sfxIdx, "firebase", p.loc, false, -1);
                        return;
                    }
                case 15:
                    {
                        sfx.Sound.PlaySnd(sfx.Sound.sfxIdx, "holysword", p.loc, false, -1);
                        return;
                    }
                case 2:
                    {
                        sfx.Sound.PlaySnd(sfx.Sound.sfxIdx, "zelem", p.loc, false, -1);
                        return;
                    }
                case 18:
                    {
                        sfx.Sound.PlaySnd(sfx.Sound.sfxIdx, "necrosword", p.loc, false, -1);
                        return;
                    }
                case 12:
                    {
                        sfx.Sound.PlaySnd(sfx.Sound.sfxIdx, "windslash", p.loc, false, -1);
                        return;
                    }
                case 5:
                    {
                        sfx.Sound.PlaySnd(sfx.Sound.sfxIdx, "timesword", p.loc, false, -1);
                        return;
                    }
                case 13:
                    {
                        sfx.Sound.PlaySnd(sfx.Sound.sfxIdx, "ice2", p.loc, false, -1);
                        return;
                    }
                case 17:
                    {
                        sfx.Sound.PlaySnd(sfx.Sound.sfxIdx, "bloodsword", p.loc, false, -1);
                        return;
                    }
                case 3:
                    {
                        sfx.Sound.PlaySnd(sfx.Sound.sfxIdx, "venom1", p.loc, false, -1);
                        return;
                    }
            }
            sfx.Sound.PlaySnd(sfx.Sound.sfxIdx, "blast", p.loc, false, -1);
        }

        /// <summary>
        /// Whatever branch runs, p.exists is cleared at the end, so the particle acts for a single
        /// resolving update.
        /// </summary>
        public override void Update(Particle p, float frameTime)
        {
            // Countdown example: with frame 1.05 and frameTime 0.016, frame goes 1.034, 1.018,
            // 1.002 and then 0.986, so the sound and hit come on the fourth update. If frame is
            // already below 1, the countdown and sound are skipped.
            if (p.frame >= 1f)
            {
                p.frame -= frameTime;
                if (p.frame >= 1f)
                {
                    return;
                }
                PlayElemSnd(p);
            }
            if (p.face > -1)
            {
                // The visual spawns 11 units back along traj with its Y flipped, moving at 400
                // times the flipped traj. For traj (1, 0.5) it spawns at loc + (-11, 5.5) with
                // velocity (400, -200).
                ParticleManager.AddParticle(ParticleCatalog.particle[125].GetList(p.face % 1000), 125, p.loc - p.traj * new Common.Vector2(1f, -1f) * 11f, p.traj * new Common.Vector2(1f, -1f) * 400f, 0.1f, p.rotation, 0, p.face % 1000, p.owner);
            }
            // Faces of 1000 and above make the main point visual only, with no hit test there.
            if (p.face < 1000)
            {
                ProjectMage.hit.HitManager.CheckHit(p);
            }
            if (p.owner > -1 && character.CharMgr.character[p.owner].exists)
            {
                Common.Vector2 cEnd = p.loc;
                character.Character c = character.CharMgr.character[p.owner];
                if (c.playerIdx > -1)
                {
                    // For player owners with these flags, two more tests run at fractions 0 and
                    // 0.5 of the X distance from owner to hit point, at the hit point's Y. With
                    // the owner at X 0 and cEnd at X 200, tests run at X 0 and X 100. This sweep
                    // runs even when face is 1000 or above. p.loc is left at the halfway point,
                    // but the particle is removed right after.
                    switch (p.flags)
                    {
                        case 6:
                        case 7:
                        case 8:
                        case 28:
                        case 29:
                        case 101:
                        case 102:
                            {
                                for (int i = 0; i < 2; i++)
                                {
                                    p.loc = new Common.Vector2(c.loc.X + (cEnd.X - c.loc.X) * ((float)i / 2f), cEnd.Y);
                                    ProjectMage.hit.HitManager.CheckHit(p);
                                }
                                break;
                            }
                    }
                }
            }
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

        /// <summary>
        /// Only the flags listed here produce gore; other flags do nothing. A blocked hit (block
        /// &gt; 0) makes sparks and stops.
        /// </summary>
        internal override void MakeGore(Particle p, character.Character targ, ProjectMage.hit.HitGore hitGore, int block)
        {
            switch (p.flags)
            {
                case 6:
                case 7:
                case 8:
                case 28:
                case 29:
                case 101:
                case 102:
                    {
                        if (block > 0)
                        {
                            hitGore.MakeSparks(p, targ, block);
                            return;
                        }
                        // GetBludgeon adds "crush" for 2 or 3 and "crunch" for 1 on top of the
                        // "slash" sound that follows.
                        int bludgeon = GetBludgeon(p);
                        if (bludgeon == 2 || bludgeon == 3)
                        {
                            sfx.Sound.PlaySnd(sfx.Sound.sfxIdx, "crush", p.loc, false, -1);
                        }
                        if (bludgeon == 1)
                        {
                            sfx.Sound.PlaySnd(sfx.Sound.sfxIdx, "crunch", p.loc, false, -1);
                        }
                        sfx.Sound.PlaySnd(sfx.Sound.sfxIdx, "slash", p.loc, false, -1);
                        // Spatter X is random from 0.8 to 1.4 with its sign opposite to traj.X,
                        // and Y is random from -1.5 to -0.5.
                        hitGore.MakeSpatter(p.loc, hv.GetRandomVec2(0.8f, 1.4f, -1.5f, -0.5f) * new Common.Vector2((p.traj.X < 0f) ? 1f : -1f, 1f), p.owner, targ);
                        hitGore.MakeStab(p.loc, p.traj * 40f, p.owner, targ);
                        bool killedByStab = false;
                        // The stab burst needs blood enabled, a non-player target and flags 8. It
                        // then fires on hv.CoinToss(0.1f), when target hp is 0 or below, or while
                        // the target plays the "jlift" animation. It throws two type-117 particles
                        // along traj's X direction at 2000 plus random spread.
                        if (config.ConfigMgr.blood && targ.playerIdx < 0 && p.flags == 8)
                        {
                            if (hv.CoinToss(0.1f) || targ.hp <= 0f || targ.anim.animName == "jlift")
                            {
                                for (int i = 0; i < 2; i++)
                                {
                                    ParticleManager.AddThreshParticle(117, new Common.Vector2(targ.loc.X, p.loc.Y), new Common.Vector2(((p.traj.X > 0f) ? 1f : -1f) * 2000f, 0f) + hv.GetRandomVec2(-800f, 800f, -1000f, 0f), 0f, 0f, -1, 0, p.owner);
                                }
                                killedByStab = true;
                            }
                        }
                        // The death spatter is the alternative to the stab burst, not an addition
                        // to it.
                        if (!killedByStab)
                        {
                            hitGore.MakeDeathSpatter(targ, p);
                            return;
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// Maps flags to a big-hit tier: 101 and 102 give 5, flags 8, 5 and 29 give 1, flags 3 and
        /// 28 give 2, flags 4 gives 3, and others give 0. Flags 6 and 7 produce gore but return 0
        /// here.
        /// </summary>
        public override int GetBigHit(Particle p)
        {
            switch (p.flags)
            {
                case 101:
                case 102:
                    {
                        return 5;
                    }
                case 8:
                case 5:
                case 29:
                    {
                        return 1;
                    }
                case 3:
                case 28:
                    {
                        return 2;
                    }
                case 4:
                    {
                        return 3;
                    }
            }
            return 0;
        }
    }
}
