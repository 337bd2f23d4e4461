/*
 * Draws a single rune-building bit that spins and fades over a frame range that starts at .5. Init
 * keeps the caller's values, then aux 1, 2 and 4 and the default case replace the sprite, size,
 * spin and trajectory. Update only adds spin before base.Update. Draw tints by aux and can stretch
 * the sprite vertically. For aux 15 it adds two crossbars, and for aux 2 it replaces the sprite on
 * every call.
 */
using System;

using Common;

using ProjectMage.texturesheet;

namespace ProjectMage.particles.particles.runic
{
    public class RunicBuildBit : BaseParticle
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
                p.frame = .5f;
                // Every branch fixes size at .25. Aux 4 passes a Y range of 0..50 to
                // hv.GetRandomVec2, where the other branches pass -100..-50.
                switch (p.aux)
                {
                    case 1: //blue
                        p.flags = hv.GetRandomIntIncl(61, 62);
                        p.size = .25f;
                        p.rDir = hv.GetRandomFloat(-1, 1);
                        p.traj = hv.GetRandomVec2(-1, 1, -100, -50);
                        break;
                    case 2: //yellow
                        p.flags = hv.GetRandomIntIncl(49, 51);
                        p.size = .25f;
                        p.rDir = hv.GetRandomFloat(-1, 1);
                        p.traj = hv.GetRandomVec2(-1, 1, -100, -50);
                        break;
                    case 4: //white
                        p.flags = hv.GetRandomIntIncl(1, 4);
                        p.rotation = hv.GetRandomFloat(-1, 1);
                        // rDir is the negated starting rotation, so the spin runs opposite to the
                        // initial tilt.
                        p.rDir = -p.rotation;
                        p.size = .25f;
                        p.traj = hv.GetRandomVec2(-1, 1, 0, 50);
                        break;
                    default:  //white
                        p.flags = hv.GetRandomIntIncl(9, 16);
                        p.rotation = hv.GetRandomFloat(-1, 1);
                        p.rDir = -p.rotation;
                        p.size = .25f;
                        p.traj = hv.GetRandomVec2(-1, 1, -100, -50);
                        break;
                }
                base.Init(p, loc, traj, size, rotation, flags, aux, owner);
            }

            /// <summary>
            /// 3 and 20 go to list 0; 4, 6, 8, 17, 18 and 28 go to list 1; everything else goes to
            /// list 2. Unlike RunicBuild, 17 sits in list 1 here.
            /// </summary>
            public override int GetList(int elem)
            {
                switch (elem)
                {
                    case 3:
                    case 20:
                        return 0;
                    case 4:
                    case 6:                        
                    case 8:
                    case 17:
                    case 18:
                    case 28:
                        return 1;
                    default:
                        return 2;
                }
            }

            public override void Update(Particle p, float frameTime)
            {
                // Spin uses the rDir set in Init. Everything else is left to base.Update.
                p.rotation += p.rDir * frameTime;
                base.Update(p, frameTime);
            }

            public override void Draw(Particle p, float brite)
            {
                float r, g, b, a, xS, yS;
                r = g = b = a = xS = yS = 1;
                int i;
                Vector2 screenLoc = ScrollManager.GetScreenLoc(p.loc);

                // Alpha peaks at 1 at frame .25: frame .4 gives (.5 - .4) * 4 = .4, and frame .1
                // gives .4. At exactly .25 neither test matches, so alpha stays 1.
                if (p.frame > .25f)
                {
                    a = (.5f - p.frame) * 4;
                }
                if (p.frame < .25f)
                {
                    a = p.frame * 4;
                }
                switch (p.aux)
                {
                    case 145:
                        r = 1; g = 1; b = .4f;
                        break;
                    case 38:
                        r = .4f; g = .4f; b = 1;
                        break;
                    case 41:
                        r = 1; g = .1f; b = .1f;
                        break;
                    case 37:
                        r = 1; g = .8f; b = .6f;
                        break;
                    case 9:
                        r = 1; g = .5f; b = .7f;
                        break;

                    case 6:      //bone
                        r = .6f; g = .5f; b = .4f;
                        break;
                    case 8:      //bug
                        r = .1f; g = .4f; b = .1f;
                        break;
                    case 28:      //coconut
                        r = .6f; g = .6f; b = .6f;
                        break;
                    case 10:
                        r = 1; g = .1f; b = .1f;
                        break;
                    case 5:      
                        r = 1; g = .8f; b = .5f;
                        // Aux 5 stretches the sprite vertically by (1 - frame), which gives 1.5 at
                        // the starting frame of .5.
                        yS += (1 - p.frame);
                        break;
                    case 15:
                        // Aux 15 draws two sprite-133 bars at 0 and 90 degrees in grey, with alpha
                        // frame*10, before the main sprite, which stays white.
                        for (i = 0; i < 2; i++)
                        {
                            Textures.tex[ParticleManager.spritesTexIdx].Draw(screenLoc, 133, p.size * new Vector2(hv.GetRandomFloat(.5f, .6f), 2f), (float)Math.PI / 2*i, .5f, .5f, .5f, p.frame*10, 0.65005f);
                        }
                        break;

                    case 17:
                        r = 1; g = 0; b = 0;
                        break;
                    case 4:      
                        r = .6f; g = .55f; b = .5f;
                        break;
                    case 1:      
                        r = .2f; g = .3f; b = .5f;
                        break;
                    case 0:      
                        r = 1; g = .8f; b = .4f;
                        // yS grows as frame drops below .5. At frame .3 it is 1 + .2 * 5 = 2.
                        yS += (.5f - p.frame)*5;
                        break;
                    case 13:
                        // Red and green scale with frame*2: .8 and .9 at frame .5, falling toward
                        // zero, which leaves blue.
                        r = .8f*p.frame*2; g = .9f*p.frame*2; b = 1;
                        yS += (.5f - p.frame) * 5;
                        break;
                    case 3:      //chicken
                        r = 1; g = 0; b = 1;
                        yS += (.5f - p.frame) * 5;
                        break;
                    case 16:
                        r = 1; g = .9f; b = .8f;
                        break;
                    case 20:      //green
                        r = .9f; g = 1; b = .9f;
                        break;
                    case 54: //BLUE
                        r = .5f; g = .8f; b = 1;
                        break;
                    case 55: //YELLOW
                        r = 1; g = .8f; b = 0;
                        break;
                    case 2:
                        r = 1; g = 1; b = 0;
                        // Aux 2 reassigns p.flags from hv.GetRandomIntIncl(43, 45) on every Draw
                        // call, replacing the sprite chosen in Init.
                        p.flags = hv.GetRandomIntIncl(43, 45);
                        break;
                    case 18: 
                        r = .6f; g = .4f; b = .6f;
                        break;
                }
                // p.flags is the sprite index, and p.size scales both axes along with xS and yS.
                Textures.tex[ParticleManager.spritesTexIdx].Draw(screenLoc, p.flags, new Vector2(xS, yS) * p.size * ScrollManager.cannedDepth[0], 0, r, g, b, a, 0.65005f);
                base.Draw(p, brite);
            }
        }
}
