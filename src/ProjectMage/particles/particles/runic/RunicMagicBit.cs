/*
 * Draws a magic particle. The combination FLAG_WAVE with aux 20 is a damaging wave: it starts at
 * frame .25, checks hits while frame is above .1, and drops to 70% speed on each tenth of frame
 * crossed. It takes its hit values from the owning player's weapon at 85% and hits with poise 15
 * and big-hit 3. Other combinations skip the hit logic and use the base values, except poise,
 * which is 10. Draw tints aux 20 green and changes its height with frame.
 */
using Common;

using ProjectMage.character;

using ProjectMage.player;
using ProjectMage.texturesheet;

namespace ProjectMage.particles.particles.runic
{
    public class RunicMagicBit : BaseParticle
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
            // FLAG_WAVE comes from RunicMagicFarm, so the wave test matches that class's flag
            // values.
            if (p.flags == RunicMagicFarm.FLAG_WAVE && p.aux == 20)
            {
                p.frame = .25f;
            }
            base.Init(p, loc, traj, size, rotation, flags, aux, owner);
        }

        public override void Update(Particle p, float frameTime)
        {
            float lastFrame = p.frame;
            base.Update(p, frameTime);
            // This is checked after base.Update, so a particle that no longer exists neither hits
            // nor slows.
            if (p.exists && p.flags == RunicMagicFarm.FLAG_WAVE && p.aux == 20)
			{
				if (p.frame > .1f)
				{
					ProjectMage.hit.HitManager.CheckHit(p);
				}
				if ((int)(p.frame * 10) != (int)(lastFrame * 10))
				{
					// Each tenth crossed cuts speed to 70%, so after three crossings it is about
					// 34% of the start.
					p.traj *= .7f;
				}
			}
		}

        public override int GetList(int elem)
        {
            if (elem == 20)
            {
                return 3;
            }
            return 5;
        }

        public override int GetBigHit(Particle p)
        {
            if (p.flags == RunicMagicFarm.FLAG_WAVE && p.aux == 20)
            {
                return 3;
            }
            return base.GetBigHit(p);
        }
        public override bool NeedsHVals(Particle p)
        {
            return true;
        }
        public override void PopulateHVals(float[] hVals, Particle p)
        {
            if (p.flags == RunicMagicFarm.FLAG_WAVE && p.aux == 20)
            {
                // Values come only from an existing, player-controlled owner. Otherwise hVals is
                // handled only by base.PopulateHVals.
                if (p.owner > -1 && CharMgr.character[p.owner].exists && CharMgr.character[p.owner].playerIdx > -1)
                {
                    Player pl = CharMgr.character[p.owner].GetPlayer();
                    pl.equipment.PopulateHVals(hVals, pl.equipment.GetWeaponSlotIdx(), true, true);
                    for (int i = 0; i < hVals.Length; i++)
                    {
                        // For example, a weapon value of 20 becomes 17.
                        hVals[i] *= .85f;
                    }
                }
            }
            // base.PopulateHVals runs in every case, after the scaling.
            base.PopulateHVals(hVals, p);
        }
        public override float GetPoiseAtk(Particle p)
        {
            if (p.flags == RunicMagicFarm.FLAG_WAVE && p.aux == 20)
            {
                return 15;
            }
            return 10;
        }
        public override void Draw(Particle p, float brite)
        {
            float r, g, b, a, xS, yS;
            r = g = b = a = xS = yS = 1;
            // lifeMod is passed as the draw alpha: 5 at frame 1 and 1.25 at frame .25.
            float lifeMod = p.frame * 5;
            int idx = 0;
            float rotation = p.rotation;

            switch (p.aux)
            {
                case 0:
                    r = 1; g = .9f; b = .5f;
                    break;
                case 20:
                    r = p.frame*2; g = 1; b = p.frame*2;
                    idx = 57;
                    // Height above frame .2 is (.25 - frame) * 20, rising from 0 at .25 to 1 at
                    // .2. Below .2 it grows by 5 per unit and reaches 2 at frame 0.
                    if (p.frame > .2f)
                    {
                        yS = (.25f - p.frame) * 20;
                    }
                    else
                    {
                        yS = 1 + (.2f - p.frame) * 5;
                    }
                    break;
            }
			// a is always 1 here, so the scale is xS, yS and depth alone.
			Textures.tex[ParticleManager.spritesTexIdx].Draw(ScrollManager.GetScreenLoc(p.loc), idx,
                a * new Vector2(xS, yS) * ScrollManager.cannedDepth[0], rotation, r, g, b, lifeMod, 0.65005f);
        }
    }
}
