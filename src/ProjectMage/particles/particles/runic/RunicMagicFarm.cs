/*
 * Drives ground-travelling magic effects, keyed by flags (FLAG_WAVE or FLAG_COLUMN) and aux. For
 * the moving variants, Init shortens frame and multiplies horizontal trajectory. Update keeps each
 * moving variant on the ground, clears it when a collision is found 32 units up, and spawns
 * follow-up particles of type 27 or 51 on frame boundaries. Draw returns early for variants that
 * only spawn, so those are not drawn themselves. RunicMagicBit reads FLAG_WAVE to recognise its
 * own wave case.
 */
using Common;

using ProjectMage.character;
using ProjectMage.texturesheet;

namespace ProjectMage.particles.particles.runic
{
    public class RunicMagicFarm : BaseParticle
    {
        /// <summary>
        /// These values select the branches in Init, Update and Draw.
        /// </summary>
        public const int FLAG_WAVE = 0;
        public const int FLAG_COLUMN = 1;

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
            switch (p.flags)
            {
                case FLAG_WAVE:
                    switch (p.aux)
                    {
                        // Aux 0, 2 and 3 keep frame 1 and the caller's trajectory.
                        case 0: //multi
                            break;
                        case 2:
                        case 3:
                            break;
                        case 1: //red
                            p.frame = .45f;
                            p.traj.X *= 10;
                            break;
                        case 4: //coconut multi
                            p.frame = .45f;
                            p.traj.X *= 10;
                            break;
                        case 8: //golem
                            p.frame = .45f;
                            p.traj.X *= 10;
                            break;
                        case 20: //cactus
                            // Aux 20 takes its frame from hv.GetRandomFloat(.3f, .4f) and
                            // multiplies horizontal speed by 5 instead of 10.
                            p.frame = hv.GetRandomFloat(.3f, .4f);
                            p.traj.X *= 5;
                            break;
                    }
                    break;
                case FLAG_COLUMN:
                    switch (p.aux)
                    {
                        case 2:
                            p.frame = .5f;
                            p.traj.X *= 10;
                            break;
                    }
                    break;
            }
            base.Init(p, loc, traj, size, rotation, flags, aux, owner);
        }

        public override void Update(Particle p, float frameTime)
        {
            float lastFrame = p.frame;
            // lastFrame is taken before base.Update, so the spawn checks below compare frame
            // values across that update.
            base.Update(p, frameTime);

            switch (p.flags)
            {
                case FLAG_WAVE:
                    switch (p.aux)
                    {
                        case 1:
                        case 4:
                        case 8:
                        case 20: 
                            {
                                // Probes 32 units up. A collision there clears exists and returns.
                                // Otherwise Y is replaced by CharCols.GetGround at the raised
                                // point.
                                p.loc.Y -= 32;
                                if (ProjectMage.character.CharCols.TestCol(p.loc, true))
                                {
                                    p.exists = false;
                                    return;
                                }
                                p.loc.Y = ProjectMage.character.CharCols.GetGround(p.loc);

                                switch (p.aux)
                                {
                                    case 1:  //ignus strike
                                        // The ignus strike spawns a type 27 particle with aux 2 at
                                        // each tenth crossed. For example, frame .45 to .39
                                        // crosses from 4 to 3.
                                        if ((int)(p.frame * 10) != (int)(lastFrame * 10))
                                        {
                                            ParticleManager.AddParticle(ParticleCatalog.particle[27].GetList(2), 27,
                                                p.loc, new Vector2(), 1, 0, p.flags, 2, p.owner);
                                        }
                                        break;
                                    case 4: //coconut multi - explode legs
                                        // Uses a step of a fifteenth instead of a tenth, so it
                                        // fires half as often again. Each firing also plays the
                                        // bomb sound.
                                        if ((int)(p.frame * 15) != (int)(lastFrame * 15))
                                        {
                                            ProjectMage.sfx.Sound.PlaySnd(ProjectMage.sfx.Sound.sfxIdx, "bomb", p.loc);
                                            ParticleManager.AddParticle(ParticleCatalog.particle[27].GetList(5), 27,
                                                p.loc, new Vector2(), 1.5f, 0, p.flags, 5, p.owner);
                                        }
                                        break;
                                    case 8: //toy - tesla's
                                        if ((int)(p.frame * 10) != (int)(lastFrame * 10))
                                        {
                                            ParticleManager.AddParticle(ParticleCatalog.particle[27].GetList(9), 27,
                                                p.loc, new Vector2(), 1, 0, p.flags, 9, p.owner);
                                        }
                                        break;
                                    // Reached only by aux 20. It spawns a type 51 particle with
                                    // the same aux, passing a Y range of -2000..-1000 to
                                    // hv.GetRandomVec2.
                                    default:
                                        if ((int)(p.frame * 10) != (int)(lastFrame * 10))
                                        {
                                            ParticleManager.AddParticle(ParticleCatalog.particle[51].GetList(p.aux), 51,
                                                p.loc, hv.GetRandomVec2(-1, 1, -2000, -1000), 1, 0, p.flags, p.aux, p.owner);
                                        }
                                        break;
                                }
                            }
                            break;
                    }
                    break;
                case FLAG_COLUMN:
                    switch (p.aux)
                    {
                        // Column aux 2 repeats the wave's probe-and-snap steps, then spawns a type
                        // 27 particle with aux 3 at each tenth.
                        case 2:
                            p.loc.Y -= 32;
                            if (ProjectMage.character.CharCols.TestCol(p.loc, true))
                            {
                                p.exists = false;
                                return;
                            }
                            p.loc.Y = ProjectMage.character.CharCols.GetGround(p.loc);
                            switch (p.aux)
                            {
                                case 2:   //coconut 
                                    if ((int)(p.frame * 10) != (int)(lastFrame * 10))
                                    {
                                        ParticleManager.AddParticle(ParticleCatalog.particle[27].GetList(3), 27,
                                            p.loc, new Vector2(), 1, 0, p.flags, 3, p.owner);
                                    }
                                    break;
                            };
                            break;
                    }
                    break;
            }
        }

        /// <summary>
        /// Aux 20 goes to list 3 and every other aux to list 5, the same table as RunicMagicBit.
        /// </summary>
        public override int GetList(int elem)
        {
            if (elem == 20)
            {
                return 3;
            }
            return 5;
        }
        public override void Draw(Particle p, float brite)
        {
            float r, g, b, a, xS, yS;
            r = g = b = a = xS = yS = 1;
            int idx = 0;
            float rotation = p.rotation;
            float lifeMod = p.frame * 5;
            
            // Unless a case returns first, sprite 0 is drawn with alpha frame*5.
            switch (p.flags)
            {
                case FLAG_WAVE:
                    switch (p.aux)
                    {
                        case 0: //multi
                            r = 1; g = .9f; b = .5f;
                            break;
                        // Aux 1, 4 and 8 waves, and aux 2 columns, return without drawing or
                        // calling base.Draw, so they appear only through the particles they spawn.
                        case 1:
                        case 4:
                        case 8:
                            return;
                        case 2:
                        case 3:
                            break;
                        case 20: 
                            r = .25f; g = 1; b = .25f;
                            // Aux 20 is drawn green and flattened to .45 height.
                            yS = .45f;
                            break;
                    }
                    break;
                case FLAG_COLUMN:
                    switch (p.aux)
                    {
                        case 2:
                            return;
                    }
                    break;
                
            }
			Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc), idx, 
			    new Vector2(xS, yS) * ScrollManager.cannedDepth[0], rotation, r, g, b, lifeMod, 0.65005f);
			base.Draw(p, brite);
        }
    }
}
