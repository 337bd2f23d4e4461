/*
 * Sweeps a magic melee arc. It uses the same countdown and element sound as MagicHit, borrowing
 * MagicHit.PlayElemSnd. Each later update lowers frame by three times frameTime in up to four
 * substeps. Whenever frame crosses a tenth, one segment of the arc is computed with
 * Triggers.GetArcPoint, a hitbox particle is placed on it in particle list 5 and tested with
 * CheckHit, and two element visuals are spawned. Player owners get the arc stretched horizontally
 * by an artifact value. The particle removes itself once frame reaches zero.
 */
using Cyrira;
using character = ProjectMage.character;
using hit = ProjectMage.hit;
using sfx = ProjectMage.sfx;
using player = ProjectMage.player;

namespace ProjectMage.particles.particles.magic
{
    public class MagicHitArc : BaseParticle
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

            p.frame = 1f;
            p.face = -1;
            base.Init(p, loc, traj, size, rotation, flags, aux, owner);
        }

        public override bool IsAffectedByParticleReflect(Particle p)
        {
            return false;
        }

        internal override bool IgnoreEtherealFrame(Particle p)
        {
            return true;
        }

        public override bool CanParryStagger(Particle p)
        {
            return true;
        }

        public override bool NeedsHVals(Particle p)
        {
            return true;
        }

        public override int UseOwnerStats(Particle p)
        {
            return 32;
        }

        public override void Update(Particle p, float frameTime)
        {
            if (p.frame >= 1f)
            {
                p.frame -= frameTime;
                if (p.frame >= 1f)
                {
                    return;
                }
                MagicHit.PlayElemSnd(p);
            }
            // Horizontal stretch factor. Player owners add GetArtifactVal(11) percent, so an
            // artifact value of 20 gives 1.2.
            float deltaMod = 1f;
            if (p.owner > -1 && character.CharMgr.character[p.owner].exists)
            {
                character.Character o = character.CharMgr.character[p.owner];
                if (o.playerIdx > -1)
                {
                    player.Player j = o.GetPlayer();
                    deltaMod += j.equipment.GetArtifactVal(11) * 0.01f;
                    if (p.frame == 1f)
                    {
                        int idx = ParticleManager.AddHiPriParticle(5, 4, o.loc + new Common.Vector2(0f, -50f), new Common.Vector2(o.face - 0.5f, 0f), 0.1f, o.face * 3.1415927f, p.flags, p.ID, p.owner);
                        if (idx > -1)
                        {
                            ParticleManager.particleList[5].particle[idx].AdoptHVals(p, 1f);
                            ProjectMage.hit.HitManager.CheckHit(ParticleManager.particleList[5].particle[idx]);
                            ParticleManager.particleList[5].particle[idx].exists = false;
                        }
                    }
                }
            }
            // Example: from frame 0.99 with frameTime 0.016, the substeps give 0.942, 0.894, 0.846
            // and 0.798. The tenths digits read 9, 8, 8, 7, so segments are made on the second and
            // fourth substeps only.
            for (int i = 0; i < 4; i++)
            {
                float frame = p.frame;
                p.frame -= frameTime * 3f;
                if ((int)(frame * 10f) != (int)(p.frame * 10f))
                {
                    Common.Vector2 trajFactor = p.traj;
                    // Reshapes the arc extents per element before the arc points are taken. Face
                    // 17 picks a tall narrow shape when traj.Y is above 1.1 and a flat wide shape
                    // otherwise.
                    switch (p.face)
                    {
                        case 41:
                            {
                                trajFactor.Y *= 1.85f;
                                break;
                            }
                        case 6:
                            {
                                trajFactor.Y *= 0.5f;
                                trajFactor.X *= 1.3f;
                                break;
                            }
                        case 20:
                            {
                                trajFactor.Y *= 1.7f;
                                break;
                            }
                        case 17:
                            {
                                if (trajFactor.Y > 1.1f)
                                {
                                    trajFactor.Y *= 1.5f;
                                    trajFactor.X *= 0.3f;
                                }
                                else
                                {
                                    trajFactor.Y *= 0.3f;
                                    trajFactor.X *= 1.5f;
                                }
                                break;
                            }
                        case 5:
                            {
                                trajFactor *= 1.15f;
                                break;
                            }
                    }
                    // The segment spans arc progress from 1 - frame to 1.1 - frame, one tenth
                    // ahead of current progress. At frame 0.894 it covers 0.106 to 0.206.
                    Common.Vector2 start = Triggers.GetArcPoint(p.loc, p.rotation, trajFactor, p.aux == 1, 1f - p.frame);
                    Common.Vector2 end = Triggers.GetArcPoint(p.loc, p.rotation, trajFactor, p.aux == 1, 1.1f - p.frame);
                    if (p.face < 1000)
                    {
                        if (deltaMod > 1f)
                        {
                            // Only X offsets from loc are stretched, Y is kept, so a 1.2 factor
                            // widens the arc by 20% without raising it.
                            start = p.loc + (start - p.loc) * new Common.Vector2(deltaMod, 1f);
                            end = p.loc + (end - p.loc) * new Common.Vector2(deltaMod, 1f);
                        }
                        // The hitbox carries the segment as velocity times 5, its length as size
                        // and its angle as rotation. flags, ID and owner pass through, and hit
                        // values are taken from this particle.
                        int idx = ParticleManager.AddHiPriParticle(5, 4, start, (end - start) * 5f, (end - start).Length(), Common.Trig.GetAngle(end, start), p.flags, p.ID, p.owner);
                        if (idx > -1)
                        {
                            ParticleManager.particleList[5].particle[idx].AdoptHVals(p, 1f);
                            ProjectMage.hit.HitManager.CheckHit(ParticleManager.particleList[5].particle[idx]);
                        }
                    }
                    if (p.face > -1)
                    {
                        // Faces of 1000 and above use face modulo 1000 with draw flags 4. Lower
                        // faces use face directly with flags 2.
                        if (p.face >= 1000)
                        {
                            int idx = ParticleCatalog.particle[125].GetList(p.face % 1000);
                            for (int i2 = 0; i2 < 2; i2++)
                            {
                                ParticleManager.AddParticle(idx, 125, start, (end - start) * 5f, (end - start).Length(), Common.Trig.GetAngle(end, start), 4, p.face % 1000, p.owner);
                            }
                        }
                        else
                        {
                            int idx = ParticleCatalog.particle[125].GetList(p.face);
                            for (int i2 = 0; i2 < 2; i2++)
                            {
                                ParticleManager.AddParticle(idx, 125, start, (end - start) * 5f, (end - start).Length(), Common.Trig.GetAngle(end, start), 2, p.face, p.owner);
                            }
                        }
                    }
                }
                // This check sits inside the loop, so the remaining substeps stop as soon as the
                // arc finishes.
                if (p.frame <= 0f)
                {
                    p.exists = false;
                    return;
                }
            }
        }


    }
}
