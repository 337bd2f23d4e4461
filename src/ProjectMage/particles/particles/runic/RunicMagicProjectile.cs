/*
 * Moves a steered projectile that lives from frame 3. Each update it rebuilds its trajectory from
 * rotation and a speed of (3.5 - frame) * 1000, and it bursts into five type 68 sparks when it
 * meets terrain or a hit. With FLAG_SEEKER, Init stores a target character index in p.face and
 * Update homes on that character. Without a target it spins at a fixed rDir. It also leaves trail
 * sparks, takes quarter-strength hit values from the owner's weapon, and Draw picks shape and tint
 * by aux.
 */
using System;

using Common;

using ProjectMage.character;

using ProjectMage.player;
using ProjectMage.texturesheet;



namespace ProjectMage.particles.particles.runic
{
    public class RunicMagicProjectile : BaseParticle
    {
        public const int FLAG_SEEKER = 0;

        public override void Init(Particle p, Vector2 loc, Vector2 traj, float size, float rotation, int flags, int aux, int owner)
        {
            p.loc = loc;
            p.traj = traj;
            p.size = size;
            p.rotation = rotation;
            p.flags = flags;
            p.aux = aux;
            p.owner = owner;
            // Frame starts at 3, so speed begins at 500, and Draw's stretch applies until frame
            // falls to 2.5.
            p.frame = 3;
            switch (p.flags)
            {
                case FLAG_SEEKER:
                    // p.face holds a character index here, not a facing. A value of -1 means no
                    // target, and only then is rDir set for spinning.
                    p.face = FindNearestTarget(p);
                    if (p.face == -1)
                    {
                        p.rDir = hv.GetRandomFloat(-1f, 1f) * 2;
                    }
                    break;
            }
            base.Init(p, loc, traj, size, rotation, flags, aux, owner);
        }

        /// <summary>
        /// 6 and 18 go to list 4; everything else, including 0, goes to list 5.
        /// </summary>
        public override int GetList(int elem)
        {
            switch (elem)
            {
                case 0: //coconut
                    return 5;
                case 6:
                case 18:
                    return 4;
                default:
                    return 5;
            }
        }

        internal override bool IgnoreEtherealFrame(Particle p)
        {
            return true;
        }

        public override void Update(Particle p, float frameTime)
        {
            float lastFrame = p.frame;
            base.Update(p, frameTime);
            // Steering and collision run only if the particle still exists after base.Update.
            if (p.exists)
            {
                if (p.face > -1)
                {
                    HomeOnTarget(p, CharMgr.character[p.face], frameTime, 4f);
                }
                else
                {
                    p.rotation += p.rDir * frameTime;
                }

                // At frame 2 the speed is 1500. Death blast scales it by .4 to 600, and the druid
                // by .5 to 750.
                float spd = (3.5f - p.frame) * 1000;
                switch (p.aux)
                {
                    case 0: //coconut
                        break;
                    case 6: //death blast
                        spd *= .4f;
                        // int(frame * .8) is 2 at frame 3 and changes at frames 2.5 and 1.25, so
                        // flyloop plays at those two points.
                        if ((int)(p.frame * .8f) != (int)(lastFrame * .8f))
                        {
                            ProjectMage.sfx.Sound.PlaySnd(ProjectMage.sfx.Sound.sfxIdx, "flyloop", p.loc);
                        }
                        break;
                    case 18: //devious druid
                        spd *= .5f;
                        break;
                }
                
                // The trajectory is rebuilt from rotation on every update, so only rotation and
                // speed steer the projectile, and the traj given to Init is replaced.
                p.traj = new Vector2((float)Math.Cos(p.rotation) * spd,
                                   (float)Math.Sin(p.rotation) * spd);
                
                // Terrain or HitManager.CheckHit clears exists after five sparks. The trail check
                // below still runs in this same update.
                if (ProjectMage.character.CharCols.TestCol(p.loc) || ProjectMage.hit.HitManager.CheckHit(p))
                {
                    for (int i = 0; i < 5; i++)
                    {
                        ParticleManager.AddParticle(ParticleCatalog.particle[68].GetList(p.aux), 68,
                            p.loc, hv.GetRandomVec2(-1, 1, -1, 1) * 250, .1f, p.rotation, -1, p.aux, p.owner);
                    }
                    p.exists = false;
                }

                // The trail spawns one spark for each thirtieth of frame crossed.
                if ((int)(p.frame * 30) != (int)(lastFrame * 30))
                {
                    ParticleManager.AddParticle(ParticleCatalog.particle[68].GetList(p.aux), 68,
                        p.loc, hv.GetRandomVec2(-1, 1, -1, 1) * 50, .1f, p.rotation, -1, p.aux, p.owner);
                }
                
            }
        }

        public override bool NeedsHVals(Particle p)
        {
            return true;
        }
        /// <summary>
        /// Only FLAG_SEEKER with an existing player owner fills hVals, at 25% of the weapon values.
        /// Other flags leave hVals as given.
        /// </summary>
        public override void PopulateHVals(float[] hVals, Particle p)
        {
            switch (p.flags)
            {
                case FLAG_SEEKER:
                    if (p.owner > -1 && CharMgr.character[p.owner].exists &&
                        CharMgr.character[p.owner].playerIdx > -1)
                    {
                        Player pl = CharMgr.character[p.owner].GetPlayer();
                        pl.equipment.PopulateHVals(hVals, pl.equipment.GetWeaponSlotIdx(), true, true);
                        for (int i = 0; i < hVals.Length; i++)
                        {
                            hVals[i] *= .25f;
                        }
                    }
                    break;
            }
        }
        public override float GetPoiseAtk(Particle p)
        {
            switch (p.flags)
            {
                case FLAG_SEEKER:
                    {
                        // Seekers use poise attack 4. Other flags use the base value.
                        return 4;
                    }
            }
            return base.GetPoiseAtk(p);
        }
        public override void Draw(Particle p, float brite)
        {
            float r, g, b, a, xS, yS;
            r = g = b = a = xS = yS = 1;
            // Alpha ramps from 0 at frame 0 to 1 at .25, and stays 1 above that.
            if (p.frame < .25f)
			{
				a = p.frame * 4;
			}
			int idx = 0;
            Vector2 screenLoc = ScrollManager.GetScreenLoc(p.loc);
			float rotation = p.rotation;
			float size = p.size;
            switch (p.aux)
            {
		        case 6:	//death blast
		        {
		            idx = hv.GetRandomIntIncl(107, 108);
		            size *= 4;
		            // Each draw picks one of four orientations, each a further quarter turn, for
		            // the squashed sprite. A sprite-0 underlay at four times size, tinted (.6, .5,
		            // .4), is drawn first at half alpha.
		            int i = hv.GetRandomInt(0, 4);
		            switch (i)
		            {
		                case 0:
		                    xS = 1;
		                    yS = .65f;
		                    break;
		                case 1:
		                    xS = .65f;
		                    yS = 1;
		                    rotation += (float)Math.PI/2;
		                    break;
		                case 2:
		                    xS = 1;
		                    yS = .65f;
		                    rotation += (float)Math.PI;
		                    break;
		                case 3:
		                    xS = .65f;
		                    yS = 1;
		                    rotation += (float)Math.PI*3/2;
		                    break;
		            }
			        Textures.tex[ParticleManager.spritesTexIdx].Draw(screenLoc, 0, new Vector2(xS, yS) * size * ScrollManager.cannedDepth[0],
			                                                         rotation, .6f, .5f, .4f, a*.5f, 0.65005f);
		            r = 1; g = 0; b = 0;
		            break;
		        }
                case 8: //chicken feet
                    {
                        r = 0; g = 1; b = 0;
                        idx = 193;
                        xS = 2; yS = 5;
                        break;
                    }
                case 10:   //chicken feet homing
                    r = 1; g = .2f; b = .2f;
                    xS = 1; yS = .2f; size = .4f;
                    // While frame is above 2.5, the streak height stretches from .2 up to 1.0 at
                    // frame 3.
                    if (p.frame > 2.5f)
                    {
                        yS += ((p.frame - 2.5f) / .5f) * .8f;
                    }
                    break;

		        case 0:	//coconut bola
			        {
			            r = 1; g = .8f; b = .6f;
			            xS = 1; yS = .2f; size = .4f;
			            if (p.frame > 2.5f)
			            {
			                yS += ((p.frame - 2.5f) / .5f) * .8f;
			            }
			            break;
			        }
			    
                case 18:  //devious druid
                    {
                        // Sprites cycle 103, 104, 105, 105 as int(frame*20) % 4 runs from 0 to 3,
                        // because 3 is folded onto 2.
                        int i = ((int)(p.frame * 20)) % 4;
                        if (i == 3) i = 2;
                        idx = i+103;
                        size = .7f;
                        // Alpha is multiplied by five, then capped at .65.
                        a *= 5;
                        if (a > .65f) a = .65f;
                        r = .35f; g = .35f; b = .35f;
                        // When moving right, the sprite is drawn flipped and the method returns
                        // early. Otherwise half a turn is added to the rotation.
                        if (p.traj.X > 0)
                        {
                            Textures.tex[ParticleManager.spritesTexIdx].DrawFlipped(screenLoc, 
                                                                                    idx, size * new Vector2(xS, yS) * ScrollManager.cannedDepth[0], rotation, r, g, b, a);
                            return;
                        }
                        rotation += (float)Math.PI;
                        break;
                    }
                
                default:	//fireball
                {
                    // b keeps its starting value of 1.
                    r = .9f; g = .95f;
                    xS = 1; yS = .2f; size = .4f;
                    if (p.frame > 2.5f)
                    {
                        yS += ((p.frame - 2.5f) / .5f) * .8f;
                    }
                    break;
                }
            }
			Textures.tex[ParticleManager.spritesTexIdx].Draw(screenLoc, idx, new Vector2(xS, yS) * size * ScrollManager.cannedDepth[0],
			                                                 rotation, r, g, b, a, 0.65005f);
        }
    }
}
