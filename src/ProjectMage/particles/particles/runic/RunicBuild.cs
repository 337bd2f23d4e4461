/*
 * Shows a rune being built. It plays a sound when it spawns, sits 90 units above its owner
 * character, and scatters particle type 47 bits around itself. Aux acts as a colour key. It is
 * passed unchanged to the spawned bits and to their GetList, so both use the same draw list. Draw
 * picks a tint for each aux value and fades the sprite at both ends of the frame range.
 */
using System;

using Common;

using ProjectMage.sfx;
using ProjectMage.texturesheet;

namespace ProjectMage.particles.particles.runic
{
    public class RunicBuild : BaseParticle
    {
        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int aux, int owner)
        {
            Sound.PlaySnd(Sound.sfxIdx, "rune_build", loc);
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

        public override void Update(Particle p, float frameTime)
        {
            float lastFrame = p.frame;
            // The particle follows its owner only while the owner is a valid index into
            // CharMgr.character. Otherwise it is not repositioned here.
            if (p.owner > -1 && p.owner < ProjectMage.character.CharMgr.character.Length)
            {
                p.loc = ProjectMage.character.CharMgr.character[p.owner].loc + new Vector2(0, -90);
            }
            base.Update(p, frameTime);
            // lastFrame is captured before base.Update, so a bit spawns each time the integer part
            // of frame*10 changes, for example from .61 to .59. No bit spawns while frame is .25
            // or lower.
            if ((int)(lastFrame * 10) != (int)(p.frame * 10) && p.frame > .25f)
            {
                // Each bit appears at a random angle on a circle of radius 70 around the current
                // location. It has zero trajectory, size .1, and the same aux and owner.
                float dir = hv.GetRandomFloat(0, (float)Math.PI * 2);
                ParticleManager.AddParticle(ParticleCatalog.particle[47].GetList(p.aux), 47, p.loc + new Vector2((float)Math.Cos(dir), (float)Math.Sin(dir)) * 70f,
                         new Vector2(0, 0), 0.1f, 0, 0, p.aux, p.owner);
            }
        }

        /// <summary>
        /// Maps aux to a draw list: 3, 17 and 20 go to list 0; 4, 6, 8, 18 and 28 go to list 1;
        /// everything else goes to list 2.
        /// </summary>
        public override int GetList(int elem)
        {
            switch (elem)
            {
                case 3: //brute
                case 17: //lich
                case 20: //mod shield
                    return 0;
                case 4:
                case 6:
                case 8:
                case 18:
                case 28: //coconut
                    return 1;
                default:
                    return 2;
            }
        }
        public override void Draw(Particle p, float brite)
        {
            float r, g, b, a, xS, yS;
            r = g = b = a = xS = yS = 1;
            int texIdx = 0;
            // Alpha is (1 - frame) * 4 above .75 and frame * 4 below .25, and stays 1 in between.
            // For example, frame .9 gives a = .4.
            if (p.frame > .75f)
            {
                a = (1 - p.frame) * 4;
            }
            if (p.frame < .25f)
            {
                a = p.frame * 4;
            }
            {
                // Horizontal scale widens by half of (1 - frame), so at frame 0 the sprite is 1.5
                // wide.
                xS += (1 - p.frame) * .5f;
            }
            // Any aux value without a case stays white and uses sprite 0.
            switch (p.aux)
            {
                case 145: //multi
                    r = 1; g = 1; b = .5f;
                    break;
                case 38: //blue
                    r = .4f; g = .4f; b = 1;
                    break;
                case 41: //red
                    r = 1; g = .1f; b = .1f;
                    break;
                case 37: //yellow
                    r = 1; g = .8f; b = .6f;
                    break;
                case 9: //fuschia
                    r = 1; g = .5f; b = .7f;
                    break;
                case 6: //bone
                    r = .6f; g = .5f; b = .4f;
                    break;
                case 28: //coconut
                    r = .6f; g = .6f; b = .6f;
                    break;
                case 10: //rage
                    r = 1; g = .1f; b = .1f;
                    break;
                case 5: //robot
                    r = 1; g = .8f; b = .5f;
                    // Aux 5 alone switches to sprite 109, and it widens by a quarter of (1 -
                    // frame) instead of a half.
                    texIdx = 109;
                    xS = 1 + (1 - p.frame) * .25f;
                    break;
                case 15: //runic
                    r = 1; g = 1; b = .25f;
                    break;
                case 17: //lich
                    b = 1; g = 1; r = .25f;
                    break;
                case 4: //gardener
                    r = .6f; g = .55f; b = .5f;
                    break;
                case 1: //harpy
                    r = .2f; g = .3f; b = .5f;
                    break;
                case 0: //witch
                    r = 1; g = .9f; b = .5f;
                    break;
                case 13: //sprite
                    r = .8f; g = .9f; b = 1;
                    break;
                case 3: //chicken
                    r = 1; g = .5f; b = 1;
                    break;
                case 16: //lich
                    r = 1; g = .9f; b = .8f;
                    break;
                case 20: //cylop
                    r = .9f; g = 1; b = .9f;
                    break;
                case 54: //blue
                    r = .5f; g = .8f; b = 1;
                    break;
                case 55: //yellow
                    r = 1; g = .8f; b = 0;
                    break;
                case 7: //fairy
                    r = .6f; g = .4f; b = .6f;
                    break;
                case 42: //fairy multi
                    r = .5f; g = .4f; b = .5f;
                    break;
                case 2: //cactus
                    r = .8f; g = .8f; b = 0;
                    break;
                case 18: //coconut multi
                    r = .3f; g = .2f; b = .3f;
                    break;
                case 8: //shield
                    r = .1f; g = .4f; b = .1f;
                    break;
            }
			// xS scales both axes, and the sprite is drawn unrotated.
			Textures.tex[ParticleManager.spritesTexIdx].Draw( ScrollManager.GetScreenLoc(p.loc), texIdx, new Vector2(1, 1) * xS * ScrollManager.cannedDepth[0], 
			    0, r, g, b, a, 0.65005f);
		}
    }
}
