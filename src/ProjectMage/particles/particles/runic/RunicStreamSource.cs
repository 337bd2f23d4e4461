/*
 * An emitter particle that turns as it moves and, at each 1/30 step of its frame, launches a
 * RunicMagicTrail along its current heading. The trail goes into the list that
 * RunicMagicTrail.GetList chooses for the emitter's aux. Init fixes the turn direction and a
 * horizontal drift from which side the starting rotation points to, and plays sounds for three of
 * the four named kinds. Each new trail is linked to the one before it through the face field, and
 * the emitter keeps the last spawned index in its own face.
 */
using System;
using Common;
using ProjectMage.character;
using ProjectMage.sfx;
using ProjectMage.hit;

namespace ProjectMage.particles.particles.runic
{
    public class RunicStreamSource : BaseParticle
    {
        /// <summary>
        /// The kinds RunicAttack spawns: 11 for the buff rune, 9 for the explosion, 1 and 36 for the
        /// waves.
        /// </summary>
        public const int AUX_INFLAME_SOURCE = 11, AUX_INFLAME_SOURCE2 = 9, AUX_INFLAME_ORB1 = 1, AUX_INFLAME_ORB2 = 36;

        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int aux, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.rotation = rotation;

            p.flags = flags;
            p.aux = aux;
            p.owner = owner;

            // Kinds without a case keep frame 1 and rDir 0, so they emit without turning.
            p.frame = 1.0f;
            p.rDir = 0.0f;

            switch (p.aux)
            {
                case AUX_INFLAME_SOURCE:
                    p.frame = 0.35f;
                    // A rotation above -PiOver2 turns one way and anything else turns the other.
                    // The source kind gets a turn rate of 1, and the other three kinds get 3.
                    if (p.rotation > -MathHelper.PiOver2)
                    {
                        p.rDir = 1;
                    }
                    else
                    {
                        p.rDir = -1;
                    }
                    break;
                case AUX_INFLAME_SOURCE2:
                    Sound.PlaySnd(Sound.sfxIdx, "firestorm", p.loc, false);
                    Sound.PlaySnd(Sound.sfxIdx, "firethunder", p.loc, false);

                    p.frame = 0.45f;
                    if (p.rotation > -MathHelper.PiOver2)
                    {
                        p.rDir = 1;
                        // traj.X is overwritten with 50 or -50 on the same side as the turn, while
                        // traj.Y keeps the value passed in.
                        p.traj.X = 1;
                    }
                    else
                    {
                        p.rDir = -1;
                        p.traj.X = -1;
                    }
                    p.rDir *= 3;
                    p.traj.X *= 50;
                    break;
                case AUX_INFLAME_ORB1:
                case AUX_INFLAME_ORB2:
                    Sound.PlaySnd(Sound.sfxIdx, "firestorm", p.loc, false);
                    Sound.PlaySnd(Sound.sfxIdx, "firethunder", p.loc, false);

                    p.frame = 0.35f;
                    if (p.rotation > -MathHelper.PiOver2)
                    {
                        p.rDir = 1;
                        p.traj.X = 1;
                    }
                    else
                    {
                        p.rDir = -1;
                        p.traj.X = -1;
                    }
                    p.rDir *= 3;
                    p.traj.X *= 50;
                    break;
            }

            base.Init(p, loc, traj, size, rotation, flags, aux, owner);
        }

        public override int GetList(int elem)
        {
            switch (elem)
            {
                case AUX_INFLAME_SOURCE:
                    return ParticleManager.FORE_NORMAL;

                case AUX_INFLAME_ORB1:
                case AUX_INFLAME_ORB2:
                case AUX_INFLAME_SOURCE2:
                    return ParticleManager.FORE_ADD;
            }
            return base.GetList(elem);
        }

        public override void Update(Particle p, float frameTime)
        {
            // lastFrame is read before the time scaling and base.Update. ORB1 runs at 1.5 times
            // and ORB2 at 1.25 times the elapsed time, which speeds both their frame steps and
            // their turning.
            float lastFrame = p.frame;
            if (p.aux == AUX_INFLAME_ORB1)
            {
                frameTime *= 1.5f;
            }
            if (p.aux == AUX_INFLAME_ORB2)
            {
                frameTime *= 1.25f;
            }
            base.Update(p, frameTime); //move
            if (p.exists)
            {
                // Turning happens after base.Update and only while the emitter still exists.
                p.rotation += p.rDir * frameTime;

                if ((int)(p.frame * 30) != (int)(lastFrame * 30))
                {
                    int list = ParticleCatalog.particle[ParticleCatalog.RUNIC_MAGIC_TRAIL].GetList(p.aux);
                    // distCore widens the spread term hv.GetRandomVec2(-distCore, distCore,
                    // -distCore, distCore) * 100 that is added to the launch velocity.
                    float distCore = 1;
                    Vector2 projectDir = new Vector2(
                        (float)Math.Cos(p.rotation), (float)Math.Sin(p.rotation));

                    // Launch speed is 2000 by default and, below frame 0.1, ramps toward 0 as
                    // frame nears 0. At frame 0.05 the source kind gives 1500, SOURCE2 and ORB1
                    // give 1000, and ORB2 gives 500 before its 0.7 factor (350); outside the ramp
                    // ORB2 uses 1400.
                    float velScale = 2000;
                    switch (p.aux)
                    {
                        case AUX_INFLAME_SOURCE:
                            if (p.frame < 0.1f)
                            {
                                velScale = 1000 + p.frame * 10000;
                            }
                            distCore = 2;
                            break;
                        case AUX_INFLAME_SOURCE2:
                            if (p.frame < 0.1f)
                            {
                                velScale = 0 + (p.frame * 20000);
                            }
                            distCore = 3;
                            break;

                        case AUX_INFLAME_ORB1:
                            if (p.frame < 0.1f)
                            {
                                velScale = 0 + (p.frame * 20000);
                            }
                            distCore = 1;
                            break;
                        case AUX_INFLAME_ORB2:
                            if (p.frame < 0.1f)
                            {
                                velScale = 0 + (p.frame * 10000);
                            }
                            velScale *= .7f;
                            distCore = 1;
                            // ORB2 halves the vertical part of its heading.
                            projectDir.Y *= 0.5f;
                            break;
                    }

                    // Trails get size, rotation and flags of 0, and their Init picks its own
                    // glyph; they carry this emitter's aux and owner.
                    int flameIdx = ParticleManager.particleList[list].AddParticle(ParticleCatalog.RUNIC_MAGIC_TRAIL, p.loc,
                        (projectDir * velScale + hv.GetRandomVec2(-distCore, distCore, -distCore, distCore) * 100), 0, 0, 0, p.aux, p.owner);
                    if (flameIdx > -1 && p.owner > -1)
                    {
                        Character chp = CharMgr.character[p.owner];
                        // p.face holds the index of the last trail spawned. The link is made only
                        // if that slot still holds a live RunicMagicTrail whose owner equals this
                        // character's ID, because the slot may have been reused since. p.face
                        // moves to the new index even when no link is made.
                        if (p.face > -1) //connect lines
                        {
                            Particle flameec = ParticleManager.particleList[list].particle[p.face];

                            if (flameec.exists && flameec.owner == chp.ID 
                                && flameec.type == ParticleCatalog.RUNIC_MAGIC_TRAIL)
                            {
                                ParticleManager.particleList[list].particle[flameIdx].face = p.face;
                            }
                        }
                        p.face = flameIdx;
                    }
                }
            }
        }

        /// <summary>
        /// Draws sprite 0 at a fixed 0.3 by 0.5 scale, not multiplied by depth, with a tint per
        /// kind, then calls base.Draw in every case. Kinds without a case draw only through base.
        /// </summary>
        public override void Draw(Particle p, float brite)
        {
            Common.Vector2 spot = ScrollManager.GetScreenLoc(p.loc, ScrollManager.INTERFACE);

            float cX = 1;
            float cY = 1;
            switch (p.aux)
            {
                case AUX_INFLAME_SOURCE:
                    ProjectMage.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(spot, 0,
                    new Vector2(cX*0.3f, cY*0.5f), p.rotation, 0.6f, 1, 0.5f, p.frame,
                    0.65005f);
                    break;
                case AUX_INFLAME_ORB1:
                case AUX_INFLAME_SOURCE2:
                    ProjectMage.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(spot, 0, 
                        new Vector2(cX*0.3f, cY*0.5f), p.rotation, 1f, 0.8f, 0.5f, p.frame*10,
                    0.65005f);
                    break;
                case AUX_INFLAME_ORB2:
                    ProjectMage.texturesheet.Textures.tex[ParticleManager.spritesTexIdx].Draw(spot, 0,
                    new Vector2(cX * 0.3f, cY * 0.5f), p.rotation, 1f, 0.3f, 0.3f , p.frame * 10,
                    0.65005f);
                    break;
            }
            base.Draw(p, brite);

        }
    }
}
