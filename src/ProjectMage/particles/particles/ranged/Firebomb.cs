/*
 * Simulates a thrown bomb that falls and spins until it strikes a hit target or level geometry,
 * then bursts into a ring of fire, debris and element particles chosen by aux, and removes itself.
 * The aux encodes the ammo type, with AUX_ALCHEMY_MOD added for alchemy variants, so aux modulo
 * that constant gives the ammo type in both cases. The hit-stat overrides all forward to the
 * catalog entry at index 53, so those queries answer as that particle does.
 */
using System;
using Common;
using ProjectMage;
using ProjectMage.hit;
using ProjectMage.character;
using LootHero.loot;


namespace ProjectMage.particles.particles.ranged
{
    public class Firebomb : BaseParticle
    {
        //aux
        public const int AUX_NORMAL_AMMO = 0;
        public const int AUX_INCENDIARY_AMMO = 1;
        public const int AUX_EXPLOSIVE_AMMO = 2;
        public const int AUX_POISON_AMMO = 3;
        public const int AUX_CRYO_AMMO = 4;
        public const int AUX_DIVINE_AMMO = 5;
        public const int AUX_CURSED_AMMO = 6;

        /// <summary>
        /// Offset that marks alchemy variants: alchemy cryo is 64 + 4 = 68, and 68 % 64 recovers 4.
        /// </summary>
        public const int AUX_ALCHEMY_MOD = 64;

        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int aux, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.rotation = rotation;
            p.flags = flags;
            p.aux = aux;
            p.owner = owner;
            p.frame = 3f;
            // Spin direction follows the throw: X > 0 spins positive, otherwise negative.
            p.rDir = 12f * (p.traj.X > 0 ? 1f : -1f);
            base.Init(p, loc, traj, size, rotation, flags, aux, owner);
        }

        internal override bool IgnoreEtherealFrame(Particle p)
        {
            // Returns true for every bomb, whatever its aux.
            return true;
        }

        public override void Update(Particle p, float frameTime)
        {
            // Position before this step's base.Update; burst particles spawn here rather than at
            // the post-move location.
            Vector2 oldLoc = p.loc;

            base.Update(p, frameTime);

            //normal projectile behavior
            if (p.exists)
            {
                //col
                if (ProjectMage.hit.HitManager.CheckHit(p) || ProjectMage.character.CharCols.TestCol(p.loc, false, 0f))
                {
                    //procs
                    if (p.aux < AUX_ALCHEMY_MOD || p.aux == AUX_ALCHEMY_MOD + AUX_EXPLOSIVE_AMMO
                        || p.aux == AUX_ALCHEMY_MOD + AUX_DIVINE_AMMO
                        || p.aux == AUX_ALCHEMY_MOD + AUX_CURSED_AMMO)
                    {
                        // Blast and quake happen for every plain ammo type, but among alchemy
                        // variants only for explosive, divine and cursed.
                        ProjectMage.director.BlastMgr.SetBlast(p.loc, 0.5f, 0.5f);

                        ProjectMage.director.QuakeManager.SetQuake(1f, p.loc);

                    }

                    // Ammo type with the alchemy offset removed, so both plain and alchemy
                    // explosive play the explode sound.
                    int aux = p.aux % AUX_ALCHEMY_MOD;
                    if (aux == AUX_EXPLOSIVE_AMMO)
                    {
                        ProjectMage.sfx.Sound.PlaySnd(ProjectMage.sfx.Sound.sfxIdx, "explode", p.loc);
                    }

                    //explode fire/debris
                    int num = 24;
                    // 24 directions spaced 2π/24 (15°) apart, each scaled to speed 1000; e.g. i =
                    // 6 gives angle π/2 and movTraj (0, 1000).
                    for (int i = 0; i < num; i++)
                    {
                        float deg = (float)i / (float)num;
                        deg *= 2 * (float)Math.PI;
                        Vector2 movTraj = new Vector2((float)Math.Cos(deg), (float)Math.Sin(deg)) * 1000;

                        //fire
                        if (p.aux >= AUX_ALCHEMY_MOD)
                        {
                            // Alchemy bursts: non-explosive types emit two particles 93 per
                            // direction, with aux 0 and 9, while explosive emits one with aux 3
                            // and the direction angle as rotation.
                            if ((p.aux % AUX_ALCHEMY_MOD) != AUX_EXPLOSIVE_AMMO)
                            {
                                ParticleManager.AddParticle((i % 2 == 0 ? 7 : 6), 93, oldLoc, movTraj * hv.GetRandomFloat(0.5f, 2f), 1f, 0f, 0, 0, p.owner);
                                ParticleManager.AddParticle(i % 2 == 0 ? 7 : 6, 93, oldLoc, movTraj * hv.GetRandomFloat(0.5f, 2.5f), 1f, 0f, 0, 9, p.owner);
                            }
                            else
                            {
                                
                                //explode
                                ParticleManager.AddParticle(i % 2 == 0 ? 5 : 2, 93, oldLoc, movTraj * hv.GetRandomFloat(0.5f, 2f), 1f, deg, 0, 3, p.owner);
                            }

                            aux = p.aux % AUX_ALCHEMY_MOD;

                            switch (aux)
                            {
                                // Divine, cursed and explosive variants throw an extra particle
                                // outward at 0.9–3× speed, started 1% of that velocity out from
                                // the burst point.
                                case AUX_DIVINE_AMMO:
                                    movTraj *= hv.GetRandomFloat(0.9f, 3f);
                                    ParticleManager.AddParticle(i % 2 == 0 ? 4 : 2, 
                                        53, oldLoc + movTraj * 0.01f, movTraj, 1f, 0f, 0, p.aux, p.owner);
                                    break;
                                
                                case AUX_CURSED_AMMO:
                                    movTraj *= hv.GetRandomFloat(0.9f, 3f);
                                    ParticleManager.AddParticle(i % 2 == 0 ? 3 : 0, 
                                        53, oldLoc + movTraj * 0.01f, movTraj, 1f, 0f, 0, p.aux, p.owner);
                                    break;

                                case AUX_INCENDIARY_AMMO:
                                    // Flips the ring direction so nothing starts downward, then
                                    // takes 0–50% of it plus a tenth of the bomb's velocity and a
                                    // 500 lift; e.g. i = 6 with factor 0.5 gives (0, -500) + (0,
                                    // -500) = (0, -1000) before the bomb term. A second particle
                                    // follows the unflipped ring at 25–50% speed, and poison and
                                    // cryo below use the same pattern.
                                    Vector2 ticTraj = movTraj;
                                    if (ticTraj.Y > 0)
                                    {
                                        ticTraj.Y = -ticTraj.Y;
                                    }
                                    ticTraj = p.traj * 0.1f + (ticTraj * hv.GetRandomFloat(0f, 0.5f)) + new Vector2(0, -500);

                                    ParticleManager.AddParticle(i % 2 == 0 ? 4 : 1, 
                                        53, oldLoc, ticTraj, 1f, 0f, 0, p.aux, p.owner);
                                    ParticleManager.AddParticle(i % 2 == 0 ? 5 : 2, 
                                        54, oldLoc, movTraj * hv.GetRandomFloat(0.25f, 0.5f), 1f, 0f, 0, p.aux, p.owner);

                                    break;
 
                                case AUX_POISON_AMMO:
                                    Vector2 potTraj = movTraj;
                                    if (potTraj.Y > 0)
                                    {
                                        potTraj.Y = -potTraj.Y;
                                    }
                                    potTraj = p.traj * 0.1f + (potTraj * hv.GetRandomFloat(0f, 0.5f)) + new Vector2(0, -500);

                                    ParticleManager.AddParticle(i % 2 == 0 ? 4 : 1,
                                        53, oldLoc, potTraj, 1f, 0f, 0, p.aux, p.owner);
                                    ParticleManager.AddParticle(i % 2 == 0 ? 4 : 1,
                                        54, oldLoc, movTraj * hv.GetRandomFloat(0.25f, 0.5f), 1f, 0f, 0, p.aux, p.owner);

                                    break;

                                case AUX_CRYO_AMMO:
                                    Vector2 frzTraj = movTraj;
                                    if (frzTraj.Y > 0)
                                    {
                                        frzTraj.Y = -frzTraj.Y;
                                    }
                                    frzTraj = p.traj * 0.1f + (frzTraj * hv.GetRandomFloat(0f, 0.5f)) + new Vector2(0, -500);

                                    ParticleManager.AddParticle(i % 2 == 0 ? 4 : 1,
                                        53, oldLoc, frzTraj, 1f, 0f, 0, p.aux, p.owner);

                                    ParticleManager.AddParticle(i % 2 == 0 ? 5 : 2,
                                        54, oldLoc, movTraj * hv.GetRandomFloat(0.25f, 0.5f), 1f, 0f, 0, p.aux, p.owner);

                                    break;

                                case AUX_EXPLOSIVE_AMMO:
                                    movTraj *= hv.GetRandomFloat(0.9f, 3f);
                                    ParticleManager.AddParticle(i % 2 == 0 ? 4 : 2,
                                        53, oldLoc + movTraj * 0.01f, movTraj, 1f, 0f, 0, p.aux, p.owner);
                                    break;
                            }
                        }
                        else
                        {
                            switch (aux)
                            {
                                //incend
                                case AUX_INCENDIARY_AMMO:
                                    // Plain incendiary and poison emit one particle per direction,
                                    // at 30–100% and 0–150% of ring speed; the other plain types
                                    // add nothing here.
                                    movTraj *= hv.GetRandomFloat(0.3f, 1f);
                                    ParticleManager.AddParticle(i % 2 == 0 ? 5 : 2,
                                        53, oldLoc + movTraj * 0.01f, movTraj, 1f, 0f, 0, p.aux, p.owner);
                                    break;

                                case AUX_POISON_AMMO:
                                    movTraj *= hv.GetRandomFloat(0f, 1.5f);
                                    ParticleManager.AddParticle(i % 2 == 0 ? 4 : 1,
                                        53, oldLoc + movTraj * 0.01f, movTraj, 1f, 0f, 0, p.aux, p.owner);
                                    break;
                            }
                        }
                    }
                    
                    // The bomb is removed after the burst and returns early, so gravity and spin
                    // are not applied on the impact step.
                    p.exists = false;
                    ProjectMage.sfx.Sound.PlaySnd(ProjectMage.sfx.Sound.sfxIdx, "firepot", p.loc);
                    
                    return;
                }

                switch (p.aux)
                {
                    //force
                    default:
                        // Every aux value gets the same 2000 downward pull; spin is applied only
                        // while the bomb is still flying.
                        p.traj.Y += 2000f * frameTime;
                        break;
                }

                p.rotation += p.rDir * frameTime;
            }
        }


        public override void Draw(Particle p, float brite)
        {
            float rot = p.rotation;
            float size = 0.5f;
            float frame = 1f;

            int flags = p.flags;
            
            // Drawn from the consumables sheet at a fixed half size, untinted, with frame 1.
            ProjectMage.texturesheet.Textures.tex[LootCatalog.consumablesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc), flags, 
                size * new Vector2(1f, 1f) * (ScrollManager.cannedDepth[0]), 
                rot, 1f, 1f, 1, frame, 0.65005004f);


        }

        override public float GetPoiseAtk(Particle p)
        {
            return ParticleCatalog.particle[53].GetPoiseAtk(p);
        }

        override public float GetProcFac(Particle p)
        {
            return ParticleCatalog.particle[53].GetProcFac(p);
        }

        override public void PopulateHVals(float[] hVals, Particle p)
        {
            ParticleCatalog.particle[53].PopulateHVals(hVals, p);
        }

        override public bool IsProc(Particle p)
        {
            return ParticleCatalog.particle[53].IsProc(p);
        }

        override public float GetDebuffBuild(Particle p) { return ParticleCatalog.particle[53].GetDebuffBuild(p); }

        override public float GetHitEtherealFrame(Particle p) { return ParticleCatalog.particle[53].GetHitEtherealFrame(p); }
    }
}
